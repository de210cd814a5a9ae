/*
 * Shows one quest row. Init stores the data and callbacks and writes the progress text. Setup
 * shows the progress while the quest is incomplete and the receive button once it is complete,
 * disabled and relabeled after the reward is taken. Receive requests the reward by OldID; on State
 * 200 it marks the reward taken, reports to ReceiveCallback and runs Setup again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

public class IdleQuestItem : MonoBehaviour
{
	public IdleQuestData data;
    public Text title;
    public Text content;
    public Image icon;
    public Button btnReceive;
    public Text txtSchedule;
    public Text btnText;
    System.Action openEquipWindow;
    Action<QuestCsvData> ReceiveCallback;
    public void Init(IdleQuestData _data, Action<QuestCsvData> onReceive, System.Action _openEquipPanel)
    {
        data = _data;
        ReceiveCallback = onReceive;
        // Progress reads FinishCount/Argument, for example 3/5.
        txtSchedule.text = _data.FinishCount+"/"+data.csvdata.Argument;
        openEquipWindow = _openEquipPanel;
        Setup();
    }

    void Setup()
    {
        txtSchedule.gameObject.SetActive(!IsComplelte());
        btnReceive.gameObject.SetActive(IsComplelte());
        btnReceive.interactable = !data.IsTakeReward;
        btnReceive.GetComponentInChildren<Text>(true).text = data.IsTakeReward ? "已领取" : "领取";
        // Without an image the icon keeps its existing sprite and visibility.
        if (data.image!=null)
        {
            icon.sprite = data.image;
            icon.gameObject.SetActive(true);
        } 
        title.text = data.csvdata.Description;
        switch (data.csvdata.RewardType)
        {
            case EIdleQuestRewardType.Equip:
                content.text = TraditionalEquip.GetName(data.csvdata.RewardArgument);
                break;
            case EIdleQuestRewardType.StaminaPotion:
                if (data.csvdata.RewardArgument == 1001)
                    content.text = "体力";
                else
                    content.text = "体力";
                break;
            default:
                content.text = data.csvdata.RewardArgument.ToString();
                break;
        }
        gameObject.SetActive(true);

    }
    public void Receive()
    {
        // Once the reward is taken, a call does nothing.
        if (!data.IsTakeReward)
        {
            AudioHelper.Click();
            SingletonBehaviour<IdleQuestRequest>.Instance.GetQuestReward((str) =>
            {
                Debug.Log(str);
                var json = JsonMapper.ToObject(str);
                if ((int)ExtenJsonData.Get(json, "State", true) == 200)
                {
                    data.IsTakeReward = true;
                    ReceiveCallback(data.csvdata);
                    Setup();
                }
                // With dialog.cacheIcon empty a plain message reports success or the server's Msg;
                // otherwise a dialog offers to open the equipment panel through openEquipWindow,
                // which may be null.
                if (dialog.cacheIcon.Count == 0)
                {
                    main.View(data.IsTakeReward ? "领取成功" : "发生错误:\r\n" + (string)ExtenJsonData.Get(json, "Msg", true));
                }
                else
                {
                    main.Dialog((bool res) =>
                    {
                        if (res)
                        {
                            openEquipWindow?.Invoke();
                        }
                    }, "领取成功", "前往装备", "好");
                }
            }, new int[] { data.OldID });

        }
      
    }
    bool IsComplelte()
    {
        return data.IsComplelte();
    }
}
