/*
 * Plays the credits. showStart resets the scrolling text and hides the thanks message and the
 * reward button, and showDone starts the music and a 35-second linear tween of the text upward.
 * When the tween ends, endMove shows the thanks text and, while flag 1 is unset, a button that
 * grants 1000 gold. hideStart cancels the tween so endMove cannot fire after closing, and hideDone
 * restores the menu music and the previous input scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class staffroll : _UIbase
{
    /// <summary>
    /// Id of the scroll tween, which hideStart uses to cancel it.
    /// </summary>
    int leanid;
    public bool staffnow;
    public void showStart()
    {
        sceneID = 18;
        show();
        mainController.IC.moveScene(-1);
        transform.Find("thanks").gameObject.SetActive(false);
        transform.Find("btn").gameObject.SetActive(false);
        transform.Find("thanks").GetComponent<Text>().text = GM.message[609];
        transform.Find("btn/tx").GetComponent<Text>().text = GM.message[610];
        transform.Find("Mask/Text").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120);
        mainController.topPanel.topChildPanelActive = true;
    }
    public override void showDone()//show()完成后执行代码
    {
        mainController.GC.playBGM(9, true);
        mainController.IC.moveScene(18);
        // The text moves from y -120 to 6300 over 35 seconds at constant speed.
        leanid = LeanTween.move(transform.Find("Mask/Text").GetComponent<RectTransform>(), new Vector2(0, 6300), 35f).setEase(LeanTweenType.linear).setOnComplete(endMove).id;
    }
    public override void hideStart()//hide()最开始执行的代码
    {
        mainController.IC.moveScene(-1);
        LeanTween.cancel(leanid);
        hide();
        mainController.topPanel.show();
    }
    public override void hideDone()//hide()完成后执行代码
    {
        transform.Find("Mask/Text").GetComponent<Text>().text = "";
        mainController.GC.playBGM(2, true);
        System.GC.Collect();
        mainController.IC.moveLastScene();
        mainController.topPanel.topChildPanelActive = false;
    }
    public override void childShowEnd()//子panelShow()最后执行的代码
    {

    }
    public override void childHideStart()//子panelHide()最开始执行的代码
    {

    }
    public override void childHideEnd()//子panelHide()最后执行的代码
    {

    }
    void endMove()
    {
        transform.Find("thanks").gameObject.SetActive(true);
        if (!GM.MyData.checkFlag(1))
        {
            transform.Find("btn").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 获得金额
    /// </summary>
    public void clickGetGold()
    {
        transform.parent.Find("topPanel/gold").GetComponent<goldviewer>().addMyGold(1000);
        // Setting flag 1 stops endMove from offering the button again.
        GM.MyData.setFlag(1);
        GC.playSE(2);
        transform.Find("btn").gameObject.SetActive(false);
    }
}
