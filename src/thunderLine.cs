using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class thunderLine : MonoBehaviour {
	Material m;
	float scr;
	// Use this for initialization
	void Start () {
		m = this.gameObject.GetComponent<Renderer> ().material;
		scr = Random.Range (0, 1);
	}
	
	// Update is called once per frame
	void Update () {
		m.SetTextureOffset("_MainTex", new Vector2(0, scr));
		// Grows by 0.1 per frame, so scroll speed follows frame rate.
		scr += 0.1f;
	}
}
