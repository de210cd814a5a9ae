/*
 * One lineup row of four monsters with integer weights; GetMonster draws one at random in
 * proportion to its weight.
 */
using System;
using UnityEngine;

public class IdleLevelLineupData : BaseCsvData
{
    public string Monster1 { get; set; }

    public int Priority1 { get; set; }

    public string Monster2 { get; set; }

    public int Priority2 { get; set; }

    public string Monster3 { get; set; }

    public int Priority3 { get; set; }

    public string Monster4 { get; set; }

    public int Priority4 { get; set; }

    public string GetMonster()
    {
        // The arguments are ints, so the upper bound is excluded and mark runs from 0 to total-1;
        // with weights 5, 3, 2, 0, marks 0 to 4 give Monster1, 5 to 7 Monster2, 8 and 9 Monster3,
        // and Monster4 is never drawn.
        float mark = UnityEngine.Random.Range(0, Priority1 + Priority2 + Priority3 + Priority4);
        if (mark < Priority1)
        {
            return Monster1;
        }
        else if (mark < Priority1 + Priority2)
        {
            return Monster2;
        }
        else if (mark < Priority1 + Priority2 + Priority3)
        {
            return Monster3;
        }
        else
        {
            return Monster4;
        }
    }
}
