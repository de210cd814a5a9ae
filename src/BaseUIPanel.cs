using UnityEngine;

/// <summary>
/// Base of the idle screens' list panels.
/// </summary>
public class BaseUIPanel : MonoBehaviour
{
    /// <summary>
    /// Removes every child of parent at the end of the frame.
    /// </summary>
    public void CleanChildren(Transform parent)
    {
        IxsaBex.Tools.CleanChildren(parent);
    }
}
