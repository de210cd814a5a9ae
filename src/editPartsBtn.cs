/*
 * Part-selection button that keeps an id and, when clicked, sends it by SendMessage to the scene
 * object named editMap or to a serialized editor controller, which switches the current part.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;


public class editPartsBtn : MonoBehaviour
{
	public int myid;

	[SerializeField]
	GameObject editorcontroller;

    private void Start()
    {
       
    }

    public void setid_current(int id)
    {
        // Each call adds one more listener, so calling a setter twice makes a single click send
        // the id twice.
        gameObject.GetComponent<Button>().onClick.AddListener(() => { clickParts(); });
        myid = id;
        
    }

    public void clickParts()
    {
        // Find runs on every click; if no active object named editMap exists it returns null and
        // this call throws.
        GameObject.Find("editMap").SendMessage("clickchangeCurrentParts", myid);
    }

    public void clickPartsAvatar()
    {
        editorcontroller.SendMessage("clickchangeCurrentParts", myid);
    }
    
    public void setid_changeColor(int id)
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() => { clickParts(); });
        myid = id;
    }

    public void clickPartsColor()
    {
        GameObject.Find("editMap").SendMessage("colorChange", myid);
    }
}
