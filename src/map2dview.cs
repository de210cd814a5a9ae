/*
 * Builds and scrolls a side-view tile map, moving the player one 1.6-unit chip at a time while
 * step power lasts. moveCheck starts the makeMap coroutine. It clears the old map, spawns front
 * and back chips for each index from cached CSV level data a few per frame, then calls back to
 * raise the map and battle layers into view and start idling. Each step (checkMove) adds one more
 * scene, slides the map left and plays a jump. endMove then spends one step power and either
 * chains another step or returns to idle. nowstep and the mapContinueCreator fields carry map
 * state from the initial build into the per-step extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class map2dview : MonoBehaviour
{
    [SerializeField]
    public gameController GC;
    public GameObject canvas2d;
    public playListPanel playListPanel;
    public GameObject backTex, backTex2;
    private GameObject Player;
    public IdleBattle idlebattle;

    /// <summary>
    /// Handle of the showPlayerEnd turn-back animation, kept so checkAndStopCoroutin can stop it;
    /// set to null once it finishes.
    /// </summary>
    Coroutine cor;
    List<Point> goldpacks = new List<Point>();
    /// <summary>
    /// Steps walked since the map was last built; checkMove derives the scroll target from it and
    /// makeMap resets it to 0.
    /// </summary>
    int nowstep = 0;
    int startLevel = 0;
    /// <summary>
    /// Front-row chip ids for GenerateRoad; Random.Range(0, 9) can pick any of the nine.
    /// </summary>
    int[] mapchipFoward = { 1,3,7,8,13,14,15,25,29 };
    /// <summary>
    /// Alternate back-row chips for GenerateRoad's one-in-three roll: mapchipBack2 when the front
    /// pick was index 8, mapchipBack3 for indices 1 to 7.
    /// </summary>
    int[] mapchipBack2 = { 32,33,34,35 };
    int[] mapchipBack3 = { 6,11,36,12,16,22,23,28,24 };
    public Coroutine mapmake;
    /// <summary>
    /// Map positions that hold a chest; treasureItem is parallel, so the same index gives the item
    /// granted there (both hold 24 entries).
    /// </summary>
    int[] treasure = { 8,16,28,39,50,62,73,85,96,110,126,145,164,180,200,230,250,300,350,400,500,600,960,980 };
    int[] treasureItem = { 0,100,1,101,2,102,3,103,4,104,5,105,6,106,7,107,8,108,9,109,10,110,11,111 };
    /// <summary>
    /// Index into treasure and treasureItem for the chest being opened; -1 means no chest on this
    /// step.
    /// </summary>
    int getitem = 0;

    /// <summary>
    /// Progress of makeMap's build loop, left for ContinueRoad to keep extending the road one scene
    /// at a time.
    /// </summary>
    int mapContinueCreator_i;
    int mapContinueCreator_startpos;
    int mapContinueCreator_start_level;
    int mapContinueCreator_offset;

    public void show()
    {
        // Resolved on every show, so canvas2d, where balloons and item popups go, follows the
        // current play list panel.
        playListPanel = GC.mainController.playListController;
        canvas2d = playListPanel.transform.Find("2dBack").gameObject;

        this.gameObject.SetActive(true);
    }

    public void hide()
    {
        // Stops pending step, balloon and chest coroutines before the map they animate is
        // destroyed.
        StopAllCoroutines();
        removeMap();
        idlebattle.ClearBattle();
        this.gameObject.SetActive(false);
    }

    public void setChara()
    {

        // The existing model is destroyed at once rather than at frame end, so the new one
        // replaces it within the same frame.
        if (transform.Find("hero/player"))
        {
            DestroyImmediate(idlebattle.P1.Player);
        }
        Player = GC.playerScript.initChara(GM.MyData.nowBody,true, GM.MyData.sword + 1, GM.MyData.shield + 1, GM.MyData.avatarData.EquiptingBody, GM.MyData.avatarData.EquiptingShield, GM.MyData.avatarData.EquiptingSword);
        Player.transform.SetParent(transform.Find("hero").transform);
        Player.transform.localPosition = new Vector3(0, 0, 0);
        Player.transform.localScale = new Vector3(1, 1, 1);
        Player.transform.localRotation = Quaternion.Euler(0,0,0);
        SetBGColor();

    }
    /// <summary>
    /// Sets the camera tint and the vertical offset of both backdrop textures from the local hour:
    /// 5–8 gives index 0, 9–16 index 1, 17–18 index 2, and any other hour index 3. Hour 8 passes
    /// the first test, so it gets 0; hour 20 gets the dark blue and offset 0.
    /// </summary>
    public void SetBGColor()
    {
        int num = 0;
        Color[] bgcolors = new Color[] {
            new Color(0.4375f, 0.578125f, 0.875f), 
            new Color(0.1914f, 0.4726f, 0.8984f), 
            new Color(0.90625f, 0.6328125f, 0.48828125f), 
            new Color(0.1640625f, 0.171875f, 0.3671875f)
        };
        float[] bgcolors2 = new float[] { 0.75f, 0.5f, 0.25f, 0 };
        if ( (DateTime.Now.Hour>=5) && (DateTime.Now.Hour < 9) ){
            num = 0;
        } else 
        if ( (DateTime.Now.Hour >= 8) && (DateTime.Now.Hour < 17) ){
            num = 1;
        } else 
        if ((DateTime.Now.Hour >= 17) && (DateTime.Now.Hour <= 18))
        {
            num = 2;
        } else 
        {
            num = 3;
        }

        transform.Find("Camera").GetComponent<Camera>().backgroundColor = bgcolors[num];
        // sharedMaterial changes the material asset itself, so every renderer using it shifts too.
        backTex.GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0,bgcolors2[num]));
        backTex2.GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0,bgcolors2[num]));
    }

    public void changeChara()
    {
        setChara();
        // Turns the model sideways for 1.3 seconds, after which showPlayerEnd turns it back.
        LeanTween.rotateLocal(idlebattle.P1.Player, new Vector3(0,90,0),0.15f);
        cor = StartCoroutine(showPlayerEnd());
    }


    IEnumerator showPlayerEnd()
    {
        yield return new WaitForSeconds(1.3f);
        LeanTween.rotateLocal (idlebattle.P1.Player, new Vector3(0,0,0),0.15f);
        cor = null;
    }

    public void checkAndStopCoroutin()
    {
        // Null when no turn-back was started or it has already finished.
        if (cor is object){
            StopCoroutine(cor);
        }
    }

    public void moveCheck()
    {
        gameObject.SetActive(true);

        // makeMap's callback: raises the battle and map layers from y -4.61 to 0; when the battle
        // layer arrives, moveChara starts walking if step power remains.
        void endmap()
        {
            LeanTween.moveY(transform.Find("IdleBattle").gameObject, 0,0.6f).setEase(LeanTweenType.easeOutQuad).setOnComplete(moveChara);
            LeanTween.moveY(transform.Find("map").gameObject, 0,0.6f).setEase(LeanTweenType.easeOutQuad);

            idlebattle.StartIdle();
        }
        // The build starts at position (level + level_forward) × LEVEL_LENGTH and adds
        // LEVEL_LENGTH scenes beyond the fixed base of 24.
        IEnumerator makemap = makeMap(endmap,(GM.MyData.idledata.level + GM.MyData.idledata.level_forward) * IdleBattle.LEVEL_LENGTH, IdleBattle.LEVEL_LENGTH);
        mapmake = StartCoroutine(makemap);
    }

    void moveChara()
    {
        // With no step power the player stays put; idling was already started by endmap or
        // BattleEnd.
        if (GM.MyData.stepPower > 0)
        {
            StartCoroutine(prewait());
        }

    }

    IEnumerator prewait()
    {
        yield return new WaitForSeconds(0.5f);

        // Speech balloon showing the remaining step count, named "fuki" so fukidashi and delFuki
        // can find it by path.
        GameObject fuki = Instantiate(Resources.Load("maker/fukidashi"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        GC.playSE(25);

        fuki.transform.SetParent(canvas2d.transform);
        fuki.GetComponent<RectTransform>().anchoredPosition = new Vector2(-237, 75);
        fuki.transform.Find("Text").GetComponent<Text>().text = GM.MyData.stepPower.ToString();
        fuki.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        fuki.name = "fuki";

        LeanTween.scale(fuki, new Vector3(1, 1, 1), 0.3f);
        StartCoroutine(fukidashi());
    }
    IEnumerator fukidashi()
    {
        yield return new WaitForSeconds(1.2f);

        // The first step starts as the balloon shrinks; delFuki destroys it after the 0.2 s
        // shrink.
        checkMove();
        LeanTween.scale(canvas2d.transform.Find("fuki").gameObject, new Vector3(0.3f, 0.3f, 0.3f), 0.2f).setOnComplete(delFuki);
    }

    void delFuki()
    {
        Destroy(canvas2d.transform.Find("fuki").gameObject);
    }

    /// <summary>
    /// One step: appends a scene, scrolls the map one chip width left and plays a jump. The map
    /// tween ends in endMove, which drives the walk; the jump tweens (rise 0.8, land, squash,
    /// restore) only run beside it.
    /// </summary>
    public void checkMove()
    {
        ContinueRoad();

        // Chip n sits at x = n × 1.6, so the target (nowstep+1) × -1.6 + 0.1 puts chip nowstep+1
        // at 0.1 under the player; with nowstep 2 the map goes to -4.7.
        LeanTween.moveLocal(transform.Find("map").gameObject, new Vector3((nowstep + 1) * -1.6f + 0.1f, 0f, 0f), 0.4f / IdleBattle.ANIMATE_SPEED_MULTI).setEase(LeanTweenType.linear).setOnComplete(endMove);
        LeanTween.moveLocal(idlebattle.P1.Player, new Vector3(0, 0.8f, 0), 0.2f / IdleBattle.ANIMATE_SPEED_MULTI).setEase(LeanTweenType.easeOutQuad).setOnComplete(jumpEnd);
    }
    void jumpEnd()
    {
        LeanTween.moveLocal(idlebattle.P1.Player, new Vector3(0, 0, 0), 0.15f / IdleBattle.ANIMATE_SPEED_MULTI).setEase(LeanTweenType.easeInQuad).setOnComplete(moveEnd);
    }

    void moveEnd()
    {
        LeanTween.scale(idlebattle.P1.Player, new Vector3(1f, 0.8f, 1f), 0.1f / IdleBattle.ANIMATE_SPEED_MULTI).setOnComplete(scaleEnd);
        GC.playSE(6);
    }
    void scaleEnd()
    {
        LeanTween.scale(idlebattle.P1.Player, new Vector3(1f, 1f, 1f), 0.1f / IdleBattle.ANIMATE_SPEED_MULTI);
    }

    void endMove()
    {
        getitem = -1;

        // The step is counted only once the map tween ends, so nowstep matches the map's position
        // for the next checkMove.
        nowstep++;
        GM.MyData.stepPower--;
        playListPanel.setStep();
        // With no chest the walk continues after 0.2 s while power remains; otherwise the player
        // goes back to idle.
        if (getitem == -1)
        {
            if (GM.MyData.stepPower > 0)
            {
                StartCoroutine(nextwait());
            }else{
                idlebattle.StartIdle();
            }
        }
        else
        {
            // Chest branch: input is locked and the player turns toward the back row where chests
            // stand, and treasureWait and itemGetEnd finish the pickup.
            playListPanel.showLock();
            LeanTween.rotateLocal(idlebattle.P1.Player, new Vector3(0, -90, 0), 0.3f).setOnComplete(endPlayerRptToback);
        }

    }

    IEnumerator nextwait()
    {
        yield return new WaitForSeconds(0.2f);

        checkMove();
    }

    void endPlayerRptToback()
    {
        StartCoroutine(treasureWait());
    }

    /// <summary>
    /// Opens the chest named "treasure" + its map position, the name GeneratePickItem gives it. It
    /// then pops treasureItem[getitem] on the 2D canvas and times the pickup sound and the end of
    /// the pickup in parallel.
    /// </summary>
    IEnumerator treasureWait()
    {
        yield return new WaitForSeconds(0.5f);
        Debug.Log("お宝 " + treasureItem[getitem] + "," + getitem);
        transform.Find("map/treasure" + treasure[getitem] + "/cap").GetComponent<Animator>().SetBool("open",true);
        GameObject item2d = Instantiate(Resources.Load("effects2D/2ditem"), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

        GC.playSE(17);
        item2d.transform.SetParent(canvas2d.transform);

        item2d.GetComponent<getItem2d>().init(treasureItem[getitem]);
        StartCoroutine(itemGetEnd());
        StartCoroutine(getSound());
        
    }
    IEnumerator getSound()
    {
        yield return new WaitForSeconds(0.2f);
        GC.playSE(12);
    }
    /// <summary>
    /// After the popup, turns the player forward, resumes walking if step power remains and unlocks
    /// input.
    /// </summary>
    IEnumerator itemGetEnd()
    {
        yield return new WaitForSeconds(1.4f);
        LeanTween.rotateLocal(idlebattle.P1.Player, new Vector3(0, 0, 0), 0.3f);
        if (GM.MyData.stepPower > 0)
        {
            StartCoroutine(nextwait());
        }
        playListPanel.hideLock();
    }

    public delegate void endmapCallback();
    /// <summary>
    /// Rebuilds the map from scratch: clears old chips, lowers both layers to y -4.61, generates
    /// scenes 0 to 24 + steps - 1, then calls Callback. With steps 16 that is 40 scenes of two
    /// chips each.
    /// </summary>
    IEnumerator makeMap(endmapCallback Callback, int startPos, int steps)
    {
        startLevel = GM.MyData.idledata.level_forward;

        removeMap();
        ResetArguments();

        int offsetx = 0;

        int wayLength = 0;
        transform.Find("IdleBattle").transform.localPosition = new Vector3(0, -4.61f, 0);
        transform.Find("map").transform.localPosition = new Vector3(0, -4.61f, 0);

        // removeMap leaves goldpacks null, so a new list is needed before anything adds to it.
        goldpacks = new List<Point>();
        wayLength = 24;

        mapContinueCreator_offset = offsetx;
        mapContinueCreator_start_level = GM.MyData.idledata.level;
        for (int i = 0; i < wayLength + steps; i++)
        {
            GenerateScene(i);

            startPos++;
            // Yields a frame after every fourth scene (i = 3, 7, 11…) to spread instantiation over
            // frames.
            if (i % 4 == 3)
            {
                yield return null;
            }
            // Holds the last generated index and position for ContinueRoad.
            mapContinueCreator_i = i;
            mapContinueCreator_startpos = startPos;
        }
        // Reseeds Unity's shared Random from the clock's milliseconds before handing control back.
        Random.InitState(System.DateTime.Now.Millisecond);
        Callback();
    }

    void ResetArguments()
    {
        nowstep = 0;
    }

    /// <summary>
    /// Generates the scene at the stored index, then advances index and position for the following
    /// call.
    /// </summary>
    void ContinueRoad()
    {
        GenerateScene(mapContinueCreator_i);

        mapContinueCreator_i++;
        mapContinueCreator_startpos++;
    }

    /// <summary>
    /// Each level spans 16 scenes: index dis maps to level start_level + dis / 16 and section dis %
    /// 16, so dis 37 is two levels on, section 5. The section picks one chip id from each of the
    /// level's two background rows.
    /// </summary>
    void GenerateScene(int dis)
    {
        var idleLevelDatas = CsvDataCached.GetCsvFileDatas<IdleLevelData>();
        var idleLevelBackgroundCsvDataFronts = CsvDataCached.GetCsvFileDatas<IdleLevelBackgroundCsvDataFront>();
        var idleLevelBackgroundCsvDataBacks = CsvDataCached.GetCsvFileDatas<IdleLevelBackgroundCsvDataBack>();

        int level = mapContinueCreator_start_level + dis / 16;
        // A level missing from the table yields no chips for that index, only a logged error.
        if (!idleLevelDatas.ContainsKey(level))
        {
            Debug.LogError(string.Format("关卡编号不在数据库中:{0}", level));
            return;
        }
        IdleLevelData idleLevelData = idleLevelDatas[level];
        IdleLevelBackgroundCsvDataFront csvFront = idleLevelBackgroundCsvDataFronts[idleLevelData.Background];
        IdleLevelBackgroundCsvDataBack csvBack = idleLevelBackgroundCsvDataBacks[idleLevelData.Background2];

        int section_id = dis % 16;

        GenerateMapChip(dis, csvFront.Chip(section_id));
        GenerateMapChip(dis, csvBack.Chip(section_id), true);
    }

    GameObject GenerateMapChip(int dis, int chip_id, bool isBack = false)
    {
        var prefab = Resources.Load<GameObject>("mapchips/m" + chip_id);
        var chip = Instantiate<GameObject>(prefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        chip.AddComponent<MapSelfDestroy>();
        chip.transform.SetParent(transform.Find("map"));
        // Chips are 1.6 units wide, matching checkMove's scroll step; back chips sit 1.58 deeper
        // on z.
        chip.transform.localPosition = new Vector3(dis * 1.6f, 0f, isBack ? 1.58f : 0f);
        return chip;
    }

    void GenerateRoad(int i, int startPos, int offsetx)
    {
        // startPos / 16 is integer division, so each run of 16 positions shares a seed and a front
        // chip; startPos 37 gives seed 321 + 32 = 353.
        Random.InitState(321 + (int)(Mathf.Round(startPos / 16) * 16));
        int way = Random.Range(0, 9);
        GameObject tempchip = Instantiate(Resources.Load("mapchips/m" + mapchipFoward[way]), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0)) as GameObject;
        tempchip.AddComponent<MapSelfDestroy>();
        tempchip.transform.SetParent(transform.Find("map"));
        tempchip.name = "m" + startPos;
        tempchip.transform.localPosition = new Vector3((i * 1.6f) - offsetx * 1.6f, 0f, 0f);

        // The int overload gives 5 to 8. For startPos 37 and distance 6, 37/6 ≈ 6.17 rounds to 6,
        // giving seed 154 + 36 = 190.
        float distance = Random.Range(5, 9);
        Random.InitState(154 + (int)(Mathf.Round(startPos / distance) * distance));
        // One in three rolls swaps in a different back chip; otherwise the back row repeats the
        // front chip.
        if (Random.Range(0, 3) == 0)
        {
            switch (way)
            {
                case 0:
                    way = 2;
                    break;
                case 8:
                    way = mapchipBack2[Random.Range(0, 4)];
                    break;
                default:
                    way = mapchipBack3[Random.Range(0, 9)];
                    break;
            }
        }
        else
        {
            way = mapchipFoward[way];
        }

        GameObject backchip = Instantiate(Resources.Load("mapchips/m" + way), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0)) as GameObject;
        backchip.AddComponent<MapSelfDestroy>();
        backchip.transform.SetParent(transform.Find("map"));
        backchip.name = "mb" + startPos;
        backchip.transform.localPosition = new Vector3((i * 1.6f) - offsetx * 1.6f, 0f, 1.58f);
    }

    /// <summary>
    /// Places a chest when startPos is listed in treasure, and possibly a gold pack; returns
    /// whether a chest was placed. Chests at or behind playerPos appear already open with their
    /// animator off. temp is only used as a local.
    /// </summary>
    bool GeneratePickItem(int startPos, GameObject temp, int i, int offsetx, int playerPos)
    {
        bool gettreasure = false;
        for (int a = 0; a < treasure.Length; a++)
        {
            if (startPos == treasure[a])
            {
                temp = Instantiate(Resources.Load("event/treasure0"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0)) as GameObject;
                temp.transform.SetParent(transform.Find("map"));
                temp.name = "treasure" + startPos;
                temp.transform.localPosition = new Vector3((i * 1.6f) - offsetx * 1.6f, 0f, 1.58f);
                gettreasure = true;
                if (i <= playerPos)
                {
                    temp.transform.Find("cap").GetComponent<Animator>().enabled = false;
                    temp.transform.Find("cap").transform.rotation = Quaternion.Euler(-90, 180, 0);
                }
            }
        }

        // Seeded by position, so a given startPos always gets the same gold outcome. Range(12, 16)
        // yields 12–15, so about one position in four ahead of the player gets a pack. It is worth
        // 10–49 and recorded as Point(position, amount).
        Random.InitState(154 * startPos);
        if ((Random.Range(12, 16) == 12)&&(i>playerPos))
        {
            var item = Instantiate(Resources.Load("event/dropitem1"), new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0)) as GameObject;
            item.transform.SetParent(transform.Find("map"));
            item.name = "goldpack" + startPos;
            item.transform.localPosition = new Vector3(i * 1.6f - offsetx * 1.6f, 0f, 0f);

            goldpacks.Add(new Point(startPos, Random.Range(10, 50)));
        }
        return gettreasure;
    }

    void removeMap()
    {
        if (transform.Find("hero/player"))
        {
            DestroyImmediate(idlebattle.P1.Player);
        }
        // Destroy takes effect at frame end, so the children being iterated stay in place during
        // the loop.
        foreach (Transform map in transform.Find("map"))
        {
            Destroy(map.gameObject);
        }

        if (goldpacks != null)
        {
            goldpacks.Clear();
            goldpacks = null;
        }

        // Frees assets no longer referenced after the chips go and runs a managed collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

    }

    /// <summary>
    /// A win charges the move flag and resumes walking through the balloon sequence; a loss returns
    /// to idle.
    /// </summary>
    public void BattleEnd(bool isWin)
    {
        if (isWin)
        {
            Idledata.ChargeMoveFlag(1);
            moveChara();
        }
        else
        {
            idlebattle.StartIdle();
        }
    }


}


/// <summary>
/// Pair of ints added component-wise; goldpacks stores the position in x and the gold amount in y.
/// </summary>
public class Point
{
    public int x;
    public int y;
    public Point(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static Point operator +(Point a, Point b)
    {
        return new Point(a.x + b.x, a.y + b.y);
    }
}
