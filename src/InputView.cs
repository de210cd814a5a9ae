/*
 * Modal text prompt. Show stores a callback and animates the dialog in. ClickSubmit has the text
 * checked through HealthyPlayRequest and, only if it passes, closes the dialog and hands the text
 * to the callback. ClickHide and HideStart close without calling it. Both animations run on
 * unscaled time, so they still play when the game's time scale is zero.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class InputView : MonoBehaviour {

    public CanvasGroup canvasGroup;
    public GameObject frame;
    public Text labelComment;
    public InputField inputContent;

    Action<string> Callback;

    public void Show(string s, Action<string> callback) {
        Callback = callback;
        openDialog(s);
    }


    // 事权检查
    public void ClickSubmit() {
        // On a failed check the returned message is shown and the dialog stays open with its text
        // intact.
        SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText(ECheckText.Search, inputContent.text, (bool res, string msg) => {
            if (res) {
                closeDialog(closeDialogueFinish);
            } else {
                main.View(msg);
            }
        });
    }

    void openDialog(string s) {
        labelComment.text = s;
        // Clearing the field here means each Show starts from an empty entry.
        inputContent.text = "";
        frame.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        this.gameObject.SetActive(true);

        LeanTween.scale(frame, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
        LeanTween.value(this.gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val) => {

            canvasGroup.alpha = val;

        });
    }

    void closeDialog(Action onComplete) {
        // Only the label is cleared, because the input text must survive until closeDialogueFinish
        // reads it.
        labelComment.text = "";

        LeanTween.scale(frame, new Vector3(0.3f, 0.3f, 1f), 0.2f).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true);
        LeanTween.value(this.gameObject, 1f, 0f, 0.2f).setIgnoreTimeScale(true).setOnUpdate((float val) => {

            canvasGroup.alpha = val;
            this.gameObject.SetActive(false);

        }).setOnComplete(onComplete);
    }

    public void ClickHide() {
        HideStart();
    }

    public void HideStart() {
        closeDialog(() => { });
    }

    void closeDialogueFinish() {
        Callback(inputContent.text);
        this.gameObject.SetActive(false);
    }
}
