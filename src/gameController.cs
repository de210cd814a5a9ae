/*
 * Runs a single dungeon play session, from setup to the result screens. startDungeon resets
 * counters, sets the time limit from the map area and attaches a dungeonController built from the
 * dungeonCard. startGame, startAfter and startAfterAfter then prepare the HUD, music, player,
 * monsters and boxes, and finally set nowPlaying. Each frame, Update counts dungeonTime down,
 * polls Rewired input and re-checks active events every half second. Player, box and raft triggers
 * enter through actionEvent, raftActionEvent and checkAfterEvents, which change
 * newdungeon.dungeonFlag counters; checkActiveEvents reacts to those counters by moving doors,
 * bridges, floors and lights, and calls itself again whenever it changes a flag. gameOver,
 * clearGame and quitClick end the run: they stop the coroutines tracked in the 512-slot coroutines
 * ring, show panels with a screenshot thumbnail, report results and tear the dungeon down, while
 * pause, nowPlaying and Time.timeScale are switched together through pauseGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.IO;

//GameController.cs(ゲーム全体のコントローラ)

public class gameController : MonoBehaviour
{
    /// <summary>
    /// Input source for player 0, fetched in Start; Update and the clear view poll its button
    /// releases by action name.
    /// </summary>
    public Rewired.Player Player0;

    /// <summary>
    /// Ring of tracked coroutine handles, filled through coroutinesCounter and stopped together by
    /// stopGameCouroutines; once 512 more coroutines have been stored, a slot's older handle is
    /// replaced.
    /// </summary>
    public Coroutine[] coroutines = new Coroutine[512];//最大同時実行数

    public keyPanel keyPanel;

    public Material materialLight;

    public GameObject dialoguePanel;
    public GameObject gameCanvas;
    public GameObject damagePanel;
    public GameObject gameOverPanel;
    public GameObject questBoard;

    public GameObject screenFront;

    public GameObject Obj2dmap;
    
    //アイテム
    public GameObject itemPanel_arrow;
    public GameObject itemPanel_bom;
    public GameObject itemPanel_wand;
    public GameObject itemPanel_box;
    public GameObject bosshpBar;
    public camera mainCameraRef;
    public GameObject itemPanel_potalStone;
    public GameObject itemPanel_kinshi;
    public heartController heartController;
    public GameObject itemPanel;


    public GameObject clearPanel;
    public GameObject capturePanel;

    public GameObject dyingView;
    public blackScreen blackScreen;
    public GameObject flash;
    public GameObject viewButton;
    public GameObject presentBoxView;
    public GameObject clearTombPanel;
    public GameObject tipsPanel;
    public GameObject HUD;
    public GameObject pausePanel;

    public GameObject shortMessagePanel;
    public loadingPanel loadingPanel;

    public GameObject damageW;
    public GameObject damageN;
    public GameObject treasureCoinNum;
    public GameObject comboTextObj;
    public GameObject cameraCanvas;
    public GameObject UI3DCanvas;
    public GameObject floorTx;
    //モンスター
    public bool stopMonster;

    public Image expCircle;

    public float mainDirectionalLightValue = 0.85f;
    public Light mainDirectionalLight;
    public Light playerSpotLight;

    public string[] keySt = new string[] { "C2", "C#2", "D2", "D#2", "E2", "F2", "F#2", "G2", "G#2",
    "A2","A#2","B2","C3","C#3","D3","D#3","E3","F3","F#3","G3","G#3","A3","A#3","B3"};

    public jobLibrary playerStatus;

    //ゲーム用のアイテムオブジェクトを用意
    public GameObject itemArrow;
    public GameObject itemBomball;
    private GameObject bloodChip;
    private GameObject goldChip;
    public GameObject itemShell;
    private GameObject itemGetText;

    //ゲームのダンジョン初期データ
    [HideInInspector]
    public dungeonController newdungeon;
    //メインメニュー
    private GameObject mainobj;
    public main mainController;
    //リポート送信
    public ReportView reportView;

    private GameObject timeleft;
    private Animator timeleftAnimator;
    public dungeonCard card;
    public extendCard extCard;
    public bool nowPreview;
    public bool nowTestPlay;

    public Text panel_gold;
    public Text bloodtext;
    public Text keyNumber;
    public GameObject panel_blood;
    public GameObject panel_hp;

    public playerController playerScript;
    [HideInInspector]
    public GameObject player;

    /// <summary>
    /// True while the red time-out overlay is faded in; setBloodScreen checks it so that repeated
    /// calls with the same value do not restart the fade.
    /// </summary>
    private bool bloodSCSW;
    private CanvasGroup bloodScreenCanvas;
    private GameObject expPanel;

    public bool dropMessage;
    private bool alreadySendDyingMessage;

    public int bossBattleCount;

    private int AdRessurectCount;

    //ダンジョン開始処理立ち上げフラグ
    public bool nowStartDungeon;

    //BGM
    public AudioClip[] BGM;
    //SE
    public AudioClip[] SE;
    //鍵盤
    public AudioClip[] KSOUNDS;
    public AudioSource audioSource;
    public AudioSource audioSourceBGM;
    public bool awardRetry;

    public int coroutinesCount;
    public bool dialogueON;

    public bool panelActive;

    public bool nowPlaying;
    private float timescale;
    [HideInInspector]
    public bool pause;
    eventAction nowProsessingEvent;

    /// <summary>
    /// True from the moment a short message starts sliding in until its slide-out tween completes;
    /// viewShortMessage uses it to choose between showing directly and replacing.
    /// </summary>
    private bool nowViewShortMessage;
    /// <summary>
    /// Count of monster kills in the current chain; Update sets it back to 0 once 1.5 seconds pass
    /// with no further combo kill.
    /// </summary>
    private int comboCount;
    private float comboTimer;
    private bool nowTryingDownFloor;
    public bool nowGenarateDungeon;
    
    //マップの状態
    public int floorLevel;
    public int dungeonID;
    //生成数
    public int genGoal;
    //発見した鍵数
    public int key;

    public int score;

    //ステータス系
    public int attackPoint;
    public int deffencePoint;
    public int criticalPoint;
    public float exp;
    public int level;

    /// <summary>
    /// Seconds left in the run; startDungeon sets it from the map size, Update and reduceBlood
    /// lower it, and clearGame and sendPlayTime subtract it from dungeonTimeMax to get the elapsed
    /// time.
    /// </summary>
    public float dungeonTime;
    public float dungeonTimeMax;

    public int equip_hp;
    public int equip_critical;
    public int equip_attack;
    public int equip_deffence;
    public int equip_blood;

    public int dropRule;

    public float erank;

    //オリジナルの最大HP
    public int hpOriginal;

    private Vector3 panel_goldScale;

    public int MyItemArrow;
    public int MyItemBom;
    public int MyItemBox;
    public int MyItemWand;

    /// <summary>
    /// Gold banked during this run; getGold first collects amounts in addGoldTemp, and setGold
    /// moves them here 0.8 seconds later.
    /// </summary>
    public int tempGold;
    public int dropGold;
    public int newMassege;
    public int newShopItemOK;

    public bool floorRecored;

    public string superDimensionName;
    public bool nowSuperDimension;
    public bool nowDirectSD;

    private bool selfRetire;


    /// <summary>
    /// Experience gained but not yet moved into exp; drawExpBar sizes its tween from exp plus this
    /// value, and expend adds it in.
    /// </summary>
    private int addExpTemp;
    private int addGoldTemp;
    public int lastHPbeforeSD;
    private bool challengeMode;

    /// <summary>
    /// Set to 0 in startDungeon; addBloodEXP reads it to decide how many blood chips to spawn.
    /// </summary>
    public int nowMonsterDead;
    /// <summary>
    /// Number of counted sound effects currently playing; playSE raises it and each SEcountOff
    /// coroutine lowers it once its clip length has passed.
    /// </summary>
    private int countSE;
    /// <summary>
    /// Index of the BGM clip now playing, or -1 after stopBGM, so that playBGM does not restart a
    /// track that is already playing.
    /// </summary>
    public int nowPlayBGM;
    /// <summary>
    /// Track that fadeOutEnd starts after a fade; 0 means no follow-up track.
    /// </summary>
    private int nextBGM;
    private int initTime;

    public bool ressurect;
    private float activeEventTime;
    
    /// <summary>
    /// Frames spent paused with timeScale 0; Update runs a GC.Collect once it goes past 3000.
    /// </summary>
    private int pauseCount;
    /// <summary>
    /// Whole-second value of dungeonTime from the last setStatus call, so the countdown effects
    /// fire once per second and not on every frame.
    /// </summary>
    private int lastDungeonTime;
    private int tmtemp;
    private GameObject bloodChiptemp;
    /// <summary>
    /// The running exp bar tween, cancelled before a new one starts and set to null by expend when
    /// a tween ends without a level-up.
    /// </summary>
    private LTDescr levelTweenID;

    /// <summary>
    /// Handle of the pending endShortMessage timer, so that a replacement or a quit can stop the
    /// automatic hide.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// pid of the short message now showing; the same pid is ignored until endShortMessageAnime
    /// sets this back to -1.
    /// </summary>
    private int latShortMessageID;
    private int nextFloorText;
    private int nextEventID;
    /// <summary>
    /// Shared CanvasGroup that the pause, game-over, capture and dying views each reassign before
    /// they fade; fade callbacks read whichever panel was assigned last.
    /// </summary>
    private CanvasGroup canvasGroup;
    private int dropedGold;
    private bool awardCancel;
    private int retryGold;
    private bool crashRetry;
    private bool nowClearView;
    private Coroutine pauseCoroutine;
    private bool movetemp;
    private Animator anime;
    private bool ifok;
    private bool boxexis;
    private float rnsize;
    private Vector3 sp;
    private Vector3 mp;
    private Vector3 lp;
    private float plAngle;
    /// <summary>
    /// Running thumbnail-wait coroutine, kept so that screenShotFiledelete can stop it before it
    /// reads a deleted file.
    /// </summary>
    private IEnumerator waitScreenShotAction;

    //コンボの色
    private Color[] comboColor = new Color[20];
    public bool[] magicBook = new bool[12];

    //ダンジョン初期化
    void Awake()
    {
    }

    void Start()
    {
        // Rewired player 0; every input check in Update goes through this handle.
        Player0 = Rewired.ReInput.players.GetPlayer(0);//操作系取得
        // DestroyImmediate removes the child at once, while the Destroy on the next line removes
        // its child only at the end of the frame.
        DestroyImmediate(gameCanvas.transform.Find("HUD_hd").gameObject);
        Destroy(Obj2dmap.transform.Find("Camerahd").gameObject);

        //設定した値をもとに初期化
        panel_goldScale = panel_gold.transform.localScale;

        nowPlaying = false;

        mainobj = GameObject.Find("main");
        mainController = mainobj.GetComponent<main>();
        itemArrow = (GameObject)Resources.Load("effects/arrow");
        itemBomball = (GameObject)Resources.Load("effects/bomball");
        itemShell = (GameObject)Resources.Load("effects/shell");
        //チャイナは別のエフェクト
        if (GM.CHINESE){
            bloodChip = (GameObject)Resources.Load("effects2D/bloodChipChina");
        }else {
            bloodChip = (GameObject)Resources.Load("effects2D/bloodChip");
        }

        goldChip = (GameObject)Resources.Load("effects2D/goldChip");
        itemGetText = (GameObject)Resources.Load("UIparts/itemGetText");

        //フロア生成用(ローディング用)
        floorTx = (GameObject)Resources.Load("UIparts/floorText");

        //コンボ―カラー
        for (int i = 0; i < 20; i++)
        {
            float val = (float)(i / 20f);
            comboColor[i] = new Color(1f - val * 0.063f, 0.41f + 0.59f * val, 0.57f - 0.57f * val);
        }

        // Start caches these HUD parts; setStatus, setBloodScreen and the exp bar code use them
        // later without a null check, so Start has to run before any of them.
        blackScreen = mainController.frontCanvas.transform.Find("blackScreen").gameObject.GetComponent<blackScreen>();
        bloodScreenCanvas = HUD.transform.Find("bloodscreen").gameObject.GetComponent<CanvasGroup>();
        timeleft = HUD.transform.Find("timeleft").gameObject;
        timeleftAnimator = timeleft.GetComponent<Animator>();

        UI3DCanvas = GameObject.Find("UI3DCanvas");

        audioSource = gameObject.GetComponent<AudioSource>();

        viewButton.SetActive(false);

        //経験値用
        expCircle = HUD.transform.Find("bloodBar/exp").GetComponent<Image>();

        // realtimeSinceStartup keeps counting while timeScale is 0, so this stored start time is
        // not affected by pauses.
        GM.startTime = Time.realtimeSinceStartup;
        itemPanel.SetActive(true);
    }

    public void playSE(int id){

        // Sounds played while paused, and sound 51 (the one levelup plays), skip the limit; during
        // a pause the WaitForSeconds in SEcountOff runs on scaled time and would not lower the
        // counter until play resumes.
        if (Time.timeScale == 0 || id == 51)
        {//ポーズ中、またはレベルアップ音
            audioSource.PlayOneShot(SE[id]);
        }
        else
        {
            // The counter is raised before the test, so if GM.MAX_SE is M, at most M-1 counted
            // sounds overlap; a refused sound undoes its own increment. startGame sets countSE
            // back to 0, which also clears counts whose decrement coroutine was stopped by
            // stopGameCouroutines.
            countSE++;
            if (countSE < GM.MAX_SE)
            {
                audioSource.PlayOneShot(SE[id]);
     
                //長さを取ってくる
                coroutines[coroutinesCounter()] = StartCoroutine(SEcountOff(SE[id].length));
            }
            else
            {
                countSE--;
            }
        }
    }

    /// <summary>
    /// Typed entry point; the SEType value is used directly as the index into SE.
    /// </summary>
    public void PlaySE(SEType type)
    {
        playSE((int)type);
    }

    /// <summary>
    /// Runs on scaled time, so while the game is paused the release is delayed along with
    /// everything else.
    /// </summary>
    private IEnumerator SEcountOff(float length){
        yield return new WaitForSeconds(length);
        countSE--;
    }

    /// <summary>
    /// Measures the distance between the player and this controller's own GameObject, and plays the
    /// sound only when it is within GM.SOUNDDISTANCE.
    /// </summary>
    public void playSEdistance(int id){
        if (Vector3.Distance(player.transform.position, this.transform.position) <= GM.SOUNDDISTANCE)
        {
            playSE(id);
        }
    }

    //編集画面で選択されてるBGM再生
    public void playEditBGM()
    {
        //ランダムで切り替わるように
        playBGM(selectEditBGM());
    }

    /// <summary>
    /// Random.Range(0, 10) gives 0 to 9, so 0 to 6 (70%) picks track 13 and 7 to 9 (30%) picks
    /// track 14.
    /// </summary>
    public int selectEditBGM(){
        int[] bgms = {13, 14};
        int rnd = UnityEngine.Random.Range(0, 10);
        if(rnd < 7){
            return bgms[0];
        }else{
            return bgms[1];
        }
    }

    public void playBGM(int id){
        playBGM(id, true);
    }

    /// <summary>
    /// -1 stops the music without changing nowPlayBGM; any other id is ignored when it matches
    /// nowPlayBGM, so asking again for the current track does not restart it.
    /// </summary>
    public void playBGM(int id, bool loop)
    {
        if (id == -1)
        {
            audioSourceBGM.Stop();
            return;
        }
        
        if (nowPlayBGM != id){
            nextBGM = id;

            nowPlayBGM = id;
            audioSourceBGM.clip = BGM[id];
            audioSourceBGM.loop = loop;
            audioSourceBGM.Play();
        }
    }

    /// <summary>
    /// Setting nowPlayBGM to -1 lets the next playBGM call start any track, including the one just
    /// stopped.
    /// </summary>
    public void stopBGM(){
        nowPlayBGM = -1;
        audioSourceBGM.Stop();
    }

    /// <summary>
    /// Pause keeps the playback position, and Play with sw false continues from that position.
    /// </summary>
    public void pauseBGM(bool sw){
        if (sw) {
            audioSourceBGM.Pause();
        } else {
            audioSourceBGM.Play();
        }
    }

    /// <summary>
    /// Passes 0 as the next track, which fadeOutEnd treats as nothing to play after the fade.
    /// </summary>
    public void fadeOutBGM(float fadeTime)
    {
        fadeOutBGM(fadeTime, 0);
    }

    /// <summary>
    /// Tweens the volume from GM.bgmVolume down to 0 on this GameObject, so stopGameCouroutines'
    /// LeanTween.cancel(this.gameObject) also cancels a fade in progress.
    /// </summary>
    public void fadeOutBGM(float fadeTime, int nextBGM){
        this.nextBGM = nextBGM;

        LeanTween.value(this.gameObject, GM.bgmVolume, 0f, fadeTime)
            .setOnUpdate((float val) => {
                audioSourceBGM.volume = val;
            }).setOnComplete(fadeOutEnd);
    }

    /// <summary>
    /// Brings the volume back to GM.bgmVolume after stopping, so the next track does not start
    /// silent; nextBGM 0 stands for no follow-up, which means track 0 cannot be chained this way.
    /// </summary>
    private void fadeOutEnd(){
        stopBGM();
        audioSourceBGM.volume = GM.bgmVolume;

        if (nextBGM != 0){
            playBGM(nextBGM);
        }
    }

    public void fadeInBGM()
    {
        
    }

    //セーブデータ読み込み
    public void loadMydata() {
    }

    /// <summary>
    /// Stops play at once and plays the portal stone effect; after one second, superDimensionDone
    /// resets the game and removes the dungeon component behind the black screen.
    /// </summary>
    public void superDimension(int group, int dungeonID)
    {
        nowPlaying = false;
        playSE(47);
        playerScript.portalStoneAnime();
        StartCoroutine(superDimensionDone(group, dungeonID));
    }

    private IEnumerator superDimensionDone(int group, int dungeonID)
    {

        // One second of scaled time for the portal animation before the screen goes black.
        yield return new WaitForSeconds(1);

        // The teardown runs inside blackScreen.show's callback so that it happens while the screen
        // is covered; 0.5 is passed to show.
        blackScreen.show(() =>
        {

            resetGame();

            //一旦オブジェクト破棄
            Destroy(newdungeon);

        }, 0.5f);

    }

    /// <summary>
    /// Reached from clearWait when the player confirms the clear dialog; it plays the portal effect
    /// and opens the clear screen a second later.
    /// </summary>
    public void returnSuperDimension()
    {
        
        nowPlaying = false;
        playSE(47);
        playerScript.portalStoneAnime();
        // Started by method name, so the call depends on the string matching the coroutine's name.
        StartCoroutine("returnSuperDimensionEnd");

    }

    private IEnumerator returnSuperDimensionEnd()
    {

        yield return new WaitForSeconds(1);

        //クリア画面表示
        clearGame();
    }

    /// <summary>
    /// Reinitialises the poison overlay on the HUD; startDungeon calls it so that a new run does
    /// not carry a status overlay from the previous one.
    /// </summary>
    public void clearEffect()
    {
        //效果を抜く
        HUD.transform.Find("poison").GetComponent<poisonView>().Init();
    }

    public void changeDungeonBGM()
    {
        // Set to -1 first so that playBGM starts the picked track even if it matches the one
        // playing.
        nowPlayBGM = -1;

        int[] bgms = { 3, 4, 5, 6, 10, 11, 12 };

        // Random.Range(0, 7) returns 0 to 6, so all seven entries can be picked.
        playBGM(bgms[UnityEngine.Random.Range(0, 7)]);
    }

    //装備追加
    public void statusCorrection(bool firstTime)
    {
        // Equipment totals are rebuilt from zero each time, so levelup can call this again without
        // adding the same bonuses twice.
        equip_hp = 0;
        equip_critical = 0;
        equip_attack = 0;
        equip_deffence = 0;
        equip_blood = 0;


        //仲間が持つ防御力、攻撃力などを参照
        equip_hp += playerScript.transform.Find("player").GetComponent<bodyData>().hp;
        equip_critical += playerScript.transform.Find("player").GetComponent<bodyData>().critical;
        equip_attack += playerScript.transform.Find("player").GetComponent<bodyData>().attack;
        equip_deffence += playerScript.transform.Find("player").GetComponent<bodyData>().deffence;
        equip_blood += playerScript.transform.Find("player").GetComponent<bodyData>().blood;

        // Negative totals are clamped: equip_hp to 1 and the other four totals to 0.
        if (equip_hp < 0)
        {
            equip_hp = 1;
        }
        if (equip_critical < 0)
        {
            equip_critical = 0;
        }
        if (equip_attack < 0)
        {
            equip_attack = 0;
        }
        if (equip_deffence < 0)
        {
            equip_deffence = 0;
        }
        if (equip_blood < 0)
        {
            equip_blood = 0;
        }

        // Sword and shield values from the save data are added after the clamp, and negative save
        // values count as 0.
        equip_attack += GM.MyData.sword < 0 ? 0 : GM.MyData.sword;
        equip_deffence += GM.MyData.shield < 0 ? 0 : GM.MyData.shield;

        // maxhpSet sets both hp and maxhp to 100, so each call here, including the one from
        // levelup, refills hp.
        maxhpSet();

        // Preview and test play use a flat +2 in place of equipment. Example in normal play at
        // level 5: attack = playerStatus.attack + (int)5.5 = 5 + equip_attack, and defence = 100 -
        // (int)2.5 = 2 - equip_deffence.
        if (nowPreview || nowTestPlay)
        {
            attackPoint = playerStatus.attack + (int)(level * 1.1f) + 2;
            deffencePoint = 100 - (int)(level * 0.5f) - 2;
        }
        else
        {
            //通常の武器は通常計算で行う
            attackPoint = playerStatus.attack + (int)(level * 1.1f) + equip_attack;
            deffencePoint = 100 - (int)(level * 0.5f) - equip_deffence;
        }
        // Integer division, so equip_critical 25 gives criticalPoint 1 + 2 = 3.
        criticalPoint = 1 + (equip_critical / 10);
        checkArrow();
    }

    void maxhpSet()
    {
        // Fixed at 100 whatever the equipment totals are.
        playerStatus.hp = playerStatus.maxhp = 100;
    }

    //左右の矢印を隠す
    public void checkArrow()
    {
        // Hides the HUD's "l" and "r" arrow children.
        HUD.transform.Find("l").gameObject.SetActive(false);
        HUD.transform.Find("r").gameObject.SetActive(false);
    }

    //ゲーム開始！card
    public void startDungeon()
    {
        // Starts again with the stored card, extCard and mode flags; retryGame depends on this to
        // restart the same dungeon.
        Debug.Log("startDungeon " + card.id);

		startDungeon (card, extCard, nowPreview, nowTestPlay, challengeMode);
    }

	//ゲーム開始！card
	public void startDungeon(dungeonCard dc, extendCard extCard, bool nowplv, bool testpl, bool challengeMode)
	{
        // Marks the restart-protection state as in a dungeon and installs a quit-message handler
        // that does nothing.
        HealthyPlayRequest.State = ERestartProtectType.Dungeon;
        HealthyPlayRequest.OnQuitMessage = (res) =>{};

		mainController.IC.moveScene(99);

        // Resets per-run bookkeeping; playCount and counter[1] are only ever increased, and
        // counter[1] only outside preview and test play.
        alreadySendDyingMessage = false;
        makeObjectPool();
        quitShortMessage();
        mainController.playCount++;
        GM.arrowCount = 0;
        GM.shellCount = 0;
        GM.bombCount = 0;

        clearScreenShotThumb();
        nowMonsterDead = 0;
        this.challengeMode = challengeMode;

		nowPreview = nowplv;
		nowTestPlay = testpl;

        if (!nowPreview && !nowTestPlay)
        {
            GM.MyData.counter[1]++;
        }

        // Keeps Update from running play logic until startAfterAfter sets nowPlaying and clears
        // pause.
        nowPlaying = false;
        pause = true;

        // The time limit comes from the map area, tested from the largest threshold down, and the
        // first match wins. Example: 24×24 = 576 reaches 529, giving 600 seconds; 14×14 = 196
        // matches none and keeps 300.
        int rs = dc.mapSizeX * dc.mapSizeY;

        int timeTotal = 300;
        //サイズによったタイム設定

        if (rs >= 35 * 35) { timeTotal = 1500; }//1225
        else if (rs >= 30 * 30) { timeTotal = 1020; }//900
        else if (rs >= 25 * 25) { timeTotal = 780; }//625
        else if (rs >= 23 * 23) { timeTotal = 600; }//529
        else if (rs >= 20 * 20) { timeTotal = 480; }//400
        else if (rs >= 18 * 18) { timeTotal = 420; }//324
        else if (rs >= 15 * 15) { timeTotal = 360; }//225


        // dungeonTimeMax keeps the starting value, so elapsed time can later be computed as
        // dungeonTimeMax - dungeonTime.
        dungeonTimeMax = dungeonTime = timeTotal;

        clearEffect();

        // A fresh jobLibrary replaces the previous run's stats; hpOriginal further down copies its
        // maxhp.
        playerStatus = new jobLibrary();

        gameCanvas.SetActive(true);
        dropMessage = false;
        stopMonster = true;

        // A new list replaces the old one, so bomb positions from a previous run are dropped.
        bomXY = new List<int>();

        player = GameObject.Find("playerController");
        playerScript = player.GetComponent<playerController>();
        playerScript.viewModeChange();
        //視点を初期化
        GameObject.Find("cameraTarget").transform.position = new Vector3(-0.4970485f, 0f, 0.99409f);
        // Moves the camera target and the player to fixed start positions before the dungeon is
        // built.
        player.transform.position = new Vector3(0f, 0f, 0f);

        lightInitialize();

        panelActive = false;
        nowPlaying = false;
        // The dungeon lives as a component on this GameObject, and later Destroy(newdungeon) calls
        // remove only that component. initialize receives the card only after card is assigned on
        // the next lines.
        newdungeon = gameObject.AddComponent<dungeonController>();
		card = dc;
		this.extCard = extCard;
        newdungeon.initialize(card);

        addExpTemp = 0;
        newShopItemOK = 0;
        addGoldTemp = 0;

        floorLevel = 0;

        exp = 0;
        level = 1;

        tempGold = 0;
        dropGold = 0;

        //オリジナルの最大HPを参照
        hpOriginal = playerStatus.maxhp;

        score = 0;
        key = 0;

        //カード
		pausePanel.transform.Find("cardTitle").GetComponent<Text>().text = card.name;
		pausePanel.transform.Find("cardDesc").GetComponent<Text>().text = card.comment;

        // GM.Landscape 1 moves the card title and description higher on the pause panel than the
        // other layout does.
        if (GM.Landscape == 1)
        {
            pausePanel.transform.Find("cardTitle").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -302f + 217f);
            pausePanel.transform.Find("cardDesc").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -302f + 153f);
        }
        else
        {
            pausePanel.transform.Find("cardTitle").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -246f);
            pausePanel.transform.Find("cardDesc").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -301f);
        }

        HUD.transform.Find("bloodBar/level").GetComponent<Text>().text = level.ToString();
        initExpBar();

        //オリジナルのHP
        hpOriginal = playerStatus.maxhp;
        MyItemArrow = 0;
        MyItemBom = 0;
        MyItemWand = 0;
        MyItemBox = 0;
    }

    //プレイヤーなど、頻繁に生成されるオブジェクトをプールしておく
    public void makeObjectPool(){
        // Creates blood, bloodAttacked and itemGetText copies at x = -1000, far outside the
        // dungeon; the bloodChip copy is parented to damagePanel, initialised through
        // drainAnime.initSet and then destroyed.
        Debug.Log("OBJECT POOL");

        GameObject b = Instantiate((GameObject)Resources.Load("effects/blood"), new Vector3(-1000f, 0f, 0f), Quaternion.identity);
        GameObject a = (GameObject)Resources.Load("effects/plane");

        GameObject c = Instantiate((GameObject)Resources.Load("effects/bloodAttacked"), new Vector3(-1000f, 0f, 0f), Quaternion.identity);
        GameObject d = Instantiate(itemGetText, new Vector3(-1000f, 0.1f, 0f), Quaternion.identity);

        GameObject f = Instantiate(bloodChip, new Vector3(0f, 0f, 0f), Quaternion.identity);
        f.transform.SetParent(damagePanel.transform);
        f.GetComponent<drainAnime>().initSet();
        Destroy(f);
    }

    //ゲーム開始！
    public void startGame()
    {

        // Reads card and newdungeon, so it needs a completed startDungeon; it resets per-run UI
        // and timing state and then hands over to startAfter.
        mainController.topPanel.gameObject.SetActive(false);

        countSE = 0;
        ressurect = false;
        latShortMessageID = -1;

        nowClearView = false;
        awardRetry = false;

        setRatio();
        GM.viewMode = false;

        nowTryingDownFloor = false;

        // The ring counter goes back to 0, so the first tracked coroutine after this lands in slot
        // 1.
        coroutinesCount = 0;
        levelTweenID = null;

        activeEventTime = 0;

        if (nowStartDungeon)
        {
            mainController.showStatus();
        }

        gameCanvas.SetActive(true);
        //とりあえずコメントを消す
        nowViewShortMessage = false;
        dialogueON = false;

        // Removes any screenshot left over from the previous run before new ones are taken.
        screenShotFiledelete();

        mainController.frontCanvas.transform.Find("viewButton").gameObject.SetActive(true);
        viewButton.SetActive(true);

        gameCanvas.transform.Find("shortMessageMask").gameObject.SetActive(true);

        //ムーブバグ対策
        movetemp = false;

        bloodScreenCanvas.alpha = 0f;
        bloodSCSW = false;

        //パネル表示設定
        HUD.SetActive(true);

        // Calling the end of the gold pulse resets the gold text's colour and scale.
        goldAnimeEnd();
        //血テキスト初期化
        bloodanimeend();

        //<b>MAINCAMERA</b>
        mainCameraRef.initialize();

        //スコアのリセット
        addScore(0);

        //ステータス設定
        setStatus();

        //アイテムの数表示
        setItemsText();

        comboCount = 0;

        //墓ボタン
        gameOverPanel.transform.Find("graveButton/back").GetComponent<Image>().color = new Color(0.15f, 0.15f, 0.15f, 1f);
        if (card.graveMessage && !nowPreview && !nowTestPlay)
        {
            gameOverPanel.transform.Find("graveButton/Text").gameObject.SetActive(true);
            gameOverPanel.transform.Find("graveButton/Text").GetComponent<Text>().text = GM.message[17];
            gameOverPanel.transform.Find("graveButton/lock").gameObject.SetActive(false);
            gameOverPanel.transform.Find("graveButton/back").GetComponent<Button>().interactable = true;
        }
        else
        {
            gameOverPanel.transform.Find("graveButton/Text").gameObject.SetActive(false);
            gameOverPanel.transform.Find("graveButton/lock").gameObject.SetActive(true);
            gameOverPanel.transform.Find("graveButton/back").GetComponent<Button>().interactable = false;
            gameOverPanel.transform.Find("graveButton/back").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.3f);
        }

        //墓のメッセージがあれば
        if (dropMessage)
        {
            viewShortMessage(newdungeon.map.eventTableData[52].getEventNum());
            dropMessage = false;
        }
        startAfter();
    }

    private void startAfter()
    {
        //BGM再生
        changeDungeonBGM();

        loadingPanel.hide(() =>
        {
            // In preview, each true placeErr[i] for i 0 to 9 adds GM.message[167 + i] as a red
            // line (placeErr[2] adds message 169); any lines found are shown under message 166
            // before play begins.
            if (nowPreview)
            {
                string str = "";
                for (int i = 0; i < 10; i++)
                {
                    if (newdungeon.placeErr[i])
                    {
                        str += "\n<color=red><size=40>" + GM.message[167 + i] + "</size></color>";
                    }
                }

                if (str != "")
                {
                    mainController.mainMessage.view((bool success) =>
                    {
                        startAfterAfter();
                    }, GM.message[166] + str);
                }
                else
                {
                    startAfterAfter();
                }
            }
            else
            {
                startAfterAfter();
            }


        });
    }

    private void startAfterAfter()
    {
        // Player, every monster and every box are started before stopMonster is cleared and before
        // nowPlaying turns on.
        playerScript.startPlayer();
        for (int i = 0; i < newdungeon.monster.Count; i++)
        {
            newdungeon.monster[i].startMonster();
        }
        for (int i = 0; i < newdungeon.boxes.Count; i++)
        {
            newdungeon.boxes[i].startBox();
        }
        stopMonster = false;
        // Shows the card name as a floor title on screenFront and names it "floorName".
        GameObject gameOverMessage = Instantiate(floorTx, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        gameOverMessage.transform.SetParent(screenFront.transform);
        gameOverMessage.GetComponent<floorTX>().setPosition(card.name, "");
        gameOverMessage.name = "floorName";

        // From here Update counts time down and accepts input.
        nowPlaying = true;
        pause = false;

        // Runs once so that doors, bridges and logic lights take their starting flag states before
        // the player moves.
        checkActiveEvents();
    }

    /// <summary>
    /// Marks the resurrection, restarts each monster through startAfterMonster and breaks every
    /// start-timer event whose action is 52.
    /// </summary>
    public void ressurectDone(){
        ressurect = true;
        for (int i = 0; i < newdungeon.monster.Count; i++) {
            newdungeon.monster[i].startAfterMonster();
        }

        //墓石があれば、起動
        for (int i = 0; i < newdungeon.startTimerEvent.Count; i++) {
            if (newdungeon.startTimerEvent[i].action == 52) {
                newdungeon.startTimerEvent[i].eventObj.GetComponent<brokable>().broke();
            }
        }
    }

    void Update()
    {
        // While paused at timeScale 0, pauseCount climbs one step per frame, and a collection runs
        // after about 3000 frames.
        if (Time.timeScale == 0 && pause) {
            if (pauseCount > 3000) {
                pauseCount = 0;
                System.GC.Collect();
            } else {
                pauseCount++;
            }
        }

        //クリアビューが表示されてるとき押させる
        if (nowClearView){
            if (Player0.GetButtonUp("ATTACK") || Player0.GetButtonUp("DASH")){
                clickReturnTown();
            }
        }

        if (nowPlaying && !dialogueON)
        {

            // Pause is accepted only outside view mode, config and the black screen; pauseClick
            // applies further checks of its own.
            if (Player0.GetButtonUp("PAUSE") || Input.GetKeyUp(KeyCode.Escape))
            {
                if (!GM.viewMode && !GM.configON && !GM.blackScreenON)
                {
                    pauseClick();
                }
            }

            // Each item action runs on button release; the click handlers check the item count and
            // player state themselves.
            if (Player0.GetButtonUp("BOX"))
            {
                itemBoxClick();
            }
            if (Player0.GetButtonUp("ARROW"))
            {
                itemArrowClick();
            }
            
            if (Player0.GetButtonUp("BOM"))
            {
                itemBomClick();
            }
            
            if (Player0.GetButtonUp("WAND"))
            {
                itemWandClick();
            }
            // Refreshes hearts and the timer every frame, and starts or ends the ten-second
            // warning.
            setStatus();

            // The clock runs only while the player is alive, the dungeon is not cleared and no
            // floor change is in progress; once it passes zero it is clamped to 0 and the player
            // dies.
            if (playerStatus.hp > 0 && !newdungeon.dungeonClear && !nowTryingDownFloor)
            {
                dungeonTime -= Time.deltaTime;
                if (dungeonTime < 0 && playerStatus.hp > 0)
                {
                    dungeonTime = 0;
                    playerScript.dead();
                    setStatus();
                }

                // Events are re-checked every 0.5 seconds of play, in addition to the checks run
                // after each action.
                activeEventTime += Time.deltaTime;
                if (activeEventTime > 0.5f)
                {
                    activeEventTime = 0;
                    checkActiveEvents();
                }
            }

            //コンボ
            if (comboCount > 0)
            {
                // comboTimer is reset only by combo kills in addScoreMonster, so the chain ends
                // 1.5 seconds after the last combo kill.
                comboTimer += Time.deltaTime;
                if (comboTimer > 1.5f)
                {
                    comboCount = 0;
                    comboTimer = 0;
                }
            }
        }
    }

    public void makeNumber(Transform tgt, String tx, Color c)
    {
        makeNumber(tgt, tx, c, false);
    }

    /// <summary>
    /// outline picks the outlined damageW prefab, otherwise damageN; the copy is parented to
    /// damagePanel and UInumber places it at the target transform.
    /// </summary>
    public void makeNumber(Transform tgt, String tx, Color c, bool outline)
    {
        GameObject damageNumber;
        if (outline)
        {
            damageNumber = Instantiate(damageW, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        }
        else
        {
            damageNumber = Instantiate(damageN, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        }
        damageNumber.transform.SetParent(damagePanel.transform);
        damageNumber.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }

    public void makeComboNumber(Transform tgt, String tx, Color c)
    {
        // The combo text is placed through setPositionCombo at the fixed position (0, 100, 0); tgt
        // is not used for placement.
        GameObject damageCombo = Instantiate(comboTextObj, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        damageCombo.transform.SetParent(damagePanel.transform);
        damageCombo.GetComponent<UInumber>().setPositionCombo(new Vector3(0f, 100f, 0f), tx, c);
    }

    /// <summary>
    /// Same as makeNumber but takes a position and not a transform; bloodGet and reduceBlood use it
    /// for HUD popups at (-420, 520).
    /// </summary>
    public void makeNumberPos(Vector3 tgt, String tx, Color c, bool outline)
    {
        GameObject damageNumber;
        if (outline)
        {
            damageNumber = Instantiate(damageW, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        }
        else
        {
            damageNumber = Instantiate(damageN, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        }
        damageNumber.transform.SetParent(damagePanel.transform);
        damageNumber.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }

    public void makeNumberPosITEM(Vector3 tgt, String tx, Color c)
    {
        // Always uses the plain damageN prefab, with no outline.
        GameObject damageNumber = Instantiate(damageN, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        damageNumber.transform.SetParent(damagePanel.transform);
        damageNumber.GetComponent<UInumber>().setPosition(tgt, tx, c);
    }

    //死亡予告
    public void makeDyingMessage(String message, String name) {
        // The "DM"+name object name marks which warning is showing, so a second call with the same
        // name does nothing until the first warning object has gone.
        if (damagePanel.transform.Find("DM" + name) == null) {
            //ないときだけ
            GameObject dm = Instantiate((GameObject)Resources.Load("UIparts/dyingMessage"), new Vector3(0f, 0.1f, 0f), Quaternion.identity);
            dm.transform.SetParent(damagePanel.transform);
            dm.name = "DM" + name;
            dm.GetComponent<dyingMessage>().setPosition(message);
        }
    }

    //アイテムゲット
    public bool makeGetItem(Vector3 tgt, int num,  int itemkind)
    {
        // The cap is tested before adding, so a count can pass GM.MAXCONSUMEITEM: with the cap at
        // M and M-1 arrows, picking up 5 gives M+4. A negative num lowers the count, and the count
        // is clamped at 0.
        bool flag = true;
        switch (itemkind)
        {
            case (int)ItemID.ARROW:
                if (MyItemArrow < GM.MAXCONSUMEITEM) { MyItemArrow += num; } else { flag = false; }
                if (MyItemArrow < 0) MyItemArrow = 0;
                break;
            case (int)ItemID.BOM:
                if (MyItemBom < GM.MAXCONSUMEITEM) { MyItemBom += num; } else { flag = false; }
                if (MyItemBom < 0) MyItemBom = 0;
                break;
            case (int)ItemID.WAND:
                if (MyItemWand < GM.MAXCONSUMEITEM) { MyItemWand += num; } else { flag = false; }
                if (MyItemWand < 0) MyItemWand = 0;
                break;
            case (int)ItemID.BOX:
                if (MyItemBox < GM.MAXCONSUMEITEM) { MyItemBox += num; } else { flag = false; }
                if (MyItemBox < 0) MyItemBox = 0;
                break;
            // Keys have no cap; only negative totals are clamped.
            case (int)ItemID.KEY:
                key += num;
                if (key < 0) key = 0;
                break;
            // Heal items restore hp at once and return without showing the item popup.
            case (int)ItemID.SMALL_HEAL:
                playerScript.cure(10);
                return true;
            case (int)ItemID.BIG_HEAL:
                playerScript.cure(50);
                return true;
            // KEY2 raises stepPower in the save data and then shows the popup like any other item;
            // an itemkind not listed here also leaves flag true and shows a popup.
            case (int)ItemID.KEY2:
                GM.MyData.stepPower++;
                break;
        }
        if (flag)
        {
            setItemsText();
            GameObject itemget = Instantiate(itemGetText, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
            itemget.transform.SetParent(damagePanel.transform);
            itemget.GetComponent<UIitemGet>().setPosition(tgt, num.ToString(), itemkind);
            return true;
        }
        else
        {
            // When the stock is full, "FULL" is shown above the player and false is returned, so
            // the caller can leave the pickup in place.
            makeNumber(playerScript.transform, "FULL", new Color(1f, 1f, 1f));
            return false;
        }
    }

    public void addScore(int scr)
    {
        // Scaled by correctionScore as a percentage and then truncated: scr 7 with correctionScore
        // 150 adds (int)10.5 = 10.
        score += (int)((float)scr * ((float)playerStatus.correctionScore / 100));
    }

    public void addScoreMonster(int scr, Transform t)
    {

        // The first kill of a chain scores at ×1; from the second kill on, the multiplier is 1 +
        // (comboCount-1)/10. Example: scr 100 at comboCount 3 gives 120 before correction, shown
        // in comboColor[1].
        comboCount++;
        if (comboCount > 1)
        {
            comboTimer = 0;
            addScore((int)(scr * ((float)(comboCount - 1) / 10 + 1)));
            // Colour index comboCount-2 stops at 19, so chains of 21 kills or more share the last
            // colour.
            int comboColorNo = (comboCount - 2 < 20) ? comboCount - 2 : 19;
            makeComboNumber(t, GM.message[(int)GM.messageCode.COMBO] + "+" + comboCount, comboColor[comboColorNo]);
        }
        else
        {
            addScore(scr);
        }

    }

    //ステータスを参照
    public void setStatus()
    {
        //パネルに数値代入
        if (nowStartDungeon)
        {
        }
        else
        {
            //心テキスト
            heartController.setHeart(playerStatus.hp);

            // Ceil makes 9.2 seconds show as 10, so the display reaches 0 only when the time is
            // used up.
            bloodtext.text = Mathf.CeilToInt(dungeonTime).ToString();

            tmtemp = (int)Mathf.Ceil(dungeonTime);

            // Acts only when the whole-second value changes. Going from 11 to 10 starts the
            // warning (sound 28, red overlay, big number); values above 10 fade the overlay out.
            if (lastDungeonTime != tmtemp)
            {
                if (tmtemp <= 10)
                {
                    playSE(28);
                    setBloodScreen(true);

                    timeleft.GetComponent<Text>().text = tmtemp.ToString();
                    timeleft.SetActive(true);
                    timeleftAnimator.SetBool("start", true);
                    // Clears the animator's "start" bool after 0.5 seconds, so the next second can
                    // trigger the pulse again.
                    StartCoroutine(counte10());
                }
                else
                {
                    setBloodScreen(false);
                }

            }
            lastDungeonTime = tmtemp;



        }

    }

    private IEnumerator counte10(){
        yield return new WaitForSeconds(0.5f);
        timeleftAnimator.SetBool("start", false);
    }

    //血の画面をスタート
    public void setBloodScreen(bool sw){
        // Fades in or out over 0.3 seconds, and only when the requested state differs from
        // bloodSCSW.
        if(sw && !bloodSCSW){
            bloodSCSW = true;
            LeanTween.value(this.gameObject, 0f, 1f, 0.3f)
            .setOnUpdate(
                (float val) =>
                {
                    setBloodScreenAnime(val);
                }
            );
        }else if(!sw && bloodSCSW){
            bloodSCSW = false;
            LeanTween.value(this.gameObject, 1f, 0f, 0.3f)
            .setOnUpdate(
                (float val) =>
                {
                    setBloodScreenAnime(val);
                }
            );
        }
    }

    private void setBloodScreenAnime(float value){
        bloodScreenCanvas.alpha = value;
    }

    /// <summary>
    /// Writes the four item counts and, for each one, swaps the button sprite and makes the button
    /// usable only when its count is not 0; keys and gold text are updated as well.
    /// </summary>
    public void setItemsText()
    {
        //代入
        itemPanel_arrow.transform.Find("Text").GetComponent<Text>().text = MyItemArrow.ToString();
        itemPanel_bom.transform.Find("Text").GetComponent<Text>().text = MyItemBom.ToString();
        itemPanel_box.transform.Find("Text").GetComponent<Text>().text = MyItemBox.ToString();
        itemPanel_wand.transform.Find("Text").GetComponent<Text>().text = MyItemWand.ToString();

        if (MyItemArrow == 0)
        {
            changeItemPanelCol(itemPanel_arrow, false);
            itemPanel_arrow.GetComponent<Button>().interactable = false;
        }
        else
        {
            changeItemPanelCol(itemPanel_arrow, true);
            itemPanel_arrow.GetComponent<Button>().interactable = true;
        }
        if (MyItemBom == 0)
        {
            changeItemPanelCol(itemPanel_bom, false);
            itemPanel_bom.GetComponent<Button>().interactable = false;
        }
        else
        {
            changeItemPanelCol(itemPanel_bom, true);
            itemPanel_bom.GetComponent<Button>().interactable = true;
        }
        if (MyItemBox == 0)
        {
            changeItemPanelCol(itemPanel_box, false);
            itemPanel_box.GetComponent<Button>().interactable = false;
        }
        else
        {
            changeItemPanelCol(itemPanel_box, true);
            itemPanel_box.GetComponent<Button>().interactable = true;
        }
        if (MyItemWand == 0)
        {
            changeItemPanelCol(itemPanel_wand, false);
            itemPanel_wand.GetComponent<Button>().interactable = false;
        }
        else
        {
            changeItemPanelCol(itemPanel_wand, true);
            itemPanel_wand.GetComponent<Button>().interactable = true;
        }
        keyNumber.text = key.ToString();
        setGoldText();
    }
    
    public void changeItemPanelCol(GameObject obj, bool onoff){
        // Loads sprite "sprite/itemBtn1" when onoff is true and "sprite/itemBtn2" when it is
        // false, from Resources on every call.
        obj.GetComponent<Image>().sprite = 
            (Sprite)Resources.Load("sprite/itemBtn" + (onoff ? 1 : 2).ToString(), typeof(Sprite)) as Sprite;

    }
    
    //所持するお金のテキストを変更
    public void setGoldText()
    {
        // Shows tempGold through GM.zeroText with 3 as its second argument; gold still pending in
        // addGoldTemp is not included.
        panel_gold.text = GM.zeroText(tempGold, 3);
    }

    private void setBlood()
    {
    }

    //時間を消費する
    public bool reduceBlood(int blood)
    {
        // Spends blood seconds of dungeonTime; the request is refused only when blood is at least
        // dungeonTime + 3. Example: 20 seconds left and a cost of 5 leaves 15.
        if (dungeonTime + 3 > blood)
        {
            // The popup is delayed through a tracked coroutine, so it is cancelled together with
            // the other game coroutines.
            coroutines[coroutinesCounter()] = StartCoroutine(bloodReduceTime(blood));
            dungeonTime -= blood;
            return true;
        }
        else
        {
            makeNumber(playerScript.transform, "LOW BLOOD", new Color(1f, 0.25f, 0f));
            return false;
        }
    }

    private IEnumerator bloodReduceTime(int blood)
    {
        yield return new WaitForSeconds((float)0.3);
        // Shows ten times the cost: a cost of 5 appears as "-50".
        makeNumberPos(new Vector3(-420f, 520f, 0f), "-" + (blood * 10), new Color(1f, 0f, 0f), true);
    }

    //血液の参照、経験値を増やす
    public IEnumerator addBloodEXP(int blood, Transform trans)
    {
        //一時格納
        addExpTemp += blood;
        // Chip count: with fewer than 10 dead monsters it is blood/4 up to 10 (18 gives 4, 60
        // gives 10); from 10 to 19 it is 1; from 20 on it is 0.
        int maxbloodChip;
        if (nowMonsterDead < 10) {
            maxbloodChip = blood / 4 > 10 ? 10 : blood / 4;
        } else if (nowMonsterDead < 20) {
            maxbloodChip = 1;
        } else {
            maxbloodChip = 0;
        }

        // The exp bar update comes 0.8 seconds later, while the chips are flying.
        coroutines[coroutinesCounter()] = StartCoroutine(bloodGet((float)0.8, blood));

        // One chip per frame; each chip follows trans through drainAnime.setPositionBlood.
        for (int i = 0; i < maxbloodChip; i++) {
            bloodChiptemp = Instantiate(bloodChip, new Vector3(0f, 0f, 0f), Quaternion.identity);
            bloodChiptemp.transform.SetParent(damagePanel.transform);
            bloodChiptemp.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            //追従させる
            bloodChiptemp.GetComponent<drainAnime>().setPositionBlood(trans);
            bloodChiptemp = null;
            yield return null;
        }
    }

	//TIME表示用コルーチン
	private IEnumerator bloodReduceTime()
    {
        
        yield return null;
    }

    //獲得中の動き
    private IEnumerator bloodGet(float time, int blood)
    {
        yield return new WaitForSeconds(time);

        // Skipped once the player is dead, so the bar and the popup do not change on the game-over
        // screen.
        if (playerStatus.hp > 0)
        {//負けてなければ
            drawExpBar();
            //エフェクト
            makeNumberPos(new Vector3(-420f, 520f, 0f), blood.ToString(), new Color((float)0.6, 1f, 0f), false);
        }


    }


    //アニメーション
    public void animationBoolText()
    {
    }

    //アニメーションエンド
    private void bloodanimeend()
    {
    }

    //expをよこののサークルに表示
    public void drawExpBar()
    {

        // Cancels the running tween without calling expend, so its amount stays in addExpTemp and
        // the new tween covers it.
        if(levelTweenID != null){
            LeanTween.cancel(levelTweenID.id);
        }

        // When exp plus pending reaches the level threshold, the bar fills to 1 and levelup runs;
        // otherwise it tweens to (exp+pending)/max and expend commits the amount.
        if(exp + addExpTemp >= setMaxEXP()){
            levelTweenID = LeanTween.value(this.gameObject, updateValueExampleCallback, expCircle.fillAmount, 1f, 0.6f)
            .setEase(LeanTweenType.easeInQuad).setOnComplete(levelup);
        }else{
            levelTweenID = LeanTween.value(this.gameObject, updateValueExampleCallback, expCircle.fillAmount, (exp + addExpTemp) / setMaxEXP(), 0.6f)
            .setEase(LeanTweenType.easeInQuad).setOnComplete(expend);
        }
    }

    /// <summary>
    /// Empties the exp ring; startDungeon calls it when the level is set back to 1.
    /// </summary>
    public void initExpBar(){
        expCircle.fillAmount = 0f; 
    }

    /// <summary>
    /// Moves pending experience into exp and marks that no exp tween is running.
    /// </summary>
    private void expend(){
        levelTweenID = null;
        exp += addExpTemp;
        addExpTemp = 0;
    }

    void updateValueExampleCallback(float val)
    {
        expCircle.fillAmount = val;
    }

    /// <summary>
    /// Example at level 1: the threshold is 52.5; exp 40 with 20 pending gives 60, which leaves 7.5
    /// after subtracting. Level 2 then needs 60, and the redraw fills 7.5/60 = 0.125.
    /// </summary>
    void levelup()
    {
        // expend has to run before the subtraction; otherwise the pending amount would not yet be
        // counted in exp.
        expend();
        exp -= setMaxEXP();

        level++;
        //Level上昇
        HUD.transform.Find("bloodBar/level").GetComponent<Text>().text = level.ToString();
        playSE(51);
        GameObject levelup = Instantiate((GameObject)Resources.Load("UIparts/levelUp"), new Vector3(0f, 0.1f, 0f), Quaternion.identity);
        levelup.transform.SetParent(damagePanel.transform);
        levelup.GetComponent<levelUP>().setPosition(new Vector3(0, GM.ScreenHeight / 2f * -1f), GM.message[(int)GM.messageCode.LEVEL_UP], 100f);

        //ステータスを再計算
        statusCorrection(true);

        //残りのEXPを足す
        expCircle.fillAmount = 0f;
        // Redraws from an empty ring. If the leftover exp still reaches the next threshold,
        // drawExpBar fills again and levels up again.
        drawExpBar();
    }

    //レベルによって必要な量を変更
    public float setMaxEXP()
    {
        // Threshold = level² × 2.5 + 50: level 1 needs 52.5 and level 10 needs 300.
        return (float)(((level) * (level)) * 2.5 + 50);
    }

    //ポイントゲット
    public void getGold(int gold)
    {
        //コイン
        for (int i = 0; i < ((gold < 30)? gold : 30); i++)
        {
            // At most 30 coin chips are spawned: gold 12 spawns 12, gold 500 spawns 30.
            GameObject goldchip = Instantiate(goldChip, new Vector3(0f, 0f, 0f), Quaternion.identity);
            goldchip.transform.SetParent(damagePanel.transform);
            goldchip.tag = "event";
            goldchip.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
            goldchip.GetComponent<drainAnime>().initialize((int)drainAnime.DrainTarget.Coin);
        }

        // Banking happens 0.8 seconds later. With several pickups in that window, the first
        // goldGet banks all of them and the later ones add 0 but still pulse.
        coroutines[coroutinesCounter()] = StartCoroutine(goldGet((float)0.8));

        addGoldTemp += gold;
    }

    private IEnumerator goldGet(float time)
    {
        yield return new WaitForSeconds(time);
        setGold();
    }

    private void setGold()
    {
        // Moves all pending gold into tempGold and shows the new total.
        tempGold += addGoldTemp;
        addGoldTemp = 0;

        panel_gold.GetComponent<Text>().text = GM.zeroText(tempGold, 3);

        goldAnimeStart();
    }


    //ゲットしたときの表示
    public void goldAnimeStart()
    {
        // Turns the text gold and scales it to 1.4 times its saved size in 0.04 seconds;
        // goldAnimeEnd then scales it back and turns it white.
        panel_gold.color = new Color(1f, 0.8f, 0f);
        LeanTween.scale(panel_gold.gameObject, panel_goldScale * 1.4f, 0.04f).setEase(LeanTweenType.easeOutQuad).setOnComplete(goldAnimeEnd);
    }

    //金エンド
    private void goldAnimeEnd()
    {
        // Returns to panel_goldScale taken in Start, so overlapping pulses do not keep growing the
        // text.
        panel_gold.color = new Color(1f, 1f, 1f);
        LeanTween.scale(panel_gold.gameObject, panel_goldScale, 0.1f).setEase(LeanTweenType.easeInQuad);
    }

    //下メッセージ 一言メッセージ
    public void viewShortMessage(eventAction ea)
    {
        //直前に消えた同じイベントは表示しない
        if (latShortMessageID != ea.pid)
        {
            // A message with the same pid as the one showing, or still sliding out, is ignored.
            latShortMessageID = ea.pid;

            // With nothing showing, the panel slides up to y 0 and hides after 3 seconds of scaled
            // time.
            if (!nowViewShortMessage)
            {
                nowViewShortMessage = true;
                shortMessagePanel.transform.Find("TextArea").GetComponent<Text>().text = ea.message[0];
                LeanTween.moveY(shortMessagePanel.GetComponent<RectTransform>(), 0f, 0.7f).setEase(LeanTweenType.easeOutCubic);
                coroutine = StartCoroutine(endShortMessage(3));
            }
            else
            {
                //一旦消す
                StopCoroutine(coroutine);
                // The new text goes through LeanTween's completion parameter as a one-element
                // object array.
                LeanTween.moveY(shortMessagePanel.GetComponent<RectTransform>(), 205f, 0.7f).setEase(LeanTweenType.easeOutCubic).setOnComplete(endShortMessageAnimeAndView).setOnCompleteParam(new object[] { ea.message[0] });
            }
        }
    }

    private IEnumerator endShortMessage(float time)
    {
        yield return new WaitForSeconds(time);
        // Slides to y 205 and then clears the showing flag and the pid, so the same message can be
        // shown again later.
        LeanTween.moveY(shortMessagePanel.GetComponent<RectTransform>(), 205f, 0.7f).setOnComplete(endShortMessageAnime);

    }

    public void endShortMessageAnime()
    {
        nowViewShortMessage = false;
        latShortMessageID = -1;
    }

    /// <summary>
    /// Reads the text from the object array given at 1445 and starts a new 3-second hide timer.
    /// </summary>
    public void endShortMessageAnimeAndView(System.Object val)
    {
        //値を代入
        object[] obj = (object[])val;

        nowViewShortMessage = true;
        shortMessagePanel.transform.Find("TextArea").GetComponent<Text>().text = (string)obj[0];
        LeanTween.moveY(shortMessagePanel.GetComponent<RectTransform>(), 0f, 0.7f).setEase(LeanTweenType.easeOutCubic);
        coroutine = StartCoroutine(endShortMessage(3));

    }

    public void quitShortMessage(){
        // Only when a message is showing; the flag is cleared when the slide completes, not at
        // once.
        if (nowViewShortMessage)
        {
            StopCoroutine(coroutine);
            LeanTween.moveY(shortMessagePanel.GetComponent<RectTransform>(), 205f, 0.7f).setOnComplete(endShortMessageAnime);

        }
    }

    /// <summary>
    /// dialogueON is cleared 0.05 seconds later, so Update keeps ignoring input for that short
    /// time.
    /// </summary>
    public void dialogueEndDelay()
    {
        StartCoroutine(moveOK());
    }

    private IEnumerator moveOK()
    {
        yield return new WaitForSeconds((float)0.05);
        dialogueON = false;
    }


    //ダイアログ待ち
    private IEnumerator viewDialogueWait(eventAction ea, int kind)
    {
        pause = true;
        yield return new WaitForSeconds((float)0.2);
        viewDialogue(ea, kind);

    }

    //メッセージウィンドウ
    public void viewDialogue(eventAction ea, int kind)
    {

        // Hides any short message and holds the game paused while the dialog is open.
        quitShortMessage();

        pause = true;
        nowProsessingEvent = ea;

        //ダイアログの場合
        if (kind == 0)
        {
            // Only kind 0 is handled. On OK for an active event, the flag numbered in option[0]
            // (if not 0) is raised by one and the event is made inactive, so it counts only once.
            mainController.mainDialog.view((bool success) =>
            {

                if (success)
                {
                    if (ea.active)
                    {
                        if (nowProsessingEvent.option[0] != 0)
                        {
                            newdungeon.dungeonFlag[(int)nowProsessingEvent.option[0]]++;
                        }
                        ea.active = false;
                    }
                    endDialogue();
                }

            }, ea.message[0], GM.message[(int)GM.messageCode.OK_COMMENT]);


        }
    }

    private void endDialogue()
    {
        // Re-checks events first, so objects tied to the changed flag update before play
        // continues.
        checkActiveEvents();
        pause = false;
        dialogueON = false;
    }


    //ゲームオーバー
    public void gameOver(float viewinterval)
    {
        // Passing viewinterval 0 skips the screenshot; otherwise one is taken before the panel
        // appears.
        mainController.IC.moveScene(-1);

        //スクリーンショットを保存
        if (viewinterval != 0f)
        {
            setScreenShot();
        }


        mainController.frontCanvas.transform.Find("viewButton").gameObject.SetActive(false);

        playSE(50);

        quitShortMessage();

        nowPlaying = false;

        // Stops tracked coroutines and tweens on this GameObject; gameOverView below is started
        // untracked, so it is not affected.
        stopGameCouroutines();

        StartCoroutine(gameOverView(viewinterval));
    }

    private IEnumerator gameOverView(float time)
    {
        yield return new WaitForSeconds(time);
        
        // In preview or test play, a self retirement skips the game-over panel and goes straight
        // back through quitClick.
        GM.transitLock = false;
        Debug.Log("selfRetire" + selfRetire);
        if (nowTestPlay || nowPreview){
            if (selfRetire)
            {
                quitClick(false);
                yield break;
            }
        }

        gameOverPanel.SetActive(true);

        gameOverPanel.transform.Find("QuitButton/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.QUIT_COMMENT];
        gameOverPanel.transform.Find("retryButton/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.RETRY_COMMENT];
        gameOverPanel.transform.Find("shareButton/tx").GetComponent<Text>().text = GM.message[(int)GM.messageCode.SHARE_COMMENT];

        if (GM.CHINESE){
            gameOverPanel.transform.Find("backblack/rip").gameObject.SetActive(false);
            gameOverPanel.transform.Find("backblack/c").gameObject.SetActive(true);
            gameOverPanel.transform.Find("backblack/c").GetComponent<Text>().text = GM.message[(int)GM.messageCode.RIP];
        }

        // The retry price shows card.price in normal play and is blank in preview and test play.
        if (!nowPreview && !nowTestPlay)
        {
            gameOverPanel.transform.Find("retryButton/price/tx").GetComponent<Text>().text = card.price.ToString();
        }
        else
        {
            gameOverPanel.transform.Find("retryButton/price/tx").GetComponent<Text>().text = "";
        }
        gameOverPanel.transform.Find("score").GetComponent<Text>().text = "SCORE " + GM.zeroText(score, 8);

        canvasGroup = gameOverPanel.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        // The fade-in runs on scaled time, while share, quit and retry are hidden; gameOverLast
        // shows quit and retry straight away.
        LeanTween.value(this.gameObject, 0, 1f, 0.3f)
        .setOnUpdate(
            (float val) =>
            {
                canvasGroup.alpha = val;
            }
        );
        gameOverPanel.transform.Find("QuitButton").gameObject.SetActive(false);
        gameOverPanel.transform.Find("retryButton").gameObject.SetActive(false);
        gameOverPanel.transform.Find("shareButton").gameObject.SetActive(false);

        gameOverLast();
    }

    /// <summary>
    /// The share button stays hidden until setScreenShotThumb's callback turns it on after the
    /// screenshot file is ready.
    /// </summary>
    private void gameOverLast(){
        mainController.IC.moveScene(7);
        gameOverPanel.transform.Find("QuitButton").gameObject.SetActive(true);
        gameOverPanel.transform.Find("retryButton").gameObject.SetActive(true);

        setScreenShotThumb(gameOverPanel);
    }

    public void gameOverQuitClick()
    {

        // Reports GIVEUP for a death and BACK for a self retirement; selfRetire has to be read
        // here, because quitClick sets it back to false.
        if(!selfRetire){
            sendResult((int)SendResultType.GIVEUP);
        }else {
            sendResult((int)SendResultType.BACK);
        }
        quitClick(false);
    }

    public void clickDyingView()
    {
        // Opens only when the card allows grave messages, this is not preview or test play, and no
        // message was sent this run; otherwise only the cursor is restored.
        if (card.graveMessage && !nowPreview && !nowTestPlay && !alreadySendDyingMessage)
        {
            mainController.IC.hideCursor();
            mainController.IC.moveScene(-1);
            canvasGroup = dyingView.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;

            dyingView.transform.Find("group/waku/comment").GetComponent<Text>().text = GM.message[(int)GM.messageCode.DYING_COMMENT];
            dyingView.transform.Find("group/waku/chuui").GetComponent<Text>().text = GM.message[(int)GM.messageCode.WARNING22];
            dyingView.transform.Find("group/OK/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
            dyingView.transform.Find("group/clear/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.DYING_CLEAR];

            dyingView.SetActive(true);
            dyingView.transform.Find("group/InputField").GetComponent<InputField>().text = "";
            dyingView.transform.Find("group").transform.localScale = new Vector3(0.3f, 0.3f, 1f);
            // Both tweens ignore timeScale, so the popup animates even while the game is paused.
            LeanTween.scale(dyingView.transform.Find("group").gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
            LeanTween.value(this.gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(true)
            .setOnUpdate(
                (float val) =>
                {
                    canvasGroup.alpha = val;
                }
            ).setOnComplete(dyingViewDone);

        }
        else
        {
            mainController.IC.moveCursor();
        }
        
    }

    /// <summary>
    /// 死亡メッセージ画面が開かれたとき処理
    /// </summary>
    private void dyingViewDone()
    {
        //画面遷移
        mainController.IC.moveScene(23);
        //ボタン
        mainController.IC.moveCursor(dyingView.transform.Find("group/OK").GetComponent<controllerButton>());
    }

    /// <summary>
    /// 死亡メッセージのボタンを押したとき処理
    /// </summary>
    /// <param name="id"></param>
    public void dyingBtn(int id)
    {
        // Fills the input with a preset text: id 0 uses DYING_MESSAGE_1 and higher ids use the
        // following message codes.
        dyingView.transform.Find("group/InputField").GetComponent<InputField>().text = GM.message[(int)GM.messageCode.DYING_MESSAGE_1 + id];
        mainController.IC.moveCursor();
    }

    /// <summary>
    /// 死亡メッセージを送信したとき処理
    /// </summary>
    public void sendDyingMessage()
    {

        // Empty text posts nothing, but still marks the message as sent and closes the view.
        var dyingText = dyingView.transform.Find("group/InputField").GetComponent<InputField>().text;
        if (!String.IsNullOrEmpty(dyingText)) {
            // Starts the remote text check, whose callback only shows msg on a violation; the
            // local ngword check below decides whether the message is posted.
            HealthyPlayRequest.Instance.CheckText(ECheckText.Search, dyingText, (res, msg) =>
            {
                // 違反時の処理
                if (!res)
                {
                    main.View(msg);
                }
            });

            ngword ng = new ngword(dyingText);
            // A rejected word shows a warning and returns while the view stays open and
            // alreadySendDyingMessage stays false, so the player can edit and send again.
            if (!ng.result)
            {
                mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
                return;
            }
            else
            {
                // Posts with the player's resurrect point as the grave position and dims the grave
                // button.
                IEnumerator e = mainController.api.postDyingMessage(card.id, dyingText, playerScript.getResurrectPoint_X(), playerScript.getResurrectPoint_Y());
                StartCoroutine(e);
                gameOverPanel.transform.Find("graveButton/back").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.2f);
                gameOverPanel.transform.Find("graveButton/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.PLACE_DYING];


            }
        }

        alreadySendDyingMessage = true;
        hideDying();
    }

    public void closeDyingView(){
        hideDying();
    }

    public void hideDying(){
        // Shrinks and fades over 0.15 seconds, ignoring timeScale; endHidingDying deactivates the
        // view when the fade ends.
        LeanTween.scale(dyingView.transform.Find("group").gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.15f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
        LeanTween.value(this.gameObject, 1f, 0f, 0.15f).setIgnoreTimeScale(true)
        .setOnUpdate(
            (float val) =>
            {
                canvasGroup.alpha = val;
            }
        ).setOnComplete(endHidingDying);
    }

    private void endHidingDying(){
        //画面遷移
        mainController.IC.moveScene(7);
        dyingView.SetActive(false);
    }

    public void clearDyingMessage()
    {
        dyingView.transform.Find("group/InputField").GetComponent<InputField>().text = "";
        mainController.IC.moveCursor();
    }

    public void dyingMessageInputFocus()
    {
        dyingView.transform.Find("group/InputField").GetComponent<InputField>().ActivateInputField();
        mainController.IC.moveCursor();
    }

    //終了した場合、スコアが表示されます
    public void quitClick(bool clear)
    {
        // Work before the loading panel covers the screen: clean up the screenshot, report the
        // play time, stop music, hide both pads and pause.
        screenShotFiledelete();
        sendPlayTime();
        //BGM停止
        playBGM(-1);
        playerScript.playPad.SetActive(false);
        playerScript.VirtualPad.SetActive(false);
        pause = true;
        // Cleared here, so gameOverQuitClick reads it before calling this method.
        selfRetire = false;

        // Inside the loading callback the dungeon component is destroyed and the game reset; the
        // return target then depends on the mode: test play list, map editor, or dungeon list.
        loadingPanel.show(() =>
        {
            viewButton.SetActive(false);

            Debug.Log("newdungeon "+newdungeon);
		    if (newdungeon != null){
			    Destroy(newdungeon);
		    }
            resetGame();
            viewButton.SetActive(false);
            HUD.SetActive(false);
            mainController.IC.moveScene(-1);
            
            //ゲームパネル非表示
	        if (nowTestPlay)
            {
                Debug.Log("RETURN LIST");
                //テストプレイ
                mainController.makeListController.returnFromTestPlay(clear);
            }
            else if (nowPreview)
            {
                Debug.Log("RETURN MAKER");
                mainController.editMap.returnFromPreview(clear);
            }
            else
            {
                mainController.playListController.dungeonListRef.backFromGame(clear);
            }
            loadingPanel.hide(() =>
            {
                HealthyPlayRequest.Instance.CheckQuitGame(null, false);
            });
        }, 1.5f);

        // Saving happens immediately, before the loading callback runs, and only outside preview
        // and test play.
        if(!nowPreview && !nowTestPlay){
            mainController.saveMydata();
        }
    }

    public void clearGame()
    {

        nowClearView = true;
        stopGameCouroutines();
        quitShortMessage();
        clearPanel.SetActive(true);

        // Elapsed time in hundredths of a second. Example: max 600 and 512.34 left gives 8766,
        // shown as 1 minute, "27" seconds, "66" hundredths.
        int gametime = Mathf.FloorToInt((dungeonTimeMax - dungeonTime) * 100);
        clearPanel.transform.Find("backblack/tmb/score").GetComponent<Text>().text = Mathf.Floor(gametime / 100 / 60).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText((gametime / 100) % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText((gametime % 100), 2);
        clearPanel.transform.Find("backblack/tmb/ttl1").GetComponent<Text>().text = GM.message[(int)GM.messageCode.SCORE_INFO_1];
        clearPanel.transform.Find("backblack/tmb/ttl2").GetComponent<Text>().text = GM.message[(int)GM.messageCode.SCORE_INFO_2];
        clearPanel.transform.Find("backblack/tmb/mybest/name").GetComponent<Text>().text = GM.message[(int)GM.messageCode.MY_BEST];

        clearPanel.transform.Find("backblack/QuitButton/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.RETURN_COMMENT];
        clearPanel.transform.Find("backblack/clearMessage").GetComponent<Text>().text = GM.message[(int)GM.messageCode.CLEAR_MESSAGE];
        clearPanel.transform.Find("backblack/tmb/newrecord").gameObject.SetActive(false);
        clearPanel.transform.Find("backblack/tmb/fastesttime").gameObject.SetActive(false);
        
        int myFastestTime;
        int prizeValue;

        if (!nowPreview && !nowTestPlay)
        {
            // When extCard holds a name, the card's firstPlayTime is shown under that name, and a
            // faster run shows the new-record mark except in the Chinese build.
            if(extCard != null && extCard.stringData.Count > 0){

                clearPanel.transform.Find("backblack/tmb/fastesttime").gameObject.SetActive(true);
                clearPanel.transform.Find("backblack/tmb/fastesttime/name").GetComponent<Text>().text = extCard.stringData[0];
                int dbFastestTime = card.firstPlayTime;
                clearPanel.transform.Find("backblack/tmb/fastesttime").GetComponent<Text>().text = Mathf.Floor(dbFastestTime / 100 / 60).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText((dbFastestTime / 100) % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText((dbFastestTime % 100), 2);
                if (gametime < dbFastestTime && !GM.CHINESE )
                {
                    clearPanel.transform.Find("backblack/tmb/newrecord").gameObject.SetActive(true);
                }
            }
            // The local record store returns -1 for a dungeon never cleared; the first clear, or
            // any faster clear, is stored and marked as a new record.
            connectRecordDB db = new connectRecordDB();
            myFastestTime = db.getFastest(card.id);

            if (myFastestTime == -1)
            {
                //初回
                myFastestTime = gametime;
                db.setFastest(card.id, gametime);
                if (!GM.CHINESE)
                {
                    clearPanel.transform.Find("backblack/tmb/newrecord").gameObject.SetActive(true);
                }
            }
            else
            {
                if (gametime < myFastestTime)
                {
                    //アップデート
                    myFastestTime = gametime;
                    db.setFastest(card.id, gametime);
                    if (!GM.CHINESE)
                    {
                        clearPanel.transform.Find("backblack/tmb/newrecord").gameObject.SetActive(true);
                    }
                }
            }
            db.close();
            Debug.Log("マイベスト " + gametime);
            clearPanel.transform.Find("backblack/tmb/mybest/name").GetComponent<Text>().text = GM.message[(int)GM.messageCode.MY_BEST];
            clearPanel.transform.Find("backblack/tmb/mybest").GetComponent<Text>().text = Mathf.Floor(myFastestTime / 100 / 60).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText((myFastestTime / 100) % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText((myFastestTime % 100), 2);
        }

        //クリア報酬
        prizeValue = UnityEngine.Random.Range(0, 6) + 5;

        // Cards played more than 10 times with an average play time above 250 add floor(fail rate
        // × 2 × price): 20 plays, 5 clears, price 10 adds 15. Other cards add the price.
        if (card.playCount > 10 && card.avaragePlayTime > 250)
        {
            //時間がかかって、失敗が多いダンジョンは増える可能性あり
            prizeValue += (int)Mathf.Floor((float)(card.playCount - card.clearCount) / (float)card.playCount * 2 * card.price);
        }
        else
        {
            prizeValue += card.price;//基礎値
        }
        Debug.Log(GM.MyData.GetMyId() + " : " +  card.userID);
        //自分が作ったときの処理。報酬なしで加算なしにする
        if (GM.MyData.GetMyId() == card.userID || nowPreview || nowTestPlay)
        {
            prizeValue = 0;
            tempGold = 0;
        }
        else
        {
            GM.MyData.counter[5]++;//クリア回数++
        }
        clearPanel.transform.Find("backblack/tmb/gold").GetComponent<Text>().text = tempGold.ToString();
        clearPanel.transform.Find("backblack/tmb/gold2").GetComponent<Text>().text = prizeValue.ToString();

        //サウンド
        playBGM(7, false);

        mainController.IC.moveScene(8);

        //お金を加算
        mainController.getGold(tempGold + prizeValue);

        setScreenShotThumb(clearPanel.transform.Find("backblack").gameObject);

        // Skipped in preview, test and challenge mode by sendResult.
        sendResult((int)SendResultType.CLEAR);
        
    }

    public void clickReturnTown()
    {
        // Clears nowClearView first, so Update stops treating ATTACK and DASH as this button.
        nowClearView = false;
        PlaySE(SEType.Enter);
        clearPanel.SetActive(false);
        mainController.IC.moveScene(-1);
        screenShotFiledelete();
        quitClick(true);
    }


    //コルーチン番号(循環)
    public int coroutinesCounter()
    {
        // Increments before returning and wraps after 511, so it returns 1 to 511 and then 0, a
        // 512-slot cycle.
        coroutinesCount = (coroutinesCount < 511) ? coroutinesCount + 1 : 0;
        return coroutinesCount;
    }

    //キャプチャ
    public void captureClick()
    {
        // Allowed only while not paused, not cleared, the player alive and not falling into a pit.
        if (!pause && !newdungeon.dungeonClear && playerStatus.hp > 0 && !playerScript.pitfall)
        {
            //プレイ中のみ
            pause = true;
            viewButton.SetActive(false);

            //非表示
            capturePanel.transform.Find("shareButton").gameObject.SetActive(false);
            capturePanel.transform.Find("closeButton").gameObject.SetActive(false);
            capturePanel.transform.Find("thumbnail").gameObject.SetActive(false);
            capturePanel.transform.Find("thumbBorder").gameObject.SetActive(false);

            playSE(39);
            setScreenShot();
            pauseCount = 0;
            capturePanel.SetActive(true);
            canvasGroup = capturePanel.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
            // Play stops here, but Time.timeScale stays 1 until pauseGame(true) runs when the
            // panel has faded in.
            nowPlaying = false;

            //タイムスケール0を貫くフラッシュ
            flash.SetActive(true);
            flash.GetComponent<CanvasGroup>().alpha = 0;
            // The flash ignores timeScale. Its alpha stays 0 until val reaches 0.1, then is 1.1 -
            // val, jumping to 1.0 and fading to 0.1 at the end.
            LeanTween.value(this.gameObject, 0, 1f, 0.3f)
                .setIgnoreTimeScale(true)
                .setOnUpdate(
            (float val) =>
            {
                if (val >= 0.1f)
                {
                    flash.GetComponent<CanvasGroup>().alpha = 1.1f - val;
                }
            }
                ).setOnComplete(flashEnd);

        }
    }

    private void flashEnd(){
        flash.SetActive(false);
        // Fades the capture panel in over 0.3 seconds, then shows the screenshot and fully pauses.
        LeanTween.value(this.gameObject, 0, 1f, 0.3f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(
            (float val) =>
            {
                capturePanel.GetComponent<CanvasGroup>().alpha = val;
            }
            ).setOnComplete(() =>
            {
                setScreenShotThumbCapture();
                pauseGame(true);
            });
    }

    public void captureClose()
    {
        // The screenshot file is deleted before the panel fades out.
        screenShotFiledelete();
        LeanTween.value(this.gameObject, 1f, 0, 0.3f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(
            (float val) =>
            {
                capturePanel.GetComponent<CanvasGroup>().alpha = val;
            }
            ).setOnComplete(captureEnd);
    }

    public void captureEnd()
    {
        // Does not resume when the game-over panel is open, so a capture over that screen does not
        // restart play.
        if (!gameOverPanel.activeSelf)
        {
            pauseGame(false);
        }
        capturePanel.SetActive(false);
        viewButton.SetActive(true);
    }
    //キャプチャ end

    public void pauseClick()
    {
        // Pausing needs active play, no pause already, no clear, a living player and no
        // resurrection lock.
        if (nowPlaying && !pause && !newdungeon.dungeonClear && playerStatus.hp > 0 && !playerScript.ressurectLock)
        {
            //プレイ中のみ
            pause = true;
            viewButton.SetActive(false);

            setScreenShot();

            //少し遅れて表示
            nowPlaying = false;

            // An empty tween that ignores timeScale serves as a 0.08-second real-time delay; a
            // scaled-time wait would not run once timeScale is 0 on the next line.
            LeanTween.value(this.gameObject, 0f, 1f, 0.08f)
                .setIgnoreTimeScale(true)
                .setOnComplete(pauseWait)
                .setOnUpdate(
            (float val) =>
            {
            }
                );
            Time.timeScale = 0;
        }
    }

    private void pauseWait()
    {

        //文字反映
        pausePanel.transform.Find("resumeButton/Text").gameObject.GetComponent<Text>().text = GM.message[(int)GM.messageCode.PAUSE_RE_START];
        pausePanel.transform.Find("QuitButton/Text").gameObject.GetComponent<Text>().text = GM.message[(int)GM.messageCode.PAUSE_RESET];
        pausePanel.transform.Find("retryButton/Text").gameObject.GetComponent<Text>().text = GM.message[(int)GM.messageCode.RETRY_COMMENT];

        // The retry price shows "0" in preview and test play, where the game-over panel shows it
        // blank.
        if (!nowPreview && !nowTestPlay)
        {
            pausePanel.transform.Find("retryButton/price/tx").GetComponent<Text>().text = card.price.ToString();
        }
        else
        {
            pausePanel.transform.Find("retryButton/price/tx").GetComponent<Text>().text = "0";
        }
        pausePanel.transform.Find("resumeButton").gameObject.SetActive(true);
        pausePanel.transform.Find("QuitButton").gameObject.SetActive(true);

        pausePanel.SetActive(true);

        canvasGroup = pausePanel.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        LeanTween.value(this.gameObject, 0, 1f, 0.3f)
        .setIgnoreTimeScale(true)
        .setOnUpdate(
            (float val) =>
            {
                canvasGroup.alpha = val;
            }
        ).setOnComplete(pauseActive);
    }

    /// <summary>
    /// Runs when the fade-in ends: moves the controller cursor to resume, enables the close button
    /// and sets the full pause state.
    /// </summary>
    public void pauseActive(){
        mainController.IC.moveScene(4);
        mainController.IC.moveCursor(pausePanel.transform.Find("resumeButton").GetComponent<controllerButton>());
        pausePanel.transform.Find("close").GetComponent<Button>().interactable = true;
        pauseGame(true);

        setScreenShotThumb(pausePanel);
    }

    public void pauseBannerHide(){
    }


    //シェアするボタンクリック  死んだときのシェア
    public void clickGameOverShare(){
        // Shares with the death text variant; clickShare uses the clear variant.
        string shareText = TextHelper.DungeonEndShareText(card, false);
        SharingHelper.Instance.SetSharingInfo(card, shareText, false, true);
        SharingHelper.Instance.Show();
    }

    //シェアするボタンクリック  ゴールしたときのシェア
    public void clickShare(){
        string shareText = TextHelper.DungeonEndShareText(card, true);
        SharingHelper.Instance.SetSharingInfo(card, shareText, true, true);
        SharingHelper.Instance.Show();
    }

    public void resumeClick()
    {
        // Works only while paused at timeScale 0; GM.transitLock stays set during the fade, so
        // quit and retry on the panel are refused until resumeStart.
        if (pause && Time.timeScale == 0)
        {
            //遷移ロック
            GM.transitLock = true;
            mainController.IC.moveScene(-1);

            pausePanel.transform.Find("close").GetComponent<Button>().interactable = false;
            screenShotFiledelete();
            pauseBannerHide();
            canvasGroup = pausePanel.GetComponent<CanvasGroup>();
            LeanTween.value(this.gameObject, 1f, 0f, 0.3f)
            .setIgnoreTimeScale(true)
            .setOnUpdate(
            (float val) =>
            {
                canvasGroup.alpha = val;
            }
                ).setOnComplete(resumeStart);
        }
    }

    /// <summary>
    /// Sets the lock back, clears the thumbnails and restarts time through pauseGame(false).
    /// </summary>
    public void resumeStart()
    {
        GM.transitLock = false;
        mainController.IC.moveScene(99);
        clearScreenShotThumb();

        viewButton.SetActive(true);
        pausePanel.SetActive(false);
        pauseGame(false);
        nowPlaying = true;
    }

    private IEnumerator waitResumeStart(){
        yield return new WaitForSeconds(0.2f);
        nowPlaying = true;
    }

    /// <summary>
    /// Unpauses and then kills the player, so a retirement goes through the normal death path to
    /// gameOver.
    /// </summary>
    public void pausePanelFalse()
    {
        pausePanel.SetActive(false);
        pauseGame(false);
        playerScript.dead();
    }

    public void pauseQuitClick()
    {
        //遷移ロック中でなければ
        if (pause && !GM.transitLock)
        {
            mainController.IC.moveScene(-1);
            // Preview retires without confirmation and fades the CanvasGroup that pauseWait
            // assigned from the pause panel.
            if (nowPreview)
            {
                selfRetire = true;
                //遷移ロック
                GM.transitLock = true;

                mainController.IC.moveScene(-1);
                LeanTween.value(this.gameObject, 1f, 0f, 0.3f)
                .setIgnoreTimeScale(true)
                .setOnUpdate(
                (float val) =>
                {
                    canvasGroup.alpha = val;
                }
                    ).setOnComplete(pausePanelFalse);
            }
            else
            {
                // Other modes ask for confirmation with GM.message[126]; confirming unlocks
                // achievement 11 and retires, while cancelling keeps the game paused.
                mainController.mainDialog.view((bool success) =>
                {
                    if (success)
                    {
                        mainController.SteamController.UnlockAchievement(11);

                        selfRetire = true;
                        screenShotFiledelete();
                        pauseBannerHide();
                        //遷移ロック
                        GM.transitLock = true;

                        mainController.IC.moveScene(-1);

                        //フェードで消して終了させる
                        canvasGroup = pausePanel.GetComponent<CanvasGroup>();
                        LeanTween.value(this.gameObject, 1f, 0f, 0.3f)
                        .setIgnoreTimeScale(true)
                        .setOnUpdate(
                        (float val) =>
                        {
                            canvasGroup.alpha = val;
                        }
                            ).setOnComplete(pausePanelFalse);
                    }
                    else
                    {
                        pauseGame(true);
                    }

                }, GM.message[126]);
            }
        }
    }



    /// <summary>
    /// After confirmation, normal play needs gold of at least card.price and spends it before
    /// retrying; preview and test retry for free. When gold is short, message 5 is shown.
    /// </summary>
    public void pauseRetryClick()
    {
        if (pause && !GM.transitLock)
        {
            mainController.IC.moveScene(-1);
            mainController.IC.hideCursor();
            mainController.mainDialog.view((bool success) =>
            {
                if (success)
                {
                    if (!nowPreview && !nowTestPlay)
                    {
                        if (GM.MyData.gold >= card.price)
                        {
                            GM.MyData.gold -= card.price;
                            pause = false;
                            pauseGame(false);
                            retryClick();
                        }
                        else
                        {

                            mainController.mainMessage.view(GM.message[5], true);
                        }
                    }
                    else
                    {
                        pause = false;
                        pauseGame(false);
                        retryClick();
                    }


                }
                else
                {
                    pauseGame(true);
                }

            }, GM.message[126]);
        }
    }

    public void gameOverRetryClick()
    {

        // The same gold rule as pause retry, with no confirmation dialog.
        if (!nowPreview && !nowTestPlay)
        {
            if (GM.MyData.gold >= card.price)
            {
                GM.MyData.gold -= card.price;

                retryClick();

            }
            else
            {
                mainController.mainMessage.view(GM.message[5], true);
            }
        }
        else
        {
            retryClick();
        }
    }

    private void sendPlayTime(){
        Debug.Log("<color=yellow>PlayTime" + (int)(dungeonTimeMax - dungeonTime) + "</color>");
        // Reports elapsed whole seconds, for example (int)(600 - 512.34) = 87, and only outside
        // preview and test play.
        if (!nowPreview && !nowTestPlay)
        {
            mainController.SteamController.changeGameStates((int)StateType.PLAY_TIME, (int)(dungeonTimeMax - dungeonTime));
        }
    }

    //リトライ
    public void retryClick()
    {
        // When the restart-protection state is WaitingQuit, a fixed message is shown and no retry
        // happens.
        if (HealthyPlayRequest.State == ERestartProtectType.WaitingQuit){
            main.View("您的游戏时间已超时，请稍事休息。");
            return;
        }

        // Reports the retry and the play time before the reset, while dungeonTime still holds this
        // run's value.
        sendResult((int)SendResultType.RETRY);

        sendPlayTime();

        mainController.IC.hideCursor();
        mainController.IC.moveScene(99);

        retryGame();
    }

    //リトライゲーム
    public void retryGame()
    {
        // The teardown runs behind the loading panel: reset, destroy the dungeon component, cancel
        // all tweens, unload assets and collect, then startDungeon with the stored card.
        pause = true;
        loadingPanel.show(() =>
        {
            viewButton.SetActive(true);
            screenShotFiledelete();
            gameCanvas.SetActive(false);
            resetGame();

            //（メモリ解放）一旦オブジェクト破棄
            Destroy(newdungeon);

            LeanTween.cancelAll(false);
            Resources.UnloadUnusedAssets();

            GC.Collect();

            //スタート地点の決定
            startDungeon();
        });
    }

    public void resetOpening()
    {
        //開けてないものを参照し、オブジェクトを削除する
        newdungeon.destroyAll();
        // destroyAll clears the dungeon's objects before its component is destroyed.
        Destroy(newdungeon);

        GC.Collect();
    }

    //ゲーム中のコルーチンストップ
    public void stopGameCouroutines()
    {

        // Stops every tracked coroutine. Coroutines started without the ring, such as
        // gameOverView, clearWait, endShortMessage and counte10, keep running.
        for (int index = 0; index < 512; index++)
        {
            if (coroutines[index] != null)
            {
                StopCoroutine(coroutines[index]);
            }
        }

        if (bloodtext != null)
        {
            // Tweens bound to this GameObject include the exp bar, BGM fades and most panel fades;
            // all of them are cancelled here.
            LeanTween.cancel(bloodtext.gameObject);
        }
        if (panel_gold != null)
        {
            LeanTween.cancel(panel_gold.gameObject);
        }
        LeanTween.cancel(this.gameObject);

    }

    //ゲームリセット
    public void resetGame()
	{
        Debug.Log("resetGame");

        // quitShortMessage leaves nowViewShortMessage true until its slide ends, so the block
        // below still runs: it snaps the panel to y 200 and clears the flag at once.
        quitShortMessage();

        stopGameCouroutines();

        lightInitialize();

		if (nowViewShortMessage)
		{
			StopCoroutine(coroutine);
            shortMessagePanel.transform.localPosition = new Vector3(0, 200f, 0);
			nowViewShortMessage = false;
		}

		//エフェクトを全て消す
        foreach (Transform child in damagePanel.transform){
            Destroy(child.gameObject);
        }

        bomXY.Clear();

        clearPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        pausePanel.SetActive(false);

        nowPlaying = false;

        timeleft.SetActive(false);
        gameCanvas.transform.Find("shortMessageMask").gameObject.SetActive(false);
        // Clears the dungeon's objects when a dungeon exists; callers destroy the component
        // separately.
        if(newdungeon != null){
            newdungeon.destroyAll();
        }
    }

    //ゲーム停止とスタート
    public void pauseGame(bool sw)
    {
        // Pausing sets timeScale to 0; unpausing sets it to 1 and also sets nowPlaying, whatever
        // state came before.
        if (sw)
        {
            nowPlaying = false;
            pause = true;
            if (Time.timeScale != 0)
            {
                Time.timeScale = 0;
            }
        }
        else
        {
            nowPlaying = true;
            pause = false;
            Time.timeScale = 1;
        }
    }


    //弓矢発射
    public void itemArrowClick()
    {
        // Fires in the player's facing direction with double attackPoint, and is blocked during a
        // warp.
        if (MyItemArrow > 0 && nowPlaying && !playerScript.nowWarp)
        {
            //向きを指定して発射
            GameObject arrow = Instantiate(itemArrow, player.transform.position, Quaternion.identity);
            arrow.GetComponent<itemArrow>().initialize((int)playerScript.direction, this);
            arrow.GetComponent<itemArrow>().setPlayerAttackPoint((attackPoint * 2));

            MyItemArrow--;
            //発射数を推移
            setItemsText();
            playSE(9);

        }

    }

    //爆弾設置
    public void itemBomClick()
    {
        // Refused when a bomb is recorded in bomXY for the player's tile, given as x + y × xsize
        // (xsize 20 at (3, 2) gives 43), and refused while moving or warping.
        if (MyItemBom > 0 && nowPlaying && !playerScript.nowWarp && !checkBOM(playerScript.x + playerScript.y * newdungeon.map.xsize) && !playerScript.nowMoving)
        {
            //設置場所に既に箱がないか
            for (int i = 0; i < newdungeon.boxes.Count; i++)
            {
                // Also refused when a box that is not falling stands on the tile.
                if (newdungeon.boxes[i].x == playerScript.x && newdungeon.boxes[i].y == playerScript.y && !newdungeon.boxes[i].nowFall)
                {
                    return;
                }
            }


            setBomObj(playerScript.x, playerScript.y, playerScript.onRaft, playerScript.raftObj);

            MyItemBom--;
            setItemsText();
        }
    }

    //ボールを置く
    public void setBomObj(int x, int y, bool onRaft, GameObject raftObj)
    {
        // Grid to world is x × 1.6 and -y × 1.6: tile (3, 2) goes to (4.8, 0, -3.2). The bomb is
        // added to boxes as kind BALL, so box-based tile checks treat it as occupying the tile.
        GameObject bomball = Instantiate(itemBomball, new Vector3(x * 1.6f, 0, y * -1.6f), Quaternion.identity);
        newdungeon.boxes.Add(bomball.GetComponent<box>());
        newdungeon.boxes[newdungeon.boxes.Count - 1].initialize(x, y, (int)boxKind.BALL, 0, 0, 0);

        bomball.name = "bomball";

        // On a raft the bomb is tied to raftObj; otherwise it is placed by tile index alone.
        if (onRaft) {
            bomball.GetComponent<itemBomball>().initializeOnraft(x + y * newdungeon.map.xsize, raftObj);
        } else {
            bomball.GetComponent<itemBomball>().initialize(x + y * newdungeon.map.xsize);
        }

        playSE(7);
    }

    private bool checkBOM(int xy)
    {
        // Linear search of bomXY for a tile index.
        for (int p = 0; p < bomXY.Count; p++)
        {
            if (bomXY[p] == xy)
            {
                return true;
            }
        }
        return false;
    }

    public void bomXYclear(int xy)
    {
        for (int p = 0; p < bomXY.Count; p++)
        {
            if (bomXY[p] == xy)
            {
                // Removes only the first matching entry and then stops.
                bomXY.Remove(bomXY[p]);
                break;
            }
        }
    }

    public List<int> bomXY = new List<int>();

    public void itemWandClick()
    {
        // Uses one wand charge per cast and needs active play with no warp in progress.
        if (MyItemWand > 0 && nowPlaying && !playerScript.nowWarp)
        {
            playerScript.magicWand();
            MyItemWand--;
            setItemsText();
            playSE(11);
        }
    }

    //箱を置く
    public void itemBoxClick()
    {
        // Refused while moving, warping, item-locked or in the super dimension.
        if (MyItemBox > 0 && nowPlaying && !nowSuperDimension && !playerScript.nowWarp && !playerScript.nowMoving && !playerScript.itemLock)
        {
            int xx = playerScript.x;
            int yy = playerScript.y;

            //プレイヤーが向いてる方向に置く

            switch ((int)playerScript.direction)
            {
                case 180://手前方向
                    yy += 1;
                    break;
                case 270://ひだり
                    xx -= 1;
                    break;
                case 90://右方向
                    xx += 1;
                    break;
                case 0://奥に進む
                    yy -= 1;
                    break;
            }

            // Off-map targets are refused silently, with no failure sound.
            if (xx < 0 || yy < 0 || xx >= newdungeon.map.xsize || yy >= newdungeon.map.ysize)
            {
                return;
            }

            // Refused when checkDoor reports a door here.
            if(playerScript.checkDoor() == "door0" || playerScript.checkDoor() == "door" || playerScript.checkDoor() == "keydoor"){
                return;
            }

            bool walk = newdungeon.map.walkable[xx + yy * newdungeon.map.xsize];

            // Pit tiles count as walkable for now; the raft test below decides whether a box can
            // really go there.
            if(newdungeon.map.pitfall[xx+yy*newdungeon.map.xsize]){
                walk = true;
            }

            //乗せられるかどうか
            bool onRaft = false;
            //初期値
            Vector3 dr;
            switch((int)playerScript.direction)
            {
                    case 180://手前方向
                        dr = new Vector3(0, .3f, -1);
                        break;
                    case 270://ひだり
                        dr = new Vector3(-1, .3f, 0);
                        break;
                    case 90://右方向
                        dr = new Vector3(1, .3f, 0);
                        break;
                    case 0://奥に進む
                        dr = new Vector3(0, .3f, 1);
                        break;
                    default:
                        dr = new Vector3(0, .5f, 0);
						break;
            }

            // Casts up to 2 units along the facing direction on the BossRaft layer. A free raft
            // allows placement on it; a raft that already holds a box or sits on a shooter blocks
            // the tile.
            int layerMask = LayerMask.GetMask("BossRaft");
            RaycastHit hit = new RaycastHit();

            GameObject raftObj;
            if (Physics.Raycast(playerScript.transform.position, dr, out hit, 2f, layerMask))
            {
                raftObj = hit.transform.gameObject;
                if (hit.collider.tag == "raft")
                {
                    
                    if (!raftObj.GetComponent<raft>().rideBoxOn && !raftObj.GetComponent<raft>().onShooter)
                    {
                        onRaft = true;
                    }
                    else
                    {
                        onRaft = false;
                        walk = false;
                    }
                }

            }
            else
            {
                raftObj = null;
            }

            //移動可能かつモンスターがいないとき
            if (walk && (int)newdungeon.map.monsterXY[xx + yy * newdungeon.map.xsize] == -1)
            {

                // A pit tile that is not walkable and has no raft is refused without a sound.
                if(!onRaft && !newdungeon.map.walkable[xx + yy * newdungeon.map.xsize] && newdungeon.map.pitfall[xx + yy * newdungeon.map.xsize])
                { 
                    return;
                }

                //配列OKとったので生成する
                newdungeon.boxes.Add(new box());

                GameObject box = Instantiate((GameObject)Resources.Load("event/box0"), new Vector3(xx * 1.6f, 0, yy * 1.6f * -1), Quaternion.Euler(0, 0, 0));
                newdungeon.boxes[newdungeon.boxes.Count - 1] = box.GetComponent<box>();
                newdungeon.boxes[newdungeon.boxes.Count - 1].initialize(xx, yy, (int)boxKind.NORMAL, 0, 0, 0);
                if (onRaft)
                {
                    if(raftObj != null){
                        newdungeon.boxes[newdungeon.boxes.Count - 1].raftObj = raftObj;
                    }
                    // Box on a raft: it takes the raft's ice state, slides onto the raft in 0.1
                    // seconds, and rideDonefunc runs when it arrives; the tile is marked walkable.
                    raftObj.GetComponent<raft>().rideBox(newdungeon.boxes[newdungeon.boxes.Count - 1]);
                    newdungeon.boxes[newdungeon.boxes.Count - 1].ice = newdungeon.boxes[newdungeon.boxes.Count - 1].iceBox;
                    newdungeon.boxes[newdungeon.boxes.Count - 1].onRaft = true;
                    newdungeon.boxes[newdungeon.boxes.Count - 1].rideDone = false;
                    LeanTween.moveLocal(newdungeon.boxes[newdungeon.boxes.Count - 1].gameObject, newdungeon.boxes[newdungeon.boxes.Count - 1].raftObj.transform.localPosition, 0.1f).setOnComplete(newdungeon.boxes[newdungeon.boxes.Count - 1].rideDonefunc);
                    //table.walkable変更.
                    newdungeon.map.walkable[xx + yy * newdungeon.map.xsize] = true;

                }
                else
                {
                    //できた箱で移動終了を確認
                    newdungeon.boxes[newdungeon.boxes.Count - 1].moveEnd();
                }

                MyItemBox--;
                setItemsText();

                //箱置いた音
                playSE(7);

            }
            else
            {//置けない場合
                playSE(38);

            }
        }

    }

    //イベント処理用
    public void actionEvent(eventAction ea)
    {
        //コレクトイベントのためのコール
        actionEvent(ea, false);
    }

    /// <summary>
    /// Defaults: actionEvent(ea) calls this with playerAction false, and this passes playerMove
    /// true, so every overload handles stepping events.
    /// </summary>
    public void actionEvent(eventAction ea, bool playerAction)
    {
        //メッセージ
        actionEvent(ea, playerAction, true);
    }

    ////イベント処理用
    public void actionEvent(eventAction ea, bool playerAction, bool playerMove)
    {
        // Each action type below is tested by its own if, and the method ends with an event
        // re-check.
        int action = ea.action;

        //制御イベント
        if (action == (int)EventActionHelper.ID.CONTROLL_EVENT)
        {
            // Shown only when the dungeon is not cleared and no dialog is open; option[3] 0 means
            // no condition, otherwise flag[option[3]] has to equal option[4].
            if (!newdungeon.dungeonClear && !dialogueON)
            {
                if (ea.option[3] == 0 || newdungeon.dungeonFlag[(int)ea.option[3]] == ea.option[4])
                {
                    playSE(25);
                    viewDialogue(ea, 0);
                }
            }
        }

        //スコアアイテムの作成
        if(action == (int)EventActionHelper.ID.SCORE_ITEM){
            // Collecting an active treasure multiplies option[0] by 100 in place: option 4 adds a
            // raw 400, and the popup shows the amount after correctionScore.
            if (ea.active)
                {
                    //ゲットされた場合
					Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;

                    ea.option[0] *= 100;
                    addScore(ea.option[0]);

					playSE(12);

                    //プラス表示
                    Vector3 eventView = new Vector3(0f, -10f, 0f);

                    action = (int)((float)ea.option[0] * ((float)playerStatus.correctionScore / 100));
                    makeNumberPos(eventView, action.ToString(), new Color(1f, 1f, 1f), false);

                }
                else
                {
                    // An inactive treasure on a blocked tile moves to the player's tile and is
                    // rebuilt with 3 to 5 score pieces (Random.Range(3, 6)).
                    if (!newdungeon.map.walkable[ea.xy])
                    {
                        //攻撃を受けた場合
                        playSE(36);
                        Destroy(ea.eventObj);
                        newdungeon.map.events[playerScript.x + (playerScript.y * newdungeon.map.xsize)] = newdungeon.map.events[ea.xy];
                        newdungeon.map.events[ea.xy] = 0;

                        //移動先
                        ea.xy = playerScript.x + (playerScript.y * newdungeon.map.xsize);

                        ea.eventObj = Instantiate((GameObject)Resources.Load("treasure/kirakira"), new Vector3(playerScript.x * 1.6f, 0.5f, playerScript.y * 1.6f * -1), Quaternion.Euler(0, 0, 0));

                        System.Array.Resize<int>(ref ea.option, 1);
                        ea.option[0] = UnityEngine.Random.Range(3, 6);
                        makeScoreItem(ea);
                        ea.active = true;
                    }

                }
        }


        //ステージクリア!
        if (action == (int)EventActionHelper.ID.CLEAR)
        {
            // Pauses, takes a screenshot and opens the clear dialog; option[0] 2 uses message 337
            // and not 164.
            if (ea.active)
            {
                Debug.Log("clear");
                playerScript.onIce = 0;
                setScreenShot();

                pause = true;

                int id = 164;
                //クエストの場合を分ける
                if (ea.option[0] == 2)
                {
                    id = 337;
                }

                StartCoroutine(clearWait(id));
            }
           
        }

        //床が動く
        if (action == (int)EventActionHelper.ID.FALL_FLOOR_ON)
        {
            // Non-player triggers always pass; a player trigger is refused for 0.5 seconds after
            // the previous player toggle, until movetempEnd clears movetemp.
            if (!movetemp & playerAction || !playerAction)
            {
                bool linkedEventStarted = false;
                playSE(37);

                Animator lever = ea.eventObj.transform.Find("lever").GetComponent<Animator>();
                //onかoffで条件わける
                if (!ea.active)
                {
                    if (playerAction)
                    {
                        movetemp = true;
                    }

                    //バグ防止用。0.5秒遅らせてボタン押された
                    coroutines[coroutinesCounter()] = StartCoroutine(movetempEnd());

                    lever.SetBool("onswitch", true);
                    ea.active = true;
                    newdungeon.dungeonFlag[(int)ea.option[0]]++;

                    if (ea.option[3] != 0 && !linkedEventStarted)
                    {
                        coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, newdungeon.map.eventTableData[(int)ea.option[3] - 1].getEventNum()));
                        linkedEventStarted = true;
                    }

                }
                else
                {
                    if (playerAction)
                    {
                        movetemp = true;
                    }

                    //バグ防止用。0.5秒遅らせてボタン押された
                    coroutines[coroutinesCounter()] = StartCoroutine(movetempEnd());
                    ea.active = false;

                    lever.SetBool("onswitch", false);
                    newdungeon.dungeonFlag[(int)ea.option[0]]--;

                    if (ea.option[4] != 0 && !linkedEventStarted)
                    {
                        coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, newdungeon.map.eventTableData[(int)ea.option[4] - 1].getEventNum()));
                        linkedEventStarted = true;
                    }
                }
            }
        }

        //開閉
        if (action == (int)EventActionHelper.ID.OPEN_ROTATING_DOOR)
        {

            // Opens only with a key and a matching axis: (rotateEv & 1) has to equal
            // (direction_code & 1), so rotateEv 2 and direction_code 0 match. Opening uses a key
            // and chains option[1].
            if (!ea.active) {
                if (key > 0) {
                    Debug.Log(newdungeon.map.rotateEv[ea.xy] + "," + playerScript.direction_code);
                    if ((newdungeon.map.rotateEv[ea.xy] & 1) == (playerScript.direction_code & 1)) {
                        //開く
                        playSE(31);
                        newdungeon.map.walkable[ea.xy] = true;
                        ea.active = true;
                        ea.eventObj.transform.Find("door1").GetComponent<Animator>().SetBool("open", true);
                        ea.eventObj.transform.Find("door2").GetComponent<Animator>().SetBool("open", true);

                        key--;
                        setItemsText();

                        makeNumberPosITEM(Vector3.zero, GM.message[(int)GM.messageCode.MESSAGE_GET_COMPLETE], new Color(1f, 1f, 1f));

                        if (ea.option[1] != 0) {
                            coroutines[coroutinesCounter()] = StartCoroutine(lateEvent(0.6f, newdungeon.map.eventTableData[(int)ea.option[1] - 1].getEventNum()));
                        }
                    }

                } else {
                    // Without a key, event option[0] runs in its place when it is not 0.
                    if (ea.option[0] != 0) {//ID 0は無し
                        actionEvent(newdungeon.map.eventTableData[(int)ea.option[0] - 1].getEventNum());
                    }
                }
            }
        }

        if (action == (int)EventActionHelper.ID.SHORT_MESSAGE_UP)
        {
            if (!newdungeon.dungeonClear)
            {
                viewShortMessage(ea);
            }
        }

        if (action == (int)EventActionHelper.ID.BROKE_ALL)
        {
            ea.eventObj.GetComponent<brokable>().broke();
        }

        // Actions below react only when called with playerMove true.
        if (playerMove)
        {
            switch (action)
            {//プレイヤーが踏んだ場合に操作ができるもの
                case (int)EventActionHelper.ID.BUTTON:

                    Animator buttonAnime = new Animator();
                    // option[5] 99 marks a button with no "switch" child, and the child lookup is
                    // skipped.
                    if (ea.option[5] != 99)
                    {
                        buttonAnime = ea.eventObj.transform.Find("switch").GetComponent<Animator>();
                    }


                    // Pressing adds option[4] to flag[option[0]]; option[1] above 0 plays
                    // KSOUNDS[option[1]-1] in place of sound 37. With option[3] 1, a later step
                    // releases the button; option[3] 2 is released in checkAfterEvents.
                    if (!ea.active) {
                        if (ea.option[1] > 0)
                        {
                            audioSource.PlayOneShot(KSOUNDS[ea.option[1] - 1]);
                        }
                        else
                        {
                            playSE(37);
                        }

                        newdungeon.dungeonFlag[(int)ea.option[0]] += ea.option[4];

                        buttonAnime.SetBool("onswitch", true);
                        ea.active = true;

                    } else if (ea.option[3] == 1) { //但書
                        if (ea.option[1] == 0)
                        {
                            playSE(37);
                        }
                        ea.active = false;
                        newdungeon.dungeonFlag[(int)ea.option[0]] -= ea.option[4];

                        buttonAnime.SetBool("onswitch", false);
                    }
                    break;

                case (int)EventActionHelper.ID.CHECK_TOMBSTONE:
                    ea.eventObj.SendMessage("playerOn");
                    break;

                case (int)EventActionHelper.ID.CLEAR_MESSAGE:

                    //穴の上で起動しない
                    if(ea.option[0] == 1 && newdungeon.map.pitfall[playerScript.x + playerScript.y * newdungeon.map.xsize]){
                        return;
                    }
                    clearMessage();
                    break;

                case (int)EventActionHelper.ID.WORP_PLATE:

                    // 99999 in option[0] is replaced by the plate's own coordinates, stored back
                    // into the option array.
                    if (ea.option[0] == 99999)
                    {
                        ea.option[0] = ea.x;
                        ea.option[1] = ea.y;
                    }

                    playerScript.warpTo(ea.x, ea.y, ea.option[0], ea.option[1], ea.option[2], ea.option[4], 0);
                    // Warp styles 2 and 3 play sound 48; the others play sound 15.
                    if (ea.option[3] == 2 || ea.option[3] == 3)
                    {
                        playSE(48);
                    }
                    else
                    {
                        playSE(15);
                    }

                    break;
                case (int)EventActionHelper.ID.KEY_GET:
                    // Gives 100 score and a SMALL_HEAL pickup, which cures 10 through makeGetItem,
                    // then removes the event from the map.
                    addScore(100);

                    makeGetItem(new Vector3(0f, 0f, 0f), 1, (int)ItemID.SMALL_HEAL);
                    Destroy(ea.eventObj);
                    newdungeon.map.events[ea.xy] = 0;

                    playSE(11);

                    break;

                case (int)EventActionHelper.ID.BROKE_DUMMY:
                    // Sets stopPanelCount to a random 5 to 8.
                    playerScript.stopPanelCount = UnityEngine.Random.Range(5, 9);
                    break;

               
            }

            switch(action){

                case (int)EventActionHelper.ID.SKIP_SOUTH:
                    // The event's y rotation picks the opposite direction: 270 gives 90, 90 gives
                    // 270, 0 gives 180, and anything else gives 0.
                    if(ea.eventObj.transform.eulerAngles.y == 270f){
                        playerScript.skipCharactor(90f);
                    }else if(ea.eventObj.transform.eulerAngles.y == 90f){
                        playerScript.skipCharactor(270f);
                    }else if (ea.eventObj.transform.eulerAngles.y == 0f)
                    {
                        playerScript.skipCharactor(180f);
                    }else{
                        playerScript.skipCharactor(0f);
                    }
                    break;

                case (int)EventActionHelper.ID.CONFUSH_TRAP:


                    playerScript.setConfuse();
                    break;

                case (int)EventActionHelper.ID.ARROW_FIRE_TARGET:
                    // An active target deals 30 through the bomb-damage path and is switched off.
                    if (ea.active)
                    {
                        playerScript.attackedFromBom(30);//ギガ火力
                        ea.eventObj.GetComponent<arrowTarget>().fireOff();
                    }

                    break;
            }

            //この辺り　ライブラリではなくここでやる
            switch (action)
            {
                case (int)EventActionHelper.ID.TREASURE_PLATE_00:
                    //共通
                    Destroy(ea.eventObj);

                    playSE(24);
                    newdungeon.map.events[ea.xy] = 0;

                    getGold(ea.option[0]);
                    break;

                default:
                    break;
            }

        }//playerMove

        //ここまでAction
        checkActiveEvents();
    }

    /// <summary>
    /// The step-triggered clear: same pause and screenshot as the CLEAR event, always with message
    /// 164.
    /// </summary>
    public void clearMessage()
    {
        Debug.Log("clear");
        playerScript.onIce = 0;
        setScreenShot();
        pause = true;
        StartCoroutine(clearWait(164));
    }

    /// <summary>
    /// After 0.15 seconds a dialog asks to finish. Confirming leads to clearGame one second later
    /// through returnSuperDimension; cancelling clears pause.
    /// </summary>
    private IEnumerator clearWait(int mesid){
        yield return new WaitForSeconds(.15f);
        //ゲームのクリアメッセージを表示
        mainController.mainDialog.view((bool success) =>
        {
            if (success)
            {
                returnSuperDimension();
            }
            else
            {
                pause = false;
            }
        }, GM.message[mesid]);
    }

    public void raftActionEvent(eventAction ea){
        switch (ea.action)
        {//プレイヤーが踏んだ場合に操作ができるもの
            // Action 15 runs event option[3] when flag[option[0]] equals option[2], and event
            // option[4] when it does not; 0 means none.
            case 15://ルートExa
                if (checkIF((int)ea.option[0], (int)ea.option[2]))
                {
                    if (ea.option[3] != 0) {//ID 0は無し
                        actionEvent(newdungeon.map.eventTableData[(int)ea.option[3] - 1].getEventNum());
                    }
                }
                else
                {
                    if (ea.option[4] != 0)
                    {//コメント表示
                        actionEvent(newdungeon.map.eventTableData[(int)ea.option[4] - 1].getEventNum());
                    }
                }
                break;
            // Action 18 adds option[2] to flag[option[0]] when option[2] is not 0, and otherwise
            // sets the flag to option[1]. Example {3, 7, 0, ...} sets flag 3 to 7.
            case 18://フラグを操作
                if (ea.option[0] != 0)
                {
                    if (ea.option[2] != 0)
                    {
                        newdungeon.dungeonFlag[(int)ea.option[0]] += (int)ea.option[2];
                    }
                    else
                    {
                        newdungeon.dungeonFlag[(int)ea.option[0]] = (int)ea.option[1];
                    }
                }

                if (ea.option[3] != 0)
                {//コメント表示
                    actionEvent(newdungeon.map.eventTableData[(int)ea.option[3] - 1].getEventNum());

                }
                break;

            // A raft item gives 200 score and one box item, then removes itself.
            case (int)EventActionHelper.ID.RAFT_BOM_ITEM:
                //イカダのアイテムイベント
                addScore(200);
                playSE(13);
                makeGetItem(new Vector3(0f, 0f, 0f), 1, (int)ItemID.BOX);
                Destroy(ea.eventObj);
                newdungeon.map.events[ea.xy] = 0;
                break;
        }

        //ここまでAction
        checkActiveEvents();
    }

    private IEnumerator endDora(eventAction ea)
    {
        yield return new WaitForSeconds((float)0.1);
        ea.eventObj.transform.Find("kane").GetComponent<Animator>().SetBool("front", false);
        ea.eventObj.transform.Find("kane").GetComponent<Animator>().SetBool("back", false);
        ea.option[4] = 0;
    }

    /// <summary>
    /// Ends the 0.5-second lever cooldown that the FALL_FLOOR_ON branch starts.
    /// </summary>
    private IEnumerator movetempEnd()
    {
        yield return new WaitForSeconds((float)0.5);
        movetemp = false;
    }

    /// <summary>
    /// Runs the chained event after a delay through the one-argument actionEvent, so it acts as a
    /// stepping event.
    /// </summary>
    private IEnumerator lateEvent(float time, eventAction ea)
    {
        yield return new WaitForSeconds(time);
        actionEvent(ea);
    }

	private IEnumerator timerEvent(float time, eventAction ea)
    {
        yield return new WaitForSeconds(time);
		if (ea.option[3] != 0)
		{
			newdungeon.dungeonFlag[(int)ea.option[2]] = (int)ea.option[3];
		}
        if (ea.option[4] != 0)
        {
            newdungeon.dungeonFlag[(int)ea.option[2]] += (int)ea.option[4];
        }

		if (ea.option[1] != 0) {//ID 0は無し
			actionEvent(newdungeon.map.eventTableData[(int)ea.option[1] - 1].getEventNum());
		}

    }

    /// <summary>
    /// Runs with isBall false, which also asks resting balls to move on afterwards.
    /// </summary>
    public void checkActiveEvents()
    {
        checkActiveEvents(false);
    }

    //行動
    public void checkActiveEvents(bool isBall)
    {
        // Most cases are edge-triggered: they act only when checkIF's result differs from the
        // event's active flag. A case that changes an output flag (option[5] or option[6]) calls
        // this method again, so events depending on that flag update in the same pass.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {

            switch (newdungeon.activeEvents[i].action)
            {
                // Doors are handled by door9 and door10 with checkagain true, so their flag
                // changes start a re-check.
                case (int)EventActionHelper.ID.SIDE_DOOR://ドア制御
                    door9(newdungeon.activeEvents[i], true, isBall);
                    break;
                case (int)EventActionHelper.ID.SIDE_DOOR_0://ドア制御
                    door10(newdungeon.activeEvents[i], true, isBall);
                    break;
                case (int)EventActionHelper.ID.VIEW_MESSAGE:
                    // option[0] 0 means the entry has no condition; these entries carry a ball
                    // component that checkActiveEventsAfter and barrierCheck use.
                    if (newdungeon.activeEvents[i].option[0] == 0)
                    {
                        continue;
                    }

                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    if (ifok && !newdungeon.activeEvents[i].active)
                    {
                        newdungeon.activeEvents[i].active = true;
                    }
                    else
                    {
                        newdungeon.activeEvents[i].active = false;
                    }

                    break;

                case (int)EventActionHelper.ID.FALL_PLATE:
                    // nowLock is set while the entry runs, so a nested call from the recursion
                    // below skips it.
                    if (newdungeon.activeEvents[i].nowLock)
                    {
                        continue;
                    }

                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);
                    newdungeon.activeEvents[i].nowLock = true;

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            // The plate counts as up only if upFloor reports success; the output
                            // flag option[5] is raised only then.
                            newdungeon.activeEvents[i].active = newdungeon.activeEvents[i].eventObj.GetComponent<fallFloor>().upFloor();

                            if (newdungeon.activeEvents[i].active && newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].eventObj.GetComponent<fallFloor>().downFloor();
                            newdungeon.activeEvents[i].active = false;


                            if (!newdungeon.activeEvents[i].active && newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }

                    newdungeon.activeEvents[i].nowLock = false;

                    break;

                // Reverse of FALL_PLATE: a true condition lowers the floor; a false one raises it,
                // and the entry stays active when upFloor fails.
                case (int)EventActionHelper.ID.FALL_FALLOOR_ON:

                    if (newdungeon.activeEvents[i].nowLock)
                    {
                        continue;
                    }
                    newdungeon.activeEvents[i].nowLock = true;
                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);


                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].eventObj.GetComponent<fallFloor>().downFloor();
                            newdungeon.activeEvents[i].active = true;

                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = !(newdungeon.activeEvents[i].eventObj.GetComponent<fallFloor>().upFloor());

                            if (!newdungeon.activeEvents[i].active && newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }

                    newdungeon.activeEvents[i].nowLock = false;
                    break;
                  
				// Sends setON or setOFF to the object on each change; the output flag is used only
				// when the option array has more than 6 entries.
				case (int)EventActionHelper.ID.IF://if文
					if (newdungeon.activeEvents[i].option[0] == 0) { continue; }

                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

					if (ifok)
					{
						if (!newdungeon.activeEvents[i].active)
						{
							newdungeon.activeEvents[i].active = true;
							newdungeon.activeEvents[i].eventObj.SendMessage("setON");

							if (newdungeon.activeEvents[i].option.Length > 6 && newdungeon.activeEvents[i].option[6] != 0)
							{
								newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[6]]++;
                                checkActiveEvents(isBall);
							}
						}
					}
					else
					{
						if (newdungeon.activeEvents[i].active)
						{
							newdungeon.activeEvents[i].active = false;
							newdungeon.activeEvents[i].eventObj.SendMessage("setOFF");

							if (newdungeon.activeEvents[i].option.Length > 6 && newdungeon.activeEvents[i].option[6] != 0)
							{
								newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[6]]--;
                                checkActiveEvents(isBall);
							}
						}
					}
					break;

                // Condition comes from option[3] and option[4]; nowLock inverts the value sent
                // with setOnOff. The output flag option[6] changes without a recursive re-check.
                case (int)EventActionHelper.ID.BRIDGE_LOCKED_FALLOON://ブリッジ
                    if (newdungeon.activeEvents[i].option[3] == 0)
                    {
                        continue;
                    }

                    ifok = checkIF((int)newdungeon.activeEvents[i].option[3], (int)newdungeon.activeEvents[i].option[4]);

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;
                            newdungeon.activeEvents[i].eventObj.SendMessage("setOnOff", (!newdungeon.activeEvents[i].nowLock));

                            if (newdungeon.activeEvents[i].option[6] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[6]]++;
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;
                            newdungeon.activeEvents[i].eventObj.SendMessage("setOnOff", (newdungeon.activeEvents[i].nowLock));
                            if (newdungeon.activeEvents[i].option[6] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[6]]--;
                            }
                        }
                    }
                    break;
                // Level-triggered: every pass sends stopRot when the condition holds and startRot
                // when it does not.
                case (int)EventActionHelper.ID.ROTATE_STATE:
                    //そもそもイベントを起動しない
                    if (newdungeon.activeEvents[i].option[0] == 0)
                    {
                        continue;
                    }


                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    //ここで止まる処理
                    if (ifok)
                    {
                        //IFに一致する(1)==止まっている
                        newdungeon.activeEvents[i].eventObj.SendMessage("stopRot");
                    }
                    else
                    {
                        //ここから動く処理
                        newdungeon.activeEvents[i].eventObj.SendMessage("startRot");
                    }
                    break;

                case (int)EventActionHelper.ID.JUMPING_LED:
                    // Skipped when the event's x, y equal option[3], option[4]; otherwise jumpUp
                    // or jumpDown is sent on every pass.
                    if (newdungeon.activeEvents[i].x == (int)newdungeon.activeEvents[i].option[3] &&
                        newdungeon.activeEvents[i].y == (int)newdungeon.activeEvents[i].option[4])
                    {
                        continue;
                    }

                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    if (ifok)
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("jumpUp");
                    }
                    else
                    {
                        newdungeon.activeEvents[i].eventObj.SendMessage("jumpDown");
                    }
                    break;

                // nowLock inverts both the led display and the direction of the option[5] flag
                // change.
                case (int)EventActionHelper.ID.ON_OFF_LOGIC:
                    //変身ギミック
                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;
                            newdungeon.activeEvents[i].eventObj.transform.Find("led").gameObject.SetActive(!newdungeon.activeEvents[i].nowLock);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                if (newdungeon.activeEvents[i].nowLock)
                                {
                                    //逆転してる場合は減る
                                    newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                }
                                else
                                {
                                    newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                }
                                checkActiveEvents(isBall);
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;
                            newdungeon.activeEvents[i].eventObj.transform.Find("led").gameObject.SetActive(newdungeon.activeEvents[i].nowLock);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                if (newdungeon.activeEvents[i].nowLock)
                                {
                                    //逆転してる場合は減る
                                    newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                }
                                else
                                {
                                    newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                }
                                checkActiveEvents(isBall);
                            }

                        }
                    }
                    break;

                case (int)EventActionHelper.ID.DOTCOLOR_LOGIC:

                    int mod;

                    // Shows flag value mod 8 on led0 to led7 (flag 11 lights led3) and caches the
                    // shown digit in option[1], so the leds change only when the digit does.
                    if(newdungeon.activeEvents[i].option[0] != 0){
                        mod = newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[0]] % 8;
                    }else{
                        mod = 0;
                    }

                    //配列の情報をチェック
                    if (mod != newdungeon.activeEvents[i].option[1])
                    {
                        //いったんフォルダ探して数字当てはめ
                        for (int k = 0; k < 8; k++)
                        {
                            
                            if (k == mod)
                            {
                                newdungeon.activeEvents[i].eventObj.transform.Find("led" + k).gameObject.SetActive(true);
                            }
                            else
                            {
                                newdungeon.activeEvents[i].eventObj.transform.Find("led" + k).gameObject.SetActive(false);
                            }
                        }

                        //新しい表示を更新
                        newdungeon.activeEvents[i].option[1] = mod;
                    }

                    // The on/off condition compares the full flag value with option[2], not the
                    // digit shown.
                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }

                    break;

                case (int)EventActionHelper.ID.WAY_COLOR_LOGIC:
                    int m;
                    // Lights "on" when the flag's parity equals option[4]: flag 5 gives 1. Without
                    // a flag id, the parity counts as 0.
                    m = (newdungeon.activeEvents[i].option[0] != 0) ? newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[0]] % 2 : 0;

                    if((int)newdungeon.activeEvents[i].option[4] == m){
                        //新しい表示を更新
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;
                            newdungeon.activeEvents[i].eventObj.transform.Find("on").gameObject.SetActive(true);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }else{
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;
                            newdungeon.activeEvents[i].eventObj.transform.Find("on").gameObject.SetActive(false);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }

                    break;

                case (int)EventActionHelper.ID.SINGLE_COLOR_LOGIC:

                    // Lit while flag[option[0]] is 0 or there is no flag id; nonzero turns it off.
                    // nowLock reverses both cases.
                    ifok = !newdungeon.activeEvents[i].nowLock;
                    if (newdungeon.activeEvents[i].option[0] != 0 && newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[0]] != 0)
                    {
                        ifok = newdungeon.activeEvents[i].nowLock;
                    }

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;
                            newdungeon.activeEvents[i].eventObj.transform.Find("on").gameObject.SetActive(true);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] += 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }
                    else
                    {
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;
                            newdungeon.activeEvents[i].eventObj.transform.Find("on").gameObject.SetActive(false);

                            //新機能
                            if (newdungeon.activeEvents[i].option[5] != 0)
                            {
                                newdungeon.dungeonFlag[newdungeon.activeEvents[i].option[5]] -= 1;
                                checkActiveEvents(isBall);
                            }
                        }
                    }

                    break;
                
                // setPower runs once on each rising edge; a false condition only clears active.
                case (int)EventActionHelper.ID.CONDENCER:
                    
                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);

                    if (ifok)
                    {
                        if (!newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = true;
                            newdungeon.activeEvents[i].eventObj.GetComponent<condencer>().setPower();
                        }
                    }else{
                        if (newdungeon.activeEvents[i].active)
                        {
                            newdungeon.activeEvents[i].active = false;
                        }
                    }

                    break;
                

                case (int)EventActionHelper.ID.BRIDGE_LOCKED:
                
                    ifok = checkIF((int)newdungeon.activeEvents[i].option[0], (int)newdungeon.activeEvents[i].option[2]);
                    // The bridge lowers when the condition differs from nowLock (true with nowLock
                    // false, or false with nowLock true) and raises otherwise.
                    if (
                        (ifok && !newdungeon.activeEvents[i].nowLock) ||
                        (!ifok && newdungeon.activeEvents[i].nowLock))
                    {
                        // Lowers only onto a walkable tile that has no standing box and is neither
                        // the player's current nor next tile (x, y or fx, fy).
                        if (!newdungeon.activeEvents[i].active &&
                            newdungeon.map.walkable[newdungeon.activeEvents[i].xy] &&
                            (newdungeon.activeEvents[i].xy != playerScript.x + (playerScript.y * newdungeon.map.xsize)) &&
                            (newdungeon.activeEvents[i].xy != playerScript.fx + (playerScript.fy * newdungeon.map.xsize)) &&
                            !upBoxCheck(newdungeon.activeEvents[i].xy)
                        )
                        {//箱があるなら開かない
                            newdungeon.activeEvents[i].active = true;
                            playSE(31);
                            ////下ろす
                            LeanTween.rotateX(newdungeon.activeEvents[i].eventObj.transform.Find("bridge").gameObject, 90f, 0.3f);
                            newdungeon.map.pitfall[newdungeon.activeEvents[i].xy] = false;
                            newdungeon.map.monserWalkable[newdungeon.activeEvents[i].xy] = true;

                            if (newdungeon.activeEvents[i].option[5] != 0)//下がりきった時点で持つフラグ
                            {
                                coroutines[coroutinesCounter()] = StartCoroutine(downBridgtAfter((int)newdungeon.activeEvents[i].option[5], newdungeon.activeEvents[i].nowLock));
                            }

                            //当たり判定を消す
                            newdungeon.activeEvents[i].eventObj.transform.Find("bridge").GetComponent<BoxCollider>().enabled = false;
                    
                        }

                    }
                    else
                    {

                        // Raises only when the player, any monster and any standing box are all
                        // off the tile.
                        if (newdungeon.activeEvents[i].active
                             && newdungeon.activeEvents[i].xy != playerScript.x + playerScript.y * newdungeon.map.xsize
                              && newdungeon.activeEvents[i].xy != playerScript.fx + playerScript.fy * newdungeon.map.xsize
                              && newdungeon.map.monsterXY[newdungeon.activeEvents[i].xy] == -1
                              && !upBoxCheck(newdungeon.activeEvents[i].xy)
                             )
                        {//余計なイベントを起こさない処理

							newdungeon.activeEvents[i].active = false;

                            //挙げる
                            LeanTween.rotateX(newdungeon.activeEvents[i].eventObj.transform.Find("bridge").gameObject, 0f, 0.3f);
                            playSE(31);
                            //橋 上げ

                            if (!newdungeon.map.ball[newdungeon.activeEvents[i].xy] && !boxcheck(newdungeon.activeEvents[i].xy))
                            {//ボールがある場合は落ちない（大事）
                                //直接の書き換えで
                                newdungeon.map.pitfall[newdungeon.activeEvents[i].xy] = true;
                            }



                            newdungeon.map.monserWalkable[newdungeon.activeEvents[i].xy] = false;

                            if (newdungeon.activeEvents[i].option[5] != 0)//上がりきった時点で持つフラグ
                            {
                                coroutines[coroutinesCounter()] = StartCoroutine(upBridgtAfter((int)newdungeon.activeEvents[i].option[5], newdungeon.activeEvents[i].nowLock));
                            }
                            
                            //当たり判定を入れる
                            newdungeon.activeEvents[i].eventObj.transform.Find("bridge").GetComponent<BoxCollider>().enabled = true;
                        }
                    }
                    break;

            }
        }
        // A ball-triggered pass skips checkActiveEventsAfter.
        if(!isBall){
            checkActiveEventsAfter();
        }
    }

    /// <summary>
    /// After 0.2 seconds the flag goes up, or down when nowLock is set, followed by a full
    /// re-check; upBridgtAfter does the reverse.
    /// </summary>
    private IEnumerator downBridgtAfter(int did, bool flg){
        yield return new WaitForSeconds(0.2f);
        if (!flg)
        {
            newdungeon.dungeonFlag[did]++;
        }
        else
        {
            newdungeon.dungeonFlag[did]--;
        }
        checkActiveEvents();
    }

    private IEnumerator upBridgtAfter(int did, bool flg)
    {
        yield return new WaitForSeconds(0.2f);
        if (!flg)
        {
            newdungeon.dungeonFlag[did]--;
        }
        else
        {
            newdungeon.dungeonFlag[did]++;
        }
        checkActiveEvents();
    }

    private bool boxcheck(int xy){
        // Splits the index back into a tile: xsize 20 and xy 43 give (3, 2). Unlike upBoxCheck,
        // this counts falling boxes as well.
        int xtmp = xy % newdungeon.map.xsize;
        int ytmp = xy / newdungeon.map.xsize;
        for (int i = 0; i < newdungeon.boxes.Count; i++)
        {
            if(newdungeon.boxes[i].x == xtmp && newdungeon.boxes[i].y == ytmp){
                return true;
            }
        }
        return false;
    }


    private void door9(eventAction ea, bool checkagain, bool isBall){
        // Open means active. option[3] below 5 uses one "door" child and is held shut by a box or
        // raft on the tile; 5 and above use door1 and door2 without that check.
        ifok = checkIF((int)ea.option[0], (int)ea.option[2]);
        if (ifok && !ea.active)
        {
            Debug.Log("DOOOOOR　OPEN");

            //箱が下にあったら開かないように
            bool flg = true;
            if (ea.option[3] < 5){
                if(boxCheck(ea.eventObj.transform.localPosition, ea.xy)){
                    flg = false;
                }else{
                    anime = ea.eventObj.transform.Find("door").GetComponent<Animator>();
                    anime.SetBool("open", true);
                }

            }else{
                anime = ea.eventObj.transform.Find("door1").GetComponent<Animator>();
                anime.SetBool("open", true);
                anime = ea.eventObj.transform.Find("door2").GetComponent<Animator>();
                anime.SetBool("open", true);
            }

            // When a box blocks, the door stays inactive, so a later pass tries again.
            if (flg) //OPEN
            {
                ea.active = true;
                //table.walkable変更.
                newdungeon.map.walkable[ea.xy] = true;
                // option[4] 1 also clears the pit when opening and restores it when closing.
                if (ea.option[4] == 1)
                {
                    newdungeon.map.pitfall[ea.xy] = false;
                }
                playSE(31);
                // Only the z value .25 is used by shakeCamera.
                shakeCamera(new Vector3(.15f, .15f, .25f));
    		        
                if (ea.option[5] != 0)
                {
                    newdungeon.dungeonFlag[(int)ea.option[5]]++;
                    if (checkagain)
                    {
                        checkActiveEvents(isBall);
                    }
                }
            }
        }
        else if (!ifok && ea.active)
        {
            Debug.Log("CLOOOOSE");
            //キャラがいたら閉じない（ダメージは任せる
            if (!barrierCheck(ea.xy))
            {
                if (ea.option[3] < 5)
                {
                 anime = ea.eventObj.transform.Find("door").GetComponent<Animator>();
                 anime.SetBool("open", false);
                }
                else
                {
                    anime = ea.eventObj.transform.Find("door1").GetComponent<Animator>();
                    anime.SetBool("open", false);
                    anime = ea.eventObj.transform.Find("door2").GetComponent<Animator>();
                    anime.SetBool("open", false);
                }
                ea.active = false;
                //table.walkable変更.
                newdungeon.map.walkable[ea.xy] = false;
                if (ea.option[4] == 1)
                {
                    newdungeon.map.pitfall[ea.xy] = true;
                }
                playSE(31);
                shakeCamera(new Vector3(.15f, .15f, .25f));
                if (ea.option[5] != 0)
                {
                    newdungeon.dungeonFlag[(int)ea.option[5]]--;
                    if (checkagain)
                    {
                        checkActiveEvents(isBall);
                    }
                }
            }
        }
        else
        {
            //変わらない場合もモンスターチェック
            if (!barrierCheck(ea.xy))
            {
                newdungeon.map.walkable[ea.xy] = ea.active;
            }
        }

    }

    /// <summary>
    /// Reverse of door9: active means closed, so a true condition closes the door and a false one
    /// opens it, with the same box, barrier and pit rules.
    /// </summary>
    private void door10(eventAction ea, bool checkagain, bool isBall){
        ifok = checkIF((int)ea.option[0], (int)ea.option[2]);
        if (ifok && !ea.active)
        {
            //キャラがいたら閉じない（ダメージは任せる
            if (!barrierCheck(ea.xy))
            {
                if (ea.option[3] < 5)
                {
                 anime = ea.eventObj.transform.Find("door").GetComponent<Animator>();
                 anime.SetBool("open", false);
                }
                else
                {
                    anime = ea.eventObj.transform.Find("door1").GetComponent<Animator>();
                    anime.SetBool("open", false);
                    anime = ea.eventObj.transform.Find("door2").GetComponent<Animator>();
                    anime.SetBool("open", false);
                }
                ea.active = true;
                //table.walkable変更.
                newdungeon.map.walkable[ea.xy] = false;
                if (ea.option[4] == 1)
                {
                    newdungeon.map.pitfall[ea.xy] = true;
                }
                playSE(31);
                shakeCamera(new Vector3(.15f, .15f, .25f));
                if (ea.option[5] != 0)
                {
                    newdungeon.dungeonFlag[(int)ea.option[5]]++;
                    if (checkagain)
                    {
                        checkActiveEvents(isBall);
                    }
                }
            }
        }
        else if (!ifok && ea.active)
        {
            bool flg = true;
            if (ea.option[3] < 5)
            {
                if (boxCheck(ea.eventObj.transform.localPosition, ea.xy))
                {
                    flg = false;
                }
                else
                {
                    anime = ea.eventObj.transform.Find("door").GetComponent<Animator>();
                    anime.SetBool("open", true);
                }

            }
            else
            {
                anime = ea.eventObj.transform.Find("door1").GetComponent<Animator>();
                anime.SetBool("open", true);
                anime = ea.eventObj.transform.Find("door2").GetComponent<Animator>();
                anime.SetBool("open", true);
            }

            if (flg)
            {
                ea.active = false;
                //table.walkable変更.
                newdungeon.map.walkable[ea.xy] = true;
                if (ea.option[4] == 1)
                {
                    newdungeon.map.pitfall[ea.xy] = false;
                }
                playSE(31);
                shakeCamera(new Vector3(.15f, .15f, .25f));
                if (ea.option[5] != 0)
                {
                    newdungeon.dungeonFlag[(int)ea.option[5]]--;
                    if (checkagain)
                    {
                        checkActiveEvents(isBall);
                    }
                }
            }


        }
        else
        {
            //変わらない場合もモンスターチェック
            if (!barrierCheck(ea.xy))
            {
                newdungeon.map.walkable[ea.xy] = !ea.active;
            }
        }
    }


    //行動(ボール)
    public void checkActiveEvents_ball()
    {
        // Re-checks only the two side-door types, with checkagain false, so their flag changes do
        // not start a recursive pass.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {

            switch (newdungeon.activeEvents[i].action)
            {
                case (int)EventActionHelper.ID.SIDE_DOOR://ドア制御
                    door9(newdungeon.activeEvents[i], false, false);
                    break;
                case (int)EventActionHelper.ID.SIDE_DOOR_0://ドア制御
                    door10(newdungeon.activeEvents[i], false, false);
                    break;

            }
        }
    }


    public void checkActiveEventsAfter()
    {
        // Tells each active ball that is not moving to move on via checkNext.
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {
            switch (newdungeon.activeEvents[i].action)
            {
                case (int)EventActionHelper.ID.VIEW_MESSAGE:
                    if (newdungeon.activeEvents[i].active)
                    {
                        if (!newdungeon.activeEvents[i].eventObj.GetComponent<ball>().nowMove)
                        {
                            newdungeon.activeEvents[i].eventObj.SendMessage("checkNext");
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    //次の移動先が、プレイヤーの現在地と被ってないかチェック
    public void checkAfterEvents(eventAction ea)
    {
        // Defaults: playerAction and isBall both false.
        checkAfterEvents(ea, false, false);
    }

    public void checkAfterEvents(eventAction ea, bool playerAction)
    {
        checkAfterEvents(ea, playerAction, false);
    }

    public void checkAfterEvents(eventAction ea, bool playerAction, bool isBall)
    {
        int action = ea.action;

        //再起動が必要であればロック
        switch (action)
        {
            case (int)EventActionHelper.ID.SIDE_DOOR:
            case (int)EventActionHelper.ID.SIDE_DOOR_0:
                checkActiveEvents(isBall);
                break;

            // An inactive treasure gets 3 to 5 score pieces and becomes active.
            case (int)EventActionHelper.ID.SCORE_ITEM:
                if (!ea.active)
                {
                    System.Array.Resize<int>(ref ea.option, 1);
                    ea.option[0] = UnityEngine.Random.Range(3, 6);
                    makeScoreItem(ea);
                    ea.active = true;

                    playSE(36);
                }
                break;

            case (int)EventActionHelper.ID.BUTTON:
                //先に箱かチェック
                for (int p = 0; p < newdungeon.boxes.Count; p++)
                {
                    if (newdungeon.boxes[p].x == ea.x && newdungeon.boxes[p].y == ea.y && !newdungeon.boxes[p].nowFall && newdungeon.boxes[p].active)
                    {
                        return;
                    }

                }

                Animator animeButton = new Animator();
                if (ea.option[5] != 99)
                {
                    animeButton = ea.eventObj.transform.Find("switch").GetComponent<Animator>();
                }
                // Mode 2 buttons release here: a nonzero option[4] is subtracted from the flag,
                // otherwise the flag is set to option[2].
                if (ea.active && ea.option[3] == 2)
                {
                    ea.active = false;

                    if (ea.option[4] != 0)
                    {
                        newdungeon.dungeonFlag[(int)ea.option[0]] -= (int)ea.option[4];
                    }
                    else
                    {
                        newdungeon.dungeonFlag[(int)ea.option[0]] = (int)ea.option[2];
                    }

                    if (ea.option[1] == 0)
                    {
                        playSE(37);
                    }
                    animeButton.SetBool("onswitch", false);
                }

                checkActiveEvents(isBall);

                break;

            case (int)EventActionHelper.ID.FALL_PLATE:
            case (int)EventActionHelper.ID.FALL_FALLOOR_ON:
                checkActiveEvents(isBall);
                break;

        }

    }

    public bool boxCheck(Vector3 doorpos, int xy){

        // True when any box, falling or not, is on the tile, or when the tile is a pit and a
        // "raft"-tagged BossRaft collider overlaps the box of half-size (.55, .6, .55) around
        // doorpos.
        for (int i = 0; i < newdungeon.boxes.Count; i++){
            if (newdungeon.boxes[i].x + (newdungeon.boxes[i].y * newdungeon.map.xsize) == xy){
                return true;
            }
        }

        if (newdungeon.map.pitfall[xy]) {

            int layerMask = LayerMask.GetMask(new string[] { "BossRaft" });
            Collider[] hitColliders = Physics.OverlapBox(doorpos, new Vector3(.55f, .6f, .55f), Quaternion.identity, layerMask);

            for (int i = 0; i < hitColliders.Length; i++)
            {
                string t = hitColliders[i].tag;
                if (t == "raft"){
                    return true;
                }
            }
        }

        return false;
    }

    public bool upBoxCheck(int xy)
    {
        //落下中なら除外
        for (int i = 0; i < newdungeon.boxes.Count; ++i)
        {
            // Falling boxes are ignored, so a box dropping into a pit does not block bridges or
            // doors.
            if (newdungeon.boxes[i].nowFall) continue;

            if (newdungeon.boxes[i].x + (newdungeon.boxes[i].y * newdungeon.map.xsize) == xy)
            {
                return true;
            }
        }
        return false;
    }

    //オブジェクトチェック＝プレイヤー＋ボール＋モンスター
    public bool barrierCheck(int xy)
    {
        // The player blocks both the current tile and the tile being moved to (fx, fy).
        if (playerScript.x + (playerScript.y * newdungeon.map.xsize) == xy)
        {
            return true;
        }
        if (playerScript.fx + (playerScript.fy * newdungeon.map.xsize) == xy)
        {
            return true;
        }
        if (upBoxCheck(xy))
        {
            return true;
        }
        if (newdungeon.map.monsterXY[xy] != -1)
        {
            return true;
        }

        //ボールはIDでチェック
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {
            switch (newdungeon.activeEvents[i].action)
            {
                // VIEW_MESSAGE entries carry a ball, which blocks its tile until destroyed.
                case (int)EventActionHelper.ID.VIEW_MESSAGE:
                    if (newdungeon.activeEvents[i].eventObj.GetComponent<ball>().x + (newdungeon.activeEvents[i].eventObj.GetComponent<ball>().y * newdungeon.map.xsize) == xy
                        && !newdungeon.activeEvents[i].eventObj.GetComponent<ball>().destroyed)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }
        }
        return false;
    }

    //箱の落下チェック
    public void pitfallCheck(int xy)
    {
        //中心を落とす
        boxexis = false;
        // Every box is asked, with no early exit. Only when no box reports a fall are the idle
        // player and the monster on xy checked.
        for (int i = 0; i < newdungeon.boxes.Count; i++)
        {
            if (newdungeon.boxes[i].pitaFallCheck())
            {
                boxexis = true;
            }
        }
        if (!boxexis)
        {
            if (!newdungeon.playerScript.nowMoving)
            {
                newdungeon.playerScript.pitaFallCheck();
            }
            if ((int)newdungeon.map.monsterXY[xy] != -1)
            {
                newdungeon.monster[(int)newdungeon.map.monsterXY[xy]].pitaFallCheck();
            }
        }

        //ボールの落下
        for (int i = 0; i < newdungeon.activeEvents.Count; i++)
        {
            switch (newdungeon.activeEvents[i].action)
            {
                case (int)EventActionHelper.ID.VIEW_MESSAGE:
                    newdungeon.activeEvents[i].eventObj.GetComponent<ball>().pitfallCheck(xy);
                    break;
                default:
                    break;
            }
        }
    }


    //スコアアイテム生成
    public void makeScoreItem(eventAction ea)
    {
        // One scale between 1.5 and 1.6 is shared by all pieces of this call.
        rnsize = UnityEngine.Random.Range(1.5f, 1.6f);

        for (int a = 0; a < ea.option[0]; a++)
        {
            // Picks one of scoreItem0 to scoreItem9 for each piece, with a random y turn between
            // -90 and 90.
            GameObject getTgt = Instantiate((GameObject)Resources.Load("treasure/scoreItem" + UnityEngine.Random.Range(0, 10)), new Vector3(0f, 0f, 0f), Quaternion.Euler(0f, UnityEngine.Random.Range(-90f, 90f), 0f));
            getTgt.transform.SetParent(ea.eventObj.transform);
            getTgt.transform.localPosition += ea.eventObj.transform.localPosition;
            getTgt.transform.localScale = new Vector3(rnsize, rnsize, rnsize);

            //移動
            sp = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(1.2f, 1.4f), UnityEngine.Random.Range(-0.5f, 0.5f));
            mp = new Vector3(sp.x, UnityEngine.Random.Range(2.2f, 2.5f), sp.z);
            lp = new Vector3(sp.x, 0f, sp.z);
            getTgt.transform.localPosition = sp;
            LeanTween.moveSplineLocal(getTgt, new Vector3[] { sp, sp, mp, lp, lp }, UnityEngine.Random.Range(0.55f, 0.7f)).setEase(LeanTweenType.easeOutBounce).setOrientToPath(true);
        }
    }

    //汎用カメラ揺らし
    public void shakeCamera(Vector3 sk)
    {
        // Only the z value is passed to the camera shake.
        mainCameraRef.shakeStart(sk.z);
    }

    //汎用カメラ揺らし
    public void shakeCamera(Vector3 sk, Vector3 pos)
    {
        // Shakes only when pos is within 12 units of the player.
        if (Vector3.Distance(player.transform.position, pos) < 12)
        {
            mainCameraRef.shakeStart(sk.z);
        }
    }

    //電気系
    public void changeLight(float intensity, string col, float intensityPl, string colPl, float tm, float range, int angle)
    {

        // Of the parameters, only colPl is applied: it becomes the ambient light, "#C8C7D2" when
        // empty.
        if (string.IsNullOrEmpty(col))
        {
            //指定カラーが空の場合はhightwhiteで処理
            col = "#FFFFFF";//highWhite
        }

        if (string.IsNullOrEmpty(colPl))
        {
            colPl = "#C8C7D2";
        }

        if (!string.IsNullOrEmpty(colPl))
        {
            RenderSettings.ambientLight = hexToColor(colPl);
        }
    }

    public void darkLight()
    {

        // Lowers the sun to 0.6 and sets a fixed ambient colour.
        mainDirectionalLight.intensity = 0.6f;
        RenderSettings.ambientLight = new Color(0.1913927f, 0.2065447f, 0.4338235f);//4b527e
    }

    public void normalLight()
    {
        // Sun on at 0.9, player spotlight off, ambient grey 0.45.
        mainDirectionalLight.gameObject.SetActive(true);
        playerSpotLight.gameObject.SetActive(false);
        mainDirectionalLight.intensity = 0.9f;
        RenderSettings.ambientLight = new Color(0.45f, 0.45f, 0.45f);//pureWhite
    }

    //buildRGB
    public static Color ToRGBA(uint val)
    {
        // Reads the value as 0xRRGGBBAA: 0xFF000080 gives r 1, g 0, b 0, a 128/255 ≈ 0.502.
        const float f = 1.0f / 255.0f;
        var c = Color.black;
        c.r = f * ((val >> 24) & 0xFF);
        c.g = f * ((val >> 16) & 0xFF);
        c.b = f * ((val >> 8) & 0xFF);
        c.a = f * ((val >> 0) & 0xFF);
        return c;
    }

    //ゲーム開始時のライト設定
    void lightInitialize()
    {
        // Resets the sun to mainDirectionalLightValue and white; startDungeon and resetGame call
        // it.
        mainDirectionalLight.intensity = mainDirectionalLightValue;
        mainDirectionalLight.color = hexToColor("#FFFFFF");
    }

    //明るさ変化が必要なとき
    void mainlightTween(float value)
    {
        mainDirectionalLight.intensity = value;
    }

    //ライトの色変化
    void lightColTween(Color value)
    {
        mainDirectionalLight.color = value;
    }

    //#以下の文字を変換する
    public Color hexToColor(string hex)
    {

        // Strips "0x" and "#" and parses the first six hex digits; alpha is always 1. "#FF8000"
        // gives (1, 128/255 ≈ 0.502, 0). Fewer than six digits makes Substring throw.
        hex = hex.Replace("0x", "");//in some cases the string begins with 0x
        hex = hex.Replace("#", "");//in some cases the string begins with #

        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color((float)r / 255, (float)g / 255, (float)b / 255, 1);
    }

    /// <summary>
    /// Flag id 0 is never true; otherwise the flag has to equal b exactly.
    /// </summary>
    public bool checkIF(int a, int b)
    {
        //0はfalse
        if (a == 0)
        {
            return false;
        }

        if (newdungeon.dungeonFlag[a] == b)
        {
            return true;
        }
        return false;
    }

    public bool checkIFparam(int a, int condition, int b)
    {
        // Condition codes: 0 equal, 1 greater, 2 less; any other code gives false.
        switch (condition)
        {
            case 0://==
                if (a == b) return true;
                break;
            case 1://>
                if (a > b) return true;
                break;
            case 2://<
                if (a < b) return true;
                break;
        }

        return false;
    }

    public void setScreenShot()
    {
        // The old file at GM.screenShotPath is deleted first, so the thumbnail wait sees only a
        // new capture. ScreenCapture writes its file at the end of the frame, not during this
        // call.
        if (File.Exists(GM.screenShotPath))
        {
            File.Delete(GM.screenShotPath);
        }

        ScreenCapture.CaptureScreenshot("ScreenShot.png");

    }

    private void setScreenShotThumb(GameObject Obj)
    {
        UnityEngine.Debug.Log("SCREEN SHOT:" +File.Exists(GM.screenShotPath));

        // Waits for the file to be readable, then loads it into the panel's thumbnail; the share
        // button is shown even if no file appeared.
        waitScreenShotAction = waitAndSetScreenShot(() =>
        {
            if (File.Exists(GM.screenShotPath))
            {
                //バイナリ読み込み
                byte[] byt = File.ReadAllBytes(GM.screenShotPath);
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(byt);
                // Portrait keeps width 180 and scales height by ScreenHeight/960 (1920 gives 360);
                // landscape does the reverse using ScreenWidth.
                if (GM.Landscape == 0)
                {
                    Obj.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(180, GM.ScreenHeight / 960f * 180f);
                }
                else
                {
                    Obj.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth / 960f * 180f, 180);
                }
                Obj.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().texture = texture;
                Obj.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().color = new Color(1f, 1f, 1f);
            }
            Obj.transform.Find("shareButton").gameObject.SetActive(true);
        });

        StartCoroutine(waitScreenShotAction);
    }

    //スクリーンショットの生成を待つ
    private IEnumerator waitAndSetScreenShot(Action callback)
    {
        // Polls once per frame, up to 60 frames. The file counts as ready when it exists and can
        // be opened with no sharing; a failed open counts as locked.
        bool isFileComplete = false;
        int looCount = 0;
        while (!isFileComplete && looCount < 60)
        {
            bool isExist = File.Exists(GM.screenShotPath);

            bool isLocked = false;
            FileStream fs = null;
            try
            {
                fs = new FileStream(GM.screenShotPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch
            {
                isLocked = true;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
                looCount++;
            }

            isFileComplete = isExist && !isLocked;

            yield return null;
        }

        // The callback runs even when 60 frames pass without a ready file; the caller checks again
        // whether the file exists.
        callback();

        yield return null;
    }

    private void clearScreenShotThumb()
    {
        // Clears and blackens all three panel thumbnails so a previous run's image is not shown.
        gameOverPanel.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().texture = null;
        clearPanel.transform.Find("backblack/shareButton/thumbMask/thumbnail").GetComponent<RawImage>().texture = null;
        pausePanel.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().texture = null;
        gameOverPanel.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().color = new Color(0f, 0f, 0f);
        clearPanel.transform.Find("backblack/shareButton/thumbMask/thumbnail").GetComponent<RawImage>().color = new Color(0f, 0f, 0f);
        pausePanel.transform.Find("shareButton/thumbMask/thumbnail").GetComponent<RawImage>().color = new Color(0f, 0f, 0f);
    }

    private void setScreenShotThumbCapture()
    {
        // Reads the file straight away with no wait loop; flashEnd calls it after about 0.6
        // seconds of flash and fade.
        if (File.Exists(GM.screenShotPath))
        {
            //バイナリ読み込み
            byte[] byt = File.ReadAllBytes(GM.screenShotPath);
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(byt);
            // Portrait: 450 wide and height scaled by ScreenHeight/960, with the border 10 units
            // larger; landscape keeps 450 high and scales the width.
            if (GM.Landscape == 0)
            {
                capturePanel.transform.Find("thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(450, GM.ScreenHeight / 960f * 450);
                capturePanel.transform.Find("thumbBorder").GetComponent<RectTransform>().sizeDelta = new Vector2(460, GM.ScreenHeight / 960f * 460);
                capturePanel.transform.Find("shareButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GM.ScreenHeight / 960f * 460 / 2f * -1);
            }
            else
            {
                capturePanel.transform.Find("thumbnail").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth / 960f * 450, 450);
                capturePanel.transform.Find("thumbBorder").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth / 960f * 460, 460);
                capturePanel.transform.Find("shareButton").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -240);
            }
            capturePanel.transform.Find("shareButton/Text").gameObject.GetComponent<Text>().text = GM.message[(int)GM.messageCode.SAVE_COMMENT];
            capturePanel.transform.Find("thumbnail").GetComponent<RawImage>().texture = texture;
        }
        capturePanel.transform.Find("shareButton").gameObject.SetActive(true);
        capturePanel.transform.Find("closeButton").gameObject.SetActive(true);
        capturePanel.transform.Find("thumbnail").gameObject.SetActive(true);
        capturePanel.transform.Find("thumbBorder").gameObject.SetActive(true);
        flash.SetActive(false);
    }

    void screenShotFiledelete()
    {

        // Also stops a pending thumbnail wait, so it does not run after its file is removed.
        if (File.Exists(GM.screenShotPath))
        {
            File.Delete(GM.screenShotPath);
        }
        
        if(waitScreenShotAction != null){
            StopCoroutine(waitScreenShotAction);
        }
    }

	/// <summary>
	/// Paired (dx, dy) offsets tried in order; the first pair is (0, 0), so the given tile itself
	/// is tried first.
	/// </summary>
	static int[] dropX = { 0, 0, 1, -1, 1, -1, 1, -1, 1, -1, 0, 1, -2, -2, -2, 2, 2, 2, -1, 0, 1, -2, 2, -2, -2, 2 };
    static int[] dropY = { 0, -1, 0, 0, 0, -1, -1, 1, 1, -2, -2, -2, -1, 0, 1, -1, 0, 1, 2, 2, 2, -2, -2, 2, -2, -2 };

    //ドロップ地点をチェック返り値 XY
    public int checkDropXY(int x, int y)
    {
        // Searches the whole offset table.
        return checkDropXY(x, y, dropX.Length);
    }

    /// <summary>
    /// Returns the index of the first in-bounds tile with no event that is walkable and not a pit,
    /// or -1; len limits the search to the first len offsets. Offsets that leave the map, such as
    /// dx -1 at x 0, are skipped.
    /// </summary>
    public int checkDropXY(int x, int y, int len)
    {
        //壁に埋まらないようにしつつ 衝突しないようにする
        int xy = -1;

        for (int i = 0; i < len; i++)
        {
            if (x + dropX[i] < 0 || y + dropY[i] < 0 || x + dropX[i] >= newdungeon.map.xsize || y + dropY[i] >= newdungeon.map.ysize)
            {
                continue;
            }

            int an = x + dropX[i] + (y + dropY[i]) * newdungeon.map.xsize;

            if (newdungeon.map.events[an] == 0 && newdungeon.map.walkable[an] && !newdungeon.map.pitfall[an])
            {
                xy = an;
                break;
            }
        }
        return xy;
    }

    /// <summary>
    /// 墓地点が求められるx,yを返却する
    /// </summary>
    /// <param name="dms"></param>
    /// <returns>成功の場合、true、失敗はfalseを返却。</returns>
    public bool checkDropXYandGrave(dyingMessageData dms){
        // dms.x and dms.y are set to -1 first, so they stay -1 when no tile is found; on success
        // they hold the found tile.
        int x = dms.x;
        int y = dms.y;

        dms.x = dms.y = (-1);

        for (int i = 0; i < dropX.Length; i++)
        {
            if (x + dropX[i] < 0 || y + dropY[i] < 0 || x + dropX[i] >= newdungeon.map.xsize || y + dropY[i] >= newdungeon.map.ysize)
            {
                continue;
            }

            bool flag = true;
            // Also skips tiles already used by a grave in dyingMessages.
            foreach (dyingMessageData dmd in newdungeon.dyingMessages)
            {//墓石のみチェック
                if(dmd.x == x + dropX[i] && dmd.y == y + dropY[i]){
                    flag = false;
                }
            }

            int an = x + dropX[i] + (y + dropY[i]) * newdungeon.map.xsize;

            if (newdungeon.map.events[an] == 0 && newdungeon.map.walkable[an] && !newdungeon.map.pitfall[an] && flag)
            {
                dms.x = x + dropX[i];
                dms.y = y + dropY[i];
                return true;
            }
        }
        return false;
    }

    //画面の横幅、高さ、対応
    public void setRatio()
    {
        // The large virtual pad uses its own layout and 1.5× scale; the normal pad uses 1.2×. The
        // view buttons are then placed the same way for both.
        if (GM.bigVvirtualPad)
        {
            mainController.setRectPos("gameCanvas/virtualPad", (GM.ScreenWidth / 2f * -1) + 290, 680 + 80, 2f, 730 + 80);
            mainController.gameCanvas.transform.Find("virtualPad").transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }
        else
        {
            mainController.setRectPos("gameCanvas/virtualPad", (GM.ScreenWidth / 2f * -1) + 245, 600 + 43, 2f, 649 + 43);
            mainController.gameCanvas.transform.Find("virtualPad").transform.localScale = new Vector3(1.2f, 1.2f, 1);
        }
        mainController.setRectPos("frontCanvas/viewButton/viewRotButton", -55 - 12, 251, -852, 79);
        mainController.setRectPos("frontCanvas/viewButton", -3 - 12, 255, -3 - 12, 262);
    }

    //response結果
    private void sendResult(int result_type)
    {
        // Nothing is sent for preview, test or challenge runs.
        if (!nowPreview && !nowTestPlay && !challengeMode)
        {
            StartCoroutine("sendResultToServer", result_type);
        }
    }

    IEnumerator sendResultToServer(int result_type)
    {
        Debug.Log("<color=yellow>サーバー送信:</color>" + result_type);

        // Sends the elapsed time as a float, for example 600 - 512.34 = 87.66.
        IEnumerator e = mainController.api.sendPlayResult(card.id, result_type, dungeonTimeMax - dungeonTime);

        yield return StartCoroutine(e);
    }

    //扉判定
    public bool checkDoor2side(int x, int y, int dir)
    {
        // Returns true for an index outside the map, a tile with no event, and a non-door event.
        // Single side doors (option[3] below 5) return true for any direction; double side doors
        // and rotating doors depend on checkSide. Event ids are 1-based into eventTableData.
        int xy = (x + y * newdungeon.map.xsize);
        //-1もしくはbigsizeを超えたらエラー
        if (xy >= 0 && xy < newdungeon.map.xsize * newdungeon.map.ysize)
        {
            if (newdungeon.map.events[xy] != 0)
            {
                int action = newdungeon.map.eventTableData[newdungeon.map.events[xy] - 1].getEventNum().action;

                if (action == (int)EventActionHelper.ID.SIDE_DOOR ||
                    action == (int)EventActionHelper.ID.SIDE_DOOR_0)
                {
                    if (newdungeon.map.eventTableData[newdungeon.map.events[xy] - 1].getEventNum().option[3] < 5){
                        return true;
                    }
                    else
                    {
                        return checkSide(xy, dir);
                    }
                }
                else if (action == (int)EventActionHelper.ID.OPEN_ROTATING_DOOR)
                {
                    return checkSide(xy, dir);
                }
            }
        }
        return true;
    }

    //扉の角度をチェックする
    private bool checkSide(int xy, int dir)
    {
        
        // rotateEv 0 or 2 gives false for UP and DOWN; any other rotation gives false for LEFT and
        // RIGHT; all other cases give true.
        if (newdungeon.map.rotateEv[xy] == 0 || newdungeon.map.rotateEv[xy] == 2)
        {
            if (dir == (int)playerController.dir.UP || dir == (int)playerController.dir.DOWN)
            {
                return false;
            }
        }
        else
        {
            if (dir == (int)playerController.dir.LEFT || dir == (int)playerController.dir.RIGHT)
            {
                return false;
            }
        }
        return true;
    }
}
