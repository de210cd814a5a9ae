/*
 * A weighted table of map chips kept as four parallel arrays. insert appends one entry to all
 * four, and getChip draws one entry by weight.
 */
using System;
using UnityEngine;

public class mapTable : System.Object
{
	public int		id;

	public int[]	chip = new int[0];
	public int[]	rand = new int[0];
	public bool[]	walkable = new bool[0];
	public bool[]	pitfall = new bool[0];

	public void insert(int inchip,int inrand,bool inwalkable,bool pitfall) {
		int size = chip.Length;
		System.Array.Resize(ref chip, size + 1);
		System.Array.Resize(ref rand, size + 1);
		System.Array.Resize(ref walkable, size + 1);
		System.Array.Resize(ref this.pitfall, size + 1);
		chip[size] = inchip;
		rand[size] = inrand;
		walkable[size] = inwalkable;
		this.pitfall[size] = pitfall;
	}

	/// <summary>
	/// The roll falls in 0–9999 because Random.Range's integer maximum is exclusive. With rand
	/// {3000, 7000}, rolls 0–3000 pick index 0 and 3001–9999 pick index 1. If the weights sum to
	/// less than the roll, index 0 is used. Returns (chip, walkable as 1/0, pitfall as 1/0).
	/// </summary>
	public Vector3 getChip() {
		int roll = UnityEngine.Random.Range(0, 10000);
		int weightSum = 0, index = 0, picked = 0;
		for (index = 0; index < rand.Length; index++) {
			weightSum += rand[index];
			if (roll <= weightSum) {
				picked = index;
				break;
			}
		}
		int w = walkable[picked] ? 1 : 0;
		int p = pitfall[picked] ? 1 : 0;

		return new Vector3(chip[picked], w, p);
	}
}
