/*
 * Floor banner on a CanvasGroup that starts invisible, fades in after 0.8 s, holds for 2.2 s,
 * fades out over 1.4 s, and destroys itself. The int overload labels the floor as B plus the
 * number and keeps the red death text transparent until setDeathNum fades it in. The string
 * overload shows an enlarged name with an opaque red subtitle. startWait runs the fade-in and then
 * hands over through startText to LateStart for the hold and fade-out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; // uGUIを使用する際には必要
public class floorTX : MonoBehaviour {
    private Vector2 localPos;
    private CanvasGroup c;
// Start is called before the first frame update
    void Start()
    {
        this.transform.localScale = new Vector3(1,1,1);
    }

    public void setPosition(int floor){
        // c must be assigned here before the tweens in startWait and LateStart use it.
        c = this.gameObject.GetComponent<CanvasGroup> ();
        c.alpha = 0.0f;
        transform.Find("Text").GetComponent<Text>().text = "B"+floor;
        transform.Find("deathText").GetComponent<Text>().color = new Color(1.0f,0.0f,0.0f,0.0f);
        setPos();
        StartCoroutine("loadData");
        StartCoroutine("startWait");
    }

    void setPos(){
        if(GM.Landscape == 1){
            this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,193.0f);
        }else{
            this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,359.0f);
            
        }
    }

    public void setDeathNum(int deathnum){
        // The text is message entry 12 followed by the count; the 0.4 s tween raises only the
        // alpha of the red color.
        transform.Find("deathText").GetComponent<Text>().text = GM.message[12]+" "+deathnum;
        LeanTween.value(this.gameObject, 0, 1f, 0.4f).setOnUpdate(
          (float val) => {
            transform.Find("deathText").GetComponent<Text>().color = new Color(1.0f,0.0f,0.0f,val);
        }
        );
    }

    /// <summary>
    /// Full timeline: 0.8 s wait, 0.8 s fade-in, 2.2 s hold, 1.4 s fade-out, so the banner is gone
    /// after about 5.2 s.
    /// </summary>
    IEnumerator startWait()
    {
        yield return new WaitForSeconds(0.8f);
        LeanTween.value(this.gameObject, 0, 1f, 0.8f).setOnUpdate(
          (float val) => {
            c.alpha = val;
        }
        ).setOnComplete(startText);

    }    

        void startText(){
        // The coroutine is started by its name string, so renaming LateStart breaks this call
        // without a compile error.
        StartCoroutine("LateStart");
      }

 public void setPosition(string name,string text2){
        c = this.gameObject.GetComponent<CanvasGroup> ();
        c.alpha = 0.0f;
        transform.Find("deathText").GetComponent<Text>().color = new Color(1.0f,0.0f,0.0f,1.0f);
        // A rich-text size tag enlarges the name to 70.
        transform.Find("Text").GetComponent<Text>().text = "<size=70>"+name+"</size>";
        transform.Find("deathText").GetComponent<Text>().text = text2;
        
        setPos();
        StartCoroutine("startWait");
    }
    
    

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(2.2f);
        LeanTween.value(this.gameObject, 1, 0f, 1.4f).setOnUpdate(
          (float val) => {
            c.alpha = val;
        }
        ).setOnComplete(endAnime);

    }
    private void fadeAnime(float value){
        c.alpha = value;
    }

    private void endAnime(){
      Destroy(this.gameObject);
    }
}
