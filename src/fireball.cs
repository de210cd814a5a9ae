/*
 * Moves a fire projectile in a straight line and reacts by tag to what it touches. The spawner
 * calls initialize to face it to the camera and pick one of four axis directions; FixedUpdate then
 * moves it, and Update removes it after 1.2 seconds. Trigger hits damage, burn or ignite the
 * target, and most of them also remove the projectile.
 */
using UnityEngine;

public class fireball : MonoBehaviour
{
    private GameObject parentObj;
    private Vector3 moveDir;
    private float timer;
    private int attackPoint;
    /// <summary>
    /// Name of the last candle or ice box hit, so a second contact with the same object in a row is
    /// ignored.
    /// </summary>
    private string lastname;
    // Start is called before the first frame update


    void Start()
    {
    }

    public void initialize(int dir,int attackPoint)
    {
        transform.rotation = Camera.main.transform.rotation;
        timer = 0;
        this.attackPoint = attackPoint;
        // Directions 0 to 3 map to -z, -x, +z and +x in local space. Any other value leaves
        // moveDir at zero, so the fireball stays still until it expires.
        switch (dir)
        {
            case 0:
                moveDir = new Vector3(0f, 0f, -9f);
                break;
            case 1:
                moveDir = new Vector3(-9f, 0f, 0f);
                break;
            case 2:
                moveDir = new Vector3(0f, 0f, 9f);
                break;
            case 3:

                moveDir = new Vector3(9f, 0f, 0f);
                break;
        }
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the speed is 9 units per
        // second; over the 1.2-second life that is about 10.8 units.
        transform.localPosition += moveDir * Time.deltaTime;
    }
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > 1.2f)
        {
            destroyMe();
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        string tag = other.tag;
        // Tags not listed here pass through untouched.
        switch (tag)
        {
            //hitしたらFire System objを破壊する
            case "brokable":
            case "mapchips":
            case "event":
            case "door":
            case "keydoor":
            case "hardWall":
                destroyMe();
                break;
            case "monster":
                // Monsters take one and a half times the stored attack, so 10 becomes 15.
                other.GetComponent<monsterController>().attackedFromFireball(attackPoint * 1.5f);
                destroyMe();
                break;
            case "candle":
                if (lastname!=other.name)
                {
                    lastname = other.name;
                    other.GetComponent<candle>().burn();
                }
                break;
            case "snowBall":
                other.GetComponent<ball>().burn();
                destroyMe();
                break;
            case "box":
                // A box named bomball is lit and the fireball flies on; any other box stops it.
                if(other.gameObject.name == "bomball")
                {
                    other.GetComponent<itemBomball>().ignition();
                }
                else
                {
                    destroyMe();
                }
                break;
            case "burnable":
                other.GetComponent<burnable>().burn();
                destroyMe();
                break;
            case "burn":
                other.GetComponent<burnable>().burn();
                destroyMe();
                break;
            case "BurnBroke":
                other.GetComponent<burnable>().burn();
                destroyMe();
                break;
            case "icebox":
                if (lastname != other.name)
                {
                    lastname = other.name;
                    other.GetComponent<box>().burn();
                    destroyMe();
                }
                break;
            case "bomitem":
                // Lights the item without removing the fireball.
                other.GetComponent<itemBomStart>().fireballignition();
                break;
            case "switch":
                //とびら開け魔法
                if (other.GetComponent<arrowTarget>().hitFire())
                {
                    destroyMe();
                }
                break;

        }
    }

    private void destroyMe()
    {
        Destroy(gameObject);
        Destroy(this);
    }
}
