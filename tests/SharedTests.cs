using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shared screen parts: the banned-word check of names and comments, the gold counter.
public class SharedTests
{
    [Fact]
    public void WordCheckRefusesAListedWordAndPassesACleanName()
    {
        // as makeWinUser.checkNameChange and makeWinDetail.checkAllInput use it
        Assert.False(new ngword("勇者傻逼").result);
        Assert.False(new ngword("Big S h I t").result);
        Assert.True(new ngword("冒险家A").result);
    }

    [Fact]
    public void GoldViewAndSaveDataAgreeAfterAPurchase()
    {
        FrameLoop.Reset();
        GM.MyData = new savedata();
        GameObject gold = new GameObject("gold");
        new GameObject("info").AddComponent<Text>().transform.SetParent(gold.transform);
        goldviewer view = gold.AddComponent<goldviewer>();
        view.setMyGold();
        Assert.Equal("000001000", gold.transform.Find("info").GetComponent<Text>().text);

        // shopPanel.buyParts pays a part this way
        view.reduceGold(350);

        Assert.Equal(650, GM.MyData.gold);
        Assert.Equal("000000650", gold.transform.Find("info").GetComponent<Text>().text);
    }
}
