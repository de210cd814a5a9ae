using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Menu jobs: copy and share, the data transfer and its restore, the input scenes, the app update check.
public class MenuTests
{
    // the start scene's main, with the cursor hidden and the message table loaded
    static main Scene()
    {
        main m = StartTests.Scene();
        GM.blackScreenON = false;
        m.IC.CursorObj.SetActive(false);
        m.loadMessage();
        return m;
    }

    // playWinCardDetail.clickID copies the card's id with its notice; a share to an app this machine lacks says so
    // (a guest is asked to sign in first).
    [Fact]
    public void ACopiedCardIdIsOnTheClipboardAndAShareWithoutTheAppSaysSo()
    {
        main m = Scene();
        m.helpView = new GameObject("helpView").AddComponent<helpView>();
        Child(m.helpView.gameObject, "Text").AddComponent<Text>();
        var detail = new GameObject("cardWinDetail").AddComponent<playWinCardDetail>();
        detail.mainController = m;
        Set(detail, "card", new dungeonCard("cave", "", 5, 5) { id = 3077 });
        var share = new GameObject("sharing").AddComponent<SharingHelper>();
        share.ui = Child(share.gameObject, "ui");
        share.bg = share.gameObject.AddComponent<Image>();
        share.canvasGroup = share.gameObject.AddComponent<CanvasGroup>();
        FrameLoop.RunFrames(1);

        detail.clickID();
        MSDKHelper.MSDKHandler.platform = MSDKHelper.eLoginPlatform.ePlatform_Guest;
        share.Show();
        Assert.Equal("请登录微信/QQ再分享！", m.mainMessage.comment.text);
        m.mainMessage.clickOK();
        MSDKHelper.MSDKHandler.platform = MSDKHelper.eLoginPlatform.ePlatform_Weixin;
        share.Show();
        FrameLoop.Run(0.5f);
        share.ClickWX();

        Assert.True(FrameLoop.RunUntil(() => m.mainMessage.comment.text == "未安装微信", 5));
        Assert.Equal("*3077", GUIUtility.systemCopyBuffer);
        Assert.Equal(GM.message[365], m.helpView.transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal(SharingHelper.sceneID, m.IC.scene);
    }

    // inputController.moveScene as the screens call it: a menu selects its saved button, its cursor shown only once a
    // controller was used; play (99) takes the game's map and no cursor; the sign-in window (29) has its slot too; the top
    // panel (0) starts on its default button.
    [Fact]
    public void AMenuSceneSelectsItsSavedButtonAndShowsTheCursorOnlyAfterControllerInput()
    {
        inputController ic = Scene().IC;

        ic.moveScene(13);
        Assert.Same(ic.savedPoint[13], ic.nowSelectedBtn);
        Assert.False(ic.CursorObj.activeSelf);
        Assert.False(ic.showCursor()); // the first controller input only brings the cursor
        Assert.True(ic.CursorObj.activeSelf);
        ic.moveScene(99);
        Assert.True(ic.gameMode);
        Assert.False(ic.CursorActive);
        ic.moveScene(MSDKLogin.sceneID);

        Assert.False(ic.gameMode);
        Assert.True(ic.CursorActive);
        Assert.Same(ic.savedPoint[MSDKLogin.sceneID], ic.nowSelectedBtn);
        Assert.Equal(99, ic.lastScene);
        controllerButton top = ic.mainController.frontCanvas.transform.Find("topPanel/btns/btn2").GetComponent<controllerButton>();
        ic.moveScene(0); // the top panel, on its default button
        Assert.Same(top, ic.nowSelectedBtn);
    }

    // The text box (dialog.viewInput) as the map editor's message buttons open it: a message of four tabs left on its third
    // tab, then a sign's one-line message (shortmsg) typed and OK pressed twice before the server's text check answers:
    // the caller gets the typed text, once.
    [Fact]
    public void AOneLineMessageTypedAfterATabbedOneReachesItsCallerOnce()
    {
        main m = Scene();
        dialog box = Dialog(m);
        InputField input = Child(box.gameObject, "waku/input").AddComponent<InputField>();
        Child(box.gameObject, "waku/input/Placeholder").AddComponent<Text>();
        for (int i = 0; i < 4; i++) Child(box.gameObject, "waku/page/p" + i).AddComponent<Image>();
        using var server = new Listener(r => "{\"State\":200,\"Msg\":\"\"}");
        RequestBase<HealthyPlayRequest>.URLPrefix = server.Prefix;
        new GameObject("HealthyPlayRequest").AddComponent<HealthyPlayRequest>();
        var got = new List<string>();

        box.viewInput(s => { }, "", "a|*pg-~|b|*pg-~|c|*pg-~|d", 150, false);
        FrameLoop.Run(0.5f);
        box.clickTab(2);
        box.clickCancel();
        FrameLoop.Run(0.5f);
        box.viewInput(s => got.Add(s), "", "sign", 150, true);
        FrameLoop.Run(0.5f);
        input.text = "keep out";
        box.clickOK();
        box.clickOK();

        Assert.True(FrameLoop.RunUntil(() => got.Count == 1, 10));
        Assert.False(FrameLoop.RunUntil(() => got.Count > 1, 1));
        Assert.Equal("keep out", got[0]);
    }

    // config.clickTransfer, the question answered OK: the user data and each dungeon go up, the key comes back and the
    // local data is cleared. config.clickRetrive: a short ID or a PW not 5 long is refused unsent; the ID and key bring the
    // files back. apiController's local server is 127.0.0.1:31111 (GM.DEBUG && GM.LOCAL): the test listens there.
    [Fact]
    public void TransferUploadsAndClearsTheDataAndTheKeyRestoresIt()
    {
        main m = Scene();
        Dialog(m);
        var screen = new GameObject("blackScreen");
        screen.AddComponent<Image>();
        Child(screen, "connect");
        m.GC.blackScreen = screen.AddComponent<blackScreen>();
        m.GC.blackScreen.enabled = false;
        m.GC.blackScreen.screen = screen.AddComponent<CanvasGroup>();
        m.api = new GameObject("api").AddComponent<apiController>();
        m.api.mainController = m;
        new GameObject("CloudSave").AddComponent<CloudSave>();
        MSDKHelper.MSDKHandler.IsLoggedIn = false;
        var panel = new GameObject("configPanel");
        foreach (string n in new[] { "transferView/comment", "transferView/id", "transferView/pw" }) Child(panel, n).AddComponent<Text>();
        Child(panel, "transferView").SetActive(false);
        InputField id = Child(panel, "configGroup/pnl/base4/InputFieldID").AddComponent<InputField>();
        InputField pw = Child(panel, "configGroup/pnl/base4/InputField").AddComponent<InputField>();
        var c = panel.AddComponent<config>();
        c.enabled = false;
        c.mainController = m;
        GM.MyData.userId = "u0123456789";
        GM.MyData.gold = 4321;
        var card = new dungeonCard("cave", "", 5, 5);
        Assert.True(card.save() && new mapDataLocal(card).saveMapData());
        string dir = card.getName(), db = Path.Combine(Application.persistentDataPath, "playdata.db");
        File.WriteAllText(db, "plays");
        // the server gives back what went up: the files as they were, and the prefs sent
        var files = new Dictionary<string, byte[]> { ["user/playdata.db"] = File.ReadAllBytes(db) };
        foreach (string f in new[] { "card.bin", "map.bin" }) files[dir + "/" + f] = File.ReadAllBytes(GM.getPath() + dir + "/" + f);
        using var server = new Listener(r => files.TryGetValue(r.path.Replace("/up/bin/migration/KEY12/", ""), out byte[] b) ? b : Encoding.UTF8.GetBytes(r.path switch
        {
            "/Api/Migration/getKey" => "KEY12",
            "/Api/Migration/getDownloadList" => "KEY12|||user," + dir + "|||user/prefs,user/playdata.db," + dir + "/card.bin," + dir + "/map.bin",
            _ => "1",
        }), 31111);
        Text shownPw = panel.transform.Find("transferView/pw").GetComponent<Text>();

        GM.DEBUG = GM.LOCAL = true;
        try
        {
            c.clickTransfer();
            FrameLoop.Run(0.5f);
            m.mainDialog.clickOK();
            Assert.True(FrameLoop.RunUntil(() => shownPw.gameObject.activeInHierarchy, 10));
            Assert.Equal("PW:KEY12", shownPw.text);
            Assert.False(Directory.Exists(GM.getPath() + dir) || File.Exists(db));
            Assert.Equal(1000, GM.MyData.gold);
            var uploads = server.got.FindAll(r => r.path == "/Api/Migration/uploadFiles");
            Assert.Equal(2, uploads.Count);
            Assert.Contains(uploads, r => r.body.Contains("plays") && r.body.Contains("," + dir));
            Assert.Contains(uploads, r => r.body.Contains(dir) && r.body.Contains("card.bin") && r.body.Contains("map.bin"));
            string prefs = Regex.Match(uploads.Find(r => r.body.Contains("plays")).body, "name=\"?prefs\"?\r\n(?:.*\r\n)*?\r\n(.*?)\r\n--").Groups[1].Value;
            files["user/prefs"] = Encoding.UTF8.GetBytes(prefs);
            int sent = server.got.Count;
            foreach (var (i, p) in new[] { ("u01234567", "KEY12"), ("u0123456789", "KEY1") })
            {
                m.mainMessage.comment.text = "";
                id.text = i;
                pw.text = p;
                c.clickRetrive();
                Assert.Equal(GM.message[42], m.mainMessage.comment.text);
            }
            Assert.Equal(sent, server.got.Count);
            pw.text = "KEY12";
            c.clickRetrive();
            Assert.True(FrameLoop.RunUntil(() => m.mainDialog.comment.text == GM.message[43], 10));
        }
        finally { GM.DEBUG = GM.LOCAL = false; }
        Assert.Equal(4321, GM.MyData.gold);
        Assert.Equal("plays", File.ReadAllText(db));
        Assert.Equal(files[dir + "/card.bin"], File.ReadAllBytes(GM.getPath() + dir + "/card.bin"));
        Assert.Equal(files[dir + "/map.bin"], File.ReadAllBytes(GM.getPath() + dir + "/map.bin"));
        Assert.Contains(server.got, r => r.path == "/Api/Migration/finish" && r.body.Contains("u0123456789") && r.body.Contains("KEY12"));
    }

    // main.CheckAppVersion, as main.Start calls it, against the installed version (the engine's Application.version):
    // the same newest version asks nothing, a newer one asks for the update. Its fixed host is reached only through the
    // test's web proxy on 127.0.0.1, which answers any address.
    [Fact]
    public void ANewerVersionAsksForTheUpdateAndTheSameVersionDoesNot()
    {
        dialog question = Dialog(Scene());
        var answers = new Queue<string>(new[] { "1.2.10", "1.3.0" });
        var asked = new List<string>();
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    using TcpClient c = proxy.AcceptTcpClient();
                    var read = new StreamReader(c.GetStream());
                    asked.Add(read.ReadLine());
                    while (read.ReadLine() != "") { }
                    string body = "{\"androidVersion\":\"" + answers.Dequeue() + "\"}";
                    c.GetStream().Write(Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
                }
            }
            catch (Exception) { } // stopped
        }) { IsBackground = true }.Start();
        IWebProxy system = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://" + proxy.LocalEndpoint);
        Environment.SetEnvironmentVariable("UNITY_APP_VERSION", "1.2.10");
        MethodInfo check = typeof(main).GetMethod("CheckAppVersion", BindingFlags.NonPublic | BindingFlags.Instance);

        try
        {
            check.Invoke(main.Instance, null);
            Assert.False(FrameLoop.RunUntil(() => question.gameObject.activeSelf, 1));
            check.Invoke(main.Instance, null);
            Assert.True(FrameLoop.RunUntil(() => question.gameObject.activeSelf, 10));
        }
        finally
        {
            HttpClient.DefaultProxy = system;
            proxy.Stop();
            Environment.SetEnvironmentVariable("UNITY_APP_VERSION", null);
        }
        Assert.Contains("请您更新应用到最新版本", question.comment.text);
        Assert.Equal("更新版本", question.transform.Find("waku/OK/Text").GetComponent<Text>().text);
        Assert.Equal(2, asked.Count(a => a == "GET http://www.version-host.example/resource/ClientVersion.json HTTP/1.1"));
    }
}
