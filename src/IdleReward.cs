/*
 * Fills one reward row: loot shows the equip image and name from TraditionalEquip, and money shows
 * spriteMoney and the amount. It reports through isDisablePanel whether the row counts as nothing
 * to show, which is true only for money of zero or less.
 */
using UnityEngine;
using UnityEngine.UI;

public class IdleReward : MonoBehaviour
{
    public Sprite spriteMoney;
    public Image image;
    public Text text;
    public IdleRewardData data;
    public void UpdateContent(out bool isDisablePanel)
    {
        isDisablePanel = false;
        if (data.type == EIdleRewardType.Loot)
        {
            image.sprite = TraditionalEquip.GetImage(data.type, data.value);
            text.text = TraditionalEquip.GetName(data.value);
        }
        else if (data.type == EIdleRewardType.Money)
        {
            isDisablePanel = data.value <= 0;
            image.sprite = spriteMoney;
            text.text = data.value + "代币";
        }
    }
}
