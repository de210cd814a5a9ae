/*
 * Lets the player drink a big or small stamina potion. Init must run first: it stores the success
 * callback and builds the two entries that ShowStart and UpdateInfo look up by agru. ShowStart
 * preselects a potion the player owns. UpdateList then rebuilds the buttons and refreshes the
 * title, the tip and the use-button colour for the selection. ClickUseItem checks stamina and
 * stock and sends the potion id to IdleBattleRequest. When the reply arrives, UsePotionCallback
 * uses lastItem to lower the matching local count.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IdleSupply : MonoBehaviour
{
    public GeneralListItem prefabItem;
    public GeneralListItem prefabNoitem;
    public Sprite imagePotionBig;
    public Sprite imagePotionSmall;
    public List<IdleSupplyItem> listData = new List<IdleSupplyItem>();

    [SerializeField]
    private gameController GC;
    public Text title;
    public Text tips;
    public messageView message;
    public CanvasGroup canvasGroup;
    public RectTransform nodeItem;
    public Image btnUse;
    /// <summary>
    /// Slots per row. With contentCount at 2, FillupList adds 6 - 2 = 4 empty slots.
    /// </summary>
    private int totalLineItem = 6;
    private int contentCount = 2;//药水道具的数量
    public Sprite imgBigPotion;
    public Sprite imgSmlPotion;
    private IdleSupplyItem nowSelectItem;
    /// <summary>
    /// The potion of the pending request: 1001, 1002, or -1. UsePotionCallback lowers only the
    /// matching count.
    /// </summary>
    int lastItem = -1;//缓存道具id

    private Action CallbackUpdate;
    public void Init(Action _CallbackUpdateAP)
    {
        CallbackUpdate = _CallbackUpdateAP;
        listData.Clear();
        // The agru values 1001 and 1002 are what the rest of the class matches on; id is only
        // logged.
        listData.Add(new IdleSupplyItem(1, imgBigPotion) { agru = "1001" });
        listData.Add(new IdleSupplyItem(2, imgSmlPotion) { agru = "1002" });
    }
    public void ShowStart()
    {
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        LeanTween.scale(transform.Find("waku").gameObject, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
        LeanTween.value(gameObject, 0, 1, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val) =>
        {
            canvasGroup.alpha = val;
        }).setOnComplete(ShowDone);
        //数量大于0时，自动选中药水
        if (GM.MyData.idledata.staminaPotionBig != 0)
        {
            nowSelectItem = listData.Find(item => item.agru == "1001");
        }
        else if (GM.MyData.idledata.staminaPotionSmall != 0)
        {
            nowSelectItem = listData.Find(item => item.agru == "1002");
        }
        // With neither potion in stock, the previous selection is kept, or UpdateList picks the
        // first entry if there is none.
        UpdateList();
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
    }
    public void UpdateList()
    {
        // Children are destroyed immediately, from the end, so the indices stay valid.
        // DetachChildren then clears anything left before the new rows are added.
        for (int i = nodeItem.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(nodeItem.GetChild(i).gameObject);
        }
        nodeItem.transform.DetachChildren();

        foreach (var item in listData)
        {
            GeneralListItem ui_obj = Instantiate(prefabItem, nodeItem);

            if (nowSelectItem == null)  //默认定位
            {
                nowSelectItem = item;
            }
            // argu_obj links the row to its entry so that UpdateItemsSelect can compare it with
            // nowSelectItem.
            ui_obj.argu_obj = item;
            // Clicking a row selects its entry. The highlight pass runs only when the row has a
            // background image.
            ui_obj.Callback = () =>
            {
                nowSelectItem = item;
                if (ui_obj.bgImage)
                {
                    UpdateItemsSelect();
                }
                UpdateUseButton();
                UpdateInfo();
            };
            if (ui_obj.icon)
            {
                ui_obj.icon.sprite = item.icon;
            }
        }
        FillupList();
        UpdateItemsSelect();
        UpdateUseButton();
        UpdateInfo();
    }
    /// <summary>
    /// 横版需要补全控件以保持UI正确
    /// </summary>
    void FillupList()
    {
        if (contentCount < totalLineItem)
        {
            int temp = totalLineItem - contentCount;
            for (int i = 0; i < temp; i++)
            {
                Instantiate(prefabNoitem, nodeItem.transform);
            }
        }
    }

    void UsePotionCallback(string str)
    {
        var myData = LitJson.JsonMapper.ToObject(str);
        Debug.Log(myData);
        // Success is judged only by the Msg field. Any other value shows the network-error message
        // and changes no count.
        if ((string)myData["Msg"] == "Sucess")
        {
            SingletonBehaviour<IdleBattleRequest>.Instance.ResetBuffer();//体力更新
            Debug.Log("药水使用成功");
            message.view("使用成功", true);
            // lastItem was set by AnalyzeItem just before the request was sent.
            if (lastItem == 1001)
            {
                GM.MyData.idledata.staminaPotionBig -= 1;
            }
            else if (lastItem == 1002)
            {
                GM.MyData.idledata.staminaPotionSmall -= 1;
            }
            // CallbackUpdate, stored by Init, lets the owner refresh stamina after a successful
            // use.
            CallbackUpdate.Invoke();
        }
        else
        {
            message.view("网络错误", true);
            Debug.Log("药水使用  failed");
        }
        UpdateInfo();
    }

    public int testExp = 390;
    public void ClickUseItem()
    {
        if (nowSelectItem == null)
        {
            return;
        }
        Debug.Log(nowSelectItem.id);
        AnalyzeItem(nowSelectItem);
        // These run right after sending, before the reply arrives. UsePotionCallback refreshes the
        // info again once it does.
        UpdateUseButton();
        UpdateInfo();
    }
    /// <summary>
    /// 刷新控件的显示样式
    /// </summary>
    void UpdateItemsSelect()
    {
        for (int i = 0; i < nodeItem.childCount; i++)
        {
            var ui_obj = nodeItem.GetChild(i).GetComponent<GeneralListItem>();
            if (ui_obj.bgImage != null)
            {
                // Rows are matched by reference, so only the row built for nowSelectItem turns
                // yellow.
                ui_obj.bgImage.color = nowSelectItem == ui_obj.argu_obj ? GM.COL_YELLOW : Color.white;
            }
        }
    }
    /// <summary>
    /// 使用按钮颜色
    /// </summary>
    void UpdateUseButton()
    {
        btnUse.color = nowSelectItem == null ? GM.COL_GRAY : GM.COL_BLUE;
    }
    void UpdateInfo()
    {
        if (nowSelectItem.agru == "1001")
        {
            title.text = "体力药水(大) x " + Idledata.Instance.staminaPotionBig;
            tips.text = "恢复所有体力";
        }
        else if (nowSelectItem.agru == "1002")
        {
            title.text = "体力药水(小) x " + Idledata.Instance.staminaPotionSmall;
            tips.text = "恢复10体力";
        }
    }
    void AnalyzeItem(IdleSupplyItem item)
    {
        // At 24 stamina or more, no potion is used and no request is sent.
        if (Idledata.Instance.ap >= 24)
        {
            message.view("体力还很充足哦~", true);
            return;
        }
        string id = "";
        bool isEnough = true;
        // Reset before each attempt and set again only for a known potion.
        lastItem = -1;
        if (item.agru == "1001")
        {
            if (Idledata.Instance.staminaPotionBig <= 0)
            {
                isEnough = false;
            }
            id = Idledata.Instance.idStaminaPotionBig;
            lastItem = 1001;
        }
        if (item.agru == "1002")
        {
            if (Idledata.Instance.staminaPotionSmall <= 0)
            {
                isEnough = false;
            }
            id = Idledata.Instance.idStaminaPotionSmall;
            lastItem = 1002;
        }

        if (!isEnough)
        {
            message.view("药水不足", true);
            return;
        }

        // An empty id stops the call before the request. This also happens for an entry that
        // matches neither potion.
        if (string.IsNullOrEmpty(id))
        {
            message.view("网络错误,请尝试刷新界面", false);
            return;
        }
        SingletonBehaviour<IdleBattleRequest>.Instance.GetAddPhysical(id, UsePotionCallback);
    }
}
/// <summary>
/// 补充品
/// </summary>
public class IdleSupplyItem
{
    public int id;
    public string agru;
    public Sprite icon;
    public IdleSupplyItem(int id, Sprite texture2D)
    {
        this.id = id;
        icon = texture2D;
    }
}
