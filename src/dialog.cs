/*
 * Runs a modal dialog that either confirms a message or edits text. The view overloads and
 * viewInput set up the buttons, store a callback and choose mode 0 for a bool result or mode 2 for
 * a string result, and then call viewStart. viewStart pauses play and starts the opening tween.
 * openFinish freezes Time.timeScale and enables input. Update and the button handlers call clickOK
 * or clickCancel, which page through messageMulti or go to closeDialog, and
 * closeDialogueOpenFinish restores the game state before it calls the stored callback. Pages are
 * split and joined on the "|*pg-~|" marker.
 */
using System;
using System.Collections.Generic;
using IxsaBex;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class dialog : MonoBehaviour
{
    /// <summary>
    /// Holds the pages of the current message: up to four in the view(callback, s, b1) overload,
    /// and four input tabs in viewInput.
    /// </summary>
    string[] messageMulti = new string[5];

    public delegate void dialogCallback(bool a);

    public delegate void dialogCallbackInput(string a);

    public delegate void dialogCallbackNumber(int a);

    private gameController GC;
    private main mainController;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Becomes true once the opening tween finishes; Update and both click handlers do nothing
    /// until then.
    /// </summary>
    private bool endOpen;
    private dialog.dialogCallback savedCallback;
    private dialog.dialogCallbackNumber savedCallbackNumber;
    private dialog.dialogCallbackInput savedCallbackInput;
    /// <summary>
    /// Latch that blocks further clicks while a page change, text check or close is in progress.
    /// </summary>
    public bool btnClick;
    public bool result;
    public Text comment;
    private bool tempPlaying;
    /// <summary>
    /// 0 calls savedCallback with a bool; 2 calls savedCallbackInput with a string.
    /// </summary>
    private int mode;
    /// <summary>
    /// Value passed to the bool callback: true after the last OK, false after Cancel.
    /// </summary>
    private bool callbackSW;
    private int minNum;
    private int maxNum;
    private int price;
    private bool onlyOK;
    private bool nowinput;
    private int maxPage;
    private int nowPage;
    private bool shortmsg;
    private int nowtab;
    /// <summary>
    /// Text given to viewInput, which Cancel returns unchanged.
    /// </summary>
    private string originalmessage;
    private bool tmpdialog;
    private float timeScaleOriginal;
    public GameObject nodeItemList;
    public GameObject nodeImages;
    public DialogItem pfbDialogItem;
    /// <summary>
    /// Icon and name pairs waiting for the next dialog; ShowIconList turns each pair into a row
    /// when a dialog opens and then empties the list.
    /// </summary>
    public static List<KeyValuePair<string, Sprite>> cacheIcon = new List<KeyValuePair<string, Sprite>>();

    private void Update()
    {
        // Input is polled only after the opening tween has finished.
        if (endOpen)
        {
            // X counts as OK only outside input mode, so the key can be typed into the field.
            if (GC.Player0.GetButtonUp("OK") || GC.Player0.GetButtonUp("ATTACK") || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return) || (!nowinput && Input.GetKeyUp(KeyCode.X)))
            {
                Debug.Log(GC.playerScript.pushAttackBtn);
                // A release while pushAttackBtn is set only clears that flag and does not confirm
                // the dialog.
                if (!GC.playerScript.pushAttackBtn)
                {
                    this.clickOK();
                }
                else
                {
                    GC.playerScript.pushAttackBtn = false;
                }
            }
            // If OK and Cancel are released in the same frame, the btnClick latch set by clickOK
            // turns the later clickCancel into a no-op.
            if (!GC.Player0.GetButtonUp("CANCEL") && !Input.GetKeyUp(KeyCode.Escape) && (nowinput || !Input.GetKeyUp(KeyCode.Z)))
                return;
            // An OK-only dialog has no Cancel button, so Cancel input confirms it instead.
            if (onlyOK)
            {
                this.clickOK();
            }
            else
            {
                this.clickCancel();
            }
        }
    }

    public void view(dialog.dialogCallback Callback, string s, string b1)
    {
        // With fewer than four pieces, the whole string, markers included, becomes one page.
        // Otherwise the leading non-empty pieces become pages: "A|*pg-~|B|*pg-~||*pg-~|D" gives
        // pages A and B, so maxPage is 2.
        string[] separated = s.Split(new[] { "|*pg-~|" }, StringSplitOptions.None);
        nowPage = 1;

        if (separated.Length < 4)
        {
            maxPage = 1;
            messageMulti[0] = s;
        }
        else
        {
            maxPage = 0;
            for (int i = 0; i < 4; i++)
            {
                if (string.IsNullOrEmpty(separated[i])) { break; }
                messageMulti[i] = separated[i];
                maxPage++;
            }
        }

        nowinput = false;

        this.transform.Find("waku/input").gameObject.SetActive(false);
        this.transform.Find("waku/page").gameObject.SetActive(false);

        if (string.IsNullOrEmpty(b1))
        {
            // An empty b1 falls back to the default OK label.
            this.transform.Find("waku/OK/Text").GetComponent<UnityEngine.UI.Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
        }
        else
        {
            this.transform.Find("waku/OK/Text").GetComponent<UnityEngine.UI.Text>().text = b1;
        }

        this.transform.Find("waku/OK").gameObject.SetActive(true);
        // CANCEL is hidden, so OK gets no right-hand neighbour for controller navigation, and it
        // is centred at x=0.
        this.transform.Find("waku/OK").GetComponent<controllerButton>().right = null;
        this.transform.Find("waku/CANCEL").gameObject.SetActive(false);
        this.transform.Find("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -290f);
        this.savedCallback = Callback;
        this.mode = 0;
        this.onlyOK = true;
        this.viewStart(this.messageMulti[0]);
    }

    public void view(dialog.dialogCallback Callback, string s, string b1, string b2)
    {
        nowPage = 1;
        maxPage = 1;

        this.transform.Find("waku/input").gameObject.SetActive(false);
        this.transform.Find("waku/page").gameObject.SetActive(false);
        this.transform.Find("waku/OK/Text").GetComponent<UnityEngine.UI.Text>().text = b1;
        this.transform.Find("waku/CANCEL/Text").GetComponent<UnityEngine.UI.Text>().text = b2;
        this.transform.Find("waku/OK").gameObject.SetActive(true);
        this.transform.Find("waku/CANCEL").gameObject.SetActive(true);
        // Shifts OK left to make room for CANCEL; this overload shows a single page with custom
        // labels.
        this.transform.Find("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-195f, -290f);
        this.savedCallback = Callback;
        this.mode = 0;
        this.onlyOK = false;
        this.nowinput = false;
        this.viewStart(s);
    }

    public void view(dialog.dialogCallback Callback, string s)
    {
        this.nowPage = 1;
        this.maxPage = 1;

        this.transform.Find("waku/input").gameObject.SetActive(false);
        this.transform.Find("waku/page").gameObject.SetActive(false);
        this.transform.Find("waku/OK/Text").GetComponent<UnityEngine.UI.Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
        this.transform.Find("waku/CANCEL/Text").GetComponent<UnityEngine.UI.Text>().text = GM.message[24];
        this.transform.Find("waku/OK").gameObject.SetActive(true);
        // Links OK to CANCEL so controller navigation can move between them.
        this.transform.Find("waku/OK").GetComponent<controllerButton>().right = this.transform.Find("waku/CANCEL").GetComponent<controllerButton>();
        this.transform.Find("waku/CANCEL").gameObject.SetActive(true);
        this.transform.Find("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-195f, -290f);
        this.savedCallback = Callback;
        this.mode = 0;
        this.onlyOK = false;
        this.nowinput = false;
        this.viewStart(s);
    }

    public void ShowItems(Sprite sprite, string name)
    {
        nodeImages.SetActive(true);
        // Rows are created under nodeItemList, and closeDialog removes them all.
        var rep = Instantiate(pfbDialogItem, nodeItemList.transform);
        rep.image.sprite = sprite;
        rep.text.text = name;
    }

    /// <summary>
    /// l is the InputField character limit. In multi-page mode it applies to each tab separately,
    /// because each tab's text is loaded into the same field.
    /// </summary>
    public void viewInput(dialog.dialogCallbackInput Callback, string mes, string message, int l, bool shortmsg)
    {
        this.originalmessage = message;
        this.transform.Find("waku/input").gameObject.SetActive(true);
        this.transform.Find("waku/OK/Text").GetComponent<UnityEngine.UI.Text>().text = GM.message[(int)GM.messageCode.OK_COMMENT];
        this.transform.Find("waku/CANCEL/Text").GetComponent<UnityEngine.UI.Text>().text = GM.message[24];
        this.transform.Find("waku/OK").gameObject.SetActive(true);
        this.transform.Find("waku/CANCEL").gameObject.SetActive(true);
        this.transform.Find("waku/OK").GetComponent<controllerButton>().right = this.transform.Find("waku/CANCEL").GetComponent<controllerButton>();
        this.nowinput = true;
        this.shortmsg = shortmsg;
        this.transform.Find("waku/OK").GetComponent<RectTransform>().anchoredPosition = new Vector2(-195f, -290f);
        this.savedCallbackInput = Callback;
        this.mode = 2;

        // shortmsg edits one plain string. Otherwise the message is split into four tab slots,
        // padded with "", and tab p0 is shown first.
        if (shortmsg == true)
        {
            nowtab = 0;
            this.transform.Find("waku/page").gameObject.SetActive(false);
            this.transform.Find("waku/input").GetComponent<InputField>().text = message;
        }
        else
        {
            nowtab = 0;
            this.transform.Find("waku/page").gameObject.SetActive(true);

            string[] separated = message.Split(new[] { "|*pg-~|" }, StringSplitOptions.None);
            for (int i = 0; i < 4; i++)
            {
                if (separated.Length > i)
                {
                    messageMulti[i] = separated[i];
                }
                else
                {
                    messageMulti[i] = "";
                }
            }

            for (int i = 0; i < 4; i++)
            {
                this.transform.Find("waku/page/p" + i).GetComponent<UnityEngine.UI.Image>().color = GM.COL_GRAY;
            }

            this.transform.Find("waku/page/p0").GetComponent<UnityEngine.UI.Image>().color = GM.COL_BLUE;
            this.transform.Find("waku/input").GetComponent<InputField>().text = messageMulti[0];
        }

        this.transform.Find("waku/input/Placeholder").GetComponent<UnityEngine.UI.Text>().text = "";
        this.transform.Find("waku/input").GetComponent<InputField>().characterLimit = l;
        this.viewStart("");
    }

    /// <summary>
    /// Stores the field's text in the current tab's slot before loading the new tab; swapping the
    /// order would lose the edits.
    /// </summary>
    public void clickTab(int tab)
    {
        messageMulti[nowtab] = this.transform.Find("waku/input").GetComponent<InputField>().text;
        this.transform.Find("waku/page/p" + nowtab).GetComponent<UnityEngine.UI.Image>().color = GM.COL_GRAY;

        this.transform.Find("waku/page/p" + tab).GetComponent<UnityEngine.UI.Image>().color = GM.COL_BLUE;
        this.transform.Find("waku/input").GetComponent<InputField>().text = messageMulti[tab];
        nowtab = tab;
    }

    /// <summary>
    /// Every view method calls this last. It looks up GC and mainController by object name, which
    /// later methods rely on, saves GC.nowPlaying and GC.dialogueON, pauses play and resets the
    /// latches.
    /// </summary>
    public void viewStart(string s)
    {
        GameObject gameObject = GameObject.Find("gameController");
        this.GC = gameObject.GetComponent<gameController>();
        this.mainController = GameObject.Find("main").GetComponent<main>();

        this.endOpen = false;
        this.btnClick = false;
        this.tempPlaying = this.GC.nowPlaying;
        this.GC.nowPlaying = false;
        this.tmpdialog = this.GC.dialogueON;
        this.GC.dialogueON = true;
        this.comment.text = s;

        ShowIconList();
        this.openDialog();
    }

    /// <summary>
    /// Rows are shown only for icons queued since the previous dialog, because the cache is cleared
    /// afterwards.
    /// </summary>
    private void ShowIconList()
    {
        if (cacheIcon.Count == 0)
        {
            return;
        }

        foreach (var item in cacheIcon)
        {
            ShowItems(item.Value, item.Key);
        }

        cacheIcon.Clear();
    }

    public void clickOK()
    {
        // Moves to the next page or closes the dialog. With maxPage 2, the first OK sets nowPage
        // to 2 and shows page 2; the second sets it to 3 and closes with callbackSW true.
        System.Action _ClickOK = () =>
        {
            this.btnClick = true;
            this.nowPage += 1;
            if (this.nowPage <= this.maxPage)
            {
                this.closeDialogNextPage();
            }
            else
            {
                this.callbackSW = true;
                this.closeDialog();
            }
        };
        // The latch also covers the asynchronous text check below, because btnClick stays true
        // until the check either fails or goes on to close.
        if (this.endOpen && !this.btnClick)
        {
            this.GC.PlaySE(SEType.Enter);
            if (this.mode == 2)
            {
                messageMulti[nowtab] = this.transform.Find("waku/input").GetComponent<InputField>().text;
                var backup = messageMulti[0];// バックアップ作っておく
                // Slot 0 temporarily holds all four tabs joined with the marker, for example
                // "a|*pg-~|b|*pg-~||*pg-~|" for tabs a, b, "", "". Every path restores it from
                // backup, and closeDialogueOpenFinish rebuilds the joined string itself.
                if (!shortmsg)
                {
                    for (int i = 1; i < 4; i++)
                    {
                        messageMulti[0] = messageMulti[0] + "|*pg-~|" + messageMulti[i];
                    }
                }

                this.btnClick = true;
                SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText(ECheckText.Search, messageMulti[0],
                    new Action<bool, string>((res, msg) =>
                    {
                        // Both failure branches restore slot 0 and release the latch, so the
                        // player can edit and press OK again.
                        if (!res)
                        {
                            // エラー
                            messageMulti[0] = backup;
                            this.btnClick = false;
                            main.View(msg);
                            return;
                        }
                        if (!(new ngword(messageMulti[0])).result)
                        {
                            mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);

                            messageMulti[0] = backup;
                            this.btnClick = false;
                            return;
                        }

                        messageMulti[0] = backup;
                        _ClickOK.Invoke();

                    }));

            }
            else
            {
                _ClickOK.Invoke();
            }
        }
    }

    public void closeDialogNextPage()
    {
        // A tween from 1 to 1 leaves the alpha unchanged and only acts as a 0.05 s unscaled delay
        // before the page text is swapped.
        LeanTween.value(base.gameObject, 1f, 1f, 0.05f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
        {
            this.canvasGroup.alpha = val;
        }).setOnComplete(delegate ()
        {
            this.openDialogNextPage();
        });
    }


    public void openDialogNextPage()
    {
        // nowPage is 1-based, while messageMulti is 0-based.
        this.comment.text = messageMulti[nowPage - 1];
        LeanTween.value(base.gameObject, 1f, 1f, 0.05f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
        {
            this.canvasGroup.alpha = val;
        }).setOnComplete(delegate ()
        {
            this.endopenDialogNextPage();
        });
    }

    public void endopenDialogNextPage()
    {
        this.mainController.IC.moveCursor();
        // Releases the latch only after the new page is on screen, so the next OK is accepted from
        // then on.
        this.btnClick = false;
    }

    public void clickCancel()
    {
        if (this.endOpen && !this.btnClick)
        {
            this.btnClick = true;
            this.GC.PlaySE(SEType.Enter);
            // Cancel sends false to a bool callback; in input mode it sends back originalmessage.
            this.callbackSW = false;
            this.closeDialog();
        }
    }

    public void openDialog()
    {
        // The CanvasGroup is fetched here, and every later alpha tween uses it, so openDialog has
        // to run before any close or page change.
        this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
        this.canvasGroup.alpha = 0f;
        base.gameObject.SetActive(true);
        this.transform.Find("waku").gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        // Every tween in this class ignores time scale, because openFinish sets Time.timeScale to
        // 0 and scaled tweens would not advance.
        LeanTween.scale(this.transform.Find("waku").gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);

        LeanTween.value(base.gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
        {
            this.canvasGroup.alpha = val;
        }).setOnComplete(delegate ()
        {
            this.openFinish();
        });
    }

    public void openFinish()
    {
        // The dialog accepts input only from this point on.
        this.endOpen = true;
        this.timeScaleOriginal = Time.timeScale;
        mainController.IC.moveScene(5);
        Time.timeScale = 0;
        this.mainController.IC.moveCursor(this.transform.Find("waku/OK").GetComponent<controllerButton>());
    }

    public void closeDialog()
    {
        mainController.IC.moveScene(-1);

        LeanTween.scale(this.transform.Find("waku").gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.15f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);

        // Fades and shrinks over 0.15 s, while the item rows below are removed straight away.
        LeanTween.value(base.gameObject, 1f, 0f, 0.15f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
        {
            this.canvasGroup.alpha = val;
        }).setOnComplete(delegate ()
        {
            this.closeDialogueOpenFinish();
        });
        IxsaBex.Tools.CleanChildren(nodeItemList.transform);
    }

    public void closeDialogueOpenFinish()
    {
        mainController.IC.moveLastScene();

        base.gameObject.SetActive(false);
        this.transform.Find("waku/page").gameObject.SetActive(false);

        // Unfreezes time and restores play before the callbacks run.
        Time.timeScale = 1;
        this.GC.dialogueEndDelay();
        this.GC.nowPlaying = this.tempPlaying;
        this.GC.dialogueON = false;

        if (this.GC.playerScript != null)
        {
            this.GC.playerScript.attack = false;
            this.GC.playerScript.nowMoving = false;
        }

        // Callbacks run after state is restored, so a callback may open another dialog;
        // messageMulti is cleared before it runs.
        string[] pages = (string[])messageMulti.Clone();
        for (int i = 0; i < 4; i++)
        {
            messageMulti[i] = "";
        }

        switch (this.mode)
        {
            case 0:
                this.savedCallback(this.callbackSW);
                break;

            case 2:
                if (this.callbackSW)
                {
                    // The field still holds the current tab's latest text, which takes the place
                    // of the cloned copy before the tabs are joined.
                    pages[nowtab] = this.transform.Find("waku/input").GetComponent<InputField>().text;

                    if (!shortmsg)
                    {
                        for (int i = 1; i < 4; i++)
                        {
                            pages[0] = pages[0] + "|*pg-~|" + pages[i];
                        }
                    }

                    this.savedCallbackInput(pages[0]);
                }
                else
                {
                    this.savedCallbackInput(originalmessage);
                }
                break;
        }
    }

    private void UpdateHandler(float value)
    {
        canvasGroup.alpha = value;
    }

    private void UpdateHandler2(float value)
    {
    }
}
