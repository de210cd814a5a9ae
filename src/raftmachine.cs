/*
 * Spawns rafts on one grid cell at randomised intervals while switched on. initialize stores the
 * settings, rolls the first speed and interval, and spawns at once unless sw is set. Update counts
 * unpaused time and, once it passes the interval, spawns a raft and rolls new values.
 */
using UnityEngine;

public class raftMachine : MonoBehaviour
{
    gameController GC;

    int x;
    int y;
    float intervalA;
    float intervalB;
    int num3dObj;
    int speedA;
    int speedB;
    int speed;
    float interval;
    int rotate;
    float timer;

    public bool active;
    // Start is called before the first frame update
    void Start()
    {
        GameObject gameController = GameObject.Find("gameController");
        GC = gameController.GetComponent<gameController>();

    }

    public void initialize(int x,int y,int intervalA,int speedA,int num3d,int intervalB,int speedB,int rotate,bool sw) {
        this.x = x;
        this.y = y;
        this.rotate = rotate;
        this.speedA = speedA;
        this.speedB = speedB;
        this.intervalA = intervalA;
        this.intervalB = intervalB;
        nextset();
        num3dObj = num3d;
        timer = 0;

        gameObject.transform.localPosition = new Vector3(x * 1.6f, 0.0f, y * -1.6f);

        if (!sw) {
            active = true;
            makeRaft();
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (active) {
            if (!GC.pause) { timer += Time.deltaTime; }
            if (timer > interval) {
                makeRaft();
                nextset();
                timer = 0;
            }
        }
    }

    /// <summary>
    /// Speed ranges from speedA to speedB-1, because Random.Range on ints excludes its maximum,
    /// while the interval range includes intervalB. Intervals are tenths of a second: intervalA 15
    /// gives 1.5 s.
    /// </summary>
    public void nextset() {
        if (speedB != 0) {
            speed = Random.Range(speedA,speedB);
        } else {
            speed = speedA;
        }

        if (intervalB != 0) {
            interval = (float)Random.Range(intervalA,(intervalB+1))/10.0f;
        } else {
            interval = (float)intervalA / 10.0f;
        }
    }

    /// <summary>
    /// Loads the prefab numbered by num3dObj and starts each raft rising from below with no item.
    /// </summary>
    public void makeRaft() {
        Object raft_prefab = Resources.Load("event/raft"+num3dObj.ToString());
        GameObject raft = (GameObject)Instantiate(raft_prefab,new Vector3(x * 1.6f, 0.0f, y * 1.6f * -1),Quaternion.Euler(0.0f,rotate*90.0f,0.0f));
        raft raftScript = raft.GetComponent<raft>();
        raftScript.initialize(x,y,speed, 0, rotate, true, 0);
    }

    public void setON() {
        active = true;
        // Spawns immediately only when no time has built up since the last spawn.
        if (timer == 0) {
            makeRaft();
        }

    }

    public void setOFF() {
        active = false;
    }

}
