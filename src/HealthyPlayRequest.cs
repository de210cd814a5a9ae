using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 健康游戏：文字和图片检查，游戏时间（开始、定时报告、结束）。
/// Asks the game's server; every reply is {"State":200,"Msg":""}, any other State refuses with Msg.
/// </summary>
public class HealthyPlayRequest : RequestBase<HealthyPlayRequest>
{
    public static string URL_CheckText => URLPrefix + "/SysApi/CheckText";
    public static string URL_CheckImage => URLPrefix + "/SysApi/CheckImage";
    public static string URL_StartPlay => $"{URLPrefix}/SysApi/StartPlay?gamerid={RequestToken}";
    public static string URL_KeepPlay => $"{URLPrefix}/SysApi/KeepPlay?gamerid={RequestToken}";
    public static string URL_EndPlay => $"{URLPrefix}/SysApi/EndPlay?gamerid={RequestToken}";

    public static ERestartProtectType State = ERestartProtectType.Normal;
    /// <summary>
    /// Runs when the player closes the time-out message; the editors set it to save and quit.
    /// </summary>
    public static messageView.dialogCallback OnQuitMessage;
    public static bool IsTp2Initialized;

    /// <summary>
    /// Seconds between play-time reports while playing.
    /// </summary>
    private float keepPlayInterval = 60;

    private Coroutine keepPlay;
    private string quitMsg = "";

    public void CheckText(ECheckText type, string text, Action<bool, string> callback)
    {
        List<IMultipartFormSection> list = new List<IMultipartFormSection>();
        list.Add(new MultipartFormDataSection("gamerid", RequestToken));
        list.Add(new MultipartFormDataSection("type", ((int)type).ToString()));
        list.Add(new MultipartFormDataSection("text", text));
        StartCoroutine(PostRequest(URL_CheckText, list, (data) => Answer(data, callback), () => callback(false, "网络错误"), false, false, true));
    }

    /// <summary>
    /// No image (no thumbnail yet) has nothing to check.
    /// </summary>
    public void CheckImage(byte[] image, Action<bool, string> callback)
    {
        if (image == null)
        {
            callback(true, "");
            return;
        }
        List<IMultipartFormSection> list = new List<IMultipartFormSection>();
        list.Add(new MultipartFormDataSection("gamerid", RequestToken));
        list.Add(new MultipartFormDataSection("image", apiController.base64encode(image)));
        StartCoroutine(PostRequest(URL_CheckImage, list, (data) => Answer(data, callback), () => callback(false, "网络错误"), false, false, true));
    }

    /// <summary>
    /// Asks whether the player may play now; once allowed, reports the play time every keepPlayInterval.
    /// </summary>
    public void StartPlay(Action<bool, string> callback)
    {
        StartCoroutine(GetRequest(URL_StartPlay, (string data) => Answer(data, (res, msg) =>
        {
            if (res)
            {
                EndKeepPlay();
                keepPlay = StartCoroutine(CorKeepPlay());
            }
            callback(res, msg);
        }), () => callback(false, "登录失败:\r\n服务器通讯发生故障"), false, false));
    }

    public void EndPlay()
    {
        EndKeepPlay();
        StartCoroutine(GetRequest(URL_EndPlay, (string data) => { Debug.Log(data); }, null, false, false));
    }

    /// <summary>
    /// Ends the protection (the dungeon or the editing is over). Quits to the login screen when the
    /// play time is over (State WaitingQuit) or when forced, running beforeQuit first.
    /// </summary>
    public void CheckQuitGame(Action beforeQuit, bool force)
    {
        bool quit = force || State == ERestartProtectType.WaitingQuit;
        State = ERestartProtectType.Normal;
        OnQuitMessage = null;
        if (!quit) return;
        beforeQuit?.Invoke();
        main.Instance.HandleLoginFailed(true, quitMsg);
    }

    private IEnumerator CorKeepPlay()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(keepPlayInterval);
            yield return GetRequest(URL_KeepPlay, (string data) => Answer(data, (res, msg) =>
            {
                if (!res) OnPlayTimeOut(msg);
            }), null, false, false);
        }
    }

    private void EndKeepPlay()
    {
        if (keepPlay != null) StopCoroutine(keepPlay);
        keepPlay = null;
    }

    /// <summary>
    /// Quits at once, unless the player is editing or in a dungeon: then the message is shown and
    /// the quit waits for OnQuitMessage or the end of the dungeon.
    /// </summary>
    private void OnPlayTimeOut(string msg)
    {
        EndKeepPlay();
        quitMsg = msg;
        if (State == ERestartProtectType.Normal)
        {
            CheckQuitGame(null, true);
            return;
        }
        State = ERestartProtectType.WaitingQuit;
        main.View(msg, OnQuitMessage);
    }

    private static void Answer(string data, Action<bool, string> callback)
    {
        var (state, msg) = JsonHelper.Quick(data);
        callback(state == 200, msg);
    }
}
