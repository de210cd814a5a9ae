/*
 * Moves a ball across the grid map held by the shared gameController, one cell at a time. Steps
 * start from FixedUpdate once pauseCheck is set and the game is not paused. checkNext asks
 * checkMap whether the next cell in the facing direction can be entered, tweens the ball there,
 * and endMove calls checkNext again until the ball is blocked. checkMap also runs the target
 * cell's event effects, such as turning, stopping, toggling switches or marking a pitfall to sink
 * into. Sinking goes through makeRoad, an ice ball over water can later reopen the pit through
 * endMelt, and nowCheckAE blocks checkNext during event callbacks.
 */
using UnityEngine;

public class ball : MonoBehaviour
{
	private gameController GC;
	/// <summary>
	/// Facing 0 to 3, as checkNext reads it: 0 steps y+1 (world -z), 1 steps x-1, 2 steps y-1
	/// (world +z), 3 steps x+1. The model's rotation is 90 degrees times this value.
	/// </summary>
	private int direction;
	private int damage;
	/// <summary>
	/// True while a move tween is running; checkNext does nothing while it is set.
	/// </summary>
	public bool active;
	private Animator rollAnime;
	private Vector3 moveDiff;
	/// <summary>
	/// Grid cell of the ball; the map arrays use the index x + y * xsize. burn sets both
	/// coordinates to -1.
	/// </summary>
	public int x;
	public int y;
	private int tox;
	private int toy;
	public bool destroyed;
	/// <summary>
	/// Set by checkMap when the entered pitfall cell has one of the sinking event actions; the next
	/// checkNext then calls makeRoad.
	/// </summary>
	public bool asaiYuka;
	/// <summary>
	/// Asks fixedUpdate to call checkNext on the first physics frame when GC.pause is false.
	/// </summary>
	public bool pauseCheck;
	/// <summary>
	/// Waits before moving while above zero: each checkNext lowers it by one and retries next
	/// frame. checkMap stores a negative value, and it is only made positive after the ball moves
	/// onto that cell.
	/// </summary>
	public int stopCount;
	/// <summary>
	/// True while the ball keeps rolling into new cells; damage in OnTriggerEnter only applies
	/// then.
	/// </summary>
	public bool nowMove;
	/// <summary>
	/// Guard held around gameController event checks, so that checkNext calls made during them
	/// return at once.
	/// </summary>
	public bool nowCheckAE;
	public int moveStep;
	private bool iceBall;
	/// <summary>
	/// Holds the ball flag the current cell had before this ball entered; it is written back when
	/// the ball leaves, so a flag that was already on the cell is kept.
	/// </summary>
	private bool mapballTemp;

	/// <summary>
	/// Raft sunk by makeRoad; endMelt raises it again.
	/// </summary>
	public GameObject sinkedRaft;
	private eventAction ea;

	private Vector3 direcVec;
	private RaycastHit[] hit;
	// Start is called before the first frame update
	void Start()
	{

	}

	/// <summary>
	/// Needs a scene object named "gameController" and a child "ballobj" with an Animator. kind 1
	/// makes an ice ball and rorate is the starting direction. The start cell is marked unwalkable
	/// and as holding a ball.
	/// </summary>
	public void initialize(int x, int y, int rorate, int kind)
	{
		GameObject gc = GameObject.Find("gameController");
		GC = gc.GetComponent<gameController>();
		destroyed = false;

		this.x = x;
		this.y = y;

		if (kind == 1)
        {
			iceBall = true;
        }
        else
        {
			iceBall = false;
        }
		
		sinkedRaft = null;

		direction = rorate;
		active = false;
		asaiYuka = false;
		pauseCheck = false;
		stopCount = 0;
		moveStep = 0;
		nowMove = false;
		rollAnime = transform.Find("ballobj").GetComponent<Animator>();

		nowCheckAE = false;

		GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] = false;
		GC.newdungeon.map.ball[x + ((y * GC.newdungeon.map.xsize))] = true;
		mapballTemp = false;
	}
    /// <summary>
    /// Resumes a pending step once the pause ends; it clears active first because checkNext ignores
    /// an active ball.
    /// </summary>
    private void fixedUpdate()
    {
		if (pauseCheck)
        {
            if (!GC.pause)
            {
				pauseCheck = false;
				active = false;
				checkNext();
            }
        }
    }

	private void FixedUpdate()
	{
		fixedUpdate();
	}

    /// <summary>
    /// Deactivating also resets moveStep.
    /// </summary>
    public void setActive(bool s)
	{
		if (s)
		{
			active = true;
		}
		else
		{
			active = false;
			moveStep = 0;
		}
	}
	public bool placeCheck(int x, int y)
	{
		if (x == this.x && y == this.y)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handles one step: sinks, waits, moves one cell, or stops against an obstacle. Example: with
	/// direction 1 at (4,2), checkMap tests (3,2); if it passes, x becomes 3 and the tween moves
	/// the ball -1.6 units on world x.
	/// </summary>
	private void checkNext()
	{
		if (nowCheckAE)
        {
			return;
        }

		// A destroyed ball, or one still mid-tween, does not step.
		if (!destroyed && !active)
		{
			if (asaiYuka)
			{
				makeRoad();
				return;
			}
			if (GC.newdungeon.map.pitfall[x + ((y * GC.newdungeon.map.xsize))])
			{
				makeRoad();
				return;
			}
			bool mapPass = false;
			// Zero or negative means the ball may move; a negative value was just set by a stop
			// event, and the ball moves onto that cell first.
			if (stopCount < 1)
			{
				switch (direction)
				{
					case 0:
						mapPass = checkMap(x, y + 1, false);
						tox = 0;
						toy = 1;
						moveDiff = new Vector3(0f, 0f, -1.6f);
						break;
					case 1:
						mapPass = checkMap(x - 1, y, false);
						tox = -1;
						toy = 0;
						moveDiff = new Vector3(-1.6f, 0f, 0f);
						break;
					case 2:					
						mapPass = checkMap(x, y - 1, false);
						tox = 0;
						toy = -1;
						moveDiff = new Vector3(0f, 0f, 1.6f);
						break;
					case 3:
						mapPass = checkMap(x + 1, y, false);
						tox = 1;
						toy = 0;
						moveDiff = new Vector3(1.6f, 0f, 0f);
						break;
					default:
						break;
				}

				// checkMap can destroy the ball through burn, for example when an ice ball meets
				// an active arrow.
				if (destroyed == true)
				{
					return;
				}
				if (mapPass)
				{
					// xy is the cell being left; it is used below after x and y have changed.
					int xy = x + ((y * GC.newdungeon.map.xsize));
					if (stopCount < 1)
                    {
						rollAnime.SetBool("roll", true);
						// The old cell is freed and the new one claimed before the tween, so other
						// checks already see the ball in its target cell.
						GC.newdungeon.map.walkable[xy] = true;
						x += tox;
						y += toy;
						GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] = false;
						// One cell takes 0.18 s; endMove starts the next step.
						LeanTween.move(gameObject, transform.position + moveDiff, 0.18f).setOnComplete(endMove);
						setActive(true);
						// A stop event met on this move starts counting down from the next
						// checkNext. Example: Random.Range(5, 9) gives 5 to 8, times -4 is -20 to
						// -32, which becomes 20 to 32 waits.
						if (stopCount < 0)
						{
							stopCount *= -1;
						}
					}
					// Passes the ball flag on: the left cell gets back its saved value, the new
					// cell's old value is saved, and the new cell is flagged.
					GC.newdungeon.map.ball[xy] = mapballTemp;
					mapballTemp = GC.newdungeon.map.ball[x + ((y * GC.newdungeon.map.xsize))];
					GC.newdungeon.map.ball[x + ((y * GC.newdungeon.map.xsize))] = true;

					nowCheckAE = true;
					GC.checkActiveEventsAfter();
					nowCheckAE = false;
					nowMove = true;

					// events holds a 1-based index into eventTableData, with 0 for no event. The
					// left cell's event is checked again if its action is 9, 10 or 34.
					if (GC.newdungeon.map.events[xy] != 0)
					{
						if (GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum().action == 9
							|| GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum().action == 10
							|| GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum().action == 34)
						{
							GC.checkActiveEvents_ball();
							GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum(), false, true);
						}
					}

				}
				else
				{
					// Blocked. The camera only shakes when the ball was rolling into the obstacle,
					// not when it was already at rest.
					nowMove = false;
					if (rollAnime.GetBool("roll") == true)
					{
						GC.shakeCamera(new Vector3(0.3f, 0.3f, 0.3f), transform.position);
						if (GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] != 0)
						{
							if(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] - 1].getEventNum().action == 34)
                            {
								// Runs checkMap on the ball's own cell with stop set, so its
								// switch event is processed again even though the cell is marked
								// unwalkable.
								checkMap(x, y, true);
							}
						}
					}
					GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] = false;
					rollAnime.SetBool("roll", false);
				}
			}
			else
			{
				// Waits one physics frame; fixedUpdate calls checkNext again.
				stopCount--;
				pauseCheck = true;
			}
		}
	}

	/// <summary>
	/// Tween callback. It continues rolling, or defers the step if the game is paused.
	/// </summary>
	private void endMove()
	{
		moveStep++;
		if (!GC.pause)
		{
			active = false;
			checkNext();
		}
        else
        {
			pauseCheck = true;
        }
		
	}

	/// <summary>
	/// Returns whether the ball may enter (x, y) and applies that cell's effects while testing. An
	/// out-of-range cell returns false. The physics probe is placed using the direction field, not
	/// the arguments, so it always looks ahead of the ball.
	/// </summary>
	public bool checkMap(int x, int y, bool stop)
	{
		bool mapPass = false;
		if (x < 0 || x >= GC.newdungeon.map.xsize || y < 0 || y >= GC.newdungeon.map.ysize)
		{
		}
		else
		{

			int action = direction;
			switch (action)
			{
				case 0:
					direcVec = new Vector3(0f, -0.4f, -1f);
					break;
				case 1:
					direcVec = new Vector3(-1f, -0.4f, 0f);
					break;
				case 2:
					direcVec = new Vector3(0f, -0.4f, 1f);
					break;
				case 3:
					direcVec = new Vector3(1f, -0.4f, 0f);
					break;
				default:
					direcVec = new Vector3(0f, -0f, 0f);
					break;
			}
			// The probe is a 1.2-unit cube centered one unit ahead of the ball and 0.4 units
			// lower.
			Collider[] hitColliders = Physics.OverlapBox(transform.position + direcVec, new Vector3(0.6f, 0.6f, 0.6f), Quaternion.identity);
			int i = 0;

			while (i < hitColliders.Length)
			{
				switch (hitColliders[i].tag)
                {
					case "box":
						if (hitColliders[i].GetComponent<box>().onRaft)
						{
							return false;
						}
						break;
					case "icebox":
                        // Ice boxes are broken and do not block; plain boxes only block when on a
                        // raft.
                        hitColliders[i].GetComponent<box>().broke(-1);
						break;
					case "shooter":
						return false;
					case "door":
						Debug.Log("跳ね橋");
						if (hitColliders[i].name == "bridge")
						{
							return false;
						}
					break;
				}
				i++;
			}

			// stop forces the cell to count as passable even when it is marked unwalkable.
			if (GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] | stop)
			{
				mapPass = true;
			}
			// The door check can refuse the move even when the cell is passable.
			if (!GC.checkDoor2side(x, y, direction))
			{
				return false;
			}

			// A pitfall cell takes the ball only if it is walkable and its gate event allows it.
			// Actions 9 and 10 block in opposite active states; the sinking actions set asaiYuka.
			if (GC.newdungeon.map.pitfall[x + ((y * GC.newdungeon.map.xsize))])
			{
				if (!GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))])
				{
					mapPass = false;
					return mapPass;
				}
				if (GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] != 0)
				{
					switch (GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] - 1].getEventNum().action)
					{
						case 9:
							if (!GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] - 1].getEventNum().active)
							{
								mapPass = false;
								return mapPass;
							}
							break;
						case 10:
							if (GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] - 1].getEventNum().active)
							{
								mapPass = false;
								return mapPass;
							}
							break;
						case 25:
							asaiYuka = true;
							break;
						case 17:
						case 20:
						case 30:
						case 42:
							Debug.Log("乗ると○秒後に落ちる床 ");
							GC.newdungeon.ballXY.Add(x + ((y * GC.newdungeon.map.xsize)));
							asaiYuka = true;
							break;
					}
				}
				// A pitfall that was not refused above is always passable.
				mapPass = true;
			}
			else
			{
				// In ordinary cells, event effects only run when the cell is passable, so they
				// take effect before the ball moves in.
				if (GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] != 0)
				{
					ea = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + ((y * GC.newdungeon.map.xsize))] - 1].getEventNum();

					if (mapPass)
					{
						switch (ea.action)
						{
							
							case 131:
								//止まる
								stopCount = Random.Range(5, 9) * (-4);
								Debug.Log("STOP ");

								break;
							case 132:
								// rotateEv gives the new facing for this cell.
								direction = (GC.newdungeon.map.rotateEv[x + ((y * GC.newdungeon.map.xsize))]);
								gameObject.transform.rotation = Quaternion.Euler(0, 90 * direction, 0);
								break;
							case 133:
								// Reverses the facing; & 3 keeps it in 0..3. Example: 1 gives 3,
								// and 3 gives (5 & 3) = 1.
								direction = (direction + 2) & 3;
								gameObject.transform.rotation = Quaternion.Euler(0, 90 * direction, 0);
								break;
							
							
							case 34:
								//スイッチ

								Animator anime = new Animator();
								// option[1] equal to 0 plays the default sound; otherwise
								// KSOUNDS[option[1]-1] plays when the switch is turned on.
								if (ea.option[1] == 0)
								{
									GC.playSE(37);
								}

								
								anime = ea.eventObj.transform.Find("switch").GetComponent<Animator>();
								// Switching on either adds option[4] to dungeonFlag[option[0]] or,
								// if option[4] is 0, sets that flag to option[1]. An option[5] of
								// 99 skips the animation.
								if (!ea.active)
								{
									if (ea.option[1] > 0)
                                    {
										GC.audioSource.PlayOneShot(GC.KSOUNDS[ea.option[1] - 1]);
									}

									if (ea.option[4] != 0)
                                    {
										GC.newdungeon.dungeonFlag[ea.option[0]] += ea.option[4];
									}
									else
                                    {
										GC.newdungeon.dungeonFlag[ea.option[0]] = ea.option[1];
									}
									
									if (ea.option[5] != 99)
									{
										anime.SetBool("onswitch", true);
									}
									ea.active = true;
								}
								else if (ea.option[3] == 1)
								{
									// Switching off is only allowed when option[3] is 1. It
									// subtracts option[4], or sets the flag to option[2].
									Debug.Log("off");
									if (ea.option[4] != 0)
									{
										GC.newdungeon.dungeonFlag[ea.option[0]] -= ea.option[4];
									}
									else
									{
										GC.newdungeon.dungeonFlag[ea.option[0]] = ea.option[2];
									}

									if (ea.option[5] != 99)
									{
										anime.SetBool("onswitch", false);
									}
									ea.active = false;
								}

								checkActiveEvent();
								break;
							
							case 149:
								//アロー
								if (ea.active)
								{
									// An active arrow target burns an ice ball, then is switched
									// off.
									if(iceBall)
										burn();
									ea.eventObj.GetComponent<arrowTarget>().fireOff();
								}
								break;
						}
					}
					else if (ea.action == 52)
					{
						//星方向変え
						mapPass = true;
					}

				}
				// A box reporting that the ball breaks ice at this cell makes the cell passable.
				for (i = 0; i < GC.newdungeon.boxes.Count; i++)
				{
					if (GC.newdungeon.boxes[i].checkIceBreakFromBall(x, y))
					{
						mapPass = true;
						break;
					}
				}
			}
		}
		return mapPass;
	}
	/// <summary>
	/// Runs the general event check behind the guard, so switch changes cannot start a nested ball
	/// step.
	/// </summary>
	public void checkActiveEvent()
	{
		nowCheckAE = true;
		GC.checkActiveEvents(false);
		nowCheckAE = false;
	}
	/// <summary>
	/// Receives a cell index. Only a resting, live ball sitting on that cell sinks, and only if the
	/// cell is a pitfall.
	/// </summary>
	public void pitfallCheck(int xy)
	{
		if (!destroyed && !nowMove)
		{
			if (xy == (x + ((y * GC.newdungeon.map.xsize))) && GC.newdungeon.map.pitfall[xy])
			{
				makeRoad();
			}
		}
		
	}

	/// <summary>
	/// Removes an ice ball: shows a steam effect, disables the collider, deletes the model and
	/// frees the cell.
	/// </summary>
	public void burn()
    {
		if (!destroyed)
		{
			GC.playSE(61);
			GameObject steam;
			steam = Instantiate((GameObject)Resources.Load("effects/steamEffects"), transform.position + new Vector3(0, 0, 0), Quaternion.identity);
			steam.transform.eulerAngles = new Vector3(-90, 0, 0);
			Destroy(steam, 2f);

			GetComponent<Collider>().enabled = false;


			// Must run before x and y are reset below, because it reads the ball's cell.
			checkActiveEventButton();
			Destroy(transform.Find("ballobj").gameObject, 0.01f);

			setActive(false);
			destroyed = true;

			GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] = true;
			GC.newdungeon.map.ball[x + ((y * GC.newdungeon.map.xsize))] = false;
			// From here on, cell indices built from x and y no longer name a real cell.
			x = -1;
			y = -1;


			nowCheckAE = true;
			GC.checkActiveEventsAfter();
			GC.checkActiveEvents_ball();
			nowCheckAE = false;

			transform.position = new Vector3(-50, 0, 50);
		}

	}

	/// <summary>
	/// Only a rolling ball hits things, each hit dealing 100.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (!destroyed)
		{
			if (nowMove)
			{
				switch (other.tag)
				{
					case "monster":
						other.GetComponent<monsterController>().attackedFromPlayer(100);
						break;
					case "Player":
						other.GetComponent<playerController>().attackedFromBall(100);
						break;
					case "brokable":
						other.GetComponent<brokable>().brokeBall();
						break;
				}
			}
		}
	}

	/// <summary>
	/// The ball drops into the hole and fills it. The cell stops being a pitfall, becomes walkable
	/// for players and monsters, and the ball counts as destroyed.
	/// </summary>
	private void makeRoad()
	{
		if (!destroyed)
		{
			LeanTween.moveY(gameObject, -0.79f, 0.3f).setEase(LeanTweenType.easeInQuad);
			setActive(false);

			GC.newdungeon.map.pitfall[x + ((y * GC.newdungeon.map.xsize))] = false;
			GC.newdungeon.map.walkable[x + ((y * GC.newdungeon.map.xsize))] = true;
			GC.newdungeon.map.monserWalkable[x + ((y * GC.newdungeon.map.xsize))] = true;
			rollAnime.SetBool("roll", false);
			destroyed = true;

			// An ice ball over water type 3 shrinks for 3 s, and then endMelt reopens the pit.
			if (GC.newdungeon.map.water[x + ((y * GC.newdungeon.map.xsize))] == 3 && iceBall)
			{
				LeanTween.scale(gameObject, new Vector3(0.6f, 0.6f, 0.6f), 3f).setOnComplete(endMelt);
				GC.playSE(61);
				GameObject steam;
				steam = Instantiate((GameObject)Resources.Load("effects/steamEffects"), transform.position + new Vector3(0, 0, 0), Quaternion.identity);
				steam.transform.eulerAngles = new Vector3(-90, 0, 0);
				Destroy(steam, 2.5f);
			}

			GC.newdungeon.ballXY.Add(x + ((y * GC.newdungeon.map.xsize)));


			LayerMask LM = LayerMask.GetMask("BossRaft");
			// Only colliders on the BossRaft layer are checked. A raft whose sink() returns true
			// is remembered for endMelt.
			Collider[] hitColliders = Physics.OverlapBox(transform.position + new Vector3(0f, 0f, 0f), new Vector3(0.6f, 0.6f, 0.6f), Quaternion.identity, LM);
			int i = 0;

			while (i < hitColliders.Length)
			{
				switch (hitColliders[i].tag)
				{
					case "raft":
						if (hitColliders[i].transform.gameObject.GetComponent<raft>().sink())
						{
							sinkedRaft = hitColliders[i].transform.gameObject;
						}
						break;
				}
				i++;
			}
		}
	}

	/// <summary>
	/// Undoes makeRoad for a melted ice ball: raises the raft, turns the cell back into a pitfall,
	/// and lets any ball resting there sink.
	/// </summary>
	public void endMelt()
    {
		if (sinkedRaft != null)
        {
			sinkedRaft.GetComponent<raft>().reup();
        }
		setActive(false);
		destroyed = true;
		Destroy(transform.Find("ballobj").gameObject, 0.01f);

		GC.newdungeon.map.pitfall[x + ((y * GC.newdungeon.map.xsize))] = true;
		GC.newdungeon.map.monserWalkable[x + ((y * GC.newdungeon.map.xsize))] = false;

		GC.pitfallCheck(x + ((y * GC.newdungeon.map.xsize)));

		bool otherBallHere = false;
		// The ball flag is kept if another live ball, found as an active event of action 13,
		// shares this cell.
		for (int i = 0; i < GC.newdungeon.activeEvents.Count; i++)
		{
			switch (GC.newdungeon.activeEvents[i].action)
			{

				case 13:
					if (GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>() != this)
					{
						if (GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().destroyed == false)
						{
							if (GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().x == x
							&& GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().y == y)
							{
								otherBallHere = true;
							}
						}
					}
					break;
			}
		}
        if (!otherBallHere)
        {
			GC.newdungeon.map.ball[x + ((y * GC.newdungeon.map.xsize))] = false;
		}
		int cellXY =x + ((y * GC.newdungeon.map.xsize));

		// Entries for this cell in ballXY are set to -1, not removed.
		for (int i = 0; i < GC.newdungeon.ballXY.Count; i++)
		{
			if (GC.newdungeon.ballXY[i] == cellXY)
			{
				GC.newdungeon.ballXY[i] = -1;
			}
		}

		nowCheckAE = true;
		GC.checkActiveEvents();
		nowCheckAE = false;
		transform.position = new Vector3(-50, 0, 50);
	}

	/// <summary>
	/// Sinks the ball out of view over 0.9 s and removes the model after 1.5 s. The map arrays are
	/// left unchanged.
	/// </summary>
	public void Destroy()
    {
		LeanTween.moveY(gameObject, -5f, 0.9f).setEase(LeanTweenType.easeInQuad);
		Destroy(transform.Find("ballobj").gameObject, 1.5f);
		setActive(false);
		destroyed = true;
	}

	/// <summary>
	/// While the game is playing, if the ball's cell has an event whose selected action is 34, that
	/// event's after-events run behind the guard.
	/// </summary>
	private void checkActiveEventButton()
    {
		int xy = x + ((y * GC.newdungeon.map.xsize));
		if (GC != null)
        {
			if (GC.nowPlaying)
			{
				if (GC.newdungeon.map.events[xy] != 0)
				{
					switch (GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].selectedAction)
					{
						case 34:
							nowCheckAE = true;
							GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].getEventNum());
							nowCheckAE = false;
							break;
					}
				}
			}
		}
		
	}
}
