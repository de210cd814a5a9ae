/*
 * Hides itself at Start. Once hideStart is true, Update adds unscaled frame time to tm, so it
 * keeps counting even when Time.timeScale is 0, and after tm passes one second it clears the flag
 * and deactivates the object.
 */
using UnityEngine;

public class saving : MonoBehaviour {
    public bool hideStart;
    public float tm;
    void Start()
    {
        this.gameObject.SetActive(false);
        hideStart = false;
    }
	
    void Update()
    {
        if(hideStart){
            tm += Time.unscaledDeltaTime;
            if(tm > 1){
                hideEnd();
            }
        }
    }
//セーブ中の表示
    public void show(){
        show(0);

    }
    public void show(int sw){


    }
    public void hide(){
    
        
    }
    void hideEnd(){
        hideStart = false;
        this.gameObject.SetActive(false);
    }
}
