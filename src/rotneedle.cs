/*
 * Spins a needle about its vertical axis at 50 degrees per second while unpaused and switched on.
 * touchNeedle deals 10 damage to the player.
 */
using UnityEngine;

public class rotneedle : MonoBehaviour
{
    gameController GC;
    public int numOfNeedle;
    int damege;
    float rotAngle;
    float lr;
    float speed;
    bool nowon;
    float timer;


    public void initialize(int lr) {
        GameObject gameController = GameObject.Find("gameController");
        GC = gameController.GetComponent<gameController>();
        damege = 10;

        // lr 0 starts at 0 degrees with the angle increasing. Any other value starts at 180
        // degrees and turns the other way.
        if (lr == 0) {
            rotAngle = 0.0f;
            this.lr = 1.0f;
        } else {
            rotAngle = 180.0f;
            this.lr = -1.0f;
        }

        speed = 50.0f;

        nowon = true;


    }

    // Update is called once per frame
    void Update()
    {
        if (nowon && !GC.pause) {
            rotAngle += lr * speed * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0.0f,rotAngle,0.0f);
        }
    }

    public void touchNeedle() {
        // Calls before initialize do nothing, because GC is still unset.
        if (GC != null) {
            GC.playerScript.attackedFromMonster(damege);
        }
    }

    public void startRot() {
        nowon = true;
    }

    public void stopRot() {
        nowon = false;
    }


}
