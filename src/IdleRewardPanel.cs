/*
 * Runs the popup that lists the rewards of the current idle level. ShowStart resets the popup,
 * collects rewards from the IdleLevelData row keyed by Idledata.Instance.level, and fades and
 * scales it in. If no row has anything to show, the panel hides itself at once. ClickOK applies
 * each reward's OnShow and then hides, and hiding clears TraditionalEquip's data.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IdleRewardPanel : MonoBehaviour
{
    [SerializeField]
    private gameController GC;
    [SerializeField]
    private playListPanel _playListPanel;

    public IdleBattlePanel idleBattle;
    public CanvasGroup canvasGroup;
    public GameObject prefabItem;
    public RectTransform nodeItem;
    public RectTransform panelLevel;
    public int testExp = 390;
    public Text money;
    public Text level_origin;
    public Text level_now;
    List<IdleRewardData> list_reward = new List<IdleRewardData>();
    void Start()
    {

    }
    public void ClickOK()
    {
        foreach (var item in list_reward)
        {
            item.OnShow?.Invoke();
        }
        HideStart();
    }
    public void ShowStart()
    {
        canvasGroup.alpha = 0;
        // The level panel stays closed unless an Exp reward's OnShow opens it.
        panelLevel.gameObject.SetActive(false);//关闭升级面板
        gameObject.SetActive(true);
        // Runs before the tweens and can deactivate the panel again when nothing is shown.
        GetReward();//判断奖励类型
        // Both tweens ignore time scale, so they play even while the game is paused.
        LeanTween.scale(transform.Find("waku").gameObject, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
        LeanTween.value(gameObject, 0, 1, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            canvasGroup.alpha = val;
        }).setOnComplete(ShowDone);
    }
    void ShowDone()
    {
    }

    public void HideStart()
    {
        gameObject.SetActive(false);
        HideDone();
    }
    public void HideDone()
    {
        TraditionalEquip.Clear();//只存放遗物数据，退出界面时清空
    }
    /// <summary>
    /// 得到战利品
    /// </summary>
    void GetReward()
    {
        list_reward.Clear();
        var currentdata = CsvDataCached.GetCsvFileDatas<IdleLevelData>()[Idledata.Instance.level];

        if (currentdata.Diamond > 0)
        {
            // The level's Diamond amount is listed as a Money reward, so a level with no diamonds
            // gives an empty list.
            list_reward.Add(new IdleRewardData(EIdleRewardType.Money, currentdata.Diamond, this));
        }
        UpdateRewardItem();
    }
    private int Count(EIdleRewardType type)
    {
        int count = 0;
        foreach (var item in list_reward)
        {
            if (item.type == type)
            {
                count += item.value;
            }
        }
        return count;
    }
    /// <summary>
    /// 更新奖励物品UI
    /// </summary>
    void UpdateRewardItem()
    {
        // Destroy takes effect at the end of the frame, so childCount stays fixed and the forward
        // loop reaches every old row.
        for (int i = 0; i < nodeItem.transform.childCount; i++)
        {
            Destroy(nodeItem.transform.GetChild(i).gameObject);
        }
        bool IsNeedHide = true;

        foreach (var item in list_reward)
        {
            var reward = Instantiate(prefabItem, nodeItem).GetComponent<IdleReward>();
            reward.data = item;
            reward.UpdateContent(out bool isDisablePanel);
            if (!isDisablePanel)
            {
                IsNeedHide = false;
            }
        }
        // True when the list is empty or every row is money of zero or less.
        if (IsNeedHide)
        {
            HideStart();
        }
    }
}
