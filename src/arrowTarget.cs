/*
 * Reacts to arrow, bomb and fire hits on an event object according to its action code. Code 148
 * plays a front or back animation on its child kane and toggles a dungeon flag. Code 149 is a
 * flame that can be lit or put out. Any other code passes the event to the game controller.
 * initialize must supply ea before any hit method runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class arrowTarget : MonoBehaviour {

	private gameController GC;


	public eventAction ea;
	public int dircode;
	void Start () {
		GameObject gameController = GameObject.Find ("gameController");
		GC = gameController.GetComponent<gameController> ();
	}
	public void initialize(eventAction ea){
		this.ea = ea;
	}
	public void hitArrowFromBom(){
		switch(this.ea.action){
		case 148:
			//退魔には効かない
			break;
		case 149:
			//ぷすぷす
			if (ea.active) {
				fireOff ();
			} else {	//炎が松明で着火される
				fireOn ();
			}
			break;
		default:
			GC.actionEvent (ea);
			break;
		}
	}
	public bool hitArrow(){
		return hitArrow (0);
	}
	public bool hitArrow(int dircode){
		this.dircode = dircode;
		switch(this.ea.action){
		case 148:
			hitDora ();
			return true;
		case 149:
			// Plain arrows have no effect on a 149 flame and report false, unlike bomb hits, which
			// toggle it.
			return false;
		default:
			GC.actionEvent (ea);
			return true;
		}
	}
	public bool hitFire(){
		switch(this.ea.action){
			case 149:
				//待瞬間の炎もやす
			fireOn ();
			return true;
		}
		return false;
	}

	// Update is called once per frame
	void Update () {

	}
	void hitDora(){
		var tmpAnimator = transform.Find ("kane").GetComponent<Animator> ();
		// option[3] is the facing. A hit from that direction plays back, and a hit from the
		// opposite direction plays front; for example, option[3] = 1 gives (1+2)&3 = 3. Side hits
		// return without any effect.
		if (this.dircode == this.ea.option [3]) {
			tmpAnimator.SetBool ("back",true);
		} else if (ea.eventObj.GetComponent<arrowTarget>().dircode == ((this.ea.option [3] + 2) & 3)) {
			tmpAnimator.SetBool ("front",true);
		} else {
			//横スカ
			return;
		}
		GC.coroutines [GC.coroutinesCounter ()] = StartCoroutine (endDora (ea));
//		常時発動か否か
		if (ea.option [4] == 1){return;}
		GC.playSEdistance (74);
		if (ea.active) {	//flag switch
			ea.active = false;
			// The dungeon flag counter moves in step with active, so each toggle undoes the
			// previous one.
			GC.newdungeon.dungeonFlag [ea.option [0]]--;
		} else {
			ea.active = true;
			GC.newdungeon.dungeonFlag [ea.option [0]]++;
		}
		ea.option [4] = 1;	//発動開始
	}
	IEnumerator endDora (eventAction ea){
		yield return new WaitForSeconds (0.1f);
		transform.Find ("kane").GetComponent<Animator> ().SetBool ("front", false);
		transform.Find ("kane").GetComponent<Animator> ().SetBool ("back", false);
		ea.option [4] = 0;	//発動終
	}
	public void fireOff(){
		this.GC.playSE (61);
		this.ea.eventObj.transform.Find ("fire").gameObject.SetActive (false);

		GameObject smoke = GameObject.Instantiate (Resources.Load ("effects/steamEffects") as GameObject, this.transform.position + new Vector3 (0.0f, 0.0f, 0.0f), Quaternion.identity);
		smoke.transform.eulerAngles = new Vector3 (-90f, 0, 0);
		Destroy (smoke, 2);

		ea.active = false;
	}
	public void fireOn(){
		this.GC.playSE (61);
		this.ea.eventObj.transform.Find ("fire").gameObject.SetActive (true);
		ea.active = true;
	}
}
