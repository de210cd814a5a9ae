/*
 * Poison status display. showPoison activates it with a duration. While the game is neither paused
 * nor has monsters stopped, Update counts the time down, deals 5 to 10 damage to the player every
 * 3 seconds, and shrinks the bar from width 400 in proportion to the time left. endPoison, reached
 * by timeout or curePoison, hides the display and restores the player's color. Init must run
 * first, since it finds the player, the bar and the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class poisonView : MonoBehaviour
{   

    playerController pl;

    float timeLength;
    float damegeTime;
    float maxtime;
    public bool nowPoison;
    GameObject bar;
    gameController GC;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Init(){
        nowPoison = false;
        pl = GameObject.Find("playerController").GetComponent<playerController>();
        bar = transform.Find("poisontime").gameObject;
        GameObject gc = GameObject.Find("gameController");
        GC = gc.GetComponent<gameController>();
        this.gameObject.SetActive(false);
    }
    //毒化状態にする。消える前に毒になる場合は、毒の持続時間を足すのではなく、毒の持続時間を伸ばす。
    public void showPoison(float t){
        Debug.Log("poson "+nowPoison);
        if(nowPoison == false){
            maxtime = timeLength = t;
            nowPoison = true;
            damegeTime = 0;
            this.gameObject.SetActive(true);
        }else{
          
          // A shorter new poison leaves the current timer alone; a longer one replaces both the
          // remaining and the maximum time, so the bar refills to full.
          if(timeLength < t){
            maxtime = timeLength = t;

          }
            
        }
         bar.GetComponent<RectTransform>().sizeDelta = new Vector2(400*timeLength/maxtime,20);
        pl.changeColor();
        Debug.Log("a "+this.gameObject.activeSelf);
    }

    public void curePoison(){
        if(nowPoison == true){
           endPoison();
        }
    }

    void Update () {
        
        if(!GC.pause && !GC.stopMonster){
            damegeTime += Time.deltaTime;
            timeLength -= Time.deltaTime;
            if(damegeTime > 3){
                damegeTime = 0;
                // Integer Range excludes 11, so the damage is 5 to 10.
                pl.poisonDamege(Random.Range(5,11));
            }
            if(timeLength < 0){
                endPoison();
            }
            bar.GetComponent<RectTransform>().sizeDelta = new Vector2(400*timeLength/maxtime,20);
        }    
    }
    
    public void endPoison(){

        nowPoison = false;
        this.gameObject.SetActive(false);
        pl.setBaseCol();
        pl.changeColor();
        

    }
}
