/*
 * Moves one floating platform along a single grid axis over pitfall cells, and turns at arrow
 * cells. It reverses at walls, non-pitfall cells, flying monsters and blocking colliders.
 * initialize places the raft and may spawn an item on it. Each FixedUpdate, while the game plays
 * and the raft is active, writes the position, casts rays ahead, then advances posX or posY and
 * runs the cell-change checks against the dungeon map held by the gameController. A box, monster
 * or shooter may ride along, tracked by rideBoxOn, rideMonster and onShooter. sink lowers the raft
 * and reup raises it again through a chain of tween callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class raft : MonoBehaviour
{
    /// <summary>
    /// Looked up in initialize, so every method that reaches the map, player or sounds needs
    /// initialize to have run first.
    /// </summary>
    gameController GC;

    /// <summary>
    /// Grid cell. During horizontal movement x is set to the cell just left, while lastX holds the
    /// cell most recently entered.
    /// </summary>
    public int x;
    public int y;
    /// <summary>
    /// World position at 1.6 units per cell. posY is the negated z, so grid y grows as posY falls:
    /// cell y=2 gives posY -3.2.
    /// </summary>
    public float posX;
    public float posY;
    /// <summary>
    /// initialize sets these to -2, so the first movement step always registers a cell change.
    /// </summary>
    public int lastX;
    public int lastY;
    /// <summary>
    /// Cell computed from the new position each step. A difference from lastX or lastY triggers the
    /// cell-change checks.
    /// </summary>
    public int nextX;
    public int nextY;
    /// <summary>
    /// Signed units per second along the moving axis. changeDir sets them and each reversal negates
    /// them.
    /// </summary>
    float speedX;
    float speedY;
    /// <summary>
    /// Heading 0 to 3: 0 moves toward larger grid y, 1 toward smaller x, 2 toward smaller y, 3
    /// toward larger x. (dir+2)%4 is the reverse heading.
    /// </summary>
    public int dir;
    /// <summary>
    /// True for headings 1 and 3, which move along x. It selects which axis FixedUpdate advances.
    /// </summary>
    bool yoko;
    /// <summary>
    /// FixedUpdate moves the raft only while this is set. It is off while rising in, sunk or
    /// falling.
    /// </summary>
    public bool active;

    /// <summary>
    /// Tenths of a unit per second, fixed at initialize.
    /// </summary>
    int mySpeed;
    /// <summary>
    /// Set after entering an arrow cell. The next cell change then turns the raft by that cell's
    /// rotateEv instead of advancing.
    /// </summary>
    bool changeNext;

    /// <summary>
    /// Holds a spawn code (1 to 7) only until setItem replaces it with the id rideon expects. 0
    /// means nothing is aboard.
    /// </summary>
    int objectid;

    public bool rideBoxOn;
    public bool onShooter;
    public GameObject onObject;

    //monster
    public bool rideMonster;

    //stable
    public int nowStable;
    /// <summary>
    /// Seconds since the last stability sample. stableX and stableY keep the position seen at that
    /// sample, and nowStable counts unchanged samples.
    /// </summary>
    public float stableCheckTime;
    public float stableXY;
    public float stableX;
    public float stableY;

    monsterController rideMonObj;

    /// <summary>
    /// checkUpdoor clears this when the cell has a blocking door. rideBox refuses boxes while it is
    /// false.
    /// </summary>
    public bool boxRideTiming;
    /// <summary>
    /// getDoorState sets this when the raft heads into a breakable door from the opposite side.
    /// checkNextFallrideItem consumes it.
    /// </summary>
    public bool nextFall;

    /// <summary>
    /// Admits only layer 29, so the raised third ray ignores colliders on every other layer.
    /// </summary>
    int playerNotMask;

    float p;
    int nxdir;
    float tempX;
    float tempY;
    int eventid;
    int actionid;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// speedA and speedB bound a random speed, and objectid is a spawn code for setItem. When sw is
    /// set, the raft rises from below and stays inactive until that tween ends.
    /// </summary>
    public void initialize(int x,int y,int speedA,int speedB,int dir,bool sw, int objectid) {

        rideMonster = false;
        nowSink = false;


        playerNotMask = 1 << 29;
        nextFall = false;
        GameObject gameController = GameObject.Find("gameController");
        GC = gameController.GetComponent<gameController>();

        this.dir = dir;
        speedY = 0; speedX = 0;
        rideBoxOn = false;

        onShooter = false;

        boxRideTiming = true;

        mySpeed = speedA;
        // Random.Range on ints excludes its maximum, so the +1 makes speedB reachable. speedB 0
        // keeps speedA exactly.
        if (speedB!=0) { mySpeed = Random.Range(speedA,speedB+1); }

        this.objectid = objectid;
        setItem();

        // mySpeed must already be set here, because changeDir derives the axis speed from it.
        changeDir(dir);

        lastX = -2;lastY = -2;
        this.x = x;this.y = y;
        posX = x * 1.6f;
        posY = y * 1.6f * -1;

        //stable check
        nowStable = 0;
        stableCheckTime = 0;
        stableX = posX; stableY = posY;

        // Starts 4 units below the surface and tweens up over 0.4 s. floatOK then sets active.
        if (sw) {
            gameObject.transform.localPosition = new Vector3(x * 1.6f, -4.0f, y * -1.6f);
            LeanTween.moveY(gameObject, 0 , 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(floatOK);
            active = false;
        } else {
            active = true;
        }
    }

    /// <summary>
    /// Removes whatever item object is aboard and clears the id, so rideon no longer offers a
    /// pickup.
    /// </summary>
    public void setBomIgnitioned() {
        Destroy(onObject);
        objectid = 0;
    }

    /// <summary>
    /// Spawns the prefab for a spawn code as a child centred on the raft, then swaps the code for
    /// the id that rideon maps to a pickup. For example, code 2 loads the bomb and becomes 37, and
    /// rideon then calls makeGetItem with item 2. Codes outside 1 to 7 spawn nothing and leave
    /// objectid unchanged.
    /// </summary>
    void setItem() {
        switch (objectid) {
            //ボム
            case 2:
                onObject = (GameObject)Instantiate(Resources.Load("event/itemBom"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                onObject.GetComponent<itemBomStart>().init(true,gameObject);
                objectid = 37;
                break;
            //矢印
            case 1:
                onObject = (GameObject)Instantiate(Resources.Load("event/itemArrow"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 38;
                break;
            //box
            case 4:
                onObject = (GameObject)Instantiate(Resources.Load("event/itembox"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 88;
                break;
            //magicwand
            case 3:
                onObject = (GameObject)Instantiate(Resources.Load("event/itemwand"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 39;
                break;
            //key
            case 5:
                onObject = (GameObject)Instantiate(Resources.Load("event/key"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 40;
                break;
            //heart0
            case 6:
                onObject = (GameObject)Instantiate(Resources.Load("event/heart0"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 146;
                break;
            //heart1
            case 7:
                onObject = (GameObject)Instantiate(Resources.Load("event/heart1"),new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,0.0f,0.0f));
                onObject.transform.SetParent(transform);
                onObject.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
                objectid = 147;
                break;

        }
    }

    /// <summary>
    /// Decides whether the player may step onto this raft while moving in dir. A monster aboard is
    /// attacked instead, and a shooter aboard blocks the step. Any item aboard is collected first
    /// if makeGetItem accepts it. A box aboard settles the move through its own moveCheck.
    /// </summary>
    public bool rideon(int dir) {

        if (rideMonster) {
            GC.playerScript.Attack(rideMonObj.MyArryaID,true);
            return false;
        }

        //アイテム状態変化
        if (onShooter) { return false; }

        if (objectid != 0) {
            switch (objectid) {
                case 37:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,2)) { getitem(); }break;
                // Same pickup as 37.
                case 1170:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,2)) { getitem(); }break;
                case 38:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,1)) { getitem(); }break;
                case 39:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,3)) { getitem(); }break;
                case 88:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,4)) { getitem(); }break;
                case 40:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,5)) { getitem(); }break;
                case 146:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,13)) { getitem(); }break;
                case 147:
                    if (GC.makeGetItem(new Vector3(0,0,0),1,14)) { getitem(); }break;
            }
        }

        if (rideBoxOn) {
            if (((box)(this.box)).iron) { return false; }
            // The raft's cell is rounded from its transform. localPosition (3.1, 0, -3.1) gives
            // (3.1+0.79)/1.6 = 2.43 and ((-3.1-0.79)/1.6)*-1 = 2.43, both truncated to cell 2.
            return ((box)(this.box)).moveCheck((int)((transform.localPosition.x + 0.79f)/1.6f),(int)(((transform.localPosition.z - 0.79f)/1.6f)*-1.0f),dir);
        } else {
            return true;
        }
    }

    /// <summary>
    /// Runs only after makeGetItem succeeds: adds 50 points, removes the item object, plays sound
    /// 26 and empties the raft.
    /// </summary>
    void getitem() {
        GC.addScore(50);
        Destroy(onObject);
        GC.playSE(26);
        objectid = 0;
    }

    public void setRideMon(monsterController mon) {
        rideMonObj = mon;
        rideMonster = true;
    }

    /// <summary>
    /// A non-zero monitem is treated as a spawn code, so the departing monster leaves that item on
    /// the raft.
    /// </summary>
    public void offMon(int monitem) {
        rideMonObj = null;
        rideMonster = false;

        if (monitem != 0) {
            objectid = monitem;
            setItem();
        }

    }

    /// <summary>
    /// Unlike offMon, this leaves no item behind.
    /// </summary>
    public void dropMon() {
        rideMonObj = null;
        rideMonster = false;
    }

    /// <summary>
    /// Accepts a box only when none is aboard, the last door check allowed boarding and no shooter
    /// rides.
    /// </summary>
    public bool rideBox(box box) {
        if (!rideBoxOn && boxRideTiming && !onShooter) {
            this.box = box;
            rideBoxOn = true;
            return true;
        } else {
            return false;
        }
    }

    box box;

    public void offBox() {
        rideBoxOn = false;
        box = null;
    }

    /// <summary>
    /// Replaces any item aboard with a new spawn code. The box flag is cleared directly, so the box
    /// field keeps its value.
    /// </summary>
    public void iceBoxItemSet(int item) {
        if (objectid != 0) {
            Destroy(onObject);
        }

        rideBoxOn = false;
        onObject = null;
        objectid = item;
        setItem();
    }

    /// <summary>
    /// Sets speed on the new axis and clears changeNext. A reversal (difference of 2) keeps the
    /// model's rotation. Any other change tweens the yaw to dir*90 degrees over 0.1 s and turns a
    /// riding player to match.
    /// </summary>
    public void changeDir(int dir) {

        int olddir = this.dir;

        this.dir = dir;
        speedY = 0; speedX = 0;

        switch (dir) {
            case 0:
                yoko = false;
                // mySpeed/10 units per second: mySpeed 16 gives 1.6, which is one cell per second.
                speedY = (mySpeed/10.0f)*-1;
                break;
            case 1:
                yoko = true;
                speedX = (mySpeed/10.0f)*-1;
                break;
            case 2:
                yoko = false;
                speedY = (mySpeed/10.0f);
                break;
            case 3:
                yoko = true;
                speedX = (mySpeed/10.0f);
                break;
        }

        changeNext = false;

        int diff = dir - olddir;

        if (diff != 2 && diff != -2) {
            LeanTween.rotate(gameObject, new Vector3(0,dir*90.0f,0),0.1f);

            if (playerOn()) {
                if (dir != olddir) {
                    // Differences of 1 and -3 are one step up in dir order, wrapping 3 to 0. So 3
                    // to 0 gives -3 and turns the player right, while 0 to 3 gives 3 and turns
                    // left.
                    if (diff == 1 || diff <= -3) {
                        GC.playerScript.rotateRight();
                    } else {
                        GC.playerScript.rotateLeft();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Tween callback that ends the rise started in initialize.
    /// </summary>
    void floatOK() {
        active = true;
    }

    /// <summary>
    /// Each step samples stability, writes the transform, casts rays for obstacles, then advances
    /// along the axis and handles any change of cell.
    /// </summary>
    void FixedUpdate()
    {

        if (!GC.pause && GC.nowPlaying) {
            if (active) {

                //stable
                stableCheckTime += Time.deltaTime;
                // Inside FixedUpdate, Time.deltaTime equals the fixed timestep, so a sample is
                // taken about every step.
                if (stableCheckTime > 0.01f) {
                    stableCheckTime= 0;
                    // Exact float equality, so any movement at all resets the count.
                    if (stableX == posX && stableY == posY) {
                        nowStable++;
                        if (nowStable > 2) {
                            // After more than two unchanged samples, a raft stopped off the grid
                            // sinks: posX 2.4 gives 2.4 % 1.6 = 0.8, which lies inside (0.3, 1.3).
                            // A raft stopped near a cell centre instead restarts the count at 1
                            // and keeps checking.
                            if ((posX % 1.6f > 0.3f && posX % 1.6f < 1.3f) ||
                                (posY * -1.0f % 1.6f > 0.7f && posY * -1.0f % 1.6f < 0.9f) ) {

                                sink();
                                //必要ない気がするけど
                                active = false;
                                return;

                            } else {
                                nowStable = 1;
                            }
                        }
                    } else {
                            nowStable = 0;
                    }

                    stableX = posX; stableY = posY;
                }

                // Written before moving, so the rays start from this position and the model shows
                // the position from before this step's advance.
                transform.localPosition = new Vector3(posX,0,posY);

                Vector3 hitrayDir,hitrayfrom,hitrayfrom2;

                // Two rays start from the front corners, slightly below centre, and point ahead
                // and a little down. nxdir is the reverse heading applied if a ray hits.
                switch (dir) {
                    case 0:
                        hitrayDir = new Vector3(0,-0.02f,-1);
                        nxdir = 2;
                        hitrayfrom = new Vector3(0.4f,-0.1f,0.4f);
                        hitrayfrom2 = new Vector3(-0.4f,-0.1f,0.4f);
                        break;
                    case 1:
                        hitrayDir = new Vector3(-1,-0.02f,0);
                        nxdir = 3;
                        hitrayfrom = new Vector3(0.4f,-0.1f,-0.4f);
                        hitrayfrom2 = new Vector3(0.4f,-0.1f,0.4f);
                        break;
                    case 2:
                        hitrayDir = new Vector3(0,-0.02f,1);
                        nxdir = 0;
                        hitrayfrom = new Vector3(0.4f,-0.1f,-0.4f);
                        hitrayfrom2 = new Vector3(-0.4f,-0.1f,-0.4f);
                        break;
                    case 3:
                        hitrayDir = new Vector3(1,-0.02f,0);
                        nxdir = 1;
                        hitrayfrom = new Vector3(-0.4f,-0.1f,-0.4f);
                        hitrayfrom2 = new Vector3(-0.4f,-0.1f,0.4f);
                        break;
                    default:
                        hitrayDir = new Vector3(0,-0.02f,0);
                        hitrayfrom = new Vector3(0,-0.02f,0);
                        hitrayfrom2 = new Vector3(0,-0.02f,0);
                        break;

                }

                RaycastHit hit = new RaycastHit();

                // The two low rays and then a raised ray reaching 1.95 units are tried in turn,
                // and only the first one that hits is examined. A hit reverses the raft unless its
                // tag is bomitem or effects, or it is the box riding this raft.
                if (Physics.Raycast(transform.position + hitrayfrom2,hitrayDir,out hit,0.85f) ) {
                    Debug.Log(hit.collider.tag);
                    if (hit.collider.tag != "" && hit.collider.tag != "bomitem" && hit.collider.tag != "effects") {

                        if (rideBoxOn && box != null && hit.collider.GetComponent<box>() == box) {
                            Debug.Log("<color=yellow>HIT</color>" + hit.collider.tag);
                        } else {
                            // Negating both speeds flips only the moving axis, since the other
                            // speed is zero. yoko stays valid because the reverse heading uses the
                            // same axis.
                            speedX *= -1;
                            speedY *= -1;
                            dir = nxdir;
                            changeNext = false;
                        }
                    }
                } else if (Physics.Raycast(transform.position + hitrayfrom,hitrayDir,out hit,0.85f)) {
                    if (hit.collider.tag != "" && hit.collider.tag != "bomitem" && hit.collider.tag != "effects") {
                        if (rideBoxOn && box != null && hit.collider.GetComponent<box>() == box) {
                            Debug.Log("<color=yellow>HIT</color>" + hit.collider.tag);
                        } else {
                            speedX *= -1;
                            speedY *= -1;
                            dir = nxdir;
                            changeNext = false;
                        }

                    }
                //player レイヤー除外
                } else if (Physics.Raycast(transform.position + hitrayfrom2 + new Vector3(0,0.8f,0),hitrayDir,out hit,1.95f,playerNotMask)) {
                    // The raised ray applies the same reversal rule as the two low rays.
                    if (hit.collider.tag != "" && hit.collider.tag != "bomitem" && hit.collider.tag != "effects") {
                        if (rideBoxOn && box != null && hit.collider.GetComponent<box>() == box) {

                        } else {
                            speedX *= -1;
                            speedY *= -1;
                            dir = nxdir;
                            changeNext = false;
                        }
                    }
                }

                //after
                if (yoko) {
                    // tempX keeps the old position so a blocked or turning step can be undone.
                    tempX = posX;
                    posX += speedX * Time.deltaTime;
                    switch (dir) {
                        case 1:
                            // Multiplying by 1000/1600 divides by the 1.6 cell size. Heading left
                            // floors and heading right ceils, so the next cell counts as soon as
                            // the raft leaves an exact cell position. For example, posX 3.19
                            // moving left gives floor(1.99) = 1, and posX 3.21 moving right gives
                            // ceil(2.006) = 3.
                            nextX = Mathf.FloorToInt(posX *1000.0f/1600.0f);
                            break;
                        case 3:
                            nextX = Mathf.CeilToInt(posX *1000.0f/1600.0f);
                            break;
                    }
                    if (lastX != nextX) {

                        //次のマスがフォールする乗り物床なら
                        if (!checkNextFallrideItem()) {
                            // A pending arrow turn: the raft is pulled back and changeDir applies
                            // the arrow cell's rotateEv. The next step then recomputes the cell
                            // for the new heading.
                            if (changeNext) {
                                checkUpdoor(lastX,y);
                                changeDir(GC.newdungeon.map.rotateEv[lastX + y * GC.newdungeon.map.xsize]);
                                posX = tempX;
                            } else if (!checkUpdoor(nextX,y) || nextX < 0 || nextX+1 > GC.newdungeon.map.xsize || !GC.newdungeon.map.pitfall[nextX + y * GC.newdungeon.map.xsize] || checkFlyingMon(nextX + y * GC.newdungeon.map.xsize)) {
                                // Reverses when checkUpdoor refuses the cell, or the cell is off
                                // the map, not a pitfall cell, or holds a flying monster. Setting
                                // nextX to lastX leaves the bookkeeping below with no change.
                                speedX *= -1;
                                dir = (dir +2)%4;
                                posX = tempX;
                                nextX = lastX;
                            } else if (GC.newdungeon.map.events[nextX + y*GC.newdungeon.map.xsize] != 0 && GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[nextX + y*GC.newdungeon.map.xsize] - 1].getEventNum().action == 138
                                        && checkArrowNext(nextX,y)) {

                                // Entering a cell whose event action is 138, with checkArrowNext
                                // allowing a turn, marks changeNext and returns before the usual
                                // bookkeeping.
                                checkUpdoor(lastX,y);
                                changeNext = true;
                                lastX = nextX;
                                x = lastX;

                                lastY = y;
                                return;
                            }

                        }

                        // x takes the cell being left and lastX the one just entered. After a
                        // reversal, both equal the cell the raft stayed in.
                        x = lastX; lastX = nextX;
                        lastY = y;
                    }
                } else {
                    // Same scheme on the y axis, with posY negated to get grid rows.
                    tempY = posY;
                    posY += speedY * Time.deltaTime;
                    switch (dir) {
                        case 0:
                            // Heading 0 (rows increasing) ceils and heading 2 floors, mirroring
                            // the x case.
                            nextY = Mathf.CeilToInt(posY*-1 *1000.0f/1600.0f);
                            break;
                        case 2:
                            nextY = Mathf.FloorToInt(posY*-1 *1000.0f/1600.0f);
                            break;
                    }
                    if (lastY != nextY) {

                        //次のマスがフォールする乗り物床なら
                        if (!checkNextFallrideItem()) {

                            if (changeNext) {
                                checkUpdoor(x,lastY);
                                changeDir(GC.newdungeon.map.rotateEv[x + lastY * GC.newdungeon.map.xsize]);
                                posY = tempY;
                            } else if ((!checkUpdoor(x,nextY) || nextY < 0 || nextY+1 > GC.newdungeon.map.ysize || !GC.newdungeon.map.pitfall[x + nextY * GC.newdungeon.map.xsize] ||
                            checkFlyingMon(x + nextY * GC.newdungeon.map.xsize) )) {
                                speedY *= -1;
                                dir = (dir +2)%4;
                                posY = tempY;
                                nextY = lastY;
                            } else if (GC.newdungeon.map.events[x + nextY*GC.newdungeon.map.xsize] != 0 && GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[x + nextY*GC.newdungeon.map.xsize] - 1].getEventNum().action == 138
                            && checkArrowNext(x,nextY)) {

                                checkUpdoor(x,lastY);
                                changeNext = true;
                                lastY = nextY;
                                y = lastY;
                                lastX = x;
                                return;
                            }

                        }

                        // Mirrors the x bookkeeping: y becomes the row being left.
                        y = lastY;
                        lastY = nextY;
                        lastX = x;
                    }
                }
            }
    }
    }

    //フォールする乗り物床
    bool checkNextFallrideItem() {
        // Consumes nextFall once, and the first rider found takes the consequence. A box is sent
        // down through downRaftGo, the player hits a barrier, a shooter reverses the raft, or a
        // monster dies. Returns true when a rider handled it, so the caller skips its own cell
        // checks. With no rider, the flag is simply cleared.
        if (nextFall) {
            nextFall = false;

            if (rideBoxOn) {
                ((box)(box)).downRaftGo();
                rideBoxOn = false;
                box = null;
                return true;
            }

            if (playerOn()) {
                GC.playerScript.hitBarrierOnraft();
                return true;
            }

            if (onShooter) {
                if (yoko) {
                    speedX *= -1;
                    dir = (dir +2)%4;
                    posX = tempX;
                    nextX = lastX;
                } else {
                    speedY *= -1;
                    dir = (dir +2)%4;
                    posY = tempY;
                    nextY = lastY;
                }
                return true;
            }

            if (rideMonster) {
                rideMonObj.pitafallDead();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// monsterXY of -1 marks a cell with no monster. Otherwise that monster's ImFlying decides the
    /// result.
    /// </summary>
    bool checkFlyingMon(int xy) {
       if (GC.newdungeon.map.monsterXY[xy] != -1 && GC.newdungeon.monster[GC.newdungeon.map.monsterXY[xy]].ImFlying) { return true; } else { return false; }
     }

    //扉チェック
    bool checkUpdoor(int x, int y) {

        // Re-enables box boarding on every call, and only a blocking door clears it again. Returns
        // false for an in-map cell that is not a pitfall cell, or for a blocking door while a
        // shooter rides. Every other case returns true, including cells off the map.
        boxRideTiming = true;

        if (x >= 0 && x < GC.newdungeon.map.xsize && y >= 0 && y < GC.newdungeon.map.ysize ) {
            if (GC.newdungeon.map.pitfall[x + (y) * GC.newdungeon.map.xsize]) {
                if (GC.newdungeon.map.events[x + y * GC.newdungeon.map.xsize] != 0 && isDoor(x + y * GC.newdungeon.map.xsize)) {

                    if (getDoorState(x + y * GC.newdungeon.map.xsize) ) {

                        boxRideTiming = false;

                        // A box aboard is sent down and detached, and the raft still passes. A
                        // shooter aboard makes the cell impassable.
                        if (rideBoxOn || playerOn() || onShooter ) {
                            if (rideBoxOn) {
                                ((box)(box)).downRaftGo();
                                rideBoxOn = false;
                                box = null;
                            //シューターにのってる場合は移動不能
                            } else if (onShooter){
                                return false;
                            }
                          }

                    } else {
                        return true;
                    }
                }
            } else {
                return false;
            }
        }

        return true;

    }

    //プレイヤーが同じぷっかりにのっているか
    public bool playerOn() {

        // True only when the player reports riding a raft and that raft is this object.
        if (GC.playerScript.onRaft && gameObject == GC.playerScript.raftObj) {
            return true;
        } else {
            return false;
        }

    }

    //その壁が扉の場合
    public bool isDoor(int xy) {
        // Reads events[xy]-1, so callers must first check that the event there is non-zero.
        // Actions 9, 10 and 147 count as doors.
        int action = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy]-1].getEventNum().action;
        if (action == 9 || action == 10 || action == 147) {
            return true;
        } else {
            return false;
        }
    }

    //扉の開閉状態取得　=false開いている =true閉じている
    public bool getDoorState(int xy) {

        // True means the door at xy stops the raft. For actions 9 and 10, it blocks when option[3]
        // is under 5, when action 9 is inactive or action 10 is active, or when rotateEv lies on
        // the other axis from the heading (dir & 1 gives the axis). Action 147 blocks only while
        // inactive and on the heading's axis. When the heading is opposite option[6], it instead
        // sets nextFall and lets the raft through.
        eventid = GC.newdungeon.map.events[xy];

        if (eventid != 0) {

            eventAction ev = GC.newdungeon.map.eventTableData[eventid-1].getEventNum();

            int action = ev.action;
            if (action == 9 || action == 10) {

                if (GC.newdungeon.map.eventTableData[eventid-1].getEventNum().option[3] < 5) {
                    return true;
                }

                bool state = GC.newdungeon.map.eventTableData[eventid-1].getEventNum().active;

                if ( (ev.action == 9 && state == false) || ( ev.action == 10 && state == true) ) {
                    return true;
                } else {

                    if ( (dir & 1) != (GC.newdungeon.map.rotateEv[xy] & 1) ) {

                        return true;
                    }

                }
            } else if (action == 147) {

                if (!ev.active) {

                    //壁の向きと当たり判定が合わなかったら
                    if ((ev.option[6]&1) != (dir&1) ) {
                        return false;
                    } else {
                        //ドア壊してふっとぶから
                        if ((dir + 2)%4 == ev.option[6]) {
                            nextFall = true;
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
    /// Allows a turn only when the arrow points away from the current heading and the cell one step
    /// in the arrow's direction is a pitfall cell inside the map. For example, rotateEv 3 at (4,2)
    /// checks (5,2).
    /// </summary>
    bool checkArrowNext(int x,int y) {
        bool on = false;

        if (dir == GC.newdungeon.map.rotateEv[x + y * GC.newdungeon.map.xsize]) { return false;}

        if (x >= 0 && y >= 0 && x <= GC.newdungeon.map.xsize-1 && y <= GC.newdungeon.map.ysize-1) {
            switch (GC.newdungeon.map.rotateEv[x + y * GC.newdungeon.map.xsize]) {
                case 0:
                if (y+1 < GC.newdungeon.map.ysize) {
                    on = GC.newdungeon.map.pitfall[x + (y+1) * GC.newdungeon.map.xsize];
                }
                break;
                case 1:
                if (x-1 >= 0) {
                 on = GC.newdungeon.map.pitfall[x-1 + (y) * GC.newdungeon.map.xsize];
                }
                break;
                case 2:
                        if (y-1 >= 0) {
                            on = GC.newdungeon.map.pitfall[x + (y-1) * GC.newdungeon.map.xsize];
                        }
                        break;
                case 3:
                        if (x+1 < GC.newdungeon.map.xsize) {
                            on = GC.newdungeon.map.pitfall[x+1 + (y) * GC.newdungeon.map.xsize];
                        }
                        break;
            }
        }


        return on;
    }

    /// <summary>
    /// Drops the raft 4 units with its collider removed and tells the player script at once. The
    /// tween's callback then runs the Destroy method below.
    /// </summary>
    void fall() {
        active =false;
        Destroy(GetComponent<BoxCollider>());
        LeanTween.moveY(gameObject,-4.0f,0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(Destroy);
        GC.playerScript.raftFall(gameObject);
    }

    public bool nowSink;

    /// <summary>
    /// Only an active raft sinks: it drops to -1.7 over 0.5 s with its collider disabled and kills
    /// any riding monster. Returns whether it sank; reup raises it again.
    /// </summary>
    public bool sink() {
        if (active) {
            nowSink = true;
            active = false;
            LeanTween.moveY(gameObject,-1.7f,0.5f).setEase(LeanTweenType.easeInQuad);
            GetComponent<BoxCollider>().enabled = false;

            if (rideMonster) {
                rideMonObj.pitafallDead();
            }

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Finds the sunken raft's cell with the same rounding as rideon. An unbroken ball (action 13)
    /// on that cell claims the raft through sinkedRaft, and the raft stays down. Otherwise any box
    /// on the cell is lifted with the raft.
    /// </summary>
    public void reup() {

        int cx = (int)((transform.localPosition.x + 0.79f)/1.6f);
        int cy = (int)(((transform.localPosition.z - 0.79f)/1.6f)*-1.0f);

        //ボールのチェック
        for (int i = 0; i < GC.newdungeon.activeEvents.Count; i++) {
            int action = GC.newdungeon.activeEvents[i].action;
            if (action == 13 && !GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().destroyed && GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().x == cx && GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().y == cy) {
                Debug.Log("atta");
                GC.newdungeon.activeEvents[i].eventObj.GetComponent<ball>().sinkedRaft = gameObject;
                return;
            }
        }

        //boxならcanmovetrueにしとかんと、その上にぷかぷかできなくなる
        boxi = -1;
        // boxi keeps the last matching box, or -1 if none. canpush stays off until reupbox
        // finishes.
        for (int i = 0;i < GC.newdungeon.boxes.Count;i++) {
            if (GC.newdungeon.boxes[i].x == cx && GC.newdungeon.boxes[i].y == cy) {
                boxi = i;
                GC.newdungeon.boxes[boxi].canpush = false;
                StartCoroutine(boxup());
            }
        }

        GetComponent<BoxCollider>().enabled = true;
        // Overshoots to 0.1 over 0.8 s. reup2 then settles to 0 over 0.15 s, and reup3 reactivates
        // the raft.
        LeanTween.moveY(gameObject,0.1f,0.8f).setEase(LeanTweenType.easeOutQuad).setOnComplete(reup2);
    }



    int boxi;
    IEnumerator boxup() {
        // Waits 0.2 s so the box rises after the raft starts. boxi is read only after the wait.
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveY(GC.newdungeon.boxes[boxi].gameObject,0.0f,0.6f).setEase(LeanTweenType.easeOutQuad);
    }



    void reup2() {
        LeanTween.moveY(gameObject,0.0f,0.15f).setOnComplete(reup3);
    }



    void reup3() {
        nowSink = false;
        active = true;
        if (boxi != -1) {
            reupbox();
        }
    }



    /// <summary>
    /// Puts the lifted box back aboard. It resets the box's fall state, marks the cell walkable and
    /// a pitfall cell again, and links box and raft both ways. rideBox may still refuse the box,
    /// but the box's onRaft and raftObj are set either way.
    /// </summary>
    void reupbox() {

        int cx = (int)((transform.localPosition.x + 0.79f)/1.6f);
        int cy = (int)(((transform.localPosition.z - 0.79f)/1.6f)*-1.0f);

        GC.newdungeon.boxes[boxi].active = true;
        GC.newdungeon.boxes[boxi].nowFall = false;
        GC.newdungeon.boxes[boxi].rideDone = true;

        GC.newdungeon.map.walkable[cx + cy * GC.newdungeon.map.xsize] = true;
        GC.newdungeon.map.pitfall[cx + cy * GC.newdungeon.map.xsize] = true;

        rideBox(GC.newdungeon.boxes[boxi]);
        GC.newdungeon.boxes[boxi].onRaft =true;
        GC.newdungeon.boxes[boxi].raftObj = gameObject;

        GC.newdungeon.boxes[boxi].canpush = true;
    }


    /// <summary>
    /// Tween callback for fall. This parameterless overload destroys the whole raft object.
    /// </summary>
    void Destroy() {
        GameObject.Destroy(gameObject);
        GC = null;
    }
}
