/*
 * One monster row: name, HP, attack, a model ID string and a float scale.
 */
using UnityEngine;

public class IdleMonsterData : BaseCsvData
{
    public string Name { get; set; }

    public int HP { get; set; }

    public int ATK { get; set; }

    public string ModelID { get; set; }

    public float Scale { get; set; }
}
