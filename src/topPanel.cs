/*
 * Drives the title screen: laying out the logo, version text and sky for the device and time of
 * day, refreshing the quest, mail and balance badges, and running the startup sequence. `show`
 * first checks login; once logged in, `getNews` chains through callbacks: news dialogs one at a
 * time, then presents one at a time, then `topPanelStart`. `alreadyReadNewsPresent` is set at the
 * end of that chain, so later returns to the title skip news and presents and go straight to
 * `topPanelStart`. `Update` handles the Escape-to-quit key, and the mine, bank-bubble and link
 * handlers cover the rest of the screen.
 */
using MSDKHelper;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class topPanel : MonoBehaviour
{

    public main mainController;
    public MSDKLogin msdk_login;
    public DiamondViewer diamondViewer;
    public presentWin presentWin;
    public guildPanel guildPnl;
    public MailBox mailBox;
    public GameObject questCanComplete;
    public GameObject mpNotification;

    /// <summary>
    /// Only reset by `Init`; nothing else in this class reads or writes it.
    /// </summary>
    private bool waitingAd = false;
    /// <summary>
    /// Set by `show`; `Update` only reacts to Escape while this is true.
    /// </summary>
    public bool active = false;
    public bool topChildPanelActive = false;
    public bool launchNews = false;
    public bool C_LOGIN = false;
    private bool showAlready = false;
    /// <summary>
    /// Becomes true at the end of the first `topPanelStart`. After that, `getNews` and `getPresent`
    /// go straight to `topPanelStart`, and the black-screen fade and tutorials are skipped. `Init`
    /// clears it, so the sequence replays after a re-init.
    /// </summary>
    private bool alreadyReadNewsPresent = false;

    /// <summary>
    /// Index of the next news item for `checkNews`; reset to 0 after each successful `readNews`.
    /// </summary>
    private int newsCount = 0;
    private List<news> newslist;
    /// <summary>
    /// Index of the next present for `checkPresent`; reset to 0 after each successful
    /// `readPresent`.
    /// </summary>
    private int presentCount = 0;
    private List<presentData> presents;
    private Vector2 touchPoint;
    /// <summary>
    /// World-space Y where mine debris lands; computed in `show` and read by `makeMineBinstans`.
    /// </summary>
    private float mineY;
    /// <summary>
    /// Step counter for the `buruburu` shake; shaking continues while it is below 6.
    /// </summary>
    private int buru;
    /// <summary>
    /// Resting anchored position of the mine, captured in `Init`; `endburu` restores the mine to it
    /// after shaking.
    /// </summary>
    private Vector2 minexy;
    private int CHARGETIME = 900;
    private int CHARGERAND = 60;

    //--------------

    public void Init()
    {
        // Clears the session flags so the next `show` runs the full news/present/tutorial sequence
        // again.
        C_LOGIN = false;
        showAlready = false;
        launchNews = false;
        waitingAd = false;
        alreadyReadNewsPresent = false;

        if (GM.CHINESE) transform.Find("agreement").gameObject.SetActive(false);

        setText();

        if(GM.CHINESE) {
            var showText = GM.VERSION_TOP + "(" + GM.VERSION + ")";
            transform.Find("version").GetComponent<Text>().text = showText;
            if(GM.DEMO)transform.Find("btns/unlimited").gameObject.SetActive(false);
        }else{
            transform.Find("version").GetComponent<Text>().text = "Ver " + GM.VERSION_TOP + "(" + GM.VERSION + ")" + "\n" + GM.LANGUAGE;
        }


        if (GM.Landscape == 1)
        {
            transform.Find("gold").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GM.ScreenHeight / 2 - 100);

            transform.Find("logo").transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
            transform.Find("logo").GetComponent<RectTransform>().anchoredPosition = new Vector2(GM.ScreenWidth / 2 * -1 + 180, GM.ScreenHeight / 2 - 80);
        }
        else if (GM.ScreenWidth / GM.ScreenHeight >= 0.75f)
        {
            transform.Find("logo").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 241);
            transform.Find("logo").transform.localScale = new Vector3(0.36f, 0.36f, 0.36f);
        }

        // Must run before any shake, because `buruburu` and `endburu` offset from and return to
        // this stored position.
        minexy = transform.Find("mine").GetComponent<RectTransform>().anchoredPosition;

        transform.Find("beta").gameObject.SetActive(GM.BETA);

        mainController.nowTitle = true;

    }

    public void setText()
    {
        if (GM.CHINESEREVIEW)
        {
            transform.Find("logo").GetComponent<Image>().sprite = Resources.Load("sprite/logo_ChineseSimplified_check", typeof(Sprite)) as Sprite;
        }
        else
        {
            // Loads the logo for the current language and falls back to the English sprite when no
            // sprite exists for that language.
            Sprite logoSp = Resources.Load("sprite/logo_" + GM.LANGUAGE_FILENAME, typeof(Sprite)) as Sprite;
            if (logoSp == null)
            {
                logoSp = Resources.Load("sprite/logo_english", typeof(Sprite)) as Sprite;
            }
            transform.Find("logo").GetComponent<Image>().sprite = logoSp;
            logoSp = null;
        }

        transform.Find("btns/btn1/tx").GetComponent<Text>().text = GM.message[177];
        transform.Find("btns/btn2/tx").GetComponent<Text>().text = GM.message[178];
        transform.Find("btns/ranking/tx").GetComponent<Text>().text = GM.message[269];
        transform.Find("btns/usetBtn/tx").GetComponent<Text>().text = GM.message[249];

        transform.Find("Copyright").GetComponent<Text>().text = GM.message[611];

        transform.Find("agreement/tx").GetComponent<Text>().text = GM.message[529];

        transform.Find("staff/tx").GetComponent<Text>().text = GM.message[602];
    }
    public void initOk()
    {
        // topHider終了
        transform.Find("btns").gameObject.SetActive(true);
    }
    public void awakeTop()
    {
        // Kept as a separate entry point that simply delegates to `show`.
        show();
    }

    private void OnEnable()
    {
        // Refreshes the badges each time the panel object becomes active, including the
        // `SetActive(true)` inside `show`.
        UpdateFrontPageTips();
    }
    public void UpdateFrontPageTips()
    {
        UpdateQuestInfo();
        UpdateMailBox();

        diamondViewer.GetBalance();
        diamondViewer.topUpList.ClickGetMpInfo();
    }

    public void UpdateMailBox()
    {
        // Without a login token there is nothing to fetch, so the mail request is skipped.
        if (string.IsNullOrEmpty(GM.tokenMSDK))
        {
            return;
        }

        mailBox.GetMails();
    }
    public void UpdateQuestInfo()
    {
        if (string.IsNullOrEmpty(GM.tokenMSDK))
        {
            return;
        }

        // The badge decision runs in the callback, after the quest data has been refreshed.
        // `questCanComplete` turns on if at least one item is complete and its reward has not been
        // taken; an empty list leaves it off.
        guildPnl.questPanel.UpdateData(callback: () =>
        {
            bool isGot = false;
            foreach (var item in guildPnl.questPanel.listItem)
            {
                if (item.IsComplelte() && !item.IsTakeReward)
                {
                    isGot = true;
                    break;
                }
            }

            guildPnl.questPanel.UpdateUI();
            questCanComplete.SetActive(isGot);
        });
    }

    public void show()
    {
        GM.nowMode = 2;
        GM.deepLinkOK = true;
        mainController.GC.playBGM(2, true);
        active = true;
        topChildPanelActive = false;

        UpdateQuestInfo();
        UpdateMailBox();

        // Shows one, both or neither of the two purchase labels; when neither flag is set the
        // existing text is left unchanged.
        if(GM.MyData.unlimited && GM.MyData.partsPack)transform.Find("logo/provertext").GetComponent<Text>().text = GM.message[612] + " + " + GM.message[613];
        else if(GM.MyData.unlimited)transform.Find("logo/provertext").GetComponent<Text>().text = GM.message[612];
        else if(GM.MyData.partsPack)transform.Find("logo/provertext").GetComponent<Text>().text = GM.message[613];

        // Multi-touch stays off while the title is shown; `hide` turns it back on.
        Input.multiTouchEnabled = false;
        float f;

        //朝焼け
        if (System.DateTime.Now.Hour >= 5 && System.DateTime.Now.Hour < 9)
        {
            f = -857;
        }
        //青空
        else if (System.DateTime.Now.Hour >= 8 && System.DateTime.Now.Hour < 17)
        {
            f = -517;

        }
        //夕焼け
        else if (System.DateTime.Now.Hour >= 17 && System.DateTime.Now.Hour <= 18)
        {
            f = -162;
        }else{
            //夜
            f = 187;
        }

        // f slides the sky image vertically so that the band for the current time shows.
        transform.Find("backSky/sora").GetComponent<RectTransform>().anchoredPosition = new Vector2(1200, f);
        gameObject.SetActive(true);
        setMyGold();

        //銀行利子のチェック
        transform.Find("bank/fukidashi").gameObject.SetActive(false);
        // Interest is fetched asynchronously; only when `depositGold` exceeds 100 does the bubble
        // pop from scale 0.2 to 0.5 over 0.2 s. The error callback does nothing, so the bubble
        // simply stays hidden.
        StartCoroutine(mainController.api.getDepositGold(() =>
        {
            if (GM.MyData.depositGold > 100)
            {
                //利子がたまってたら、吹き出しを出す
                transform.Find("bank/fukidashi").gameObject.SetActive(true);
                transform.Find("bank/fukidashi").transform.localScale = new Vector3(0.2f, 0.2f, 1);
                LeanTween.scale(transform.Find("bank/fukidashi").gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.2f);
            }

        }, () =>
        {
        }));

        // The landing line sits 53 units below the mine, scaled by `screenVertical /
        // ScreenHeight`. When the two are equal, it is exactly 53 world units below.
        mineY = transform.Find("mine").transform.position.y - 53 * GM.screenVertical / GM.ScreenHeight;

        // Stops the sequence here when not logged in: news and presents are not fetched by this
        // call and `startGame` is cleared.
        if (!MSDKHelper.MSDKHandler.IsLoggedIn)
        {
            mainController.startGame = false;
            MsdkLogin();
            return;
        }

        getNews();
    }

    private void MsdkLogin()
    {
        if (MSDKHelper.MSDKHandler.IsLoggedIn)
            return;

        // Auto-login is used only for an already-logged-in account, when the restart helper does
        // not ask to skip it and this is not the first start; otherwise the start screen is shown.
        if (GM.MyData.IsAccountLogined && !SingletonBehaviour<RestartHelper>.Instance.IsSkipAutologin && !msdk_login.IsFirstStart())
        {
            msdk_login.AutoLogin();
        }
        else
        {
            msdk_login.showStart();
        }
    }

    private void getNews()
    {
        if (!alreadyReadNewsPresent)
        {
            // A failed news fetch skips straight to presents, so a network error does not stall
            // the title.
            readNews(() =>
                    {
                        newsCount = 0;
                        checkNews();
                    }, () =>
                    {
                        getPresent();
                    });
        }
        else
        {//ゲーム中に戻ってきた場合
            topPanelStart();
        }
    }

    private void readNews(System.Action successCallback, System.Action errorCallback)
    {
        // Runs as a coroutine on `GC`, so it continues regardless of this panel's own coroutines.
        IEnumerator c = mainController.GC.mainController.api.getNews((List<news> loadNewslist) =>
        {
            newslist = loadNewslist;
            successCallback();
        }, () =>
        {
            errorCallback();
        });

        mainController.GC.StartCoroutine(c);
    }

    public void ClickFeedback()
    {
        WebViewTool.OpenUrl("https://support.qq.com/product/YOUR_PRODUCT_ID?openid=" + MSDKHandler.userOpenId + "&id=" + GM.MyData.userName, false);
    }

    public void checkNews()
    {
        // Shows one item per call; its close callback advances `newsCount` and calls back in, so
        // dialogs appear sequentially. For 3 items the calls show indices 0, 1 and 2, then the
        // fourth call moves on to `getPresent`.
        if (newsCount < newslist.Count)
        {
            // One-time items pass "N" plus the id as their key, while the other branch passes
            // none.
            if (newslist[newsCount].onetime)
            {                                       //第二引数は重複確認用
                mainController.mainMessage.viewNews((bool a) =>
                {
                    newsCount++;
                    mainController.IC.hideCursor();
                    checkNews();
                }, "N" + newslist[newsCount].id, GM.splitMessage(newslist[newsCount].text));
            }
            else
            {
                mainController.mainMessage.viewNews((bool a) =>
                {
                    newsCount++;
                    mainController.IC.hideCursor();
                    checkNews();
                }, GM.splitMessage(newslist[newsCount].text));
            }
        }
        else
        {
            getPresent();
        }
    }

    public void CheckMpInfo()
    {
        Debug.LogError(string.Format("判断营销活动:{0}", MidasHelper.listUTPMp.Count));
        // The marketing badge shows only while `MidasHelper.listUTPMp` has entries.
        mpNotification.SetActive(MidasHelper.listUTPMp.Count > 0);
    }

    public void getPresent()
    {
        if (!alreadyReadNewsPresent)
        {
            // A failed present fetch goes directly to `topPanelStart`.
            readPresent(() =>
                    {
                        presentCount = 0;
                        checkPresent();
                    }, () =>
                    {
                        topPanelStart();
                    });
        }
        else
        {
            topPanelStart();
        }
    }

    private void readPresent(System.Action successCallback, System.Action errorCallback)
    {
        IEnumerator c = mainController.GC.mainController.api.getPresents((List<presentData> loadPresentlist) =>
        {
            presents = loadPresentlist;
            successCallback();
        }, () =>
        {
            errorCallback();
        });

        mainController.GC.StartCoroutine(c);
    }

    public void checkPresent()
    {
        // Same one-at-a-time recursion as `checkNews`: each present window's close callback
        // increments `presentCount` and calls this method again until the list is exhausted.
        if (presentCount < presents.Count)
        {
            presentWin.showStart(() =>
               {
                   presentCount++;
                   mainController.IC.hideCursor();
                   checkPresent();
               }, presents[presentCount]);
        }
        else
        {
            topPanelStart();
        }
    }

    public void topPanelStart()
    {
        if (!alreadyReadNewsPresent)
        {
            // Only on the first pass: the black screen fades out over 0.6 s, then tutorials show.
            // If this is the first login today, a notice dialog appears first and the tutorials
            // follow when it closes.
            mainController.blackscreen.hide(() =>
           {
               if (mainController.frontCanvas.transform.Find("loginMenu").GetComponent<loginMenu>().checkfirstLoginToday())
               {
                   mainController.mainMessage.chineseArrView((bool success) =>
                   {
                       mainController.mainMessage.viewTutrial("fmsg1", GM.splitMessage(284));
                       // The second tutorial lists "fmsg1" as its prerequisite.
                       mainController.mainMessage.viewTutrial(new string[] { "fmsg1" }, "fmsg2", GM.splitMessage(285));
                   }, "你累计在线时间已满0小时，请合理安排游戏时间。");
               }
               else
               {
                   mainController.mainMessage.viewTutrial("fmsg1", GM.splitMessage(284));
                   mainController.mainMessage.viewTutrial(new string[] { "fmsg1" }, "fmsg2", GM.splitMessage(285));
               }
           }, 0.6f);
        }

        // Set after the branch, so the fade and tutorials run only once per session.
        alreadyReadNewsPresent = true;
        mainController.nowTitle = true;
        mainController.IC.moveScene(0);
        mainController.loadTagList();
    }

    public void endHideBlue()
    {
        Destroy(transform.Find("topHider").gameObject);
    }

    public void setMyGold()
    {
        transform.Find("gold").GetComponent<goldviewer>().setMyGold();
    }

    public void hide()
    {
        Input.multiTouchEnabled = true;

        Transform mineEffect = transform.Find("mineEffect");
        // Iterates backwards because `DestroyImmediate` removes a child from the list at once;
        // iterating forward would skip every other effect.
        for (int i = mineEffect.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(mineEffect.GetChild(i).gameObject);
        }
        System.GC.Collect();
    }

    public void showThis()
    {
        gameObject.SetActive(true);
    }

    public void hideThis()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {

        // Escape quits only when every gate holds: title shown, no UI/window/config/dialogue
        // overlay, no child panel, panel active, scene 0, and no transit lock.
        if (mainController.nowTitle)
        {

            if (!GM.uibaseON)
            {

                if (!GM.winbaseON)
                {

                    if (!topChildPanelActive)
                    {

                        if (active)
                        {

                            if (mainController.IC.scene == 0)
                            {

                                if (Input.GetKeyUp(KeyCode.Escape))
                                {

                                    if (!GM.configON)
                                    {

                                        if (!mainController.GC.dialogueON)
                                        {

                                            if (!GM.transitLock)
                                            {
                                                mainController.configPanel.clickQuitApp();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void clickExit()
    {
        mainController.configPanel.clickQuitApp();
    }

    public void clickEditAvatar()
    {
        mainController.pressMakeAvatar();
    }
    //鉱山クリック用

    private void makeMineA()
    {
        // Starts one debris piece right away with the non-erasing lifetime, and places a hit
        // effect at `touchPoint`.
        StartCoroutine(makeMineBinstans(0.001f, false));
        GameObject neweff = Instantiate(Resources.Load("UIparts/mineA"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        neweff.transform.SetParent(transform.Find("mineEffect"));
        neweff.transform.localScale = new Vector3(1, 1, 1);
        neweff.transform.position = touchPoint;
    }
    private void makeMineB()
    {
        mainController.GC.playSE(63);
        for (int i = 0; i < 8; i++)
        {
            // Eight debris pieces start at once, each after a random delay between 0 and 0.003 s.
            StartCoroutine(makeMineBinstans(Random.Range(0.003f, 0), true));
        }
        System.GC.Collect();
    }

    private IEnumerator makeMineBinstans(float tm, bool erase)
    {
        yield return new WaitForSeconds(tm);
        Vector3 cPos = transform.Find("mine").transform.position + new Vector3(0, 0, 0);
        GameObject neweff = Instantiate(Resources.Load("UIparts/mineB"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        neweff.transform.SetParent(transform.Find("mineEffect"));
        neweff.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        float rand = Random.Range(-60f, 60f);
        Vector3 startpos = new Vector3(cPos.x, cPos.y, 0);
        // The arc rises 100–140 above the mine at a random horizontal offset `rand` in ±60, and
        // lands at twice that offset on `mineY`. For example, with rand = 30 the piece peaks 30 to
        // the right and lands 60 to the right.
        Vector3 bodypos = new Vector3(cPos.x + rand, cPos.y + Random.Range(100f, 140f), 0);
        Vector3 endpos = new Vector3(cPos.x + rand * 2, mineY + Random.Range(0, 10), 0);
        Debug.Log(GM.screenVertical);
        neweff.transform.position = startpos;
        float maxduration = Random.Range(0.3f, 0.6f);
        // The start and end points are repeated because the outer points act as spline control
        // points, so the path begins at `startpos` and ends at `endpos`.
        LeanTween.moveSpline(neweff, new Vector3[] { startpos, startpos, bodypos, endpos, endpos }, maxduration).setEase(LeanTweenType.linear).setOrientToPath(false);
        // Erasing pieces are destroyed when their flight ends; the others linger for 2.2 s.
        if (erase)
        {
            neweff.GetComponent<destroyAnime>().setLifeTime(maxduration);
        }
        else
        {
            neweff.GetComponent<destroyAnime>().setLifeTime(2.2f);
        }
    }
    private IEnumerator buruburu()
    {
        yield return new WaitForSeconds(0.005f);
        // Each step jitters the mine up to ±2 units around `minexy`. Each step then schedules the
        // next one until `buru` reaches 6.
        transform.Find("mine").GetComponent<RectTransform>().anchoredPosition = minexy + new Vector2(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
        buru++;
        if (buru < 6)
        {
            StartCoroutine(buruburu());
        }
        else
        {
            StartCoroutine(endburu());
        }
    }
    private IEnumerator endburu()
    {
        yield return new WaitForSeconds(0.005f);
        transform.Find("mine").GetComponent<RectTransform>().anchoredPosition = minexy;
    }

    //ゴールド増やしとく
    private IEnumerator getCoinsText(int g)
    {
        yield return new WaitForSeconds(0.8f);
        // Delayed 0.8 s before the gold counter adds g.
        transform.Find("gold").GetComponent<goldviewer>().addMyGold(g);
    }

    public void hideFukidashi()
    {
        if (transform.Find("bank/fukidashi").gameObject.activeSelf)
        {
            // Shrinks the bubble back to 0.2 before deactivating it in `hideEndFuki`. It does
            // nothing if the bubble is already hidden.
            LeanTween.scale(transform.Find("bank/fukidashi").gameObject, new Vector3(0.2f, 0.2f, 1), 0.2f).setOnComplete(hideEndFuki);
        }
    }
    private void hideEndFuki()
    {
        transform.Find("bank/fukidashi").gameObject.SetActive(false);
    }

    public void clickAgreement()
    {
        SystemLanguage st = Application.systemLanguage;
        // Chooses the agreement page by the device's system language name. Traditional Chinese,
        // Simplified or generic Chinese, and everything else each open a different page.
        switch (st.ToString())
        {
            case "ChineseTraditional":
                Application.OpenURL("http://www.game-studio.example/agreement/indexcnt.html");
                break;
            case "Chinese":
            case "ChineseSimplified":
                Application.OpenURL("http://www.game-studio.example/agreement/indexcn.html");
                break;
            default:
                Application.OpenURL("http://www.game-studio.example/agreement/");
                break;
        }
    }

    public void clickBeta()
    {
        Application.OpenURL("https://groups.google.com/forum/#!forum/game-studio-beta");
    }
}
