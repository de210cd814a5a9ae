/*
 * Displays a level-up panel: opening it reads the team level once and writes it, plus the level
 * before it, into three text fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPanel : MonoBehaviour
{
    public Image imgBackLight;
    public Text nowLevelBig;
    public Text preLevel;
    public Text nowLevel;

    private int showLevel;

    public void Show()
    {
        gameObject.SetActive(true); 
        showLevel = Idledata.Instance.team_lv;
        UpdateContent();
       
    }

    public void Hide()
    {
     
        gameObject.SetActive(false);
    }

    public void UpdateContent()
    {
        nowLevel.text = showLevel.ToString();
        // Derived rather than stored: a level of 5 shows 4 here.
        preLevel.text = (showLevel - 1).ToString();
        nowLevelBig.text = showLevel.ToString();
    }

    public void UpdateBodyAttributeChanges()
    {
    }
}
