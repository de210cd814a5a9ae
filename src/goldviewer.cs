using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gold counter on a screen: its child "info" shows GM.MyData's gold padded to 9 digits, and
/// every change goes into the save data before it is shown.
/// </summary>
public class goldviewer : MonoBehaviour {

    public void setMyGold() {
        transform.Find("info").GetComponent<Text>().text = GM.zeroText(GM.MyData.gold, 9);
    }

    public void addMyGold(int addg) {
        GM.MyData.getGold(addg);
        setMyGold();
    }

    public void reduceGold(int g) {
        GM.MyData.reduceGold(g);
        setMyGold();
    }
}
