/*
 * Runs a login dialog that checks the typed id and password against fixed account tables. On a
 * match it sets the user folder and age flag, loads save data, resets the daily counter when the
 * day has changed, and closes the dialog. showStart stores a callback and clears result. hideStart
 * then hide then hideDone passes result back through that callback, so the caller sees true only
 * after logedIn has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class loginMenu : _WINbase
{
    /// <summary>
    /// ids, pws, ages and golds are parallel tables indexed by the same account slot: clickSend
    /// finds the slot in ids and pws, then reads ages and golds at that index, so all four must
    /// keep the same length and order.
    /// </summary>
    private string [] ids = new string[13]{"a","mbqmA","mbqmB","mbqmC","bqmA1","bqmA2","bqmA3","bqmB1","bqmB2","bqmB3","bqmC1","bqmC2","bqmC3"};
    private string [] pws = new string[13]{""     ,"miwfg","nzhew","fiwks","vzpaw","mlkml","buigs","loijh","mcbvz","nhfdf","jicpa","mciurb","snqiq"};
    private bool [] ages = new bool[13]{true,true,true,true,false,false,false,false,false,false,false,false,false};
    private int [] golds = new int[13] { 10000, 1000, 3000, 1000000, 1000, 1000, 1000, 3000, 3000, 3000, 1000000, 1000000, 1000000 };

    public delegate void dialogCallback(bool a);
    dialogCallback savedCallback;

    bool result;

    /// <summary>
    /// Set by logedIn when the stored day number differs from today; checkfirstLoginToday consumes
    /// it.
    /// </summary>
    public bool firstLoginToday;

    public void showStart(dialogCallback Callback)
    {
        // savedCallback is only assigned here, so showStart must run before any hide reaches
        // hideDone.
        savedCallback = Callback;
        result = false;
        show ();
    }
    public override void showDone()
    {
        mainController.IC.moveScene (-1);
        mainController.configPanel.onChangeLanguage (2);
    }
    public void hideStart()
    {
        mainController.IC.moveScene (-1);
        hide ();
    }
    public override void hideDone()
    {
        savedCallback (result);
    }

    public void clickSend()
    {
        bool secretOpen = false;
        int passwardIndex = 0;
        // Both fields must equal the same slot's entries exactly, and the first matching slot
        // wins.
        for (int i = 0; i < ids.Length; i++) {
            if (transform.Find ("infobox/id").GetComponent<InputField> ().text == ids [i] && transform.Find ("infobox/pass").GetComponent<InputField> ().text == pws [i]) {
                secretOpen = true;
                passwardIndex = i;
                break;
            }
        }

        Debug.Log(secretOpen);
        // Both branches close the dialog; only the success branch sets result to true, through
        // logedIn.
        if (secretOpen) {
            logedIn (ages [passwardIndex],golds[passwardIndex]);
            // The last three slots also call getBody for indexes 0 through 37 and set the first 12
            // entries of swordList and shieldList.
            if(ids[passwardIndex] == "bqmC1"||ids[passwardIndex] == "bqmC2"||ids[passwardIndex] == "bqmC3")
            {
                        for (int i = 0; i < 38; i++)GM.MyData.getBody(i);
                for (int i = 0; i < 12; i++)
                {
                    GM.MyData.swordList[i] = true;
                    GM.MyData.shieldList[i] = true;
                }
            }
            hideStart();
        }
        else {
            hideStart ();
        }
    }

    public bool checkfirstLoginToday()
    {
        // Returns true at most once per login, and only for an underage user; for other users the
        // flag stays set but false is returned.
        if (firstLoginToday) {
            if (GM.UNDERAGE) {
            firstLoginToday = false;
            return true;
            }
        }
        return false;
    }

    void logedIn(bool underAge,int gold)
    {
        firstLoginToday = false;
        GM.USERFOLDER = transform.Find("infobox/id").GetComponent<InputField>().text;
        GM.UNDERAGE = underAge;
        createChineUserFolder ();
        GM.MyData = null;
        // The previous MyData is dropped and replaced by whatever savedata.load returns for the
        // folder just set.
        GM.MyData = savedata.load ();

        Debug.Log ("<color=yellow>" + timeUtil.getDays (System.DateTime.Now) + ":" + GM.MyData.counter [12] + "</color>");
        // counter[13] holds the day number of the last login and counter[12] a per-day count.
        // Example: if counter[13] holds yesterday's number, it becomes today's, counter[12]
        // becomes 0 and firstLoginToday is set, so neither threshold below fires.
        if (GM.MyData.counter [13] != (ulong)timeUtil.getDays (System.DateTime.Now)) {
            GM.MyData.counter [13] = (ulong)timeUtil.getDays (System.DateTime.Now);
            GM.MyData.counter [12] = 0;
            firstLoginToday = true;
        }

            if (GM.MyData.counter [12] >= 3600)
            {
                mainController.chneseAgeCheck[0] = true;
            }
            if (GM.MyData.counter [12] >= 7200)
            {
                mainController.chneseAgeCheck[1] = true;
            }
        mainController.loadTagList ();
        GM.Landscape = 0;
        mainController.frontCanvas.transform.Find ("configPanel").GetComponent<config> ().initialize ();
        // counter[0] rises once per successful login.
        GM.MyData.counter [0]++;
        mainController.makeListController.checkLocalFolderAndAdd ();
        // The table's gold is applied only when the loaded save has no userId yet, right after
        // setUserId is requested.
        if (string.IsNullOrEmpty (GM.MyData.userId)) {
            mainController.api.setUserId ();
            GM.MyData.gold = gold;
        }
        result = true;
    }

    /// <summary>
    /// Creates the data and cache directories if absent, adds three sample entries under
    /// CHINESEREVIEW, then initialises the top panel and orientation and clears GM.transitLock.
    /// </summary>
    void createChineUserFolder ()
    {
        string tempPath = GM.getPath ();
        if (!System.IO.Directory.Exists (tempPath)) { // フォルダが存在しない場合は作成する
            System.IO.Directory.CreateDirectory (tempPath);
        }
        if (!System.IO.Directory.Exists (GM.getCashPath ())) { // フォルダが存在しない場合は作成する
            System.IO.Directory.CreateDirectory (GM.getCashPath ());
        }

        if (GM.CHINESEREVIEW) {
                mainController.makeChineseSample ("XNCbT1527695070");
                mainController.makeChineseSample ("FYxVo1527700861");
                mainController.makeChineseSample ("jceeW1527701259");
        }


        mainController.topPanel.initOk();
        mainController.initializeOrien();
        GM.transitLock = false;
    }
}
