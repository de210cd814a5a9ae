/*
 * Scrolls the main texture sideways at 0.005 units per second, wrapping to 0 past 0.063.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class m12water : MonoBehaviour {
	public Material material;
	float x;
	void Start () {
		x=0f;
	}
	
	void Update () {
		material.SetTextureOffset("_MainTex", new Vector2(x, 0f));
		x+=0.005f*Time.deltaTime;
		if(x > 0.063f)x=0.0f;
	}
}
