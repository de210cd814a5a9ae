/*
 * One body row: a name, base and growth values for attack, defence and HP, the five rare attribute
 * values, and position, target and price fields.
 */
using UnityEngine;

public class IdleBodyCsvData : BaseCsvData
{
    public string Name { get; set; }

    public int ATK_0 { get; set; }

    public int ATK_G { get; set; }

    public int DEF_0 { get; set; }

    public int DEF_G { get; set; }

    public int HP_0 { get; set; }

    public int HP_G { get; set; }

    public int CRIT { get; set; }

    public int HIT { get; set; }

    public int GUARD { get; set; }

    public int DODGE { get; set; }

    public int Toughness { get; set; }

    public int Position { get; set; }

    public int Target { get; set; }

    public int Price { get; set; }
}
