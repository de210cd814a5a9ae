/*
 * Builds small dungeon maps the way the map editor does, compiles them with BQMcompiler and reads
 * the compiled mapData back through MsgPack, then checks both the compiled tables and what happens
 * when the map is played. Put, Chip and Floor make editor-side maps and chip rows, Compiled saves
 * and compiles a map, and Play lays every cell out on a game controller and player that stay
 * disabled. StepOn or FrameLoop.Run then drive the player through the events. Each test begins
 * with TestWorld.Fresh, and every chip table given here lists ids 1 to 3 in order, with chip 3 the
 * only unwalkable one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

// Map editor and dungeon: a map made as the editor makes it, compiled for test play, placed by the dungeon builder; the editor's undo.
public class DungeonTests
{

    // As editMapController.putEvents adds a part to the map.
    static localEvent Put(mapDataLocal map, mapparts catalogue, int id, int x, int y)
    {
        parts p = catalogue.getPartsByID(id);
        // The part's fields are copied from its catalogue entry and the cell index is x + y *
        // xsize, so (1, 1) on a 6-wide map is 7; the event is returned so a test can set its link
        // or jump target afterwards.
        localEvent e = new localEvent(p.id, x, y, 0, p.nowColor, x + y * map.xsize, p.dualput, p.originalID, p.link, p.linkhole, p.raftput);
        map.eventData.Add(e);
        return e;
    }

    /// <summary>
    /// A chip row with a single variant: chip 1, rand 10000, no pitfall, and walkable or not as
    /// asked; Play reads a cell's row as mapTableData[mapchip - 1], so rows must be listed in id
    /// order.
    /// </summary>
    static mapTable Chip(int id, bool walkable)
    {
        return new mapTable { id = id, chip = new int[] { 1 }, rand = new int[] { 10000 }, walkable = new bool[] { walkable }, pitfall = new bool[] { false } };
    }

    static eventAction ActionAt(mapData md, int xy)
    {
        // events holds a 1-based index into eventTableData, with 0 meaning no event, so callers
        // pass only cells that hold one; only the first action is returned.
        return md.eventTableData[md.events[xy] - 1].eventActions[0];
    }

    [Fact]
    public void EditedMapCompilesWithItsLinksAndPlacesWithPlacementErrors()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("cave", "", 6, 4);
        mapDataLocal map = new mapDataLocal(card);
        mapparts catalogue = new mapparts();
        // A 6 by 4 map has 24 cells: only the first two rows (cells 0 to 11) get floor chip 1,
        // cells 12 to 23 stay 0, and cell 7 at (1, 1) becomes chip 3, the unwalkable row in the
        // builder's table.
        for (int i = 0; i < 12; i++)
        {
            map.mapchip[i] = 1;
        }
        map.mapchip[7] = 3;
        localEvent button = Put(map, catalogue, 1002, 1, 0);
        localEvent door = Put(map, catalogue, 1004, 3, 0);
        // The button is linked to the door before saving; after compiling, both their actions
        // carry 1 in option[0].
        button.linkTarget = door;
        Put(map, catalogue, 1005, 4, 0);
        // Part 1014 lands on cell 7, the unwalkable chip 3, and part 1060 on cell 23 = 5 + 3 * 6,
        // which has no chip at all; these are the two placements checked for failure below.
        Put(map, catalogue, 1014, 1, 1);
        Put(map, catalogue, 1060, 5, 3);
        Assert.True(map.saveMapData());

        Assert.True(new BQMcompiler(card).compileAndSave());

        MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
        // The compiled file is loaded and unpacked with MsgPack; a cell never given a chip, such
        // as 23, keeps chip 0.
        mapData md = packer.Unpack<mapData>(new mapData(card).load());
        Assert.Equal(3, md.mapchip[7]);
        Assert.Equal(0, md.mapchip[23]);
        eventAction doorAction = ActionAt(md, 3);
        Assert.Equal((int)EventActionHelper.ID.SIDE_DOOR, doorAction.action);
        Assert.Equal(1, doorAction.option[0]);
        Assert.Equal(1, doorAction.option[2]);
        Assert.Equal((int)EventActionHelper.ID.BUTTON, ActionAt(md, 1).action);
        Assert.Equal(1, ActionAt(md, 1).option[0]);
        // Part 1005's op from the catalogue must reappear as option[1] of the action compiled at
        // cell 4.
        Assert.Equal(catalogue.getPartsByID(1005).op, ActionAt(md, 4).option[1]);

        // The builder is a bare component handed the compiled map and chip table directly;
        // initialize is called before any checkEvent, as Play also does.
        dungeonController builder = new GameObject("dungeon").AddComponent<dungeonController>();
        builder.map = md;
        builder.mapTableData = new List<mapTable> { Chip(1, true), Chip(2, true), Chip(3, false) };
        md.initialize();
        // checkEvent takes the event's table index, the cell's x and y, and a rotation, here 0.
        builder.checkEvent(md.events[3], 3, 0, 0);
        builder.checkEvent(md.events[7], 1, 1, 0);
        builder.checkEvent(md.events[23], 5, 3, 0);

        // Only the door on floor cell 3 is placed, as the single active event with flag 0 left
        // unset; the other two set flags 1 and 7, and the event over the empty cell 23 is removed
        // from events.
        Assert.False(builder.placeErr[0]);
        Assert.Single(builder.activeEvents);
        Assert.True(builder.placeErr[1]);
        Assert.True(builder.placeErr[7]);
        Assert.Equal(0, md.events[23]);
    }

    [Fact]
    public void EveryEventPartCompilesToAnEvent()
    {
        TestWorld.Fresh("dungeontest");
        mapparts catalogue = new mapparts();
        // Every catalogue part of mode 1 is put on its own cell of a one-row map as wide as that
        // list, so cell i holds part i.
        List<parts> events = catalogue.partsList.FindAll(p => p.mode == 1);
        dungeonCard card = new dungeonCard("all", "", events.Count, 1);
        mapDataLocal map = new mapDataLocal(card);
        for (int i = 0; i < events.Count; i++)
        {
            Put(map, catalogue, events[i].id, i, 0);
        }
        Assert.True(map.saveMapData());

        Assert.True(new BQMcompiler(card).compileAndSave());

        mapData md = new MsgPack.ObjectPacker().Unpack<mapData>(new mapData(card).load());
        for (int i = 0; i < events.Count; i++)
        {
            // A 0 here means the compiler produced no event for that part.
            Assert.True(md.events[i] != 0, "part " + events[i].id + " compiled to nothing");
        }
    }

    /// <summary>
    /// Finds an instance method, public or not, by name and argument count alone and invokes the
    /// first match, so overloads with the same count are not told apart; no match raises
    /// MissingMethodException. The count is what lets putParts be called with three or four
    /// arguments below.
    /// </summary>
    static object Call(object o, string name, params object[] args)
    {
        foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (m.Name == name && m.GetParameters().Length == args.Length)
            {
                return m.Invoke(o, args);
            }
        }
        throw new MissingMethodException(name);
    }



    // A stroke is painted as drawMapChip paints it (each cell's old chip kept, then the part put), closed as one undo step, and undone;
    // an event's delete keeps, for its undo, the publish permit that the delete clears.
    [Fact]
    public void UndoOfAPaintStrokeRestoresTheChips()
    {
        TestWorld.Fresh("dungeontest");
        gameController GC = TestWorld.GameControllerWithSounds();
        // Each path the editor reaches under the canvas and its panel is created by name before
        // the editor runs.
        GameObject canvas = new GameObject("canvas");
        Child(canvas, "winParts");
        GameObject panel = Child(canvas, "editMap");
        Child(panel, "bottompanel/bar/barbtn");
        Child(panel, "bottompanel/permition");
        Child(panel, "toppanel/undo").AddComponent<Image>();
        editMapController editor = panel.AddComponent<editMapController>();
        editor.GC = GC;
        editor.mapEdit = new GameObject("mapEdit");
        Child(editor.mapEdit, "mapLayer");
        editor.card = new dungeonCard("cave", "", 4, 3);
        editor.map = new mapDataLocal(editor.card);
        editor.mapParts = new mapparts();
        GameObject chip = new GameObject("m1");
        chip.AddComponent<MeshRenderer>();
        // Private fields are filled through Set: one chip prefab m1 with a renderer, the three-row
        // chip table, and the undo list, kept here as steps so its last entry can be read at the
        // end.
        Set(editor, "mapchip", new GameObject[] { chip });
        Set(editor, "mapTableData", new List<mapTable> { Chip(1, true), Chip(2, true), Chip(3, false) });
        var steps = new List<undo>();
        Set(editor, "undoData", steps);
        editor.currentParts = editor.mapParts.getPartsByID(1);
        // Before the stroke, cell 0 gets chip 1 through the four-argument putParts, with false as
        // the last argument; cell 1 stays 0.
        Call(editor, "putParts", new Vector3(0f, 0f, 0f), 0, 0, false);

        // A new putxy list starts the stroke, as drawMapChip does.
        Set(editor, "putxy", new List<paintPoint>());
        editor.currentParts = editor.mapParts.getPartsByID(3);
        for (int x = 0; x < 2; x++)
        {
            // For each cell the old chip is saved first (1 for cell 0, 0 for cell 1) and only then
            // is chip 3 put, so the undo step holds the values to put back.
            Call(editor, "saveMapToolUndo", x, 0, (int)editor.map.mapchip[x]);
            Call(editor, "putParts", new Vector3(x * 1.6f, 0f, 0f), x, 0);
        }
        // Both saved cells are closed into one undo step, so a single clickUndo reverses the whole
        // stroke.
        Call(editor, "saveMapToolUndoDone");
        Assert.Equal(3, editor.map.mapchip[0]);
        Assert.Equal(3, editor.map.mapchip[1]);

        editor.clickUndo();

        // Undo restores each cell to its saved chip, 1 on cell 0 and nothing on cell 1, so only
        // mapLayer/m0 is still found, and the selected part stays 3.
        Assert.Equal(1, editor.map.mapchip[0]);
        Assert.Equal(0, editor.map.mapchip[1]);
        Assert.NotNull(editor.mapEdit.transform.Find("mapLayer/m0"));
        Assert.Null(editor.mapEdit.transform.Find("mapLayer/m1"));
        Assert.Equal(3, editor.currentParts.id);

        // an event deleted on a stage that may be published (clickDelete's OK): its undo step keeps that permit
        Child(editor.mapEdit, "eventLayer");
        // The event tools and bottom-panel parts that putEvents and eraseEvent reach are created
        // here.
        foreach (string part in new[] { "rotDirection", "selectBox", "targetObj", "lineCanvas" }) Set(editor, part, new GameObject(part));
        foreach (string part in new[] { "tab", "modify", "delete", "link", "titleTx", "descTx", "content", "init", "target", "message", "messageE", "message2", "fill" })
        {
            Child(panel, "bottompanel/" + part);
        }
        Child(panel, "tab");
        editor.currentParts = editor.mapParts.getPartsByID(1002);
        // Part 1002 is put at (1, 0), and the event then passed to eraseEvent is the editor's
        // nowSelectedEvent.
        Call(editor, "putEvents", new Vector3(1.6f, 0f, 0f), 1, 0);
        // The card is made publishable just before the delete, so the undo step must record true.
        editor.card.permit = true;
        Call(editor, "eraseEvent", 1, 0, editor.nowSelectedEvent);
        Assert.True(steps[steps.Count - 1].permit); // what clickUndo puts back
    }

    // Play side: a compiled map built cell by cell as makeMap builds it, on a game controller and a player that are
    // never started (their scene objects are missing); the art's child objects are added where the code looks for them.
    static mapData Compiled(dungeonCard card, mapDataLocal map)
    {
        // A failing save or compile fails the test here, before the compiled map is read back.
        Assert.True(map.saveMapData());
        Assert.True(new BQMcompiler(card).compileAndSave());
        return new MsgPack.ObjectPacker().Unpack<mapData>(new mapData(card).load());
    }

    static gameController Play(mapData md)
    {
        gameController GC = TestWorld.GameControllerWithSounds();
        GC.enabled = false;
        GC.gameObject.SetActive(true);
        GC.mainCameraRef = new GameObject("camera").AddComponent<camera>();
        GC.mainCameraRef.enabled = false;
        GC.damagePanel = new GameObject("damagePanel");
        GC.panel_gold = new GameObject("gold").AddComponent<Text>();
        GC.keyNumber = new GameObject("key").AddComponent<Text>();
        // Each item panel gets the Image, Button and Text child that the item test reads
        // afterwards.
        foreach (string item in new[] { "itemPanel_arrow", "itemPanel_bom", "itemPanel_wand", "itemPanel_box" })
        {
            GameObject panel = new GameObject(item);
            panel.AddComponent<Image>();
            panel.AddComponent<Button>();
            Child(panel, "Text").AddComponent<Text>();
            Set(GC, item, panel);
        }
        GameObject itemGet = new GameObject("itemGetText");
        itemGet.AddComponent<UIitemGet>();
        Child(itemGet, "number").AddComponent<Text>();
        // The item-get popup is given a number text and children img1 to img6.
        for (int i = 1; i <= 6; i++)
        {
            Child(itemGet, "img" + i);
        }
        Set(GC, "itemGetText", itemGet);

        GameObject plObj = new GameObject("playerController");
        playerController pl = plObj.AddComponent<playerController>();
        pl.enabled = false;
        Set(pl, "GC", GC);
        GC.playerScript = pl;
        GC.player = plObj;
        // The player is joined both ways: it holds GC, and GC holds it as playerScript and player.
        GC.playerStatus = new jobLibrary();

        // The builder sits on GC's object and is reached from the tests as GC.newdungeon.
        dungeonController dungeon = GC.gameObject.AddComponent<dungeonController>();
        dungeon.map = md;
        dungeon.playerScript = pl;
        dungeon.mapTableData = new List<mapTable> { Chip(1, true), Chip(2, true), Chip(3, false) };
        Set(dungeon, "GC", GC);
        GC.newdungeon = dungeon;
        md.initialize();
        // Every cell is laid out in index order: no monster (-1), walkable if empty or if its
        // chip's row says so, a pitfall only where no chip lies, and its event placed at x = i %
        // xsize, y = i / xsize, so cell 3 of a 5-wide map is (3, 0).
        for (int i = 0; i < md.xsize * md.ysize; i++)
        {
            md.monsterXY[i] = -1;
            md.walkable[i] = md.mapchip[i] == 0 || dungeon.mapTableData[md.mapchip[i] - 1].walkable[0];
            md.pitfall[i] = md.mapchip[i] == 0;
            if (md.events[i] > 0)
            {
                dungeon.checkEvent(md.events[i], i % md.xsize, i / md.xsize, md.rotateEv[i]);
            }
        }
        return GC;
    }

    static void StepOn(gameController GC, int x, int y)
    {
        // The position is set directly with no walk, then the drop-item check and the event check
        // run for cell x + y * xsize.
        GC.playerScript.x = x;
        GC.playerScript.y = y;
        GC.playerScript.checkDropItem();
        GC.playerScript.checkEvent(x + y * GC.newdungeon.map.xsize);
    }

    static mapDataLocal Floor(dungeonCard card)
    {
        mapDataLocal map = new mapDataLocal(card);
        // Every cell gets chip 1, so the whole map is walkable floor with no pitfall.
        for (int i = 0; i < map.mapchip.Length; i++)
        {
            map.mapchip[i] = 1;
        }
        return map;
    }

    // A switch linked to a door: the player walks onto it and the door opens; walking off it closes the door again.
    [Fact]
    public void WalkingOntoASwitchOpensItsLinkedDoor()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("switch", "", 5, 1);
        mapDataLocal map = Floor(card);
        mapparts catalogue = new mapparts();
        localEvent button = Put(map, catalogue, 1002, 1, 0);
        button.linkTarget = Put(map, catalogue, 1004, 3, 0);
        mapData md = Compiled(card, map);
        gameController GC = Play(md);
        playerController pl = GC.playerScript;
        // The player model, its arms and the switch's and door's Animators are objects the walk
        // and the switch look up; the door is reached as activeEvents[0].
        pl.player = Child(pl.gameObject, "player");
        Set(pl, "rightArm", Child(pl.player, "body/right"));
        Set(pl, "leftArm", Child(pl.player, "body/left"));
        eventAction switchAction = ActionAt(md, 1);
        Child(switchAction.eventObj, "switch").AddComponent<Animator>();
        Child(GC.newdungeon.activeEvents[0].eventObj, "door").AddComponent<Animator>();
        // The door cell starts closed, so it is not walkable.
        Assert.False(md.walkable[3]);

        // Facing and moving at 90 takes the player from x 0 onto the switch at x 1 within half a
        // second of frames.
        pl.direction = 90;
        pl.moveCharactor(90);
        FrameLoop.Run(0.5f);
        Assert.Equal(1, pl.x);
        Assert.True(md.walkable[3]);
        Assert.True(switchAction.eventObj.transform.Find("switch").GetComponent<Animator>().GetBool("onswitch"));

        // Moving at 270 takes it back to x 0, off the switch, and cell 3 is unwalkable again.
        pl.direction = 270;
        pl.moveCharactor(270);
        FrameLoop.Run(0.5f);
        Assert.Equal(0, pl.x);
        Assert.False(md.walkable[3]);
    }

    // Items lying on the map are picked up when the player reaches their cell, once.
    [Fact]
    public void WalkingOntoAnItemPicksItUp()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("items", "", 4, 1);
        mapDataLocal map = Floor(card);
        mapparts catalogue = new mapparts();
        // Parts 1007 and 1006 lie at x 1 and x 2, and the compiled map yields them as two
        // dropItems.
        Put(map, catalogue, 1007, 1, 0);
        Put(map, catalogue, 1006, 2, 0);
        gameController GC = Play(Compiled(card, map));
        Assert.Equal(2, GC.newdungeon.dropItems.Count);

        StepOn(GC, 1, 0);
        StepOn(GC, 2, 0);
        // Returning to x 1 must give nothing more: the arrow and key counts stay at 1, and the
        // arrow panel's text and button follow the count.
        StepOn(GC, 1, 0);

        Assert.Equal(1, GC.MyItemArrow);
        Assert.Equal(1, GC.key);
        Assert.Equal("1", GC.itemPanel_arrow.transform.Find("Text").GetComponent<Text>().text);
        Assert.Equal("1", GC.keyNumber.text);
        Assert.True(GC.itemPanel_arrow.GetComponent<Button>().interactable);
    }

    // A grave left by another player: reaching its cell shows its message once at a time and hands over its gold once.
    [Fact]
    public void AGraveShowsItsMessageAndGivesItsGoldOnce()
    {
        TestWorld.Fresh("dungeontest");
        // The global gravestoneMSG is switched on for this test and set back once the frames have
        // run.
        bool gravestoneMsgBefore = GM.gravestoneMSG;
        GM.gravestoneMSG = true;
        dungeonCard card = new dungeonCard("grave", "", 4, 1);
        gameController GC = Play(Compiled(card, Floor(card)));
        // The dyingMessage prefab and the goldChip get the components that the grave's message and
        // coin display look for.
        GameObject message = (GameObject)Resources.Load("UIparts/dyingMessage");
        message.AddComponent<Text>();
        message.AddComponent<dyingMessage>();
        GameObject coin = new GameObject("goldChip");
        coin.AddComponent<drainAnime>();
        Set(GC, "goldChip", coin);
        // The grave is reached at cell 2 below, holding 3 gold and a goldObject.
        dyingMessageData grave = new dyingMessageData("beware", 2, 0);
        grave.gold = 3;
        grave.goldObject = new GameObject("kira");
        GC.newdungeon.dyingMessages = new List<dyingMessageData> { grave };

        // Cell 1 holds no grave, so no DM2 object appears; stepping on cell 2 twice checks the
        // gold is handed over only once.
        StepOn(GC, 1, 0);
        Assert.Null(GC.damagePanel.transform.Find("DM2"));
        StepOn(GC, 2, 0);
        StepOn(GC, 2, 0);
        FrameLoop.Run(1f);
        GM.gravestoneMSG = gravestoneMsgBefore;

        // The message is found as DM2 under damagePanel; 3 gold shows as "003", and the grave is
        // left with 0.
        Assert.Equal("beware", GC.damagePanel.transform.Find("DM2").GetComponent<Text>().text);
        Assert.Equal(3, GC.tempGold);
        Assert.Equal("003", GC.panel_gold.text);
        Assert.Equal(0, grave.gold);
    }

    // The main screen's parts that the end of a run reaches: the input cursor, the front canvas, the shipped messages.
    static main MainScreenParts(gameController GC)
    {
        // The message table is read from _Data/message/English, decrypted with AES and unpacked
        // into GM.message, which the end-of-run screens read text from.
        GM.message = new MsgPack.ObjectPacker().Unpack<string[]>(new Crypt.AES().DecryptAES(new localData().load("_Data/message/English")));
        main m = new GameObject("main").AddComponent<main>();
        m.enabled = false;
        m.frontCanvas = new GameObject("frontCanvas");
        Child(m.frontCanvas, "viewButton");
        m.IC = new GameObject("IC").AddComponent<inputController>();
        m.IC.enabled = false;
        m.IC.GC = GC;
        m.IC.CursorObj = new GameObject("cursor");
        m.IC.mainController = m;
        Child(m.frontCanvas, "play/playListPanel/btngroup/scroll/Panel/btn5");
        Child(m.frontCanvas, "topPanel/shopPanel");
        Child(m.frontCanvas, "topPanel/btns/btn2").AddComponent<controllerButton>();
        // init runs only after every object it uses is in place; GC is then linked to Rewired
        // player 0 and to this main.
        m.IC.init();
        GC.Player0 = Rewired.ReInput.players.GetPlayer(0);
        GC.mainController = m;
        return m;
    }

    // The player dies: the death is counted and, once the body has fallen, the game-over panel offers a retry at the card's price.
    [Fact]
    public void DyingEndsTheRunOnTheGameOverPanel()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("death", "", 4, 1);
        // Price 7 is what the retry button must show.
        card.price = 7;
        gameController GC = Play(Compiled(card, Floor(card)));
        MainScreenParts(GC);
        GC.card = card;
        GC.nowPlaying = true;
        GC.gameOverPanel = new GameObject("gameOverPanel");
        GC.gameOverPanel.SetActive(false);
        GC.gameOverPanel.AddComponent<CanvasGroup>();
        foreach (string text in new[] { "QuitButton/Text", "retryButton/Text", "shareButton/tx", "retryButton/price/tx", "score" })
        {
            Child(GC.gameOverPanel, text).AddComponent<Text>();
        }
        Child(GC.gameOverPanel, "shareButton/thumbMask/thumbnail").AddComponent<RawImage>();
        playerController pl = GC.playerScript;
        // The play pad, player model and blood particle system are objects dead() reaches.
        pl.playPad = new GameObject("playPad");
        pl.player = Child(pl.gameObject, "player");
        pl.blood = new GameObject("blood");
        pl.blood.AddComponent<ParticleSystem>();
        // counter[4] is read before dying, so the test can check that two calls to dead() add only
        // 1.
        ulong deaths = GM.MyData.counter[4];

        pl.dead();
        pl.dead();

        Assert.Equal(deaths + 1, GM.MyData.counter[4]);
        Assert.Equal(0, GC.playerStatus.hp);
        // Right after dying hp is 0 but the panel is still hidden; it appears only after 1.5 s of
        // frames, with the retry button shown and priced 7.
        Assert.False(GC.gameOverPanel.activeSelf);
        FrameLoop.Run(1.5f);
        Assert.True(GC.gameOverPanel.activeSelf);
        Assert.True(GC.gameOverPanel.transform.Find("retryButton").gameObject.activeSelf);
        Assert.Equal("7", GC.gameOverPanel.transform.Find("retryButton/price/tx").GetComponent<Text>().text);
        Assert.Equal(7, GC.mainController.IC.scene);
    }

    // The player takes a screenshot: after the flash the capture panel shows the shot with its share and close buttons,
    // the game held paused behind it.
    [Fact]
    public void AScreenshotShowsTheCapturePanelWithTheGamePaused()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("capture", "", 4, 1);
        gameController GC = Play(Compiled(card, Floor(card)));
        // capturePanel starts inactive, with a CanvasGroup and the four children checked
        // afterwards.
        GC.capturePanel = new GameObject("capturePanel");
        GC.capturePanel.SetActive(false);
        GC.capturePanel.AddComponent<CanvasGroup>();
        Child(GC.capturePanel, "shareButton/Text").AddComponent<Text>();
        Child(GC.capturePanel, "closeButton");
        Child(GC.capturePanel, "thumbnail").AddComponent<RawImage>();
        Child(GC.capturePanel, "thumbBorder");
        GC.flash = new GameObject("flash");
        GC.flash.AddComponent<CanvasGroup>();
        GC.viewButton = new GameObject("viewButton");

        // After 0.7 s of frames the flash is gone, the four capture parts are active and
        // Time.timeScale is 0.
        GC.captureClick();
        FrameLoop.Run(0.7f);

        Assert.False(GC.flash.activeSelf);
        foreach (string part in new[] { "shareButton", "closeButton", "thumbnail", "thumbBorder" })
        {
            Assert.True(GC.capturePanel.transform.Find(part).gameObject.activeSelf, part);
        }
        Assert.Equal(0f, Time.timeScale);
    }

    // Another player's dungeon: the player reaches the goal stairs 83.5 s in and confirms the clear question (a challenge
    // run, which sends nothing to the server): the time becomes the best record, and the gold found plus the clear prize
    // go to the save data.
    [Fact]
    public void ReachingTheGoalRecordsTheBestTimeAndPaysThePrize()
    {
        TestWorld.Fresh("dungeontest");
        dungeonCard card = new dungeonCard("clear", "", 4, 1);
        // Card id 42 is the key the best time is recorded under; its userID differs from the
        // player's, so the dungeon is another player's.
        card.id = 42;
        card.price = 10;
        card.userID = "456";
        GM.MyData.userId = "usr123";
        mapDataLocal map = Floor(card);
        // Part 1101 sits at x 2, the cell stepped on below.
        Put(map, new mapparts(), 1101, 2, 0);
        gameController GC = Play(Compiled(card, map));
        main m = MainScreenParts(GC);
        m.SteamController = m.gameObject.AddComponent<SteamController>();
        m.gameObject.AddComponent<CloudSave>();
        TestWorld.Dialog(m);
        GC.card = card;
        // challengeMode is a private flag, set by reflection.
        Set(GC, "challengeMode", true);
        GC.audioSourceBGM = GC.gameObject.AddComponent<AudioSource>();
        GC.BGM = GC.SE;
        GC.clearPanel = new GameObject("clearPanel");
        foreach (string text in new[] { "score", "ttl1", "ttl2", "mybest", "mybest/name", "fastesttime", "fastesttime/name", "newrecord", "gold", "gold2" })
        {
            Child(GC.clearPanel, "backblack/tmb/" + text).AddComponent<Text>();
        }
        Child(GC.clearPanel, "backblack/QuitButton/Text").AddComponent<Text>();
        Child(GC.clearPanel, "backblack/clearMessage").AddComponent<Text>();
        Child(GC.clearPanel, "backblack/shareButton/thumbMask/thumbnail").AddComponent<RawImage>();
        // Elapsed time is dungeonTimeMax - dungeonTime = 300 - 216.5 = 83.5 s, which the record
        // stores as 8350 and the panel shows as 1 min 23 s 50.
        GC.dungeonTimeMax = 300;
        GC.dungeonTime = 216.5f;
        // The 4 gold found on the run must reach the save gold along with the prize.
        GC.tempGold = 4;
        GC.nowPlaying = true;
        int gold = GM.MyData.gold;

        StepOn(GC, 2, 0);
        FrameLoop.Run(0.5f);
        // Reaching the goal pauses the game and shows the clear question in the main dialog;
        // clickOK confirms it.
        Assert.True(GC.pause);
        Assert.Equal(GM.message[164], m.mainDialog.comment.text);
        m.mainDialog.clickOK();
        FrameLoop.Run(1.5f);

        // The fastest time for card 42 is 8350, 83.5 s in hundredths, and the panel marks it as a
        // new record.
        Assert.Equal(8350, new connectRecordDB().getFastest(42));
        Transform tmb = GC.clearPanel.transform.Find("backblack/tmb");
        Assert.True(tmb.Find("newrecord").gameObject.activeSelf);
        Assert.Equal("1" + GM.message[(int)GM.messageCode.TIME_MIN] + "23" + GM.message[(int)GM.messageCode.TIME_SEC] + "50", tmb.Find("mybest").GetComponent<Text>().text);
        int prize = int.Parse(tmb.Find("gold2").GetComponent<Text>().text);
        // The prize varies from 15 to 20, so it is read back from the gold2 text and the save gold
        // must grow by exactly 4 + prize.
        Assert.InRange(prize, 15, 20);
        Assert.Equal(gold + 4 + prize, GM.MyData.gold);
    }

    // A monster linked to a door: killed by the player while it winds up a strike at the player, it does not strike; its
    // cell is freed, its blood levels the player up, and the door opens.
    [Fact]
    public void KillingALinkedMonsterOpensTheDoorAndLevelsUp()
    {
        TestWorld.Fresh("dungeontest");
        // The monster library is loaded from _Data/monster/Japanese, and its first entry is set to
        // strike.
        GM.monsterLibraryData = new MsgPack.ObjectPacker().Unpack<List<monsterLibrary>>(new Crypt.AES().DecryptAES(new localData().load("_Data/monster/Japanese")));
        GM.monsterLibraryData[0].attackmethod = 1; // it strikes at a player beside it
        // The monster prefab, the effects/plane prefab and the levelUp prefab are given the
        // components the code looks for.
        GameObject monsterArt = (GameObject)Resources.Load("monsters/mon" + GM.monsterLibraryData[0].objectID);
        monsterArt.AddComponent<monsterController>();
        Child(monsterArt, "body").AddComponent<MeshRenderer>();
        monsterArt.transform.Find("body").gameObject.AddComponent<Animator>();
        ((GameObject)Resources.Load("effects/plane")).AddComponent<MeshRenderer>();
        GameObject levelUp = (GameObject)Resources.Load("UIparts/levelUp");
        levelUp.AddComponent<Text>();
        levelUp.AddComponent<levelUP>();
        dungeonCard card = new dungeonCard("monster", "", 5, 1);
        mapDataLocal map = Floor(card);
        mapparts catalogue = new mapparts();
        // Monster part 1001 at x 1 is linked to the door at x 3; monsterXY[1] holds 0, the
        // monster's index in the builder's monster list.
        localEvent slime = Put(map, catalogue, 1001, 1, 0);
        slime.linkTarget = Put(map, catalogue, 1004, 3, 0);
        gameController GC = Play(Compiled(card, map));
        main m = MainScreenParts(GC);
        m.SteamController = m.gameObject.AddComponent<SteamController>();
        Child(GC.newdungeon.activeEvents[0].eventObj, "door").AddComponent<Animator>();
        // A tagged main camera, a canvas holding the damage panel, the damage number, the blood
        // chip and the HUD's level text are what the hit and the level-up reach.
        GameObject mainCamera = new GameObject("mainCamera");
        mainCamera.AddComponent<Camera>();
        mainCamera.tag = "MainCamera";
        GameObject canvas = new GameObject("canvas");
        canvas.AddComponent<Canvas>();
        GC.damagePanel.transform.SetParent(Child(canvas, "game").transform);
        GameObject number = new GameObject("damageN");
        number.AddComponent<Text>();
        number.AddComponent<UInumber>();
        GC.damageN = number;
        GameObject blood = new GameObject("bloodChip");
        blood.AddComponent<drainAnime>();
        Set(GC, "bloodChip", blood);
        GC.HUD = new GameObject("HUD");
        Child(GC.HUD, "bloodBar/level").AddComponent<Text>();
        Child(GC.HUD, "l");
        Child(GC.HUD, "r");
        GC.expCircle = new GameObject("exp").AddComponent<Image>();
        Child(GC.playerScript.gameObject, "player").AddComponent<bodyData>();
        GC.level = 1;
        monsterController monster = GC.newdungeon.monster[0];
        Assert.Equal(0, GC.newdungeon.map.monsterXY[1]);
        ulong kills = GM.MyData.counter[3];
        GC.nowPlaying = true;
        GC.playerStatus.speed = 0; // no dodge
        int hp = GC.playerStatus.hp;

        Assert.True((bool)Call(monster, "IsPlayerNearAttack")); // the player stands beside it, at (0, 0)
        FrameLoop.Run(0.1f);
        // The player's hit of 1000 lands 0.1 s into the monster's wind-up, and attackedFromPlayer
        // returns true for it.
        Assert.True(monster.attackedFromPlayer(1000));
        FrameLoop.Run(0.3f); // the 0.3 s wind-up ends before the level-up refills the player's hp
        // hp unchanged shows the monster's strike never landed.
        Assert.Equal(hp, GC.playerStatus.hp);
        FrameLoop.Run(1.7f);

        // After 1.7 s more, the monster's cell is freed (-1), one defeat and one kill are counted,
        // its library score is added, the linked door's cell is walkable, and level 1 has become
        // 2, shown on the HUD.
        Assert.Equal(-1, GC.newdungeon.map.monsterXY[1]);
        Assert.Equal(1, GC.newdungeon.defeated);
        Assert.Equal(kills + 1, GM.MyData.counter[3]);
        Assert.Equal(GM.monsterLibraryData[0].score, GC.score);
        Assert.True(GC.newdungeon.map.walkable[3]);
        Assert.Equal(2, GC.level);
        Assert.Equal("2", GC.HUD.transform.Find("bloodBar/level").GetComponent<Text>().text);
    }

    // A jump panel linked to a switch: while the switch is off it holds the player; once it is on, stepping onto the
    // panel throws the player to the panel's target.
    [Fact]
    public void AJumpPanelThrowsThePlayerOnlyWhileItsSwitchIsOn()
    {
        TestWorld.Fresh("dungeontest");
        ((GameObject)Resources.Load("event/jump")).AddComponent<jumpPanel>();
        dungeonCard card = new dungeonCard("jump", "", 6, 1);
        mapDataLocal map = Floor(card);
        mapparts catalogue = new mapparts();
        localEvent button = Put(map, catalogue, 1003, 1, 0);
        localEvent jump = Put(map, catalogue, 1033, 3, 0);
        // The jump prefab is given its jumpPanel first; the panel at x 3 targets (5, 0), and part
        // 1003 at x 1 is linked to it.
        jump.targetx = 5;
        jump.targety = 0;
        button.linkTarget = jump;
        gameController GC = Play(Compiled(card, map));
        Child(ActionAt(GC.newdungeon.map, 1).eventObj, "switch").AddComponent<Animator>();

        // With the switch off, the player stays at x 3.
        StepOn(GC, 3, 0);
        FrameLoop.Run(0.2f);
        Assert.Equal(3, GC.playerScript.x);

        // Stepping on x 1 switches it on, and the next step onto x 3 throws the player to x 5.
        StepOn(GC, 1, 0);
        StepOn(GC, 3, 0);
        FrameLoop.Run(0.2f);
        Assert.Equal(5, GC.playerScript.x);
    }
}
