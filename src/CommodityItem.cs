/*
 * Shows one shop product, either in the product list or in the cart: Init binds the product and
 * the owning AvatarMarket, then waits for the product's local data before filling thumbnail,
 * add/remove buttons and attribute lines. Button handlers forward to the market for cart changes,
 * equipping, selection and reporting. The attribute methods fill the txtAttributes text slots in
 * order and hide the unused ones.
 */
using System;
using System.Collections.Generic;
using IxsaBex;
using UnityEngine;
using UnityEngine.UI;

public class CommodityItem : MonoBehaviour
{
	public RawImage imgAvatarThumb;

	public Text LabelPup;

	public Text Name;

	public Text Popurarity;

	public Text Price;

	public Text[] txtAttributes;

	public Button btnAdd;

	public Button btnRemove;

	public Button btnJudge;

	public GameObject imgBorder;

	public GameObject iconIncart;

	public AvatarMarket market;

	public MarketProduct product;

	private bool is_in_cart;

	public void Init(MarketProduct _product, bool _is_in_cart, AvatarMarket _market)
	{
		product = _product;
		market = _market;
		is_in_cart = _is_in_cart;
		// The callback may run after Init returns; the selection reset below runs at once either
		// way.
		product.GenerateLocalData(delegate(bool success)
		{
			if (success)
			{
				imgAvatarThumb.texture = product.img;
				btnAdd.gameObject.SetActive(!is_in_cart);
				btnRemove.gameObject.SetActive(is_in_cart);
				SetAttribute(product.Attribute);
			}
			else
			{
				Debug.LogError(product.Productid + "下载失败");
				Name.text = "bad data";
			}
		});
		SetSelectState(isSelected: false);
	}

	/// <summary>
	/// Sets the in-cart icon even if the product was already in the cart.
	/// </summary>
	public void ClickAddShoppingCart()
	{
		Debug.Log("Click Commodity Avatar, intend to buy");
		market.AddShoppingCard(product);
		SetIncartActive(state: true);
	}

	public void ClickRemove()
	{
		Debug.Log("Click Commodity Avatar, because of poor");
		market.RemoveShoppingCart(product);
	}

	public void ClickTryOn()
	{
		Debug.Log("Click Commodity Avatar, Try on");
	}

	/// <summary>
	/// Toggles equip: an unequipped card is equipped and an equipped one unequipped, then the
	/// preview and selection are refreshed.
	/// </summary>
	public void ClickDress()
	{
		if (!product.isBadData)
		{
			product.card.SetEquip(product.card.IsUnequipped());
			market.UpdateThumbnail();
			market.UpdateSelectState(this);
		}
	}

	public void ClickReport()
	{
		market.GC.reportView.Show(product.Productid, true);
	}

	public void SetIncartActive(bool state)
	{
		iconIncart.SetActive(state);
	}

	/// <summary>
	/// Each nonzero stat takes the next free slot until slots run out. Only the first shown stat of
	/// a weapon uses the percent form: with ATK 0, DE 5 and is_weapon, slot 0 reads as "+5%".
	/// </summary>
	public void SetAttribute(AvatarAttribute attri, bool is_weapon)
	{
		int count = 0;
		Action<int, string> action = delegate(int val, string name)
		{
			if (val != 0 && count < txtAttributes.Length)
			{
				if (is_weapon && count == 0)
				{
					txtAttributes[count].text = name + ":+" + val + "%";
				}
				else
				{
					txtAttributes[count].text = name + ": " + val;
				}
				txtAttributes[count].gameObject.SetActive(value: true);
				count++;
			}
		};
		Text[] array = txtAttributes;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].gameObject.SetActive(value: false);
		}
		action(attri.ATK, "攻击");
		action(attri.DE, "防御");
		action(attri.HP, "血量");
		action(attri.Crit, "暴击");
		action(attri.Block, "格挡");
		action(attri.Dodge, "闪避");
		action(attri.Toughness, "韧性");
		action(attri.Hit, "命中");
	}

	public void SetSelectState(bool isSelected)
	{
		btnJudge.gameObject.SetActive(isSelected);
		imgBorder.SetActive(isSelected);
	}

	/// <summary>
	/// Writes up to two extra attributes into slots 3 and 4, skipping None ones; txtAttributes
	/// needs at least five entries.
	/// </summary>
	private void ShowExtraInfo(IdleEquipData equip)
	{
		for (int i = 0; i < 2; i++)
		{
			if (equip.extra_attribute[i].type != EIdleEquipAttType.None)
			{
				txtAttributes[3 + i].text = equip.GetExtraAttributeString(i);
				txtAttributes[3 + i].gameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Hides all slots first, so a null attri leaves them all hidden. Part 2 reads the body
	/// template by TemplateID and shows three base stats; part 0 reads the equip template by Rarity
	/// and shows attack percent; any other part reads it by TemplateID and shows defense percent. A
	/// key missing from the dictionary throws.
	/// </summary>
	public void SetAttribute(DiyEquipCommunication attri)
	{
		Dictionary<int, DiyBodyTemplateData> csvFileDatas = CsvDataCached.GetCsvFileDatas<DiyBodyTemplateData>();
		Dictionary<int, DiyEquipTemplateData> csvFileDatas2 = CsvDataCached.GetCsvFileDatas<DiyEquipTemplateData>();
		Text[] array = txtAttributes;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].gameObject.SetActive(value: false);
		}
		if (attri == null)
		{
			return;
		}
		if (attri.Part == 2)
		{
			DiyBodyTemplateData diyBodyTemplateData = csvFileDatas[attri.TemplateID];
			txtAttributes[0].text = "攻:" + diyBodyTemplateData.ATK_0;
			txtAttributes[0].gameObject.SetActive(value: true);
			txtAttributes[1].text = "防:" + diyBodyTemplateData.DEF_0;
			txtAttributes[1].gameObject.SetActive(value: true);
			txtAttributes[2].text = "血:" + diyBodyTemplateData.HP_0;
			txtAttributes[2].gameObject.SetActive(value: true);
			IdleEquipData idleEquipData = new IdleEquipData
			{
				parts_type = 2
			};
			Idledata.CollectAtt(idleEquipData, attri);
			ShowExtraInfo(idleEquipData);
		}
		else if (attri.Part == 0)
		{
			DiyEquipTemplateData diyEquipTemplateData = csvFileDatas2[attri.Rarity];
			txtAttributes[0].text = "攻: +" + diyEquipTemplateData.ATK + " %";
			txtAttributes[0].gameObject.SetActive(value: true);
			IdleEquipData idleEquipData2 = new IdleEquipData
			{
				parts_type = 0
			};
			Idledata.CollectAtt(idleEquipData2, attri);
			ShowExtraInfo(idleEquipData2);
		}
		else
		{
			DiyEquipTemplateData diyEquipTemplateData2 = csvFileDatas2[attri.TemplateID];
			txtAttributes[0].text = "防: +" + diyEquipTemplateData2.DEF + " %";
			txtAttributes[0].gameObject.SetActive(value: true);
			IdleEquipData idleEquipData3 = new IdleEquipData
			{
				parts_type = 1
			};
			Idledata.CollectAtt(idleEquipData3, attri);
			ShowExtraInfo(idleEquipData3);
		}
	}
}
