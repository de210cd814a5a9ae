/*
 * One map part row: a name, a Disctription string and a price.
 */
using UnityEngine;

public class MappartsCsvData : BaseCsvData
{
    public string Name
    {
        get;
        set;
    }
    public string Disctription
    {
        get;
        set;
    }
    public int Price
    {
        get;
        set;
    }
}
