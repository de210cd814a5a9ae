/*
 * Sends arena requests as GET URLs made from URLPrefix, a fixed path and a gamerid parameter
 * holding RequestToken. Each public method adds its own parameters to one of the four URL
 * properties, runs the inherited GetRequest as a coroutine and hands the response string to the
 * caller's callback.
 */
using System;
using UnityEngine;

public class IdleBattleArenaRequest : RequestBase<IdleBattleArenaRequest>
{
    public static string URL_GetState
    {
        get
        {
            return URLPrefix + "/SysApi/OfflineFight";
        }
    }

    public static string URL_GetRankingList
    {
        get
        {
            return URLPrefix + "/SysApi/Savelineup";
        }
    }

    public static string URL_RedeemPrize
    {
        get
        {
            return URLPrefix + "/SysApi/AddPhysical";
        }
    }

    public static string URL_Fight
    {
        get
        {
            return URLPrefix + "/SysApi/GetGamerBox";
        }
    }

    public void GetGetState(Action<string> Callback)
    {
        string url = URL_GetState;
        url += "?gamerid=" + RequestToken;
        StartCoroutine(GetRequest(url, Callback, null, true, true));
    }

    public void GetRankingList(Action<string> Callback, string[] ranking)
    {
        string url = URL_GetRankingList;
        url += "?gamerid=" + RequestToken;
        // Adds one parameter per entry, named r0, r1 and so on, in array order; for {"a","b"} the
        // query ends in &r0=a&r1=b. ranking must not be null, and an empty array sends gamerid
        // alone.
        for (int i = 0; i < ranking.Length; ++i)
        {
            url += "&r" + i + "=" + ranking[i];
        }

        StartCoroutine(GetRequest(url, Callback, null, true, true));
    }


    public void RedeemPrize(Action<string> Callback, string rewardID)
    {
        string url = URL_RedeemPrize;
        url += "?gamerid=" + RequestToken;
        url += "&rewardid=" + rewardID;
        StartCoroutine(GetRequest(url, Callback, null, true, true));
    }

    public void Fight(Action<string> Callback, string opponentRanking)
    {
        string url = URL_Fight;
        url += "?gamerid=" + RequestToken;
        // The opponent rank is appended exactly as passed in.
        url += "&opponentrank=" + opponentRanking;
        StartCoroutine(GetRequest(url, Callback, null, true, true));
    }
}
