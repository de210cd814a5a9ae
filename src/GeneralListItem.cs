/*
 * A list cell with a background image and an icon; Click runs Callback only when one is set, and
 * argu_obj and argu_int carry caller data, with argu_int starting at -1.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// 合成菜单、背包、商城等界面列表内，所使用的通用列表元件。
/// </summary>
public class GeneralListItem : MonoBehaviour
{
    public Image bgImage;

    public Image icon;

    public Action Callback;

    public object argu_obj;

    public int argu_int = -1;

    public void Click()
    {
        if (Callback != null)
            Callback();
    }
}
