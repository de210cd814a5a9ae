/*
 * Floating pickup label that sets its text, places itself near a target point on the canvas,
 * tweens, then destroys itself. The Vector3 overload shows an item icon child and drifts up 80
 * units over 0.7 s before endAnime2 destroys the object. The Transform overload converts the
 * target's world position to canvas-local coordinates, jumps up 80 units in 0.03 s, drops back
 * over 0.2 s through nextAnime, and then endAnime waits 0.05 s in LateStart before destroying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; // uGUIを使用する際には必要
public class UIitemGet : MonoBehaviour {
    private Transform targetTrans = null;
    private RectTransform parentRectTrans = null;
    private Camera uiCamera = null;
    /// <summary>
    /// Base canvas-local position set in setPosition and read again by nextAnime, so the return
    /// tween lands back on the offset spot.
    /// </summary>
    private Vector2 localPos;
// Start is called before the first frame update
    void Start()
    {
        this.transform.localScale = new Vector3(1,1,1);
    }

    // Update is called once per frame
    void Update()
    {

    }

     public void setPosition(Vector3 tgt,string tx, int item)
    {
      this.transform.Find("number").GetComponent<Text>().text = tx;
        // Shows the child named img plus the item number; for example, item 3 activates the child
        // img3.
        this.transform.Find("img"+item).gameObject.SetActive(true);
        localPos = (Vector2)tgt;
        localPos.y += 120;
        localPos.x += 10;

        this.transform.GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveLocal(gameObject,new Vector3(localPos.x ,localPos.y +80,0),0.7f).setOnComplete(endAnime2);

    }
    
    public void setPosition(Transform tgt,string tx, Color c)
    {
      GetComponent<Text>().text = tx;
      GetComponent<Text>().color = c;
        // The canvas is taken from the grandparent of this RectTransform, so the label must sit
        // two levels below the Canvas object.
        parentRectTrans = this.transform.GetComponent<RectTransform>().parent.parent as RectTransform;
        uiCamera = parentRectTrans.GetComponent<Canvas>().worldCamera;    // UIを描画しているCanvas上に、3Dオブジェクトのスクリーン座標変換した位置を反映する
        targetTrans = tgt;

        // 3D空間上のターゲットのワールド座標をスクリーン座標に変換する
        Vector3 screenPos = Camera.main.WorldToScreenPoint(targetTrans.position);

        // ワールド座標に変換したことを考慮して、スクリーン座標をキャンバス上の位置に変換する
        localPos = Vector2.zero;
        // 変換した localPos は CanvasのPivot設定によって値が変わる
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
                parentRectTrans, screenPos, uiCamera, out localPos);



        localPos.y += 150;
        localPos.x += 10;

        //次に移動。yが150余計にあるようにする
        this.transform.GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveLocal(gameObject,new Vector3(localPos.x ,localPos.y +80 ,0),0.03f).setEase(LeanTweenType.easeOutQuad).setOnComplete(nextAnime);


    }
    void nextAnime(){
        LeanTween.moveLocal(gameObject,new Vector3(localPos.x ,localPos.y ,0),0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(endAnime); 
    }
    void endAnime(){
        StartCoroutine(LateStart(0.05f));
    }

    void endAnime2(){
        Destroy(this.gameObject);
    }

    IEnumerator LateStart(float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
