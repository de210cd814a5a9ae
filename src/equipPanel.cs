/*
 * Builds and runs an equipment screen with a sword grid, a shield grid and a grid of body
 * (character model) buttons, all built from Resources prefabs and the ownership flags in
 * GM.MyData. showStart creates an off-screen hero view and fills the grids through makeList, which
 * ends in setEquip; setEquip colours the current choices and rewrites the labels. The click
 * handlers change GM.MyData and call setEquip again, and hideDone destroys everything makeList
 * created. shopBody links a body button's index to its bodyData, so getnum, getBodyname and
 * clickEquipBody all depend on it matching the order in which makeList named the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class equipPanel : _UIbase {
    public playListPanel playListPanel;

    public AvatarCloset avatarCloset;
    public makeAvatarListPanel avatarPanel;


    public map2dview map2d;

    public ScrollRect scrollEquipWindow;
    public RectTransform scrollViewport;

    /// <summary>
    /// Holds the listed bodies in button order, so shopBody[n] belongs to the button named "body" +
    /// n. deleteAll sets it to null, and showStart creates it again before makeList fills it.
    /// </summary>
    List<bodyData> shopBody = new List<bodyData>();

    private System.Action onHide;

    private GameObject heroView;

    /// <summary>
    /// Nothing is built or shown while playListPanel.buttonLock is true, though the callback and
    /// scene ID are still set. sceneID stays -1 until setEquip sets it to 20.
    /// </summary>
    public void showStart(System.Action onhide=null) {
        onHide = onhide;

        sceneID = -1;
        mainController.IC.moveScene( sceneID );

        shopBody = new List<bodyData>();

        if(playListPanel.buttonLock==false) {
        GC = GameObject.Find("gameController").GetComponent<gameController>();

            // makeList passes heroView to makeImage to render the body thumbnails. Placing it at x
            // = -1000 keeps it outside the normal view.
            heroView = GameObject.Instantiate((GameObject)Resources.Load("heroview"), new Vector3(0f, 0f, 0f), Quaternion.identity);

            heroView.name = "heroView";
            heroView.transform.position = new Vector3(-1000, 0, 0);

            makeList();

            transform.Find("title").GetComponent<Text>().text = GM.message[1];

            show();
        }
    }

    public override void showDone() {
        // setFirstPos waits briefly, then switches the input scene to 20 and puts the cursor on
        // the first sword button.
        StartCoroutine( setFirstPos() );

        Debug.Log("showDone:playDungeonList");
    }

    /// <summary>
    /// Data is saved before the input scene is reset and before the caller's onHide callback runs.
    /// </summary>
    public override void hideStart() {
        avatarPanel.OnEquiptPanelClose();
        main.Instance.saveMydata();
        mainController.IC.moveScene(-1);
        onHide?.Invoke();
        hide();
    }
    /// <summary>
    /// Teardown waits until the hide has finished, so the grids are not destroyed while still
    /// visible.
    /// </summary>
    public override void hideDone() {
        Debug.Log("hideDoneok");
        mainController.IC.moveLastScene();
        deleteAll();
    }

    /// <summary>
    /// Clears every button that makeList instantiated. The hero view is destroyed and unused assets
    /// are unloaded, so a later showStart starts from empty grids.
    /// </summary>
    void deleteAll() {
        foreach (Transform tran in transform.Find("mask/group/eq1/Grid").transform) {
            Destroy(tran.gameObject);
        }
        foreach (Transform tran in transform.Find("mask/group/eq2/Grid").transform) {
            Destroy(tran.gameObject);
        }
        foreach (Transform tran in transform.Find("mask/group/eq3/Grid").transform) {
            Destroy(tran.gameObject);
        }
        if(shopBody!=null) {
            shopBody.Clear();
            shopBody = null;
        }
        Destroy( heroView );
        heroView = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }


    /// <summary>
    /// Loop indices 0–11 are swords and 12–23 are shields. Each button receives its full index,
    /// which clickEquip later splits at 12. For example, i = 15 loads item_shield_3, checks
    /// shieldList[3] and names the button "eq3".
    /// </summary>
    void makeList() {
        GameObject btn;
        for (int i = 0; i < 24; i++) {
            if(i>=12) {
                btn = Instantiate((GameObject)Resources.Load("maker/eqitem"), new Vector3(0, 0, 0), Quaternion.identity);
                btn.transform.SetParent(transform.Find("mask/group/eq2/Grid").gameObject.transform);
                btn.transform.Find("item").GetComponent<Image>().sprite = Resources.Load("Items/item_shield_" + (i-12), typeof(Sprite)) as Sprite;
                btn.GetComponent<equipBtn>().initialize(i);
                if (GM.MyData.shieldList[i - 12] == true) {
                    btn.transform.Find("off").gameObject.SetActive(false);
                    btn.transform.Find("on").gameObject.SetActive(true);
                    btn.transform.Find("item").gameObject.SetActive(true);
                } else {
                    // An item the player does not own keeps its "off" state and is disabled for
                    // both clicks and controller navigation.
                    btn.GetComponent<Button>().interactable = false;
                    btn.GetComponent<controllerButton>().active = false;
                }
            } else {
                btn = Instantiate((GameObject)Resources.Load("maker/eqitem"), new Vector3(0, 0, 0), Quaternion.identity);
                btn.transform.SetParent(transform.Find("mask/group/eq1/Grid").gameObject.transform);
                btn.transform.Find("item").GetComponent<Image>().sprite = Resources.Load("Items/item_sword_" + i, typeof(Sprite)) as Sprite;
                btn.GetComponent<equipBtn>().initialize(i);
                if (GM.MyData.swordList[i] == true) {
                    btn.transform.Find("off").gameObject.SetActive(false);
                    btn.transform.Find("on").gameObject.SetActive(true);
                    btn.transform.Find("item").gameObject.SetActive(true);
                } else {
                    btn.GetComponent<Button>().interactable = false;
                    btn.GetComponent<controllerButton>().active = false;
                }
            }
            btn.transform.localPosition = new Vector3(0, 0, 0);
            btn.transform.localScale = new Vector3(1, 1, 1);
            // Each grid uses its own names eq0–eq11, and setEquip finds the buttons by these
            // paths.
            btn.name = "eq" + (i>=12?i-12:i);
        }
        Resources.Load("UIparts/shopPartsBody");
        int add = 0;
        // Checks up to 100 player folders, skips missing ones and ID 36, and numbers the buttons
        // that remain with add. Because of the gaps, a button number can differ from its folder
        // number.
        for (int i = 0; i < 100; i++) {
            GameObject player2 = ((GameObject)Resources.Load("players/p" + i + "/player"));
            if(player2!=null) {
                bodyData player = player2.GetComponent<bodyData>();
                if (player.ID != 36) {
                    shopBody.Add(player);
                    btn = Instantiate((GameObject)Resources.Load("maker/eqitemBody"), new Vector3(0, 0, 0), Quaternion.identity);
                    btn.transform.SetParent(transform.Find("mask/group/eq3/Grid").gameObject.transform);
                    btn.transform.localScale = new Vector3(1, 1, 1);
                    btn.transform.localPosition = new Vector3(0, 0, 0);

                    btn.name = "body" + add;

                    // Folder p0 always counts as unlocked. Any other body shows its rendered image
                    // only if checkBody reports it as owned.
                    if (i == 0 || GM.MyData.checkBody(player.ID)) {
                        btn.transform.Find("image").GetComponent<Image>().sprite = Sprite.Create(player.makeImage(heroView, GC, false), new Rect(0, 0, 170, 170), Vector2.zero);
                        btn.transform.Find("image").GetComponent<Image>().sprite = Sprite.Create(player.makeImage(heroView, GC, false), new Rect(0, 0, 170, 170), Vector2.zero);
                        btn.transform.Find("on").gameObject.SetActive(true);
                        btn.transform.Find("image").gameObject.SetActive(true);
                    }
                    btn.GetComponent<equipBtn>().initializeBody(add);

                    add++;
                }
            }
        }
        // Counts rows of six bodies to size the scroll content. For example, 40 bodies gives
        // CeilToInt(6.67) = 7 rows, a group height of 1200 + 7×130 = 2110 and an eq3 height of 100
        // + 7×132 = 1024.
        int columnCount = Mathf.CeilToInt(shopBody.Count / 6f);
        transform.Find("mask/group/").GetComponent<RectTransform>().sizeDelta = new Vector2(900, 1200+columnCount*130);
        Debug.Log(columnCount);
        transform.Find("mask/group/eq3").GetComponent<RectTransform>().sizeDelta = new Vector2(840, 100 + columnCount * 132);
        setEquip();
    }
    IEnumerator setFirstPos() {
        yield return new WaitForSeconds(0.05f);
        mainController.IC.moveScene(20);
        mainController.IC.moveCursor(transform.Find("mask/group/eq1/Grid/eq0").GetComponent<controllerButton>());
    }

    /// <summary>
    /// First resets all 24 item highlights to white (1000f/1000 is 1), then tints the equipped
    /// sword and shield with CARDCOLOR[0]. An index of -1 means nothing is equipped and leaves only
    /// the bare label. Sword names start at message 70 and shield names at message 82.
    /// </summary>
    public void setEquip() {
        for (int i = 0; i < 12; i++) {
            transform.Find("mask/group/eq1/Grid/eq" + i + "/on").GetComponent<Image>().color = new Color(1000f / 1000, 1000f / 1000, 1000f / 1000);
        }
        for (int i= 0; i < 12; i++) {
            transform.Find("mask/group/eq2/Grid/eq" + i + "/on").GetComponent<Image>().color = new Color(1000f / 1000, 1000f / 1000, 1000f / 1000);
        }
        
        if (GM.MyData.sword != -1) {
            transform.Find("mask/group/eq1/Grid/eq" + GM.MyData.sword + "/on").GetComponent<Image>().color = GM.CARDCOLOR[0];

            transform.Find("mask/group/eq1/Text").GetComponent<Text>().text = GM.message[344] + ": " + GM.message[70 + GM.MyData.sword];
        } else {
            transform.Find("mask/group/eq1/Text").GetComponent<Text>().text = GM.message[344];
        }

        if (GM.MyData.shield != -1) {
            transform.Find("mask/group/eq2/Grid/eq" + GM.MyData.shield + "/on").GetComponent<Image>().color = GM.CARDCOLOR[0];

            transform.Find("mask/group/eq2/Text").GetComponent<Text>().text = GM.message[345] + ": " + GM.message[82 + GM.MyData.shield];
        } else {
            transform.Find("mask/group/eq2/Text").GetComponent<Text>().text = GM.message[345];
        }
        transform.Find("mask/group/eq3/Grid/body0/on").GetComponent<Image>().color = new Color(1000f / 1000, 1000f / 1000, 1000f / 1000);

        // Owned bodies and body0 are reset to white before the current body is tinted.
        foreach (int i in GM.MyData.myBody) {
            transform.Find("mask/group/eq3/Grid/body" + getnum( i ) + "/on").GetComponent<Image>().color = new Color(1000f / 1000, 1000f / 1000, 1000f / 1000);
        }
        // The current body is highlighted and named only when EquiptingBody is empty.
        // clickEquipBody clears that string whenever it accepts a body.
        if (string.IsNullOrEmpty(GM.MyData.avatarData.EquiptingBody))
        {
            transform.Find("mask/group/eq3/Grid/body" + getnum( GM.MyData.nowBody ) + "/on").GetComponent<Image>().color = GM.CARDCOLOR[0];

            transform.Find("mask/group/eq3/Text").GetComponent<Text>().text = GM.message[346] + ": " + getBodyname(GM.MyData.nowBody);
        }
        else
        {
            transform.Find("mask/group/eq3/Text").GetComponent<Text>().text = GM.message[346];
        }

        sceneID = 20;
    }
    /// <summary>
    /// Turns a body ID into its button index with a linear search. An unknown ID falls back to 0,
    /// so the highlight lands on body0.
    /// </summary>
    int getnum(int id) {
        for (int i = 0; i < shopBody.Count; i++) {
            if (shopBody[i].ID == id) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Links each button in a grid to its up, down, left and right neighbours for controller
    /// navigation. nam is the path prefix in front of the button number. kind 0 and 1 use 6
    /// columns, kind 2 uses 8, and maxCount is the index of the last row. For example, count 12
    /// with 6 columns gives maxCount = ceil(2) - 1 = 1, and i = 7 has x = 1, y = 1 with up = 1.
    /// </summary>
    void setController(string nam, int count, int kind) {
        int columnCount = 6;
        if (kind == 2) {
            columnCount = 8;
        }
        int maxCount = Mathf.CeilToInt(count / (float)columnCount)-1;
        for (int i = 0; i < count; i++) {
            controllerButton con = transform.Find("mask/group/" + nam + i).GetComponent<controllerButton>();
            int x = i % columnCount;
            int y = i / columnCount;
            if (y != 0) {
                con.up = transform.Find("mask/group/" + nam + (i - columnCount)).GetComponent<controllerButton>();
            }else if (kind == 1 && transform.Find("mask/group/eq1/Grid/eq"+(x+6))!=null) {
                con.up = transform.Find("mask/group/eq1/Grid/eq" + (x+6)).GetComponent<controllerButton>();
            }
            if (y != maxCount) {
                if (transform.Find("mask/group/" + nam + (i + columnCount)) != null) {
                    con.down = transform.Find("mask/group/" + nam + (i + columnCount)).GetComponent<controllerButton>();
                }else{
                    // If the button directly below does not exist, down goes to the last button in
                    // the grid.
                    con.down = transform.Find("mask/group/" + nam + (count-1)).GetComponent<controllerButton>();
                }
            }else if (kind == 0 && transform.Find("mask/group/eq2/Grid/eq" + x) != null) {
                con.down = transform.Find("mask/group/eq2/Grid/eq" + x).GetComponent<controllerButton>();
            }
            if (x != 0) {
                con.left = transform.Find("mask/group/" + nam + (i-1)).GetComponent<controllerButton>();
            }
            if (x != columnCount - 1 && i!= count-1) {
                con.right = transform.Find("mask/group/" + nam + (i+1)).GetComponent<controllerButton>();
            }
            // The rightmost column jumps across to the body grid: kind 0 goes to body 0 or 8, and
            // kind 1 goes to body 24 or 32, depending on the row.
            if (x == columnCount-1) {
                int id = -1;
                switch (kind) {
                    case 0:
                        if (y == 0) {
                            id = 0;
                        } else {
                            id = 8;
                        }
                        break;
                    case 1:
                        if (y == 0) {
                            id = 24;
                        } else {
                            id = 32;
                        }
                        break;
                }
                if (id != -1) {
                    con.right = transform.Find("mask/group/eq3/Grid/body" + id).GetComponent<controllerButton>();
                }
            }
            // The leftmost column of the body grid (kind 2) links back to the right edge of the
            // sword and shield grids. Rows 1 and 2 both point to eq1 button 11, and every row from
            // 4 on points to eq2 button 11.
            if (x == 0 && kind == 2) {
                switch (y) {
                    case 0:
                        con.left = transform.Find("mask/group/eq1/Grid/eq5").GetComponent<controllerButton>();
                        break;
                    case 1:
                        con.left = transform.Find("mask/group/eq1/Grid/eq11").GetComponent<controllerButton>();
                        break;
                    case 2:
                        con.left = transform.Find("mask/group/eq1/Grid/eq11").GetComponent<controllerButton>();
                        break;
                    case 3:
                        con.left = transform.Find("mask/group/eq2/Grid/eq5").GetComponent<controllerButton>();
                        break;
                    default:
                        con.left = transform.Find("mask/group/eq2/Grid/eq11").GetComponent<controllerButton>();
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Returns an empty string when no listed body has this ID.
    /// </summary>
    string getBodyname(int id) {
        foreach (bodyData bodyd in shopBody) {
            if (bodyd.ID == id) {
                return GM.message[bodyd.nameId];
            }
        }
        return "";
    }

    /// <summary>
    /// id is the full index from makeList: 12 and above means a shield, numbered from id - 12.
    /// Clicking the item that is already equipped unequips it by setting -1. The matching
    /// avatarData override is cleared either way.
    /// </summary>
    public void clickEquip(int id) {
        if (id>=12) {
            if (GM.MyData.shield==id-12) {
                GM.MyData.shield = -1;
            } else {
                GM.MyData.shield = id - 12;
            }
            GM.MyData.avatarData.EquiptingShield = "";
        }else{
            if (GM.MyData.sword == id) {
                GM.MyData.sword = -1;
            } else {
                GM.MyData.sword = id;
            }
            GM.MyData.avatarData.EquiptingSword = "";
        }
        setEquip();
        GC.playSE(25);
        mainController.IC.moveCursor();
        avatarCloset.UpdateCloset();
    }
    /// <summary>
    /// id is a button index into shopBody, not a body ID. A locked body changes nothing except the
    /// cursor and closet refresh, and index 0 is always accepted.
    /// </summary>
    public void clickEquipBody(int id) {
        if(id == 0 || GM.MyData.checkBody(shopBody[ id ].ID)) {
            GM.MyData.nowBody = shopBody[ id ].ID;
            GM.MyData.avatarData.EquiptingBody = "";
            setEquip();
            GC.playSE(25);
        }
        mainController.IC.moveCursor();
        avatarCloset.UpdateCloset();
    }
}
