/*
 * Shows a remote image in a modal panel. view pauses play through GC and starts loadImages. Once
 * the download finishes, loadImages freezes Time.timeScale, sizes and shows the image. clickImage
 * opens the optional link, and closeDialog restores time and play and calls the stored callback
 * with true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class imagedialog : MonoBehaviour {
    public delegate void dialogCallback(bool a);

    private imagedialog.dialogCallback savedCallback;
    private gameController GC;
    private main mainController;
    private bool endOpen;
    public bool btnClick;
    public bool result;
    private bool tempPlaying;
    private float timeScaleOriginal;
    private string clickUrl;

    public void view(imagedialog.dialogCallback Callback, string imgUrl, string clickUrl) {
        this.clickUrl = clickUrl;
        this.transform.Find("imageboard").gameObject.SetActive(false);
        this.savedCallback = Callback;
        GameObject gameObject = GameObject.Find("gameController");

        GC = gameObject.GetComponent<gameController>();
        this.tempPlaying = this.GC.nowPlaying;
        this.GC.nowPlaying = false;

        this.GC.dialogueON = true;
        base.gameObject.SetActive(true);

        StartCoroutine(loadImages(imgUrl));
    }


    private IEnumerator loadImages(string url) {
        IEnumerator tempImageLoad = getImageTexture(url);
        // When the nested iterator has finished, Current still holds the last value it yielded,
        // which is the texture.
        yield return StartCoroutine(tempImageLoad);
        timeScaleOriginal = Time.timeScale;
        // Time is frozen only after the image has arrived, so play keeps its time scale during the
        // download.
        Time.timeScale = 0;
        Texture2D tex = (Texture2D)tempImageLoad.Current;
        // Fixes one side at 810 and keeps the aspect ratio: with Landscape 0, a 1600x900 image
        // becomes 810 wide and about 455.6 high; otherwise it becomes 810 high and 1440 wide.
        if (GM.Landscape == 0) {
            transform.Find("imageboard").GetComponent<RectTransform>().sizeDelta = new Vector2(810, (float)tex.height / tex.width * 810);
        } else {
            transform.Find("imageboard").GetComponent<RectTransform>().sizeDelta = new Vector2((float)tex.width / tex.height * 810, 810);
        }
        transform.Find("imageboard").GetComponent<RawImage>().texture = tex;
        transform.Find("imageboard").gameObject.SetActive(true);
    }

    public IEnumerator getImageTexture(string dataUrl) {
        WWW www = new WWW(dataUrl);
        yield return www;
        yield return www.texture;
    }

    public void clickImage() {
        // A null or empty clickUrl makes the image do nothing when clicked.
        if (!string.IsNullOrEmpty(clickUrl)) {
            Application.OpenURL(clickUrl);
        }
    }

    public void closeDialog() {
        Time.timeScale = 1;
        base.gameObject.SetActive(false);
        this.GC.dialogueEndDelay();
        this.GC.nowPlaying = this.tempPlaying;

        if (this.GC.playerScript != null) {
            this.GC.playerScript.attack = false;
            this.GC.playerScript.nowMoving = false;
        }

        // The callback always receives true, because the panel has no cancel path.
        this.savedCallback(true);
    }
}
