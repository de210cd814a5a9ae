/*
 * A full-screen overlay that fades in and out by tweening its CanvasGroup alpha with LeanTween,
 * optionally showing a "connect" icon and a text line. Each show overload sets GM.blackScreenON
 * true, and each finished hide sets it false. One callback slot is shared by fade-in and fade-out,
 * so storing a new callback replaces one still pending. showConnecting makes hide(float) shrink
 * the icon instead of fading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class blackScreen : MonoBehaviour {
	public CanvasGroup screen;
	public gameController GC;
	public bool nowBlack;
	/// <summary>
	/// Set only by showConnecting and cleared by every other show overload; hide(float) reads it to
	/// pick the icon shrink or the alpha fade.
	/// </summary>
	bool connectingMode;

	// Use this for initialization
	void Start () {
		screen = this.gameObject.GetComponent<CanvasGroup> ();
		GC = GameObject.Find ("gameController").GetComponent<gameController>();
    }

    public string StackInfo;

	
	public void show(Color col){
		this.GetComponent<Image>().color=col;
		show ();
	}

	public void showConnectIcon(Color col){
		this.transform.Find ("connect").gameObject.SetActive (true);
		this.GetComponent<Image>().color=col;
		show ();
	}


	public void show(){
		this.transform.Find("Text").GetComponent<Text>().text="";
		// Fetched again because Start runs only after the object first becomes active, so show can
		// be reached before Start has cached these.
		screen = this.gameObject.GetComponent<CanvasGroup> ();
		GC = GameObject.Find ("gameController").GetComponent<gameController>();
		nowBlack = true;
		screen.alpha = 1f;
		this.gameObject.SetActive (true);
		connectingMode=false;
		GM.blackScreenON=true;
	}

	public void show(float time,float bl){
		GM.blackScreenON=true;
		this.transform.Find("Text").GetComponent<Text>().text="";
		this.gameObject.SetActive (true);
		// nowBlack becomes true only in endShow, when the 0-to-1 alpha tween completes.
		LeanTween.value (this.gameObject, 0, 1, time ).setOnUpdate(animeAlpha).setOnComplete(endShow);
		connectingMode=false;
	}

	public void show(float time){
		GM.blackScreenON=true;
		this.transform.Find("Text").GetComponent<Text>().text="";
		this.gameObject.SetActive (true);
		LeanTween.value (this.gameObject, 0, 1, time ).setOnUpdate(animeAlpha).setOnComplete(endShow);
		connectingMode=false;
	}
	
	/// <summary>
	/// Once the screen is fully covered, calls preMakeMap if the dungeon has makeMapStop set.
	/// </summary>
	public void endShow(){
		nowBlack = true;
		if (GC.newdungeon != null && GC.newdungeon.makeMapStop) {
			GC.newdungeon.preMakeMap();
		}
	}

	dialogCallback _savedCallback;

	public delegate void dialogCallback();
	private dialogCallback savedCallback {
		get{ return _savedCallback;}
		set{ _savedCallback = value;}
	}


	public void show(dialogCallback Callback,float time){
		show (Callback, time, 1f,false,"");
		connectingMode=false;
		GM.blackScreenON=true;
	}

    public void show(dialogCallback Callback, float time, float bl, bool loadicon, string tx)
    {
		this.gameObject.SetActive (true);
		savedCallback = Callback;
		this.transform.Find("Text").GetComponent<Text>().text=tx;
        // With time 0 there is no tween: alpha jumps to 1 and the callback runs before this method
        // returns, before connectingMode and GM.blackScreenON are assigned below.
        if (time == 0)
        {
            screen.alpha = 1f;
            if (savedCallback != null)
            {
                dialogCallback cb = savedCallback;
                savedCallback = null;
                cb();
            }
        }
        else
        {
            // This path ends in endShowCallback, not endShow, so nowBlack is not set.
            LeanTween.value(this.gameObject, 0, 1, time).setOnUpdate(animeAlpha).setOnComplete(endShowCallback);
        }
		connectingMode=false;
		GM.blackScreenON=true;
	}

	public void showConnecting(dialogCallback Callback){
		connectingMode=true;
		this.gameObject.SetActive (true);
		savedCallback = Callback;
		this.transform.Find ("connect").gameObject.SetActive (true);
		// The image turns transparent so only the icon shows; it grows from 0.3 to full scale
		// while alpha rises, both over 0.25 seconds.
		this.gameObject.GetComponent<Image> ().color = new Color (0, 0, 0, 0);
		this.transform.Find ("connect").transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
		LeanTween.scale (this.transform.Find ("connect").gameObject, new Vector3 (1f, 1f, 1f), 0.25f).setEase (LeanTweenType.easeOutCubic);
		LeanTween.value(0, 1, 0.25f).setOnUpdate(animeAlpha).setOnComplete(endShowCallback);
		GM.blackScreenON=true;
	}

	public void endShowCallback(){
		if (savedCallback != null) {
			dialogCallback cb = savedCallback;
			// Cleared before the call so each callback fires once.
			savedCallback = null;
			cb();
		}
	}

	/// <summary>
	/// Instant; no callback runs, and savedCallback and nowBlack are left unchanged.
	/// </summary>
	public void hide()
	{
		this.gameObject.SetActive (false);
		this.transform.Find ("connect").gameObject.SetActive (false);
		this.GetComponent<Image>().color=new Color(0,0,0,1);
		GM.blackScreenON=false;

	}

	public void hideConnecting(dialogCallback Callback){
		savedCallback = Callback;
		hideSt (0.2f);
	}

	public void hideConnecting(){
		// Clears any pending callback so endFade fires nothing.
		savedCallback = null;
		hide (0.2f);
	}

	void hideSt(float time){
		LeanTween.scale (this.transform.Find ("connect").gameObject, new Vector3 (0.3f, 0.3f, 0.3f), time ).setEase(LeanTweenType.easeInCubic).setOnComplete(endFadeConnect);
	}
	void endFadeConnect(){
		GM.blackScreenON=false;
		endFade ();
	}
	
	public void hide(dialogCallback Callback,float time)
	{
		savedCallback = Callback;
		hide (time);


	}
    
	public void hide(float time){
		// In connecting mode alpha is not tweened; endFade then deactivates the whole object.
		if(connectingMode){
			LeanTween.scale (this.transform.Find ("connect").gameObject, new Vector3 (0.3f, 0.3f, 0.3f), time ).setEase(LeanTweenType.easeInCubic).setOnComplete(endFade);
		}else{
			LeanTween.value (this.gameObject, 1, 0, time ).setOnUpdate(animeAlpha).setOnComplete(endFade);
		}
	}

	public void hide(float time,float waittime){
		StartCoroutine(LateStart(time,waittime));
	}

	public void endFade(){
		GM.blackScreenON=false;
		nowBlack = false;
		this.gameObject.SetActive (false);
		this.transform.Find ("connect").gameObject.SetActive (false);
		this.GetComponent<Image>().color=new Color(0,0,0,1);

		// The slot is cleared before the call, so a callback that stores a new one for its own
		// show or hide keeps it.
		if (savedCallback != null) {
			dialogCallback cb = savedCallback;
			savedCallback = null;
			cb();
		}
		this.GetComponent<Image>().color=new Color(0f,0f,0f,1f);

	}


	void animeAlpha (float value) {
		screen.alpha = value; 
    }

	
	/// <summary>
	/// The game flags and startPlayer are set right after the fade-out starts, not when it ends.
	/// </summary>
	IEnumerator LateStart(float time,float waittime){
		yield return new WaitForSeconds(waittime);
		hide (time);
        GC.stopMonster = false;
        GC.nowPlaying = true;
        GC.pause = false;
		GC.playerScript.startPlayer ();
	}
}
