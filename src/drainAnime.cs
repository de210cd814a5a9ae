/*
 * Small UI effects that fly along a LeanTween spline from a start through a randomized middle
 * point to a fixed HUD spot, then destroy themselves. Each spline repeats its first and last
 * points because LeanTween uses the end points as control points, so the path truly starts and
 * ends there. initialize(int) paths end in endAnime2; paths given a gameController end in
 * endAnimeCoin, which plays sound 24 through it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class drainAnime : MonoBehaviour {
	Transform targetTrans;
	Vector3 localPos;
	gameController GC;
	// initialize(int) kinds
	public enum DrainTarget { Blood = 1, Coin = 2 }

	// Use this for initialization
	void Start () {
		
	}
	
	public void initSet(){
	}


	public void setPositionBlood(Transform trans){
		// Projects the world position to screen pixels and places the object there before case 1
		// reads its local position.
		localPos= (Vector3)RectTransformUtility.WorldToScreenPoint (Camera.main, trans.position);
		this.transform.position=localPos;	
		initialize(1);
	}

	public void initialize(int kind){
		Vector3 startPos, toPos, eligPos;
		switch(kind){
		// Starts where the object already is; landscape ends 50 units in from the top-left corner,
		// e.g. (-910, 490) for 1920 by 1080.
		case 1:		//startPos
			startPos=this.transform.localPosition;
			if (GM.Landscape == 0) {
				toPos = new Vector3 (Random.Range (-350f, -100f), Random.Range (GM.ScreenHeight / 4 - 200, GM.ScreenHeight / 4 - 100), 0f);
				eligPos = new Vector3 (-420, -104 + GM.ScreenHeight / 2, 0f);
			} else {
				toPos = new Vector3 (Random.Range (-400f, -300f), Random.Range (150, 250), 0f);
				eligPos = new Vector3 (GM.ScreenWidth / 2 * -1 + 50, GM.ScreenHeight / 2 - 50, 0f);
			}
			// Random 0.8 to 1 second duration with an ease-in, so the motion speeds up toward the
			// end.
			LeanTween.moveSplineLocal(this.gameObject, new Vector3[]{ startPos, startPos, toPos, eligPos, eligPos },Random.Range(0.8f,1f)).setEase(LeanTweenType.easeInQuad).setOrientToPath (false).setOnComplete(endAnime2);
			break;
		// Starts from the local origin and ends bottom-left; any other kind starts no tween and
		// schedules no destroy.
		case 2:		//startPos
			startPos=new Vector3(0,0,0);
			if (GM.Landscape == 0) {
				toPos = new Vector3 (Random.Range (-100f, 300f), Random.Range (GM.ScreenHeight / 4 - 200, GM.ScreenHeight / 4 - 100), 0f);
				eligPos = new Vector3 (-400, -1*GM.ScreenHeight/2, 0f);
			} else {
				toPos = new Vector3 (Random.Range (-100f, 300f), Random.Range (GM.ScreenHeight / 4 - 200, GM.ScreenHeight / 4 - 100), 0f);
				eligPos = new Vector3 (GM.ScreenWidth / 2 * -1 + 30, GM.ScreenHeight / 2 * -1 + 30, 0f);
			}
			this.transform.localPosition=startPos;
			LeanTween.moveSplineLocal(this.gameObject, new Vector3[]{ startPos, startPos, toPos, eligPos, eligPos },Random.Range(0.8f,1f)).setEase(LeanTweenType.easeInQuad).setOrientToPath (false).setOnComplete(endAnime2);
			break;
		}

	}


	public void initialize(gameController GC){	//menu enemy list
		// GC must be set before the tween because endAnimeCoin uses it.
		this.GC = GC;
		Vector3 startPos=new Vector3(-300f,-100f,0f);	//startPos

		Vector3 toPos = new Vector3 (Random.Range (-200f, -50f), Random.Range (20, -100), 0f);
		Vector3 eligPos = new Vector3(175,-290,0f);	//const

		this.transform.position=startPos;
		LeanTween.moveSplineLocal(this.gameObject, new Vector3[]{ startPos, startPos, toPos, eligPos, eligPos },Random.Range(0.8f,1f)).setEase(LeanTweenType.easeInQuad).setOrientToPath (false).setOnComplete(endAnimeCoin);
	}

	public void initGC(gameController GC,Vector3 startPos){	//enemy
		this.GC = GC;
		Vector3 p1=startPos;

		Vector3 p3,p2=this.transform.position;
		// Midpoint of start and current position, shifted by up to a tenth of screen width and
		// height: on 1000 by 2000, start (0,0) and end (200,400) give x 0..200, y 0..400.
		p3=((p1 + p2) / 2)+new Vector3(Random.Range(-1f,1f) * Screen.width / 10, Random.Range(-1f,1f) * Screen.height / 10);
		Vector3 p4 = p2;
		
		this.transform.position=p1;
		LeanTween.moveSplineLocal(this.gameObject, new Vector3[]{ p1, p1, p3, p4, p4 },Random.Range(0.8f,1f)).setEase(LeanTweenType.easeInQuad).setOrientToPath (false).setOnComplete(endAnimeCoin);
	}


	public void initializeMine(gameController GC,float x){	//bag button
		this.GC = GC;
		Vector3 p1,p3,p4;		//bag button
		if (GM.Landscape == 0) {
			// x is a fraction of the long side; portrait with screenShort 1080, screenLong 1920
			// and x 0.5 starts at (864, 960) and ends at (302.4, 1113.6).
			p1=new Vector3(GM.screenShort *0.8f, GM.screenLong*x, 0f);
			p3= new Vector3(Random.Range(GM.screenShort *0.4f, GM.screenShort *0.6f),Random.Range(GM.screenLong*0.85f, GM.screenLong*0.95f),0f);
			p4 = new Vector3(GM.screenShort*0.28f,GM.screenLong*0.58f,0f);
		} else {
			p1=new Vector3(GM.screenLong*x,GM.screenShort *0.65f,0f);
			p3= new Vector3(Random.Range(GM.screenLong*0.4f,GM.screenLong*0.6f),Random.Range(GM.screenShort *0.7f,GM.screenShort*0.75f),0f);
			p4 = new Vector3(GM.screenLong*0.38f,GM.screenShort*0.88f,0f);
		}
		
		this.transform.position=p1;
		// moveSpline works on world positions, unlike the local-space paths above.
		LeanTween.moveSpline(this.gameObject, new Vector3[]{ p1, p1, p3, p4, p4 },Random.Range(0.8f,1f)).setEase(LeanTweenType.easeInQuad).setOrientToPath (false).setOnComplete(endAnimeCoin);
	}


	void endAnime2(){
		Destroy (this.gameObject);
	}



	void endAnimeCoin(){
		GC.playSE(24);
		Destroy (this.gameObject);

	}
}
