/*
 * Keeps a world-space label a fixed height above a GameObject and turns it each frame to match the
 * main camera's rotation. The initializers differ in where the height comes from and in whether
 * the label destroys itself after 0.8 s. initializeDungeon stops the label from following
 * anything, so it keeps the rotation set in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class worldspaceUI : MonoBehaviour
{
    private float Height = 2.4f;
    GameObject parentObj;
    float timer;
    bool timeDelete;
    bool move;

    void Start()
    {
        transform.rotation = Camera.main.transform.rotation;
        timer = 0.0f;
    }

    public void initializeObj(GameObject obj)
    {
        timer = 0.0f;
        timeDelete = false;
        move = true;
        parentObj = obj;
        Height = 2.1f;
        transform.position = parentObj.transform.position + new Vector3(0.0f, Height, 0.0f);
    }

    public void initialize(GameObject obj)
    {
        timer = 0.0f;
        timeDelete = true;
        move = true;
        parentObj = obj;
        // Sits 0.1 above the monster's own Height: with Height 1.5 the label is placed 1.6 above
        // the pivot.
        Height = obj.GetComponent<monsterController>().Height + 0.1f;
        transform.position = parentObj.transform.position + new Vector3(0.0f, Height, 0.0f);
    }

    public void initializePlayer(GameObject obj)
    {
        timer = 0.0f;
        move = true;
        timeDelete = true;
        parentObj = obj;
        Height = 2.4f;
        transform.position = parentObj.transform.position + new Vector3(0.0f, Height, 0.0f);
    }

    public void initializeNPC(GameObject obj)
    {
        timeDelete = false;
        parentObj = obj;
        move = true;
        Height = obj.GetComponent<monsterController>().Height + 0.1f;
        transform.position = parentObj.transform.position + new Vector3(0.0f, Height, 0.0f);
    }

    /// <summary>
    /// parentObj is not needed here, because move stays false and Update never reads it.
    /// </summary>
    public void initializeDungeon()
    {
        timeDelete = false;
        Height = 2.4f;
        move = false;
    }

    void Update()
    {
        if(move)
        {
            transform.rotation = Camera.main.transform.rotation;
            transform.position = parentObj.transform.position + new Vector3(0.0f, Height, 0.0f);
        }

        if(timeDelete)
        {
            timer += Time.deltaTime;
            // Counted in scaled time, so the countdown stops while Time.timeScale is 0.
            if (timer > 0.8)
            {
                this.DestroyMe();
            }
        }
    }

    public void DestroyMe()
    {
        // Destroys both the GameObject and this component.
        Destroy(this.gameObject);
        Destroy(this);
    }
}
