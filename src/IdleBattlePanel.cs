/*
 * Drives the idle-battle screen. Init starts idle mode on IdleBattleRequest and wires the supply
 * panel and experience bar callbacks. Show and GetIdleState fetch the server's idle reward into
 * the shared Idledata singleton. UpdateUI then redraws the stage, stamina, rates and level from
 * that data and the cached CSV tables. Boss challenges go through ClickChallengeBoss, which blocks
 * repeat requests and hands the parsed settlement to IdleBattle. MoneyVFX relies on the playlist
 * panel stored by Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class IdleBattlePanel : MonoBehaviour
{
    public LevelUpPanel levelUpPanel;
    public Text teamLevel;
    public goldviewer gold;
    public Text levelName, goldPS, expPS;
    public ScheduleBar apBar, expBar;
    public IdleSupply supplyPanel;
    public TeamWindow teamWindow;
    public IdleBattle idlebattle;
    public map2dview map2d;

    playListPanel playlistPanel;


    public void Init(playListPanel playlist)
    {
        SingletonBehaviour<IdleBattleRequest>.Instance.StartIdle();
        playlistPanel = playlist;
        playlistPanel.my_goldview = gold;
        // After a supply completes, the idle state is fetched again so the UI reflects it.
        supplyPanel.Init(() => { GetIdleState(); });
        // Filling the experience bar raises the team level through OnLevelup.
        expBar.OnMax = OnLevelup;
    }


    public void Show()
    {

        GetIdleState();
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Returns false and shows a busy message while the battle is in the BossFight state, true
    /// otherwise; the click handlers use it as a gate.
    /// </summary>
    public bool IsBossFight
    {
        get
        {
            if (idlebattle.state == EIdleState.BossFight)
            {
                main.View("战斗进行中！");
                return false;
            }
            return true;
        }
    }

    public void ClickSupply()
    {
        Debug.Log("supply");
        supplyPanel.ShowStart();
    }

    public void ClickTeamManager()
    {
        if (!IsBossFight)
        {
            return;
        }
        Debug.Log("打开队伍编辑界面,不存在");
        teamWindow.ShowStart();
    }

    public void MoneyVFX(int value)
    {
        playlistPanel.getGoldText(value);
    }

    private void OnLevelup()
    {
        // Raises the level locally with no server call, then UpdateUI resizes the bar to the new
        // level's requirement.
        Idledata.Instance.team_lv += 1;
        teamLevel.text = Idledata.Instance.team_lv.ToString();
        levelUpPanel.Show();
        UpdateUI();
    }

    /// <summary>
    /// Set while a settlement request is in flight and cleared by either the success or the failure
    /// callback, so extra clicks are ignored until one returns.
    /// </summary>
    private bool _isRequestChallengeBoss;
    public void ClickChallengeBoss()
    {
        if (!IsBossFight)
        {
            return;
        }
        if (idlebattle.state == EIdleState.Moving || _isRequestChallengeBoss)
        {
            return;
        }
        _isRequestChallengeBoss = true;
        SingletonBehaviour<IdleBattleRequest>.Instance.GetSettlement(OnGetSettlement, () => { _isRequestChallengeBoss = false; });
    }

    private void OnGetSettlement(string str)
    {
        Debug.Log(str);
        _isRequestChallengeBoss = false;
        // A missing lineup or a login timeout only shows a message and never starts the battle.
        IdleFightLog.FightLogCommunication data = JsonMapper.ToObject<IdleFightLog.FightLogCommunication>(str);

        if (data.IsNoLineup)
        {
            main.View(TextHelper.GetConfigData(4));
            return;
        }
        if (data.IsLoginTimeout)
        {
            main.View("账号验证失败，请尝试重新登录。");
            return;
        }
        idlebattle.StartBattle(data);
    }

    [ContextMenu("获取进度")]
    public void GetIdleState()
    {
        // Kept so the callback can detect a level-up and a stage advance.
        int last_lv = Idledata.Instance.team_lv;
        int last_battle_lv = Idledata.Instance.level;
        Idledata.Instance.team_lv_changed = false;


        SingletonBehaviour<IdleBattleRequest>.Instance.GetIdleReward(delegate (string str)
        {
            Debug.Log(str);
            JsonData jsonData = JsonMapper.ToObject(str);

            bool isBuffer = false;
            // While the settlement protection timer is positive, the saved earlier response
            // replaces the fresh one and experience for the buffered time is added. Otherwise the
            // fresh response is saved and a new buffer period starts.
            if (SingletonBehaviour<IdleBattleRequest>.Instance.settlementProtecter > 0f)
            {
                jsonData = SingletonBehaviour<IdleBattleRequest>.Instance.settlementSave;
                isBuffer = true;
            }
            else
            {
                SingletonBehaviour<IdleBattleRequest>.Instance.settlementSave = jsonData;
            }
            if (!isBuffer)
            {
                SingletonBehaviour<IdleBattleRequest>.Instance.StartBuffer();
            }

            JsonData jsonData2 = jsonData["CharacterInfo"];
            Idledata.Instance.level = (int)jsonData2["gkindex"];
            Idledata.Instance.team_exp = (int)jsonData2["Exp"] + (isBuffer ? GetExpByBufferTime(SingletonBehaviour<IdleBattleRequest>.Instance.BufferedTime) : 0);
            // team_exp is a running total here, and GetLevelByExp turns it into a level plus
            // leftover.
            Idledata.Instance.team_lv = GetLevelByExp(Idledata.Instance.team_exp);
            Debug.Log("算得等级 :" + Idledata.Instance.team_lv);
            Idledata.Instance.ap = (int)jsonData2["Physical"];
            Idledata.Instance.team_lv_changed = last_lv < Idledata.Instance.team_lv;
            // Runs only when the stage index went up since the previous fetch.
            if (Idledata.Instance.level > last_battle_lv)
            {
                Idledata.ChargeMoveFlag(last_battle_lv - Idledata.Instance.level);
            }
            gameObject.SetActive(true);
            UpdateUI();
            map2d.show();
            map2d.moveCheck();
            idlebattle.StartIdle();
            idlebattle.ResetIdleTime();
        });
        // Runs alongside the reward request without waiting for it.
        SingletonBehaviour<IdleBattleRequest>.Instance.GetGamerBox(Idledata.Instance.InitGamerBox);
    }

    /// <summary>
    /// The current stage's ExpRate times the time; a rate of 5 over 30 gives 150.
    /// </summary>
    private int GetExpByBufferTime(int time)
    {
        Dictionary<int, IdleLevelData> dict = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        int baseExpSpeed = dict[Idledata.Instance.level].ExpRate;
        return baseExpSpeed * time;
    }

    /// <summary>
    /// Walks TeamLevelData from key 1, subtracting each level's requirement. The first row the
    /// remainder can't cover is the level. With rows of 100 and 200 and 250 exp, level 1 leaves
    /// 150, and 150 &lt; 200 returns level 2 with 150 stored as leftover. If rows 1 to Count-1 are
    /// all covered, it returns 180.
    /// </summary>
    private int GetLevelByExp(int exp)
    {
        Dictionary<int, TeamLevelData> dict = CsvDataCached.GetCsvFileDatas<TeamLevelData>();

        for (int i = 1; i < dict.Count; i++)
        {
            if (exp >= dict[i].Exp)
            {
                exp -= dict[i].Exp;
            }
            else
            {
                GM.MyData.idledata.team_exp = exp;
                return i;
            }
        }
        return 180;
    }


    public void UpdateUI()
    {
        Dictionary<int, IdleLevelData> dict1 = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        Dictionary<int, TeamLevelData> dict2 = CsvDataCached.GetCsvFileDatas<TeamLevelData>();
        if (!dict1.ContainsKey(Idledata.Instance.level))
        {
            Debug.LogError("未找到对应数据");
        }
        IdleLevelData levelData = dict1[Idledata.Instance.level];


        levelName.text = levelData.Name;
        apBar.SetMaxValue(Idledata.Instance.ap_max);
        apBar.SetValue(Idledata.Instance.ap);

        goldPS.text = levelData.MoneyRate.ToString();
        expPS.text = levelData.ExpRate.ToString();

        int lv = Idledata.Instance.team_lv;
        teamLevel.text = "Lv" + lv.ToString();
        // The bar's maximum is the current level's requirement, and its value is the leftover
        // experience.
        int maxexp = dict2[lv].Exp;
        expBar.SetMaxValue(maxexp);
        expBar.SetValue(Idledata.Instance.team_exp);
        if (Idledata.Instance.team_lv_changed)
        {
            // Cleared first so the panel shows once per detected level-up.
            Idledata.Instance.team_lv_changed = false;
            levelUpPanel.Show();
        }
    }
}
