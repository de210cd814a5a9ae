// Stand-in for the Rewired input library (Rewired, Rewired.UI.ControlMapper): no device is read here.
// Buttons are never pressed, axes are 0, no controller is connected and no action is mapped.
using System;
using System.Collections.Generic;

namespace Rewired
{
    /// <summary>
    /// ReInput.players hands out one shared Player whatever id is asked for, unlike Rewired, where
    /// each id names its own player.
    /// </summary>
    public enum ControllerType { Keyboard, Joystick }

    public enum InputActionType { Button }

    public enum AxisRange { Positive }

    public class ControllerStatusChangedEventArgs : EventArgs { }

    public class Controller
    {
        public int id;
        public string name;
        public ControllerType type;
    }

    public class InputAction
    {
        public int id;
        public string name;
        public string descriptiveName;
        public InputActionType type;
        public bool userAssignable;
    }

    public class ActionElementMap
    {
        public string elementIdentifierName;

        public bool ShowInField(AxisRange range)
        {
            return false;
        }
    }

    public class ControllerMap
    {
        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return new ActionElementMap[0];
        }
    }

    public class InputMapper
    {
        public class Options
        {
            public float timeout;
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
        }

        public Options options = new Options();
    }

    public class Player
    {
        public class ControllerHelper
        {
            public class MapHelper
            {
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    return new ControllerMap();
                }

                public void SetMapsEnabled(bool state, string categoryName) { }

                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName) { }
            }

            public MapHelper maps = new MapHelper();

            public IList<Controller> Joysticks = new Controller[0];

            public Controller GetController(ControllerType controllerType, int controllerId)
            {
                return null;
            }
        }

        public ControllerHelper controllers = new ControllerHelper();

        public bool GetButton(string actionName) { return false; }

        public bool GetButtonDown(string actionName) { return false; }

        public bool GetButtonUp(string actionName) { return false; }

        public float GetAxis(string actionName) { return 0f; }

        public bool IsCurrentInputSource(string actionName, ControllerType controllerType) { return false; }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            readonly Player player = new Player();

            public Player GetPlayer(int playerId) { return player; }
        }

        public class ControllerHelper
        {
            public int joystickCount => 0;
        }

        public class MappingHelper
        {
            public IEnumerable<InputAction> Actions => new InputAction[0];
        }

        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        /// <summary>
        /// Nothing in this stub raises these events, so handlers added to them never run; Rewired
        /// raises them when a controller is connected or disconnected.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
    }
}

namespace Rewired.UI.ControlMapper
{
    /// <summary>The key-map screen: with no device and no mapped action there is nothing to show.</summary>
    public class ControlMapper : UnityEngine.MonoBehaviour
    {
        public void Open() { }
    }
}
