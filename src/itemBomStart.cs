/*
 * Turns a placed bomb item into a lit bomb on the dungeon grid once init has armed it. ignition
 * maps the position to a grid cell, gives up if a standing box there is hit by a fireball or
 * already holds a bomb, or if under 0.1 s has passed since init. Otherwise it hands the cell to
 * the controller and destroys itself.
 */
using UnityEngine;

public class itemBomStart : MonoBehaviour
{
	private gameController GC;

	private GameObject raftObj;

	private bool onRaft;

	private float sttime;

	private bool active;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void init(bool onRaft, GameObject raftObj)
	{
		this.onRaft = onRaft;
		this.raftObj = raftObj;
		active = true;
		GameObject gameObject = GameObject.Find("gameController");
		GC = gameObject.GetComponent<gameController>();
		sttime = Time.realtimeSinceStartup;
	}

	public void ignition()
	{
		ignition(fireball: false);
	}

	public void fireballignition()
	{
		ignition(fireball: true);
	}

	public void ignition(bool fireball)
	{
		if (!active)
		{
			return;
		}
		// Cell from position with 1.6 spacing: x 3.2 and z -3.2 both give 4.01/1.6 = 2.5,
		// truncated to cell (2, 2).
		int num = (int)((base.transform.position.x + 0.81f) / 1.6f);
		int num2 = (int)((base.transform.position.z - 0.81f) / 1.6f * -1f);
		for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
		{
			if (num == GC.newdungeon.boxes[i].x && num2 == GC.newdungeon.boxes[i].y && !GC.newdungeon.boxes[i].nowFall)
			{
				if (fireball)
				{
					return;
				}
				if (GC.newdungeon.boxes[i].bom)
				{
					return;
				}
			}
		}
		if (!(Time.realtimeSinceStartup - sttime > 0.1f))
		{
			return;
		}
		if (!onRaft)
		{
			for (int j = 0; j < GC.newdungeon.dropItems.Count; j++)
			{
				if (num == GC.newdungeon.dropItems[j].x && num2 == GC.newdungeon.dropItems[j].y && GC.newdungeon.dropItems[j].active && GC.newdungeon.dropItems[j].action == 37)
				{
					GC.newdungeon.dropItems[j].active = false;
					GC.addScore(80);
				}
			}
		}
		else
		{
			raftObj.GetComponent<raft>().setBomIgnitioned();
		}
		GC.setBomObj(num, num2, onRaft, raftObj);
		// Cleared so a second call before Unity's deferred Destroy does nothing.
		active = false;
		GC.playSE(7);
		Object.Destroy(base.gameObject);
	}
}
