/*
 * One equipment row: product name, quality, the part it fits, and flat values for attack, defence
 * and the five rare attributes, with no priority or unlock columns.
 */
using UnityEngine;

public class IdleEquipCsvData : BaseCsvData
{
    public string ProductName
    {
        get;
        set;
    }
    public string Quality
    {
        get;
        set;
    }
    public int Part
    {
        get;
        set;
    }
    public int ATK
    {
        get;
        set;
    }
    public int DEF
    {
        get;
        set;
    }
    public int CRIT
    {
        get;
        set;
    }
    public int HIT
    {
        get;
        set;
    }
    public int GUARD
    {
        get;
        set;
    }
    public int DODGE
    {
        get;
        set;
    }
    public int Toughness
    {
        get;
        set;
    }
}
