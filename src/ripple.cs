/*
 * Wave that slides along one of four axis directions and hits the player for a fixed 10 damage,
 * disappearing on that hit or after 1.8 seconds.
 */
using UnityEngine;

public class ripple : MonoBehaviour
{
    private Vector3 moveDir;
    private float timer;
    void Start()
    {
        
    }

    public void initialize(int dir,float speed)
    {
        switch (dir)
        {
            case 0:
                moveDir = new Vector3(0f, 0f, speed*-1);
                break;
            case 1:
                moveDir = new Vector3(speed*-1, 0f, 0f);
                break;
            case 2:
                moveDir = new Vector3(0f, 0f, speed);
                break;
            case 3:

                moveDir = new Vector3(speed, 0f, 0f);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

        timer += Time.deltaTime;
        if (timer > 1.8f)
        {
            destroyMe();
        }
        // The step is added once per frame without Time.deltaTime, so speed is a distance per
        // frame, and the distance covered in 1.8 seconds rises with frame rate.
        transform.localPosition += moveDir;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player")) //Player Triggered
        {
            other.SendMessage("attackedFromMonster", 10);
            destroyMe();
        }

    }

    private void destroyMe()
    {
        Destroy(gameObject);
        Destroy(this);
    }
}
