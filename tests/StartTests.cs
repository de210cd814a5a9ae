/*
 * Builds the start scene's objects by hand, wired as the scene wires them, and drives them through
 * the frame loop. The cases cover start-up, the top panel's route to sign-in, presents, settings,
 * message tables, the play-time limit and change of user. Scene must come first in each case: it
 * calls TestWorld.Fresh and clears a few GM flags, so the case starts with no objects, new save
 * data and empty PlayerPrefs. TopPanel, Boxes, Login and ConfigPanel then hang further parts on
 * the main that Scene returns. They rely on its frontCanvas and its gameController. Cases that
 * need a server set the request URL prefixes themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Start-up, the top panel and its login route, presents, settings and the healthy-play time limit.
public class StartTests
{
    // the child at path, made where missing

    // main with what the scene wires to it: gameController (never started), the input controller and the message box
    internal static main Scene()
    {
        // the engine makes the folder before the game starts
        TestWorld.Fresh("start");
        // The play-time case sets tokenMSDK and Fresh leaves the GM statics alone, so each Scene
        // clears the token and both lock flags here.
        GM.tokenMSDK = null;
        GM.transitLock = GM.winbaseON = false;
        var m = new GameObject("main").AddComponent<main>();
        // Disabled, like the gameController below, so neither runs its own start-up; each case
        // calls the methods it needs directly.
        m.enabled = false;
        var gc = new GameObject("gameController").AddComponent<gameController>();
        gc.enabled = false;
        // The two are linked both ways by hand: main holds the gameController in GC, and the
        // gameController holds main in mainController.
        gc.mainController = m;
        m.GC = gc;
        gc.Player0 = Rewired.ReInput.players.GetPlayer(0);
        gc.audioSource = gc.gameObject.AddComponent<AudioSource>();
        gc.audioSourceBGM = gc.gameObject.AddComponent<AudioSource>();
        // One array of 100 new clips serves as both SE and BGM, so any sound index from 0 to 99
        // resolves to a clip.
        gc.SE = gc.BGM = Enumerable.Range(0, 100).Select(i => new AudioClip()).ToArray();
        m.frontCanvas = new GameObject("frontCanvas");
        // Child makes the inputController object under frontCanvas at the path the scene uses,
        // making any missing parents on the way.
        m.IC = Child(m.frontCanvas, "inputController").AddComponent<inputController>();
        m.IC.GC = gc;
        m.IC.mainController = m;
        m.IC.CursorObj = new GameObject("cursor");
        // These buttons and the shopPanel are made at the scene's paths before m.IC.init is called
        // below.
        Child(m.frontCanvas, "play/playListPanel/btngroup/scroll/Panel/btn5").AddComponent<controllerButton>();
        Child(m.frontCanvas, "topPanel/shopPanel");
        Child(m.frontCanvas, "topPanel/btns/btn2").AddComponent<controllerButton>();
        m.IC.init();
        m.mainMessage = new GameObject("message").AddComponent<messageView>();
        // This Text is what the play-time and change-of-user cases read to check the message that
        // was shown.
        m.mainMessage.comment = Child(m.mainMessage.gameObject, "comment").AddComponent<Text>();
        return m;
    }

    /// <summary>
    /// Builds the top panel inactive under frontCanvas, with the children it finds by path, and
    /// links it to main both ways. It also adds an apiController, a diamond viewer with its top-up
    /// list, and an MSDKRequest object. It must run after Scene, because it uses that main's
    /// frontCanvas.
    /// </summary>
    internal static topPanel TopPanel(main m)
    {
        GameObject go = Child(m.frontCanvas, "topPanel");
        // Inactive, as the panel stays hidden until show is called.
        go.SetActive(false);
        foreach (string n in new[] { "backSky/sora", "bank/fukidashi", "mine" }) Child(go, n);
        Child(go, "gold/info").AddComponent<Text>();
        Child(go, "gold").AddComponent<goldviewer>();
        var top = go.AddComponent<topPanel>();
        top.mainController = m;
        m.topPanel = top;
        m.api = new GameObject("api").AddComponent<apiController>();
        top.diamondViewer = Child(go, "diamond").AddComponent<DiamondViewer>();
        top.diamondViewer.topUpList = new GameObject("topUpList").AddComponent<TopUpList>();
        // Not kept in a variable; it only has to exist among the scene's objects.
        new GameObject("MSDKRequest").AddComponent<MSDKRequest>();
        return top;
    }

    // the question box (OK and Cancel), the help line and the connecting overlay, as main and gameController hold them
    internal static void Boxes(main m)
    {
        // Dialog, from TestWorld, stores the hidden question box in m.mainDialog.
        Dialog(m);
        var black = new GameObject("blackScreen");
        black.AddComponent<Image>();
        black.AddComponent<CanvasGroup>();
        Child(black, "connect");
        Child(black, "Text").AddComponent<Text>();
        // A single blackScreen component is set on both main and gameController, so both fields
        // point to the same overlay.
        m.blackscreen = m.GC.blackScreen = black.AddComponent<blackScreen>();
        m.SteamController = m.gameObject.AddComponent<SteamController>();
        m.helpView = new GameObject("help").AddComponent<helpView>();
        Child(m.helpView.gameObject, "Text").AddComponent<Text>();
    }

    // the sign-in window, hidden
    static GameObject Login(topPanel top)
    {
        var login = new GameObject("msdk_login");
        login.SetActive(false);
        top.msdk_login = login.AddComponent<MSDKLogin>();
        top.msdk_login.LoginButton = Child(login, "buttons");
        top.msdk_login.LoginButton.SetActive(false);
        // All four fields share the one "other" child, so showing or hiding any of them acts on
        // the same object.
        top.msdk_login.perMissionObject = top.msdk_login.objFirstProtocol = top.msdk_login.objGameCenterButton = top.msdk_login.objGuestButton = Child(login, "other");
        top.msdk_login.toggleRead = Child(login, "read").AddComponent<Toggle>();
        return login;
    }

    // the settings panel as the scene holds it, with the map editor's cameras that its start reads
    static config ConfigPanel(main m)
    {
        // The check lets ConfigPanel run twice on one main, as the settings case does, while
        // keeping the first editMap and its cameras.
        if (m.editMap == null)
        {
            var editMap = new GameObject("editMap");
            editMap.SetActive(false);
            m.editMap = editMap.AddComponent<editMapController>();
            var cam = new GameObject("camera");
            cam.AddComponent<MK.Glow.MKGlowFree>();
            // mapCamera and capCamera are the same Camera, and gameController's mainCameraRef sits
            // on that same object.
            m.editMap.mapCamera = m.editMap.capCamera = cam.AddComponent<Camera>();
            m.GC.mainCameraRef = cam.AddComponent<camera>();
        }
        // Each call makes a new, inactive configPanel with no state of its own, so a second panel
        // can only get settings back from what the first one stored.
        var go = new GameObject("configPanel");
        go.SetActive(false);
        Child(go, "configGroup/pnl/history/input").AddComponent<InputField>();
        Child(go, "configGroup/pnl/language/drop").AddComponent<Dropdown>();
        var c = go.AddComponent<config>();
        c.mainController = m;
        return c;
    }

    [Fact]
    public void TheStartSceneHandsOverToTheDungeonSceneAndTheServicesStay()
    {
        // Only FrameLoop.Reset, without Fresh: this case needs an empty world but no save data or
        // Scene.
        FrameLoop.Reset();
        new GameObject("StartSceneDirector").AddComponent<StartSceneDirector>();
        var healthy = new GameObject("HealthyPlayRequest").AddComponent<HealthyPlayRequest>();

        FrameLoop.RunFrames(3);

        Assert.Equal("dungeon", SceneManager.GetActiveScene().name);
        // Assert.Same checks that the object made here is still the Instance after the switch to
        // the dungeon scene.
        Assert.Same(healthy, HealthyPlayRequest.Instance);
    }

    [Fact]
    public void TheTopPanelSendsAPlayerWhoNeverSignedInToTheLoginScreen()
    {
        main m = Scene();
        topPanel top = TopPanel(m);
        new GameObject("CloudSave").AddComponent<CloudSave>();
        GameObject login = Login(top);
        // Not signed in, so show has to send the player to the login window rather than start the
        // game.
        MSDKHelper.MSDKHandler.IsLoggedIn = false;

        top.show();

        Assert.True(login.activeSelf && top.msdk_login.LoginButton.activeSelf);
        // The input controller's scene is expected to be the login window's id.
        Assert.Equal(MSDKLogin.sceneID, m.IC.scene);
        Assert.False(m.startGame);
    }

    // main.View as the login's second step welcomes the player: a sign-in after a change of user, with the view still
    // holding the first welcome's text, is welcomed again and goes on to the top panel.
    [Fact]
    public void ASecondSignInIsWelcomedAgainAndGoesOn()
    {
        main m = Scene();
        var goneOn = new List<int>();
        // n copies signIn so each callback keeps the pass it was made in, because a for loop
        // shares one variable across all its passes.
        for (int signIn = 0; signIn < 2; signIn++)
        {
            int n = signIn;
            main.View("登录成功", _ => goneOn.Add(n));
            m.mainMessage.clickOK();
            FrameLoop.Run(0.5f);
        }
        // Both passes must reach their callbacks, in order.
        Assert.Equal(new[] { 0, 1 }, goneOn);
    }

    [Fact]
    public void PresentsAreGrantedOnceAndNotOfferedAgain()
    {
        main m = Scene();
        TopPanel(m);
        m.loadMessage();
        CsvDataCached.CachedCsvFile<MappartsCsvData>("CSV/Mapparts");
        // The children added here belong to the loaded prefab, so every row the window copies from
        // it has title, amount and Image.
        var row = (GameObject)Resources.Load("UIparts/present"); // the list row the window copies
        Child(row, "title").AddComponent<Text>();
        Child(row, "amount").AddComponent<Text>();
        Child(row, "Image").AddComponent<Image>();
        GameObject go = Child(m.frontCanvas, "presentWin");
        go.SetActive(false);
        foreach (string n in new[] { "infobox/OK/Text", "infobox/title", "infobox/desc" }) Child(go, n).AddComponent<Text>();
        Child(go, "infobox/list");
        var win = go.AddComponent<presentWin>();
        win.mainController = m;
        win.GC = m.GC;
        // With counter[11] at 3, the window lists two of these three presents. After receiving,
        // the asserts expect 1500 gold, part 31 owned, and counter[11] raised to 7, the highest id
        // here.
        var gifts = new presentData { description = "gifts", presentlist = new List<present> { new present("3", 0, 900), new present("4", 0, 500), new present("7", 2, 31) } };
        GM.MyData.counter[11] = 3;
        int closed = 0;

        // The rows are counted right after showStart, before any frame runs.
        win.showStart(() => closed++, gifts);
        Assert.Equal(2, go.transform.Find("infobox/list").childCount);
        FrameLoop.Run(0.5f);
        win.clickReceive();
        FrameLoop.Run(0.5f);

        Assert.Equal(1, closed);
        Assert.Equal(1500, GM.MyData.gold);
        Assert.True(GM.MyData.checkParts(31));
        Assert.Equal(7UL, GM.MyData.counter[11]);
        // A second showStart with the same presents calls the close callback straight away and
        // leaves the window hidden.
        win.showStart(() => closed++, gifts);
        Assert.Equal(2, closed);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void SettingsSavedByTheConfigPanelAreReadBackAtTheNextStart()
    {
        main m = Scene();
        config before = ConfigPanel(m);
        // A history count of 50 is typed in before saving.
        before.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = "50";
        GM.sound = false;
        GM.bgmVolume = 0.7f;
        GM.LANGUAGE = "繁体中文";

        before.setPref(); // as closing the panel does
        // Changed after saving, so the asserts below pass only if initialize reads the saved
        // values back instead of keeping these.
        GM.sound = true;
        GM.bgmVolume = 0.2f;
        GM.CACHEMAX = 24;
        // A second, new panel on the same main; its initialize applies the stored settings.
        ConfigPanel(m).initialize();

        Assert.False(GM.sound);
        // With sound off the listener volume is 0, while the BGM source still gets the saved 0.7.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0.7f, m.GC.audioSourceBGM.volume);
        Assert.Equal(50, GM.CACHEMAX);
        // main.Start turns the stored name back into the language
        Assert.Equal("ChineseTraditional", PlayerPrefs.GetString("configLanguage"));

        // a cleared history field keeps the count
        before.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = "";
        before.setPref();
        Assert.Equal(50, PlayerPrefs.GetInt("CACHEMAX"));
    }

    // main.Start reads the chosen language's table in loadInitData and again in loadMessage, which the config
    // panel's language change also calls: both read the chosen one.
    [Fact]
    public void TheMessagesAreThoseOfTheChosenLanguage()
    {
        main m = Scene();
        // A temporary data folder that holds only an English table; the case relies on
        // UNITY_DATA_PATH to make it the data path.
        string data = Path.Combine(Path.GetTempPath(), "lang-" + Guid.NewGuid());
        Directory.CreateDirectory(Path.Combine(data, "Resources/_Data/message"));
        // A one-entry string array, packed and encrypted as the game's data files are, so
        // GM.message must come back as exactly that one entry.
        File.WriteAllBytes(Path.Combine(data, "Resources/_Data/message/English.bytes"), Packed(new[] { "OK" }));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
        GM.LANGUAGE = "English";
        // The finally clears the variable and restores the default language even if loadMessage
        // throws, so later cases read the usual tables.
        try { m.loadMessage(); }
        finally { Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null); GM.LANGUAGE = "简体中文"; }
        Assert.Equal(new[] { "OK" }, GM.message);
    }

    [Fact]
    public void PlayTimeOverDuringADungeonIsShownAndTheQuitWaitsForTheRunToEnd()
    {
        main m = Scene();
        GM.NOSTEAM = true;
        GM.tokenMSDK = "gamer";
        // The local server answers StartPlay with State 200. Every other request, the play-time
        // report among them, gets State 403 and the message that the box must then show.
        using var server = new Listener(r => r.path.StartsWith("/SysApi/StartPlay?") ? "{\"State\":200,\"Msg\":\"\"}" : "{\"State\":403,\"Msg\":\"游戏时间已到\"}");
        // The prefix is static, so it points HealthyPlayRequest at this server and stays set after
        // the case ends.
        RequestBase<HealthyPlayRequest>.URLPrefix = server.Prefix;
        var healthy = new GameObject("HealthyPlayRequest").AddComponent<HealthyPlayRequest>();
        // as gameController.startDungeon sets them
        HealthyPlayRequest.State = ERestartProtectType.Dungeon;
        HealthyPlayRequest.OnQuitMessage = res => { };
        bool? started = null;

        healthy.StartPlay((res, msg) => started = res);

        // StartPlay's answer must arrive within the loop's limit of 10.
        Assert.True(FrameLoop.RunUntil(() => started != null, 10));
        FrameLoop.Run(60f); // the first play-time report, refused
        // A refusal during a dungeon moves the state to WaitingQuit instead of quitting at once.
        Assert.True(FrameLoop.RunUntil(() => HealthyPlayRequest.State == ERestartProtectType.WaitingQuit, 10));
        // Set back to Normal, as the end of a run would, before the remaining asserts.
        HealthyPlayRequest.State = ERestartProtectType.Normal;
        Assert.True(started);
        Assert.Equal("游戏时间已到", m.mainMessage.comment.text);
        // The play-time report went to KeepPlay, carrying the token set above as gamerid.
        Assert.Contains("/SysApi/KeepPlay?gamerid=gamer", server.got.Select(r => r.path));
    }

    // Settings, change of user: answered Cancel nothing changes; answered OK the save (signed out) goes up to the cloud
    // and the player is back at the sign-in window, also when the server refuses the upload.
    [Fact]
    public void ChangingUserSignsOutAfterTheCloudSaveAndCancelKeepsThePlayerIn()
    {
        main m = Scene();
        m.loadMessage();
        GM.LANGUAGE = "简体中文"; // the sign-in window switches to it
        topPanel top = TopPanel(m);
        Boxes(m);
        GameObject login = Login(top);
        var player = new GameObject("playerController").AddComponent<playerController>();
        player.enabled = false;
        player.VirtualPad = new GameObject("pad");
        m.GC.playerScript = player;
        bool refuse = false;
        // Every request gets State 200 with an empty file list, except SaveProgress while refuse
        // is set, which gets a 404.
        using var server = new Listener(r => refuse && r.path == "/SysApi/SaveProgress" ? null : "{\"State\":200,\"Msg\":\"\",\"files\":[]}");
        // Both request types share this one local server.
        RequestBase<CloudRequest>.URLPrefix = RequestBase<HealthyPlayRequest>.URLPrefix = server.Prefix;
        new GameObject("CloudRequest").AddComponent<CloudRequest>().GC = m.GC;
        new GameObject("TestRequest").AddComponent<TestRequest>();
        new GameObject("RestartHelper").AddComponent<RestartHelper>();
        new GameObject("HealthyPlayRequest").AddComponent<HealthyPlayRequest>();
        var cloud = new GameObject("CloudSave").AddComponent<CloudSave>();
        config c = m.configPanel = ConfigPanel(m);
        c.initialize(); // as main.Start does
        c.staffroll = new GameObject("staffroll").AddComponent<staffroll>();
        c.staffroll.enabled = false;
        // The Text paths the panel looks up: title and myid sit at the panel's root, and all the
        // others sit under configGroup/pnl.
        var texts = "title myid shadow sound BGM/Text SE/Text message landscape history vpbig vp vp/desc flick flick/desc flick/reset/Text flick/low flick/high base4/desc base4/desc2 base4/transfer/text base4/retrive/text base4/InputFieldID/Placeholder base4/InputField/Placeholder tapmode tapmode/on/desc tapmode/off/desc buttonGroup/quit/Text buttonGroup/changeLogin/Text";
        foreach (string t in texts.Split(' ')) Child(c.gameObject, t.StartsWith("title") || t.StartsWith("myid") ? t : "configGroup/pnl/" + t).AddComponent<Text>();
        foreach (string b in new[] { "quit", "changeLogin" }) Child(c.gameObject, "configGroup/pnl/buttonGroup/" + b).AddComponent<Button>();
        for (int i = 0; i < 4; i++) Child(c.gameObject, "configGroup/pnl/landscape/Image" + i).AddComponent<Image>();
        // Each on/off pair is made as a pair of empty objects under its setting.
        foreach (string t in "shadow sound message 隐私权限/手机状态 隐私权限/数据存储 vp tapmode vpbig".Split(' ')) { Child(c.gameObject, "configGroup/pnl/" + t + "/on"); Child(c.gameObject, "configGroup/pnl/" + t + "/off"); }
        // signed in: the sign-in service answered and the cloud save was loaded
        MSDKHelper.MSDKHandler.IsLoggedIn = true;
        GM.MyData.IsAccountLogined = true;
        bool? loaded = null;
        // The cloud save is loaded while signed in, so the change of user has a loaded save to
        // upload.
        cloud.Load((ok, msg) => loaded = ok);
        Assert.True(FrameLoop.RunUntil(() => loaded == true, 10));
        c.showStart();
        FrameLoop.Run(0.5f);
        // The number of requests so far; answering Cancel must add none.
        int sent = server.got.Count;

        c.OnChangeUserNameHandler();
        FrameLoop.Run(0.5f);
        // Cancel: still signed in, no new request, and the login window still hidden.
        m.mainDialog.clickCancel();
        FrameLoop.Run(1.5f);
        Assert.True(GM.MyData.IsAccountLogined && MSDKHelper.MSDKHandler.IsLoggedIn);
        Assert.Equal(sent, server.got.Count);
        Assert.False(login.activeSelf);

        c.OnChangeUserNameHandler();
        FrameLoop.Run(0.5f);
        m.mainDialog.clickOK();
        // OK: the login window must come up within the loop's limit.
        Assert.True(FrameLoop.RunUntil(() => login.activeSelf, 10));

        // The default of 1 makes this fail if the key was never written; signing out stores 0.
        Assert.Equal(0, PlayerPrefs.GetInt("AccountLogined", 1));
        Assert.False(MSDKHelper.MSDKHandler.IsLoggedIn);
        // The upload's body carries the save data.
        Assert.Contains(server.got, r => r.path == "/SysApi/SaveProgress" && r.body.Contains("savedata"));
        Assert.True(top.msdk_login.LoginButton.activeSelf);
        Assert.Equal("登出成功！", m.mainMessage.comment.text);
        FrameLoop.Run(0.5f);
        // Half a second after the sign-out, the settings panel is closed.
        Assert.False(c.gameObject.activeSelf);

        // signed in again with new data, the server refusing the upload: the player is back at the sign-in window all the same
        m.mainMessage.clickOK();
        // After the sign-out message is closed, the login window is hidden and the player is
        // marked signed in again for a second round.
        login.SetActive(false);
        MSDKHelper.MSDKHandler.IsLoggedIn = true;
        GM.MyData.IsAccountLogined = true;
        loaded = null;
        cloud.Load((ok, msg) => loaded = ok);
        Assert.True(FrameLoop.RunUntil(() => loaded == true, 10));
        // Gold changes so the second upload carries different data.
        GM.MyData.gold += 10;
        // From here on, SaveProgress answers 404, and the player must still end up at the login
        // window.
        refuse = true;
        c.showStart();
        FrameLoop.Run(0.5f);
        c.OnChangeUserNameHandler();
        FrameLoop.Run(0.5f);
        m.mainDialog.clickOK();
        Assert.True(FrameLoop.RunUntil(() => login.activeSelf, 10));
    }
}
