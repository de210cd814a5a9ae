/*
 * Recolors the attached Text each time more than 0.02 seconds have passed, stepping through
 * GM.CARDCOLOR indices 0 to 6 and then back to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class textRainbow : MonoBehaviour {
	Text tx;
	int c;
	float tm;

	void Start () {
		tx = GetComponent<Text>();
		tm = 0;
		c = 0;
	}

	void Update () {
		tm += Time.deltaTime;
		if(tm > 0.02f){
			tx.color = GM.CARDCOLOR[c];
			c++;
			if(c > 6){
				c = 0;
			}
			tm = 0;
		}
	}

}
