/*
 * Full-screen transition panel. show grows a colored mask from zero size until it covers the
 * screen, sets GM.transitLock and GM.blackScreenON, and runs the show callback once the mask is
 * fully open. hide only records a request; Update starts the closing tween once the panel is open
 * and at least timewait real seconds have passed since show. hideEnd deactivates the panel, clears
 * both flags, and runs and then drops the hide callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingPanel : MonoBehaviour {
    public delegate void dialogCallback();
    public gameController GC;

    private dialogCallback savedShowCallback = null;
    public delegate void dialogHideCallback();
    private dialogHideCallback savedhideCallback = null;
    //delegateは委譲　つまり何かの処理をほかの関数にわりふることと同じ

    public bool showed;
    private bool hideOrder;
    private float timewait;
    float timeSpend;
    private bool showEndOver;
    void Start () {
       
    }
	
    void Update () {
        if(showed && hideOrder && !showEndOver && Time.realtimeSinceStartup - timeSpend > timewait){
            showEndOver = true;
            hideStart();
        }
    }

    public void show(dialogCallback Callback, float tm){
        savedShowCallback = Callback;
        show(tm);
    }
    /// <summary>
    /// With a callback but no time, the panel stays up at least 3.5 s, which is long enough for the
    /// help card to appear.
    /// </summary>
    public void show(dialogCallback Callback){
        savedShowCallback = Callback;
        show(3.5f);
    }
    /// <summary>
    /// The 1.5 s default is at or below 2.5 s, so the help card stays hidden.
    /// </summary>
    public void show(){
        show(1.5f);
    }

    public void show(float tm){
      
      timewait = tm;
      transform.Find("mask").gameObject.SetActive(true);
      transform.Find("load").gameObject.SetActive(false);

       transform.Find("mask/panel/kuru").GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.ScreenWidth/2-80,GM.ScreenHeight/2*-1+80);
      // Times up to 2.5 s, or GM.CHINESEREVIEW being set, hide the help card and center bqm.
      // Longer times show a random help image with its message and move bqm down 302.
      if(timewait <= 2.5f || GM.CHINESEREVIEW){
        
        transform.Find("mask/panel/help").gameObject.SetActive(false);
        transform.Find("mask/panel/bqm").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

       }else{
        transform.Find("mask/panel/help").gameObject.SetActive(true);
        int ht = 0;
        if(GM.nowMode == 0){
          // Integer Range excludes the max, so mode 0 picks 1..11 and other modes pick 12..20. The
          // message index is 307 plus that value; for example, 5 gives 312.
          ht = Random.Range(1,12);
        }else{
          ht = Random.Range(12,21);
        }
        transform.Find("mask/panel/help/im").GetComponent<RawImage>().texture = Resources.Load("helpView/"+ht , typeof(Texture2D)) as Texture2D;
        transform.Find("mask/panel/help/Text").GetComponent<Text>().text = GM.message[307+ht];

        transform.Find("mask/panel/bqm").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-302);


      }

      // Real time since startup is used, so the minimum display time is unaffected by
      // Time.timeScale.
      timeSpend = Time.realtimeSinceStartup;
      showEndOver = false;

      // Clears any earlier hide request, so a hide issued before this show does not close the new
      // panel.
      hideOrder = false;
      showed = false;

      this.gameObject.SetActive(true);
      int ran = Random.Range(0,7);

      transform.Find("mask/panel").gameObject.GetComponent<Image>().color = GM.CARDCOLOR[ran];
      transform.Find("mask/panel/percent").gameObject.SetActive(false);
      GM.transitLock = true;
      GM.blackScreenON = true;

       transform.Find("mask").gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);

        // The mask grows to 2.2 times half the screen diagonal. For example, at 1920x1080:
        // sqrt(540²+960²) ≈ 1101.4, times 2.2 ≈ 2423.
        float distance = Mathf.Sqrt(Mathf.Pow(GM.ScreenHeight/2,2) + Mathf.Pow(GM.ScreenWidth/2,2)) * 2.2f;
        LeanTween.size(transform.Find("mask").gameObject.GetComponent<RectTransform>(), new Vector2(distance, distance) , 0.8f).setEase(LeanTweenType.easeInCubic).setOnComplete(showEnd);
    }

    void showEnd(){
        showed =true;
        
        if (savedShowCallback != null)
        {
            savedShowCallback();
        }

        // Calls preMakeMap only after the screen is covered, and only when GC.newdungeon exists
        // and its makeMapStop flag is set.
        if(GC.newdungeon != null && GC.newdungeon.makeMapStop){
            GC.newdungeon.preMakeMap();
        }

    }

    public void hide(dialogHideCallback Callback){
        savedhideCallback = Callback;
        hide();
    }

    public void hide(){
      hideOrder = true;
    }

    public void hideStart(){
      LeanTween.size(transform.Find("mask").gameObject.GetComponent<RectTransform>(), new Vector2(0, 0) , 0.8f).setEase(LeanTweenType.easeOutCubic).setOnComplete(hideEnd);

    }

    void hideEnd(){
      this.gameObject.SetActive(false);
      GM.transitLock = false;
        GM.blackScreenON = false;

        // コールバック先がセットされていれば処理する
        savedShowCallback = null;
        if(savedhideCallback != null){
            savedhideCallback();
        }
        savedhideCallback = null;
    }

    public void setPercent(int p){

    }
}
