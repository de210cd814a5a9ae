/*
 * Boots the app and then acts as its hub for screens, messages and saving. Awake keeps a single
 * persistent instance and exposes it through Instance, which the static View and Dialog helpers
 * rely on. Start reads settings, picks the language, caches CSV tables, starts the login, payment
 * and protection SDKs, and loads the message, map, monster and save data. It then deletes the
 * layout variants that the chosen orientation does not use. After login, HandleLoginSuccess,
 * LoginStep_LoadCloudSave and the product sync run in turn, and a save repeats every five seconds.
 * Most shared state lives in the static GM fields, and the screen-changing press methods do
 * nothing while GM.transitLock is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using Rewired;
using LTUnity.Scripts;
using UnityEngine.Networking;
using GCloud.MSDK;
using System;
using System.Text.RegularExpressions;
using MidasPay;

public class main : MonoBehaviour{
    public Camera uiCamera;

    public InputField TestPanel;

    //シングルトンの参照用
    private static main singleton;
    /// <summary>
    /// Throws until Awake has stored the first instance, so the static View and Dialog helpers must
    /// not run before this component wakes.
    /// </summary>
    public static main Instance
    {
        get
        {
            if (null != singleton)
            {
                return singleton;
            }

            throw new System.Exception("Not instantiated");
        }
    }
    public blackScreen blackscreen;
    public saving saving;
    public inputController IC;
    public Font otherfont;
    public apiController api;
    public bool startGame;

    public List<mapTable> mapTableData = new List<mapTable>();

    public GameObject dungeonListGrid;
    public topPanel topPanel;
    public helpView helpView;
    public GameObject gameCanvas;

    public playListPanel playListController;
    public makeListPanel makeListController;
    public makeAvatarListPanel makeAvatarListController;
    public GameObject imageDialogue;
    public GameObject frontCanvas;
    public GameObject newsPanel;
    public GameObject bannerPanel;
    public GameObject dungeonDialog;
    public GameObject bannerBack;


    public editMapController editMap;
    public editAvatarController editAvatar;
    public editAvatarController editAvatar_p;
    public config configPanel;

    private bool superSonicAvailability;

    public bool nowButtonPressed;

    public SteamController SteamController;

    private string bannerToURL = "";
    private string jumpurl = "";

    public GameObject ConfigBTN;

    public gameController GC;

    public bool nowTitle;

    public dialog mainDialog;
    public screenManager screenManager;
    public messageView mainMessage;

    public InputView inputView;

    private GameObject dungeonListButton;
    private GameObject dungeonGroupButton;

    public int playCount;

    public bool[] chneseAgeCheck;

    private float startTime;

    bool _isSendMyId;
    /// <summary>
    /// The first instance survives scene loads, and any later copy destroys its own GameObject, so
    /// exactly one hub stays alive.
    /// </summary>
    void Awake()
    {
        if (null == singleton)
        {
            DontDestroyOnLoad(this.gameObject);
            singleton = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        // Turns off the GUI layout pass for this script's OnGUI calls.
        this.useGUILayout = false;
    }

    /// <summary>
    /// Polls every frame until the user id, request token and open id are all non-empty, then sends
    /// them once.
    /// </summary>
    void LateUpdate()
    {
        if (!_isSendMyId && GM.MyData!=null)
        {
            string sendUserId = GM.MyData.GetMyId();
            string SendToken = RequestBase<MSDKRequest>.RequestToken;
            string SendOpenId = MSDKHelper.MSDKHandler.userOpenId;
            if (!string.IsNullOrEmpty(sendUserId) && !string.IsNullOrEmpty(SendToken) && !string.IsNullOrEmpty(SendOpenId))
            {
                // Set before the request so later frames don't send again while it is pending. The
                // callback then stores the result, so a false result lets the next frame retry.
                _isSendMyId = true;
                SingletonBehaviour<CloudRequest>.Instance.SendUserId(sendUserId, SendToken, SendOpenId, (result) => {
                    _isSendMyId = result;
                });
            }
        }
    }

    // Use this for initialization
    void Start () {
		CheckAppVersion ();

        // Baseline for the play-time total that OnApplicationPause adds to counter[12].
        startTime = Time.realtimeSinceStartup;
        chneseAgeCheck = new bool[4];
        for (int i = 0; i<4; i++) {
            chneseAgeCheck[i] = false;
        }
        GM.ALLEVENTOK = false;

        GM.SYSYTEMLANGUAGE = Application.systemLanguage.ToString();

        startGame = false;

        GM.deepLinkOK = true;

        // Blocks the press methods until loadInitData clears it at the end of startup.
        GM.transitLock = true;

        nowTitle = true;

        initDeepLink = false;

        // Compares the long screen side with the short one. Near-square screens get a canvas scale
        // of 1100, and the rest keep GM's default. For example, 2048x1536 gives 1.333, which is
        // below 1.34 and switches the scale, while 1920x1080 gives 1.78 and leaves it alone.
        if (Screen.width > Screen.height) {
            if (((float)Screen.width / (float)Screen.height) < 1.34f) {
                GM.CANVASSCALE = 1100;
            }
        } else {
            if (((float)Screen.height / (float)Screen.width) < 1.34f) {
                GM.CANVASSCALE = 1100;
            }
        }

        // Uses the saved choice, or the system language if none is saved. The two Chinese variants
        // become display names, the six listed languages stay as they are, and anything else, for
        // example "Italian", falls back to "English".
        GM.LANGUAGE = PlayerPrefs.GetString("configLanguage", Application.systemLanguage.ToString());
        switch (GM.LANGUAGE){
            case "ChineseSimplified":
                GM.LANGUAGE = "简体中文";
                break;
            case "ChineseTraditional":
                GM.LANGUAGE = "繁体中文";
                break;
            case "Japanese":
            case "Korean":
            case "Russian":
            case "French":
            case "German":
            case "Spanish":
                break;
            default:
                GM.LANGUAGE = "English";
                break;
        }

        // Local dungeon and cache folders are only made when the Chinese login mode is off.
        if (!GM.CHINESELOGIN) {

            string pt = GM.getPath();

            if (!Directory.Exists(pt)) {
                Directory.CreateDirectory(pt);
            }

            if (!Directory.Exists(GM.getCashPath())) {
                Directory.CreateDirectory(GM.getCashPath());
            }
        }
 
        // The reference resolution is a square of CANVASSCALE units. setOrien later picks whether
        // width or height is matched.
        frontCanvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(GM.CANVASSCALE,GM.CANVASSCALE);
        

        nowButtonPressed = false;
        
        // On platforms that honour vSyncCount, the display refresh sets the frame rate and
        // targetFrameRate has no effect.
        QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 60;

		playCount = 0;

        GM.screenShotPath = Application.persistentDataPath + "/" + "ScreenShot.png";

        // Order matters here. TraditionalEquip.Init receives GC as assigned in the Inspector,
        // because loadInitData only reassigns it from the scene afterwards. loadInitData also
        // calls initializeOrien, which sets GM.Landscape before the layout choices below read it.
        CachedCsv();
        InitCameraForNotchScreen();
        TraditionalEquip.Init(GC);
        topPanel.msdk_login.gameObject.SetActive(true);
        topPanel.diamondViewer.topUpList.Init();
        InitMSDK();
        MidasHandler.Instance.Init(this);
        InitMTP();
        AfterInit();
        loadInitData();

        // Finds the config panel by its scene name, so renaming the object breaks this call.
        GameObject CP = frontCanvas.transform.Find ("configPanel").gameObject;
		CP.GetComponent<config> ().initialize ();

        //Scrollviewの位置を調整して縦型製法に変更
        if (GM.Landscape == 1) {
            DestroyImmediate(frontCanvas.transform.Find("play/playListPanel").gameObject);
            DestroyImmediate(frontCanvas.transform.Find("play/playListPanel_hd").gameObject);
            (frontCanvas.transform.Find("play/playListPanelLand").gameObject).name = "playListPanel";
            playListController = frontCanvas.transform.Find("play/playListPanel").GetComponent<playListPanel>();
        } else {
            DestroyImmediate(editAvatar.gameObject);
            editAvatar = editAvatar_p;
            DestroyImmediate(frontCanvas.transform.Find("play/playListPanel_hd").gameObject);
            DestroyImmediate(frontCanvas.transform.Find("play/playListPanelLand").gameObject);
        }

        //ダンジョン情報画面を横型用と縦型用とsated用で使い分け
        DestroyImmediate(frontCanvas.transform.Find("play/DungeonCardList/cardWinDetailHD").gameObject);

        DestroyImmediate(frontCanvas.transform.Find("play/equipPanelHD").gameObject);
        DestroyImmediate(frontCanvas.transform.Find("pausePanelHD").gameObject);
        DestroyImmediate(GC.gameOverPanel.transform.Find("graveButtonHD").gameObject);
        DestroyImmediate(frontCanvas.transform.Find("topPanelHD").gameObject);
        DestroyImmediate(frontCanvas.transform.Find("configPanelHD").gameObject);

        // The kept editor is hidden and renamed to editMap, so the path make/editMap/loading/Text
        // used below resolves whichever variant survived.
        if (GM.Landscape == 1){
            editMap = frontCanvas.transform.Find("make/editMap_landscape").GetComponent<editMapController>();
            frontCanvas.transform.Find("make/editMap_landscape").gameObject.SetActive(false);
            (frontCanvas.transform.Find("make/editMap_landscape").gameObject).name = "editMap";
            DestroyImmediate(frontCanvas.transform.Find("make/editMap_portlate").gameObject);
        } else{
            editMap = frontCanvas.transform.Find("make/editMap_portlate").GetComponent<editMapController>();
            frontCanvas.transform.Find("make/editMap_portlate").gameObject.SetActive(false);
            (frontCanvas.transform.Find("make/editMap_portlate").gameObject).name = "editMap";
            DestroyImmediate(frontCanvas.transform.Find("make/editMap_landscape").gameObject);
        }
        DestroyImmediate(frontCanvas.transform.Find("make/editMap_hd").gameObject);

        // This override of GM.LANGUAGE runs before the message table is reloaded just below.
        if (GM.CHINESEREVIEW) {
            GM.LANGUAGE = "简体中文";
        }

        loadMessage();
        
        GM.windowLock = false;
        
        gameCanvas.SetActive(false);

        topPanel.Init();
        // Copies three bundled sample dungeons into the local folder. This only happens in review
        // mode and only when the local folders are in use.
        if (!GM.CHINESELOGIN && GM.CHINESEREVIEW) {
            makeChineseSample("XNCbT1527695070");
            makeChineseSample("FYxVo1527700861");
            makeChineseSample("jceeW1527701259");
        }

        frontCanvas.transform.Find("play").gameObject.SetActive(false);
        frontCanvas.transform.Find("make").gameObject.SetActive(false);

        // Labels are filled from the message table loaded above, so they follow the current
        // language.
        frontCanvas.transform.Find("ClearPanel/backblack/clearMessage").GetComponent<Text>().text = GM.message[(int)GM.messageCode.CLEAR_MESSAGE];
        frontCanvas.transform.Find("ClearPanel/backblack/QuitButton/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.RETURN_COMMENT];
        mainMessage.transform.Find("waku/OK/Text").GetComponent<Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];

        frontCanvas.transform.Find("make/editMap/loading/Text").GetComponent<Text>().text = GM.message[633];




        //操作デバイス初期化
        IC.init();

        System.GC.Collect();
        // counter[14] holds a day number from timeUtil.getDays. When today's number differs, it is
        // updated and counter[15] restarts at 0, so counter[15] counts per day. For example,
        // stored 100 and today 101 gives counter[14] = 101 and counter[15] = 0.
        if ((long)GM.MyData.counter[14] != timeUtil.getDays(System.DateTime.Now)) {
            GM.MyData.counter[14] = (ulong)timeUtil.getDays(System.DateTime.Now);
            GM.MyData.counter[15] = 0;
        }
        // Launch path of the deep link check; the resume path runs from OnApplicationPause.
        openDeepLink(false);
        startGame = true;

        if (GM.DEMO) {
            GM.ALLEVENTOK = true;
        }

        // Review mode grants every body (0 to 37), every shield and sword (0 to 11), the parts
        // pack and unlimited use. It also hides four menu buttons and the ranking button.
        if (GM.CHINESEREVIEW) {
            GM.MyData.setPartsPack();
            GM.MyData.setUnlimited();
            for (int i = 0; i < 38; i++) {
                GM.MyData.getBody(i);
            }
            for (int i = 0; i < 12; i++) {
                GM.MyData.shieldList[i] = true;
                GM.MyData.swordList[i] = true;
            }
            frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn6").gameObject.SetActive(false);
            frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn1").gameObject.SetActive(false);
            frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn8").gameObject.SetActive(false);
            frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn7").gameObject.SetActive(false);

            this.topPanel.gameObject.transform.Find("btns/ranking").gameObject.SetActive(false);
        }

        // Chinese builds show the China-specific grave image, loading art, menu icon and blood
        // screen, and destroy the default ones. Other builds destroy the China variants instead.
        if (GM.CHINESE) {
            frontCanvas.transform.Find("gameOverPanel/graveButton/imgGchina").gameObject.SetActive(true);
            Destroy(frontCanvas.transform.Find("gameOverPanel/graveButton/imgG").gameObject);

            frontCanvas.transform.Find("loadingPanel/mask/panel/bqmChina").gameObject.SetActive(true);
            (frontCanvas.transform.Find("loadingPanel/mask/panel/bqmChina").gameObject).name = "bqm";
            Destroy(frontCanvas.transform.Find("loadingPanel/mask/panel/bqm").gameObject);

            frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn7/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("sprite/menu7china");

            frontCanvas.transform.Find("gameOverPanel/blood").GetComponent<Image>().sprite = Resources.Load<Sprite>("sprite/bloodscreenChinese");
            
        } else {
            Destroy(frontCanvas.transform.Find("gameOverPanel/graveButton/imgGchina").gameObject);
            Destroy(frontCanvas.transform.Find("loadingPanel/mask/panel/bqmChina").gameObject);
        }
    }

    /// <summary>
    /// Copies only when the folder is missing, so an existing sample is never overwritten or
    /// registered with the make list twice.
    /// </summary>
    public void makeChineseSample(string dirname) {

        string pt = GM.getPath();

        string subpath = pt + dirname;
        if (!Directory.Exists(subpath)) {
            Directory.CreateDirectory(subpath);

            androidFileCopy(dirname, "card.bin");
            androidFileCopy(dirname, "map.bin");
            androidFileCopy(dirname, "mapData.bin");
            androidFileCopy(dirname, "thumb.png");

            makeListController.setCardEmptyAreapublishedBox(dirname);
        }
    }

    /// <summary>
    /// Reads the file through WWW from streaming assets and spins until the request finishes, which
    /// makes the copy synchronous. A file that fails to load is skipped without any message.
    /// </summary>
    private void androidFileCopy(string dirname, string fname) {
        string pt = GM.getPath();

        WWW nm = new WWW(Path.Combine(Application.streamingAssetsPath, dirname + "/" + fname));
        while (!nm.isDone) { }
        if (string.IsNullOrEmpty(nm.error)) {
            File.WriteAllBytes(pt + dirname + "/" + fname, nm.bytes);
        }
    }

    /// <summary>
    /// Reads the saved orientation and flip from PlayerPrefs, with 0 (portrait, unflipped) as the
    /// default. It then applies the layout and schedules the title screen.
    /// </summary>
    public void initializeOrien() {

        GM.Landscape = PlayerPrefs.GetInt("Landscape", 0);
        GM.LandscapeFlip = PlayerPrefs.GetInt("LandscapeFlip", 0);
        GM.LandscapeTemp = GM.Landscape;
        setOrien(true);

        StartCoroutine(lateStarter());
    }

    /// <summary>
    /// The one-second wait gives the launch deep link dialog a chance to set initDeepLink. Once the
    /// player accepts a link, awakeTop is skipped.
    /// </summary>
    IEnumerator lateStarter() {
        yield return new WaitForSeconds(1);
        
        //スタート押してからdeeplink開くときは控える
        if (!initDeepLink) this.topPanel.awakeTop();
    }
    

    public void loadMessage() {

        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        localData cl = new localData();
        Crypt.AES cp = new Crypt.AES();
        // Loads the message table of the file named by GM.LANGUAGE_FILENAME, as loadInitData does.
        GM.message = packer.Unpack<string[]>(cp.DecryptAES(cl.load("_Data/message/"+GM.LANGUAGE_FILENAME)));
    }


    /// <summary>
    /// GC is taken from the scene object named gameController, and its HUD starts hidden.
    /// </summary>
    void loadInitData(){

        GameObject gc = GameObject.Find("gameController");
        GC = gc.GetComponent<gameController>();
        GC.HUD.SetActive(false);

        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        localData cl = new localData();
        Crypt.AES cp = new Crypt.AES();

        GM.message = packer.Unpack<string[]>(cp.DecryptAES(cl.load("_Data/message/"+GM.LANGUAGE_FILENAME)));
        // Each table is decrypted and then unpacked from MessagePack. The monster library is
        // always read from the file named Japanese, whatever the language.
        mapTableData = packer.Unpack<List<mapTable>>(cp.DecryptAES(cl.load("_Data/partsTable/1")));
        IOSHelper.FixMaptable(mapTableData);
        GM.monsterLibraryData = packer.Unpack<List<monsterLibrary>>(cp.DecryptAES(cl.load("_Data/monster/Japanese")));


        // The save data is loaded here, and counter[0] goes up by one on every launch.
        GM.MyData = savedata.load();
        GM.MyData.counter[0]++;

        // Runs before the user id check, so a save without an id gets flags 2 and 3 set.
        CheckVersion();

        string id = GM.MyData.userId;
        Debug.Log("<color=red>" + id + "</color>");

        if (string.IsNullOrEmpty(id)) {
            api.setUserId();
        }

        // Runs asynchronously, and checkOfficialClear is only called once the id list arrives.
        loadOfficialList();
        
        topPanel.initOk();
        
        initializeOrien();
        // Releasing the lock here lets the press methods change screens from now on.
        GM.transitLock = false;
        Idledata.InitTraditionalEquip(true);
    }

    
    /// <summary>
    /// Registered with the MSDK handler in InitMSDK. After a successful login it starts the
    /// healthy-play session and resets the idle battle buffer. If the session starts, it loads the
    /// cloud save; otherwise it goes down the failure path.
    /// </summary>
    void HandleLoginSuccess()
    {
        topPanel.Init();
        SingletonBehaviour<HealthyPlayRequest>.Instance.StartPlay((res, msg) => {
            SingletonBehaviour<IdleBattleRequest>.Instance.ResetBuffer();
            if (res)
            {
                SingletonBehaviour<CloudSave>.Instance.Load(LoginStep_LoadCloudSave);
            }
            else
            {
                HandleLoginFailed(false, msg);
            }
        });
    }

    /// <summary>
    /// Continues the login chain. The success message waits for the player. Closing it checks the
    /// app version, shows the top panel, checks the user name and then syncs purchased products
    /// into the idle and avatar data.
    /// </summary>
    void LoginStep_LoadCloudSave(bool res, string msg)
    {
        if (res)
        {
            View("登录成功",(_res) =>
            {
                CheckAppVersion();
                blackscreen.hideConnecting();
                this.topPanel.show();
                this.topPanel.msdk_login.hideStart();

                MSDKHelper.MSDKHandler.CheckUserName(() =>
                {
                    SingletonBehaviour<MarketRequest>.Instance.GetGamerProduct((products) => {
                        Idledata.TranslateEquipData(products);
                        Idledata.DefaultData(GM.MyData.idledata);
                        AvatarCloset.SyncPurchasedItem(products);
                        Idledata.ClearUnpurchasedEquip(products);
                        if (!GM.CHINESELOGIN) {
                            makeListController.checkLocalFolderAndAdd();
                        }
                    });
                    GetNotifications();
                    // The IsInvoking check keeps repeated logins from stacking extra five-second
                    // save timers. InvokeRepeating finds saveMydata by its name, so renaming that
                    // method stops the autosave.
                    if (!this.IsInvoking("saveMydata"))
                    {
                        InvokeRepeating("saveMydata", 5, 5);//5秒ごとに呼び出し
                    }
                });
            });
            // Starts right away, without waiting for the success message to close.
            InitMidas();
        }
        else
        {
            HandleLoginFailed(false, "登录失败：\r\n" + msg);
        }
    }

    void GetNotifications()
    {
        topPanel.UpdateFrontPageTips();
    }

    /// <summary>
    /// Clears the cloud sync state before the restart helper restarts the app with the message, or
    /// quits it when quit is true.
    /// </summary>
    public void HandleLoginFailed(bool quit, string msg)
    {
        SingletonBehaviour<CloudSave>.Instance.ResetSyncState();
        SingletonBehaviour<RestartHelper>.Instance.Restart(quit, msg);
    }

    //キャッシュ
    private void CachedCsv()
    {
        {
            string path = "CSV/IdleBody";
            CsvDataCached.CachedCsvFile<IdleBodyCsvData>(path);
        }
        {
            string path = "CSV/IdleBossLineup";
            CsvDataCached.CachedCsvFile<IdleBossLineupData>(path);
        }
        {
            string path = "CSV/IdleEquip";
            CsvDataCached.CachedCsvFile<IdleEquipCsvData>(path);
        }
        {
            string path = "CSV/IdleLevel";
            CsvDataCached.CachedCsvFile<IdleLevelData>(path);
        }
        {
            string path = "CSV/IdleLevelBackgroundFront";
            CsvDataCached.CachedCsvFile<IdleLevelBackgroundCsvDataFront>(path);
        }
        {
            string path = "CSV/IdleLevelBackgroundBack";
            CsvDataCached.CachedCsvFile<IdleLevelBackgroundCsvDataBack>(path);
        }
        {
            string path = "CSV/TeamLevel";
            CsvDataCached.CachedCsvFile<TeamLevelData>(path);
        }
        {
            string path = "CSV/IdleLevelLineup";
            CsvDataCached.CachedCsvFile<IdleLevelLineupData>(path);
        }
        {
            string path = "CSV/IdleMonster";
            CsvDataCached.CachedCsvFile<IdleMonsterData>(path);
        }
        {
            string path = "CSV/IdleQuest";
            CsvDataCached.CachedCsvFile<QuestCsvData>(path);
        }
        {
            string path = "CSV/DiyBodyTemplate";
            CsvDataCached.CachedCsvFile<DiyBodyTemplateData>(path);
        }

        {
            string path = "CSV/DiyEquipTemplate";
            CsvDataCached.CachedCsvFile<DiyEquipTemplateData>(path);
        }
        {
            string path = "CSV/IdleArenaReward";
            CsvDataCached.CachedCsvFile<IdleArenaRewardCSVData>(path);
        }
        {
            string path = "CSV/IdleArenaRank";
            CsvDataCached.CachedCsvFile<IdleArenaRankCsvData>(path);
        }
        {
            string path = "CSV/Mapparts";
            CsvDataCached.CachedCsvFile<MappartsCsvData>(path);
        }
        {
            string path = "CSV/TranslationReplace";
            CsvDataCached.CachedCsvFile<TranslationReplaceCsvData>(path);
        }

        {
            string path = "CSV/Config";
            CsvDataCached.CachedCsvFile<ConfigCsvData>(path);
        }
    }

    /// <summary>
    /// The static flag keeps the SDK from being set up more than once while it stays set.
    /// </summary>
    private void InitMTP() {
        if (HealthyPlayRequest.IsTp2Initialized) return;

        Tp2Sdk.Tp2SdkInitEx(0, "YOUR_TP2_APP_KEY");
        HealthyPlayRequest.IsTp2Initialized = true;
    }

    /// <summary>
    /// Pulls the major number from model strings such as "iPhone10,3". Group 2 is then "10", which
    /// is at least 10, so the UI camera loses 5% at the top and bottom (y 0.05, height 0.9). For
    /// "iPhone9,1" or any non-iPhone model, the full screen is used.
    /// </summary>
    private void InitCameraForNotchScreen(){
        string pattern = @"(iPhone)(\d+)(\.?\d*)";
        var m = Regex.Matches(SystemInfo.deviceModel, pattern);
        //正規表現にマッチしなければ、設定が残らないのでmagicNumberは0に初期化
        var magicNumber = 0;
        var isIPhone = false;
        if(Regex.IsMatch(SystemInfo.deviceModel, pattern)){
            //グループ1はiPhone, グループ2はメジャーバージョン, グループ3はマイナーバージョンが入っている
            magicNumber = int.Parse(m[0].Groups[2].Value);
            Debug.Log(magicNumber);
            isIPhone = true;
        }
        if(isIPhone && 10 <= magicNumber){
            uiCamera.rect = new Rect(0, 0.05f, 1f, 0.9f);
        }else{
            uiCamera.rect = new Rect(0f, 0f, 1f, 1f);
        }
    }

    private void InitMSDK()
    {
        MSDK.isDebug = false;
        MSDK.Init();
        MSDKHelper.MSDKHandler.InitEventHandler(topPanel.msdk_login, HandleLoginSuccess, HandleLoginFailed);
    }

    /// <summary>
    /// Shows any message the restart helper kept from before the restart, then clears it once it is
    /// closed.
    /// </summary>
    private void AfterInit()
    {
        if(SingletonBehaviour<RestartHelper>.Instance.IsHaveMsg)
        {
            View(SingletonBehaviour<RestartHelper>.Instance.Msg, (res) =>{
                blackscreen.hideConnecting();
                SingletonBehaviour<RestartHelper>.Instance.IsHaveMsg = false;
            });
        }
    }

    private void InitMidas()
    {
        MidasPayService.Instance.SetProcess("local");
        MidasPayService.Instance.SetLogEnable(true);
        MidasPayService.Instance.Initialize("local", "release", null, MidasHelper.InitAPMidasBaseRequest<APMidasBaseRequest>(new APMidasBaseRequest()), MidasHandler.Instance);
    }

    /// <summary>
    /// Grants parts 1065, 1060 and 1061 on every load.
    /// </summary>
    private void CheckVersion()
    {
        if (string.IsNullOrEmpty(GM.MyData.userId)) {
            GM.MyData.setFlag(2);
            GM.MyData.setFlag(3);
        }
        GM.MyData.getParts(1065);
        GM.MyData.getParts(1060);
        GM.MyData.getParts(1061);
    }

    /// <summary>
    /// Compares versions part by part, so "1.3.0" is newer than "1.2.10". Both strings must parse
    /// as versions, or no dialog appears. Either button
    /// quits the app after the optional store page opens.
    /// </summary>
    void CheckAppVersion()
    {
        StartCoroutine(LoadData("http://www.version-host.example/resource/ClientVersion.json", (handler) => {
            string appVersion = UnityEngine.Application.version;
            var jsonString = handler.text;
            var newestVersion = "";
            if (!string.IsNullOrEmpty(jsonString))
            {
                newestVersion = JsonMapper.ToObject(jsonString)["androidVersion"].ToString();
            }
            if(Version.TryParse(appVersion, out var appNum) && Version.TryParse(newestVersion, out var newestNum) && newestNum > appNum)
            {
                mainDialog.view((result) => {
                    if (result) {
                        clickUpdate();
                    }
                    Application.Quit();
                }, "\u3000\u3000\u3000\u3000\u3000\u3000温馨提示\n\n\u3000\u3000请您更新应用到最新版本，重新进入游戏!", "更新版本", "暂不更新");
            }
        }));
    }

    /// <summary>
    /// On a network or HTTP error, only a log line is written and the callback is never called, so
    /// the caller sees nothing.
    /// </summary>
    private IEnumerator LoadData(string path, System.Action<DownloadHandler> action)
    {
        Uri uri = new Uri(path);
        var request = UnityWebRequest.Get(uri.AbsoluteUri);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            UnityEngine.Debug.Log(request.error);
        }
        else
        {
            action?.Invoke(request.downloadHandler);
        }
    }

    public void loadTagList(){
        if(playListController.tagList.Length != 0)
            Array.Clear(playListController.tagList, 0, playListController.tagList.Length - 1);

        // On success, replaces the tag list and rebuilds the pickup tags. Errors do nothing.
        IEnumerator e = api.getRecommendTagList ((tagList) => {
			Debug.Log("おすすめタグ: " + String.Join(", ", tagList));
            playListController.tagList = tagList;
			playListController.makePickupTag();
		}, ()=>{});

		StartCoroutine (e);
	}

    private long[] officialDungeonIDs;

    public void loadOfficialList() {

        IEnumerator e = api.getOfficialIdList((officialIdList) => {
            officialDungeonIDs = officialIdList;
            checkOfficialClear();
        }, () => {
            //エラー処理
        });

        StartCoroutine(e);
    }

    /// <summary>
    /// Counts the official dungeons whose clear count in the local database is above zero, and
    /// unlocks achievement 6 when all of them are cleared. For example, 5 ids with 5 cleared
    /// unlocks it, and 4 of 5 does not. A null or empty list never opens the database.
    /// </summary>
    public void checkOfficialClear() {
        int clNum = 0;
        //公式リストを「クリア履歴＞0」で探す
        if (officialDungeonIDs != null && officialDungeonIDs.Length != 0) {
            connectDB db = new connectDB();
            foreach (long i in officialDungeonIDs) {
                if (db.getClear(i) > 0) {
                    clNum++;
                }
            }

            if (clNum >= officialDungeonIDs.Length) {
                SteamController.UnlockAchievement(6);
            }
            Debug.Log("<color=red>Official " + clNum + "/"+ officialDungeonIDs.Length + "</color>");
            db.close();
        }
    }

    /// <summary>
    /// A caller that steps through this manually gets the finished WWW first and its texture as the
    /// next Current.
    /// </summary>
    public IEnumerator getImageTexture(string dataUrl) {
        WWW www = new WWW(dataUrl);
        yield return www;
        yield return www.texture;
    }

    /// <summary>
    /// bannerToURL starts empty, so nothing opens until it has been set.
    /// </summary>
    public void clickBanner() {

        if (!string.IsNullOrEmpty(bannerToURL)) {
            Debug.Log(bannerToURL);
            Application.OpenURL(bannerToURL);
        }
    }

    public void clickNews() {
        if (!string.IsNullOrEmpty(jumpurl)) {
            Debug.Log(jumpurl);
            Application.OpenURL(jumpurl);
        }
    }

    /// <summary>
    /// On pause, adds the whole seconds since startTime to counter[12]. The cast drops the
    /// fraction, for example 12.8 s adds 12, and the baseline is reset. A save only follows when
    /// logged in. On resume, the baseline is reset and a deep link is checked once GC exists.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {

        if (pauseStatus) {
            if (GM.MyData != null) {
                GM.MyData.counter[12] += (ulong)(Time.realtimeSinceStartup - startTime);
                startTime = Time.realtimeSinceStartup;
                if (MSDKHelper.MSDKHandler.IsLoggedIn)
                    saveMydata();
            }
        } else{
            startTime = Time.realtimeSinceStartup;
            if (GC != null) {
                openDeepLink(true);
            }
        }
    }

    public void startDungeonOK() {
        GC.nowPlaying = false;
    }

    /// <summary>
    /// When cl is true, the flag changes after 0.3 seconds instead of at once.
    /// </summary>
    public void nowPlayingChange(bool sw, bool cl) {
        if (cl) {
            StartCoroutine(changeNowPlaying(sw));
        } else {
            GC.nowPlaying = sw;
        }
    }

    IEnumerator changeNowPlaying(bool sw) {
        yield return new WaitForSeconds(0.3f);
        GC.nowPlaying = sw;
    }

    /// <summary>
    /// Same as above, but with the delay in seconds given by the caller.
    /// </summary>
    public void nowPlayingChange(bool sw, float tm) {
        StartCoroutine(changeNowPlayingTime(tm, sw));
    }

    IEnumerator changeNowPlayingTime(float tm,bool sw) {
        yield return new WaitForSeconds(tm);
        GC.nowPlaying = sw;
    }

    /// <summary>
    /// The 0.3-second delay comes from the cl = true path of nowPlayingChange.
    /// </summary>
    public void backFromGame() {
        gameCanvas.SetActive(false);
        nowPlayingChange(true, true);
    }

	IEnumerator atokaraAd () {
		yield return new WaitForSeconds(0.5f);	
		Debug.Log ("Show");
	}

    /// <summary>
    /// Differs from pressMakeButton only in the argument passed to showStart.
    /// </summary>
    public void pressMake() {
        if (!GM.transitLock) {
            IC.moveScene(-1);
            GC.fadeOutBGM(0.3f, GC.selectEditBGM());
            nowTitle = false;
            topPanel.active = false;
            GM.nowMode = 1;
            makeListController.showStart(false);
        }
    }

    public void pressMakeButton() {
        if(!GM.transitLock){
            IC.moveScene(-1);
            GC.fadeOutBGM(0.3f,GC.selectEditBGM());
            nowTitle = false;
            topPanel.active = false;
            GM.nowMode = 1;
            makeListController.showStart(true);
        }
    }


    public void pressMakeAvatar() {
        if(!GM.transitLock){
            IC.moveScene (-1);
            GC.fadeOutBGM(0.3f, GC.selectEditBGM());
            // The product sync runs asynchronously, and the avatar list opens without waiting for
            // it.
            SingletonBehaviour<MarketRequest>.Instance.GetGamerProduct((products) => {
                Idledata.TranslateEquipData(products);
            });
            nowTitle = false;
            topPanel.active = false;
            GM.nowMode = 1;
            makeAvatarListController.showStart(false);
            }
    }

    public void pressPlay() {
        if(!GM.transitLock){
            IC.moveScene(-1);
            GC.playBGM(-1);
            topPanel.active = false;
            nowTitle = false;
            GM.nowMode = 0;
            playListController.showStart();
        }
    }
    
    /// <summary>
    /// Left-pads with zeros up to keta characters. For example, zeroText(7, 3) gives "007", and a
    /// number already keta digits or longer comes back unchanged.
    /// </summary>
    public string zeroText(int num, int keta) {
        string zeros = "";
        for (int i = num.ToString().Length; i < keta; i++) {
            zeros += "0";
        }
        return (zeros + num.ToString());
    }

    /// <summary>
    /// The alpha is set to 0 at once because the tween only starts updating after its one-second
    /// delay. It then fades in over 0.3 seconds.
    /// </summary>
    public void showStatus() {
        LeanTween.value(ConfigBTN, 0.0f, 1.0f, 0.3f).setOnUpdate((float val) => {
            this.ConfigBTN.GetComponent<Image>().color = new Color(1, 1, 1, val);
        }).setDelay(1.0f);
        this.ConfigBTN.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        this.ConfigBTN.SetActive(true);
    }

    public void hideStatus() {
        ConfigBTN.SetActive(false);
    }


    void chengeNameEnd(InputField input) {
        GM.MyData.userName = input.text;
    }

    /// <summary>
    /// Walks the whole hierarchy under trans, setting every descendant to newLayer.
    /// </summary>
    void SetLayer(Transform trans, int newLayer) {
        trans.gameObject.layer = newLayer;
        foreach (Transform tran in trans) {
            tran.gameObject.layer = newLayer;
            if (tran.childCount > 0) {
                SetLayer(tran.transform, newLayer);
            }
        }
    }

    public void clickUpdate() {
        Application.OpenURL("https://android.myapp.com/myapp/detail.htm?apkName=com.tencent.ace.bqm");
    }

    IEnumerator afterChangeBannerShow() {
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// screenLong and screenShort do not depend on which side Screen reports as larger. Vertical
    /// and horizontal are then picked from them by orientation.
    /// </summary>
    public void setOrienLandPort() {
        editMap.setViewRatio();
        if (Screen.height > Screen.width) {
            GM.screenLong = Screen.height;
            GM.screenShort = Screen.width;
        } else {
            GM.screenLong = Screen.width;
            GM.screenShort = Screen.height;
        }

        GM.screenVertical = (GM.Landscape == 1) ? GM.screenShort : GM.screenLong;
        GM.screenHorizontal = (GM.Landscape == 1) ? GM.screenLong : GM.screenShort;

        //出力画面の縦横比を設定
        if (GM.Landscape == 1) {
            if (GM.LandscapeFlip == 0) {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            } else {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }

            // The fixed side is CANVASSCALE, and the other side scales by long over short, so the
            // result does not depend on whether Screen already shows the rotation. For example,
            // 1920x1080 with a scale of 1100 gives a width near 1100 × 1920 / 1080, about 1955.
            int h = Screen.height, w = Screen.width;


            GM.ScreenHeight = GM.CANVASSCALE;
            if (h > w) {
                GM.ScreenWidth = GM.CANVASSCALE * h / w;
            } else {
                GM.ScreenWidth = GM.CANVASSCALE * w / h;
            }


        } else {
            if (GM.LandscapeFlip == 0) {
                Screen.orientation = ScreenOrientation.Portrait;
            } else {
                Screen.orientation = ScreenOrientation.PortraitUpsideDown;
            }


            int h = Screen.height, w = Screen.width;

            GM.ScreenWidth = GM.CANVASSCALE;
            if (h > w) {
                GM.ScreenHeight = GM.CANVASSCALE * h / w;
            } else {
                GM.ScreenHeight = GM.CANVASSCALE * w / h;
            }

        }
    }

    /// <summary>
    /// Each setRectPos call uses its first pair in landscape and its second in portrait. For
    /// example, the short message mask goes to (0, -401) in landscape and (0, -342) in portrait.
    /// </summary>
    public void setOrien(bool flg) {

        setOrienLandPort();

        setRectPos("gameCanvas/shortMessageMask/", 0, -401, 0, -342);
        setRectPos("frontCanvas/ClearPanel/backblack", 0, 172, 0, 209);

        GameObject.FindWithTag("MainCamera").SendMessage("setOrth");

        frontCanvas.transform.Find("configPanel").GetComponent<config>().setRatio();

        // GM.Landscape doubles as the CanvasScaler weight: 1 matches height in landscape and 0
        // matches width in portrait.
        frontCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = GM.Landscape;
        gameCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = GM.Landscape;


    }

    /// <summary>
    /// The first character picks the canvas ("f" for the front canvas, anything else for the game
    /// canvas). The text after the first "/" is the child path. For example,
    /// "frontCanvas/ClearPanel/backblack" gives the front canvas and "ClearPanel/backblack".
    /// </summary>
    public void setRectPos(string a, float x, float y) {
        string b = a.Substring(a.IndexOf("/") + 1, a.Length - a.IndexOf("/") - 1);
        canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
    }

    public void setRectSize(string a, float w, float h) {
        string b = a.Substring(a.IndexOf("/") + 1, a.Length - a.IndexOf("/") - 1);
        canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
    }

    /// <summary>
    /// Same path rule as the two-argument form, with the coordinate pair chosen by GM.Landscape.
    /// </summary>
    public void setRectPos(string a, float x, float y, float x2, float y2) {
        string b = a.Substring(a.IndexOf("/") + 1, a.Length - a.IndexOf("/") - 1);

        if (GM.Landscape == 1) {
            canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        } else {
            canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().anchoredPosition = new Vector2(x2, y2);
        }
    }

    public void setRectSize(string a, float w, float h, float w2, float h2) {
        string b = a.Substring(a.IndexOf("/") + 1, a.Length - a.IndexOf("/") - 1);

        if (GM.Landscape == 1) {
            canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        } else {
            canvasObj(a.Substring(0, 1)).transform.Find(b).GetComponent<RectTransform>().sizeDelta = new Vector2(w2, h2);
        }
    }

    public void setRect(string a, float x, float y, float w, float h) {
        setRectPos(a, x, y);
        setRectSize(a, w, h);
    }

    /// <summary>
    /// Applies position and size together, choosing the landscape or portrait set.
    /// </summary>
    public void setRect(string a, float x, float y, float w, float h, float x2, float y2, float w2, float h2) {
        if (GM.Landscape == 1) {
            setRectPos(a, x, y);
            setRectSize(a, w, h);
        } else {
            setRectPos(a, x2, y2);
            setRectSize(a, w2, h2);
        }
    }

    GameObject canvasObj(string a) {
        if (a == "f") {
            return frontCanvas;
        } else {
            return gameCanvas;
        }
    }

    public void openDeepLink(bool resumeFlg) {
        StartCoroutine(openDeepLinkAction(resumeFlg));
    }

    /// <summary>
    /// Waits one frame, then reads the launch URI and stops when it has no target.
    /// </summary>
    IEnumerator openDeepLinkAction(bool resumeFlg) {

        yield return null;

        string linkTarget = Scheme.getTarget(Scheme.getLauncherURI());

        if (string.IsNullOrEmpty(linkTarget))
            yield break;


        // When resuming outside play, the player is asked before the link opens. During play, a
        // three-second notice appears and the link is added to the play list history.
        if (resumeFlg) {//リジューム
            if (GM.deepLinkOK) {//プレイ中以外に起動した
                mainDialog.view((success) => {
                    if (success){
                        showLink(linkTarget);
                    }
                }, GM.message[294]+"\n < " + linkTarget + " >");
            } else {//プレイ中に起動した
                helpView.show(GM.message[295] + " < " + linkTarget + " >", 3.0f);
                playListController.addHistory(linkTarget);
            }
        } else {//起動
            // On launch, accepting the link sets initDeepLink, so lateStarter does not also raise
            // the title screen.
            mainDialog.view((success) => {
                if (success) {
                    initDeepLink = true;
                    nowTitle = false;
                    GM.nowMode = 0;

                    topPanel.show();
                    topPanel.hide();//前のデータを保持しないためにフッタに保存内容を反映

                    GC.playBGM(-1);
                    playListController.showStart(linkTarget);
                }
            }, GM.message[294] + "\n < " + linkTarget + " >");

        }
    }
    /// <summary>
    /// Set only when a launch deep link is accepted, and read by lateStarter.
    /// </summary>
    bool initDeepLink;
    /// <summary>
    /// Resume path of the deep link flow: it opens the play list with the link target.
    /// </summary>
    public void showLink(string linkTarget) {
        nowTitle = false;
        GM.nowMode = 0;

        topPanel.hide();//前のデータを保持しないためにフッタに保存内容を反映

        GC.playBGM(-1);
        playListController.showStart(linkTarget, true);
    }

	/// <summary>
	/// Shows message 365 and copies the text to the system clipboard.
	/// </summary>
	public void copyClipBoard(string tx){
		helpView.show (GM.message [365]);
		UniClipboard.SetText (tx);
	}

    public void clickConfig()
    {
        configPanel.clickConfig();
    }

    /// <summary>
    /// Every overload ends in the two-argument form, which saves locally and then starts a cloud
    /// save with no callback.
    /// </summary>
    public void saveMydata()
    {
        saveMydata(false, 0);
    }

    public void saveMydata(bool immidatem)
    {
        saveMydata(immidatem, 0);
    }

    public void saveMydata(int mes)
    {
        saveMydata(false, mes);
    }

    public void saveMydata(bool immidate, int mes)
    {
        GM.MyData.save(immidate);
        SingletonBehaviour<CloudSave>.Instance.Save(null);
    }

    /// <summary>
    /// Reports the amount to SteamController as game state 3 before adding it to the save data.
    /// </summary>
    public void getGold(int gold) {
        this.SteamController.changeGameStates(3, gold);
        GM.MyData.getGold(gold);
    }

    //a test function man
    [ContextMenu("增加食物")]
    public void ManyFood()
    {
        // The ContextMenu attribute makes this available from the component's menu in the editor.
        // Each use adds 10 to stepPower.
        GM.MyData.stepPower += 10;
    }

    /// <summary>
    /// Shows a message with a callback. It returns at once when the message view is showing the
    /// same text, so the same message is never queued twice. While a dialogue is open, the call is
    /// pushed onto the view stack instead of shown, which keeps messages in the order they were
    /// asked for.
    /// </summary>
    public static void View(string s, messageView.dialogCallback Callback)
    {
        if(Instance.mainMessage.gameObject.activeSelf && Instance.mainMessage.comment.text == s)
        {
            return;
        }
        //保证显示顺序
        System.Action View = () => Instance.mainMessage.view(Callback, s);
        if (Instance.GC.dialogueON)
        {
            Instance.mainMessage.AddViewStack(View);
        }
        else
        {
            View();
        }
    }

    /// <summary>
    /// Returns early only when a dialogue is on and the shown text matches. Otherwise it uses the
    /// same queue-or-show rule as the overload with a callback.
    /// </summary>
    public static void View(string s)
    {
        if (Instance.GC.dialogueON && Instance.mainMessage.comment.text == s)
        {
            return;
        }
        //保证显示顺序
        System.Action View = () => Instance.mainMessage.view(s);
        if (Instance.GC.dialogueON)
        {
            Instance.mainMessage.AddViewStack(View);
        }
        else
        {
            View();
        }
    }

    /// <summary>
    /// Passes the message and the two button labels straight to the main dialog.
    /// </summary>
    public static void Dialog(dialog.dialogCallback callback, string s, string b1, string b2)
    {
        Instance.mainDialog.view(callback, s, b1, b2);
    }

    /// <summary>
    /// Appends to the static icon list without checking for an existing name, so the same name can
    /// be added more than once.
    /// </summary>
    public static void DialogCache(string name,Sprite sprite)
    {
        dialog.cacheIcon.Add(new KeyValuePair<string, Sprite>(name, sprite));
    }

    /// <summary>
    /// Builds a new sprite from the whole texture, with its pivot at the bottom-left, on every
    /// call.
    /// </summary>
    public static void DialogCache(string name, Texture2D sprite)
    {
        dialog.cacheIcon.Add(new KeyValuePair<string, Sprite>(name, Sprite.Create(sprite, new Rect(0,0, sprite.width, sprite.height),Vector2.zero)));
    }
}
