/*
 * Moves and animates the player piece on a tile grid. Touch flicks, the on-screen pad and
 * controller buttons become a facing (direction in degrees 0, 90, 180 or 270, mirrored in
 * direction_code) and a one-cell step. Each step is a LeanTween chain: moveCharactor starts the
 * slide and hop, JumpHighPosition runs at the top of the hop to fire cell events or begin a pit
 * fall, and jumpEnd lands, continues ice slides or queued skips, and picks up items. Grid cell (x,
 * y) sits at world (x*1.6, 0, -y*1.6) and at index x + y*xsize in the map arrays reached through
 * GC.newdungeon. The class also builds the character model with sword and shield, resolves attacks
 * given and taken, and keeps a 16-slot ring of safe cells used to return the player after a fall.
 * initPosition must run after Start has loaded the effect prefabs and before startPlayer, and
 * Update reads movement input only while flags such as nowMoving, nowWarp, attack, pitfall,
 * nowSkip and onIce are clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The transform of this object carries the grid position and the facing: it is tweened between
/// cells and rotated about Y. The child held in `player` carries the hop, squash, shake and fall
/// offsets in local space, so those animations leave the cell position alone.
/// </summary>
public class playerController : MonoBehaviour
{
    /// <summary>
    /// Screen position where the current touch started; touchCheck and touchEnded measure drag
    /// distance and flick angle from it.
    /// </summary>
    Vector2 startTap = Vector2.zero;

		/// <summary>
		/// Grid cell of the player. moveCharactor changes them by one only after moveCheck
		/// approves, and the world position is derived as (x*1.6, 0, -y*1.6).
		/// </summary>
		[HideInInspector]
		public int x;
		[HideInInspector]
		public int y;
		[HideInInspector]
		public bool pushAttackBtn;
		/// <summary>
		/// Seconds since the current touch began. It is reset on TouchPhase.Began and advanced
		/// every playing frame in Update. touchCheck guards after 0.2 s, allows slides after 0.3 s
		/// and enlarges the ring after 1 s; touchEnded treats anything under 0.5 s as a tap.
		/// </summary>
		float tapTime;
		/// <summary>
		/// Facing in degrees about Y. The code assigns 0, 90, 180 and 270, and the switches over
		/// (int)direction match only those four, so any other value makes moves, pad arrows and
		/// door rays fall through to no case or the default.
		/// </summary>
		[HideInInspector]
		public float direction;
		/// <summary>
		/// Kept in step with direction by setDirCode. A half turn adds 2 and masks with 3, so left
		/// (1) becomes right ((1+2)&amp;3 = 3) and right becomes left ((3+2)&amp;3 = 1).
		/// </summary>
		public int direction_code;
		// direction_code values: 0 down (180), 1 left (270), 2 up (0), 3 right (90)
		public enum dir { DOWN, LEFT, UP, RIGHT }
		/// <summary>
		/// True while a step, resurrect or warp sequence owns the player. Update reads no movement
		/// input while it is set, and the landing callbacks JumpHighPosition and jumpEnd clear it.
		/// </summary>
		public bool nowMoving;
		/// <summary>
		/// Flat index of the cell whose events were last handled. JumpHighPosition fires leave and
		/// enter events only when the landing cell differs from it, so a hop in place via
		/// moveCharactor(999) triggers none.
		/// </summary>
		int lastxy;

		public Animator ParentPlayer;
    /// <summary>
    /// Pad direction being held: -1 when released, otherwise 0 to 3 set by virtualPadDown, Left, Up
    /// and Right, in direction_code numbering.
    /// </summary>
    int virtualPadDirction;
    public GameObject commandArea;

		/// <summary>
		/// Guard state. A held touch or the DEFENCE button sets it; every moveCheck and every touch
		/// end clears it. attackedFromMonster applies shieldCutRate only while it is set.
		/// </summary>
		bool nowDeffece;
    /// <summary>
    /// Set by skipCharactor while a forced step toward nextSkip waits; jumpEnd consumes it and
    /// starts that step.
    /// </summary>
    bool nowSkip;

		/// <summary>
		/// Right-arm and left-arm nodes cached by setChara. moveCharactor lifts both by 0.1 at the
		/// start of each hop, and armEnd lowers them again.
		/// </summary>
		GameObject rightArm;
		GameObject leftArm;


		/// <summary>
		/// Ring graphic of the floating touch pad. Its scale tracks the pad state: 0.3 collapsed, 1
		/// shown, 0.6 after three slides, 1.6 when enlarged by a long still hold.
		/// </summary>
		public GameObject playpadCiecle;
		/// <summary>
		/// Arrow buttons on the ring. moveSlide leaves only the faced one interactable, and
		/// playpadHide disables all four.
		/// </summary>
		public GameObject cir_left;
		public GameObject cir_down;
		public GameObject cir_right;
		public GameObject cir_up;
		/// <summary>
		/// True while the ring is open for the current touch; startCircle sets it once per touch
		/// and playpadHide clears it.
		/// </summary>
		public bool playpadCircleOn;
		/// <summary>
		/// Slide steps taken in the current drag. moveSlide resets it at the first slide of a drag.
		/// From three onward the ring shrinks to 0.6 and, unless the ring is big, the slide
		/// threshold drops from 120 to 60 pixels.
		/// </summary>
		public int playpadCount;
		/// <summary>
		/// Set once the ring has been shrunk to 0.6, so the shrink tween starts only once per drag;
		/// circleToBig and playpadHide clear it.
		/// </summary>
		bool playPadmall;
		bool circlePadCancel;
		/// <summary>
		/// Set by playpadShow and cleared by playpadHide; Update uses it to hide the pad when the
		/// game pauses.
		/// </summary>
		bool playPadOn;
		/// <summary>
		/// Set by circleToBig after a long still hold. It raises the slide threshold to 220 pixels
		/// until the drag ends or three slides shrink the ring.
		/// </summary>
		bool circleBig;

		public GameObject[] comicon = new GameObject[4];
	/// <summary>
	/// HUD poison indicator, looked up in initPosition. setBaseCol reads its nowPoison flag, so
	/// colouring can only run after initPosition has found it.
	/// </summary>
	public GameObject poisonView;

	/// <summary>
	/// True from the start of an attack until endAttack or endAttackMotion. While it is set, Update
	/// skips movement input and counts atTime instead.
	/// </summary>
	public bool attack;

		/// <summary>
		/// Set when a step targets a pit cell, either by moveCheck or by pitaFallCheck.
		/// JumpHighPosition then drops the player instead of landing, and the return chain clears
		/// it.
		/// </summary>
		public bool pitfall;
		/// <summary>
		/// While true, Update copies the raft's grid cell into x and y every frame and keeps this
		/// object on the raft.
		/// </summary>
		public bool onRaft;
		/// <summary>
		/// Raft being ridden. moveCheck and bottomRaftCheck replace it on boarding and keep the
		/// previous one in tempraftObj, so they can roll back when rideon refuses.
		/// </summary>
		public GameObject raftObj;

		/// <summary>
		/// True from moveCharactor until the hop's apex callback. Update runs raft door checks and
		/// raft pickups only while it is false.
		/// </summary>
		bool moving;

		/// <summary>
		/// Animators on the body, right arm and shield. Body and arm take isPrepare and isAttack,
		/// and the shield takes isDeffence. animatorShield is used only where shield is nonzero.
		/// </summary>
		Animator animatorBody;
		Animator animatorArm;
		Animator animatorShield;

		/// <summary>
		/// Floating touch pad. Start finds its four arrow children under pad/, and setPlayPad shows
		/// only the arrow for the current facing.
		/// </summary>
		public GameObject playPad;
		public GameObject playPad_left;
		public GameObject playPad_down;
		public GameObject playPad_right;
		public GameObject playPad_up;
		public Canvas GUIcanvas;

		/// <summary>
		/// Canvas-local point where the pad was opened, from RectTransformUtility in touchCheck.
		/// </summary>
		Vector2 playPadpos;

    // virutalPad
    float virtualPadWidth;

    Vector2 backPackPosition;

    public float OrthographicSize;

    /// <summary>
    /// True while a warp, resurrect or pit return is running. It blocks input in Update, damage in
    /// attackedFromMonster, new warps in warpTo and new falls in pitaFallCheck.
    /// </summary>
    public bool nowWarp;

    /// <summary>
    /// Four-arrow on-screen pad, activated in initPosition from GM.virtualPad; the virtualPad*
    /// methods tint its down, left, up and right children.
    /// </summary>
    public GameObject VirtualPad;

    /// <summary>
    /// Attack button. Holding it longer than 1 s enlarges it and lets dragAttackButton move it;
    /// dropAttackButton then saves the new place.
    /// </summary>
    public GameObject attackBtn;
    /// <summary>
    /// Half the side of the attack button's square hit box in screen pixels: 92.5 × screenRacio,
    /// about 104 px on a 1080-pixel short side.
    /// </summary>
    public float attackBtnWidth;

    public bool equipFloat;
    public bool equipInvisible;

    /// <summary>
    /// Damage factor for hits caught by the guard: 1 - clamp(shield level, 0, 12)/12. Level 3 gives
    /// 0.75, and level 12 or more gives 0. attackedFromArrow blocks an arrow outright when this
    /// differs from 1.
    /// </summary>
    public float shieldCutRate;

    float padLastDirection;

    Animator myAnimator;

    /// <summary>
    /// Character model root, built by setChara under this object. Hop, squash and fall tweens move
    /// it in local space, so the cell position stays on this object.
    /// </summary>
    public GameObject player;

    /// <summary>
    /// Filled in Start by finding the object named gameController.
    /// </summary>
    [SerializeField]
    gameController GC;

    /// <summary>
    /// Blood prefabs loaded in Start. bloodParticle is instantiated once per spawn as the death
    /// splash in `blood` and again for each pit fall; bloodAttackedParticle spawns on every hit
    /// whose rot is not -99.
    /// </summary>
    GameObject bloodParticle;
    GameObject bloodAttackedParticle;
    GameObject cureParticle;

    // ボタン設定
    float touchAreaUnder;
    /// <summary>
    /// Vertical band, in screen pixels, where touches count as flicks: above touchAreaUnder (185 ×
    /// screenRacio) and below touchAreaTop (0.83 × GM.ScreenHeight × screenRacio).
    /// </summary>
    float touchAreaTop;

    /// <summary>
    /// Screen-pixel centres of the virtual pad and the attack button, set by setRatio and
    /// SetAttackButtonPosition; touchCheck hit-tests the first touch against them.
    /// </summary>
    Vector2 virtualPadPos;
    Vector2 attackPadPos;

    /// <summary>
    /// True while a step started by the pad, a controller or a slide is in flight. jumpEnd clears
    /// it 0.05 s after landing through virtualWait, or at once while dashing. While it is set,
    /// controller direction input and new slide steps are ignored.
    /// </summary>
    bool virtualPadMove;

    GameObject fireBall;

    /// <summary>
    /// Body mesh of the current model. The hit flash and the poison tint recolour it, and
    /// changeColor does nothing while it is missing.
    /// </summary>
    GameObject BODY;

    /// <summary>
    /// Ice slide state. moveCheck sets 1 when a step enters ice, 5 when ice is entered during a
    /// landing, and 3 when a slide must stop. jumpEnd turns 5 into 1, 1 into 2 (sliding, followed
    /// by a delayed extra step), keeps stepping while it is 2, and resets 3 to 0. Any nonzero value
    /// blocks input in Update.
    /// </summary>
    public int onIce;

    /// <summary>
    /// Death splash instance created in initPosition. It stays stopped and inactive until dead
    /// positions and plays it.
    /// </summary>
    public GameObject blood;

    /// <summary>
    /// Pending confusion. While it is positive, rotateCharactor flips the chosen facing by 180°.
    /// Most movement paths reset it to 0 after one use.
    /// </summary>
    public int confuse;

    /// <summary>
    /// Ring of 16 flat cell indices the player can return to after a pit fall. -99 marks an empty
    /// slot and -1 a raft start; initResurrectPoint fills it, setResurrectPoint appends, and
    /// getResurrectPoint walks it backwards.
    /// </summary>
    public short[] resurrectXY = new short[16];
    /// <summary>
    /// Slot holding the newest resurrect point. setResurrectPoint advances it, and
    /// getResurrectPoint may leave it further back after skipping pit cells.
    /// </summary>
    public int nowResurrectId;
    GameObject resurrectPoll;

    GameObject resurrectwing;

    /// <summary>
    /// Keeps nowMoving set across the landing that chains a skip step, so input stays blocked until
    /// that step lands.
    /// </summary>
    public bool nowSkipJump;

    /// <summary>
    /// True while a virtual pad arrow is held. touchCheck starts pad steps only while it is set and
    /// skips flick handling meanwhile; it clears when no touch remains.
    /// </summary>
    bool virtualPadPress;

    /// <summary>
    /// True from a touch in the flick area until a step that was not pad-driven lands. While it is
    /// set, pad arrows and controller directions are ignored.
    /// </summary>
    bool flickMove;

    /// <summary>
    /// Number of upcoming moves or attacks that are swallowed. Each one spends a charge and plays a
    /// small 0.2 hop instead.
    /// </summary>
    public int stopPanelCount;

    /// <summary>
    /// True while ressurect4 or fromPitformEnd5 runs the event of the start cell. skipCharactor
    /// called from that event starts its step at once instead of waiting for jumpEnd.
    /// </summary>
    bool nowStartEvent;

    /// <summary>
    /// True from moveCharactor until the step lands, and kept through ice slides.
    /// </summary>
    public bool itemLock;

    /// <summary>
    /// Set when a ball object occupies the resurrect point the player returns to. JumpHighPosition
    /// then skips the leave event of the previous cell once.
    /// </summary>
    bool pitfallReturnEv;

    /// <summary>
    /// True while DASH is held. jumpEnd then clears virtualPadMove at once instead of after 0.05 s,
    /// so a held direction repeats without a gap.
    /// </summary>
    bool nowDash;
    /// <summary>
    /// Re-entry counter for moveCharactor. A call proceeds only when it raises the count from 0 to
    /// 1, and jumpEnd lowers it. A second call during a step is undone immediately, so at most one
    /// step runs at a time.
    /// </summary>
    int TestJumpCount;

    /// <summary>
    /// Shield model index. setShield forces it to 0 when no shield object was bound, and every
    /// animatorShield call is guarded by it being nonzero.
    /// </summary>
    int shield;

    public cameraTarget cameraTargetRef;
    public camera cameraRef;

    /// <summary>
    /// change3Dcam keeps exactly one of these two cameras active, chosen by GM.viewMode3D.
    /// </summary>
    public Camera camNormal;
    public Camera camThirdperson;

    /// <summary>
    /// Screen scale relative to a 960-pixel short side: 1080 pixels gives 1.125.
    /// </summary>
    float screenRacio;

    /// <summary>
    /// Seconds the attack button has been held. Update advances it while attackButtonPress is set,
    /// and past 1 s the button grows to 1.3 and dragAttackButton may move it.
    /// </summary>
    float attackButtonPressTime;
    bool attackButtonPress;
    bool attackBtnBig;

    /// <summary>
    /// Screen centre in pixels, swapped for orientation. touchEnded aims taps from it when
    /// GM.tapMode is off.
    /// </summary>
    Vector2 plscr;

    public main mainController;

    /// <summary>
    /// Right-arm node named "arm". Swords attach under it, and Attack turns it to -110° on X to
    /// wind up and back to 0 to strike.
    /// </summary>
    GameObject armObj;

    /// <summary>
    /// Mask of the "BossRaft" layer, used by the raft sphere cast in moveCheck and the downward ray
    /// in bottomRaftCheck.
    /// </summary>
    int layerMask;
    /// <summary>
    /// Set at the apex of a hop onto a pit cell and cleared on landing or return. It keeps
    /// setLastPosition from recording the pit cell.
    /// </summary>
    bool pitfallJump;

    /// <summary>
    /// True during spawn until ressurect4 has run the start cell event.
    /// </summary>
    public bool ressurectLock;

    /// <summary>
    /// Raft the player returns to when the resurrect point is -1. initRaft sets it, and each
    /// successful boarding in moveCheck replaces it.
    /// </summary>
    GameObject firstRaft;

    /// <summary>
    /// Cell where raft riding last ran pickups and events. -1 forces those checks on the first
    /// frame aboard.
    /// </summary>
    int lastRaftXy = -1;

    /// <summary>
    /// Sword index used for the model: equipment level + 1, so 0 means no sword. setSword then
    /// binds no prefab sword, and changeColor skips the sword.
    /// </summary>
    int sword;

    /// <summary>
    /// Tint for the character: white normally, purple while poisoned. setBaseCol rebuilds it before
    /// each recolour.
    /// </summary>
    Color baseCol;

    /// <summary>
    /// Last raft position the player was allowed to stand on. Update holds the player there while
    /// the raft reports a door state at its cell.
    /// </summary>
    Vector3 lastRaftPos;
    /// <summary>
    /// Set while the raft sits at such a door cell, or after hitBarrierOnraft. The player keeps
    /// lastRaftPos, and the next frame without the door state makes them leave the raft and test
    /// for a pit.
    /// </summary>
    bool notwalkableRaft;

    int raftLastX;
    int raftLastY;

    /// <summary>
    /// Edge latches for the triggers and mouse wheel, so one push past the threshold moves the item
    /// selection once.
    /// </summary>
    bool LTRIGER;

    int xytemp;

    /// <summary>
    /// Set between onBttomBtn and offBttomBtn; touchCheck starts no flick while it is true.
    /// </summary>
    bool onBottom;

    /// <summary>
    /// Selected item slot, 0 to 3. Next and previous inputs wrap at both ends, and USE ITEM
    /// dispatches on it.
    /// </summary>
    int nowChooseItem;

    /// <summary>
    /// Set for 0.2 s after a relative turn in 3D view, so a held input does not spin the player
    /// every frame.
    /// </summary>
    bool btnUP;

    bool Rtriger;

    /// <summary>
    /// Guard raised by the DEFENCE button. While it is set, controller directions turn without
    /// stepping.
    /// </summary>
    bool tapDeffence;

    /// <summary>
    /// Flick angle that the held pad arrow feeds to rotateCharactor: 60 down, 80 left, -120 up, -30
    /// right.
    /// </summary>
    int virtualPadDirctionRotate;
    /// <summary>
    /// True from touch start until touchEnded. Moved and Stationary phases act only when it is set;
    /// otherwise they restart the tap at the current point.
    /// </summary>
    bool tapOn;

    float distans;
    float angle;


    /// <summary>
    /// Last first-finger touch read by touchCheck. touchEnded and dragAttackButton use its position
    /// after the finger has lifted.
    /// </summary>
    Touch touch;

    /// <summary>
    /// Set by moveSlide once a drag has produced a step. touchEnded then only stops the player,
    /// with moveCharactor(999), instead of treating the touch as a tap.
    /// </summary>
    bool slidemove;

    /// <summary>
    /// Drag distance in pixels that starts a slide step: 120 normally, 60 from the third slide, 220
    /// while the ring is big.
    /// </summary>
    int dis;

    /// <summary>
    /// Facing of the forced step queued by skipCharactor.
    /// </summary>
    float nextSkip;

    /// <summary>
    /// Target cell of the step being checked inside moveCharactor, and -99 at all other times. Code
    /// called during moveCheck can read where the player is heading.
    /// </summary>
    public int fx;
    public int fy;

    /// <summary>
    /// True between the hop's apex and jumpEnd. moveCheck then records entering ice as 5 rather
    /// than 1.
    /// </summary>
    bool jumpStart;

    /// <summary>
    /// Cleared whenever the player lands on a different cell.
    /// </summary>
    public bool eventPitfall;

    /// <summary>
    /// Set by jumpEnd when it chains a skip step, so virtualPadMove is left set through that step.
    /// </summary>
    bool skipLoop;

    /// <summary>
    /// Monster-walkable flag of the resurrect cell, saved before a fall and restored in
    /// fromPitformEnd5.
    /// </summary>
    bool monpit;

    int tempmonID;

    /// <summary>
    /// Raft flags saved by moveCheck before a successful step clears them, so raft boarding in
    /// moveCheck and bottomRaftCheck can roll back when rideon refuses.
    /// </summary>
    bool tempRaft;
    bool temonotwalkableRaft;

    GameObject tempraftObj;
    /// <summary>
    /// Unit vector of the facing, set by checkDoor and reused by the raft sphere cast in moveCheck.
    /// </summary>
    Vector3 direcVec;
    RaycastHit hit;

    /// <summary>
    /// Seconds the current attack has lasted. After 3 s, any touch makes Update clear attack.
    /// </summary>
    float atTime;

    GameObject ColligionBoos;

    /// <summary>
    /// Whether the last attacked monster is an NPC. moveCheck resets it and Attack sets it; the
    /// swings skip the arm wind-up and sound for NPCs.
    /// </summary>
    bool isNPC;
	/// <summary>
	/// Source of the next damage: -1 monster or magic, 1 bomb, 2 arrow, 3 poison, 4 ball, 100 + id
	/// for an identified monster. A fatal hit unlocks an achievement chosen by it.
	/// </summary>
	int attackedfrom;
    int monattckLeanID;

    float tempDF;

    /// <summary>
    /// Origin of the current arc warp. warpEnd flies back to it once if the target cell is blocked.
    /// </summary>
    public int warpfromX;
    public int warpfromY;
    /// <summary>
    /// Counts finished warps in a sequence: 0 marks the first attempt. warpEnd bounces back only at
    /// 0, and fromPitformEnd5 runs the landing event only at 0.
    /// </summary>
    public int warpTime;
    /// <summary>
    /// True only while warpEnd runs the landing event, so skipCharactor started by that event steps
    /// at once.
    /// </summary>
    bool wapEndnow;

    // Use this for initialization
    void Start()
    {
        // Finds the gameController and loads the effect prefabs, with the C-suffixed blood effects
        // when GM.CHINESE is set. It also caches the pad arrows and camera components.
        // initPosition instantiates these prefabs, so it must follow Start.
        GameObject GC_obj = GameObject.Find("gameController");
        GC = GC_obj.GetComponent<gameController>();
		if(GM.CHINESE){
			bloodParticle = Resources.Load("effects/bloodC") as GameObject;
			bloodAttackedParticle = Resources.Load("effects/bloodAttackedC") as GameObject;

		} else{
			bloodParticle = Resources.Load("effects/blood") as GameObject;
			bloodAttackedParticle = Resources.Load("effects/bloodAttacked") as GameObject;
		}


        resurrectPoll = Resources.Load("effects/resurrect") as GameObject;
        resurrectwing = Resources.Load("effects/resurrectwing") as GameObject;

        fireBall = Resources.Load("effects/fireball") as GameObject;

        playPad_down = playPad.transform.Find("pad/down").gameObject;
        playPad_up = playPad.transform.Find("pad/up").gameObject;
        playPad_left = playPad.transform.Find("pad/left").gameObject;
        playPad_right = playPad.transform.Find("pad/right").gameObject;

        cameraTargetRef = GameObject.Find("cameraTarget").GetComponent<cameraTarget>();
        cameraRef =  camNormal.GetComponent<camera>();
    }

    /// <summary>
    /// In the rotated view the camera gets cx 10 and target offset -0.5, the pad arrows turn -22°
    /// and the ring faces straight. Otherwise both offsets are 0 and the ring turns 23° instead.
    /// Flick angles get a matching +25° only outside the rotated view.
    /// </summary>
    public void viewModeChange()
    {
        if (GM.viewRotMode)
        {
            cameraRef.cx = 10;
            cameraTargetRef.offsetX = -0.5f;
            playPad.transform.Find("circle").transform.localRotation = Quaternion.Euler(0, 0, 0);
            playPad.transform.Find("pad").transform.localRotation = Quaternion.Euler(0, 0, -22);
        }
        else
        {
            cameraTargetRef.offsetX = 0;
            cameraRef.cx = 0;
            playPad.transform.Find("circle").transform.localRotation = Quaternion.Euler(0, 0, 23);
            playPad.transform.Find("pad").transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    /// <summary>
    /// Activates the third-person camera when GM.viewMode3D is set and the normal camera otherwise,
    /// never both.
    /// </summary>
    public void change3Dcam()
    {
        if (!GM.viewMode3D)
        {
            camNormal.gameObject.SetActive(true);
            camThirdperson.gameObject.SetActive(false);
        }
        else
        {
            camNormal.gameObject.SetActive(false);
            camThirdperson.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Scales layout designed for a 960-pixel short side. With a 1080-pixel short side the ratio is
    /// 1.125, touchAreaUnder is 208 px and the landscape pad half-width is 520 × 1.125 × 0.5 =
    /// 292.5 px, or 341 px with the big pad. In portrait the half-width is 0.5208333 × short side ×
    /// 0.5, about 281 px at 1080. The attack hit box is recomputed last because it depends on the
    /// same ratio.
    /// </summary>
    public void setRatio()
    {
        screenRacio = GM.screenShort / 960f;
        if (GM.Landscape == 1)
        {
            touchAreaUnder = 185 * screenRacio;
            RectTransform a = VirtualPad.GetComponent<RectTransform>();
            virtualPadPos = new Vector2(245 * screenRacio, a.anchoredPosition.y * screenRacio);
            virtualPadWidth = 520 * screenRacio * 0.5f * (GM.bigVvirtualPad? 1.166f : 1f);
            touchAreaTop = GM.ScreenHeight * 0.83f * screenRacio;
            plscr = new Vector2(GM.screenLong / 2f, GM.screenShort / 2f);

        }
        else
        {
            touchAreaUnder = 185 * screenRacio;
            RectTransform a = VirtualPad.GetComponent<RectTransform>();
            virtualPadPos = new Vector2(GM.screenShort / 2, a.anchoredPosition.y * screenRacio);
            virtualPadWidth = 0.5208333f * GM.screenShort * 0.5f * (GM.bigVvirtualPad ? 1.166f : 1f);

            touchAreaTop = GM.ScreenHeight * 0.83f * screenRacio;

            plscr = new Vector2(GM.screenShort / 2f, GM.screenLong / 2f);
        }

        SetAttackButtonPosition();

    }


    /// <summary>
    /// Button press handler. It first starts the hold timer that Update uses to grow the button for
    /// dragging, then swings only when alive, not falling, not in view mode, not on ice and not
    /// mid-step.
    /// </summary>
    public void clickAttackButton()
    {
        attackButtonPressTime = 0;
        attackButtonPress = true;
        attackBtnBig = false;

        if (!GC.pause)
        {
            if (GC.playerStatus.hp > 0 && !pitfall && !GM.viewMode)
            {
                if (onIce == 0)
                {
                    if (!nowMoving)
                    {
                        // A confused attack turns the player around first and spends the
                        // confusion.
                        if (confuse > 0)
                        {
                            rotate180();
                            if (confuse > 0)
                            {
                                confuse = 0;
                            }

                        }

                        // A stop charge swallows this attack and plays a small hop instead.
                        if (stopPanelCount > 0)
                        {
                            stopPanelCount--;
                            LeanTween.moveLocal(player, new Vector3(0, 0.2f, 0), 0.05f).setOnComplete(stopAnime);
                        }
                        else
                        {
                            Debug.Log("moveCheck1");
                            if (!attack)
                            {
                                // moveCheck with movable false returns false on every path, so
                                // AttackMotion always swings. The probe matters for its side
                                // effects: a monster in the faced cell receives Attack, a keydoor
                                // runs its event, and a blocked cell runs its event.
                                switch ((int)direction)
                                {
                                    case 180:
                                        if (moveCheck(x, y + 1, false, true))
                                        {
                                        }
                                        else
                                        {
                                            AttackMotion();
                                        }
                                        break;
                                    case 270:
                                        if (moveCheck(x - 1, y, false, true))
                                        {
                                        }
                                        else
                                        {
                                            AttackMotion();
                                        }
                                        break;
                                    case 90:
                                        if (moveCheck(x + 1, y, false, true))
                                        {
                                        }
                                        else
                                        {
                                            AttackMotion();
                                        }
                                        break;
                                    case 0:
                                        if(moveCheck(x, y - 1, false, true))
                                        {
                                        }
                                        else
                                        {
                                            AttackMotion();
                                        }
                                        break;
                                }


                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// After a hold longer than 1 s, converts the finger position into canvas units and stores it
    /// as the button offset from the right edge. x is minus the canvas distance from the right edge
    /// plus 80, and y is the canvas height above the bottom minus 25 in landscape or minus 180 in
    /// portrait. It reads `touch`, the last touch that touchCheck saved.
    /// </summary>
    public void dragAttackButton()
    {
        Debug.Log("DRAG " + attackButtonPressTime);
        if (attackButtonPressTime > 1)
        {
            if (GM.Landscape == 1)
            {
                GM.attackButtonX_land = ((int)(((GM.ScreenWidth / GM.screenLong) * (GM.screenLong - touch.position.x)))) * -1 + 80;

                GM.attackButtonY_land = ((int)(((GM.ScreenHeight / GM.screenShort) * (touch.position.y)))) - 25;
            }
            else
            {
                GM.attackButtonX_port = ((int)(((GM.ScreenWidth / GM.screenShort) * (GM.screenShort - touch.position.x)))) * -1 + 80;

                GM.attackButtonY_port = ((int)(((GM.ScreenHeight / GM.screenLong) * (touch.position.y)))) -180;
            }




            setAttackButtonPos();
        }
    }

    /// <summary>
    /// Loads the per-orientation button offsets from PlayerPrefs, defaulting to (-5, -108) for both
    /// orientations.
    /// </summary>
    public void setAttackButtonInit()
    {
        GM.attackButtonX_port = PlayerPrefs.GetInt("attackButtonX_port", -5);
        GM.attackButtonY_port = PlayerPrefs.GetInt("attackButtonY_port", -108);
        GM.attackButtonX_land = PlayerPrefs.GetInt("attackButtonX_land", -5);
        GM.attackButtonY_land = PlayerPrefs.GetInt("attackButtonY_land", -108);
    }

    /// <summary>
    /// Persists the per-orientation offsets that dragAttackButton changed, under the same keys
    /// setAttackButtonInit reads.
    /// </summary>
    public void setAttackButtonSave()
    {
        PlayerPrefs.SetInt("attackButtonX_port", GM.attackButtonX_port);
        PlayerPrefs.SetInt("attackButtonY_port", GM.attackButtonY_port);
        PlayerPrefs.SetInt("attackButtonX_land", GM.attackButtonX_land);
        PlayerPrefs.SetInt("attackButtonY_land", GM.attackButtonY_land);
    }

    /// <summary>
    /// Applies the stored offset for the current orientation to the button's anchored position.
    /// </summary>
    public void setAttackButtonPos()
    {
        if (GM.Landscape == 1)
        {
            attackBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.attackButtonX_land, GM.attackButtonY_land);

        }
        else
        {
            attackBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.attackButtonX_port, GM.attackButtonY_port);

        }
    }

    /// <summary>
    /// Ends a press: shrinks the button back to 1, saves its offsets and rebuilds its hit box. It
    /// does nothing unless clickAttackButton started the press.
    /// </summary>
    public void dropAttackButton()
    {
        if (attackButtonPress)
        {

            attackButtonPress = false;
            attackBtnBig = false;

            attackBtn.transform.localScale = new Vector3(1, 1, 1);

            setAttackButtonSave();

            SetAttackButtonPosition();
        }
    }

    /// <summary>
    /// Turns the button's anchored offset into a screen-pixel centre for touchCheck. In landscape
    /// the default x offset of -5 becomes 20 canvas units from the right edge, converted by
    /// screenLong / ScreenWidth, and y is (offset + 262) canvas units scaled to pixels: -108 gives
    /// 154 units. Portrait adds the raw x offset to the short side minus 15.
    /// </summary>
    public void SetAttackButtonPosition()
    {
        screenRacio = GM.screenShort / 960f;
        attackBtnWidth = 185 * screenRacio * 0.5f;

        if (GM.Landscape == 1)
        {

            RectTransform a = attackBtn.GetComponent<RectTransform>();
            attackPadPos = new Vector2((GM.screenLong) - ((a.anchoredPosition.x * -1 + 15) / GM.ScreenWidth * GM.screenLong)
                , ((a.anchoredPosition.y + 262) / GM.ScreenHeight * GM.screenShort));
        }
        else
        {
            RectTransform a = attackBtn.GetComponent<RectTransform>();
            attackPadPos = new Vector2((GM.screenShort) + a.anchoredPosition.x - 15
                , ((a.anchoredPosition.y + 262) / GM.ScreenHeight * GM.screenLong));
        }

    }


    /// <summary>
    /// Resets all per-level state and places the player at (x, y). The map must already be loaded,
    /// because lastxy and the resurrect ring use its xsize. nowMoving and nowWarp are left true, so
    /// input stays blocked until ressurect4 releases it. setChara must run before rotateCharactor
    /// and changeColor, which use the new model.
    /// </summary>
    public void initPosition(int x, int y, int rotate, bool startRaft)
    {
        atTime = 0;
        poisonView = GC.HUD.transform.Find("poison").gameObject;

        mainController.IC.contollerGaming = false;
        btnUP = false;

        LTRIGER = false;

        GM.viewMode3D = false;
        change3Dcam();

        onBottom = false;

        setAttackButtonInit();
        setAttackButtonPos();


        nowDash = false;

        this.x = x;
        this.y = y;

        // Rafts are found by ray and sphere casts limited to this layer.
        layerMask = LayerMask.GetMask("BossRaft");

        nowDeffece = false;

        // The death splash is created once per spawn and left inactive until dead.
        blood = Instantiate(bloodParticle, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        blood.GetComponent<ParticleSystem>().Stop();
        blood.SetActive(false);
        blood.name = "playerBlood";

        cureParticle = Resources.Load("effects/cureParticle") as GameObject;
        Instantiate(cureParticle, new Vector3(-200.6f, 0, 2001.6f), Quaternion.Euler(-90, 0, 0));




        VirtualPad.SetActive(GM.virtualPad);

        lastRaftXy = -1;

        setRatio();

        stopPanelCount = 0;

        virtualPadMove = false;
        onRaft = false;

        notwalkableRaft = false;

        onIce = 0;
        moving = false;
        nowSkip = false;
        confuse = 0;
        wapEndnow = false;


        attackButtonPress = false;
        attackBtnBig = false;
        nowSkipJump = false;

        tapOn = false;
        attack = false;
        nowWarp = true;
        flickMove = false;
        pitfallReturnEv = false;

        playpadCircleOn = false;
        playpadCount = 0;
        playPadmall = false;
        circlePadCancel = false;
        playPadOn = false;
        circleBig = false;


        fx = -99;
        fy = -99;

        TestJumpCount = 0;

        // Starts the ring collapsed at 0.3 so circleShow can grow it later.
        LeanTween.scale(playpadCiecle, new Vector3(0.30f, 0.30f, 0.30f), 0.1f);

        // Seeds the last handled cell with the start cell, so the first step fires the start
        // cell's leave event.
        lastxy = x + y * GC.newdungeon.map.xsize;
        tapTime = 0;

        itemLock = false;

        pitfall = false;
        playpadHide();

        slidemove = false;
        pitfallJump = false;

        setChara();
        nowMoving = true;

        // rotate uses direction_code numbering: 0 → angle 60 → 180, 1 → 80 → 270, 2 → -120 → 0, 3
        // → -30 → 90.
        switch (rotate)
        {
            case 0:
                rotateCharactor(60);
                break;
            case 1:
                rotateCharactor(80);
                break;
            case 2:
                rotateCharactor(-120);
                break;
            case 3:
                rotateCharactor(-30);
                break;
        }


        nowChooseItem = 0;
        showItemSelect();
        virtualPadPress = false;

        // Must precede ressurect_init: a raft start later overwrites this ring with -1 through
        // initRaft.
        initResurrectPoint(x, y);
        this.transform.position = new Vector3(x * 1.6f, 0, y * 1.6f * -1);
        this.transform.localScale = new Vector3(1, 1, 1);
        ressurect_init(startRaft);
        GC.statusCorrection(false);

        cameraRef.initLayer();
    }

    /// <summary>
    /// Starts the level on a raft. The ring is reset to a single -1 entry, so a later fall returns
    /// the player to firstRaft instead of a cell. The player is aboard only if the raft accepts
    /// them in the current facing.
    /// </summary>
    public void initRaft(GameObject raft)
    {
        raftObj = raft;
        firstRaft = raft;
        initResurrectPoint(-1);
        if (raftObj.GetComponent<global::raft>().rideon((int)direction))
        {
            onRaft = true;
            pitfall = false;
        }
    }

    /// <summary>
    /// Begins the spawn animation chain after initPosition and any initRaft.
    /// </summary>
    public void startPlayer()
    {
        ressurect1();
    }

    /// <summary>
    /// Locks the player for spawning, clears equipment effects and tints the model. A normal start
    /// parks the model 6 units up and hidden for the drop; a raft start puts it in place.
    /// </summary>
    public void ressurect_init(bool startRaft)
    {
        ressurectLock = true;
        checkEffect();
        changeColor();

        cameraTargetRef.initPosition();
        if (!startRaft)
        {
            player.transform.localPosition = new Vector3(0, 6f, 0);
            player.SetActive(false);
        }
        else
        {
            player.transform.localPosition = new Vector3(0, 0, 0);
        }
        cameraRef.initialize();
    }

    /// <summary>
    /// Spawn chain: a drop from 6 units over 0.8 s, then ressurect2 squashes to 0.7 height in 0.1
    /// s, ressurect3 restores the scale in 0.2 s, and ressurect4 finishes. A raft start jumps
    /// straight to ressurect4.
    /// </summary>
    public void ressurect1()
    {
        if (onRaft)
        {
            ressurectRaft();
            return;
        }

        nowMoving = true;
        GC.playSE(0);
        player.SetActive(true);
        Instantiate(resurrectwing, new Vector3(x * 1.6f, 6, y * 1.6f * -1), Quaternion.Euler(90, 0, 0));
        Destroy(Instantiate(resurrectPoll, new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity) as GameObject, 2f);
        player.transform.localPosition = new Vector3(0, 6f, 0);
        LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.8f).setEase(LeanTweenType.linear).setOnComplete(ressurect2);
    }

    /// <summary>
    /// Takes the grid cell from the raft's world position, x = round(px / 1.6) and y = round(-pz /
    /// 1.6); a raft at (8.0, 0, -4.8) gives (5, 3).
    /// </summary>
    public void ressurectRaft()
    {
        player.SetActive(true);
        player.transform.localPosition = new Vector3(0, 0, 0);
        x = Mathf.RoundToInt(raftObj.transform.position.x / 1.6f);
        y = Mathf.RoundToInt(raftObj.transform.position.z * -1 / 1.6f);
        Debug.Log(x + "," + y);
        ressurect4();
    }

    public void ressurect2()
    {
        LeanTween.scale(player, new Vector3(1f, 0.7f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete(ressurect3);
    }

    public void ressurect3()
    {
        GC.playSE(6);
        LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.2f).setEase(LeanTweenType.linear).setOnComplete(ressurect4);
        LeanTween.scale(player, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeInQuad);
    }

    /// <summary>
    /// Releases the player and runs the start cell's after-event, then its event with nowStartEvent
    /// set, so a skip event steps at once. While nowWarp is still set, the first pitaFallCheck
    /// returns false unless an event cleared nowWarp; the call after nowWarp is cleared is the one
    /// that can start a fall.
    /// </summary>
    public void ressurect4()
    {
        nowStartEvent = true;
        nowMoving = false;
        itemLock = false;
        int xy = x + y * GC.newdungeon.map.xsize;
        if (GC.newdungeon.map.events[xy] != 0)
        {
            GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum(), true);
        }
        ressurectLock = false;
        checkEvent(xy);


        if (!bottomRaftCheck())
        {
            pitaFallCheck();
        }

        nowStartEvent = false;
        nowWarp = false;
        pitaFallCheck();
        GC.ressurectDone();
    }

    /// <summary>
    /// Clears float and invisibility equipment effects and the orthographic size value at each
    /// spawn.
    /// </summary>
    public void checkEffect()
    {
        OrthographicSize = 0;
        equipFloat = false;
        equipInvisible = false;
    }

    /// <summary>
    /// Replaces the model: any existing "player" child is destroyed before the new one is built,
    /// with body 36 in preview and test play. The arm and left-arm nodes and animators that moves
    /// and attacks use are cached afterwards. The left arm is "body/left" when a shield is equipped
    /// and "body/leftarm" otherwise.
    /// </summary>
    public void setChara()
    {

        if(base.transform.Find("player"))
        {
            Destroy(base.transform.Find("player").gameObject);

        }

        if (GC.nowPreview || GC.nowTestPlay)
        {
            player = initChara(36, true);
        }

        else
        {
            player = initChara(GM.MyData.nowBody, true);
        }

        player.transform.SetParent(this.transform);
        player.transform.localPosition = new Vector3(0, 0, 0);
        player.transform.localRotation = Quaternion.Euler(0, 0, 0);
        player.SetActive(true);
        armObj = player.transform.Find("body/right/arm").gameObject;
        animatorBody = player.transform.Find("body").GetComponent<Animator>();
        animatorArm = player.transform.Find("body/right/arm").GetComponent<Animator>();
        rightArm = player.transform.Find("body/right").gameObject;


        if (GC.nowPreview || GC.nowTestPlay)
        {
            leftArm = player.transform.Find("body/leftarm").gameObject;
        }
        else
        {
            if (GM.MyData.shield != -1)
            {

                leftArm = player.transform.Find("body/left").gameObject;
            }
            else
            {
                leftArm = player.transform.Find("body/leftarm").gameObject;
            }

        }
    }

	/// <summary>
	/// Builds a model with the equipped avatar files. The -999 sword and shield values tell
	/// setSword and setShield to read equipment levels instead of fixed images.
	/// </summary>
	public GameObject initChara(int selectedBody, bool equip)
	{
		return initChara(selectedBody, equip, -999, -999, GM.MyData.avatarData.EquiptingBody, GM.MyData.avatarData.EquiptingShield, GM.MyData.avatarData.EquiptingSword);
	}

	public void GenerateAttribute(int level)
	{}

    /// <summary>
    /// Stores the avatar file names in fields that setSword, setShield and the bind methods read,
    /// then builds the body. The prefab body is used when no avatar body is named or its file is
    /// missing. Sword and shield are attached afterwards, because both look up "body" on the new
    /// model.
    /// </summary>
    public GameObject initChara(int selectedBody, bool equip, int imgSword, int imgShield,string _avatarBody = "",string _avatarShield="",string _avatarSword="")
    {
		/**
		* avatarBody
		* avatarShield
		* avatarSword
		* is filename
		**/
		avatarBody = _avatarBody;
		avatarShield = _avatarShield;
		avatarSword = _avatarSword;

		GM.MyData.avatarData.FixData();
		/// fix data for avatar

		GameObject tempPlayerPrefab = Resources.Load("players/p" + selectedBody + "/player") as GameObject;
		GameObject targetCharactor = null;

		var avatarLocalPath = avatarCard.CheckFileExist(avatarBody);
		if(string.IsNullOrEmpty(avatarBody) || !avatarLocalPath) //昔のキャラ
		{
			targetCharactor = Instantiate(tempPlayerPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		}
		else
		{
			targetCharactor = SetAvatarBody(avatarBody);
		}
		targetCharactor.tag = "player";
		targetCharactor.name = "player";

		BODY = targetCharactor.transform.Find("body").gameObject;


		setSword(targetCharactor,selectedBody,equip,imgSword);
		setShield(targetCharactor,selectedBody,equip,imgShield);


		return targetCharactor;
    }

	/// <summary>
	/// Resolves the sword index (-999 reads the equipment level + 1, or 2 in preview and test play)
	/// and rebuilds the right-arm node at the body's offset. A prefab arm is used when there is no
	/// avatar body, a voxel arm otherwise. A prefab sword is bound when the index is nonzero and no
	/// avatar sword is named; an avatar sword is bound when its file exists. Nothing is bound when
	/// equip is false.
	/// </summary>
	public void setSword(GameObject player,int selectedBody,bool equip,int imgSword)
	{
        if (imgSword == -999)
        {
            if (GC.nowPreview || GC.nowTestPlay)
            {
                sword = 2;
            }
            else
            {
				sword = GM.MyData.sword + 1;
            }
        }
        else
        {
            sword = imgSword;
        }



        GameObject right = new GameObject();
        right.name = "right";

        right.transform.SetParent(player.transform.Find("body").transform);
        right.transform.localPosition = player.GetComponent<bodyData>().offsetRightArm;
        right.transform.localScale = player.GetComponent<bodyData>().offsetWeaponScalse;

        if(player.transform.Find("body/right/arm"))
        {
            Destroy(player.transform.Find("body/right/arm").gameObject);

        }
        Transform parent_about_body = right.transform;

        GameObject setted_avatar_arm = null;

		// The prefab arm sits at (0.13, 0.25, 0) under the "right" node.
		if(string.IsNullOrEmpty(avatarBody))
		{
            armObj = Instantiate(Resources.Load("players/p" + selectedBody + "/arm") as GameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

            armObj.transform.SetParent(parent_about_body);
            armObj.transform.localPosition = new Vector3(0.13f, 0.25f, 0);
            armObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			var tempArmPrefab = Resources.Load("players/default_arm") as GameObject;

            armObj = Instantiate(tempArmPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			//親を変更
            armObj.transform.SetParent(parent_about_body);

			//bodyの子になっているrendererを取得して更に子にする
			Transform tempBody = player.transform.Find("VoxelRenderer");
			// Debug.Break pauses the editor when the avatar body has no VoxelRenderer child.
			if(tempBody == null)
			{
				Debug.Break();
			}
            tempBody.transform.SetParent(player.transform.Find("body").transform);
			//avatarを取得
			setted_avatar_arm = GetAvatar(avatarBody,tempBody.transform,1);

			avatarDataLocal data = avatarDataLocal.LoadDataByName(avatarBody);

            setted_avatar_arm.transform.localScale = Vector3.one;
			setted_avatar_arm.transform.localPosition =  avatarDataLocal.FixArmOffset(data.right_arm_offseet,true);
            setted_avatar_arm.transform.localRotation =  Quaternion.identity;
            setted_avatar_arm.transform.SetParent(armObj.transform);

		}

		armObj.name = "arm";

		bool AvatarExist = avatarCard.CheckFileExist(avatarSword);
		if(equip)
		{
            if (sword != 0 && string.IsNullOrEmpty(avatarSword))
            {
                if ((GameObject)Resources.Load("equip/sword" + sword) != null)
                {
					// The sword goes under the voxel arm when one exists, otherwise under the
					// "right" node.
					Transform parent = setted_avatar_arm == null ? right.transform : setted_avatar_arm.transform;
					BindTraditionSword(parent,player);

                }
			}
			else if(!string.IsNullOrEmpty(avatarSword) & AvatarExist)
			{
				Transform parent = setted_avatar_arm == null ? right.transform : setted_avatar_arm.transform;
				BindAvatarSword(avatarSword,parent,player);
			}
		}
	}




	/// <summary>
	/// Resolves the shield level and shieldCutRate (preview and test play use level 2 → cut rate 1
	/// - 2/12 ≈ 0.83), rebuilds the "left" node and the left arm, and binds a prefab or avatar
	/// shield. Any old shield and left arm are destroyed first. If no shield object results, shield
	/// is set to 0, which switches off every shield animation call.
	/// </summary>
	public void setShield(GameObject player,int selectedBody,bool equip,int imgShield)
	{
		int num;


		if (imgShield == -999)
        {
            if (GC.nowPreview || GC.nowTestPlay)
            {
                int b = 2;

                shieldCutRate = 1f - ((b < 0 ? 0 : b > 12 ? 12 : b) / 12f);
                num = b + 1;
                shield = b + 1;
            }
            else
            {
                shieldCutRate = 1f - ((GM.MyData.shield < 0 ? 0 : GM.MyData.shield > 12 ? 12 : GM.MyData.shield) / 12f);
                num = GM.MyData.shield + 1;
                shield = GM.MyData.shield + 1;
            }
        }
        else
        {
            shield = imgShield;
            num = imgShield;
        }




        GameObject left = new GameObject();
        left.name = "left";
        left.transform.SetParent(player.transform.Find("body").transform);
        left.transform.localPosition = player.GetComponent<bodyData>().offsetShield;
		left.transform.localScale = player.GetComponent<bodyData>().offsetShieldScalse;

        if(player.transform.Find("body/shield"))
        {
            Destroy(player.transform.Find("body/shield").gameObject);

        }
        if(player.transform.Find("body/leftarm"))
        {
            Destroy(player.transform.Find("body/leftarm").gameObject);

		}

		int sel_level;
		// Left-arm variant: 1 when equipped with a shield or an avatar body, else 0. The prefab
		// path loads left_arm0 or left_arm1, and the avatar path loads voxel part 1 or 2.
		if(equip)
		{
            if (num == 0 && string.IsNullOrEmpty(avatarBody))
            {
				sel_level = 0;
			}
			else
			{
				sel_level = 1;
			}
		}else
		{
			sel_level = 0;
		}

		Transform parent_about_body = player.transform.Find("body").transform;

		GameObject tempLeftPrefab = null;
		GameObject leftarmBaseChara;
		GameObject leftavatarModel = null;

		if(string.IsNullOrEmpty(avatarBody) || !equip)
		{
			//bodyの内部に置く
			tempLeftPrefab = Resources.Load("players/p"+ selectedBody + "/left_arm" + sel_level) as GameObject;
            leftarmBaseChara = Instantiate(tempLeftPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			leftarmBaseChara.transform.SetParent(parent_about_body);
            leftarmBaseChara.transform.localScale = new Vector3(1, 1, 1);
            leftarmBaseChara.transform.localPosition = player.GetComponent<bodyData>().offsetLeftArm;
            leftarmBaseChara.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			int level = 1 + sel_level;
			tempLeftPrefab = Resources.Load("players/default_left_arm") as GameObject;
            leftarmBaseChara = Instantiate(tempLeftPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

			leftarmBaseChara.transform.SetParent(parent_about_body);
			leftavatarModel = GetAvatar(avatarBody,player.transform.Find("body/VoxelRenderer").transform,level);
			avatarDataLocal data = avatarDataLocal.LoadDataByName(avatarBody);

            leftavatarModel.transform.localScale = Vector3.one;
			leftavatarModel.transform.localPosition =  avatarDataLocal.FixArmOffset(data.left_arm_offseet,false);
            leftavatarModel.transform.localRotation =  Quaternion.identity;
            leftavatarModel.transform.SetParent(leftarmBaseChara.transform);
		}
		leftarmBaseChara.name = "leftarm";

		GameObject setted_avatar_shield = null;


		// A prefab shield is placed at a fixed offset under the "left" node, turned -90° on X.
		if (num != 0 & equip && string.IsNullOrEmpty(avatarShield))
        {
            if ((GameObject)Resources.Load("equip/shield" + num) != null)
            {
                setted_avatar_shield = Instantiate(Resources.Load("equip/shield" + num) as GameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
                setted_avatar_shield.transform.SetParent(left.transform.transform);
                setted_avatar_shield.name = "shield";
                setted_avatar_shield.transform.localScale = new Vector3(1, 1, 1);
                setted_avatar_shield.transform.localPosition = new Vector3(-0.157f, 0.1771653f, 0.1377953f);
                setted_avatar_shield.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            }
        }

		bool AvatarShieldLocalExist = avatarCard.CheckFileExist(avatarShield);
		// An avatar shield file, when present, replaces the prefab result.
		if(!string.IsNullOrEmpty(avatarShield) & equip & AvatarShieldLocalExist )
		{
			Transform parent = leftavatarModel == null ? left.transform : leftavatarModel.transform;
			setted_avatar_shield = SetAvatarShield(avatarShield, parent,left.transform);
		}

		if (setted_avatar_shield == null)
		{
			shield = 0;
		}
		else {
            // Only the player's own build (imgShield -999) gets a shield Animator, adding one when
            // the model has none.
            if (imgShield == -999)
            {
                if (setted_avatar_shield.GetComponent<Animator>() == null)
                {
                    setted_avatar_shield.AddComponent<Animator>();
                }
                animatorShield = setted_avatar_shield.GetComponent<Animator>();
            }
		}
	}

	/// <summary>
	/// Builds an avatar body: the default player prefab with a VoxelRenderer child raised 0.75,
	/// scaled 0.1 and turned 180°, loaded with part 0 of the named file.
	/// </summary>
	private GameObject SetAvatarBody(string filename)
	{
		GameObject Player = Instantiate(Resources.Load("players/defaultplayer") as GameObject,Vector3.zero, Quaternion.identity) as GameObject;
		GameObject renderer = Instantiate(Resources.Load("players/VoxelRenderer") as GameObject,Vector3.zero,Quaternion.identity) as GameObject;
		renderer.name = "VoxelRenderer";

		renderer.transform.SetParent(Player.transform);
		renderer.transform.localPosition = Vector3.up * 0.75f;
		renderer.transform.localScale = Vector3.one * 0.1f;
		renderer.transform.rotation = Quaternion.Euler(0,180,0);
		renderer.GetComponent<VoxelRenderer>().LoadDataByName(filename, 0);

		return Player;
	}

	/// <summary>
	/// Attaches a prefab sword. On a voxel arm it hangs from a "swordpoint" placed at the arm's
	/// lowest frontier plus (1.5, 2), turned (-90, 0, -180) and scaled 10. On a prefab arm it goes
	/// under armObj at the body's weapon offset, scaled to 0.4 of the body's weapon scale.
	/// </summary>
	GameObject BindTraditionSword(Transform parent,GameObject player)
	{
		GameObject sword_node = Instantiate(Resources.Load("equip/sword" + sword) as GameObject,Vector3.zero,Quaternion.identity) as GameObject;
		sword_node.name = "sword";

		if(parent.GetComponent<VoxelRenderer>() != null)
		{
			avatarDataLocal local_data = avatarDataLocal.LoadDataByName(avatarBody);
			GameObject swordpoint = new GameObject();
			swordpoint.name = "swordpoint";
			swordpoint.transform.SetParent(parent);
			Vector3 position_offset = new Vector3(1.5f,2f) + local_data.normal_arm_data.FindFrontier(Vector3.down);

			swordpoint.transform.localPosition = position_offset;
			swordpoint.transform.localRotation = Quaternion.Euler(-90,0,-180);
			swordpoint.transform.localScale = Vector3.one * 10;
			sword_node.transform.SetParent(swordpoint.transform);
			sword_node.transform.localPosition =  Vector3.zero;
			sword_node.transform.localRotation = Quaternion.identity;
			sword_node.transform.localScale = Vector3.one;
		}
		else
		{
			sword_node.transform.SetParent(armObj.transform);
			sword_node.name = "sword";

			sword_node.transform.localPosition = player.GetComponent<bodyData>().offsetWeapon;
			sword_node.transform.localRotation = Quaternion.Euler(-90, 0, 0);
			sword_node.transform.localScale = new Vector3(player.GetComponent<bodyData>().offsetWeaponScalse.x * 0.4f, player.GetComponent<bodyData>().offsetWeaponScalse.y * 0.4f, player.GetComponent<bodyData>().offsetWeaponScalse.z * 0.4f);
		}
		return sword_node;
	}
	/// <summary>
	/// Attaches an avatar sword from part 0 of its file. On a voxel arm the pose is set relative to
	/// that arm and SetParent keeps the world pose under armObj; otherwise it is parented first and
	/// posed in armObj space at 0.04 of the weapon scale.
	/// </summary>
	GameObject BindAvatarSword(string filename, Transform parent,GameObject player)
	{
		int level = 0;
		GameObject sword = GetAvatar(avatarSword,parent.transform,level);
		sword.name = "sword";
		if(parent.GetComponent<VoxelRenderer>() != null)
		{
			avatarDataLocal local_data = avatarDataLocal.LoadDataByName(avatarBody);
			sword.transform.localRotation = Quaternion.Euler(0,90,-90);
			sword.transform.localScale = Vector3.one;
			sword.transform.localPosition = local_data.normal_arm_data.FindFrontier(Vector3.down) + Vector3.down;
			sword.transform.SetParent(armObj.transform);
		}
		else
		{
			sword.transform.SetParent(armObj.transform);
			sword.transform.localRotation = Quaternion.Euler(0,90,90);
			sword.transform.localScale = new Vector3(player.GetComponent<bodyData>().offsetWeaponScalse.x * 0.04f, player.GetComponent<bodyData>().offsetWeaponScalse.y * 0.04f, player.GetComponent<bodyData>().offsetWeaponScalse.z * 0.04f);
			sword.transform.localPosition = new Vector3(0.05f,-0.1581f,-0.059f);
		}
		return sword;
	}

	/// <summary>
	/// Attaches an avatar shield from part 0 of its file. On a voxel arm it is placed one unit
	/// behind the arm's back frontier, then moved under trueParent keeping its world pose;
	/// otherwise it stays under parent at the fixed shield offset, scaled 0.04.
	/// </summary>
	GameObject SetAvatarShield(string filename,Transform parent,Transform trueParent)
	{
		int filesLevel = 0;
		GameObject shield = GetAvatar(filename,parent,filesLevel);
		shield.name = "shield";
		if(parent.GetComponent<VoxelRenderer>() != null)
		{
			avatarDataLocal local_data = avatarDataLocal.LoadDataByName(avatarBody);
			shield.transform.localRotation = Quaternion.identity;
			shield.transform.localScale = Vector3.one ;
			Vector3 back_offset = local_data.shield_arm_data.FindFrontier( Vector3.back) + Vector3.back;
			shield.transform.localPosition = back_offset;
			shield.transform.SetParent(trueParent);
		}
		else
		{
			shield.transform.localScale = Vector3.one *0.04f;
			shield.transform.localPosition = new Vector3(-0.157f,0.1771653f,0.1377953f);
			shield.transform.localRotation = Quaternion.Euler(0,180,0);
		}
		return shield;
	}

	/// <summary>
	/// Instantiates a VoxelRenderer at the origin, loads the given part of the named file into it
	/// and parents it, keeping the world pose; callers set local values afterwards.
	/// </summary>
	GameObject GetAvatar(string filename,Transform parent,int parts_id = 0)
	{
		GameObject avatar = Instantiate(Resources.Load("players/VoxelRenderer") as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
		avatar.GetComponent<VoxelRenderer>().LoadDataByName(filename, parts_id);
		avatar.transform.SetParent(parent);
		return avatar;
	}

    /// <summary>
    /// White normally, purple (0.61, 0.2, 0.83) while the poison view reports poison.
    /// </summary>
    public void setBaseCol()
    {

        baseCol = new Color(1, 1, 1);
        if (poisonView.GetComponent<poisonView>().nowPoison)
        {
            baseCol = new Color(0.61f, 0.2f, 0.83f);
        }
    }

    /// <summary>
    /// Repaints body, left arm, arm, shield and, for prefab bodies only, the sword with baseCol. It
    /// does nothing before a body exists, and it relies on the model node names setSword and
    /// setShield create.
    /// </summary>
    public void changeColor()
    {
        setBaseCol();
        if (BODY)
        {
            BODY.GetComponent<Renderer>().material.color = baseCol;
            player.transform.Find("body/leftarm").GetComponent<Renderer>().material.color = baseCol;
            if (shield != 0)
            {
                player.transform.Find("body/left/shield").GetComponent<Renderer>().material.color = baseCol;
            }
            player.transform.Find("body/right/arm").GetComponent<Renderer>().material.color = baseCol;
            if (sword != 0)
            {
				if(string.IsNullOrEmpty(GM.MyData.avatarData.EquiptingBody)){
					player.transform.Find("body/right/arm/sword").GetComponent<Renderer>().material.color = baseCol;
				}
            }
        }
    }

    /// <summary>
    /// Fires a fireball 0.7 above the player, in the facing given by direction_code, with the
    /// current attack point.
    /// </summary>
    public void magicWand()
    {
        GC.playSE(17);
        GameObject a = Instantiate(fireBall, this.transform.position + new Vector3(0, 0.7f, 0), Quaternion.identity) as GameObject;
        a.transform.SetParent(GC.UI3DCanvas.transform);
        a.transform.localPosition = this.transform.position + new Vector3(0, 0.7f, 0);
        a.GetComponent<fireball>().initialize(direction_code, GC.attackPoint);
    }

    public void onBttomBtn()
    {
        onBottom = true;
    }

    public void offBttomBtn()
    {
        onBottom = false;
    }

    // Update is called once per frame
    void Update()
    {


        // Per-frame input while playing. Camera and dash buttons are read whenever no panel,
        // dialogue or transit lock is up. Movement and item input run only when the player is
        // idle, alive, not warping, falling, skipping or on ice. Raft following runs every playing
        // frame.
        if (GC.nowPlaying)
        {
            if (!GC.panelActive && !GC.dialogueON && !GM.transitLock)
            {

                if (GC.Player0.GetButtonDown("BIRDVIEW"))
                {
                    mainController.IC.playingInput(true, "BIRDVIEW");
                    if (GM.viewMode3D)
                    {
                        camThirdperson.GetComponent<cameraTP>().changeViewOn();
                    }
                    else
                    {
                        cameraRef.changeViewOn();
                    }
                }

                if (GC.Player0.GetButtonUp("BIRDVIEW"))
                {
                    if (GM.viewMode3D)
                    {
                        camThirdperson.GetComponent<cameraTP>().changeViewOff();
                    }
                    else
                    {
                        cameraRef.changeViewOff();
                    }
                }

                // Dash lasts only while the button is held; jumpEnd reads it to repeat steps
                // without a pause.
                if (GC.Player0.GetButton("DASH"))
                {
                    mainController.IC.playingInput(true, "DASH");
                    nowDash = true;
                }
                else
                {
                    nowDash = false;
                }




                if (!GC.pause && !nowWarp && GC.playerStatus.hp > 0 && !pitfall && !GM.viewMode && !nowSkip && onIce == 0)
                {
                    if (!nowMoving)
                    {
                        // During an attack, movement input is ignored. After 3 s, a touch ends the
                        // attack.
                        if (!attack)
                        {
                            ///移動判定をここに置く
                            touchCheck();
                            checkController();
                        }
                        else
                        {
                            if (GC.nowPlaying)
                            {
                                atTime += Time.deltaTime;
                                if (Input.touchCount > 0 && atTime > 3)
                                {
                                    setAttack(false);
                                }
                            }
                        }
                    }

                    checkControllerButton();
                }
                else if (GC.pause)
                {
                    if (playPadOn)
                    {
                        playpadHide();
                    }
                }
                // Advances even without a touch; TouchPhase.Began resets it.
                tapTime += Time.deltaTime;

                // On a raft the cell follows the raft, or lastRaftPos while the raft is held at a
                // door cell, each frame.
                if (onRaft)
                {
                    if (!notwalkableRaft)
                    {
                        x = Mathf.RoundToInt(raftObj.transform.position.x / 1.6f);
                        y = Mathf.RoundToInt(raftObj.transform.position.z * -1 / 1.6f);
                    }
                    else
                    {
                        x = Mathf.RoundToInt(lastRaftPos.x / 1.6f);
                        y = Mathf.RoundToInt(lastRaftPos.z * -1 / 1.6f);
                    }
                    if (!moving)
                    {
                        xytemp = x + y * GC.newdungeon.map.xsize;
                        // Between steps, a raft that reports a door state at its cell and is not
                        // stable holds the player back at lastRaftPos. Once that clears, a held
                        // player steps off the raft and is tested for a pit.
                        if (raftObj.GetComponent<raft>().getDoorState(xytemp) && raftObj.GetComponent<raft>().nowStable == 0)
                        {
                            this.transform.position = lastRaftPos;
                            notwalkableRaft = true;
                        }
                        else
                        {
                            if (!notwalkableRaft)
                            {
                                lastRaftPos = raftObj.transform.position;
                                this.transform.position = raftObj.transform.position;
                            }
                            else
                            {
                                onRaft = false;
                                notwalkableRaft = false;
                                pitaFallCheck();
                            }

                        }
                        // Pickups and message clearing run once per new raft cell, not every
                        // frame.
                        if (lastRaftXy != xytemp)
                        {
                            checkDropItem();
                            if (GC.newdungeon.map.events[xytemp] != 0)
                            {
                                int option = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xytemp] - 1].getEventNum().action;

                                if(option == 49)
                                    GC.clearMessage();
                            }
                        }
                        lastRaftXy = xytemp;
                    }
                }

            }
        }

        // Long-press timer for the attack button. At 1 s the button grows to 1.3 once, signalling
        // it can be dragged.
        if (attackButtonPress)
        {
            attackButtonPressTime += Time.deltaTime;
            if (!attackBtnBig)
            {
                if (attackButtonPressTime > 1.0f)
                {
                    attackBtnBig = true;
                    LeanTween.scale(attackBtn, new Vector3(1.3f, 1.3f, 1.3f), 0.15f);
                }
            }
        }




    }

    /// <summary>
    /// Pins the player to the raft's current spot and marks the raft blocked, so Update makes them
    /// step off at the next clear frame.
    /// </summary>
    public void hitBarrierOnraft()
    {
        lastRaftPos = raftObj.transform.position;
        this.transform.position = lastRaftPos;
        notwalkableRaft = true;
    }

    /// <summary>
    /// Moves the selection bar to x = 223 + 148 × slot, so slot 2 sits at 519. With a controller
    /// the selected icon also grows to 1.1 and the others return to 1.
    /// </summary>
    void showItemSelect()
    {
        GC.itemPanel.transform.Find("selectBar").GetComponent<RectTransform>().anchoredPosition = new Vector2(223 + (148 * nowChooseItem), -112);
        if (mainController.IC.contollerGaming)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == nowChooseItem)
                {
                    LeanTween.scale(GC.itemPanel.transform.Find("scroll/item" + i).gameObject, new Vector3(1.1f, 1.1f, 1.1f), 0.1f).setEase(LeanTweenType.linear);
                }
                else
                {
                    LeanTween.scale(GC.itemPanel.transform.Find("scroll/item" + i).gameObject, new Vector3(1f, 1f, 1f), 0.1f).setEase(LeanTweenType.linear);
                }
            }
        }
    }

    /// <summary>
    /// Controller and keyboard handling for the idle player. Item selection wraps 0 to 3, the
    /// triggers and mouse wheel change it once per push, and USE ITEM dispatches on the slot. Then
    /// the first held direction among DOWN, LEFT, RIGHT and UP turns the player and, unless
    /// guarding, steps.
    /// </summary>
    void checkController()
    {



        if (GC.Player0.GetButtonDown("NEXT ITEM"))
        {
            mainController.IC.playingInput(true, "NEXT ITEM");
            nowChooseItem++;

            if (nowChooseItem > 3)
            {
                nowChooseItem = 0;
            }

            showItemSelect();
        }

        if (GC.Player0.GetButtonDown("PREV ITEM"))
        {
            mainController.IC.playingInput(true, "PREV ITEM");
            nowChooseItem--;

            if (nowChooseItem < 0)
            {
                nowChooseItem = 3;
            }

            showItemSelect();
        }

        if (GC.Player0.GetButtonDown("USE ITEM"))
        {
            mainController.IC.playingInput(true, "USE ITEM");
            switch (nowChooseItem)
            {
                case 0:
                    GC.itemBoxClick();
                    break;
                case 1:
                    GC.itemArrowClick();
                    break;
                case 2:
                    GC.itemBomClick();
                    break;
                case 3:
                    GC.itemWandClick();
                    break;
            }
        }

        // Triggers count past 0.35 and the wheel past 0.1. The latch stays set until the axis
        // drops back, so a held trigger moves one slot.
        if (GC.Player0.GetAxis("RTRIGER") > 0.35f || GC.Player0.GetAxis("MOUSEWHEEL") > 0.1f)
        {
            if (!Rtriger)
            {
                mainController.IC.playingInput(true, "RTRIGER");


                nowChooseItem++;

                if (nowChooseItem > 3)
                {
                    nowChooseItem = 0;
                }

                showItemSelect();

                Rtriger = true;
            }
        }
        else
        {
            Rtriger = false;
        }

        if (GC.Player0.GetAxis("LTRIGER") > 0.35f || GC.Player0.GetAxis("MOUSEWHEEL") < -0.1f)
        {
            if (!LTRIGER)
            {
                mainController.IC.playingInput(true, "LTRIGER");
                nowChooseItem--;

                if (nowChooseItem < 0)
                {
                    nowChooseItem = 3;
                }
                showItemSelect();

                LTRIGER = true;

            }
        }
        else
        {
            LTRIGER = false;
        }

        if (GC.Player0.GetButtonUp("VIEW MODE"))
        {

            if (!GM.viewMode)
            {
                mainController.IC.playingInput(true, "VIEW MODE");
                Debug.Log("VIEW MODE");
                cameraRef.checkViewRot();
            }
        }

        if (GC.Player0.GetButtonUp("3DMODE"))
        {
            if (!GM.viewMode)
            {
                mainController.IC.playingInput(true, "3DMODE");
                cameraRef.change3D();
            }
        }


        // Directions are ignored while a pad-driven step is in flight. The angles 60, 80, -30 and
        // -120 map to 180, 270, 90 and 0 in 2D. In 3D view DOWN, LEFT and RIGHT only turn relative
        // to the current facing without stepping, while UP keeps the facing and steps forward.
        if (!virtualPadMove)
        {
            if (GC.Player0.GetButton("DOWN") || GC.Player0.GetAxis("LVIRTICAL") < -0.35f)
            {
                if (!flickMove)
                {
                    mainController.IC.playingInput(true, "DOWN");
                    rotateCharactor(60);


                    if (!GM.viewMode3D)
                    {
                        if (!tapDeffence)
                        {
                            virtualPadMove = true;
                            nowMoving = true;
                            moveCharactor(direction);
                        }
                    }
                    return;
                }
            }



            if (GC.Player0.GetButton("LEFT") || GC.Player0.GetAxis("LHORIZON") < -0.35f)
            {
                if (!flickMove)
                {
                    mainController.IC.playingInput(true, "LEFT");
                    rotateCharactor(80);

                    if (!GM.viewMode3D)
                        {
                        if (!tapDeffence)
                        {

                            virtualPadMove = true;
                            nowMoving = true;
                            moveCharactor(direction);
                        }
                    }
                    return;
                }
            }


            if (GC.Player0.GetButton("RIGHT") || GC.Player0.GetAxis("LHORIZON") > 0.35f)
            {
                if (!flickMove)
                {
                    mainController.IC.playingInput(true, "RIGHT");
                    rotateCharactor(-30);

                    if (!GM.viewMode3D)
                        {

                        if (!tapDeffence)
                        {
                            virtualPadMove = true;
                            nowMoving = true;
                            moveCharactor(direction);
                        }
                    }
                    return;
                }
            }

            if (GC.Player0.GetButton("UP") || GC.Player0.GetAxis("LVIRTICAL") > 0.35f)
            {
                if (!flickMove)
                {
                    mainController.IC.playingInput(true, "UP");
                    rotateCharactor(-120);

                    if (!tapDeffence)
                        {
                        virtualPadMove = true;
                        nowMoving = true;
                        moveCharactor(direction);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Guard button: pressing while idle raises the guard, squashes the model and lifts the shield.
    /// Releasing drops the guard and calls moveCharactor(999), which matches no direction, so the
    /// model just hops in place and the landing chain restores scale and flags.
    /// </summary>
    void checkControllerButton()
    {

        if (GC.Player0.GetButtonDown("DEFENCE"))
        {
            mainController.IC.playingInput(true, "DEFENCE");
            if (!nowMoving)
            {
                tapDeffence = true;
                nowDeffece = true;
                LeanTween.scale(player, new Vector3(1.1f, 0.8f, 1.1f), 0.1f).setEase(LeanTweenType.linear);

                if (shield != 0)
                {
                    animatorShield.SetBool("isDeffence", true);
                }
            }
        }

        if (!GC.Player0.GetButton("DEFENCE"))
        {
            if (tapDeffence)
            {
                nowDeffece = false;
                if (shield != 0)
                {
                    animatorShield.SetBool("isDeffence", false);
                }
                virtualPadMove = true;
                moveCharactor(999);
                tapDeffence = false;
            }
        }

        if (GC.Player0.GetButtonUp("DEFENCE"))
        {
            if (tapDeffence)
            {

                nowDeffece = false;
                if (shield != 0)
                {
                    animatorShield.SetBool("isDeffence", false);
                }
                virtualPadMove = true;
                moveCharactor(999);
                tapDeffence = false;
            }
        }
    }

    /// <summary>
    /// Tints the down arrow red, records the held direction (0) and turns to it at once. The step
    /// itself starts when touchCheck sees the finger inside the pad and calls moveViretual. It is
    /// ignored on ice or during a flick.
    /// </summary>
    public void virtualPadDown()
    {
        if (onIce == 0)
        {
            if (!flickMove)
            {

                virtualPadOff();
                VirtualPad.transform.Find("down").GetComponent<Image>().color = new Color(1, 0, 0, 0.5f);
                virtualPadPress = true;
                virtualPadDirction = 0;
                virtualPadDirctionRotate = 60;
                rotateCharactor(virtualPadDirctionRotate);
            }
        }
    }

    public void virtualPadLeft()
    {
        if (onIce == 0)
        {
            if (!flickMove)
            {
                virtualPadOff();
                VirtualPad.transform.Find("left").GetComponent<Image>().color = new Color(1, 0, 0, 0.5f);
                virtualPadDirction = 1;
                virtualPadPress = true;
                virtualPadDirctionRotate = 80;
                rotateCharactor(virtualPadDirctionRotate);
            }
        }
    }

    public void virtualPadUp()
    {
        if (onIce == 0)
        {
            if (!flickMove)
            {
                virtualPadOff();
                VirtualPad.transform.Find("up").GetComponent<Image>().color = new Color(1, 0, 0, 0.5f);
                virtualPadDirction = 2;
                virtualPadPress = true;
                virtualPadDirctionRotate = -120;
                rotateCharactor(virtualPadDirctionRotate);
            }
        }
    }

    public void virtualPadRight()
    {
        if (onIce == 0)
        {
            if (!flickMove)
            {
                virtualPadOff();
                VirtualPad.transform.Find("right").GetComponent<Image>().color = new Color(1, 0, 0, 0.5f);
                virtualPadDirction = 3;
                virtualPadPress = true;
                virtualPadDirctionRotate = -30;
                rotateCharactor(virtualPadDirctionRotate);
            }
        }
    }

    /// <summary>
    /// Releasing any arrow untints the pad and marks no direction held, so moveViretual stops
    /// starting steps.
    /// </summary>
    public void virtualPadOff_down()
    {
        virtualPadOff();
        virtualPadDirction = -1;

    }

    public void virtualPadOff_left()
    {
        virtualPadOff();
        virtualPadDirction = -1;
    }

    public void virtualPadOff_up()
    {
        virtualPadOff();
        virtualPadDirction = -1;

    }

    public void virtualPadOff_right()
    {
        virtualPadOff();
        virtualPadDirction = -1;

    }

    /// <summary>
    /// Restores all four arrows to translucent white.
    /// </summary>
    public void virtualPadOff()
    {
        VirtualPad.transform.Find("down").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        VirtualPad.transform.Find("left").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        VirtualPad.transform.Find("up").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
        VirtualPad.transform.Find("right").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);

    }

    /// <summary>
    /// Starts a pad step in the current facing when a direction is held and nothing else owns the
    /// player. Unless a skip is running, the held arrow's angle is reapplied first. The step clears
    /// any confusion.
    /// </summary>
    void moveViretual()
    {
        if (GC.nowPlaying)
        {
            if (!GC.panelActive && !GC.dialogueON)
            {
                if (!playPad.activeSelf)
                {
                    if (!tapOn)
                    {
                        if (!virtualPadMove)
                        {
                            if (!nowMoving)
                            {
                                if (!attack)
                                {
                                    if (!GC.pause)
                                    {
                                        if (virtualPadDirction != -1)
                                        {
                                            if (GC.playerStatus.hp > 0 && !pitfall)
                                            {
                                                if (!nowSkip)
                                                {
                                                    if (virtualPadDirction != direction)
                                                    {
                                                        rotateCharactor(virtualPadDirctionRotate);

                                                    }
                                                }

                                                nowMoving = true;
                                                virtualPadMove = true;
                                                moveCharactor(direction);

                                                if (confuse > 0)
                                                {
                                                    confuse = 0;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After 0.3 s, if a pad direction is still recorded, clears it and steps once in the current
    /// facing.
    /// </summary>
    IEnumerator padChangeDirection()
    {
        yield return new WaitForSeconds(0.3f);
        if (virtualPadDirction != -1)
        {
            virtualPadDirction = -1;
            moveCharactor(direction);
        }
    }

    /// <summary>
    /// Routes the first touch. The attack button's square is left to the button's own handlers. A
    /// touch inside the pad's column below its centre drives moveViretual while an arrow is held.
    /// Any other touch inside the flick band becomes a flick, unless an arrow, the attack button or
    /// the bottom button is held. With no touch at all, an open tap is finished.
    /// </summary>
    void touchCheck()
    {

        if (Input.touchCount > 0)
        {
            touch = Input.GetTouch(0);
            if (touch.position.x <= attackPadPos.x + attackBtnWidth && touch.position.x >= attackPadPos.x - attackBtnWidth &&
            touch.position.y <= attackPadPos.y + attackBtnWidth && touch.position.y >= attackPadPos.y - attackBtnWidth)
            {

                Debug.Log("アタック");
            }
            else
            {

                if (GM.virtualPad && touch.position.x <= virtualPadPos.x + virtualPadWidth && touch.position.x >= virtualPadPos.x - virtualPadWidth && touch.position.y <= virtualPadPos.y)
                {

                    if (virtualPadPress)
                    {
                        moveViretual();
                    }
                }
                else
                {


                    if (!virtualPadPress)
                    {

                        if (!attackButtonPress)
                        {
                            if (!onBottom)
                            {
                                if (touchAreaTop > touch.position.y && touchAreaUnder < touch.position.y)
                                {
                                    flickMove = true;
                                    // Began records the start, Moved and Stationary steer and
                                    // slide, and Ended resolves the tap in touchEnded.
                                    switch (touch.phase)
                                    {
                                        case TouchPhase.Began:
                                            Debug.Log("touch began");
                                            startTap = touch.position;
                                            tapTime = 0;
                                            tapOn = true;
                                            nowDeffece = false;
                                            break;

                                        case TouchPhase.Moved:
                                        case TouchPhase.Stationary:
                                            if (tapOn)
                                            {

                                                // Holding still for 0.2 s while idle raises the
                                                // guard and shows the ring.
                                                if (tapTime > 0.2f)
                                                {
                                                    if (!nowMoving)
                                                    {
                                                        if (!slidemove)
                                                        {
                                                            nowDeffece = true;
                                                            if (shield != 0)
                                                            {
                                                                animatorShield.SetBool("isDeffence", true);
                                                            }
                                                        }
                                                    }
                                                    startCircle();
                                                }

                                                // Opens the pad where the finger is, converting the
                                                // screen point to canvas space.
                                                if (!playPad.activeSelf)
                                                {
                                                    playpadShow();
                                                    RectTransformUtility.ScreenPointToLocalPointInRectangle(GUIcanvas.transform as RectTransform, Input.mousePosition, GUIcanvas.worldCamera, out playPadpos);
                                                    playPad.transform.position = GUIcanvas.transform.TransformPoint(playPadpos);
                                                }

                                                dis = 120;

                                                if (!circleBig)
                                                {
                                                    if (playpadCount >= 3)
                                                    {
                                                        dis = 60;
                                                    }
                                                }
                                                else
                                                {
                                                    dis = 220;
                                                }

                                                // A drag past dis after 0.3 s slides a step. The
                                                // angle is atan2 of (start - current), plus 25°
                                                // outside the rotated view. A drag straight down
                                                // gives 0 + 25 = 25 → 180. A drag right gives -90 +
                                                // 25 = -65 → 90. A drag up gives 180 + 25 = 205 → 0.
                                                // A drag left gives 90 + 25 = 115 → 270.
                                                if (!circlePadCancel && Vector2.Distance(startTap, touch.position) > dis && tapTime > 0.3f)
                                                {
                                                    if (!virtualPadMove)
                                                    {
                                                        rotateCharactor(Mathf.Atan2(startTap.x - touch.position.x, startTap.y - touch.position.y) * Mathf.Rad2Deg + (GM.viewRotMode ? 0 : 25));
                                                        moveSlide();

                                                        nowDeffece = false;
                                                        if (shield != 0)
                                                        {
                                                            animatorShield.SetBool("isDeffence", false);
                                                        }

                                                    }
                                                    break;
                                                }

                                                // A hold past 1 s with at most one slide enlarges
                                                // the ring, raising the slide threshold to 220.
                                                if (tapTime > 1)
                                                {
                                                    if (!circleBig)
                                                    {
                                                        if (playpadCount <= 1)
                                                        {
                                                            circleToBig();
                                                            nowDeffece = true;
                                                        }

                                                    }
                                                }

                                                // Past GM.touchDistance the player turns toward the
                                                // drag, and in tap mode the faced arrow is shown.
                                                if (Vector2.Distance(startTap, touch.position) > GM.touchDistance)
                                                {
                                                    rotateCharactor(Mathf.Atan2(startTap.x - touch.position.x, startTap.y - touch.position.y) * Mathf.Rad2Deg + (GM.viewRotMode ? 0 : 25));

                                                    if (!playpadCircleOn)
                                                    {
                                                        if (GM.tapMode)
                                                        {
                                                            setPlayPad();
                                                        }
                                                    }
                                                }

                                                LeanTween.scale(player, new Vector3(1.1f, 0.8f, 1.1f), 0.1f).setEase(LeanTweenType.linear);
                                            }
                                            else
                                            {
                                                startTap = touch.position;
                                                tapTime = 0;
                                                tapOn = true;
                                            }



                                            break;

                                        case TouchPhase.Canceled:

                                            Debug.Log("CANCEL");
                                            break;
                                        // A cancelled touch is only logged. The no-touch branch
                                        // below still calls touchEnded once the finger is gone
                                        // while a tap is open.
                                        case TouchPhase.Ended:
                                            Debug.Log("END");
                                            touchEnded();

                                            break;
                                    }
                                }
                            }
                        }

                    }
                }



            }

        }
        else
        {
            virtualPadPress = false;
            if (tapOn)
            {
                touchEnded();
            }
        }



    }

    /// <summary>
    /// Resolves a lifted touch. After slides the player stops in place. A tap shorter than 0.5 s
    /// either steps in the facing the drag set (tap mode), steps forward (tap mode without drag),
    /// or aims from the screen centre and steps when the touch lies more than 140 px from it.
    /// Longer holds just stop. Guard, confusion and the pad direction are cleared every time.
    /// </summary>
    void touchEnded()
    {
        playpadHide();
        nowDeffece = false;
        circlePadCancel = false;
        tapOn = false;

        if (slidemove)
        {
            slidemove = false;
            moveCharactor(999);
        }
        else
        {
            if (tapTime < 0.5f)
            {
                if (shield != 0)
                {
                    animatorShield.SetBool("isDeffence", false);
                }
                nowMoving = true;
                if (Vector2.Distance(startTap, touch.position) > GM.touchDistance)
                {
                    if (GM.tapMode)
                    {
                        moveCharactor(direction);
                    }
                    else
                    {
                        moveCharactor(999);
                    }
                }
                else
                {
                    if (GM.tapMode)
                    {
                        if (confuse > 0)
                        {
                            rotate180();
                            if (confuse > 0)
                            {
                                confuse = 0;
                            }

                        }
                        moveCharactor(direction);
                    }
                    else
                    {
                        // Tap-to-point: the angle from the screen centre uses the same atan2 and
                        // 25° offset as flicks, so a tap below the centre faces 180.
                        angle = Mathf.Atan2(plscr.x - touch.position.x, plscr.y - touch.position.y) * Mathf.Rad2Deg + (GM.viewRotMode ? 0 : 25);
                        rotateCharactor(angle);

                        if (Vector2.Distance(plscr, Input.mousePosition) > 140)
                        {
                            moveCharactor(direction);
                            setPlayPad();
                        }
                        else
                        {
                            moveCharactor(999);
                        }

                    }
                }
            }
            else
            {
                moveCharactor(999);
            }
        }

        if (confuse > 0)
        {
            confuse = 0;
        }

        if (shield != 0)
        {
            animatorShield.SetBool("isDeffence", false);
        }

        virtualPadDirction = -1;

    }

    /// <summary>
    /// Turns the player around: 90 becomes 270 and code 3 becomes 1. Unlike rotateCharactor it
    /// ignores view mode and the 3D turn lockout.
    /// </summary>
    void rotate180()
    {
        direction += 180;
        direction %= 360;
        direction_code = (direction_code + 2) & 3;
        LeanTween.rotate(this.gameObject, new Vector3(0, direction, 0), 0.1f).setEase(LeanTweenType.linear);
    }

    /// <summary>
    /// One slide step during a drag. It counts slides and shrinks the ring from the third, enables
    /// only the faced ring arrow and steps in the current facing. It is ignored while a pad-driven
    /// step is in flight.
    /// </summary>
    void moveSlide()
    {
        if (!virtualPadMove)
        {
            if (!slidemove)
            {
                playpadCount = 0;
            }

            slidemove = true;


            playpadCount++;
            if (playpadCount >= 3)
            {
                if (!playPadmall)
                {
                    LeanTween.scale(playpadCiecle, new Vector3(0.6f, 0.6f, 0.6f), 0.1f);
                    playPadmall = true;
                    circleBig = false;
                }
            }

            playPad_up.SetActive(false);
            playPad_down.SetActive(false);
            playPad_left.SetActive(false);
            playPad_right.SetActive(false);
            cir_down.GetComponent<Button>().interactable = false;
            cir_left.GetComponent<Button>().interactable = false;
            cir_right.GetComponent<Button>().interactable = false;
            cir_up.GetComponent<Button>().interactable = false;

            switch ((int)direction)
            {
                case 180:
                    {
                        virtualPadMove = true;
                        cir_down.GetComponent<Button>().interactable = true;

                        moveCharactor(direction);

                    }
                    break;
                case 270:
                    {
                        virtualPadMove = true;
                        nowMoving = true;
                        cir_left.GetComponent<Button>().interactable = true;

                        moveCharactor(direction);

                    }
                    break;
                case 90:
                    {
                        virtualPadMove = true;
                        nowMoving = true;
                        cir_right.GetComponent<Button>().interactable = true;
                        moveCharactor(direction);
                    }
                    break;
                case 0:
                    {
                        virtualPadMove = true;
                        nowMoving = true;
                        cir_up.GetComponent<Button>().interactable = true;

                        moveCharactor(direction);
                    }
                    break;
            }
        }
    }

    public void presEnd()
    {
    }



    void startCircle()
    {
        if (!playpadCircleOn)
        {
            playpadCircleOn = true;
            circleShow();
        }
    }

    void circleShow()
    {
        LeanTween.scale(playpadCiecle, new Vector3(1f, 1f, 1f), 0.1f);
        playpadCiecle.GetComponent<CanvasGroup>().alpha = 1;
    }

    /// <summary>
    /// Collapses the ring to 0.3, then hidepl deactivates the pad.
    /// </summary>
    void circleHide()
    {
        LeanTween.scale(playpadCiecle, new Vector3(0.30f, 0.30f, 0.30f), 0.1f).setOnComplete(hidepl);
    }

    void circleToBig()
    {
        circleBig = true;
        LeanTween.scale(playpadCiecle, new Vector3(1.6f, 1.6f, 1.6f), 0.1f);
        playPadmall = false;
    }

    /// <summary>
    /// Closes the pad for the touch: animates the ring away if it was open, else hides at once, and
    /// resets the big-ring and slide-count state.
    /// </summary>
    void playpadHide()
    {
        playPadOn = false;
        if (playpadCircleOn)
        {
            playpadCircleOn = false;
            playPadmall = false;
            cir_down.GetComponent<Button>().interactable = false;
            cir_left.GetComponent<Button>().interactable = false;
            cir_right.GetComponent<Button>().interactable = false;
            cir_up.GetComponent<Button>().interactable = false; ;
            circleHide();
        }
        else
        {
            hidepl();
        }
        circleBig = false;
        playpadCount = 0;
    }

    void hidepl()
    {
        playPad.SetActive(false);
        playpadCiecle.SetActive(false);
        playpadCiecle.GetComponent<CanvasGroup>().alpha = 0;
    }

    /// <summary>
    /// Activates the pad and ring with all four arrows hidden; setPlayPad later shows one.
    /// </summary>
    void playpadShow()
    {
        playPadOn = true;
        playPad.SetActive(true);
        playpadCiecle.SetActive(true);
        playPad_up.SetActive(false);
        playPad_down.SetActive(false);
        playPad_left.SetActive(false);
        playPad_right.SetActive(false);
    }

    /// <summary>
    /// Shows only the arrow matching the current facing.
    /// </summary>
    void setPlayPad()
    {

        playPad_up.SetActive(false);
        playPad_down.SetActive(false);
        playPad_left.SetActive(false);
        playPad_right.SetActive(false);

        switch ((int)direction)
        {
            case 180:
                {

                    playPad_down.SetActive(true);
                }
                break;
            case 270:
                {
                    playPad_left.SetActive(true);
                }
                break;
            case 90:
                {
                    playPad_right.SetActive(true);
                }
                break;
            case 0:
                {
                    playPad_up.SetActive(true);
                }
                break;
        }
    }


    /// <summary>
    /// Turns the facing from a flick or pad angle. In 2D, [-20, 70) gives 180, [70, 160] gives 270,
    /// (-20, -110) gives 90 and anything else gives 0. In 3D the same bands turn relative to the
    /// current facing by 180, -90 and +90, with the last band ignored, and lock turning for 0.2 s;
    /// for example 270 + 180 = 450 wraps to 90. Confusion then flips the result, and the object
    /// rotates over 0.1 s. All of it is skipped during the lockout.
    /// </summary>
    void rotateCharactor(float angle)
    {
        if (!btnUP)
        {
            if (angle < 70 && angle >= -20)
            {
                if (GM.viewMode3D)
                {
                    direction += 180;
                    if (direction == 360)
                    {
                        direction = 0;
                    }
                    if (direction == 450)
                    {
                        direction = 90;
                    }
                    btnUP = true;
                    StartCoroutine(rotateBtnWait());
                }
                else
                {
                    direction = 180;
                }
            }
            else if (angle >= 70 && angle <= 160)
            {
                if (GM.viewMode3D)
                {
                    direction -= 90;
                    if (direction < 0)
                    {
                        direction = 270;
                    }
                    btnUP = true;
                    StartCoroutine(rotateBtnWait());
                }
                else
                {
                    direction = 270;
                }
            }
            else if (angle < -20 && angle > -110)
            {
                if (GM.viewMode3D)
                {
                    direction += 90;
                    if (direction > 270)
                    {
                        direction = 0;
                    }
                    btnUP = true;
                    StartCoroutine(rotateBtnWait());
                }
                else
                {
                    direction = 90;
                }
            }
            else if (!GM.viewMode3D)
            {
                direction = 0;
            }

            setDirCode();
            if (confuse > 0)
            {
                direction = (direction + 180) % 360;
                direction_code = (direction_code + 2) & 3;
            }


            LeanTween.rotate(this.gameObject, new Vector3(0, direction, 0), 0.1f).setEase(LeanTweenType.linear);
        }
    }

    IEnumerator rotateBtnWait()
    {
        yield return new WaitForSeconds(0.2f);
        btnUP = false;
    }

    /// <summary>
    /// Derives direction_code from the degree facing; other angles leave the code unchanged.
    /// </summary>
    void setDirCode()
    {
        switch ((int)direction)
        {
            case 180:
                {
                    direction_code = 0;
                }
                break;
            case 270:
                {
                    direction_code = 1;
                }
                break;
            case 90:
                {
                    direction_code = 3;
                }
                break;
            case 0:
                {
                    direction_code = 2;
                }
                break;
        }
    }

    /// <summary>
    /// Turns using the angle whose 2D band lands on the next facing: down → left → up → right →
    /// down. In 3D view the same angles give relative turns.
    /// </summary>
    public void rotateRight()
    {
        switch (direction_code)
        {
            case 0:
                {
                    rotateCharactor(80);
                }
                break;
            case 1:
                {
                    rotateCharactor(-120);
                }
                break;
            case 2:
                {
                    rotateCharactor(-30);
                }
                break;
            case 3:
                {
                    rotateCharactor(60);
                }
                break;
        }
    }

    /// <summary>
    /// Reverse of rotateRight: down → right → up → left → down in 2D view.
    /// </summary>
    public void rotateLeft()
    {
        switch (direction_code)
        {
            case 0:
                {
                    rotateCharactor(-30);
                }
                break;
            case 1:
                {
                    rotateCharactor(60);
                }
                break;
            case 2:
                {
                    rotateCharactor(80);
                }
                break;
            case 3:
                {
                    rotateCharactor(-120);
                }
                break;
        }
    }

    /// <summary>
    /// Same mapping as setDirCode, exposed for callers outside this class.
    /// </summary>
    public void setDiectionCode()
    {
        switch ((int)direction)
        {
            case 180:
                {
                    direction_code = 0;
                }
                break;
            case 270:
                {
                    direction_code = 1;
                }
                break;
            case 90:
                {
                    direction_code = 3;
                }
                break;
            case 0:
                {
                    direction_code = 2;
                }
                break;
        }
    }

    /// <summary>
    /// Forces a step toward dir, for example from a cell event. The facing is set now and the step
    /// queued in nextSkip with onIce 3. During a start event or a warp landing the step starts at
    /// once. Otherwise the current step's jumpEnd resets onIce to 0 and starts it.
    /// </summary>
    public void skipCharactor(float dir)
    {
        nextSkip = dir;
        nowMoving = true;

        nowSkip = true;
        onIce = 3;
        direction = dir;

        setDiectionCode();
        if (nowStartEvent)
        {
            nowStartEvent = false;
            onIce = 0;
            LeanTween.rotate(this.gameObject, new Vector3(0, nextSkip, 0), 0.1f).setEase(LeanTweenType.linear);
            nowSkip = false;
            moveCharactor(nextSkip);
        }
        else
        {

            if (wapEndnow)
            {
                onIce = 0;
                LeanTween.rotate(this.gameObject, new Vector3(0, nextSkip, 0), 0.1f).setEase(LeanTweenType.linear);
                moveCharactor(nextSkip);
                nowSkip = false;
            }
        }
    }

    void stopAnime()
    {
        LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.05f);
    }

    /// <summary>
    /// Starts one step toward dir (180 down, 270 left, 90 right, 0 up; any other value hops in
    /// place). The cell changes only if moveCheck allows it. The object then slides to the cell, or
    /// to the raft, over moveSpeed while the model rises 0.2 in half that time. JumpHighPosition
    /// takes over at the apex. On an ice slide (onIce 2) the model stays level.
    /// </summary>
    public void moveCharactor(float dir)
    {

        // Only the call that raises the counter to 1 proceeds; a nested or overlapping call is
        // undone and ignored until jumpEnd lowers it.
        TestJumpCount++;

        if (TestJumpCount > 1)
        {
            TestJumpCount--;
        }
        else
        {

            fx = x;
            fy = y;


            itemLock = true;
            if (confuse > 0)
            {
                confuse = 0;
            }

            // A stop charge cancels the move; on an ice slide it also plays the small stop hop.
            if (stopPanelCount > 0)
            {
                stopPanelCount--;
                if (onIce == 2)
                {
                    LeanTween.moveLocal(player, new Vector3(0, 0.2f, 0), 0.05f).setOnComplete(stopAnime);
                }
            }
            else
            {
                switch ((int)dir)
                {
                    case 180:

                        fy++;
                        if (moveCheck(x, y + 1))
                        {
                            y++;
                        }

                        break;
                    case 270:
                        fx--;
                        if (moveCheck(x - 1, y))
                        {
                            x--;
                        }

                        break;
                    case 90:
                        fx++;
                        if (moveCheck(x + 1, y))
                        {
                            x++;
                        }

                        break;
                    case 0:
                        fy--;
                        if (moveCheck(x, y - 1))
                        {
                            y--;
                        }

                        break;
                }
            }

            fx = -99;
            fy = -99;


            moving = true;

            if (onRaft)
            {
                LeanTween.moveLocal(this.gameObject, new Vector3(raftObj.transform.localPosition.x, 0, raftObj.transform.localPosition.z), GC.playerStatus.moveSpeed).setEase(LeanTweenType.linear);
            }
            else
            {
                LeanTween.moveLocal(this.gameObject, new Vector3(x * 1.6f, 0, y * 1.6f * -1), GC.playerStatus.moveSpeed).setEase(LeanTweenType.linear);
            }
            // With moveSpeed 0.2 the rise takes 0.1 s and the landing 0.05 s, so the model lands
            // 0.05 s before the 0.2 s cell slide ends.
            if (onIce != 2)
            {
                LeanTween.scale(player, new Vector3(1f, 1.2f, 1f), GC.playerStatus.moveSpeed / 2).setEase(LeanTweenType.linear);
                LeanTween.moveLocal(player, new Vector3(0, 0.2f, 0), GC.playerStatus.moveSpeed / 2).setEase(LeanTweenType.linear).setOnComplete(JumpHighPosition);

                LeanTween.moveLocal(rightArm, new Vector3(0, 0.1f, 0), 0.1f).setOnComplete(armEnd);
                LeanTween.moveLocal(leftArm, new Vector3(0, 0.1f, 0), 0.1f);
            }
            else
            {
                LeanTween.moveLocal(player, new Vector3(0, 0, 0), GC.playerStatus.moveSpeed / 2).setEase(LeanTweenType.linear).setOnComplete(JumpHighPosition);
            }
        }
    }

    void armEnd()
    {
        LeanTween.moveLocal(rightArm, new Vector3(0, 0, 0), 0.1f).setEase(LeanTweenType.linear);
        LeanTween.moveLocal(leftArm, new Vector3(0, 0, 0), 0.1f);


    }

    void attackEnd()
    {
        LeanTween.move(this.gameObject, new Vector3(x * 1.6f, 0, y * 1.6f * -1), 0.05f).setEase(LeanTweenType.linear);

    }

    /// <summary>
    /// Apex of a hop. A pit target drops the model 2.1 below and calls pitfallDead, with the return
    /// cell closed to monsters first. Otherwise the player is released (unless a skip is chained),
    /// a safe cell is recorded and the model lands in a quarter of moveSpeed to jumpEnd. On a new
    /// cell the old cell's after-event runs, then the new cell's event unless falling.
    /// </summary>
    void JumpHighPosition()
    {
        jumpStart = false;
        if (GC.playerStatus.hp > 0)
        {
            int xy = x + y * GC.newdungeon.map.xsize;

            if (lastxy != xy)
            {
                eventPitfall = false;
            }

            LeanTween.scale(player, new Vector3(1f, 1f, 1f), GC.playerStatus.moveSpeed / 2).setEase(LeanTweenType.linear);
            if (pitfall)
            {
                pitfallJump = true;
                setPrepitfallDead();
                LeanTween.moveLocal(player, new Vector3(0, -2.1f, 0), GC.playerStatus.moveSpeed / 2).setEase(LeanTweenType.linear).setOnComplete(pitfallDead);
            }
            else
            {
                if (!nowSkipJump)
                {
                    nowMoving = false;
                }

                // Only ordinary landings are recorded as return points: not on skips, rafts, ice,
                // warps or pit hops.
                if (!nowSkip && !onRaft && onIce == 0 && !nowWarp && !pitfallJump)
                {
                    setLastPosition();
                }
                jumpStart = true;
                LeanTween.moveLocal(player, new Vector3(0, 0, 0), GC.playerStatus.moveSpeed / 4).setEase(LeanTweenType.linear).setOnComplete(jumpEnd);
            }

            GC.playSE(6);


            if (lastxy != xy)
            {
                if (GC.newdungeon.map.events[lastxy] != 0)
                {
                    if (!pitfallReturnEv)
                    {
                        GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[lastxy] - 1].getEventNum(), true);
                    }
                }

                if (!pitfall)
                {
                    checkEvent(xy);
                }
            }


            pitfallReturnEv = false;
            lastxy = xy;
            moving = false;


        }
        else
        {
            player.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Appends the current cell to the resurrect ring unless its event action is one of the listed
    /// codes; cells without events are always appended.
    /// </summary>
    void setLastPosition()
    {
        int xy = this.x + this.y * GC.newdungeon.map.xsize;

        if (GC.newdungeon.map.events[xy] != 0)
        {
            int option = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum().action;

            if (option == 9
                || option == 10
                || option == 17
                || option == 20
                || option == 30
                || option == 42
                || option == 131
                || option == 132
                || option == 133)
            {
            }
            else
            {
                setResurrectPoint(x, y);
            }
        }
        else
        {
            setResurrectPoint(x, y);
        }

    }

    /// <summary>
    /// Waits 8 ms, then picks up items and continues the ice slide in the current facing.
    /// </summary>
    IEnumerator firstIcewait()
    {
        yield return new WaitForSeconds(0.008f);
        checkDropItem();
        moveCharactor(direction);
    }

    /// <summary>
    /// Landing of a hop. It settles ice and skip states, releases the step counter and continues
    /// ice slides or queued skips. It also releases pad-driven steps after 0.05 s (at once when
    /// dashing), picks up items and checks for a pit unless paused.
    /// </summary>
    void jumpEnd()
    {
        jumpStart = false;
        // A stopped slide or a warp landing ends ice state and records this cell as safe.
        if (onIce == 3)
        {
            onIce = 0;
            setLastPosition();
        }
        else if (nowWarp)
        {
            onIce = 0;
            setLastPosition();
        }
        TestJumpCount--;

        // Entering ice (1) becomes sliding (2) with a delayed next step, and each sliding landing
        // steps again at once. A landing that entered ice with onIce 5 becomes 1, so its slide
        // starts after the next landing.
        if (onIce == 1)
        {
            onIce = 2;
            StartCoroutine(firstIcewait());
        }
        else if (onIce == 2)
        {
            checkDropItem();
            moveCharactor(direction);
        }

        if (onIce == 5)
        {
            onIce = 1;
        }

        checkDropItem();
        skipLoop = false;
        // A queued skip restarts movement here unless the player is still sliding, in which case
        // only the facing turns and the slide carries the skip.
        if (nowSkip)
        {
            if (onIce != 2)
            {
                nowSkipJump = true;
                nowSkip = false;

                LeanTween.rotate(this.gameObject, new Vector3(0, nextSkip, 0), 0.1f).setEase(LeanTweenType.linear);
                moveCharactor(nextSkip);
                skipLoop = true;
            }
            else
            {

                LeanTween.rotate(this.gameObject, new Vector3(0, nextSkip, 0), 0.1f).setEase(LeanTweenType.linear);
            }
        }
        else
        {
            nowMoving = false;
            nowSkipJump = false;
        }


        if (virtualPadMove)
        {
            if (!skipLoop)
            {
                if (!nowDash)
                {
                    StartCoroutine(virtualWait());
                }
                else
                {
                    virtualPadMove = false;
                }
            }

        }
        else
        {
            flickMove = false;
        }

        // Items stay locked while a slide continues.
        if (nowSkip || onIce != 2)
        {
            itemLock = false;
        }

        pitfallJump = false;


        if (!GC.pause)
        {
            pitaFallCheck();
        }

    }

    IEnumerator endIceWait()
    {
        yield return new WaitForSeconds(0.08f);
        if (onIce == 3)
        {
            onIce = 0;
        }
    }

    /// <summary>
    /// Short gap after a pad-driven step so a held arrow does not start the next step in the same
    /// frame.
    /// </summary>
    IEnumerator virtualWait()
    {
        yield return new WaitForSeconds(0.05f);

        virtualPadMove = false;
    }



    /// <summary>
    /// When the dungeon is not cleared and grave messages are enabled, shows each grave message on
    /// the player's cell and collects its gold once by zeroing it after pickup.
    /// </summary>
    public void checkDropDying()
    {

        if (GC.newdungeon.dyingMessages != null & !GC.newdungeon.dungeonClear)
        {
            if(GM.gravestoneMSG)
            {

            foreach (dyingMessageData a in GC.newdungeon.dyingMessages)
            {
                if (x == a.x && y == a.y)
                {
                    GC.makeDyingMessage(a.message, (a.x + a.y * GC.newdungeon.map.xsize).ToString());

                    if (a.gold > 0)
                    {
                        Destroy(a.goldObject.gameObject);
                        GC.getGold(a.gold);
                        GC.playSE(24);
                        a.gold = 0;
                    }

                }
            }
            }

        }
    }

    /// <summary>
    /// Collects every active dropped item on the player's cell. For actions 37, 1170, 38, 39 and 88
    /// the item is removed only when GC.makeGetItem returns true, so it stays on the floor
    /// otherwise. Actions 40, 139 and 146 are always consumed. Score is added for the first six
    /// actions only.
    /// </summary>
    public void checkDropItem()
    {
        checkDropDying();

        foreach (eventAction a in GC.newdungeon.dropItems)
        {
            if (x == a.x && y == a.y)
            {
                if (a.active)
                {
                    switch (a.action)
                    {
                        case 37:
                        case 1170:
                            {
                                if (GC.makeGetItem(new Vector3(0, 0, 0), a.option[0], 2))
                                {
                                    GC.addScore(50);
                                    Destroy(a.eventObj);
                                    GC.playSE(26);
                                    a.active = false;
                                }
                            }
                            break;
                        case 38:
                            {
                                if (GC.makeGetItem(new Vector3(0, 0, 0), a.option[0], 1))
                                {
                                    GC.addScore(50);
                                    Destroy(a.eventObj);
                                    GC.playSE(26);
                                    a.active = false;
                                }
                            }
                            break;
                        case 39:
                            {
                                if (GC.makeGetItem(new Vector3(0, 0, 0), a.option[0], 3))
                                {
                                    GC.addScore(50);
                                    Destroy(a.eventObj);
                                    GC.playSE(26);
                                    a.active = false;
                                }
                            }
                            break;
                        case 88:
                            {
                                if (GC.makeGetItem(new Vector3(0, 0, 0), a.option[0], 4))
                                {
                                    GC.addScore(50);
                                    Destroy(a.eventObj);
                                    GC.playSE(26);
                                    a.active = false;
                                }
                            }
                            break;
                        case 40:
                            GC.addScore(50);
                            GC.makeGetItem(new Vector3(0, 0, 0), a.option[0], 5);
                            Destroy(a.eventObj);
                            GC.playSE(26);
                            a.active = false;
                            break;
                        case 139:
                            GC.makeGetItem(new Vector3(0, 0, 0), 1, 6);
                            Destroy(a.eventObj);
                            GC.playSE(26);
                            a.active = false;
                            break;
                        case 146://CustomedItem
							{
                                GC.makeGetItem(new Vector3(0, 0, 0), 1, 13 + a.option[0]);
                                Destroy(a.eventObj);
                                GC.playSE(11);
                                a.active = false;

                                break;
							}
                    }

                }
            }
        }
    }

    /// <summary>
    /// Saves the return cell's monster-walkable flag in monpit and sets it false; fromPitformEnd5
    /// restores the saved value on that cell.
    /// </summary>
    void setPrepitfallDead()
    {
        if (getResurrectPoint() != -1)
        {
            monpit = GC.newdungeon.map.monserWalkable[getResurrectPoint()];
            GC.newdungeon.map.monserWalkable[getResurrectPoint()] = false;
        }

    }

    /// <summary>
    /// Pit damage by the cell's water value: 20 for 2, 30 for 3, 10 for anything else. A fatal fall
    /// ends the game; otherwise blood spawns and reTryFromPitfall starts the return after 1.5 s
    /// with nowWarp set.
    /// </summary>
    void pitfallDead()
    {

        switch (GC.newdungeon.map.water[x + y * GC.newdungeon.map.xsize])
        {
            case 2:
                GC.playerStatus.hp -= 20;
                break;
            case 3:
                GC.playerStatus.hp -= 30;
                break;
            default:
                GC.playerStatus.hp -= 10;
                break;
        }

        playpadHide();
        nowDeffece = false;
        circlePadCancel = false;
        GC.setStatus();

        if (GC.playerStatus.hp <= 0)
        {
            mainController.SteamController.UnlockAchievement(4);
            GC.playerStatus.hp = 0;
            nowMoving = false;
            dead();
        }
        else
        {
            onIce = 0;
            GC.playSE(32);
            Instantiate(bloodParticle, new Vector3(player.transform.position.x, 2f, player.transform.position.z), Quaternion.identity);
            nowWarp = true;
            StartCoroutine(reTryFromPitfall());
        }
    }

    /// <summary>
    /// Lifts the model 1.6 over 0.5 s before fromPitformEnd1 carries it to the return cell; skipped
    /// if the player died meanwhile.
    /// </summary>
    IEnumerator reTryFromPitfall()
    {
        yield return new WaitForSeconds(1.5f);
        if (GC.playerStatus.hp > 0)
        {
            LeanTween.moveLocal(player, new Vector3(0, 1.6f, 0), 0.5f).setEase(LeanTweenType.linear).setOnComplete(fromPitformEnd1);
        }
    }

    void endRaftgo()
    {
        onRaft = true;
        endRaftinit();
    }

    /// <summary>
    /// Clears the step and fall flags and takes the grid cell from the raft's position after a
    /// return to the raft.
    /// </summary>
    void endRaftinit()
    {
        TestJumpCount = 0;
        pitfall = false;
        nowMoving = false;
        nowWarp = false;
        flickMove = false;
        moving = false;
        virtualPadMove = false;
        x = Mathf.RoundToInt(raftObj.transform.position.x / 1.6f);
        y = Mathf.RoundToInt(raftObj.transform.position.z * -1 / 1.6f);
    }

    /// <summary>
    /// Return from a pit. If the ring yields a cell, the player glides there in 0.8 s and continues
    /// with fromPitformEnd2. A -1 return point sends the player back to firstRaft, boarding it if
    /// it is still active. Each stage checks hp, so death stops the chain.
    /// </summary>
    public void fromPitformEnd1()
    {
        if (GC.playerStatus.hp > 0)
        {
            if (getResurrectPoint() != -1)
            {

                // A ball sitting on the return cell suppresses the next leave event, so the ball's
                // cell does not fire as the player lands there.
                for (int i = 0; i < GC.newdungeon.activeEvents.Count; i++)
                {
                    int option = GC.newdungeon.activeEvents[i].action;
                    if (option == 13)
                    {
                        if (GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().placeCheck(getResurrectPoint_X(), getResurrectPoint_Y()))
                        {
                            pitfallReturnEv = true;
                        }
                    }
                }

                x = getResurrectPoint_X();
                y = getResurrectPoint_Y();
                LeanTween.moveLocal(this.gameObject, new Vector3(getResurrectPoint_X() * 1.6f, 0, getResurrectPoint_Y() * 1.6f * -1), 0.8f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(fromPitformEnd2);
            }
            else
            {
                raftObj = firstRaft;
                if (firstRaft.GetComponent<raft>().active)
                {
                    LeanTween.moveLocal(this.gameObject, raftObj.transform.position, 0.2f).setEase(LeanTweenType.linear).setOnComplete(endRaftgo);
                }
                else
                {
                    onRaft = false;
                    LeanTween.moveLocal(this.gameObject, new Vector3(raftObj.transform.position.x, 0, raftObj.transform.position.z), 0.2f).setEase(LeanTweenType.linear).setOnComplete(endRaftinit);
                }
                LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.2f).setEase(LeanTweenType.linear);
                nowMoving = false;
                nowWarp = false;
                pitfallJump = false;
                flickMove = false;
                pitfall = false;
                itemLock = false;
                moving = false;
                virtualPadMove = false;
				warpTime = 0;
            }
        }
    }

    /// <summary>
    /// Return chain: End2 lowers the model in 0.4 s, End3 squashes it to 0.7 in 0.1 s, End4
    /// restores the scale in 0.2 s, and End5 resets the flags.
    /// </summary>
    public void fromPitformEnd2()
    {
        if (GC.playerStatus.hp > 0)
        {
            LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.4f).setEase(LeanTweenType.linear).setOnComplete(fromPitformEnd3);
        }
    }

    public void fromPitformEnd3()
    {
        if (GC.playerStatus.hp > 0)
        {
            LeanTween.scale(player, new Vector3(1f, 0.7f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete(fromPitformEnd4);
        }
    }

    public void fromPitformEnd4()
    {
        if (GC.playerStatus.hp > 0)
        {
            GC.playSE(6);
            LeanTween.moveLocal(player, new Vector3(0, 0, 0), 0.2f).setEase(LeanTweenType.linear).setOnComplete(fromPitformEnd5);
            LeanTween.scale(player, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeInQuad);
        }
    }

    /// <summary>
    /// Final return stage: clears every movement and raft flag, records the cell as handled and
    /// restores its monster walkability. The cell's event runs only when no warp preceded the fall.
    /// </summary>
    public void fromPitformEnd5()
    {
        if (GC.playerStatus.hp > 0)
        {
            nowMoving = false;
            nowWarp = false;
            tapOn = false;
            nowMoving = false;
            TestJumpCount = 0;
            slidemove = false;
            pitfallJump = false;
            onRaft = false;
            notwalkableRaft = false ;
            flickMove = false;
            pitfall = false;
            itemLock = false;
            int xy = (x + y * GC.newdungeon.map.xsize);
            lastxy = xy;
            moving = false;
            virtualPadMove = false;

            GC.newdungeon.map.monserWalkable[xy] = monpit;

            nowStartEvent = true;
			if(warpTime == 0)
			{
				checkEvent(x + y * GC.newdungeon.map.xsize);
			}
            nowStartEvent = false;
			warpTime = 0;


        }
   }

    /// <summary>
    /// Casts a 1.8-unit ray (just over one 1.6 cell) from the cell centre at height 0.8 along the
    /// facing against a fixed layer mask, and returns the hit collider's tag or "" when nothing is
    /// hit. Grid y grows toward -z, so facing 180 casts along -z. The ray follows the facing, not a
    /// passed cell.
    /// </summary>
    public string checkDoor()
    {
        switch ((int)direction)
        {
            case 180:
                direcVec = new Vector3(0f, 0f, -1f);
                break;
            case 270:
                direcVec = new Vector3(-1f, 0f, 0f);
                break;
            case 90:
                direcVec = new Vector3(1f, 0f, 0f);
                break;
            case 0:
                direcVec = new Vector3(0f, 0f, 1f);
                break;
            default:
                direcVec = new Vector3(0f, 0.5f, 0f);
                break;
        }

        if (Physics.Raycast(new Vector3(x * 1.6f, 0.8f, y * -1.6f), direcVec, out hit, 1.8f, 0b0111_1110_1111_1111_1110_1111_1111_1111))
        {
            Debug.Log(hit.transform.gameObject.name);
            return hit.collider.tag;
        }
        return "";
    }

    /// <summary>
    /// Checks a step to (x, y) that actually moves the player.
    /// </summary>
    bool moveCheck(int x, int y)
    {
        return moveCheck(x, y, true, false);
    }

    bool moveCheck(int x, int y, bool movable)
    {
        return moveCheck(x, y, movable, false);
    }

    /// <summary>
    /// Decides whether the faced neighbour (x, y) can be entered, with side effects. It drops the
    /// guard, attacks monsters, runs keydoor and blocked-cell events, pushes boxes, flags pits,
    /// updates ice state and boards rafts over pits. With movable false it still runs these probes
    /// but returns false.
    /// </summary>
    bool moveCheck(int x, int y, bool movable, bool attackBtn)
    {
        bool canmove = false;
        nowDeffece = false;

        isNPC = false;

        string tag;

        // Outside the map nothing is entered, and an ice slide is told to stop.
        if (x >= 0 && x < GC.newdungeon.map.xsize && y >= 0 && y < GC.newdungeon.map.ysize)
        {
            // The door ray uses the player's facing, so (x, y) must be the faced neighbour.
            tag = checkDoor();
            switch (tag)
            {
                case "door0":
                case "door":
                    if (onIce > 0)
                    {
                        onIce = 3;
                    }
                    return false;
                case "keydoor":
                    if (onIce > 0)
                    {
                        onIce = 3;
                    }

                    // A keydoor runs its cell event when the action is 41, and blocks either way.
                    int xy = x + y * GC.newdungeon.map.xsize;

                    if (GC.newdungeon.map.events[xy] != 0)
                    {
                        if (GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum().action == 41)
                        {
                            GC.actionEvent(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum(), true,false);
                        }
                    }

                    return false;
                default:
                    canmove = GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize];
                    // monsterXY holds -1 for an empty cell. Ids below 10000 index live monsters,
                    // which are attacked instead of entered. Larger ids simply block.
                    tempmonID = GC.newdungeon.map.monsterXY[GC.newdungeon.map.xsize * y + x];
                    if (tempmonID != -1)
                    {

                        if (tempmonID < 10000)
                        {
                            if (GC.newdungeon.monster[tempmonID] != null)
                            {
                                if (!GC.newdungeon.monster[tempmonID].vanishing)
                                {
                                    canmove = false;
                                    onIce = 0;

                                    if (attackBtn)
                                    {
                                        Attack(tempmonID, true);
                                    }
                                    else
                                    {
                                        Attack(tempmonID, true);
                                    }
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            canmove = false;
                            onIce = 0;
                        }
                    }

                    bool boxonly = false;

                    // A blocked cell can still be entered if a box there accepts the push (the
                    // first box returning true wins, skipping boxes on rafts or moving on their
                    // own). Otherwise the cell's event runs with ismove false.
                    if (!canmove)
                    {
                        if (movable)
                        {
                            if (onIce != 2)
                            {
                                for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
                                {
                                    if (!GC.newdungeon.boxes[i].onRaft && !GC.newdungeon.boxes[i].autoMove)
                                    {
                                        boxonly = GC.newdungeon.boxes[i].moveCheckFromPlayer(x, y, (int)direction);
                                    }
                                    if (boxonly)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        if (boxonly)
                        {
                            canmove = true;
                        }
                        else
                        {
                            checkEvent(x + y * GC.newdungeon.map.xsize,false);
                        }
                    }
                    else
                    {
                        // A walkable pit is entered and flagged for falling, except after the
                        // dungeon is cleared, when it blocks.
                        if (movable)
                        {
                            if (!attack)
                            {
                                if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                                {
                                    if (!GC.newdungeon.dungeonClear)
                                    {
                                        canmove = true;
                                        pitfall = true;
                                    }
                                    else
                                    {
                                        canmove = false;
                                    }
                                }
                            }
                        }
                    }

                    // Ice bookkeeping: from rest, an open ice cell gives 1 (or 5 during a landing)
                    // and a blocked one gives 3. During a slide only a block sets 3. Leaving ice
                    // while sliding also sets 3.
                    if (movable && GC.newdungeon.map.ice[x + y * GC.newdungeon.map.xsize])
                    {
                        if (onIce == 0 || onIce == 3)
                        {
                            if (canmove)
                            {
                                if (jumpStart)
                                {
                                    onIce = 5;
                                }
                                else
                                {
                                    onIce = 1;
                                }
                            }
                            else
                            {
                                onIce = 3;
                            }
                        }
                        else
                        {
                            if (!canmove)
                            {
                                onIce = 3;
                            }
                        }
                    }
                    else
                    {
                        if (onIce > 0)
                        {
                            onIce = 3;
                        }
                    }



                    break;
            }


        }
        else
        {
            if (onIce > 0)
            {
                onIce = 3;
            }
        }

        // Snapshots the raft flags before a real step clears them, so a refused boarding can
        // restore them.
        tempRaft = onRaft;
        temonotwalkableRaft = notwalkableRaft;

        if (canmove && movable)
        {
            onRaft = false;
            notwalkableRaft = false;
        }


        if (canmove)
        {
            // Over a pit, a raft within one cell on the BossRaft layer may carry the player. If it
            // accepts them but reports a door state at the cell while not stable, the player falls
            // anyway. If it refuses, the step is cancelled and the old raft state restored.
            if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
            {
				if(Physics.SphereCast(transform.position, 0.35f, direcVec, out hit, 1.8f,layerMask)){
					tag = hit.collider.tag;
					if(tag == "raft"){
						tempraftObj = raftObj;
						raftObj = hit.transform.gameObject;
						if(raftObj.GetComponent<raft>().rideon((int)direction))
						{
							if (raftObj.GetComponent<raft>().nowStable == 0 && raftObj.GetComponent<raft>().getDoorState(x + y * GC.newdungeon.map.xsize))
							{
								raftObj = tempraftObj;
								onRaft = false;
								canmove = true;
								pitfall = true;
							}
							else
							{
								firstRaft = raftObj;
								onRaft = true;
								canmove = true;
								pitfall = false;
								notwalkableRaft = false;
								lastRaftPos = raftObj.transform.position;

							}
						}
						else
						{
							raftObj = tempraftObj;
							canmove = false;
							pitfall = false;
							onRaft = tempRaft;
							notwalkableRaft = temonotwalkableRaft;
						}
					}
				}
            }
        }



        if (!movable)
        {
            return false;
        }
        else
        {
            return canmove;
        }


    }

    /// <summary>
    /// Sets the attack flag and restarts the 3 s attack timer when the attack begins.
    /// </summary>
    void setAttack(bool sw)
    {
        attack = sw;
        if (attack)
        {
            atTime = 0;
        }
    }

    /// <summary>
    /// Attacks monster id: prepare pose and, for non-NPCs, an arm wind-up and swing sound.
    /// beforAttack then strikes after attackWaitBefore.
    /// </summary>
    public void Attack(int id, bool normal)
    {
        isNPC = GC.newdungeon.monster[id].NPC;
        setAttack(true);
        animatorBody.SetBool("isPrepare", true);
        if (!isNPC)
        {

            LeanTween.rotateLocal(armObj, new Vector3(-110, 0, 0), 0.1f);
            GC.playSE(16);
        }
        StartCoroutine(beforAttack(id, normal));
    }

    /// <summary>
    /// Strikes if still playing. With criticalPoint percent chance the damage is multiplied by a
    /// random 1.5 to 2, so attack 10 with 1.7 deals 17 and is flagged critical. Damage goes only to
    /// calls made with normal set.
    /// </summary>
    IEnumerator beforAttack(int id, bool normal)
    {
        yield return new WaitForSeconds(GC.playerStatus.attackWaitBefore);

        if (GC.nowPlaying)
        {
            animatorBody.SetBool("isAttack", true);
            if (!isNPC)
            {
                LeanTween.rotateLocal(armObj, new Vector3(0, 0, 0), 0.1f);
            }

            float critical = 1;

            if (Random.Range(0, 100) < GC.criticalPoint)
            {
                critical = Random.Range(1.5f, 2f);
            }

            if (normal)
            {
                GC.newdungeon.monster[id].attackedFromPlayerWeapon((int)(GC.attackPoint * critical), direction, (critical == 1) ? false : true);
            }

            StartCoroutine(endAttack());
        }

    }

    /// <summary>
    /// After attackWaitAfter, ends the attack if still playing; the body animator flags are cleared
    /// in every case.
    /// </summary>
    IEnumerator endAttack()
    {
        yield return new WaitForSeconds(GC.playerStatus.attackWaitAfter);
        if (GC.nowPlaying)
        {
            attack = false;
        }

        animatorBody.SetBool("isAttack", false);
        animatorBody.SetBool("isPrepare", false);


    }

    /// <summary>
    /// Swing with no target, used by the attack button; isNPC comes from the moveCheck probe just
    /// before.
    /// </summary>
    void AttackMotion()
    {
        setAttack(true);
        animatorBody.SetBool("isPrepare", true);
        if (!isNPC)
        {
            animatorArm.SetBool("isPrepare", true);
        }
        StartCoroutine(beforAttackMotion());
        if (!isNPC)
        {
            GC.playSE(16);
        }
    }

    IEnumerator beforAttackMotion()
    {
        yield return new WaitForSeconds(GC.playerStatus.attackWaitBefore);
        if (GC.nowPlaying)
        {

            animatorBody.SetBool("isAttack", true);
            animatorArm.SetBool("isAttack", true);
            StartCoroutine(endAttackMotion());
        }
    }

    IEnumerator endAttackMotion()
    {
        yield return new WaitForSeconds(GC.playerStatus.attackWaitAfter);

        attack = false;

        animatorArm.SetBool("isAttack", false);
        animatorArm.SetBool("isPrepare", false);

        animatorBody.SetBool("isAttack", false);
        animatorBody.SetBool("isPrepare", false);

    }

    /// <summary>
    /// Damage from particle hits, chosen by the emitting object's name. A boss4wave hit is shown as
    /// 0 when a touch has been held more than 0.1 s while facing 0.
    /// </summary>
    public void OnParticleCollision(GameObject other)
    {
        switch (other.name)
        {
            case "firemagic":
                attackedFromMonster(5);
                break;

            case "icemagic":
                attackedFromMonster(7);
                break;

            case "boss4fire":
                attackedFromMonster(Random.Range(5, 10));
                break;
            case "boss4wave":
                if (tapTime > 0.1f && tapOn && direction == 0)
                {
                    GC.makeNumber(this.transform, "0", new Color(1, 1, 0));
                }
                else
                {
                    attackedFromMonster(Random.Range(25, 30));
                }
                break;
            case "boss5fire":
                attackedFromMonster(Random.Range(1, 5));
                break;
        }
    }

    public void poisonAttacked(float t)
    {
        poisonView.GetComponent<poisonView>().showPoison(t);
    }

    /// <summary>
    /// Poison uses rot -98: no dodge and no guard reduction, but a blood wave still spawns.
    /// </summary>
    public void poisonDamege(int ap)
    {
		attackedfrom = 3;
        attackedFromMonster(ap, -98);
    }

    /// <summary>
    /// Untargeted damage uses rot -99: no dodge, no guard reduction and no blood wave.
    /// </summary>
    public void attackedFromMonster(int ap)
    {
		attackedfrom = -1;
        attackedFromMonster(ap, -99);
    }

	public void attackedFromBom(int ap)
    {
		attackedfrom = 1;
        attackedFromMonster(ap, -99);
    }

    /// <summary>
    /// An arrow from direction rot is stopped outright when guarding, not sliding, facing rot and
    /// holding a shield with cut rate below 1. Every other case takes normal damage, which can
    /// still apply the guard factor.
    /// </summary>
    public void attackedFromArrow(int ap, float rot)
    {
		attackedfrom = 2;
        if (!slidemove)
        {
            if (nowDeffece)
            {
                if (direction == rot)
                {
                    if (shieldCutRate != 1)
                    {
                        GC.playSE(35);
                    }
                    else
                    {
                        attackedFromMonster(ap, rot);
                    }
                }
                else
                {
                    attackedFromMonster(ap, rot);
                }
            }
            else
            {
                attackedFromMonster(ap, rot);
            }
        }
        else
        {
            attackedFromMonster(ap, rot);
        }
    }

	public void attackedFromBall(int ap)
    {
		attackedfrom = 4;
        attackedFromMonster(ap, -99);
    }

    public void attackedFromMonster(int ap, float rot, int id)
    {
		attackedfrom = 100 + id;
        attackedFromMonster(ap, rot);
    }

    /// <summary>
    /// Applies damage unless warping, paused or not playing. Directional hits are dodged with speed
    /// percent chance. Guarding while not sliding and facing exactly rot multiplies damage by
    /// shieldCutRate: 20 damage with cut rate 0.75 becomes 15. The body flashes red and fades back,
    /// the model shakes unless falling, and hp at 0 or below ends the game.
    /// </summary>
    public void attackedFromMonster(int ap, float rot)
    {
        if (!nowWarp)
        {
            if (!GC.pause)
            {
                if (GC.nowPlaying)
                {
                    if (Random.Range(0, 100) < GC.playerStatus.speed)
                    {
                        if (rot != -99 && rot != -98)
                        {
                            GC.playSE(18);
                            GC.makeNumber(this.transform, GM.message[567], new Color(1, 1, 0));
                            return;
                        }

                    }
                    if (GC.playerStatus.hp > 0)
                    {


                        if (!GC.newdungeon.dungeonClear)
                        {

                            float dfR = 1;

                            if (!slidemove)
                            {
                                if (nowDeffece)
                                {
                                    if (direction == rot)
                                    {
                                        dfR = tempDF = shieldCutRate;
                                        GC.playSE(49);

                                    }
                                    else
                                    {
                                        tempDF = 1;
                                        GC.playSE(19);
                                    }
                                }
                                else
                                {
                                    tempDF = 1;
                                    GC.playSE(19);
                                }
                            }
                            else
                            {
                                tempDF = 1;
                                GC.playSE(19);
                            }

                            // Untargeted and poison damage skip the guard factor; guarded damage
                            // is truncated to an integer and floored at 0.
                            if (rot == -99 || rot == -98)
                            {
                                ap = ap;
                            }
                            else
                            {
                                ap = (int)(ap * dfR);

                                if (ap < 0)
                                {
                                    ap = 0;
                                }
                            }

                            GC.playerStatus.hp -= ap;

                            BODY.GetComponent<Renderer>().material.color = new Color(1, 0f, 0f);

                            setBaseCol();
                            LeanTween.color(BODY, baseCol, 0.1f);

                            if (!pitfall)
                            {
                                shake();
                            }

                            if (rot != -99)
                            {

                                GameObject bloodWave = Instantiate(bloodAttackedParticle, new Vector3(this.transform.position.x, 2f, this.transform.position.z), Quaternion.Euler(0, rot + 180, 0)) as GameObject;
                            }

                            if (GC.playerStatus.hp <= 0)
                            {
								Debug.Log("死亡種別 " + attackedfrom);
								if(attackedfrom != -1)
								{
									switch(attackedfrom)
									{
										case 1:
											mainController.SteamController.UnlockAchievement(3);
										break;
										case 2:
							              mainController.SteamController.UnlockAchievement(8);
										break;
										case 3:
							              mainController.SteamController.UnlockAchievement(7);
										break;
										case 4:
							              mainController.SteamController.UnlockAchievement(5);
										break;
									}
								}

                                GC.playerStatus.hp = 0;
                                nowMoving = false;
                                dead();
                            }

                            GC.setStatus();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Jitters the model up to 0.15 on x and z each frame for 0.2 s, then recentres it.
    /// </summary>
    void shake()
    {

        LeanTween.value(this.gameObject, 0, 1, 0.2f).setOnUpdate((float val) =>
        {

            player.transform.localPosition = new Vector3(Random.Range(-0.15f, 0.15f), 0, Random.Range(-0.15f, 0.15f));
        }
        ).setOnComplete(endShake);
    }

    void endShake()
    {
        player.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Carries an idle, grounded player with a moving box to (x, y): records the cell as safe, runs
    /// its event and pickups, and slides there in 0.12 s.
    /// </summary>
    public void moveWithUnderBox(int x, int y)
    {
        if (!nowMoving)
        {
            if (!pitfall)
            {
                if (!nowWarp)
                {
                    this.x = x;
                    this.y = y;
                    setResurrectPoint(x, y);
                    checkEvent(x + y * GC.newdungeon.map.xsize);
                    checkDropItem();
                    LeanTween.moveLocal(this.gameObject, new Vector3(x * 1.6f, 0, y * 1.6f * -1), 0.12f);
                }
            }
        }
    }

    /// <summary>
    /// Called when a raft goes down; only the raft being ridden drops the player into a pit check.
    /// </summary>
    public void raftFall(GameObject r)
    {
        if (raftObj == r)
        {
            onRaft = false;
            notwalkableRaft = false;
            pitaFallCheck();
        }
    }

    /// <summary>
    /// Starts a fall when the player stands on a pit cell while playing, not already falling, not
    /// warping and not on a raft. It returns true only when it started the fall.
    /// </summary>
    public bool pitaFallCheck()
    {
        if (GC.nowPlaying)
        {
            if (!pitfall)
            {
                if (!nowWarp)
                {
                    if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                    {
                        if (!onRaft)
                        {
                            nowWarp = true;
                            setPrepitfallDead();
                            LeanTween.moveY(player, -2f, 0.15f).setOnComplete(pitfallDead);
                            pitfall = true;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        else
        {
            return false;
        }
    }

    public void magicFloatStart()
    {
    }

    /// <summary>
    /// Ends floating: a 2-unit upward ray from 1.4 below finds a raft to land on, and without one
    /// the player is tested for a pit.
    /// </summary>
    public void magicFloatEnd()
    {
        Vector3 direcVec = new Vector3(0, 1f, 0);
        RaycastHit hit;

        if (Physics.Raycast(transform.position - new Vector3(0, 1.4f, 0), direcVec, out hit, 2f))
        {
            Debug.Log(hit.transform.gameObject.name);
            string tag = hit.collider.tag;

            if (tag == "raft")
            {
                raftObj = hit.transform.gameObject;
                onRaft = true;
                LeanTween.move(this.gameObject, new Vector3(raftObj.transform.position.x, 0, raftObj.transform.position.z), GC.playerStatus.moveSpeed).setEase(LeanTweenType.linear);
            }
        }

        if (!onRaft)
        {
            pitaFallCheck();
        }
    }

    /// <summary>
    /// Ends play once: stops input, triggers game over after 1.3 s (0.5 s in a pit) unless the
    /// dungeon is cleared, cancels the model's tweens, flattens it and plays the blood splash at
    /// 1.5 height (0.1 in a pit). Outside preview and test play it increments GM.MyData.counter[4].
    /// </summary>
    public void dead()
    {
        if (GC.nowPlaying)
        {
            if (!GC.nowPreview && !GC.nowTestPlay)
            {
                GM.MyData.counter[4]++;
            }

            Debug.Log("Dead");
            playPad.SetActive(false);
            GC.playSE(20);

            GC.nowPlaying = false;

            GC.playerStatus.hp = 0;
            float blypos = 1.5f;
            if (!pitfall)
            {
                blypos = 1.5f;
                if (!GC.newdungeon.dungeonClear)
                {
                    GC.gameOver(1.3f);
                }
            }
            else
            {
                blypos = 0.1f;
                if (!GC.newdungeon.dungeonClear)
                {
                    GC.gameOver(0.5f);
                }

            }

            LeanTween.cancel(player);

            if (pitfall)
            {
                LeanTween.moveY(player, -1.2f, 0.2f);

            }
            else
            {
                LeanTween.moveY(player, 0f, 0.2f);
            }
            LeanTween.scale(player, new Vector3(1.3f, 0.1f, 1.3f), 0.3f).setEase(LeanTweenType.linear);

            blood.transform.position = new Vector3(this.transform.position.x, blypos, this.transform.position.z);

            blood.SetActive(true);

            blood.GetComponent<ParticleSystem>().Play();
        }

    }

    /// <summary>
    /// After 0.8 s, restores hp from GC.lastHPbeforeSD and calls GC.returnSuperDimension.
    /// </summary>
    public IEnumerator endSD()
    {

        yield return new WaitForSeconds(0.8f);
        GC.playerStatus.hp = (int)GC.lastHPbeforeSD;
        GC.returnSuperDimension();
    }

    /// <summary>
    /// Starts a warp unless one is running, returning false when refused. Method 0 flies in an arc;
    /// any other method fades to black and teleports on the given camera layer.
    /// </summary>
    public bool warpTo(int fromX,int fromY,int toX, int toY, int method, int layer, int warpTime)
    {
        if (!nowWarp)
        {

            this.warpTime = warpTime;

            bool a = true; ;
            nowWarp = true;

			warpfromX = fromX;
			warpfromY = fromY;
            if (method == 0)
            {
                StartCoroutine(warpDirect(toX, toY));
            }
            else
            {
                warpDirectDark(toX, toY, layer);
            }

            return a;
        }

        return false;
    }

    /// <summary>
    /// Flies along a four-point bezier: start, the midpoint 10 units up twice, end. The time is the
    /// cell distance / 10, at least 1.5 s, so a (30, 40) jump takes 5 s. The spin is 360 ×
    /// ceil(time) × 5 degrees: 3600° for 1.5 s. x and y take the target at once, before the flight
    /// ends.
    /// </summary>
    IEnumerator warpDirect(int toX, int toY)
    {
        yield return new WaitForSeconds(0.06f);
        float Time;
        Vector3[] path = new Vector3[4];
        path[0] = this.gameObject.transform.position;
        path[1] = new Vector3(((toX - x) / 2f + x) * 1.6f, 10, ((toY - y) / 2f + y) * 1.6f * -1);
        path[2] = path[1];
        path[3] = new Vector3(toX * 1.6f, 0, toY * 1.6f * -1);

        Time = Mathf.Sqrt(Mathf.Pow(toX - x, 2) + Mathf.Pow(toY - y, 2)) / 10;
        if (Time < 1.5f)
        {
            Time = 1.5f;
        }
        LeanTween.move(this.gameObject, path, Time).setEase(LeanTweenType.easeOutSine);
        LeanTween.rotate(this.gameObject, new Vector3(0, direction + 360 * Mathf.CeilToInt(Time) * 5,0), Time).setOnComplete(warpEnd);
        x = toX;
        y = toY;
        path = null;
    }

    /// <summary>
    /// Landing of an arc warp. A target holding a monster or not walkable sends the player back to
    /// the origin on the first attempt. Otherwise the warp counter rises, pickups and the cell
    /// event run on a new cell, and the player boards a raft, falls, or records the cell as safe.
    /// </summary>
    public void warpEnd()
    {
        if (GC.playerStatus.hp == 0)
        {
            return;
        }
        if ((GC.newdungeon.map.monsterXY[x + (y) * GC.newdungeon.map.xsize] != -1) || !GC.newdungeon.map.walkable[x + (y) * GC.newdungeon.map.xsize])
        {
            if(warpTime == 0){
            	nowWarp = false;
            	warpTo(warpfromX,warpfromY,warpfromX,warpfromY,0,0,1);
            	return ;
			}
        }

		warpTime ++;
        nowWarp = false;

        if (lastxy != x + y * GC.newdungeon.map.xsize)
        {
            lastxy = x + y * GC.newdungeon.map.xsize;

            checkDropItem();
            wapEndnow = true;
            checkEvent(lastxy);
            wapEndnow = false;
        }
        if (!bottomRaftCheck())
        {
            if (!pitaFallCheck())
            {
                setLastPosition();
            }
        }

    }

    /// <summary>
    /// Fades out over 0.5 s, and 1.5 s later switches the camera layer, teleports and fades back
    /// in.
    /// </summary>
    public void warpDirectDark(int toX, int toY, int layer)
    {
        GC.blackScreen.show(0.5f);
        StartCoroutine(warpDirectDark2(toX, toY, layer));
    }

    IEnumerator warpDirectDark2(int toX, int toY, int layer)
    {
        yield return new WaitForSeconds(1.5f);
        cameraRef.changeLayer(layer);
        warpDarkEnd(toX, toY);
        GC.blackScreen.hide(0.5f);
    }

    /// <summary>
    /// Places the player on the target cell and realigns the camera target. No cell events run
    /// here.
    /// </summary>
    public void warpDarkEnd(int toX, int toY)
    {
        x = toX;
        y = toY;
        lastxy = x + y * GC.newdungeon.map.xsize;
        this.transform.position = new Vector3(x * 1.6f, 0, y * 1.6f * -1);
        cameraTargetRef.setPosition();
        nowWarp = false;
        nowMoving = false;
    }

    /// <summary>
    /// Rises 50 units while spinning six times over 2 s; nowWarp and nowMoving stay set afterwards.
    /// </summary>
    public void portalStoneAnime()
    {
        nowWarp = true;
        nowMoving = true;
        LeanTween.move(this.gameObject, new Vector3(x * 1.6f, 50, y * 1.6f * -1), 2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.rotate(this.gameObject, new Vector3(0, 360 * 6, 0), 2f);
    }

    /// <summary>
    /// Looks through the offsets checkX/checkY for the first neighbour that holds no monster and is
    /// walkable, and moves there if it is not entry 0. If the search ends at the table's length,
    /// entry 0's offset is used.
    /// </summary>
    public void checkPosition()
    {
        int i;

        for (i = 0; i < 9; i++)
        {
            if (GC.newdungeon.map.monsterXY[x + GC.newdungeon.checkX[i] + (y + GC.newdungeon.checkY[i]) * GC.newdungeon.map.xsize] != -1)
            {

            }
            else
            {
                if (GC.newdungeon.map.walkable[x + GC.newdungeon.checkX[i] + (y + GC.newdungeon.checkY[i]) * GC.newdungeon.map.xsize])
                {
                    break;
                }
            }
        }



        if (i != 0)
        {
            if (i >= GC.newdungeon.checkX.Length)
            {
                i = 0;
            }
            x += GC.newdungeon.checkX[i];
            y += GC.newdungeon.checkY[i];

            lastxy = x + y * GC.newdungeon.map.xsize;

            this.transform.position = new Vector3(x * 1.6f, 0, y * 1.6f * -1);
            this.transform.localScale = new Vector3(1, 1, 1);
            player.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    #region イベント
    public void checkEvent(int xy)
    {
        checkEvent(xy,true);
    }

    /// <summary>
    /// events holds 0 for no event, otherwise a 1-based index into eventTableData. ismove tells the
    /// event whether the player is entering the cell or only bumping into it.
    /// </summary>
    public void checkEvent(int xy,bool ismove)
    {
        if (GC.newdungeon.map.events[xy] != 0)
        {
            GC.actionEvent(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum(), true,ismove);
        }
    }

    #endregion

    /// <summary>
    /// On ice the player turns around at once; otherwise confusion stacks and flips the next turn.
    /// </summary>
    public void setConfuse()
    {

        if (onIce == 2 || onIce == 1)
        {
            rotate180();
        }
        else
        {
            confuse++;
        }

    }

    /// <summary>
    /// Plays the cure effect on the model and heals, capped at maxhp: 80 + 30 with a maximum of 100
    /// gives 100.
    /// </summary>
    public void cure(int curepoint)
    {
        GameObject b = Instantiate(cureParticle, new Vector3(0, 0, 0), Quaternion.Euler(-90, 0, 0)) as GameObject;
        b.transform.SetParent(player.transform);
        b.transform.localPosition = new Vector3(0, 0.8f, 0);
        GC.playerStatus.hp = GC.playerStatus.hp + curepoint > GC.playerStatus.maxhp ? GC.playerStatus.maxhp : GC.playerStatus.hp + curepoint;
    }

    /// <summary>
    /// Casts 2 units down from 1 unit above the player on the BossRaft layer. If a raft there
    /// accepts the player, they board it and the method returns true. A refusal restores the raft
    /// state saved by the last moveCheck.
    /// </summary>
    bool bottomRaftCheck()
    {
        Vector3 direcVec = new Vector3(0, -1f, 0);
        RaycastHit hit;
        Debug.DrawRay(this.transform.position + new Vector3(0, 2f, 0), direcVec, Color.green, 3f, false);

        if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), direcVec, out hit, 2f,layerMask))
        {
            Debug.Log(hit.transform.gameObject.name);
            string tag = hit.collider.tag;

            if (tag == "raft")
            {
                tempraftObj = raftObj;
                raftObj = hit.transform.gameObject;
                if (raftObj.GetComponent<raft>().rideon((int)direction))
                {
                    onRaft = true;
                    pitfall = false;
                    return true;
                }
                else
                {
                    raftObj = tempraftObj;
                    pitfall = false;
                    onRaft = tempRaft;
                    notwalkableRaft = temonotwalkableRaft;
                    return false;
                }
            }
        }

        return false;
    }

    void initResurrectPoint(int x, int y)
    {
        initResurrectPoint((short)(x + y * GC.newdungeon.map.xsize));
    }

    /// <summary>
    /// Empties all 16 slots to -99 and stores the start in slot 1, which becomes the newest.
    /// </summary>
    void initResurrectPoint(short point)
    {
        for (int i = 0; i < 16; i++)
        {
            resurrectXY[i] = -99;
        }
        resurrectXY[1] = point;
        nowResurrectId = 1;
    }

    /// <summary>
    /// Advances the newest slot, wrapping 15 to 0, and stores the cell there, overwriting the
    /// oldest entry once all 16 are used.
    /// </summary>
    public void setResurrectPoint(int x, int y)
    {
        nowResurrectId++;
        nowResurrectId = (nowResurrectId == 16) ? 0 : nowResurrectId;
        resurrectXY[nowResurrectId] = (short)(x + y * GC.newdungeon.map.xsize);
        string a = "";
        for (int z = 0; z < 5; z++)
        {
            a += resurrectXY[z] + " ";
        }
    }

    /// <summary>
    /// Walks back from the newest slot past pit cells, wrapping 0 to 15, and returns the first cell
    /// that is not a pit, or -1 on a raft marker. With slots [-99, 12, 13, 14] and 14 a pit, it
    /// returns 13 and leaves the newest slot at 2, so later points overwrite 14. Reaching -99
    /// returns the slot where the search began.
    /// </summary>
    public int getResurrectPoint()
    {
        int pastId = nowResurrectId;
        for (int i = 0; i <= 16; i++)
        {
            if (resurrectXY[nowResurrectId] == -99)
            {
                nowResurrectId = pastId;
                break;
            }

            if (resurrectXY[nowResurrectId] != -1)
            {
                if (!GC.newdungeon.map.pitfall[resurrectXY[nowResurrectId]])
                {
                    break;
                }
                else
                {
                    nowResurrectId--;
                    nowResurrectId = (nowResurrectId >= 0) ? nowResurrectId : 15;
                }
            }
            else
            {
                return -1;
            }
        }
        return resurrectXY[nowResurrectId];
    }

    /// <summary>
    /// Column of the return cell: with xsize 20, index 47 gives 47 % 20 = 7, and
    /// getResurrectPoint_Y gives 47 / 20 = 2.
    /// </summary>
    public int getResurrectPoint_X()
    {
        return getResurrectPoint() % GC.newdungeon.map.xsize;
    }

    public int getResurrectPoint_Y()
    {
        return getResurrectPoint() / GC.newdungeon.map.xsize;
    }

	/// <summary>
	/// Avatar file names stored by initChara; an empty name means the prefab part is used.
	/// </summary>
	string avatarBody = "";
	string avatarShield ="";
	string avatarSword = "";
}
