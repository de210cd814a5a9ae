using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class gamePadChecker : MonoBehaviour
{
    [SerializeField]
    private GameObject[] onlyTouchObj;

    public bool connected
    { get; private set; }



    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(CheckForControllers());
    }

    /// <summary>
    /// Polls once a second for the life of the component; state changes only on a transition, so
    /// logs fire once per connect or disconnect.
    /// </summary>
    IEnumerator CheckForControllers()
    {
        while (true)
        {
            string[] names = Input.GetJoystickNames();

            // Some platforms report an empty name for a removed pad, so only non-empty names count
            // as connected.
            bool anyPad = false;
            foreach (string n in names)
            {
                if (!string.IsNullOrEmpty(n)) { anyPad = true; break; }
            }
            if (!connected && anyPad)
            {
                Debug.Log("Connected");
                connected = true;
                // -1 is SleepTimeout.NeverSleep, keeping the screen awake while a pad is used.
                Screen.sleepTimeout = -1;
            }
            else if (connected && !anyPad)
            {
                Debug.Log("Disconnected");
                connected = false;
                // -2 is SleepTimeout.SystemSetting, handing sleep back to the device.
                Screen.sleepTimeout = -2;
            }
            yield return new WaitForSeconds(1);
        }
    }
}
