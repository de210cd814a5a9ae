using UnityEngine;

/// <summary>
/// Team lineup window opened from the idle battle and arena screens.
/// </summary>
public class TeamWindow : MonoBehaviour
{
    public void ShowStart()
    {
        gameObject.SetActive(true);
    }
}
