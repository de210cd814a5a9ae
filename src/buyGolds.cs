using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Floating purchase text that rises and then destroys itself.
/// </summary>
public class buyGolds : MonoBehaviour {
	Vector2 localPos;
	// Use this for initialization
	void Start () {
		this.transform.localScale = new Vector3(1f,1f,1f);
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void setPosition(string tx){
		this.GetComponent<Text>().text=tx;
		// Scale is reset here too, because this can run before Start.
		this.transform.localScale = new Vector3(1f,1f,1f);

		// Rises from -900 to -200 over 1.5 s, then is destroyed.
		this.GetComponent<RectTransform>().localPosition=new Vector3(0,-900,0);
		LeanTween.moveLocal(this.gameObject, new Vector3(0, -200, 0), 1.5f).setOnComplete(endAnime);

	}

	public void setPositionTownmap(string tx){
		this.GetComponent<Text>().text=tx;
		this.transform.localScale = new Vector3(1f,1f,1f);
		// The townmap variant rises 400 units, from -200 to 200.
		this.GetComponent<RectTransform>().localPosition=new Vector3(0,-200,0);
		LeanTween.moveLocal(this.gameObject, new Vector3(0, 200, 0), 1.5f).setOnComplete(endAnime);

	}


	void endAnime(){
		Destroy (this.gameObject);
	}



	IEnumerator LateStart(float time){
		yield return new WaitForSeconds(time); 
		Destroy (this.gameObject);
	}
}
