/*
 * Runs a floor tile that sinks into a pit after it has been stood on for a set time, and may rise
 * again after a regeneration time. It keeps the map's ice, walkable and pitfall entries for its
 * cell in step. Update drives a single timer in two phases: it counts toward interval while active
 * and toward regentime while fallen. upFloor refuses to rise while a ball, a standing box, a
 * monster, a raft or the player occupies the cell.
 */
using UnityEngine;

public class fallFloor : MonoBehaviour {

	public bool ice;
	private gameController GC;
	private bool walkableFlag = true;
	private int xy,x,y;
	private float regentime,interval,timer;
	private bool active,fall,upDownFloor,boxExist;

	void start() {
		interval = 100f;
	}
	public void initialize(Vector3 param) {

		GameObject GCO = GameObject.Find ("gameController");
		GC = GCO.GetComponent<gameController> ();

		// The cell index splits by map width: xy 23 on a 10-wide map gives x 3, y 2. param.y and
		// param.z are in tenths of a second, so 15 gives 1.5 s.
		xy = (int)param.x;
		x = xy % GC.newdungeon.map.xsize;
		y = xy / GC.newdungeon.map.xsize;
		interval = (float)param.y / 10f;
		regentime = (float)param.z / 10f;

		GC.newdungeon.map.ice [xy] = ice;
		GC.newdungeon.map.walkable [xy] = walkableFlag;
		GC.newdungeon.map.pitfall [xy] = false;
		upDownFloor = false;
		fall = false;
		active = false;

		// A box already resting on this cell makes it unwalkable from the start.
		for (int i = 0; i < GC.newdungeon.boxes.Count; i++) {
			if (GC.newdungeon.boxes [i].x + GC.newdungeon.boxes [i].y * GC.newdungeon.map.xsize == xy) {
				GC.newdungeon.map.walkable [xy] = false;
			}
		}


	}
	public void initialize_down(Vector3 param) {
        
        GameObject GCO = GameObject.Find("gameController");
	    GC = GCO.GetComponent<gameController>();

		xy = (int)param.x;
		x = xy % GC.newdungeon.map.xsize;
		y = xy / GC.newdungeon.map.xsize;
		interval = (float)param.y / 10f;
		regentime = (float)param.z / 10f;

		GC.newdungeon.map.ice [xy] = ice;
		GC.newdungeon.map.walkable [xy] = true;
		GC.newdungeon.map.pitfall [xy] = true;
		// Starts already sunk to the same height that downFloor tweens to.
		transform.localPosition = new Vector3 (transform.localPosition.x, -1.6f, transform.localPosition.z);
		upDownFloor = false;
		fall = true;
		active = false;

		GC.pitfallCheck ( xy );


	}

	public void setWalkable(bool wkbl) {
		walkableFlag = wkbl;
		GC.newdungeon.map.walkable [xy] = walkableFlag;

	}
	public void playerOn() {
		// An interval of 0 means the floor never falls, so stepping on it does nothing.
		if (interval != 0 && !active) {
			active = true;
			timer = 0f;
		}
	}
	/// <summary>
	/// A ud of 0 starts the fall countdown, and any other value starts the floor as fallen, waiting
	/// to rise. In both cases upDownFloor makes each rise attempt restart the fall countdown, so
	/// the floor cycles without a player.
	/// </summary>
	public void StartUpDown( int ud ) {
		upDownFloor = true;

		if (ud == 0) {
			active = true;
			fall = false;
			timer = 0f;
		} else {
			active = false;
			timer = 0f;
			fall = true;
		}
	}

	void Update () {

		if (interval != 0) {
			if (active) {
				if (!GC.pause) {
					timer += Time.deltaTime;
				}

				if (timer > interval) {
					active = false;
					downFloor ();
					timer = 0f;
					if (regentime != 0) {
						fall = true;
					}
				}
			} else {
				if (fall) {
					if (!GC.pause) {
						timer += Time.deltaTime;
					}
					if (timer > regentime) {
						// The timer is not reset here, so a refused rise is retried every frame
						// until the cell clears. For up-down floors, the reset happens through
						// playerOn.
						upFloor ();
					
						if ( upDownFloor) {
							playerOn();
						}
					}
				}
			}
		}

	}

	public void downFloor() {

		// With no regeneration time the floor falls for good: zeroing interval stops Update from
		// running either timer.
		if (regentime == 0) {
			interval = 0f;
		}
		if (fall == false) {
			LeanTween.moveY (gameObject, -1.6f, 0.4f).setOnComplete (downDone);
			// The map marks the cell as a walkable pit at once rather than after the 0.4 s tween,
			// and pitfallCheck is called for the cell right away.
			GC.newdungeon.map.walkable [xy] = true;
			GC.newdungeon.map.pitfall [xy] = true;
			fall = true;
			GC.pitfallCheck ( xy );
		}

	}
	public void downDone() {
		// Greys the tile only if it is still down when the tween ends.
		if (fall) {
			gameObject.GetComponent<Renderer> ().material.color = new Color32 (153, 153, 153, 255);
		}
	}
	public bool upFloor() {

		// Returns false without changing anything when the cell is blocked. Only a true result
		// means the map has been restored.
		if (fall) {
            Debug.Log("BALLL "+ GC.newdungeon.map.ball[xy]);
            if (GC.newdungeon.map.ball[xy])
            {
                return false;
            }

            boxExist = false;
			for (int i = 0; i < GC.newdungeon.boxes.Count; i++) {
				if (x == GC.newdungeon.boxes [i].x && y == GC.newdungeon.boxes [i].y) {
					if (!GC.newdungeon.boxes [i].nowFall) {
						return false;
					}
				}
			}
			if (GC.newdungeon.map.monsterXY [xy] != -1) {
				return false;
			}

			if (GC.playerScript.x == x && GC.playerScript.y == y) {
				return false;
			}
			// Both the player's x/y cell and its fx/fy cell block the rise.
			if (GC.playerScript.fx == x && GC.playerScript.fy == y) {
				return false;
			}
			Collider[] col = Physics.OverlapBox (transform.position, new Vector3 (0.6f, 0.6f, 0.6f), Quaternion.identity);
			foreach (Collider c in col) {
				string tag = c.tag;
				switch (tag) {
				case "raft":
					return false;
				}
			}

			// Any box found here is already falling, given the earlier check, so it is lifted with
			// the floor through reUP. Whenever a box is found, the walkableFlag restore below is
			// skipped.
			for (int i = 0; i < GC.newdungeon.boxes.Count; i++) {
				if (x == GC.newdungeon.boxes [i].x && y == GC.newdungeon.boxes [i].y) {
					if (GC.newdungeon.boxes [i].nowFall) {
						GC.newdungeon.boxes [i].reUP ();
						boxExist = true;
					} else {
						boxExist = true;
						GC.newdungeon.map.walkable [xy] = false;
						GC.newdungeon.map.pitfall [xy] = false;
					}
				}
			}

			LeanTween.moveY (gameObject, 0, 0.4f);
			gameObject.GetComponent<Renderer> ().material.color = new Color32 (255, 255, 255, 255);

			if (!boxExist) {
				GC.newdungeon.map.walkable [xy] = walkableFlag;
				GC.newdungeon.map.pitfall [xy] = false;
			}
			fall = false;

			return true;
		}
		return false;
	}

}
