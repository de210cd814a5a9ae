/*
 * Shows health as one of five heart sprites: InitMaxHealth must run first to size a quarter and
 * show a full heart, then each SetHealth call picks the sprite for the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartCounter : MonoBehaviour
{
    public Sprite fullHealth;

    public Sprite threeQuarterHealth;

    public Sprite halfHealth;

    public Sprite quarterHealth;

    public Sprite zeroHealth;

    public SpriteRenderer spriteRender;

    private float quarterHP;

    public void InitMaxHealth(float maxHP)
    {
        quarterHP = maxHP / 4;
        spriteRender.sprite = fullHealth;
    }

    public void SetHealth(float now)
    {
        // Counts quarters, rounded up; with maxHP 100 a quarter is 25, so 60 gives 3 and 1 gives
        // 1.
        int num = Mathf.CeilToInt(now * 1f / quarterHP);
        // A value above three quarters but short of the exact maximum still shows three quarters,
        // so 99 of 100 gives 3 and only full health shows the full heart.
        if (num == 4 && now != quarterHP * 4)
        {
            num = 3;
        }
        if (num == 0)
        {
            spriteRender.sprite = zeroHealth;
        }
        else if (num == 1)
        {
            spriteRender.sprite = quarterHealth;
        }
        else if (num == 2)
        {
            spriteRender.sprite = halfHealth;
        }
        else if (num == 4)
        {
            spriteRender.sprite = fullHealth;
        }
        else
        {
            spriteRender.sprite = threeQuarterHealth;
        }
    }
}
