/*
 * Shows a short-lived floating text label. Each public setter writes the text and colour into the
 * attached Text, places the RectTransform at an offset local position, tweens it upward with
 * LeanTween and destroys the object when the tween chain ends. The localPos field carries the
 * start position from a setter to the follow-up tween in nextAnime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UInumber : MonoBehaviour
{
    Transform targetTrans;
    RectTransform parentRectTrans;
    Camera uiCamera;
    Vector2 localPos;

    void Start()
    {
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    void Update()
    {
    }

    /// <summary>
    /// tgt is already a local position. The label is offset by (+10, +50) and rises 90 units in 0.4
    /// s, so tgt (0,0) starts at (10,50) and ends at y=140.
    /// </summary>
    public void setPositionCombo(Vector3 tgt, string tx, Color c)
    {
        GetComponent<Text>().text = tx;
        GetComponent<Text>().color = c;
        localPos = tgt;
        localPos.y += 50.0f;
        localPos.x += 10.0f;
        GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveY(GetComponent<RectTransform>(), localPos.y + 90, 0.4f).setOnComplete(endAnime2);
    }


    /// <summary>
    /// Same offset as setPositionCombo, with a smaller and slower rise of 50 units over 0.5 s.
    /// </summary>
    public void setPositionITEM(Vector3 tgt, string tx, Color c)
    {
        GetComponent<Text>().text = tx;
        GetComponent<Text>().color = c;
        localPos = tgt;
        localPos.y += 50.0f;
        localPos.x += 10.0f;
        GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveY(GetComponent<RectTransform>(), localPos.y + 50, 0.5f).setOnComplete(endAnime2);
    }

    /// <summary>
    /// Starts higher, at (+10, +120) from tgt, and rises 50 units in 0.5 s.
    /// </summary>
    public void setPosition(Vector3 tgt, string tx, Color c)
    {
        GetComponent<Text>().text = tx;
        GetComponent<Text>().color = c;
        localPos = tgt;
        localPos.y += 120.0f;
        localPos.x += 10.0f;
        GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveY(GetComponent<RectTransform>(), localPos.y + 50, 0.5f).setOnComplete(endAnime2);
    }

    /// <summary>
    /// Maps the target's world position to the screen with Camera.main, then into the
    /// great-grandparent RectTransform, which must carry a Canvas whose worldCamera drives the
    /// conversion. A local point of (0,0) starts at (10,170), rises to y=220, settles to y=180 and
    /// is destroyed 0.05 s later.
    /// </summary>
    public void setPosition(Transform tgt, string tx, Color c)
    {
        GetComponent<Text>().text = tx;
        GetComponent<Text>().color = c;

        parentRectTrans = (RectTransform)GetComponent<RectTransform>().parent.parent.parent;
        uiCamera = parentRectTrans.GetComponent<Canvas>().worldCamera;
        targetTrans = tgt;
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(targetTrans.position);
        localPos = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTrans, screenPoint, uiCamera, out localPos);
        localPos.y += 170.0f;
        localPos.x += 10.0f;
        GetComponent<RectTransform>().localPosition = localPos;
        LeanTween.moveY(GetComponent<RectTransform>(), localPos.y + 50, 0.05f).setEase(LeanTweenType.easeOutQuad).setOnComplete(this.nextAnime);
    }

    void nextAnime()
    {
        // The target is measured from the start position in localPos, not from the peak.
        LeanTween.moveY(GetComponent<RectTransform>(), localPos.y + 10, 0.05f).setEase(LeanTweenType.easeInQuad).setOnComplete(this.endAnime);
    }

    void endAnime()
    {
        StartCoroutine(LateStart(0.05f));
    }

    void endAnime2()
    {
        Destroy(gameObject);
    }

    private IEnumerator LateStart(float time)
    {
        // WaitForSeconds runs on scaled time, so this delay does not elapse while Time.timeScale
        // is 0.
        yield return new WaitForSeconds(time);
        Destroy(this.gameObject);
    }
}
