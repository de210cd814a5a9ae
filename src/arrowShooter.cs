/*
 * Cycles a needle trap: it stays down for a configured interval, rises for 0.85 seconds, then
 * drops back, and damages a player touching its trigger at most once while the hit flag is set.
 * initialize must run before Update, which reads the controller it looks up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class arrowShooter : MonoBehaviour {
	private gameController GC;
	private int damege;
	private float interval;
	private float timer;
	private bool nowon;
	private Animator needle;
	private bool hitted;

	void start () {
		interval = 100.0f;
	}	
	public void initialize(Vector3 param){
		GameObject gameController = GameObject.Find ("gameController");
		GC = gameController.GetComponent<gameController> ();
		// param.y is in tenths of a second, so 20 keeps the needle down for 2 seconds.
		interval = param.y / 10;
		damege = (int)param.z;
		timer = 0;
		needle = this.transform.GetComponent<Animator> ();
		nowon = false;
		hitted = false;
	}
	// Update is called once per frame
	void Update () {
		if (!GC.pause) {
			timer += Time.deltaTime;
		}
		if (nowon) {
			if (timer > 0.85f) {
				needle.SetBool ("up", false);		//ひっこむ。
				timer = 0;
				nowon = false;
				// After a hit, further hits stay blocked until 0.3 seconds after the needle
				// retracts.
				if (hitted) {
					StartCoroutine (timerEvent (0.3f));	//すぐには起きあがれない
				}
			}
		} else {
			if (timer > interval) {
				needle.SetBool ("up", true);	//出てくる
				timer = 0;
				nowon = true;
				//0.85の間にheroコライダーが乗ったらアウっと
			}
		}
	}
	void OnTriggerEnter(Collider other){
		if (other.gameObject.CompareTag ("Player")) {
			if (!hitted) {
				hitted = true;
				other.SendMessage ("attackedFromMonster", damege);
			}
		}
	}
	IEnumerator timerEvent(float time){
		yield return new WaitForSeconds (time);
		hitted = false;
	}

}
