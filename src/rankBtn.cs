/*
 * Makes a ranking entry's button send its stored user id to the rankingPanel component five
 * parents up, through either the name handler or the fast handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class rankBtn : MonoBehaviour {
    public string myid;

    public void initialize(string userID)
    {
        // Each initialize call adds another listener, so repeated calls make one click fire
        // repeatedly.
        this.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
            clickName ();
        });
        myid = userID;
    }
    public void clickName(){
        // If no rankingPanel sits exactly five levels up, GetComponent returns null and this call
        // throws.
        transform.parent.parent.parent.parent.parent.gameObject.GetComponent<rankingPanel> ().clickName (myid);
    }

    public void initializeFast(string userID)
    {
        this.gameObject.GetComponent<Button> ().onClick.AddListener (() => {
            clickFast ();
        });
        myid = userID;
    }
    public void clickFast(){
        transform.parent.parent.parent.parent.parent.gameObject.GetComponent<rankingPanel> ().clickFast (myid);
    }
}
