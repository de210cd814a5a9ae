/*
 * Runs an explosion that scales its "bom_fbx" child to 2.8 in 0.1 s and removes itself 0.5 s after
 * initialize. Monsters entering its trigger get attackedFromPlayer with its damage, which is 500
 * unless initializeMeteo sets another value. Brokable objects are sent broke.
 */
using UnityEngine;

public class itemBomMeteo2 : MonoBehaviour {

	private int damage = 500,bomID;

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
		LeanTween.scale (o, new Vector3 (2.8f, 2.8f, 2.8f), 0.1f).setEase (LeanTweenType.easeOutQuad);
		Destroy( gameObject, 0.5f );
		Destroy (this, 0.5f );
	}


	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		if (bomID == 0) {
			bomID = Random.Range (1, 99999);
		}
		if (other.gameObject.CompareTag ("monster")) {
			other.SendMessage ("attackedFromPlayer", damage);
		}
		else if (other.gameObject.CompareTag ("brokable")) {
			other.SendMessage ("broke");

		}

	}
}
