/*
 * Enemy version of the ice wall: it grows the same way and collapses after three seconds, but only
 * objects tagged Player react, receiving the stored attack through attackedFromMonster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class icewallEnemy : MonoBehaviour
{

    private int attackPoint;
    void Start()
    {
        StartCoroutine(colapps());
    }

    public void initialize(int attackPoint)
    {
        this.attackPoint = attackPoint;
        float scaleRN = Random.Range(3f, 5.5f);
        LeanTween.scale(this.transform.Find("icewall").gameObject, new Vector3(scaleRN, scaleRN, scaleRN), Random.Range(0.1f, 0.2f)).setEase(LeanTweenType.linear);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // SendMessage with default options logs an error if the Player object has no receiver
            // for attackedFromMonster.
            other.SendMessage("attackedFromMonster", attackPoint);
        }
    }
    IEnumerator colapps()
    {

        yield return new WaitForSeconds(3);

        GameObject collapse = Instantiate(Resources.Load("effects/iceboxCollapse"),
                            transform.position + new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        collapse.transform.eulerAngles = new Vector3(-90, 0, 0);
        Destroy(collapse, 2f);
        Destroy(gameObject);
        Destroy(this);
    }


}
