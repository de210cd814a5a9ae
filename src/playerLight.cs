using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class playerLight : MonoBehaviour {
	public GameObject Player;
	public float x, z;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Copies local coordinates, which match only when the light and the player share a parent.
		// The height is fixed at 8.
		this.transform.localPosition=new Vector3(Player.transform.localPosition.x+x,8f,Player.transform.localPosition.z+z);
	}
}
