/*
 * Builds GET requests to the login and balance endpoints by appending the MSDK session values as
 * query parameters, and runs each request as a coroutine through the inherited GetRequest.
 */
using System;
using MSDKHelper;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
public class MSDKRequest : RequestBase<MSDKRequest>
{
    public InputField input;
    public static string URL_Login { get { return URLPrefix + "/Api/Login"; } }
    public static string URL_GetBalance { get { return URLPrefix + "/Api/Getbalancem"; } }
    public void Login(Action<string> Callback, Action OnError, string openid, string token, string pf, string pfkey)
    {
        string url = URL_Login;
        url += "?openid=" + openid;
        url += "&token=" + token;
        url += "&pf=" + pf;
        url += "&pfkey=" + pfkey;
        url += "&OpenKey=" + MSDKHandler.userOpenKey;
        url += "&os=" + MSDKHandler.userOS;
        // The channel id is the numeric value of the current login platform enum.
        url += "&channelid=" + (int)MSDKHandler.platform;
        url += "&version=" + Application.version;
        // The extra true argument is passed only on login, not on the balance request.
        StartCoroutine(GetRequest(url, Callback, OnError, true));
    }

    public void GetBalance(Action<string> Callback)
    {
        string gamerid = RequestToken;
        // All five values must be non-empty. Otherwise a warning is logged and Callback is never
        // called, so the caller gets no reply at all.
        if (string.IsNullOrEmpty(MSDKHandler.userOpenId) || string.IsNullOrEmpty(MSDKHandler.userOpenKey) || string.IsNullOrEmpty(MSDKHandler.userPF) || string.IsNullOrEmpty(MSDKHandler.userPF_KEY) || string.IsNullOrEmpty(gamerid))
        {
            Debug.LogWarning("获取余额时,未获得登录信息");
            return;
        }

        string ps = "openid=" + MSDKHandler.userOpenId + "&openkey=" + MSDKHandler.userOpenKey + "&pf=" + MSDKHandler.userPF + "&pfkey=" + MSDKHandler.userPF_KEY + "&gamerid=" + gamerid;
        string url = URL_GetBalance + "?" + ps;
        StartCoroutine(GetRequest(url, Callback));
    }
}
