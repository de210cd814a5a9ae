/*
 * One arena reward row: the reward type, its argument string and its score cost.
 */
using System;
using UnityEngine;

public class IdleArenaRewardCSVData : BaseCsvData
{
    public EIdleArenaRewardType Type { get; set; }

    public string Agru { get; set; }

    public int ScoreCost { get; set; }
}
