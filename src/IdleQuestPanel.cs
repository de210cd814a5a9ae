/*
 * Shows the player's quests in two tabs and lets them claim rewards. UpdateData asks
 * IdleQuestRequest for the server's progress list. translateData pairs each entry with its quest
 * row from the cached CSV table and stores the pairs in listItem. UpdateUI then builds one
 * IdleQuestItem per quest of the current tab and recolours the tab buttons. Claim-all sends the
 * ids of the unclaimed, completed quests of that tab; on a 200 reply it marks them taken, grants
 * each reward through AnalyzeReward and rebuilds the list. now_type is shared by the list filter,
 * the claim filter and the tab colours.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using System;


public class IdleQuestPanel : BaseUIPanel
{
    public List<IdleQuestData> listItem = new List<IdleQuestData>();
    public RectTransform nodeList;
    public RectTransform nodeReward;
    public Image imgMainQuestBtn;
    public Image imgDailyQuestBtn;
    public Text txtMainQuestBtn;
    public Text txtDailyQuestBtn;
    public Text txtGetAllRewardBtn;
    public Button btnReceiveAll;
    public goldviewer gold;
    public DiamondViewer diamond;
    public playListPanel playlistPanel;
    public IdleQuestItem prefabQuestItem;
    public GeneralListItem prefabRewardItem;
    public Sprite imgGold;
    public Sprite imgDiamond;
    public Sprite imgPotionBig;
    public Sprite imgPotionSmall;
    /// <summary>
    /// Current tab. 0 shows quests whose CSV Type is 1, and 1 shows Type 2, because both filters
    /// compare Type with now_type + 1. It starts at 1, so the second tab is shown first.
    /// </summary>
    private int now_type = 1;

    public gameController gc;
    private void OnEnable()
    {
        txtMainQuestBtn.text = "主线";
        txtDailyQuestBtn.text = "日常";
        txtGetAllRewardBtn.text = "全部领取";
    }
    /// <summary>
    /// 从服务器获取数据，完成后刷新UI
    /// </summary>
    public void UpdateData(System.Action callback, bool showConnect = false)
    {
        // listItem is rebuilt from the reply before callback runs, so a caller can call UpdateUI
        // inside callback and see the fresh data.
        SingletonBehaviour<IdleQuestRequest>.Instance.GetQuestList((result) =>
        {
            translateData(result);
            callback?.Invoke();
        }, showConnect);
    }

    public void UpdateUI()//按钮显示UpdateButtonText
    {
        UpdateList();
        UpdateButtonText();
    }
    /// <summary>
    /// 更新任务列表
    /// </summary>
    public void UpdateList()
    {
        CleanChildren(nodeList);
        // Flips for each shown item, so every second row is tinted white while the first keeps the
        // prefab colour, giving alternating rows.
        bool isNormalItem = true;
        bool isAnyoneCanReceive = false;
        foreach (var item in listItem)
        {
            if (now_type + 1 != (int)item.csvdata.Type)//limit by type
                continue;

            IdleQuestItem ui_obj = Instantiate(prefabQuestItem, nodeList);
            // The claim callback grants only this quest's reward locally. The image callback opens
            // the equipment list on playlistPanel.
            ui_obj.Init(item, (quest) =>//领取奖励后的回调
            {
                AnalyzeReward(quest);
            }, () =>  //点击图片回调
            {
                playlistPanel.clickEquip();
            });

            if (!isNormalItem)
            {
                ui_obj.GetComponent<Image>().color = Color.white;
            }
            isNormalItem = !isNormalItem;
            // Read after Init, so it reflects whether Init left the item's receive button visible;
            // one visible button is enough to enable claim-all.
            isAnyoneCanReceive |= ui_obj.btnReceive.gameObject.activeSelf;
        }
        UpdateReceiveBtn(isAnyoneCanReceive);
    }

    /// <summary>
    /// Applies one quest reward locally. RewardArgument is a gold or diamond amount, or an equip id
    /// to unlock. StaminaPotion rewards change nothing here, and unknown types are only logged.
    /// </summary>
    private void AnalyzeReward(QuestCsvData data)
    {
        switch (data.RewardType)//奖励类型
        {
            case EIdleQuestRewardType.Money:
                gold.addMyGold(data.RewardArgument);
                break;
            case EIdleQuestRewardType.Diamond:
                diamond.addMyDiamond(data.RewardArgument);
                break;
            case EIdleQuestRewardType.Equip:
                TraditionalEquip.Unlock(data.RewardArgument);
                break;
            case EIdleQuestRewardType.StaminaPotion:
                break;
            default:
                Debug.LogError($"任务奖励类型错误 Id:{data.RewardType}");
                break;
        }
    }
    private void UpdateReceiveBtn(bool isAnyoneCanReceive)
    {
        btnReceiveAll.interactable = isAnyoneCanReceive;
    }
    /// <summary>
    /// 转化数据到本地列表
    /// </summary>
    /// <param name="arr"></param>
    public void translateData(IdleQuestData[] arr)
    {
        // Runs first on every refresh, even when arr is empty.
        TraditionalEquip.Init(gc);
        var csvdata = CsvDataCached.GetCsvFileDatas<QuestCsvData>();
        Debug.Log("开始读取CSV文件对象");

        // The result follows CSV order, not server order. CSV quests with no server entry are
        // dropped, and server entries with no CSV row are ignored.
        listItem.Clear();
        bool isGetOldData = false;
        foreach (QuestCsvData data in csvdata.Values)
        {
            isGetOldData = false;
            foreach (IdleQuestData item in arr)//找CSVid相同的旧服务器数据
            {
                if (item.OldID == data.ID)
                {
                    isGetOldData = true;
                    break;
                }
            }
            if (!isGetOldData)
            {
                Debug.Log($"未获得对应进度，任务ID:{data.ID}");
                continue;
            }
            // If several server entries share an OldID, First picks the earliest one.
            IdleQuestData OneData = arr.First(element => data.ID == element.OldID);//筛选
            OneData.csvdata = data;
            // Each kept entry gets its CSV row and the reward sprites before it is listed.
            OneData.Init(imgGold, imgDiamond, imgPotionBig, imgPotionSmall);
            listItem.Add(OneData);
        }
    }
    public void ClickQuestType(int index)//分页按钮
    {
        // Clicking the tab that is already active does nothing, not even the switch sound.
        if (now_type == index)
        {
            return;
        }
        AudioHelper.Switch();
        now_type = index;
        UpdateList();
        UpdateButtonText();
    }
    public void ClickGetAllReward()//领取多级奖励
    {
        List<IdleQuestData> sendingList = new List<IdleQuestData>();
        List<int> sendId = new List<int>();
        foreach (var item in listItem)
        {
            // Only unclaimed, completed quests of the visible tab are sent. For example, on tab 1
            // a completed Type 2 quest is sent and a completed Type 1 quest is not.
            if (!item.IsTakeReward && item.IsComplelte() && (int)item.csvdata.Type == now_type + 1)
            {
                sendingList.Add(item);
                sendId.Add(item.OldID);
            }
        }
        // When nothing is eligible, the player is told so and no request is sent.
        if (sendId.Count <= 0)
        {
            main.View("您暂时没有可领取的奖励！");
            return;
        }
        SingletonBehaviour<IdleQuestRequest>.Instance.GetQuestReward(str =>
        {
            Debug.Log(str);
            // JsonHelper.Quick yields the status code and the message as a pair.
            var rewardStr = JsonHelper.Quick(str);
            int code = rewardStr.Item1;
            string msg = rewardStr.Item2;
            if (code == 200)
            {
                // Rewards are granted only for the ids that were sent, and only after the server
                // accepts them.
                foreach (var item in sendingList)
                {
                    item.IsTakeReward = true;
                    AnalyzeReward(item.csvdata);
                }
                // An empty dialog.cacheIcon gives a short success note. Otherwise a dialog offers
                // to close the reward view and open the equipment list.
                if (dialog.cacheIcon.Count == 0)
                {
                    main.View("领取成功");
                }
                else
                {
                    main.Dialog((res) =>
                    {
                        if (res)
                        {
                            HideReward();
                            playlistPanel.clickEquip();
                        }
                    }, "领取成功", "前往装备", "好");
                }
            }
            else
            {
                Debug.LogWarning($"任务奖励领取失败 ID:{string.Join(",", sendId)}");
                main.View("发生错误：\r\n" + msg);
            }
            // Runs on both success and failure, so the claim-all button follows the new
            // IsTakeReward flags.
            UpdateList();
        }, sendId.ToArray());
    }
    /// <summary>
    /// 领取奖励界面
    /// </summary>
    public void HideReward()
    {
        // Hides the parent of nodeReward, which takes the whole reward view away.
        nodeReward.parent.gameObject.SetActive(false);
    }
    /// <summary>
    /// 分页按钮图片
    /// </summary>
    public void UpdateButtonText()
    {
        // The active tab gets GM.CARDCOLOR[1] and the other tab gets black.
        imgMainQuestBtn.color = now_type == 0 ? GM.CARDCOLOR[1] : Color.black;
        imgDailyQuestBtn.color = now_type == 1 ? GM.CARDCOLOR[1] : Color.black;
    }
}
