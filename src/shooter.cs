/*
 * Fires arrows or shells from an event tile on a timer. initialize reads the event options:
 * option[0] non-zero starts it inactive, option[4] sets the interval, and zero means fire once. It
 * also maps the tile's rotation to a firing angle. Update accumulates unpaused time and calls
 * shoot when the interval is passed. shoot picks arrow or shell by option[5] and respects the
 * global projectile caps. setON and setOFF let other events start and stop it.
 */
using UnityEngine;
using System.Collections;

public class shooter : MonoBehaviour {
    gameController GC;
    eventAction ea;
    float timer;
    float interval;
    bool active;
    public int dir;//矢を発射する方向
	public bool onRaft;
	Transform tgdir;	//矢を撃つ方向を決定するためのオブジェクト
	// Use this for initialization
	void start () {
	}

	public void initialize(eventAction ea){
		onRaft = false;
		this.ea = ea;
        GameObject gameobject = GameObject.Find("gameController");
		GC = gameobject.GetComponent<gameController>();

		tgdir = transform.Find("tg").transform;

        // Example: option[4] of 30 gives a 3-second interval.
        interval = ea.option[4] / 10;

        if (ea.option[0] != 0)
        {
            active = false;
        }
        else
        {
            active = true;
            timer = 0;
        }
        // Rotations 0 to 3 map to 180, 270, 0 and 90; any other value leaves dir unchanged.
        switch (GC.newdungeon.map.rotateEv[ea.xy])
        {
            case 0:
                dir = 180;
                break;
            case 1:
                dir = 270;
                break;
            case 2:
                dir = 0;
                break;
            case 3:
                dir = 90;
                break;
        }
       
	}
	
	// Update is called once per frame
	void Update () {

		if (active && !GC.pause) {
            if (!GC.pause)
            {
                timer += Time.deltaTime;
            }
			
            // The timer restarts even when a cap stops the projectile from spawning.
            if(timer > interval){
                timer = 0;
                shoot();
			}
		}
	}

	/// <summary>
	/// Returns the rounded angle in degrees of the "tg" child around this object in the XZ plane.
	/// Examples: tg at +x gives 0, tg at +z gives 90.
	/// </summary>
	public int getAngle(){
		float x = tgdir.position.x - transform.position.x;
		float y = tgdir.position.z - transform.position.z;
		float rad = Mathf.Atan2 (y, x);
		return Mathf.RoundToInt(rad * Mathf.Rad2Deg);
	}

    public void shoot()
    {
		if (onRaft) {
			int angle = getAngle ();
			// The result points the shot toward tg: 90 (tg at +z) gives dir 0, which moves along
			// +z. A diagonal angle returns without firing, and a one-shot shooter then stays
			// active.
			switch (angle) {	//物を置く方向によってmapデータ上では矢を撃つ方向が変わるので、angele情報を使って正しく矢を撃つ
			case -90:
				dir = 180;
				break;
			case 0:
				dir = 90;
				break;
			case 90:
				dir = 0;
				break;
			case -180:
			case 180:
				dir = 270;
				break;
			default:
				return;
			}
		}


        if (ea.option[5] == 0)
        {
            if (GM.arrowCount < GM.MAX_ARROW)
            {
                GameObject obj;
                obj = Instantiate(GC.itemArrow, transform.position, Quaternion.identity);
                obj.GetComponent<itemArrow>().initialize(dir, GC);
                obj.GetComponent<itemArrow>().setDamege();

                // The sound plays only within GM.SOUNDDISTANCE of the player.
                if (Vector3.Distance(GC.player.transform.position, transform.position) <= GM.SOUNDDISTANCE)
                {
                    GC.playSE(9);
                }
            }
        }
        else
        {
            if (GM.shellCount < GM.MAX_SHELL)
            {
                GC.shakeCamera(new Vector3(0.2f, 0.2f, 0.2f), transform.position);
                // Shells start at tg rather than at the shooter and carry this object's name, so
                // they ignore this shooter's collider.
                Instantiate(GC.itemShell, transform.Find("tg").transform.position, Quaternion.identity).GetComponent<shell>().initialize(dir, GC,gameObject.name);
            }
        }
        


        if (ea.option[4] == 0)
        {   //一回きり発射
            active = false;
        }

    }

    public void setON()
    {
        if (!active)
        {
            // Setting the timer past the interval makes the next unpaused Update fire at once.
            timer = interval + 1;
            active = true;
        }
    }
    public void setOFF()
    {
        active = false;
    }


    IEnumerator timerEvent(float time)
    {
        yield return new WaitForSeconds(time);
    }
}
