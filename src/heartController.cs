/*
 * Fills ten heart icons from an HP value, ten points per heart, by setting the width of each
 * heart's mask.
 */
using UnityEngine;
using UnityEngine.UI;

public class heartController : MonoBehaviour
{
    float l = 0;
    public void setHeart(int hp){
        for(int i = 0; i<10;i++){
            // Hearts below index hp/10 get full width 54, the heart at hp/10 gets the remainder,
            // and later hearts get 0. For example, hp = 37 fills h0 to h2, sets h3 to 54*0.7 =
            // 37.8, and leaves h4 to h9 empty.
            if(hp/10 > i){
                (this.transform.Find("h"+i+"/mask").GetComponent<RectTransform>()).sizeDelta = new Vector2(54,48);
            }else if(hp/10 == i){
                (this.transform.Find("h"+i+"/mask").GetComponent<RectTransform>()).sizeDelta = new Vector2(54*(float)(hp%10/10.0f),48);
            }else{
                (this.transform.Find("h"+i+"/mask").GetComponent<RectTransform>()).sizeDelta = new Vector2(0,48);
            }


        }
    }
}
