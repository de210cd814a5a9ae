/*
 * One boss lineup row with three monster slots, each Monster value paired with the level in its
 * matching Lv column.
 */
using UnityEngine;

public class IdleBossLineupData : BaseCsvData
{
    public int Monster1
    {
        get;
        set;
    }
    public int Lv1
    {
        get;
        set;
    }
    public int Monster2
    {
        get;
        set;
    }
    public int Lv2
    {
        get;
        set;
    }
    public int Monster3
    {
        get;
        set;
    }
    public int Lv3
    {
        get;
        set;
    }
}
