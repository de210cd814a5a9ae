/*
 * Ice wall cast by the player. Initialize grows its child named icewall to a random uniform scale,
 * and a coroutine started in Start removes the wall after three seconds. Monsters touching it take
 * the stored attack, and burnable objects get a blowout message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class icewall : MonoBehaviour
{
    private int attackPoint;
    private int bomID;
    void Start()
    {
        StartCoroutine(colapps());
    }

    public void initialize(int attackPoint)
    {
        this.attackPoint = attackPoint;
        // Random.Range with floats includes both ends, so the scale lies from 3 to 5.5.
        float scaleRN = Random.Range(3f, 5.5f);
        LeanTween.scale(this.transform.Find("icewall").gameObject, new Vector3(scaleRN, scaleRN, scaleRN), Random.Range(0.1f, 0.2f)).setEase(LeanTweenType.linear);
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("hit");
        if(bomID == 0)
        {
            bomID = Random.Range(1, 99999);
        }

        if (other.gameObject.CompareTag("monster"))
        {
            other.SendMessage("attackedFromPlayer", attackPoint);
        }
        else if (other.gameObject.CompareTag("burnable"))
        {
            other.SendMessage("blowout");
        }

    }

    IEnumerator colapps()
    {

        yield return new WaitForSeconds(3);

        // Spawns the collapse effect at the wall's position with a -90 degree x rotation and
        // removes it two seconds later.
        GameObject collapse = Instantiate(Resources.Load("effects/iceboxCollapse"),
                            transform.position + new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        collapse.transform.eulerAngles = new Vector3(-90, 0, 0);
        Destroy(collapse, 2f);
        Destroy(gameObject);
        Destroy(this);
    }
}
