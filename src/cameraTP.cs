/*
 * Third-person camera for 3D view mode: each frame while playing, its local position and X
 * rotation close 30% of the gap to their targets. changeViewOn(p) moves the targets toward a
 * higher, steeper pose; changeViewOff restores the original.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cameraTP : MonoBehaviour {
	private gameController GC;
	public float toRot,nowRot,originalRot = 6.1f,topRot = 48.8f;
	public Vector3 toPos,nowPos,originalPos = new Vector3(0,2.66f,-3.61f),topPos = new Vector3(0,11,-3.61f);

	// Use this for initialization
	void Start () {
		GameObject gameCon = GameObject.Find("gameController");
		GC=gameCon.GetComponent<gameController>();
		init();
		
	}

	void init(){
		toPos = originalPos;
		toRot = originalRot;
		nowRot = originalRot;
		nowPos = originalPos;
		this.transform.localPosition=originalPos; 
		this.transform.localRotation=Quaternion.Euler (originalRot, 0, 0); 
	}
	void Update () {
		if (GC.nowPlaying) {
			nowPos += (toPos - nowPos) * 0.3f;
			this.transform.localPosition=nowPos; 
			nowRot += (toRot - nowRot) * 0.3f;
			this.transform.localRotation=Quaternion.Euler (nowRot, 0, 0); 
		}
	}


	public void changeViewOn(){
		// Starts only from non-view mode; the overload still needs 3D mode and an idle player.
		if (!GM.viewMode) {
			changeViewOn(1f);
		}
	}

	public void changeViewOn(float p){
		if (GM.viewMode3D &&!GC.playerScript.nowMoving && !GC.playerScript.attack) {
			GM.viewMode = true;
			// For p 0.5 the target is y 6.83 at 27.45 degrees.
			toPos = originalPos+(topPos-originalPos)*p;
			toRot = originalRot+(topRot-originalRot)*p;
		}
	}
	public void changeViewOff(){
		if(GM.viewMode){
			GM.viewMode = false;
			toPos = originalPos;
			toRot = originalRot;
		}
	}
}
