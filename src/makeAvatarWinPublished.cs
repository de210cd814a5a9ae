using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window for a costume in a published slot: its price, putting it on sale in the market and taking
/// it back. A costume on sale is active and stored under its product id, like a bought one.
/// </summary>
public class makeAvatarWinPublished : _WINbase
{
	public void showStart(avatarCard card)
	{
		this.card = card;
		mainController.IC.moveScene(-1);
		setCardInfo();
		show();
	}

	public override void showDone()
	{
		mainController.IC.moveScene(17);
	}

	public void hideStart()
	{
		makeListPanelRef.UpdatePublishedCard(card);
		hide();
		mainController.IC.moveScene(-1);
	}

	public override void hideDone()
	{
	}

	/// <summary>
	/// Exactly one of the two groups shows: selling controls for a costume not on sale, taking back
	/// for one on sale.
	/// </summary>
	public void setCardInfo()
	{
		TxtName.text = card.name;
		TxtIntro.text = card.comment;
		TxtPrice.text = card.price.ToString();
		ImgThumb.texture = card.GetThumb();
		nodeActive.SetActive(card.active);
		nodeNonactive.SetActive(!card.active);
	}

	/// <summary>
	/// Price cycles 0 → 10 → 20 → 50 → 100 → 0; a card never priced (-1) goes to 10.
	/// </summary>
	public void clickPrice()
	{
		switch (card.price)
		{
			case 10: card.price = 20; break;
			case 20: card.price = 50; break;
			case 50: card.price = 100; break;
			case 100: card.price = 0; break;
			default: card.price = 10; break;
		}
		card.save(true);
		setCardInfo();
	}

	/// <summary>
	/// Uploads avatar.bin as it is stored and the thumbnail. On success the card becomes active
	/// under the returned product id: its folder is copied to that name and the slot points there.
	/// </summary>
	public void clickPost()
	{
		string path = GM.getPath() + card.getName() + "/";
		if (!File.Exists(path + "thumb.png"))
		{
			mainController.mainMessage.view("公开需要展示图。请在编辑模式使用相机工具进行拍摄。", noop: true);
			return;
		}
		byte[] avatar = File.ReadAllBytes(path + "avatar.bin");
		byte[] image = File.ReadAllBytes(path + "thumb.png");
		int price = card.price < 0 ? 0 : card.price;
		SingletonBehaviour<MarketRequest>.Instance.UploadFile(avatar, image, card.name, card.avatarType, price, card.comment, delegate(bool success, string productid)
		{
			Directory.CreateDirectory(GM.getPath() + productid);
			foreach (string file in Directory.GetFiles(path))
			{
				File.Copy(file, GM.getPath() + productid + "/" + Path.GetFileName(file), true);
			}
			card.productID = productid;
			card.active = true;
			card.price = price;
			card.datePublished = timeUtil.getUnixTime(System.DateTime.Now);
			card.SetOverrideName(productid);
			card.save(true);
			GM.MyData.avatarData.publishedAvatar[makeListPanelRef.nowBoxNumber] = productid;
			mainController.saveMydata();
			setCardInfo();
			makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
		});
	}

	/// <summary>
	/// Taken back, the card is cleared and stored under its own name again, where its files still
	/// are.
	/// </summary>
	public void clickTerminatePublish()
	{
		SingletonBehaviour<MarketRequest>.Instance.RecallProduct(card.productID, delegate(bool success)
		{
			if (success)
			{
				card.SetOverrideName("");
				makeListPanelRef.clearCard(card);
				GM.MyData.avatarData.publishedAvatar[makeListPanelRef.nowBoxNumber] = card.getName();
				mainController.saveMydata();
				setCardInfo();
				makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
			}
		});
	}

	public makeAvatarListPanel makeListPanelRef;
	public InputField TxtName;
	public InputField TxtIntro;
	public Text TxtPrice;
	public RawImage ImgThumb;
	public GameObject nodeActive;
	public GameObject nodeNonactive;
	avatarCard card;
}
