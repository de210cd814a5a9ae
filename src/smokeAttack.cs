/*
 * Deals distance-scaled smoke damage to the player and breaks boxes that enter its trigger.
 */
using UnityEngine;

public class smokeAttack : MonoBehaviour {
	int damage;
	bool destroyFlg;
	// Use this for initialization
	void Start () {
		Destroy (this.gameObject,1);
		// The component goes after 0.4 s and the object after 1 s, so hits only count early.
		Destroy (this, 0.2f * 2);
	}

	public void initialize(int damage,bool destroyFlg){
		this.destroyFlg = destroyFlg;
		this.damage = damage;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.CompareTag ("Player")) {
			// Example: damage 100 at distance 2 gives 100 * 0.7 = 70; beyond about 6.67 units the
			// result is negative and becomes 0.
			int d = (int)(damage * (1 - (Vector3.Distance (other.gameObject.transform.position, transform.position) * 0.15f)));
			d = d < 0 ? 0 : d;
			other.GetComponent<playerController> ().attackedFromMonster (d);
		}else if(other.gameObject.CompareTag("icebox")){
			other.GetComponent<box> ().broke (-1);	
		}else if(destroyFlg && other.gameObject.CompareTag("brokable")){
			other.gameObject.GetComponent<brokable> ().broke ();
		}
	}

}
