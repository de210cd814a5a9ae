/*
 * Lists the player's favourites in a two-tab scrolling grid: tab 0 shows builder entries from
 * getFavorit(0), and tab 1 shows dungeon entries with thumbnails from getFavorit(1). showStart
 * prepares the panel, and showDone reparents the shared dungeon list and opens tab 0. setTab and
 * reload rebuild the grid through a coroutine chain: it fills the grid from the favourites DB,
 * links controller neighbours, then places the cursor. Each entry's GameObject name is its row
 * index in dataTable, and selection, deletion, linking and neighbour lookup all find rows and
 * children that way, so names must stay 0..count-1 in order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Data;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0162

public class favoritPanel : _UIbase {

    public GameObject playListPanel;
    public playDungeonList dungeonListRef;

    /// <summary>
    /// Current tab, 0 or 1; -1 means no tab is built yet, so the next setTab is not skipped as a
    /// repeat.
    /// </summary>
    private int nowTab;
    private bool backfrom; //戻ってきたらバックしたダンジョンにカーソルが合うように
    private Coroutine listCoroutine;

	/// <summary>
	/// Rows of the current tab; row i matches the child named i, and its "id" column is the DB key.
	/// </summary>
	private DataTable dataTable;
    /// <summary>
    /// Index removed by the last confirmed delete, or -1; setDefaultController uses it and resets
    /// it.
    /// </summary>
    private int deleteID;
    /// <summary>
    /// Index of the entry last opened through linkFavorit, used to restore the cursor when
    /// reload(true) runs.
    /// </summary>
    private int lastID;

    public void showStart () {
        // Reset so that setTab(0, false) in showDone always rebuilds, even if tab 0 was showing
        // when the panel last closed.
        nowTab = -1;
        backfrom = false;
        mainController.IC.moveScene(-1);
        show();
        transform.Find("tablist/GridGroup/btn0/tx").GetComponent<Text>().text = GM.message[356];
        transform.Find("tablist/GridGroup/btn1/tx").GetComponent<Text>().text = GM.message[589];

        // The viewport is the screen height less 320; checkScroll compares row positions against
        // this height.
        transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth, GM.ScreenHeight-320);

        transform.Find("title").GetComponent<Text>().text = GM.message[588];
        deleteID = -1;
    }

    public override void showDone () {
        mainController.IC.moveScene(22);
        // The shared dungeon list sits under this panel while it is open and goes back to
        // playListPanel in hideDone.
        dungeonListRef.setParent(this.gameObject);
        setTab(0,false);
    }

    public override void hideStart () {
        hide();
        mainController.IC.moveScene(-1);
    }

    public override void hideDone () {
        dungeonListRef.setParent(playListPanel);
        // Entries and the table are dropped before the unused-asset unload and collection, so they
        // are no longer referenced then.
        deleteList();
        dataTable = null;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        mainController.IC.moveScene(1);
    }

    public override void childShowEnd () {
        // Entries are cleared once a child panel has finished showing.
        deleteList();
    }
    public override void childHideStart () {
    }
    public override void childHideEnd () {

    }


    public override void MyUpdate () {
        if (!GM.winbaseON && !GC.dialogueON && !GM.blackScreenON) {
            if (GC.Player0.GetButtonUp("pagenext")){
                // Tabs run 0..1; paging past either end is ignored.
                if (nowTab<1) {
                    setTab(nowTab+1);
                }
            }
            else if (GC.Player0.GetButtonUp("pageprev")) {
                if (nowTab>0) {
                    setTab(nowTab-1);
                }
            }
        }
    }

    public void setTab(int tab) {
        setTab(tab, true);
    }
    public void setTab(int tab,bool se) {
        // The sound plays and the cursor hides even when the requested tab is already showing.
        if (se) GC.playSE(70);

        mainController.IC.hideCursor();
        if (tab==nowTab) return;
        deleteList();
        for (int i = 0; i < 2; i++) {
            transform.Find("tablist/GridGroup/btn"+i).GetComponent<Image>().color = new Color(0, 0, 0);
        }
        transform.Find("tablist/GridGroup/btn"+tab).GetComponent<Image>().color = GM.CARDCOLOR[1];
        // Scroll the grid back to the top for the new tab.
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        nowTab = tab;

        reload(false);
    }

    public void reload(bool backfrom) {
        // The grid stays hidden until setController has linked the entries and shows it again; any
        // build in progress is stopped so a second build does not add entries alongside it.
        transform.Find("filebox/GridGroup").gameObject.SetActive(false);
        this.backfrom = backfrom;
        if (listCoroutine!=null) StopCoroutine(listCoroutine);
        if (nowTab==0) {
            listCoroutine = StartCoroutine(makeBuilderList());
        }
        else {
            listCoroutine = StartCoroutine(makeDungeonList());
        }
    }

    private IEnumerator makeBuilderList() {
        // sceneID stays -1 while entries are created and becomes 22 once setController has linked
        // them, matching moveScene(22) in showDone.
        sceneID = -1;
        GameObject rankres = (GameObject)Resources.Load("maker/favoritBuilder");
        int count = 0;

        connectFavDB favDB = new connectFavDB();
        dataTable = favDB.getFavorit(0);

        foreach (DataRow row in dataTable.Rows) {
            GameObject temp = Instantiate(rankres, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            temp.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
            temp.transform.localScale = new Vector3(1, 1, 1);
            temp.transform.localPosition = Vector3.zero;

            temp.transform.Find("name").GetComponent<Text>().text = (string)row["bname"];

            temp.GetComponent<wordBtn>().favoritInit(count);
            temp.name = count.ToString();

            count++;
            // Because count was already incremented, this yields after the 7th, 15th, 23rd...
            // entries, spreading instantiation over frames.
            if (count%8 == 7) yield return null;
        }

        favDB.close();

        // Columns are 460 wide including a 20 gap, and rows are 150 high; ScreenWidth 1920 gives
        // floor(1880/460) = 4 columns, and 10 entries then give a 1820 x 450 grid.
        float viewCount = Mathf.Floor((GM.ScreenWidth-40) / 460f);
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(viewCount*460-20, 150*Mathf.Ceil(count/viewCount));

        StartCoroutine( setController(dataTable.Rows.Count) );
    }

    private IEnumerator makeDungeonList() {
        sceneID = -1;
        GameObject rankres = (GameObject)Resources.Load("maker/favoritDungeon");
        int count = 0;

        connectFavDB favDB = new connectFavDB();
        dataTable = favDB.getFavorit(1);

        foreach (DataRow row in dataTable.Rows) {
            GameObject temp = Instantiate(rankres, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            temp.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
            temp.transform.localScale = new Vector3(1, 1, 1);
            temp.transform.localPosition = Vector3.zero;

            temp.transform.Find("bname").GetComponent<Text>().text = (string)row["bname"];
            temp.transform.Find("name").GetComponent<Text>().text = (string)row["dname"];

            temp.GetComponent<wordBtn>().favoritInit(count);
            temp.name = count.ToString();

            // Thumbnail fetching runs in its own coroutine, and viewThumbnail fills the Image
            // child when the file arrives.
            setThumbnail((int)row["id"], temp);

            count++;
            if (count%8 == 7) yield return null;
        }

        favDB.close();

        float viewCount = Mathf.Floor((GM.ScreenWidth-40) / 460f);
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(viewCount*460-20, 150*Mathf.Ceil(count/viewCount));

        StartCoroutine( setController(dataTable.Rows.Count) );
    }

    /// <summary>
    /// Links each entry's up/down/left/right neighbours on the grid's column count, found by child
    /// name; entries must already be renamed 0..count-1.
    /// </summary>
    private IEnumerator setController(int count) {
        //リセットを待って始動
        yield return new WaitForSeconds(0.01f);
        sceneID = 22;
        controllerButton temp;
        int viewCount = Mathf.FloorToInt((GM.ScreenWidth-40) / 460f);

        // Index of the last row; 4 columns and 10 entries give ceil(2.5)-1 = 2.
        int last = (Mathf.CeilToInt((float)count / (float)viewCount))-1;

        for (int i = 0; i < count; i++) {
            temp = transform.Find("filebox/GridGroup/"+i).GetComponent<controllerButton>();
            // The first entry becomes the selection before setDefaultController places the cursor.
            if (i==0) mainController.IC.nowSelectedBtn = temp;

            int x = i % viewCount;
            int y = (int)(i / viewCount);

            if (y!=0) temp.up = transform.Find("filebox/GridGroup/"+(i-viewCount)).GetComponent<controllerButton>();
            if (y!=last) {
                if (transform.Find("filebox/GridGroup/"+(i+viewCount))!=null) {
                    temp.down = transform.Find("filebox/GridGroup/"+(i+viewCount)).GetComponent<controllerButton>();
                }
                else if (last > y) {
                    temp.down = transform.Find("filebox/GridGroup/"+(count-1)).GetComponent<controllerButton>();
                }
            }
            if (x!=0) temp.left = transform.Find("filebox/GridGroup/"+(i-1)).GetComponent<controllerButton>();
            // Right is left unset in the last column and on the final entry.
            if (x!=viewCount-1 && i != count-1) temp.right = transform.Find("filebox/GridGroup/"+(i+1)).GetComponent<controllerButton>();
        }

        transform.Find("filebox/GridGroup").gameObject.SetActive(true);
        StartCoroutine(setDefaultController(count));
    }
    private IEnumerator setDefaultController(int count) {
        //リセットを待って始動
        yield return new WaitForSeconds(0.01f);
        // After returning from a linked search, the cursor goes back to the entry that was opened.
        if (backfrom) {
            mainController.IC.moveCursor(transform.Find("filebox/GridGroup/"+lastID).GetComponent<controllerButton>());
        }
        else if (count>0) {
            // After a delete, the cursor lands on the same index, which now holds the next entry;
            // if the last entry was removed it lands on the one before, and if the grid is empty
            // it lands on nothing.
            if (deleteID>=0) {
                if (transform.Find("filebox/GridGroup/"+deleteID)!=null) {
                    mainController.IC.moveCursor(transform.Find("filebox/GridGroup/"+deleteID).GetComponent<controllerButton>());
                }
                else if (transform.Find("filebox/GridGroup/"+(deleteID-1))!=null) {
                    mainController.IC.moveCursor(transform.Find("filebox/GridGroup/"+(deleteID-1)).GetComponent<controllerButton>());
                }
                else {
                    mainController.IC.nowSelectedBtn = null;
                }
            }
            else {
                mainController.IC.moveCursor(transform.Find("filebox/GridGroup/0").GetComponent<controllerButton>());
            }
        }
        else {
            mainController.IC.nowSelectedBtn = null;
        }
        // Later reloads without a delete start the cursor at entry 0 again.
        deleteID = -1;
    }

    public void setThumbnail(int id,GameObject temp) {
        string imgPath = GM.getCashPath();
        IEnumerator func =  mainController.api.getThumbnail(id,temp,viewThumbnail);
        StartCoroutine(func);
    }

    public void viewThumbnail(string file_name,GameObject temp) {
        // A null or missing file leaves the prefab's default image.
        if (file_name!=null && File.Exists(file_name)) {
            byte[] img = File.ReadAllBytes(file_name);
            // The 0x0 size is replaced by the decoded image's dimensions in LoadImage.
            Texture2D tx = new Texture2D(0,0);
            tx.LoadImage(img);
            temp.transform.Find("Image").GetComponent<RawImage>().texture = tx;
        }
    }

    public void removeFavoritFromControll(controllerButton nowSelectedBtn) {
        if (nowSelectedBtn!=null) {
            mainController.IC.hideCursor();
            // Entry names are their row indices, so the name gives the dataTable row.
            int id = int.Parse(nowSelectedBtn.gameObject.name);
            removeFavorit(id);
        }
    }
    public void removeFavorit(int id) {
        mainController.mainDialog.view( (ok) => {
			if (ok) {
                deleteID = id;
                connectFavDB favDB = new connectFavDB();
                // The DB removal uses the row's "id" column, while id here is the grid index; the
                // table is re-read so its indices match the names after the shift.
                favDB.removeFavorit((int)dataTable.Rows[id]["id"],nowTab);
                dataTable = favDB.getFavorit(nowTab);
                favDB.close();
                // Destroyed immediately so the old child is gone before the renaming and the
                // name-based lookups that follow.
                DestroyImmediate(transform.Find("filebox/GridGroup/"+id).gameObject);

                // The new count is one less, so i runs up to the old last index; deleting 2 of 5
                // renames 3 to 2 and 4 to 3.
                for (int i = id+1; i < dataTable.Rows.Count+1; i++) {
                    transform.Find("filebox/GridGroup/"+i).name = (i-1).ToString();
                }

                StartCoroutine( setController(dataTable.Rows.Count) );
            }
            else {
                // On cancel, the cursor returns to the entry that was offered for removal.
                mainController.IC.moveCursor(transform.Find("filebox/GridGroup/"+id).GetComponent<controllerButton>());
            }
		}, GM.message[590] );
    }

    public void linkFavorit(int id) {
        lastID = id;
        if (nowTab==0) {
            // The query is the row id prefixed with "@" on the builder tab and "*" on the dungeon
            // tab; lastID lets reload(true) restore the cursor.
            dungeonListRef.showStartFromFav("search","@"+dataTable.Rows[id]["id"],0);
        }
        else {
            dungeonListRef.showStartFromFav("search","*"+dataTable.Rows[id]["id"],0);
        }
    }

    private void deleteList() {
        foreach (Transform child in transform.Find("filebox/GridGroup")) {
            // Destroy is deferred to the end of the frame, so old children still exist for the
            // rest of this frame.
            GameObject.Destroy(child.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void checkScroll(controllerButton nowSelectedBtn) {
        // Row index from the entry's anchored y; y = -370 gives (370-70)/150 = 2.
        int itemid = (int)((nowSelectedBtn.GetComponent<RectTransform>().anchoredPosition.y*-1)-70)/150;
        float movey = transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
        float panelSizeY = transform.Find("filebox").GetComponent<RectTransform>().sizeDelta.y;
        int panelCount = (int)(panelSizeY / 150);

        Debug.Log((itemid*456+456) + " " + (movey+panelSizeY) + " " +movey + "+" + panelSizeY + " " + panelCount );

        // Row 2 spans 300..450 in grid space. If 450 exceeds movey plus the viewport height, the
        // grid scrolls so the row's bottom meets the viewport bottom. If 300 is above movey, the
        // row's top is scrolled to the top. Otherwise nothing moves.
        if (itemid*150+150 > movey+panelSizeY) { //下にかくれてる
            movey = (itemid*150 + 150) - panelSizeY;
        }
        else if  ((itemid*150) < movey){ //上にかくれてる
            movey = (itemid*150);
        }
        else {
            return;
        }
        transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, movey);
        // Set only when the grid actually scrolled.
        mainController.IC.dontHideOneTime = true;
    }

}
