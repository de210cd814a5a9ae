/*
 * Rolls a stone at 12 units per second in one of four directions and ends it on collision or past
 * the map bounds. initialize sets the direction and defaults to a player-owned stone with damage
 * 50. The set methods then change ownership and damage, and ownership decides whether the player
 * is hurt. endStone plays a sound and leaves a collapse effect; destroyBall removes the stone
 * silently.
 */
using UnityEngine;

public class stoneBallEvent : MonoBehaviour
{
    public int direction;   //岩が転がる方向
    public int damage;      //岩のダメージ
    public bool active;     //有効かどうか

    public Vector3 moveDiff;   //移動量

    public gameController GC; //ゲームコントローラのインスタンス

    /// <summary>
    /// While true, the stone passes through the player without hurting it.
    /// </summary>
    public bool isPlayers;

    /// <summary>
    /// A monster-owned stone ignores triggers for its first 0.02 s of unpaused movement.
    /// </summary>
    public bool isMonsters;

    /// <summary>
    /// Counts only unpaused, active time, since Update is the only place that advances it.
    /// </summary>
    float startTime;
	// Use this for initialization
	void Start () {
	}


    public void initialize(int direction)
    {
        isPlayers = true;
        isMonsters = false;
        active = true;
        damage = 50;
        startTime = 0;

        GameObject gameobject = GameObject.Find("gameController");
		GC = gameobject.GetComponent<gameController>();
      
        // Codes 1000 to 1003 mean 180, 270, 0 and 90 in that order, so 1002 rolls along +z and
        // 1003 along +x. Any other value leaves moveDiff at its previous value.
        switch (direction)
        {
            case 180:
            case 1000:
                moveDiff = new Vector3(0, 0, -12);
                direction = 180;
                break;
            case 270:
            case 1001:
                moveDiff = new Vector3(-12, 0, 0);
                direction = 270;
                break;
            case 90:
            case 1003:
                moveDiff = new Vector3(12, 0, 0);
                direction = 90;
                break;
            case 0:
            case 1002:
                moveDiff = new Vector3(0, 0, 12);
                direction = 0;
                break;
        }
        // The parameter shadows the field and was rewritten above, so the normalised angle is
        // stored here.
        this.direction = direction;
        transform.eulerAngles = new Vector3(0, this.direction , 0);
    }

	public void setPlayerAttackPoint(int damage)
	{
        this.damage = damage;
        isMonsters = false;
        isPlayers = true;
    }
	/// <summary>
	/// Clears isPlayers but leaves isMonsters as it was, so the early-trigger grace depends on
	/// earlier calls.
	/// </summary>
	public void setDamege(int damage)
	{
        this.damage = damage;
        isPlayers = false;
    }
	public void setFromMonster(int dir)
	{
        // initialize runs first because it resets damage to 50 and makes the stone player-owned;
        // both are overwritten after it.
        initialize(dir);
        damage = 100;
        isMonsters = true;
        isPlayers = false;
    }

    // Update is called once per frame
    void Update()
    {
		if(active && !GC.pause){
            startTime += Time.deltaTime;
            transform.position = transform.position + moveDiff * Time.deltaTime;
			switch(direction){
			case 180:	//上
                // Same bounds as a shell: three 1.6-unit cells past the map. Example: xsize 10
                // removes the stone once x exceeds 20.8.
                if ((GC.newdungeon.map.ysize +3) * -1.6f > transform.position.z) {
					destroyBall ();
				}
				break;
			case 270:	//左
                if ( -4.8f > transform.position.x) {
					destroyBall ();
				}
				break;
			case 90:	//右
                if ((GC.newdungeon.map.xsize+ 3) * 1.6f < transform.position.x)  {
					destroyBall ();
				}
				break;
			case 0:	//下
                if (4.8f < transform.position.z) {
					destroyBall ();
				}
				break;
			}
		      
        }
    }

	/// <summary>
	/// 障害物に当たったら消滅する
	/// </summary>
	/// <param name="other">Other.</param>
    void OnTriggerEnter(Collider other)
    {
        if (isMonsters && startTime < 0.02f)
        {
            return;
        }
        // Monsters stop the stone without taking damage here.
        if (other.gameObject.CompareTag("monster"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("Player"))
        {
            // A player-owned stone touching the player neither hurts nor stops.
            if (!isPlayers)
            {
                other.SendMessage("attackedFromMonster", damage);
                endStone();
            }
        }
        else if (other.gameObject.CompareTag("mapchips") || other.gameObject.CompareTag("brokable") || other.gameObject.CompareTag("event"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("switch"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("icebox"))
        {
            // The icebox is broken before the stone ends; tags not listed let the stone pass.
            other.SendMessage("broke", -1);
            endStone();
        }
        else if (other.gameObject.CompareTag("box"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("burnable"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("candle"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("shell"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("hitObject"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("door0"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("door"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("keydoor"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("BurnBroke"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("snowBall"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("shooter"))
        {
            endStone();
        }
        else if (other.gameObject.CompareTag("hardWall"))
        {
            endStone();
        }


    }

    void endStone()
    {
        GC.playSE(14);

        // The effect is turned -90 degrees about x and removed after 2 s, independent of the
        // stone's own destruction.
        GameObject efct = (GameObject)Instantiate(Resources.Load("effects/stoneCollapse0"), transform.position + new Vector3(0, 0, 0), Quaternion.identity);
        efct.transform.eulerAngles = new Vector3(-90, 0, 0);
        Destroy(efct, 2f);
        active = false;
        
        Destroy(gameObject);
    }
    void destroyBall()
    {
        active = false;
        Destroy(gameObject);
    }
}
