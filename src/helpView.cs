/*
 * Shows a hint banner that slides from y=-65 up to y=200 over 0.2 s, waits stoptime (default 2.1
 * s) in a coroutine and then slides back and deactivates. Calling show while a banner is visible
 * saves the new text, hides the current one, and endHide re-shows the saved text with the 2.1 s
 * default, not the caller's stoptime. hideImmediately drops any queued text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class helpView : MonoBehaviour {
    public bool nowshow;
    bool changeNext;
    string savedText;
    float stoptime;
    Coroutine corout;

    public void show(string tx) {
        show(tx, 2.1f);
    }

    public void show(string tx, float stoptime) {
        if (nowshow) {
            if (corout != null)
                StopCoroutine(corout);
            savedText = tx;
            changeNext = true;
            hide();
            return;
        }
        this.stoptime = stoptime;
        nowshow = true;
        transform.Find("Text").GetComponent<Text>().text = tx;
        this.gameObject.SetActive(true);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -65.0f);
        LeanTween.move(GetComponent<RectTransform>(), new Vector2(0.0f, 200.0f), 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(endShow);
    }

    private void endShow() {
        // The timer starts only if the object is still active when the slide-in ends.
        if (this.gameObject.activeSelf) {
            corout = StartCoroutine(timewait(stoptime));
        }
    }

    private IEnumerator timewait(float tm) {
        yield return new WaitForSeconds(tm);
        hide();
    }

    public void hide() {
        if (corout != null)
            StopCoroutine(corout);
        LeanTween.move(GetComponent<RectTransform>(), new Vector2(0.0f, -65.0f), 0.2f).setEase(LeanTweenType.easeInQuad).setOnComplete(endHide);
    }

    public void hideImmediately() {
        if (corout != null)
            StopCoroutine(corout);
        changeNext = false;
        hide();
    }

    private void endHide() {
        nowshow = false;
        if (corout != null)
            StopCoroutine(corout);
        // The queued text is shown only after the old banner has fully slid out.
        if (changeNext) {
            changeNext = false;
            show(savedText);
            return;
        }
        transform.Find("Text").GetComponent<Text>().text = "";
        this.gameObject.SetActive(false);
        savedText = "";
    }
}
