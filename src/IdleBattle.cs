/*
 * Runs two kinds of battle on one Unity object. In idle mode StartIdle spawns the team and one
 * monster, IdleQueue has the heroes attack until the monster's HP reaches zero, plays the queued
 * actions, then calls StartIdle again. Update turns the time between kills into experience. In
 * boss mode StartBattle spawns up to three heroes and three enemies and copies server stats onto
 * them; BossFightQueue replays the server fight log, plays the queued actions, then advances the
 * level or shows a defeat dialog. Both modes share ClearBattle, GenerateChara and the static
 * actionlog, which the coroutines drain only after all attacks for the round have been made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
/// <summary>
/// 战斗模块
/// </summary>
public class IdleBattle : MonoBehaviour
{
    /// <summary>
    /// Only IdleQueue reads this flag; while it is true that loop yields one frame per pass without
    /// popping. BossFightQueue's playback does not check it.
    /// </summary>
    public static bool BATTLE_PAUSE_FLAG = false; //眩晕流程暂停标记
    public static int LEVEL_LENGTH = 16;          //战斗框尺寸指定
    public static float ANIMATE_SPEED_MULTI = 4;   //动画时播放倍数
    /// <summary>
    /// Same body id that CheckTeamData writes into the front body slot when no hero has a body.
    /// </summary>
    public static int DEFAULT_CHRAR_ID = 3001;

    /// <summary>
    /// Shared by every instance; ClearBattle empties it and the two queue coroutines pop items from
    /// it during playback.
    /// </summary>
    public static IdleDisplayLog actionlog = new IdleDisplayLog();//缓存战斗
    /// <summary>
    /// CleanLog empties this before boss logic runs and PrintLog writes it to the console
    /// afterwards.
    /// </summary>
    public static string stringlog = "";

    /// <summary>
    /// Set to BossFight by StartBattle, Idle by StartIdle, and Moving once the win dialog is
    /// confirmed.
    /// </summary>
    public EIdleState state;
    /// <summary>
    /// Delay after playback before the next idle round starts or the boss result is applied.
    /// </summary>
    public float action_interval = 1f;//由战场指定时间切出.
    public map2dview map2d;
    public ScheduleBar expBar;
    public IdleRewardPanel rewardPanel;
    public playerController playerController;
    public IdleChara prefab;
    /// <summary>
    /// Keyed by stand position, and only positions that received a hero appear. GetTarget indexes
    /// by position directly, so it expects all three keys.
    /// </summary>
    public Dictionary<IdleFightLog.EStandPosition, IdleChara> listMyChar = new Dictionary<IdleFightLog.EStandPosition, IdleChara>();
    public Dictionary<IdleFightLog.EStandPosition, IdleChara> listEnemy = new Dictionary<IdleFightLog.EStandPosition, IdleChara>();
    /// <summary>
    /// Built by init as P3, E3, E2, P2, P1, E1, each paired with the opposing side's dictionary.
    /// </summary>
    public List<KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>> ListAttackOrder;

    /// <summary>
    /// Front, middle and back heroes; E1 to E3 are the enemies in the same order. GetCharaByLog
    /// maps log positions onto these fields.
    /// </summary>
    public IdleChara P1;
    IdleChara P2;
    IdleChara P3;
    IdleChara E1;
    IdleChara E2;
    IdleChara E3;

    /// <summary>
    /// The single opponent in idle mode, built by MakeMonsterModel.
    /// </summary>
    IdleChara idleMonster;
    /// <summary>
    /// HP per side and position. init resets every entry to 7 and StartBattle then overwrites them
    /// with server values.
    /// </summary>
    Dictionary<IdleFightLog.EOwner,Dictionary<IdleFightLog.EStandPosition,float>> dictHP = new Dictionary<IdleFightLog.EOwner, Dictionary<IdleFightLog.EStandPosition, float>>();

    /// <summary>
    /// Copy of the server log, consumed from the front by GetFightEffect.
    /// </summary>
    List<IdleFightLog.LogItem> listFightEffectLog;//战斗过程日志

    /// <summary>
    /// Seconds since the last experience award; Update adds frame time and resets it to 0 on each
    /// kill.
    /// </summary>
    float timecount = 0;
    /// <summary>
    /// Raised by IdleQueue when a Dead action plays, and cleared by Update after it pays out
    /// experience.
    /// </summary>
    bool monsterDead = false;

    /// <summary>
    /// Recomputed on every IsBossBattleEnd call; BossFightQueue reads enemyDead afterwards to
    /// choose win or defeat.
    /// </summary>
    bool mycharDead=true;
    bool enemyDead=true;

    public void ResetIdleTime()
    {
        timecount = 0;
    }

    private void Update()
    {
        timecount += Time.deltaTime;

        if (monsterDead)
        {
            // Example: 12.6 s rounds to 13, and with ExpRate 5 the bar gains 65.
            int get_exp = GetExpByTime(Mathf.RoundToInt(timecount));
            expBar.AddValue(get_exp);
            timecount = 0;
            monsterDead = false;
        }
    }

    /// <summary>
    /// Must run after the characters exist, because each pair stores the P and E references as they
    /// are now, including null for an empty hero slot.
    /// </summary>
    void init()
    {
        List<KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>> list = new List<KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>>();
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(P3, listEnemy));
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(E3, listMyChar));
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(E2, listMyChar));
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(P2, listEnemy));
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(P1, listEnemy));
        list.Add(new KeyValuePair<IdleChara, Dictionary<IdleFightLog.EStandPosition, IdleChara>>(E1, listMyChar));
        ListAttackOrder = list;

        // Cleared first because Dictionary.Add throws on a key that already exists when init runs
        // again.
        dictHP.Clear();

        dictHP.Add(IdleFightLog.EOwner.Player, new Dictionary<IdleFightLog.EStandPosition, float>());
        dictHP.Add(IdleFightLog.EOwner.Enemy, new Dictionary<IdleFightLog.EStandPosition, float>());

        dictHP[IdleFightLog.EOwner.Player].Add(IdleFightLog.EStandPosition.Front, 7);
        dictHP[IdleFightLog.EOwner.Player].Add(IdleFightLog.EStandPosition.Middle, 7);
        dictHP[IdleFightLog.EOwner.Player].Add(IdleFightLog.EStandPosition.Back, 7);

        dictHP[IdleFightLog.EOwner.Enemy].Add(IdleFightLog.EStandPosition.Front, 7);
        dictHP[IdleFightLog.EOwner.Enemy].Add(IdleFightLog.EStandPosition.Middle, 7);
        dictHP[IdleFightLog.EOwner.Enemy].Add(IdleFightLog.EStandPosition.Back, 7);
    }

    /// <summary>
    /// 启动战斗
    /// </summary>
    /// <param name="fightlog"></param>
    public void StartBattle(IdleFightLog.FightLogCommunication fightlog)
    {
        this.state = EIdleState.BossFight;
        AudioHelper.BossFightStart();
        // ToList makes a separate list, so GetFightEffect can remove entries without changing the
        // received log.
        this.listFightEffectLog = fightlog.fightlog.ToList();
        // Also stops any running queue coroutine and empties actionlog before new characters are
        // built.
        ClearBattle();

        //生成角色
        GenerateMyChara();
        GenerateEnemy();

        //数据截正
        RectiftAtt(fightlog);

        //变量初始化
        init();

        //启动战斗动画
        StartCoroutine(BossFightQueue());

        // Runs after init, which resets HP to 7. BossFightQueue has already reached its 1.5 s
        // wait, so these values are in place before any attack is replayed.
        foreach (var item in fightlog.GamerCharacterInfo)
            dictHP[IdleFightLog.EOwner.Player][item.position] = item.HP;

        foreach (var item in fightlog.SysCharacterInfo)
            dictHP[IdleFightLog.EOwner.Enemy][item.position] = item.HP;
    }

    /// <summary>
    /// 启动休闲战场
    /// </summary>
    public void StartIdle()
    {
        this.state = EIdleState.Idle;
        ClearBattle();

        GenerateMyChara();
        // With no ap the team is shown with no monster and no loop, so nothing restarts until
        // StartIdle or StartBattle is called again.
        if (Idledata.Instance.ap <= 0)
        {
            return;
        }
        this.init();
        // The monster uses the enemy front slot, x = 15 - 2 * 1.5 = 12.
        MakeMonsterModel(IdleFightLog.EStandPosition.Front, false, GetIdleMonster());
        StartCoroutine(IdleQueue());
    }

    /// <summary>
    /// 清理战斗单位
    /// </summary>
    public void ClearBattle()
    {
        actionlog.list.Clear();
        StopAllCoroutines();
        // P1 is destroyed directly because ResetBattleField creates a P1 that is never added to
        // listMyChar.
        if (P1) { Destroy(P1.gameObject); } ;
        if (idleMonster) { Destroy(idleMonster.gameObject); } ;
        foreach (var v in listMyChar)
            Destroy(v.Value.gameObject);
        foreach (var v in listEnemy)
            Destroy(v.Value.gameObject);
        listMyChar.Clear();
        listEnemy.Clear();
        // Nulling the fields lets later checks such as the null filter in RectiftAtt treat the
        // slots as empty.
        P1 = P2 = P3 = E1 = E2 = E3 = null;
    }

    /// <summary>
    /// 生成角色战斗单位
    /// </summary>
    public void GenerateMyChara()
    {
        // The equip delegate writes these locals through a closure, and each GenerateChara call
        // reads what the latest equip call left.
        string _avatarShield = "", _avatarSword = "", _avatarBody = "";
        int _shield = 0, _sword = 0, _body = 0;

        //检查数据有效性
        CheckTeamData();

        // Every hero is built at the shared team level.
        int level = Idledata.Instance.team_lv;

        // Each hero uses three equipping slots: shield, sword, body. An id shorter than 6
        // characters is a plain numeric id: 2000 is taken off a shield, 1000 off a sword, and the
        // body is used as it is. A longer id is kept as an avatar string instead. A null or empty
        // slot becomes "-1", which gives -2001, -1001 or -1.
        Action<int> equip = delegate (int start_i)
        {
            // equipping holds three slots per hero: indices 0 to 2 for the front, 3 to 5 for the
            // middle and 6 to 8 for the back, each as shield, sword, body.
            _avatarShield = string.IsNullOrEmpty(Idledata.Instance.equipping[start_i + 0]) ? "-1" : Idledata.Instance.equipping[start_i + 0];     //这里拿到的装备id
            _avatarSword = string.IsNullOrEmpty(Idledata.Instance.equipping[start_i + 1]) ? "-1" : Idledata.Instance.equipping[start_i + 1];
            _avatarBody = string.IsNullOrEmpty(Idledata.Instance.equipping[start_i + 2]) ? "-1" : Idledata.Instance.equipping[start_i + 2];

            _shield = -1;//默认为-1 未装备  如果还是-1则根据_avatar来生成我的角色
            _sword = -1;
            _body = -1;
            if (_avatarShield.Length < 6)
            {
                _shield = int.Parse(_avatarShield) - 2000;
                _avatarShield = "";
            }
            if (_avatarSword.Length < 6)
            {
                _sword = int.Parse(_avatarSword) - 1000;
                _avatarSword = "";
            }
            if (_avatarBody.Length < 6)
            {
                _body = int.Parse(_avatarBody);
                _avatarBody = "";
            }
        };

        //前排
        equip(0);
        // A hero is spawned only with an avatar body or a numeric body other than -1, so an empty
        // body slot ("-1") leaves that position unfilled.
        if (!string.IsNullOrEmpty(_avatarBody) || _body != -1)
        {
            P1 = GenerateChara(IdleFightLog.EStandPosition.Front, true, level, _body, _sword, _shield, _avatarBody, _avatarShield, _avatarSword);
            listMyChar.Add(P1.pos, P1);
        }

        //中排
        equip(3);
        if (!string.IsNullOrEmpty(_avatarBody) || _body != -1)
        {
            P2 = GenerateChara(IdleFightLog.EStandPosition.Middle, true, level, _body, _sword, _shield, _avatarBody, _avatarShield, _avatarSword);
            listMyChar.Add(P2.pos, P2);
        }

        //后排
        equip(6);
        if (!string.IsNullOrEmpty(_avatarBody) || _body != -1)
        {
            P3 = GenerateChara(IdleFightLog.EStandPosition.Back, true, level, _body, _sword, _shield, _avatarBody, _avatarShield, _avatarSword);
            listMyChar.Add(P3.pos, P3);
        }

        // Every hero starts with ATK 1; in boss mode RectiftAtt then replaces it with the server
        // value.
        foreach (var item in listMyChar)
            item.Value.ATK = 1;
    }

    /// <summary>
    /// 数据纠正
    /// </summary>
    void CheckTeamData()
    {
        // Body slots sit at indices 2, 5 and 8.
        Func<int, bool> check = delegate (int index) { return string.IsNullOrEmpty(Idledata.Instance.equipping[index]); };
        Action<int> reset = delegate (int index)
        {
            // Clears the two slots before a body slot: for body 5 that is sword 4 and shield 3.
            Idledata.Instance.equipping[index - 1] = "";
            Idledata.Instance.equipping[index - 2] = "";
        };

        //修正完全无身体装备队伍中的角色问题
        if (check(2) && check(5) && check(8))
            Idledata.Instance.equipping[2] = "3001";
        // After the fallback above at least the front hero has a body. Any hero still without a
        // body loses its shield and sword entries.
        int[] body_index = { 2, 5, 8 };
        foreach (var item in body_index)
            if (check(item))
                reset(item);
    }

    /// <summary>
    /// 生成敌人战斗单位
    /// </summary>
    public void GenerateEnemy()
    {
        //根据地图关卡选择敌人
        var csv_map = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        // The level row gives a boss lineup id, and the lineup row gives three monster ids and
        // their levels.
        var csv_lineup = CsvDataCached.GetCsvFileDatas<IdleBossLineupData>();

        // With a missing level or lineup no enemies are created, and IsBossBattleEnd then treats
        // the enemy side as dead.
        if (!csv_map.ContainsKey(Idledata.Instance.level))
        {
            return;
        }
        var str_lineup_id = csv_map[Idledata.Instance.level].BossLineup;
        int lineup_id = int.Parse(str_lineup_id);

        if (!csv_lineup.ContainsKey(lineup_id))
        {
            return;
        }
        var lineupdata = csv_lineup[lineup_id];

        // Enemies get 0 for sword and shield and no avatar strings.
        E1 = GenerateChara(IdleFightLog.EStandPosition.Front, false, lineupdata.Lv1, lineupdata.Monster1, 0, 0);
        listEnemy.Add(E1.pos, E1);

        E2 = GenerateChara(IdleFightLog.EStandPosition.Middle, false, lineupdata.Lv2, lineupdata.Monster2, 0, 0);
        listEnemy.Add(E2.pos, E2);

        E3 = GenerateChara(IdleFightLog.EStandPosition.Back, false, lineupdata.Lv3, lineupdata.Monster3, 0, 0);
        listEnemy.Add(E3.pos, E3);
    }

    /// <summary>
    /// A numeric body found in the body table gives HP from the table and the level. Otherwise
    /// _avatarBody is looked up among purchased products.
    /// </summary>
    IdleChara GenerateChara(IdleFightLog.EStandPosition pos, bool isMine, int level, int selectedBody, int imgSword, int imgShield, string _avatarBody = "", string _avatarShield = "", string _avatarSword = "")
    {
        var csv_body = CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>();

        IdleChara p1 = Instantiate<IdleChara>(this.prefab, this.transform);
        p1.level = level;

        if (csv_body.ContainsKey(selectedBody))
        {
            p1.HP = IdleChara.GetHP(csv_body[selectedBody], level);
            p1.heartCounter.InitMaxHealth(p1.HP);
            // Exists matches on productID only, but Find also requires the Armor part type.
            if (Idledata.allMyEquip.Exists(item => item.productID == selectedBody.ToString()))
            {
                p1.bodyData = Idledata.allMyEquip.Find(equip => equip.productID == selectedBody.ToString() && equip.parts_type == (int)EItemType.Armor);
            }
            else
            {
                p1.bodyData = Idledata.CSV2IdleEquip(selectedBody, true);
            }
        }
        else
        {
            // An avatar that was never bought is replaced by the first body-table key with no
            // avatar, so the retry takes the table branch and does not recurse again.
            if (!MarketProduct.purchasedProduct.ContainsKey(_avatarBody))
            {
                Debug.LogError("avatar id unpurchased - " + _avatarBody);
                return GenerateChara(pos, isMine, level, csv_body.First().Key, imgSword, imgShield, "", _avatarShield, _avatarSword);
            }
            var v = MarketProduct.purchasedProduct[_avatarBody];
            // Uses the first owned item whose productID equals the avatar id; HP then comes from
            // GetHPMax on that item.
            for (int i = 0; i < Idledata.allMyEquip.Count; i++)
            {
                if (Idledata.allMyEquip[i].productID == _avatarBody)
                {
                    p1.bodyData = Idledata.allMyEquip[i];
                    p1.HP = p1.GetHPMax();
                    p1.heartCounter.InitMaxHealth(p1.HP);
                    break;
                }
            }
        }

        // Removes any object left at hero/player under this battle object before initChara builds
        // a new model.
        if (transform.Find("hero/player"))
        {
            DestroyImmediate(this.transform.Find("hero/player").gameObject);
        }

        p1.pos = pos;
        // Subtracting BodyIDFix turns the table id into the value initChara takes;
        // ResetBattleField adds BodyIDFix to nowBody, so the offsets cancel.
        GameObject player = playerController.initChara(selectedBody - Idledata.BodyIDFix, true, imgSword, imgShield, _avatarBody, _avatarShield, _avatarSword);
        // Reparenting with a zero local transform puts the model exactly at the character's
        // origin.
        player.transform.SetParent(p1.transform);
        player.transform.localPosition = new Vector3(0, 0, 0);
        player.transform.localScale = new Vector3(1, 1, 1);
        player.transform.localRotation = Quaternion.Euler(0, 0, 0);
        p1.Player = player;
        p1.init();

        //设置玩家位置和面向
        Vector3 position = Vector3.zero;
        Vector3 gap = new Vector3(1.5f, 0, 0);
        int index = 0;
        if (isMine)
        {
            position = new Vector3(3, 0, 0);
            p1.FaceToRight();
        }
        else
        {
            position = new Vector3(15, 0, 0);
            gap = new Vector3(-1.5f, 0, 0);
            p1.FaceToLeft();
        }
        //设置位置
        switch (pos)
        {
            case IdleFightLog.EStandPosition.Front:
                index = 2;
                break;
            case IdleFightLog.EStandPosition.Middle:
                index = 1;
                break;
            case IdleFightLog.EStandPosition.Back:
                break;
        }
        // Heroes: front 3 + 2 * 1.5 = 6, middle 4.5, back 3. Enemies: front 15 - 3 = 12, middle
        // 13.5, back 15, so the front rows stand 6 apart.
        p1.transform.localPosition = position + (index) * gap;


        // RectiftAtt reads Owner to choose which server info array to use.
        p1.Owner = isMine ? IdleFightLog.EOwner.Player : IdleFightLog.EOwner.Enemy;

        return p1;
    }

    /// <summary>
    /// 截正数据
    /// </summary>
    /// <param name="fightlog"></param>
    void RectiftAtt(IdleFightLog.FightLogCommunication fightlog)
    {
        // Empty hero slots are filtered out, but enemies are not, so all three enemies must have
        // been created.
        var charlist = new IdleChara[] { P1, P2, P3 }.Where(p => p != null).Concat(new IdleChara[] { E1, E2, E3 });

        Action<IdleFightLog.CharacterInfo[], IdleChara> checkAtk = delegate (IdleFightLog.CharacterInfo[] group, IdleChara chara) {
            // First throws if the server sent no entry for this position. Every hero placed and
            // all three enemies must be present in both info arrays.
            var info = group.First(item => item.position == chara.pos);
            // Server HP and ATK replace the local values; a mismatch is only logged and the server
            // value stays.
            chara.HP = info.HP;
            chara.ATK = (int)info.ATK;
            if (chara.HP != chara.GetHPMax())
                Debug.Log(string.Format("服务器计算血量与本地计算不符，当前身体ID:{0},当前等级:{1},预计结果:{2}",
                        chara.bodyData.productID, chara.level, chara.GetHPMax()));
        };

        foreach (var chara in charlist)
            checkAtk(chara.Owner == IdleFightLog.EOwner.Player ? fightlog.GamerCharacterInfo : fightlog.SysCharacterInfo, chara);
    }

    void MakeMonsterModel(IdleFightLog.EStandPosition pos, bool isMine, IdleMonsterData monsterData)
    {
        // DestroyImmediate removes the old monster in this frame, before the new one takes its
        // place.
        if (idleMonster != null)
        {
            DestroyImmediate(idleMonster.gameObject);
        }

        IdleChara idlechara = Instantiate<IdleChara>(this.prefab, this.transform);
        idlechara.pos = pos;
        idlechara.transform.rotation = Quaternion.Euler(0, 180, 0);

        // The model is loaded from Resources by the ModelID of the monster row.
        GameObject player = Instantiate<GameObject>((GameObject)Resources.Load("monsters/mon" + monsterData.ModelID),
            new Vector3(0, .1f, 0f), Quaternion.identity);
        // The controller that comes with the monster prefab is removed from the spawned copy.
        Destroy(player.GetComponent<monsterController>());

        player.transform.SetParent(idlechara.transform);
        player.transform.localPosition = new Vector3(0, 0, 0);
        player.transform.localScale = new Vector3(1, 1, 1);
        player.transform.localRotation = Quaternion.Euler(0, 0, 0);
        idlechara.HP = monsterData.HP;
        idlechara.heartCounter.InitMaxHealth(idlechara.HP);
        // The monster's HP comes straight from its data row, not from a level formula.
        idlechara.isMonster = true;
        idlechara.Player = player;
        idlechara.init();

        //设置玩家位置和面向
        Vector3 position = Vector3.zero;
        Vector3 gap = new Vector3(1.5f, 0, 0);
        int index = 0;
        if (isMine)
        {
            position = new Vector3(3, 0, 0);
            idlechara.FaceToRight();
        }
        else
        {
            position = new Vector3(15, 0, 0);
            gap = new Vector3(-1.5f, 0, 0);
            idlechara.FaceToLeft();
        }
        //设置位置
        switch (pos)
        {
            case IdleFightLog.EStandPosition.Front:
                index = 2;
                break;
            case IdleFightLog.EStandPosition.Middle:
                index = 1;
                break;
            case IdleFightLog.EStandPosition.Back:
                break;
        }
        idlechara.transform.localPosition = position + (index) * gap;
        idleMonster = idlechara;
    }

    IdleChara GetTarget(IdleChara attacker, Dictionary<IdleFightLog.EStandPosition,IdleChara> enmDic)
    {
        IdleChara target = null;

        //获得攻击顺序
        List<IdleFightLog.EStandPosition> standPositions = null;
        // The attacker's bodyData decides the order in which rows are searched.
        EIdleAttackTarget attackTarget = attacker.bodyData.attackTarget;
        switch (attackTarget)
        {
            case EIdleAttackTarget.FrontFirst:
                standPositions = new List<IdleFightLog.EStandPosition>() { IdleFightLog.EStandPosition.Front, IdleFightLog.EStandPosition.Middle, IdleFightLog.EStandPosition.Back };
                break;
            case EIdleAttackTarget.MiddleFirst:
                standPositions = new List<IdleFightLog.EStandPosition>() { IdleFightLog.EStandPosition.Middle, IdleFightLog.EStandPosition.Front, IdleFightLog.EStandPosition.Back };
                break;
            case EIdleAttackTarget.BackFirst:
                standPositions = new List<IdleFightLog.EStandPosition>() { IdleFightLog.EStandPosition.Back, IdleFightLog.EStandPosition.Front, IdleFightLog.EStandPosition.Middle };
                break;
        }

        // Returns the first living character in that order. If all are dead, the character at the
        // last position tried is returned anyway. Example: BackFirst with back dead gives front.
        for (int i = 0; i < standPositions.Count; i++)
        {
            target = enmDic[standPositions[i]];
            if (target != null && !target.IsDead)
            {
                break;
            }
        }

        return target;
    }

    IEnumerator IdleQueue()
    {
        // With no heroes the coroutine stops here and no new round is scheduled.
        if (listMyChar.Count == 0)
        {
            Debug.LogError("没有人物");
            yield break;
        }

        //我方角色依次攻击怪物,直到怪物死亡
        while (idleMonster.HP > 0)
        {
            // Walks Front to Back in enum order, and stops as soon as the monster's HP reaches
            // zero so no more hits are queued. The outer loop ends only when Attack lowers
            // idleMonster.HP.
            for (IdleFightLog.EStandPosition i = IdleFightLog.EStandPosition.Front; i < IdleFightLog.EStandPosition.Back + 1 && idleMonster.HP > 0; i++)
            {
                if (listMyChar.ContainsKey(i))
                {
                    var attacker = listMyChar[i];
                    if (attacker != null)
                    {
                        // Every idle hit passes a fixed log item with damage 1 and no crit or
                        // block.
                        attacker.Attack(idleMonster, new IdleFightLog.LogItem { damage = 1, IsCrit = false, IsBlock = false });
                    }
                }
            }
        }

        //播放动画
        while (actionlog.Count > 0)
        {
            if (BATTLE_PAUSE_FLAG)
            {
                yield return null;
                continue;
            }
            // Each item waits its pretime and then runs its action; the queue is played in order.
            var item = actionlog.Pop();
            yield return new WaitForSeconds(item.pretime);
            item.action();
            if (item.charaState == EIdleCharaState.Dead)
            {
                // Tells Update to turn the time since the last kill into experience.
                monsterDead = true;
            }
            yield return null;
        }

        //等待一段时间开始新一轮
        yield return new WaitForSeconds(action_interval);
        // StartIdle rebuilds the team and monster and starts a new IdleQueue, so every round
        // begins fresh.
        StartIdle();
        yield return null;
    }

    /// <summary>
    ///根据时间计算经验
    /// </summary>
    /// <param name="second">秒</param>
    /// <returns></returns>
    int GetExpByTime(int second)
    {
        // Experience is ExpRate multiplied by seconds; the indexer throws if the current level has
        // no row.
        var csv_map = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        var mapData = csv_map[Idledata.Instance.level];
        return mapData.ExpRate * second;
    }

    IEnumerator BossFightQueue()
    {
        var level_data = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        // The first yield, which lets StartBattle finish writing HP before any logic runs.
        yield return new WaitForSeconds(1.5f);
        //队列执行
        int ii = 0;

        CleanLog();

        //自己来判断流程
        while (!IsBossBattleEnd() && ii < 15)
        {
            ii++;
            this.BossBattleLogic();
        }
        PrintLog();

        // Boss playback ignores BATTLE_PAUSE_FLAG.
        while (actionlog.Count > 0)
        {
            var item = actionlog.Pop();
            yield return new WaitForSeconds(item.pretime);
            item.action();
            yield return null;
        }
        yield return new WaitForSeconds(this.action_interval);

        //地图推进
        if (enemyDead)
        {
            //地图推进
            if (level_data.ContainsKey(Idledata.Instance.level + 1))
            {
                Idledata.Instance.level += 1;
            }
            Idledata.Instance.level_forward++;
            Win();
        }
        else
        { 
            // Confirming the defeat dialog returns to idle mode.
            main.Instance.mainDialog.view((res) => {
                StartIdle(); //重新启动战斗
            }, "失手了！\r\n调整阵容或提升等级后再挑战吧！", "知道了");
            map2d.GC.playSE(50);
            map2d.GC.playBGM(1);
        }//败北启动

        yield return null;
    }

    void CleanLog()
    {
        stringlog = "";
    }

    void PrintLog()
    {
        Debug.Log(stringlog);
    }

    /// <summary>
    /// The context menu lets the win sequence be run from the editor.
    /// </summary>
    [ContextMenu("强制过关")]
    void Win()
    {
        rewardPanel.ShowStart();
        SingletonBehaviour<IdleBattleRequest>.Instance.ResetBuffer();
        FindObjectOfType<IdleBattlePanel>().UpdateUI();
        // Replaces the battle with the single hero that ResetBattleField builds from the player's
        // current gear.
        ResetBattleField();
        map2d.BattleEnd(true);
        map2d.GC.playBGM(7, false);
        // Switches the music to track 1 after a 3.892 s delay.
        LeanTween.delayedCall(3.892f, () => { map2d.GC.playBGM(1); });

        //开始移动
        main.Instance.mainDialog.view((res) =>
        {
            // Moving is set only after the player confirms the dialog.
            this.state = EIdleState.Moving;
        }, TextHelper.GetConfigData(2), "知道了");
    }

    void BossBattleLogic()
    {
        // Log entries are applied in order: Owner names the attacker's side and DeIndex picks the
        // target on the other side.
        IdleFightLog.LogItem log = GetFightEffect();
        for (; log != null; log = GetFightEffect())
        {
            IdleChara attacker = GetCharaByLog(log.AtkIndex, log.Owner == IdleFightLog.EOwner.Player);
            IdleChara target = GetCharaByLog(log.DeIndex, log.Owner != IdleFightLog.EOwner.Player);
            attacker.Attack(target, log);

            // Stops as soon as one side is wiped out; any log entries left over are not used.
            if (this.IsBossBattleEnd()) { Debug.Log("战斗结束"); return; }

        }

        // Reached only when the log runs out while both sides still have someone alive.
        Debug.LogError("战斗时长超出服务器判断,应对照数据.");

    }

    IdleChara GetCharaByLog(IdleFightLog.EStandPosition index, bool isPlayer)
    {
        // Returns null for an empty hero slot and also for any position outside Front, Middle and
        // Back, which is logged.
        if (isPlayer == false)
        {
            switch (index)
            {
                case IdleFightLog.EStandPosition.Front:
                    return E1;
                case IdleFightLog.EStandPosition.Middle:
                    return E2;
                case IdleFightLog.EStandPosition.Back:
                    return E3;
            }
        }
        else
        {
            switch (index)
            {
                case IdleFightLog.EStandPosition.Front:
                    return P1;
                case IdleFightLog.EStandPosition.Middle:
                    return P2;
                case IdleFightLog.EStandPosition.Back:
                    return P3;
            }
        }

        Debug.LogError("获取行动角色出错 是否玩家=" + isPlayer);
        return null;
    }

    IdleFightLog.LogItem GetFightEffect()
    {
        // A null return is how BossBattleLogic knows the log is finished.
        if (listFightEffectLog.Count == 0)
        {
            return null;
        }
        IdleFightLog.LogItem logItem = listFightEffectLog[0];
        listFightEffectLog.RemoveAt(0);
        return logItem;
    }

    void ResetBattleField()
    {
        ClearBattle();

        // Level 0 is passed, sword and shield get +1, and body ids get BodyIDFix added, which
        // GenerateChara removes again.
        P1 = GenerateChara(IdleFightLog.EStandPosition.Front, true, 0, GM.MyData.nowBody + Idledata.BodyIDFix, GM.MyData.sword + 1, GM.MyData.shield + 1
            ,GM.MyData.avatarData.EquiptingBody,GM.MyData.avatarData.EquiptingShield, GM.MyData.avatarData.EquiptingSword);
    }

    bool IsBossBattleEnd()
    {
        // A side with no members counts as dead, so a battle with no enemies ends at once as a
        // win.
        mycharDead = true;
        enemyDead = true;

        foreach (var item in listMyChar)
            if (!item.Value.IsDead)
            {
                mycharDead = false;
                break;
            }
        foreach (var item in listEnemy)
            if (!item.Value.IsDead)
            {
                enemyDead = false;
                break;
            }
        if (mycharDead || enemyDead)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Follows level to lineup id, to the monster id from GetMonster, to the monster row.
    /// </summary>
    IdleMonsterData GetIdleMonster()
    {
        var csv_map = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        var csv_config = CsvDataCached.GetCsvFileDatas<IdleLevelLineupData>();
        var csv_monster = CsvDataCached.GetCsvFileDatas<IdleMonsterData>();

        if (!csv_map.ContainsKey(Idledata.Instance.level))
        {
            Debug.LogError("关卡编号不在数据库中");
            // For an unknown level a new, empty IdleMonsterData is returned, and MakeMonsterModel
            // still loads a model from its ModelID.
            return new IdleMonsterData();
        }

        var str_monster_id = csv_config[int.Parse(csv_map[Idledata.Instance.level].Lineup)].GetMonster();

        return csv_monster[int.Parse(str_monster_id)];
    }
}
