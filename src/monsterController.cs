/*
 * Drives one grid-based dungeon enemy or talking NPC. It claims a tile in the shared monsterXY
 * occupancy array, wakes on a timer in Update, and chooses between melee, ranged attack, fleeing
 * and moving according to its monsterLibrary values. Moves and attacks run as LeanTween tweens and
 * coroutines that set nowAction while busy and clear it when they finish, and only then can Update
 * act again. Grid position (x, y) maps to world (x * 1.6, 0, -y * 1.6); directions 0 to 3 mean +y,
 * -x, -y and +x, with a Y rotation of direction * 90 degrees. initialize or initializeNPC must run
 * first, because they fetch the gameController and playerController that most other methods use.
 * Hits arrive through the attackedFrom methods, and death runs dead, deadCoroutine and DestroyMe
 * in that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class monsterController : MonoBehaviour
{
	/// <summary>
	/// Per-type stats and behaviour codes. NPCs get their own instance built in initializeNPC, and
	/// an NPC hit by the player has its fields overwritten.
	/// </summary>
	public monsterLibrary monsterLib;
	/// <summary>
	/// Local height at which makeAngel places the halo.
	/// </summary>
	public float Height;
	public int id;
	public int rotate;
	public int hp;
	/// <summary>
	/// Grid column and row of the occupied tile. They change as soon as a move starts, before the
	/// tween reaches the tile.
	/// </summary>
	public int x;
	public int y;
	/// <summary>
	/// Kept in 0..3 by changeDirection. It also picks the melee target tile and the view-cone axes
	/// in sightCheck.
	/// </summary>
	public int direction;
	/// <summary>
	/// When true, a blocked walker turns to direction + 1, otherwise to direction - 1. It is
	/// rerolled on every successful move.
	/// </summary>
	public bool rotationCharactor;
	/// <summary>
	/// Old position minus new position from the last move, used for the hop midpoint in moveGo.
	/// </summary>
	int diffX;
	int diffY;
	int attackPointX;
	int attackPointY;
	public float libOffsetY;
	/// <summary>
	/// 0 means a random gold or event drop on death; 1 to 5 select a fixed item in deadCoroutine.
	/// </summary>
	int dropitem;
	/// <summary>
	/// Set by setAngel. It withholds the blood experience reward and tells the fade code that a
	/// halo child exists.
	/// </summary>
	bool noExp = false;
	Animator animatorBody;
	Animator animatorArm;
	/// <summary>
	/// Seconds since the last decision, compared with nextInterval in Update.
	/// </summary>
	float timer;
	float nextInterval;
	/// <summary>
	/// Tile indices (x + y * xsize) of the current and the previous tile, used by the event checks.
	/// </summary>
	int nowxy;
	int lastxy;
	/// <summary>
	/// True while a move or attack is in flight; Update makes no new decision while it is set.
	/// </summary>
	bool nowAction;
	/// <summary>
	/// Prefab chosen by objectID in initialize and instantiated by the attack coroutines.
	/// </summary>
	GameObject rangeObj;
	playerController player;
	gameController GC;

	public GameObject bloodParticle;
	GameObject bloodAttackedParticle;
	/// <summary>
	/// Root object that the move and turn tweens act on.
	/// </summary>
	public GameObject parentObj;
	public int defeatedDungeonFlag;
	public int defeatedEvents;

	AnimatorStateInfo animInfo;
	/// <summary>
	/// Offsets tried in index order by checkDropXY. dropX[i] pairs with dropY[i], so both arrays
	/// must keep the same length.
	/// </summary>
	static int[] dropX = new int[] {0,0,1,-1,1,-1,1,-1,1,-1,0,1,-2,-2,-2,2,2,2,-1,0,1,-2,2,-2,-2,2};
	static int[] dropY = new int[] {0,-1,0,0,0,-1,-1,1,1,-2,-2,-2,-1,0,1,-1,0,1,2,2,2,-2,-2,2,-2,-2};

	/// <summary>
	/// Set for moveMethod 1 or 2. It lets lines of sight cross pits, changes the move rules and
	/// skips floor events.
	/// </summary>
	public bool ImFlying;
	/// <summary>
	/// Like ImFlying, it makes floor events ignore this monster.
	/// </summary>
	public bool floatingMonster;
	GameObject UI3DCanvas;

	/// <summary>
	/// True while a movetype 6 monster is invisible; sightCheck only tries to make it reappear in
	/// this state.
	/// </summary>
	public bool vanishing;
	/// <summary>
	/// When true, a fleeing monster makes no ranged attacks.
	/// </summary>
	bool priority_run = true;
	int goldMin;
	int goldMax;
	/// <summary>
	/// Base percent chance of a gold drop, before the adjustments in deadCoroutine.
	/// </summary>
	int goldRate;
	GameObject exclametion;

	/// <summary>
	/// While true, Update skips every decision. It is cleared by CheckHibernation, by any hit, or
	/// at the end of the resurrect animation.
	/// </summary>
	bool Hibernation;
	int HibernationID;
	/// <summary>
	/// -1 when not fleeing; otherwise the facing saved when fleeing began, restored when the player
	/// leaves the flee radius.
	/// </summary>
	int runFromPlayer;
	Color originalColor;

	/// <summary>
	/// Value written into monsterXY for this monster's tile; -1 in that array means free.
	/// </summary>
	public int MyArryaID;
	public bool NPC;

	GameObject bloodobj;

	/// <summary>
	/// Square of the search radius, so it compares with squared tile distance without a root. 0
	/// disables sight.
	/// </summary>
	int searchDistance;
	GameObject CritRes;

	bool onRaft;
	/// <summary>
	/// Set between the end of a wizard attack and the start of its fade-out, so only one
	/// disappearance is scheduled.
	/// </summary>
	bool wizNowDisappera;
	public GameObject raftObj;
	/// <summary>
	/// NPC data: six options and two messages, read by checkNPCevents.
	/// </summary>
	eventAction ea;
	/// <summary>
	/// Loads effect prefabs, creates this monster's hidden blood decal, and caches the
	/// gameController and playerController. The decal texture offset picks one of six cells spaced
	/// 0.0625 apart, and the decal is turned by a random multiple of 90 degrees.
	/// </summary>
	void setObjectPool()
	{
		CritRes = (GameObject)Resources.Load("effects/criticalEffect");
		GameObject pref = (GameObject)Resources.Load("effects/plane");
		// Created far away and inactive; deadCoroutine moves it under the corpse and shows it.
		bloodobj = Instantiate(pref,new Vector3(-1000f,0f,100f),Quaternion.identity);
		bloodobj.SetActive(false);
		if(GM.CHINESE)
		{
			bloodParticle = (GameObject)Resources.Load("effects/bloodC");
			bloodAttackedParticle = (GameObject)Resources.Load("effects/bloodAttackedC");
			bloodobj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(0.125f + Random.Range(0,6) * 0.0625f,-0.0625f)); 
		}
		else
		{
			bloodParticle = (GameObject)Resources.Load("effects/blood");
			bloodAttackedParticle = (GameObject)Resources.Load("effects/bloodAttacked");
			bloodobj.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(Random.Range(0,6) * 0.0625f,0f)); 
		}
		bloodobj.transform.Rotate (new Vector3(0f,(Random.Range(0,11) * 90f),0f));
		originalColor = new Color(1f, 0.0f, 0.0f);
		GameObject obj = GameObject.Find ("gameController");
		GC = obj.GetComponent<gameController>();
		player = GameObject.Find ("playerController").GetComponent<playerController>();
	}
	/// <summary>
	/// Resurrection for a negative HibernationID. After one second the hidden body reappears and
	/// the object grows back from the flat scale set in initialize.
	/// </summary>
	public IEnumerator lateRessurect()
	{
		yield return new WaitForSeconds(1f);
		this.transform.Find("body").gameObject.SetActive(true);
		LeanTween.scale(this.gameObject, new Vector3(1f,1f,1f),0.8f).setEase(LeanTweenType.easeInQuad).setOnComplete(lateRessurectEnd);
	}

	/// <summary>
	/// Turns the animator disabled in initialize back on and lets Update act.
	/// </summary>
	void lateRessurectEnd()
	{
		if(GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().enabled = true;
		}
		Hibernation = false;
	}
	
	/// <summary>
	/// Only a = 1 has an effect. Call it after initialize, because initialize resets noExp to false
	/// and makeAngel reads monsterLib.movetype.
	/// </summary>
	public void setAngel(int a)
	{
		if(a == 1)
		{
			noExp = true;
			makeAngel();
		}
	}

	/// <summary>
	/// Adds a halo child named "circle"; other methods find it by that name whenever noExp is set.
	/// For movetype 6 it starts fully transparent, matching the hidden body.
	/// </summary>
	void makeAngel()
	{
		GameObject g = (GameObject)Instantiate(Resources.Load("monsters/circle"),new Vector3(0f,0f,0f),Quaternion.Euler(0f,0f,0f));
		g.transform.SetParent(this.transform);
		g.transform.localPosition = new Vector3(0f,Height,0f);
		g.transform.rotation = Quaternion.Euler(90f,45f,0f);
		g.transform.localScale = new Vector3(2.54f,2.54f,2.54f);
		g.name = "circle";
		if(monsterLib.movetype == 6)
		{
			transform.Find("circle").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f,0f);
		}
	}
	
	/// <summary>
	/// Sets up a hostile monster at tile (x, y) and claims that tile in monsterXY. A positive
	/// HibernationID leaves it dormant until CheckHibernation is called with the same id. A
	/// negative one plays the spawn effect and resurrects it over about 1.8 seconds. Zero starts it
	/// active.
	/// </summary>
	public void initialize(monsterLibrary ml, int x, int y, int defeatedDungeonFlag, int defeatedEvents, int dropitem, int itemnum, int rotate,string goldsString,int HibernationID, int MyArryaID)
	{
		this.HibernationID = HibernationID;
		setObjectPool();
		wizNowDisappera = false;
		onRaft = false;
		if(HibernationID > 0)
		{
			Hibernation = true;
		}
		else
		{
			Hibernation = false;
			if(HibernationID < 0)
			{
				this.transform.Find("body").gameObject.SetActive(false);
				this.transform.localScale = new Vector3(1f,0f,1f);
				if(GetComponent<Animator>() != null)
				{
					GetComponent<Animator>().enabled = false;
				}
				Instantiate(Resources.Load("effects/bokoboko"),new Vector3(x * 1.6f,0f,y * 1.6f * -1),Quaternion.identity);
				StartCoroutine(lateRessurect());
				Hibernation = true;
			}
		}
		NPC = false;
		noExp = false;
		attackPointX = attackPointY = 0;
		runFromPlayer = -1;
		vanishing = false;
		UI3DCanvas = GameObject.Find ("UI3DCanvas");
		monsterLib = ml;
		goldMin = 1;
		goldMax = 3;
		goldRate = 16;

		hp = monsterLib.maxhp;
		this.x = x;
		this.y = y;
		// Set now so the first event checks compare against the spawn tile.
		lastxy = x + y * GC.newdungeon.map.xsize;
		diffX = 0;
		diffY = 0;
		if(monsterLib.moveMethod == 1 || monsterLib.moveMethod == 2)
		{
			ImFlying = true;
		}
		else
		{
			ImFlying =false;
		}
		this.rotate = rotate;
		this.dropitem = dropitem;
		this.defeatedDungeonFlag = defeatedDungeonFlag;
		this.defeatedEvents = defeatedEvents;
		nowAction = false;
		parentObj = this.transform.root.gameObject;
		this.MyArryaID = MyArryaID;
		GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = MyArryaID;
		// With the player's invisibility equipment on, monsters whose search radius exceeds 3 see
		// nothing. Others keep their radius, for example radius 4 gives searchDistance 16.
		if(player.equipInvisible && monsterLib.searchDistance > 3)
		{
			searchDistance = 0;
		}
		else
		{
			searchDistance = monsterLib.searchDistance * monsterLib.searchDistance;
		}
		animatorBody = transform.Find("body").GetComponent<Animator>();
		if (transform.Find("body/arm"))
		{
			animatorArm = transform.Find("body/arm").GetComponent<Animator>();
		}
		timer = 0f;
		// A random first delay in [0, interval] keeps monsters spawned together from deciding on
		// the same frame.
		nextInterval = Random.Range(0.0f,monsterLib.interval);
		floatingMonster = false;
		startDirection(rotate);
		// Per-type setup of the attack prefab and flags. objectID 35 starts dormant whatever
		// HibernationID says.
		switch(monsterLib.objectID)
		{
		case 2://スモッグ
			rangeObj = (GameObject)Resources.Load("effects/smokeEffect");
			break;
		case 3://リップル
			rangeObj = (GameObject)Resources.Load("effects/ripple");
			break;
		case 5://アーチャー
			rangeObj = (GameObject)Resources.Load("effects/arrow");
			priority_run = false;
			break;
		case 8://ファイア・モンスター
			rangeObj = (GameObject)Resources.Load("magic/firemagic");
			priority_run = true;
			break;
		case 15://クレイジーファイアー
			rangeObj = (GameObject)Resources.Load("effects/fireEffect");
			break;
		case 22://アイス・マジシャン
			rangeObj = (GameObject)Resources.Load("magic/icemagic");
			priority_run = false;
			break;
		case 24://バレッタ
			rangeObj = (GameObject)Resources.Load("effects/arrow");
			priority_run = true;
			break;
		case 30://おばけ
			floatingMonster = true;
			break;
		case 35://おおき石像
			Hibernation = true;
			break;
		case 37://キャノン
			rangeObj = (GameObject)Resources.Load("effects/bullet");
			priority_run = true;
			break;
		case 34:
			rangeObj = (GameObject)Resources.Load("effects/stoneball");
			priority_run = false;
			break;
		}
		// Movetype 6 monsters start invisible; vanishing lets sightCheck fade them in later.
		if(monsterLib.movetype == 6)
		{
			transform.Find("body").gameObject.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f,0f);
			LeanTween.color(transform.Find("body").gameObject,new Color(1f, 1f, 1f,0f),0.1f);
			vanishing = true;
		}
	}

	/// <summary>
	/// Attaches to a raft. From then on, Update follows the raft's position and derives the tile
	/// from it.
	/// </summary>
	public void initOnRaft(GameObject raftObj)
	{
		this.raftObj = raftObj;
		onRaft = true;
		lastxy = x + y * GC.newdungeon.map.xsize;
		Debug.Log(x + ",," + y);
	}

	public void offRaft()
	{
		offRaft(0);
	}

	/// <summary>
	/// Detaches and hands raftItem to the raft. raftObj must still be set, so call it only while
	/// onRaft is true.
	/// </summary>
	public void offRaft(int raftItem)
	{
		onRaft = false;
		raftObj.GetComponent<raft>().offMon(raftItem);
		raftObj = null;
	}

	/// <summary>
	/// Builds a harmless NPC with its own monsterLibrary: no sight, no attack and no fleeing. op4
	/// serves as the movetype and is also stored as option 4. mes1 becomes message 0 and mes2
	/// message 1 for checkNPCevents.
	/// </summary>
	public void initializeNPC(int x, int y, int MyArryaID, int rotate, int op0, int op1, int op2, int op3, int op4, int op5, string mes1, string mes2)
	{
		setObjectPool();
		monsterLib = new monsterLibrary();
		monsterLib.blood = 100;
		monsterLib.moveMethod = 0;
		monsterLib.moveanime = 1;
		monsterLib.movetype = op4;
		monsterLib.attackmethod = 0;
		monsterLib.searchDistance = 0;
		searchDistance = 0;
		monsterLib.turnWhenAttaked = true;
		monsterLib.interval = 2.0f;
		monsterLib.moveSpeed = 0.6f;
		monsterLib.attackRange = 0;
		monsterLib.safeDistance = 0;

		// maxhp is set so hp has a base and a later hostile NPC can be damaged normally.
		hp = monsterLib.maxhp = 100;
		
		ea = new eventAction();
		ea.action = 999;
		ea.addOtion(op0);
		ea.addOtion(op1);
		ea.addOtion(op2);
		ea.addOtion(op3);
		ea.addOtion(op4);
		ea.addOtion(op5);
		ea.addMessage(mes1);
		ea.addMessage(mes2);
		ea.active = true;
		
		NPC = true;
		this.x = x;
		this.y = y;
		lastxy = x + y * GC.newdungeon.map.xsize;
		diffX = 0;
		diffY = 0;
		ImFlying = false;
		Hibernation = false;
		runFromPlayer = -1;
		vanishing = false;
		this.rotate = rotate;
		nowAction = false;
		parentObj = this.transform.root.gameObject;
		timer = 0f;
		nextInterval = Random.Range(0.0f,monsterLib.interval);
		this.MyArryaID = MyArryaID;
		GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = MyArryaID;
		changeDirection(rotate);
	}

	GameObject baloon;
	public void setBaloon(GameObject baloon)
	{
		this.baloon = baloon;
	}

	/// <summary>
	/// Builds a dialogue event with action 3 and passes it to GC.actionEvent. An option 0 of zero
	/// means no condition and shows message 0. Otherwise message 1 is shown when dungeonFlag[option
	/// 0] equals option 2, else message 0 with all-zero options. In the first two branches, option
	/// 5 is passed only on the first talk, because ea.active is then cleared.
	/// </summary>
	void checkNPCevents()
	{
		eventAction e = new eventAction();
		e.action = 3;
		e.active = true;
		if(ea.option[0] == 0)//無指定
		{
			if(ea.active)
			{
				e.addOtion(ea.option[5]);
				ea.active = false;
			}
			else
			{
				e.addOtion(0);
			}
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addMessage(ea.message[0]);
		}
		else if(GC.newdungeon.dungeonFlag[ea.option[0]] == ea.option[2])
		{
			if(ea.active)
			{
				e.addOtion(ea.option[5]);
				ea.active = false;
			}
			else
			{
				e.addOtion(0);
			}
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addMessage(ea.message[1]);
		}
		else
		{
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addOtion(0);
			e.addMessage(ea.message[0]);
		}
		GC.actionEvent(e);
	}

	/// <summary>
	/// Wakes a dormant monster whose HibernationID matches and shows the exclamation marker above
	/// it. It is ignored if the monster is already awake.
	/// </summary>
	public void CheckHibernation(int id)
	{
		if(HibernationID == id && Hibernation)
		{
			Hibernation = false;
			exclametion = (GameObject)Instantiate(Resources.Load("UIparts/exclamation"), new Vector3(0.0f, 0.1f, 0.0f), Quaternion.identity);
			exclametion.transform.SetParent(UI3DCanvas.transform);
			exclametion.SendMessage("initialize", this.gameObject);
		}
	}

	/// <summary>
	/// startMonster fires the event of the spawn tile; startAfterMonster kills a walker that
	/// spawned on a pit.
	/// </summary>
	public void startMonster()
	{
		checkEvent();
	}
	public void startAfterMonster()
	{
		pitaFallCheck();
	}

	/// <summary>
	/// Makes one decision per nextInterval seconds. First checkSafeRange may begin fleeing, then a
	/// melee attack is tried, then a ranged one. The monster moves only if neither attack starts.
	/// While GC.stopMonster is set, even the timer stops.
	/// </summary>
	void Update()
	{
		if(GC.stopMonster)
		{

		}
		else
		{
			timer += Time.deltaTime;
			if(onRaft)
			{
				parentObj.transform.position = raftObj.transform.position;
				// World to tile: divide by 1.6 and round, negating z for y. The 0.02 shift biases
				// rounding at exact half-tile positions. Example: raft at x = 8.0 gives 8.02 / 1.6
				// = 5.01, which rounds to column 5.
				x = Mathf.RoundToInt((raftObj.transform.position.x + 0.02f)/ 1.6f);
				y = Mathf.RoundToInt((raftObj.transform.position.z -0.02f)/ 1.6f * -1f);
				nowxy = x + y * GC.newdungeon.map.xsize;
				// When the raft enters a new tile, occupancy moves with it. If the raft reports
				// the door state for that tile, the monster drops off and dies.
				if(lastxy != nowxy)
				{
					GC.newdungeon.map.monsterXY[nowxy] = MyArryaID;
					GC.newdungeon.map.monsterXY[lastxy] = -1;
					lastxy = nowxy;
					if(raftObj.GetComponent<raft>().getDoorState(nowxy))
					{
						raftObj.GetComponent<raft>().dropMon();
						pitafallDead();
					}
				}
			}
			// Acts only when awake, due, alive and idle.
			if(!Hibernation && timer > nextInterval && hp > 0 && !nowAction)
			{
				
				checkSafeRange();
				if(!IsPlayerNearAttack() && !IsPlayrInRange())
				{
					// Fleeing keeps going in the facing set by checkSafeRange and turns one step
					// when blocked.
					if(runFromPlayer != -1)//逃げY
					{
						if(!checkAndMove(direction))
						{
							if(rotationCharactor)
							{
								changeDirection(direction + 1);
							}
							else
							{
								changeDirection(direction - 1);
							}
						}
					}
					else
					{
						switch(monsterLib.movetype)//MoveType別行動
						{
						case 0://Wonder
							break;
						case 1://LeftHand
							if(sightCheck())
							{
								headToPlayer();
							}
							else
							{
								checkAndMove(Random.Range(0,4));
							}
							break;
						case 2://Random
							if(sightCheck())
							{
								headToPlayer();
							}
							else
							{
								if(Random.Range(0,3) == 0)
								{
									if(Random.Range(0,2) == 0)
									{
										changeDirection(direction + 1);
									}
									else
									{
										changeDirection(direction - 1);
									}
								}
								else
								{
									if(!checkAndMove(direction))
									{
										if(rotationCharactor)
										{
											changeDirection(direction + 1);
										}
										else
										{
											changeDirection(direction - 1);
										}
									}
								}
							}
							break;
						case 3://Turn1
							if(sightCheck())
							{
								headToPlayer();
							}
							break;
						case 4://Turn2
							if(sightCheck())
							{
								headToPlayer();
							}
							else
							{
								if(!checkAndMove(direction))
								{
									// Reverses the facing: 0 and 2 swap, 1 and 3 swap.
									direction = direction > 1 ? direction - 2 : direction + 2;
									checkAndMove(direction);
								}
							}
							break;
						// Calls only sightCheck, which may make a hidden movetype 6 monster
						// reappear; this movetype never walks.
						case 6://Wizard
							sightCheck();
							break;
						default:
							break;
						}
						
					}
				}
				// Fleeing monsters decide three times as often: an interval of 1.2 gives 0.4
				// seconds.
				timer = 0;
				if(runFromPlayer == -1)
				{
					nextInterval = monsterLib.interval;
				}
				else
				{
					nextInterval = monsterLib.interval / 3f;
				}
				
			}
		}
	}

	/// <summary>
	/// Chase memory. Once found is set, sightCheck keeps returning true until five failed tests
	/// have accumulated.
	/// </summary>
	int avoidCount;
	bool found;
	/// <summary>
	/// Returns true when the monster notices or still remembers the player. Each failed test adds
	/// to avoidCount: out of radius, line blocked, or outside the view cone. A fresh detection
	/// needs all three tests to pass.
	/// </summary>
	private bool sightCheck()
	{
		if(player.nowWarp)
		{
			return false;
		}
		if(NPC)
		{
			return false;
		}
		if(searchDistance == 0)
		{
			return false;
		}
		bool canHead = false;
		// Squared tile distance. Example: a player 3 columns and 2 rows away gives 13, inside a
		// radius of 4 (16).
		float distance = (float)((player.x - x)*(player.x - x) + (player.y - y)*(player.y - y));
		if(searchDistance >= distance)
		{
			canHead = true;
		}
		else
		{
			avoidCount ++;
		}
		bool bresenhamOk = false;
		bool direction_Ok = false;
		// objectID 6 and movetype 6 skip both the line and the cone tests.
		if(monsterLib.objectID == 6 || monsterLib.movetype == 6)
		{
			direction_Ok = true;
		}
		else
		{
			if(!bresenhamCheck(x,player.x,y,player.y))
			{
				avoidCount ++;
				// Set when the line test fails, so a fresh detection needs it to stay false.
				bresenhamOk = true;
			}
			float deg;
			// Each case swaps or negates the Atan2 arguments so that 0 radians means straight
			// ahead for the current facing. For example, facing 0 with the player directly on +y
			// gives Atan2(0, d) = 0.
			switch(direction)
			{
				case 0:
					deg = Mathf.Atan2((float)(player.x - x), (float)(player.y - y));
					break;
				case 2:
					deg = Mathf.Atan2((float)(x - player.x),(float)(y -  player.y));
					break;
				case 1:
					deg = Mathf.Atan2((float)(y - player.y),(float)(x -  player.x));
					break;
				default:
					deg = Mathf.Atan2((float)(player.y - y),(float)(player.x - x));
					break;
			}
			
			// Within 3 tiles the cone is ±1.5 radians (about 86°); farther away it is ±1.1 radians
			// (about 63°).
			if(distance <= 3 * 3)
			{
				if(deg <= 1.5f && deg >= -1.5f)
				{
					direction_Ok = true;
				}
			}
			else if(deg <= 1.1f && deg >= -1.1f)
			{
				direction_Ok = true;
			}
		}
		if(!direction_Ok)
		{
			avoidCount ++;
		}
		// Still tracking, with fewer than five failures.
		if(avoidCount < 5 && found)
		{
			return true;
		}
		else if(direction_Ok && !bresenhamOk && canHead)
		{
			// Movetype 6 never chases; seeing the player only gives a hidden one a chance to
			// reappear.
			if(monsterLib.movetype == 6)
			{
				if(vanishing)
				{
					wizardAppear();
				}
				return false;
			}
			// A fresh detection resets the memory and shows the exclamation marker.
			found = true;
			avoidCount = 0;
			exclametion = (GameObject)Instantiate(Resources.Load("UIparts/exclamation"), new Vector3(0.0f, 0.1f, 0.0f), Quaternion.identity);
			exclametion.transform.SetParent(UI3DCanvas.transform);
			exclametion.SendMessage("initialize", this.gameObject);
			return true;
		}
		found = false;
		return false;
	}

	/// <summary>
	/// Walks a straight line from (x1, y1) to (x2, y2); note the parameter order x1, x2, y1, y2. It
	/// takes as many steps as the larger axis gap and truncates each fractional point to a tile.
	/// Every tile after the start, the end tile included, must be walkable, and pits block unless
	/// ImFlying is set. Example: (2,5) to (6,3) visits (3,4), (4,4), (5,3) and (6,3). Equal points
	/// skip the loop and return true.
	/// </summary>
	bool bresenhamCheck(int x1,int x2,int y1,int y2)
	{
		// Only x1 and y1 are tested against 0, and only x2 and y2 against the map size; failing
		// either gives false.
		if(x1 >= 0 && y1 >= 0 && x2 < GC.newdungeon.map.xsize && y2 < GC.newdungeon.map.ysize)
		{
			// Ｘ、Ｙそれぞれの増分のうち、大きい方を変化量とする
			int bmax = (Mathf.Abs(x1-x2) > Mathf.Abs(y1-y2)) ? 
				Mathf.Abs(x1-x2): Mathf.Abs(y1-y2) ;
			// Ｘ、Ｙの増分を、変化量で割る
			float xdelta = (x2-x1) / (float)bmax  ;
			float ydelta = (y2-y1) / (float)bmax  ;
			float bsx = x1;
			float bsy = y1;
			// 変化量分だけループする
			for ( int count = 0; count <bmax; count++)
			{
				// Ｘ、Ｙの増分を座標に足して行く
				bsx += xdelta;
				bsy += ydelta;
				if(!GC.newdungeon.map.walkable[(int)bsx + (int)bsy * GC.newdungeon.map.xsize])
				{
					return false;
				}
				if(GC.newdungeon.map.pitfall[(int)bsx + (int)bsy * GC.newdungeon.map.xsize])
				{
					if(!ImFlying)
					{
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes one step toward the player and does nothing while fleeing. Melee types close along the
	/// axis with the larger gap, choosing at random on a tie. Ranged types step along y when the x
	/// gap is within attackRange, else along x when the y gap is, else stay put. Example: range 3
	/// and gap (2, 5) gives direction 0.
	/// </summary>
	void headToPlayer()
	{
		if(runFromPlayer != -1)
		{
			return;
		}
		int px = (player.x - x);
		int py = (player.y - y);
		int degree;
		if(monsterLib.attackRange == 0)
		{
			if(Mathf.Abs(px) > Mathf.Abs(py))
			{
				if(px >= 0)
				{
					degree = 3;
				}
				else
				{
					degree = 1;
				}
			}
			else if(Mathf.Abs(px) < Mathf.Abs(py))
			{
				if(py >= 0)
				{
					degree = 0;
				}
				else
				{
					degree = 2;
				}
			}
			else
			{
				//向き同じ場合
				if(Random.Range(0,2) == 0)
				{
					if(px >= 0)
					{
						degree = 3;
					}
					else
					{
						degree = 1;
					}
				}
				else
				{
					if(py >= 0)
					{
						degree = 0;
					}
					else
					{
						degree = 2;
					}
				}
			}
		}
		else
		{
			if(Mathf.Abs(px) <= monsterLib.attackRange)
			{
				if(py >= 0)
				{
					degree = 0;
				}
				else
				{
					degree = 2;
				}
			}
			else if(Mathf.Abs(py) <= monsterLib.attackRange)
			{
				if(px >= 0)
				{
					degree = 3;
				}
				else
				{
					degree = 1;
				}
			}
			else
			{
				return;
			}
		}
		// If blocked, it tries the other axis toward the player, then one of the two reversed
		// directions at random.
		if(!checkAndMove(degree))
		{
			int degree2;
			if(degree == 1 || degree == 3)
			{
				if(py >= 0)
				{
					degree2 = 0;
				}
				else
				{
					degree2 = 2;
				}
			}
			else
			{
				if(px >= 0)
				{
					degree2 = 3;
				}
				else
				{
					degree2 = 1;
				}
			}
			if(!checkAndMove(degree2))
			{
				if(Random.Range(0,2) == 0)
				{
					// d > 1 ? d - 2 : d + 2 reverses a direction: 0 and 2 swap, 1 and 3 swap.
					checkAndMove(degree > 1 ? degree - 2 : degree + 2);
				}
				else
				{
					checkAndMove(degree2 > 1 ? degree2 - 2 : degree2 + 2);
				}
			}
		}
	}
	
	Vector3 direcVec;
	/// <summary>
	/// Tries one step in dir, starts it if allowed, and returns whether it moved. moveMethod 0
	/// needs a walkable, monster-walkable, pit-free tile; 1 allows pits; 2 allows any in-bounds
	/// tile; other values keep the ImFlying-based result. The tile must also be free in monsterXY,
	/// not the player's tile, and passable by GC.checkDoor2side. Out-of-bounds targets keep ok
	/// false.
	/// </summary>
	bool checkAndMove(int dir)
	{
		bool ok = false;
		int xt = x;
		int yt = y;
		switch(dir)
		{
			case 0:
				yt ++;
				break;
			case 1:
				xt --;
				break;
			case 2:
				yt --;
				break;
			case 3:
				xt ++;
				break;
		}
		
		if(xt >= 0 && xt < GC.newdungeon.map.xsize && yt >= 0 && yt < GC.newdungeon.map.ysize)
		{
			if(!ImFlying)
			{
				ok = GC.newdungeon.map.walkable[xt + yt * GC.newdungeon.map.xsize] & GC.newdungeon.map.monserWalkable[xt + yt * GC.newdungeon.map.xsize];
			}
			else
			{
				ok = true;
			}
			switch(monsterLib.moveMethod)
			{
				case 0:
					ok = GC.newdungeon.map.walkable[xt + yt * GC.newdungeon.map.xsize] & GC.newdungeon.map.monserWalkable[xt + yt * GC.newdungeon.map.xsize] & !GC.newdungeon.map.pitfall[xt + yt * GC.newdungeon.map.xsize];
					break;
				case 1:
					ok = GC.newdungeon.map.walkable[xt + yt * GC.newdungeon.map.xsize] & GC.newdungeon.map.monserWalkable[xt + yt * GC.newdungeon.map.xsize];
					break;
				case 2:
					ok = true;
					break;
			}
			if(GC.newdungeon.map.monsterXY[xt + yt * GC.newdungeon.map.xsize] != -1)
			{
				return false;
			}
		}
		if(player.y == yt && player.x == xt)
		{
			return false;
		}
		if(!GC.checkDoor2side(xt,yt,dir))
		{
			return false;
		}
		// Flying monsters also cast a 2.8-unit ray from 0.6 above their position, and a box on a
		// raft blocks them. Grid +y is world -z, so dir 0 uses (0, 0, -1).
		if(ImFlying)
		{
			switch(dir)
			{
				case 0:
					direcVec = new Vector3(0f,0f,-1f);
					break;
				case 2:
					direcVec = new Vector3(0f,0f,1f);
					break;
				case 1:
					direcVec = new Vector3(-1f,0f,0f);
					break;
				case 3:
					direcVec = new Vector3(1f,0f,0f);
					break;
				default:
					direcVec = new Vector3(0f,0f,0f);
					break;
			}
			Debug.DrawRay (this.transform.position + new Vector3(0f,1f,0f),direcVec, Color.green,0.85f, false); 
			RaycastHit hit;
			if (Physics.Raycast (this.transform.position + new Vector3(0f,0.6f,0f), direcVec, out hit,2.8f))
			{
				if (hit.collider.tag == "box")
				{
					if(hit.collider.GetComponent<box>().onRaft)
					{
						return false;
					}
				}
			}
		}
		if(ok)
		{
			if(onRaft)
			{
				offRaft();
			}
			rotationCharactor = Random.Range(0,2) == 0 ? true : false;
			// Occupancy moves before the tween, so other monsters treat the target tile as taken
			// during the move. nowAction then keeps Update out until moveFinish.
			GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = -1;
			GC.newdungeon.map.monsterXY[xt + yt * GC.newdungeon.map.xsize] = MyArryaID;
			nowAction = true;
			diffX = x - xt;
			diffY = y - yt;
			x = xt;
			y = yt;
			
			changeDirection(dir);
			moveGo();
		}
		return ok;
	}
	
	Vector3[] path = new Vector3[4];
	/// <summary>
	/// moveanime 0 slides linearly; 1 hops along a curve whose two middle points are the tile
	/// midpoint raised by 0.8. Example: from x = 4 to x = 5, diffX is -1, so the midpoint column is
	/// 4.5, or world 7.2. Only these two values start a tween, and moveFinish, which clears
	/// nowAction, runs on tween completion.
	/// </summary>
	void moveGo()
	{
		switch(monsterLib.moveanime)
		{
			case 0:
				LeanTween.moveLocal(parentObj,new Vector3(x * 1.6f,0f,y * 1.6f * -1f),monsterLib.moveSpeed).setEase(LeanTweenType.linear).setOnComplete(moveFinish);
				break;
			case 1:
				path[0] = parentObj.transform.position;
				path[1] = new Vector3((x + diffX / 2f) * 1.6f,0.8f,(y + diffY / 2f) * 1.6f * -1f);
				path[2] = path[1];
				path[3] = new Vector3(x * 1.6f,0f,y * 1.6f * -1f);
				LeanTween.moveLocal(parentObj, path,monsterLib.moveSpeed).setEase(LeanTweenType.easeInOutQuad).setOnComplete(moveFinish);
				break;
		}
		
	}
	
	
	/// <summary>
	/// After a move it runs the after-events of the tile left, then the events of the new tile,
	/// then a melee check. nowAction is released only if no attack started. A null GC means
	/// DestroyMe or endMonster already ran.
	/// </summary>
	void moveFinish()
	{
		if(GC != null)
		{
			if(hp > 0)
			{
				checkAfterEvent();
				checkEvent();
				if(!IsPlayerNearAttack())
				{
					timer = 0f;
					nowAction = false;
				}
				// If the tile left holds an event whose action is 9, GC re-checks its ball events.
				if(GC.newdungeon.map.events[lastxy] != 0)
				{
					if(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[lastxy] - 1].getEventNum().action == 9)
					{
						GC.checkActiveEvents_ball();
					}
				}
				// lastxy advances only after checkAfterEvent has used the old value and checkEvent
				// has set nowxy.
				lastxy = nowxy;
			}
		}
	}
	
	/// <summary>
	/// Fires floor events on the current tile for walking monsters. map.events holds 1-based
	/// indices into eventTableData, with 0 meaning none. Action 34 fires every time. Action 63
	/// fires once: it adds option 4 to dungeonFlag[option 0], or sets that flag to option 1 when
	/// option 4 is zero. It then chains event option 5 (also 1-based) if nonzero and re-evaluates
	/// events. Example: option 0 = 5 and option 4 = 2 add 2 to flag 5.
	/// </summary>
	void checkEvent()
	{
		if(GC != null)
		{
			nowxy = x + y * GC.newdungeon.map.xsize;
			if(GC.newdungeon.map.events[nowxy] != 0)//イベント発生
			{
				if(!ImFlying && !floatingMonster)
				{
					int q = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nowxy] - 1].selectedAction;
					switch(q)
					{
						case 34:
							GC.actionEvent(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nowxy] - 1].getEventNum());
							break;
						case 63:
							{
								eventAction eventNum;
								eventNum = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nowxy] - 1].getEventNum();
								if(!eventNum.active)
								{
									if(eventNum.option[4] != 0)
										GC.newdungeon.dungeonFlag[eventNum.option[0]] += eventNum.option[4];
									else
										GC.newdungeon.dungeonFlag[eventNum.option[0]] = eventNum.option[1];
									eventNum.active = true;
									if(eventNum.option[5] != 0)
									{
										GC.actionEvent(GC.newdungeon.map.eventTableData[eventNum.option[5] - 1].getEventNum());
									}
									GC.checkActiveEvents();
								}
							}
							break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Only during play, leaving or dying on a tile with an action-34 event calls that event's
	/// after-handler.
	/// </summary>
	void checkAfterEvent()
	{
		if(GC != null)
		{
			if(GC.nowPlaying)//イベント発生
			{
				if(GC.newdungeon.map.events[lastxy] != 0)//イベント発生
				{
					if(!ImFlying && !floatingMonster)
					{
						int q = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[lastxy] - 1].selectedAction;
						if(q == 34)
						{
							GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[lastxy] - 1].getEventNum());
						}
					}
				}
			}
		}
	}
	
	//攻撃
	bool IsPlayerNearAttack()
	{
		// Starts a melee wind-up when the player stands on a 4-neighbour tile that attackmethod
		// allows. 1 allows any side, 2 any side except directly behind, and 3 only the tile ahead;
		// other values never attack. deg 9 means no target. It returns true once the wind-up
		// starts; the hit itself happens in beforAttack.
		if(NPC)
		{
			return false;
		}
		if(player.nowWarp)
		{
			return false;
		}
		bool ok = false;
		int deg = 9;
		switch(monsterLib.attackmethod)
		{
			case 1:
				if(player.y == y && player.x == x - 1)
				{
					deg = 1;
				}
				else if(player.y == y && player.x == x + 1)
				{
					deg = 3;
				}
				else if(player.x == x && player.y == y - 1)
				{
					deg = 2;
				}
				else if(player.x == x && player.y == y + 1)
				{
					deg = 0;
				}
				break;
			case 2:
				if(player.y == y && player.x == x - 1)
				{
					// Example: a player at x - 1 while the monster faces 3 (+x) is behind it, so
					// it is ignored.
					deg = direction == 3 ? 9 : 1;
				}
				else if(player.y == y && player.x == x + 1)
				{
					deg = direction == 1 ? 9 : 3;
				}
				else if(player.x == x && player.y == y - 1)
				{
					deg = direction == 0 ? 9 : 2;
				}
				else if(player.x == x && player.y == y + 1)
				{
					deg = direction == 2 ? 9 : 0;
				}
				break;
			case 3:
				if(player.y == y && player.x == x - 1)
				{
					deg = direction == 1 ? 1 : 9;
				}
				else if(player.y == y && player.x == x + 1)
				{
					deg = direction == 3 ? 3 : 9;
				}
				else if(player.x == x && player.y == y - 1)
				{
					deg = direction == 2 ? 2 : 9;
				}
				else if(player.x == x && player.y == y + 1)
				{
					deg = direction == 0 ? 0 : 9;
				}
				break;
		}
		if(deg != 9)
		{
			// The door check uses the player's tile and the direction from the monster toward the
			// player.
			if(!GC.checkDoor2side(player.x,player.y,deg))
			{
				return false;
			}
			ok = true;
			nowAction = true;
			changeDirection(deg);
			animatorBody.SetBool("isPrepare",true);
			if(animatorArm != null)
			{
				animatorArm.SetBool("isPrepare",true);
			}
			StartCoroutine("beforAttack");
		}
		
		return ok;
	}
	GameObject exp;
	/// <summary>
	/// Fires a ranged attack when the player shares a row or column within attackRange and the
	/// tiles between are open. It returns true only when an attack started. A fleeing monster with
	/// priority_run set skips this.
	/// </summary>
	bool IsPlayrInRange()
	{
		if(runFromPlayer != -1)
		{
			if(priority_run)
			{
				return false;
			}
		}
		
		if(monsterLib.attackRange != 0)
		{
			if(player.y == y)
			{
				if(Mathf.Abs(player.x - x) <= monsterLib.attackRange)
				{
					if(player.x < x)
					{
						// The scan starts on the player's tile and stops before the monster's;
						// reaching x means nothing blocked. Example: monster at column 7, player
						// at 4 and range 4 mean columns 4, 5 and 6 must be walkable.
						int yokan = player.x;
						for(;yokan<x;yokan++)
						{
							if(!GC.newdungeon.map.walkable[yokan + GC.newdungeon.map.xsize * y])
							{
								break;
							}
						}
						if(yokan == x)
						{
							changeDirection(1);
							rangeAttack();
						}
						else
						{
							return false;
						}
					}
					else
					{
						int yokan = player.x;
						for(;yokan>x;yokan--)
						{
							if(!GC.newdungeon.map.walkable[yokan + GC.newdungeon.map.xsize * y])
							{
								break;
							}
						}
						if(yokan == x)
						{
							changeDirection(3);
							rangeAttack();
						}
						else
						{
							return false;
						}
					}
					return true;
				}
			}
			else if(player.x == x)
			{
				if(Mathf.Abs(player.y - y) <= monsterLib.attackRange)
				{
					if(player.y < y)
					{
						int yokan = player.y;
						for(;yokan<y;yokan++)
						{
							// Unlike rows, columns also let pit tiles through.
							if(!GC.newdungeon.map.walkable[x + GC.newdungeon.map.xsize * yokan] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * yokan])
							{
								break;
							}
						}
						if(yokan == y)
						{
							changeDirection(2);
							rangeAttack();
						}
						else
						{
							return false;
						}
					}
					else
					{
						int yokan = player.y;
						for(;yokan>y;yokan--)
						{
							if(!GC.newdungeon.map.walkable[x + GC.newdungeon.map.xsize * yokan] && !GC.newdungeon.map.pitfall[x + GC.newdungeon.map.xsize * yokan])
							{
								break;
							}
						}
						if(yokan == y)
						{
							changeDirection(0);
							rangeAttack();
						}
						else
						{
							return false;
						}
					}
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Wind-up shared by ranged monsters and movetype 6 appearances.
	/// </summary>
	void rangeAttack()
	{
		nowAction = true;
		animatorBody.SetBool("isPrepare",true);
		if(animatorArm != null)
		{
			animatorArm.SetBool("isPrepare",true);
		}
		StartCoroutine("beforRangeAttack");
	}
	
	/// <summary>
	/// After attackWaitBefore, it spawns the projectile or effect chosen by objectID in the facing
	/// direction; several projectiles receive direction + 1000. It then hands off to endAttack. A
	/// monster already dead stops here.
	/// </summary>
	IEnumerator beforRangeAttack()
	{
		yield return new WaitForSeconds(monsterLib.attackWaitBefore);
		if(hp <= 0)
		{
			yield break;
		}
		animatorBody.SetBool("isAttack",true);
		if(animatorArm != null)
		{
			animatorArm.SetBool("isAttack",true);
		}
		if(monsterLib != null)
		{
			switch(monsterLib.objectID)
			{
				case 3://リップル
				{
					GameObject o = (GameObject)Instantiate(rangeObj,this.transform.position + new Vector3(0f,0.7f,0f), Quaternion.identity);
					o.GetComponent<ripple>().initialize(direction,0.15f);
					o.transform.eulerAngles = new Vector3(0f,direction * 90f,0f);
					break;
				}
				case 5://アーチャー
				{
					GameObject o = (GameObject)Instantiate(rangeObj,this.transform.position + new Vector3(0f,0.0f,0f), Quaternion.identity);
					o.GetComponent<itemArrow>().initializeMonster(direction + 1000,(int)(monsterLib.minAttack * 1.5f),GC);
					break;
				}
				case 34:
				{
					GameObject o = (GameObject)Instantiate(rangeObj,this.transform.position + new Vector3(0f,0.6f,0f), Quaternion.identity);
					o.GetComponent<stoneBallEvent>().setFromMonster(direction + 1000);
					break;
				}
				case 8:
				{
					// The fire effect is turned to direction * 90 + 180 and parented so it follows
					// the monster.
					GameObject o = (GameObject)Instantiate(rangeObj,this.transform.position + new Vector3(0f,0.85f,0f), Quaternion.Euler(0f,(float)(direction * 90 + 180),0f));
					o.name = "firemagic";
					o.transform.SetParent(this.transform);
					break;
				}
				case 37:
				{
					GameObject o = (GameObject)Instantiate(rangeObj,this.transform.position + new Vector3(0f,0.6f,0f), Quaternion.identity);
					o.SendMessage("initialize",direction + 1000);
					o.SendMessage("setFromMonster",50);
					break;
				}
			}
		}
		StartCoroutine("endAttack");
	}
	
	bool atok;
	/// <summary>
	/// Melee hit after attackWaitBefore. The target tile is the one ahead, and damage applies only
	/// if the player is still on it. objectIDs 2 and 15 drop a smokeAttack on the tile instead and
	/// clear atok, so there is no direct hit. Poison rolls do not depend on the hit landing; for
	/// example, objectID 13 poisons for 12 on one roll in four.
	/// </summary>
	IEnumerator beforAttack()
	{
		yield return new WaitForSeconds(monsterLib.attackWaitBefore);
		// The attack is skipped if hp dropped to 0 or below during the wind-up.
		if(hp > 0)
		{
			atok = true;
			if(animatorBody != null)
			{
				animatorBody.SetBool("isAttack",true);
			}
			if(animatorArm != null)
			{
				animatorArm.SetBool("isAttack",true);
			}
			
			switch(direction)
			{
			case 0:
				attackPointY = y + 1;
				attackPointX = x;
				break;
			case 1:
				attackPointY = y;
				attackPointX = x - 1;
				break;
			case 2:
				attackPointY = y - 1;
				attackPointX = x;
				break;
			case 3:
				attackPointY = y;
				attackPointX = x + 1;
				break;
			}
			if(monsterLib != null)
			{
				switch(monsterLib.objectID)
				{
					case 2:
						atok = false;
						Instantiate(rangeObj,new Vector3(attackPointX * 1.6f,0.1f,attackPointY * -1.6f), transform.rotation).GetComponent<smokeAttack>().initialize(Random.Range(monsterLib.minAttack,monsterLib.maxAttack),false);
						break;
					case 13:
						if(Random.Range(0,4) == 0)
						{
							player.poisonAttacked(12);
						}
						break;
					case 19:
						if(Random.Range(0,12) == 0)
						{
							player.poisonAttacked(8);
						}
						break;
					case 20:
						if(Random.Range(0,3) == 0)
						{
							player.poisonAttacked(20);
						}
						break;
					case 21:
						player.poisonAttacked(12);
						break;
					case 29:
						if(Random.Range(0,3) == 0)
						{
							player.poisonAttacked(40);
						}
						break;
					case 15:
						atok = false;
						Instantiate(rangeObj,new Vector3(attackPointX * 1.6f,0.1f,attackPointY * -1.6f), transform.rotation).GetComponent<smokeAttack>().initialize(Random.Range(monsterLib.minAttack,monsterLib.maxAttack),false);
						break;
				}
			}
			if(player.x == attackPointX && player.y == attackPointY && atok)
			{
				player.attackedFromMonster(Random.Range(monsterLib.minAttack,monsterLib.maxAttack),direction * 90,monsterLib.objectID);
			}
			StartCoroutine("endAttack");
		}
	}
	
	/// <summary>
	/// Ends any attack after attackWaitAfter. timer and nowAction reset even if the monster is
	/// dead; the animator flags reset only when it is alive. A movetype 6 monster schedules its
	/// fade-out only once.
	/// </summary>
	IEnumerator endAttack()
	{
		yield return new WaitForSeconds(monsterLib.attackWaitAfter);
		timer = 0;
		nowAction = false;
		if(hp > 0)
		{
			animatorBody.SetBool("isAttack",false);
			animatorBody.SetBool("isPrepare",false);
			if(animatorArm != null)
			{
				animatorArm.SetBool("isAttack",false);
				animatorArm.SetBool("isPrepare",false);
			}
			if(monsterLib.movetype == 6)
			{
				if(!wizNowDisappera)
				{
					wizNowDisappera = true;
					StartCoroutine("wizardDisappear");
				}
			}
		}
	}
	
	int lastDiff;
	/// <summary>
	/// Flee logic. safeDistance 0 disables it. Values of 1000 or more apply only at or below 30%
	/// hp, with radius value - 1000, so 1003 with maxhp 50 means radius 3 once hp is 15 or less.
	/// Distance is the larger axis gap. Inside the radius the monster faces away, and the first
	/// time it also saves its facing in runFromPlayer. Leaving the radius restores that facing and
	/// ends fleeing.
	/// </summary>
	void checkSafeRange()
	{
		if(monsterLib.safeDistance == 0)
		{
			return;
		}
		int safeDis;
		if(monsterLib.safeDistance >= 1000)
		{
			if(hp > monsterLib.maxhp * 0.3f)
			{
				return;
			}
			else
			{
				safeDis = monsterLib.safeDistance - 1000;
			}
		}
		else
		{
			safeDis = monsterLib.safeDistance;
		}
		int px = (player.x - x);
		int py = (player.y - y);
		int diff = Mathf.Abs(px) < Mathf.Abs(py) ? Mathf.Abs(py) : Mathf.Abs(px);
		if(diff <= safeDis)
		{
			// The player came closer since the last check (lastDiff starts at 0), so the monster
			// turns away without changing its flee state.
			if(lastDiff > diff)
			{
				if(Mathf.Abs(px) >= Mathf.Abs(py))
				{
					if(px >= 0)
					{
						changeDirection(1);
					}
					else
					{
						changeDirection(3);
					}
				}
				else if(Mathf.Abs(px) < Mathf.Abs(py))
				{
					if(py >= 0)
					{
						changeDirection(2);
					}
					else
					{
						changeDirection(0);
					}
				}
			}
			else
			{
				if(runFromPlayer == -1)
				{
					runFromPlayer = direction;
					if(Mathf.Abs(px) >= Mathf.Abs(py))
					{
						if(px >= 0)
						{
							changeDirection(1);
						}
						else
						{
							changeDirection(3);
						}
					}
					else if(Mathf.Abs(px) < Mathf.Abs(py))
					{
						if(py >= 0)
						{
							changeDirection(2);
						}
						else
						{
							changeDirection(0);
						}
					}
				}
			}
			lastDiff = diff;
		}
		else
		{
			if(runFromPlayer != -1)
			{
				changeDirection(runFromPlayer);
				runFromPlayer = -1;
			}
		}
	}
	
	/// <summary>
	/// Stores dir wrapped into 0..3 but tweens to dir * 90, which is the same heading. For example,
	/// dir 4 gives direction 0 and 360°, and dir -1 gives 3 and -90°. Wrapping covers one step past
	/// either end.
	/// </summary>
	void changeDirection(int dir)
	{
		direction = dir;
		if(direction > 3)
		{
			direction = 0;
		}
		if(direction < 0)
		{
			direction = 3;
		}
		LeanTween.rotateY(parentObj,dir * 90f,0.3f);
	}
	/// <summary>
	/// Same as changeDirection with a near-instant tween, used for the spawn facing.
	/// </summary>
	void startDirection(int dir)
	{
		direction = dir;
		if(direction > 3)
		{
			direction = 0;
		}
		if(direction < 0)
		{
			direction = 3;
		}
		LeanTween.rotateY(parentObj,dir * 90f,0.001f);
	}
	
	/// <summary>
	/// Called from sightCheck while hidden. There is one chance in five per call to teleport near
	/// the player, fade in over a second and then attack. vanishing clears at once so later checks
	/// do not retry during the fade.
	/// </summary>
	void wizardAppear()
	{
		if(vanishing)
		{
			if(Random.Range(0,5) == 0)
			{
				if(checkWizardPosition())
				{
					LeanTween.alpha(transform.Find("body").gameObject,1f,1f).setOnComplete(wizardAttack);
					if(noExp)
					{
						LeanTween.alpha(transform.Find("circle").gameObject,1f,1f);
					}
					vanishing = false;
				}
			}
		}
	}

	/// <summary>
	/// Makes the body, and the halo if present, opaque white at once.
	/// </summary>
	public void vanishingFalse()
	{
		transform.Find("body").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
		if(noExp)
		{
			transform.Find("circle").GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Picks a spot 3 to 6 tiles from the player along one axis, on a random side, clamped to the
	/// map. The spot must see the player by bresenhamCheck, be walkable and be free. On success the
	/// monster jumps there unless on a raft, and it faces the player. Example: player at (10,4) and
	/// an offset of -4 on x give (6,4), then facing 3.
	/// </summary>
	bool checkWizardPosition()
	{
		bool ok = false;
		int z;
		int w;

		z = player.x;
		w = player.y;
		if(Random.Range(0, 2) == 1)
		{
			z = player.x + Random.Range(3, 7) * (Random.Range(0,2) == 0 ? -1 : 1);
			if(z < 0)
				z = 0;
			if(z >= GC.newdungeon.map.xsize)
				z = GC.newdungeon.map.xsize - 1;
		}
		else
		{
			w = player.y + Random.Range(3, 7) * (Random.Range(0,2) == 0 ? -1 : 1);
			if(w < 0)
				w = 0;
			if(w >= GC.newdungeon.map.ysize)
				w = GC.newdungeon.map.ysize - 1;
		}

		ok = bresenhamCheck(z, player.x, w, player.y);
		if (!GC.newdungeon.map.walkable[z + w * GC.newdungeon.map.xsize])
		{
			ok = false;
		}
		if(GC.newdungeon.map.monsterXY[z + w * GC.newdungeon.map.xsize] != -1)
		{
			ok = false;
		}
		if(ok)
		{
			if(!onRaft)
			{
				GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = -1;
				x = z;
				y = w;
				GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = MyArryaID;
				parentObj.transform.localPosition = new Vector3(x * 1.6f , 0f + 0f, y * 1.6f * -1f);
			}
			if(player.x == x && player.y > y)
			{
				changeDirection(0);
			}
			else if(player.x == x && player.y < y)
			{
				changeDirection(2);
			}
			else if(player.x > x && player.y == y)
			{
				changeDirection(3);
			}
			else
			{
				changeDirection(1);
			}
		}
		return ok;
	}
	/// <summary>
	/// Fade-in callback: it attacks only if still visible, alive and not already leaving.
	/// </summary>
	void wizardAttack()
	{
		if(!vanishing)
		{
			if(GC != null)
			{
				if(hp > 0)
				{
					if(!wizNowDisappera)
						rangeAttack();
				}
			}
		}
	}
	/// <summary>
	/// 1.5 seconds after an attack, the monster fades out over 1.5 seconds; vanishing turns true
	/// only when the fade ends.
	/// </summary>
	IEnumerator wizardDisappear()
	{
		yield return new WaitForSeconds(1.5f);
		if(!vanishing)
		{
			wizNowDisappera = false;
			LeanTween.alpha(this.transform.Find("body").gameObject,0f,1.5f).setOnComplete(endDisappear);
			if(noExp)
			{
				LeanTween.alpha(this.transform.Find("circle").gameObject,0f,1.5f);
			}
		}
		
	}
	void endDisappear()
	{
		vanishing = true;
	}

	/// <summary>
	/// Weapon entry point. NPCs turn to face an aligned player and talk instead of taking damage.
	/// </summary>
	public void attackedFromPlayerWeapon(int ap,float rot, bool crit)
	{
		if(NPC)
		{
			if(player.x == x && player.y > y)
			{
				changeDirection(0);
			}
			if(player.x == x && player.y < y)
			{
				changeDirection(2);
			}
			if(player.x > x && player.y == y)
			{
				changeDirection(3);
			}
			if(player.x < x && player.y == y)
			{
				changeDirection(1);
			}
			checkNPCevents();
			return;
		}
		attackedFromPlayer(ap,rot,crit);
	}

	/// <summary>
	/// A rot of -99 marks a non-weapon hit: it cannot be dodged and spawns no directional blood.
	/// </summary>
	public bool attackedFromPlayer(int ap)
	{
		return attackedFromPlayer(ap, -99f, false);
	}

	/// <summary>
	/// Flying targets take 1.5 times the damage, truncated to int, so 10 becomes 15. A fire arrow
	/// kills objectID 18 outright through meltDie.
	/// </summary>
	public void attackedFromPlayerArrow(float dmage, bool fire)
	{
		if(ImFlying)
		{
			attackedFromPlayer((int)(dmage * 1.5f));
		}
		else if(fire && monsterLib.objectID == 18)
		{
			meltDie();
		}
		else
		{
			attackedFromPlayer((int)dmage);
		}
	}

	/// <summary>
	/// Instant death with a steam effect, which is removed after 2 seconds.
	/// </summary>
	public void meltDie()
	{
		hp = 0;
		GC.playSE(61);
		GameObject o = Instantiate((GameObject)Resources.Load("effects/steamEffects"), this.transform.position + new Vector3(0f,0f,0f),Quaternion.identity);
		o.transform.eulerAngles = new Vector3(-90f,0f,0f);
		Destroy(o,2f);
		dead();
	}

	public void attackedFromFireball(float dmage)
	{
		if(monsterLib.objectID == 18)
		{
			meltDie();
		}
		else
		{
			attackedFromPlayer((int)dmage);
		}
	}

	/// <summary>
	/// Kills without damage numbers; ignored if the monster is already dead.
	/// </summary>
	public void attackedFromPlayerToDeath()
	{
		if(hp > 0)
		{
			GC.playSE(17);
			dead();
		}
	}

	/// <summary>
	/// Applies a player hit and returns true only if this hit killed. Any hit wakes a dormant
	/// monster, and a hit NPC becomes a chaser with a flee radius of 10. A roll of 0 to 100 hits at
	/// or below 100 - speed, so speed 20 hits on 81 of 101 rolls. Damage is ap minus a random
	/// defence, floored at 0. objectID 7 skips the red flash and the shake.
	/// </summary>
	public bool attackedFromPlayer(int ap, float rot, bool crit)
	{
		if(hp > 0)
		{
			Hibernation = false;
			if(NPC)
			{
				monsterLib.moveanime = 1;
				monsterLib.movetype = 1;
				monsterLib.searchDistance = 20;
				searchDistance = 20;
				monsterLib.interval = 0.4f;
				monsterLib.moveSpeed = 0.4f;
				monsterLib.safeDistance = 10;
			}
			GameObject o;
			if(Random.Range(0,101) <= 100 - monsterLib.speed || rot == -99f)
			{
				GC.playSE(17);
				if(monsterLib.objectID != 7)
				{
					if(!vanishing)
					transform.Find("body").gameObject.GetComponent<Renderer>().material.color = new Color(1f, 0f, 0f);
				}
				if(transform.Find("arm"))
				{
					transform.Find("arm").gameObject.GetComponent<Renderer>().material.color = new Color(1f, 0f, 0f);
				LeanTween.color(transform.Find("arm").gameObject,originalColor,0.15f);
				}
				ap -= Random.Range(monsterLib.minDefence,monsterLib.maxDefence); 
				if(ap < 0)
				{
					ap = 0;
				}
				hp -= ap;
				if(monsterLib.objectID != 7)
				{
					// Jitters this object's local position for 0.2 s; endShake resets it to zero.
					LeanTween.value(gameObject,0f,1f,0.2f).setOnUpdate( (float val )=>{gameObject.transform.localPosition = new Vector3(Random.Range(-0.15f,0.15f),0f, Random.Range(-0.15f,0.15f));}).setOnComplete(endShake);
				}
				if(crit)
				{
					GC.makeNumber(transform,ap.ToString(), new Color(1f,1f,0f));
					Instantiate(CritRes,new Vector3(x * 1.6f,1.2f,y * -1.6f),transform.rotation);
				}
				else
				{
					GC.makeNumber(transform,ap.ToString(),new Color(1f,1f,1f));
				}
				if(rot != -99f)
				{
					// Blood sprays away from the attacker, at rot + 180.
					o = (GameObject)Instantiate(bloodAttackedParticle,new Vector3(transform.position.x,2f,transform.position.z),Quaternion.Euler(0f,rot + 180f,0f));
				}
				// Turns toward an aligned attacker only when idle, so a move or attack already in
				// flight keeps its facing.
				if(monsterLib.turnWhenAttaked)
				{
					if(!nowAction)
					{
						if(player.x == x && player.y > y)
						{
							changeDirection(0);
						}
						if(player.x == x && player.y < y)
						{
							changeDirection(2);
						}
						if(player.x > x && player.y == y)
						{
							changeDirection(3);
						}
						if(player.x < x && player.y == y)
						{
							changeDirection(1);
						}
					}
				}
				if(hp <= 0)
				{
					// objectIDs 11 and 17 explode after a delay of 1.2 s or 2.5 s instead of dying
					// at once.
					if(monsterLib.objectID == 17 || monsterLib.objectID == 11)
					{
						LeanTween.color(transform.Find("body").gameObject,new Color(1f, 0f, 0f),0.15f);
						animatorBody.SetBool("bom",true);
						if(monsterLib.objectID == 11)
						{
							StartCoroutine(bomDead(1.2f,80));
						}
						else
						{
							StartCoroutine(bomDead(2.5f,40));
						}
					}
					else
					{
						if(monsterLib.objectID != 7)
						{
							LeanTween.color(transform.Find("body").gameObject,new Color(1f, 1f, 1f),0.15f);
						}
						dead();
					}
					return true;
				}
				else
				{
					if(monsterLib.objectID != 7)
					{
						if(!vanishing)
						{
							LeanTween.color(transform.Find("body").gameObject,new Color(1f, 1f, 1f),0.15f);
						}
					}
				}
			}
			else
			{
				// A dodge plays sound 18 and shows message 587 from GM.message.
				GC.playSE(18);
				GC.makeNumber(transform,GM.message[587],new Color(1f,1f,0f));
			}
		}
		return false;
	}
	
	/// <summary>
	/// Resets the shake offset unless the monster is dead or already cleared.
	/// </summary>
	void endShake()
	{
		if(GC != null)
		{
			if(hp > 0)
			{
				gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			}
		}
	}
	
	/// <summary>
	/// After the delay it spawns an explosion on the monster's tile, shakes the camera and dies.
	/// </summary>
	IEnumerator bomDead(float time,int dmg)
	{
		yield return new WaitForSeconds(time);
		GC.playSE(8);
		GameObject obj = (GameObject)Instantiate((GameObject)Resources.Load("effects/bom"),new Vector3(x * 1.6f,0f,y * -1.6f), Quaternion.identity);
		obj.GetComponent<itemBomCollision>().initialize();
		GC.shakeCamera (new Vector3 (0.3f,0.3f, 0.3f));
		dead ();
	}
	
	
	/// <summary>
	/// Sinks 1.4 units in 0.2 s, then dies; nowAction keeps Update out meanwhile.
	/// </summary>
	public void pitafallDead()
	{
		if(hp > 0)
		{
			hp = 0;
			nowAction = true;
			LeanTween.moveY(this.gameObject,-1.4f,0.2f).setEase(LeanTweenType.linear).setOnComplete(dead);
		}
	}
	
	/// <summary>
	/// First stage of death. nowMonsterDead counts deaths in progress until DestroyMe decrements
	/// it. lastxy = nowxy makes checkAfterEvent use the tile the monster died on; then that tile is
	/// freed.
	/// </summary>
	public void dead()
	{
		hp = 0;
		GC.nowMonsterDead ++;
		lastxy = nowxy;
		checkAfterEvent();
		GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] = -1;
		StartCoroutine("deadCoroutine");
	}
	
	/// <summary>
	/// Death effects are spread over frames. They are experience (skipped when noExp), a 0.3 s
	/// flatten that ends in DestroyMe, the blood particle, and the decal unless on a pit. Then come
	/// stats, score and drops.
	/// </summary>
	IEnumerator deadCoroutine()
	{
		if(monsterLib.blood != 0)
		{
			if(!noExp)
			{
				StartCoroutine(GC.addBloodEXP(monsterLib.blood, this.transform));
			}
		}
		yield return null;
		LeanTween.scale(this.gameObject,new Vector3(1.5f,0.1f,1.5f),0.3f).setEase(LeanTweenType.linear).setOnComplete(DestroyMe);
		yield return null;
		GameObject o = (GameObject)Instantiate(bloodParticle, new Vector3(this.transform.position.x,1.5f,this.transform.position.z), Quaternion.identity);
		o.transform.SetParent(this.gameObject.transform);
		yield return null;
		if(!GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
		{
			bloodobj.SetActive(true);
			bloodobj.transform.localPosition = new Vector3(x * 1.6f ,0.05f,y * -1.6f);
		}
		yield return null;
		GC.mainController.SteamController.changeGameStates (2);
		switch(monsterLib.objectID)
		{
			case 6:
				GC.mainController.SteamController.UnlockAchievement (9);
				break;
			case 7:
				GC.mainController.SteamController.UnlockAchievement (10);
				break;
		}
		GC.addScoreMonster(monsterLib.score,this.transform);
		int dropi = 0;
		if(!NPC)
		{
			if(dropitem == 0)
			{
				if(!GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
				{
					int dropXY = checkDropXY(false);
					
					// Gold drops get rarer as GC.dropGold grows, for example powerDown 6 above 80.
					int powerDown = 0;
					if(GC.dropGold > 200)
						powerDown = 12;
					else if(GC.dropGold > 150)
						powerDown = 10;
					else if(GC.dropGold > 100)
						powerDown = 8;
					else if(GC.dropGold > 80)
						powerDown = 6;
					else if(GC.dropGold > 50)
						powerDown = 2;
					// A 10% roll places event 87 on a free tile. Otherwise a second roll gives
					// gold at goldRate + criticalPoint / 4 - powerDown percent. Example: goldRate
					// 16, criticalPoint 8 and dropGold 90 give 16 + 2 - 6 = 12%, applied to the
					// remaining 90%. The amount is 1 to 3.
					if(Random.Range(0,100) < 10)
					{
						if(dropXY != -1)
						{
							GC.newdungeon.addEventTable(87,dropXY,1);
						}
					}
					else if(Random.Range(0,100) < goldRate + GC.criticalPoint / 4 - powerDown)
					{
						if(dropXY != -1)
						{
							int gold = Random.Range(goldMin,goldMax+1);
							GC.dropGold += gold;
							GC.newdungeon.addEventTable(999,dropXY,gold);
						}
					}
				}
			}
			else
			{
				// On a raft, the fixed item goes to the raft through offRaft instead of onto the
				// floor.
				if(onRaft)
				{
					dropi = dropitem;
				}
				else
				{
					int xy = x + y * GC.newdungeon.map.xsize;
					switch(dropitem)//1回特定アイテム落とす
					{
					case 1:
						GC.newdungeon.addEventTableDropItem(38,xy,-1);
						break;
					case 2:
						GC.newdungeon.addEventTableDropItem(37,xy,-1);
						break;
					case 3:
						GC.newdungeon.addEventTableDropItem(39,xy,-1);
						break;
					case 4:
						GC.newdungeon.addEventTableDropItem(88,xy,-1);
						break;
					case 5:
						GC.newdungeon.addEventTableDropItem(40,xy,-1);
						break;
					}
				}
			}
		}
		if(onRaft)
		{
			offRaft(dropi);
		}
	}

	/// <summary>
	/// Returns the tile index of the first offset around (x, y), in dropX/dropY order, that is in
	/// bounds, walkable, not a pit, and free of events unless eventOK is set. Returns -1 if none
	/// qualifies.
	/// </summary>
	int checkDropXY(bool eventOK)
	{
		int returnVal = -1;
		for(int i=0;i<dropX.Length;i++)
		{
			if(x + dropX[i] >= 0 && y + dropY[i] >= 0 && x + dropX[i] < GC.newdungeon.map.xsize && y + dropY[i] < GC.newdungeon.map.ysize)
			{
				int xy = x + dropX[i] + (y + dropY[i]) * GC.newdungeon.map.xsize;
				if(eventOK || GC.newdungeon.map.events[xy] == 0)
				{
					if(GC.newdungeon.map.walkable[xy] && !GC.newdungeon.map.pitfall[xy])
					{
						returnVal = xy;
						break;
					}
				}
			}
		}
		return returnVal;
	}

	/// <summary>
	/// Kills a walker standing on a pit; flying monsters and raft passengers are spared.
	/// </summary>
	public void pitaFallCheck()
	{
		if(hp > 0)
		{
			if(GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
			{
				if(!ImFlying && !onRaft)
				{
					hp = 0;
					dead();
				}
			}
		}
	}
	
	/// <summary>
	/// Runs DestroyMe after the given number of seconds.
	/// </summary>
	IEnumerator timerEvent(float time)
	{
		yield return new WaitForSeconds(time);
		DestroyMe();
	}
	
	/// <summary>
	/// Final stage; clearing GC at the end makes later calls do nothing. The stats counter counts
	/// only outside preview and test play. A nonzero defeatedDungeonFlag raises that flag before
	/// events are re-evaluated, so conditions see the new count. References are dropped and the
	/// object is deactivated, not destroyed.
	/// </summary>
	void DestroyMe()
	{
		if(GC != null)
		{
			if(!GC.nowPreview)
			{
				if(!GC.nowTestPlay)
				{
					GM.MyData.counter[3] ++;
				}
			}
			hp = 0;
			if(baloon != null)
			{
				Destroy(baloon);
			}
			if(exclametion != null)
			{
				exclametion.SendMessage("DestroyMe");
				exclametion = null;
			}
			GC.newdungeon.defeated ++;
			if(defeatedDungeonFlag != 0)
			{
				GC.newdungeon.dungeonFlag[defeatedDungeonFlag] ++;
			}
			GC.checkActiveEvents ();
			monsterLib = null;
			animatorBody = null;
			animatorArm = null;
			player = null;
			bloodParticle = null;
			gameObject.SetActive(false);
			GC.nowMonsterDead --;
			GC = null;
		}
	}
	
	/// <summary>
	/// Teardown without death. It cancels tweens on this object and parentObj, destroys the
	/// balloon, decal and marker, and clears GC so pending callbacks return early.
	/// </summary>
	public void endMonster()
	{
		LeanTween.cancel(this.gameObject);
		LeanTween.cancel(parentObj);
		if(baloon != null)
		{
			Destroy(baloon);
		}
		if(bloodobj != null)
		{
			Destroy(bloodobj);
		}
		if(exclametion != null)
		{
			exclametion.SendMessage("DestroyMe");
			exclametion = null;
		}
		monsterLib = null;
		animatorBody = null;
		animatorArm = null;
		player = null;
		GC = null;
		bloodParticle = null;
	}

	/// <summary>
	/// Unity particle callback: particles from an object named "fireframe" deal GC.attackPoint as a
	/// non-weapon hit.
	/// </summary>
	public void OnParticleCollision(GameObject other)
	{
		Debug.Log ("aslkdhakldjakldja" + other.name);
		if(other.name == "fireframe")
		{
			if(hp > 0)
			{
				attackedFromPlayer(GC.attackPoint);
			}
		}
	}
}
