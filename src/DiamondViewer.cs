/*
 * Shows the player's diamond balance in the "info" child Text and opens the top-up list on
 * request. The balance is either fetched through MSDKRequest or changed locally. The stored
 * balance lives in GM.MyData.avatarData.diamond; setMyDiamond redraws from it, while setDiamond
 * and setNewDiamond draw a given number without storing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiamondViewer : MonoBehaviour {
    public TopUpList topUpList;
    // 获取钻石余额
    public void GetBalance() {
        // Any failure while parsing the reply leaves the stored balance unchanged and shows the
        // raw reply to the player. This includes a missing "blance" key or a non-integer value.
        SingletonBehaviour<MSDKRequest>.Instance.GetBalance((string data) => {
            try {
                Debug.Log("余额数据：" + data);
                LitJson.JsonData jd = LitJson.JsonMapper.ToObject(data);
                GM.MyData.avatarData.diamond = int.Parse(jd["blance"].ToString());
                setMyDiamond();
            } catch (System.Exception) {
                main.View("未能获取到余额信息\r\n请稍后再试:\r\n" + data);
                Debug.Log("拉取余额错误:" + data);
            }
        });
    }

    // 反减钻石
    public void reduceDiamond(int g) {
        setMyDiamond();
    }

    public void setDiamond(int g) {
        transform.Find("info").GetComponent<Text>().text = GM.zeroText(g, 9);
    }

    public void setNewDiamond(int g) {
        transform.Find("info").GetComponent<Text>().text = GM.zeroText(g, 9);
    }

    public void setMyDiamond() {
        transform.Find("info").GetComponent<Text>().text = GM.zeroText(GM.MyData.avatarData.diamond, 9);
    }

    /// <summary>
    /// Zero or negative amounts are ignored. Otherwise the floating "+n" label is spawned before
    /// the stored balance grows and the display is redrawn.
    /// </summary>
    public void addMyDiamond(int addg) {
        if (addg > 0) {
            makeAddText(addg);
            GM.MyData.avatarData.diamond += addg;
            transform.Find("info").GetComponent<Text>().text = GM.zeroText(GM.MyData.avatarData.diamond, 9);
        }
    }

    public void ClickTopUp() {
        topUpList.ShowStart(this);
    }

    void makeAddText(int g) {
        // The label starts at (14, 56) inside this object and is tweened up to (14, 160) over 0.7
        // seconds. Its destroyAnime component is given a 0.6 second lifetime.
        GameObject thisNumber = Instantiate(Resources.Load("UIparts/goldadd") as GameObject, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        thisNumber.transform.SetParent(transform);
        thisNumber.transform.localScale = new Vector3(1, 1, 1);
        thisNumber.GetComponent<Text>().text = "+" + g.ToString();

        thisNumber.GetComponent<destroyAnime>().setLifeTime(0.6f);
        thisNumber.GetComponent<RectTransform>().anchoredPosition = new Vector2(14, 56);

        LeanTween.move(thisNumber.GetComponent<RectTransform>(), new Vector2(14, 160), 0.7f);
    }
}
