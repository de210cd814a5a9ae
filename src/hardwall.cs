/*
 * Passes a bomb hit to the gameController as its stored eventAction. With no event stored, the hit
 * is ignored.
 */
using UnityEngine;

public class hardwall : MonoBehaviour {

	private gameController GC;
	private eventAction ea;

	// Use this for initialization
	void Start () {
	
	}

	public void initialize( eventAction ea,gameController gc ) {
		GC = gc;
		this.ea = ea;
	}

	public void bomCollision() {
		if (ea != null) {
			GC.actionEvent (ea);
		}
	}
}
