/*
 * Top-up shop screen. ShowStart moves to scene 27 and fills the price and token labels from
 * purchase_id2money. It then asks the payment helper for bonus info and installs a pay callback.
 * On success that callback credits gold, logs the payment, unlocks the first top-up body reward if
 * it is not owned and refreshes the diamond balance. UpdateMpInfo, hooked up by Init, shows each
 * tier's bonus, and Escape or HideStart returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GCloud.MSDK;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class TopUpList : MonoBehaviour
{
	public static int sceneID = 27;

	public Text[] txtPrices;

	public Text[] txtRewards;

	public Text[] purchaseNumbers;

	public GameObject[] mpTips;

	public GameObject panelMpInfo;

	public GameObject nodeMpInfoList;

	public MidasMpInfoItem pfbMpInfoItem;

	public playListPanel _playListPanel;

	public GameObject firstTopupPanel;

	public Text labelFirstTopupState;

	public Image imageFirstTopupPresent;

	/// <summary>
	/// Tier amounts indexed by purchase index; the token counts are 100 times these.
	/// </summary>
	public static int[] purchase_id2money = new int[6] { 6, 30, 68, 128, 328, 648 };

	private DiamondViewer viewerDiamond;

	private int _purchaseMoney = -1;

	private string[] prices;

	public void Init()
	{
		MidasHelper.OnGetMP = UpdateMpInfo;
	}

	public void ShowStart(DiamondViewer viewer)
	{
		main.Instance.IC.moveScene(27);
		viewerDiamond = viewer;
		base.gameObject.SetActive(value: true);
		prices = new string[purchase_id2money.Length];
		for (int i = 0; i < prices.Length; i++)
		{
			// prices start as the tier amount times 100, e.g. 6 becomes "600".
			prices[i] = (purchase_id2money[i] * 100).ToString();
			purchaseNumbers[i].text = $"{purchase_id2money[i]}00代币";
		}
		MidasHelper.GetInfo();
		System.Collections.Generic.Dictionary<int, ConfigCsvData> csvFileDatas = CsvDataCached.GetCsvFileDatas<ConfigCsvData>();
		// The present id from config row 1 is shifted by Idledata.BodyIDFix for checkBody and
		// GetBodyImage but passed unshifted to Unlock.
		int firstTopupPresent = int.Parse(csvFileDatas[1].Argument);
		for (int j = 0; j < 6; j++)
		{
			mpTips[j].SetActive(value: false);
		}
		// The first top-up panel shows only while the present body is not owned.
		firstTopupPanel.SetActive(!GM.MyData.checkBody(firstTopupPresent - Idledata.BodyIDFix));
		MidasHandler.PayCallback = delegate(bool result, string data)
		{
			if (result)
			{
				// A successful payment credits a fixed 10000 gold, and logs the tier amount that
				// ClickCard stored.
				base.transform.parent.Find("topPanel/gold").GetComponent<goldviewer>().addMyGold(10000);
				SingletonBehaviour<MarketRequest>.Instance.SavePayResultLog(_purchaseMoney);
				imageFirstTopupPresent.sprite = TraditionalEquip.GetBodyImage(firstTopupPresent - Idledata.BodyIDFix);
				if (!GM.MyData.checkBody(firstTopupPresent - Idledata.BodyIDFix))
				{
					TraditionalEquip.Unlock(firstTopupPresent);
					main.Dialog(delegate(bool goequip)
					{
						if (goequip)
						{
							HideStart();
							_playListPanel.clickEquip();
						}
					}, "领取成功", "前往装备", "好");
				}
				viewerDiamond.GetBalance();
			}
			// The response data is shown whether or not the payment succeeded.
			main.View(data);
		};
	}

	private void Update()
	{
		// Escape closes the shop only when its scene is current and no window, dialogue or black
		// screen is up.
		if (sceneID == main.Instance.IC.scene && !GM.winbaseON && !main.Instance.GC.dialogueON && !GM.blackScreenON && Input.GetKeyUp(KeyCode.Escape))
		{
			HideStart();
		}
	}

	public void ClickGetMpInfo()
	{
		MidasHelper.GetInfo();
	}

	private void UpdateMpInfo()
	{
		// While the shop is hidden, bonus info goes to the main page billboard instead.
		if (!base.gameObject.activeSelf)
		{
			ShowMainPageBillboard();
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			int num = int.Parse(prices[i]);
			MidasMpInfoUnit midasMpInfoUnit = null;
			// Scans the bonus list from the end and takes the first entry whose threshold num is
			// at most this tier's price. With a list sorted by ascending num, that is the highest
			// bonus reached. Example: thresholds 600 and 3000 with a price of 6800 pick 3000.
			for (int num2 = MidasHelper.listUTPMp.Count - 1; num2 >= 0; num2--)
			{
				int num3 = int.Parse(MidasHelper.listUTPMp[num2].num);
				if (num >= num3)
				{
					midasMpInfoUnit = MidasHelper.listUTPMp[num2];
					break;
				}
			}
			mpTips[i].SetActive(midasMpInfoUnit != null);
			if (midasMpInfoUnit != null)
			{
				txtRewards[i].text = "赠送" + midasMpInfoUnit.send_num;
			}
			purchaseNumbers[i].text = prices[i] + "代币";
		}
	}

	private void ShowMainPageBillboard()
	{
		main.Instance.topPanel.CheckMpInfo();
	}

	public void ClickHideMpInfo()
	{
		LeanTween.scale(panelMpInfo, new Vector3(0.3f, 0.3f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(useUnScaledTime: true)
			.setOnComplete((Action)delegate
			{
				panelMpInfo.SetActive(value: false);
			});
	}

	public void HideStart()
	{
		// If the login token has expired, the login-failed handler is invoked with a disconnect
		// message before the shop closes.
		if (IxsaBex.Tools.IsTimeExpired(GCloud.MSDK.MSDKLogin.GetLoginRet().TokenExpire))
		{
			MSDKHelper.MSDKHandler.LoginFailed?.Invoke(arg1: false, "服务器连接断开，请重新登陆！");
		}
		main.Instance.IC.moveLastScene();
		base.gameObject.SetActive(value: false);
	}

	public void ClickCard(int purchase_index)
	{
		// Remembered so the pay callback can log which tier was bought.
		_purchaseMoney = purchase_id2money[purchase_index];
		MidasHelper.Pay(purchase_index);
	}

	public void SetLocalPrice(string[] prices)
	{
		this.prices = prices;
		// The replacement prices are also what UpdateMpInfo parses as integers on its next run.
		Debug.Log("获取LocalPrice成功" + string.Join("-", prices));
		UpdatePrice();
	}

	private void UpdatePrice()
	{
		for (int i = 0; i < 6; i++)
		{
			txtPrices[i].text = prices[i] + "元";
			// Local prices are shown as currency, and the token count is the price with two zeros
			// appended, e.g. "6" gives "600".
			purchaseNumbers[i].text = prices[i] + "00代币";
		}
	}
}
