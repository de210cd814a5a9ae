/*
 * One arena rank row: a boss lineup ID, a display name and a score rate.
 */
using UnityEngine;

public class IdleArenaRankCsvData : BaseCsvData
{
    public string BossLineupID { get; set; }

    public string Name { get; set; }

    public int ScoreRate { get; set; }
}
