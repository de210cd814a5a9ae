/*
 * Sends the idle battle requests to the backend. Each public method builds an endpoint URL from
 * URLPrefix and adds the player's RequestToken, as gamerid or, for a lineup save, as the GamerID
 * form field. It then starts the inherited GetRequest or PostRequest coroutine, which hands the
 * response to the caller's callback. Alongside runs a settlement buffer: StartBuffer sets a
 * countdown that Update lowers each frame, and while it is positive GetIdleReward answers from
 * settlementSave without a request. StartIdle is guarded by the startIdle flag in
 * GM.MyData.idledata, which its response sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///
/// 请求后台对Battle数据的操作。
/// 使用方式: 引用 IdleBattleRequest.静态实例.方法名 的方式调用、传参
///
/// params:callback 回调函数接受一个string 类型的参数，带回后台返回的数据
/// </summary>
public class IdleBattleRequest : RequestBase<IdleBattleRequest>
{
	/// <summary>
	/// Each URL is a getter, so URLPrefix is read anew on every request.
	/// </summary>
	public static string URL_OfflineFight
	{
		get { return URLPrefix + @"/SysApi/OfflineFight"; }
	}
	public static string URL_SaveLineUp
	{
		get { return URLPrefix + @"/SysApi/Savelineup"; }
	}
	public static string URL_AddPhysical
	{
		get { return URLPrefix + @"/SysApi/AddPhysical"; }
	}
	public static string URL_GetGamerBox
	{
		get { return URLPrefix + @"/SysApi/GetGamerBox"; }
	}
	public static string URL_GetSettlement
	{
		get { return URLPrefix + @"/SysApi/GetSettlement"; }
	}
	public static string URL_AutoFight
	{
		get { return URLPrefix + @"/SysApi/AutoFight"; }
	}

	/// <summary>
	/// Seconds left in the settlement buffer; a positive value means GetIdleReward serves the
	/// cached result. Update keeps lowering it past zero, which still counts as expired.
	/// </summary>
	public float settlementProtecter = 0;
	public float settlementProtectInterval = 300;
	public LitJson.JsonData settlementSave = default;
	public int BufferedTime
	{
		// Seconds since StartBuffer, truncated: with the interval at 300 and 120.5 left this gives
		// 179. After ResetBuffer it starts at 300 and keeps growing as the countdown goes
		// negative.
		get { return (int)(settlementProtectInterval - settlementProtecter); }
	}
	
	public void ResetBuffer()
	{
		settlementProtecter = 0;
	}
	public void StartBuffer()
	{
		settlementProtecter = settlementProtectInterval;
	}
	protected override void Update()
	{
		base.Update();
		settlementProtecter -= Time.deltaTime;
	}

	#region 发送请求
	/// <summary>
	/// 保存阵容的接口
	/// </summary>
	/// <param name="lineup">保存的阵容</param>
	/// <param name="Callback"></param>
	public void SaveLineup(Lineupattribute[] lineup, Action<string> Callback)
	{
		var url = URL_SaveLineUp;

		List<IMultipartFormSection> wwwForm = new List<IMultipartFormSection>();
		// The lineup goes as a JSON string in the multipart field lineup.
		wwwForm.Add(new MultipartFormDataSection("lineup", JsonMapper.ToJson(lineup)));
		wwwForm.Add(new MultipartFormDataSection("GamerID", RequestToken));
		Debug.Log("阵容json");
		Debug.Log(JsonMapper.ToJson(lineup));
		this.StartCoroutine(PostRequest(url, wwwForm, Callback));
	}
	/// <summary>
	/// 获取背包数据: 获取伙伴、装备的数据：信息
	/// </summary>
	/// <param name="Callback">.text为Json格式Data，见IdleBoxData类</param>
	public void GetGamerBox(Action<string> Callback)
	{
		var url = URL_GetGamerBox;
		url += "?gamerid=" + RequestToken;
		this.StartCoroutine(GetRequest(url, Callback));
	}

	/// <summary>
	/// 获取战斗结算数据
	/// </summary>
	/// <param name="callBack">返回 .text为Json格式Data，见IdleBoxData类</param>
	public void GetSettlement(Action<string> callBack, Action errorCallBack)
	{
		var url = URL_GetSettlement;
		url += "?gamerid=" + RequestToken;
		url += "&isboss=true";
		// Adapts the caller's string callback to the DownloadHandler overload, passing its text;
		// errorCallBack goes through unchanged.
		this.StartCoroutine(GetRequest(url, (DownloadHandler data) => { callBack(data.text); }, errorCallBack));
	}
	public void GetIdleReward(Action<string> Callback)
	{
		// Inside the buffer window the callback runs at once with settlementSave as JSON, before
		// this method returns, and no request is made.
		if (settlementProtecter > 0)
		{
			Callback(settlementSave.ToJson());
			return;
		}
		var url = URL_GetSettlement;
		url += "?gamerid=" + RequestToken;
		// Same endpoint as GetSettlement, differing only by isboss=false.
		url += "&isboss=false";
		this.StartCoroutine(GetRequest(url, Callback));
	}
	public void GetAutoFight()
	{
		var url = URL_AutoFight;
		url += "?gamerid=" + RequestToken;
		this.StartCoroutine(GetRequest(url, (string str) => { Debug.Log(str); }));
	}

	/// <summary>
	/// 增加体力: 回复一定体力
	/// </summary>
	/// <param name="potionID">药水ID</param>
	/// <param name="Callback">返回 .text为Json格式Data，见IdleBoxData类</param>
	public void GetAddPhysical(string potionID, Action<string> Callback)
	{
		var url = URL_AddPhysical;
		url += "?gamerid=" + RequestToken;
		url += "&productid=" + potionID;
		this.StartCoroutine(GetRequest(url, Callback));
	}
	/// <summary>
	/// 开始挂机！
	/// </summary>
	public void StartIdle()
	{
		// The flag is set only in the response callback, so a second call made while the first
		// request is pending still sends.
		if(GM.MyData.idledata.startIdle == true)
		{
			return;
		}

		var url = URL_OfflineFight;
		url += "?gamerid=" + RequestToken;
		this.StartCoroutine(GetRequest(url, (string str) => { Debug.Log(str); GM.MyData.idledata.startIdle = true; }));
	}
	#endregion

	#region 处理返回
	/// <summary>
	/// Runs its own GET with the connect UI shown; on a network or HTTP error it calls HandleError
	/// and skips the callback, and HideConnectUI runs on both paths.
	/// </summary>
	IEnumerator CorOfflineFight(Action<string> Callback)
	{
		var url = URL_OfflineFight;
		url += "?gamerid=" + RequestToken;
		Debug.Log(url);

		UnityWebRequest www = UnityWebRequest.Get(url);

		ShowConnectUI();
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			HandleError(www);
		}
		else
		{
			var res = www.downloadHandler.text;
			Debug.Log(res);
			if (Callback != null)
				Callback.Invoke(res);
		}

		HideConnectUI();
	}
	#endregion

	public void UpdateTeam()
	{
		this.StartCoroutine(CorUpdateTeam());
	}
	IEnumerator CorUpdateTeam()
	{
		yield return null;
	}
	#region 测试方法
	[ContextMenu("测试请求 开始离线战斗")]
	public void TestOfflineFight()
	{
		this.StartIdle();
	}
	[ContextMenu("测试背包数据")]
	public void TestGetGamerBox()
	{
		this.GetGamerBox((str) => { Debug.Log(str); });
	}
	[ContextMenu("测试请求BOSS战结果")]
	public void TestGetSettlement()
	{
		List<IdleFightLog.LogItem> list = new List<IdleFightLog.LogItem>();
		this.GetSettlement((str) =>
		{
			// Reads damage, IsCrit, IsBlock and IsDodge from each fightlog entry of the response
			// into a LogItem.
			foreach (LitJson.JsonData item in LitJson.JsonMapper.ToObject(str)["fightlog"])
			{
				IdleFightLog.LogItem temp = new IdleFightLog.LogItem();
				temp.damage = (int)item["damage"];
				temp.IsCrit = (bool)item["IsCrit"];
				temp.IsBlock = (bool)item["IsBlock"];
				temp.IsDodge = (bool)item["IsDodge"];
				list.Add(temp);
			}

			Debug.Log(str);
		}, null);
	}
	[ContextMenu("测试请求 挂机蝴蝶")]
	public void TestGetIdleReward()
	{
		this.GetIdleReward((str) => { Debug.Log(str); });
	}
	[ContextMenu("测试 增加体力")]
	public void TestAddPhysical()
	{
		// The productid comes from the 药水ID field set in the inspector.
		this.GetAddPhysical(药水ID, (str) => { Debug.Log(str); });
	}
	[ContextMenu("测试请求保存阵容")]
	public void TestSavelineup()
	{
		Lineupattribute[] lineup = new Lineupattribute[0];
		this.SaveLineup(lineup, (str) => { Debug.Log(str); });
	}
	public string 药水ID;
	#endregion
}
