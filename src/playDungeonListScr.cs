/*
 * Scroll view that, when a drag ends with its GridGroup pulled below -180, asks the parent
 * playDungeonList to reload from the top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic; // 追加

public class playDungeonListScr:ScrollRect
{
    public override void OnDrag(PointerEventData eventData)
    {
    base.OnDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        //	3行目用
        if(transform.Find("GridGroup").GetComponent<RectTransform>().anchoredPosition.y<-180){
            transform.parent.GetComponent<playDungeonList>().reloadTopSwipe();
            DungeonListHelper.ResetCardsBuffer();
        }
    base.OnEndDrag(eventData);
    }

}
