/*
 * White message that starts near the bottom of the screen and rises 80 units over 3 s. It fades in
 * over 1 s, then after a 2 s delay fades out over 1 s before endAnime destroys it. GM.Landscape
 * sets the start height: -250 when it is 1, -350 otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; // uGUIを使用する際には必要
public class dyingMessage : MonoBehaviour {
    private Vector2 localPos;
// Start is called before the first frame update
    void Start()
    {
        this.transform.localScale = new Vector3(1,1,1);
    }

    public void setPosition(string tx){
        this.GetComponent<Text>().text = tx;
        if(GM.Landscape == 1){
            this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-250);
            LeanTween.move(this.gameObject.GetComponent<RectTransform>(),new Vector3(0,-170,0),3f).setEase(LeanTweenType.easeInOutQuad);
        }else{
            this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-350);
            LeanTween.move(this.gameObject.GetComponent<RectTransform>(),new Vector3(0,-270,0),3f).setEase(LeanTweenType.easeInOutQuad);

        }
       
        // Both alpha tweens start at once and the fade-out waits 2 s. Full opacity therefore holds
        // from 1 s to 2 s, and the object is gone at 3 s, when the rise also ends.
        LeanTween.value(this.gameObject, 0f, 1f, 1f).setOnUpdate(
          (float val) => valuanime(val)
        );
        LeanTween.value(this.gameObject, 1f, 0f, 1f).setOnUpdate(
          (float val) => valuanime(val)
        ).setDelay(2.0f).setOnComplete(endAnime);
    }

      private void valuanime(float value){
        this.gameObject.GetComponent<Text>().color = new Color(1,1,1,value);
      }
      

      void endAnime(){
        Destroy(this.gameObject);
      }
IEnumerator LateStart(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
   }
