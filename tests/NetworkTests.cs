/*
 * Each test drives a network component against a local Listener, which records every request in
 * server.got as a (path, headers, body) triple. Fresh resets the frame loop and the static GM
 * state, and the test points the component type's static URLPrefix at the listener. It then fires
 * the call and pumps FrameLoop.RunUntil until the callback's captured value changes. Finally it
 * checks the reply handling and the recorded request. GM.DEBUG and GM.LOCAL are static and switch
 * apiController to the fixed local port, so tests that set them clear them in a finally block.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Server calls: RequestBase services and apiController against a listener on 127.0.0.1 that the test starts.
public class NetworkTests
{
    // a multipart form field's value
    static string Field(string body, string name)
    {
        // Matches name="x" (quotes optional), lazily skips any part header lines up to the blank
        // line, then captures the value up to the CRLF before the next "--" boundary. For example,
        // name="userid"\r\n\r\nme345\r\n--b gives "me345". Because "." stops at a line break, only
        // a one-line value is captured.
        var m = Regex.Match(body, "name=\"?" + name + "\"?\r\n(?:.*\r\n)*?\r\n(.*?)\r\n--");
        // A missing field gives null, so an Assert.Equal against it fails with a readable message
        // instead of throwing.
        return m.Success ? m.Groups[1].Value : null;
    }

    // the "connecting" overlay that requests with showConnect show, on a gameController that is never started
    static gameController ConnectingScreen()
    {
        var screenGo = new GameObject("blackScreen");
        screenGo.AddComponent<Image>();
        new GameObject("connect").transform.SetParent(screenGo.transform);
        var screen = screenGo.AddComponent<blackScreen>();
        // Disabled, so none of the overlay's frame callbacks run. The CanvasGroup on the next line
        // is what the requests fade.
        screen.enabled = false;
        screen.screen = screenGo.AddComponent<CanvasGroup>();
        var gcGo = new GameObject("gameController");
        // Deactivating the object before AddComponent keeps gameController's Awake from running.
        // The report test later reactivates it with the component switched off.
        gcGo.SetActive(false);
        var gc = gcGo.AddComponent<gameController>();
        gc.blackScreen = screen;
        return gc;
    }

    /// <summary>
    /// Resets the frame loop and the save data to known values: the name "tester" and the token
    /// "gamer-token". Later asserts expect these as the name field, the gamerid query value and the
    /// app-user-id header.
    /// </summary>
    static void Fresh()
    {
        FrameLoop.Reset();
        GM.MyData = new savedata();
        GM.MyData.userName = "tester";
        GM.NOSTEAM = true;
        GM.tokenMSDK = "gamer-token";
    }

    [Fact]
    public void SendUserIdPostsTheFormAndCallsBackTrue()
    {
        Fresh();
        GM.MyData.userId = "u42";
        // The listener answers "ok" to every request, and the callback receives true for it.
        using var server = new Listener(r => "ok");
        RequestBase<CloudRequest>.URLPrefix = server.Prefix;
        var cloud = new GameObject("cloud").AddComponent<CloudRequest>();
        bool? sent = null;

        cloud.SendUserId("me", "g1", "open1", r => sent = r);

        Assert.True(FrameLoop.RunUntil(() => sent != null, 10));
        Assert.True(sent);
        // The first recorded request is the only one this call makes.
        var (path, _, body) = server.got[0];
        Assert.Equal("/SysApi/SetUserID", path);
        Assert.Equal("g1", Field(body, "gamerid"));
        // The caller passed "me", and the form carries it with "345" appended.
        Assert.Equal("me345", Field(body, "userid"));
        Assert.Equal("open1", Field(body, "openid"));
        // name and id are not arguments of SendUserId: they come from GM.MyData, set by Fresh and
        // by this test.
        Assert.Equal("tester", Field(body, "name"));
        Assert.Equal("u42", Field(body, "id"));
    }

    [Fact]
    public void SendUserIdToARefusedPortCallsBackFalse()
    {
        Fresh();
        // The callback must still arrive, with false, within the ten-second wait rather than
        // hanging.
        using (var closed = new Listener(r => "")) RequestBase<CloudRequest>.URLPrefix = closed.Prefix; // nothing listens there any more
        var cloud = new GameObject("cloud").AddComponent<CloudRequest>();
        bool? sent = null;

        cloud.SendUserId("me", "g1", "open1", r => sent = r);

        Assert.True(FrameLoop.RunUntil(() => sent != null, 10));
        Assert.False(sent);
    }

    [Fact]
    public void GetSavePrefersReadsThroughWWW()
    {
        Fresh();
        using var server = new Listener(r => "{\"State\":200}");
        RequestBase<CloudRequest>.URLPrefix = server.Prefix;
        var cloud = new GameObject("cloud").AddComponent<CloudRequest>();
        // The request shows the connecting overlay, so it needs a gameController that has one.
        cloud.GC = ConnectingScreen();
        string data = null;

        cloud.GetSavePrefers(d => data = d);

        Assert.True(FrameLoop.RunUntil(() => data != null, 10));
        // The raw reply text is handed back unparsed.
        Assert.Equal("{\"State\":200}", data);
        // gamerid in the query is GM.tokenMSDK, not the user id.
        Assert.Equal("/SysApi/GetGamerFile?gamerid=gamer-token", server.got[0].path);
    }

    // apiController's local server is fixed at 127.0.0.1:31111 (GM.DEBUG && GM.LOCAL): the test listens there
    [Fact]
    public void RecommendTagListSendsHeadersAndUnpacksTheReply()
    {
        Fresh();
        // GM.VERSION goes out as the app-ver header and the user id as app-user-id.
        GM.VERSION = 123;
        GM.MyData.userId = "u42";
        // The reply is packed by TestWorld's Packed helper, and the controller unpacks it into the
        // string array.
        using var server = new Listener(r => Packed(new[] { "cave", "boss" }), 31111);
        var api = new GameObject("api").AddComponent<apiController>();
        string[] tags = null;

        GM.DEBUG = GM.LOCAL = true;
        try
        {
            // getRecommendTagList is a coroutine, so it runs only once started on a MonoBehaviour.
            // The second callback is left empty: the test waits on the first one alone.
            api.StartCoroutine(api.getRecommendTagList(t => tags = t, () => { }));
            Assert.True(FrameLoop.RunUntil(() => tags != null, 10));
        }
        finally { GM.DEBUG = GM.LOCAL = false; }
        Assert.Equal(new[] { "cave", "boss" }, tags);
        var (path, headers, _) = server.got[0];
        Assert.Equal("/Api/Tag/getRecommendList", path);
        Assert.Equal("u42", headers["app-user-id"]);
        Assert.Equal("123", headers["app-ver"]);
    }

    [Fact]
    public void CheckTextPassesOnTheServersRefusal()
    {
        Fresh();
        // The server refuses the text with State 403 and a message, which must reach the caller
        // unchanged.
        using var server = new Listener(r => "{\"State\":403,\"Msg\":\"含有违规内容\"}");
        RequestBase<HealthyPlayRequest>.URLPrefix = server.Prefix;
        var healthy = new GameObject("healthy").AddComponent<HealthyPlayRequest>();
        bool? ok = null;
        string msg = null;

        // The Search kind goes out as the form field type "6".
        healthy.CheckText(ECheckText.Search, "bad words", (r, m) => { ok = r; msg = m; });

        Assert.True(FrameLoop.RunUntil(() => ok != null, 10));
        Assert.False(ok);
        Assert.Equal("含有违规内容", msg);
        var (path, headers, body) = server.got[0];
        Assert.Equal("/SysApi/CheckText", path);
        // Unlike apiController, this service puts the sign-in token, not the user id, in
        // app-user-id.
        Assert.Equal("gamer-token", headers["app-user-id"]);
        Assert.Equal("6", Field(body, "type"));
        Assert.Equal("bad words", Field(body, "text"));
    }

    // makeWinUser shows a long name cut with "..."; OK, with the server's check passed, keeps the name whole
    [Fact]
    public void OKOnTheUserWindowKeepsALongNameWhole()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        GM.MyData.userName = "一二三四五六七八九十一二三四五六"; // 32 counted bytes, shown as the first 15 and "..."
        using var server = new Listener(r => "{\"State\":200,\"Msg\":\"\"}");
        RequestBase<HealthyPlayRequest>.URLPrefix = server.Prefix;
        new GameObject("healthy").AddComponent<HealthyPlayRequest>();
        new GameObject("cloudSave").AddComponent<CloudSave>();
        GameObject go = Child(m.frontCanvas, "makeWinUser");
        go.SetActive(false);
        // Builds every child path the window looks up, so its setup finds each Text it fills.
        foreach (string t in "name/Placeholder ShareGroup/urltx titleUrl btnOK/tx id/tx".Split(' ')) Child(go, "infobox/" + t).AddComponent<Text>();
        foreach (string t in "play death clear mine mon nuku bigmine mineGold gold".Split(' ')) Child(go, "infobox/StatisticsGroup/" + t + "/tx").AddComponent<Text>();
        var field = Child(go, "infobox/name").AddComponent<InputField>();
        Child(go, "infobox/btnOK").AddComponent<controllerButton>();
        var win = go.AddComponent<makeWinUser>();
        win.mainController = m;
        win.imgAvatar = Child(go, "avatar").AddComponent<RawImage>();
        win.makeListPanelRef = new GameObject("makeListPanel").AddComponent<makeListPanel>();

        win.showStart();
        FrameLoop.Run(0.5f);
        Assert.Equal("一二三四五六七八九十一二三四五...", field.text);
        // OK first has the name checked by the server, which answers State 200 here, and then
        // closes the window.
        win.clickOK();

        Assert.True(FrameLoop.RunUntil(() => !go.activeSelf, 10));
        // The shortened text shown in the field does not replace the stored name.
        Assert.Equal("一二三四五六七八九十一二三四五六", GM.MyData.userName);
        Assert.Equal("一二三四五六七八九十一二三四五六", Field(server.got[0].body, "text"));
    }

    [Fact]
    public void LoginReplyWithState200SetsTheTokenAndAnotherStateDoesNot()
    {
        Fresh();
        // Starting with no token shows that the failed reply leaves it unset.
        GM.tokenMSDK = null;
        int n = 0;
        // n counts requests. The first login gets State 500 and every later one gets State 200
        // with token t-200.
        using var server = new Listener(r => n++ == 0 ? "{\"State\":500,\"Msg\":\"busy\"}" : "{\"State\":200,\"token\":\"t-200\",\"Money\":7}");
        RequestBase<MSDKRequest>.URLPrefix = server.Prefix;
        // the login also touches main's connecting overlay and test panel
        var gc = ConnectingScreen();
        var m = new GameObject("main").AddComponent<main>();
        m.enabled = false;
        m.blackscreen = gc.blackScreen;
        // Login writes to main's overlay and test panel, so both must exist even with main
        // disabled.
        m.TestPanel = new GameObject("panel").AddComponent<InputField>();
        new GameObject("msdk").AddComponent<MSDKRequest>().GC = gc;
        string failed = null;
        bool succeeded = false;
        // These static handler hooks record which way each login ended.
        MSDKHelper.MSDKHandler.IsLoggedIn = false;
        MSDKHelper.MSDKHandler.LoginSuccess = () => succeeded = true;
        MSDKHelper.MSDKHandler.LoginFailed = (quit, msg) => failed = msg;
        // the sign-in service's answer, handed to the handler as its event would (other tests subscribe to that event too)
        var ret = new GCloud.MSDK.MSDKLoginRet { MethodNameId = 110, OpenId = "open1", Token = "tk", TokenExpire = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds(), ChannelId = 3, ChannelInfo = "{}" };
        // OnLoginRetEvent is private and static, so it is called through reflection with the same
        // MSDKLoginRet an event would carry.
        var onLoginRet = typeof(MSDKHelper.MSDKHandler).GetMethod("OnLoginRetEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

        // The first reply is refused with State 500: LoginFailed gets the message and GM.tokenMSDK
        // stays null.
        onLoginRet.Invoke(null, new object[] { ret });
        Assert.True(FrameLoop.RunUntil(() => failed != null, 10));
        Assert.Null(GM.tokenMSDK);

        // The same sign-in result sent again now gets State 200: the token is stored and
        // LoginSuccess runs.
        onLoginRet.Invoke(null, new object[] { ret });
        Assert.True(FrameLoop.RunUntil(() => succeeded, 10));
        Assert.Equal("t-200", GM.tokenMSDK);
        // got[1] is the second login request, and its query carries the OpenId and Token from the
        // sign-in result.
        Assert.StartsWith("/Api/Login?openid=open1&token=tk&", server.got[1].path);
    }

    [Fact]
    public void ReportSendsTheTickedReasonsAndShowsTheServersRefusal()
    {
        Fresh();
        using var server = new Listener(r => "{\"State\":500,\"Msg\":\"busy\"}");
        RequestBase<ReportRequest>.URLPrefix = server.Prefix;
        // messageView finds the gameController by name, so it stays active with the component off
        var gc = ConnectingScreen();
        gc.enabled = false;
        gc.gameObject.SetActive(true);
        gc.audioSource = gc.gameObject.AddComponent<AudioSource>();
        // The array has room for every SEType index, but only the Back slot gets a clip.
        gc.SE = new AudioClip[100];
        gc.SE[(int)SEType.Back] = new AudioClip();
        var m = new GameObject("main").AddComponent<main>();
        m.enabled = false;
        gc.mainController = m;
        m.mainMessage = new GameObject("message").AddComponent<messageView>();
        m.mainMessage.comment = new GameObject("comment").AddComponent<Text>();
        new GameObject("report").AddComponent<ReportRequest>().GC = gc;
        var view = new GameObject("reportView").AddComponent<ReportView>();
        view.gc = gc;
        view.imgCheckPorn = new GameObject("porn");
        view.imgCheckPoli = new GameObject("poli");

        view.Show("42", false);
        view.ClickCheckBox(true);
        // The report sends the key passed to Show together with the chosen reasons, and closes the
        // view whatever the server answers.
        view.ClickReport();

        Assert.True(FrameLoop.RunUntil(() => !string.IsNullOrEmpty(m.mainMessage.comment.text), 10));
        // A refused request is shown as a fixed prefix followed by the State and then the Msg,
        // here 500 and "busy".
        Assert.Equal("请求异常,错误:500busy", m.mainMessage.comment.text);
        Assert.False(view.gameObject.activeSelf);
        // The query is URL-encoded, so it is unescaped before the comparison.
        string path = Uri.UnescapeDataString(server.got[0].path);
        // StartsWith, because the value of t= varies from run to run. The reasons are comma-joined
        // and end with the full stop.
        Assert.StartsWith("/SysApi/TipOff?gamerid=gamer-token&key=42&tiptyper=涉嫌政治敏感内容,涉嫌色情内容。&t=", path);
    }

    [Fact]
    public void MailsAreListedAndLightTheBadge()
    {
        Fresh();
        // A JSON array holding one mail of kind 100.
        using var server = new Listener(r => "[{\"id\":3,\"kind\":100,\"message\":\"gift\"}]");
        RequestBase<MailBox>.URLPrefix = server.Prefix;
        var box = new GameObject("mailBox").AddComponent<MailBox>();
        box.tips = new GameObject("tips");
        box.tips.SetActive(false);

        box.GetMails();

        Assert.True(FrameLoop.RunUntil(() => box.mails.Count > 0, 10));
        // With one mail listed, the badge object is switched on.
        Assert.True(box.tips.activeSelf);
        Assert.Equal(100, box.mails[0].kind);
        Assert.Equal("gift", box.mails[0].message);
        Assert.Equal("/SysApi/GetGamerMails?gamerid=gamer-token", server.got[0].path);
    }

    [Fact]
    public void QuestProgressIsMatchedToTheQuestTableListedAndLightsTheBadge()
    {
        Fresh();
        // The quest table is cached first, because each server entry is matched to a row of it by
        // OldID.
        CsvDataCached.CachedCsvFile<QuestCsvData>("CSV/IdleQuest");
        // Four entries: 77 has no table row and is dropped, 1001 is finished with its reward
        // taken, and 2001 is finished once.
        using var server = new Listener(r => "[{\"OldID\":2001,\"FinishCount\":1},{\"OldID\":1002,\"FinishCount\":1},{\"OldID\":1001,\"FinishCount\":1,\"IsTakeReward\":true},{\"OldID\":77,\"FinishCount\":5}]");
        RequestBase<IdleQuestRequest>.URLPrefix = server.Prefix;
        new GameObject("questRequest").AddComponent<IdleQuestRequest>();
        var top = new GameObject("topPanel").AddComponent<topPanel>();
        top.questCanComplete = new GameObject("questTips");
        top.questCanComplete.SetActive(false);
        top.guildPnl = new GameObject("guildPanel").AddComponent<guildPanel>();
        var panelGo = new GameObject("questPanel");
        panelGo.SetActive(false);
        var panel = top.guildPnl.questPanel = panelGo.AddComponent<IdleQuestPanel>();
        panel.nodeList = Child(panelGo, "list").GetComponent<RectTransform>();
        panel.imgMainQuestBtn = Child(panelGo, "main").AddComponent<Image>();
        panel.imgDailyQuestBtn = Child(panelGo, "daily").AddComponent<Image>();
        panel.btnReceiveAll = Child(panelGo, "all").AddComponent<Button>();
        var item = panel.prefabQuestItem = new GameObject("questItem").AddComponent<IdleQuestItem>();
        item.title = Child(item.gameObject, "title").AddComponent<Text>();
        item.content = Child(item.gameObject, "content").AddComponent<Text>();
        item.icon = Child(item.gameObject, "icon").AddComponent<Image>();
        item.txtSchedule = Child(item.gameObject, "schedule").AddComponent<Text>();
        item.btnReceive = Child(item.gameObject, "receive").AddComponent<Button>();
        Child(item.gameObject, "receive/Text").AddComponent<Text>();

        top.UpdateQuestInfo();

        Assert.True(FrameLoop.RunUntil(() => top.questCanComplete.activeSelf, 10));
        // in table order; a server entry with no row is dropped; 1002 rewards a body, whose picture is blank art here
        Assert.Equal(new[] { 1001, 1002, 2001 }, panel.listItem.ConvertAll(q => q.csvdata.ID));
        Assert.True(panel.listItem[0].IsComplelte() && panel.listItem[0].IsTakeReward);
        // the daily tab lists 2001, unfinished: its progress shows, its receive button doesn't
        IdleQuestItem shown = panel.nodeList.GetChild(0).GetComponent<IdleQuestItem>();
        Assert.Equal("1/3", shown.txtSchedule.text);
        Assert.False(shown.btnReceive.gameObject.activeSelf);
        Assert.Equal("/SysApi/GetGamerMissions?gamerid=gamer-token", server.got[0].path);
    }

    [Fact]
    public void CloudLoadPutsTheDownloadedIdleSaveAndDatabaseInPlace()
    {
        Fresh();
        // A fresh temporary directory for each run, made the persistent data path through the
        // environment variable, so flag.db lands there and not in a shared folder.
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cloudtest-" + Guid.NewGuid());
        System.IO.Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        // the file list names the files on this server, by the host it was asked at
        using var server = new Listener(r => r.path == "/f/1" ? new Crypt.AES().EncryptAESLocal(new MsgPack.ObjectPacker().Pack(new Idledata { team_lv = 7 }))
            : Encoding.UTF8.GetBytes(r.path == "/f/2" ? "flags" : "{\"State\":200,\"Msg\":\"\",\"files\":[" +
                "{\"filepath\":\"http://" + r.headers["Host"] + "/f/1\",\"filetype\":\"idledata\",\"filekey\":\"prefs\",\"ts\":\"1\"}," +
                "{\"filepath\":\"http://" + r.headers["Host"] + "/f/2\",\"filetype\":\"flag\",\"filekey\":\"prefs\",\"ts\":\"1\"}]}"));
        // The file list points at this same server: /f/1 serves idle data packed with MsgPack and
        // then AES-encrypted, /f/2 serves plain "flags", and any other path gets the list itself.
        RequestBase<CloudRequest>.URLPrefix = server.Prefix;
        new GameObject("cloudRequest").AddComponent<CloudRequest>().GC = ConnectingScreen();
        new GameObject("testRequest").AddComponent<TestRequest>();
        var cloud = new GameObject("cloudSave").AddComponent<CloudSave>();
        bool? ok = null;

        // Load runs before the try block, but the finally block still resets Idledata.Instance and
        // the login flag, which are static and shared with other tests.
        cloud.Load((r, msg) => ok = r);

        try
        {
            Assert.True(FrameLoop.RunUntil(() => ok != null, 10));
            Assert.True(ok);
            // Shows the downloaded file was decrypted and unpacked into the static Idledata
            // instance.
            Assert.Equal(7, Idledata.Instance.team_lv);
            Assert.Equal("flags", System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "flag.db")));
            // once loaded, a save uploads; the same save data again is not uploaded again
            MSDKHelper.MSDKHandler.IsLoggedIn = true;
            for (int i = 0; i < 2; i++)
            {
                bool saved = false;
                // Each pass saves the same data, so only the first Save has anything new to send.
                GM.MyData.save(true);
                cloud.Save(() => saved = true);
                Assert.True(FrameLoop.RunUntil(() => saved, 10));
            }
            // Counts only the uploads whose form fileType is savedata.
            Assert.Single(server.got, r => r.path == "/SysApi/SaveProgress" && Field(r.body, "fileType") == "savedata");
        }
        finally { Idledata.Instance = null; MSDKHelper.MSDKHandler.IsLoggedIn = false; }
    }

    // a save file the list names but the server no longer has: the load still ends, failed, and the error is shown
    [Fact]
    public void CloudLoadWithASaveFileThatIsGoneCallsBackFalse()
    {
        main m = StartTests.Scene();
        StartTests.Boxes(m);
        // A null answer for /f/1 comes back as an HTTP 404, as the shown error text bears out.
        using var server = new Listener(r => r.path == "/f/1" ? null : "{\"State\":200,\"Msg\":\"\",\"files\":[" +
            "{\"filepath\":\"http://" + r.headers["Host"] + "/f/1\",\"filetype\":\"idledata\",\"filekey\":\"prefs\",\"ts\":\"1\"}]}");
        RequestBase<CloudRequest>.URLPrefix = server.Prefix;
        // Using main's own gameController lets the failure reach main's message box, which the
        // last assert reads.
        new GameObject("cloudRequest").AddComponent<CloudRequest>().GC = m.GC;
        new GameObject("testRequest").AddComponent<TestRequest>();
        var cloud = new GameObject("cloudSave").AddComponent<CloudSave>();
        bool? ok = null;

        cloud.Load((r, msg) => ok = r);

        Assert.True(FrameLoop.RunUntil(() => ok != null, 10));
        Assert.False(ok);
        Assert.StartsWith("网络错误！:404", m.mainMessage.comment.text);
    }
}
