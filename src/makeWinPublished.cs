/*
 * Runs the detail window for a dungeon card in the published box, either still unpublished or live
 * on the server. showStart fills the labels, fetches fresh stats for a live card and draws the
 * card, while showDone starts looping dying messages when grave messages are on. Every button
 * handler first sends name plus comment to HealthyPlayRequest.CheckText and then to the local
 * ngword filter before acting. Edits are kept in the input fields and copied into the card only at
 * set points, with changeCard deciding whether hideStart saves and uploads the card. The editTitle
 * flag makes the one end button either send name and comment changes or end publishing.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class makeWinPublished : _WINbase {

    public makeListPanel makeListPanelRef;
    public GameObject makeListPanel;
    public makeWinUser winUser;
    public editMapController editMap;
    public GameObject graveMes;

    public playWinTag playWinTag;

    /// <summary>
    /// Set by setEndButtonChange when a live card's name or comment is edited; while true,
    /// clickTerminatePublish sends those edits instead of ending publishing, and setEndButton
    /// clears it again.
    /// </summary>
    private bool editTitle = false;
    /// <summary>
    /// Marks unsaved changes to the card; hideStart saves and uploads the card only when this is
    /// true, and the publish and modify paths reset it after their own save.
    /// </summary>
    private bool changeCard = false;

    public dungeonCard card;

    private int sizeid;
    /// <summary>
    /// Handle of whichever wait coroutine the dying-message loop is in, so cancelDying can stop it.
    /// </summary>
    private Coroutine showDying = null;

    /// <summary>
    /// Messages shown in the grave bubble; null means the loop must stop or never start, because
    /// both tween callbacks check for null before going on.
    /// </summary>
    List<dyingMessageData> dyingMessages = new List<dyingMessageData>();

    /// <summary>
    /// Name and comment as last taken from the card; hideStart rolls the fields back to these, and
    /// checkNameChange compares against them to spot edits.
    /// </summary>
    private string originalName = "";
    private string originalComment = "";

    /// <summary>
    /// 共通のビューで使う基礎データを与えて初期化
    /// </summary>
    /// <param name="card">Card.</param>
    public void showStart (dungeonCard card) {

        // Cleared here so a coroutine handle from an earlier opening is not kept.
        this.card = card;
        showDying = null;
        graveMes = transform.Find("gravemessage").gameObject;
        changeCard = false;
        transform.Find("infobox/InputName/Placeholder").GetComponent<Text>().text = GM.message[233];
        transform.Find("infobox/InputComment/Placeholder").GetComponent<Text>().text = GM.message[234];
        transform.Find("infobox/btnAddTag/btnAddTagTx").GetComponent<Text>().text = GM.message[360];

        transform.Find("infobox/active/btnCopy/tx").GetComponent<Text>().text = GM.message[228];
        transform.Find("infobox/active/btnShare/tx").GetComponent<Text>().text = GM.message[(int)GM.messageCode.SHARE_COMMENT];
        transform.Find("infobox/active/play/tx").GetComponent<Text>().text = GM.message[239];
        transform.Find("infobox/active/playCount").GetComponent<Text>().text = GM.message[220];
        transform.Find("infobox/active/deathCount").GetComponent<Text>().text = GM.message[221];
        transform.Find("infobox/active/clearCount").GetComponent<Text>().text = GM.message[222];
        transform.Find("infobox/active/clearAv").GetComponent<Text>().text = GM.message[223];
        transform.Find("infobox/active/clearTime").GetComponent<Text>().text = GM.message[224];
        transform.Find("infobox/active/fastestTime").GetComponent<Text>().text = GM.message[339];
        transform.Find("infobox/nonactive/btnPublish/tx").GetComponent<Text>().text = GM.message[243];
        transform.Find("infobox/nonactive/play/tx").GetComponent<Text>().text = GM.message[239];
        transform.Find("infobox/nonactive/btnRet/tx").GetComponent<Text>().text = GM.message[240];
        transform.Find("infobox/nonactive/Toggle1/Label").GetComponent<Text>().text = GM.message[241];
        transform.Find("infobox/nonactive/Toggle2/Label").GetComponent<Text>().text = GM.message[242];
        transform.Find("infobox/nonactive/Text").GetComponent<Text>().text = GM.message[244];

        // loadCardInfo fetches stats for live cards in the background and redraws when they
        // arrive, so setCardInfo right after it first shows the cached values.
        loadCardInfo();
        setCardInfo();
        setPrice();
        show();

        mainController.IC.moveScene(-1);

    }

    public void showStartBackFromGame (dungeonCard card) {
        // Returning from a play run skips the server fetch and the show animation and only redraws
        // what the card holds.
        this.card = card;
        setCardInfo();
        showImmediate();
        changeThumb();
    }

    public override void showDone () {
        mainController.IC.moveScene(17);
        mainController.mainMessage.viewTutrial("pubtut", GM.splitMessage(340));
        // Reset before each fetch so messages from an earlier card are not shown.
        dyingMessages = new List<dyingMessageData>();
        if(card.graveMessage) {
            // The success callback starts the loop only when at least one message came back; the
            // failure callback sets the list to null so the loop stays off.
            StartCoroutine(GC.mainController.api.getDyingMessage(card.id,
            delegate(List<dyingMessageData> setDyingMessages) {
                dyingMessages = setDyingMessages;
                if (dyingMessages.Count > 0) {
                    startShowDying();
                }
                Debug.Log("死亡MES "+dyingMessages.Count);
            }, delegate() {
                dyingMessages = null;
            }));
        }
        else {
            dyingMessages = null;
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void hideStart () {

        // If either field fails the ngword filter, both fields and the card go back to the last
        // accepted values before anything is saved.
        if(!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result || !new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result) {
            card.name = originalName;
            card.comment = originalComment;
            transform.Find("infobox/InputName").GetComponent<InputField>().text = originalName;
            transform.Find("infobox/InputComment").GetComponent<InputField>().text = originalComment;
        }
        // For an unpublished card this copies the accepted field text into the card and sets
        // changeCard when it differs.
        checkNameChange();

        // Toggle1 is the grave message switch; a change made on the unpublished panel only counts
        // as a card change here.
        if(card.graveMessage != transform.Find("infobox/nonactive/Toggle1").GetComponent<Toggle>().isOn) {
            changeCard = true;
            card.graveMessage = transform.Find("infobox/nonactive/Toggle1").GetComponent<Toggle>().isOn;
        }
        if (changeCard) {
            mainController.saving.show(2);
            // The cloud upload runs only when the local save reports success.
            if (card.save()) {
                CloudSave.Instance.UploadFile(card.getName());
            }
            mainController.saving.hide();
        }

        // Passes the final name back to the list so its entry matches the saved card.
        makeListPanelRef.changeCardDetail(card.name);
        // Stops the dying-message loop so it does not keep running on a closed window.
        cancelDying();
        hide();

    }
    public override void hideDone () {}

    /// <summary>
    /// Shows a random message, snaps the bubble to its low position and slides it up over 0.8 s;
    /// DyingShowEnd then goes on with the loop.
    /// </summary>
    private void startShowDying() {
        graveMes.gameObject.SetActive(true);
        graveMes.transform.Find("tx").GetComponent<Text>().text = dyingMessages[Random.Range(0, dyingMessages.Count)].message;
        graveMes.GetComponent<RectTransform>().anchoredPosition = new Vector2(-54, 347);
        LeanTween.move(graveMes.GetComponent<RectTransform>(), new Vector2(-54, 455), 0.8f).setEase(LeanTweenType.easeOutBack).setOnComplete(DyingShowEnd);
    }
    /// <summary>
    /// Each link of the loop goes on only while dyingMessages is not null, so cancelDying ends the
    /// cycle at the next callback.
    /// </summary>
    private void DyingShowEnd() {
        if (dyingMessages != null) {
            showDying = StartCoroutine(nextDying());
        }
    }
    /// <summary>
    /// Keeps the message up for 3.2 s, then slides it back down over 0.8 s.
    /// </summary>
    IEnumerator nextDying() {
        yield return new WaitForSeconds(3.2f);
        LeanTween.move(graveMes.GetComponent<RectTransform>(), new Vector2(-54, 347), 0.8f).setEase(LeanTweenType.easeOutBack).setOnComplete(DyingHideEnd);
    }
    private void DyingHideEnd() {
        if (dyingMessages != null) {
            showDying = StartCoroutine(nextWait());
        }
    }
    /// <summary>
    /// Pauses 0.8 s with the bubble lowered before the next message, so each cycle is about 5.6 s.
    /// </summary>
    IEnumerator nextWait() {
        yield return new WaitForSeconds(0.8f);
        startShowDying();
    }
    /// <summary>
    /// Cancels LeanTween tweens on this window's object, stops any waiting coroutine, hides the
    /// bubble and sets the list to null so pending callbacks stop.
    /// </summary>
    private void cancelDying() {
        LeanTween.cancel(gameObject);
        if(showDying != null) {
            StopCoroutine(showDying);
        }
        graveMes.gameObject.SetActive(false);
        if(dyingMessages != null) {
            dyingMessages.Clear();
            dyingMessages = null;
        }
    }

#region カード情報を設定
    /// <summary>
    /// Steps the price through the fixed cycle 0, 10, 20, 50, 100 and back to 0, e.g. 20 becomes
    /// 50; a price outside the cycle is left unchanged but still marks the card changed.
    /// </summary>
    public void clickPrice() {
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        // Every button goes through this online text check first and then checkAllInput; a failed
        // online check shows only its returned message.
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    return;
                }
                switch(card.price) {
                    case 0 : card.price = 10; break;
                    case 10 : card.price = 20; break;
                    case 20 : card.price = 50; break;
                    case 50 : card.price = 100; break;
                    case 100 : card.price = 0; break;
                }
                setPrice();
                changeCard = true;
            } else {
                main.View(msg);
            }
        });
    }

    /// <summary>
    /// Writes the same price to both the unpublished button and the live panel, because setCardInfo
    /// shows only one of them.
    /// </summary>
    public void setPrice() {
        transform.Find("infobox/nonactive/btnPrice/tx").GetComponent<Text>().text = GM.message[262];
        transform.Find("infobox/nonactive/btnPrice/price").GetComponent<Text>().text = card.price.ToString();
        transform.Find("infobox/active/price/tx").GetComponent<Text>().text = card.price.ToString();
        transform.Find("infobox/active/price").GetComponent<Text>().text = GM.message[262];
    }

    /// <summary>
    /// Only unpublished cards take name or comment edits this way; a live card's text is sent
    /// through modifyMap in clickTerminatePublish.
    /// </summary>
    private void checkNameChange() {
        if (card.active == false) {
            if (originalName != transform.Find("infobox/InputName").GetComponent<InputField>().text || originalComment != transform.Find("infobox/InputComment").GetComponent<InputField>().text) {
                card.name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
                card.comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
                // Moving the originals forward means a later hideStart rollback returns to this
                // accepted text and not the older one.
                originalName = card.name;
                originalComment = card.comment;
                changeCard = true;
            }
        }
    }

    /// <summary>
    /// カード情報をビュー上に表示
    /// </summary>
	public void setCardInfo () {

        // Taking the originals here makes every full redraw the new baseline for rollbacks and
        // change checks.
        originalName = card.name;
        originalComment = card.comment;
        changeThumb();

        transform.Find("infobox/InputName").GetComponent<InputField>().text = card.name;
        transform.Find("infobox/InputComment").GetComponent<InputField>().text = card.comment;

        // Only one of the two panels is visible: live stats for a published card, or the publish
        // controls for an unpublished one.
        transform.Find("infobox/active").gameObject.SetActive(card.active);
        transform.Find("infobox/nonactive").gameObject.SetActive(!card.active);
        transform.Find("infobox/nonactive/Toggle1").GetComponent<Toggle>().isOn = card.graveMessage;

        // A live card shows its publish date; an unpublished card shows its last modification date
        // in the same field.
        if (card.active) {
            System.DateTime apiTime = timeUtil.getDateTime(card.datePublished);
            transform.Find("infobox/modify").GetComponent<Text>().text = apiTime.ToString("yyyy/MM/dd HH:mm");
            string userName = "";
            // Nothing is shown for a null or empty original author; otherwise a label is placed
            // before the name.
            if (card.originalUserName != "" && card.originalUserName != null) {
                userName = GM.message[207] + card.originalUserName;
            }
            // A full redraw drops any pending title edit, since setEndButton clears editTitle.
            setEndButton();
            transform.Find("infobox/active/playCount/tx").GetComponent<Text>().text = card.playCount.ToString();
            // The death count is worked out as plays minus clears and is not read from the server.
            transform.Find("infobox/active/deathCount/tx").GetComponent<Text>().text = (card.playCount - card.clearCount).ToString();
            transform.Find("infobox/active/clearCount/tx").GetComponent<Text>().text = card.clearCount.ToString();
            transform.Find("infobox/active/originalUser").GetComponent<Text>().text = userName;
            if (card.playCount > 0) {
                // Gives the share of plays that did not clear, cut down to one decimal place: 8
                // plays and 3 clears gives 5/8 = 0.625, times 1000 is 625, divided by 10 is 62.5%.
                transform.Find("infobox/active/clearAv/tx").GetComponent<Text>().text = (Mathf.Floor((float)(card.playCount - card.clearCount) / card.playCount * 1000) / 10).ToString() + "%";
            } else {
                transform.Find("infobox/active/clearAv/tx").GetComponent<Text>().text = "-";
            }
            if(card.avaragePlayTime > 0) {
                // Reads the time as hundredths of a second: an integer value of 12345 gives 123
                // whole seconds, so 2 minutes, 03 seconds and 45 hundredths, with both tail parts
                // padded to two digits.
                transform.Find("infobox/active/clearTime/tx").GetComponent<Text>().text = Mathf.Floor(card.avaragePlayTime / 100 / 60) + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText((card.avaragePlayTime / 100) % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(card.avaragePlayTime % 100, 2);
            } else {
                transform.Find("infobox/active/clearTime/tx").GetComponent<Text>().text = "-";
            }
            if(card.firstPlayTime > 0) {
                // Same minute, second and hundredth layout as the average time above, used for the
                // fastest time.
                transform.Find("infobox/active/fastestTime/tx").GetComponent<Text>().text = Mathf.Floor(card.firstPlayTime / 100 / 60) + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText((card.firstPlayTime / 100) % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(card.firstPlayTime % 100, 2);
            } else {
                transform.Find("infobox/active/fastestTime/tx").GetComponent<Text>().text = "-";
            }
            // Scales the star bar to width 100 for a rating of 5, e.g. a rating of 3.5 gives width
            // 70 at height 17.
            transform.Find("infobox/active/star").GetComponent<RectTransform>().sizeDelta = new Vector2( 100*(card.star/5f) , 17);

        } else {
            System.DateTime apiTime = timeUtil.getDateTime(card.dateModify);
            transform.Find("infobox/modify").GetComponent<Text>().text = apiTime.ToString("yyyy/MM/dd HH:mm");
        }

        // Runs after the comment field is filled so the tag limit is checked against the shown
        // text.
        checkTagButton();
        setColor();
    }

    /// <summary>
    /// Puts the end button into its end-publishing mode; clickTerminatePublish reads editTitle to
    /// pick the action.
    /// </summary>
    private void setEndButton() {
        editTitle = false;
        transform.Find("infobox/active/btnEnd/tx").GetComponent<Text>().text = GM.message[245];
        transform.Find("infobox/active/btnEnd/").GetComponent<Image>().color = GM.COL_GRAY;
    }

    /// <summary>
    /// Called only after a card has been saved locally, so the upload sends the saved file.
    /// </summary>
    void OnSendSuccess(dungeonCard card)
    {
        CloudSave.Instance.UploadFile(card.getName());
    }

    /// <summary>
    /// Switches the same button into send-changes mode after the name or comment was edited.
    /// </summary>
    private void setEndButtonChange() {
        editTitle = true;
        transform.Find("infobox/active/btnEnd/tx").GetComponent<Text>().text = GM.message[342];
        transform.Find("infobox/active/btnEnd/").GetComponent<Image>().color = GM.CARDCOLOR[1];
    }

    public void changeTitleComment() {
        setEndButtonChange();
    }

    public void changeThumb() {
        string path = GM.getPath();
        // Loads the thumbnail from the card's folder; the zero-size texture is resized by
        // LoadImage. Without a file the placeholder image is shown instead.
        if (File.Exists(path + card.getName() + "/thumb.png")) {
            byte[] readBinary = File.ReadAllBytes(path + card.getName() + "/thumb.png");
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(readBinary);
            transform.Find("infobox/Imagebase").gameObject.SetActive(false);
            transform.Find("infobox/image").gameObject.SetActive(true);
            transform.Find("infobox/image").GetComponent<RawImage>().texture = texture;
        } else {
            transform.Find("infobox/Imagebase").gameObject.SetActive(true);
            transform.Find("infobox/image").gameObject.SetActive(false);
        }
    }

    public void setColor() {
        // Live cards get a yellow frame and unpublished cards a gray one, on both the info box and
        // the close button.
        if (card.active) {
            transform.Find("infobox").GetComponent<Image>().color = GM.COL_YELLOW;
            transform.Find("close").GetComponent<Image>().color = GM.COL_YELLOW;
        } else {
            transform.Find("infobox").GetComponent<Image>().color = GM.COL_GRAY;
            transform.Find("close").GetComponent<Image>().color = GM.COL_GRAY;
        }
    }
#endregion

#region カードの種類別機能
    /// <summary>
    /// マイボックスに戻す（ボタン用
    /// </summary>
	public void clickReturnMyBox () {
        // Reads the raw field text for the online check; the card is changed later by
        // checkNameChange.
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    return;
                }
                checkNameChange();
                hide();
                // The selection callback gets a negative id on cancel, which shows this window
                // again.
                makeListPanelRef.selectHeaderStart((selectID) => {
                    if (selectID >= 0) {
                        // The card's box entry moves only into an empty my-box slot; an occupied
                        // slot leaves both boxes unchanged.
                        if (string.IsNullOrEmpty(GM.MyData.myBox[selectID])) {
                            GM.MyData.myBox[selectID] = GM.MyData.publishedBox[makeListPanelRef.nowBoxNumber];
                            GM.MyData.publishedBox[makeListPanelRef.nowBoxNumber] = "";
                            // The list's current box number now points to the card's new place in
                            // the my box.
                            makeListPanelRef.nowBoxNumber = selectID;
                            mainController.saveMydata();
                            makeListPanelRef.renewCard(selectID);
                        }
                    } else {
                        show();
                    }
                }, GM.message[185], 0);
            } else {
                main.View(msg);
            }
        });
    }

    /// <summary>
    /// カードをマイボックスにコピー（ボタン用
    /// </summary>
    public void clickCopy() {
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    return;
                }
                checkNameChange();
                hide();
                makeListPanelRef.selectHeaderStart((selectID) => {
                    if (selectID >= 0) {
                        // An empty slot gets the copy at once; an occupied slot asks first, and on
                        // confirm deletes the local file stored there before copying.
                        if (string.IsNullOrEmpty(GM.MyData.myBox[selectID])) {
                            makeListPanelRef.winDetail.copyCard(selectID, card);
                        } else {
                            mainController.mainDialog.view((success) => {
                                if (success) {
                                    makeListPanelRef.loadLocalFile(GM.MyData.myBox[selectID]).delete();
                                    makeListPanelRef.winDetail.copyCard(selectID, card);
                                }
                            }, GM.message[182]);
                        }
                    } else {
                        show();
                    }
                }, GM.message[183], 0);
            } else {
                main.View(msg);
            }
        });
    }

    public void clickShare()
    {
        // Share text comes from the card, and the sharing panel is shown at once without any word
        // check.
        string text = TextHelper.DungeonShareText(card);
        SharingHelper.Instance.SetSharingInfo(card, text, true, false);
        SharingHelper.Instance.Show();
    }
    /// <summary>
    /// クリックしてカードを実行する
    /// </summary>
	public void clickPlay () {
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    return;
                }
                checkNameChange();
                mainController.mainDialog.view((success) => {
                    if (success) {
                        // The loading panel runs the teardown and dungeon start in its callback;
                        // the list is removed and the list panel turned off before the dungeon
                        // starts.
                        GC.loadingPanel.show(delegate () {
                            mainController.topPanel.hideThis();
                            makeListPanelRef.deleteList();
                            makeListPanel.SetActive(false);
                            mainController.GC.startDungeon(card, null, false, true, false);
                        });
                    }
                }, GM.message[191]);
            } else {
                main.View(msg);
            }
        });
	}

    /// <summary>
    /// 未投稿にカードを投げる（ボタン用
    /// </summary>
    public void clickPost () {
        
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        // The connecting screen stays up through both online checks; every exit path below hides
        // it again.
        main.Instance.blackscreen.showConnecting(null);
        // Holds the publish steps; it runs only after the text check, the local word filter and
        // the thumbnail check have all passed.
        System.Action PostAction = () => {
            main.Instance.blackscreen.hideConnecting();
            // Commits the field text so the name check below sees what the user typed.
            checkNameChange();
            // A card without permit stops here with a message.
            if (!card.permit) {
                mainController.mainMessage.view(GM.message[527], true);
                return;
            }
            // An empty card name or an empty user name each stop publishing; the missing user name
            // path opens the user window after its message.
            if (!string.IsNullOrEmpty(card.name)) {
                if (!string.IsNullOrEmpty(GM.MyData.userName)) {
                    // The cost is 50 gold with unlimited and 100 otherwise; it is checked here but
                    // taken only in sendSucseed after the server accepts.
                    int price = GM.MyData.unlimited ? 50 : 100;
                    mainController.mainDialog.view((success) => {
                        if (success) {
                            if (GM.MyData.gold >= price) {
                                mainController.GC.blackScreen.showConnecting(() => {
                                    // The grave message and editable toggles are read only at
                                    // publish time and saved with the card before upload.
                                    card.graveMessage = transform.Find("infobox/nonactive/Toggle1").GetComponent<Toggle>().isOn;
                                    card.editable = transform.Find("infobox/nonactive/Toggle2").GetComponent<Toggle>().isOn;
                                    mainController.saving.show(2);
                                    card.save();
                                    mainController.saving.hide();
                                    // Cleared because the card was just saved, so hideStart does
                                    // not save it again.
                                    changeCard = false;
                                    mainController.SteamController.UnlockAchievement(1);
                                    // publishMap has three outcomes: success goes to sendSucseed,
                                    // errors to sendError, and the last callback handles a server
                                    // word rejection.
                                    StartCoroutine(GC.mainController.api.publishMap(card.getName(), sendSucseed, sendError, delegate() {
                                        mainController.GC.blackScreen.hide(0.2f);
                                        mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
                                    }));
                                });
                            } else {
                                mainController.mainMessage.view(GM.message[5], true);
                            }
                        }
                    }, GM.message[332].Replace("*", price.ToString()));
                } else {
                    mainController.mainMessage.view((success) => {
                        winUser.showStart();
                    }, GM.message[252]);
                }
            } else {
                mainController.mainMessage.view(GM.message[254], true);
            }
        };
        //NGワードチェック（名前とコメント）
        //→画像フィルタ
        //→投稿処理
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    main.Instance.blackscreen.hideConnecting();
                    return;
                }
                // With no thumbnail file, null is sent to the image check.
                byte[] image = null;
                string path = GM.getPath() + card.getName() + "/thumb.png";
                if (File.Exists(path)) {
                    image = File.ReadAllBytes(path);
                }
                //サムネイル画像フィルタ
                HealthyPlayRequest.Instance.CheckImage(image, (bool resImg, string msgImg) => {
                    if (resImg) {
                        PostAction();
                    } else {
                        main.Instance.blackscreen.hideConnecting();
                        main.View("图片违规！");
                    }
                });
            } else {
                main.Instance.blackscreen.hideConnecting();
                main.View(msg);
            }
        });
    }

    private void sendSucseed(long id, long datePublished) {
        // Takes the same amount that clickPost checked: 50 with unlimited, otherwise 100.
        GM.MyData.gold -= GM.MyData.unlimited ? 50 : 100;
        makeListPanelRef.setGold();

        IdleQuestRequest.Instance.UploadDungeon(()=>{}, id);

        mainController.mainMessage.view(GM.message[189], true);
        mainController.GC.blackScreen.hideConnecting();
        // The server id and publish date make the card live; setCardInfo then switches the view to
        // the live panel.
        card.id = id;
        card.datePublished = datePublished;
        card.active = true;
        mainController.saving.show(2);
        card.save();
        OnSendSuccess(card);
        mainController.saving.hide();
        changeCard = false;
        setCardInfo();
        makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
    }

    /// <summary>
    /// Only removes the black screen; the card stays as it was.
    /// </summary>
    private void sendError() {
        mainController.GC.blackScreen.hide(0.2f);
    }

    /// <summary>
    /// 編集を終了（ボタン用
    /// </summary>
    public void clickTerminatePublish () {
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        //NGワードチェック（名前とコメント）
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                if(!checkAllInput()) {
                    return;
                }
                // editTitle chooses the action: true sends the edited name and comment to the live
                // card, false asks to end publishing.
                if (editTitle) {
                    mainController.mainDialog.view((success) => {
                        if (success) {
                            // The card takes the new text only after the server accepts it; a
                            // server word rejection leaves the card as it was.
                            StartCoroutine(GC.mainController.api.modifyMap(card.id, transform.Find("infobox/InputName").GetComponent<InputField>().text, transform.Find("infobox/InputComment").GetComponent<InputField>().text,
                                delegate () {
                                    card.name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
                                    card.comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
                                    mainController.saving.show(2);
                                    card.save();
                                    OnSendSuccess(card);
                                    changeCard = false;
                                    mainController.saving.hide();
                                    // Puts the button back into end-publishing mode once the edit
                                    // is stored.
                                    setEndButton();
                                }, sendError, delegate () {
                                    mainController.GC.blackScreen.hide(0.2f);
                                    mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
                                }));
                        }
                    }, GM.message[343]);
                } else {
                    mainController.mainDialog.view((success) => {
                        if (success) {
                            mainController.GC.blackScreen.showConnecting(() => {
                                StartCoroutine(GC.mainController.api.terminateMap(card.id, terminateSuccseed, sendError));
                            });
                        }
                    }, GM.message[188]);
                }
            } else {
                main.View(msg);
            }
        });
    }

    private void terminateSuccseed() {
        mainController.GC.blackScreen.hideConnecting();
        // The list clears the card's publish state; the redraw and renew then show the card as
        // clearCard left it.
        makeListPanelRef.clearCard(card);
        setCardInfo();
        makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
    }

    /// <summary>
    /// 投稿済みマップの情報を更新
    /// </summary>
    private void loadCardInfo() {
        // Only live cards have server stats; unpublished cards pass through loadComp with
        // themselves.
        if (card.active) {
            GC.StartCoroutine(GC.mainController.api.loadCard(card.id, loadComp, loadCompError));
        } else {
            loadComp(card);
        }
    }

    /// <summary>
    /// Copies only the server stats and publish data into the card, keeping the local name and
    /// comment, then redraws.
    /// </summary>
    private void loadComp(dungeonCard c) {
        card.playCount = c.playCount;
        card.clearCount = c.clearCount;
        card.firstPlayTime = c.firstPlayTime;
        card.avaragePlayTime = c.avaragePlayTime;
        card.star = c.star;
        card.datePublished = c.datePublished;
        card.favoriteCount = c.favoriteCount;
        card.userName = c.userName;
        setCardInfo();
    }

    /// <summary>
    /// On a failed fetch the cached values stay and the view is still drawn.
    /// </summary>
    private void loadCompError() {
        setCardInfo();
    }
#endregion

    /// <summary>
    /// Adds the tag to the end of the comment after a space, puts the button into send-changes mode
    /// and checks the tag limit again.
    /// </summary>
    public void addTag(string tagname) {
        if(!string.IsNullOrEmpty(tagname)) {
            transform.Find("infobox/InputComment").GetComponent<InputField>().text = transform.Find("infobox/InputComment").GetComponent<InputField>().text + " " + tagname;
            changeTitleComment();
            checkTagButton();
        }
    }

    /// <summary>
    /// The add-tag button stays on while the comment holds fewer than 3 tags, as parsed by
    /// getTagListFromString.
    /// </summary>
    public void checkTagButton() {
        List<string> tagList = apiController.getTagListFromString(transform.Find("infobox/InputComment").GetComponent<InputField>().text);
        if (tagList.Count < 3) {
            transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = true;
        } else {
            transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = false;
        }
        tagList.Clear();
    }

    /// <summary>
    /// Local word check on both fields; on a hit it shows the warning and returns false so the
    /// caller stops.
    /// </summary>
    public bool checkAllInput() {
        if(!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result || !new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result) {
            mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
            return false;
        }
        return true;
    }
    /// <summary>
    /// A passing name switches the end button to send-changes mode; a failing name only shows the
    /// warning and leaves the mode as it was.
    /// </summary>
    public void doneInputName() {
        if(!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result) {
            mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
            return;
        }
        setEndButtonChange();
    }
    public void doneInputComment() {
        if(!new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result) {
            mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
            return;
        }
        setEndButtonChange();
    }
    /// <summary>
    /// Removes line breaks from the name field as it is edited.
    /// </summary>
    public void changeInput() {
        transform.Find("infobox/InputName").GetComponent<InputField>().text = GM.RemoveNewLine(transform.Find("infobox/InputName").GetComponent<InputField>().text);
    }

    public void clickAddTag() {
        string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
        string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
        HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name+comment, (bool res, string msg) => {
            if (res) {
                //NGワードチェック（名前とコメント）
                if(!checkAllInput()) {
                    return;
                }
                // Opens the tag picker with mode 2; tags picked there come back through addTag.
                playWinTag.showStart(2);
                
            } else {
                main.View(msg);
            }
        });
    }
}
