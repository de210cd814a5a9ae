/*
 * Runs the shop screen. showStart lays out labels and tab buttons, and showDone opens tab 0; after
 * that the pagenext and pageprev buttons in MyUpdate, or setTab, switch between two parts tabs and
 * a body tab. Each tab switch hides the list behind a connecting overlay, clears the old cards and
 * starts a coroutine that builds cards named p0, p1 and so on in order. setController then links
 * those cards by index for controller navigation and closes the overlay. clickBuy confirms through
 * a dialog, deducts gold and marks the card with the given index as owned; hideDone releases the
 * list, the hero view and unused assets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class shopPanel : _UIbase
{
    /// <summary>
    /// Index of the shown tab, 0 to 2. Tabs 0 and 1 list parts with ids below 1000 and from 1000
    /// up, tab 2 lists bodies; clickBuy and checkScroll branch on it.
    /// </summary>
    private int nowTab;
    public mapparts mapParts;
    /// <summary>
    /// Instance of the heroview prefab, created in showDone and destroyed in hideDone; makeBodyList
    /// passes it to makeImage to render each body's portrait.
    /// </summary>
    GameObject heroView;

    public void showStart()
    {
        // The input scene is -1 here and becomes 9 in showDone, the value MyUpdate compares with
        // sceneID.
        mainController.IC.moveScene(-1);
        sceneID = 9;
        nowTab = 0;

        transform.parent.GetComponent<topPanel>().topChildPanelActive = true;


        transform.Find("gold").GetComponent<goldviewer>().setMyGold();

        show();
        transform.Find("tablist/GridGroup/btn0/tx").GetComponent<Text>().text = GM.message[279];
        transform.Find("tablist/GridGroup/btn1/tx").GetComponent<Text>().text = GM.message[280];
        transform.Find("tablist/GridGroup/btn2/tx").GetComponent<Text>().text = GM.message[281];
        transform.Find("title").GetComponent<Text>().text = GM.message[282];
        // The scroll viewport spans the screen width and the screen height less 340; checkScroll
        // reads this height back as the visible window.
        transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth, GM.ScreenHeight - 340);
        // A fresh parts catalogue is made for each visit; hideDone sets it to null, so makeList
        // and buyParts depend on it only between showStart and hideDone.
        mapParts = new mapparts();
        for (int i = 0; i < 3; i++)
        {
            // All three tab buttons are blacked out and tab 0 highlighted; setTab repeats this for
            // whichever tab it selects.
            transform.Find("tablist/GridGroup/btn" + i).GetComponent<Image>().color = new Color(0, 0, 0);
        }
        transform.Find("tablist/GridGroup/btn0").GetComponent<Image>().color = GM.CARDCOLOR[1];

    }
    public override void showDone()//show()完成后执行代码
    {
        // Opens tab 0 without the sound effect that manual tab changes play.
        setTab(0, false);
        transform.Find("filebox").GetComponent<ScrollRect>().enabled = true;
        mainController.helpView.show(GM.message[283]);
        heroView = (GameObject)Instantiate(Resources.Load("heroview"), new Vector3(0, 0, 0), Quaternion.identity);
        heroView.name = "heroView";
        mainController.IC.moveScene(9);
    }
    public override void hideStart()//hide()最开始执行的代码
    {
        // Scrolling is disabled and input moved to scene -1 before the hide animation, so the list
        // is not scrolled or navigated while closing.
        transform.Find("filebox").GetComponent<ScrollRect>().enabled = false;
        mainController.IC.moveScene(-1);
        hide();
        mainController.topPanel.show();
    }
    public override void hideDone()//hide()完成后执行代码
    {
        // The cards, the catalogue and the hero view are released, then unused assets are unloaded
        // and collected before the top panel restarts.
        mapParts = null;
        deleteList();
        Destroy(heroView);
        heroView = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        transform.parent.GetComponent<topPanel>().topChildPanelActive = false;
        mainController.topPanel.topPanelStart();
    }
    public override void childShowEnd()//子panelShow()最后执行的代码
    {

    }
    public override void childHideStart()//子panelHide()最开始执行的代码
    {

    }
    public override void childHideEnd()//子panelHide()最后执行的代码
    {

    }
    public override void MyUpdate()
    {
        // Paging runs only when no window, dialogue or black screen is up and the input scene
        // matches this panel; it stops at tabs 0 and 2 rather than wrapping.
        if (!GM.winbaseON && !GC.dialogueON && !GM.blackScreenON && inputController.scene == sceneID)//不处在任何阻碍情况下
        {
            if (GC.Player0.GetButtonUp("pagenext"))
            {
                if (nowTab < 2)
                {
                    setTab(nowTab + 1);
                }
            }
            else if (GC.Player0.GetButtonUp("pageprev"))
            {
                if (nowTab > 0)
                {
                    setTab(nowTab - 1);
                }
            }


        }
    }

    /// <summary>
    /// 设置当前显示目录 0、1部件，2身体
    /// </summary>
    public void setTab(int tab)
    {
        setTab(tab, true);
    }
    /// <summary>
    /// Handle of the running list builder, so a later tab switch can stop it before building the
    /// new list.
    /// </summary>
    Coroutine listCoroutine;
    public void setTab(int tab, bool se)
    {
        if(se)GC.playSE(70);
        mainController.IC.hideCursor();
        // The list stays hidden until setController calls hideLoading after the new cards are
        // wired.
        transform.Find("filebox").gameObject.SetActive(false);
        // The rebuild runs in the callback given to the connecting overlay; hideLoading closes
        // that overlay.
        GC.blackScreen.showConnecting(
            delegate
            {
                Debug.Log("SET TAB " + tab);
                mainController.IC.hideCursor();
                deleteList();
                if (listCoroutine != null)StopCoroutine(listCoroutine);
                for (int i = 0; i < 3; i++)
                {
                    transform.Find("tablist/GridGroup/btn" + i).GetComponent<Image>().color = new Color(0, 0, 0);
                }
                transform.Find("tablist/GridGroup/btn" + tab).GetComponent<Image>().color = GM.CARDCOLOR[1];
                nowTab = tab;
                if (nowTab == 0 || nowTab == 1)
                {
                    listCoroutine = StartCoroutine(makeList());
                }
                else
                {
                    listCoroutine = StartCoroutine(makeBodyList());
                }
                // The content is scrolled back to the top for the new list.
                transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            }
            );
    }

    void hideLoading()
    {
        GC.blackScreen.hideConnecting();
        transform.Find("filebox").gameObject.SetActive(true);
    }
    /// <summary>
    /// 生成列表
    /// </summary>
    IEnumerator makeList()
    {
        // Cells are 210 by 430; the row pitch of 456 used below and in checkScroll is this height
        // plus 26.
        transform.Find("filebox/GridGroup").GetComponent<GridLayoutGroup>().cellSize = new Vector2(210, 430);
        GameObject rankres = (GameObject)Resources.Load("UIparts/shopParts");
        // Waiting a frame lets the Destroy calls from deleteList take effect, since Unity removes
        // destroyed objects at the end of the frame; otherwise transform.Find could still return
        // an old card with the same p name.
        yield return null;
        GameObject temp;
        var n = 0;
        foreach (parts p in mapParts.partsList)
        {
            // Only priced, non-secret parts are listed; tab 0 takes ids under 1000 and tab 1 takes
            // ids of 1000 and above.
            if (p.getPrice() > 0 && !p.secret)
            {
                if ((nowTab == 0 && p.id < 1000) || (nowTab == 1 && p.id >= 1000))
                {
                    temp = Instantiate(rankres, new Vector3(0, 0, 0), Quaternion.identity);
                    temp.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
                    temp.transform.localScale = new Vector3(1, 1, 1);
                    temp.transform.localPosition = Vector3.zero;
                    // Names use the running count n, not the part id, so they run p0, p1 and so on
                    // without gaps; setController and the buy methods find cards by these names.
                    temp.name = "p" + n;
                    if (nowTab == 0)
                    {
                        temp.transform.Find("image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + p.id, typeof(Sprite)) as Sprite;
                    }
                    else
                    {
                        temp.transform.Find("image").GetComponent<Image>().sprite = Resources.Load("partsSprite/p" + p.id + "_0", typeof(Sprite)) as Sprite;
                    }
                    temp.transform.Find("name").GetComponent<Text>().text = p.getTitle();
                    temp.transform.Find("Desc").GetComponent<Text>().text = p.getDescription();
                    // A limited part without the unlimited flag shows message 299 with no coin
                    // icon and is never initialized for buying, whether owned or not; any other
                    // owned part is greyed and its controller button disabled.
                    if (GM.MyData.checkParts(p.id))
                    {
                        if (p.limited && !GM.MyData.unlimited)
                        {
                            temp.transform.Find("price/Text").GetComponent<Text>().text = GM.message[299];
                            temp.transform.Find("price/c").gameObject.SetActive(false);
                            temp.GetComponent<Image>().color = GM.CARDCOLOR[6];
                        }
                        else
                        {
                            setGet(temp);
                            temp.GetComponent<controllerButton>().active = false;
                        }
                    }
                    else
                    {

                        if (p.limited && !GM.MyData.unlimited)
                        {
                            temp.transform.Find("price/Text").GetComponent<Text>().text = GM.message[299];
                            temp.transform.Find("price/c").gameObject.SetActive(false);
                            temp.GetComponent<Image>().color = GM.CARDCOLOR[6];
                        }
                        else
                        {
                            // The shown price goes through getPrice, so with partsPack it reads 0,
                            // while initialize receives the raw price; buyParts recomputes the
                            // charge itself.
                            temp.transform.Find("price/Text").GetComponent<Text>().text = getPrice(p.getPrice()).ToString();
                            temp.GetComponent<Image>().color = GM.CARDCOLOR[0];
                            temp.GetComponent<shopBtn>().initialize(p.id, p.getPrice(), n);
                        }
                    }
                    n++;
                }
            }
        }
        StartCoroutine(setController(n));
        // cardRow is the whole number of 228-pixel columns that fit the screen width. Example:
        // width 1280 gives 5 columns and a content width of 5*228-18 = 1122, and 12 cards give
        // ceil(12/5) = 3 rows of height 3*456 = 1368.
        var h = 456 * Mathf.CeilToInt((float)n / (int)(GM.ScreenWidth / 228f));
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, h);
    }
    IEnumerator setController(int count)
    {
        yield return new WaitForSeconds(0.01f);
        controllerButton ccbtn;
        var cardRow = (int)(GM.ScreenWidth / 228f);
        // With 12 cards in 5 columns the last row index is ceil(12/5)-1 = 2.
        var finalRow = Mathf.CeilToInt((float)count / (float)cardRow)-1;//最后大行
        for (int i = 0; i < count; i++)//设置按钮
        {
            ccbtn = transform.Find("filebox/GridGroup/p" + i).GetComponent<controllerButton>();
            if (i == 0)
            {
                mainController.IC.nowSelectedBtn = ccbtn;
            }

            var mod = i % cardRow;//列数
            var line = i / cardRow;//行数

            if (line != 0)//第一行没有上行
            {
                ccbtn.up = transform.Find("filebox/GridGroup/p" + (i-cardRow)).GetComponent<controllerButton>();
            }

            // When the slot below is empty because the last row is short, down points to the last
            // card. Example: 12 cards in 5 columns, card 8 has no p13 below it, so its down is
            // p11.
            if (line != finalRow)//最后一行没有下行
            {
                if (transform.Find("filebox/GridGroup/p" + (i + cardRow)) != null)
                {
                    ccbtn.down = transform.Find("filebox/GridGroup/p" + (i + cardRow)).GetComponent<controllerButton>();
                }
                else if (finalRow > line)
                {
                    ccbtn.down = transform.Find("filebox/GridGroup/p" + (count-1)).GetComponent<controllerButton>();
                }
            }

            if (mod != 0)//第一列没有左行
            {
                ccbtn.left = transform.Find("filebox/GridGroup/p" + (i - 1)).GetComponent<controllerButton>();
            }

            // The right link is skipped on the last column and on the last card.
            if (mod != cardRow-1 && i != count-1)//最后一列没有右行
            {
                ccbtn.right = transform.Find("filebox/GridGroup/p" + (i + 1)).GetComponent<controllerButton>();
            }

        }
        StartCoroutine(lateShowFunc());
        // The overlay closes and the list shows only after every link is set.
        hideLoading();
    }
    IEnumerator lateShowFunc()
    {
        yield return new WaitForSeconds(0.01f);
        // If no button is selected, p0 is used; a selected button from a cleared list also
        // compares equal to null here, because Unity reports destroyed objects that way.
        if (mainController.IC.nowSelectedBtn == null)
        {
            if (transform.Find("filebox/GridGroup/p0")!=null)
            {
                mainController.IC.nowSelectedBtn = transform.Find("filebox/GridGroup/p0").GetComponent<controllerButton>();
            }else
            {
                // An empty list has no p0, so this error is logged.
                Debug.LogError("缺少P0身体部件，无法设置默认手柄选择对象");
            }
        }
        mainController.IC.moveCursor();
    }

    //发现选中的不在显示区，自动滚动显示区域
    public void checkScroll(controllerButton nowSelectedBtn, GameObject CursorObj)
    {
        // The pitches are the cell heights 330 and 430 plus 26. temp is the row index taken from
        // the button's y: with pitch 456, a button at y = -671 gives (671 - 215) / 456 = 1.
        int pitch = nowTab == 2 ? 356 : 456;
        int temp = (int)((nowSelectedBtn.GetComponent<RectTransform>().anchoredPosition.y * -1 - (pitch - 26) / 2) / pitch);
        Debug.Log("dada " + gameObject.activeSelf);
        float nowY = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
        var height = transform.Find("filebox").GetComponent<RectTransform>().sizeDelta.y;
        // A row whose bottom passes the window's lower edge is aligned to that edge, and a row
        // above the top is aligned to the top. Example: with window height 740, row 2 at pitch 456
        // ends at 1368, so nowY becomes 1368 - 740 = 628.
        if ((temp * pitch) + pitch > (nowY + height))
        {
            nowY = (temp * pitch) + pitch - height;
        }
        else if ((temp * pitch) < nowY)
        {
            nowY = temp * pitch;
        }
        else
        {

            // The row is already visible, so nothing moves and dontHideOneTime is left unset.
            return;
        }
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, nowY);
        mainController.IC.dontHideOneTime = true;
    }

    /// <summary>
    /// 生成列表
    /// </summary>
    IEnumerator makeBodyList()
    {
        transform.Find("filebox/GridGroup").GetComponent<GridLayoutGroup>().cellSize = new Vector2(210, 330);

        var bodyCsvData = CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>();

        GameObject bodyRes = (GameObject)Resources.Load("UIparts/shopPartsBody");
        yield return null;
        GameObject temp;
        var n = 0;
        // Body prefabs are probed at players/p1 through players/p99; numbers with no prefab are
        // skipped.
        for (int i = 1; i < 100; i++)
        {

            GameObject obj = (GameObject)Resources.Load("players/p" + i + "/player");
            if (obj != null)
            {
                bodyData bd = obj.GetComponent<bodyData>();

                // Bodies whose price resolves to 0 are never listed.
                if (!IsZeroPrice(bd, bodyCsvData))
                {
                    temp = Instantiate(bodyRes, new Vector3(0, 0, 0), Quaternion.identity);
                    temp.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
                    temp.transform.localScale = new Vector3(1, 1, 1);
                    temp.transform.localPosition = Vector3.zero;
                    // An invisible body's card is removed with DestroyImmediate so it never
                    // occupies the grid, and n is not advanced, which keeps the names contiguous.
                    if (bd.visible)
                    {
                        temp.transform.Find("image").GetComponent<Image>().sprite = Sprite.Create(bd.makeImage(heroView, GC, false), new Rect(0, 0, 170, 170), Vector2.zero);
                        temp.name = "p" + n;
                        temp.transform.Find("name").GetComponent<Text>().text = GM.message[bd.nameId];
                        if (GM.MyData.checkBody(bd.ID))
                        {
                            // Owned bodies are greyed but, unlike owned parts, keep their
                            // controller button active.
                            setGet(temp);
                        }
                        else
                        {
                            
                            int price;
                            // Example: body ID 5 reads table row 3006; if that row is missing, an
                            // error is logged and the prefab's own price is used.
                            var cacheID = bd.ID + 3001;
                            if ( bodyCsvData.ContainsKey(cacheID))
                            {
                                price = bodyCsvData[cacheID].Price;
                            }else
                            {
                                Debug.LogError("ID超出表格");
                                price = bd.price;
                            }
                            temp.transform.Find("price/Text").GetComponent<Text>().text = price.ToString();
                            temp.GetComponent<Image>().color = GM.CARDCOLOR[0];
                            temp.GetComponent<shopBtn>().initialize(bd.ID, price, n);
                        }
                        n++;
                    }
                    else
                    {
                        DestroyImmediate(temp);
                    }

                }

            }
        }
        StartCoroutine(setController(n));
        var h = 356 * Mathf.CeilToInt((float)n / (int)(GM.ScreenWidth / 228f));
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, h);
    }

    /// <summary>
    /// Uses the same table lookup and fallback as makeBodyList.
    /// </summary>
    bool IsZeroPrice(bodyData data, Dictionary<int, IdleBodyCsvData> dic)
    {
        int price;
        var cacheID = data.ID + 3001;
        if (dic.ContainsKey(cacheID))
        {
            price = dic[cacheID].Price;
        }
        else
        {
            Debug.LogError("ID超出表格");
            price = data.price;
        }
        
        return price == 0;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame, which is why both list builders yield a frame
    /// before adding cards.
    /// </summary>
    void deleteList()//删除列表上所有
    {
        foreach (Transform child in transform.Find("filebox/GridGroup"))
        {
            Destroy(child.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Marks a card as owned: message 619 replaces the price, the coin icon is hidden and the
    /// background turns grey.
    /// </summary>
    void setGet(GameObject temp)
    {
        temp.transform.Find("price/Text").GetComponent<Text>().text = GM.message[619];
        temp.transform.Find("price/c").gameObject.SetActive(false);
        temp.GetComponent<Image>().color = GM.COL_GRAY;
    }

    /// <summary>
    /// 点击购买按钮，显示是否确认
    /// </summary>
    /// <param name="id"></param>
    /// <param name="price"></param>
    public void clickBuy(int id, int price, int no)
    {
        // Asks for confirmation with message 94; on yes, tabs 0 and 1 buy a part and tab 2 a body,
        // and the price argument is used only for bodies.
        mainController.mainDialog.view(
                delegate (bool success)
                {
                    if (success)
                    {
                        if (nowTab == 0 || nowTab == 1)
                        {
                            buyParts(id, no);
                        }
                        else
                        {
                            buyBody(id, price, no);
                        }
                    }
                }, GM.message[94]);
    }

    /// <summary>
    /// 获取部件价格
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    int getPrice(int p)
    {
        // With partsPack every part costs 0.
        if (GM.MyData.partsPack)
        {
            return 0;
        }
        return p;
    }
    /// <summary>
    /// 购买部件
    /// </summary>
    void buyParts(int id, int no)
    {
        parts buyP = mapParts.getPartsByID(id);
        // On success the gold viewer deducts the charge, the card at index no is greyed and sent
        // offButton, and the data is saved; otherwise message 5 is shown.
        if (GM.MyData.gold >= getPrice(buyP.getPrice()))
        {
            transform.Find("gold").GetComponent<goldviewer>().reduceGold(getPrice(buyP.getPrice()));
            GC.playSE(2);
            setGet(transform.Find("filebox/GridGroup/p" + no).gameObject);
            GM.MyData.getParts(buyP.id);
            transform.Find("filebox/GridGroup/p" + no).SendMessage("offButton");
            main.Instance.saveMydata(true);
        }
        else
        {
            mainController.mainMessage.view(GM.message[5], true);
        }
    }
    /// <summary>
    /// 购买身体
    /// </summary>
    void buyBody(int id, int price, int no)
    {
        // In debug mode every body costs 1.
        if (GM.DEBUG)
        {
            price = 1;
        }
        if (GM.MyData.gold >= price)
        {
            transform.Find("gold").GetComponent<goldviewer>().reduceGold(price);
            GC.playSE(2);
            setGet(transform.Find("filebox/GridGroup/p" + no).gameObject);
            GM.MyData.getBody(id);
            transform.Find("filebox/GridGroup/p" + no).SendMessage("offButton");
        }
        else
        {
            mainController.mainMessage.view(GM.message[5], true);
        }
    }
    /// <summary>
    /// Last whole-pixel scroll position that hideCursor has seen.
    /// </summary>
    int lasty;
    public void hideCursor()
    {
        // The cursor is hidden only when the content's integer y has changed since the previous
        // call, so repeated calls while at rest do nothing.
        if (lasty != (int)transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y)
        {
            mainController.IC.hideCursor();
            lasty = (int)transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
        }
    }
}
