/*
 * Handles an arrow from the player or a monster that flies along one of four axes at 18 units a
 * second and reacts to what it touches by the collider's tag. initialize sets the heading and
 * increments GM.arrowCount. The count is decremented when the arrow ends, either dropping away
 * through endArrow or vanishing past the map edge through destroyArrow. An arrow that catches fire
 * at an active switch does double damage to monsters and the player, and lights burnables, snow
 * balls, ice boxes, candles and bomb items. An unlit arrow blows out candles and bomballs instead.
 */
using UnityEngine;

public class itemArrow : MonoBehaviour {

	public GameObject fireObj;

	private int direction,reverseDir,damage;
	private bool active;
	private Vector3 moveDiff;
	private gameController GC;
	private bool fire, isPlayers, isMonsters;
	private int dircode;
	private float startTime;


	// Use this for initialization
	void Start () {
	}

	public void initialize(int direction,gameController GC) {
		
		isPlayers = true;
		isMonsters = false;

		active = true;
		damage = 10;
		startTime = 0f;
		this.GC = GC;
		fire = false;
		GM.arrowCount++;
		// Accepts either a yaw angle or a code from 1000 to 1003 and turns both into the angle.
		// For example, 1001 becomes 270, with x velocity -18, reverseDir 90 and dircode 1. Other
		// values leave moveDiff at zero.
		switch (direction) {
		case 180:
		case 1000:		// 下面
			moveDiff = new Vector3 (0, 0, -18);
			direction = 180;
			reverseDir = 0;
			dircode = 0;
			break;
		case 270:
		case 1001:		// 左
			moveDiff = new Vector3 (-18, 0, 0);
			direction = 270;
			reverseDir = 90;
			dircode = 1;
			break;
		case 90:
		case 1003:		// 右
			moveDiff = new Vector3 (18,0 , 0 );
			direction = 90;
			reverseDir = 270;
			dircode = 3;
			break;
		case 0:
		case 1002:		// 上
			moveDiff = new Vector3 (0, 0, 18);
			direction = 0;
			reverseDir = 180;
			dircode = 2;
			break;
		}
		this.direction = direction;
		transform.eulerAngles = new Vector3 (0, direction, 0);
	}
	public void setPlayerAttackPoint( int damage ) {
		this.damage = damage;
		isMonsters = false;
		isPlayers = true;
	}
	public void setDamege() {
		isPlayers = false;
	}
	/// <summary>
	/// initialize resets the arrow to a player arrow, so the monster damage and flags must be set
	/// after it.
	/// </summary>
	public void initializeMonster(int direction, int damage,gameController GC) {
		initialize(direction,GC);
		this.damage = damage;
		isMonsters = true;
		isPlayers = false;
	}

	void FixedUpdate() {
		if (active) {
			if (!GC.pause) {
                // Time.deltaTime inside FixedUpdate gives the fixed step, so the arrow advances 18
                // units per second of game time.
                transform.position = transform.position + (moveDiff * Time.deltaTime);
			}
		}

	}
	void Update () {

		if (active) {
			if (!GC.pause) {
				startTime +=  Time.deltaTime;
				switch (direction) {
				case 180:
					// Removes the arrow once it is three 1.6-unit cells past an edge. Going down
					// on a 10-row map, that means below z = 13 × -1.6 = -20.8.
					if ((GC.newdungeon.map.ysize + 3) * -1.6f > transform.position.z) {
						destroyArrow ();
					}
					break;
				case 270:
					if ((-1) * 1.6f * 3 > transform.position.x) {
						destroyArrow ();
					}
					break;
				case 90:
					if ((GC.newdungeon.map.xsize + 3) * 1.6f < transform.position.x) {
						destroyArrow ();
					}
					break;
				case 0:
					if (1.6f * 3 < transform.position.z) {
						destroyArrow ();
					}
					break;
				}
			}

		}
	}
	private void setFire() {
		fire = true;
		fireObj.SetActive (true);
	}

	private void playHitSound() {
		if (Vector3.Distance (GC.player.transform.position, transform.position) <= GM.SOUNDDISTANCE) {
			GC.playSE (35);
		}
	}

	void OnTriggerEnter(Collider other) {

		if (isMonsters) {
			// A monster's arrow ignores everything it touches during its first 0.02 s of unpaused
			// flight.
			if (startTime < 0.02f) {
				return;
			}
		}

		switch (other.tag) {
		case "mapchips":
		case "brokable":
		case "event":
		case "door":
		case "keydoor":
		case "hitObject":
		case "shell":
		case "hardWall":
			playHitSound ();
			endArrow ();
			break;
		case "monster":
			if (!isMonsters) {
				if (fire) {
					other.GetComponent<monsterController> ().attackedFromPlayerArrow (damage*2, fire);
				} else {
					other.GetComponent<monsterController> ().attackedFromPlayerArrow (damage, fire);
				}
				endArrow ();
			}
			break;
		case "Player":
			if (!isPlayers) {
				if (fire) {
					// reverseDir, the angle opposite the arrow's heading, is what the hit player
					// receives.
					other.GetComponent<playerController> ().attackedFromArrow (damage*2, reverseDir);
				} else {
					other.GetComponent<playerController> ().attackedFromArrow (damage, reverseDir);
				}
				endArrow ();
			}
			break;
		case "burnable":
		case "BurnBroke":
			if (fire) {
				other.GetComponent<burnable> ().burn ();
				GC.playSEdistance(35);
			} else {
				GC.playSEdistance(35);
			}
			endArrow ();
			break;
		case "snowBall":
			if (fire) {
				other.GetComponent<ball> ().burn();
				destroyArrow ();
			} else {
				playHitSound ();
				endArrow ();
			}
			break;
		case "switch":
			// When hitArrow returns true the arrow stops. Otherwise it flies on and catches fire
			// if the switch's event is active.
			if (other.GetComponent<arrowTarget> ().hitArrow (this.dircode)) {
				endArrow ();
			} else {
				if (other.GetComponent<arrowTarget>().ea.active) {
					setFire ();
				}
			}
			break;
		case "icebox":
			if (fire) {
				other.GetComponent<box> ().burn ();
			} else {
				other.GetComponent<box> ().broke (-1);
			}
			endArrow ();
			break;
		case "candle":
			if (fire) {
				other.GetComponent<candle> ().burn ();
			} else {
				other.GetComponent<candle> ().blowout ();
			}
			// Candles do not stop the arrow.
			break;
		case "box":		// アイスブロック
			if (other.gameObject.name == "bomball") {
				if (fire) {
					other.GetComponent<itemBomball> ().ignition ();
				} else {
					other.GetComponent<itemBomball> ().blowout ();
				}
			} else {			
				playHitSound ();
				endArrow ();
			}
			break;

		case "bomitem":
			if (fire) {
				other.GetComponent<itemBomStart>().fireballignition();
				
			}
			break;

		}

	}



	private void endArrow() {
		GM.arrowCount--;
		gameObject.GetComponent<BoxCollider> ().enabled = false;
		LeanTween.moveY (gameObject, -3f, 0.3f);
		Destroy (gameObject, 1f);
		active = false;
	}
	private void destroyArrow() {
		GM.arrowCount--;
		gameObject.GetComponent<BoxCollider> ().enabled = false;
		Destroy (gameObject);
		active = false;
	}
}
