using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// The maker's own dungeons and their publishing, the dungeon lists: local folders, and apiController against a listener on 127.0.0.1:31111.
public class DungeonListTests
{
    static void Fresh()
    {
        string dir = TestWorld.Fresh("listtest");
        Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(dir, "tmp"));
        GM.MyData.userId = "u7";
        GM.MyData.userName = "maker";
    }

    static void Run(Func<apiController, System.Collections.IEnumerator> call, Func<bool> done)
    {
        apiController api = new GameObject("api").AddComponent<apiController>();
        GM.DEBUG = GM.LOCAL = true;
        try
        {
            api.StartCoroutine(call(api));
            Assert.True(FrameLoop.RunUntil(done, 10));
        }
        finally { GM.DEBUG = GM.LOCAL = false; }
    }

    static dungeonCard SavedDungeon(string name)
    {
        dungeonCard card = new dungeonCard(name, "", 5, 5);
        Assert.True(card.save());
        Assert.True(new mapDataLocal(card).saveMapData());
        return card;
    }

    // As the login runs it: a folder missing its map or unreadable is deleted unless a slot still names it.
    [Fact]
    public void BrokenFoldersNoSlotNamesAreDeletedAtLogin()
    {
        Fresh();
        string good = SavedDungeon("good").getName();
        string kept = SavedDungeon("kept").getName();
        string lost = SavedDungeon("lost").getName();
        File.Delete(GM.getPath() + kept + "/map.bin");
        File.WriteAllBytes(GM.getPath() + lost + "/card.bin", new byte[] { 1, 2, 3 });
        GM.MyData.myBox[0] = good;
        GM.MyData.publishedBox[2] = kept;
        makeListPanel list = new GameObject("makeList").AddComponent<makeListPanel>();

        list.checkLocalFolderAndAdd();

        Assert.True(Directory.Exists(GM.getPath() + good));
        Assert.True(Directory.Exists(GM.getPath() + kept));
        Assert.False(Directory.Exists(GM.getPath() + lost));
        Assert.Equal("good", list.loadLocalFile(good).name);
    }

    // makeWinPublished.clickPost: the saved card, map, compiled map and thumbnail go up; the server's id and date come back.
    [Fact]
    public void PublishUploadsTheDungeonAndGetsItsIdAndDate()
    {
        Fresh();
        dungeonCard card = SavedDungeon("cave");
        string name = card.getName();
        Assert.True(new BQMcompiler(card).compileAndSave());
        File.WriteAllText(GM.getPath() + name + "/thumb.png", "thumb-bytes");
        using var server = new Listener(r => Packed(new[] { "77", "1700000000" }), 31111);
        long id = 0, date = 0;

        Run(api => api.publishMap(name, (i, d) => { id = i; date = d; }, () => { }, () => { }), () => id != 0);

        Assert.Equal(77, id);
        Assert.Equal(1700000000, date);
        Assert.Equal("/Api/Dungeon/publish", server.got[^1].path);
        Assert.Contains("filename=mapData.bin", server.got[^1].body.Replace("\"", ""));
        Assert.Contains("thumb-bytes", server.got[^1].body);
    }

    // playDungeonList.loadDungeonCardData: a search sends its word and page and gets the page of cards with their extensions.
    [Fact]
    public void SearchSendsItsWordAndPageAndGetsThePage()
    {
        Fresh();
        List<dungeonCard> cards = new List<dungeonCard> { new dungeonCard("found", "", 6) };
        List<extendCard> ext = new List<extendCard> { new extendCard(0) };
        ext[0].stringData.Add("first");
        using var server = new Listener(r => Packed(new searchList(2, 3, cards, ext)), 31111);
        searchList got = null;

        Run(api => api.getDungeonList("search", "#dark", 2, l => got = l, () => { }, () => { }), () => got != null);

        Assert.Equal("/Api/Dungeon/getList3", server.got[^1].path);
        Assert.Contains("#dark", server.got[^1].body);
        Assert.Equal(2, got.currentPage);
        Assert.Equal("found", got.cards[0].name);
        Assert.Equal("first", got.extCards[0].stringData[0]);
    }

    // rankingPanel.loadRankData: the tab and period go as the board's type and kind; the board comes back with the player's place.
    [Fact]
    public void RankingAsksForTheTabsBoardAndPeriod()
    {
        Fresh();
        ranking board = new ranking(4, 900);
        board.ranklist.Add(new rankdata(1, "best", "u1", 2000));
        using var server = new Listener(r => Packed(board), 31111);
        ranking got = null;

        Run(api => api.getRanking(3, 1, r => got = r, () => { }, () => { }), () => got != null);

        Assert.Equal("/Api/Ranking/getList", server.got[^1].path);
        Assert.Contains("first", server.got[^1].body);
        Assert.Contains("last_week", server.got[^1].body);
        Assert.Equal(4, got.myRank);
        Assert.Equal("best", got.ranklist[0].name);
    }

    // playWinCardDetail.clickPlay: a dungeon not in the cache is downloaded (card, compiled map, thumbnail) into its cache folder.
    [Fact]
    public void PlayingFromTheListDownloadsTheDungeonIntoItsCacheFolder()
    {
        Fresh();
        using var server = new Listener(r => r.path.StartsWith("/up/bin/map/00000003000/3077/") ? Encoding.UTF8.GetBytes(r.path.Substring(29)) : null, 31111);
        bool? done = null;

        Run(api => api.getDungeon(3077, false, () => done = true, () => done = false), () => done != null);

        Assert.True(done);
        string folder = GM.getCashPath() + "3077/";
        Assert.Equal("card.bin", File.ReadAllText(folder + "card.bin"));
        Assert.Equal("mapData.bin", File.ReadAllText(folder + "mapData.bin"));
        Assert.Equal("thumb.png", File.ReadAllText(folder + "thumb.png"));
        Assert.False(File.Exists(folder + "map.bin"));
    }

    // playDungeonList.showStart("history"): the cache is tidied first (an editable dungeon cached without its map.bin is
    // deleted), then the cached dungeons are listed, last played first, each with its own saved extension even when that
    // is older than another's play; past 28 a card is kept for the next pad, not shown.
    [Fact]
    public void TheHistoryListShowsTheCachedDungeonsLastPlayedFirstEachWithItsOwnExtension()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        StartTests.Boxes(m);
        new GameObject("CloudSave").AddComponent<CloudSave>();
        GameObject makeGo = Child(m.frontCanvas, "makeListPanel");
        makeGo.SetActive(false);
        m.makeListController = makeGo.AddComponent<makeListPanel>();
        GM.CACHEMAX = 30; // as configSetting starts it
        GM.ScreenWidth = 1955; // as main.setOrienLandPort sets it for the 1920x1080 landscape screen
        var aes = new Crypt.AES();
        var packer = new MsgPack.ObjectPacker();
        string stale = null, newest = null;
        for (int i = 0; i < 30; i++)
        {
            dungeonCard c = new dungeonCard("d" + i, "", 5) { dateLastPlay = 100 + i, editable = i == 29 };
            Assert.True(c.saveCache());
            string dir = GM.getCashPath() + c.getName() + "/";
            File.WriteAllBytes(dir + "mapData.bin", aes.EncryptAESLocal(packer.Pack(new mapData(c))));
            File.WriteAllBytes(dir + "thumb.png", new byte[0]);
            if (i == 29) stale = dir; // its map.bin missing
            if (i == 28) newest = dir;
        }
        extendCard ext = new extendCard(1); // saved at an earlier play than the others' last
        ext.stringData.Add("ann");
        File.WriteAllBytes(newest + "cardEx.bin", aes.EncryptAESLocal(packer.Pack(ext)));
        var row = (GameObject)Resources.Load("maker/dungeonFileWorld");
        foreach (string text in new[] { "name", "creator", "death/tx", "price/Text" }) Child(row, text).AddComponent<Text>();
        foreach (GameObject image in new[] { row, Child(row, "death") }) image.AddComponent<Image>();
        Child(row, "star");
        Child(row, "rank");
        row.AddComponent<Button>();
        row.AddComponent<dungeonCardBtnWorld>();
        row.AddComponent<controllerButton>();
        GameObject listGo = Child(m.frontCanvas, "playListPanel");
        foreach (string text in new[] { "title", "chaceclear/Text", "language", "gold/info", "niku/info" }) Child(listGo, text).AddComponent<Text>();
        foreach (string image in new[] { "back", "world" }) Child(listGo, image).AddComponent<Image>();
        foreach (string part in new[] { "pagebtn", "share", "filebox/GridGroup" }) Child(listGo, part);
        Child(listGo, "gold").AddComponent<goldviewer>();
        var list = listGo.AddComponent<playDungeonList>();
        list.mainController = m; // its showStart reads it before its show() sets it

        list.showStart("history", 0);
        FrameLoop.Run(0.5f);

        Assert.False(Directory.Exists(stale));
        Transform grid = listGo.transform.Find("filebox/GridGroup");
        Assert.Equal(28, grid.childCount);
        Assert.Equal("d28", grid.Find("dc0/name").GetComponent<Text>().text);
        Assert.Equal("d28", list.dungeonSearchList.cards[0].name);
        Assert.Equal(new[] { "ann" }, list.dungeonSearchList.extCards[0].stringData);
        Assert.Equal(new[] { "d0" }, DungeonListHelper.cards.Select(c => c.name));
    }

    // playWinSetStar, from a listed dungeon's detail: OK with no star tapped sends nothing; 3 stars are kept in
    // playdata.db and sent to the server.
    [Fact]
    public void RatingADungeonKeepsAndSendsItsStarsAndNothingForNone()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        GM.MyData.userId = "u7";
        m.api = new GameObject("api").AddComponent<apiController>();
        new GameObject("CloudSave").AddComponent<CloudSave>();
        using var server = new Listener(r => "1", 31111);
        GameObject listGo = Child(m.frontCanvas, "playListPanel");
        var list = listGo.AddComponent<playDungeonList>();
        list.GC = m.GC; // as the list's show() sets them
        list.mainController = m;
        Set(list, "card", new dungeonCard("rated", "", 6) { id = 3077 }); // as clickCard sets it from the search's page
        GameObject starGo = Child(listGo, "detail/starWin");
        starGo.SetActive(false);
        for (int i = 0; i < 5; i++) Child(starGo, "infobox/s" + i + "/on").AddComponent<Image>();
        Child(starGo, "infobox/OK/tx").AddComponent<Text>();
        Child(starGo, "infobox/OK").AddComponent<controllerButton>();
        Child(starGo, "infobox/close/Text").AddComponent<Text>();
        var star = starGo.AddComponent<playWinSetStar>();
        star.mainController = m; // its showStart reads it before its show() sets it
        star.playDungeonListRef = list;
        GM.DEBUG = GM.LOCAL = true;
        try
        {
            star.showStart(3077);
            FrameLoop.Run(0.5f);
            star.clickOKBtn();
            FrameLoop.Run(0.5f);
            Assert.Empty(server.got);

            star.showStart(3077);
            FrameLoop.Run(0.5f);
            star.clickStar(3);
            star.clickOKBtn();
            Assert.True(FrameLoop.RunUntil(() => server.got.Count > 0, 10));
            Assert.False(FrameLoop.RunUntil(() => server.got.Count > 1, 1)); // one rating sent, not two
        }
        finally { GM.DEBUG = GM.LOCAL = false; }

        Assert.Equal("/Api/Play/star", server.got[0].path);
        Assert.Matches("name=\"?star\"?\r\n(?:.*\r\n)*?\r\n3\r\n", server.got[0].body);
        Assert.Contains("3077", server.got[0].body);
        var db = new connectDB();
        Assert.Equal(3, db.getStar(3077));
        db.close();
    }

    // playWinCardDetail opens for a listed dungeon whose extension holds one entry. clickRankingList shows the server's
    // first clears, equal times at one rank, "No Name" for no name, the rest of ten rows faded. clickFork with too
    // little gold shows message 5; with enough, OK, an empty slot picked in makeListPanel: a failed download shows its
    // error and no done message; else the dungeon is downloaded and copied there as the player's own, and once the done
    // message is closed the price (5 times the play price) is taken and /Api/User/payFromFork sent. Sorting the own
    // slots, one with an unreadable card, puts the copy first.
    [Fact]
    public void TheFirstClearListShowsTheServersRowsAndAForkCopiesTheDungeonIntoAnEmptySlot()
    {
        main m = StartTests.Scene();
        m.loadMessage();
        CsvDataCached.CachedCsvFile<TranslationReplaceCsvData>("CSV/TranslationReplace"); // as main loads it
        StartTests.Boxes(m);
        GM.MyData.userId = "u7";
        m.api = new GameObject("api").AddComponent<apiController>();
        new GameObject("CloudSave").AddComponent<CloudSave>();
        dungeonCard card = SavedDungeon("cave"); // the published dungeon, as the server keeps its files
        string folder = GM.getPath() + card.getName() + "/";
        var files = new Dictionary<string, byte[]> { ["mapData.bin"] = new byte[] { 1 }, ["thumb.png"] = new byte[] { 2 } };
        foreach (string f in new[] { "card.bin", "map.bin" }) files[f] = File.ReadAllBytes(folder + f);
        Directory.Delete(folder, true);
        var firsts = new List<firster> { new firster("ann", "u1", 6150), new firster("", "u2", 6150), new firster("cid", "u3", 7000) };
        bool gone = true; // the first fork's download fails
        using var server = new Listener(r => r.path == "/Api/Play/getFirsterList" ? Packed(firsts)
            : r.path.StartsWith("/up/bin/map/00000003000/3077/") ? (gone ? null : files.GetValueOrDefault(r.path.Substring(29))) : Encoding.UTF8.GetBytes("1"), 31111);
        var row = (GameObject)Resources.Load("UIParts/rankfast");
        row.AddComponent<Image>();
        foreach (string text in new[] { "rankno", "name", "time" }) Child(row, text).AddComponent<Text>();
        foreach (string medal in new[] { "i1", "i2", "i3" }) Child(row, medal).SetActive(false);
        var slot = (GameObject)Resources.Load("maker/dungeonFileCard");
        foreach (string part in new[] { "Imagebase/tx", "name", "no" }) Child(slot, part).AddComponent<Text>();
        Child(slot, "image").AddComponent<RawImage>();
        Child(slot, "Imagebase").AddComponent<Image>();
        Child(slot, "white");
        slot.AddComponent<Image>();
        slot.AddComponent<Button>();
        slot.AddComponent<dungeonCardBtn>();
        GameObject makeGo = Child(m.frontCanvas, "makeListPanel");
        makeGo.SetActive(false);
        foreach (string text in new[] { "title", "gold/info", "selectHeader/textbox/Text", "selectHeader/close/Text", "tablist/GridGroup/btn1/tx", "tablist/GridGroup/btn2/tx" }) Child(makeGo, text).AddComponent<Text>();
        foreach (string image in new[] { "tablist/GridGroup/btn1", "tablist/GridGroup/btn2", "bar" }) Child(makeGo, image).AddComponent<Image>();
        foreach (string part in new[] { "alert", "Scrollbar", "filebox/GridGroup" }) Child(makeGo, part);
        Child(makeGo, "filebox").AddComponent<ScrollRect>();
        Child(makeGo, "gold").AddComponent<goldviewer>();
        var make = makeGo.AddComponent<makeListPanel>();
        make.mainController = m; // its showStart reads it before its show() sets it
        make.makePanel = Child(m.frontCanvas, "makePanel");
        make.selectHeader = makeGo.transform.Find("selectHeader").gameObject;
        GameObject listGo = Child(m.frontCanvas, "playListPanel");
        Child(listGo, "gold/info").AddComponent<Text>();
        Child(listGo, "gold").AddComponent<goldviewer>();
        var list = listGo.AddComponent<playDungeonList>();
        var detail = Child(listGo, "detail").AddComponent<playWinCardDetail>();
        list.GC = detail.GC = m.GC; // as their show() sets them
        m.GC.loadingPanel = new GameObject("loadingPanel").AddComponent<loadingPanel>();
        list.mainController = detail.mainController = m;
        detail.inputController = m.IC;
        detail.playDungeonListRef = list;
        detail.makeListPanel = makeGo;
        card.id = 3077; // as the search's page gives it, with an extension of one entry
        card.editable = true;
        card.userName = "ann";
        card.userID = "1";
        extendCard ext = new extendCard(0);
        ext.stringData.Add("ann");
        GameObject ranks = Child(listGo, "detail/infobox/ranking/rankbase/ranklist");
        Child(listGo, "detail/infobox/ranking/rankbase/connect");
        GameObject info = Child(listGo, "detail/infobox");
        foreach (string stat in new[] { "creator", "playCount", "deathCount", "clearCount", "clearAv", "clearTime", "mapsize", "myBest" })
        {
            Child(info, stat).AddComponent<Text>();
            Child(info, stat + "/tx").AddComponent<Text>();
        }
        foreach (string text in new[] { "name", "combox/comment", "firstTime/name", "firstTime/tx", "id/tx", "starBtn/tx", "btnPlay/tx", "btnFork/tx", "btnPlay/price/tx", "btnFork/price/tx" }) Child(info, text).AddComponent<Text>();
        foreach (string button in new[] { "starBtn", "sendBtn" }) Child(info, button).AddComponent<Button>();
        foreach (string button in new[] { "btnShare", "btnPlay" }) Child(info, button).AddComponent<controllerButton>();
        foreach (string part in new[] { "image", "favd/on", "favb/on", "rankClick", "original", "star", "tagList/tagGroup" }) Child(info, part);
        detail.btnReport = Child(info, "report");
        GM.DEBUG = GM.LOCAL = true;
        try
        {
            detail.showStart(card, ext, null); // as playDungeonList.clickCard opens it
            FrameLoop.Run(0.5f);
            Assert.Equal("cave", info.transform.Find("name").GetComponent<Text>().text);
            detail.clickRankingList();
            Assert.True(FrameLoop.RunUntil(() => ranks.transform.childCount == 10, 10));
            GM.MyData.gold = 49;
            detail.clickFork();
            Assert.Equal(GM.message[5], m.mainMessage.comment.text);
            m.mainMessage.clickOK();
            GM.MyData.gold = 1000;
            Transform picked = null;
            foreach (bool fails in new[] { true, false })
            {
                gone = fails;
                detail.clickFork();
                FrameLoop.Run(0.5f);
                m.mainDialog.clickOK();
                Assert.True(FrameLoop.RunUntil(() => make.selectMode && makeGo.transform.Find("filebox/GridGroup/card2") != null && !GM.blackScreenON, 10));
                picked = makeGo.transform.Find("filebox/GridGroup/card2");
                picked.GetComponent<Button>().onClick.Invoke();
                if (fails)
                {
                    Assert.NotEqual(GM.message[206], m.mainMessage.comment.text); // no success before a copy
                    Assert.True(FrameLoop.RunUntil(() => m.mainMessage.comment.text == GM.message[187], 10));
                    m.mainMessage.clickOK();
                    make.hideStart();
                    FrameLoop.Run(1f);
                }
            }
            Assert.True(FrameLoop.RunUntil(() => picked.Find("name").GetComponent<Text>().text == "cave", 10)); // the copy in its slot
            Assert.Equal(GM.message[206], m.mainMessage.comment.text);
            Assert.Equal(1000, GM.MyData.gold);
            m.mainMessage.clickOK();
            Assert.True(FrameLoop.RunUntil(() => server.got.Exists(r => r.path == "/Api/User/payFromFork"), 10));
        }
        finally { GM.DEBUG = GM.LOCAL = false; }

        string Row(int i, string part) => ranks.transform.GetChild(i).Find(part).GetComponent<Text>().text;
        Assert.Equal(new[] { "1 ann", "1 No Name", "3 cid" }, new[] { 0, 1, 2 }.Select(i => Row(i, "rankno") + " " + Row(i, "name")));
        Assert.Equal("1" + GM.message[(int)GM.messageCode.TIME_MIN] + "01" + GM.message[(int)GM.messageCode.TIME_SEC] + "50", Row(0, "time"));
        Assert.Equal(0.4f, ranks.transform.GetChild(3).GetComponent<Image>().color.a);
        Assert.Contains("3077", server.got.Find(r => r.path == "/Api/Play/getFirsterList").body);
        dungeonCard copy = make.loadLocalFile(GM.MyData.myBox[2]);
        Assert.Equal("cave", copy.name);
        Assert.Equal(-1, copy.id);
        Assert.Equal("ann", copy.originalUserName);
        Assert.Equal(950, GM.MyData.gold);
        Assert.Contains("3077", server.got.Find(r => r.path == "/Api/User/payFromFork").body);

        Directory.CreateDirectory(GM.getPath() + "broken"); // a filled slot whose card file cannot be read
        File.WriteAllBytes(GM.getPath() + "broken/card.bin", new byte[] { 1, 2, 3 });
        GM.MyData.myBox[0] = "broken";
        Assert.True(FrameLoop.RunUntil(() => !GM.transitLock && !make.selectMode, 10)); // the slot picker gone
        make.showStart(false); // the maker's list again, as main.pressMake opens it
        FrameLoop.Run(0.5f);
        make.clickSortCard();
        FrameLoop.Run(0.5f);
        m.mainDialog.clickOK();
        FrameLoop.Run(0.5f);
        Assert.Equal(new[] { copy.getName(), "broken", "" }, GM.MyData.myBox.Take(3));
    }
}
