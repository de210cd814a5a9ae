/*
 * One level row: experience and money rates, lineup and boss lineup keys as strings, two
 * background numbers, a loot string, a diamond amount and a name.
 */
using UnityEngine;

public class IdleLevelData : BaseCsvData
{
    public int ExpRate { get; set; }

    public int MoneyRate { get; set; }

    public string Lineup { get; set; }

    public string BossLineup { get; set; }

    public int Background { get; set; }

    public int Background2 { get; set; }

    public string Loot { get; set; }

    public int Diamond { get; set; }

    public string Name { get; set; }
}
