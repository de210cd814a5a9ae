/*
 * Runs a bomb blast that, once started, looks for everything within reach and applies one
 * tag-based effect to each object. startCollider checks a thin vertical column above the bomb and
 * casts 1.6-unit rays along the four axes from a low point and a high point. lateCheck casts
 * diagonal rays from the same two points 0.01 s later, and 0.45 s after that the blast destroys
 * itself. templist makes each object take the blast at most once across all these checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class itemBomCollision : MonoBehaviour {

	private List<GameObject> templist;
	static Vector3[] dirU = new Vector3[] { new Vector3 (-1, 0, 0), new Vector3 (1, 0, 0), new Vector3 (0, 0, -1), new Vector3 (0, 0, 1) };
	static Vector3[] dirX = new Vector3[] { new Vector3 (-1, 0, -1), new Vector3 (1, 0, -1), new Vector3 (-1, 0, 1), new Vector3 (1, 0, 1) };
	static int layermask = 2130702335;
	private Vector3 top, pos;
	private RaycastHit hit;
	/// <summary>
	/// At -1, boxes get push(transform) alone. initializeShell stores a direction that is then
	/// passed to push as well.
	/// </summary>
	private int direction = -1;

	// Use this for initialization
	void Start () {
	
	}
	public void initialize() {
		startCollider ();
	}
	public void initializeShell(int direction) {
		this.direction = direction;
		startCollider ();
	}
	public void startCollider() {
		GM.bombCount ++;
		// Counts live blasts. When more than 10 are live, new ones hide their "smk" child.
		if (GM.bombCount > 10) {
			transform.Find ("smk").gameObject.SetActive( false );
		}

		templist = new List<GameObject> ();
		hit = new RaycastHit ();
		pos = transform.position + new Vector3 (0, 0.3f, 0);
		top = transform.position + new Vector3 (0, 2.2f, 0);
		Collider[] overlapcol = Physics.OverlapBox (transform.position + new Vector3 (0, 2.4f, 0), new Vector3 (0.1f, 4f, 0.1f), Quaternion.identity);
		for (int i = 0; i < overlapcol.Length; i++) {
			hitObj ( overlapcol[i] );
		}
		for (int i = 0; i < 4; i++) {
			if (Physics.Raycast (pos, dirU [i], out hit, 1.6f, layermask)) {
				hitObj (hit.collider);
			}
			if (Physics.Raycast (top, dirU [i], out hit, 1.6f, layermask)) {
				hitObj (hit.collider);
			}
		}
		StartCoroutine (lateCheck ());


	}
	IEnumerator lateCheck() {
		yield return new WaitForSeconds (0.01f);
		for (int i = 0; i < 4; i++) {
			// 2.262 is about 1.6 × √2, the diagonal of one cell, which matches the one-cell reach
			// of the axis rays.
			if (Physics.Raycast (pos, dirX [i], out hit, 2.262f, layermask)) {
				hitObj (hit.collider);
			}
			if (Physics.Raycast (top, dirX [i], out hit, 2.262f, layermask)) {
				hitObj (hit.collider);
			}
		}
		StartCoroutine (bomCount ());
	}
	IEnumerator bomCount() {
		yield return new WaitForSeconds (0.45f);
		GM.bombCount --;
		Destroy (gameObject);
	}

	private void hitObj( Collider other ) {
		for (int i = 0; i < templist.Count;i++) {
			if (templist [i] == other.gameObject) {
				return;
			}
		}
		templist.Add (other.gameObject);
		switch (other.tag) {
		case "monster":
			other.GetComponent<monsterController>().attackedFromPlayer( 100 );
			break;
		case "Player":
			other.GetComponent<playerController>().attackedFromBom( 50 );
			break;
		case "brokable":
			other.GetComponent<brokable>().broke();
			break;
		case "icebox":
			other.GetComponent<box> ().broke (-1);
			break;
		case "box":
			if (other.gameObject.name == "bomball") {
				// A bomball is lit and then pushed. Other boxes are only pushed, along direction
				// when one was set.
				other.GetComponent<itemBomball> ().ignition ();
				other.GetComponent<box> ().push (transform);
			} else if (direction == -1) {
				other.GetComponent<box> ().push (transform);
			} else {
				other.GetComponent<box> ().push (transform, direction);
			}
			break;
		case "candle":
			other.GetComponent<candle> ().flipBlow ();
			break;
		case "switch":
			other.GetComponent<arrowTarget> ().hitArrowFromBom ();
			break;
		case "bomitem":
			other.SendMessage ("ignition");
			break;
		case "BurnBroke":
			other.GetComponent<brokable>().broke();
			break;
		case "hardWall":
			other.GetComponent<hardwall>().bomCollision();
			break;
		}
	}
}
