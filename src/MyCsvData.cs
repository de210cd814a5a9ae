/*
 * One row holding a Shadio string and a Name string.
 */
using UnityEngine;

public class MyCsvData : BaseCsvData
{
    public string Shadio { get; set; }

    public string Name { get; set; }
}
