/*
 * Drives the top-down orthographic camera: each frame while playing outside 3D mode it looks at
 * cameraTarget from x cx, height ty and z -26 plus any shake, and eases height and orthographic
 * size toward toY and toOrtho. changeViewOn zooms out to an overview; changeViewOff returns to the
 * resting values that setParam and setOrth derive from GM.viewRotMode and GM.Landscape.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class camera : MonoBehaviour {
	private GameObject target;
	private Transform nowTarget;
	private gameController GC;
	public float OrthographicSize;
	public float toOrtho;

	public float originalY = 20f;
	public float toY, ty, stY;
	/// <summary>
	/// Resting heights picked by setParam: Y1 with GM.viewRotMode set, Y2 otherwise.
	/// </summary>
	int Y1 = 28, Y2 = 42;

	float elapsedTime;
	public float OrthographicSizeOrigin;

	public int layer;
	public int[] intLayer = new int[6];
	public int[] monLayer = new int[6];

	bool shake;
	public float shakeDuration, decreaseFactor = 1f;
	float t, rate;
	Vector3 shakeTrans;
	bool timemode;
	public float cx = 10;

	void Start()
	{
		target = GameObject.Find("cameraTarget");
		GameObject cont = GameObject.Find("gameController");
		GC=cont.GetComponent<gameController>();
	}

	public void initLayer(){
	}
	public void changeLayer(int l){
	}

	public void initialize(){
		if(!GM.viewMode3D){
			setViewmode ();
			shakeDuration = 0;
			Camera.main.orthographic=true;
			setOrth ();
			// Above 1 so the timed height ease in Update stays idle until a view change resets
			// elapsedTime to 0.
			elapsedTime = 1.1f;
			target.GetComponent<cameraTarget>().initPosition();
			this.transform.LookAt (target.transform);
			this.transform.localPosition = new Vector3(cx,ty,-26.0f);
			this.gameObject.GetComponent<Camera> ().orthographicSize = toOrtho;
		}
	}
	public void setViewmode(){
		if (!GM.viewMode3D) {
			setParam ();
			Camera.main.orthographicSize=OrthographicSize;
		}
	}
	void setParam(){
		toY = ty = originalY = GM.viewRotMode ? Y1 : Y2;
		setOrth ();
	}
	public void setOrth(){
		if (!GM.viewMode3D) {
			// Example: with viewRotMode off and GM.Landscape 1, all three sizes become 10 - 4 = 6.
			OrthographicSize = toOrtho = OrthographicSizeOrigin = GM.viewRotMode ? GM.OrthographicSize - GM.Landscape * 3 : 10 - GM.Landscape * 4;
            Y1 = 28;
            Y2 = 42;
        }
	}

	public void shakeStart(float duration){
		// A request while already shaking is ignored and does not extend the shake.
		if (!GM.viewMode3D && !GM.viewMode && !shake) {
			shakeDuration = duration;
			shake = true;
		}
	}


	void Update () {
		if (GC.nowPlaying&&!GM.viewMode3D) {
			if(shake){
				if(shakeDuration>0f){
					// A fresh offset within radius 0.2 each frame; once shakeDuration runs out the
					// offset returns to zero.
					shakeTrans = Random.insideUnitSphere*0.2f;
					shakeDuration -= Time.deltaTime*decreaseFactor;
				}else{
					shakeDuration = 0f;
					shakeTrans =new Vector3(0f,0f,0f);
					shake=false;
				}
			}
			this.transform.LookAt(target.transform);
			// Rebuilt from cx, ty and -26 each frame, so shake offsets never accumulate.
			this.transform.localPosition = new Vector3(cx,ty,-26.0f)+shakeTrans;
			if(timemode){
				if(elapsedTime<=1){
					ty = this.transform.localPosition.y;
					elapsedTime += Time.deltaTime;
					// t reaches 1 after 0.3 seconds and rate is a smoothstep: at 0.15 seconds t
					// and rate are 0.5, so ty is halfway from stY to toY; afterwards ty holds toY
					// until elapsedTime passes 1.
					t = elapsedTime / 0.3f;
					if(t > 1) t = 1;
					rate = t * t * (3 - 2 * t);
					ty = stY * (1-rate) + toY * (rate);
					this.transform.localPosition = new Vector3(this.transform.localPosition.x, ty, this.transform.localPosition.z);
				}
				// Closes 30% of the remaining gap each frame; a size of 10 heading to 30 becomes
				// 16, then 20.2.
				this.gameObject.GetComponent<Camera> ().orthographicSize+=(toOrtho-this.gameObject.GetComponent<Camera> ().orthographicSize)*0.3f;
			}else{
				ty = this.transform.localPosition.y;
				ty+=(toY-ty)*0.3f;
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, ty, this.transform.localPosition.z);
				this.gameObject.GetComponent<Camera> ().orthographicSize+=(toOrtho-this.gameObject.GetComponent<Camera> ().orthographicSize)*0.3f;
			}
			// The right stick shifts the look target by up to 10 units on x and z.
			target.GetComponent<cameraTarget>().setOffset(new Vector3(10*GC.Player0.GetAxis("RHORIZON"),0f,10*GC.Player0.GetAxis("RVIRTICAL")));
		}
	}
	public void setPos(){
		if (!GM.viewMode3D) {
			Debug.Log("<color=red>daljdalkdjaslk</color>");
			setViewmode ();
			this.transform.LookAt (target.transform);
			this.transform.localPosition = new Vector3 (cx, ty, -26.0f);
		}
	}


	public void changeViewOn(){
		if (!GM.viewMode&&!GM.viewMode3D&&!GC.playerScript.nowMoving && !GC.playerScript.attack) {
				timemode=true;
				GM.viewMode = true;
				toOrtho = 30 - GM.Landscape * 4;
				toY = 60f;
				stY = this.transform.localPosition.y;
				elapsedTime = 0f;
			}
	}
	public void changeViewOn(float p){	//p:0~1
		if (!GM.viewMode3D&&!GC.playerScript.nowMoving && !GC.playerScript.attack) {
			// The per-frame ease, not the timed one, lets the camera follow a p that keeps
			// changing.
			timemode=false;
			GM.viewMode = true;
			// With OrthographicSizeOrigin 10, GM.Landscape 0 and p 0.5, toOrtho is 20; with
			// originalY 42, toY is 51.
			toOrtho = OrthographicSizeOrigin+(30f-OrthographicSizeOrigin - GM.Landscape * 4)*p;
			toY = originalY + (60f-originalY)*p;
			stY = this.transform.localPosition.y;
			elapsedTime = 0f;
			target.GetComponent<cameraTarget>().setOffset(new Vector3(0f,0f,0f));
		}
	}
	public void changeViewOff(){
		if (GM.viewMode) {
			timemode=true;
			// Captured before setParam resets ty, toY and toOrtho to resting values, so the timed
			// ease starts from the current height.
			stY = this.transform.localPosition.y;
			elapsedTime = 0f;
			GM.viewMode = false;
			setParam ();
		}
	}

	public void checkViewRot(){
		saveViewRot ();
		GM.viewMode = false;
	}

	public void clickDummy(){
		GM.viewMode = true;
	}	

	/// <summary>
	/// Flips the rotation mode, reapplies resting values, then notifies the player script and
	/// config panel.
	/// </summary>
	public void saveViewRot(){
		GM.viewRotMode = !GM.viewRotMode;
		setViewmode ();
		GC.playerScript.viewModeChange ();
		GC.mainController.configPanel.saveViewRotMode ();
	}



    void endView(){
	}
	void UpdateHandler(float value) {
		this.gameObject.GetComponent<Camera> ().orthographicSize = value; 
	}

	public void change3D(){
		if (!GM.viewMode3D) {
			GM.viewMode3D = true;
			GC.playerScript.change3Dcam ();
		} else {
			GM.viewMode3D = false;
			GC.playerScript.change3Dcam ();
		}
	}
}
