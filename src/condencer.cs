/*
 * Acts as a timed power source: setPower fills a countdown, Update drains it by frame time, and
 * the "light" scale and "top" height follow the time left. While the countdown runs, the dungeon
 * flag at dungeonID is held one higher, and checkActiveEvents(false) is called when it rises and
 * when it falls back.
 */
using UnityEngine;

public class condencer : MonoBehaviour {

	private gameController GC;
	public float length;
	public float thimeLength;
	public bool active;
	public int dungeonID;
	private float l;

	public void initialize( int timeLength, gameController GC, int dungeonID ){
		this.dungeonID = dungeonID;
		active = false;
		this.GC = GC;
		// Codes 0 to 7 map to 1, 2, 3, 5, 10, 20, 30 and 60 seconds. Any other code leaves
		// thimeLength unchanged.
		switch (timeLength) {
		case 0:
			thimeLength = 1.0f;
			break;
		case 1:
			thimeLength = 2.0f;
			break;
		case 2:
			thimeLength = 3.0f;
			break;
		case 3:
			thimeLength = 5.0f;
			break;
		case 4:
			thimeLength = 10.0f;
			break;
		case 5:
			thimeLength = 20.0f;
			break;
		case 6:
			thimeLength = 30.0f;
			break;
		case 7:
			thimeLength = 60.0f;
			break;
		}

		length = 0;
		setLength();

	}

	public void setPower() {
		// Recharging while already active refills the time without raising the flag a second time.
		length = thimeLength;

		if (!active) {
			if (dungeonID != 0) {
				GC.newdungeon.dungeonFlag[dungeonID]++;
				GC.checkActiveEvents (false);
			}
			active = true;
		}
		setLength ();
	}

	void Update() {
		if ( active ) {
			length -= Time.deltaTime;
			if (length < 0) {
				length = 0;
				active = false;
				if (dungeonID != 0) {
					GC.newdungeon.dungeonFlag[dungeonID]--;
					GC.checkActiveEvents (false);
				}
			}
			setLength ();
		}
	}
	private void setLength() {
		transform.Find ("light").transform.localScale = new Vector3 (2.54f, length / 2 + 0.5f, 2.54f);
		transform.Find ("top").transform.localPosition = new Vector3 (0, length / 2 * 0.24f + 0.23f, 0);
	}

}
