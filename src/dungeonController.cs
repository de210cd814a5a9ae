/*
 * Loads a stored dungeon map and builds its scene, then tears it down again. initialize resets
 * per-dungeon state, loads the floor-chip prefabs and finds the player, then calls loadMapData.
 * loadMapData decrypts and unpacks the parts table and the map, may fetch dying messages through a
 * coroutine, and in every branch reaches preMakeMap. The makeMap coroutine walks every cell: it
 * places chip meshes at 1.6-unit spacing with map y mapped to negative world z, derives terrain
 * flags, and hands each cell event to checkEvent before placing gravestones and calling
 * GC.startGame. checkEvent is one switch on the event action that spawns prefabs, fills the
 * monster, boxes, activeEvents, dropItems and startTimerEvent lists, and edits map.walkable,
 * pitfall and events; destroyAll clears all of this.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class dungeonController : MonoBehaviour {

	/// <summary>
	/// Replaced in loadMapData by the unpacked map, and set to null by destroyAll.
	/// </summary>
	public mapData map;
	public GameObject mapMeshGroup;
	public eventAction startMessage;
	public int defeated;
	public int startDamage;
	public bool dungeonClear;
	public float OrthographicSize;
	public int clearSetConfigID;
	public int clearSetConfigParam;
	public GameObject player;
	public playerController playerScript;
	/// <summary>
	/// Holds prefabs from "mapchips/m1" upward; slot i holds m(i+1), so makeMap reads a 1-based
	/// chip prefab number n from slot n - 1.
	/// </summary>
	GameObject[] mapchip = new GameObject[0];
	/// <summary>
	/// Parts table read in loadMapData, indexed by mapchip id minus one; getChip gives x = prefab
	/// number, y = walkable flag, z = pitfall flag.
	/// </summary>
	public List<mapTable> mapTableData = new List<mapTable>();

	/// <summary>
	/// Filled by checkEvent for actions 2 and 28, and destroyAll calls endMonster on each entry.
	/// The raft case relies on the newest entry being last.
	/// </summary>
	public List<monsterController> monster = new List<monsterController>();
	/// <summary>
	/// Interactive placed events such as doors, balls, shooters, LEDs, logic blocks and
	/// drawbridges. Some cases store the shared table object and others a Clone, so writes to an
	/// entry reach the event table only in the first kind.
	/// </summary>
	public List<eventAction> activeEvents = new List<eventAction>();
	public List<box> boxes = new List<box>();
	/// <summary>
	/// Pickups from actions 37, 38, 39, 40, 88, 139, 146 and 1170. SetMeat checks this list on
	/// GC.newdungeon so a new meat never lands on an occupied cell.
	/// </summary>
	public List<eventAction> dropItems = new List<eventAction>();

	/// <summary>
	/// Barrels (action 52) placed on a cell whose chip is empty or flagged as pitfall in the parts
	/// table.
	/// </summary>
	public List<eventAction> startTimerEvent = new List<eventAction>();
	gameController GC;
	public int deathCount;

	public bool active = false;
	public bool makeMapStop = false;
	/// <summary>
	/// Cell index (x + y * xsize) of the most recent action-49 event. SetMeat scatters meat around
	/// it.
	/// </summary>
	int goalXY;

	/// <summary>
	/// Indexed by event options. Action 6 writes a value, and actions 34 and 141 add one.
	/// initialize zeroes indices 0 to 499.
	/// </summary>
	public int[] dungeonFlag = new int[550];

	public List<int> ballXY = new List<int>();
	/// <summary>
	/// initialize sets every z to -1.
	/// </summary>
	public Vector3[] warpXY = new Vector3[32];
	/// <summary>
	/// Paired by index with checkY to form nine (x, y) offsets, the first being (0, 0).
	/// </summary>
	public int[] checkX = { 0, 0, 0, -1, 1, -1, -1, 1, 1 };
	public int[] checkY = { 0, 1, -1, 0, 0, -1, 1, -1, -1 };

	dungeonCard card;

	public List<dyingMessageData> dyingMessages = new List<dyingMessageData>();

	/// <summary>
	/// Set by checkEvent when it refuses to place an event: 0 doors, 1 boxes and barrels, 2 rafts,
	/// 3 balls, 4 moving floors, 5 action-65 objects, 7 events that need a solid chip, 8
	/// drawbridges. initialize clears all ten.
	/// </summary>
	public bool[] placeErr = new bool[10];

	/// <summary>
	/// Prepares a fresh dungeon for card dc. It must run before anything else here, because
	/// loadMapData reads card and GC, which are assigned only in this method.
	/// </summary>
	public void  initialize(dungeonCard dc) {
		makeMapStop = false;
		for (int i = 0; i < 10;i++) {
			placeErr[i] = false;
		}

		GameObject GCObj = GameObject.Find("gameController");
		GC = GCObj.GetComponent<gameController>();

		// Loads chips in order until the first missing resource, at most 100. The array grows by
		// one each time, so its length equals the number loaded; with m1 to m40 present it ends at
		// 40 entries.
		for (int i = 0; i < 100; i++) {
			GameObject OBJ = (GameObject)Resources.Load("mapchips/m" + (i + 1));
			if (OBJ == null) {
				break;
			}
			System.Array.Resize<GameObject>(ref mapchip, i + 1);
			mapchip[i] = OBJ;
		}

		for (int i = 0; i < 32; i++) {
			warpXY[i].z = -1f;
		}

		startMessage = new eventAction();


		active = false;
		player = GameObject.Find("playerController");
		playerScript = player.GetComponent<playerController>();

		for (int i = 0; i < 500; i++) {
			dungeonFlag[i] = 0;
		}
		defeated = 0;
		dungeonClear = false;
		OrthographicSize = 0;
		// -1 means no clear-time config has been set.
		clearSetConfigID = -1;
		card = dc;
		startDamage = 0;
		// Runs last because it needs card and GC assigned above; from here, control goes on to
		// preMakeMap.
		loadMapData();
	}

	void loadMapData() {
		MsgPack.ObjectPacker unpacker = new MsgPack.ObjectPacker();
		localData locald = new localData();
		string path = "_Data/partsTable/1";
		Crypt.AES aes = new Crypt.AES();
		// The parts table is read from local storage and decrypted before it is unpacked into
		// mapTableData.
		mapTableData = unpacker.Unpack<List<mapTable>>(aes.DecryptAES(locald.load(path)));
		IOSHelper.FixMaptable(mapTableData);

		// This mapData is built from the card only to supply the load or loadFromCash bytes; the
		// unpacked result then replaces it.
		map = new mapData(card);

		// Preview and test play read through map.load(); normal play reads through loadFromCash().
		if (GC.nowPreview || GC.nowTestPlay) {
			map = unpacker.Unpack<mapData>(map.load());
		} else {
			map = unpacker.Unpack<mapData>(map.loadFromCash());
		}

		// With grave messages on and not in preview, the build waits for the API coroutine. Both
		// callbacks end in preMakeMap, so the map is built whether or not the fetch succeeds. On
		// error, dyingMessages stays null and makeMap places no graves.
		if (card.graveMessage && !GC.nowPreview) {
			dyingMessages = null;
			IEnumerator cor100 = GC.mainController.api.getDyingMessage(card.id, setDyingMessage, errorSetDyingMessage);
			StartCoroutine(cor100);
		} else {
			dyingMessages = null;
			preMakeMap();
		}
		
	}

	void setDyingMessage(List<dyingMessageData> setDyingMessages) {
		dyingMessages = setDyingMessages;
		preMakeMap();
	}
	
	void errorSetDyingMessage() {
		preMakeMap();
	}

	/// <summary>
	/// Starts makeMap only while the loading panel is shown. Otherwise it builds nothing and leaves
	/// makeMapStop true to record that the build was deferred.
	/// </summary>
	public void preMakeMap() {
		if (GC.loadingPanel.showed) {
			makeMapStop = false;
			StartCoroutine("makeMap");
		} else {
			makeMapStop = true;
		}
	}

	/// <summary>
	/// Coroutine that places every cell, spreading the work over frames by yielding about every
	/// twelfth of the grid while the loading percentage updates. Each cell's event goes through
	/// checkEvent. Grave placement and GC.startGame follow after the last cell.
	/// </summary>
	public IEnumerator makeMap() {
		Debug.Log("makeMap()");
		playerScript.cameraRef.layer = 0;
		// Every event table entry is initialized before any cell event is placed, because
		// checkEvent and DoINeedCopy read these entries.
		for (int i = 0; i < map.eventTableData.Count; i++) {
			map.eventTableData[i].initialize();
		}

		player = GameObject.Find("playerController");
		playerScript = player.GetComponent<playerController>();
		playerScript.cameraRef.layer = 0;

		map.initialize();
		mapMeshGroup = GameObject.Find("mapMeshGroup");

		// Row-major walk. With xsize 20 and i 45, x = 45 % 20 = 5 and y = 45 / 20 = 2. The chip
		// then sits at world (8, 0, -3.2).
		for (int i = 0; i < map.xsize * map.ysize; i++) {
			int x = i % map.xsize;
			int y = i / map.xsize;
			// Per-cell runtime flags are reset on every pass so values left from the stored map
			// cannot carry over.
			map.monsterXY[i] = -1;
			map.monserWalkable[i] = true;
			map.ice[i] = false;
			map.water[i] = 0;
			map.ball[i] = false;

			if (map.mapchip[i] != 0) {
				// Chip id 31 sets the ice flag, and ids 10, 23 and 26 set water levels 1, 2 and 3;
				// all other ids leave the defaults.
				switch (map.mapchip[i]) {
					case 31:
						map.ice[i] = true;
						break;
					case 10:
						map.water[i] = 1;
						break;
					case 23:
						map.water[i] = 2;
						break;
					case 26:
						map.water[i] = 3;
						break;

				}

				// Only chip ids within the table get a mesh and table-driven walkable and pitfall
				// flags; an id above the table count keeps the values the unpacked map already
				// had. The "mp" + i name is how checkEvent later finds a cell's chip object
				// through Find.
				if (map.mapchip[i] <= mapTableData.Count) {
					Vector3 column = mapTableData[map.mapchip[i] - 1].getChip();
					map.walkable[i] = (column.y == 0 ? false : true);
					map.pitfall[i] = (column.z == 0 ? false : true);
					GameObject Obj = Instantiate(mapchip[(int)(column.x - 1)], new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					Obj.name = "mp" + i;
					Obj.transform.SetParent(mapMeshGroup.transform);
				}


			} else {
				// Chip 0 has no mesh and counts as both walkable and pitfall.
				map.walkable[i] = true;
				map.pitfall[i] = true;
				map.monserWalkable[i] = true;

			}
			if (map.events[i] > 0) {
				// Rotation 4 is replaced by a random 0 to 3, and the result is written back to the
				// map.
				if (map.rotateEv[i] == 4) {
					map.rotateEv[i] = (byte)Random.Range(0, 4);
				}
				checkEvent(map.events[i], x, y, map.rotateEv[i]);
			}
			// Progress step example: a 20x30 grid has 600 cells, so this fires every 50 cells, and
			// at i = 300 the panel shows (int)(300 / 600 * 100) = 50.
			if (i % (map.xsize * map.ysize / 12) == 0) {
				int step = (int)((float)i / (float)((float)map.xsize * (float)map.ysize) * 100f);
				GC.loadingPanel.setPercent(step);

				yield return null;
			}
		}


		// Graves appear only when the global grave option, the card's graveMessage and non-preview
		// mode all hold, and the fetch returned at least one message.
		if (GM.gravestoneMSG&&card.graveMessage && !GC.nowPreview) {

			if (dyingMessages != null && dyingMessages.Count > 0) {
				dyingMessageData temp = new dyingMessageData();
				// Ten random pair swaps of message, x and y shuffle the list in place. When r1
				// equals r2, that swap changes nothing.
				for (int i = 0; i < 10; i++) {
					int r1 = Random.Range(0, dyingMessages.Count);
					int r2 = Random.Range(0, dyingMessages.Count);
					temp.message = dyingMessages[r2].message;
					temp.x = dyingMessages[r2].x;
					temp.y = dyingMessages[r2].y;
					dyingMessages[r2].message = dyingMessages[r1].message;
					dyingMessages[r2].x = dyingMessages[r1].x;
					dyingMessages[r2].y = dyingMessages[r1].y;
					dyingMessages[r1].message = temp.message;
					dyingMessages[r1].x = temp.x;
					dyingMessages[r1].y = temp.y;
				}


				// goldAmount caps how many graves get gold. The integer Range has an exclusive
				// top, so it is 2 to 5.
				int goldCounter = 0;
				int goldAmount = Random.Range(2, 6);
				for (int i = 0; i < dyingMessages.Count; i++) {

					// skelValue is 1 with one-in-three odds, otherwise 2, and picks the grave
					// prefab variant.
					int skelValue = Random.Range(0, 3) == 0 ? 1 : 2;
					// A message gets a grave object only when GC.checkDropXYandGrave accepts its
					// cell.
					if (GC.checkDropXYandGrave(dyingMessages[i])) {
						GameObject gobj;
						if (GM.CHINESE) {
							gobj = Instantiate(Resources.Load("event/chinaGrave"), new Vector3(dyingMessages[i].x * 1.6f, 0, dyingMessages[i].y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
						} else {
							gobj = Instantiate(Resources.Load("event/messageSObj" + skelValue), new Vector3(dyingMessages[i].x * 1.6f, 0, dyingMessages[i].y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
						}


						// Gold is a one-in-three roll while under the cap: 1 to 7 coins, and with
						// 1-in-80 odds 5 to 29 instead. The glitter effect is parented to the
						// grave and lifted 0.2 units.
						if (Random.Range(0, 3) == 0 && goldCounter < goldAmount) {
							goldCounter++;
							dyingMessages[i].gold = Random.Range(1, 8);
							if (Random.Range(0, 80) == 5) {
								dyingMessages[i].gold = Random.Range(5, 30);
							}
							dyingMessages[i].goldObject = Instantiate(Resources.Load("effects/goldkirakira"), new Vector3(dyingMessages[i].x * 1.6f, 0, dyingMessages[i].y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
							dyingMessages[i].goldObject.transform.SetParent(gobj.transform);
							dyingMessages[i].goldObject.name = "kira";
							dyingMessages[i].goldObject.transform.localPosition = new Vector3(0, 0.2f, 0);
						} else {
							dyingMessages[i].gold = 0;
						}
					}
				}
			}
		}
		// active is set only after every cell and grave is placed, so code testing it sees a fully
		// built map. startGame is the last step of the build.
		active = true;
		System.GC.Collect();
		GC.startGame();

	}

	/// <summary>
	/// Drops meat near the goal only in normal play and only when the card's avaragePlayTime
	/// exceeds 1000. It places 1 piece, or with 8% odds 2 or 3, and the whole drop happens with 70%
	/// odds.
	/// </summary>
	void SetMeat() {
		if (!GC.nowTestPlay && !GC.nowPreview) {
			if (card.avaragePlayTime > 1000) {
				int MeatCount = 1;
				if (Random.Range(0, 100) < 8) {
					MeatCount = Random.Range(2, 4);
				}

				if (Random.Range(0, 100) < 70) {
					for (int i = 0; i < MeatCount; i++) {

						// Offsets run from -4 to 3 because the integer Range excludes its top, and
						// results are clamped to the grid. Example: goalXY 125 with xsize 20 gives
						// (5, 6); offsets -4 and +3 give (1, 9).
						int tempX = goalXY % map.xsize + Random.Range(-4, 4);
						int tempY = goalXY / map.xsize + Random.Range(-4, 4);
						if (tempX < 0) tempX = 0;
						if (tempX >= map.xsize) tempX = map.xsize - 1;
						if (tempY < 0) tempY = 0;
						if (tempY >= map.ysize) tempY = map.ysize - 1;


						// checkDropXY returns a cell index or -1, and the returned cell replaces
						// the clamped one.
						int currentXY = GC.checkDropXY(tempX, tempY);

						if (currentXY != -1) {
							tempX = currentXY % map.xsize;
							tempY = currentXY / map.xsize;
							bool place = true;
							foreach (eventAction DIs in GC.newdungeon.dropItems) {
								if (tempX == DIs.x && tempY == DIs.y) {
									place = false;
								}
							}
							// Each accepted piece becomes a new action-139 table entry through
							// makeEvent and is spawned at once by checkEvent.
							if (place) {
								map.events[currentXY] = makeEvent(new eventAction(139, new int[] { 0 }, new string[] { "" }));
								checkEvent(map.events[currentXY], tempX, tempY, 0);
							}
						}
					}
				}
			}
		}

	}


	/// <summary>
	/// Samples 20 cells with x from 1 to xsize - 3 and y from 1 to ysize - 3, since the integer
	/// Range excludes its top. It keeps cells with a chip, no event, table y == 1 and table z == 0.
	/// Repeat hits are kept, so a cell drawn twice is twice as likely to be picked. It returns -1
	/// when no sample qualifies.
	/// </summary>
	public int randomXY() {
		List<int> returnXY = new List<int>();
		for (int i = 0; i < 20; i++) {
			int currentXY = Random.Range(1, map.xsize - 2) + Random.Range(1, map.ysize - 2) * map.xsize;
			if (map.mapchip[currentXY] != 0) {

				Vector3 column = mapTableData[map.mapchip[currentXY] - 1].getChip();
				if (map.events[currentXY] == 0 && column.y == 1 && column.z == 0) {
					returnXY.Add(currentXY);

				}
			}
		}

		if (returnXY.Count == 0) {
			return -1;
		} else {
			return returnXY[Random.Range(0, returnXY.Count)];
		}
	}

	/// <summary>
	/// Appends an initialized table entry and returns the new Count as its event number. map.events
	/// stores 1-based numbers, which DoINeedCopy reads back as eventTableData[evnum - 1].
	/// </summary>
	public ushort makeEvent(eventAction ev) {



		map.eventTableData.Add(new eventTable(map.eventTableData.Count - 1, ev));
		map.eventTableData[map.eventTableData.Count - 1].initialize();
		return (ushort)map.eventTableData.Count;
	}



	/// <summary>
	/// Ends every monster, destroys all objects carrying the listed tags and the player's blood,
	/// cancels LeanTween animations, then empties the lists and nulls map, mapchip, warpXY, ballXY
	/// and dyingMessages.
	/// </summary>
	public void destroyAll() {

		for (int n = 0; n < monster.Count; n++) {
			monster[n].endMonster();
		}

		// Objects spawned by checkEvent carry these tags through their prefabs, and monster
		// parents are tagged "monster" in code.
		string[] tags = {
			"mapchips","monster","effects","player","event","switch","brokable","blood",
			"bomb","floor","raft","icebox","box","boss","bossOp","burnable",
			"candle","bomitem","shell","hitObject","snowBall","door0","shooter","door","keydoor","hardWall"
		};

		for (int i = 0; i < tags.Length; i++) {
			foreach (GameObject Obj in GameObject.FindGameObjectsWithTag(tags[i])) {
				Destroy(Obj);
			}
		}
		if (playerScript.blood != null) {
			Destroy(playerScript.blood);
		}
		LeanTween.cancelAll(false);
		monster.Clear();
		boxes.Clear();
		activeEvents.Clear();
		dropItems.Clear();
		ballXY.Clear();
		ballXY = null;
		mapchip = null;
		warpXY = null;
		map.eventTableData.Clear();
		map = null;
		if (dyingMessages != null) {
			dyingMessages.Clear();
			dyingMessages = null;
		}
		mapTableData.Clear();
		startTimerEvent.Clear();
		dyingMessages = null;
		System.GC.Collect();
	}

	/// <summary>
	/// True only for part ids 35 to 37. checkEvent uses it to attach hard walls and to skip
	/// candles, switchdora and bonfire events on those chips.
	/// </summary>
	public bool isNotBrokale(int partsid) {

		if (partsid >= 35 && partsid <= 37) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Places event number evnum at cell (x, y) facing rotate * 90 degrees. Cases that fail clear
	/// map.events at the cell and set a placeErr flag. Several cases run a second event stacked in
	/// their options by writing its number into map.events, calling this method again, and then
	/// restoring the saved number.
	/// </summary>
	public void checkEvent(int evnum, int x, int y, int rotate) {

		if (evnum != 0) {
			// Saved before DoINeedCopy can repoint the cell at a cloned entry, so stacking cases
			// can put back the number the cell held on entry.
			ushort originalEventNum = map.events[x + y * map.xsize];
			// Each table entry is used as is the first time it is placed and cloned after that, so
			// per-cell edits below do not reach other cells sharing the number.
			eventAction eva = DoINeedCopy(evnum, x, y);
			eva.x = x;
			eva.y = y;
			// isPitFall is true for a nonzero chip whose table pitfall flag is false, and isWater
			// for a pitfall-flagged chip or chip 0. For every cell exactly one of the two holds.
			// Chip 0 gives isWater = true and walkableOption = true.
			bool walkableOption = true;

			bool isPitFall = false;
			bool isWater = false;
			bool isNotBrokableMap = false;
			if (map.mapchip[x + y * map.xsize] != 0) {
				isPitFall = true;
				walkableOption = mapTableData[map.mapchip[x + y * map.xsize] - 1].walkable[0];
				if (mapTableData[map.mapchip[x + y * map.xsize] - 1].pitfall[0]) {
					isPitFall = false;
					isWater = true;
				}

				if (isNotBrokale(map.mapchip[x + y * map.xsize])) {
					isNotBrokableMap = true;
				}
			} else {
				isWater = true;
			}

			switch (eva.action) {
				// Sets the player start and removes the event, so it is not placed again.
				case 1:
					playerScript.initPosition(x, y, rotate, false);
					map.events[x + y * map.xsize] = 0;
					break;

				case 2:
					// A monster is placed on a walkable chip, or anywhere once option[5] is -1. On
					// refusal option[5] becomes -1 and the event stays, so a later call on the
					// same object places it regardless. The monster's list index is passed to
					// initialize.
					if (walkableOption || eva.option[5] == -1) {

						int monNum = eva.option[1];
						GameObject Obj = Instantiate(Resources.Load("monsters/mon" + GM.monsterLibraryData[monNum].objectID),
							new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
						GameObject parent = new GameObject();
						parent.name = "monster";
						parent.tag = "monster";
						Obj.transform.SetParent(parent.transform);
						parent.transform.position = new Vector3(x * 1.6f, 0, y * 1.6f * -1);

						monster.Add(Obj.GetComponent<monsterController>());
						monster[monster.Count - 1].initialize(GM.monsterLibraryData[monNum], x, y, eva.option[0], eva.option[2], eva.option[3], eva.option[4], rotate, eva.message[0], eva.option[5], monster.Count - 1);
						if (eva.option.Length > 6) {
							monster[monster.Count - 1].setAngel(eva.option[6]);
						}
						map.events[x + y * map.xsize] = 0;
					} else {
						eva.option[5] = -1;

					}
					break;

				// Messages need a solid chip and make the cell unwalkable. In English a non-empty
				// message[1] replaces message[0]; message[1] is then blanked in every language,
				// and option[5] picks the prefab variant.
				case 3:
				case 4:
					if (isPitFall) {
						if (GM.LANGUAGE == "English") {
							Debug.Log(GM.LANGUAGE + " " + eva.message[1]);
							if (!string.IsNullOrEmpty(eva.message[1])) {
								eva.message[0] = eva.message[1];
							}
						}
						eva.message[1] = "";
						eva.active = true;
						eva.eventObj = Instantiate(Resources.Load("event/messageObj" + eva.option[5]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;


						map.walkable[x + y * map.xsize] = false;
					} else {
						placeErr[7] = true;
						map.events[x + y * map.xsize] = 0;
					}

					break;

				// An upright glitter is used on walkable cells and a sideways one turned by rotate
				// otherwise; the event starts inactive.
				case 5:
					eva.xy = x + y * map.xsize;
					if (map.walkable[eva.xy]) {
						eva.eventObj = Instantiate(Resources.Load("treasure/kirakira"),
							new Vector3(x * 1.6f, 0.5f, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					} else {
						eva.eventObj = Instantiate(Resources.Load("treasure/kirakira_yoko"),
							new Vector3(x * 1.6f, 0.5f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					}
					eva.active = false;
					break;

				// Sets dungeon flag option[0] to option[1] and spawns nothing.
				case 6:
					dungeonFlag[eva.option[0]] = eva.option[1];
					break;


				case 9://door(square)
					// Because isPitFall or isWater always holds, walkableOption alone decides
					// placement. The shared object is stored, one extra option slot is appended,
					// and types below 5 record in option[4] whether the door sits on water or
					// empty ground.
					if (walkableOption && (isPitFall || isWater)) {
						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva;
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						System.Array.Resize<int>(ref activeEvents[activeEvents.Count - 1].option, activeEvents[activeEvents.Count - 1].option.Length + 1);
						// Door type 1000 uses the doorChina prefab, and any other type uses "door"
						// + type.
						if (eva.option[3] == 1000) {
							activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/doorChina"),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						} else {
							activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/door" + eva.option[3]),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						}

						map.walkable[x + y * map.xsize] = false;
						activeEvents[activeEvents.Count - 1].active = false;
						if (eva.option[3] < 5) {
							activeEvents[activeEvents.Count - 1].option[4] = (isWater ? 1 : 0);
						}
					} else {
						placeErr[0] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 10://door(floor)
					// Same checks and storage as case 9, but the cell stays walkable and the
					// prefab's animators are set to open at once. A floor door of type below 5 on
					// water or empty ground also clears the pitfall flag.
					if (walkableOption && (isPitFall || isWater)) {
						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva;
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						System.Array.Resize<int>(ref activeEvents[activeEvents.Count - 1].option, activeEvents[activeEvents.Count - 1].option.Length + 1);
						if (eva.option[3] == 1000) {
							activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/doorChina"),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						} else {
							activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/door" + eva.option[3]),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						}

						map.walkable[x + y * map.xsize] = true;
						activeEvents[activeEvents.Count - 1].active = false;
						if (eva.option[3] < 5) {
							activeEvents[activeEvents.Count - 1].option[4] = (isWater ? 1 : 0);
							if (isWater) {
								map.pitfall[x + y * map.xsize] = false;
							}
						}
						// A prefab has either a single "door" child or a "door1"/"door2" pair, and
						// both leaves are opened.
						if (activeEvents[activeEvents.Count - 1].eventObj.transform.Find("door") != null) {
							activeEvents[activeEvents.Count - 1].eventObj.transform.Find("door").GetComponent<Animator>().SetBool("open", true);
						} else {
							activeEvents[activeEvents.Count - 1].eventObj.transform.Find("door1").GetComponent<Animator>().SetBool("open", true);
							activeEvents[activeEvents.Count - 1].eventObj.transform.Find("door2").GetComponent<Animator>().SetBool("open", true);
						}
					} else {
						placeErr[0] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 11:
					// Boxes need a walkable chip. option[1] picks the prefab: 2 maps to treasure0,
					// 4 to box2, and anything else to "box" + value. option[2] and option[5] go to
					// box.initialize.
					if (walkableOption) {

						int boxplus = eva.option[1];
						GameObject OBJ;
						switch (boxplus) {
							case 2:
								OBJ = Instantiate(Resources.Load(("event/treasure0")),
									new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
								break;
							case 4:
								OBJ = Instantiate(Resources.Load("event/box2"),
									new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
								break;
							default:
								OBJ = Instantiate(Resources.Load("event/box" + boxplus),
									new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
								break;
						}
						boxes.Add(OBJ.GetComponent<box>());
						boxes[boxes.Count - 1].initialize(x, y, boxplus, eva.option[2], 1, eva.option[5]);
						map.events[x + y * map.xsize] = 0;
						// A box on a pitfall cell drops through deckGo, except when option[3] is
						// 99, which the raft case sets so a box riding a raft stays up.
						if (map.pitfall[x + y * map.xsize] && eva.option[3] != 99) {
							boxes[boxes.Count - 1].deckGo();
						}

					} else {
						placeErr[1] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 12:
					// Rafts need water or empty ground. On failure the player is still positioned
					// when the raft was meant to carry the player.
					if (!isPitFall) {

						GameObject OBJ = Instantiate(Resources.Load("event/raft" + eva.option[1]),
							new Vector3(x * 1.6f - 0.02f, 0, y * 1.6f * -1 - 0.02f), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						int tempRaftop = eva.option[3];
						// Maps option[3] to the raft's mode: 40 gives 5, 38 gives 1, 37 gives 2,
						// 88 gives 4 and 39 gives 3. 146 gives 6 or 7 depending on option[0] of
						// the event numbered option[4], and any other value gives 0.
						switch (tempRaftop) {
							case 40:
								tempRaftop = 5;
								break;
							case 38:
								tempRaftop = 1;
								break;
							case 37:
								tempRaftop = 2;
								break;
							case 88:
								tempRaftop = 4;
								break;
							case 39:
								tempRaftop = 3;
								break;
							case 146:
								if (map.eventTableData[eva.option[4] - 1].getEventNum().option[0] == 0) {
									tempRaftop = 6;
								} else {
									tempRaftop = 7;
								}
								break;
							default:
								tempRaftop = 0;
								break;
						}
						OBJ.name = "raft" + Random.Range(0, 500);


						OBJ.GetComponent<raft>().initialize(x, y, eva.option[0], eva.option[2], rotate, false, tempRaftop);

						// Riders: 1 puts the player on the raft. 11, 2, 28 and 26 place the event
						// numbered option[4] on this cell through recursion, then take the newest
						// entry of boxes, monster or activeEvents as the rider, which holds only
						// because the recursive call appends last.
						if (eva.option[3] == 1) {
							playerScript.initPosition(x, y, eva.option[5], true);
							playerScript.initRaft(OBJ);
						} else if (eva.option[3] == 11) {
							map.events[x + y * map.xsize] = (ushort)eva.option[4];
							map.eventTableData[eva.option[4] - 1].getEventNum().option[3] = 99;
							checkEvent(eva.option[4], x, y, rotate);
							boxes[boxes.Count - 1].initOnRaft(OBJ);
							OBJ.GetComponent<raft>().rideBox(boxes[boxes.Count - 1]);
						} else if (eva.option[3] == 2 || eva.option[3] == 28) {
							map.events[x + y * map.xsize] = (ushort)eva.option[4];
							checkEvent(eva.option[4], x, y, eva.option[5]);
							monster[monster.Count - 1].initOnRaft(OBJ);
							OBJ.GetComponent<raft>().setRideMon(monster[monster.Count - 1]);
						} else if (eva.option[3] == 26) { //シューター
							map.events[x + y * map.xsize] = (ushort)eva.option[4];
							map.rotateEv[x + y * map.xsize] = (byte)eva.option[5];
							checkEvent(eva.option[4], x, y, eva.option[5]);
							OBJ.GetComponent<raft>().onShooter = true;
							activeEvents[activeEvents.Count - 1].eventObj.GetComponent<shooter>().onRaft = true;
							activeEvents[activeEvents.Count - 1].eventObj.transform.SetParent(OBJ.transform);
							activeEvents[activeEvents.Count - 1].eventObj.transform.localPosition = new Vector3(0, 0, 0);
							map.walkable[x + y * map.xsize] = true;
							map.pitfall[x + y * map.xsize] = true;
						}

						// The raft and any rider are now live objects, so the cell event is
						// cleared.
						map.events[x + y * map.xsize] = 0;
					} else {
						if (eva.option[3] == 1) {
							playerScript.initPosition(x, y, eva.option[5], false);
						}
						placeErr[2] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 13:
					if (walkableOption) {
						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva;
						activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/ball" + eva.option[3]),
							new Vector3(x * 1.6f, 0.9f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						activeEvents[activeEvents.Count - 1].eventObj.GetComponent<ball>().initialize(x, y, rotate, eva.option[3]);
						map.events[x + y * map.xsize] = 0;
						// A ball starts active when option[0] is 0. A ball placed on a pitfall
						// cell is also made active, with option[0] reset to 0.
						if (eva.option[0] == 0) {
							activeEvents[activeEvents.Count - 1].active = true;
						} else {
							activeEvents[activeEvents.Count - 1].active = false;
							if (map.pitfall[x + y * map.xsize]) {
								activeEvents[activeEvents.Count - 1].active = true;
								eva.option[0] = 0;
							}
						}
					} else {
						placeErr[3] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 17:
					// Stores a Clone, so later edits to the active entry do not touch the table.
					// Prefab 16 is made non-walkable through setWalkable.
					if (!isPitFall) {

						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva.Clone();
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						activeEvents[activeEvents.Count - 1].active = false;
						activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/fallFloor" + eva.option[3]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						activeEvents[activeEvents.Count - 1].eventObj.SendMessage("initialize_down", new Vector3(x + y * map.xsize, 0, 0));
						if (eva.option[3] == 16) {
							activeEvents[activeEvents.Count - 1].eventObj.SendMessage("setWalkable", false);
						}
						map.monserWalkable[x + y * map.xsize] = true;
					} else {
						placeErr[4] = true;
						map.events[x + y * map.xsize] = 0;
					}

					// option[6] names a stacked event placed on the same cell, facing option[7]
					// when the array has at least eight entries. This case reads option[6] without
					// a length check, so it needs at least seven options.
					if (eva.option[6] != 0) {
						int rotateFlop = 0;
						if (eva.option.Length >= 8) {
							rotateFlop = eva.option[7];
						}
						map.events[x + y * map.xsize] = (ushort)eva.option[6];
						checkEvent(eva.option[6], x, y, rotateFlop);
					}

					// The saved number is restored even on the failure branch, so the cell keeps
					// its event after placeErr[4].
					map.events[x + y * map.xsize] = originalEventNum;
					break;

				case 19:
					// Needle traps need a solid chip. The "needle" child receives the cell index
					// and option[0] and option[1] packed in a Vector3.
					if (isPitFall) {
						eva.active = false;
						eva.eventObj = Instantiate(Resources.Load("event/needletrap" + eva.option[2]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;


						eva.eventObj.transform.Find("needle").SendMessage("initialize", new Vector3(x + y * map.xsize, eva.option[0], eva.option[1]));

					} else {
						placeErr[7] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 20:
					// option[2] = 0 starts the floor up through initialize and any other value
					// starts it down. The same value is passed to StartUpDown, and monsters may
					// not walk the cell.
					if (!isPitFall) {

						eva.eventObj = Instantiate(Resources.Load("event/fallFloor" + eva.option[3]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						if (eva.option[2] == 0) {
							eva.eventObj.SendMessage("initialize", new Vector3(x + y * map.xsize, eva.option[0], eva.option[1]));
						} else {
							eva.eventObj.SendMessage("initialize_down", new Vector3(x + y * map.xsize, eva.option[0], eva.option[1]));
						}
						if (eva.option[3] == 16) {
							eva.eventObj.SendMessage("setWalkable", false);
						}

						eva.eventObj.SendMessage("StartUpDown", eva.option[2]);
						map.monserWalkable[x + y * map.xsize] = false;
						eva.xy = x + y * map.xsize;
					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[4] = true;
					}
					if (eva.option[6] != 0) {
						map.events[x + y * map.xsize] = (ushort)eva.option[6];
						int rotateFlop = 0;
						if (eva.option.Length >= 8) {
							rotateFlop = eva.option[7];
						}
						checkEvent(eva.option[6], x, y, rotateFlop);
					}

					map.events[x + y * map.xsize] = originalEventNum;
					break;

				case 26:
					// Shooters need no terrain check and always block the cell. Each gets its own
					// cloned eventAction by SendMessage, and is named by its activeEvents index so
					// it can be found by name.
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva.Clone();
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					activeEvents[activeEvents.Count - 1].active = false;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/shooter" + eva.option[5]),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;

					activeEvents[activeEvents.Count - 1].eventObj.name = "shooter" + (activeEvents.Count - 1);
					activeEvents[activeEvents.Count - 1].eventObj.SendMessage("initialize", activeEvents[activeEvents.Count - 1]);

					map.walkable[x + y * map.xsize] = false;
					map.pitfall[x + y * map.xsize] = false;


					break;

				case 28:
					GameObject npcObj;
					// option[6] picks the model: up to 100 gives "event/npc" + value, 101 to 199
					// gives a player model with a monsterController added, and 200 or more gives a
					// monster model. Example: 150 loads "event/player50", and 230 loads
					// "monsters/mon30".
					if (eva.option[6] <= 100) {
						npcObj = Instantiate(Resources.Load("event/npc" + eva.option[6]),
							new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
					} else if (eva.option[6] > 100 && eva.option[6] < 200) {
						npcObj = Instantiate(Resources.Load("event/player" + (eva.option[6] - 100)),
							new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
						npcObj.AddComponent<monsterController>();
						npcObj.transform.Find("body").transform.localRotation = Quaternion.Euler(270, 180, 0);

					} else {
						npcObj = Instantiate(Resources.Load("monsters/mon" + (eva.option[6] - 200)),
							new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
					}

					GameObject npcParent = new GameObject();
					npcParent.name = "monster";
					npcParent.tag = "monster";
					npcObj.transform.SetParent(npcParent.transform);
					npcParent.transform.position = new Vector3(x * 1.6f, 0, y * 1.6f * -1);


					monster.Add(npcObj.GetComponent<monsterController>());
					monster[monster.Count - 1].initializeNPC(x, y, monster.Count - 1, rotate, eva.option[0], eva.option[1], eva.option[2], eva.option[3], eva.option[4], eva.option[5], eva.message[0], eva.message[1]);

					map.events[x + y * map.xsize] = 0;

					break;

				case 29:
					// Sets the camera size for this dungeon and spawns nothing.
					OrthographicSize = eva.option[1];
					break;

				case 30:
					// Like case 17 but started through initialize instead of initialize_down, with
					// the same stacked-event handling and restore.
					if (!isPitFall) {

						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva.Clone();
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						activeEvents[activeEvents.Count - 1].active = false;
						activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/fallFloor" + eva.option[3]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						activeEvents[activeEvents.Count - 1].eventObj.SendMessage("initialize", new Vector3(x + y * map.xsize, 0, 0));
						map.monserWalkable[x + y * map.xsize] = true;
						if (eva.option[3] == 16) {
							activeEvents[activeEvents.Count - 1].eventObj.SendMessage("setWalkable", false);
						}
					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[4] = true;
					}

					if (eva.option[6] != 0) {
						int rotateFlop = 0;
						if (eva.option.Length >= 8) {
							rotateFlop = eva.option[7];
						}
						map.events[x + y * map.xsize] = (ushort)eva.option[6];
						checkEvent(eva.option[6], x, y, rotateFlop);
					}

					map.events[x + y * map.xsize] = originalEventNum;

					break;

				case 34:
					if (isPitFall) {
						eva.active = false;
						// option[1] > 0 uses the key switch prefab, and anything else uses
						// "switch" + option[5].
						if (eva.option[1] > 0) {
							eva.eventObj = Instantiate(Resources.Load("event/switchKey"),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						} else {
							eva.eventObj = Instantiate(Resources.Load("event/switch" + eva.option[5]),
								new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						}

						// When the stacked event resolves to a box (action 11), the box starts on
						// its mark: setOnMark runs, flag option[0] gains one and the switch begins
						// active. Restoring map.events right after undoes any number the second
						// DoINeedCopy call wrote.
						if (eva.option[6] != 0) {
							ushort tempOriginalEvNum = map.events[x + y * map.xsize];
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							checkEvent(eva.option[6], x, y, rotateFlop);
							if (DoINeedCopy(eva.option[6], x, y).action == 11) {
								boxes[boxes.Count - 1].setOnMark(true);
								dungeonFlag[eva.option[0]] += 1;
								eva.active = true;
							}
							map.events[x + y * map.xsize] = tempOriginalEvNum;

						}
					} else {
						placeErr[7] = true;
						map.events[x + y * map.xsize] = 0;
						// The cell was cleared just above, so the saved number is 0 and the
						// stacked event is placed and then cleared again.
						if (eva.option[6] != 0) {
							ushort tempOriginalEvNum = map.events[x + y * map.xsize];
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							checkEvent(eva.option[6], x, y, rotateFlop);
							DoINeedCopy(eva.option[6], x, y);
							
							map.events[x + y * map.xsize] = tempOriginalEvNum;
						}
					}

					break;



				case 35://hardwall
					// Lever placement blocks the cell. On a 35 to 37 chip the chip mesh's hardwall
					// component takes the event and the lever's collider is turned off.
					eva.originalEventID = originalEventNum;
					map.walkable[x + y * map.xsize] = false;
					map.pitfall[x + y * map.xsize] = false;
					eva.active = false;
					eva.eventObj = Instantiate(Resources.Load("event/lever" + eva.option[5]),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					if (isNotBrokableMap) {
						mapMeshGroup.transform.Find("mp" + (x + y * map.xsize)).GetComponent<hardwall>().initialize(eva, GC);
						eva.eventObj.GetComponent<BoxCollider>().enabled = false;
					}
					eva.eventObj.SendMessage("initialize", eva);
					break;

				case 37://itemBom

				case 1170://lostBom
					// 37 loads itemBom and 1170 loads itemBomApple.
					string bomName = eva.action == 37 ? "event/itemBom" : "event/itemBomApple";
					eva.eventObj = Instantiate(Resources.Load(bomName),
						new Vector3(x * 1.6f, 0.3f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					// option[0] == -1 keeps the cell event in map.events. The test must come
					// before option[0] is overwritten with 1.
					if (eva.option[0] != -1) {
						map.events[x + y * map.xsize] = 0;
					}
					dropItems[dropItems.Count - 1].option[0] = 1;
					eva.eventObj.GetComponent<itemBomStart>().init(false, null);

					// On a non-walkable chip, a brokable "wall" child of that chip gets the bomb
					// through setInitBomb.
					if (!walkableOption) {
						GameObject hcw = GameObject.Find("mapMeshGroup/mp" + (x + y * map.xsize) + "/wall");
						if (hcw != null && hcw.GetComponent<brokable>() != null) {
							hcw.GetComponent<brokable>().setInitBomb(eva.eventObj.GetComponent<itemBomStart>());
						}
					}
					break;

				case 38://itemArrow
					// The arrow is turned an extra 45 degrees; storage and the option[0] handling
					// match the bomb case.
					eva.eventObj = Instantiate(Resources.Load("event/itemArrow"),
						new Vector3(x * 1.6f, 0.3f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90 + 45, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					if (eva.option[0] != -1) {
						map.events[x + y * map.xsize] = 0;
					}
					dropItems[dropItems.Count - 1].option[0] = 1;

					break;

				case 39://itemWand

					eva.eventObj = Instantiate(Resources.Load("event/itemwand"),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					if (eva.option[0] != -1) {
						map.events[x + y * map.xsize] = 0;
					}
					dropItems[dropItems.Count - 1].option[0] = 1;
					break;

				case 88://itemBox

					eva.eventObj = Instantiate(Resources.Load("event/itembox"),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					if (eva.option[0] != -1) {
						map.events[x + y * map.xsize] = 0;
					}
					dropItems[dropItems.Count - 1].option[0] = 1;

					break;

				case 40://itemKey

					eva.eventObj = Instantiate(Resources.Load("event/key"),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					if (eva.option[0] != -1) {
						map.events[x + y * map.xsize] = 0;
					}
					dropItems[dropItems.Count - 1].option[0] = 1;

					break;

				case 41:
					// Key doors need a walkable, solid chip and block the cell until opened.
					if (walkableOption && isPitFall) {
						map.walkable[x + y * map.xsize] = false;
						eva.active = false;
						eva.eventObj = Instantiate(Resources.Load("event/doorkey"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.xy = x + y * map.xsize;

					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[0] = true;
						//置けない
					}
					break;

				case 42: //fall floor

					if (!isPitFall) {
						// The floor sits 0.2 units lower when option[1] is 0. option[2] picks the
						// prefab, and 16 is made non-walkable.
						eva.eventObj = Instantiate(Resources.Load("event/fallFloor" + eva.option[2]),
							new Vector3(x * 1.6f, eva.option[1] == 0 ? -0.2f : 0f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.SendMessage("initialize", new Vector3(x + y * map.xsize, eva.option[0], eva.option[1]));
						eva.xy = x + y * map.xsize;


						if (eva.option[2] == 16) {
							eva.eventObj.SendMessage("setWalkable", false);
						}
					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[4] = true;
					}


					// Same stacked-event pattern as case 17: option[6] must exist, and the saved
					// number is restored at the end.
					if (eva.option[6] != 0) {
						map.events[x + y * map.xsize] = (ushort)eva.option[6];

						int rotateFlop = 0;
						if (eva.option.Length >= 8) {
							rotateFlop = eva.option[7];
						}
						checkEvent(eva.option[6], x, y, rotateFlop);
					}

					map.events[x + y * map.xsize] = originalEventNum;

					break;



				case 44://header(CHINA)

					// English swaps in message[1] when set, and message[1] is blanked in every
					// language. GM.CHINESE forces variant 0, and otherwise option[2] picks it.
					if (GM.LANGUAGE == "English" && !string.IsNullOrEmpty(eva.message[1])) {
						eva.message[0] = eva.message[1];
					}
					eva.message[1] = "";



					if (GM.CHINESE) {
						eva.eventObj = Instantiate(Resources.Load("event/messageSObj0"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					} else {
						eva.eventObj = Instantiate(Resources.Load("event/messageSObj" + eva.option[2]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					}

					break;

				case 49:
					// option[0] picks the stairs model, and the cell becomes goalXY for SetMeat.
					eva.eventObj = Instantiate(Resources.Load("event/stairsUP" + eva.option[0]),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					goalXY = x + y * map.xsize;
					// Type 2 is turned into action 91, gets a balloon on the UI3DCanvas, and
					// starts active only on a walkable cell. The cell is then blocked.
					if (eva.option[0] == 2) {
						eva.action = 91;
						eva.active = true;
						GameObject baloon = Instantiate(Resources.Load("UIparts/baloon3"),
							new Vector3(0, 0.1f, 0), Quaternion.identity) as GameObject;
						baloon.transform.SetParent(GameObject.Find("UI3DCanvas").transform);
						baloon.SendMessage("initializeObj", eva.eventObj);

						if (!map.walkable[eva.xy]) {
							eva.active = false;
						}

						map.walkable[eva.xy] = false;
						map.pitfall[eva.xy] = false;
					}
					if (eva.option[0] == 0) {
						map.pitfall[eva.xy] = false;

					}
					// Types 0 and 1 look up the chip object; type 0 also clears pitfall and
					// destroys the chip mesh when the cell is walkable.
					if (eva.option[0] == 0 || eva.option[0] == 1) {
						GameObject hc = GameObject.Find("mapMeshGroup/mp" + eva.xy);
						if (hc != null && map.walkable[eva.xy] && eva.option[0] == 0) {
							Destroy(hc);
						}
					}

					break;
				case 51:
					eva.active = false;
					// A nonzero option[3] registers a cloned, tracked meteo point that is locked
					// when option[5] is 1. Zero spawns an untracked point that is always locked.
					if (eva.option[3] != 0) {
						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva.Clone();
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						if (activeEvents[activeEvents.Count - 1].option[5] == 1) {
							activeEvents[activeEvents.Count - 1].nowLock = true;
						} else {
							activeEvents[activeEvents.Count - 1].nowLock = false;
						}

						activeEvents[activeEvents.Count - 1].active = false;

						activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/meteoPoint"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						activeEvents[activeEvents.Count - 1].eventObj.GetComponent<meteoPoint>().initialize(x + y * map.xsize,
							eva.option[0], eva.option[1], eva.option[2], activeEvents[activeEvents.Count - 1].nowLock);
					} else {
						eva.eventObj = Instantiate(Resources.Load("event/meteoPoint"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.GetComponent<meteoPoint>().initialize(x + y * map.xsize, eva.option[0], eva.option[1], eva.option[2], true);

					}


					break;

				case 52://breakBarrel

					// Barrels need a walkable chip and block the cell. A barrel on a pitfall chip
					// or empty cell is also queued in startTimerEvent.
					if (walkableOption) {
						eva.eventObj = Instantiate(Resources.Load("event/barrel" + eva.option[3]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.xy = x + y * map.xsize;
						map.walkable[eva.xy] = false;
						eva.eventObj.GetComponent<brokable>().initializeBarrel(x + y * map.xsize, eva.option[0], 1, eva);

						if (!isPitFall) {
							startTimerEvent.Add(new eventAction());
							startTimerEvent[startTimerEvent.Count - 1] = eva;
						}

					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[1] = true;
					}

					break;

				case 65:

					if (walkableOption) {
						eva.active = false;
						// option[0] 100 spawns the superDimension effect raised 1.3 units, and any
						// other value spawns "event/obj" + value.
						if (eva.option[0] == 100) {
							eva.eventObj = Instantiate(Resources.Load("effects/superDimension"),
							  new Vector3(x * 1.6f, 1.3f, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						} else {
							eva.eventObj = Instantiate(Resources.Load("event/obj" + eva.option[0]),
							  new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						}
						// Object 11 leaves the cell walkable, and every other object blocks it and
						// clears pitfall.
						switch (eva.option[0]) {
							case 11:
								map.walkable[x + y * map.xsize] = true;
								break;
							default:
								map.walkable[x + y * map.xsize] = false;
								map.pitfall[x + y * map.xsize] = false;
								break;
						}

						map.events[x + y * map.xsize] = 0;
						// A nonzero option[2] stacks another event with the same rotation. That
						// number is left in map.events, not restored.
						if (eva.option[2] != 0) {
							map.events[x + y * map.xsize] = (ushort)eva.option[2];
							checkEvent(eva.option[2], x, y, rotate);
						}
					} else {
						map.events[x + y * map.xsize] = 0;
						placeErr[5] = true;
					}
					break;

				case 78:
					if (isPitFall) {
						// option[3] 0 spawns no model. 2 spawns stairs and removes the chip mesh,
						// and other values spawn "warp" + value.
						if (eva.option[3] != 0) {
							if (eva.option[3] == 2) {
								eva.eventObj = Instantiate(Resources.Load("event/stairsUP"),
									new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
								GameObject hc = GameObject.Find("mapMeshGroup/mp" + (x + y * map.xsize));
								if (hc != null) {
									Destroy(hc);
								}
							} else {
								eva.eventObj = Instantiate(Resources.Load("event/warp" + eva.option[3]),
									new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
							}

						}

						// Both target coordinates are lowered by one on each placement of this
						// object, and monsters may not walk onto the cell.
						eva.option[0] -= 1;
						eva.option[1] -= 1;
						eva.xy = x + y * map.xsize;
						map.monserWalkable[x + y * map.xsize] = false;
					} else {
						placeErr[7] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 87:
					eva.eventObj = Instantiate(Resources.Load("event/heart"),
						new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					break;

				case 118:
					// Candles are skipped silently on 35 to 37 chips. The parent turns rotate * 90
					// + 45 and the child turns back 45, so the candle model faces rotate * 90
					// while its parent sits on the diagonal.
					if (!isNotBrokale(map.mapchip[x + y * map.xsize])) {
						map.walkable[x + y * map.xsize] = false;
						map.pitfall[x + y * map.xsize] = false;
						eva.active = false;
						eva.eventObj = Instantiate(Resources.Load("event/candle"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90 + 45, 0)) as GameObject;
						eva.eventObj.transform.Find("candle").transform.localRotation = Quaternion.Euler(0, -45, 0);
						eva.eventObj.name = "candle" + (x + y * map.xsize);

						eva.eventObj.gameObject.layer = LayerMask.NameToLayer("Event");
						eva.eventObj.GetComponent<candle>().initialize(eva.option[0], eva.option[1], eva.option[2], eva.option[3], eva.option[4], eva.option[5]);
					} else {
						map.events[x + y * map.xsize] = 0;
					}
					break;

					// Stop Panel
				case 131:
					// Stop panels need a solid chip. An optional stacked event is placed only when
					// option[6] exists and is nonzero, and the cell number is restored after it.
					if (isPitFall) {
						eva.eventObj = Instantiate(Resources.Load("event/panel_stop"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.gameObject.layer = LayerMask.NameToLayer("Event");

						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}

					} else {
						// On refusal the stacked event is still placed and restored, and then the
						// cell is cleared.
						placeErr[7] = true;
						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}
						map.events[x + y * map.xsize] = 0;
					}
					break;

				// Skip Panel
				case 132:
					// Same layout and stacking as case 131, with the skip panel prefab.
					if (isPitFall) {
						eva.eventObj = Instantiate(Resources.Load("event/panel_skip"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.gameObject.layer = LayerMask.NameToLayer("Event");

						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}

					} else {
						placeErr[7] = true;
						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}
						map.events[x + y * map.xsize] = 0;
					}
					break;

				// Confusion Panel
				case 133:
					// Same layout and stacking as case 131, with the confusion panel prefab.
					if (isPitFall) {
						eva.eventObj = Instantiate(Resources.Load("event/panel_confuse"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.gameObject.layer = LayerMask.NameToLayer("Event");

						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}

					} else {
						placeErr[7] = true;
						if (eva.option.Length > 6 && eva.option[6] != 0) {
							int rotateFlop = 0;
							if (eva.option.Length >= 8) {
								rotateFlop = eva.option[7];
							}
							map.events[x + y * map.xsize] = (ushort)eva.option[6];
							checkEvent(eva.option[6], x, y, rotateFlop);
							map.events[x + y * map.xsize] = originalEventNum;
						}
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 134: //rotNeedle
					// Placed on any terrain, always blocks the cell, and starts active; option[6]
					// goes to rotneedle.initialize.
					map.walkable[x + y * map.xsize] = false;
					map.pitfall[x + y * map.xsize] = false;
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva.Clone();
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					activeEvents[activeEvents.Count - 1].active = true;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/rot" + eva.option[5]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;

					activeEvents[activeEvents.Count - 1].eventObj.GetComponent<rotneedle>().initialize(eva.option[6]);
					break;

				case 135:
					// A target of 99999 means the panel's own cell. walkableOption goes to the
					// panel along with the target and the cell.
					if (eva.option[3] == 99999) {
						eva.option[3] = eva.x;
						eva.option[4] = eva.y;
					}

					map.pitfall[x + y * map.xsize] = false;
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					activeEvents[activeEvents.Count - 1].active = false;

					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/jump"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;

					activeEvents[activeEvents.Count - 1].eventObj.GetComponent<jumpPanel>().initialize(eva.option[3], eva.option[4], x + y * map.xsize, x, y,
																										walkableOption);
					break;

				case 137:
					eva.xy = x + y * map.xsize;
					eva.eventObj = Instantiate(Resources.Load("event/blackBox"),
					new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;

					// A nonzero option[0] places that event under the black box. map.events keeps
					// that number afterwards.
					if (eva.option[0] != 0) {
						map.events[x + y * map.xsize] = (ushort)eva.option[0];
						checkEvent(eva.option[0], x, y, rotate);
					}

					break;

				case 139:
					// Meat always faces a fixed 152-degree yaw at 1.9 scale and becomes a pickup
					// right away.
					eva.eventObj = Instantiate(Resources.Load("event/niku"),
					new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 152, 0)) as GameObject;
					eva.eventObj.transform.localScale = new Vector3(1.9f, 1.9f, 1.9f);
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					map.events[x + y * map.xsize] = 0;
					break;

				case 141:
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/led" + activeEvents[activeEvents.Count - 1].option[3]),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					// option[4] 1 starts the LED locked and lit, and adds one to flag option[5]
					// when that is nonzero. The "led" child is shown only while locked.
					if (activeEvents[activeEvents.Count - 1].option[4] == 1) {
						activeEvents[activeEvents.Count - 1].nowLock = true;
						if (activeEvents[activeEvents.Count - 1].option[5] != 0) {
							dungeonFlag[activeEvents[activeEvents.Count - 1].option[5]] += 1;
						}

						Debug.Log("LED FLG" + dungeonFlag[activeEvents[activeEvents.Count - 1].option[5]]);

					} else {
						activeEvents[activeEvents.Count - 1].nowLock = false;
					}
					// Without the glow effect, the LED renderer uses GC.materialLight instead.
					if (!GM.GLOWEFFECT) {
						activeEvents[activeEvents.Count - 1].eventObj.transform.Find("led").GetComponent<Renderer>().material = GC.materialLight;
					}

					activeEvents[activeEvents.Count - 1].eventObj.transform.Find("led").gameObject.SetActive(activeEvents[activeEvents.Count - 1].nowLock);
					activeEvents[activeEvents.Count - 1].active = false;
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					map.walkable[activeEvents[activeEvents.Count - 1].xy] = false;
					map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;
					break;

				case 142:
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/ledcolor"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					map.walkable[activeEvents[activeEvents.Count - 1].xy] = false;
					map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;

					if (!GM.GLOWEFFECT) {
						// The ledcolor prefab has eight LED children, led0 to led7, and each gets
						// the plain material.
						for (int i = 0; i <= 7; i++) {
							activeEvents[activeEvents.Count - 1].eventObj.transform.Find("led" + i).GetComponent<Renderer>().material = GC.materialLight;
						}
					}
					break;

				case 143:
					// Parity block: starts with its "on" child hidden, inactive, and blocking the
					// cell.
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/logicalParity"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					activeEvents[activeEvents.Count - 1].eventObj.transform.Find("on").gameObject.SetActive(false);
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					map.walkable[activeEvents[activeEvents.Count - 1].xy] = false;
					map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;
					activeEvents[activeEvents.Count - 1].active = false;
					break;

				case 144:
					// Like the parity block, but option[4] 1 starts it locked.
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/logicalAny"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					activeEvents[activeEvents.Count - 1].eventObj.transform.Find("on").gameObject.SetActive(false);
					if (activeEvents[activeEvents.Count - 1].option[4] == 1) {
						activeEvents[activeEvents.Count - 1].nowLock = true;
					} else {
						activeEvents[activeEvents.Count - 1].nowLock = false;
					}

					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					map.walkable[activeEvents[activeEvents.Count - 1].xy] = false;
					map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;
					activeEvents[activeEvents.Count - 1].active = false;
					break;

				case 145:
					// Gets option[3], GC and option[5] through condencer.initialize and blocks the
					// cell.
					activeEvents.Add(new eventAction());
					activeEvents[activeEvents.Count - 1] = eva;
					activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/logicalCondencer"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, 0, 0)) as GameObject;
					activeEvents[activeEvents.Count - 1].eventObj.GetComponent<condencer>().initialize(eva.option[3], GC, eva.option[5]);
					activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
					map.walkable[activeEvents[activeEvents.Count - 1].xy] = false;
					map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;
					activeEvents[activeEvents.Count - 1].active = false;
					break;

				case 146:
					// option[0] picks the heart prefab variant, and the heart becomes a pickup.
					eva.eventObj = Instantiate(Resources.Load("event/heart" + eva.option[0]),
					new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
					eva.xy = x + y * map.xsize;
					eva.active = true;
					dropItems.Add(new eventAction());
					dropItems[dropItems.Count - 1] = eva;
					map.events[x + y * map.xsize] = 0;
					break;

				case 147:
					// Drawbridges need water or empty ground, and the rotation is stored in
					// option[6]. option[3] 1 starts it lowered: the bridge tweens to 90 degrees
					// over 0.3 s, its collider is off, and the cell is no longer pitfall and is
					// open to monsters.
					if (isWater) {
						activeEvents.Add(new eventAction());
						activeEvents[activeEvents.Count - 1] = eva;
						activeEvents[activeEvents.Count - 1].xy = x + y * map.xsize;
						map.monserWalkable[x + y * map.xsize] = false;

						eva.option[6] = rotate;
						activeEvents[activeEvents.Count - 1].eventObj = Instantiate(Resources.Load("event/drawbridge"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						if (eva.option[3] == 1) {
							activeEvents[activeEvents.Count - 1].active = true;
							activeEvents[activeEvents.Count - 1].nowLock = true;
							LeanTween.rotateX(activeEvents[activeEvents.Count - 1].eventObj.transform.Find("bridge").gameObject, 90, 0.3f);

							map.pitfall[activeEvents[activeEvents.Count - 1].xy] = false;
							map.monserWalkable[activeEvents[activeEvents.Count - 1].xy] = true;
							activeEvents[activeEvents.Count - 1].eventObj.transform.Find("bridge").GetComponent<BoxCollider>().enabled = false;
						} else {
							activeEvents[activeEvents.Count - 1].active = false;
							activeEvents[activeEvents.Count - 1].nowLock = false;
						}
					} else {
						placeErr[8] = true;
						map.events[x + y * map.xsize] = 0;
					}
					break;

				case 148:

					// Needs a solid chip outside 35 to 37, blocks the cell and stores the rotation
					// in option[3]. On a 35 to 37 chip nothing is placed and no error is set.
					if (isPitFall && !isNotBrokableMap) {
						eva.originalEventID = originalEventNum;
						map.walkable[x + y * map.xsize] = false;
						map.pitfall[x + y * map.xsize] = false;
						eva.active = false;
						eva.option[3] = rotate;
						eva.eventObj = Instantiate(Resources.Load("event/switchdora"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.GetComponent<arrowTarget>().initialize(eva);
					} else if (!isPitFall) {

						placeErr[7] = true;

					}


					break;
				case 149:

					// Same terrain rule as case 148. The cell keeps the table's walkability but is
					// closed to monsters, and option[0] 1 starts the fire lit and the event
					// active.
					if (isPitFall && !isNotBrokableMap) {
						eva.originalEventID = originalEventNum;
						map.walkable[x + y * map.xsize] = walkableOption;
						map.monserWalkable[x + y * map.xsize] = false;
						map.pitfall[x + y * map.xsize] = false;
						eva.eventObj = Instantiate(Resources.Load("event/bonfire"),
							new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.Euler(0, rotate * 90, 0)) as GameObject;
						eva.eventObj.GetComponent<arrowTarget>().initialize(eva);
						if (eva.option[0] == 1) {
							eva.eventObj.transform.Find("fire").gameObject.SetActive(true);
							eva.active = true;
						} else {
							eva.eventObj.transform.Find("fire").gameObject.SetActive(false);
							eva.active = false;
						}

					} else if (!isPitFall) {
						placeErr[7] = true;
					}


					break;

				case 999:
					// Spawns up to 15 coins under an empty parent, all sharing one random scale.
					// Each coin starts above a random spot near the cell center and tweens down to
					// floor height in 0.15 s; option[0] 40 spawns 15.
					eva.eventObj = new GameObject();
					float goldScale = Random.Range(1.2f, 1.8f);
					int goldCount = eva.option[0] > 15 ? 15 : eva.option[0];
					for (int i = 0; i < goldCount; i++) {
						GameObject goldObj = Instantiate(Resources.Load("event/gold"),
							new Vector3(x * 1.6f + Random.Range(-0.7f, 0.7f), Random.Range(2.8f, 2f), y * 1.6f * -1 + Random.Range(-0.7f, 0.7f)), Quaternion.Euler(0, Random.Range(0, 4) * 90, 0)) as GameObject;
						goldObj.transform.localScale = new Vector3(goldScale, goldScale, goldScale);
						goldObj.transform.SetParent(eva.eventObj.transform);
						LeanTween.moveY(goldObj, 0f, 0.15f).setEase(LeanTweenType.easeOutQuad);
					}
					eva.xy = x + y * map.xsize;
					break;
				default:
					break;
			}
		}
	}



	/// <summary>
	/// Spawns a town portal at (x, y) and writes event number 15 to that cell.
	/// </summary>
	void setTownPortal(int x, int y) {

		Instantiate(Resources.Load<GameObject>("event/townportal"), new Vector3(x * 1.6f, 0, y * 1.6f * -1), Quaternion.identity);
		map.events[x + y * map.xsize] = 15;
	}

	/// <summary>
	/// Returns the eventAction to place for event number evnum. The first placement marks the entry
	/// as existing and returns it unchanged. Later ones, unless the action is 72, deep-copy action,
	/// random, option and message of every action into a new entry, point this cell at it and
	/// return the copy.
	/// </summary>
	eventAction DoINeedCopy(int evnum, int x, int y) {
		eventAction returnEvent = map.eventTableData[evnum - 1].getEventNum();
		if (map.eventTableData[evnum - 1].exist) {
			// Example: two cells both hold event 5. The first keeps entry 5, and the second gets a
			// copy numbered Count after the add, so edits at one cell leave the other alone.
			// Action 72 is always shared.
			if (returnEvent.action != 72) {
				map.eventTableData.Add(new eventTable());
				for (int i = 0; i < map.eventTableData[evnum - 1].eventActions.Count; i++) {
					map.eventTableData[map.eventTableData.Count - 1].eventActions.Add(new eventAction());
					map.eventTableData[map.eventTableData.Count - 1].eventActions[i].action = map.eventTableData[evnum - 1].eventActions[i].action;
					map.eventTableData[map.eventTableData.Count - 1].eventActions[i].random = map.eventTableData[evnum - 1].eventActions[i].random;
					if (map.eventTableData[evnum - 1].eventActions[i].option != null) {
						System.Array.Resize<int>(ref map.eventTableData[map.eventTableData.Count - 1].eventActions[i].option, map.eventTableData[evnum - 1].eventActions[i].option.Length);
						map.eventTableData[evnum - 1].eventActions[i].option.CopyTo(map.eventTableData[map.eventTableData.Count - 1].eventActions[i].option, 0);
					}
					if (map.eventTableData[evnum - 1].eventActions[i].message != null) {
						System.Array.Resize<string>(ref map.eventTableData[map.eventTableData.Count - 1].eventActions[i].message, map.eventTableData[evnum - 1].eventActions[i].message.Length);
						map.eventTableData[evnum - 1].eventActions[i].message.CopyTo(map.eventTableData[map.eventTableData.Count - 1].eventActions[i].message, 0);
					}
				}
				// The cell now stores the copy's 1-based number, which the saved originalEventNum
				// in checkEvent does not track.
				map.events[x + y * map.xsize] = (ushort)map.eventTableData.Count;
				return map.eventTableData[map.eventTableData.Count - 1].getEventNum();
			}
		} else {
			map.eventTableData[evnum - 1].exist = true;
		}
		return returnEvent;
	}

	/// <summary>
	/// Creates a one-action event with option1 at cell xy, points the cell at it and places it at
	/// once. x and y come from xy % xsize and xy / xsize.
	/// </summary>
	public void addEventTable(int action, int xy, int option1) {

		map.eventTableData.Add(new eventTable(map.eventTableData.Count - 1, new eventAction(action, new int[] { option1 }, new string[] { "" })));
		map.eventTableData[map.eventTableData.Count - 1].eventActions[0].xy = xy;

		map.events[xy] = (ushort)map.eventTableData.Count;

		checkEvent(map.eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
	}
	/// <summary>
	/// Same as addEventTable, but the cell's previous event number is put back afterwards, so a
	/// drop item can be spawned on a cell that already has an event without replacing it.
	/// </summary>
	public void addEventTableDropItem(int action, int xy, int option1) {

		map.eventTableData.Add(new eventTable(map.eventTableData.Count - 1, new eventAction(action, new int[] { option1 }, new string[] { "" })));
		map.eventTableData[map.eventTableData.Count - 1].eventActions[0].xy = xy;
		ushort tempevnum = map.events[xy];
		map.events[xy] = (ushort)map.eventTableData.Count;

		checkEvent(map.eventTableData.Count, xy % map.xsize, xy / map.xsize, 0);
		// This restore also undoes the map.events clearing that the drop item cases perform when
		// option[0] is not -1.
		map.events[xy] = tempevnum;
	}

}
