/*
 * Debug component whose context-menu commands call test endpoints to add a product, set the team
 * level or jump to a stage. Each call is a GET with the current token as gamerid, no connecting
 * overlay and a logged reply. Other commands work locally: they clear PlayerPrefs, reset unlocked
 * bodies and parts, swap the font on every loaded Text, fill sample top-up bonus tiers, open the
 * idle reward panel, or reset the save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestRequest : RequestBase<TestRequest>
{
    #region URLs
    /// <summary>
    /// Built from URLPrefix directly, so these URLs follow any change to that prefix.
    /// </summary>
    public static string URL_AddProduct
    {
        get
        {
            return URLPrefix + "/TestApi/AddProductToGamerBox";
        }
    }
    public static string URL_EditLevel
    {
        get
        {
            return URLPrefix + "/TestApi/EditGamerLevel";
        }
    }
    public static string URL_GotoGK
    {
        get
        {
            return URLPrefix + "/TestApi/GotoGK";
        }
    }
    #endregion

    public int idleLevel;
    public IdleRewardPanel idleRewardPanel;


	public int 队伍等级;
	public int 关卡等级;
	public string 装扮ID;

	public string token;
	public bool overrideToken=true ;
	public bool skipLogicServer;
	public bool skipCloudSave;
	public bool skipPurchase;
	public bool skipUploadSavedata;
	public bool skipDownloadSavedata;
    public bool testFlag;

	public Font sourceFont;

	public apiController api;

    //---增删操作


    public void AddProduct(string productID,Action<string> Callback)
    {
        var url = URL_AddProduct;
        // Under Steam RequestToken can be empty, and then gamerid is sent empty.
        url += "?gamerid=" + RequestToken;
        url += "&ProductID=" + productID;

        // false hides the connecting overlay; OnError is null, so a failure only shows the error
        // message.
        StartCoroutine(GetRequest(url,Callback, null, false));
    }

    public void EditLevel(int teamLevel,Action<string> Callback)
    {
        var url = URL_EditLevel;
        url += "?gamerid=" + RequestToken;
        url += "&level=" + teamLevel ;

        StartCoroutine(GetRequest(url, Callback, null, false));
    }

    public void GotoGK(int level, Action<string> Callback){

        var url = URL_GotoGK;
        url += "?gamerid=" + RequestToken;
        url += "&gkindex=" + level;

        StartCoroutine(GetRequest(url, Callback, null, false));

    }

    //---不属于服务器的功能

    [ContextMenu("添加装扮")]
    public void TestAddProduct(){
		AddProduct(装扮ID,(str)=>{ Debug.Log(str); });
    }

    [ContextMenu("奖励测试")]
    public void TestIdleReward()
    {
        // The level is set before the panel starts so the reward uses it.
        Idledata.Instance.level = idleLevel;
        idleRewardPanel.idleBattle.gameObject.SetActive(true);
        idleRewardPanel.ShowStart();
    }

    [ContextMenu("调整等级")]
    public void TestEditLevel(){
		EditLevel(队伍等级, (str)=>{ Debug.Log(str); });
    }

    [ContextMenu("跳关")]
    public void TestGotoGK()
    {
        GotoGK(关卡等级, (str) => { Debug.Log(str); });
    }

    [ContextMenu("清理存档")]
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }
    [ContextMenu("清理已解锁内容")]
    public void ClearUnlock()
    {
        GM.MyData.myBody = new List<int>();
        GM.MyData.myParts = new List<int>();
        GM.MyData.partsPack = false;
        GM.MyData.unlimited = false;

        // After the reset, bodies 0, 1 and 2 are added back as the starting set.
        GM.MyData.myBody.Add(0);
        GM.MyData.myBody.Add(1);
        GM.MyData.myBody.Add(2);
    }

    [ContextMenu("替换字体")]
    public void ReplaceFont()
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets, not only objects in the
        // scene.
        var allTexts = Resources.FindObjectsOfTypeAll<Text>();
		foreach(var t in allTexts)
			t.font = this.sourceFont;
    }

    [ContextMenu("充值满赠")]
    public void SetMPTest()
    {
        // The list is cleared first so the four sample tiers replace any existing ones before
        // OnGetMP reads them.
        MidasHelper.listUTPMp.Clear();
        MidasHelper.listUTPMp.Add(new MidasMpInfoUnit { num = "3000", send_num = "1000" });
        MidasHelper.listUTPMp.Add(new MidasMpInfoUnit { num = "9800", send_num = "4000" });
        MidasHelper.listUTPMp.Add(new MidasMpInfoUnit { num = "19800", send_num = "9000" });
        MidasHelper.listUTPMp.Add(new MidasMpInfoUnit { num = "32800", send_num = "18000" });

        MidasHelper.OnGetMP();
	}

	[ContextMenu("重置用户信息(切换中日服务器地址时需要)")]
	public void ResetUserInfo()
	{
        // Replaces all save data before asking api to set the user id again.
        GM.MyData = new savedata();
        api.setUserId();
    }
}
