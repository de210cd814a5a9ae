/*
 * Runs a bomb sitting on a box that explodes after 2 seconds of unpaused lit time, then replaces
 * itself with an "effects/bom" blast. initialize must run first: it clears item, which otherwise
 * keeps blowout, ignition and Update inert, and it starts the bomb already lit. On exploding, the
 * bomb calls its box's bomExplosion, starts the blast's collision checks and shakes the camera.
 */
using UnityEngine;

public class itemBomball : MonoBehaviour {
	private gameController GC;
	public int xy;
	private float timer;
	private GameObject itemBom;
    public bool active,item = true;

	public void initialize(int xy) {

		itemBom = (GameObject)Resources.Load ("effects/bom");
		GameObject GCO = GameObject.Find ("gameController");
		GC = GCO.GetComponent<gameController> ();

		this.xy = xy;
		timer = 0f;
		item = false;
		active = true;
		// When placed on a pit cell, the box runs its pitfall check at once.
		if ( GC.newdungeon.map.pitfall [xy] ) {
			gameObject.GetComponent<box> ().pitaFallCheck ();
		}
	}
	public void initializeOnraft( int xy, GameObject raftobj ) {
		initialize (xy);
		transform.localPosition = new Vector3 (0, 0, 0);
		GetComponent<box>().initOnRaft( raftobj );
	}

	public void itemInitialize() {
	}

	public void blowout() {
		if (!item) {
			if (active) {
				int tx, ty;
				tx = gameObject.GetComponent<box> ().x;
				ty = gameObject.GetComponent<box> ().y;
				// The fuse stays lit if any box on the same cell is neither a bomb nor falling.
				for (int i = 0; i < GC.newdungeon.boxes.Count; i++) {
					if (tx == GC.newdungeon.boxes [i].x && ty == GC.newdungeon.boxes [i].y) {
						if (!GC.newdungeon.boxes [i].bom && !GC.newdungeon.boxes [i].nowFall) {
							return;
						}
					}
				}

				active = false;
				transform.Find ("fire").gameObject.SetActive (false);

			}
		}
	}

	public void ignition() {
		if (!item) {
			if (!active) {
				timer = 0;
				active = true;
				transform.Find ("fire").gameObject.SetActive (true);
			}
		}
	}

	void Update () {

		if (!item) {
			if (active) {
				if (!GC.pause) {
					timer += Time.deltaTime;
				}
				if (timer > 2f) {
					GC.playSE (8);
					gameObject.GetComponent<box> ().bomExplosion ();
					gameObject.GetComponent<BoxCollider> ().enabled = false;
					Destroy (gameObject);
					// Destroy takes effect only at the end of the frame, so this object's position
					// can still place the blast here.
					GameObject o = (GameObject)Instantiate (itemBom, transform.position, Quaternion.identity);
					o.transform.GetComponent<itemBomCollision> ().initialize ();
					GC.shakeCamera (new Vector3 (0.3f, 0.3f, 0.3f));
					Destroy (this);
				}
			}
		}
	}
	public void bombImediatery( int xy ) {
		// Makes a lit bomb on cell xy explode on the next unpaused frame, because the timer then
		// passes 2.
		if ( this.xy == xy ) {
			timer = 2f;
		}
	}

}
