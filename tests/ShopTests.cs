using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// The gold screens under the top panel: the gold shop (shopPanel), and the bank (guildPanel) against apiController's local
// server at 127.0.0.1:31111.
public class ShopTests
{
    // The bank's sales tab: with nothing deposited its collect button sends nothing; with a deposit it asks for a
    // withdrawal key, withdraws with it and adds the deposit to the gold.
    [Fact]
    public void TheBankCollectsADepositWithAKeyAndNothingWhenEmpty()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        topPanel top = StartTests.TopPanel(m);
        StartTests.Boxes(m);
        top.gameObject.SetActive(true);
        GM.MyData.userId = "u7";
        GM.NOSTEAM = true;
        int deposited = 0;
        using var server = new Listener(r => r.path == "/Api/User/withdrawAllKey" ? Utf8("k123456789") : r.path == "/Api/User/withdrawAll" ? Utf8("1")
            : r.path.StartsWith("/SysApi/") ? Utf8("[]") : Packed(new deposit { totalGold = deposited, lastId = 41, depositList = new() }), 31111);
        RequestBase<IdleQuestRequest>.URLPrefix = server.Prefix;
        CsvDataCached.CachedCsvFile<QuestCsvData>("CSV/IdleQuest");
        new GameObject("questRequest").AddComponent<IdleQuestRequest>().GC = m.GC;
        foreach (string row in new[] { "UIparts/salesListTitle", "UIparts/salesList" })
        {
            var prefab = (GameObject)Resources.Load(row);
            prefab.AddComponent<Image>();
            foreach (string text in new[] { "dname", "clear", "death", "copy", "total" }) Child(prefab, text).AddComponent<Text>();
        }
        GameObject go = Child(top.gameObject, "guildPanel");
        foreach (string text in new[] { "goldbank/info", "title", "infobox/btnOK/tx", "infobox/fukidashi/Text", "YOU/tx", "GUILD/tx", "tablist/btn1/tx", "tablist/btn2/tx" }) Child(go, text).AddComponent<Text>();
        Child(go, "goldbank").AddComponent<goldviewer>();
        Child(go, "diamond").AddComponent<DiamondViewer>();
        Child(go, "infobox/btnOK").AddComponent<Button>();
        Child(go, "infobox/btnOK").AddComponent<controllerButton>();
        Child(go, "tablist/btn1").AddComponent<Image>();
        Child(go, "tablist/btn2").AddComponent<Image>();
        Child(go, "infobox/list/filebox/Grid");
        Child(go, "infobox2");
        var quests = Child(go, "infobox2/quests");
        quests.SetActive(false);
        var questPanel = quests.AddComponent<IdleQuestPanel>();
        questPanel.nodeList = Child(quests, "list").GetComponent<RectTransform>();
        questPanel.btnReceiveAll = Child(quests, "all").AddComponent<Button>();
        questPanel.imgMainQuestBtn = Child(quests, "main").AddComponent<Image>();
        questPanel.imgDailyQuestBtn = Child(quests, "daily").AddComponent<Image>();
        questPanel.txtMainQuestBtn = questPanel.txtDailyQuestBtn = questPanel.txtGetAllRewardBtn = Child(quests, "tx").AddComponent<Text>();
        var bank = go.AddComponent<guildPanel>();
        bank.mainController = m;
        bank.questPanel = questPanel;
        GM.MyData.gold = 1000;
        GM.DEBUG = GM.LOCAL = true;
        try
        {
            Collect(bank, server, () => deposited = 300);
        }
        finally { GM.DEBUG = GM.LOCAL = false; }

        Assert.Equal(1300, GM.MyData.gold);
        Assert.Equal("000001300", go.transform.Find("goldbank/info").GetComponent<Text>().text);
        var withdraw = server.got.SkipWhile(r => r.path != "/Api/User/withdrawAllKey").ToList();
        Assert.Contains("41", withdraw[0].body);
        Assert.Equal("/Api/User/withdrawAll", withdraw[1].path);
        Assert.Contains("k123456789", withdraw[1].body);
    }

    // the player opens the bank (on its quest tab), its sales tab, presses collect (nothing deposited), then again once
    // there is a deposit; each tab's request ends (the connecting overlay gone) before the next press
    static void Collect(guildPanel bank, Listener server, Action deposit)
    {
        Func<string, int> sent = path => server.got.Count(r => r.path.StartsWith(path));
        bank.showStart();
        Assert.True(FrameLoop.RunUntil(() => sent("/SysApi/GetGamerMissions") == 1 && !GM.blackScreenON, 10));
        bank.setTab(0);
        Assert.True(FrameLoop.RunUntil(() => sent("/Api/User/getDepositList") == 1 && !GM.blackScreenON, 10));
        bank.clickOK();
        Assert.False(GM.blackScreenON); // no connecting overlay: no request
        FrameLoop.Run(1f);
        Assert.Equal(2, server.got.Count);

        deposit();
        bank.setTab(1);
        Assert.True(FrameLoop.RunUntil(() => sent("/SysApi/GetGamerMissions") == 2 && !GM.blackScreenON, 10));
        bank.setTab(0);
        Assert.True(FrameLoop.RunUntil(() => GM.MyData.depositGold == 300 && !GM.blackScreenON, 10));
        bank.clickOK();
        Assert.True(FrameLoop.RunUntil(() => GM.MyData.depositGold == 0, 10));
    }

    // The shop: a part (the event tab: only event parts have a price) bought with too little gold shows message 5; bought
    // with enough, and a body from the body tab, each takes its price from the gold and is owned.
    [Fact]
    public void TheShopSellsAPartAndABodyForGoldAndRefusesWithTooLittle()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        CsvDataCached.CachedCsvFile<IdleBodyCsvData>("CSV/IdleBody");
        CsvDataCached.CachedCsvFile<MappartsCsvData>("CSV/Mapparts");
        topPanel top = StartTests.TopPanel(m);
        StartTests.Boxes(m);
        top.gameObject.SetActive(true);
        new GameObject("CloudSave").AddComponent<CloudSave>();
        // the list cells the shop copies, and the body models (one on sale with a picture, the others hidden)
        foreach (string cell in new[] { "UIparts/shopParts", "UIparts/shopPartsBody" })
        {
            var prefab = (GameObject)Resources.Load(cell);
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            prefab.AddComponent<controllerButton>();
            prefab.AddComponent<shopBtn>();
            Child(prefab, "image").AddComponent<Image>();
            foreach (string text in new[] { "name", "Desc", "price/Text" }) Child(prefab, text).AddComponent<Text>();
            Child(prefab, "price/c");
        }
        for (int i = 1; i < 100; i++)
        {
            var model = (GameObject)Resources.Load("players/p" + i + "/player");
            Child(model, "body");
            var data = model.AddComponent<bodyData>();
            data.ID = i;
            data.visible = i == 3;
        }
        var heroView = (GameObject)Resources.Load("heroview");
        Child(heroView, "hero");
        Child(heroView, "Camera").AddComponent<Camera>().targetTexture = new RenderTexture(170, 170, 24);
        var player = new GameObject("playerController").AddComponent<playerController>();
        player.enabled = false;
        Set(player, "GC", m.GC);
        m.GC.playerScript = player;
        GameObject go = Child(top.gameObject, "shopPanel");
        foreach (string text in new[] { "gold/info", "title", "tablist/GridGroup/btn0/tx", "tablist/GridGroup/btn1/tx", "tablist/GridGroup/btn2/tx" }) Child(go, text).AddComponent<Text>();
        for (int i = 0; i < 3; i++) Child(go, "tablist/GridGroup/btn" + i).AddComponent<Image>();
        Child(go, "gold").AddComponent<goldviewer>();
        Child(go, "filebox").AddComponent<ScrollRect>();
        Child(go, "filebox/GridGroup").AddComponent<GridLayoutGroup>();
        var shop = go.AddComponent<shopPanel>();
        shop.mainController = m;
        GM.MyData.gold = 0;
        GM.ScreenWidth = 1955; // as main.setOrienLandPort sets it for the 1920x1080 landscape screen

        shop.showStart();
        FrameLoop.Run(1f);
        shop.setTab(1);
        Transform part = Buy(go, 0);
        Assert.Equal(GM.message[5], m.mainMessage.comment.text);
        m.mainMessage.clickOK();
        GM.MyData.gold = 5000;
        int id = part.GetComponent<shopBtn>().myid, price = part.GetComponent<shopBtn>().myPrice;
        Assert.False(GM.MyData.checkParts(id));
        Buy(go, 0);
        Assert.True(GM.MyData.checkParts(id));
        Assert.Equal(5000 - price, GM.MyData.gold);
        Assert.Equal(GM.message[619], part.Find("price/Text").GetComponent<Text>().text);

        shop.setTab(2);
        Transform body = Buy(go, 0);
        Assert.True(GM.MyData.checkBody(3));
        Assert.Equal(5000 - price - 900, GM.MyData.gold);
        Assert.Equal(GM.zeroText(GM.MyData.gold, 9), go.transform.Find("gold/info").GetComponent<Text>().text);
    }

    // the cell's button pressed once the list is up, and the question answered OK
    static Transform Buy(GameObject shop, int cell)
    {
        Transform t = null;
        Assert.True(FrameLoop.RunUntil(() => shop.transform.Find("filebox").gameObject.activeSelf && (t = shop.transform.Find("filebox/GridGroup/p" + cell)) != null, 10));
        t.GetComponent<Button>().onClick.Invoke();
        FrameLoop.Run(0.5f);
        main.Instance.mainDialog.clickOK();
        FrameLoop.Run(0.5f);
        return t;
    }

    static byte[] Utf8(string s) => System.Text.Encoding.UTF8.GetBytes(s);
}
