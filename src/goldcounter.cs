/*
 * Calls changeView once at Start and every frame in Update, and sets its own object active at
 * Start.
 */
using UnityEngine;
using UnityEngine.UI; // uGUIを使用する際には必要
public class goldcounter : MonoBehaviour
{
    
    void Start() {
        changeView();
        this.gameObject.SetActive(true);
    }

    void Update()
    {
        changeView();
    }

    public void changeView(){

    }
}
