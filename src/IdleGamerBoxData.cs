/*
 * A plain record of one item: product ID, name, an old ID and a quantity.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class IdleGamerBoxData
{
    public string ProductID;
    public string Name;
    public string OldID;
    public int Qty;
}
