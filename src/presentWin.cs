/*
 * Shows pending presents and grants them. Each present has an integer id string, and counter[11]
 * holds the highest id already handled. Only presents with a larger id count as pending. If
 * nothing is pending, showStart calls the callback at once and shows no window. Otherwise makeList
 * builds one row per pending present by kind, clickReceive grants them and records the highest id,
 * and hideDone tears down the preview object and rows before calling the callback.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class presentWin : _WINbase
{
    public delegate void dialogCallback();
    dialogCallback savedCallback;
    GameObject topPanel;
    presentData presents;


    GameObject heroView;
    public mapparts mapParts;

    public void showStart(dialogCallback Callback,presentData presents)
    {
        // With no present data the callback runs immediately and no window state is set.
        if (presents == null) {
            Callback ();
            return;
        }

        // mounts becomes the largest id. Example: ids "3", "5", "4" with counter[11] at 4 give
        // mounts 5, so the window opens and lists only "5"; with counter[11] at 5 or more it
        // returns here. int.Parse throws on an id that is not an integer string.
        int mounts = 0;
        foreach (present target in presents.presentlist) {
            if (mounts < int.Parse (target.id)) {
                mounts = int.Parse (target.id);
            }
        }

        if (GM.MyData.counter [11] >= (ulong)mounts) {
            Callback ();
            return;
        }

        this.presents = presents;
        savedCallback = Callback;
        mainController.IC.moveScene(-1);
        // mapParts must exist before makeList, which looks up kind 2 titles and descriptions
        // through it.
        mapParts = new mapparts ();
        transform.Find("infobox/OK/Text").GetComponent<Text>().text = GM.message[265];
        transform.Find("infobox/title").GetComponent<Text>().text = GM.message[669];
        transform.Find ("infobox/desc").GetComponent<Text> ().text = presents.description;
        // heroView is created before makeList because kind 1 rows render their character images
        // with it; hideDone destroys it.
        heroView = Instantiate(Resources.Load("heroview"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        heroView.name = "heroView";
        makeList ();

        show ();
    }
    public override void showDone()
    {
        mainController.IC.moveScene(25);
    }

    public void hideStart()
    {
            mainController.IC.moveScene(-1);
        hide();
    }

    public override void hideDone()
    {
        mapParts = null;
        mainController.IC.moveLastScene();
        Destroy (heroView);
        heroView = null;
        deleteList ();
        Resources.UnloadUnusedAssets ();
        System.GC.Collect ();
        // The callback runs last, after the rows and preview object are gone.
        savedCallback();
    }

    void makeList()
    {
        GameObject prefab = (GameObject)Resources.Load("UIparts/present");
        GameObject obj;

        foreach (present target in presents.presentlist) {
            // Same pending test as clickReceive, so the listed rows are exactly the presents
            // granted.
            if (GM.MyData.counter [11] < (uint)int.Parse (target.id)) {
                obj = Instantiate (prefab, new Vector3 (0, 0, 0), Quaternion.identity);
                obj.transform.SetParent (this.transform.Find ("infobox/list").transform);
                obj.transform.localScale = new Vector3 (1f, 1f, 1f);
                obj.transform.localPosition = Vector3.zero;

                switch (target.kind) {
                case 0:
                    obj.transform.Find ("title").GetComponent<Text> ().text = GM.message [108];
                    obj.transform.Find ("amount").GetComponent<Text> ().text = target.data + GM.message [608];
                    break;
                case 1:
                    GameObject playerNamePrefab = (GameObject)Resources.Load ("players/p" + target.data + "/player");
                    if (playerNamePrefab != null) {
                        obj.transform.Find ("title").GetComponent<Text> ().text = GM.message [346];

                        //ヒーロービューを使用して、キャラクター成型
                        bodyData body = playerNamePrefab.GetComponent<bodyData> ();
                        // The sprite takes a 170 by 170 region from the image made by makeImage.
                        obj.transform.Find ("Image").GetComponent<Image> ().sprite = Sprite.Create (body.makeImage (heroView, GC, false), new Rect (0, 0, 170, 170), Vector2.zero);
                        obj.transform.Find ("Image").transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
                        obj.transform.Find ("amount").GetComponent<Text> ().text = GM.message [body.nameId];
                    } else {
                        // A kind 1 present with no matching player prefab has its row removed at
                        // once, so no blank row remains.
                        DestroyImmediate (obj);
                    }
                    break;
                case 2:
                    Debug.Log (target.data);
                    // Ids below 1000 load the plain sprite name, and 1000 or more load the name
                    // with "_0" appended.
                    if (target.data < 1000) {
                        obj.transform.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("partsSprite/p" + target.data.ToString (), typeof(Sprite)) as Sprite;
                    } else {
                        obj.transform.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("partsSprite/p" + target.data.ToString () + "_0", typeof(Sprite)) as Sprite;

                    }
                    obj.transform.Find ("title").GetComponent<Text> ().text = mapParts.getPartsByID (target.data).getTitle ();
                    obj.transform.Find ("amount").GetComponent<Text> ().text = mapParts.getPartsByID (target.data).getDescription ();

                    break;
                }
            }
        }
        // Scene 25 matches the scene that showDone moves to.
        sceneID = 25;
    }

    void deleteList(){
        foreach(Transform node in this.transform.Find("infobox/list").transform)
        {
            // Destroy removes the rows at the end of the frame, not inside this loop.
            Destroy(node.gameObject);
        }
        Resources.UnloadUnusedAssets();
        System.GC.Collect ();

    }

    public void clickReceive()
    {
        GC.playSE (2);
        int counterNum = 0;
        foreach (present target in presents.presentlist) {
            // Each pending present is granted once by kind: 0 adds gold through the top panel's
            // viewer, 1 calls getBody, 2 calls getParts.
            if (GM.MyData.counter [11] < (uint)int.Parse (target.id)) {
                switch (target.kind) {
                case 0:
                    mainController.topPanel.transform.Find ("gold").GetComponent<goldviewer> ().addMyGold (target.data);
                    break;
                case 1:
                    GM.MyData.getBody (target.data);
                    break;
                case 2:
                    GM.MyData.getParts (target.data);
                    break;
                }
            }
            // The maximum is taken over the whole list, pending or not, so after receiving, the
            // same list makes showStart return immediately.
            if (counterNum < int.Parse (target.id)){

                counterNum = int.Parse (target.id);
            }

        }
        // In the earlier example, counter[11] becomes 5.
        GM.MyData.counter [11] = (ulong)counterNum;
        hideStart ();
    }
}
