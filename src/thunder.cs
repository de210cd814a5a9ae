/*
 * Lightning strike that removes itself after 0.6 seconds, sends the player 25 to 34 damage on
 * contact, and through breakMapChip may turn a map tile into a pit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class thunder : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Destroy (this.gameObject,0.6f);
	}
	
	public void breakMapChip(int x,int y,int chipno,gameController GC){
		int xy = x + y * GC.newdungeon.map.xsize;
		// Collapses only on a 1-in-3 roll, inside the map with x and y above 0, matching chipno,
		// and not on the player's tile; x 3, y 2 on a 10-wide map gives index 23.
		if (x > 0 && x < GC.newdungeon.map.xsize && y > 0 && y < GC.newdungeon.map.ysize && GC.newdungeon.map.mapchip[xy]==chipno&&Random.Range(0,3)==0&&xy!=GC.playerScript.x+GC.playerScript.y*GC.newdungeon.map.xsize) {
			GC.newdungeon.map.mapchip[xy]=0;
			GC.newdungeon.map.pitfall[xy]=true;
			GC.newdungeon.map.walkable[xy]=false;
			Destroy(GC.newdungeon.mapMeshGroup.transform.Find("mp"+xy).gameObject);
			Destroy(Instantiate(Resources.Load("effects/stoneCollapse2") as GameObject, new Vector3(x*1.6f,0f,y*-1.6f), Quaternion.Euler(0, 0, 0)),1.2f);
			GC.playSE(14);
		}
	}

	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.CompareTag ("Player")) {
			other.SendMessage("attackedFromMonster",Random.Range(25, 35));
		}
	}
}
