/*
 * The point the orthographic camera looks at: each frame it closes 20% of the gap to the player's
 * position plus the stick offset, shifted +1 on z and offsetX on x.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class cameraTarget : MonoBehaviour {
	GameObject player;
	Vector3 toPosition;

	Vector3 offseXZ;
	public float offsetX=-0.5f;
	void Start () {
		player = GameObject.Find("playerController");
	}		

	void Update () {
		if (player == null) {
			return;
		}
		toPosition = player.transform.position+offseXZ;
		toPosition.z += 1;
		toPosition.x += offsetX;
		this.transform.position += (toPosition - this.transform.position) * 0.2f;
	}
	public void setPosition(){
		// Snaps without the stick offset.
		toPosition = player.transform.position;
		toPosition.z += 1;
		toPosition.x += offsetX;
		this.transform.position = toPosition;
	}
	public void initPosition(){
		offseXZ=new Vector3(0,0,0);
		// Clears the offset, reads localPosition with a fixed -0.5 instead of offsetX, and snaps
		// so the camera starts without easing.
		toPosition = player.transform.localPosition;
		toPosition.z += 1;
		toPosition.x -=0.5f;

		this.transform.position = toPosition;
		
	}
	public void setOffset(Vector3 ofs){
		offseXZ=ofs;
	}
}
