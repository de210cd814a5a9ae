/*
 * Wraps the game server's quest and maze endpoints as coroutine calls. Each URL is built from
 * URLPrefix with the player's RequestToken as gamerid. Each method appends its own query
 * parameters and passes the URL to GetRequest together with a success callback. The quest-list
 * reply is mapped to IdleQuestData with LitJson, the reward reply is passed on as a raw string,
 * and the maze calls only log their reply before calling back. The context-menu methods send test
 * requests from the editor.
 */
using UnityEngine;
using System;

public class IdleQuestRequest : RequestBase<IdleQuestRequest>
{
    /// <summary>
    /// Quest id sent by the TestOver context-menu call.
    /// </summary>
    [SerializeField]
    private int questID = 1001;
    /// <summary>
    /// These are getter properties, so each read rebuilds the URL from the current prefix and
    /// token.
    /// </summary>
    public static string URL_QuesttList => $"{URLPrefix}/SysApi/GetGamerMissions?gamerid={RequestToken}";
    public static string URL_GetQuest => $"{URLPrefix}/SysApi/ReceiveMission?gamerid={RequestToken}";
    public static string URL_CompleteDungeon => $"{URLPrefix}/SysApi/MazeComplete?gamerid={RequestToken}";
    public static string URL_UploadDungeon => $"{URLPrefix}/SysApi/UploadMaze?gamerid={RequestToken}";
    public static string URL_EnterDungeon => $"{URLPrefix}/SysApi/PlayMaze?gamerid={RequestToken}";
    public static string URL_LikeDungeon => $"{URLPrefix}/SysApi/LikeMaze?gamerid={RequestToken}";
    public static string URL_UnlikeDungeon => $"{URLPrefix}/SysApi/CancelLikeMaze?gamerid={RequestToken}";

    /// <summary>
    /// 获取随时可能变化的如：任务列表
    /// </summary>
    /// <param name="callback"></param>
    public void GetQuestList(Action<IdleQuestData[]> callback, bool showConnect = false)
    {
        string url = URL_QuesttList;
        StartCoroutine(GetRequest(url, (data) =>
        {
            Debug.Log(data);

            // The reply body must be a JSON array of quest entries.
            IdleQuestData[] arr = LitJson.JsonMapper.ToObject<IdleQuestData[]>(data);
            callback(arr);
        }, () =>
        {
            // On failure the caller is still called, with an empty array, so IdleQuestPanel ends
            // up with an empty list instead of waiting.
            callback(new IdleQuestData[0]);
        }, showConnect, true));
    }
    public void GetQuestReward(Action<string> callback, params int[] questID)
    {
        string url = URL_GetQuest;
        // The ids are joined with commas; for example, 1001 and 1002 give &oldid=1001,1002.
        url += $"&oldid={string.Join(",", questID)}";
        StartCoroutine(GetRequest(url, callback, null, true, true));
    }
    public void CompleteDungeon(Action callback, long dungeonID)
    {
        // The reply body is only logged. callback gets no data, so the caller cannot tell what the
        // server answered.
        string url = URL_CompleteDungeon + "&mapid=" + dungeonID;
        StartCoroutine(GetRequest(url, (string data) =>
        {
            Debug.Log(data);
            callback();
        }, null, true, true));
    }

    public void EnterDungeon(Action callback, long  dungeonID)
    {
        string url = URL_EnterDungeon + "&mapid=" + dungeonID;
        StartCoroutine(GetRequest(url, (string data) =>
        {
            Debug.Log(data);
            callback();
        }, null, true, true));
    }

    public void UploadDungeon(Action callback, long dungeonID)
    {
        string url = URL_UploadDungeon + "&mapid=" + dungeonID;
        StartCoroutine(GetRequest(url, (string data) =>
        {
            Debug.Log(data);
            callback();
        }, null, true, true));
    }

    public void LikeDungeon(Action callback, long dungeonID)
    {
        string url = URL_LikeDungeon + "&mapid=" + dungeonID;
        StartCoroutine(GetRequest(url, (string data) =>
        {
            Debug.Log(data);
            callback();
        }, null, true, true));
    }

    public void UnlikeDungeon(Action callback, long dungeonID)
    {
        string url = URL_UnlikeDungeon + "&mapid=" + dungeonID;
        StartCoroutine(GetRequest(url, (string data) =>
        {
            Debug.Log(data);
            callback();
        }, null, true, true));
    }


    [ContextMenu("获取列表")]
    public void TestList()
    {
        GetQuestList((a) => { },false);
    }
    [ContextMenu("领取任务奖励")]
    public void TestOver()
    {
        GetQuestReward((str)=> { Debug.Log(str); }, questID);
    }
    [ContextMenu("完成迷宫")]
    public void TestComplete()
    {
        // The maze test calls below all use map id 0.
        CompleteDungeon(()=> { }, 0);
    }
    [ContextMenu("进入迷宫")]
    public void TestEnter()
    {
        EnterDungeon(() => { }, 0);
    }

    [ContextMenu("提交迷宫")]
    public void TestUpload()
    {
        UploadDungeon(() => { }, 0);
    }
}
