using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One owned costume in the market's purchased grid or in the closet; imageBase is orange while it
/// is worn. A click puts it on or takes it off, and the list it sits in is drawn again.
/// </summary>
public class PurchasedAvatar : MonoBehaviour
{
	public Image imageBase;

	public RawImage imgAvatarThumb;

	public Text Name;

	public avatarCard card;

	public AvatarMarket market;

	public AvatarCloset closet;

	public void Init(avatarCard _card, AvatarMarket _market)
	{
		card = _card;
		market = _market;
		Name.text = card.name;
		imgAvatarThumb.texture = card.GetThumb();
	}

	public void ClickDress()
	{
		card.SetEquip(card.IsUnequipped());
		if (market != null)
		{
			market.UpdateThumbnail();
			market.UpdatePurchasedList();
		}
		if (closet != null)
		{
			closet.UpdateCloset();
		}
	}
}
