using UnityEngine;

public class DestroyParticle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Needs a ParticleSystem on this object. It is destroyed once no particles remain alive.
	/// </summary>
	void LateUpdate(){
		if (!this.GetComponent<ParticleSystem>().IsAlive()) {
			GameObject.Destroy(this.gameObject);
		}
	}

}
