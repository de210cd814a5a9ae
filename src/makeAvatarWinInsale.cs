/*
 * Shows a card that is on sale in name, comment, price and thumbnail fields. The input scene moves
 * to -1 on open and close, and to 15 once shown.
 */
using UnityEngine.UI;
using UnityEngine;

public class makeAvatarWinInsale : _WINbase
{

	public void showStart(avatarCard card)
	{
		this.card = card;

		mainController.IC.moveScene(-1);

		TxtName.text = card.name;
		TxtIntro.text = card.comment;
		TxtPrice.text = card.price.ToString();
		ImgThumb.texture = card.GetThumb();

		show();
	}

	public override void showDone()
	{
		mainController.IC.moveScene(15);
	}

	public void hideStart()
	{
		hide();
		mainController.IC.moveScene(-1);
	}

	public override void hideDone()
	{
	}
	
//Pull Back
	public void ClickPullback()
	{
		// Only clears card.active; nothing is saved or redrawn here.
		card.active = false;
	}

	public InputField TxtName;
	public InputField TxtIntro;
	public InputField TxtPrice;
	public RawImage   ImgThumb;
	avatarCard card;
}
