/*
 * Receives callbacks from the Midas payment SDK and turns them into logs and app-level
 * notifications. A single instance, created on first access, implements the init, pay, info and
 * local-price callback interfaces. Pay results go out through the static PayCallback delegate.
 * Marketing info is parsed into MidasHelper's first and UTP lists before MidasHelper.OnGetMP
 * fires. A login expiry sets MidasHelper.isReauth and restarts MSDK login.
 */
using System;
using System.Collections.Generic;
using MSDKHelper;
using LitJson;
using MidasPay;
using UnityEngine;

//米大师回调
public class MidasHandler : MidasInitCallback, MidasPayCallback, MidasGetInfoCallback, MidasGetLocalPriceCallback {
    private static MidasHandler instance;
    public main mainCtrl;

    /// <summary>
    /// Created on first read and then reused, so every caller shares one handler and its delegates.
    /// </summary>
    public static MidasHandler Instance {
        get
        {
            if (instance == null)
                instance = new MidasHandler();
            return instance;
        }
    }

    public Action<string[]> OnGetLocalPrice;
    /// <summary>
    /// Static, so subscribers see results no matter which reference they reached the handler
    /// through; the bool is true only for resultCode 0.
    /// </summary>
    public static Action<bool, string> PayCallback;
    
    public void Init(main _main)
    {
        mainCtrl = _main;
    }
    
    public void OnMidasInitFinished(Dictionary<string, object> result) {
        // Builds one multi-line log entry with a "key - value" line for each result entry.
        var _s = "补货\r\n";
        foreach (var kvp in result)
        {
            _s += string.Format("{0} - {1}\r\n", kvp.Key, kvp.Value);
        }
        Debug.Log(_s);
    }
    
    public void OnMidasLoginExpired() {
        DebugTest.Log("登录失效,需要唤起重新登录.");
        Reauth();
    }

    public void Reauth() {
        // The flag is set before Login is called, so it already reads true while the login flow
        // runs.
        MidasHelper.isReauth = true;
        MSDKHandler.Login(MSDKHandler.platform);
    }
    
    public void OnMidasPayFinished(APMidasResponse result)
    {
        var resultCode = result.resultCode;
        switch (resultCode)
        {
            case 0:
                PayCallback?.Invoke(true, "充值成功");
                DebugTest.Log(string.Format("支付成功 {0}", result));
                break;
            default:
                // Any nonzero resultCode is a failure; an inner code of "0" gets the cancel
                // message, and any other inner code passes resultMsg on to the listener.
                if (result.resultInerCode == "0")
                {
                    PayCallback?.Invoke(false, "操作已取消");
                }
                else
                {
                    PayCallback?.Invoke(false, "支付失败:\r\n"+result.resultMsg);
                }
                Debug.Log("支付失败"+result.resultInerCode+"-"+result.resultMsg);
                break;
        }

    }
    
    public void GetInfoFinished(string type, int retCode, string json)
    {
        string str = type + retCode + json;
        Debug.LogError("营销活动信息");
        Debug.LogError(str);
        JsonData jsToken;
        // The "Msg" field carries a second JSON document as text, so it is parsed twice: first the
        // outer object, then Msg's string, to reach mp_info.
        jsToken = JsonMapper.ToObject(json);
        Debug.LogError("msg:"+(string)ExtenJsonData.Get(jsToken,"Msg",true));
        jsToken = JsonMapper.ToObject((string)ExtenJsonData.Get(jsToken, "Msg", true));
        if (jsToken.ContainsKey("mp_info"))
        {
            ReadMpInfo(jsToken,"first_mpinfo",MidasHelper.listFirstMp);
            ReadMpInfo(jsToken,"utp_mpinfo",MidasHelper.listUTPMp);
            MidasHelper.OnGetMP?.Invoke();
        }
        else
        {
            Debug.LogError("未获得mp_info");
        }
    }

    //解析MP数据
    private void ReadMpInfo(JsonData jsobj, string keyMpType,List<MidasMpInfoUnit> list)
    {
        // The list is cleared only when the key exists, so a missing key keeps the entries from
        // the previous call; each field must be a JSON string for its cast to succeed.
        if (jsobj["mp_info"].ContainsKey(keyMpType))
        {
            list.Clear();
            foreach (JsonData unit in jsobj["mp_info"][keyMpType])
            {
                Debug.LogError(string.Format("num:{0}-send_num:{1}-send_rate:{2}-send_type:{3}",unit["num"],unit["send_num"],unit["send_rate"],unit["send_type"]));
                list.Add(new MidasMpInfoUnit(){num = (string) unit["num"],send_num = (string)unit["send_num"],send_rate = (string)unit["send_rate"],send_type = (string)unit["send_type"]});
            }
        }
        else
        {
            Debug.LogError("未获得"+keyMpType);
        }
    }

    public void OnMidasGetProdcut(Dictionary<string, object> result)
    {
        var _s = "";
        var _valueList = new string[6];
        // Result entries are only joined into the log text.
        foreach (var kvp in result)
        {
            _s += kvp.Key + " - " + kvp.Value + "\r\n";
        }
        Debug.Log(_s);
        OnGetLocalPrice?.Invoke(_valueList);
    }
}
