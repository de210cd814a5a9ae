/*
 * A plain field record describing one monster type: ids and name, hit points, and attack, defence
 * and gold ranges as min/max pairs. It also holds a floor range, item and drop arrays, and
 * movement, search and attack timing settings. It has no methods, so its values come from whatever
 * creates or deserializes it.
 */
using UnityEngine;

public class monsterLibrary : System.Object
{
	public int		id;
	public int		objectID;
	public string	name;
	public int		maxhp;
	public int	minAttack;
	public int	maxAttack;
	public int	minDefence;
	public int	maxDefence;
	public int		blood;
	public int		sortID;
	public int		floorMin;
	public int		floorMax;
	public int		speed;
	public int		score;
	/// <summary>
	/// item and droprand start as empty arrays rather than null.
	/// </summary>
	public int[]	item = new int[0];
	public int[]	droprand = new int[0];
	public int		goldRand;
	public int		minGold;
	public int		maxGold;
	public int		moveanime;
	public int		movetype;
	public int		moveMethod;
	public int		attackmethod;
	public int		Resurrection;
	public int		searchDistance;
	public bool		turnWhenAttaked;
	public float	interval;
	public float	moveSpeed;
	public float	attackWaitBefore;
	public float	attackWaitAfter;
	public int		sleep;
	public int		attackRange;
	public int		safeDistance;

}
