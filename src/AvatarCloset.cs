using IxsaBex;
using UnityEngine;

/// <summary>
/// The equip panel's shelf of bought costumes, built from the saved purchased ids.
/// </summary>
public class AvatarCloset : MonoBehaviour
{
	public PurchasedAvatar purchasedAvatar;

	public Transform nodeCloset;

	/// <summary>
	/// Filled each time the equip panel opens, before any item there is clicked.
	/// </summary>
	void OnEnable()
	{
		UpdateCloset();
	}

	/// <summary>
	/// Built anew each time, so equipping a classic item greys the costume it replaced.
	/// </summary>
	public void UpdateCloset()
	{
		Tools.CleanChildren(nodeCloset);
		foreach (string pid in GM.MyData.avatarData.purchasedAvatar)
		{
			if (string.IsNullOrEmpty(pid))
			{
				continue;
			}
			avatarCard card = makeAvatarListPanel.loadLocalFile(pid);
			if (card == null)
			{
				continue;
			}
			PurchasedAvatar item = Object.Instantiate(purchasedAvatar, nodeCloset);
			item.imageBase.color = (card.IsUnequipped() ? GM.COL_GRAY : GM.COL_ORANGE);
			item.closet = this;
			item.Init(card, null);
		}
	}

	/// <summary>
	/// Makes the saved purchased ids match the server's list of the player's products: an id the
	/// server no longer lists is blanked, a new one takes the first free slot.
	/// </summary>
	public static void SyncPurchasedItem(MarketProduct[] products)
	{
		string[] purchased = GM.MyData.avatarData.purchasedAvatar;
		for (int i = 0; i < purchased.Length; i++)
		{
			string pid = purchased[i];
			if (!string.IsNullOrEmpty(pid) && System.Array.Find(products, (MarketProduct p) => p.Productid == pid) == null)
			{
				purchased[i] = "";
			}
		}
		foreach (MarketProduct product in products)
		{
			if (System.Array.IndexOf(purchased, product.Productid) < 0)
			{
				GM.MyData.avatarData.AddPurchasedItem(product.Productid);
			}
		}
	}
}
