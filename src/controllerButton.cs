/*
 * Holds references to four neighbouring buttons and invokes a configurable event when pushed,
 * unless deactivated.
 */
using UnityEngine;

public class controllerButton : MonoBehaviour
{
    public controllerButton up;
    public controllerButton down;
    public controllerButton left;
    public controllerButton right;
    public bool active = true;
    public UnityEngine.Events.UnityEvent myUnityEvent;

    private void Awake()
    {
        // Guarantees an event instance so onPushButton can invoke it even when none was assigned.
        if (myUnityEvent == null)
            myUnityEvent = new UnityEngine.Events.UnityEvent();
    }

    public void onPushButton()
    {
        if (!active)
            return;
        myUnityEvent.Invoke();
    }
}
