/*
 * Runs the dungeon-maker list screen, which has two tabs of fixed-size slot grids: one reads
 * GM.MyData.myBox and the other GM.MyData.publishedBox. Each slot holds a folder name, and
 * loadLocalFile reads and decrypts that folder's card.bin. Switching tabs remembers the scroll
 * offset of the tab being left, shows the connecting screen and starts a coroutine that rebuilds
 * every slot card; listCoroutine is stopped first so two rebuilds never overlap. Clicks open the
 * new, detail or published windows, or, while selectMode is on, pass the chosen slot to the
 * callback stored by selectHeaderStart. Drag calls move a folder name into an empty slot, and the
 * published tab asks the server which published ids were removed and resets those cards locally.
 */
using MsgPack;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;

public class makeListPanel : _UIbase
{
    /// <summary>
    /// Receives the slot index the user picked while the select header is open, or -1 when the
    /// header's close button cancels the selection.
    /// </summary>
    public delegate void selectHeaderCallback(int a);

    public GameObject makePanel;

    public GameObject listGroup;
    public GameObject selectHeader;
    public GameObject dragCard;
    public makeWinDetail winDetail;
    public makeWinNew winNew;
    public makeWinPublished winPublished;
    /// <summary>
    /// Slot index of the card last clicked; renewCard, changeCardDetail and the broken-file dialogs
    /// use it to find the card to redraw.
    /// </summary>
    public int nowBoxNumber;
    /// <summary>
    /// True from the end of selectHeaderStart until selectHeaderEndHide runs. While it is set, card
    /// clicks feed savedCallback instead of opening windows, tab clicks are ignored and hideStart
    /// does nothing beyond resetting the scene.
    /// </summary>
    public bool selectMode;
    /// <summary>
    /// 0 is the own-box tab, 1 is the published tab, and -1 means no tab is loaded. clickTab only
    /// rebuilds when the requested id differs from this, so resetting it to -1 forces the next
    /// clickTab to reload.
    /// </summary>
    public int nowSelectedTab;

    /// <summary>
    /// Set by showStart so showDone fades in the alert panel once; alertEnd clears it after the
    /// alert has faded out.
    /// </summary>
    private bool joystick;
    /// <summary>
    /// Handle of the running list-building coroutine, kept so a new load can stop a half-finished
    /// one before clearing the grid.
    /// </summary>
    private Coroutine listCoroutine;
    /// <summary>
    /// Server ids of the active cards found while building the published tab; checkRejectedCard
    /// sends this list to the server.
    /// </summary>
    private List<long> publisedCardID;
    /// <summary>
    /// Scratch values written only by compareDC.
    /// </summary>
    private long dateA;
    private long dateB;
    /// <summary>
    /// Callback registered by selectHeaderStart, invoked by selectHeaderEnd with a slot or by
    /// clickSelectHeaderClose with -1. It is not null-checked, so it must be set before either
    /// runs.
    /// </summary>
    private selectHeaderCallback savedCallback;
    /// <summary>
    /// Tab that was open when selection started, or -1 when selection was started in play mode.
    /// selectHeaderEndHide uses it on cancel to either leave the screen or switch back to that tab.
    /// </summary>
    private int backupnowSelectedTab;
    /// <summary>
    /// Records whether the last selection ended by cancel; it is read later, when the hide tween
    /// completes in selectHeaderEndHide.
    /// </summary>
    public bool selectCancel;
    private int dragStartId;
    /// <summary>
    /// nowDrag covers the floating card's movement and suppresses clicks; nowDrag2 separately
    /// guards droppedCard. The two are cleared independently by endDragCard and droppedCard.
    /// </summary>
    public bool nowDrag;
    public bool nowDrag2;
    /// <summary>
    /// Working values for scrollPos: ny is the new grid offset and yper is the pointer's height as
    /// a fraction of the screen.
    /// </summary>
    private float ny;
    private float yper;
    /// <summary>
    /// Grid height computed by the own-box loader; scrollPos uses it to clamp how far the list can
    /// auto-scroll.
    /// </summary>
    private float listBoxSize;
    /// <summary>
    /// Remembered vertical scroll offset per tab, indexed by tab id 0 and 1.
    /// </summary>
    private float[] tabScroll = new float[2];

    /// <summary>
    /// Prepares the panel each time it opens. nowSelectedTab is set to -1 before clickTab(0, false)
    /// so the tab check passes and the own-box list actually loads, and the false argument skips
    /// the click sound.
    /// </summary>
    public void showStart(bool joystick)
    {
        this.joystick = joystick;
        mainController.IC.moveScene(-1);
        Debug.Log("MULTITOUCH ON");
        GM.deepLinkOK = false;
        transform.Find("alert").gameObject.SetActive(false);
        Input.multiTouchEnabled = true;
        transform.Find("title").GetComponent<Text>().text = GM.message[177];
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth, GM.ScreenHeight - 360);
        // Grid width snaps to whole 228-unit columns minus an 18-unit trailing gap; with
        // ScreenWidth 1080 that is 4 columns and 4*228-18 = 894.
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, 900);
        makePanel.SetActive(true);
        show();
        nowSelectedTab = -1;
        clickTab(0, false);
        setMyInfo();
        nowDrag = false;
        selectMode = false;
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        transform.Find("selectHeader/close/Text").GetComponent<Text>().text = GM.message[7];
        // Scroll memories are reset after clickTab(0) has already stored into tabScroll[1], so
        // both tabs start at the top.
        tabScroll[0] = 0f;
        tabScroll[1] = 0f;
        setGold();
        if (GM.CHINESE)
        {
            transform.Find("help").gameObject.SetActive(false);
        }
        transform.Find("filebox").GetComponent<ScrollRect>().verticalScrollbar = null;
        transform.Find("Scrollbar").gameObject.SetActive(false);
    }

    public void setGold()
    {
        transform.Find("gold").GetComponent<goldviewer>().setMyGold();
    }

    /// <summary>
    /// Runs after the show transition. It registers scene 14, hides the shared top panel and offers
    /// the tutorial. When the screen was opened by joystick, it fades the alert panel's background
    /// to alpha 0.88 over 0.2 s and then hands off to alertShow.
    /// </summary>
    public override void showDone()
    {
        sceneID = 14;
        mainController.IC.moveScene(14);
        GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(false);
        mainController.mainMessage.viewTutrial("buildtut1", GM.splitMessage(290));
        if (joystick)
        {
            transform.Find("alert").gameObject.SetActive(true);
            transform.Find("alert/Text").GetComponent<Text>().text = GM.message[637];
            transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            LeanTween.value(gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
            {
                transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.88f * val);
            }).setOnComplete(alertShow);
        }
    }

    /// <summary>
    /// Chain step after the fade-in: alertView waits 1.8 s, fades the alert back out over 0.2 s,
    /// and alertEnd finally hides it and clears the joystick flag.
    /// </summary>
    private void alertShow()
    {
        StartCoroutine(alertView());
    }

    private IEnumerator alertView()
    {
        yield return new WaitForSeconds(1.8f);
        LeanTween.value(gameObject, 1f, 0f, 0.2f).setIgnoreTimeScale(true).setOnUpdate(delegate (float val)
        {
            transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.88f * val);
        }).setOnComplete(alertEnd);
    }

    private void alertEnd()
    {
        transform.Find("alert").gameObject.SetActive(false);
        this.joystick = false;
    }

    /// <summary>
    /// Closing is skipped while a selection is in progress, so the screen cannot leave with
    /// savedCallback still pending. backupnowSelectedTab of -1 marks a play-mode selection, and in
    /// that case the top panel object is re-enabled but its show animation is not run.
    /// </summary>
    public override void hideStart()
    {
        mainController.IC.moveScene(-1);
        if (!selectMode)
        {
            GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(true);
            if(backupnowSelectedTab != -1)
            {
                mainController.topPanel.show();
            }
            hide();
        }
    }

    /// <summary>
    /// Clears the grid and forgets the tab after hiding, so the next showStart rebuilds from
    /// scratch.
    /// </summary>
    public override void hideDone()
    {
        deleteList();
        nowSelectedTab = -1;
        mainController.nowTitle = true;
    }

    /// <summary>
    /// Writes "label used/max" counts on both tab buttons; renewCard calls it again after any slot
    /// change so the counts stay current.
    /// </summary>
    private void setMyInfo()
    {
        transform.Find("tablist/GridGroup/btn1/tx").GetComponent<Text>().text = GM.message[247] + " " + GM.MyData.myBoxCount() + "/" + GM.MyData.getBoxMax();
        transform.Find("tablist/GridGroup/btn2/tx").GetComponent<Text>().text = GM.message[248] + " " + GM.MyData.getPublishedBoxCount() + "/" + GM.MyData.getPublishedBoxMax();
    }

    /// <summary>
    /// When a child window covers this panel, the card objects are destroyed to free memory and the
    /// detail and new windows are closed without animation.
    /// </summary>
    public override void childShowEnd()
    {
        deleteList();
        winNew.hideImmediate();
        winDetail.hideImmediate();
        GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the own-box list as the child window starts to close, since the grid was emptied in
    /// childShowEnd.
    /// </summary>
    public override void childHideStart()
    {
        loadList();
    }

    public override void childHideEnd()
    {
        GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(true);
    }

    public void clickTab(int id)
    {
        clickTab(id, se : true);
    }
    /// <summary>
    /// Tab switch. The button of the chosen tab and the bar take GM.CARDCOLOR[1 + id], and the
    /// other button turns gray. The grid is deactivated until its coroutine finishes, and the list
    /// load starts from the connecting-screen callback.
    /// </summary>
    public void clickTab(int id, bool se)
    {
        if(se)
        {
            GC.playSE(70);
        }
        
        if (!selectMode && id != nowSelectedTab)
        {
            for (int i = 1; i <= 2; i++)
            {
                transform.Find("tablist/GridGroup/btn" + i).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            transform.Find("tablist/GridGroup/btn" + (id + 1)).GetComponent<Image>().color = GM.CARDCOLOR[1+id];
            transform.Find("bar").GetComponent<Image>().color = GM.CARDCOLOR[1 + id];

            switch (id)
            {
                case 0:
                    // Switching to tab 0 means tab 1 was open (or none was), so the current offset
                    // is saved as tab 1's position; case 1 mirrors this for tab 0.
                    tabScroll[1] = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
                    nowSelectedTab = 0;
                    transform.Find("filebox/GridGroup").gameObject.SetActive(false);
                    GC.blackScreen.showConnecting(delegate {loadList(); });
                    break;
                case 1:
                    tabScroll[0] = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
                    nowSelectedTab = 1; 
                    transform.Find("filebox/GridGroup").gameObject.SetActive(false);
                    GC.blackScreen.showConnecting(delegate { loadListPublished(); });
                    break;
            }

            // Restores the stored offset of the tab being entered. This happens while the grid is
            // still inactive and being rebuilt.
            transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, tabScroll[nowSelectedTab]);
        }
    }

    /// <summary>
    /// Stops any list coroutine still running before clearing the grid, so two loaders never add
    /// cards to the same grid.
    /// </summary>
    private void loadList()
    {
        if (listCoroutine != null)
        {
            StopCoroutine(listCoroutine);
        }
        deleteList();
        listCoroutine = StartCoroutine(loadAndSetFileList());
    }

    private void loadListPublished()
    {
        if (listCoroutine != null)
        {
            StopCoroutine(listCoroutine);
        }
        deleteList();
        listCoroutine = StartCoroutine(loadAndSetFileListPublic(true));
    }

    /// <summary>
    /// Builds one card per own-box slot from the dungeonFileCard prefab, naming them card0, card1
    /// and so on, so other methods can find a slot with Find("card" + index). Filled slots get
    /// thumbnail, color and name, unreadable ones get the broken look, and empty ones are grayed.
    /// </summary>
    private IEnumerator loadAndSetFileList()
    {
        GameObject dcres = (GameObject)Resources.Load("maker/dungeonFileCard");
        for (int i = 0; i < GM.MyData.getBoxMax(); i++)
        {
            GameObject listCard = Instantiate(dcres, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            listCard.name = "card" + i;
            listCard.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
            listCard.transform.localPosition = Vector3.zero;
            listCard.transform.localScale = new Vector3(1f, 1f, 1f);
            listCard.transform.Find("Imagebase/tx").GetComponent<Text>().text = GM.message[596];

            if (!string.IsNullOrEmpty(GM.MyData.myBox[i]))
            {
                dungeonCard dc = loadLocalFile(GM.MyData.myBox[i]);
                if (dc != null)
                {
                    setThumbnail(dc, listCard);
                    listCard.GetComponent<Image>().color = GM.CARDCOLOR[dc.cardColor];
                    listCard.transform.Find("name").GetComponent<Text>().text = dc.name;
                }
                else
                {
                    makeBrokenFile(listCard);
                }
            }
            else
            {
                listCard.GetComponent<Image>().color = new Color(0.46f, 0.46f, 0.46f, 0.63f);
                listCard.transform.Find("white").gameObject.SetActive(false);
                listCard.transform.Find("name").gameObject.SetActive(false);
                listCard.transform.Find("Imagebase").gameObject.SetActive(false);
                listCard.transform.Find("image").gameObject.SetActive(false);
            }
            listCard.transform.Find("no").GetComponent<Text>().text = (i+1).ToString();
            listCard.GetComponent<dungeonCardBtn>().setFileId(i);
            // Yields one frame after every eighth card (i = 7, 15, 23 ...) to spread the building
            // across frames.
            if (i % 8 == 7) yield return null;
        }
        // Height is rows times 268, with rows = ceil(slots / columns). For example, 30 slots on 4
        // columns gives 8 rows and 2144. In select mode 268 more is added, matching the extra row
        // that selectHeaderStart reserves when the list is rebuilt during selection.
        listBoxSize = (selectMode ? 268f : 0f) + 268f * Mathf.CeilToInt((float)GM.MyData.getBoxMax() / (int)(GM.ScreenWidth / 228f));
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, listBoxSize);
        
        // Only after all cards exist is the connecting screen removed and the grid shown again.
        GC.blackScreen.hideConnecting();
        transform.Find("filebox/GridGroup").gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks a slot whose card.bin could not be read: dark background, a fixed shield icon at
    /// 120x120 in Imagebase, blank name and no thumbnail.
    /// </summary>
    private void makeBrokenFile(GameObject temp)
    {
        temp.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 0.63f);
        temp.transform.Find("white").gameObject.SetActive(false);
        temp.transform.Find("Imagebase").GetComponent<Image>().sprite = Resources.Load("Items/item_shield_12", typeof(Sprite)) as Sprite;
        temp.transform.Find("Imagebase").GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
        temp.transform.Find("Imagebase").GetComponent<Image>().color = new Color(1f, 1f, 1f);
        temp.transform.Find("name").GetComponent<Text>().text = "";

        temp.transform.Find("Imagebase").gameObject.SetActive(true);
        temp.transform.Find("Imagebase/tx").gameObject.SetActive(false);
        temp.transform.Find("image").gameObject.SetActive(false);
    }

    /// <summary>
    /// Published-tab counterpart of loadAndSetFileList. Cards are yellow when active and gray when
    /// not, and the ids of active cards are collected for checkRejectedCard. checkReject is false
    /// on the reload triggered by that check, so the server is not queried again.
    /// </summary>
    private IEnumerator loadAndSetFileListPublic(bool checkReject)
    {
        if(publisedCardID != null)
        {
            publisedCardID.Clear();
            publisedCardID = null;
        }
        publisedCardID = new List<long>();
        GameObject dcres = (GameObject)Resources.Load("maker/dungeonFileCard");
        for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
        {
            GameObject listCard = Instantiate(dcres, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
            listCard.name = "card" + i;
            listCard.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
            listCard.transform.localPosition = Vector3.zero;
            listCard.transform.localScale = new Vector3(1f, 1f, 1f);

            if (!string.IsNullOrEmpty(GM.MyData.publishedBox[i]))
            {
                dungeonCard dc = loadLocalFile(GM.MyData.publishedBox[i]);
                if (dc != null)
                {
                    setThumbnail(dc, listCard);
                    listCard.GetComponent<Image>().color = dc.active ? GM.COL_YELLOW : GM.COL_GRAY;
                    listCard.transform.Find("name").GetComponent<Text>().text = dc.name;
                    if (dc.active)
                    {
                        publisedCardID.Add(dc.id);
                        Debug.Log(dc.id);
                    }
                }
                else
                {
                    makeBrokenFile(listCard);
                }
            }
            else
            {
                hideCard(listCard);
            }
            listCard.transform.Find("no").GetComponent<Text>().text = (i+1).ToString();
            listCard.GetComponent<dungeonCardBtn>().setPunblicedId(i);
            if (i % 8 == 7) yield return null;
        }
        // Same height rule as the own-box list, using the published slot count. listBoxSize is not
        // updated here, so scrollPos keeps the last own-box height.
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, (selectMode ? 268f : 0f) + 268f * Mathf.CeilToInt((float)GM.MyData.getPublishedBoxMax() / (int)(GM.ScreenWidth / 228f)));

        if (checkReject)
        {
            checkRejectedCard();
        }
        GC.blackScreen.hideConnecting();
        transform.Find("filebox/GridGroup").gameObject.SetActive(true);

    }
    /// <summary>
    /// Asks the server which of the collected published ids were removed. For every local published
    /// card that is active and whose id appears in the reply, the publication data is reset through
    /// clearCard. If any card was reset, a message is shown.
    /// </summary>
    public void checkRejectedCard()
    {
        List<long> rejectedCardID = new List<long>();
        StartCoroutine(
            mainController.api.getDeletedDungeon(publisedCardID, delegate (List<long> responceRejectedId) {
                rejectedCardID = responceRejectedId;
                bool showMessage = false;
                if (rejectedCardID != null && rejectedCardID.Count > 0)
                {
                    for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
                    {
                        if (!string.IsNullOrEmpty(GM.MyData.publishedBox[i]))
                        {
                            dungeonCard dc = loadLocalFile(GM.MyData.publishedBox[i]);
                            if (dc != null && dc.active)
                            {
                                foreach(long rejId in rejectedCardID)
                                {
                                    // The reply id is narrowed to int before being compared with
                                    // the card's id.
                                    int revID = (int)rejId;
                                    if (dc.id == revID)
                                    {
                                        clearCard(dc);
                                        showMessage = true;
                                    }
                                }
                            }
                        }
                    }
                }
                if (showMessage)
                {
                    mainController.mainMessage.view(delegate (bool success) {

                        // Reloads the published list only if the user is still on that tab, the
                        // panel is active and no transition is locked; otherwise the next tab
                        // switch shows the changed cards anyway.
                        if (nowSelectedTab == 1 && gameObject.activeSelf && !GM.transitLock)
                        {
                            if (listCoroutine != null)
                            {
                                StopCoroutine(listCoroutine);
                            }
                            deleteList();
                            listCoroutine = StartCoroutine(loadAndSetFileListPublic(false));
                        }
                       }, GM.message[528]);
                }
                rejectedCardID.Clear();
                rejectedCardID = null;
            })
        );

    }

    /// <summary>
    /// Turns a published card back into an unpublished local one by zeroing its server id,
    /// counters, rating and publish date and clearing its flags. It then saves the card and uploads
    /// it through CloudSave, with the saving indicator shown around both steps.
    /// </summary>
    public void clearCard(dungeonCard card)
    {
        card.active = false;
        card.id = 0;
        card.playCount = 0;
        card.clearCount = 0;
        card.avaragePlayTime = 0;
        card.star = 0;
        card.permit = false;
        card.datePublished = 0;
        card.favoriteCount = 0;
        card.graveMessage = false;
        card.editable = false;
        mainController.saving.show(2);
        card.save();
        CloudSave.Instance.UploadFile(card.getName());
        mainController.saving.hide();
    }

    /// <summary>
    /// Redraws a single slot in place from the current tab's box array, without rebuilding the
    /// grid. It is used after drags, broken-file cleanup and edits. Slots on tab 1 are colored by
    /// active state and slots on tab 0 by cardColor.
    /// </summary>
    public void renewCard(int number)
    {
        GameObject temp = transform.Find("filebox/GridGroup/card" + number).gameObject;
        string fn = "";
        if (nowSelectedTab == 0)
        {
            fn = GM.MyData.myBox[number];
        }
        else
        {
            fn = GM.MyData.publishedBox[number];
        }
        if (!string.IsNullOrEmpty(fn))
        {
            dungeonCard dc = loadLocalFile(fn);
            if (dc != null)
            {
                setThumbnail(dc, temp);
                if (nowSelectedTab == 1)
                {
                    if (dc.active)
                    {
                        temp.GetComponent<Image>().color = GM.COL_YELLOW;
                    }
                    else
                    {
                        temp.GetComponent<Image>().color = GM.COL_GRAY;
                    }
                }
                else
                {
                    temp.GetComponent<Image>().color = GM.CARDCOLOR[dc.cardColor];
                }
                temp.transform.Find("name").GetComponent<Text>().text = dc.name;

                // These children may have been hidden earlier by hideCard, for example when a drag
                // started from this slot, so they are switched back on.
                temp.transform.Find("white").gameObject.SetActive(true);
                temp.transform.Find("name").gameObject.SetActive(true);

                temp.transform.Find("Imagebase").gameObject.SetActive(true);
            } else
            {
                makeBrokenFile(temp);
            }
        }
        else
        {
            hideCard(temp);
        }
        setMyInfo();
    }

    /// <summary>
    /// Gives a slot the empty look. setDragCard also uses it to blank the source slot while its
    /// card is being dragged, even though the box array still holds the name.
    /// </summary>
    public void hideCard(GameObject temp)
    {
        temp.GetComponent<Image>().color = new Color(0.46f, 0.46f, 0.46f, 0.63f);
        temp.transform.Find("white").gameObject.SetActive(false);
        temp.transform.Find("name").gameObject.SetActive(false);
        temp.transform.Find("Imagebase").gameObject.SetActive(false);
        temp.transform.Find("image").gameObject.SetActive(false);
    }

    /// <summary>
    /// Looks for thumb.png in the card's folder. LoadImage replaces the 0x0 placeholder texture
    /// with the PNG's real size. When the file is present, the thumbnail replaces the Imagebase
    /// icon; otherwise only the image child is hidden and Imagebase stays as it was.
    /// </summary>
    public void setThumbnail(dungeonCard d, GameObject temp)
    {
        string dungeonPath = GM.getPath();
        string filename = dungeonPath + d.getName() + "/thumb.png";
        if (File.Exists(filename))
        {
            byte[] bin = File.ReadAllBytes(filename);
            Texture2D texture = new Texture2D(0, 0);
            ImageConversion.LoadImage(texture, bin);

            temp.transform.Find("Imagebase").gameObject.SetActive(false);
            temp.transform.Find("image").gameObject.SetActive(true);
            temp.transform.Find("image").GetComponent<RawImage>().texture = texture;
        }
        else
        {
            temp.transform.Find("image").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads folder fn's card.bin under GM.getPath(), decrypts it with the local AES key and
    /// unpacks it with MsgPack into a dungeonCard. Every exception, including ones not listed,
    /// becomes null, and callers treat null as a broken file.
    /// </summary>
    public dungeonCard loadLocalFile(string fn)
    {
        ObjectPacker objectPacker = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        try
        {
            byte[] bin = File.ReadAllBytes(GM.getPath() + fn + "/card.bin");
            byte[] decBin = aes.DecryptAESLocal(bin);
            return objectPacker.Unpack<dungeonCard>(decBin);
        }
        catch (IOException ex)
        {
            Debug.LogError(ex.Message);
            return null;
        }
        catch (FormatException)
        {
            Debug.Log("ObjectPackerで解凍できない");
            return null;
        }
        catch (CryptographicException)
        {
            Debug.Log("暗号の解凍ができない");
            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Sorts newer dateModify first: a later y returns 1, so y goes before x. Equal dates also
    /// return 1.
    /// </summary>
    private int compareDC(dungeonCard x, dungeonCard y)
    {
        dateA = x.dateModify;
        dateB = y.dateModify;

        if (dateA < dateB) return 1;
        else if (dateA > dateB) return -1;
        else return 1;
    }

    /// <summary>
    /// Clears the grid and reloads whichever tab is current.
    /// </summary>
    public void reList()
    {
        deleteList();
        if (nowSelectedTab == 0)
        {
            loadList();
        }
        else
        {
            loadListPublished();
        }
    }
    /// <summary>
    /// Destroys every card and its children. Destroy takes effect at the end of the frame, so
    /// freshly started loaders add new cards next to ones that are already scheduled for removal.
    /// Unused assets such as thumbnail textures are then unloaded and a collection is forced.
    /// </summary>
    public void deleteList()
    {
        foreach (Transform child in transform.Find("filebox/GridGroup").gameObject.transform)
        {
            foreach (Transform tr in child.transform)
            {
                Destroy(tr.gameObject);
            }
            Destroy(child.gameObject);
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Click on an own-box slot. It is ignored while a drag is active. Outside select mode it opens
    /// the new window for an empty slot and the detail window for a readable one; for a broken one
    /// it offers to delete the folder.
    /// </summary>
    public void clickCard(int id)
    {
        if(!nowDrag)
        {
            if (!selectMode)
            {
                nowBoxNumber = id;
                if (string.IsNullOrEmpty(GM.MyData.myBox[id]))
                {
                    winNew.showStart();
                }
                else
                {
                    dungeonCard dc = loadLocalFile(GM.MyData.myBox[id]);
                    if (dc != null)
                    {
                        winDetail.showStart(dc);
                    }
                    else
                    {
                        mainController.mainDialog.view((bool success) => {
                            if (success == true)
                            {
                                // The slot is cleared only if its folder is gone or was deleted
                                // successfully; if the delete fails, the name stays and the slot
                                // still shows as broken.
                                if (Directory.Exists(GM.getPath() + GM.MyData.myBox[id]))
                                {
                                    if (deleteFolder(GM.getPath() + GM.MyData.myBox[id]))
                                    {
                                        GM.MyData.myBox[id] = "";
                                    }
                                }
                                else
                                {
                                    GM.MyData.myBox[id] = "";
                                }
                                mainController.saveMydata();
                                renewCard(nowBoxNumber);
                            }
                        }, GM.message[530]);
                    }

                }
            }
            else
            {
                // In select mode any slot can be picked, except the slot the selection started
                // from when it started on tab 0.
                if (nowBoxNumber != id || backupnowSelectedTab != 0)
                {
                    selectHeaderEnd(id);
                }
            }
        }
    }
    /// <summary>
    /// Published-tab click, following the same flow as clickCard but opening winPublished.
    /// </summary>
    public void clickCardPublished(int id)
    {
        if (!nowDrag)
        {
            if (!selectMode)
            {
                nowBoxNumber = id;
                if (!string.IsNullOrEmpty(GM.MyData.publishedBox[id]))
                {
                    dungeonCard dc = loadLocalFile(GM.MyData.publishedBox[id]);
                    if (dc != null)
                    {
                        winPublished.showStart(dc);
                    }
                    else
                    {
                        mainController.mainDialog.view((bool success) => {
                            if (success == true)
                            {
                                if (Directory.Exists(GM.getPath() + GM.MyData.publishedBox[id]))
                                {
                                    if (deleteFolder(GM.getPath() + GM.MyData.publishedBox[id]))
                                    {
                                        GM.MyData.publishedBox[id] = "";
                                    }
                                }
                                else
                                {
                                    GM.MyData.publishedBox[id] = "";
                                }
                                mainController.saveMydata();
                                renewCard(nowBoxNumber);
                            }
                        }, GM.message[530]);
                    }

                }
            }
            else
            {
                // In select mode only empty published slots can be picked.
                if (string.IsNullOrEmpty(GM.MyData.publishedBox[id]))
                {
                    selectHeaderEnd(id);
                }
            }
        }
    }

    /// <summary>
    /// Updates the name and background color of the last clicked card after an edit, without
    /// reloading from disk.
    /// </summary>
    public void changeCardDetail(string name, int c)
    {
        transform.Find("filebox/GridGroup/card" + nowBoxNumber + "/name").GetComponent<Text>().text = name;
        transform.Find("filebox/GridGroup/card" + nowBoxNumber).GetComponent<Image>().color = GM.CARDCOLOR[c];
    }

    public void changeCardDetail(string name)
    {
        transform.Find("filebox/GridGroup/card" + nowBoxNumber + "/name").GetComponent<Text>().text = name;
    }

    public void setDetail(dungeonCard card)
    {
        winDetail.showStartBackFromEdit(card);
    }

    public void selectHeaderStart(selectHeaderCallback Callback, string modetx, int tab)
    {
        selectHeaderStart(Callback, modetx, tab, false);
    }

    /// <summary>
    /// Enters select mode. The header slides from -300 to 0 over 0.25 s and the grid grows by one
    /// 268-unit row so the last cards are not covered. In play mode -1 is stored as the backup tab,
    /// so cancelling leaves the screen.
    /// </summary>
    public void selectHeaderStart(selectHeaderCallback Callback, string modetx, int tab, bool playMode)
    {
        selectHeader.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f);
        selectHeader.SetActive(true);
        LeanTween.move(selectHeader.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), 0.25f).setEase(LeanTweenType.linear);
        selectHeader.transform.Find("textbox/Text").GetComponent<Text>().text = modetx;
        if (playMode)
        {
            backupnowSelectedTab = -1;
        }
        else
        {
            backupnowSelectedTab = nowSelectedTab;
        }
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.x, transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.y + 268f);

        // The tab switch runs before selectMode is set, because clickTab ignores clicks while
        // selectMode is on. The list coroutine then runs in select mode and adds the extra row
        // itself.
        if (tab != nowSelectedTab)
        {
            Debug.Log("tab " + tab);
            clickTab(tab);
        }

        selectMode = true;
        savedCallback = Callback;
    }



    /// <summary>
    /// Cancel button. The hide tween starts, the callback receives -1, and selectCancel is set; the
    /// tween's completion reads it 0.15 s later.
    /// </summary>
    public void clickSelectHeaderClose()
    {
        selectHeaderHide();
        savedCallback(-1);
        selectCancel = true;
    }

    public void selectHeaderEnd(int selectedNumber)
    {
        Debug.Log("moselectHeaderCallbackve");
        selectHeaderHide();
        savedCallback(selectedNumber);
        selectCancel = false;
    }
    /// <summary>
    /// Slides the header back down over 0.15 s and removes the 268 units that selectHeaderStart
    /// added. selectHeaderEndHide runs only when the tween completes.
    /// </summary>
    private void selectHeaderHide()
    {
        LeanTween.move(selectHeader.GetComponent<RectTransform>(), new Vector3(0f, -300f, 0f), 0.15f).setEase(LeanTweenType.linear).setOnComplete(selectHeaderEndHide);
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.x, transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.y - 268f);

    }

    /// <summary>
    /// selectMode is cleared first so that hideStart, which does nothing in select mode, can close
    /// the screen after a play-mode cancel. After a cancel in normal mode the original tab is
    /// restored if the selection had switched to another one.
    /// </summary>
    private void selectHeaderEndHide()
    {
        selectHeader.SetActive(false);
        selectMode = false;
        Debug.Log("backupnowSelectedTab " + backupnowSelectedTab);
        if (selectCancel && backupnowSelectedTab == -1)
        {
            hideStart();
        }
        else if (selectCancel && backupnowSelectedTab != nowSelectedTab)
        {
            clickTab(backupnowSelectedTab);
        }
    }

    /// <summary>
    /// Scans every folder under GM.getPath(). A folder counts as valid when both card.bin and
    /// map.bin exist and each one decrypts and unpacks. Folders that fail are handed to
    /// checkExitCard, which deletes only unreferenced ones. A plain IOException is only logged and
    /// the folder is kept.
    /// </summary>
    public void checkLocalFolderAndAdd()
    {
        List<dungeonCard> exsistCard = new List<dungeonCard>();
        ObjectPacker objectPacker = new ObjectPacker();
        Crypt.AES aes = new Crypt.AES();
        string[] localDir = Directory.GetDirectories(GM.getPath());
        int listNum = -1;
        Debug.Log("ローカルフォルダ数 " + localDir.Length);
        foreach (string s in localDir)
        {
            try
            {
                listNum = -1;
                if (File.Exists(s + "/card.bin") && File.Exists(s + "/map.bin"))
                {
                    byte[] bin = File.ReadAllBytes(s + "/card.bin");
                    byte[] decBin = aes.DecryptAESLocal(bin);
                    exsistCard.Add(new dungeonCard());
                    // listNum records the index of the placeholder just added, so a later decrypt
                    // or unpack failure in the same folder removes that entry again. It is reset
                    // to -1 for each folder.
                    listNum = exsistCard.Count - 1;
                    exsistCard[listNum] = objectPacker.Unpack<dungeonCard>(decBin);
                    bin = File.ReadAllBytes(s + "/map.bin");
                    decBin = aes.DecryptAESLocal(bin);
                    objectPacker.Unpack<mapDataLocal>(decBin);
                }
                else
                {
                    Debug.Log("必要ファイル不足");
                    checkExitCard(s);
                }
            }
            catch (IOException ex)
            {
                Debug.LogError(ex.Message);
            }
            catch (FormatException)
            {
                Debug.Log("ObjectPackerで解凍できない");
                if (listNum != -1)
                {
                    exsistCard.Remove(exsistCard[listNum]);
                }
                checkExitCard(s);
            }
            catch (CryptographicException)
            {
                Debug.Log("暗号の解凍ができない");
                if (listNum != -1)
                {
                    exsistCard.Remove(exsistCard[listNum]);
                }
                checkExitCard(s);
            }
        }
        exsistCard.Sort(compareDC);
        exsistCard.Clear();
        exsistCard = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// dName is the part after the last "/"; for ".../abc" it is "abc", and with no "/" the whole
    /// string. The folder is kept if that name appears in any box, avatar, purchased-avatar or
    /// equipped list; otherwise it is deleted.
    /// </summary>
    private void checkExitCard(string s)
    {
        string dName = s.Substring(s.LastIndexOf("/") + 1, s.Length - s.LastIndexOf("/") - 1);
        for (int i = 0; i < GM.MyData.getBoxMax(); i++)
        {
            if (GM.MyData.myBox[i] == dName)
            {
                return;
            }
        }
        for (int j = 0; j < GM.MyData.getPublishedBoxMax(); j++)
        {
            if (GM.MyData.publishedBox[j] == dName)
            {
                return;
            }
        }
        for (int g = 0; g < GM.MyData.getAvatarMax(); g++)
        {
            if (GM.MyData.avatarData.myAvatar[g] == dName)
            {
                return;
            }
        }
        for (int g = 0; g < GM.MyData.getPublishedAvatarMax(); g++)
        {
            if (GM.MyData.avatarData.publishedAvatar[g] == dName)
            {
                return;
            }
        }
        for (int g = 0; g < GM.MyData.avatarData.purchasedAvatar.Length; g++)
        {
            if (GM.MyData.avatarData.purchasedAvatar[g] == dName)
            {
                return;
            }
        }
        for (int g = 0; g < GM.MyData.idledata.equipping.Length; g++)
        {
            if (GM.MyData.idledata.equipping[g] == dName)
            {
                return;
            }
        }
        Debug.LogWarning("C 管理外の破損ファイル");
        deleteFolder(s);
    }

    /// <summary>
    /// Deletes the folder's top-level files, then the directory itself without recursion.
    /// Directory.Delete with false throws IOException on a non-empty directory, so a folder with
    /// subfolders returns false and stays.
    /// </summary>
    public bool deleteFolder(string fn)
    {
        try
        {
            string[] arrays = System.IO.Directory.GetFiles(fn, "*.*");
            foreach (string s in arrays)
            {
                System.IO.File.Delete(s);
            }
            System.IO.Directory.Delete(fn, false);
            return true;
        }
        catch (IOException ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// True if the folder name appears in either the own-box or the published-box array.
    /// </summary>
    private bool checkExsistCard(string dname)
    {
        for (int i = 0; i < GM.MyData.getBoxMax(); i++)
        {
            if (dname == GM.MyData.myBox[i])
            {
                return true;
            }
        }
        for (int j = 0; j < GM.MyData.getPublishedBoxMax(); j++)
        {
            if (dname == GM.MyData.publishedBox[j])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Puts the name into the first empty own-box slot. If every slot is full, only a log line is
    /// written and the name is not stored.
    /// </summary>
    public void setCardEmptyArea(string dname)
    {
        for (int i = 0; i < GM.MyData.getBoxMax(); i++)
        {
            if (string.IsNullOrEmpty(GM.MyData.myBox[i]))
            {
                GM.MyData.myBox[i] = dname;
                return;
            }
        }
        Debug.Log("空きなし");
    }

    /// <summary>
    /// Same as setCardEmptyArea for published slots, except that a full array is silently ignored.
    /// </summary>
    public void setCardEmptyAreapublishedBox(string dname)
    {
        for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
        {
            if (string.IsNullOrEmpty(GM.MyData.publishedBox[i]))
            {
                GM.MyData.publishedBox[i] = dname;
                return;
            }
        }
    }

    /// <summary>
    /// Called when a test play ends. On the own-box tab, a card that is not yet permitted takes the
    /// cleared result, which may stay false, and is then saved, uploaded and rechecked in the
    /// detail window. On the published tab, the permit flag is only ever set to true. The current
    /// list is then reloaded and the black screen fades out over 0.4 s.
    /// </summary>
    public void returnFromTestPlay(bool cleared)
    {
        Debug.Log("return From Test Game");

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        GC.playEditBGM();
        gameObject.SetActive(true);
        if (nowSelectedTab == 0)
        {
            if (!winDetail.card.permit)
            {
                winDetail.card.permit = cleared;
                mainController.saving.show(2);
                winDetail.card.save();
                CloudSave.Instance.UploadFile(winDetail.card.getName());
                mainController.saving.hide();
                winDetail.checkPermit();
                mainController.topPanel.showThis();
            }
            loadList();
        }
        else
        {
            if (!winPublished.card.permit)
            {
                if (cleared)
                {
                    winPublished.card.permit = cleared;
                    mainController.saving.show(2);
                    winPublished.card.save();
                    CloudSave.Instance.UploadFile(winPublished.card.getName());
                    mainController.saving.hide();
                }
            }
            mainController.topPanel.showThis();
            loadListPublished();
        }
        GC.blackScreen.hide(0.4f);
    }

    /// <summary>
    /// After confirmation, the current tab's filled slots are packed to the front, ordered by
    /// dateModify, newest first. Unreadable cards get time 0 and end up last. For example, slots
    /// ["a", "", "b"] with times 5 and 9 become ["b", "a", ""]. The data is then saved, the list
    /// rebuilt and the scroll reset to the top.
    /// </summary>
    public void clickSortCard()
    {
        mainController.mainDialog.view((bool success) => {
            if (success == true)
            {
                List<sortListCard> dataList = new List<sortListCard>();
                if (nowSelectedTab == 0)
                {
                    for (int i = 0; i < GM.MyData.getBoxMax(); i++)
                    {
                        if (!string.IsNullOrEmpty(GM.MyData.myBox[i]))
                        {
                            dungeonCard sc = loadLocalFile(GM.MyData.myBox[i]);
                            dataList.Add(new sortListCard(sc != null ? sc.dateModify : 0, GM.MyData.myBox[i]));
                        }
                    }
                    // Compares b to a so the sort is descending.
                    dataList.Sort((sortListCard a, sortListCard b) => b.time.CompareTo(a.time));
                    int count = 0;
                    foreach (sortListCard dc in dataList)
                    {
                        GM.MyData.myBox[count] = dc.name;
                        count++;
                    }
                    // Slots after the packed ones are emptied, since their names were already
                    // copied forward.
                    for (int i = count; i < GM.MyData.getBoxMax(); i++)
                    {
                        GM.MyData.myBox[i] = "";
                    }
                    GM.MyData.save();
                    reList();
                    transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                }
                else
                {
                    for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
                    {
                        if (!string.IsNullOrEmpty(GM.MyData.publishedBox[i]))
                        {
                            dungeonCard sc = loadLocalFile(GM.MyData.publishedBox[i]);
                            dataList.Add(new sortListCard(sc != null ? sc.dateModify : 0, GM.MyData.publishedBox[i]));
                        }
                    }
                    dataList.Sort((sortListCard a, sortListCard b) => b.time.CompareTo(a.time));
                    int count = 0;
                    foreach (sortListCard dc in dataList)
                    {
                        GM.MyData.publishedBox[count] = dc.name;
                        count++;
                    }
                    for (int i = count; i < GM.MyData.getPublishedBoxMax(); i++)
                    {
                        GM.MyData.publishedBox[i] = "";
                    }
                    mainController.saveMydata();
                    reList();
                    transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                }
                dataList.Clear();
                dataList = null;
            }
        }, GM.message[192]);
    }

    /// <summary>
    /// Starts a drag only from a filled slot. It copies the slot's name, color and thumbnail onto
    /// the floating dragCard, remembers dragStartId and blanks the source slot. Both drag flags are
    /// reset first, so an empty slot leaves no drag active.
    /// </summary>
    public void setDragCard(int id, Vector3 xy)
    {
        bool isCardExsist = false;
        nowDrag = false;
        nowDrag2 = false;
        if (nowSelectedTab == 0)
        {
            if (!string.IsNullOrEmpty(GM.MyData.myBox[id]))
            {
                isCardExsist = true;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(GM.MyData.publishedBox[id]))
            {
                isCardExsist = true;
            }
        }
        if (isCardExsist)
        {
            dragCard.SetActive(true);
            dragCard.transform.position = xy;
            dragStartId = id;
            nowDrag = true;
            nowDrag2 = true;
            dragCard.transform.Find("name").GetComponent<Text>().text = transform.Find("filebox/GridGroup/card" + id + "/name").GetComponent<Text>().text;
            dragCard.transform.GetComponent<Image>().color = transform.Find("filebox/GridGroup/card" + id).GetComponent<Image>().color;
            if (transform.Find("filebox/GridGroup/card" + id + "/image").gameObject.activeSelf)
            {
                dragCard.transform.Find("image").GetComponent<RawImage>().texture = transform.Find("filebox/GridGroup/card" + id + "/image").GetComponent<RawImage>().texture;
                dragCard.transform.Find("image").gameObject.SetActive(true);
            }
            else
            {
                dragCard.transform.Find("image").gameObject.SetActive(false);
            }
            hideCard(transform.Find("filebox/GridGroup/card" + id).gameObject);
        }
    }

    public void setDragMove(Vector3 xy)
    {
        if (nowDrag)
        {
            dragCard.transform.position = xy;
        }
    }


    /// <summary>
    /// Auto-scrolls the grid while the pointer is near an edge, faster the closer it gets. Below
    /// 15% of the screen height the offset grows by 0.15/yper*10, so yper 0.05 adds 30 per call.
    /// Above 58% it shrinks by 0.58/(1-yper)*10, so yper 0.8 removes 29.
    /// </summary>
    public void scrollPos(Vector3 xy)
    {
        yper = xy.y / GM.screenVertical;
        if (yper > 0f && yper < 1f)
        {
            if (yper < 0.15f)
            {
                ny = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y + 0.15f / yper * 10;
                // Caps the offset at the list height minus the visible area, taken as ScreenHeight
                // - 600.
                if (ny > listBoxSize - (GM.ScreenHeight - 600))
                {
                    ny = listBoxSize - (GM.ScreenHeight - 600);
                }
                transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, ny);
            }
            else if (yper > 0.58f)
            {
                ny = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y - 0.58f / (1 - yper) * 10;
                if (ny < 0f)
                {
                    ny = 0f;
                }
                transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, ny);
            }
        }
    }

    /// <summary>
    /// Ends the floating card. A release over the starting slot redraws it, because setDragCard had
    /// blanked it and droppedCard ignores that case.
    /// </summary>
    public void endDragCard(int id)
    {
        if (nowDrag)
        {
            dragCard.SetActive(false);
            if (id == dragStartId)
            {
                renewCard(dragStartId);
            }
            nowDrag = false;
        }
    }

    /// <summary>
    /// Drop onto another slot. If the target is empty, the folder name moves there, the data is
    /// saved and both slots are redrawn; if it is occupied, nothing is swapped and only the source
    /// slot is redrawn.
    /// </summary>
    public void droppedCard(int id)
    {
        if (nowDrag2)
        {
            if (nowSelectedTab == 0)
            {
                if (id != dragStartId)
                {
                    if (string.IsNullOrEmpty(GM.MyData.myBox[id]))
                    {
                        GM.MyData.myBox[id] = GM.MyData.myBox[dragStartId];
                        GM.MyData.myBox[dragStartId] = "";
                        mainController.saveMydata();
                        renewCard(dragStartId);
                        renewCard(id);
                    }
                    else
                    {
                        renewCard(dragStartId);
                    }
                }
            }
            else
            {
                if (id != dragStartId)
                {
                    if (string.IsNullOrEmpty(GM.MyData.publishedBox[id]))
                    {
                        GM.MyData.publishedBox[id] = GM.MyData.publishedBox[dragStartId];
                        GM.MyData.publishedBox[dragStartId] = "";
                        mainController.saveMydata();
                        renewCard(dragStartId);
                        renewCard(id);
                    }
                    else
                    {
                        renewCard(dragStartId);
                    }
                }
            }
            nowDrag2 = false;
        }
    }

    /// <summary>
    /// Opens the help page in the external browser only after the user confirms the dialog.
    /// </summary>
    public void clickHelp()
    {
        mainController.mainDialog.view((bool success) => {
            if (success == true)
            {
                Application.OpenURL("http://docs.example/help");
            }
        }, GM.message[293]);
    }

}
