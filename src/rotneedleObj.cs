/*
 * Forwards a Player trigger contact to the rotneedle on the root object.
 */
using UnityEngine;

public class rotneedleObj : MonoBehaviour
{
    void OnTriggerEnter(Collider other) {
         if (other.gameObject.CompareTag("Player")) {
            transform.root.gameObject.GetComponent<rotneedle>().touchNeedle();
        }
    }
}
