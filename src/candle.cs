/*
 * Models a candle that can be lit or blown out, and tracks its lit state both in a dungeon flag
 * counter and in whether its "candle/on" child is shown. initialize must run first, because burn
 * and blowout rely on the gameController it looks up. A particle collision from an object named
 * "fireframe" lights it. While lit, it sends "burn" to any burnable or BurnBroke object that
 * enters its trigger.
 */
using UnityEngine;
using System.Collections;

public class candle : MonoBehaviour {

	private gameController GC;
	private int ea0;
	private bool init,active;

	void start() {
	}

	public void initialize(int ea0,int ea1,int ea2,int ea3,int ea4, int init) {
		GameObject GCO = GameObject.Find ("gameController");
		GC = GCO.GetComponent<gameController> ();
		this.ea0 = ea0;
		active = false;
		// A nonzero init starts the candle lit. For such a candle, blowing it out raises the flag
		// counter and lighting it lowers the counter again.
		this.init = ( init!=0 )?true:false;
		if ( this.init ) {
			active = true;
			transform.Find ("candle/on").gameObject.SetActive (true);
		}

	}

	public void burn() {
		if (!active) {
			active = true;
			GC.playSE (61);
			if (ea0 != 0) {
				if (!init) {
					// The counter always moves by one away from the candle's starting state, so a
					// later blowout exactly undoes this change.
					GC.newdungeon.dungeonFlag [ea0]++;
				} else {
					GC.newdungeon.dungeonFlag [ea0]--;
				}
			}
			transform.Find ("candle/on").gameObject.SetActive (true);
			StartCoroutine (treeCheck ());
			GC.checkActiveEvents ();
		}
	}

	IEnumerator treeCheck() {
		yield return new WaitForSeconds (0.5f);
		if (active) {
			// Half a second after lighting, the collider is lifted to y 3 for 0.01 s and then put
			// back, so objects already inside can enter the trigger again.
			gameObject.GetComponent<BoxCollider> ().center = new Vector3 (0, 3f, 0);
			StartCoroutine (endTreeCheck());
		}
	}
	IEnumerator endTreeCheck() {
		yield return new WaitForSeconds (0.01f);
		gameObject.GetComponent<BoxCollider> ().center = new Vector3 (0, 0.59f, 0);
	}

	public void blowout() {
		if (active) {
			active = false;
			GC.playSE (61);
			if (ea0 != 0) {
				if ( init) {
					GC.newdungeon.dungeonFlag [ea0]++;
				} else {
					GC.newdungeon.dungeonFlag [ea0]--;
				}
			}
			transform.Find ("candle/on").gameObject.SetActive (false);
			GC.checkActiveEvents ();
		}
	}

	public void flipBlow(){
		if (active) {
			blowout ();
		} else {
			burn ();
		}
	}

	public void OnParticleCollision(GameObject other) {
		switch (other.name) {
		case "fireframe":
			burn();  
			break;
		}
	}

	void OnTriggerEnter(Collider other) {
		if (active) {
			if (other.gameObject.CompareTag ("burnable") || other.gameObject.CompareTag ("BurnBroke")) {
				other.SendMessage("burn");
			}
		}
	}
}
