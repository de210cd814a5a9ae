/*
 * Runs the voxel avatar editing screen: it creates or loads an avatar and its card, passes the
 * data to voxelEditor, and turns touch input into camera moves, zoom and voxel edits. Update sends
 * two-finger touches to pinch zoom and panning, and single touches to oneFingerFunc. That path
 * waits a short delay before treating a touch as an edit, so a second finger can still cancel it.
 * Pen and eraser strokes queue cells and apply them as one undo step on release, while the color
 * tool and single taps edit at once through SelectedToolAction, which changeTool sets. The
 * lastModify flag, raised by edits, decides whether quitting asks to save, and capture writes a
 * thumbnail and a thumbKey onto the card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Overrides the _UIbase hooks Awake, Update, showDone, hideStart and hideDone, and relies on its
/// show() and hide() to open and close the screen around the editing session.
/// </summary>
public class editAvatarController : _UIbase {
    /// <summary>
    /// Tool ids shared by selectedTool, dictToolName and the changeTool switches; ids 4 to 8 appear
    /// only as bare numbers, and only these three assign a SelectedToolAction.
    /// </summary>
    private const int COLOR = 1;
    private const int PEN = 2;
    private const int ERASER = 3;

    public bool active;
    public makeAvatarListPanel makeListPanelRef;
    public GameObject thumbcamera;
    public GameObject targetObj;
    public GameObject gameCamera;
    public GameObject rotDirection;
    public Camera mapCamera;
    public Camera capCamera;
    public GameObject mapCameraTarget;
    public GameObject selectBox;
    public GameObject lineCanvas;
    public Material lineColor;
    public Material lineColor2;
    public GameObject mapEdit;
    public Plane groundPlane;
    public barZoom zoomBarObj;
    public GameObject flash;
    public avatarCard card;
    public avatarDataLocal avatar;
    public VoxelEditor voxelEditor;
    public VoxelRenderer voxelRendererPrefab;
    public EditAvatarCameraRotator cameraRotator;
    public UnityEngine.UI.Image SelectedPartColor;
    /// <summary>
    /// Set when a second touch begins and cleared by cancelTwoFinger; while it is set, single-touch
    /// editing is skipped and a pending tap delay will not arm oneFinger.
    /// </summary>
    private bool nowTwofinger;
    public UnityEngine.UI.Image ImgResetViewAngle;
    public UnityEngine.UI.Image ImgMirrorEdit;
    public UnityEngine.UI.Image ImgPreview;
    public UnityEngine.UI.Image ImgCleanAll;
    public RectTransform SliderGroupCoordinate;
    public UnityEngine.UI.Image ImgAvatarPartSword;
    public UnityEngine.UI.Image ImgAvatarPartShield;
    public UnityEngine.UI.Image ImgAvatarPartBody;
    public UnityEngine.UI.Slider SliderCoordX;
    public UnityEngine.UI.Slider SliderCoordY;
    public UnityEngine.UI.Slider SliderCoordZ;
    public bool cell_border_on;
    public Material Mat_Cells;
    public UnityEngine.UI.Image ImgCellborder;
    public Texture texture_with_border;
    public Material Seethrough;
    public Material Seethrough2;
    public Material Seethrough3;
    /// <summary>
    /// Becomes true once the finger has travelled past the threshold in moveCheck; it separates a
    /// tap, which edits on release, from a drag stroke.
    /// </summary>
    private bool moved;
    /// <summary>
    /// Set by ChangeColorVoxelCube when a drag actually recolors a cell, so release can drop the
    /// undo step saved for a color drag that changed nothing.
    /// </summary>
    private bool changedColorWhileMove;
    /// <summary>
    /// -1 means no zoom is remembered, and InitCamera then resets cameraZoomPercent to 0.18;
    /// otherwise zoomChange keeps it equal to the last percent applied.
    /// </summary>
    private float cameraZoomTemp;
    public int editMode;
    public int currentTab;
    public parts currentParts;
    /// <summary>
    /// Static, so the value is shared by every instance and outlives a session; initialize sets it
    /// back to PEN on each open.
    /// </summary>
    public static int selectedTool;
    /// <summary>
    /// Single-tap edit chosen by changeTool for COLOR, PEN and ERASER; oneFingerFunc calls it on
    /// release after SaveUndo, when the touch did not move and began on a cell.
    /// </summary>
    public Action SelectedToolAction;
    public int selectedParts;
    public bool isSelectLeftArm;
    public mapparts mapParts;
    public float cameraAngle;
    /// <summary>
    /// Turns true only after singleTapDelayDone's wait passes without a cancel; until then Moved
    /// events are ignored and release does not edit.
    /// </summary>
    public bool oneFinger;
    private bool isTouchOnCells;
    private bool nowDragMove;
    private bool isTakeingThumb;
    public localEvent nowSelectedEvent;
    /// <summary>
    /// Marks unsaved changes; quit asks whether to save only while it is true, and save, initialize
    /// and clickSave clear it.
    /// </summary>
    private bool lastModify;
    private bool gridVisible;
    /// <summary>
    /// True during setup, so setHelpText shows nothing while initialize and changeTool run.
    /// </summary>
    private bool firstTime;
    private partsColorWin partsColorWindow;
    /// <summary>
    /// Seconds accumulated by Update while the screen runs; sendEditTime reports it truncated to
    /// whole seconds.
    /// </summary>
    private float editTime;
    /// <summary>
    /// Grid cell last computed by checkGrid or checkObj; py is the negated z row, so cell rows
    /// count along negative z.
    /// </summary>
    private int px;
    private int py;
    /// <summary>
    /// Holds a screen position after dragZoomInit or a touch begins, and a world point after
    /// cameraMoveInit; each user overwrites it before reading it.
    /// </summary>
    private Vector3 tapStartPoint;
    private Vector3 tapStartPoint2;
    private float originalFingerDistance;
    private float fingerDiff;
    /// <summary>
    /// Zoom level clamped to 0..1; zoomChange maps it onto the map camera's orthographic size.
    /// </summary>
    private float cameraZoomPercent;
    private bool zoomon;
    /// <summary>
    /// Set when a touch ends or CancelTap runs, so a tap delay coroutine still waiting will not arm
    /// oneFinger afterwards.
    /// </summary>
    private bool tapCanceled;
    private Vector3 startPoint;
    private Vector3 endPoint;
    private Coroutine tapCoroutine;
    private bool hideMode;
    private localEvent lastSelectEvent;
    private bool selectBottom;
    private List<localEvent> nowSelectedEventMulti;
    private Vector3 selectObjFirst;
    /// <summary>
    /// Linear cell index px + py * avatar.xsize, set by selectSet and decoded back into x and y by
    /// moveDone.
    /// </summary>
    private int dragToXY;
    private Texture2D targetTexture;
    /// <summary>
    /// Static flag for the open share panel; while it is set, Escape in Update closes the panel
    /// instead of opening the quit dialog.
    /// </summary>
    public static bool captureWindow;
    private Coroutine txcoid;

    /// <summary>
    /// Maps tool ids to button names under toolList/GridGroup; changeTool colors the matching
    /// button blue and the rest gray, and initialize fills it only once.
    /// </summary>
    public Dictionary<int, string> dictToolName = new Dictionary<int, string>();
    /// <summary>
    /// Divisor for the capture camera's orthographic size when GM.Landscape is 0; a map camera size
    /// of 12 gives a capture size of about 3.27.
    /// </summary>
    public static float sizeScaleOfView2Capture = 3.6666667f;
    
    public override void Awake(){
        
		// Both lookups run once here; zoomBarObj is later used by NewFileAndEdit and loadAndInit,
		// and partsColorWindow is a sibling under the parent transform.
		zoomBarObj = transform.Find("bottompanel/bar/barbtn").GetComponent<barZoom> ();
        partsColorWindow = transform.parent.Find("winParts").GetComponent<partsColorWin>();
    }
    
    
    /// <summary>
    /// Repositions layout for the current GM.Landscape value; it runs on every new or loaded
    /// session, after show.
    /// </summary>
    public void setViewRatio() {
        
        if (GM.Landscape == 1) {
            
            transform.Find("toppanel/helptext").GetComponent<RectTransform>().anchoredPosition = new Vector2(-260, -178);
            
            
            // Docks the bar left of centre: with GM.ScreenWidth 1280 its x is 1280 / 2 * -1 - 80 =
            // -720, and the panel height is GM.ScreenHeight minus 215.
            transform.Find("bottompanel/bar").GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.ScreenWidth / 2 * -1 - 80, 70);
            transform.Find("bottompanel").GetComponent<RectTransform>().sizeDelta = new Vector2(260, GM.ScreenHeight - 215);
        } else {
            
            transform.Find("toppanel/helptext").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -248);
        }
    }
    /// <summary>
    /// Creates, saves and opens a new avatar; it is saved before show so the card and data files
    /// exist before editing starts.
    /// </summary>
    public void NewFileAndEdit(string name, string comment, int type) {
        
        newFile(name, comment, type);
        // firstTime stays true until setup ends, so the tool setup inside initialize shows no help
        // text.
        firstTime = true;
        save();
        
        show();
        
        // Clears the remembered zoom so InitCamera starts the new avatar at the default 0.18.
        cameraZoomTemp = -1;
        initialize();
        setViewRatio();
        firstTime = false;
        
        zoomBarObj.cameraRotationInit();
        
        GC.blackScreen.hideConnecting();
        
    }
    
    /// <summary>
    /// Builds a card and a blank avatar; with use_default, types 0, 1 and 2 replace the blank with
    /// voxelEditor's default sword, shield or body data, and any other type keeps the blank.
    /// </summary>
    public avatarDataLocal newFile(string name, string comment, int type, bool use_default = true) {
        Debug.Log("name  " + name);
        card = new avatarCard(name, comment, type);
        avatar = new avatarDataLocal(card);
        if (use_default) {
            if (type == 0) {
                avatar = voxelEditor.LoadDefaultSwordData();   
            } else if (type == 1) {
                avatar = voxelEditor.LoadDefaultShieldData();
            } else if (type == 2) {
                avatar = voxelEditor.LoadDefaultBodyData();
            }
        }
        
        // Copied after the default is chosen, so loaded default data takes on the new card's
        // prefix and creation date.
        avatar.prefix = card.prefix;
        avatar.dateMake = card.dateMake;
        
        return avatar;
    }
	
    
    /// <summary>
    /// Entry point for editing an existing card: the remembered zoom is cleared, the screen is
    /// shown, and the camera rotation is reset before the shared load path runs.
    /// </summary>
    public void loadAndInit(avatarCard dc) { 
        
        cameraZoomTemp = -1;
        card = dc;
        show();
        zoomBarObj.cameraRotationInit();
        loadAndInit(false);
    }
    
    /// <summary>
    /// Shared load path: clears any selection, fits the layout, reads the avatar from storage and
    /// rebuilds the editor state from it.
    /// </summary>
    public void loadAndInit(bool retuenPreview) {
        selectOff();
        setViewRatio();
        
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        // The avatarDataLocal built from the card only supplies load(); its bytes are unpacked
        // with MsgPack into the avatar that replaces it.
        avatar = new avatarDataLocal(card);
        avatar = op.Unpack<avatarDataLocal>(avatar.load());
        
        Debug.Log("load " + avatar.xsize + " : " + card.dateMake.ToString());
        
        
        firstTime = true;
        initialize();
        
        editTime = 0;
        Debug.Log("CARDSIZE " + card.SizeX);
        
        // Shows the loading overlay for one frame; currentParts is also set right away below, so
        // it is valid before the coroutine resumes.
        StartCoroutine(setLoadedMap());
        
        
        currentParts = mapParts.getPartsByID(1);
        firstTime = false;
        
        Debug.Log("cuurent" + currentParts.id);
    }
    

    /// <summary>
    /// Resets the editor for the current avatar: tool, camera, preview, cell border, zoom, part
    /// buttons and panel texts. Callers set avatar first, since SetData and ChangeUIByAvatarType
    /// both read it.
    /// </summary>
    [ContextMenu("Force Initialize")]
    void initialize() {
        
        captureWindow = false;

        gridVisible = true;
        Input.multiTouchEnabled = true;
        active = false;
        
        // Dictionary.Add throws on a duplicate key, so the names are added only when empty and
        // later sessions reuse them.
        if (dictToolName.Count == 0) {
            dictToolName.Add (COLOR, "color");
            dictToolName.Add (PEN, "tool0");
            dictToolName.Add (ERASER, "tool1");
            dictToolName.Add (8, "tool2");
        }
        
        setSelectPartsBar();
        
        voxelEditor.SetData(avatar);
        
        // msg false skips the help text; as PEN it also focuses the body part through
        // TurnOnDefaultPartEditor when no part button is yellow.
        changeTool (PEN, false);
        
        voxelEditor.Init();
        InitCamera();
        
        SetPreviewMode(false);
        SliderGroupCoordinate.gameObject.SetActive(false);
        UpdateCellBorder();
        
        // Applies cameraZoomPercent, which InitCamera may just have reset, to the map camera.
        zoomChange();
        
        
        zoomon = false;
        
        ChangeUIByAvatarType();
        
        
        // Swaps from the game camera to the edit scene; deleteAll reverses both on leaving.
        gameCamera.SetActive(false);
        mapEdit.SetActive(true);
        
        
        transform.Find("bottompanel/fill/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(328);
        transform.Find("share/base/btn1/Text").GetComponent<UnityEngine.UI.Text>().text = GM.Message(362);
        transform.Find("bottompanel/permition/Text").GetComponent<UnityEngine.UI.Text>().text = GM.Message(159);
        transform.Find("bottompanel/delete/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(604);
        transform.Find("bottompanel/init/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(605);
        transform.Find("bottompanel/link/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(606);
        transform.Find("bottompanel/target/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(623);
        transform.Find("bottompanel/content/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(603);
        transform.Find("bottompanel/message/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(607);
        transform.Find("bottompanel/message2/tx").GetComponent<UnityEngine.UI.Text>().text = GM.Message(607) + "2";
        // A fresh mapparts per session; loadAndInit and setLoadedMap query it right after
        // initialize returns.
        mapParts = new mapparts();
        
        active = true;
        nowDragMove = false;
        nowTwofinger = false;
        
        selectBottom = false;
        // A new session starts with the undo image gray and no unsaved change.
        transform.Find("toppanel/toolList/GridGroup/undo").GetComponent<UnityEngine.UI.Image>().color = GM.COL_GRAY;
        lastModify = false;
    }
    
    /// <summary>
    /// Resets the rotator; the zoom is reset to 0.18 only when cameraZoomTemp holds -1, otherwise
    /// the previous percent stays.
    /// </summary>
    public void InitCamera() {
        cameraRotator.Reset();
        if (cameraZoomTemp == -1) {
            cameraZoomPercent = 0.18f; 
        }
    }
    
    /// <summary>
    /// The three part buttons appear only for BODY avatars; a body starts focused on its body part,
    /// which also enables only that part's collider.
    /// </summary>
    void ChangeUIByAvatarType() {
        ImgAvatarPartBody.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
        ImgAvatarPartShield.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
        ImgAvatarPartSword.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
        
        if (avatar.avatar_type == AvatarType.BODY) {
            ClickBody(ImgAvatarPartBody);
        }
    }
    
    /// <summary>
    /// Button entry point: plays sound 70 and goes through the reselect logic of the three-argument
    /// overload.
    /// </summary>
    public void changeTool(int tool) {
        changeTool(tool, true, false);
    }
    
    
    /// <summary>
    /// A second tap on tool 6 or 7 switches to COLOR but keeps the selected event and shows it
    /// again; any other change clears the selection outline first, unless the new tool is 6 or 7.
    /// The last argument is not read.
    /// </summary>
    public void changeTool(int tool, bool SE, bool dummy) {
        
        if (SE) {
            GC.playSE (70);
        }
        
        
        if (selectedTool == 6 && tool == 6 || selectedTool == 7 && tool == 7) {
            
            
            // changeTool(COLOR, false) does not clear nowSelectedEvent itself, but it is kept and
            // restored here so selectSet can show it again.
            localEvent tempSelectEvent = nowSelectedEvent;
            
            
            changeTool(COLOR, false);
            
            nowSelectedEvent = tempSelectEvent;
            
            
            selectSet();
            
        } else {
            
            if (selectedTool != tool) {
                if (tool != 6 && tool != 7) {
                    
                    removeOutLine(nowSelectedEvent);
                    
                    nowSelectedEvent = null;
                    
                    allResetTarget();
                    
                }
                changeTool(tool, true);
            }
            
        }
        
    }
    
    
    /// <summary>
    /// Applies a tool: sets the tap action, optional help text, button colors and the per-tool
    /// panel state. ids other than 1 to 3 leave the previous SelectedToolAction in place.
    /// </summary>
    public void changeTool(int tool, bool msg) {
        
        DrawTarget(false);
        selectedTool = tool;
        switch (selectedTool) {
            case COLOR:
                SelectedToolAction = ChangeColorVoxelCube;
                break;
            case PEN:
                SelectedToolAction = DrawVoxelCube;
                break;
            case ERASER:
                SelectedToolAction = EraseVoxelCube;
                break;
        }
        // Only called with msg true from user changes, so setup switches stay silent.
        if (msg) {
            switch (selectedTool) {
                case COLOR:
                    setHelpText ("涂色工具");
                    break;
            case PEN:
                    setHelpText ("添加工具");
                    break;
            case ERASER:
                setHelpText (147);
                break;
            case 4:
                setHelpText (148);
                break;
            case 5:
                setHelpText (149);
                break;
            case 6:
                setHelpText (150);
                break;
            case 7:
                setHelpText (151);
                break;
            case 8:
                setHelpText (157);
                break;
            }
            
        }
        
        
        for (int i = 0; i < 3; i++) {
            
            if (i == selectedTool) {
                transform.Find("toppanel/toolList/GridGroup/tool" + i).GetComponent<UnityEngine.UI.Image> ().color = GM.COL_BLUE;
            } else {
                transform.Find("toppanel/toolList/GridGroup/tool" + i).GetComponent<UnityEngine.UI.Image> ().color = GM.COL_GRAY;
            }
        }
        // Each named tool button turns blue only when its id matches selectedTool.
        foreach (KeyValuePair<int, string> pair in dictToolName) {
            if (pair.Key == selectedTool) {
                transform.Find("toppanel/toolList/GridGroup/" + pair.Value).GetComponent<UnityEngine.UI.Image> ().color = GM.COL_BLUE;
            } else {
                transform.Find("toppanel/toolList/GridGroup/" + pair.Value).GetComponent<UnityEngine.UI.Image> ().color = GM.COL_GRAY;
            }
        }
        
        // Leaving any tool resets capture state, so isTakeingThumb turns back off and CanEdit
        // works again unless tool 8 is picked.
        thumbcamera.SetActive(false);
        selectBox.SetActive(false);
        transform.Find("bottompanel/target").GetComponent<UnityEngine.UI.Image>().color = GM.COL_GRAY;
        isTakeingThumb = false;
        // COLOR and PEN make sure a part is focused; ERASER also hides the bottom panel and clears
        // the palette highlight; 8 enters capture mode and keeps tool2 highlighted.
        switch (selectedTool) {
            case COLOR:
                TurnOnDefaultPartEditor();
                break;
            case PEN:
                TurnOnDefaultPartEditor();
                break;
            case ERASER:
                TurnOnDefaultPartEditor();
                hidebottomPanel();
                removeSetSelectPartsBar();
                break;
            case 8:
                SetupCapture();
                hidebottomPanel();
                transform.Find("toppanel/toolList/GridGroup/tool2").GetComponent<UnityEngine.UI.Image>().color = GM.COL_BLUE;
                break;
            
        }
    }
    
    /// <summary>
    /// Capture mode: thumbcamera on, preview forced off then toggled on by SwitchPreviewState,
    /// which therefore always ends in preview, and cell borders off so the shot has none.
    /// </summary>
    void SetupCapture() {
        thumbcamera.SetActive(true);
        SetPreviewMode(false);
        isTakeingThumb = true;
        SwitchPreviewState();
        CloseCellBorder();
    }
    
    public void clickchangeCurrentParts(int id) {
        GC.playSE (38);
        changeCurrentParts (id);
    }
    
    /// <summary>
    /// Chooses a palette color and falls back to PEN when the current tool cannot use one.
    /// </summary>
    public void changeCurrentParts(int id) {
        // The id wraps into the color set: with 16 colors, id 18 gives part 2.
        selectedParts = id % voxelRendererPrefab.colorSet.Length;
        
        viewPartHelp();
        
        if (selectedTool != COLOR && selectedTool != PEN) {
            changeTool (PEN, false);
        }
        selectOff();
        
        setSelectPartsBar();
    }
    
    
    /// <summary>
    /// Hides the select marker on every palette button; each child must have a "select" child.
    /// </summary>
    void removeSetSelectPartsBar() {
        
        foreach(Transform child in transform.Find("toppanel/paletGroup/list/GridGroup").transform)
        {
            child.transform.Find("select").gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Highlights the palette button whose editPartsBtnAvatar.myid equals selectedParts and shows
    /// that color in SelectedPartColor; every child needs that component.
    /// </summary>
    void setSelectPartsBar() {
        
        removeSetSelectPartsBar();
        
        
        SelectedPartColor.color = voxelRendererPrefab.colorSet [selectedParts];
        foreach (Transform child in transform.Find("toppanel/paletGroup/list/GridGroup")) {
            
            editPartsBtnAvatar script = child.GetComponent<editPartsBtnAvatar> ();
            if (selectedParts == script.myid) {
                child.transform.Find("select").gameObject.SetActive(true);
            }
        }
        
        
    }
    
    /// <summary>
    /// Per frame: counts edit time, handles Escape, then sends two-finger input to pinch and pan
    /// and single-finger input to oneFingerFunc. Nothing runs while GM.windowLock is set or the
    /// screen is inactive.
    /// </summary>
    public override void Update(){
        
        // Counted before the lock and active checks, so time keeps adding while a window is open.
        editTime += Time.deltaTime;
        
        
        if (!GM.windowLock) {
            
            if (!active)
                return;

            
            // Escape is ignored while GC.dialogueON or GM.blackScreenON is set; with the share
            // panel open it closes that panel instead of asking to quit.
            if (!GC.dialogueON && !GM.blackScreenON && Input.GetKeyDown(KeyCode.Escape)) {
                if (!captureWindow) {
                    clickQuit();
                } else {
                    clickShareClose();
                }
                
            }
            
            // Two-finger mode, entered only when no object drag is active; zoomon is recomputed
            // each frame so panning resumes as soon as the distance stops changing.
            if (AppUtil.GetTouch (1) != TouchInfo.None && !nowDragMove) {
                
                
                zoomon = false;
                // Each finger's Began resets the pan anchor; the second one also records the
                // starting distance the pinch compares against.
                if (UnityEngine.Input.touches [0].phase == UnityEngine.TouchPhase.Began) {
                    tapStartPoint = UnityEngine.Input.touches [0].position;
                    cameraMoveInit(0);
                }
                if (UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Began) {
                    tapStartPoint2 = UnityEngine.Input.touches [1].position;
                    cameraMoveInit(0);
                    nowTwofinger = true;
                    originalFingerDistance = Vector3.Distance(UnityEngine.Input.touches [0].position, UnityEngine.Input.touches [1].position);
                }
                
                
                // Pinch: the change in finger distance beyond a 4 pixel dead zone is capped at 200
                // and scaled by -0.1, so spreading zooms in and pinching zooms out.
                if (UnityEngine.Input.touches [0].phase == UnityEngine.TouchPhase.Moved || 
                    UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Moved) {
                    fingerDiff = Vector3.Distance(UnityEngine.Input.touches [0].position, UnityEngine.Input.touches [1].position) - originalFingerDistance;
                    
                    
                    Debug.Log(fingerDiff);
                    
                    
                    // Spreading by 100 pixels gives -0.1 * (100 / 200) = -0.05, lowering
                    // cameraZoomPercent and shrinking the orthographic size.
                    if (fingerDiff > 4) {
                        zoomChange(-0.1f * ((fingerDiff > 200 ? 200 : fingerDiff) / 200));
                        zoomon = true;
                        cameraMoveInit(0); 
                    } else if (fingerDiff < -4) {
                        zoomChange(-0.1f * ((fingerDiff < -200 ? -200 : fingerDiff) / 200));
                        zoomon = true;
                        cameraMoveInit(0);
                    }
                    // The baseline moves to the current distance, so each frame applies only that
                    // frame's change.
                    originalFingerDistance = Vector3.Distance(UnityEngine.Input.touches [0].position, UnityEngine.Input.touches [1].position);
                }
                
                
                // Pans with the first finger only when this frame did not zoom.
                if (!zoomon) {
                    if (AppUtil.GetTouch (0) == TouchInfo.Moved) {
                        moveCamera (0);
                    }
                }
                
                // Both fingers lifting, or the second one alone, ends two-finger mode.
                if (UnityEngine.Input.touches [0].phase == UnityEngine.TouchPhase.Ended || UnityEngine.Input.touches [0].phase == UnityEngine.TouchPhase.Canceled) {
                    if (UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Ended || UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Canceled) {
                        cancelTwoFinger ();
                    }
                }
                if (UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Ended || UnityEngine.Input.touches [1].phase == UnityEngine.TouchPhase.Canceled) {
                    cancelTwoFinger ();
                }
            } else {
                
                
                // Single-finger editing waits until nowTwofinger has cleared; a lone release while
                // it is set clears it.
                if (AppUtil.GetTouch(0) != TouchInfo.None && !nowTwofinger) {
                    oneFingerFunc();
                    
                } else if (AppUtil.GetTouch(0) == TouchInfo.Ended || AppUtil.GetTouch(0) == TouchInfo.Canceled) {
                    if (nowTwofinger) {
                        cancelTwoFinger();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Pans with the second touch: Began sets the anchor and Moved drags the view from it.
    /// </summary>
    void InputMoveCamera() {
        switch (AppUtil.GetTouch(1)) {
            case TouchInfo.Began:
                cameraMoveInit(1);
                break;
            case TouchInfo.Moved:
                moveCamera(1);
                break;
        }
    }
    
    void cancelTwoFinger() {
        nowTwofinger = false;
    }
    
    /// <summary>
    /// Single-finger edit flow: Began arms a delayed tap; Moved applies color at once or queues pen
    /// and eraser cells; the end applies the queue, or a tap edit. Touches outside the edit band
    /// are ignored except for the end handling.
    /// </summary>
    void oneFingerFunc() {

        Vector3 touchPosition = AppUtil.GetTouchPosition(0);
        // The band excludes the toolbar areas, scaled from GM.ScreenHeight units to pixels; with
        // GM.ScreenHeight 1280 and GM.screenLong 1920, y must lie between 480 and 1414.5 when
        // GM.Landscape is 0.
        bool inEditArea = (GM.Landscape == 0
                && touchPosition.y > GM.screenLong * 320f / GM.ScreenHeight
                && touchPosition.y < GM.screenLong * (GM.ScreenHeight - 337f) / GM.ScreenHeight)
            || (GM.Landscape == 1
                && touchPosition.x < GM.screenLong - GM.screenLong * 260f / GM.ScreenWidth
                && touchPosition.y < GM.screenShort * (GM.ScreenHeight - 215f) / GM.ScreenHeight
                && touchPosition.y > GM.screenShort * 120f / GM.ScreenHeight);

        if (inEditArea) {
            switch (AppUtil.GetTouch(0)) {
                // A new touch resets stroke state, checks whether it starts on a voxel, which also
                // locks camera rotation, clears the queue and starts the tap delay.
                case TouchInfo.Began:
                    startPoint = AppUtil.GetTouchPosition(0);
                    moved = false;
                    oneFinger = false;
                    tapCanceled = false;
                    MarkIsTouchCell();
                    list_marktodo.Clear();
                    singleTapDelay();
                    break;
                // Moved does nothing until the delay has armed oneFinger and the finger has passed
                // the move threshold.
                case TouchInfo.Moved:
                    if (!oneFinger) break;
                    endPoint = AppUtil.GetTouchPosition(0);
                    moveCheck();
                    if (!moved) break;
                    // COLOR recolors along the drag, while PEN and ERASER only mark cells; those
                    // are applied on release.
                    switch (selectedTool) {
                        case COLOR:
                            ChangeColorVoxelCube();                                
                            break;
                        case PEN:
                        case ERASER:
                            MarkToDoCells();                               
                            break;
                    }
                    break;
                case TouchInfo.Ended:
                case TouchInfo.Canceled:
                    // A color drag that never changed a cell gives back the undo step moveCheck
                    // saved for it.
                    if (moved && selectedTool == COLOR && !changedColorWhileMove) {
                        RewindUndoStep();
                    }
                    // Ending a touch inside the band unlocks camera rotation again.
                    cameraRotator.SetRotatePermition(true);
                    break;
            }
        }

        // Runs for any ending touch, inside the band or not, as long as the tap was armed.
        if (AppUtil.GetTouch(0) == TouchInfo.Ended || AppUtil.GetTouch(0) == TouchInfo.Canceled) {
            if (oneFinger) {
                ProcessVoxelTodoList();
                // A stationary tap that began on a voxel saves undo and runs the tool's
                // single-cell edit.
                if (!moved && isTouchOnCells) {
                    SaveUndo();
                    SelectedToolAction();
                }
            }
            // Stops a tap delay still waiting from arming oneFinger after release.
            tapCanceled = true;
        }
    }
    
    
    /// <summary>
    /// Edits need a touch that began on a voxel and no capture in progress.
    /// </summary>
    bool CanEdit() {
        return !isTakeingThumb && isTouchOnCells;
    }
    
    
    /// <summary>
    /// Used by the sliders so dragging one neither becomes a voxel edit nor rotates the camera.
    /// </summary>
    public void CancelTap() {
        tapCanceled = true;
        cameraRotator.SetRotatePermition(false);
    }
    
    
    /// <summary>
    /// Arms oneFinger after about 0.07 seconds, or at once when editMode equals COLOR, unless the
    /// touch ended or a second finger arrived in the meantime.
    /// </summary>
    IEnumerator singleTapDelayDone() {
        
        if (editMode == COLOR) {
            yield return new WaitForSeconds(0.0001f);
        } else {
            yield return new WaitForSeconds(0.07f);
        }
        
        if (!tapCanceled && !nowTwofinger) {
            oneFinger = true;
            nowDragMove = false;
        }
    }
    
    /// <summary>
    /// When editMode equals COLOR and the touch hits the ground plane, it shows help text 347 and
    /// clears the selection.
    /// </summary>
    void penDone() {
        
        if (editMode == COLOR) {
            if (checkGrid().z != -999) {
                setHelpText(347);
                selectOff();
            }
        }
    }
    
    void eraseDone() {
        switch (editMode) {
        }
    }
    
    /// <summary>
    /// Marks the map modified, stores the touched cell as the selected event's target when the
    /// ground plane is hit, and switches through changeTool(7).
    /// </summary>
    void targetDone() {
        
        changeThisMap();
        
        if (checkGrid().z != -999) {
            
            nowSelectedEvent.targetx = px;
            nowSelectedEvent.targety = py;
        } else {
            
            DrawTarget(true);
        }
        
        changeTool(7);
    }
    
    
    /// <summary>
    /// Starts the tap delay; the stored handle is replaced each time, so only the newest coroutine
    /// is tracked.
    /// </summary>
    public void singleTapDelay() {
        if (tapCoroutine != null) {
            tapCoroutine = null;
        }
        tapCoroutine = StartCoroutine(singleTapDelayDone());
    }
    
    /// <summary>
    /// The trace from the touch decides isTouchOnCells, and rotation is allowed only when the touch
    /// missed every voxel, so drawing never turns the camera.
    /// </summary>
    void MarkIsTouchCell() {
        var hit = cameraRotator.LineTrace(AppUtil.GetTouchPosition(0));
        isTouchOnCells = hit.collider != null;
        cameraRotator.SetRotatePermition(!isTouchOnCells);
    }
    
    
    public void clickHideButton() {
        GC.playSE(70);
        changeHideMode(!hideMode);
    }
    
    /// <summary>
    /// Hide mode puts Seethrough on a transparent legacy shader and fades all three materials to 25
    /// percent alpha; turning it off restores the opaque diffuse shader and full alpha.
    /// </summary>
    void changeHideMode(bool mode) {
        hideMode = mode;
        if (hideMode == true) {
            Seethrough.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
            Seethrough.color = new Color(1, 1, 1, 0.25f);
            Seethrough2.color = new Color(1, 1, 1, 0.25f);
            Seethrough3.color = new Color(1, 1, 1, 0.25f);
            ImgResetViewAngle.color = GM.COL_GRAY;
        } else {
            Seethrough.shader = Shader.Find("Legacy Shaders/Diffuse");
            Seethrough.color = new Color(1, 1, 1, 1);
            Seethrough2.color = new Color(1, 1, 1, 1);
            Seethrough3.color = new Color(1, 1, 1, 1);
            ImgResetViewAngle.color = GM.COL_YELLOW;
        }
    }
    
    /// <summary>
    /// Resets camera rotation only; pan and zoom stay as they are.
    /// </summary>
    public void clickCameraView(){
        setHelpText ("重置镜头");
        GC.playSE (70);
        cameraRotator.Reset();
    }
    
	
    /// <summary>
    /// Stores the touch projected to world space at depth 10 as the pan anchor.
    /// </summary>
    private void cameraMoveInit(int pointer) {
        tapStartPoint = mapCamera.ScreenToWorldPoint (new Vector3 (AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y, 10));
    }
    
    /// <summary>
    /// Pans by the world-space distance between the anchor and the current touch, with each axis
    /// clamped to the rotator's movable box; the anchor then moves to the current touch so each
    /// frame adds only its own step.
    /// </summary>
    private void moveCamera(int pointer) {
        Vector3 target = mapCameraTarget.transform.localPosition + tapStartPoint - mapCamera.ScreenToWorldPoint(new Vector3 (AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y,10));
        
        if (target.x < cameraRotator.MovableMin.x) { target.x = cameraRotator.MovableMin.x; }
        if (target.x > cameraRotator.MovableMax.x) { target.x = cameraRotator.MovableMax.x; }
        
        if (target.y < cameraRotator.MovableMin.y) { target.y = cameraRotator.MovableMin.y; }
        if (target.y > cameraRotator.MovableMax.y) { target.y = cameraRotator.MovableMax.y; }
        
        if (target.z < cameraRotator.MovableMin.z) { target.z = cameraRotator.MovableMin.z; }
        if (target.z > cameraRotator.MovableMax.z) { target.z = cameraRotator.MovableMax.z; }
        
        mapCameraTarget.transform.localPosition = target;
        tapStartPoint = mapCamera.ScreenToWorldPoint (new Vector3 (AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y, 10));
    }

    
    /// <summary>
    /// Adds p to the zoom percent, clamps it to 0..1 and applies it.
    /// </summary>
    public void zoomChange(float p) {
        
        cameraZoomPercent += p;
        cameraZoomPercent = cameraZoomPercent <= 0 ? 0 : cameraZoomPercent;
        cameraZoomPercent = cameraZoomPercent >= 1 ? 1 : cameraZoomPercent;
        zoomChange();
    }
    
    public void zoomChange() {
        
        // Orthographic size runs from 3 at percent 0 to 53 at percent 1; the default 0.18 gives
        // 12.
        mapCamera.orthographicSize = 50f * cameraZoomPercent + 3f;
        cameraZoomTemp = cameraZoomPercent;
    }
    
    /// <summary>
    /// Starts a one-finger zoom drag from the current touch position.
    /// </summary>
    public void dragZoomInit() {
        tapStartPoint = AppUtil.GetTouchPosition(0);
    }
    
    /// <summary>
    /// Vertical drag zoom: moving up 50 pixels gives -0.2 * 0.25 = -0.05, zooming in, while a
    /// downward move is capped at 200 pixels, so at most +0.2 per frame.
    /// </summary>
    public void dragZoom() {
        float diff = AppUtil.GetTouchPosition(0).y - tapStartPoint.y;
        tapStartPoint = AppUtil.GetTouchPosition(0);
        
        // Only the downward direction is capped; a large upward move can exceed 0.2, and
        // zoomChange then clamps the percent.
        zoomChange(-0.2f * ((diff < -200 ? -200 : diff) / 200));
    }
    
    
    /// <summary>
    /// Hides the bottom panel and select tabs when the palette selection changes.
    /// </summary>
    public void viewPartHelp() {
        hidebottomPanel();
        switch (editMode) {
        }
    }
    
    /// <summary>
    /// Fills the bottom panel for nowSelectedEvent from its mapparts flags, or hides it when
    /// nothing is selected. Options are laid out left to right in the order target, link, content,
    /// message2, message, init.
    /// </summary>
    public void viewBottomPanelEventSelect() {
        
        if(nowSelectedEvent != null) {
            parts pts = mapParts.getPartsByID(nowSelectedEvent.id);

            
            transform.Find("bottompanel/modify/").gameObject.SetActive(true);
            
            transform.Find("bottompanel/titleTx").gameObject.SetActive(true);
            transform.Find("bottompanel/descTx").gameObject.SetActive(true);
            
            // Parts whose originalID is 49 or 1 get no delete button.
            if (mapParts.getPartsByID(nowSelectedEvent.id).originalID == 49 || mapParts.getPartsByID(nowSelectedEvent.id).originalID == 1) {
                showBottomTool("delete", false);
            } else {
                showBottomTool("delete", true);
            }
            
            // Counts the options shown so far; setOptionPosition uses it as the slot index.
            int nextPositionCount = 0;
            
            if (pts.target == 1) {
                nextPositionCount = setOptionPosition("target", nextPositionCount);
                showBottomTool("target", true);
            } else {
                showBottomTool("target", false);
            }
            
            if (pts.link) {
                nextPositionCount = setOptionPosition("link", nextPositionCount);
                showBottomTool("link", true);
                if (pts.energy) {
                    transform.Find("bottompanel/link/Image").gameObject.SetActive(false);
                    transform.Find("bottompanel/link/Image2").gameObject.SetActive(true);
                } else {
                    transform.Find("bottompanel/link/Image").gameObject.SetActive(true);
                    transform.Find("bottompanel/link/Image2").gameObject.SetActive(false);
                }
            } else {
                showBottomTool("link", false);
            }
            
            if (pts.content) {
                nextPositionCount = setOptionPosition("content", nextPositionCount);
                showBottomTool("content", true);
                changeContentImage();
            } else {
                showBottomTool("content", false);
            }
            transform.Find ("bottompanel/message/link").gameObject.SetActive (false);
            transform.Find ("bottompanel/message2/link").gameObject.SetActive (false);
            // For part 1065 the link marker sits on message2 when message2 has text, otherwise on
            // message.
            if (pts.id == 1065) {
                
                if (nowSelectedEvent.message2 != string.Empty) {
                    transform.Find ("bottompanel/message2/link").gameObject.SetActive (true);
                } else {
                    transform.Find ("bottompanel/message2/link").gameObject.SetActive (false);
                }
                nextPositionCount = setOptionPosition("message2", nextPositionCount);
                showBottomTool("message2", true);
            } else {
                showBottomTool("message2", false);
            }
            if (pts.message) {
                nextPositionCount = setOptionPosition("message", nextPositionCount);
                showBottomTool("message", true);
                if (pts.id == 1065) {
                    if (nowSelectedEvent.message2 == string.Empty) {
                        transform.Find ("bottompanel/message/link").gameObject.SetActive (true);
                    }
                }
            } else {
                showBottomTool("message", false);
            }
            
            transform.Find("bottompanel/messageE").gameObject.SetActive (false);
            
            if (pts.initpos == 1) {
                nextPositionCount = setOptionPosition("init", nextPositionCount);
                changeButton(nowSelectedEvent.initposition);
                showBottomTool("init", true);
            } else {
                showBottomTool("init", false);
            }
            
            
            // The recolor button appears only for parts with more than one color.
            if (pts.color > 1) {
                transform.Find("bottompanel/modify/change").gameObject.SetActive(true);
            } else {
                transform.Find("bottompanel/modify/change").gameObject.SetActive(false);
            }
            transform.Find("bottompanel/titleTx").GetComponent<UnityEngine.UI.Text>().text = pts.getTitle();
            transform.Find("bottompanel/descTx").GetComponent<UnityEngine.UI.Text>().text = pts.getDescription();
            // Sprites are looked up as partsSprite/p{id}_{color}; a missing resource gives a null
            // sprite.
            transform.Find("bottompanel/modify/image").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("partsSprite/p" + pts.id.ToString() + "_" + nowSelectedEvent.color.ToString(), typeof(Sprite)) as Sprite;
            
        } else {
            
            hidebottomPanel();
            
        }
    }
    
    void showBottomTool(string tool, bool sw) {
        transform.Find("bottompanel/" + tool).gameObject.SetActive(sw);
    }
    
    /// <summary>
    /// Hides every bottom-panel option, the select tabs and the modify area;
    /// viewBottomPanelEventSelect turns the needed ones back on.
    /// </summary>
    public void hidebottomPanel() {
        
        hideSelectLayer();
        
        transform.Find("bottompanel/modify/").gameObject.SetActive(false);
        
        transform.Find("bottompanel/delete").gameObject.SetActive(false);
        transform.Find("bottompanel/link").gameObject.SetActive(false);
        transform.Find("bottompanel/titleTx").gameObject.SetActive(false);
        transform.Find("bottompanel/descTx").gameObject.SetActive(false);
        transform.Find ("bottompanel/content").gameObject.SetActive (false);
        transform.Find ("bottompanel/init").gameObject.SetActive (false);
        
        transform.Find("bottompanel/target").gameObject.SetActive(false);
        
        transform.Find ("bottompanel/message").gameObject.SetActive (false);
        transform.Find ("bottompanel/messageE").gameObject.SetActive (false);
        transform.Find ("bottompanel/message2").gameObject.SetActive (false);
        
    }
    /// <summary>
    /// Shows an option and, when GM.Landscape is 0, places it in slot count: slots 0, 1 and 2 sit
    /// at x -191, -296 and -401. It returns the next slot.
    /// </summary>
    private int setOptionPosition(string s, int count) {
        transform.Find("bottompanel/" + s).gameObject.SetActive(true);
        if (GM.Landscape == 0) {
            transform.Find("bottompanel/" + s).GetComponent<RectTransform>().anchoredPosition = new Vector2(-191 - count * 105, 80);
        }
        return count + 1;
    }
    
    /// <summary>
    /// Cycles content through 0 to 5 and wraps: 5 becomes 0.
    /// </summary>
    public void clickContent() {
        GC.playSE (70);
        changeThisMap();
        nowSelectedEvent.content = nowSelectedEvent.content+1 > 5 ? 0 : nowSelectedEvent.content+1;
        changeContentImage();
    }
    /// <summary>
    /// Content 0 shows text with no image; values 1 to 5 map to fixed part sprites; any other value
    /// leaves pts at 0 and loads p0_0.
    /// </summary>
    private void changeContentImage() {
        int pts = 0;
        transform.Find("bottompanel/content/Text").GetComponent<UnityEngine.UI.Text>().text = "";
        switch (nowSelectedEvent.content) {
            case 0:
                transform.Find("bottompanel/content/image").GetComponent<UnityEngine.UI.Image>().sprite = null;
                transform.Find("bottompanel/content/Text").GetComponent<UnityEngine.UI.Text>().text = GM.Message(632);
                return;
            case 1:
                pts = 1007;
                break;
            case 2:
                pts = 1008;
                break;
            case 3:
                pts = 1011;
                break;
            case 4:
                pts = 1009;
                break;
            case 5:
                pts = 1006;
                break;
        }
        
		transform.Find("bottompanel/content/image").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("partsSprite/p" + pts.ToString() + "_0", typeof(Sprite)) as Sprite;
        
    }
    /// <summary>
    /// Marks the map modified and opens the color window on the selected event; changeColorDone
    /// receives the result.
    /// </summary>
    public void changeColor() {
        changeThisMap();
        partsColorWindow.showStartAvatar(nowSelectedEvent);
    }
    
    /// <summary>
    /// Acts only on a real color change: refreshes the panel and outline, and for part 1066 plays
    /// the KSOUNDS entry indexed by the new color.
    /// </summary>
    public void changeColorDone(int nowColor) {
        if (nowColor != nowSelectedEvent.color) {
            nowSelectedEvent.color = nowColor;
            viewBottomPanelEventSelect();
            setOutLine(nowSelectedEvent);
            
            if (mapParts.getPartsByID(nowSelectedEvent.id).id == 1066) {
                mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[nowSelectedEvent.color]);
            }
        }
    }
    
    
    /// <summary>
    /// Sets the selected event's initposition flag, flips the on and off images, and redraws the
    /// event's object at its cell to match.
    /// </summary>
    public void clickInitPos(bool onoff) {
        GC.playSE(70);
        
        changeThisMap();
        
        nowSelectedEvent.initposition = onoff;
        
        changeButton(onoff);
        
        setInitPosition(nowSelectedEvent.x,nowSelectedEvent.y);
    }
    
    public void changeButton(bool onoff) {
        if (onoff) {
            transform.Find("bottompanel/init/0").gameObject.SetActive(false);
            transform.Find("bottompanel/init/1").gameObject.SetActive(true);
        } else {
            transform.Find("bottompanel/init/0").gameObject.SetActive(true);
            transform.Find("bottompanel/init/1").gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Converts grid to world: cell (2, 3) becomes x 3.2, z -4.8, matching the 1.6 cell size used
    /// by checkGrid.
    /// </summary>
    public void setInitPosition (int x, int y) {
        setInitPosition(x * 1.6f, y * -1.6f);
    }
    
    
    /// <summary>
    /// Places the event object eventLayer/e{mapid}_{id} at (x, 0, y) and shows its initposition
    /// state in a way that depends on the part id. Branch order matters: 1004 with color 5 or more
    /// is caught before the general 1004 branch.
    /// </summary>
    public void setInitPosition (float x, float y) {
        
        if (nowSelectedEvent.id == 1022) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/candle/on").gameObject.SetActive(nowSelectedEvent.initposition);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
        } 
        else if (nowSelectedEvent.id == 1004 && nowSelectedEvent.color >= 5 || nowSelectedEvent.id == 1075) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            StartCoroutine(make2Door("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/", nowSelectedEvent.initposition));
        } 
        else if (nowSelectedEvent.id == 1029) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e").transform.rotation = Quaternion.Euler(0, nowSelectedEvent.initposition ? 180 : 0, 0);
        }
        else if (nowSelectedEvent.id == 1016) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/needle").transform.localPosition = new Vector3(0, (nowSelectedEvent.initposition ? 0 : 1) * 1f, 0);
        }
        else if (nowSelectedEvent.id == 1070) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/led").gameObject.SetActive(nowSelectedEvent.initposition);
        }
        
        else if (nowSelectedEvent.id == 1004 || nowSelectedEvent.id == 1019 || nowSelectedEvent.id == 1017 || nowSelectedEvent.id == 1018) {
            float height_adjust = 0.0f;
            if (nowSelectedEvent.id == 1004) {
                height_adjust = -1.6f;
            } else if (nowSelectedEvent.id == 1019 || nowSelectedEvent.id == 1017) {
                height_adjust = -0.8f;
            } else if (nowSelectedEvent.id == 1018) {
                height_adjust = -0.2f;
            }
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, (nowSelectedEvent.initposition ? 1 : 0) * height_adjust, y);
        }
        
        else if (nowSelectedEvent.id == 1074) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            StartCoroutine(downBridge("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/", nowSelectedEvent.initposition));
        }
        
        
        else if (nowSelectedEvent.id == 1077) {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/fire").gameObject.SetActive(nowSelectedEvent.initposition);
        }
        
        else {
            
            // Other parts just move; those with originalID 2 gain a "circle" child under cb when
            // initposition is on and lose it when off. The null checks keep repeated calls from
            // adding a second one.
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            
            if (nowSelectedEvent.originalID == 2) {
                if (nowSelectedEvent.initposition) {
                    if (mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle") == null) {
                        GameObject p = (GameObject)Instantiate(Resources.Load("monsters/circle"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
                        p.transform.SetParent(mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb").transform);
                        p.transform.localPosition = new Vector3(0, 0, 0);
                        p.transform.rotation = Quaternion.Euler(90, 45, 0);
                        p.name = "circle";
                    }
                } else {
                    if (mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle") != null) {
                        Destroy(mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle").gameObject);
                    }
                }
            }
        }
    }
    
    
    /// <summary>
    /// After a 0.01 second wait, sets the open flag on both door animators; it does nothing if
    /// door1 is missing.
    /// </summary>
    IEnumerator make2Door(string es, bool initpos) {
        yield return new WaitForSeconds(0.01f);
        if (mapEdit.transform.Find(es +"door1") != null) {
            mapEdit.transform.Find(es +"door1").GetComponent<Animator>().SetBool("open",initpos); 
            mapEdit.transform.Find(es +"door2").GetComponent<Animator>().SetBool("open",initpos);
        }
    }
    /// <summary>
    /// After a 0.01 second wait, tweens the bridge's x rotation to 90 when initposition is on or
    /// back to 0 when off, over 0.3 seconds.
    /// </summary>
    IEnumerator downBridge(string es, bool initpos) {
        yield return new WaitForSeconds(0.01f);
        if (mapEdit.transform.Find(es +"bridge") != null) {
            if (initpos) {
                LeanTween.rotateX(mapEdit.transform.Find(es +"bridge").gameObject, 90, 0.3f);
            } else {
                LeanTween.rotateX(mapEdit.transform.Find(es +"bridge").gameObject, 0, 0.3f);
            }
        }
    }
    
    
    /// <summary>
    /// Raycasts the touch against the worldPlane layer and snaps the hit to the 1.6 cell grid, also
    /// setting px and py; a miss returns the -999 sentinel callers test on z.
    /// </summary>
    Vector3 checkGrid() {
        Ray ray = mapCamera.ScreenPointToRay(AppUtil.GetTouchPosition(0));
        RaycastHit hit;
        int mask = 1 << LayerMask.NameToLayer("worldPlane");
        if (Physics.Raycast(ray, out hit,float.PositiveInfinity, mask)) {
            Vector3 pos = hit.point;
            // Adding half a cell then truncating rounds to the nearest cell: x 2.5 gives (3.3 /
            // 1.6) = 2.06, so 2, then 3.2; z -2.5 snaps to -3.2 the same way.
            pos.x = (int)((pos.x + 0.8f) / 1.6f) * 1.6f;
            pos.z = (int)((pos.z - 0.8f) / 1.6f) * 1.6f;
            // The small 0.08 nudge keeps float error in 3.2 / 1.6 from truncating a cell down: 3.2
            // gives px 2, and z -3.2 gives py 2.
            px = (int)((pos.x + 0.08f) / 1.6f);
            py = (int)((pos.z - 0.08f) / 1.6f) * -1;
            return pos;
        }
        return new Vector3(-999, -999, -999);
    }
    
    /// <summary>
    /// Like checkGrid, but snaps the local position of the hit object on the given layer; a
    /// collider named "wall" stands for its parent.
    /// </summary>
    Vector3 checkObj(string layername) {
        Ray ray = mapCamera.ScreenPointToRay(AppUtil.GetTouchPosition(0));
        int mask = 1 << LayerMask.NameToLayer(layername);
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, mask)) {
            GameObject moveobj = hit.collider.gameObject;
            if (hit.collider.gameObject.name == "wall") {
                moveobj = hit.collider.gameObject.transform.parent.gameObject;
            }
            Vector3 pos = moveobj.transform.localPosition;
            pos.x = (int)((pos.x + 0.8f) / 1.6f) * 1.6f;
            pos.z = (int)((pos.z - 0.8f) / 1.6f) * 1.6f;
            px = (int)((pos.x + 0.08f) / 1.6f);
            py = (int)((pos.z - 0.08f) / 1.6f) * -1;
            
            return pos;
        }
        return new Vector3(-999, -999, -999);
    }
    
    void allResetTarget()
    {
        
    }
    
    
    /// <summary>
    /// Follows linkTarget from linkTargetEvent and returns false if the chain reaches
    /// nowSelectedEvent, true once it ends at null.
    /// </summary>
    bool checkLoopLink(localEvent linkTargetEvent, localEvent nowSelectedEvent) {
        if (linkTargetEvent.linkTarget == null) {
            return true;
        } else {
            if (linkTargetEvent.linkTarget == nowSelectedEvent) {
                return false;
            } else {
                return checkLoopLink(linkTargetEvent.linkTarget, nowSelectedEvent);
            }
        }
    }
    
    /// <summary>
    /// checkObj runs first and short-circuits checkGrid when it hits, so px and py come from the
    /// object then; a hit outside the avatar's x and y size does nothing, and a miss clears the
    /// selection.
    /// </summary>
    void selectObject() {
        if (checkObj("eventLayer").z != -999 || checkGrid().z != -999) {
            if (px >= 0 && px < avatar.xsize && py >= 0 && py < avatar.ysize) {
                DrawTarget(false);
            }
        } else {
            
            selectOff();
        }
    }
    
    /// <summary>
    /// Picks between stacked events in nowSelectedEventMulti using selectBottom. Afterwards the
    /// chosen event sits at index 0 when selectBottom is false and at index 1 when true, so
    /// showSelectLayer always shows the other one's sprite.
    /// </summary>
    void selectObj() {
        
        localEvent tempNowSelectEvent = nowSelectedEvent;
        
        if (nowSelectedEventMulti.Count == 1) {
            nowSelectedEvent = nowSelectedEventMulti[0];
            selectBottom = false;
            hideSelectLayer();
        } else {
            // Top choice: entry 0 is kept if it is flagged 2 in dualput or raftput, otherwise
            // entry 1 is taken and swapped to the front.
            if (selectBottom == false) {
                if (nowSelectedEventMulti[0].dualput == 2
                    || nowSelectedEventMulti[0].raftput == 2) {
                    nowSelectedEvent = nowSelectedEventMulti[0];
                } else {
                    nowSelectedEvent = nowSelectedEventMulti[1];
                    localEvent temp = nowSelectedEventMulti[0];
                    nowSelectedEventMulti[0] = nowSelectedEventMulti[1];
                    nowSelectedEventMulti[1] = temp;
                }
            } else {
                // Bottom choice: entry 0 is taken and moved to the back if it is flagged 1,
                // otherwise entry 1, already at the back, is taken.
                if (nowSelectedEventMulti[0].dualput == 1
                    || nowSelectedEventMulti[0].raftput == 1) {
                    nowSelectedEvent = nowSelectedEventMulti[0];
                    localEvent temp = nowSelectedEventMulti[0];
                    nowSelectedEventMulti[0] = nowSelectedEventMulti[1];
                    nowSelectedEventMulti[1] = temp;
                } else {
                    nowSelectedEvent = nowSelectedEventMulti[1];
                }
            }
            showSelectLayer();
        }
        
        // Only the previously selected event loses its outline; reselecting the same one keeps it.
        if (tempNowSelectEvent != nowSelectedEvent) {removeOutLine(tempNowSelectEvent);}
        
        
        selectSet();
        // Remembers the start cell so moveDone can tell whether the event really moved.
        selectObjFirst.x = nowSelectedEvent.x;
        selectObjFirst.y = nowSelectedEvent.y;
        
        DrawTarget (true);
        
        // Part 1066 plays the KSOUNDS entry indexed by its color when selected.
        if (mapParts.getPartsByID(nowSelectedEvent.id).id == 1066) {
            mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[nowSelectedEvent.color]);
        }
    }
    
    /// <summary>
    /// Shows the tab for the unselected stacked event: the bottom-panel tab with entry 1 when the
    /// top is chosen, or the top tab with entry 0 when the bottom is.
    /// </summary>
    void showSelectLayer() {
        if (selectBottom == false) {
            transform.Find("tab").gameObject.SetActive(false);
            transform.Find("bottompanel/tab").gameObject.SetActive(true);
            transform.Find("bottompanel/tab/Image").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("partsSprite/p" + nowSelectedEventMulti[1].id.ToString() + "_" + nowSelectedEventMulti[1].color.ToString(), typeof(Sprite)) as Sprite;
        } else {
            transform.Find("bottompanel/tab").gameObject.SetActive(false);
            transform.Find("tab").gameObject.SetActive(true);
            transform.Find("tab/Image").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("partsSprite/p" + nowSelectedEventMulti[0].id.ToString() + "_" + nowSelectedEventMulti[0].color.ToString(), typeof(Sprite)) as Sprite;
        }
    }
    void hideSelectLayer() {
        transform.Find("tab").gameObject.SetActive(false);
        transform.Find("bottompanel/tab").gameObject.SetActive(false);
    }
    /// <summary>
    /// Switching tab re-runs selection with the chosen layer.
    /// </summary>
    public void clickTab(bool tab) {
        GC.playSE(70);
        selectBottom = tab;
        selectObj();
    }
    
    
    /// <summary>
    /// Clears every trace of a selection: layer choice, select box, outlines, the last and current
    /// events, and the bottom panel.
    /// </summary>
    void selectOff() {
        
        selectBottom = false;
        allResetTarget();
        hideSelectBox();
        removeOutLine(nowSelectedEvent);
        lastSelectEvent = null;
        nowSelectedEvent = null;
        hidebottomPanel();
    }
    
    
    /// <summary>
    /// Shows the panel, places the select box on the event's cell and records dragToXY from px and
    /// py, so they must describe the event's cell at this point.
    /// </summary>
    void selectSet() {
        if (nowSelectedEvent != null) {
            viewBottomPanelEventSelect();
            
            selectBox.SetActive(true);
            selectBox.transform.localPosition = new Vector3(nowSelectedEvent.x * 1.6f, 0, nowSelectedEvent.y * -1.6f);
            // With xsize 10, cell (3, 2) gives 3 + 2 * 10 = 23.
            dragToXY = px + py * avatar.xsize;
            
            setOutLine(nowSelectedEvent);
        }
    }
    
    /// <summary>
    /// Outlines mesh children up to three levels below the event object; deeper descendants are
    /// left out. The lookup expects the object to exist.
    /// </summary>
    void setOutLine(localEvent obj) {
        foreach (Transform child in mapEdit.transform.Find("eventLayer/e" + obj.mapid + "_" + obj.id).gameObject.transform) {
            setOutLineChild(child.gameObject);
            foreach (Transform child2 in child) {
                setOutLineChild(child2.gameObject);
                foreach(Transform child3 in child2) {
                    setOutLineChild(child3.gameObject);
                }
            }
        }
    }
    
    /// <summary>
    /// Adds a yellow Outline of width 3 only to objects with a MeshRenderer and no Outline yet, so
    /// repeated calls add no duplicates.
    /// </summary>
    void setOutLineChild(GameObject obj) {
        if (obj.GetComponent<MeshRenderer>() != null && obj.GetComponent<Outline>() == null) {
            obj.AddComponent<Outline>();
            obj.GetComponent<Outline>().OutlineColor = new Color(1, 1, 0);
            obj.GetComponent<Outline>().OutlineWidth = 3;
        }
    }
    /// <summary>
    /// Accepts null and a missing object; it walks the same three levels as setOutLine.
    /// </summary>
    void removeOutLine(localEvent obj) {
        if (obj != null) {
            if (mapEdit.transform.Find("eventLayer/e" + obj.mapid + "_" + obj.id) != null) {
                
                foreach (Transform child in mapEdit.transform.Find("eventLayer/e" + obj.mapid + "_" + obj.id)
                                         .transform) {
                    removeOutLineChild(child.gameObject);
                    foreach (Transform child2 in child) {
                        removeOutLineChild(child2.gameObject);
                        foreach (Transform child3 in child2) {
                            removeOutLineChild(child3.gameObject);
                        }
                    }
                }
            }
        }
    }
    void removeOutLineChild(GameObject obj) {
        
        if (obj.GetComponent<Outline>() != null) {
            Destroy(obj.GetComponent<Outline>());
        }
    }
    
    
    /// <summary>
    /// Clears outlines on both the current and last events before hiding the box.
    /// </summary>
    void hideSelectBox() {
        removeOutLine(nowSelectedEvent);
        removeOutLine(lastSelectEvent);
        selectBox.SetActive(false);
    }
    /// <summary>
    /// Follows linkTarget to the last event in the chain and returns it; an event with no target
    /// returns itself.
    /// </summary>
    localEvent getLastTarget(localEvent le) {
        if (le.linkTarget != null) {
            return getLastTarget(le.linkTarget);
        } else {
            return le;
        }
    }
    
    
    /// <summary>
    /// Angle from A to B in degrees within 0..360: B directly below A gives atan2 of -pi/2, plus
    /// 2pi, which is 270.
    /// </summary>
    float point2angle(Vector2 A, Vector2 B) {
        float angle = Mathf.Atan2(B.y - A.y, B.x - A.x);
        if (angle < 0) {
            angle += 2 * Mathf.PI;
        }
        return (angle / 2 / Mathf.PI) * 360;
    }
    
    /// <summary>
    /// Forwards to the cell overload only when an event is selected, since that overload reads
    /// nowSelectedEvent directly.
    /// </summary>
    void DrawTarget(bool viewon) {
        
        if (nowSelectedEvent != null) {
            DrawTarget(nowSelectedEvent.x, nowSelectedEvent.y, viewon);
        }
    }
    
    void DrawTarget(int x, int y, bool viewon) {
		
        if (nowSelectedEvent.targetx >= 0) {
            if (nowSelectedEvent.targetx == 99999) {
                
                allResetTarget();
            }
        }
    }
    
    /// <summary>
    /// Marks the touch as moved once it travels more than 0.078 inches; while not yet moved, the
    /// color tool saves undo and resets changedColorWhileMove each frame.
    /// </summary>
    public void moveCheck() {
        if (!moved) {
            // Distance is divided by Screen.dpi to get inches, so at 326 dpi the threshold is
            // about 25 pixels.
            if (Vector3.Distance(startPoint, endPoint) / Screen.dpi > 0.078f) {
                moved = true;
            }

            
            if (selectedTool == COLOR) {
                SaveUndo();
                changedColorWhileMove = false;
            }
        }
    }
    /// <summary>
    /// Commits an object drag: decodes dragToXY into the event's cell, marks the map modified when
    /// it changed, re-places the object and renames it to match.
    /// </summary>
    public void moveDone() {
        nowDragMove = false;
        
        if (nowSelectedEvent != null) {
            // dragToXY 23 with xsize 10 gives x 3 and y 2.
            nowSelectedEvent.x = dragToXY % avatar.xsize;
            nowSelectedEvent.y = dragToXY / avatar.xsize;
            if (selectObjFirst.x != nowSelectedEvent.x || selectObjFirst.y != nowSelectedEvent.y && moved) {
                GC.playSE (68);
                changeThisMap();
                
                Debug.Log ("changeThisMap");
                lastSelectEvent = null;
                // Sets selectBottom from dualput so the moved event stays the chosen layer of its
                // stack.
                switch (nowSelectedEvent.dualput) {
                    case 1:
                        selectBottom = true;
                        break;
                    case 2:
                        selectBottom = false;
                        break;
                }
            }
            lastSelectEvent = nowSelectedEvent;
            setInitPosition(nowSelectedEvent.x, nowSelectedEvent.y);
            // The rename has to run before mapid is updated, because Find still needs the old
            // mapid in the object's name.
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).gameObject.name = "e" + dragToXY + "_" + nowSelectedEvent.id;
            nowSelectedEvent.mapid = dragToXY;
            selectBox.transform.localPosition = new Vector3(nowSelectedEvent.x * 1.6f, 0, nowSelectedEvent.y * -1.6f);
        } else {
            moveCancel();
        }
    }
    /// <summary>
    /// Returns the object and select box to the event's stored cell.
    /// </summary>
    public void moveCancel() {
        if (nowSelectedEvent != null) {
            setInitPosition(nowSelectedEvent.x, nowSelectedEvent.y);
            selectBox.transform.localPosition = new Vector3(nowSelectedEvent.x * 1.6f, 0, nowSelectedEvent.y * -1.6f);
        }
    }
    
    /// <summary>
    /// Turns the event object around y by 90 degrees per rotation step: rotation 3 gives 270.
    /// </summary>
    void changeRotation() {
        mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.rotation = Quaternion.Euler (0, 90*nowSelectedEvent.rotation, 0);
    }
    
    
    public void clickDelete() {
        GC.playSE(70);
        
        mainController.mainDialog.view(delegate (bool success) {
        }, GM.Message(296));
    }
    
    
    /// <summary>
    /// Snapshots the voxels for undo, marks the avatar modified and turns the undo image blue.
    /// </summary>
    void SaveUndo() {
        voxelEditor.SaveUndo();
        lastModify = true;
        transform.Find("toppanel/toolList/GridGroup/undo").GetComponent<UnityEngine.UI.Image>().color = GM.COL_BLUE;
    }
    
    /// <summary>
    /// avatar is replaced by the restored data; the undo image goes gray once nothing is left to
    /// undo.
    /// </summary>
    void RewindUndoStep() {
        if (voxelEditor.CanUndo()) {
            avatar = voxelEditor.Undo();
            if (!voxelEditor.CanUndo()) {
                transform.Find("toppanel/toolList/GridGroup/undo").GetComponent<UnityEngine.UI.Image>().color = GM.COL_GRAY;
            }
        }
    }
    
    /// <summary>
    /// Single-tap erase; a tap that hits no voxel rewinds the undo step saved just before this
    /// call, since no edit followed it.
    /// </summary>
    void EraseVoxelCube() {
        var hit = cameraRotator.LineTrace(AppUtil.GetTouchPosition(0));
        if (hit.collider != null) {
            voxelEditor.EraseAtPos(hit);
            GC.playSE(71);
        } else {
            RewindUndoStep();
        }
    }
    
    /// <summary>
    /// Single-tap draw with the selected color; a miss rewinds the undo step saved just before, as
    /// in EraseVoxelCube.
    /// </summary>
    void DrawVoxelCube() {
        var hit = cameraRotator.LineTrace(AppUtil.GetTouchPosition(0));
        if (hit.collider != null) {
            voxelEditor.BrushAtPos(hit, selectedParts);
        } else {
            RewindUndoStep();
        }
    }
    
    /// <summary>
    /// Queues the touched cell for the stroke. PEN takes the coordinate from GetCoordUpon and the
    /// eraser from GetCoord, and a mark already queued is skipped, so each entry gets one marker
    /// object.
    /// </summary>
    void MarkToDoCells() {
        if (!CanEdit()) {
            return;                                                                 
        }
        var hit = cameraRotator.LineTrace(AppUtil.GetTouchPosition(0));
        if (hit.collider != null) {
            VoxelEditData target = hit.collider.gameObject.GetComponent<VoxelEditData>();
            Vector3 v = Vector3.zero;

            if (selectedTool == PEN) {
                v = target.GetCoordUpon(hit);
            } else {
                v = target.GetCoord(hit);
            }
            var mark = new AvatarEditBuffer() { edit_unit = target, pos = v };
            if (!list_marktodo.Contains(mark)) {
                NewMarkObject();                                                    
                list_marktodo.Add(mark);                                            
            }
        }
    }
    
    /// <summary>
    /// Creates a marker from voxelEditor.SelectPanel tinted with the selected body color;
    /// ProcessVoxelTodoList destroys it when the stroke ends.
    /// </summary>
    void NewMarkObject() {
        GameObject obj = GameObject.Instantiate(voxelEditor.SelectPanel);
        obj.GetComponent<Renderer>().material.color = voxelEditor.partBody.vRender.colorSet[selectedParts];
        obj.name = "todo mark";
        list_markobject.Add(obj);                                                   
    }
    
    /// <summary>
    /// Cells queued during one pen or eraser stroke, with their marker objects; both are emptied of
    /// content when the stroke is applied.
    /// </summary>
    private List<AvatarEditBuffer> list_marktodo = new List<AvatarEditBuffer>();
    private List<GameObject> list_markobject = new List<GameObject>();
    
    /// <summary>
    /// Applies the whole stroke as one undo step: each queued cell is added with the selected color
    /// for PEN, otherwise removed. Colliders are rebuilt afterwards, and markers are destroyed even
    /// when the queue is empty.
    /// </summary>
    void ProcessVoxelTodoList() {
        if (list_marktodo.Count > 0) {
            SaveUndo();

            Action<VoxelEditData, Vector3> SelectedFunction;
            if (selectedTool == PEN) {
                SelectedFunction = (VoxelEditData editunit, Vector3 pos) => { editunit.AddCell(pos, selectedParts); };
            } else {
                SelectedFunction = (VoxelEditData editunit, Vector3 pos) => { editunit.RemoveCell(pos); };
            }
            
            foreach (var mark in list_marktodo) {
                SelectedFunction(mark.edit_unit, mark.pos);
            }

            // Colliders are rebuilt once after all cells change; arm colliders exist only for BODY
            // avatars.
            voxelEditor.partBody.vRender.UpdateCollider();
            if (voxelEditor.data.avatar_type == AvatarType.BODY) {
                voxelEditor.partLeftArm.vRender.UpdateCollider();
                voxelEditor.partRightArm.vRender.UpdateCollider();
            }
        }
        list_marktodo.Clear();                                                      
        foreach (GameObject marker in list_markobject) {
            Destroy(marker);
        }
    }
    
    /// <summary>
    /// Recolors the traced voxel and records that the drag changed something. A stationary miss
    /// rewinds the tap's undo step, while a miss during a drag is ignored so the stroke continues.
    /// </summary>
    void ChangeColorVoxelCube() {
        if (!CanEdit()) { return; }
        var hit = cameraRotator.LineTrace(AppUtil.GetTouchPosition(0));
        if (hit.collider != null) {
            Debug.Log("上色");

            changedColorWhileMove = true;
            
            voxelEditor.SetColorAtPos(hit, selectedParts);

        } else {
            if (!moved) {
                Debug.Log("回退undo");
                RewindUndoStep();
            }
        }
    }
    
    
    /// <summary>
    /// Shows the loading overlay for one frame, then hides it and resets currentParts.
    /// </summary>
    IEnumerator setLoadedMap() {
        transform.Find("loading").gameObject.SetActive(true);
        yield return null;
        
        transform.Find("loading").gameObject.SetActive(false);
        currentParts = mapParts.getPartsByID (1);

        
        showProError();
    }
    
    void showProError() {}
    
    
    /// <summary>
    /// Opens a 150 character input prefilled with the event's message; on submit it marks the map
    /// modified, stores the text and refreshes the panel. The last argument is true only for part
    /// 1061.
    /// </summary>
    public void clickMessage() {
        GC.playSE(70);
        
        mainController.mainDialog.viewInput(delegate (string success) {
            
            changeThisMap();
            nowSelectedEvent.message = success;
            viewBottomPanelEventSelect();
        }, "", nowSelectedEvent.message, 150, nowSelectedEvent.id == 1061 ? true : false);
    }
    
    /// <summary>
    /// Same input flow for messageE, with no panel refresh.
    /// </summary>
    public void clickMessageE () {
        mainController.mainDialog.viewInput(delegate (string success) {
            
            changeThisMap();
            nowSelectedEvent.messageE = success;
        }, "", nowSelectedEvent.messageE, 150, false);
    }
    
    /// <summary>
    /// Same input flow as clickMessage, for message2, whose value also decides the link markers in
    /// viewBottomPanelEventSelect.
    /// </summary>
    public void clickMessage2() {
        GC.playSE(70);
        
        mainController.mainDialog.viewInput(delegate (string success) {
            
            changeThisMap();
            nowSelectedEvent.message2 = success;
            viewBottomPanelEventSelect();
        }, "", nowSelectedEvent.message2 , 150, nowSelectedEvent.id == 1061 ? true : false);
    }

    public void clickCapture() {
        StartCoroutine (ECapThumb ());
    }
    
    /// <summary>
    /// Renders the capture camera into a texture, shows it in the share panel and, without the
    /// flash, saves it straight away as the thumbnail.
    /// </summary>
    IEnumerator ECapThumb(bool showFlash=true) {
        // Waits for the end of the frame so the current view has finished rendering before
        // capture.
        yield return new WaitForEndOfFrame();
        captureWindow = true;
        capCamera.gameObject.SetActive(true);
        if (GM.Landscape == 0) {
            capCamera.gameObject.transform.localPosition = mapCamera.gameObject.transform.localPosition;
            capCamera.gameObject.transform.rotation = mapCamera.gameObject.transform.rotation;
            // Only when GM.Landscape is 0 is the capture size scaled, by 1 /
            // sizeScaleOfView2Capture; otherwise the capture camera keeps its own size.
            capCamera.orthographicSize = mapCamera.orthographicSize / sizeScaleOfView2Capture;
        } else {
            capCamera.gameObject.transform.localPosition = mapCamera.gameObject.transform.localPosition;
            capCamera.gameObject.transform.rotation = mapCamera.gameObject.transform.rotation;
        }
        // The readback texture matches the capture camera's render texture size.
        RenderTexture rt = capCamera.targetTexture;
        targetTexture = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);

        if(showFlash){
            
            mainController.GC.playSE(39);
            flash.SetActive(true);
            flash.GetComponent<CanvasGroup>().alpha = 0;

            // Flash over 0.3 seconds of unscaled time: alpha stays 0 until 0.1, then jumps to 1.0
            // and falls to 0.1 at the end, where flashEnd hides it.
            LeanTween.value(gameObject, 0, 1, 0.3f)
                .setIgnoreTimeScale(true)
                .setOnUpdate((float val) =>
                {
                    if(val >= 0.1f)
                    {
                        flash.GetComponent<CanvasGroup>().alpha = 1.1f-val;
                    }
                })
                .setOnComplete(flashEnd);
        }
        
        // Reads the render back into targetTexture and makes the TextureHelper.WindBlue color
        // transparent.
        capCamera.Render ();
        RenderTexture.active = capCamera.targetTexture;
        targetTexture.ReadPixels (new Rect (0,0, rt.width, rt.height), 0, 0);
        targetTexture.Apply ();
        TextureHelper.MakeColorTransparent (targetTexture, TextureHelper.WindBlue);
        transform.Find ("share").gameObject.SetActive (true);
        transform.Find ("share/base/thumb").GetComponent<UnityEngine.UI.RawImage>().texture = targetTexture;
        
        capCamera.gameObject.SetActive(false);
        rt = null;
        // The quit path passes false, so the thumbnail is written without the share panel waiting
        // for input.
        if(!showFlash){
            clickThumb();
        }

    }

    /// <summary>
    /// Writes share.png into the card's folder under GM.getPath() and hands that path to
    /// share.openMapURL; clickShareClose deletes it later.
    /// </summary>
    public void clickShare() {
        
        byte[] bytes = targetTexture.EncodeToPNG();
        string url = GM.getPath();
        File.WriteAllBytes(url + card.getName() + "/share.png", bytes);
        share.openMapURL (url + card.getName () + "/share.png");
    }
    
    /// <summary>
    /// Scales the capture to 256 by 256, writes thumb.png, derives thumbKey from the written file's
    /// bytes, marks the avatar modified and closes the panel.
    /// </summary>
    public void clickThumb() {
        
        TextureScale.Point (targetTexture, 256, 256);
        byte[] bytes = targetTexture.EncodeToPNG();
        string url = GM.getPath();
        File.WriteAllBytes(url + card.getName() + "/thumb.png", bytes);
        
        // The key is built from the bytes as stored on disk.
        byte[] bytes2 = File.ReadAllBytes(url + card.getName() + "/thumb.png");
        card.thumbKey = makeThumbKey(bytes2);

        lastModify = true;
        clickShareClose ();
    }
    
    /// <summary>
    /// Builds a 128 byte key from 32 rounds, each taking one byte at offsets 100, one third, the
    /// end minus 60 and two thirds, plus the round index. BitConverter formats the result as
    /// dash-separated hex pairs, and the input must hold at least 132 bytes.
    /// </summary>
    public string makeThumbKey(byte[] bytes) {
        var key = new byte[128];
        for (int i=0; i<32; i++) {
            key[i * 4] = bytes[i + 100];
            key[i * 4 + 1] = bytes[i + bytes.Length / 3];
            key[i * 4 + 2] = bytes[i + bytes.Length - 60];
            key[i * 4 + 3] = bytes[i + bytes.Length / 3 * 2];
        }
        return System.BitConverter.ToString(key);
    }
    
    /// <summary>
    /// Closes the share panel, drops the captured texture and deletes share.png if it exists.
    /// </summary>
    public void clickShareClose() {
        captureWindow = false;
        targetTexture = null;
        transform.Find ("share").gameObject.SetActive (false);
        transform.Find ("share/base/thumb").GetComponent<UnityEngine.UI.RawImage>().texture = null;
        capCamera.gameObject.SetActive (false);
        
        string url = GM.getPath();
        if (File.Exists (url + card.getName () + "/share.png")) {
            File.Delete (url + card.getName () + "/share.png");
        }
    }
    
    void flashEnd() {
        flash.SetActive(false);
    }
    
    
    /// <summary>
    /// Looks up text by id through GM.Message and shows it for the default time.
    /// </summary>
    public void setHelpText(int id) {
        setHelpText(GM.Message(id));
    }
    
    /// <summary>
    /// Default display time is 2.5 seconds.
    /// </summary>
    public void setHelpText(string tx) {
        setHelpText(tx, 2.5f);
    }
    
    /// <summary>
    /// Nothing shows while firstTime is set; a new text stops the previous clear timer, so each
    /// text stays for its full time.
    /// </summary>
    public void setHelpText(string tx, float time) {
        if (!firstTime) {
            if (txcoid != null) {
                StopCoroutine(txcoid);
            }
            transform.Find("toppanel/helptext").GetComponent<UnityEngine.UI.Text>().text = tx;
            txcoid = StartCoroutine(deleteText(time));
        }
    }
    /// <summary>
    /// Clears the help text after the delay and forgets the coroutine handle.
    /// </summary>
    IEnumerator deleteText(float tm) {
        yield return new WaitForSeconds(tm);
        transform.Find("toppanel/helptext").GetComponent<UnityEngine.UI.Text>().text = "";
        txcoid = null;
    }
    
    
    /// <summary>
    /// Runs once the screen is shown: the preview button appears only for BODY avatars, and a quit
    /// callback is registered that passes save to CheckQuitGame.
    /// </summary>
    public override void showDone() {
        ImgPreview.gameObject.SetActive(avatar.avatar_type == AvatarType.BODY);
        
        HealthyPlayRequest.State = ERestartProtectType.Edit;
        HealthyPlayRequest.OnQuitMessage = (bool res) => { SingletonBehaviour<HealthyPlayRequest>.Instance.CheckQuitGame(() => save(), true); };
    }
    
    
    /// <summary>
    /// Saves only after the confirmation dialog succeeds.
    /// </summary>
    public void clickSave() {
        GC.playSE (70);
        mainController.mainDialog.view(delegate (bool success) {
            if (success) {
                save ();
                lastModify = false;
            }
        }, GM.Message(143));
    }
    
    /// <summary>
    /// Saves and uploads only the card file, with no avatar data.
    /// </summary>
    public void saveCard() {
        mainController.saving.show(2);
        if (card.save(true)) {
            SingletonBehaviour<CloudSave>.Instance.UploadFile(card.GetFileName());
        }
        mainController.saving.hide();
    }
    
    /// <summary>
    /// Saves the card, then the avatar data; only when both succeed is the card name stored in the
    /// current list slot, the user data saved and the card uploaded. Either failure shows message
    /// 671, hides the indicator and returns false.
    /// </summary>
    public bool save() {
        mainController.saving.show(1);
        if (card.save(true)) {
            if (avatar.saveData()) {
                Debug.Log("SAVED");
                GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber] = card.getName();
                
                mainController.saveMydata(1);
                lastModify = false;
                
                SingletonBehaviour<CloudSave>.Instance.UploadFile(card.GetFileName());
            } else {
                Debug.Log("ERROR");
                mainController.mainMessage.view (new messageView.dialogCallback (delegate(bool a) {
                }), GM.Message (671));
                mainController.saving.hide ();
                return false;
            }
        } else {
            Debug.Log("ERROR");
            mainController.mainMessage.view (new messageView.dialogCallback (delegate(bool a) {
            }), GM.Message (671));
            mainController.saving.hide ();
            return false;
        }
        mainController.saving.hide();
        return true;
    }
    
    
    /// <summary>
    /// Marks the avatar modified so quitting asks to save.
    /// </summary>
    void changeThisMap() {
        
        lastModify = true;
    }
    
    
    public void clickUndo() {
        GC.playSE(70);
        RewindUndoStep();
    }
    
    
    /// <summary>
    /// Toggles mirror editing in voxelEditor and shows the new state on its image.
    /// </summary>
    public void ClickMirror() {
        setHelpText("镜像编辑");
        bool state = !voxelEditor.GetMirroState();
        voxelEditor.SetMirrorState(state);
        ImgMirrorEdit.color = state ? GM.COL_YELLOW : GM.COL_GRAY;
    }
    
    /// <summary>
    /// Preview cannot be toggled during capture, which forces preview on.
    /// </summary>
    public void ClickPreview() {
        if (isTakeingThumb) return;
        SwitchPreviewState();
    }
    
    /// <summary>
    /// Toggles preview: turning it off refocuses the body part, turning it on disables every part
    /// collider and grays the part buttons.
    /// </summary>
    void SwitchPreviewState() {
        setHelpText("预览");
        SliderGroupCoordinate.gameObject.SetActive(false);
        bool state = !voxelEditor.GetPreviewState();
        SetPreviewMode(state);
        if (state == false) {
            DealBodyPartButton(ImgAvatarPartBody, voxelEditor.partBody);
        } else {
            DealBodyPartButton(null, null);
        }
    }
    
    /// <summary>
    /// Preview state and part alignment always change together.
    /// </summary>
    void SetPreviewMode(bool state) {
        voxelEditor.SetPreviewState(state);
        voxelEditor.AlignParts(state);
        ImgPreview.color = (state == true) ? GM.COL_YELLOW : GM.COL_GRAY;
    }
    
    
    /// <summary>
    /// Focuses the right arm and limits its X offset to -7..-5 before reading values, so the slider
    /// clamps the stored value to that range.
    /// </summary>
    public void ClickSwordArm(UnityEngine.UI.Image UI) {
        isSelectLeftArm = false;
        SliderGroupCoordinate.gameObject.SetActive(true);
        DealBodyPartButton(UI, voxelEditor.partRightArm);
        SliderCoordX.maxValue = -5;
        SliderCoordX.minValue = -7;
        ReadSliderValue();
    }
    
    public void ClickBody(UnityEngine.UI.Image UI) {
        SliderGroupCoordinate.gameObject.SetActive(false);
        DealBodyPartButton(UI, voxelEditor.partBody);
    }
    
    /// <summary>
    /// Focuses the left arm with its X offset range 5..7, mirroring the sword arm.
    /// </summary>
    public void ClickShieldArm(UnityEngine.UI.Image UI) {
        isSelectLeftArm = true;
        SliderGroupCoordinate.gameObject.SetActive(true);
        DealBodyPartButton(UI, voxelEditor.partLeftArm);
        SliderCoordX.maxValue = 7;
        SliderCoordX.minValue = 5;
        ReadSliderValue();
    }
    
    /// <summary>
    /// Enables the collider only on nowPart, so traces can hit just the focused part, and
    /// highlights only nowImage; null for both disables all.
    /// </summary>
    void DealBodyPartButton(UnityEngine.UI.Image nowImage, VoxelEditData nowPart) {
        var vrenders = new VoxelEditData[] {voxelEditor.partRightArm, voxelEditor.partLeftArm, voxelEditor.partBody };
        foreach (var vrend in vrenders) {
            vrend.vRender.GetComponent<Collider>().enabled = (nowPart == vrend);
            vrend.vRender.enableCollider = (nowPart == vrend);
        }
        var avatars = new UnityEngine.UI.Image[] { ImgAvatarPartBody, ImgAvatarPartSword, ImgAvatarPartShield };
        foreach (var part in avatars) {
            part.color = (nowImage == part) ? GM.COL_YELLOW : GM.COL_GRAY;
        }
        
        if (nowPart != null) {
            SwitchAvatarFocus(nowPart.gameObject);
        }
    }
    
    /// <summary>
    /// Focuses the body when no part button is yellow, so a tool switch never leaves every collider
    /// disabled unless one is already focused.
    /// </summary>
    private void TurnOnDefaultPartEditor() {
        var avatars = new UnityEngine.UI.Image[] { ImgAvatarPartBody, ImgAvatarPartSword, ImgAvatarPartShield };
        bool nothing_on = true;
        foreach (var part in avatars) {
            if (part.color == GM.COL_YELLOW) {
                nothing_on = false;
                break;
            }
        }
        
        
        if (nothing_on) {
            ClickBody(ImgAvatarPartBody);
        }
    }
    
    /// <summary>
    /// Activates the part and centres the camera target on it.
    /// </summary>
    void SwitchAvatarFocus(GameObject part) {
        part.SetActive(true);
        
        mapCameraTarget.transform.position = part.transform.position;
    }
    
    /// <summary>
    /// Clears focus and hides all three edit parts.
    /// </summary>
    void HideAllEditUnit() {                                        
        DealBodyPartButton(null, null);
        voxelEditor.partLeftArm.gameObject.SetActive(false);
        voxelEditor.partRightArm.gameObject.SetActive(false);
        voxelEditor.partBody.gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// Moves the focused arm along X; the arm is picked by isSelectLeftArm, set when its button was
    /// clicked.
    /// </summary>
    public void OnSliderX(UnityEngine.UI.Slider slider) {
        // Stops the slider drag from counting as a tap or rotating the camera, and leaves preview
        // before realigning.
        CancelTap();
        TunroffPreviewMode();
        changeThisMap();
        if (isSelectLeftArm) {
            avatar.left_arm_offseet.x = slider.value;
        } else {
            avatar.right_arm_offseet.x = slider.value;
        }
        voxelEditor.AlignParts(true);
    }
    
    /// <summary>
    /// Same flow as OnSliderX, for the Y offset.
    /// </summary>
    public void OnSliderY(UnityEngine.UI.Slider slider) {
        CancelTap();
        TunroffPreviewMode();
        changeThisMap();
        if (isSelectLeftArm) {
            avatar.left_arm_offseet.y = slider.value;
        } else {
            avatar.right_arm_offseet.y = slider.value;
        }
        voxelEditor.AlignParts(true);
    }
    
    /// <summary>
    /// Same flow as OnSliderX, for the Z offset.
    /// </summary>
    public void OnSliderZ(UnityEngine.UI.Slider slider) {
        CancelTap();
        TunroffPreviewMode();
        changeThisMap();
        if (isSelectLeftArm) {
            avatar.left_arm_offseet.z = slider.value;
        } else {
            avatar.right_arm_offseet.z = slider.value;
        }
        voxelEditor.AlignParts(true);
    }
    
    /// <summary>
    /// Turns preview off without the part refocusing that SwitchPreviewState does.
    /// </summary>
    void TunroffPreviewMode() {
        ImgPreview.color = GM.COL_GRAY;
        voxelEditor.SetPreviewState(false);     
    }
    
    
    /// <summary>
    /// Loads the selected arm's offsets into the three sliders.
    /// </summary>
    void ReadSliderValue() {
        SliderCoordX.value = isSelectLeftArm ? avatar.left_arm_offseet.x : avatar.right_arm_offseet.x;
        SliderCoordY.value = isSelectLeftArm ? avatar.left_arm_offseet.y : avatar.right_arm_offseet.y;
        SliderCoordZ.value = isSelectLeftArm ? avatar.left_arm_offseet.z : avatar.right_arm_offseet.z;
    }
    
    
    /// <summary>
    /// Saves undo first, so clearing everything can be undone.
    /// </summary>
    public void ClickCleanAll() {
        if (isTakeingThumb) return;
        SaveUndo();
        voxelEditor.ClearData();
    }
    
    
    /// <summary>
    /// Forces cell borders off when the screen hides.
    /// </summary>
    public void ShutdownBorder() {           
        cell_border_on = false;     
        UpdateCellBorder();
    }
    public void ClickCellborder() {
        if (isTakeingThumb) return;
        setHelpText("显示描边");
        cell_border_on = !cell_border_on;
        UpdateCellBorder();
    }
    
    void CloseCellBorder() {
        cell_border_on = false;
        UpdateCellBorder();
    }
    
    /// <summary>
    /// Borders come from the bordered texture on all three part materials; off sets the texture to
    /// null.
    /// </summary>
    void UpdateCellBorder () {
        ImgCellborder.color = cell_border_on ? GM.COL_YELLOW : GM.COL_GRAY;
        var vrenders = new VoxelEditData[] { voxelEditor.partBody, voxelEditor.partLeftArm, voxelEditor.partRightArm };
        foreach (var vrend in vrenders) {
            vrend.vRender.mat.mainTexture = cell_border_on ? texture_with_border : null;
        }
    }
    
    
    /// <summary>
    /// On confirmation: reports edit time, leaves hide mode, captures a thumbnail when the card has
    /// none, then quits.
    /// </summary>
    public void clickQuit() {
        GC.playSE(70);
        
        mainController.mainDialog.view(delegate (bool success) {
            if (success) {
                sendEditTime();
                changeHideMode(false);
                // lastModify is set so quit asks to save; the capture coroutine waits for the end
                // of the frame, so it resumes after quit has opened that dialog.
                if (string.IsNullOrEmpty(card.thumbKey)) {
                    SetupCapture();
                    StartCoroutine(ECapThumb (false));
                    lastModify = true;
                }
                quit();
            }
        }, GM.Message(153));
    }
    
    /// <summary>
    /// With unsaved changes, asks whether to save: yes saves, no reloads the card from disk with
    /// MsgPack. Either way the screen closes.
    /// </summary>
    public void quit() {
        if (lastModify) {
            
            mainController.mainDialog.view(delegate (bool success) {
                if (success) {
                    save();
                    hideStart();
                } else {
                    MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
                    card = op.Unpack<avatarCard>(card.load());
                    hideStart();
                }
            }, GM.Message(154));
        } else {
            hideStart();
        }
    }
    
    /// <summary>
    /// Resets editMode, updates the list panel's detail from the card, tears down the edit scene
    /// and hides the screen.
    /// </summary>
    public override void hideStart() {
        editMode = 0;
        
        makeListPanelRef.setDetail(card);
        
        deleteAll();
        
        hide();
    }
    
    /// <summary>
    /// Turns borders off and restores the normal HealthyPlayRequest state with no quit callback.
    /// </summary>
    public override void hideDone() {
        ShutdownBorder();

        HealthyPlayRequest.State = ERestartProtectType.Normal;
        HealthyPlayRequest.OnQuitMessage = null;
    }
    
    /// <summary>
    /// Restores the game camera, hides the edit scene, then unloads unused assets and forces a
    /// garbage collection.
    /// </summary>
    void deleteAll() {
        gameCamera.SetActive(true);
        mapEdit.SetActive(false);

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    
    
    /// <summary>
    /// Sends editTime, truncated to whole seconds, to
    /// mainController.SteamController.changeGameStates with state 6.
    /// </summary>
    void sendEditTime() {
        Debug.Log("<color=GREEN>Edit Time " + (int)editTime + "</color>");
        mainController.SteamController.changeGameStates (6, (int)editTime);
    }
}
