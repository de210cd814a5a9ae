/*
 * Drag handle on a bar that sets the map camera's orbit angle. The handle's anchored x runs from
 * -145 to 148 (a span of 293). Each drag event converts the pointer to that range, and
 * cameraRotation places mapCamera on a circle of radius 24 at height cameraY, facing
 * mapCameraTarget.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class barZoom : MonoBehaviour
	, IBeginDragHandler
	, IDragHandler
	, IEndDragHandler{


	public float original_Y;

	public GameObject mapCamera;
	public GameObject mapCameraTarget;

	public float cameraY=22f;
	public float cameraAngle;

	float x;







	// Use this for initialization
	void Awake () {
		
	}

	public void OnBeginDrag (PointerEventData ped)
	{
		original_Y = transform.GetComponent<RectTransform>().position.y;
	}

	public void OnDrag (PointerEventData ped)
	{
		changePos(ped.position);
		changeSetting();
	}

	public void OnEndDrag (PointerEventData ped)
	{	
		changePos(ped.position);
		changeSetting();
	}

	//X座標を設定
	void changePos(Vector2 pos){

		// Scales the pointer to a 960-wide reference, clamps it to 340..630 and subtracts 485: on
		// a 1920-wide screen, pointer x 1000 gives 500 and then 15.
		float bairitu = 960f/Screen.width ;
		pos *= bairitu;
		pos.y = -5f;
		pos.x = Mathf.Clamp(pos.x ,340f , 630f);

		pos.x = pos.x -340f -145f;
		GetComponent<RectTransform>().anchoredPosition = pos;

	}


	public void setPositionFromData(float percent){

		if(percent >=1f)percent = 1f;
		if(percent <=0f)percent = 0f;

		// Percent is clamped to 0..1 and mapped to x, with 0 giving -145 and 1 giving 148.
		GetComponent<RectTransform>().anchoredPosition = new Vector2(percent*293 - 145,-5);

		changeSetting();
	}

	public void addPercent(float p){
			
			// Reads the current percent back from x, adds p, and lets setPositionFromData clamp
			// and apply it.
			float per = (GetComponent<RectTransform>().anchoredPosition.x+145)/293;
			Debug.Log(per + " " + p);
			per +=p;
			Debug.Log(p);				
			setPositionFromData(per);
		
	}

	public float getDataFromPosition(){
		// Runs the opposite way to setPositionFromData: the left end gives about 1 and the right
		// end about 0.
		return 1 - (GetComponent<RectTransform>().anchoredPosition.x +146)/293 ;
	}

	public void changeSetting(){
		cameraRotation();
	}

	public void cameraRotationInit(){
		cameraAngle = 1;
		setPositionFromData(cameraAngle);
	}

	public void cameraRotation(){
		
		// Angle in degrees = data * -69 - 67, so data 1 gives -136 and data 0 gives -67; x and z
		// then lie on the radius-24 circle.
		float rad = (getDataFromPosition() * -69f - 61 - 6) * Mathf.PI / 180f;
		float x = Mathf.Cos(rad) * 24;
		float y = Mathf.Sin(rad) * 24;

		mapCamera.transform.localPosition = new Vector3(x, cameraY, y) ;
		mapCamera.transform.LookAt(mapCameraTarget.transform.localPosition + new Vector3(-0.8f , 0 , 0.8f));

	}
}
