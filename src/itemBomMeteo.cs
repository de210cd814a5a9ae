/*
 * Runs an explosion that grows to scale 2.8 in 0.1 s and is destroyed after 0.5 s. Any Player
 * entering its trigger meanwhile gets attackedFromMonster with its damage, which is 100 unless
 * initializeMeteo sets another value.
 */
using UnityEngine;

public class itemBomMeteo : MonoBehaviour {

	private int damage = 100;

	// Use this for initialization
	void Start () {
	
	}
	public void initializeMeteo( int damage ) {
		this.damage = damage;
		gameObject.SetActive (true);
		initialize ();
	}
	public void initialize() {
		GameObject o = transform.Find ("bom_fbx").gameObject;
		LeanTween.scale (gameObject, new Vector3 (2.8f, 2.8f, 2.8f), 0.1f).setEase (LeanTweenType.easeOutQuad);
		Destroy( gameObject, 0.5f );
		Destroy (this, 0.5f );
	}


	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag ("Player")) {
			other.SendMessage ("attackedFromMonster", damage);
		}
	}
}
