/*
 * Checks the idle game's data: the CSV tables that main's private CachedCsv loads into
 * CsvDataCached and the references between them, the replay of a fight log into IdleBattle's
 * action log, equipment growth, the battle and map built from Idledata, the team level from
 * experience, and the stage reward panel. Table tests start from LoadTablesAsMainDoes, replay
 * tests from FrameLoop.Reset and an emptied action log. Tests that set the shared
 * Idledata.Instance set it back to null in a finally block.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Idle battle data: the CSV tables, the fight log replay, the idle save data's rules.
public class IdleTests
{
    static void LoadTablesAsMainDoes()
    {
        // Frame time is reset, then main's private CachedCsv is called by reflection, so every
        // GetCsvFileDatas below reads filled tables.
        FrameLoop.Reset();
        main m = new GameObject("main").AddComponent<main>();
        typeof(main).GetMethod("CachedCsv", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m, null);
    }

    [Fact]
    public void TablesLoadAndARowIsFoundById()
    {
        LoadTablesAsMainDoes();

        // Config row 1's Argument is a body id held as text and must be a key of the body table;
        // quest 1002's fields check that CSV text is parsed into enums.
        ConfigCsvData firstTopup = DictHelper.FindIn(CsvDataCached.GetCsvFileDatas<ConfigCsvData>(), 1);
        Assert.True(CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>().ContainsKey(int.Parse(firstTopup.Argument)));
        QuestCsvData quest = DictHelper.FindIn(CsvDataCached.GetCsvFileDatas<QuestCsvData>(), 1002);
        Assert.Equal(EdileQuestType.主线, quest.Type);
        Assert.Equal(EIdleQuest.提交装扮一定次数, quest.Condition);
        Assert.Equal(EIdleQuestRewardType.Equip, quest.RewardType);
        // Numeric columns come through parsed: monster row 2's scale is 0.8, front background row
        // 1's Chip(15) is 15, and config text 2 keeps its CRLF line breaks.
        Assert.Equal(0.8f, CsvDataCached.GetCsvFileDatas<IdleMonsterData>()[2].Scale);
        Assert.Equal(15, CsvDataCached.GetCsvFileDatas<IdleLevelBackgroundCsvDataFront>()[1].Chip(15));
        Assert.Contains("\r\n", TextHelper.GetConfigData(2));
    }

    [Fact]
    public void EveryLevelPointsAtRowsThatExist()
    {
        LoadTablesAsMainDoes();
        var bodies = CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>();
        var monsters = CsvDataCached.GetCsvFileDatas<IdleMonsterData>();
        var lineups = CsvDataCached.GetCsvFileDatas<IdleLevelLineupData>();
        var bosses = CsvDataCached.GetCsvFileDatas<IdleBossLineupData>();

        foreach (IdleLevelData level in CsvDataCached.GetCsvFileDatas<IdleLevelData>().Values)
        {
            // Lineup and BossLineup are ids held as text and parsed here; each of the four lineup
            // monsters must exist in the monster table, while boss monsters are int ids looked up
            // in the body table.
            IdleLevelLineupData lineup = lineups[int.Parse(level.Lineup)];
            foreach (string monster in new[] { lineup.Monster1, lineup.Monster2, lineup.Monster3, lineup.Monster4 })
                Assert.True(monsters.ContainsKey(int.Parse(monster)));
            IdleBossLineupData boss = bosses[int.Parse(level.BossLineup)];
            Assert.True(bodies.ContainsKey(boss.Monster1) && bodies.ContainsKey(boss.Monster2) && bodies.ContainsKey(boss.Monster3));
            Assert.True(CsvDataCached.GetCsvFileDatas<IdleLevelBackgroundCsvDataFront>().ContainsKey(level.Background));
            Assert.True(CsvDataCached.GetCsvFileDatas<IdleLevelBackgroundCsvDataBack>().ContainsKey(level.Background2));
        }
        // Idledata.DefaultData equips these
        foreach (int id in new[] { 1001, 1002, 1003, 2001, 2002, 2003 })
            Assert.NotNull(Idledata.CSV2IdleEquip(id, true));
    }

    [Fact]
    public void BossFightLogReplaysInOrderWithTheDeadState()
    {
        FrameLoop.Reset();
        IdleBattle.actionlog.list.Clear();
        // Player HP 10 against enemy HP 5; the three hits deal 2.5 to the enemy, 3 to the player,
        // then 4 to the enemy.
        string json = "{\"GamerCharacterInfo\":[{\"HP\":10,\"ATK\":4,\"DE\":1,\"Owner\":0,\"position\":0}]," +
            "\"SysCharacterInfo\":[{\"HP\":5,\"ATK\":3,\"DE\":0,\"Owner\":1,\"position\":0}]," +
            "\"fightlog\":[{\"Owner\":0,\"AtkIndex\":0,\"DeIndex\":0,\"damage\":2.5,\"IsCrit\":true}," +
            "{\"Owner\":1,\"AtkIndex\":0,\"DeIndex\":0,\"damage\":3.0,\"IsBlock\":true}," +
            "{\"Owner\":0,\"AtkIndex\":0,\"DeIndex\":0,\"damage\":4.0}],\"isPlayerWin\":true,\"State\":200}";
        IdleFightLog.FightLogCommunication log = LitJson.JsonMapper.ToObject<IdleFightLog.FightLogCommunication>(json);
        IdleChara player = MakeChara(log.GamerCharacterInfo[0]);
        IdleChara enemy = MakeChara(log.SysCharacterInfo[0]);

        foreach (IdleFightLog.LogItem item in log.fightlog)
        {
            // Owner 0 makes the player the attacker, and each attacker hits the other side.
            IdleChara attacker = item.Owner == IdleFightLog.EOwner.Player ? player : enemy;
            attacker.Attack(attacker == player ? enemy : player, item);
        }

        // The player ends at 10 - 3 = 7, and the enemy's 5 - 2.5 - 4 = -1.5 ends at 0; ATK and DE
        // are never copied in, so only the logged damage changes HP.
        Assert.Equal(7f, player.HP);
        Assert.Equal(0f, enemy.HP);
        // each attack: prepare, strike, reaction, pause, then the target's heart; the last adds its death
        float[] waits = { 0, 0.1f, 0.1f, 0.2f, 0, 0, 0.1f, 0.1f, 0.2f, 0, 0, 0.1f, 0.1f, 0.2f, 0, 0 };
        // Three attacks of five steps plus one death step make 16; Pop yields them in the order
        // listed in waits, and only the last step is Dead.
        Assert.Equal(waits.Length, IdleBattle.actionlog.Count);
        for (int i = 0; i < waits.Length; i++)
        {
            IdleLogItem step = IdleBattle.actionlog.Pop();
            Assert.Equal(waits[i], step.pretime);
            Assert.Equal(i == waits.Length - 1 ? EIdleCharaState.Dead : EIdleCharaState.Normal, step.charaState);
        }
    }

    static IdleChara MakeChara(IdleFightLog.CharacterInfo info)
    {
        // Only HP, Owner and position are copied onto a bare component on a new object.
        IdleChara chara = new GameObject("chara").AddComponent<IdleChara>();
        chara.HP = info.HP;
        chara.Owner = info.Owner;
        chara.pos = info.position;
        return chara;
    }

    [Fact]
    public void EquipGrowthCompoundsWithTheLevel()
    {
        // At level 1 the base comes back unchanged; at level 3, base 100 with 10 gives 122, more
        // than the 120 that 10 per level without compounding would give.
        Assert.Equal(100, Idledata.GetGrewValue(100, 10, 1));
        Assert.Equal(122, Idledata.GetGrewValue(100, 10, 3));
    }

    [Fact]
    public void HeroArmSwingsWithTheAttack()
    {
        FrameLoop.Reset();
        IdleBattle.actionlog.list.Clear();
        // the hero model as playerController.initChara builds it: player/body/right/arm
        IdleChara hero = new GameObject("chara").AddComponent<IdleChara>();
        hero.Player = new GameObject("player");
        hero.Player.transform.SetParent(hero.transform);
        GameObject body = new GameObject("body");
        body.AddComponent<Animator>();
        body.transform.SetParent(hero.Player.transform);
        GameObject right = new GameObject("right");
        right.transform.SetParent(body.transform);
        GameObject arm = new GameObject("arm");
        Animator armAnimator = arm.AddComponent<Animator>();
        arm.transform.SetParent(right.transform);
        // init is called after the player/body/right/arm hierarchy exists, so the attack can reach
        // the arm's Animator.
        hero.init();

        hero.Attack(new GameObject("monster").AddComponent<IdleChara>(), new IdleFightLog.LogItem { damage = 1 });
        // Running only the first queued step's action is enough to set isPrepare on the arm.
        IdleBattle.actionlog.Pop().action();

        Assert.True(armAnimator.GetBool("isPrepare"));
    }

    // A team with only a front hero: the idle field makes that one hero, and the boss fight takes a log of one hero and three enemies;
    // the idle map built again then walks that hero on.
    [Fact]
    public void OneHeroTeamIdlesAndTakesTheBossFight()
    {
        LoadTablesAsMainDoes();
        GM.MyData = new savedata();
        gameController GC = TestWorld.GameControllerWithSounds();
        GC.enabled = false;
        GC.gameObject.SetActive(true);
        // the body prefabs of the hero (3001) and of the first level's boss lineup (3004..3006)
        foreach (int body in new[] { 3001, 3004, 3005, 3006 })
        {
            // Each body id minus BodyIDFix names the prefab folder players/p<n>; the loaded
            // prefabs get bodyData and a body Animator.
            GameObject art = (GameObject)Resources.Load("players/p" + (body - Idledata.BodyIDFix) + "/player");
            art.AddComponent<bodyData>();
            TestWorld.Child(art, "body").AddComponent<Animator>();
        }
        IdleBattle battle = new GameObject("battle").AddComponent<IdleBattle>();
        battle.playerController = new GameObject("playerController").AddComponent<playerController>();
        battle.playerController.enabled = false;
        battle.prefab = new GameObject("chara").AddComponent<IdleChara>();
        battle.prefab.heartCounter = battle.prefab.gameObject.AddComponent<HeartCounter>();
        battle.prefab.heartCounter.spriteRender = battle.prefab.gameObject.AddComponent<SpriteRenderer>();
        // Nine equip slots with only the first three filled, body 3001 among them, so the team is
        // one front hero.
        Idledata.Instance = new Idledata { level = 1, ap = 0, equipping = new[] { "2001", "1001", "3001", null, null, null, null, null, null } };
        string json = "{\"GamerCharacterInfo\":[{\"HP\":110,\"ATK\":12,\"DE\":6,\"Owner\":0,\"position\":0}]," +
            "\"SysCharacterInfo\":[{\"HP\":144,\"Owner\":1,\"position\":0},{\"HP\":150,\"Owner\":1,\"position\":1},{\"HP\":160,\"Owner\":1,\"position\":2}]," +
            "\"fightlog\":[{\"Owner\":0,\"AtkIndex\":0,\"DeIndex\":0,\"damage\":10}],\"isPlayerWin\":false,\"State\":200}";

        try
        {
            // StartIdle builds one character from that team; StartBattle then takes the hero's ATK
            // of 12 from the log and makes three enemies.
            battle.StartIdle();
            Assert.Single(battle.listMyChar);

            battle.StartBattle(LitJson.JsonMapper.ToObject<IdleFightLog.FightLogCommunication>(json));
            Assert.Equal(12, battle.P1.ATK);
            Assert.Equal(3, battle.listEnemy.Count);

            // the idle screen's map (map2dview) built again with a move point kept: the hero walks it
            Idledata.Instance.level = 2;
            // With one stepPower kept, moveCheck walks the hero; RunUntil steps frames until
            // stepPower reaches 0 and fails if its limit of 10 passes first.
            GM.MyData.stepPower = 1;
            map2dview map = new GameObject("map2d").AddComponent<map2dview>();
            foreach (string part in new[] { "IdleBattle", "map", "hero" }) TestWorld.Child(map.gameObject, part);
            map.GC = GC;
            map.idlebattle = battle;
            map.canvas2d = new GameObject("2dBack");
            map.playListPanel = new GameObject("playListPanel").AddComponent<playListPanel>();
            TestWorld.Child(map.playListPanel.gameObject, "2dBack/step/info").AddComponent<Text>();
            TestWorld.Child((GameObject)Resources.Load("maker/fukidashi"), "Text").AddComponent<Text>();
            map.moveCheck();
            Assert.True(FrameLoop.RunUntil(() => GM.MyData.stepPower == 0, 10));
            // The map strip ends shifted to x -1.5.
            Assert.Equal(-1.5f, map.transform.Find("map").localPosition.x, 3);
            Assert.Equal(82, map.transform.Find("map").childCount); // 40 road chips and their backs, and level 4's pair for the step
        }
        finally { Idledata.Instance = null; }
    }

    [Fact]
    public void TeamLevelComesFromExpAndTheTopLevelHasItsRow()
    {
        LoadTablesAsMainDoes();
        GM.MyData = new savedata();
        IdleBattlePanel panel = new GameObject("panel").AddComponent<IdleBattlePanel>();
        MethodInfo levelByExp = typeof(IdleBattlePanel).GetMethod("GetLevelByExp", BindingFlags.NonPublic | BindingFlags.Instance);

        // 350 experience gives level 3 and leaves team_exp at 50.
        Assert.Equal(3, levelByExp.Invoke(panel, new object[] { 350 }));
        Assert.Equal(50, GM.MyData.idledata.team_exp);
        // int.MaxValue drives the lookup to the highest level the table reaches, which must itself
        // have a row.
        int top = (int)levelByExp.Invoke(panel, new object[] { int.MaxValue });
        // UpdateUI reads the bar's length from the team level's row
        Assert.True(CsvDataCached.GetCsvFileDatas<TeamLevelData>().ContainsKey(top));
    }

    [Fact]
    public void StageRewardShowsTheLevelsDiamonds()
    {
        LoadTablesAsMainDoes();
        // Level 2 is the stage whose reward the panel shows.
        Idledata.Instance = new Idledata { level = 2 };
        GameObject go = new GameObject("rewardPanel");
        new GameObject("waku").transform.SetParent(go.transform);
        IdleRewardPanel panel = go.AddComponent<IdleRewardPanel>();
        panel.canvasGroup = go.AddComponent<CanvasGroup>();
        panel.panelLevel = new GameObject("level").GetComponent<RectTransform>();
        panel.nodeItem = new GameObject("items").GetComponent<RectTransform>();
        panel.prefabItem = new GameObject("item");
        IdleReward prefab = panel.prefabItem.AddComponent<IdleReward>();
        prefab.image = panel.prefabItem.AddComponent<Image>();
        prefab.text = new GameObject("text").AddComponent<Text>();
        prefab.text.transform.SetParent(panel.prefabItem.transform);
        // The panel starts inactive; ShowStart must activate it and fill nodeItem, the first item
        // reading 10代币.
        go.SetActive(false);

        try
        {
            panel.ShowStart();

            Assert.True(go.activeSelf);
            Assert.Equal("10代币", panel.nodeItem.GetChild(0).GetComponent<IdleReward>().text.text);
        }
        finally { Idledata.Instance = null; }
    }
}
