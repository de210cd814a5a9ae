/*
 * Moves a fired shell in a straight line at 24 units per second along one of four yaw angles. It
 * removes the shell once it passes the map bounds, or bursts it into a bomb effect on the first
 * blocking hit. GM.shellCount is raised in initialize and lowered on each removal path, so it
 * tracks live shells against the shooter's GM.MAX_SHELL cap.
 */
using UnityEngine;

public class shell : MonoBehaviour
{
    private gameController GC; //ゲームコントローラのインスタンス
    private int direction;	    //矢を飛ばす方向
    private Vector3 moveDiff;   //移動量
    private bool hitted;
    string shell_name;

    // Use this for initialization
    void Start()
    {

        hitted = false;
    }
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="direction">Direction.</param>
	/// <param name="GC">GC.</param>
	public void initialize(int direction,gameController GC,string name){
        shell_name = name;
        GM.shellCount++;
		this.GC = GC;
		// Angles other than 0, 90, 180 and 270 leave moveDiff zero, so the shell stays still.
		transform.eulerAngles = new Vector3(0,direction,0);
		this.direction = direction;
		switch(direction){
		case 180:
			moveDiff = new Vector3 (0, 0, -24);
			break;
		case 270:
			moveDiff = new Vector3 (-24, 0, 0);
			break;
		case 90:
			moveDiff = new Vector3 (24, 0, 0);
			break;
		case 0:
			moveDiff = new Vector3 (0, 0, 24);
			break;
		}


	}

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so speed does not depend on
        // frame rate; this movement is not gated by GC.pause.
        transform.position = transform.position + moveDiff * Time.deltaTime;
    }
    // Update is called once per frame
    void Update()
    {
		switch(direction){
		case 180:	//上
			// Bounds allow three 1.6-unit cells past the map. Example: ysize 10 removes the shell
			// once z is below (10 + 3) * -1.6 = -20.8. The fixed 4.8 limits equal 3 * 1.6 on the
			// other edges.
			if ((GC.newdungeon.map.ysize + 3) * -1.6f > transform.position.z) {
				destroyShell ();
			}
			break;
		case 270:	//左
			if (-4.8f > transform.position.x) {
				destroyShell ();
			}
			break;
		case 90:	//右
                if ((GC.newdungeon.map.xsize + 3) * 1.6f < transform.position.x) {
				destroyShell ();
			}
			break;
		case 0:	//下
                if (4.8f < transform.position.z) {
				destroyShell ();
			}
			break;
		}
    }

	/// <summary>
	/// 障害物に当たったらやられる
	/// </summary>
	/// <param name="other">Other.</param>
    void OnTriggerEnter(Collider other)
    {
        // Skips the collider carrying the name the shooter passed in, which is the shooter's own
        // name, so a shell is not stopped by its own launcher.
        if (other.name == shell_name)
        {
            return;
        }
        switch (other.tag)
        {
            case "monster":
            case "Player":
            case "switch":
            case "icebox":
            case "box":
            case "burnable":
            case "candle":
            case "shell":
            case "hitObject":
            case "BurnBroke":
            case "snowBall":
            case "shooter":
            case "mapchips":
            case "brokable":
            case "event":
            case "door0":
            case "door":
            case "keydoor":
            case "hardWall":
                endShell();
                break;
        }
    }

    void endShell()
    {
        // hitted makes the count drop and the burst happen once even if several triggers fire in
        // the same step.
        if (!hitted)
        {

            GM.shellCount--;
            hitted = true;
            if (GM.bombCount < GM.MAX_BOMB)
            {
                // Spawns the burst 0.432 units back along the path (24 * 0.018). When GM.bombCount
                // is at GM.MAX_BOMB the shell vanishes with no burst or shake.
                GameObject obj = Instantiate((GameObject)Resources.Load("effects/bom"), transform.position - moveDiff * 0.018f, Quaternion.identity);
                obj.GetComponent<itemBomCollision>().initializeShell(direction);
                GC.shakeCamera(new Vector3(0.3f, 0.3f, 0.3f), transform.position);
            }
            Destroy(gameObject);
        }
    }

    void destroyShell()
    {
        GM.shellCount--;
        Destroy(gameObject);
    }

}
