/*
 * Steers menu navigation and the switch to gameplay input. moveScene records the current and
 * previous scene numbers. For scene 99 it enters gameplay; for any other scene it restores that
 * scene's remembered button from savedPoint through initBtn. changeMode then enables either the
 * gameplay or the menu Rewired map category, and moveCursor places the cursor object over
 * nowSelectedBtn. showCursor and sleepCursor turn the controller cursor on and off, and
 * cotrollerMode carries that choice into the next scene change. init must run before any scene
 * change, since initBtn indexes savedPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class inputController : MonoBehaviour
{

    public gameController GC;
    public main mainController;
    public playListPanel playListPanel;
    public playDungeonList playDungeonList;
    public shopPanel shopPanel;
    public favoritPanel favoritPanel;
    public makeWinUser myWin;
    public GameObject CursorObj;
    /// <summary>
    /// True while the controller cursor is shown; moveCursor does nothing while it is false.
    /// </summary>
    public bool CursorActive;
    /// <summary>
    /// Remembers controller navigation across scenes: moveScene copies it into CursorActive for
    /// every menu scene.
    /// </summary>
    public bool cotrollerMode;
    public bool lockInput;
    public Texture2D mousecursorTex;
    /// <summary>
    /// Menu scenes use 0 to 30 and gameplay uses 99; the -1 passed to moveScene is never stored
    /// here.
    /// </summary>
    public int scene;
    public int lastScene;
    public int sceneKind;
    public bool gameMode;
    public controllerButton nowSelectedBtn;
    /// <summary>
    /// One remembered button per scene number, filled by init and read by initBtn.
    /// </summary>
    public List<controllerButton> savedPoint = new List<controllerButton>();
    public float sleepTime;
    public Vector3 mousePosition;

    public bool contollerGaming;
    public bool bowBtnon;
    /// <summary>
    /// Lets exactly one hideCursor call leave the cursor visible; moveScene clears it on every
    /// call.
    /// </summary>
    public bool dontHideOneTime;
    // Use this for initialization
    void Start()
    {

    }



    public void init()
    {
        // One slot for each scene, 0 to 30, as initBtn reads and setLastBtn writes savedPoint[scene]; a placeholder in
        // each but scene 0's, which initBtn fills with the top panel's button.
        for(int i=0;i<31;i++){
            savedPoint.Add(i == 0 ? null : new GameObject().AddComponent<controllerButton>());
        }

        // Found by path under frontCanvas, so renaming these children makes Find return null and
        // the GetComponent call throw.
        playListPanel = mainController.frontCanvas.transform.Find("play/playListPanel").GetComponent<playListPanel>();

        shopPanel = mainController.frontCanvas.transform.Find("topPanel/shopPanel").GetComponent<shopPanel>();
        lockInput = false;
        // Scene 1 opens on this list button instead of a placeholder.
        savedPoint[1] = mainController.frontCanvas.transform.Find("play/playListPanel/btngroup/scroll/Panel/btn5").GetComponent<controllerButton>();
        cotrollerMode = false;
        CursorActive = false;
        sleepTime = 0;
        
    }

    public void moveScene(int scene)
    {
        bowBtnon = false;
        dontHideOneTime = false;
        // -1 only locks input and hides the cursor; scene and lastScene stay unchanged. Because
        // dontHideOneTime was cleared just above, this hide always takes effect.
        if (scene == -1)
        {
            hideCursor();
            lockInput = true;
        }
        else
        {
            lockInput = false;
            // Saved before the overwrite, so moveLastScene goes back one step. Example: in scene
            // 1, moveScene(9) leaves lastScene 1; moveLastScene then returns to 1 and sets
            // lastScene to 9, so repeated calls alternate between the two scenes.
            lastScene = this.scene;
            this.scene = scene;
            if (scene == 99)
            {
                gameMode = true;
                CursorActive = false;
            }
            else
            {
                gameMode = false;
                CursorActive = cotrollerMode;
                initBtn();
            }
            // Called after initBtn so the cursor lands on the restored button. In game mode
            // CursorActive is false, so moveCursor returns without moving anything.
            changeMode(gameMode);
            moveCursor();

        }

    }

    public void moveLastScene()
    {
        moveScene(lastScene);
    }

    /// <summary>
    /// Each scene from 0 to 30 except 2 takes its slot from savedPoint. Scene 2 and any number
    /// outside the cases keep the previous nowSelectedBtn.
    /// </summary>
    void initBtn()
    {
        switch (scene)
        {
            case 0:
                nowSelectedBtn = savedPoint[0];
                // Empty until a button of scene 0 is saved, or when the saved one was destroyed.
                if (nowSelectedBtn == null)
                {
                    nowSelectedBtn = mainController.frontCanvas.transform.Find("topPanel/btns/btn2").GetComponent<controllerButton>();
                }
                break;
            case 1:
                nowSelectedBtn = savedPoint[1];
                break;
            case 3:
                nowSelectedBtn = savedPoint[3];
                break;
            case 4:
                nowSelectedBtn = savedPoint[4];
                break;
            case 5:
                nowSelectedBtn = savedPoint[5];
                break;
            case 6:
                nowSelectedBtn = savedPoint[6];
                break;
            case 7:
                nowSelectedBtn = savedPoint[7];
                break;
            case 8:
                nowSelectedBtn = savedPoint[8];
                break;
            case 9:
                nowSelectedBtn = savedPoint[9];
                break;
            case 10:
                nowSelectedBtn = savedPoint[10];
                break;
            case 11:
                nowSelectedBtn = savedPoint[11];
                break;
            case 12:
                nowSelectedBtn = savedPoint[12];
                break;
            case 13:
                nowSelectedBtn = savedPoint[13];
                break;
            case 14:
                nowSelectedBtn = savedPoint[14];
                break;
            case 15:
                nowSelectedBtn = savedPoint[15];
                break;
            case 16:
                nowSelectedBtn = savedPoint[16];
                break;
            case 17:
                nowSelectedBtn = savedPoint[17];
                break;
            case 18:
                nowSelectedBtn = savedPoint[18];
                break;
            case 19:
                nowSelectedBtn = savedPoint[19];
                break;
            case 20:
                nowSelectedBtn = savedPoint[20];
                break;
            case 21:
                nowSelectedBtn = savedPoint[21];
                break;
            case 22:
                nowSelectedBtn = savedPoint[22];
                break;
            case 23:
                nowSelectedBtn = savedPoint[23];
                break;
            case 24:
                nowSelectedBtn = savedPoint[24];
                break;
            case 25:
                nowSelectedBtn = savedPoint[25];
                break;
            case 26:
                nowSelectedBtn = savedPoint[26];
                break;
            case 27:
                nowSelectedBtn = savedPoint[27];
                break;
            case 28:
                nowSelectedBtn = savedPoint[28];
                break;
            case 29:
                nowSelectedBtn = savedPoint[29];
                break;
            case 2:
                break;
            case 30:
                nowSelectedBtn = savedPoint[30];
                break;
        }
    }

    /// <summary>
    /// Writes the current button into this scene's slot, so the next initBtn for the same scene
    /// restores it.
    /// </summary>
    void setLastBtn()
    {
        savedPoint[scene] = nowSelectedBtn;
    }



    /// <summary>
    /// When sw is true and the Action last came from a joystick, hides the system mouse pointer;
    /// sleepTime restarts for any input with sw true. contollerGaming mirrors sw.
    /// </summary>
    public void playingInput(bool sw,string Action)
    {
        if (sw)
        {
            if (GC.Player0.IsCurrentInputSource(Action, Rewired.ControllerType.Joystick))
            {
                Cursor.visible = false;
            }
            sleepTime = 0;
        }

        contollerGaming = sw;
    }
    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Returns false when this call just woke the cursor, so the caller can skip acting on that
    /// press. Returns true when the cursor was already showing.
    /// </summary>
    public bool showCursor()
    {
        if (!CursorActive)  //非表示→表示なら表示して知らせる
        {
            sleepTime = 0;
            cotrollerMode = true;
            CursorObj.SetActive(true);
            CursorActive = true;
            moveCursor();

            return false;
        }
        else
        {
            return true;
        }
    }

    public void sleepCursor()
    {
        if (CursorActive)
        {
            // Clearing cotrollerMode as well keeps the cursor off after the next moveScene, which
            // copies it into CursorActive.
            cotrollerMode = false;
            CursorObj.SetActive(false);

            CursorActive = false;
        }
    }

    public void moveCursor(controllerButton btn)
    {
        nowSelectedBtn = btn;
        moveCursor();
    }


    public void moveCursor()
    {
        if (CursorActive)
        {
            // Scenes 1, 2, 9 and 22 first scroll their list so the button is in view; only the
            // shop also receives the cursor object.
            if (nowSelectedBtn != null)
            {
                CursorObj.SetActive(true);
                Cursor.visible = false;
                switch (scene)
                {
                    case 1:
                        playListPanel.checkScroll(nowSelectedBtn);
                        break;
                    case 2:
                        playDungeonList.checkScroll(nowSelectedBtn);
                        break;
                    case 9:
                        shopPanel.checkScroll(nowSelectedBtn,CursorObj);
                        break;
                    case 22:
                        favoritPanel.checkScroll(nowSelectedBtn);
                        break;
                }
                CursorObj.transform.position = nowSelectedBtn.gameObject.transform.position;
                // Shifts the cursor right by half the button width minus 26. Example: a 200-wide
                // button gives an offset of 100 - 26 = 74.
                CursorObj.GetComponent<RectTransform>().anchoredPosition = CursorObj.GetComponent<RectTransform>().anchoredPosition + new Vector2(nowSelectedBtn.GetComponent<RectTransform>().sizeDelta.x / 2 - 26, 0);
            }
        }
    }

    public void hideCursor()
    {
        if (!dontHideOneTime)
        {
            CursorObj.SetActive(false);
        }
        dontHideOneTime = false;
    }

    /// <summary>
    /// Leaves exactly one of the "Default" and "MENU" map categories enabled, for all controllers
    /// and again for the keyboard explicitly.
    /// </summary>
    public void changeMode(bool game)
    {
        if (game)
        {
            GC.Player0.controllers.maps.SetMapsEnabled( true ,"Default");
            GC.Player0.controllers.maps.SetMapsEnabled(false,"MENU");
            GC.Player0.controllers.maps.SetMapsEnabled(true ,Rewired.ControllerType.Keyboard, "Default");
            GC.Player0.controllers.maps.SetMapsEnabled(false,Rewired.ControllerType.Keyboard,"MENU");
        }
        else
        {
            GC.Player0.controllers.maps.SetMapsEnabled(false,"Default");
            GC.Player0.controllers.maps.SetMapsEnabled(true ,"MENU");
            GC.Player0.controllers.maps.SetMapsEnabled(false,Rewired.ControllerType.Keyboard, "Default");
            GC.Player0.controllers.maps.SetMapsEnabled(true ,Rewired.ControllerType.Keyboard, "MENU");
        }
    }

}
