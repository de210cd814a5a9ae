/*
 * Runs the dungeon map editor. It builds a grid scene from a dungeonCard and its mapDataLocal,
 * then turns taps, drags and pinches into actions: painting floor chips, placing and editing
 * events, linking them and moving the camera. It also saves, previews, captures thumbnails and
 * quits. Cells are 1.6 world units wide, grid y maps to negative world z, and each cell index is x
 * + y * xsize; chip objects under mapLayer are named "m{index}" and event objects under eventLayer
 * "e{mapid}_{id}", names that most lookups here depend on. Touch input flows from Update to
 * oneFingerFunc and a short delayed coroutine that starts the current tool, then to per-tool move
 * and done handlers. Edits go through changeThisMap, which turns permit off, and through an undo
 * list that clickUndo replays; initialize must create mapParts and the palette before any part
 * lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Crypt;

/// <summary>
/// Gets its show and hide lifecycle from _UIbase and overrides Awake, Update, showDone, hideStart
/// and hideDone.
/// </summary>
public class editMapController : _UIbase
{
    /// <summary>
    /// Gates all touch and key handling in Update; initialize clears it while rebuilding and sets
    /// it again at its end.
    /// </summary>
    public bool active;
    public makeListPanel makeListPanelRef;
    /// <summary>
    /// Shown only while the capture tool (8) is selected; changeTool hides it for every other tool.
    /// </summary>
    public GameObject thumbcamera;
    /// <summary>
    /// Marker drawn at one cell by targetShow: the stored target of a target-type event, or the
    /// placement cursor while drawing events.
    /// </summary>
    public GameObject targetObj;
    public GameObject gameCamera;
    /// <summary>
    /// Arrow placed on the selected event's cell and turned 90 degrees per rotation step by
    /// showRotationArrow.
    /// </summary>
    public GameObject rotDirection;
    /// <summary>
    /// Orthographic editor camera used for every screen-to-world conversion; capCamera copies its
    /// pose when a thumbnail is taken.
    /// </summary>
    public Camera mapCamera;
    public Camera capCamera;
    /// <summary>
    /// Moving this object pans the view; moveCamera shifts it and initialize centres it on the map.
    /// </summary>
    public GameObject mapCameraTarget;
    /// <summary>
    /// Box drawn on the selected event's cell; selectSet shows it and hideSelectBox hides it.
    /// </summary>
    public GameObject selectBox;
    /// <summary>
    /// Parent of link lines, link arrows and link-hole icons, so DeleteLinkLine removes all of them
    /// by clearing its children.
    /// </summary>
    public GameObject lineCanvas;
    /// <summary>
    /// Used for a link line whose subtree passes the count test in checkDrawLine (col 0);
    /// lineColor2 is used for every other line.
    /// </summary>
    public Material lineColor;
    public Material lineColor2;

    /// <summary>
    /// Root of the editor scene; its grids, mapLayer, eventLayer and worldPlane children are found
    /// by name throughout.
    /// </summary>
    public GameObject mapEdit;
    public Plane groundPlane;
    /// <summary>
    /// Zoom bar component, found in Awake; also resets and applies the angled camera rotation.
    /// </summary>
    public barZoom zoomBarObj;

    /// <summary>
    /// Id of the last palette part picked; picking the same id again cycles its colour. It is set
    /// to -1 on every tool change and after loading, so the next pick never counts as a repeat.
    /// </summary>
    int lastParts = 0;

    /// <summary>
    /// Parts table decrypted in setAndLoad; entry originalID - 1 gives a chip list whose first
    /// value, minus one, indexes the mapchip prefab array.
    /// </summary>
    List<mapTable> mapTableData = new List<mapTable>();
    /// <summary>
    /// Full-screen overlay faded out by clickCapture and hidden again by flashEnd.
    /// </summary>
    public GameObject flash;
    /// <summary>
    /// Card data for the open map: name, size, permit flag and thumbKey, saved separately from the
    /// map grid.
    /// </summary>
    public dungeonCard card;
    /// <summary>
    /// Grid (mapchip, one ushort per cell at x + y * xsize) and the event list; replaced on every
    /// load and set to null by deleteAll.
    /// </summary>
    public mapDataLocal map;
    /// <summary>
    /// Chip prefabs m1, m2, … from Resources, grown one slot at a time by setAndLoad; prefab n sits
    /// at index n - 1. deleteAll sets this to null.
    /// </summary>
    GameObject[] mapchip = new GameObject[0];
    /// <summary>
    /// Set when a second finger lands and cleared by cancelTwoFinger; while it is set, one-finger
    /// input and the delayed tap do nothing.
    /// </summary>
    bool nowTwofinger;

    /// <summary>
    /// Materials given to placed chips by putParts; changeHideMode changes their alpha, and
    /// Seethrough's shader, to show or fade the chips.
    /// </summary>
    public Material Seethrough;
    public Material Seethrough2;
    public Material Seethrough3;

    /// <summary>
    /// True once the current touch has travelled more than 0.14 inch. moveObject starts dragging
    /// only after that, and moveDone uses it to tell a move from a tap.
    /// </summary>
    private bool moved;

    /// <summary>
    /// Last pan position, kept so returnFromPreview can restore the view after loadAndInit
    /// recentres it.
    /// </summary>
    private Vector3 mapCameraTemp;

    /// <summary>
    /// Last applied zoom percent; -1 marks a fresh open, so initialize applies the default zoom
    /// instead.
    /// </summary>
    private float cameraZoomTemp;

    /// <summary>
    /// Caches the zoom bar and the sibling parts colour window by fixed hierarchy paths; if either
    /// path is missing, GetComponent on the null result throws.
    /// </summary>
    public override void Awake()
    {
        this.zoomBarObj = base.transform.Find("bottompanel/bar/barbtn").GetComponent<barZoom>();
        this.partsColorWindow = base.transform.parent.Find("winParts").GetComponent<partsColorWin>();
    }

    public void setViewRatio()
    {
        // Landscape moves the quit button, zoom bar, bottom panel and palette relative to the
        // reference screen size. For example, ScreenWidth 1280 puts the quit button at x = -1200
        // and makes the palette 780 wide. Portrait only moves the help text.
        if (GM.Landscape == 1)
        {
            base.transform.Find("bottompanel/quit").GetComponent<RectTransform>().anchoredPosition = new Vector2((float)GM.ScreenWidth * -1f + 80f, 69f);
            base.transform.Find("toppanel/helptext").GetComponent<RectTransform>().anchoredPosition = new Vector2(-260f, -178f);
            base.transform.Find("bottompanel/bar").GetComponent<RectTransform>().anchoredPosition = new Vector2((float)GM.ScreenWidth / 2f * -1f - 80f, 70f);
            base.transform.Find("bottompanel").GetComponent<RectTransform>().sizeDelta = new Vector2(260f, (float)GM.ScreenHeight - 215f);
            base.transform.Find("toppanel/paletGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((float)GM.ScreenWidth - 500f, 140f);
            base.transform.Find("toppanel/paletGroup/list").GetComponent<RectTransform>().sizeDelta = new Vector2((float)GM.ScreenWidth - 500f - 20f, 120f);
            return;
        }
        base.transform.Find("toppanel/helptext").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -248f);
    }
    public void newFile(string name, string comment, int sizex, int sizey)
    {
        Debug.Log("name  " + name);
        // Creates a fresh card and map, builds the scene and adds the two fixed events, then saves
        // at once, so the new map exists on disk before any edit.
        mainController.SteamController.changeGameStates(5);
        this.card = new dungeonCard(name, comment, sizex, sizey);
        this.map = new mapDataLocal(this.card);
        // While firstTime is set, setHelpText does nothing, so the tool and mode changes made
        // during setup show no hints.
        firstTime = true;
        show();
        // -1 makes initialize apply the default zoom instead of keeping a previous one.
        this.cameraZoomTemp = -1f;
        // initialize flips cameraView and setCameraView flips it back, so starting from false ends
        // in the angled view.
        this.cameraView = false;
        this.initialize();
        this.setViewRatio();
        this.setPlayerAndGoal();
        this.save();
        this.firstTime = false;

        // Remembers the centred pan position that initialize just set.
        this.mapCameraTemp = this.mapCameraTarget.transform.localPosition;
        this.zoomBarObj.cameraRotationInit();
        GC.blackScreen.hideConnecting();
    }
    /// <summary>
    /// Opens a saved card: resets zoom and view the same way newFile does, then reloads the map
    /// data from disk.
    /// </summary>
    public void loadAndInit(dungeonCard dc)
    {
        this.cameraZoomTemp = -1f;
        this.card = dc;
        show();
        this.cameraView = false;

        this.zoomBarObj.cameraRotationInit();
        this.loadAndInit(false);
    }

    public void loadAndInit(bool retuenPreview)
    {
        // Clears the selection first, because the reload replaces every event instance the
        // selection could still point to.
        selectOff();
        setViewRatio();
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        // The temporary mapDataLocal only supplies load(); from here on the map is the
        // MsgPack-unpacked object, whose links still point at separate deserialized objects until
        // relink runs.
        map = new mapDataLocal(card);
        map = op.Unpack<mapDataLocal>(map.load());
        Debug.Log("load " + map.xsize + " : " + card.dateMake.ToString());
        // Stores the pan position before initialize recentres the camera.
        this.mapCameraTemp = this.mapCameraTarget.transform.localPosition;
        firstTime = true;
        initialize();

        this.editTime = 0;
        Debug.Log("CARDSIZE " + card.mapSizeX);
        // StartCoroutine runs setLoadedMap until its first yield, after the first chip row, so the
        // lines below run while the rest of the map is still being built.
        StartCoroutine(setLoadedMap());
        currentParts = mapParts.getPartsByID(1);
        firstTime = false;
        Debug.Log("cuurent" + currentParts.id);
        // Events with originalID 142 are forced into relink whatever their saved link flag.
        foreach (localEvent e in map.eventData)
        {
            if(e.originalID == 142)
            {
                e.link = true;
            }
        }
        relink();
    }

    /// <summary>
    /// After unpacking, each linkTarget is a separate object, not the list entry it names. This
    /// replaces it with the eventData entry that has the same mapid and id. Only events with the
    /// link flag are processed, and a target with no match keeps its old object.
    /// </summary>
    void relink()
    {
        foreach (localEvent e in map.eventData)
        {
            if (e.link)
            {
                foreach (localEvent f in map.eventData)
                {
                    if (e.linkTarget != null && e.linkTarget.mapid == f.mapid && e.linkTarget.id == f.id)
                    {
                        e.linkTarget = f;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the editor state for the current map: camera, grid, parts, palette, labels, mode
    /// and an empty undo history. It runs on new, on load and on return from preview.
    /// </summary>
    void initialize()
    {
captureWindow = false;
        TABMAX = 5;
        gridVisible = true;
        Input.multiTouchEnabled = true;
        active = false;

        if (GM.Landscape == 1)
        {
            // Landscape aims the camera toward the right and top of the map: a 10 x 10 map gives
            // (10.4, 1, -4.8). Portrait centres it instead, giving (8, 1, -8).
            mapCameraTarget.transform.localPosition = new Vector3((float)map.xsize * 0.65f * 1.6f, 1f, (float)map.ysize * 0.3f * -1.6f);
            // The default zoom applies only on a fresh open; otherwise cameraZoomPercent keeps its
            // last value.
            if (cameraZoomTemp == -1f)
            {
                cameraZoomPercent = 0.25f;
            }
        }
        else
        {
            mapCameraTarget.transform.localPosition = new Vector3((float)map.xsize / 2f * 1.6f, 1f, (float)map.ysize / 2f * -1.6f);
            if (cameraZoomTemp == -1f)
            {
                cameraZoomPercent = 0.3f;
            }
        }
        // Applies the zoom: 0.25 gives orthographic size 15.5, and 0.3 gives 18.
        zoomChange();

        zoomon = false;
        // Flipped here because setCameraView flips it again, so the current view is reapplied
        // rather than toggled.
        cameraView = !cameraView;
        setCameraView();
        gameCamera.SetActive(false);
        mapEdit.SetActive(true);

        // The parts table and chip prefabs must be loaded before any putParts call.
        setAndLoad();
        makeGrid();

        // Button labels come from the GM.message table by index.
        base.transform.Find("bottompanel/fill/tx").GetComponent<Text>().text = GM.message[328];
        base.transform.Find("share/base/btn1/Text").GetComponent<Text>().text = GM.message[362];
        base.transform.Find("bottompanel/permition/Text").GetComponent<Text>().text = GM.message[159];
        base.transform.Find("toppanel/mode0/Text").GetComponent<Text>().text = GM.message[614];
        base.transform.Find("toppanel/mode1/Text").GetComponent<Text>().text = GM.message[615];
        base.transform.Find("toppanel/mode0/ed").GetComponent<Text>().text = GM.message[615];
        base.transform.Find("toppanel/mode1/ed").GetComponent<Text>().text = GM.message[614];
        base.transform.Find("bottompanel/delete/tx").GetComponent<Text>().text = GM.message[604];
        base.transform.Find("bottompanel/init/tx").GetComponent<Text>().text = GM.message[605];
        base.transform.Find("bottompanel/link/tx").GetComponent<Text>().text = GM.message[606];
        base.transform.Find("bottompanel/target/tx").GetComponent<Text>().text = GM.message[623];
        base.transform.Find("bottompanel/content/tx").GetComponent<Text>().text = GM.message[603];
        base.transform.Find("bottompanel/message/tx").GetComponent<Text>().text = GM.message[607];
        base.transform.Find("bottompanel/message2/tx").GetComponent<Text>().text = GM.message[607] + "2";
        mainController.mainMessage.viewTutrial("buildtut2", GM.splitMessage(291));
        active = true;
        nowDragMove = false;
        // mapParts must exist before changeMode below, because that fills the palette from
        // mapParts.partsList.
        mapParts = new mapparts();

        nowTwofinger = false;
        permitChange();
        // editMode survives from the last session and is 1 when returning from an event-mode
        // preview. Setting it to -1 makes changeMode's mode != editMode check pass, so the mode is
        // fully applied.
        if (editMode == 1)
        {
            editMode = -1;
            changeMode(1, false);
            changeTool(1, false);
        }
        else
        {
            editMode = -1;
            changeMode(0, false);
            changeTool(2, false);
        }

        selectBottom = false;
        setSelectPartsBar();
        // Every initialise starts a new undo history and greys the undo button.
        undoData = new List<undo>();
        undoId = 0;
        base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_GRAY;
        lastModify = false;
        nowUndo = false;
    }

    void setAndLoad()
    {
        // Decrypts and unpacks the parts table, then loads chip prefabs m1 to m100 and stops at
        // the first missing one; with m1 to m40 present, mapchip ends 40 long.
        MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
        localData ld = new localData();
        AES aes = new AES();
        this.mapTableData = op.Unpack<List<mapTable>>(aes.DecryptAES(ld.load("_Data/partsTable/1")));
        IOSHelper.FixMaptable(this.mapTableData);
        for (int i = 0; i < 100; i++)
        {
            GameObject go = (GameObject)Resources.Load("mapchips/m" + (i + 1));
            if (go == null)
            {
                break;
            }
            Array.Resize<GameObject>(ref this.mapchip, i + 1);
            this.mapchip[i] = go;
        }
    }
    
    //グリッド生成
    public void makeGrid()
    {
        // Lays ysize + 1 horizontal and xsize + 1 vertical strips on the cell borders, half a cell
        // (0.8) off the cell centres; a 10 x 8 map gets 9 row strips and 11 column strips. The
        // scales use the same 2.54-per-cell factor as worldPlane.
        for (int i = 0; i <= this.map.ysize; i++)
        {
            GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("maker/gridPlane"), new Vector3((float)this.map.xsize * 1.6f / 2f - 0.8f, 0f, (float)i * 1.6f * -1f + 0.8f), Quaternion.Euler(0f, 0f, 0f));
            gameObject.transform.localScale = new Vector3((float)this.map.xsize * 2.54f, 1f, 0.15f);
            gameObject.name = "gridY" + i;
            gameObject.transform.SetParent(this.mapEdit.transform.Find("grids"));
        }
        for (int j = 0; j <= this.map.xsize; j++)
        {
            GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("maker/gridPlane"), new Vector3((float)j * 1.6f - 0.8f, 0f, (float)this.map.ysize * 1.6f / 2f * -1f + 0.8f), Quaternion.Euler(0f, 0f, 0f));
            gameObject2.transform.localScale = new Vector3(0.15f, 1f, (float)this.map.ysize * 2.54f);
            gameObject2.name = "gridX" + j;
            gameObject2.transform.SetParent(this.mapEdit.transform.Find("grids"));
        }
        // worldPlane is the surface checkGrid raycasts against, so it is scaled to cover the whole
        // map.
        this.mapEdit.transform.Find("worldPlane").transform.localScale = new Vector3(2.54f * this.map.xsize, 2.54f, 2.54f * this.map.ysize);
    }

    void setPlayerAndGoal()
    {
        // Event 1100 goes at (0,0) with mapid 0, and event 1101 goes at the last cell. Their
        // originalIDs, 1 and 49, are the ones the delete button and eraseEvent refuse. On a 10 x 8
        // map the second is at (9,7) with mapid 79 and is named e79_1101.
        map.eventData.Add(new localEvent(1100, 0, 0, 0, 0, 0, 2, 1, false, false, 2));
        // The 1100 object is built from the player's current body and equipment, as
        // makeEventObject does when a map is reloaded.
        GameObject player = GC.playerScript.initChara(GM.MyData.nowBody, true, GM.MyData.sword + 1, GM.MyData.shield + 1, GM.MyData.avatarData.EquiptingBody, GM.MyData.avatarData.EquiptingShield, GM.MyData.avatarData.EquiptingSword);
        player.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        player.transform.SetParent(mapEdit.transform.Find("eventLayer").transform);
        // Layer 27 is the layer makeEventObject gives every event object.
        player.layer = 27;
        player.name = "e0_1100";
        map.eventData.Add(new localEvent(1101, map.xsize - 1, map.ysize - 1, 0, 0, map.xsize - 1 + (map.ysize - 1) * map.xsize, 0, 49, false, false, 0));
        GameObject goal = (GameObject)UnityEngine.Object.Instantiate(mapParts.getPartsByID(1101).getEventResouce(0), new Vector3((map.xsize - 1) * 1.6f, 0f, (map.ysize - 1) * -1.6f), Quaternion.Euler(0f, 0f, 0f));
        goal.layer = 27;
        goal.transform.SetParent(mapEdit.transform.Find("eventLayer").transform);
        goal.name = "e" + (map.xsize - 1 + (map.ysize - 1) * map.xsize) + "_1101";
    }
    //ツールを変更
    public void changeTool(int tool)
    {
        // Button entry point: plays the tool sound through the three-argument overload.
        changeTool(tool, true, false);
    }
    /// <summary>
    /// Tapping link (6) or target (7) again returns to the select tool but keeps the selected
    /// event. Switching to any other tool drops the selection and target marker; 6 and 7 keep the
    /// selection because they act on it.
    /// </summary>
    public void changeTool(int tool, bool SE, bool dummy = false)
    {
        if (SE)
        {
            GC.playSE(70);
        }
        if ((selectedTool == 6 && tool == 6) || (selectedTool == 7 && tool == 7))
        {
            localEvent tmp = nowSelectedEvent;
            // Two arguments resolve to changeTool(int, bool msg), so false here means no help
            // text.
            changeTool(1, false);
            nowSelectedEvent = tmp;
            // selectSet redraws the box, outline, arrow and link lines for the kept event.
            selectSet();
        }
        else if (selectedTool != tool)
        {
            if (tool != 6 && tool != 7)
            {
                removeOutLine(nowSelectedEvent);
                nowSelectedEvent = null;
                allResetTarget();
            }
            // Again the (int, bool msg) overload; true shows the new tool's help text.
            changeTool(tool, true);
        }
    }

    /// <summary>
    /// Applies a tool. It clears link lines and the arrow, resets lastParts, shows help text when
    /// msg is true and recolours the tool buttons, then sets up the chosen tool. Tool numbers: 0
    /// and 1 select and move, 2 pen, 3 eraser, 4 camera pan, 5 drag zoom, 6 link, 7 target, 8
    /// capture.
    /// </summary>
    public void changeTool(int tool, bool msg)
    {
        DeleteLinkLine();
        hideRotationArrow();
        // -1 makes the next palette pick count as new, so it does not cycle the colour.
        lastParts = -1;
        DrawTarget(false);
        int previousTool = selectedTool;
        selectedTool = tool;
        if (msg)
        {
            switch (selectedTool)
            {
                case 1:
                    setHelpText(144);
                    break;
                case 2:
                    if (editMode == 0)
                    {
                        this.setHelpText(145);
                    }
                    else
                    {
                        this.setHelpText(146);
                    }
                    break;
                case 3:
                    setHelpText(147);
                    break;
                case 4:
                    setHelpText(148);
                    break;
                case 5:
                    setHelpText(149);
                    break;
                case 6:
                    setHelpText(150);
                    break;
                case 7:
                    setHelpText(151);
                    break;
                case 8:
                    setHelpText(157);
                    break;
            }
        }
        // Only tools 0 to 3 have their own buttons here; tools 4, 5 and 8 light other buttons in
        // the switch below.
        for (int i = 0; i <= 3; i++)
        {
            if (i == selectedTool)
            {
                base.transform.Find("toppanel/toolList/GridGroup/tool" + i).GetComponent<Image>().color = GM.COL_BLUE;
            }
            else
            {
                base.transform.Find("toppanel/toolList/GridGroup/tool" + i).GetComponent<Image>().color = GM.COL_GRAY;
            }
        }
        base.transform.Find("toppanel/toolList/GridGroup/cameramove").GetComponent<Image>().color = GM.COL_GRAY;
        base.transform.Find("toppanel/toolList/GridGroup/zoom").GetComponent<Image>().color = GM.COL_GRAY;
        base.transform.Find("bottompanel/link").GetComponent<Image>().color = GM.COL_GRAY;
        thumbcamera.SetActive(false);
        base.transform.Find("toppanel/toolList/GridGroup/tool4").GetComponent<Image>().color = GM.COL_GRAY;
        selectBox.SetActive(false);
        base.transform.Find("bottompanel/target").GetComponent<Image>().color = GM.COL_GRAY;

        switch (selectedTool)
        {
            case 0:
            case 1:
                if (previousTool != 6 || previousTool != 7)
                {
                    // The select tools show the selected event's target marker and its bottom
                    // panel.
                    DrawTarget(true);
                }
                viewBottomPanelEventSelect();
                break;
            case 2:
                setPartsToView();
                break;
            case 3:
                hidebottomPanel();
                removeSetSelectPartsBar();
                break;
            case 4:
                hidebottomPanel();
                base.transform.Find("toppanel/toolList/GridGroup/cameramove").GetComponent<Image>().color = GM.COL_BLUE;
                break;
            case 5:
                hidebottomPanel();
                base.transform.Find("toppanel/toolList/GridGroup/zoom").GetComponent<Image>().color = GM.COL_BLUE;
                break;
            case 6:
                base.transform.Find("bottompanel/link").GetComponent<Image>().color = GM.COL_BLUE;
                // Link mode puts an icon on every link-hole event except the selected one. The
                // icons go under lineCanvas, so the next DeleteLinkLine removes them.
                selectSet();
                foreach (localEvent e in map.eventData)
                {
                    if (mapParts.getPartsByID(e.id).linkhole)
                    {
                        if (nowSelectedEvent != e)
                        {
                            ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("maker/linkicon"), new Vector3(e.x * 1.6f, 0, e.y * -1.6f), Quaternion.Euler(0, 0, 0))).transform.SetParent(lineCanvas.transform);
                        }
                    }
                }
                break;
            case 7:
                base.transform.Find("bottompanel/target").GetComponent<Image>().color = GM.COL_BLUE;
                break;
            case 8:
                SetupCapture();
                hidebottomPanel();
                base.transform.Find("toppanel/toolList/GridGroup/tool4").GetComponent<Image>().color = GM.COL_BLUE;
                break;
        }
    }

    void SetupCapture()
    {
        // Makes the thumbnail camera visible for framing; clickCapture does the actual capture.
        thumbcamera.SetActive(true);
    }

    //編集モードを変更
    public void changeMode(int mode)
    {
        // Button entry point: the same as changeMode(mode, true), with sound.
        changeMode(mode, true);
    }
    /// <summary>
    /// Switching mode resets the hide toggle and picks the mode's default tool: the pen in map
    /// mode, select in event mode. It also swaps the tool buttons, header colour and tab labels.
    /// Re-selecting the current mode only rebuilds tab 0.
    /// </summary>
    public void changeMode(int mode, bool SE)
    {
        changeHideMode(false);
        if (mode != editMode)
        {
            editMode = mode;
            if (editMode == 0)
            {
                changeTool(2, SE, false);
                // Map mode starts with part 1 in hand.
                changeCurrentParts(1);

                base.transform.Find("toppanel/toolList/GridGroup/tool0").gameObject.SetActive(false);
                base.transform.Find("toppanel/toolList/GridGroup/tool1").gameObject.SetActive(false);
                base.transform.Find("toppanel/toolList/GridGroup/tool4").gameObject.SetActive(true);

                base.transform.Find("toppanel").GetComponent<Image>().color = new Color(0.89f, 0.73f, 0.121f);
                base.transform.Find("toppanel/mode0").gameObject.SetActive(true);
                base.transform.Find("toppanel/mode1").gameObject.SetActive(false);
                base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
                base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<GridLayoutGroup>().spacing = new Vector2(24, 0);
                hideRotationArrow();
                for (int i = 0; i < 5; i++)
                {
                    base.transform.Find("toppanel/tab" + i + "/Text").GetComponent<Text>().text = GM.message[208 + i];
                }
            }
            else
            {
                mainController.mainMessage.viewTutrial("buildtut3", GM.splitMessage(292));
                changeTool(1, SE, false);
                base.transform.Find("toppanel").GetComponent<Image>().color = new Color(0.121f, 0.73f, 0.89f);
                base.transform.Find("toppanel/toolList/GridGroup/tool0").gameObject.SetActive(false);
                base.transform.Find("toppanel/toolList/GridGroup/tool1").gameObject.SetActive(true);
                base.transform.Find("toppanel/toolList/GridGroup/tool4").gameObject.SetActive(false);

                base.transform.Find("toppanel/mode0").gameObject.SetActive(false);
                base.transform.Find("toppanel/mode1").gameObject.SetActive(true);
                base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
                base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<GridLayoutGroup>().spacing = new Vector2(24, 0);
                // Event mode empties the hand, so setPartsToView later falls back to part 1001.
                currentParts = null;
                for (int i = 0; i < TABMAX; i++)
                {
                    base.transform.Find("toppanel/tab" + i + "/Text").GetComponent<Text>().text = GM.message[213 + i];
                }
                showEventCount();
            }
            // -1 marks no previous cell, so the first paint or cursor after a mode change is never
            // skipped as a repeat.
            lastx = lasty = -1;
        }
        // The palette always returns to the first tab.
        setTab(0);
    }

    public void clickSetTab(int tab)
    {
        GC.playSE(70);
        setTab(tab);
    }
    //タブを変更
    public void setTab(int tab)
    {
        // Rebuilds the palette for one tab. A part shows if it matches tab and mode, passes the
        // debug and limited filters, and is free or owned. Ids 53 and 1170 are then hidden, and
        // GM.ALLEVENTOK shows any non-secret part that passed the debug and limited filters,
        // whatever its price or id.
        currentTab = tab;
        for (int i = 0; i < TABMAX; i++)
        {
            if (i == currentTab)
            {
                base.transform.Find("toppanel/tab" + i ).GetComponent<Image>().color = GM.COL_BLUE;
            }
            else
            {
                base.transform.Find("toppanel/tab" + i ).GetComponent<Image>().color = GM.COL_GRAY;
            }
        }

        //タブ以下を作成し直し
        //パーツを更新
        foreach (Transform previewPanelChild in base.transform.Find("toppanel/paletGroup/list/GridGroup/").transform)
        {
            // Old buttons are destroyed at the end of the frame, not at once.
            Destroy(previewPanelChild.gameObject);
        }
        int count = 0;
        foreach (parts eachP in mapParts.partsList)
        {
            if (eachP.tab == currentTab && eachP.mode == editMode)
            {
                if (!eachP.debug||GM.DEBUG)
                {
                    if (!eachP.limited || (eachP.limited && GM.MyData.checkUnLimited()))
                    {
                        bool show = false;
                        if (eachP.price == 0)
                        {
                            show = true;
                        }
                        else if (GM.MyData.checkParts(eachP.id))
                        {
                            show = true;
                        }

                        if (eachP.id == 53)
                            show = false;
                        if (eachP.id == 1170)
                            show = false;

                        if(GM.ALLEVENTOK && !eachP.secret)
                        {
                            show = true;
                        }

                        if (show)
                        {
                            // Each button is named "tp{id}" so that setSelectPartsBar and
                            // changeColor can find it.
                            GameObject g = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("maker/partsBtn"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
                            g.transform.SetParent(base.transform.Find("toppanel/paletGroup/list/GridGroup/"));
                            g.transform.localScale = new Vector3(1, 1, 1);
                            g.transform.localPosition = Vector3.zero;
                            if (editMode == 0)
                            {
                                g.transform.Find("image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + eachP.id.ToString(), typeof(Sprite)) as Sprite;
                            }
                            else
                            {
                                // Event-mode sprites carry the part's current colour, as
                                // p{id}_{nowColor}; map-mode sprites have no colour suffix.
                                g.transform.Find("image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + eachP.id.ToString() + "_" + eachP.nowColor.ToString(), typeof(Sprite)) as Sprite;
                            }
                            if (eachP.color > 1)
                            {
                                g.transform.Find("col").gameObject.SetActive(true);
                            }
                            g.name = "tp" + eachP.id;
                            // Sends the part id to the button's setid_current handler.
                            g.SendMessage("setid_current", eachP.id);
                            count++;
                        }
                    }
                }
            }
        }
        // The width grows 124 per button (100 cell plus 24 spacing), less 15; five buttons give
        // 605. The scroll position is reset to the start.
        base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<RectTransform>().sizeDelta = new Vector2(124 * count - 15, 130);
        base.transform.Find("toppanel/paletGroup/list/GridGroup/").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        setSelectPartsBar();
    }

    public void clickchangeCurrentParts(int id)
    {
        GC.playSE(38);
        changeCurrentParts(id);
    }

    /// <summary>
    /// Picking the part already in hand cycles its colour, and any pick switches to the pen and
    /// drops the event selection. Picking 12 then 12 cycles on the second pick; picking 12, 13, 12
    /// never cycles.
    /// </summary>
    public void changeCurrentParts(int id)
    {
        setPartsToView(id);
        // -1 lets the next drawMapChip paint even on the cell painted last.
        lastx = -1;
        viewPartHelp();
        if (lastParts == id)
        {
            changeColor();
        }
        if (selectedTool != 2)
        {
            changeTool(2, false);
        }
        selectOff();
        lastParts = id;
    }
    //パーツをセットして表示
    void setPartsToView(int id)
    {
        currentParts = mapParts.getPartsByID(id);
        setSelectPartsBar();
    }

    void setPartsToView()
    {
        // The default part when nothing is in hand is 1 in map mode and 1001 in event mode.
        if (currentParts == null)
        {
            currentParts = mapParts.getPartsByID(editMode == 0 ? 1 : 1001);
        }
        setSelectPartsBar();
        viewPartHelp();
    }

    void removeSetSelectPartsBar()
    {
        // Every palette button needs a "select" child; this clears the highlight on all of them.
        foreach (Transform previewPanelChild in base.transform.Find("toppanel/paletGroup/list/GridGroup").transform)
        {
            previewPanelChild.transform.Find("select").gameObject.SetActive(false);
        }
    }

    void setSelectPartsBar()
    {
        if (currentParts != null)
        {
            removeSetSelectPartsBar();
            // The current part may not be on this tab; then no highlight is set.
            if (base.transform.Find("toppanel/paletGroup/list/GridGroup/tp" + currentParts.id))
            {
                base.transform.Find("toppanel/paletGroup/list/GridGroup/tp" + currentParts.id + "/select").gameObject.SetActive(true);
            }
        }
    }

    public override void Update()
    {
        // editTime grows every frame this component updates, even while input is locked, and
        // sendEditTime reports it in whole seconds.
        editTime += Time.deltaTime;
        if (!GM.windowLock && active)
        {
            // Escape closes the share window if open, otherwise asks to quit; it is ignored while
            // a dialogue or the black screen is up.
            if (!GC.dialogueON && !GM.blackScreenON && Input.GetKeyDown(KeyCode.Escape))
            {
                if (!captureWindow)
                {
                    clickQuit();
                }
                else
                {
                    clickShareClose();
                }
            }
            //2本指
            if (AppUtil.GetTouch(1) != TouchInfo.None && !nowDragMove)
            {
                // A second touch takes over unless an object drag is in progress. Each frame
                // starts as not zooming.
                zoomon = false;
                // A newly landed finger resets the pan anchor so the view does not jump.
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    tapStartPoint = (Vector3)Input.touches[0].position;
                    cameraMoveInit(0);
                }
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    tapStartPoint2 = (Vector3)Input.touches[1].position;
                    cameraMoveInit(0);
                    nowTwofinger = true;
                    // originalFingerDistance is the pinch baseline in screen pixels.
                    originalFingerDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
                }

                if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
                {
                    // Pinch: only a distance change beyond 4 px zooms, capped at 200 px. Spreading
                    // the fingers by 100 px gives zoomChange(-0.05), a smaller orthographic size.
                    // The baseline is reset afterwards, so each frame zooms by that frame's change
                    // alone.
                    fingerDiff = Vector3.Distance(Input.touches[0].position, Input.touches[1].position) - originalFingerDistance;
                    Debug.Log(fingerDiff);
                    if (fingerDiff > 4)
                    {
                        zoomChange(-0.1f * ((fingerDiff > 200) ? 200 : fingerDiff) / 200);
                        zoomon = true;
                        cameraMoveInit(0);
                    }
                    else if (fingerDiff < -4)
                    {
                        zoomChange(-0.1f * ((fingerDiff < -200) ? -200 : fingerDiff) / 200);
                        zoomon = true;
                        cameraMoveInit(0);
                    }
                    originalFingerDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
                }

                // Without a pinch this frame, the first finger pans the view.
                if (!zoomon)
                {
                    //一本目の指で移動
                    TouchInfo ti = AppUtil.GetTouch(0);
                    if (ti == TouchInfo.Moved)
                    {
                        moveCamera(0);
                    }
                }

                // Two-finger mode ends when both fingers lift, or when the second one lifts alone.
                if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                {
                    if (Input.touches[1].phase == TouchPhase.Ended || Input.touches[1].phase == TouchPhase.Canceled)
                    {
                        cancelTwoFinger();
                    }
                }
                else if (Input.touches[1].phase == TouchPhase.Ended || Input.touches[1].phase == TouchPhase.Canceled)
                {
                    cancelTwoFinger();
                }

            }
            //1本指
            else
            {
                // One-finger input is ignored until a two-finger gesture has fully ended.
                if (AppUtil.GetTouch(0) != TouchInfo.None && !nowTwofinger)
                {
                    oneFingerFunc();
                }
                else
                {
                    // Lifting the remaining finger after a pinch ends two-finger mode.
                    if (AppUtil.GetTouch(0) == TouchInfo.Ended || AppUtil.GetTouch(0) == TouchInfo.Canceled)
                    {
                        if (nowTwofinger)
                        {
                            cancelTwoFinger();
                        }
                    }
                }
            }
        }
    }

    void cancelTwoFinger()
    {
        // Leaving two-finger mode also hides the target marker.
        nowTwofinger = false;
        targetHide();
    }
    //1本目指でのタッチ
    void oneFingerFunc()
    {
        // A touch counts only inside the map area between the toolbars; the margins are
        // reference-screen pixels scaled to the device. In portrait with ScreenHeight 1280 and
        // screenLong 2560, y must lie between 640 and 1886.
        if ((GM.Landscape == 0 && AppUtil.GetTouchPosition(0).y > (float)GM.screenLong * 320 / GM.ScreenHeight && AppUtil.GetTouchPosition(0).y < (float)(GM.screenLong) * (GM.ScreenHeight - 337) / GM.ScreenHeight) || (GM.Landscape == 1 && AppUtil.GetTouchPosition(0).x < GM.screenLong - (float)GM.screenLong * 260 / GM.ScreenWidth && AppUtil.GetTouchPosition(0).y < (float)(GM.screenShort) * (GM.ScreenHeight - 215) / GM.ScreenHeight && AppUtil.GetTouchPosition(0).y > (float)(GM.screenShort) * 120 / GM.ScreenHeight))
        {
            inAreaToch = true;
            TouchInfo ti = AppUtil.GetTouch(0);
            switch (ti)
            {
                case TouchInfo.Began:
                    // A new touch resets the stroke flags and starts the delayed dispatch; tool
                    // actions run only after singleTapDelayDone sets oneFinger.
                    startPoint = AppUtil.GetTouchPosition(0);
                    moved = false;
                    oneFinger = false;
                    inAreaToch = true;
                    tapCanceled = false;
                    drawed = false;
                    singleTapDelay();
                    break;
                case TouchInfo.Moved:
                    // Drag step for the current tool; tools 0, 6 and 8 do nothing while moving.
                    if (oneFinger)
                    {
                        switch (selectedTool)
                        {
                            case 0:
                                break;
                            case 1:
                                moveObject();
                                break;
                            case 2:
                                drawMapChip(1);
                                break;
                            case 3:
                                eraseChip(1);
                                break;
                            case 4:
                                moveCamera(0);
                                break;
                            case 5:
                                dragZoom();
                                break;
                            case 7:
                                selectTarget();
                                break;
                        }
                    }
                    // endPoint is updated after the tool step, so moveObject measures from the
                    // touch start to the previous frame's point.
                    endPoint = AppUtil.GetTouchPosition(0);
                    break;
                case TouchInfo.Ended:
                case TouchInfo.Canceled:
                    if (oneFinger)
                    {
                        switch (selectedTool)
                        {
                            case 1:
                                moveDone();
                                break;
                            case 2:
                                penDone();
                                break;
                            case 3:
                                eraseDone();
                                break;
                            case 6:
                                linkDone();
                                break;
                            case 7:
                                targetDone();
                                break;
                        }
                    }
                    // Marks the touch as over, so a dispatch that has not fired yet does nothing.
                    tapCanceled = true;
                    break;
            }
        }
        else
        {
            // A touch that begins outside the map area clears inAreaToch. One that began inside
            // and ends outside still finishes its tool action.
            TouchInfo ti = AppUtil.GetTouch(0);
            switch (ti)
            {
                case TouchInfo.Began:
                    inAreaToch = false;
                    break;
                case TouchInfo.Ended:
                case TouchInfo.Canceled:
                    if (inAreaToch)
                    {
                        switch (selectedTool)
                        {
                            case 1:
                                moveDone();
                                break;
                            case 2:
                                penDone();
                                break;
                            case 3:
                                eraseDone();
                                break;
                            case 6:
                                linkDone();
                                break;
                            case 7:
                                targetDone();
                                break;
                        }
                        tapCanceled = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Delays the start of a tool action so that a second finger or a quick release can cancel it:
    /// 0.07 s in map mode, a near-zero wait in event mode. If neither happened, it marks a
    /// one-finger stroke, records the permit state for undo and starts the tool.
    /// </summary>
    IEnumerator singleTapDelayDone()
    {
        if (editMode == 1)
        {
            yield return new WaitForSeconds(0.0001f);
        }
        else
        {
            yield return new WaitForSeconds(0.07f);
        }
        if (!tapCanceled && !this.nowTwofinger)
        {
            this.oneFinger = true;
            this.nowDragMove = false;
            this.permitionBeforeDone = this.card.permit;
            switch (this.selectedTool)
            {
                case 0:
                    this.selectObject();
                    yield break;
                case 1:
                    this.nowDragMove = true;
                    this.selectObject();
                    yield break;
                case 2:
                    // Each pen or eraser stroke gets a fresh paintPoint list; saveMapToolUndo
                    // fills it and penDone or eraseDone commits it.
                    this.putxy = new List<paintPoint>();
                    this.drawMapChip(0);
                    yield break;
                case 3:
                    this.putxy = new List<paintPoint>();
                    this.eraseChip(0);
                    yield break;
                case 4:
                    this.cameraMoveInit(0);
                    yield break;
                case 5:
                    this.dragZoomInit();
                    yield break;
                case 6:
                    this.selectLink();
                    yield break;
                case 7:
                    this.DrawTarget(false);
                    this.selectTarget();
                    yield break;
                default:
                    yield break;
            }
        }
        yield break;
    }

    private void penDone()
    {
        // Event mode places the event on release at the last cell under the finger. Map mode only
        // commits the stroke's undo entry if something was painted.
        if (editMode == 1)
        {
            Vector3 posxy = checkGrid();
            if (lastx != -1)
            {
                targetHide();
            }
            if (posxy.z != -999f)
            {
                targetHide();
                // The event count is capped by getMaxEvent; at the cap a help message shows and
                // the selection clears.
                if (map.eventData.Count < GM.MyData.getMaxEvent())
                {
                    removeOutLine(nowSelectedEvent);
                    putEvents(posxy, px, py);
                    selectSet();
                    if (nowSelectedEvent != null && mapParts.getPartsByID(nowSelectedEvent.id).id == 1066)
                    {
                        // Part 1066 plays the KSOUNDS clip indexed by the event's colour.
                        mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[nowSelectedEvent.color]);
                    }

                }
                else
                {
                    setHelpText(347);
                    selectOff();
                }
                showEventCount();
            }
        }
        else
        {
            if (this.drawed)
            {
                this.saveMapToolUndoDone();
            }
        }
    }

    private void eraseDone()
    {
        if (editMode != 1)
        {
            if (this.drawed)
            {
                this.saveMapToolUndoDone();
            }
        }
    }

    /// <summary>
    /// Only once selectLink has set a link does the tool go back to select, reselecting the event
    /// that was being linked.
    /// </summary>
    private void linkDone()
    {
        if (linkDoneFlg)
        {
            changeTool(1, false);
            this.nowSelectedEvent = this.linkEventtmp;
            this.selectSet();
        }
    }

    /// <summary>
    /// Stores the cell under the finger as the selected event's target, recording undo first; off
    /// the grid the old target is redrawn. changeTool(7) then hits the repeat-7 case and returns to
    /// the select tool with the selection kept.
    /// </summary>
    private void targetDone()
    {
        this.changeThisMap();
        // Records the event change together with its current cell.
        this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
        Vector3 vector = this.checkGrid();
        this.targetHide();
        if (vector.z != -999f)
        {
            this.nowSelectedEvent.targetx = this.px;
            this.nowSelectedEvent.targety = this.py;
            this.targetShow(this.px, this.py);
        }
        else
        {
            this.DrawTarget(true);
        }
        this.changeTool(7);
    }

    /// <summary>
    /// Starts the delayed dispatch for this touch and stores its handle in tapCoroutine.
    /// </summary>
    public void singleTapDelay()
    {
        if (tapCoroutine != null)
        {
            tapCoroutine = null;
        }
        tapCoroutine = StartCoroutine(singleTapDelayDone());
    }

    public void clickHideButton()
    {
        GC.playSE(70);
        changeHideMode(!hideMode);
    }

    /// <summary>
    /// Hide mode makes placed chips see-through: Seethrough switches to a transparent shader, and
    /// all three materials drop to alpha 0.25. The button turns grey while hiding.
    /// </summary>
    void changeHideMode(bool mode)
    {
        hideMode = mode;
        if (hideMode)
        {
            Seethrough.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
            Seethrough.color = new Color(1f, 1f, 1f, 0.25f);
            Seethrough2.color = new Color(1f, 1f, 1f, 0.25f);
            Seethrough3.color = new Color(1f, 1f, 1f, 0.25f);
            base.transform.Find("bottompanel/bar/hide").GetComponent<Image>().color = GM.COL_GRAY;
        }
        else
        {
            Seethrough.shader = Shader.Find("Legacy Shaders/Diffuse");
            Seethrough.color = new Color(1f, 1f, 1f, 1f);
            Seethrough2.color = new Color(1f, 1f, 1f, 1f);
            Seethrough3.color = new Color(1f, 1f, 1f, 1f);
            base.transform.Find("bottompanel/bar/hide").GetComponent<Image>().color = GM.COL_YELLOW;
        }
    }

    public void clickCameraView()
    {
        GC.playSE(70);
        setCameraView();
    }

    //カメラ角度変形
    public void setCameraView()
    {
        // Toggles between two views. The top-down view puts the camera 13 units up, looking
        // straight down, with the rotation bar hidden. The other view is the angled one set by
        // zoomBarObj.
        this.cameraView = !this.cameraView;
        if (this.cameraView)
        {
            this.mapCamera.transform.localPosition = new Vector3(-0.8f, 13f, 0.8f);
            this.mapCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            base.transform.Find("bottompanel/bar/barbtn").gameObject.SetActive(false);
            base.transform.Find("bottompanel/bar/view/1").gameObject.SetActive(true);
            base.transform.Find("bottompanel/bar/view/0").gameObject.SetActive(false);
            return;
        }

        this.zoomBarObj.cameraRotation();

        base.transform.Find("bottompanel/bar/barbtn").gameObject.SetActive(true);
        base.transform.Find("bottompanel/bar/view/0").gameObject.SetActive(true);
        base.transform.Find("bottompanel/bar/view/1").gameObject.SetActive(false);
    }

    void cameraMoveInit(int pointer)
    {
        // Anchors a pan at the world point under the finger, 10 units in front of the camera.
        tapStartPoint = mapCamera.ScreenToWorldPoint(new Vector3(AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y, 10));
    }

    void moveCamera(int pointer)
    {
        // Shifts the target by how far the world point under the finger moved since the anchor,
        // then re-anchors. A move is refused if it leaves half a map width either side or the
        // map's depth. With xsize 10 and ysize 10, x must lie in [-8, 24) and z in (-16, 0]; the
        // half widths use integer division.
        Vector3 tempTapped = mapCameraTarget.transform.localPosition + tapStartPoint
            - mapCamera.ScreenToWorldPoint(new Vector3(AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y, 10));
        if (tempTapped.x >= -map.xsize / 2 * 1.6f && tempTapped.x < map.xsize * 1.6f + map.xsize / 2 * 1.6f
            && tempTapped.z <= 0 && tempTapped.z > map.ysize * 1.6f * -1)
        {
            mapCameraTarget.transform.localPosition = tempTapped;
            tapStartPoint = mapCamera.ScreenToWorldPoint(new Vector3(AppUtil.GetTouchPosition(pointer).x, AppUtil.GetTouchPosition(pointer).y, 10));
            // The pan position is kept for returnFromPreview.
            mapCameraTemp = mapCameraTarget.transform.localPosition;
        }
    }

    /// <summary>
    /// Adds p, clamps the result to [0, 1] and applies it; a negative p zooms in.
    /// </summary>
    public void zoomChange(float p)
    {
        this.cameraZoomPercent += p;
        this.cameraZoomPercent = ((this.cameraZoomPercent <= 0f) ? 0f : this.cameraZoomPercent);
        this.cameraZoomPercent = ((this.cameraZoomPercent >= 1.0f) ? 1.0f : this.cameraZoomPercent);
        this.zoomChange();
    }
    public void zoomChange()
    {
        // The orthographic size runs from 3 at 0 up to 53 at 1.
        this.mapCamera.orthographicSize = 50f * this.cameraZoomPercent + 3f;
        this.cameraZoomTemp = this.cameraZoomPercent;
    }

    //ズームバー操作
    public void dragZoomInit()
    {
        // Stores a screen point, not a world point, for dragZoom.
        tapStartPoint = AppUtil.GetTouchPosition(0);
    }
    public void dragZoom()
    {
        // A vertical drag zooms: each frame's delta is divided by 200 and scaled by -0.2, so
        // moving up 50 px gives -0.05 (zoom in). Only a downward delta is capped, at 200 px, which
        // is +0.2 per frame.
        float tmp = AppUtil.GetTouchPosition(0).y - tapStartPoint.y;
        tapStartPoint = AppUtil.GetTouchPosition(0);
        zoomChange(-0.2f * ((tmp < -200) ? -200 : tmp) / 200);
    }

    void showEventCount()
    {
        // Shows used events over the allowed maximum, for example 12/50.
        base.transform.Find("toppanel/mode1/max").GetComponent<Text>().text = map.eventData.Count + "/" +  GM.MyData.getMaxEvent();
    }

    public void viewPartHelp()
    {
        // bottomViewMode true tells changeColor to act on the palette part, not a selected event.
        // The part's title and description show for 5 s.
        bottomViewMode = true;
        hidebottomPanel();
        setHelpText("<color=#E5BD1FFF>" + currentParts.getTitle() + "</color>\n<size=32>" + currentParts.getDescription() + "</size>", 5f);
    }
    //選択しているイベントを画面下部に表示
    public void viewBottomPanelEventSelect()
    {
        // Builds the bottom panel for the selected event from its part's flags. Buttons are laid
        // out in a fixed order (target, link, content, message2, message, init), and each one
        // shown takes the next slot.
        if (nowSelectedEvent != null)
        {
            // false routes changeColor to the colour window for this event.
            bottomViewMode = false;
            parts tmpParts = mapParts.getPartsByID(nowSelectedEvent.id);
            base.transform.Find("bottompanel/modify/").gameObject.SetActive(true);
            base.transform.Find("bottompanel/titleTx").gameObject.SetActive(true);
            base.transform.Find("bottompanel/descTx").gameObject.SetActive(true);
            base.transform.Find("bottompanel/fill").gameObject.SetActive(false);
            // originalIDs 49 and 1 are the two events setPlayerAndGoal adds. The delete button is
            // hidden for them, and eraseEvent() refuses them too.
            if (mapParts.getPartsByID(nowSelectedEvent.id).originalID == 49 || mapParts.getPartsByID(nowSelectedEvent.id).originalID == 1)
            {
                showBottomTool("delete", false);
            }
            else
            {
                showBottomTool("delete", true);
            }
            int optionCount = 0;
            if (tmpParts.target == 1)
            {
                optionCount = setOptionPosition("target", optionCount);
                showBottomTool("target", true);
            }
            else
            {
                showBottomTool("target", false);
            }
            if (tmpParts.link)
            {
                optionCount = setOptionPosition("link", optionCount);
                showBottomTool("link", true);
                if (tmpParts.energy)
                {
                    // Energy parts show Image2 on the link button instead of Image.
                    base.transform.Find("bottompanel/link/Image").gameObject.SetActive(false);
                    base.transform.Find("bottompanel/link/Image2").gameObject.SetActive(true);
                }
                else
                {
                    base.transform.Find("bottompanel/link/Image").gameObject.SetActive(true);
                    base.transform.Find("bottompanel/link/Image2").gameObject.SetActive(false);
                }
            }
            else
            {
                showBottomTool("link", false);
            }
            if (tmpParts.content)
            {
                optionCount = setOptionPosition("content", optionCount);
                showBottomTool("content", true);
                changeContentImage();
            }
            else
            {
                showBottomTool("content", false);
            }
            base.transform.Find("bottompanel/message/link").gameObject.SetActive(false);
            base.transform.Find("bottompanel/message2/link").gameObject.SetActive(false);
            // Only part 1065 has a second message. The link badge sits on message2 when message2
            // has text, and on message when message2 is empty.
            if (tmpParts.id == 1065)
            {
                if (nowSelectedEvent.message2 != string.Empty)
                {
                    base.transform.Find("bottompanel/message2/link").gameObject.SetActive(true);
                }
                else
                {
                    base.transform.Find("bottompanel/message2/link").gameObject.SetActive(false);
                }
                optionCount = setOptionPosition("message2", optionCount);
                showBottomTool("message2", true);
            }
            else
            {
                showBottomTool("message2", false);
            }
            if (tmpParts.message)
            {
                optionCount = setOptionPosition("message", optionCount);
                showBottomTool("message", true);
                if (tmpParts.id == 1065 && nowSelectedEvent.message2 == string.Empty)
                {
                    base.transform.Find("bottompanel/message/link").gameObject.SetActive(true);
                }
            }
            else
            {
                showBottomTool("message", false);
            }
            base.transform.Find("bottompanel/messageE").gameObject.SetActive(false);
            if (tmpParts.initpos == 1)
            {
                optionCount = setOptionPosition("init", optionCount);
                // Syncs the init on and off buttons with the event's flag.
                changeButton(nowSelectedEvent.initposition);
                showBottomTool("init", true);
            }
            else
            {
                showBottomTool("init", false);
            }
            // The colour change button appears only for parts with more than one colour.
            if (tmpParts.color > 1)
            {
                base.transform.Find("bottompanel/modify/change").gameObject.SetActive(true);
            }
            else
            {
                base.transform.Find("bottompanel/modify/change").gameObject.SetActive(false);
            }
            base.transform.Find("bottompanel/titleTx").GetComponent<Text>().text = tmpParts.getTitle();
            base.transform.Find("bottompanel/descTx").GetComponent<Text>().text = tmpParts.getDescription();
            // The preview sprite uses the event's own colour, as p{id}_{color}.
            base.transform.Find("bottompanel/modify/image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + tmpParts.id.ToString() + "_" + nowSelectedEvent.color.ToString(), typeof(Sprite)) as Sprite;

        }
        else
        {
            hidebottomPanel();
        }
    }

    void showBottomTool(String tool, bool sw)
    {
        // Shows or hides one bottom-panel child by name.
        base.transform.Find("bottompanel/" + tool).gameObject.SetActive(sw);
    }
    //下部パネルを非表示
    public void hidebottomPanel()
    {
        // Hides every event option. The fill button stays visible only in map mode with the pen or
        // eraser, the two tools fillAll serves.
        hideSelectLayer();
        base.transform.Find("bottompanel/modify/").gameObject.SetActive(false);
        base.transform.Find("bottompanel/delete").gameObject.SetActive(false);
        base.transform.Find("bottompanel/link").gameObject.SetActive(false);
        base.transform.Find("bottompanel/titleTx").gameObject.SetActive(false);
        base.transform.Find("bottompanel/descTx").gameObject.SetActive(false);
        base.transform.Find("bottompanel/content").gameObject.SetActive(false);
        base.transform.Find("bottompanel/init").gameObject.SetActive(false);
        base.transform.Find("bottompanel/target").gameObject.SetActive(false);
        base.transform.Find("bottompanel/message").gameObject.SetActive(false);
        base.transform.Find("bottompanel/messageE").gameObject.SetActive(false);
        base.transform.Find("bottompanel/message2").gameObject.SetActive(false);
        if (editMode == 0 & (selectedTool == 2 || selectedTool == 3))
        {
            base.transform.Find("bottompanel/fill").gameObject.SetActive(true);
        }
        else
        {
            base.transform.Find("bottompanel/fill").gameObject.SetActive(false);
        }
        hideRotationArrow();
    }
    //下部パネルのボタン表示位置を調整
    int setOptionPosition(string s, int count)
    {
        // Shows the button and, in portrait, puts it in slot count at x = -191 - 105 * count, so
        // slots 0, 1 and 2 sit at -191, -296 and -401. Landscape keeps the prefab position.
        // Returns the next slot.
        base.transform.Find("bottompanel/" + s).gameObject.SetActive(true);
        if (GM.Landscape == 0)
        {
            base.transform.Find("bottompanel/" + s).GetComponent<RectTransform>().anchoredPosition = new Vector2(-191 - (count * 105), 80);
        }
        return count + 1;
    }

    public void clickContent()
    {
        // Records undo, then cycles content through 0 to 5 and back to 0.
        GC.playSE(70);
        this.changeThisMap();
        this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
        nowSelectedEvent.content = ((nowSelectedEvent.content + 1 > 5) ? 0 : nowSelectedEvent.content + 1);
        this.changeContentImage();
    }

    void changeContentImage()
    {
        // Content 0 shows a text label and no sprite. Values 1 to 5 each show the colour-0 sprite
        // of a fixed part id.
        int cid = 0;
        base.transform.Find("bottompanel/content/Text").GetComponent<Text>().text = "";
        switch (nowSelectedEvent.content)
        {
            case 0:
                base.transform.Find("bottompanel/content/image").GetComponent<Image>().sprite = null;
                base.transform.Find("bottompanel/content/Text").GetComponent<Text>().text = GM.message[632];
                return;
            case 1:
                cid = 1007;
                break;
            case 2:
                cid = 1008;
                break;
            case 3:
                cid = 1011;
                break;
            case 4:
                cid = 1009;
                break;
            case 5:
                cid = 1006;
                break;
            default:
                break;
        }
        base.transform.Find("bottompanel/content/image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + cid.ToString() + "_0", typeof(Sprite)) as Sprite;
    }

    //Colorボタンをクリック
    public void changeColor()
    {
        // Marks the map changed. With an event selected, opens the colour window for a
        // multi-colour part; otherwise cycles the palette part's colour by (nowColor + 2 > color)
        // ? 0 : nowColor + 1. With color 3 that steps 0, 1, 2, 0.
        this.changeThisMap();
        if (!this.bottomViewMode)
        {
            if (mapParts.getPartsByID(this.nowSelectedEvent.id).color > 1)
            {
                this.partsColorWindow.showStart(this.nowSelectedEvent, this.mapParts.getPartsByID(this.nowSelectedEvent.id));
                return;
            }
        }
        else if (this.currentParts.color > 1)
        {
            this.currentParts.nowColor = ((this.currentParts.nowColor + 2 > this.currentParts.color) ? 0 : (this.currentParts.nowColor + 1));
            base.transform.Find("bottompanel/modify/image").GetComponent<Image>().sprite = (Resources.Load("partsSprite/p" + this.currentParts.id.ToString() + "_" + this.currentParts.nowColor.ToString(), typeof(Sprite)) as Sprite);
            // Updates the matching palette button, tp{id}, so it shows the new colour too.
            base.transform.Find("toppanel/paletGroup/list/GridGroup/tp" + this.currentParts.id + "/image").GetComponent<Image>().sprite = (Resources.Load("partsSprite/p" + this.currentParts.id.ToString() + "_" + this.currentParts.nowColor, typeof(Sprite)) as Sprite);
            if (currentParts.id == 1066)
            {
                mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[currentParts.nowColor]);
            }
        }
    }
    //色が変更された時
    public void changeColorDone(int nowColor)
    {
        // Rebuilds the object only on a real change, because the prefab comes from the colour.
        if (nowColor != nowSelectedEvent.color)
        {
            nowSelectedEvent.color = nowColor;
            viewBottomPanelEventSelect();
            rePlaceEventObject();
            setOutLine(nowSelectedEvent);
            if (mapParts.getPartsByID(nowSelectedEvent.id).id == 1066)
            {
                mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[nowSelectedEvent.color]);
            }
        }
    }
    //初期スタートイベントの設定
    public void clickInitPos(bool onoff)
    {
        // Records undo and sets the flag, then updates the buttons, the object's look and the
        // link-line colours, which depend on initposition for some parts.
        GC.playSE(70);
        changeThisMap();
        this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
        nowSelectedEvent.initposition = onoff;
        changeButton(onoff);
        this.setInitPosition(nowSelectedEvent.x, nowSelectedEvent.y);
        checkDrawLine();
    }

    /// <summary>
    /// The init control has two children, "0" shown when off and "1" shown when on.
    /// </summary>
    public void changeButton(bool onoff)
    {
        if (onoff)
        {
            base.transform.Find("bottompanel/init/0").gameObject.SetActive(false);
            base.transform.Find("bottompanel/init/1").gameObject.SetActive(true);
        }
        else
        {
            base.transform.Find("bottompanel/init/0").gameObject.SetActive(true);
            base.transform.Find("bottompanel/init/1").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Converts a grid cell to world space as (x, y) → (1.6x, -1.6y); for example, (3, 2) becomes
    /// (4.8, -3.2).
    /// </summary>
    public void setInitPosition(int x, int y)
    {
        setInitPosition(x * 1.6f, y * -1.6f);
    }

    /// <summary>
    /// Places the selected event's object at world (x, 0, y) and shows its initposition state in a
    /// part-specific way. It always acts on nowSelectedEvent, so callers must set that first.
    /// </summary>
    public void setInitPosition(float x, float y)
    {
        if (nowSelectedEvent.id == 1022)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/candle/on").gameObject.SetActive(nowSelectedEvent.initposition);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
        }
        else if ((nowSelectedEvent.id == 1004 && nowSelectedEvent.color >= 5) || nowSelectedEvent.id == 1075)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            // Door animators are set from a short coroutine.
            StartCoroutine(make2Door("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/", nowSelectedEvent.initposition));
        }
        else if (nowSelectedEvent.id == 1029)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e").transform.rotation = Quaternion.Euler(0, (nowSelectedEvent.initposition ? 180 : 0), 0);
        }
        else if (nowSelectedEvent.id == 1016)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/needle").localPosition = new Vector3(0, (nowSelectedEvent.initposition ? 0 : 1) * 1f, 0);
        }
        else if (nowSelectedEvent.id == 1070)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/led").gameObject.SetActive(nowSelectedEvent.initposition);
        }
        else if (nowSelectedEvent.id == 1004 || nowSelectedEvent.id == 1019 || nowSelectedEvent.id == 1017 || nowSelectedEvent.id == 1018)
        {
            // These parts are lowered while initposition is set: 1004 by 1.6, 1018 by 0.2, and
            // 1019 and 1017 by 0.8.
            float diff = (nowSelectedEvent.id == 1004) ? -1.6f : -0.8f;
            if (nowSelectedEvent.id == 1018) diff = -0.2f;
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, (nowSelectedEvent.initposition ? 1 : 0) * diff, y);
        }
        else if (nowSelectedEvent.id == 1074)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            StartCoroutine(downBridge("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/", nowSelectedEvent.initposition));
        }
        else if (nowSelectedEvent.id == 1077)
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/e/fire").gameObject.SetActive(nowSelectedEvent.initposition);
        }
        else
        {
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.localPosition = new Vector3(x, 0, y);
            // originalID 2 gets a circle under its cb child while initposition is set; cb exists
            // only for originalIDs 2 and 28, which makeEventObject gives it.
            if (nowSelectedEvent.originalID == 2)
            {
                //離れたときのための逃げる範囲
                if (nowSelectedEvent.initposition)
                {
                    // The circle is added only when missing, so repeated calls never stack
                    // circles.
                    if (mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle") == null)
                    {
                        GameObject newObj;
                        newObj = (GameObject)GameObject.Instantiate(Resources.Load("monsters/circle"), new Vector3(0.0f, 0.0f, 0.0f), Quaternion.Euler(0, 0, 0));
                        newObj.transform.SetParent(mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb").transform);
                        newObj.transform.localPosition = new Vector3(0, 0, 0);
                        newObj.transform.rotation = Quaternion.Euler(90, 45, 0);
                        newObj.name = "circle";
                    }
                }
                else
                {
                    if (mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle") != null)
                    {
                        Destroy(mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id + "/cb/circle").gameObject);
                    }
                }
            }
        }
    }

    private IEnumerator make2Door(string es, bool initpos)
    {
        // After 0.01 s, sets both door animators' "open" flag, provided door1 exists.
        yield return new WaitForSeconds(0.01f);
        if (mapEdit.transform.Find(es + "door1") != null)
        {
            mapEdit.transform.Find(es + "door1").GetComponent<Animator>().SetBool("open", initpos);
            mapEdit.transform.Find(es + "door2").GetComponent<Animator>().SetBool("open", initpos);
        }
        yield break;
    }

    private IEnumerator downBridge(string es, bool initpos)
    {
        // After 0.01 s, tweens the bridge's X rotation to 90 (flag set) or 0 over 0.3 s, provided
        // the bridge exists.
        yield return new WaitForSeconds(0.01f);
        if (mapEdit.transform.Find(es + "bridge") != null)
        {
            if (initpos)
            {
                LeanTween.rotateX(mapEdit.transform.Find(es + "bridge").gameObject, 90, 0.3f);
            }
            else
            {
                LeanTween.rotateX(mapEdit.transform.Find(es + "bridge").gameObject, 0, 0.3f);
            }
        }
        yield break;
    }

    public void fillAll()
    {
        // After confirmation, records the whole grid for undo. With the eraser it then clears
        // every chip; otherwise it puts the current part in every cell.
        GC.playSE(70);
        mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
        {
            if (success)
            {
                this.permitionBeforeDone = this.card.permit;
                this.changeThisMap();
                this.saveEventToolUndoFill();
                for (int j = 0; j < this.map.ysize; j++)
                {
                    for (int i = 0; i < this.map.xsize; i++)
                    {
                        if (this.selectedTool == 3)
                        {
                            if (this.map.mapchip[i + j * this.map.xsize] != 0)
                            {
                                UnityEngine.Object.DestroyImmediate(this.mapEdit.transform.Find("mapLayer/m" + (i + j * this.map.xsize).ToString()).gameObject);
                                this.map.mapchip[i + j * this.map.xsize] = 0;
                            }
                        }
                        else
                        {
                            // putParts replaces any chip already in the cell.
                            this.putParts(new Vector3((float)i * 1.6f, 0f, (float)j * 1.6f * -1f), i, j);
                        }
                    }
                }
            }
        }), GM.message[329]);
    }

    //グリッドのどのマスかを判定
    private Vector3 checkGrid()
    {
        // Raycasts the first touch against worldPlane, snaps the hit to the cell centre and writes
        // the cell into px and py. For a hit at x 3.5, z -5.0: (3.5 + 0.8) / 1.6 truncates to 2,
        // giving x = 3.2; (-5.0 - 0.8) / 1.6 truncates to -3, giving z = -4.8; so px = 2 and py =
        // 3. A miss returns z = -999 and leaves px and py unchanged.
        Ray ray = mapCamera.ScreenPointToRay(AppUtil.GetTouchPosition(0));
        RaycastHit raycast;
        int layerMask = 1 << LayerMask.NameToLayer(("worldPlane"));
        if (Physics.Raycast(ray, out raycast, Mathf.Infinity, layerMask))
        {
            Vector3 vector3 = raycast.point;
            vector3.x = (int)((vector3.x + 0.8f) / 1.6f) * 1.6f;
            vector3.z = (int)((vector3.z - 0.8f) / 1.6f) * 1.6f;
            // The 0.08 nudge keeps a snapped value such as 3.2 from dividing to just under 2 and
            // truncating to 1.
            px = (int)((vector3.x + 0.08f) / 1.6f);
            py = (int)((vector3.z - 0.08f) / 1.6f) * -1;
            return vector3;
        }
        else
        {
            return new Vector3(-999, -999, -999);
        }
    }

    private Vector3 checkObj(string layername)
    {
        // Snaps like checkGrid, but from the hit object's local position, so a tap anywhere on a
        // tall object resolves to its own cell. A hit on "wall" uses the wall's parent. It also
        // records the touch point for eraseChip's movement test.
        Ray ray = mapCamera.ScreenPointToRay(AppUtil.GetTouchPosition(0));
        int layerMask = 1 << LayerMask.NameToLayer((layername));
        RaycastHit raycast = new RaycastHit();
        if (Physics.Raycast(ray, out raycast, Mathf.Infinity, layerMask))
        {
            lastErasePoint = AppUtil.GetTouchPosition(0);
            GameObject hitObj = raycast.collider.gameObject;
            if ((raycast.collider.gameObject).name == "wall")
            {
                hitObj = raycast.collider.gameObject.transform.parent.gameObject;
            }
            Vector3 vector3 = hitObj.transform.localPosition;
            vector3.x = (int)((vector3.x + 0.8f) / 1.6f) * 1.6f;
            vector3.z = (int)((vector3.z - 0.8f) / 1.6f) * 1.6f;
            px = (int)((vector3.x + 0.08f) / 1.6f);
            py = (int)((vector3.z - 0.08f) / 1.6f) * -1;
            return vector3;
        }
        else
        {
            return new Vector3(-999, -999, -999);
        }
    }

    private void selectTarget()
    {
        // Shows the marker at the cell last written to px and py and remembers that cell.
        targetShow(px, py);
        lastx = px;
        lasty = py;
    }

    private void allResetTarget()
    {
        targetHide();
    }

    void selectLink()
    {
        // Link-mode tap on an object in eventLayer. On a link-hole event, tapping the selected
        // event clears its link; another target is accepted if no loop results, otherwise help 165
        // shows. On any other cell, tapping the selected event clears its link and other taps show
        // help 152. Success sets linkDoneFlg for linkDone.
        Debug.Log("RINKLU");
        linkDoneFlg = false;
        if (checkObj("eventLayer").z != -999f)
        {
            localEvent le = map.isEventExistLinkHole(px, py);
            if (le != null)
            {
                if (mapParts.getPartsByID(le.id).linkhole)
                {
                    Debug.Log("接続OK" + le.mapid);
                    if (le == nowSelectedEvent)
                    {
                        this.changeThisMap();
                        this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
                        nowSelectedEvent.linkTarget = null;
                        linkEventtmp = nowSelectedEvent;
                        linkDoneFlg = true;
                        GC.playSE(67);
                    }
                    else if (checkLoopLink(le, nowSelectedEvent))
                    {
                        GC.playSE(72);
                        this.changeThisMap();
                        this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
                        nowSelectedEvent.linkTarget = le;
                        linkEventtmp = nowSelectedEvent;
                        linkDoneFlg = true;
                    }
                    else
                    {
                        setHelpText(165);
                    }
                    return;
                }
            }
            else
            {
                le = map.isEventExist(px, py);
                if (le == nowSelectedEvent)
                {
                    this.changeThisMap();
                    this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
                    nowSelectedEvent.linkTarget = null;
                    linkEventtmp = nowSelectedEvent;
                    linkDoneFlg = true;
                }
                else
                {
                    setHelpText(152);
                }
            }
        }
    }

    /// <summary>
    /// Follows linkTarget from the proposed target; reaching the selected event means the new link
    /// would close a loop. Example: A links to B, and linking B to A walks from A to B and returns
    /// false. A chain that ends in null returns true.
    /// </summary>
    bool checkLoopLink(localEvent linkTargetEvent, localEvent nowSelectedEvent)
    {
        if (linkTargetEvent.linkTarget == null)
        {
            return true;
        }
        if (linkTargetEvent.linkTarget == nowSelectedEvent)
        {
            return false;
        }
        else
        {
            return checkLoopLink(linkTargetEvent.linkTarget, nowSelectedEvent);
        }
    }
    //イベント選択
    private void selectObject()
    {

        // Accepts a hit on an event object or on the grid. Inside the map it selects the events in
        // that cell, or clears the selection on an empty cell. A miss clears the selection.
        DeleteLinkLine();
        if (checkObj("eventLayer").z != -999f || checkGrid().z != -999f)
        {
            if (px >= 0 && px < map.xsize && py >= 0 && py < map.ysize)
            {
                DrawTarget(false);
                // The list of every event standing in the touched cell.
                nowSelectedEventMulti = map.isEventExists(px, py);
                //選んだ座標に存在するイベント
                if (nowSelectedEventMulti.Count > 0)
                {
                    this.GC.playSE(38);
                    selectObj();
                }
                else
                {
                    hideSelectLayer();
                    this.hideSelectBox();
                    this.nowSelectedEvent = null;
                    this.lastSelectEvent = null;
                    this.hideRotationArrow();
                    this.hidebottomPanel();
                    this.GC.playSE(67);
                }
            }
            lastx = px;
            lasty = py;
        }
        else
        {
            selectOff();
        }
    }

    void selectObj()
    {
        // Chooses between events stacked in one cell. Afterwards index 0 is the selected event
        // when selectBottom is false, and index 1 when it is true; the other one shows on the tab
        // that clickTab uses to switch. Only the first two entries are used.
        localEvent tmp = nowSelectedEvent;
        if (nowSelectedEventMulti.Count == 1)
        {
            nowSelectedEvent = nowSelectedEventMulti[0];
            selectBottom = false;
            hideSelectLayer();
        }
        else
        {
            if (!this.selectBottom)
            {
                // Not selecting the bottom: take entry 0 if its dualput or raftput is 2, otherwise
                // take entry 1 and swap it into slot 0.
                if (nowSelectedEventMulti[0].dualput == 2 || nowSelectedEventMulti[0].raftput == 2)
                {
                    this.nowSelectedEvent = nowSelectedEventMulti[0];
                }
                else
                {
                    this.nowSelectedEvent = nowSelectedEventMulti[1];
                    localEvent item = nowSelectedEventMulti[0];
                    nowSelectedEventMulti[0] = nowSelectedEventMulti[1];
                    nowSelectedEventMulti[1] = item;
                }
            }
            else if (nowSelectedEventMulti[0].dualput == 1 || nowSelectedEventMulti[0].raftput == 1)
            {
                this.nowSelectedEvent = nowSelectedEventMulti[0];
                localEvent item = nowSelectedEventMulti[0];
                nowSelectedEventMulti[0] = nowSelectedEventMulti[1];
                nowSelectedEventMulti[1] = item;
            }
            else
            {
                this.nowSelectedEvent = nowSelectedEventMulti[1];
            }
            showSelectLayer();
        }
        if (tmp != nowSelectedEvent)
        {
            removeOutLine(tmp);
        }
        selectSet();
        showRotationArrow();
        // The cell at selection time; moveDone compares against it to tell a move from a tap.
        this.selectObjFirst.x = (float)this.nowSelectedEvent.x;
        this.selectObjFirst.y = (float)this.nowSelectedEvent.y;
        DrawTarget(true);
        if (mapParts.getPartsByID(nowSelectedEvent.id).id == 1066)
        {
            mainController.GC.audioSource.PlayOneShot(mainController.GC.KSOUNDS[nowSelectedEvent.color]);
        }
    }

    void showSelectLayer()
    {
        // Shows the unselected event of the pair: entry 1 on the bottom-panel tab, or entry 0 on
        // the top tab.
        if (!selectBottom)
        {
            base.transform.Find("tab").gameObject.SetActive(false);
            base.transform.Find("bottompanel/tab").gameObject.SetActive(true);
            base.transform.Find("bottompanel/tab/Image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + nowSelectedEventMulti[1].id.ToString() + "_" + nowSelectedEventMulti[1].color.ToString(), typeof(Sprite)) as Sprite;
        }
        else
        {
            base.transform.Find("bottompanel/tab").gameObject.SetActive(false);
            base.transform.Find("tab").gameObject.SetActive(true);
            base.transform.Find("tab/Image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + nowSelectedEventMulti[0].id.ToString() + "_" + nowSelectedEventMulti[0].color.ToString(), typeof(Sprite)) as Sprite;
        }
    }

    void hideSelectLayer()
    {
        base.transform.Find("tab").gameObject.SetActive(false);
        base.transform.Find("bottompanel/tab").gameObject.SetActive(false);
    }
    public void clickTab(bool tab)
    {
        GC.playSE(70);
        selectBottom = tab;
        selectObj();
    }

    //編集モードで何も選択していない時
    void selectOff()
    {
        // Clears the whole selection: stacked side, link lines, target marker, box, outline, arrow
        // and bottom panel.
        selectBottom = false;
        DeleteLinkLine();
        allResetTarget();
        hideSelectBox();
        removeOutLine(nowSelectedEvent);
        lastSelectEvent = null;
        nowSelectedEvent = null;
        hideRotationArrow();
        hideRotationArrow();
        hidebottomPanel();
    }

    void selectSet()
    {
        // Refreshes every view of the selected event: panel, box, link lines, arrow and outline.
        // dragToXY starts from the last touched cell.
        if (nowSelectedEvent != null)
        {
            viewBottomPanelEventSelect();
            selectBox.SetActive(true);
            selectBox.transform.localPosition = new Vector3((float)nowSelectedEvent.x * 1.6f, 0, (float)nowSelectedEvent.y * -1.6f);
            //　移動先のイベントを選択中のイベントに
            dragToXY = px + py * map.xsize;
            checkDrawLine();
            showRotationArrow();
            setOutLine(nowSelectedEvent);
        }
    }

    /// <summary>
    /// Adds a yellow outline of width 3 to each mesh object up to three levels under the event's
    /// object; objects that already have one are skipped.
    /// </summary>
    void setOutLine(localEvent obj)
    {
        foreach (Transform childObj in mapEdit.transform.Find("eventLayer").transform.Find("e" + obj.mapid + "_" + obj.id).gameObject.transform)
        {
            setOutLineChild(childObj.gameObject);
            foreach (Transform childObj2 in childObj)
            {
                setOutLineChild(childObj2.gameObject);
                foreach (Transform childObj3 in childObj2)
                {
                    setOutLineChild(childObj3.gameObject);
                }
            }
        }
    }

    void setOutLineChild(GameObject obj)
    {
        if (obj.GetComponent<MeshRenderer>() != null && obj.GetComponent<Outline>() == null)
        {
            obj.AddComponent<Outline>();
            obj.GetComponent<Outline>().OutlineColor = new Color(1, 1, 0);
            obj.GetComponent<Outline>().OutlineWidth = 3;
        }
    }

    /// <summary>
    /// Null events and events without an object are skipped; otherwise outlines are removed down to
    /// the same depth.
    /// </summary>
    void removeOutLine(localEvent obj)
    {
        if (obj != null && mapEdit.transform.Find("eventLayer/e" + obj.mapid + "_" + obj.id) != null)
        { 
            foreach (Transform childObj in mapEdit.transform.Find("eventLayer/e" + obj.mapid + "_" + obj.id).transform)
            {
                removeOutLineChild(childObj.gameObject);
                foreach (Transform childObj2 in childObj)
                {
                    removeOutLineChild(childObj2.gameObject);
                    foreach (Transform childObj3 in childObj2)
                    {
                        removeOutLineChild(childObj3.gameObject);
                    }
                }
            }
        }
    }

    void removeOutLineChild(GameObject obj)
    {
        if (obj.GetComponent<Outline>() != null)
        {
            Destroy(obj.GetComponent<Outline>());
        }
    }

    void hideSelectBox()
    {
        removeOutLine(nowSelectedEvent);
        removeOutLine(lastSelectEvent);
        selectBox.SetActive(false);
        DeleteLinkLine();
    }
    void showRotationArrow()
    {
        // rotation 0 to 3 turns the arrow 90 degrees per step.
        rotDirection.SetActive(true);
        rotDirection.transform.localPosition = new Vector3(nowSelectedEvent.x * 1.6f, 0, nowSelectedEvent.y * -1.6f);
        rotDirection.transform.rotation = Quaternion.Euler(-90.0f, 0.0f, 90f * nowSelectedEvent.rotation);
    }
    void hideRotationArrow()
    {
        rotDirection.SetActive(false);
    }

    void checkDrawLine()
    {
        // Redraws the link tree that contains the selected event, starting from the end of its
        // chain.
        DeleteLinkLine();
        checkDrawLine(getLastTarget(nowSelectedEvent), null);
    }
    /// <summary>
    /// Follows linkTarget to the last event in the chain.
    /// </summary>
    localEvent getLastTarget(localEvent le)
    {
        if (le.linkTarget != null)
        {
            return getLastTarget(le.linkTarget);
        }
        return le;
    }
    /// <summary>
    /// Walks the events that link into le and draws a line from each child to its parent. Returns
    /// x, the number of events in le's subtree, and y, how many count: a node counts when its part
    /// has energy, when one of the listed id and flag cases holds, or when any child counts. le's
    /// own line uses lineColor when y &gt;= x. A leaf with energy returns (1,1); a parent of that
    /// leaf and a non-energy leaf returns (3,2), so the parent's own line uses lineColor2.
    /// </summary>
    Point checkDrawLine(localEvent le, localEvent pre)
    {
        Point ip = new Point(0, 0);
        if (mapParts.getPartsByID(le.id).linkhole)
        {
            foreach (localEvent e in map.eventData)
            {
                if (e.linkTarget != null && e.linkTarget != pre && e.linkTarget == le)
                {
                    ip += checkDrawLine(e, le);
                }
            }
        }
        ip.x++;
        if (mapParts.getPartsByID(le.id).energy || ip.y > 0 || (le.id == 1065 && le.message2 == string.Empty) || (le.id == 1068 && le.initposition) || (le.id == 1067 && le.initposition) || le.id == 1070 && le.initposition)
        {
            ip.y++;
        }
        if (pre != null)
        {
            DrawLinkLine(le, pre, ip.y >= ip.x ? 0 : 1);
        }
        return ip;
    }
    void DrawLinkLine(localEvent A, localEvent B, int col)
    {
        DrawLinkLine(new Vector2(A.x, A.y), B, col);
    }
    void DrawLinkLine(Vector2 A, localEvent B, int col)
    {
        // Draws a four-point line that rises from A, crosses at height 2.2 and drops at B, then
        // puts an arrow prefab at the midpoint turned toward B.
        GameObject aLine = new GameObject();
        aLine.transform.SetParent(lineCanvas.transform);
        LineRenderer lineRenderer = aLine.AddComponent<LineRenderer>();
        lineRenderer.positionCount = 4;
        lineRenderer.SetPosition(0, new Vector3(A.x * 1.6f, 0, A.y * -1.6f));
        lineRenderer.SetPosition(1, new Vector3(A.x * 1.6f, 2.2f, A.y * -1.6f));
        lineRenderer.SetPosition(2, new Vector3(B.x * 1.6f, 2.2f, B.y * -1.6f));
        lineRenderer.SetPosition(3, new Vector3(B.x * 1.6f, 0, B.y * -1.6f));
        lineRenderer.startWidth = 0.15f;
        lineRenderer.endWidth = 0.15f;
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        if (col == 0)
        {
            lineRenderer.material = lineColor;
            aLine = (GameObject)Instantiate(Resources.Load("maker/linkarrow"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        }
        else
        {
            lineRenderer.material = lineColor2;
            aLine = (GameObject)Instantiate(Resources.Load("maker/linkarrowOff"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        }
        aLine.transform.SetParent(lineCanvas.transform);
        aLine.transform.localPosition = new Vector3((A.x * 1.6f + B.x * 1.6f) / 2f, 2.2f, (A.y * -1.6f + B.y * -1.6f) / 2f);
        aLine.transform.rotation = Quaternion.Euler(0, point2angle(A, new Vector2(B.x, B.y)) - 90, 0);
    }
    void DeleteLinkLine()
    {
        foreach (Transform obj in lineCanvas.transform)
        {
            Destroy(obj.gameObject);
        }
    }

    /// <summary>
    /// Returns the direction from A to B in degrees in [0, 360), measured in grid coordinates: B
    /// one cell right gives 0, and one cell down (y + 1) gives 90.
    /// </summary>
    float point2angle(Vector2 A, Vector2 B)
    {
        var angle = Mathf.Atan2(B.y - A.y, B.x - A.x);
        if (angle < 0)
        {
            angle += 2 * Mathf.PI;
        }
        return angle * 360 / (2 * Mathf.PI);
    }

    //ターゲットポイントを表示
    void DrawTarget(bool viewon)
    {
        if (nowSelectedEvent != null)
        {
            DrawTarget(nowSelectedEvent.x, nowSelectedEvent.y, viewon);
        }
    }
    /// <summary>
    /// A targetx below 0 draws nothing. 99999, the value putEvents gives new target parts, draws
    /// the marker at (x, y). Any other value draws the marker at the stored target.
    /// </summary>
    void DrawTarget(int x, int y, bool viewon)
    {
        if (nowSelectedEvent.targetx >= 0)
        {
            if (nowSelectedEvent.targetx == 99999)
            {
                this.allResetTarget();
                targetShow(x, y);
            }
            else
            {
                targetShow(nowSelectedEvent.targetx, nowSelectedEvent.targety);
            }
        }
    }

    void targetHide()
    {
        targetObj.gameObject.SetActive(false);
    }

    void targetShow(int x, int y)
    {
        targetObj.gameObject.SetActive(true);
        targetObj.transform.localPosition = new Vector3(x * 1.6f, 0, y * -1.6f);
    }

    /// <summary>
    /// Drag preview for the select tool. Once the touch has moved far enough, it follows the finger
    /// cell by cell and moves the object, box and arrow to each free cell. It previews link lines
    /// by giving the event the new cell briefly; the event's real x and y change only in moveDone.
    /// </summary>
    public void moveObject()
    {
        if (nowSelectedEvent != null)
        {
            // The threshold is 0.14 inch converted with Screen.dpi; at 320 dpi that is about 45
            // px.
            if (Vector3.Distance(startPoint, endPoint) / Screen.dpi > 0.14f)
            {
                moved = true;
            }
            Vector3 posxy = checkGrid();
            if (posxy.z != -999f && moved)
            {
                if (px >= 0 && px < this.map.xsize && py >= 0 && py < this.map.ysize)
                {
                    this.lastPos = posxy;
                    this.hideSelectLayer();
                    if (this.lastx != this.px || this.lasty != this.py)
                    {
                        // A cell counts as free when isEventExist, given the event's dualput and
                        // raftput and the event itself, finds nothing. Otherwise the object stays
                        // at the last free cell.
                        if (this.map.isEventExist(this.px, this.py, this.nowSelectedEvent.dualput, this.nowSelectedEvent.raftput, this.nowSelectedEvent) == null)
                        {
                            this.setInitPosition(posxy.x, posxy.z);
                            // dragToXY holds the target cell as x + y * xsize for moveDone.
                            this.dragToXY = this.px + this.py * this.map.xsize;
                            this.selectBox.transform.localPosition = posxy;
                            this.rotDirection.transform.localPosition = posxy;
                            this.DrawTarget(this.lastx, this.lasty, false);
                            this.DrawTarget(this.px, this.py, true);
                            this.lastSelectEvent = null;
                            int x = this.nowSelectedEvent.x;
                            int y = this.nowSelectedEvent.y;
                            this.nowSelectedEvent.x = this.px;
                            this.nowSelectedEvent.y = this.py;
                            this.checkDrawLine();
                            this.nowSelectedEvent.x = x;
                            this.nowSelectedEvent.y = y;
                        }
                    }
                }
                this.lastx = this.px;
                this.lasty = this.py;
            }
        }
    }
    public void moveDone()
    {
        // Commits a drag: the event takes the cell decoded from dragToXY, so 37 with xsize 10
        // gives (7, 3). A move records undo with the old cell; a second tap on the last-selected
        // event rotates it instead. The object is renamed to the new mapid, which every later name
        // lookup needs.
        this.nowDragMove = false;
        if (this.nowSelectedEvent != null)
        {
            // Called for its side effect of refreshing px and py to the release cell.
            Vector3 item = this.checkGrid();
            int x = this.nowSelectedEvent.x;
            int y = this.nowSelectedEvent.y;
            this.nowSelectedEvent.x = this.dragToXY % this.map.xsize;
            this.nowSelectedEvent.y = this.dragToXY / this.map.xsize;
            if (this.selectObjFirst.x != (float)this.nowSelectedEvent.x || this.selectObjFirst.y != (float)this.nowSelectedEvent.y && this.moved)
            {
                this.GC.playSE(68);
                this.changeThisMap();
                Debug.Log("changeThisMap");
                this.saveEventToolUndoDone(this.nowSelectedEvent, x, y);
                this.lastSelectEvent = null;
                int dualput = this.nowSelectedEvent.dualput;
                // A dual-placed event keeps the stacked-selection side that matches its dualput.
                if (dualput == 1)
                {
                    this.selectBottom = true;
                }
                else if (dualput == 2)
                {
                    this.selectBottom = false;
                }
            }
            else if (this.nowSelectedEvent == this.lastSelectEvent)
            {
                this.rotateEvent();
            }
            this.lastSelectEvent = this.nowSelectedEvent;
            this.setInitPosition(this.nowSelectedEvent.x, this.nowSelectedEvent.y);
            this.mapEdit.transform.Find("eventLayer/e" + this.nowSelectedEvent.mapid + "_" + this.nowSelectedEvent.id).gameObject.name = "e" + this.dragToXY + "_" + this.nowSelectedEvent.id;
            this.nowSelectedEvent.mapid = this.dragToXY;
            this.selectBox.transform.localPosition = new Vector3((float)this.nowSelectedEvent.x * 1.6f, 0f, (float)this.nowSelectedEvent.y * -1.6f);
            this.showRotationArrow();
            this.checkDrawLine();
            if (this.moved)
            {
                // After a move, the stacked events in the release cell are selected again.
                this.nowSelectedEventMulti = this.map.isEventExists(this.px, this.py);
                if (this.nowSelectedEventMulti.Count > 0)
                {
                    this.selectObj();
                }
            }
        }
        else
        {
            this.moveCancel();
        }
    }

    /// <summary>
    /// Puts the object, box and arrow back on the event's stored cell and redraws its links.
    /// </summary>
    public void moveCancel()
    {
        this.DeleteLinkLine();
        if (this.nowSelectedEvent != null)
        {
            this.setInitPosition(this.nowSelectedEvent.x, this.nowSelectedEvent.y);
            this.selectBox.transform.localPosition = new Vector3((float)this.nowSelectedEvent.x * 1.6f, 0f, (float)this.nowSelectedEvent.y * -1.6f);
            this.showRotationArrow();
            this.checkDrawLine();
            return;
        }
        this.hideRotationArrow();
    }

    /// <summary>
    /// Sets an explicit rotation, with undo.
    /// </summary>
    public void rotateEvent(int rot)
    {
        if (this.nowSelectedEvent != null)
        {
            this.changeThisMap();
            this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
            this.nowSelectedEvent.rotation = rot;
            this.changeRotation();
        }
    }

    public void rotateEvent()
    {
        if (this.nowSelectedEvent != null)
        {
            this.changeThisMap();
            this.saveEventToolUndoDone(this.nowSelectedEvent, this.nowSelectedEvent.x, this.nowSelectedEvent.y);
            // Cycles rotation 0, 1, 2, 3, 0.
            this.nowSelectedEvent.rotation = ((this.nowSelectedEvent.rotation + 1 > 3) ? 0 : (this.nowSelectedEvent.rotation + 1));
            this.changeRotation();
        }
    }

    private void changeRotation()
    {
        // The object turns 90 degrees about y per rotation step.
        this.mapEdit.transform.Find("eventLayer/e" + this.nowSelectedEvent.mapid + "_" + this.nowSelectedEvent.id).transform.rotation = Quaternion.Euler(0f, 90f * (float)this.nowSelectedEvent.rotation, 0f);
        this.showRotationArrow();
    }

    public void clickDelete()
    {
        // Asks for confirmation, then erases the selected event and updates the count.
        GC.playSE(70);
        mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
        {
            if (success)
            {
                this.eraseEvent(this.nowSelectedEvent.x, this.nowSelectedEvent.y, this.nowSelectedEvent);
                this.showEventCount();
            }
        }), GM.message[296]);
    }

    /// <summary>
    /// Number of palette tabs; initialize sets it to 5.
    /// </summary>
    private int TABMAX;

    //消す（エディター用）
    private void eraseChip(int touchtype)
    {
        // Map mode erases only when the touch is more than 5 px from the last erase hit on both
        // axes, so resting on one chip erases once. Event mode erases only on touch begin
        // (touchtype 0).
        this.GC.playSE(71);
        if (this.editMode == 0)
        {
            Vector2 vector = this.lastErasePoint - AppUtil.GetTouchPosition(0);
            if (Mathf.Abs(vector.x) > 5f && Mathf.Abs(vector.y) > 5f)
            {
                this.eraseParts();
            }
        }
        else if (touchtype == 0)
        {
            this.eraseEvent();
        }
    }
    //マップパーツを消す
    void eraseParts()
    {
        // Accepts a hit on a chip or on the grid. A non-empty cell is recorded for undo, its
        // object destroyed immediately and its grid value set to 0.
        bool flag = false;
        if (checkObj("mapLayer").z != -999f)
        {
            flag = true;
        }
        else if (checkGrid().z != -999f)
        {
            flag = true;
        }
        if (flag && map.mapchip[px + py * map.xsize] != 0)
        {
            changeThisMap();
            this.saveMapToolUndo(px, py, (int)map.mapchip[px + py * map.xsize]);
            DestroyImmediate(mapEdit.transform.Find("mapLayer/m" + (px + py * map.xsize)).gameObject);
            map.mapchip[px + py * map.xsize] = 0;
            this.drawed = true;
        }
    }
    //EXパーツを消す
    void eraseEvent()
    {
        // Erases the first event found in the touched cell unless it is one of the two fixed
        // events.
        if (checkObj("eventLayer").z != -999f || checkGrid().z != -999f)
        {
            localEvent le = map.isEventExist(px, py);
            if (le != null)
            {
                if (mapParts.getPartsByID(le.id).originalID != 49 && mapParts.getPartsByID(le.id).originalID != 1)
                {
                    eraseEvent(px, py, le);
                }
                else
                {
                    setHelpText(142);
                }
            }
        }
        showEventCount();
    }

    void eraseEvent(int x, int y, localEvent tmpev)
    {
        // Destroys the object found by name from (x, y), then clears every link that pointed at
        // the event. Those events are remembered, unless an undo is running, so the erase's undo
        // entry can relink them.
        DestroyImmediate(mapEdit.transform.Find("eventLayer/e" + (x + y * map.xsize) + "_" + tmpev.id).gameObject);
        templinkedEv = new List<localEvent>();
        foreach (localEvent e in map.eventData)
        {
            if (e.linkTarget != null && e.linkTarget.mapid == tmpev.mapid && e.linkTarget.id == tmpev.id)
            {
                if (!this.nowUndo)
                {
                    templinkedEv.Add(new localEvent());
                    templinkedEv[templinkedEv.Count - 1] = e;
                }
                e.linkTarget = null;
            }
        }
        this.permitionBeforeDone = this.card.permit;
        changeThisMap();
        allResetTarget();
        // Kind 2 is an erase; its entry carries templinkedEv.
        this.saveEventToolUndoDone(2, tmpev);
        // The entry removed is found by cell and id.
        localEvent ev = map.isEventExist(x, y, tmpev.id);
        map.eventData.Remove(ev);
        nowSelectedEvent = null;
        selectOff();
    }

    private void gridSelect()
    {
    }

    private void drawMapChip(int touchtype)
    {
        // Map mode paints when the finger enters a new cell and records that cell's old chip for
        // undo. Event mode only moves the target cursor; penDone places the event on release.
        if (this.currentParts != null && this.selectedTool == 2 && this.currentParts != null)
        {
            Vector3 posxy = this.checkGrid();
            if (posxy.z != -999f)
            {
                if (this.px >= 0 && this.px < this.map.xsize && this.py >= 0 && this.py < this.map.ysize)
                {
                    if (this.editMode == 0)
                    {
                        if (this.lastx != this.px || this.lasty != this.py)
                        {
                            changeThisMap();
                            this.saveMapToolUndo(this.px, this.py, (int)this.map.mapchip[this.px + this.py * this.map.xsize]);
                            putParts(posxy, this.px, this.py);
                            this.GC.playSE(69);
                            this.drawed = true;
                        }
                    }
                    else
                    {
                        if (this.lastx != -1)
                        {
                            this.targetHide();
                        }
                        this.targetShow(this.px, this.py);
                        this.drawed = true;
                    }
                }
                // lastx and lasty remember the cell, so a finger resting in one cell paints only
                // once.
                this.lastx = this.px;
                this.lasty = this.py;
                return;
            }
            // Off the grid the cursor is hidden.
            if (this.lastx != -1)
            {
                this.targetHide();
                return;
            }
        }
    }
    //パーツを更新
    private void putParts(Vector3 posxy, int px, int py)
    {
        this.putParts(posxy, px, py, true);
    }
    /// <summary>
    /// Builds the chip object for currentParts at cell (px, py) and writes its originalID into the
    /// grid. isTool true first destroys any object already there; loading and kind-4 undo pass
    /// false.
    /// </summary>
    void putParts(Vector3 posxy, int px, int py, bool isTool)
    {
        if (map.mapchip[px + py * map.xsize] != 0 & isTool)
        {
            UnityEngine.Object.DestroyImmediate(mapEdit.transform.Find("mapLayer/m" + (px + py * map.xsize)).gameObject);
        }
        if (currentParts.id != 0)
        {
            GameObject gameObject;
            //床
            if (mapParts.getPartsByID(currentParts.id).height > 0.1f)
            {
                // Parts taller than 0.1 are wrapped in an empty parent with a 1.6-unit box
                // collider standing on the floor. mapTableData[originalID - 1].chip[0] is a
                // 1-based prefab number.
                GameObject item = (GameObject)UnityEngine.Object.Instantiate((mapchip[this.mapTableData[this.currentParts.originalID - 1].chip[0] - 1]), new Vector3(0f, 0f, 0f), Quaternion.Euler(0f, 0f, 0f));
                gameObject = new GameObject();
                item.transform.SetParent(gameObject.transform);
                gameObject.transform.localPosition = posxy;
                gameObject.AddComponent<BoxCollider>();
                gameObject.GetComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1.6f);
                gameObject.GetComponent<BoxCollider>().center = new Vector3(0f, 0.8f, 0f);
            }
            else
            {
                gameObject = (GameObject)UnityEngine.Object.Instantiate((mapchip[this.mapTableData[this.currentParts.originalID - 1].chip[0] - 1]), posxy, Quaternion.Euler(0f, 0f, 0f));
            }
            // Layer 28 is the chip layer.
            gameObject.layer = 28;

            gameObject.transform.SetParent(mapEdit.transform.Find("mapLayer").transform);
            gameObject.name = "m" + (px + py * this.map.xsize).ToString();
            // Parts whose height is not 0.01 get Seethrough on the object and on two child levels.
            // Of the 0.01-height parts, ids 23 to 25 get Seethrough3 and the rest Seethrough2.
            if (this.currentParts.height != 0.01f)
            {
                if (gameObject.GetComponent<Renderer>())
                {
                    gameObject.GetComponent<Renderer>().material = this.Seethrough;
                }
                foreach (Transform child in gameObject.transform)
                {
                    if (child.GetComponent<Renderer>())
                    {
                        child.GetComponent<Renderer>().material = this.Seethrough;
                    }
                    foreach (Transform child2 in child.transform)
                    {
                        if (child2.GetComponent<Renderer>())
                        {
                            child2.GetComponent<Renderer>().material = this.Seethrough;
                        }
                    }
                }
            }
            else if (currentParts.id == 23 || currentParts.id == 24 || currentParts.id == 25)
            {
                gameObject.GetComponent<Renderer>().material = this.Seethrough3;
            }
            else
            {
                gameObject.GetComponent<Renderer>().material = this.Seethrough2;
            }
        }
        // The grid is written even when currentParts.id is 0 and no object was made.
        this.map.mapchip[px + py * this.map.xsize] = (ushort)this.currentParts.originalID;
    }

    //EXパーツを更新
    void putEvents(Vector3 posxy, int px, int py)
    {
        // Places currentParts as a new event at (px, py) unless the cell is taken under its
        // dualput and raftput rules. Tapping the selected event instead switches to select and
        // keeps it; any other occupant shows help 140.
        localEvent existevent = map.isEventExist(px, py, currentParts.dualput, currentParts.raftput, null);
        GC.playSE(68);
        if (existevent != null)
        {
            if (existevent == nowSelectedEvent)
            {
                localEvent tmp = nowSelectedEvent;
                int dualput = nowSelectedEvent.dualput;
                if (dualput == 2)
                {
                    this.selectBottom = true;
                }
                changeTool(1, false);
                nowSelectedEvent = tmp;
                viewBottomPanelEventSelect();
            }
            else
            {
                setHelpText(140);
            }
        }
        else
        {
            changeThisMap();
            makeEventObject(posxy, px, py, currentParts.originalID, currentParts.nowColor, currentParts.id);
            // mapid is px + py * xsize, which matches the object name made just above.
            map.eventData.Add(new localEvent(currentParts.id, px, py, 0, currentParts.nowColor, px + py * map.xsize, currentParts.dualput, currentParts.originalID, currentParts.link, currentParts.linkhole, currentParts.raftput));
            nowSelectedEvent = map.eventData[map.eventData.Count - 1];
            showRotationArrow();
            switch (currentParts.dualput)
            {
                case 1:
                    this.selectBottom = true;
                    break;
                case 2:
                    this.selectBottom = false;
                    break;
                default:
                    break;
            }
            // Target parts start at 99999, which DrawTarget reads as a target on the event itself.
            if (currentParts.target == 1)
            {
                nowSelectedEvent.targetx = 99999;
                nowSelectedEvent.targety = 99999;
            }
            // Kind 1 is a placement; clickUndo undoes it by erasing the event.
            this.saveEventToolUndoDone(1, nowSelectedEvent);
        }
    }

    void makeEventObject(localEvent e)
    {
        makeEventObject(new Vector3(e.x * 1.6f, 0f, e.y * -1.6f), e.x, e.y, mapParts.getPartsByID(e.id).originalID, e.color, e.id);
    }
    void makeEventObject(Vector3 posxy, int px, int py, int actionID, int c, int id)
    {
        // Builds a parent object named e{mapid}_{id} on layer 27, with a 1.4 by height by 1.4
        // collider standing on the floor and the part's visual as child "e".
        GameObject parentObj = new GameObject();
        parentObj.transform.SetParent(mapEdit.transform.Find("eventLayer").transform);
        parentObj.transform.localPosition = posxy;
        parentObj.name = "e" + (px + py * map.xsize) + "_" + id;
        parentObj.layer = 27;
        parentObj.AddComponent<BoxCollider>();
        parentObj.GetComponent<BoxCollider>().size = new Vector3(1.4f, mapParts.getPartsByID(id).height, 1.4f);
        parentObj.GetComponent<BoxCollider>().center = new Vector3(0, mapParts.getPartsByID(id).height / 2f, 0);
        GameObject eventObj;
        if (id == 1100)
        {
            // Id 1100 is built from the player's character and equipment rather than a part
            // resource.
            eventObj = GC.playerScript.initChara(GM.MyData.nowBody, true, GM.MyData.sword + 1, GM.MyData.shield + 1, GM.MyData.avatarData.EquiptingBody, GM.MyData.avatarData.EquiptingShield, GM.MyData.avatarData.EquiptingSword);
            eventObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            eventObj = Instantiate(mapParts.getPartsByID(id).getEventResouce(c), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        }

        // originalIDs 28 and 2 get an empty cb child at the visual's monsterController Height, and
        // that controller component is removed.
        if (mapParts.getPartsByID(id).originalID == 28 || mapParts.getPartsByID(id).originalID == 2)
        {
            GameObject circleObj = new GameObject();
            circleObj.transform.SetParent(parentObj.transform);
            circleObj.transform.localPosition = new Vector3(0, eventObj.GetComponent<monsterController>().Height, 0);
            circleObj.name = "cb";
            Destroy(eventObj.GetComponent<monsterController>());
        }
        if (mapParts.getPartsByID(id).id == 1070)
        {
            // Without GM.GLOWEFFECT, the led renderers of 1070 and 1071 (led0 to led7 for the
            // latter) take GC.materialLight.
            if (!GM.GLOWEFFECT) eventObj.transform.Find("led").GetComponent<Renderer>().material = GC.materialLight;
        }
        else if (mapParts.getPartsByID(id).id == 1071)
        {
            if (!GM.GLOWEFFECT)
            {
                for (int i = 0; i <= 7; i++)
                {
                    eventObj.transform.Find("led" + i).GetComponent<Renderer>().material = GC.materialLight;
                }
            }
        }
        if (mapParts.getPartsByID(id).originalID == 13)
        {
            // originalID 13 loses the ball component on the child "ball{colour}".
            Destroy(eventObj.transform.Find("ball" + c).GetComponent<ball>());
        }
        eventObj.name = "e";
        eventObj.transform.SetParent(parentObj.transform);
        eventObj.transform.localPosition = new Vector3(0, 0, 0);
    }

    void rePlaceEventObject()
    {
        // Rebuilds the selected event's object, for example after a colour change, then reapplies
        // its rotation and initposition look.
        if (nowSelectedEvent != null)
        {
            DestroyImmediate(mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).gameObject);
            makeEventObject(nowSelectedEvent);
            mapEdit.transform.Find("eventLayer/e" + nowSelectedEvent.mapid + "_" + nowSelectedEvent.id).transform.rotation = Quaternion.Euler(0f, 90f * (float)nowSelectedEvent.rotation, 0f);
            setInitPosition(nowSelectedEvent.x, nowSelectedEvent.y);
        }
    }


    //マップ読み込み
    private IEnumerator setLoadedMap()
    {
        // Rebuilds a loaded map over several frames with both layers hidden and the loading panel
        // shown. It builds one grid row per frame, then the events, yielding after the 9th, 19th,
        // 29th event and so on. Finally it shows the layers and warns if checkProEvent found a
        // problem.
        base.transform.Find("loading").gameObject.SetActive(true);
        mapEdit.transform.Find("mapLayer").gameObject.SetActive(false);
        mapEdit.transform.Find("eventLayer").gameObject.SetActive(false);
        for (int j = 0; j < map.ysize; j++)
        {
            for (int i = 0; i < map.xsize; i++)
            {
                if (map.mapchip[i + j * map.xsize] != 0)
                {
                    // currentParts is switched for each chip because putParts builds from it.
                    currentParts = mapParts.getIdByOriginalID(map.mapchip[i + j * map.xsize]);
                    putParts(new Vector3(i * 1.6f, 0f, j * 1.6f * -1f), i, j, false);
                }
            }
            yield return null;
        }
        yield return null;
        checkProEvent();
        int count = 0;
        foreach (localEvent e in map.eventData)
        {
            // Outside debug builds, when the language is English, events with originalID 3 or 44
            // take messageE in place of message when messageE is set; messageE is then cleared.
            if (!GM.DEBUG)
            {
                if(e.originalID == 3 || e.originalID == 44)
                {
                    if (GM.LANGUAGE == "English")
                    {
                        if(!string.IsNullOrEmpty(e.messageE))
                        {
                            e.message = e.messageE;
                        }
                        e.messageE = "";
                    }
                }
            }
            makeEventObject(e);
            mapEdit.transform.Find("eventLayer/e" + e.mapid + "_" + e.id).transform.rotation = Quaternion.Euler(0f, 90f * (float)e.rotation, 0f);
            // setInitPosition acts on nowSelectedEvent, so each event is made current in turn.
            nowSelectedEvent = e;
            setInitPosition(e.x, e.y);
            count++;
            if (count % 10 == 9)
            {
                yield return null;
            }
        }
        mapEdit.transform.Find("mapLayer").gameObject.SetActive(true);
        mapEdit.transform.Find("eventLayer").gameObject.SetActive(true);
        base.transform.Find("loading").gameObject.SetActive(false);
        // Leaves part 1 in hand and lastParts at -1 after the per-chip switching.
        currentParts = mapParts.getPartsByID(1);
        lastParts = -1;
        showProError();
    }

    void showProError()
    {
        // The message callback is empty, so the warning only informs the player.
        if(checkProError)
        {
            mainController.mainMessage.view(new messageView.dialogCallback((bool success) =>
            {
                
            }), GM.message[348]);
        }
    }

    void checkProEvent()
    {
        // Without unlimited status, a map loses permit if it uses any limited part or exceeds the
        // size cap: 10 by 10 when isAfter1028 is true, 15 by 15 otherwise. A 12 x 8 map passes the
        // 15 cap but fails the 10 cap. checkProError then keeps permit off in permitChange.
        checkProError = false;
        if (!GM.MyData.checkUnLimited()) {
            for (int j = 0; j < map.eventData.Count; j++)
            {
                if (mapParts.getPartsByID(map.eventData[j].id).limited)
                {
                    checkProError = true;
                    card.permit = false;
                }
            }
            if (GM.MyData.isAfter1028())
            {
                if (card.mapSizeX > 10 || card.mapSizeY > 10)
                {
                    checkProError = true;
                    card.permit = false;
                }
            }
            else
            {
                if (card.mapSizeX > 15 || card.mapSizeY > 15)
                {
                    checkProError = true;
                    card.permit = false;
                }
            }
            permitChange();

        }
    }

    public void clickMessage()
    {
        // Opens text input on the current message; the callback stores the result, then refreshes
        // the panel and link lines.
        GC.playSE(70);
        mainController.mainDialog.viewInput(new dialog.dialogCallbackInput((string success) =>
        {
            this.changeThisMap();
            nowSelectedEvent.message = success;
            viewBottomPanelEventSelect();
            checkDrawLine();
        }), "", nowSelectedEvent.message, 150, nowSelectedEvent.id == 1061);
    }

    public void clickMessageE()
    {
        // The alternate message is stored without any panel refresh.
        mainController.mainDialog.viewInput(new dialog.dialogCallbackInput((string success) =>
        {
            this.changeThisMap();
            nowSelectedEvent.messageE = success;
        }), "", nowSelectedEvent.messageE, 150, false);
    }

    public void clickMessage2()
    {
        // Whether message2 is empty decides part 1065's link badge and whether it counts in
        // checkDrawLine, so both are refreshed.
        GC.playSE(70);
        mainController.mainDialog.viewInput(new dialog.dialogCallbackInput((string success) =>
        {
            this.changeThisMap();
            nowSelectedEvent.message2 = success;
            viewBottomPanelEventSelect();
            checkDrawLine();
        }), "", nowSelectedEvent.message2, 150, nowSelectedEvent.id == 1061);
    }

    public void clickCapture(bool showFlash = true)
    {
        // Renders a thumbnail with capCamera copying mapCamera's pose at a smaller orthographic
        // size: 0.41 times in portrait, 0.48 times in landscape. Grids and id-1021 events are
        // hidden for that render only. The pixels are read into targetTexture, the share panel
        // opens, and the grids and those events come back.
        captureWindow = true;
        capCamera.gameObject.SetActive(true);
        if (GM.Landscape == 0)
        {
            capCamera.gameObject.transform.localPosition = mapCamera.gameObject.transform.localPosition + new Vector3(0f, 0.2f, 0f);
            capCamera.gameObject.transform.rotation = mapCamera.gameObject.transform.rotation;
            capCamera.orthographicSize = mapCamera.orthographicSize * 0.41f;
        }
        else
        {
            capCamera.gameObject.transform.localPosition = mapCamera.gameObject.transform.localPosition;
            capCamera.gameObject.transform.rotation = mapCamera.gameObject.transform.rotation;
            capCamera.orthographicSize = mapCamera.orthographicSize * 0.48f;
        }
        mapEdit.transform.Find("grids").gameObject.SetActive(false);
        foreach (localEvent e in map.eventData)
        {
            if (e.id == 1021)
            {
                mapEdit.transform.Find("eventLayer/e" + e.mapid + "_" + e.id).gameObject.SetActive(false);
            }
        }
        RenderTexture frontTarget = capCamera.targetTexture;
        targetTexture = new Texture2D(frontTarget.width, frontTarget.height, TextureFormat.RGB24, false);
        mainController.GC.playSE(39);
        if (showFlash)
        {
            flash.SetActive(true);
            flash.GetComponent<CanvasGroup>().alpha = 0f;
            // The flash stays at alpha 0 until the tween passes 0.1, then follows 1.1 - val from
            // 1.0 down to 0.1 over 0.3 s of unscaled time, before flashEnd hides it.
            LeanTween.value(gameObject, 0f, 1f, 0.3f).setIgnoreTimeScale(true).setOnUpdate((float val) =>
            {
                if (val >= 0.1f)
                {
                    flash.GetComponent<CanvasGroup>().alpha = 1.1f - val;
                }
            }).setOnComplete(new Action(flashEnd));
        }
        capCamera.Render();

        // ReadPixels reads from the active RenderTexture, so capCamera's target is made active
        // first.
        RenderTexture.active = capCamera.targetTexture;
        targetTexture.ReadPixels(new Rect(0, 0, frontTarget.width, frontTarget.height), 0, 0);
        targetTexture.Apply();
        base.transform.Find("share").gameObject.SetActive(true);
        base.transform.Find("share/base/thumb").GetComponent<RawImage>().texture = frontTarget;

        capCamera.gameObject.SetActive(false);
        this.mapEdit.transform.Find("grids").gameObject.SetActive(this.gridVisible);
        foreach (localEvent e in map.eventData)
        {
            if (e.id == 1021)
            {
                mapEdit.transform.Find("eventLayer/e" + e.mapid + "_" + e.id).gameObject.SetActive(true);
            }
        }
        frontTarget = null;

        // Without the flash, which is the quit path, the thumbnail is saved at once.
        if (!showFlash)
        {
            clickThumb();
        }
    }

    public void clickShare()
    {
        // Writes the capture as share.png in the card's folder under GM.getPath(), then passes
        // that path to share.openMapURL.
        byte[] bytes = targetTexture.EncodeToPNG();
        string path = GM.getPath();
        File.WriteAllBytes(path + card.getName() + "/share.png", bytes);
        share.openMapURL(path + card.getName() + "/share.png");
    }

    public void clickThumb()
    {
        // Scales the capture to 256 x 256, saves it as thumb.png, reads the file back and stores a
        // key made from its bytes on the card. lastModify makes quit ask to save.
        TextureScale.Point(targetTexture, 256, 256);
        byte[] bytes = targetTexture.EncodeToPNG();
        string path = GM.getPath();
        File.WriteAllBytes(path + card.getName() + "/thumb.png", bytes);
        byte[] bytes2 = File.ReadAllBytes(path + card.getName() + "/thumb.png");
        card.thumbKey = this.makeThumbKey(bytes2);
        this.lastModify = true;
        clickShareClose();
    }

    public string makeThumbKey(byte[] bytes)
    {
        // Samples 32 bytes at each of four offsets, 100, L/3, L - 60 and L/3*2 where L is the file
        // length, interleaves them into 128 bytes and returns them as hyphenated hex of 383
        // characters. The file must be at least 132 bytes long. For L = 3000 the offsets are 100,
        // 1000, 2940 and 2000.
        byte[] array = new byte[128];
        for (int i = 0; i < 32; i++)
        {
            array[i * 4] = bytes[i + 100];
            array[i * 4 + 1] = bytes[i + bytes.Length / 3];
            array[i * 4 + 2] = bytes[i + (bytes.Length - 60)];
            array[i * 4 + 3] = bytes[i + bytes.Length / 3 * 2];
        }
        return BitConverter.ToString(array);
    }
    //カメラ
    public void clickShareClose()
    {
        // Closes the share panel, drops the capture and deletes any share.png left in the card's
        // folder.
        captureWindow = false;
        targetTexture = null;
        base.transform.Find("share").gameObject.SetActive(false);
        base.transform.Find("share/base/thumb").GetComponent<RawImage>().texture = null;
        capCamera.gameObject.SetActive(false);
        string path = GM.getPath();
        if (File.Exists(path + card.getName() + "/share.png"))
        {
            File.Delete(path + card.getName() + "/share.png");
        }
    }

    private void flashEnd()
    {
        flash.SetActive(false);
    }

    //メッセージをセット
    public void setHelpText(int id)
    {
        setHelpText(GM.message[id], 2.5f);
    }
    public void setHelpText(string tx)
    {
        setHelpText(tx, 2.5f);
    }
    //メッセージをセット
    public void setHelpText(string tx, float time)
    {
        // Ignored during setup, while firstTime is set. A new text stops the pending clear so it
        // stays its full time: two texts 1 s apart, each lasting 2.5 s, leave the second on screen
        // for 2.5 s.
        if (!firstTime)
        {
            if (txcoid != null)
            {
                StopCoroutine(txcoid);
            }
            base.transform.Find("toppanel/helptext").GetComponent<Text>().text = tx;
            txcoid = StartCoroutine(deleteText(time));
        }
    }
    //文字を消去
    private IEnumerator deleteText(float tm)
    {
        // Clears the help text after tm seconds unless setHelpText stopped this coroutine first.
        yield return new WaitForSeconds(tm);
        base.transform.Find("toppanel/helptext").GetComponent<Text>().text = "";
        txcoid = null;
        yield break;
    }

    public override void showDone()
    {
        // While the editor is open, the quit handler saves the map through CheckQuitGame; hideDone
        // removes that handler.
        HealthyPlayRequest.State = ERestartProtectType.Edit;
        HealthyPlayRequest.OnQuitMessage = new messageView.dialogCallback((bool res) =>
        {
            SingletonBehaviour<HealthyPlayRequest>.Instance.CheckQuitGame(
                () =>
                {
                    this.save();
                }, true);
        });
    }

    public void clickSave()
    {
        // Saves after confirmation and clears the modified flag.
        GC.playSE(70);
        this.mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
        {
            if (success)
            {
                this.save();
                this.lastModify = false;
            }
        }), GM.message[143]);
    }
    public void saveCard()
    {
        // Saves only the card, used after a preview changes permit, and uploads it if the save
        // succeeded.
        mainController.saving.show(2);
        if (this.card.save())
        {
            SingletonBehaviour<CloudSave>.Instance.UploadFile(this.card.getName());
        }
        mainController.saving.hide();
    }

    public bool save()
    {
        // Saves the card, then the map; both must succeed before the name goes into the current
        // box slot, player data is saved and the card is uploaded. Either failure shows error
        // message 671 and returns false. The saving panel is hidden on every path.
        this.mainController.saving.show(1);
        if (this.card.save())
        {
            if (this.map.saveMapData())
            {
                Debug.Log("SAVED");
                GM.MyData.myBox[this.makeListPanelRef.nowBoxNumber] = this.card.getName();
                this.mainController.saveMydata(1);
                this.lastModify = false;

                SingletonBehaviour<CloudSave>.Instance.UploadFile(this.card.getName());
            }
            else
            {
                Debug.Log("ERROR");
                mainController.mainMessage.view(new messageView.dialogCallback((bool a) => { }), GM.message[671]);
                this.mainController.saving.hide();
                return false;
            }
        }
        else
        {
            Debug.Log("ERROR");
            mainController.mainMessage.view(new messageView.dialogCallback((bool a) => { }), GM.message[671]);
            this.mainController.saving.hide();
            return false;
        }
        this.mainController.saving.hide();
        return true;
    }

    private void changeThisMap()
    {
        // Every edit marks the map modified and turns permit off. Permit comes back only through a
        // cleared preview or an undo that restores the stored value.
        lastModify = true;
        permitChange(false);
    }


    //実行
    public void clickPlay()
    {
        // After confirmation, under the loading panel: checks limits, restores opaque chips,
        // saves, and compiles with BQMcompiler; then it tears down the editor and starts the
        // dungeon as a preview. A failed save or compile stops there with the editor still open.
        GC.playSE(70);
        mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
        {
            if (success)
            {
                GC.loadingPanel.show(new loadingPanel.dialogCallback(() =>
                {
                    Input.multiTouchEnabled = false;
                    checkProEvent();
                    changeHideMode(false);
                    if (!save())
                    {
                        GC.loadingPanel.hide();
                        return;
                    }
                    BQMcompiler bQMcompiler = new BQMcompiler(card);
                    mainController.saving.show(1);
                    if (!bQMcompiler.compileAndSave())
                    {
                        mainController.mainMessage.view(new messageView.dialogCallback((bool a) => { }), GM.message[671]);
                        GC.loadingPanel.hide();
                        mainController.saving.hide();
                        return;
                    }
                    mainController.saving.hide();
                    gameObject.SetActive(false);
                    GC.fadeOutBGM(0.3f);
                    deleteAll();
                    GC.startDungeon(card, null, true, false, false);
                    sendEditTime();
                    GM.nowMode = 0;
                }));
            }
        }), GM.message[163]);
    }

    //プレビューから戻ってきたとき
    public void returnFromPreview(bool cleared)
    {
        // Returns from a preview. If permit was off and no limit problem exists, permit becomes
        // the cleared result and only the card is saved. The map is then reloaded from disk, and
        // the pan and zoom from before the preview are restored.
        Input.multiTouchEnabled = true;
        Debug.Log("return From Game");
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        this.gameObject.SetActive(true);
        GM.nowMode = 1;
        if (!this.card.permit)
        {
            if (checkProError)
            {
                this.card.permit = false;
            }
            else
            {
                this.card.permit = cleared;
            }
            this.saveCard();
        }
        // A full reload, so the undo history and selection start fresh.
        this.loadAndInit(true);
        GC.playEditBGM();
        this.mapCameraTarget.transform.localPosition = this.mapCameraTemp;
        this.cameraZoomPercent = this.cameraZoomTemp;
        GC.blackScreen.hide(0.4f);
    }

    /// <summary>
    /// Records a cell's chip before the stroke first changes it; later passes over the same cell
    /// are ignored, so undo restores the value from before the stroke. Nothing is recorded while an
    /// undo is being replayed.
    /// </summary>
    private void saveMapToolUndo(int x, int y, int p)
    {
        if (!this.nowUndo)
        {
            for (int i = 0; i < this.putxy.Count; i++)
            {
                if (this.putxy[i].x == x && this.putxy[i].y == y)
                {
                    return;
                }
            }
            this.putxy.Add(new paintPoint(x, y, p));
        }
    }

    /// <summary>
    /// Closes a stroke into a single undo entry holding its points and the permit from the stroke's
    /// start.
    /// </summary>
    private void saveMapToolUndoDone()
    {
        if (!this.nowUndo)
        {
            this.checkUndo();
            this.undoData.Add(new undo(this.currentParts.id, this.putxy, this.permitionBeforeDone));
            this.putxy = null;
            base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_BLUE;
        }
    }

    /// <summary>
    /// Kind 1 is a placement and kind 2 an erase; an erase also carries the events that linked to
    /// the erased one.
    /// </summary>
    private void saveEventToolUndoDone(int kind, localEvent e)
    {
        if (!this.nowUndo)
        {
            this.checkUndo();
            if (kind == 2)
            {
                this.undoData.Add(new undo(kind, e, this.templinkedEv, this.permitionBeforeDone));
            }
            else
            {
                this.undoData.Add(new undo(kind, e, this.permitionBeforeDone));
            }
            this.putxy = null;
            base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_BLUE;
            this.templinkedEv = null;
        }
    }

    /// <summary>
    /// Records an event change with a cell: moveDone passes the cell from before the move, and the
    /// other callers pass the current cell.
    /// </summary>
    private void saveEventToolUndoDone(localEvent e, int x, int y)
    {
        if (!nowUndo)
        {
            this.checkUndo();
            this.undoData.Add(new undo(e, x, y, this.permitionBeforeDone));
            this.putxy = null;
            base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_BLUE;
        }
    }

    /// <summary>
    /// Records the whole grid before fillAll changes it.
    /// </summary>
    private void saveEventToolUndoFill()
    {
        if (!nowUndo)
        {
            this.checkUndo();
            this.undoData.Add(new undo(this.map.mapchip, this.permitionBeforeDone));
            base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_BLUE;
        }
    }

    /// <summary>
    /// Makes room for a new entry. It first drops entries from undoId onward (the undone steps),
    /// then either removes the oldest at GM.UNDOMAX or advances undoId. Example: with 5 entries and
    /// undoId 3 after two undos, entries 4 and 3 go, undoId becomes 4, and the new entry lands at
    /// index 3.
    /// </summary>
    private void checkUndo()
    {
        if (undoId <= this.undoData.Count)
        {
            for (int i = this.undoData.Count - 1; i >= this.undoId; i--)
            {
                undoData.Remove(undoData[i]);
            }
        }
        if (undoData.Count >= GM.UNDOMAX)
        {
            // At the cap undoId stays equal to the count, so after the Add it still points past
            // the last entry.
            undoData.Remove(undoData[0]);
        }
        else
        {
            this.undoId++;
        }
    }

    public void clickUndo()
    {
        // Replays entry undoId - 1 with nowUndo set, so the edit calls it makes record no new
        // undo. It then restores the permit stored with the entry and steps undoId back.
        GC.playSE(70);
        if (this.undoId > 0)
        {
            this.nowUndo = true;
            switch (this.undoData[this.undoId - 1].kind)
            {
                // Kind 0 puts each recorded cell's old part back and keeps the part in hand.
                case 0:
                    foreach (paintPoint pp in this.undoData[this.undoId - 1].xy)
                    {
                        int tmp = -1;
                        if (this.currentParts != null)
                        {
                            tmp = this.currentParts.id;
                        }
                        this.currentParts = this.mapParts.getIdByOriginalID(pp.parts);
                        this.putParts(new Vector3((float)pp.x * 1.6f, 0f, (float)pp.y * 1.6f * -1f), pp.x, pp.y);
                        if (tmp != -1)
                        {
                            this.currentParts = this.mapParts.getPartsByID(tmp);
                        }
                    }
                    break;
                // Kind 1 erases the event that was placed.
                case 1:
                    this.eraseEvent(this.undoData[this.undoId - 1].ev.x, this.undoData[this.undoId - 1].ev.y, this.undoData[this.undoId - 1].ev);
                    this.allResetTarget();
                    this.selectOff();
                    break;
                // Kind 2 re-places the erased event in its colour and copies its stored fields
                // onto the new instance. Events that linked to it are pointed at the new entry,
                // the last one in eventData. Here the variable dualput holds the id of the part in
                // hand.
                case 2:
                    int dualput;
                    if (this.currentParts != null)
                    {
                        dualput = this.currentParts.id;
                    }
                    else
                    {
                        dualput = -1;
                    }
                    this.currentParts = this.mapParts.getPartsByID(this.undoData[this.undoId - 1].ev.id);
                    this.currentParts.nowColor = this.undoData[this.undoId - 1].ev.color;
                    this.putEvents(new Vector3((float)this.undoData[this.undoId - 1].ev.x * 1.6f, 0f, (float)this.undoData[this.undoId - 1].ev.y * 1.6f * -1f), this.undoData[this.undoId - 1].ev.x, this.undoData[this.undoId - 1].ev.y);
                    this.undoData[this.undoId - 1].copy(this.undoData[this.undoId - 1].ev, this.nowSelectedEvent);
                    this.changeButton(this.nowSelectedEvent.initposition);
                    this.setInitPosition(this.nowSelectedEvent.x, this.nowSelectedEvent.y);
                    this.changeRotation();
                    if (dualput != -1)
                    {
                        this.currentParts = this.mapParts.getPartsByID(dualput);
                    }
                    else
                    {
                        this.currentParts = null;
                    }
                    if (this.undoData[this.undoId - 1].linkEv != null)
                    {
                        foreach (localEvent le in this.undoData[this.undoId - 1].linkEv)
                        {
                            foreach (localEvent e in this.map.eventData)
                            {
                                if (le.x == e.x && le.y == e.y && le.id == e.id)
                                {
                                    e.linkTarget = this.map.eventData[this.map.eventData.Count - 1];
                                }
                            }
                        }
                    }
                    if (this.undoData[this.undoId - 1].ev.linkTarget != null)
                    {
                        // Restores the re-placed event's own link to the live instance of its old
                        // target.
                        this.nowSelectedEvent.linkTarget = this.map.isEventExist(this.undoData[this.undoId - 1].ev.linkTarget);
                    }
                    this.selectSet();
                    this.DrawTarget(true);
                    break;
                // Kind 3 restores a changed event onto the live instance found from the stored
                // copy.
                case 3:
                    this.removeOutLine(this.nowSelectedEvent);
                    this.nowSelectedEvent = this.map.isEventExist(this.undoData[this.undoId - 1].ev);
                    this.undoData[this.undoId - 1].copy(this.undoData[this.undoId - 1].ev, this.nowSelectedEvent);
                    // If the restored cell differs from the recorded one, the object is moved to
                    // the recorded cell and renamed to its e{mapid}_{id}, and the event's x, y and
                    // mapid follow.
                    if (this.nowSelectedEvent.x != this.undoData[this.undoId - 1].xy[0].x || this.nowSelectedEvent.y != this.undoData[this.undoId - 1].xy[0].y)
                    {
                        this.nowSelectedEvent.mapid = this.nowSelectedEvent.x + this.nowSelectedEvent.y * this.map.xsize;
                        this.setInitPosition(this.undoData[this.undoId - 1].xy[0].x, this.undoData[this.undoId - 1].xy[0].y);
                        this.mapEdit.transform.Find("eventLayer/e" + this.nowSelectedEvent.mapid + "_" + this.nowSelectedEvent.id).gameObject.name = "e" + (this.undoData[this.undoId - 1].xy[0].x + this.undoData[this.undoId - 1].xy[0].y * this.map.xsize) + "_" + this.nowSelectedEvent.id;
                        this.nowSelectedEvent.mapid = this.undoData[this.undoId - 1].xy[0].x + this.undoData[this.undoId - 1].xy[0].y * this.map.xsize;
                        this.nowSelectedEvent.x = this.undoData[this.undoId - 1].xy[0].x;
                        this.nowSelectedEvent.y = this.undoData[this.undoId - 1].xy[0].y;
                    }
                    else
                    {
                        // Otherwise it reapplies initposition and rebuilds the object to show the
                        // restored colour and flags; clickInitPos records no undo because nowUndo
                        // is set.
                        this.clickInitPos(this.nowSelectedEvent.initposition);
                        this.rePlaceEventObject();
                    }
                    if (this.undoData[this.undoId - 1].ev.linkTarget == null)
                    {
                        this.nowSelectedEvent.linkTarget = null;
                    }
                    else
                    {
                        this.nowSelectedEvent.linkTarget = this.map.isEventExist(this.undoData[this.undoId - 1].ev.linkTarget);
                    }
                    this.changeButton(this.nowSelectedEvent.initposition);
                    this.setInitPosition(this.nowSelectedEvent.x, this.nowSelectedEvent.y);
                    this.changeRotation();
                    this.showRotationArrow();
                    this.selectSet();
                    this.allResetTarget();
                    this.DrawTarget(true);
                    this.checkDrawLine();
                    break;
                // Kind 4 rebuilds every chip from the saved grid. Destroy is deferred to the end
                // of the frame, so putParts runs with isTool false and does not look up the old
                // objects by name.
                case 4:
                    parts keepParts = this.currentParts;
                    foreach (object obj in this.mapEdit.transform.Find("mapLayer"))
                    {
                        UnityEngine.Object.Destroy(((Transform)obj).gameObject);
                    }
                    for (int j = 0; j < this.map.ysize; j++)
                    {
                        for (int i = 0; i < this.map.xsize; i++)
                        {
                            this.map.mapchip[i + j * this.map.xsize] = this.undoData[this.undoId - 1].mapchip[i + j * this.map.xsize];
                            if (this.map.mapchip[i + j * this.map.xsize] != 0)
                            {
                                this.currentParts = this.mapParts.getIdByOriginalID((int)this.map.mapchip[i + j * this.map.xsize]);
                                this.putParts(new Vector3((float)i * 1.6f, 0f, (float)j * 1.6f * -1f), i, j, false);
                            }
                        }
                    }
                    this.currentParts = keepParts;
                    break;
            }
            // Permit returns to its value from before the undone action.
            this.card.permit = this.undoData[this.undoId - 1].permit;
            this.permitChange();
            this.undoId--;
            // The button greys once nothing is left to undo.
            if (this.undoId == 0)
            {
                base.transform.Find("toppanel/undo").GetComponent<Image>().color = GM.COL_GRAY;
            }
            this.nowUndo = false;
        }
    }

    /// <summary>
    /// Sets permit to sw when it differs and refreshes the badge. A limit problem forces permit off
    /// whatever sw is. changeThisMap is the one caller here, always with false.
    /// </summary>
    void permitChange(bool sw)
    {
        if (checkProError)
        {
            card.permit = false;
            permitChange();
        }
        else
        {
            if (card.permit)
            {
                if (!sw)
                {
                    card.permit = false;
                    permitChange();
                }
            }
            else
            {
                if (sw)
                {
                    card.permit = true;
                    permitChange();
                }
            }
        }
    }

    void permitChange()
    {
        // The permit badge is visible exactly when card.permit is true.
        base.transform.Find("bottompanel/permition").gameObject.SetActive(card.permit);
    }

    //終了直前
    public void clickQuit()
    {
        // After confirmation, makes a thumbnail first if the card has none, reports edit time,
        // restores opaque chips and quits.
        GC.playSE(70);
        mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
        {
            if (success)
            {
                if (string.IsNullOrEmpty(this.card.thumbKey))
                {
                    this.SetupCapture();
                    this.clickCapture(false);
                    this.lastModify = true;
                }
                this.sendEditTime();
                changeHideMode(false);
                this.quit();
            }
        }), GM.message[153]);
    }

    public void quit()
    {
        // With unsaved changes, asks whether to save. Declining reloads the card from disk, so its
        // in-memory edits are dropped before the list shows it.
        if (this.lastModify)
        {
            this.mainController.mainDialog.view(new dialog.dialogCallback((bool success) =>
            {
                if (success)
                {
                    this.save();
                    this.hideStart();
                    return;
                }
                MsgPack.ObjectPacker op = new MsgPack.ObjectPacker();
                this.card = op.Unpack<dungeonCard>(this.card.load());
                this.hideStart();
            }), GM.message[154]);
            return;
        }
        this.hideStart();
    }

    public override void hideStart()
    {
        // Resets to map mode for the next open, refreshes the list entry, clears the scene and
        // hides.
        this.editMode = 0;
        this.makeListPanelRef.setDetail(this.card);
        this.deleteAll();
        this.hide();
    }


    public override void hideDone()
    {
        // Removes the editor's quit-time save handler.
        HealthyPlayRequest.State = ERestartProtectType.Normal;
        HealthyPlayRequest.OnQuitMessage = null;
    }

    private void deleteAll()
    {
        // Drops the map data and prefabs, destroys the palette, grids, chips, events and lines,
        // hands control back to the game camera and frees unused assets. Destroy is deferred, so
        // the children go at the end of the frame.
        map = null;
        mapchip = null;

        base.transform.Find("toppanel/helptext").GetComponent<Text>().text = "";
        foreach (object obj in base.transform.Find("toppanel/paletGroup/list/GridGroup/"))
        {
            Destroy(((Transform)obj).gameObject);
        }
        foreach (object obj2 in this.mapEdit.transform.Find("grids"))
        {
            Destroy(((Transform)obj2).gameObject);
        }
        foreach (object obj3 in this.mapEdit.transform.Find("mapLayer"))
        {
            Destroy(((Transform)obj3).gameObject);
        }
        foreach (object obj4 in this.mapEdit.transform.Find("eventLayer"))
        {
            Destroy(((Transform)obj4).gameObject);
        }
        DeleteLinkLine();
        gameCamera.SetActive(true);
        mapEdit.SetActive(false);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void sendEditTime()
    {
        // Reports whole seconds: 125.7 becomes 125.
        Debug.Log("<color=GREEN>Edit Time " + (int)editTime + "</color>");
        mainController.SteamController.changeGameStates(6, (int)editTime);
    }

    /// <summary>
    /// 0 edits map chips, 1 edits events; -1 is used only inside initialize to force changeMode.
    /// </summary>
    public int editMode = 0;

    /// <summary>
    /// Index of the palette tab being shown; setTab sets it.
    /// </summary>
    public int currentTab;

    //各パーツ
    public parts currentParts;

    /// <summary>
    /// Current tool, numbered as in changeTool(int, bool msg).
    /// </summary>
    public int selectedTool;

    /// <summary>
    /// Part definitions, created in initialize; getPartsByID and getIdByOriginalID map ids to
    /// parts.
    /// </summary>
    public mapparts mapParts;

    public float cameraAngle;

    /// <summary>
    /// Set by the delayed dispatch; the move and done handlers act only while it is set.
    /// </summary>
    public bool oneFinger;

    /// <summary>
    /// True while the select tool drags an object; two-finger handling is skipped meanwhile.
    /// </summary>
    private bool nowDragMove;

    /// <summary>
    /// true means the top-down view, false the angled view.
    /// </summary>
    private bool cameraView;

    /// <summary>
    /// Whether the current touch started inside the map area.
    /// </summary>
    private bool inAreaToch;

    /// <summary>
    /// The event every panel, move, link and target action applies to; null when nothing is
    /// selected.
    /// </summary>
    public localEvent nowSelectedEvent;

    /// <summary>
    /// Set by edits and thumbnails and cleared by save; quit asks to save while it is set.
    /// </summary>
    private bool lastModify;

    /// <summary>
    /// Grid visibility restored after a capture.
    /// </summary>
    private bool gridVisible;

    /// <summary>
    /// True only during setup, where it silences setHelpText.
    /// </summary>
    private bool firstTime;

    /// <summary>
    /// Undo history, cleared on every initialize.
    /// </summary>
    private List<undo> undoData;

    /// <summary>
    /// Entries before undoId can be undone; clickUndo replays entry undoId - 1.
    /// </summary>
    private int undoId;

    /// <summary>
    /// True while clickUndo replays an entry; every undo recorder does nothing meanwhile.
    /// </summary>
    private bool nowUndo;

    /// <summary>
    /// Set by checkProEvent; while set, permit is forced off.
    /// </summary>
    private bool checkProError;

    private partsColorWin partsColorWindow;

    /// <summary>
    /// Seconds accumulated in Update, reported by sendEditTime.
    /// </summary>
    private float editTime;

    /// <summary>
    /// true: colour and help apply to the palette part; false: to the selected event.
    /// </summary>
    private bool bottomViewMode = true;

    /// <summary>
    /// Cell written by checkGrid and checkObj and read by most tools as the touched cell.
    /// </summary>
    private int px;

    private int py;

    /// <summary>
    /// Previous cell of a stroke or drag; -1 means none.
    /// </summary>
    private int lastx;

    private int lasty;

    /// <summary>
    /// World-space pan anchor, or the last screen point for dragZoom.
    /// </summary>
    private Vector3 tapStartPoint;

    private Vector3 tapStartPoint2;

    /// <summary>
    /// Pinch baseline distance, reset every move frame.
    /// </summary>
    private float originalFingerDistance;

    private float fingerDiff;

    /// <summary>
    /// Zoom in [0, 1]; the orthographic size is 50 times this plus 3.
    /// </summary>
    private float cameraZoomPercent = 0;

    /// <summary>
    /// True in a frame where the pinch zoomed, which suppresses panning.
    /// </summary>
    private bool zoomon;

    /// <summary>
    /// Set when the touch ends so that a pending delayed dispatch does nothing.
    /// </summary>
    private bool tapCanceled;

    /// <summary>
    /// Screen point where the touch began, used for the move threshold.
    /// </summary>
    private Vector3 startPoint;

    private Vector3 endPoint;

    /// <summary>
    /// Permit at the start of an action, stored in its undo entry.
    /// </summary>
    private bool permitionBeforeDone;

    /// <summary>
    /// Handle of the latest delayed-dispatch coroutine.
    /// </summary>
    private Coroutine tapCoroutine;

    /// <summary>
    /// Whether chips are currently see-through.
    /// </summary>
    private bool hideMode;

    /// <summary>
    /// Set by selectLink when a link was made or cleared; linkDone acts only on it.
    /// </summary>
    private bool linkDoneFlg;

    /// <summary>
    /// The event being linked, reselected by linkDone.
    /// </summary>
    private localEvent linkEventtmp;

    /// <summary>
    /// Event selected by the last completed tap; a second tap on it without moving rotates it.
    /// </summary>
    private localEvent lastSelectEvent;

    /// <summary>
    /// Which of two stacked events is selected; see selectObj.
    /// </summary>
    private bool selectBottom;

    /// <summary>
    /// Events in the touched cell; see selectObj for which index is selected.
    /// </summary>
    private List<localEvent> nowSelectedEventMulti;

    /// <summary>
    /// Cell of the event when it was selected; x and y hold grid coordinates.
    /// </summary>
    private Vector3 selectObjFirst;

    /// <summary>
    /// Cell the drag ends on, as x + y * xsize.
    /// </summary>
    private int dragToXY;

    private Vector3 lastPos;

    /// <summary>
    /// Touch point of the last eraser hit, used for eraseChip's 5 px test.
    /// </summary>
    private Vector3 lastErasePoint;

    /// <summary>
    /// Set once a stroke changes something, so an empty stroke adds no undo entry.
    /// </summary>
    private bool drawed;

    /// <summary>
    /// Captured image read back by clickCapture; nulled by clickShareClose.
    /// </summary>
    private Texture2D targetTexture;

    /// <summary>
    /// True while the share panel is open; Escape then closes it.
    /// </summary>
    private bool captureWindow;

    /// <summary>
    /// Handle of the help text clear coroutine, so a newer text can stop it.
    /// </summary>
    private Coroutine txcoid;

    /// <summary>
    /// Cells and old chips of the current stroke, deduplicated by saveMapToolUndo.
    /// </summary>
    private List<paintPoint> putxy;

    /// <summary>
    /// Events that linked to an event being erased, handed to the erase's undo entry.
    /// </summary>
    private List<localEvent> templinkedEv;
}
