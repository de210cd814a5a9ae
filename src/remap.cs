/*
 * Builds a read-only view of player 0's current Rewired bindings. initialize collects the
 * user-assignable button actions, then setView fills a keyboard panel and, when a joystick is
 * connected, a controller diagram. Keyboard bindings become instantiated key-button prefabs under
 * each action's grid, while joystick bindings are written into fixed text slots chosen by button
 * name. Labels come from GM.message, looked up through the btnNames table by action name. A
 * controller connecting or disconnecting reruns setView, and OnDestroy removes those handlers;
 * initialize must run first, since it fills ActionList and subscribes to the events.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using System.Linq;
using Rewired;

public class remap : MonoBehaviour
{

    public GameObject keyPanel;

    private const string category = "Default";

    private const string layout = "Default";

    private InputMapper inputMapper = new InputMapper();

    /// <summary>
    /// setView sets this to whether at least one joystick is counted; initialize resets it to false
    /// first.
    /// </summary>
    public bool connectedController = false;

    private ControllerType selectedControllerType;

    public Rewired.Controller controller;

    /// <summary>
    /// Rows are appended by CreateUIRow during initialize, and showMap walks them in this order.
    /// </summary>
    private List<Row> ActionList = new List<Row>();

    public  Transform configPanel;

    public bool isInitialized = false;

    /// <summary>
    /// True only for the DualShock 3/4 and XInput names matched in setView; it decides whether
    /// showMap writes the trigger and stick labels.
    /// </summary>
    private bool supportedStick;

    /// <summary>
    /// Looks up player 0 from Rewired on every access rather than caching it.
    /// </summary>
    private Player player
    {
        get
        {
            return ReInput.players.GetPlayer(0);
        }
    }

    private ControllerMap controllerMap
    {
        get
        {
            if (controller == null)
            {
                return null;
            }
            return player.controllers.maps.GetMap(controller.type, controller.id, "Default", "Default");
        }
    }

    /// <summary>
    /// One displayed action and the axis range whose bindings it shows; every row created here uses
    /// AxisRange.Positive.
    /// </summary>
    private class Row
    {
        public InputAction action;

        public AxisRange actionRange;
    }

    // Use this for initialization
    public void initialize()
    {
        connectedController = false;
        // This is set before the ready check, so it is true even when Rewired is not ready and the
        // method returns without building rows or the view.
        isInitialized = true;

        setDefaultKeyboadText();

        if (!ReInput.isReady) return;

        Debug.Log("<color=#00e6ff>REWIRED OK</color>");

        Debug.Log(ReInput.controllers.joystickCount);

        inputMapper.options.timeout = 5.0f;
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;

        // Connect and disconnect both rebuild the whole view. Each call to initialize replaces
        // any earlier subscription of these handlers.
        ReInput.ControllerConnectedEvent -= OnControllerChanged;
        ReInput.ControllerDisconnectedEvent -= OnControllerChanged;
        ReInput.ControllerConnectedEvent += OnControllerChanged;
        ReInput.ControllerDisconnectedEvent += OnControllerChanged;

        // Only Button-type actions flagged user-assignable get a row; axis actions never appear in
        // the panel.
        foreach (var action in ReInput.mapping.Actions)
        {
            if (action.type == InputActionType.Button && action.userAssignable)
            {
                CreateUIRow(action, AxisRange.Positive, action.descriptiveName);
            }
        }


        setView();

    }

    private void setView()
    {
        // Clearing every controller label first means an unmapped button or a removed joystick
        // leaves no text from the previous call.
        setDefaultControllerText();

        configPanel.Find("controllerTx").GetComponent<Text>().text = GM.message[666];
        // The keyboard map is always redrawn; the joystick section follows only when one is
        // connected.
        showMap(ControllerType.Keyboard);

        if (ReInput.controllers.joystickCount > 0)
        {
            connectedController = true;
            // Only the first joystick is shown, even when several are connected.
            controller = player.controllers.GetController(ControllerType.Joystick, player.controllers.Joysticks[0].id);
            if (controller == null) return;

            Debug.Log(controller.name);

            string n = controller.name;
            // Any name containing XInput is folded to one case key, and that case puts back the
            // full name, so "XInput Gamepad 1" is displayed unchanged but still counts as
            // supported.
            if (n.Contains("XInput")) n = "XInput";

            switch (n)
            {
                case "Sony DualShock 4":
                case "Sony DualShock 3":
                    supportedStick = true;
                    break;
                case "XInput":
                    supportedStick = true;
                    n = controller.name;
                    break;
                default:
                    // Unknown controllers show their name with GM.message[667] in parentheses on a
                    // new line, and their stick and trigger labels stay empty.
                    n = controller.name + "\n(" + GM.message[667] + ")";
                    supportedStick = false;
                    break;
            }

            if (GM.CHINESEREVIEW) configPanel.Find("controllerTx").GetComponent<Text>().text = "";
            else configPanel.Find("controllerTx").GetComponent<Text>().text = n;


            showMap(ControllerType.Joystick);
        }
        else
        {
            connectedController = false;
        }
    }

    private void showMap(ControllerType controllerType)
    {
        Debug.Log("<color=yellow>---------------- </color>");
        ControllerMap controllerMap;

        if (controllerType == ControllerType.Joystick)
        {
            // Looks up the first joystick by id again rather than using the controller field; the
            // keyboard map is always id 0.
            controllerMap = player.controllers.maps.GetMap(ControllerType.Joystick, player.controllers.Joysticks[0].id, "Default", "Default"); ;
        }
        else
        {
            controllerMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default"); ;
        }
        for (int i = 0; i < ActionList.Count; i++)
        {
            Row row = ActionList[i];
            InputAction action = ActionList[i].action;
            // Labels are found by the path keyboard/<action name>/text, so the panel needs a child
            // named after each action or Find returns null.
            keyPanel.transform.Find("keyboard/" + row.action.name + "/text").GetComponent<Text>().text = getActionName(row.action.name);

            if (controllerType == ControllerType.Keyboard)
            {
                // Old key buttons are destroyed before this row's bindings are instantiated again;
                // Destroy takes effect at the end of the frame.
                deleteGrid("keyboard/" + row.action.name + "/grid/");
            }
            else if (supportedStick)
            {
                keyPanel.transform.Find("controller/lt").GetComponent<Text>().text = GM.message[652] + GM.message[648];
                keyPanel.transform.Find("controller/rt").GetComponent<Text>().text = GM.message[653] + GM.message[649];
                keyPanel.transform.Find("controller/lstick1").GetComponent<Text>().text = GM.message[654];
                keyPanel.transform.Find("controller/rstick1").GetComponent<Text>().text = GM.message[645];
            }

            // Walks every binding of this action in the chosen map; ShowInField keeps only those
            // that belong to the row's Positive range.
            foreach (ActionElementMap em in controllerMap.ElementMapsWithAction(action.id))
            {
                
                if (em.ShowInField(row.actionRange))
                {
                    if (controllerType == ControllerType.Joystick)
                    {
                        // Joystick bindings overwrite fixed labels by button name, so if two
                        // actions share a button the later one in ActionList wins.
                        setControllerName(row.action.name, em.elementIdentifierName);
                    }
                    else
                    {
                        // Each keyboard binding gets its own key-button prefab under the action's
                        // grid, so an action bound to two keys shows two buttons.
                        var go = Instantiate((GameObject)Resources.Load("UIparts/keybtn"), new Vector3(0, 0, 0), Quaternion.identity);
                        go.transform.SetParent(keyPanel.transform.Find("keyboard/" + row.action.name + "/grid").transform);
                        go.transform.localScale = new Vector3(1, 1, 1);

                        string s = em.elementIdentifierName;

                        // With this GM flag set, the four arrow key names are swapped for single
                        // characters; all other key names pass through.
                        if (GM.CHINESEREVIEW)
                        {
                            switch (em.elementIdentifierName)
                            {
                                case "Up Arrow":
                                    s = "上";
                                    break;
                                case "Down Arrow":
                                    s = "下";
                                    break;
                                case "Left Arrow":
                                    s = "左";
                                    break;
                                case "Right Arrow":
                                    s = "右";
                                    break;
                                default:
                                    break;
                            }
                        }



                        go.transform.Find("keytx").GetComponent<Text>().text = s;
                    }
                }
            }

        }

        // Frees assets that are no longer referenced and forces a garbage collection after every
        // redraw.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Destroys each child under the given path and each of their direct children; the path must
    /// exist or a NullReferenceException follows.
    /// </summary>
    private void deleteGrid(string path)
    {
        foreach (Transform child in keyPanel.transform.Find(path).gameObject.transform)
        {
            foreach (Transform childchild in child.transform)
            {
                Destroy(childchild.gameObject);
            }
            Destroy(child.gameObject);
        }
    }

    private void CreateUIRow(InputAction action, AxisRange actionRange, string label)
    {
        ActionList.Add(new Row()
        {
            action = action,
            actionRange = actionRange
        });
    }

    /// <summary>
    /// Ignores the event details and rebuilds the whole view for any connect or disconnect.
    /// </summary>
    private void OnControllerChanged(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("<color=#00e6ff>REWIRED </color>" + selectedControllerType);
        setView();
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static Rewired events from calling into this destroyed
        // component.
        ReInput.ControllerConnectedEvent -= OnControllerChanged;
        ReInput.ControllerDisconnectedEvent -= OnControllerChanged;
    }

    /// <summary>
    /// Pairs an action name with the index of its display text in GM.message.
    /// </summary>
    class btnName
    {
        public string name;
        public int mid;

        public btnName(string n, int id)
        {
            name = n;
            mid = id;
        }
    }

    /// <summary>
    /// Matched against action names by exact, case-sensitive equality in getActionName.
    /// </summary>
    List<btnName> btnNames = new List<btnName>()
    { 
        new btnName("ATTACK",639),
        new btnName("DEFENCE",642),
        new btnName("NEXT ITEM",649),
        new btnName("PREV ITEM",648),
        new btnName("USE ITEM",640),
        new btnName("VIEW MODE",646),
        new btnName("BIRDVIEW",647),
        new btnName("ARROW",459),
        new btnName("BOM",461),
        new btnName("BOX",463),
        new btnName("WAND",465),
        new btnName("PAUSE",644),
        new btnName("DASH",641),
        new btnName("3DMODE",643),
        new btnName("UP",662),
        new btnName("DOWN",663),
        new btnName("RIGHT",664),
        new btnName("LEFT",665)
    };

    /// <summary>
    /// ボタンのテキストを変更する
    /// </summary>
    /// <param name="actionName">入力アクションの名前</param>
    /// <param name="buttonName">コントローラーのボタン名</param>
    private void setControllerName(string actionName, string buttonName)
    {
        // PlayStation- and Xbox-style names land in the same slot; for example, "Cross" and "A"
        // both fill controller/a. Any other button name is ignored, and its label keeps whatever
        // setDefaultControllerText left.
        switch (buttonName)
        {
            case "D-Pad Up":
                keyPanel.transform.Find("controller/lpadUP").GetComponent<Text>().text = "↑ " + getActionName(actionName);
                break;
            case "D-Pad Down":
                keyPanel.transform.Find("controller/lpadDOWN").GetComponent<Text>().text = "↓ " + getActionName(actionName);
                break;
            case "D-Pad Right":
                keyPanel.transform.Find("controller/lpadRIGHT").GetComponent<Text>().text = "→ " + getActionName(actionName);
                break;
            case "D-Pad Left":
                keyPanel.transform.Find("controller/lpadLEFT").GetComponent<Text>().text = "← " + getActionName(actionName);
                break;
            case "Cross":
            case "A":
                keyPanel.transform.Find("controller/a").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Circle":
            case "B":
                keyPanel.transform.Find("controller/b").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Triangle":
            case "Y":
                keyPanel.transform.Find("controller/y").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Square":
            case "X":
                keyPanel.transform.Find("controller/x").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Right Stick Button":
                keyPanel.transform.Find("controller/rstick2").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Left Stick Button":
                keyPanel.transform.Find("controller/lstick2").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "L1":
            case "Left Shoulder":
            case "L":
                keyPanel.transform.Find("controller/lb").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "R1":
            case "Right Shoulder":
            case "R":
                keyPanel.transform.Find("controller/rb").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Share":
            case "Back":
            case "Select":
                keyPanel.transform.Find("controller/select").GetComponent<Text>().text = getActionName(actionName);
                break;
            case "Options":
            case "Start":
                keyPanel.transform.Find("controller/pause").GetComponent<Text>().text = getActionName(actionName);
                break;
            default:
                break;
        }
    }

    private void setDefaultControllerText()
    {
        // Resets all eighteen controller labels to empty; setView relies on this before redrawing.
        Transform a = keyPanel.transform.Find("controller").transform;
        a.Find("lt").GetComponent<Text>().text = "";
        a.Find("rt").GetComponent<Text>().text = "";
        a.Find("lstick1").GetComponent<Text>().text = "";
        a.Find("rstick1").GetComponent<Text>().text = "";
        a.Find("lstick2").GetComponent<Text>().text = "";
        a.Find("lb").GetComponent<Text>().text = "";
        a.Find("rb").GetComponent<Text>().text = "";
        a.Find("rstick2").GetComponent<Text>().text = "";
        a.Find("lpadUP").GetComponent<Text>().text = "";
        a.Find("lpadDOWN").GetComponent<Text>().text = "";
        a.Find("lpadRIGHT").GetComponent<Text>().text = "";
        a.Find("lpadLEFT").GetComponent<Text>().text = "";
        a.Find("select").GetComponent<Text>().text = "";
        a.Find("pause").GetComponent<Text>().text = "";
        a.Find("y").GetComponent<Text>().text = "";
        a.Find("b").GetComponent<Text>().text = "";
        a.Find("a").GetComponent<Text>().text = "";
        a.Find("x").GetComponent<Text>().text = "";
    }

    private void setDefaultKeyboadText()
    {
        Transform a = keyPanel.transform.Find("keyboard").transform;

        // Mouse labels are fixed and do not depend on the Rewired maps; the wheel line puts a line
        // break after its first GM.message entry.
        a.Find("mouse/r").GetComponent<Text>().text = GM.message[642];
        a.Find("mouse/l").GetComponent<Text>().text = GM.message[639];
        a.Find("mouse/wheel").GetComponent<Text>().text = GM.message[660] + "\n" + GM.message[651] + GM.message[640];
    }


    private string getActionName(string action)
    {
        // Linear search by action name: "ATTACK" returns GM.message[639], and a name not in
        // btnNames returns an empty string.
        foreach (btnName b in btnNames)
        {
            if(b.name == action)
            {
                return GM.message[b.mid];
            }
        }
        return "";
    }

}
