/*
 * Holds a reference to one InputField.
 */
using UnityEngine;
using UnityEngine.UI;

public class inputFocus : MonoBehaviour {
    public InputField ifield;
}
