using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// The gold screens under the top panel: the bank (guildPanel) against apiController's local server at 127.0.0.1:31111.
public class ShopTests
{
    static byte[] Packed(object o)
    {
        return new Crypt.AES().EncryptAES(new MsgPack.ObjectPacker().Pack(o));
    }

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
        using var server = new Listener(r => r.path == "/Api/User/withdrawAllKey" ? Encoding("k123456789") : r.path == "/Api/User/withdrawAll" ? Encoding("1")
            : r.path.StartsWith("/SysApi/") ? Encoding("[]") : Packed(new deposit { totalGold = deposited, lastId = 41, depositList = new() }), 31111);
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

    // the player opens the bank, its sales tab, presses collect (nothing deposited), then again once there is a deposit
    static void Collect(guildPanel bank, Listener server, Action deposit)
    {
        bank.showStart();
        FrameLoop.Run(0.5f);
        bank.setTab(0);
        Assert.True(FrameLoop.RunUntil(() => server.got.Any(r => r.path == "/Api/User/getDepositList"), 10));
        FrameLoop.Run(0.5f);
        int sent = server.got.Count;
        bank.clickOK();
        FrameLoop.Run(1f);
        Assert.Equal(sent, server.got.Count);

        deposit();
        bank.setTab(1);
        FrameLoop.Run(1f);
        bank.setTab(0);
        Assert.True(FrameLoop.RunUntil(() => GM.MyData.depositGold == 300, 10));
        FrameLoop.Run(0.5f);
        bank.clickOK();
        Assert.True(FrameLoop.RunUntil(() => GM.MyData.depositGold == 0, 10));
    }

    static byte[] Encoding(string s) => System.Text.Encoding.UTF8.GetBytes(s);
}
