/*
 * Shows one message in a UI Text. Awake records the latest instance, and the static Log replaces
 * that Text's content, doing nothing when no instance or Text exists.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugTest : MonoBehaviour
{
    static DebugTest _instance;
    [SerializeField]
    Text logText;
    Text LogText
    {
        get
        {
            if (logText == null)
            {
                logText = GetComponent<Text>();
            }
            return logText;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public static void Log(string log)
    {
        if (_instance && _instance.LogText)
        {
            _instance.LogText.text = log;
        }
    }
}
