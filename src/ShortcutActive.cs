/*
 * Toggles the first child on or off when Key is pressed while every required modifier is held.
 * Only the left Ctrl, Shift and Alt keys count. Modifiers that are not required are not checked,
 * so holding extra ones does not block the toggle. The object needs at least one child.
 */
using UnityEngine;

public class ShortcutActive : MonoBehaviour
{
    [Header("仅作用于第一个子物件")]
    [SerializeField]private bool Ctrl;
    [SerializeField] private bool Shift;
    [SerializeField] private bool Alt;
    [SerializeField]private KeyCode Key;
    private void Update()
    {
        if(Ctrl && !Input.GetKey(KeyCode.LeftControl))
            return;
        if (Shift && !Input.GetKey(KeyCode.LeftShift))
            return;
        if (Alt && !Input.GetKey(KeyCode.LeftAlt))
            return;

        if(Input.GetKeyDown(Key))
            transform.GetChild(0).gameObject.SetActive(!transform.GetChild(0).gameObject.activeSelf);
    }
}
