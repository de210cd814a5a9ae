/*
 * Controls one pushable dungeon block on a tile grid where each cell is 1.6 world units wide, with
 * x running along +X and y along −Z. Each cell is stored in the controller's shared map arrays at
 * index x + y * xsize. A push arrives through push or moveCheckFromPlayer and is turned into one
 * of four directions. nextAreaCheck tests the target cell against monsters, doors, events, other
 * boxes, the player and rafts before starting a tween, and the tween's completion runs
 * moveEndFunc, which applies tile events and calls moveCheck again while the box slides, so it
 * keeps moving until blocked. A standing box blocks its cell; one that sinks into a pit (deckGo)
 * fills it and is then moved between pits by moveCheckUnder. Switches are pressed by checkSwitch
 * on arrival and released by checkAfterSwitch on departure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class box : MonoBehaviour
{
    /// <summary>
    /// Column and row offsets, read pairwise by index, that checkDropXY tries in order around the
    /// box when it looks for a free cell; the loop length comes from dropX.
    /// </summary>
    private static int[] dropX = { 0, 0, 0, -1, 1, -1, 1, -1, 1, 0, 0, -2, 2, -1, 1, -1, 1, -2, -2, 2, 2, -2, 2, -2, 2 };

    private static int[] dropY = { 0, -1, 1, 0, 1, 0, -1, -1, 1, 1, -2, 2, 0, 0, -2, -2, 2, 2, -1, 1, 1, 1, 2, -2, 2, 2 };

    /// <summary>
    /// Current grid cell of the box; its resting world position is x * 1.6 on X and -y * 1.6 on Z.
    /// </summary>
    public int x;
    public int y;
    /// <summary>
    /// Cleared when the box sinks into a pit, explodes or breaks with checkActive set;
    /// nextAreaCheck refuses to move an inactive box.
    /// </summary>
    public bool active;
    /// <summary>
    /// Game controller found by name in initialize; it owns the map arrays, the box list and the
    /// player, so initialize must run before any other method here.
    /// </summary>
    gameController GC;
    /// <summary>
    /// Cell the box occupied when the current move started; nextAreaCheck releases the switch there
    /// once the box has left.
    /// </summary>
    public int lastx;
    public int lasty;
    /// <summary>
    /// True once the box has sunk into a pit; moveCheck then refuses it, and only moveCheckUnder
    /// can move it.
    /// </summary>
    public bool nowFall;
    /// <summary>
    /// Set while a move tween runs; moveCheck and moveCheckUnder return false until the tween's
    /// completion clears it.
    /// </summary>
    public bool nowMove;
    /// <summary>
    /// Flat index of the cell being left; the player-distance test in nextAreaCheck recovers its
    /// column and row with % and /.
    /// </summary>
    private int lastxy;
    public bool canpush;
    /// <summary>
    /// Set when the last move ended on a map ice cell, which lets moveEndFunc continue the slide
    /// with another moveCheck.
    /// </summary>
    bool onIce;
    /// <summary>
    /// Angle code (0, 90, 180 or 270) of the last move; moveEndFunc repeats it for slides and
    /// raftCheck aims its sphere cast along it.
    /// </summary>
    int lastdir;
    /// <summary>
    /// While true the box keeps sliding after each step and harms a monster it runs into; push sets
    /// it for ordinary pushes and it falls back to iceBox when the slide stops.
    /// </summary>
    public bool ice;
    int item;
    int itemnum;
    /// <summary>
    /// Set by broke so that deckDownEnd does not turn the cell into ice for a box already
    /// destroyed.
    /// </summary>
    bool broked;
    /// <summary>
    /// True during a push-driven move; a boss trigger only takes damage while it is set.
    /// </summary>
    public bool pushNow;
    public bool iceBox;
    public bool onRaft;
    public GameObject raftObj;
    public bool rideDone;
    public bool treasureBox;
    public bool treasureOpen;
    public int dungeonID;
    /// <summary>
    /// Starting cell, restored by resetPosition.
    /// </summary>
    public int fx;
    public int fy;
    public bool bom;
    public bool autoMove;
    /// <summary>
    /// Walkable flag the starting cell had before the box blocked it; bomExplosion writes it back,
    /// and moveCheck refuses to move a box whose value is false.
    /// </summary>
    public bool mapWalkabale;
    public bool iron;
    /// <summary>
    /// Set when downRaftGo is called before the ride-on tween has finished, so rideDonefunc
    /// performs the dismount afterwards.
    /// </summary>
    bool RetryDownFromRaft;
    /// <summary>
    /// Number of upcoming moveCheck calls that only bob the box in place; moveEndFunc sets it to 6
    /// on an action-131 tile.
    /// </summary>
    int stopCount;

    /// <summary>
    /// Resets transient state, shows the contained item inside an ice block, sets the type flags (1
    /// ice block, 2 chest, 3 bomb, 4 iron, anything else a plain box), then blocks the start cell
    /// and presses any switch under it.
    /// </summary>
    public void initialize(int x, int y, int type, int item, int itemnum, int dungeonID)
    {
        onRaft = false;
        broked = false;
        RetryDownFromRaft = false;
        brokeLock = false;
        rideDone = false;
        pushNow = false;
        autoMove = false;
        treasureOpen = false;
        lockPush = false;
        this.dungeonID = dungeonID;
        this.item = item;
        this.itemnum = itemnum;
        stopCount = 0;
        // Only an ice block with an item shows it: the model is spawned at the cell's world
        // position, parented to the box so it moves with it, and its Animator is removed or frozen
        // so it stays still.
        if (item != 0 && type == 1)
        {

            switch (item)
            {
                case 1:
                    // Each item code uses its own height and scale, and code 5 also an offset and
                    // rotation, so the model sits inside the block.
                    GameObject aObj = Instantiate(Resources.Load("event/itemArrow"),
                        new Vector3(x * 1.6f, 0.6f, -1f * y * 1.6f), Quaternion.Euler(0, 0, 0)) as GameObject;
                    aObj.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                    Destroy(aObj.transform.Find("itemArrow").GetComponent<Animator>());
                    aObj.transform.SetParent(this.transform);
                    break;
                case 2:
                    GameObject bObj = Instantiate(Resources.Load("event/itemBom"),
                        new Vector3(x * 1.6f, 0.5f, -1f * y * 1.6f), Quaternion.Euler(0, 0, 0)) as GameObject;
                    bObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    Destroy(bObj.transform.Find("itemBom").GetComponent<Animator>());
                    bObj.transform.SetParent(this.transform);
                    break;
                case 3:
                    GameObject cObj = Instantiate(Resources.Load("event/itemwand"),
                        new Vector3(x * 1.6f, 0.0f, -1f * y * 1.6f), Quaternion.Euler(0, 0, 0)) as GameObject;
                    cObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    // For codes 3 and 4 the root Animator is destroyed and the child's Animator is
                    // kept with speed 0, freezing it on its pose.
                    Destroy(cObj.GetComponent<Animator>());
                    cObj.transform.Find("itemwand").GetComponent<Animator>().speed = 0f;
                    cObj.transform.SetParent(this.transform);
                    break;
                case 4:
                    GameObject dObj = Instantiate(Resources.Load("event/itembox"),
                        new Vector3(x * 1.6f, 0.0f, -1f * y * 1.6f), Quaternion.Euler(0, 0, 0)) as GameObject;
                    dObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    Destroy(dObj.GetComponent<Animator>());
                    dObj.transform.SetParent(this.transform);
                    dObj.transform.Find("itembox").GetComponent<Animator>().speed = 0f;
                    break;
                case 5:
                    GameObject eObj = Instantiate(Resources.Load("event/key"),
                        new Vector3(x * 1.6f + 0.3f, 0.3f, -1f * y * 1.6f - 0.7f), Quaternion.Euler(60, 330, 1.7f)) as GameObject;
                    eObj.transform.localScale = new Vector3(2.4f, 2.4f, 2.4f);
                    Destroy(eObj.GetComponent<Animator>());

                    eObj.transform.SetParent(this.transform);
                    break;
                default:
                    break;
            }
        }
        iceBox = false;
        ice = false;
        treasureBox = false;
        bom = false;
        iron = false;
        switch (type)
        {
            case 1://氷ブロックだで!
                iceBox = true;
                ice = true;
                break;
            case 2://宝箱
                treasureBox = true;
                break;
            case 3:
                bom = true;
                break;
            case 4:
                iron = true;
                break;
            default:
                break;
        }
        // Map lookups use the flat index x + y * xsize; for example with xsize 10, cell (3, 2) is
        // index 23.
        GC = GameObject.Find("gameController").GetComponent<gameController>();
        // Remember what the cell allowed before the box blocks it, so bomExplosion can restore it.
        mapWalkabale = GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize];
        GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = false;
        active = true;
        this.x = fx = x;
        this.y = fy = y;
        nowFall = false;
        nowMove = false;
        canpush = true;
        onIce = false;
        nowBomPush = false;
        // A box placed on a switch presses it immediately.
        checkSwitch(x + y * GC.newdungeon.map.xsize);
    }
    /// <summary>
    /// Runs the end-of-move logic once at level start with fiestTime true, so a box that begins on
    /// a pit sinks and one on an action-132 tile starts moving; chests and bombs are skipped.
    /// </summary>
    public void startBox()
    {
        if (!treasureBox && !bom)
        {
            moveEndFunc(true, true);
        }
    }

    /// <summary>
    /// Puts the box on a raft at level start: the raft registers it, the box snaps to the raft and
    /// then follows it in Update, and the cell below is set walkable and marked as a pit.
    /// </summary>
    public void initOnRaft(GameObject raftObj)
    {
        this.raftObj = (GameObject)raftObj;
        raftObj.GetComponent<raft>().rideBox(this);
        ice = iceBox;
        onRaft = true;
        gameObject.transform.localPosition = raftObj.transform.localPosition;
        rideDone = true;
        active = true;
        nowFall = false;
        autoMove = false;
        nowBomPush = false;
        mapWalkabale = true;
        stopCount = 0;
        GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = true;
        GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize] = true;
    }

    /// <summary>
    /// Returns the box to its starting cell: the current cell is freed, the start cell blocked, the
    /// transform snapped, and the switch on the cell left is released.
    /// </summary>
    public void resetPosition()
    {
        GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = true;
        lastxy = x + y * GC.newdungeon.map.xsize;
        x = fx;
        y = fy;
        nowFall = false;
        autoMove = false;
        nowMove = false;
        canpush = true;
        onIce = false;
        GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = false;
        gameObject.transform.localPosition = new Vector3(x * 1.6f, 0, -1f * y * 1.6f);
        checkAfterSwitch(lastxy);
    }

    /// <summary>
    /// Takes the box off its raft onto the cell under its current world position, then lets deckGo
    /// decide whether it sinks into a pit.
    /// </summary>
    public void downRaftGo()
    {
        if (rideDone)
        {
            onRaft = false;
            raftObj = null;
            // World-to-cell conversion used throughout: adding 0.81, about half a cell, before
            // truncating rounds to the nearest cell; X 4.8 gives (4.8 + 0.81) / 1.6 = 3.5,
            // truncated to 3, and Z -3.2 gives 2.5 after the sign flip, truncated to 2.
            x = (int)((transform.position.x + 0.81f) / 1.6f);
            y = (int)((transform.position.z - 0.81f) / 1.6f * -1);
            deckGo();
        }
        else
        {
            // The ride-on tween is still running, so the dismount is deferred to rideDonefunc.
            RetryDownFromRaft = true;
        }
    }
    /// <summary>
    /// Removes a bomb box when it explodes, giving its cell back to the map before destroying the
    /// object.
    /// </summary>
    public void bomExplosion()
    {
        int nxy = x + y * GC.newdungeon.map.xsize;
        if (!onRaft)
        {
            GC.newdungeon.map.walkable[nxy] = mapWalkabale;
            // If the box had filled a pit, the pit opens again unless something else still fills
            // it: a ball whose index in ballXY matches, or another sunken box on the cell that is
            // not a bomb.
            if (nowFall)
            {
                GC.newdungeon.map.pitfall[nxy] = true;
                foreach (var ba in GC.newdungeon.ballXY)
                {
                    if (ba == nxy)
                    {
                        GC.newdungeon.map.pitfall[nxy] = false;
                    }
                }

                for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
                {
                    if (GC.newdungeon.boxes[i] != this)
                    {
                        if (x == GC.newdungeon.boxes[i].x && y == GC.newdungeon.boxes[i].y)
                        {//下にあるボックスが他のボックスなら
                            if (GC.newdungeon.boxes[i].nowFall && !GC.newdungeon.boxes[i].bom)
                            {
                                GC.newdungeon.map.pitfall[nxy] = false;
                                break;
                            }
                        }
                    }
                }
            }
            active = false;
            // While the player stands on the same cell the switch stays pressed, so it is only
            // released when the player is elsewhere.
            if (nxy != GC.playerScript.x + GC.playerScript.y * GC.newdungeon.map.xsize)
            {
                checkAfterSwitch(nxy);
            }
            GC.checkActiveEvents();
        }
        else
        {
            // On a raft the box holds no map cell, so only the raft is told the box has gone.
            raftObj.GetComponent<raft>().offBox();
        }
        DestroyMe();
    }
    /// <summary>
    /// While riding and after the ride-on tween, the box copies the raft's local position each
    /// frame.
    /// </summary>
    private void Update()
    {
        if (onRaft && rideDone)
        {
            gameObject.transform.localPosition = raftObj.transform.localPosition;
        }

    }

    /// <summary>
    /// Opens the chest once, and not while it sits in a pit: plays the lid animation, shakes the
    /// camera, awards 100 score and hands out the item, then counts the chest in the dungeon flag
    /// for its dungeonID.
    /// </summary>
    private void checkTreasure()
    {
        if (!nowFall)
        {
            if (!treasureOpen)
            {
                GC.playSE(31);
                Animator cap = gameObject.transform.Find("cap").GetComponent<Animator>();
                treasureOpen = true;
                cap.SetBool("open", true);
                GC.shakeCamera(new Vector3(0.15f, 0.15f, 0.25f));
                if (item != 0)
                {
                    GC.addScore(100);
                    // If makeGetItem returns false, the item is left on the map at the chest's
                    // cell instead.
                    bool itemDrop = GC.makeGetItem(new Vector3(0f, 0f, 0f), 1, item);
                    if (!itemDrop)
                    {
                        setDropItem();
                    }
                }
                Debug.Log("DF " + dungeonID);
                // dungeonID 0 means the chest is not counted; otherwise its flag is incremented
                // and events are re-evaluated so anything waiting on it can react.
                if (dungeonID != 0)
                {
                    GC.newdungeon.dungeonFlag[dungeonID]++;
                    GC.checkActiveEvents();
                }
            }
        }
    }

    /// <summary>
    /// Settles the box back to floor height after a bob from moveCheck, then finishes with
    /// moveEndNocheck so tile events are not applied again.
    /// </summary>
    private void stopAnime()
    {
        LeanTween.moveLocal(gameObject, new Vector3(this.x * 1.6f, 0, -1f * this.y * 1.6f), 0.05f).setOnComplete(moveEndNocheck);
    }


    /// <summary>
    /// Entry for moving a sunken box: records origin and direction, maps the angle to a target cell
    /// the same way moveCheck does, and lets nextUnderAreaCheck decide and start the move.
    /// </summary>
    public bool moveCheckUnder(int x, int y, int dir)
    {
        Debug.Log("und A");
        if (nowMove)
        {
            return false;
        }
        lastxy = this.x + this.y * GC.newdungeon.map.xsize;
        bool checkBool = false;
        lastdir = dir;
        lastx = this.x;
        lasty = this.y;
        // 180 targets y + 1, 270 x - 1, 90 x + 1 and 0 y - 1; dirCode numbers the same directions
        // 0, 1, 3 and 2 for the door, raft and drawbridge checks.
        switch (dir)
        {
            case (180)://左
                dirCode = 0;
                checkBool = nextUnderAreaCheck(x, y + 1);
                break;
            case (270)://右
                dirCode = 1;
                checkBool = nextUnderAreaCheck(x - 1, y);
                break;
            case (90):
                dirCode = 3;
                checkBool = nextUnderAreaCheck(x + 1, y);
                break;
            case (0):
                dirCode = 2;
                checkBool = nextUnderAreaCheck(x, y - 1);
                break;
        }
        nowBomPush = false;
        Debug.Log("und C" + checkBool);
        return checkBool;
    }

    /// <summary>
    /// Direction of the move in progress as 0 to 3; (dirCode + 2) &amp; 3 is the opposite
    /// direction, so 1 gives 3 and 2 gives 0.
    /// </summary>
    byte dirCode;
    /// <summary>
    /// Decides whether a sunken box can move to the adjacent cell (x, y) and, if so, starts the
    /// move and deals with whatever stands on top of it. The target must be inside the map, pass
    /// the box, event and raft rules below, and be a pit.
    /// </summary>
    private bool nextUnderAreaCheck(int x, int y)
    {
        // A raft within 2.6 units ahead blocks the move when it points back towards the box, and
        // any raft within 1.6 units blocks it outright.
        if (raftCheck(2.6f))
        {
            if (hit.collider.tag == "raft")
            {
                Debug.Log("raft:" + hit.transform.gameObject.GetComponent<raft>().dir);
                Debug.Log(dirCode);
                if (hit.transform.gameObject.GetComponent<raft>().dir == ((dirCode + 2) & 3))
                {
                    return false;
                }
                else
                {
                    if (raftCheck(1.6f + 0))
                    {
                        return false;
                    }
                }
            }
        }
        if (x >= 0 && x < GC.newdungeon.map.xsize)
        {
            if (y >= 0 && y < GC.newdungeon.map.ysize)
            {
                int i;
                int count = 0;
                // Start from the target's walkable flag; a standing box on the target cancels the
                // move, while boxes already sunken there do not.
                bool xyLockPitfall = GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize];
                int overItem = -1;
                for (i = 0; i < GC.newdungeon.boxes.Count; i++)
                {
                    if (x == GC.newdungeon.boxes[i].x && y == GC.newdungeon.boxes[i].y)
                    {//下にあるボックスが他のボックスなら
                        if (!GC.newdungeon.boxes[i].nowFall)
                        {
                            xyLockPitfall = false;
                        }
                        count++;
                    }
                    // A standing box on the sunken box's own cell rides on top of it; its index is
                    // kept so it can be carried or dropped.
                    if (this.x == GC.newdungeon.boxes[i].x && this.y == GC.newdungeon.boxes[i].y)
                    {//下からアイテムが出たら
                        if (!GC.newdungeon.boxes[i].nowFall)
                        {
                            overItem = i;
                        }

                    }
                }
                // For action 9 with option[3] below 5, an active event blocks and an inactive one
                // allows the move but drops the riders; action 10 reverses that active test. With
                // option[3] of 5 or more the move is allowed, and riders drop when action 9 is
                // inactive or action 10 is active.
                bool PitafallEventCheck = true;
                if (GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize] != 0)
                {//イベントあり
                    var data = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize] - 1].getEventNum();

                    switch (data.action)
                    {
                        case (9):
                            if (data.option[3] < 5)
                            {
                                if (data.active)
                                {
                                    xyLockPitfall = false;
                                }
                                else
                                {
                                    PitafallEventCheck = false;
                                    xyLockPitfall = true;
                                }
                                break;
                            }
                            else
                            {
                                if (!data.active)
                                {
                                    PitafallEventCheck = false;
                                }
                                xyLockPitfall = true;
                            }
                            break;
                        case (10):
                            if (data.option[3] < 5)
                            {
                                if (data.active)
                                {
                                    PitafallEventCheck = false;
                                    xyLockPitfall = true;
                                }
                                else
                                {
                                    xyLockPitfall = false;
                                }

                            }
                            else
                            {
                                if (data.active)
                                {
                                    PitafallEventCheck = false;
                                }
                                xyLockPitfall = true;
                            }
                            break;
                        case (147)://はねばし
                            Debug.Log("はねばし");
                            xyLockPitfall = false;
                            break;
                    }
                }

                // A raft within 2 units along the move direction also blocks the move.
                if (raftCheck())
                {
                    string tag = hit.collider.tag;
                    if (tag == "raft")
                    {
                        xyLockPitfall = false;
                    }
                }
                // The sunken box moves to the target at depth -1.4; the cell it leaves becomes a
                // pit again and the target stops being one because the box now fills it.
                if (xyLockPitfall && GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                {
                    nowMove = true;
                    LeanTween.moveLocal(gameObject, new Vector3(x * 1.6f, -1.4f, -1f * y * 1.6f), 0.12f).setOnComplete(moveUnderEnd);
                    GC.newdungeon.map.pitfall[lastxy] = true;
                    GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize] = false;
                    // Riders are carried along when allowed; otherwise they re-check their footing
                    // and fall into the pit just reopened.
                    if (PitafallEventCheck)
                    {
                        if (GC.playerScript.x == this.x && GC.playerScript.y == this.y)
                        {
                            GC.playerScript.moveWithUnderBox(x, y);
                        }
                        if (overItem != -1)
                        {
                            GC.newdungeon.boxes[overItem].pushWithUnderBox(x, y);
                        }
                    }
                    else
                    {
                        GC.playerScript.pitaFallCheck();
                        if (overItem != -1)
                        {
                            GC.newdungeon.boxes[overItem].pitaFallCheck();
                        }
                    }
                    // A monster on the cell being left may now be over an open pit, so it
                    // re-checks too.
                    if (GC.newdungeon.map.monsterXY[this.x + this.y * GC.newdungeon.map.xsize] != -1)
                    {
                        int monsterNo = GC.newdungeon.map.monsterXY[this.x + this.y * GC.newdungeon.map.xsize];
                        GC.newdungeon.monster[monsterNo].pitaFallCheck();
                    }
                    // The cell is updated only after riders and monster were checked against the
                    // old one.
                    this.x = x;
                    this.y = y;
                    GC.checkActiveEvents();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Completion of a sunken move; no tile events are applied.
    /// </summary>
    void moveUnderEnd()
    {
        nowMove = false;
        autoMove = false;
    }
    /// <summary>
    /// Set on a box carried by a sunken box; it lets a bomb accept a push at all, keeps that push
    /// from turning the box into a slider, and is cleared when push runs to its end.
    /// </summary>
    public bool lockPush;
    public void pushWithUnderBox(int x, int y)
    {
        lockPush = true;

    }


    /// <summary>
    /// Result of the latest raftCheck; callers read its collider tag right after a true result.
    /// </summary>
    RaycastHit hit;
    public bool raftCheck()
    {
        return raftCheck(2.0f);
    }
    /// <summary>
    /// Casts a sphere of radius 0.4 from the box along lastdir, tilted slightly upward, against the
    /// BossRaft layer only, and reports a hit within distance; with no recognised lastdir it casts
    /// straight up.
    /// </summary>
    public bool raftCheck(float distance)
    {
        Vector3 direction;
        switch (lastdir)
        {
            case (180)://左
                direction = new Vector3(0, 0.3f, -1);
                break;
            case (270)://右
                direction = new Vector3(-1, 0.3f, 0);
                break;
            case (90):
                direction = new Vector3(1, 0.3f, 0);
                break;
            case (0):
                direction = new Vector3(0, 0.3f, 1);
                break;
            default:
                direction = new Vector3(0, 0.5f, 0);
                break;
        }
        float radius = 0.4f;//rayの半径
        int layerMask = LayerMask.GetMask(new string[] { "BossRaft" });
        hit = new RaycastHit();

        if (Physics.SphereCast(transform.position, radius, direction, out hit, distance, layerMask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Entry for a push by the player: iron boxes never move this way, the player must aim at the
    /// box's own cell unless the box is riding, and a push already being resolved through push
    /// blocks this one.
    /// </summary>
    public bool moveCheckFromPlayer(int x, int y, int dir)
    {
        if (iron)
        {
            return false;
        }
        if ((this.x == x && this.y == y) || onRaft)
        {
            if (nowBomPush)
            {
                return false;
            }
            return moveCheck(x, y, dir);
        }
        return false;
    }
    /// <summary>
    /// Validates and starts a one-cell move in direction dir. It serves both a fresh push and the
    /// next step of a slide, so it also drains stopCount and refuses while a tween runs, for a
    /// chest, for a sunken box, or for a box whose start cell was not walkable.
    /// </summary>
    public bool moveCheck(int x, int y, int dir)
    {
        if (nowMove)
        {
            return false;
        }
        // Each remaining stop costs one call: the box hops to 0.1 and stopAnime settles it. After
        // stopCount is set to 6, the next six calls only bob the box and the seventh can move it;
        // while sliding, each bob's completion calls moveCheck again, so the six bobs play back to
        // back.
        if (stopCount > 0)
        {
            stopCount--;
            lastdir = dir;
            LeanTween.moveLocal(gameObject, new Vector3(this.x * 1.6f, 0.1f, -1f * this.y * 1.6f), 0.05f).setOnComplete(stopAnime);
            return false;
        }
        if (!mapWalkabale)
        {
            return false;
        }
        // A riding box is carried by the raft, so its cell is taken from the current world
        // position.
        if (onRaft)
        {
            this.x = (int)((transform.position.x + 0.81f) / 1.6f);
            this.y = (int)((transform.position.z - 0.81f) / 1.6f * -1);
        }
        // A chest never moves; pushing it at its own cell opens it.
        if (treasureBox)
        {
            if (this.x == x && this.y == y)
            {
                checkTreasure();
            }
            return false;
        }
        if (nowFall)
        {
            return false;
        }
        // Origin and direction are recorded before nextAreaCheck, which uses them to free the old
        // cell and release its switch.
        lastxy = this.x + this.y * GC.newdungeon.map.xsize;
        bool checkBool = false;
        lastdir = dir;
        lastx = this.x;
        lasty = this.y;
        if ((this.x == x && this.y == y) || onRaft)
        {
            switch (dir)
            {
                case (180)://左
                    dirCode = 0;
                    checkBool = nextAreaCheck(x, y + 1);
                    break;
                case (270)://右
                    dirCode = 1;
                    checkBool = nextAreaCheck(x - 1, y);
                    break;
                case (90):
                    dirCode = 3;
                    checkBool = nextAreaCheck(x + 1, y);
                    break;
                case (0):
                    dirCode = 2;
                    checkBool = nextAreaCheck(x, y - 1);
                    break;
            }
        }
        return checkBool;
    }

    /// <summary>
    /// Push with no fixed direction; -99999 means the direction comes from the angle between pusher
    /// and box.
    /// </summary>
    public void push(Transform t)
    {
        push(t, -99999);
    }
    /// <summary>
    /// True while a push is being resolved, and moveCheckFromPlayer rejects player pushes
    /// meanwhile; tempMoveXY holds the cell where the push started.
    /// </summary>
    public bool nowBomPush;
    int tempMoveXY;
    bool needRecheckPitfall;
    /// <summary>
    /// Tween that raises a sunken box in reUP; push and deckGo cancel it before moving the box.
    /// </summary>
    LTDescr levelTweenID;
    /// <summary>
    /// Moves the box away from the pushing transform t, for a given angle code or -99999 for none.
    /// t must be within 1.7 units with a direction or 2.1 without, unless t is below height -0.45.
    /// A standing box then moves through moveCheck and a sunken one through moveCheckUnder.
    /// </summary>
    public void push(Transform t, int direction)
    {
        // Chests and boxes still rising out of a pit are never pushed, and a bomb only moves while
        // lockPush is set.
        if (treasureBox || !canpush)
        {
            return;
        }
        if (bom)
        {
            if (!lockPush)
            {
                return;
            }
        }
        Debug.Log(direction + " t " + t.position.y + " : " + Vector3.Distance(t.position, transform.position));
        Debug.Log("X :" + t.position.x + "," + transform.position.x + "   Y :" + t.position.z + "," + transform.position.z);
        if (direction != -99999)
        {
            bool checkBool = true;
            // Door check numbering: 180 is 0, 270 is 1, 0 is 2 and 90 is 3, matching dirCode; a
            // closed side cancels the push.
            switch (direction)
            {
                case (180):
                    checkBool = GC.checkDoor2side(x, y, (0));
                    break;
                case (270)://右
                    checkBool = GC.checkDoor2side(x, y, (1));
                    break;
                case (0):
                    checkBool = GC.checkDoor2side(x, y, (2));
                    break;
                case (90):
                    checkBool = GC.checkDoor2side(x, y, 3);
                    break;
            }
            if (!checkBool)
            {
                return;
            }
            if (Vector3.Distance(t.position, transform.position) < 1.7f)
            {

            }
            else
            {
                if (t.position.y >= -0.45)
                {
                    return;
                }
            }
        }
        else
        {
            if (Vector3.Distance(t.position, transform.position) < 2.1f)
            {

            }
            else
            {
                if (t.position.y >= -0.45)
                {
                    return;
                }
            }
        }
        // A box already moving accepts a new push only while it is sliding.
        if (nowMove && !ice)
        {
            Debug.Log("<color=yellow>***************</color>");
            return;
        }
        // Only the first push of a sequence records its start cell.
        if (!nowBomPush)
        {
            tempMoveXY = x + y * GC.newdungeon.map.xsize;
            nowBomPush = true;
        }
        // Snap the cell to the actual world position, which may lag the stored cell during a
        // slide.
        x = (int)((transform.position.x + 0.81f) / 1.6f);
        y = (int)((transform.position.z - 0.81f) / 1.6f * -1);
        // kakudo is the angle from pusher to box on the X-Z plane, so the box moves away from the
        // pusher: a box at +Z of the pusher gives about 90, direction 0, and target y - 1.
        float kakudo = GetAngle(t.position, transform.position);
        int targetx = (int)((t.position.x + 0.81f) / 1.6f);
        int targety = (int)((t.position.z - 0.81f) / 1.6f * -1);
        // A pusher in the same cell with no direction only makes the box hop, to height 1.2 or
        // -0.2 when sunken; jumpHigh brings it back and jumpEnd ends the push.
        if (x == targetx && y == targety && direction == -99999)
        {
            LeanTween.moveY(gameObject, 1.2f + (nowFall ? -1.4f : 0), 0.3f).setOnComplete(jumpHigh).setEase(LeanTweenType.easeOutQuad);
            return;
        }
        bool checkMove = false;
        if (levelTweenID != null)
        {
            LeanTween.cancel(levelTweenID.id);
        }
        if (!nowFall)
        {
            // An ordinary push makes the box a slider: ice and autoMove keep moveEndFunc calling
            // moveCheck until the box is blocked.
            autoMove = true;
            if (!lockPush && !iron)
            {
                ice = true;
            }
            pushNow = true;
            // Angle windows: 70 to 110 picks 0, beyond ±160 picks 270, -120 to -70 picks 180 and
            // -20 to 20 picks 90; an angle in a gap, such as 45, matches none. Each match releases
            // the switch under the box before trying the move.
            if (direction == -99999 || direction == 0)
            {
                if (kakudo < 110 && kakudo > 70)
                {
                    checkAfterSwitch(x + y * GC.newdungeon.map.xsize);
                    checkMove = moveCheck(x, y, 0);
                    goto M;
                }
            }
            if (direction == -99999 || direction == 270)
            {
                if (kakudo > 160 || kakudo < -160)
                {
                    checkAfterSwitch(x + y * GC.newdungeon.map.xsize);
                    checkMove = moveCheck(x, y, 270);
                    goto M;
                }
            }
            if (direction == -99999 || direction == 180)
            {
                if (kakudo > -120 && kakudo < -70)
                {
                    Debug.Log("<color=yellow>180</color>" + direction);
                    checkAfterSwitch(x + y * GC.newdungeon.map.xsize);
                    checkMove = moveCheck(x, y, 180);
                    goto M;
                }
            }
            if (direction == -99999 || direction == 90)
            {
                if (kakudo < 20 && kakudo > -20)
                {
                    checkAfterSwitch(x + y * GC.newdungeon.map.xsize);
                    checkMove = moveCheck(x, y, 90);
                    goto M;
                }
            }
            {//ここに飛ばない限り通過しない
                // Reached only when no window matched, so sliding and push state are cleared.
                autoMove = false;
                ice = iceBox;
                pushNow = false;
                nowBomPush = false;
            }
            M:;
            // After a successful move the start cell recorded at the first push is opened;
            // nowBomPush ends either way.
            if (checkMove)
            {
                if (nowBomPush)
                {
                    GC.newdungeon.map.walkable[tempMoveXY] = true;
                    nowBomPush = false;
                }
            }
            if (!checkMove)
            {
                nowBomPush = false;
            }
            // A given direction replaces lastdir even when the move failed.
            if (direction != -99999)
            {
                lastdir = direction;
            }
        }
        else
        {
            // A sunken box is only moved by a pusher below height -0.45, with the same angle
            // windows and no door check.
            if (t.position.y >= -0.45f)
            {
                nowBomPush = false;
                return;
            }
            if (kakudo < 110 && kakudo > 70)
            {
                checkMove = moveCheckUnder(x, y, 0);
            }
            else if (kakudo > 160 || kakudo < -160)
            {
                checkMove = moveCheckUnder(x, y, 270);
            }
            else if (kakudo > -120 && kakudo < -70)
            {
                checkMove = moveCheckUnder(x, y, 180);
            }
            else if (kakudo < 20 && kakudo > -20)
            {
                checkMove = moveCheckUnder(x, y, 90);
            }
            else
            {
                nowBomPush = false;
            }
        }
        lockPush = false;
    }

    /// <summary>
    /// Second half of the hop: back to floor height, or to pit depth -1.4 for a sunken box.
    /// </summary>
    void jumpHigh()
    {
        LeanTween.moveY(gameObject, 0f + (nowFall ? -1.4f : 0), 0.4f).setOnComplete(jumpEnd).setEase(LeanTweenType.easeOutQuad);
    }
    void jumpEnd()
    {
        nowBomPush = false;
    }
    /// <summary>
    /// Angle of the vector from p1 to p2 in degrees, -180 to 180, with +X at 0 and +Z at 90.
    /// </summary>
    float GetAngle(Vector3 p1, Vector3 p2)
    {
        var dx = p2.x - p1.x;
        return Mathf.Atan2(p2.z - p1.z, dx) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Called for a ball reaching cell (x, y): only an ice block on that cell breaks, without
    /// deactivating it or re-running events, and true reports the hit.
    /// </summary>
    public bool checkIceBreakFromBall(int x, int y)
    {
        if (iceBox)
        {
            if (this.x == x && this.y == y)
            {
                broke(x + y * GC.newdungeon.map.xsize, false, false);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Set by the first break so later calls to broke do nothing.
    /// </summary>
    bool brokeLock = false;
    /// <summary>
    /// Breaks the box on its current cell with the steam effect, releasing switches and re-running
    /// events.
    /// </summary>
    public void burn()
    {
        broke(-1, true, true);
    }

    /// <summary>
    /// Breaks the box at cell xy, or its current cell when xy is -1, releasing switches and
    /// re-running events.
    /// </summary>
    public void broke(int xy)
    {
        broke(xy, true, false);
    }
    /// <summary>
    /// Destroys the box with an effect and returns its cell to the map. checkActive decides whether
    /// switches and events are updated; burn selects the steam effect and sound over the ice or
    /// stone ones. Chests never break.
    /// </summary>
    void broke(int xy,bool checkActive,bool burn)
    {
        if (treasureBox)
        {
            return;
        }
        if (!brokeLock)
        {
            if (xy == -1)
            {
                xy = x + y * GC.newdungeon.map.xsize;
            }
            brokeLock = true;
            GameObject breakParticle;
            if (burn)
            {
                GC.playSE(61);
                breakParticle = Resources.Load("effects/steamEffects") as GameObject;

            }
            else
            if (iceBox)
            {
                GC.playSE(14);
                breakParticle = Resources.Load("effects/iceboxCollapse") as GameObject;
            }
            else
            {
                GC.playSE(14);
                breakParticle = Resources.Load("effects/stoneCollapse2") as GameObject;
            }
            // The effect points upward and is removed after 2 seconds.
            GameObject obj = Instantiate(breakParticle, transform.position + new Vector3(0, 0, 0), Quaternion.identity);
            obj.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
            broked = true;
            Destroy(obj, 2f);

            // Off a raft the cell becomes walkable, a pit the box filled opens again, and its item
            // is dropped there.
            if (!onRaft)
            {
                GC.newdungeon.map.walkable[xy] = true;
                if (nowFall)
                {
                    GC.newdungeon.map.pitfall[xy] = true;
                }
                setDropItem();
                if (checkActive)
                {
                    active = false;
                    checkAfterSwitch(xy);
                    GC.checkActiveEvents();
                }
                // A broken ice block may leave a monster on the cell over an open pit, so the
                // monster re-checks.
                if (iceBox)
                {
                    if (GC.newdungeon.map.monsterXY[xy] != -1)
                    {
                        int monsterNo = GC.newdungeon.map.monsterXY[xy];
                        GC.newdungeon.monster[monsterNo].pitaFallCheck();
                    }
                }
            }
            else
            {
                // On a raft the raft takes over the item instead.
                raftObj.GetComponent<raft>().iceBoxItemSet(item);
            }
            DestroyMe();
        }
    }

    /// <summary>
    /// Drops the box's item on its current cell by adding an event-table entry chosen by the item
    /// code, passing itemnum along; code 0 or an unknown code drops nothing.
    /// </summary>
    void setDropItem()
    {
        int nxy = x + y * GC.newdungeon.map.xsize;
        switch (item)
        {
            case (1)://bonn
                GC.newdungeon.addEventTableDropItem(38, nxy, itemnum);
                break;
            case (2)://bom
                GC.newdungeon.addEventTableDropItem(37, nxy, itemnum);
                break;
            case (3)://棒
                GC.newdungeon.addEventTableDropItem(39, nxy, itemnum);
                break;
            case (4)://箱
                GC.newdungeon.addEventTableDropItem(88, nxy, itemnum);
                break;
            case (5)://鍵
                GC.newdungeon.addEventTableDropItem(40, nxy, itemnum);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Returns the index of the first cell, in offset order around the box, that lies inside the
    /// map, has no event, is walkable and is not a pit, or -1 when none qualifies.
    /// </summary>
    private int checkDropXY()
    {
        int item = -1;
        for (int i = 0; i < dropX.Length; i++)
        {
            if (x + dropX[i] < 0 || y + dropY[i] < 0 || x + dropX[i] >= GC.newdungeon.map.xsize || y + dropY[i] >= GC.newdungeon.map.ysize)
            {
                continue;
            }
            int nadd = x + dropX[i] + (y + dropY[i]) * GC.newdungeon.map.xsize;
            if (GC.newdungeon.map.events[nadd] == 0 && GC.newdungeon.map.walkable[nadd]
                && !GC.newdungeon.map.pitfall[nadd])
            {
                item = nadd;
                break;
            }
        }
        return item;
    }

    /// <summary>
    /// Decides whether the box can move one cell to (x, y) in direction dirCode and, if so, tweens
    /// it and updates the map. Checks run in order: monster, door, events on target and current
    /// cell, other boxes, player, push distance, then walkability, pit and raft. Returns true when
    /// a move or raft ride started; on false the slide state is cleared.
    /// </summary>
    public bool nextAreaCheck(int x, int y)
    {
        if (x >= 0 && x < GC.newdungeon.map.xsize)
        {
            if (y >= 0 && y < GC.newdungeon.map.ysize)
            {
                bool checkSW = false;
                bool tempCanpush = canpush;
                // A monster on the target stops the box: an iron box kills it and goes on, a
                // sliding box deals 50 damage and shatters on its previous cell, and any other box
                // just stops.
                if (GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize] != -1)
                {
                    tempCanpush = false;
                    if (iron)
                    {
                        GC.newdungeon.monster[GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize]].attackedFromPlayerToDeath();
                        tempCanpush = true;
                    }
                    else
                    {
                        if (ice || onIce)
                        {
                            GC.newdungeon.monster[GC.newdungeon.map.monsterXY[x + y * GC.newdungeon.map.xsize]].attackedFromPlayer(50);
                            broke(lastx + lasty * GC.newdungeon.map.xsize);
                            return false;
                        }
                        else
                        {
                            return false;
                        }

                    }
                }
                {
                    // The door check replaces tempCanpush, so values set before this line no
                    // longer count.
                    tempCanpush = GC.checkDoor2side(x, y, (dirCode));
                }
                // On the target, an inactive action-147 event whose option[6] equals the move
                // direction blocks it, and an active action-149 event has fireOff called on its
                // arrowTarget unless the box is an ice block.
                if (GC.newdungeon.map.events[(x + y * GC.newdungeon.map.xsize)] != 0)
                {
                    var actData = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[(x + y * GC.newdungeon.map.xsize)] - 1].getEventNum();
                    switch (actData.action)
                    {
                        case (147):
                            if (!actData.active)
                            {
                                if (actData.option[6] == (dirCode))
                                {

                                    tempCanpush = false;
                                }
                            }
                            break;
                        case (149):
                            if (actData.active)
                            {
                                if (!iceBox)
                                {
                                    actData.eventObj.GetComponent<arrowTarget>().fireOff();
                                }
                            }
                            break;
                    }
                }
                {
                    // On the current cell, an inactive action-147 event facing the opposite way
                    // blocks leaving, and an active action-149 event burns a sliding box and has
                    // fireOff called.
                    if (GC.newdungeon.map.events[(this.x + this.y * GC.newdungeon.map.xsize)] != 0)
                    {
                        var actData = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[(this.x + this.y * GC.newdungeon.map.xsize)] - 1].getEventNum();
                        switch (actData.action)
                        {
                            case (147):
                                if (!actData.active)
                                {
                                    Debug.Log("dirCode " + dirCode + "," + actData.option[6]);
                                    if (actData.option[6] == ((3 & (dirCode + 2))))
                                    {
                                        Debug.Log("同じ位置にいつつの、移動方向にあがったはねばし");
                                        tempCanpush = false;
                                    }
                                }
                                break;
                            case (149):
                                if (actData.active)
                                {
                                    if (ice)
                                    {
                                        burn();
                                        actData.eventObj.GetComponent<arrowTarget>().fireOff();
                                    }
                                }
                                break;
                        }
                    }
                }
                // A standing box on the target blocks the move, and so do two or more boxes of any
                // kind sharing it.
                int overItem = 0;
                for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
                {
                    if (x == GC.newdungeon.boxes[i].x && y == GC.newdungeon.boxes[i].y)
                    {//下にあるボックスが他のボックスなら
                        if (!GC.newdungeon.boxes[i].nowFall)
                        {
                            tempCanpush = false;
                        }
                        overItem++;
                    }
                }
                if (GC.playerScript.x == x && GC.playerScript.y == y)
                {
                    tempCanpush = false;
                }
                if (overItem > 1)
                {
                    tempCanpush = false;
                }
                // A push from rest needs the player within one column and one row of the box's old
                // cell; with xsize 10 and lastxy 23 (cell 3, 2), a player at (5, 2) is two columns
                // away and is refused. Sliding boxes skip this.
                if (!onIce && !ice && !autoMove)
                {
                    if (Mathf.Abs(lastxy % GC.newdungeon.map.xsize - GC.playerScript.x) >= 2 ||
                        Mathf.Abs(lastxy / GC.newdungeon.map.xsize - GC.playerScript.y) >= 2)
                    {
                        tempCanpush = false;
                    }
                }
                if (tempCanpush && active)
                {
                    if (GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize])
                    {
                        nowMove = true;
                        bool raftMove = false;
                        // A walkable pit target is checked for what lies ahead: a door stops the
                        // box after checkPitfall runs for its current cell, and a raft is boarded
                        // when it accepts the box.
                        if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                        {
                            bool pitFall = true;
                            if (raftCheck())
                            {
                                string tag = hit.collider.tag;
                                switch (tag)
                                {
                                    case "door":
                                        checkPitfall();
                                        autoMove = false;
                                        onIce = false;
                                        return false;
                                    case "raft":
                                        Debug.Log("raft");
                                        raftMove = true;
                                        GameObject raftObj = hit.transform.gameObject;
                                        // When the raft takes the box, it leaves any previous
                                        // raft, tweens onto the new one and becomes a rider whose
                                        // target cell stays walkable.
                                        if (raftObj.GetComponent<raft>().rideBox(this))
                                        {
                                            Debug.Log("ok" + onRaft);
                                            if (onRaft)
                                            {
                                                this.raftObj.GetComponent<raft>().offBox();
                                            }
                                            this.raftObj = raftObj;

                                            ice = iceBox; 
                                            onRaft = true;
                                            rideDone = false;
                                            LeanTween.moveLocal(gameObject, this.raftObj.transform.localPosition, 0.1f).setOnComplete(rideDonefunc);
                                            this.x = x;
                                            this.y = y;
                                            // Same switch order as a normal move: press at the new
                                            // cell, re-run events, release the old cell, re-run
                                            // events again.
                                            GC.newdungeon.map.walkable[lastxy] = true;
                                            checkSW = true;
                                            int nxy = x + y * GC.newdungeon.map.xsize;
                                            checkSwitch(nxy);
                                            GC.checkActiveEventsAfter();
                                            checkAfterSwitch(lastx + lasty * GC.newdungeon.map.xsize);
                                            GC.checkActiveEvents();
                                            return true;
                                        }
                                        else
                                        {
                                            // A raft that refused because it already carries a box
                                            // or is on a shooter blocks the move; otherwise the
                                            // box may still continue onto the pit.
                                            if (raftObj.GetComponent<raft>().rideBoxOn || raftObj.GetComponent<raft>().onShooter)
                                            {
                                                tempCanpush = false;
                                                 checkSW = false;
                                                 nowMove = false;
                                            }
                                        }
                                        raftObj = null;
                                        break;
                                }
                            }
                            else
                            {
                                onRaft = false;
                            }
                        }
                        else
                        {
                            onRaft = false;
                        }
                        // Ordinary move: the cell changes at once and a 0.12-second tween ends in
                        // moveEnd, which decides whether to keep sliding; onIce records whether
                        // the target is a map ice cell.
                        if (tempCanpush)
                        {

                            this.x = x;
                            this.y = y;
                            if (GC.newdungeon.map.ice[x + y * GC.newdungeon.map.xsize])
                            {
                                onIce = true;
                                LeanTween.moveLocal(gameObject, new Vector3(this.x * 1.6f, 0, -1f * this.y * 1.6f), 0.12f).setOnComplete(moveEnd);
                            }
                            else
                            {
                                onIce = false;
                                LeanTween.moveLocal(gameObject, new Vector3(this.x * 1.6f, 0, -1f * this.y * 1.6f), 0.12f).setOnComplete(moveEnd);
                            }
                            // A box that leaves a raft by a normal move is removed from it.
                            if (!raftMove)
                            {
                                if (raftObj != null)
                                {
                                    onRaft = false;
                                    raftObj.GetComponent<raft>().offBox();
                                    raftObj = null;
                                }
                            }
                            // The target is blocked and the old cell freed; a rider leaves the
                            // target open.
                            if (!onRaft)
                            {
                                GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = false;
                            }
                            GC.newdungeon.map.walkable[lastxy] = true;
                            checkSW = true;
                            int nxy = x + y * GC.newdungeon.map.xsize;
                            // A switch at the target is pressed before the one left is released,
                            // so events see the new state first.
                            checkSwitch(nxy);
                            GC.checkActiveEventsAfter();
                            checkAfterSwitch(lastx + lasty * GC.newdungeon.map.xsize);
                            GC.checkActiveEvents();
                        }
                    }
                    else
                    {
                        // Target not walkable: the slide ends, and the box sinks if its current
                        // cell is a pit.
                        onIce = false;
                        autoMove = false;
                        ice = iceBox;
                        pushNow = false;
                        checkPitfall();
                        return false;
                    }
                }
                else//エラー防止用
                {
                    checkPitfall();
                    onIce = false;
                }
                if (checkSW == false)
                {
                    autoMove = false;
                    ice = iceBox;
                    pushNow = false;
                }
                return checkSW;
            }
        }
        autoMove = false;
        ice = iceBox;
        pushNow = false;
        autoMove = false;
        return false;
    }
    /// <summary>
    /// Starts sinking if the current cell is a pit and the box is not riding.
    /// </summary>
    void checkPitfall()
    {
        if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
        {
            //落ちる
            if (!onRaft)
            {
                deckGo();
            }
        }
    }
    /// <summary>
    /// Completion of the ride-on tween: Update now follows the raft, end-of-move events run, and a
    /// dismount requested during the tween is carried out.
    /// </summary>
    public void rideDonefunc()
    {
        rideDone = true;
        moveEndFunc(true, false);
        if (RetryDownFromRaft)
        {
            RetryDownFromRaft = false;
            onRaft = false;
            raftObj = null;
            x = (int)((transform.position.x + 0.81f) / 1.6f);
            y = (int)((transform.position.z - 0.81f) / 1.6f * -1);
            deckGo();
        }
    }
    /// <summary>
    /// Completion of a settle tween; tile events are not applied.
    /// </summary>
    public void moveEndNocheck()
    {
        moveEndFunc(false, false);
    }
    /// <summary>
    /// Completion of a normal move tween; tile events are applied.
    /// </summary>
    public void moveEnd()
    {
        moveEndFunc(true, false);
    }
    /// <summary>
    /// Finishes a move: applies the current cell's event when check is true, sinks the box if it
    /// stands on a pit, otherwise confirms its cell from the world position and, if the box slides
    /// or an event asks for it, starts the next step with moveCheck. fiestTime is true only from
    /// startBox.
    /// </summary>
    void moveEndFunc(bool check, bool fiestTime)
    {
        nowMove = false;
        autoMove = false;
        bool nextAutoActive = false;
        if (GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize] != 0 & check)
        {
            int action = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize] - 1].getEventNum().action;
            switch (action)
            {

                // Action 132 forces a move in the direction stored in rotateEv, numbered like
                // dirCode: 0 gives 180, 1 gives 270, 2 gives 0 and 3 gives 90.
                case (132):
                    nextAutoActive = true;
                    ice = iceBox;
                    action = GC.newdungeon.map.rotateEv[x + y * GC.newdungeon.map.xsize];
                    switch (action)
                    {
                        case (0):
                            lastdir = 180;
                            break;
                        case (1):
                            lastdir = 270;
                            break;
                        case (3):
                            lastdir = 90;
                            break;
                        case (2):
                            lastdir = 0;
                            break;
                    }
                    break;
                // Action 133 reverses the move except at level start; lastdir 90 becomes 270 and 0
                // becomes 180.
                case (133):
                    if (!fiestTime)
                    {
                        lastdir = lastdir + 180 >= 360 ? lastdir - 180 : lastdir + 180;
                        nextAutoActive = true;
                        ice = iceBox;
                    }
                    break;
                // Action 131 holds an ordinary box for the next six moveCheck calls unless a hold
                // is already running; a chest or bomb just stops sliding.
                case (131):
                    if (!treasureBox && !bom)
                    {
                        if (stopCount <= 0)
                        {
                            stopCount = 6;
                        }
                    }
                    else
                    {
                        if (ice)
                        {
                            ice = iceBox;
                        }
                    }
                    break;
            }
        }
        // On a pit a standing box sinks and nothing else runs; a riding box stops here too.
        if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
        {
            if (!onRaft)
            {
                if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                {
                    //落ちる
                    deckGo();
                }
                return;
            }
        }
        else
        {
            // The cell is re-derived from the world position and, if it changed, the old one is
            // freed.
            int oldx = x;
            int oldy = y;
            x = (int)((transform.position.x + 0.81f) / 1.6f);
            y = (int)((transform.position.z - 0.81f) / 1.6f * -1);
            if (x != oldx || y != oldy)
            {
                GC.newdungeon.map.walkable[oldx + oldy * GC.newdungeon.map.xsize] = true;
            }
            int nxy = lastx + lasty * GC.newdungeon.map.xsize;
            // At level start only an action-132 event starts movement; later the box continues
            // while on ice, sliding, or pushed by an event.
            if (fiestTime)
            {
                if (nextAutoActive)
                {
                    autoMove = true;
                    checkAfterSwitch(nxy);
                    moveCheck(x, y, lastdir);
                }
            }
            else
            {
                if (onIce || ice || nextAutoActive)
                {
                    autoMove = true;
                    moveCheck(x, y, lastdir);
                }

            }
            GC.checkActiveEventsAfter();
        }
    }

    /// <summary>
    /// Releases the switch of cell nxy after the box leaves: for event actions 9, 10 and 34 the
    /// controller re-evaluates that event.
    /// </summary>
    private void checkAfterSwitch(int nxy)
    {
        if (GC.newdungeon.map.events[nxy] != 0)
        {
            var actData = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nxy] - 1].selectedAction;
            switch (actData)
            {
                case (9):
                case (10):
                case (34):
                    GC.checkAfterEvents(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nxy] - 1].getEventNum());
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Presses the switch at cell nxy: clears the on mark, then for an action-34 event lights it
    /// and triggers the event.
    /// </summary>
    public void checkSwitch(int nxy)
    {
        setOnMark(false);
        if (GC.newdungeon.map.events[nxy] != 0)
        {
            var actData = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nxy] - 1].selectedAction;
            switch (actData)
            {
                case (34)://スィッチ
                    setOnMark(true);
                    GC.actionEvent(GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nxy] - 1].getEventNum());
                    break;
            }
        }
    }
    /// <summary>
    /// Only ordinary boxes carry the on marker child, so chests, bombs and ice blocks are skipped.
    /// </summary>
    public void setOnMark(bool sw)
    {
        if (!treasureBox && !bom && !iceBox)
        {
            transform.Find("on").gameObject.SetActive(sw);
        }
    }

    /// <summary>
    /// Drops the box out of view over half a second, then destroys it.
    /// </summary>
    public void pitfallGo()
    {
        LeanTween.moveY(gameObject, -10f, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(DestroyMe);
    }
    /// <summary>
    /// Settles the box on its current cell after cancelling any rise from reUP. Over a pit it sinks
    /// to -1.4, becomes inactive, makes its cell walkable and fills the pit unless it is a bomb,
    /// and the lava check runs after 0.6 seconds.
    /// </summary>
    public void deckGo()
    {
        if (levelTweenID != null)
        {
            LeanTween.cancel(levelTweenID.id);
        }
        nowMove = false;
        ice = iceBox;
        if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
        {
            LeanTween.moveY(gameObject, -1.4f, 0.3f).setEase(LeanTweenType.easeInQuad).setOnComplete(deckDownEnd);
            GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = true;
            if (!bom)
            {
                GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize] = false;
            }
            active = false;
            nowFall = true;
            StartCoroutine(checklava());
        }
        else
        {
            // Without a pit the cell's pit flag is cleared, the cell made walkable and the box
            // stays active.
            GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize] = false;
            GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = true;
            active = true;
        }
    }
    /// <summary>
    /// Completion of the sink: a sunken ice block turns its cell into ice unless it was broken
    /// meanwhile, and another bomb sharing the cell whose itemBomball is not active is destroyed.
    /// </summary>
    void deckDownEnd()
    {
        if (!broked)
        {
            GC.newdungeon.map.ice[x + y * GC.newdungeon.map.xsize] = iceBox;
        }
        for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
        {
            if (GC.newdungeon.boxes[i].bom)
            {
                if (GC.newdungeon.boxes[i].x == x && GC.newdungeon.boxes[i].y == y)
                {
                    if (GC.newdungeon.boxes[i] != this)
                    {
                        if (!GC.newdungeon.boxes[i].gameObject.GetComponent<itemBomball>().active)
                        {//爆弾がまだなら
                            GC.newdungeon.boxes[i].DestroyMe();
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// After the sink, an ice block not riding in a cell whose water value is 3 melts: the ice is
    /// cleared, the block breaks with steam, and standing boxes on that cell re-check the reopened
    /// pit.
    /// </summary>
    IEnumerator checklava()
    {
        yield return new WaitForSeconds(0.6f);
        if (iceBox)
        {
            if (!onRaft)
            {
                if (GC.newdungeon.map.water[x + y * GC.newdungeon.map.xsize] == 3)
                {
                    GC.newdungeon.map.ice[x + y * GC.newdungeon.map.xsize] = false;
                    broke(x + y * GC.newdungeon.map.xsize, false, true);

                    for (int i = 0; i < GC.newdungeon.boxes.Count; i++)
                    {
                        if (!GC.newdungeon.boxes[i].nowFall)
                        {
                            if (GC.newdungeon.boxes[i].x == x && GC.newdungeon.boxes[i].y == y)
                            {
                                if (GC.newdungeon.boxes[i] != this)
                                {
                                    GC.newdungeon.boxes[i].checkPitfall();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Removes the box for good: the player re-checks its footing, then the box leaves the
    /// controller's list and both object and component are destroyed.
    /// </summary>
    public void DestroyMe()
    {
        GC.playerScript.pitaFallCheck();
        GC.newdungeon.boxes.Remove(gameObject.GetComponent<box>());
        Destroy(gameObject);
        Destroy(this);
    }
    /// <summary>
    /// Starts sinking and returns true only for an active box that is not moving or riding and
    /// stands on a pit.
    /// </summary>
    public bool pitaFallCheck()
    {
        //落ちてるか調べる
        if (!nowMove)
        {
            if (!onRaft)
            {
                if (active)
                {
                    if (GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize])
                    {
                        deckGo();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Raises a sunken box to floor height over 0.4 seconds; its cell is blocked at once and
    /// pushing waits for reupDone. A bomb also clears the pit flag.
    /// </summary>
    public void reUP()
    {
        if (!nowMove)
        {
            if (!onRaft)
            {
                canpush = false;
                levelTweenID = LeanTween.moveY(gameObject, 0, 0.4f).setOnComplete(reupDone);
                active = true;
                nowFall = false;
                GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = false;
                if (bom)
                {
                    GC.newdungeon.map.pitfall[x + y * GC.newdungeon.map.xsize] = false;
                }
            }
        }
    }

    /// <summary>
    /// Completion of the rise: clears any ice deckDownEnd set, forgets the tween and restores
    /// pushing.
    /// </summary>
    public void reupDone()
    {
        GC.newdungeon.map.ice[x + y * GC.newdungeon.map.xsize] = false;
        levelTweenID = null;
        GC.newdungeon.map.walkable[x + y * GC.newdungeon.map.xsize] = false;
        active = true;
        nowFall = false;
        canpush = true;
    }

    /// <summary>
    /// A monster touched by the box takes 100 damage and the box breaks; a boss takes damage only
    /// during a push, but the box breaks either way.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("monster"))
        {
            other.SendMessage("attackedFromPlayer", 100);
            broke(-1);
        }
        else
        if (other.gameObject.CompareTag("boss"))
        {
            if (pushNow)
            {
                other.SendMessage("attackedFromPlayer", 100);
            }
            broke(-1);
        }
    }
}
