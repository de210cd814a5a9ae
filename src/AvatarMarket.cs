/*
 * Drives an avatar shop screen with three areas: a paged product list, a shopping cart and a grid
 * of purchased avatars, each rebuilt from scratch by its Update* method whenever its data changes.
 * Products come from MarketRequest: GetProducts loads page 1, and scrolling to the bottom calls
 * GetExtraProducts, which appends the next page through GetProductList or a filtered search.
 * Purchase sends the cart's product ids, then records the ids as purchased and rebuilds all three
 * areas. Static IsShowing and FLAG_OPEN_CREATE_AVATAR are set here for other screens to read.
 */
using System.Collections.Generic;
using System.Linq;
using IxsaBex;
using UnityEngine;
using UnityEngine.UI;

public class AvatarMarket : MonoBehaviour
{
	public static bool FLAG_OPEN_CREATE_AVATAR;
	public static bool IsShowing;

	public CommodityItem commodityItem;

	public PurchasedAvatar purchasedAvatar;

	public PurchasedAvatar unpruchasedAvatarGrid;

	public int CommodityItemPerPage = 10;

	public Sprite imgDateFirst;

	public Sprite imgHotFirst;

	public Text txtTips;

	public GameObject btnGoDIY;

	public messageView message;

	public RawImage imgAvatarThumb;

	public Text txtSortMode;

	public Image imgSortMode;

	public Text txtTotalPrices;

	public Text txtNowPage;

	public GameObject nodeCartCount;

	public Text txtCartCount;

	public Button btnNext;

	public Button btnPrev;

	public VerticalLayoutGroup nodeProductList;

	public VerticalLayoutGroup nodeShoppingCart;

	public GridLayoutGroup nodePurchasedList;

	public Image btnWeaponFilter;

	public Image btnShieldFilter;

	public Image btnBodyFilter;

	public CanvasGroup cvsWeapon;

	public CanvasGroup cvsShield;

	public CanvasGroup cvsBody;

	public Image btnPurchasedWeaponFilter;

	public Image btnPurchasedShieldFilter;

	public Image btnPurchasedBodyFilter;

	public CanvasGroup cvsPruchasedWeapon;

	public CanvasGroup cvsPruchasedShield;

	public CanvasGroup cvsPruchasedBody;

	public RectTransform mobilePurchased;

	public RectTransform mobileProductList;

	public RectTransform mobileShoppingCart;

	public Image btnShop2Cart;

	public Scrollbar scrollbar;

	public Color colorUnable;

	public makeAvatarListPanel PanelCardList;

	public gameController GC;

	public playerController playerCtrl;

	public playListPanel playListPanel;

	public GameObject cameraPreview;

	public Sprite cartIcon;

	public Sprite shopIcon;

	/// <summary>
	/// Every product received so far in the current browse or search mode; pages are appended to it
	/// while isAppendProductList is set.
	/// </summary>
	private MarketProduct[] listProduct = new MarketProduct[0];

	private List<avatarCard> listPurchased = new List<avatarCard>();

	private List<MarketProduct> listShoppingCart = new List<MarketProduct>();

	/// <summary>
	/// Set only by GetExtraProducts and cleared at the end of UpdateProductList, so it covers one
	/// page load.
	/// </summary>
	private bool isAppendProductList = false;

	/// <summary>
	/// Copy of listProduct that UpdateProductList draws from.
	/// </summary>
	private MarketProduct[] listProductShowing;

	private E_MarketSort sort_type = E_MarketSort.DataDescending;

	private string lastSearchWord = "";

	private int maxPage = 1;

	private int nowPage;

	private bool isNowShop = true;

	private AvatarMarketFilter productFilter = new AvatarMarketFilter();

	private AvatarMarketFilter purchasedFilter = new AvatarMarketFilter();

	private EAvatarShopProductList lastSearchMode = EAvatarShopProductList.Default;

	/// <summary>
	/// Blocks OnScroll from loading another page while a load or reset is in progress;
	/// UpdateProductList clears it once the list is redrawn.
	/// </summary>
	private bool lockScrollUpdate = false;

	/// <summary>
	/// Cells per row in the purchased grid, used by FillupPurchasedList to pad rows.
	/// </summary>
	private int purchasedLineItem = 4;

	private void Update()
	{
	}

	private void InitProductList()
	{
		listShoppingCart.Clear();
	}

	/// <summary>
	/// Rebuilds listPurchased from the saved purchased ids, one card per productID. An id whose
	/// local file cannot be loaded is blanked to "" in the saved data so it is skipped from then
	/// on; repeated productIDs keep only the first card.
	/// </summary>
	public void InitPurchasedList()
	{
		listPurchased.Clear();
		bool flag = false;
		for (int i = 0; i < GM.MyData.avatarData.purchasedAvatar.Length; i++)
		{
			string text = GM.MyData.avatarData.purchasedAvatar[i];
			flag = false;
			if (!string.IsNullOrEmpty(text))
			{
				avatarCard avatarCard = makeAvatarListPanel.loadLocalFile(text);
				if (avatarCard == null)
				{
					Debug.Log("清理无效记录3");
					GM.MyData.avatarData.purchasedAvatar[i] = "";
					continue;
				}
				foreach (avatarCard item in listPurchased)
				{
					if (item.productID == avatarCard.productID)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					listPurchased.Add(avatarCard);
				}
			}
		}
	}

	/// <summary>
	/// Order matters: the panel is activated and the search word cleared before Init resets pages,
	/// cart, filters and sort, and only then is page 1 requested.
	/// </summary>
	public void showStart()
	{
		IsShowing = true;
		base.gameObject.SetActive(value: true);
		Avatardata.Instance.ResetPreviewState();
		lastSearchWord = "";
		Init();
		GetProducts();
		UpdateThumbnail();
		TextHelper.ViewAvatarAttributeTutorial();
	}

	public void HideStart()
	{
		IsShowing = false;
		base.gameObject.SetActive(value: false);
		main.Instance.inputView.ClickHide();
		// Removes the preview character built by UpdateThumbnail.
		if ((bool)cameraPreview.transform.Find("hero/player"))
		{
			Object.DestroyImmediate(cameraPreview.transform.Find("hero/player").gameObject);
		}
	}

	/// <summary>
	/// nowPage is reset before the cart and purchased views are rebuilt; listShoppingCart is
	/// replaced with a new list at the end, after its view has already been drawn empty.
	/// </summary>
	private void Init()
	{
		nowPage = 1;
		UpdatePageSetting();
		InitProductList();
		UpdateShoppingCart();
		InitPurchasedList();
		UpdatePurchasedList();
		productFilter.Init();
		UpdateProductFilterButton();
		purchasedFilter.Init();
		UpdatePurchasedFilterButton();
		sort_type = E_MarketSort.DataDescending;
		listShoppingCart = new List<MarketProduct>();
	}

	public void UpdateThumbnail()
	{
		playerCtrl.setChara();
		// Renders the current character with its equipment into cameraPreview.
		playerCtrl.player.GetComponent<bodyData>().makeImage(cameraPreview, GC, equip: true);
	}

	public void ClickTestGetGold()
	{
		GM.MyData.getGold(99999999);
	}

	public void ClickSwitchMobileView(int index)
	{
		mobilePurchased.gameObject.SetActive(index == 0);
		mobileProductList.gameObject.SetActive(index == 1);
		mobileShoppingCart.gameObject.SetActive(index == 2);
	}

	public void ClickGoDIY()
	{
		FLAG_OPEN_CREATE_AVATAR = true;
		PanelCardList.clickTab(0);
	}

	public void ClickNext()
	{
		nowPage++;
		UpdatePageButton();
		UpdateProductList();
	}

	public void ClickPrev()
	{
		nowPage--;
		UpdatePageButton();
		UpdateProductList();
	}

	/// <summary>
	/// Prev shows only above page 1 and Next only below maxPage.
	/// </summary>
	private void UpdatePageButton()
	{
		txtNowPage.text = nowPage.ToString();
		btnPrev.gameObject.SetActive(nowPage > 1);
		btnNext.gameObject.SetActive(nowPage < maxPage);
	}

	/// <summary>
	/// Besides emptying the cart, clears the dialog icon cache that Purchase fills for each cart
	/// item.
	/// </summary>
	public void ClearShoppingCard()
	{
		listShoppingCart.Clear();
		Tools.CleanChildren(nodeShoppingCart.transform);
		UpdateShoppingCart();
		UpdateProductIncartState();
		dialog.cacheIcon.Clear();
	}

	/// <summary>
	/// Ids are collected and icons cached before the empty check, so an empty cart only shows a
	/// message and sends no request.
	/// </summary>
	public void Purchase()
	{
		Debug.LogWarning("本地检测是否超过存储上限");
		List<string> arrpid = new List<string>();
		foreach (MarketProduct item in listShoppingCart)
		{
			arrpid.Add(item.Productid);
			main.DialogCache(item.ProductName, item.img);
		}
		if (listShoppingCart.Count == 0)
		{
			main.View("购买车里没东西哦");
			return;
		}
		SingletonBehaviour<MarketRequest>.Instance.BuyProduct(arrpid.ToArray(), delegate(string data)
		{
			bool flag = false;
			LitJson.JsonData jsonData = null;
			// A response that fails to parse is dropped without any message; a parsed State other
			// than 200 falls through to the failure message with the server's Msg.
			try
			{
				jsonData = LitJson.JsonMapper.ToObject(data);
				if ((int)jsonData["State"] == 200)
				{
					flag = true;
				}
				else
				{
					Debug.LogError("Buy product state Error:" + jsonData["State"]);
				}
				Debug.Log("购买结果:" + data);
			}
			catch
			{
				return;
			}
			if (flag)
			{
				// Success dialog: on either button every bought id is recorded as purchased and
				// taken out of the cart; the true result jumps to the equip panel, the other
				// button runs act at once.
				main.Dialog(delegate(bool res)
				{
					foreach (string item3 in arrpid)
					{
						GM.MyData.avatarData.AddPurchasedItem(item3);
						RemoveShoppingCart(item3);
					}
					System.Action act = delegate
					{
						base.gameObject.SetActive(value: true);
						PanelCardList.viewerDiamond.GetBalance();
						InitPurchasedList();
						UpdatePurchasedList();
						UpdateProductList();
						ClickCloseCart();
					};
					if (res)
					{
						// act is handed to the equip panel instead of running now, and the shop
						// hides itself.
						playListPanel.clickEquip(act);
						// Scrolls the equip viewport from 0 to its height, capped at 2055, over 2
						// seconds; a 3000-unit viewport ends at y = 2055.
						float num = playListPanel.equipPanel.scrollViewport.rect.height;
						if (num > 2055f)
						{
							num = 2055f;
						}
						LeanTween.value(0f, 1f, 2f).setOnUpdate(delegate(float f)
						{
							float y = num * f;
							playListPanel.equipPanel.scrollViewport.anchoredPosition = new Vector2(0f, y);
						}).setEase(LeanTweenType.easeInOutSine);
						base.gameObject.SetActive(value: false);
					}
					else
					{
						act();
					}
				}, "购买成功", "前往装备", "好");
			}
			else
			{
				main.View("购买失败:\r\n" + ExtenJsonData.Get(jsonData, "Msg", true));
			}
		});
	}

	/// <summary>
	/// Switches to search mode and page 1 before asking for a keyword; the keyword is kept so later
	/// page loads repeat the same search.
	/// </summary>
	public void ClickSearch()
	{
		lastSearchMode = EAvatarShopProductList.Search;
		UpdatePageSetting();
		main.Instance.inputView.Show("输入关键词", delegate(string keyword)
		{
			lockScrollUpdate = true;
			// Scrollbar value 1 is the top; the lock stops this jump from triggering a page load.
			scrollbar.value = 1f;
			FilterProduct(keyword);
			lastSearchWord = keyword;
		});
	}

	/// <summary>
	/// Changes one type filter and re-runs the search with an empty keyword from page 1.
	/// </summary>
	public void ClickProductFilter(int avatar_filt)
	{
		Debug.LogWarning("筛选功能的正式功能需要重新计划");
		lastSearchMode = EAvatarShopProductList.Search;
		UpdatePageSetting();
		lockScrollUpdate = true;
		scrollbar.value = 1f;
		productFilter.ChangeType(avatar_filt);
		UpdateProductFilterButton();
		FilterProduct("");
	}

	/// <summary>
	/// Selected filter types are drawn fully opaque, the others at half alpha.
	/// </summary>
	private void UpdateProductFilterButton()
	{
		cvsWeapon.alpha = (productFilter.IsWeaponOn() ? 1f : 0.5f);
		cvsShield.alpha = (productFilter.IsShieldOn() ? 1f : 0.5f);
		cvsBody.alpha = (productFilter.IsBodyOn() ? 1f : 0.5f);
	}

	/// <summary>
	/// Sends date_sort = 1 only for DataDescending and hot_sort = 1 only for PopularDescending.
	/// When productFilter.IsZero() no request is made: the list is emptied unless a page is being
	/// appended.
	/// </summary>
	private void FilterProduct(string name)
	{
		int date_sort = 0;
		int hot_sort = 0;
		if (sort_type == E_MarketSort.DataDescending)
		{
			date_sort = 1;
		}
		else if (sort_type == E_MarketSort.PopularDescending)
		{
			hot_sort = 1;
		}
		if (productFilter.IsZero())
		{
			if (!isAppendProductList)
			{
				listProduct = new MarketProduct[0];
			}
			listProductShowing = (listProduct.Clone() as MarketProduct[]);
			UpdateProductList();
			UpdatePageButton();
		}
		else
		{
			// The result replaces listProduct on a fresh search or is appended one element at a
			// time when a further page was requested.
			SingletonBehaviour<MarketRequest>.Instance.SearchProduct(name, date_sort, hot_sort, productFilter, nowPage, delegate(MarketProduct[] list)
			{
				if (!isAppendProductList)
				{
					listProduct = list;
				}
				else
				{
					foreach (MarketProduct marketProduct in list)
					{
						int num = listProduct.Length;
						System.Array.Resize(ref listProduct, num + 1);
						listProduct[num] = marketProduct;
					}
				}
				listProductShowing = (listProduct.Clone() as MarketProduct[]);
				UpdateProductList();
				UpdatePageButton();
				GC.blackScreen.hideConnecting();
			});
		}
	}

	public void ClickPurchasedFilter(int avatar_filt)
	{
		purchasedFilter.ChangeType(avatar_filt);
		UpdatePurchasedFilterButton();
		UpdatePurchasedList();
	}

	public void ClickCloseCart()
	{
		mobileShoppingCart.gameObject.SetActive(value: false);
		mobileProductList.gameObject.SetActive(value: true);
	}

	public void UpdateProductIncartState()
	{
		CommodityItem[] componentsInChildren = nodeProductList.GetComponentsInChildren<CommodityItem>();
		foreach (CommodityItem commodityItem in componentsInChildren)
		{
			commodityItem.SetIncartActive(listShoppingCart.Contains(commodityItem.product));
		}
	}

	/// <summary>
	/// Loads the next page when the scrollbar reaches 0, the bottom, unless a load or reset holds
	/// the lock.
	/// </summary>
	public void OnScroll(Scrollbar pos)
	{
		if (!lockScrollUpdate && pos.value == 0f)
		{
			nowPage++;
			GetExtraProducts();
		}
	}

	private void UpdatePurchasedFilterButton()
	{
		cvsPruchasedWeapon.alpha = (purchasedFilter.IsWeaponOn() ? 1f : 0.5f);
		cvsPruchasedShield.alpha = (purchasedFilter.IsShieldOn() ? 1f : 0.5f);
		cvsPruchasedBody.alpha = (purchasedFilter.IsBodyOn() ? 1f : 0.5f);
	}

	/// <summary>
	/// Steps to the next sort value and wraps to DataDescending at MAX, then searches again from
	/// page 1.
	/// </summary>
	public void ClickChangeSort()
	{
		lastSearchMode = EAvatarShopProductList.Search;
		E_MarketSort e_MarketSort = sort_type;
		if (++e_MarketSort >= E_MarketSort.MAX)
		{
			e_MarketSort = E_MarketSort.DataDescending;
		}
		sort_type = e_MarketSort;
		UpdatePageSetting();
		UpdateSortMode();
		lockScrollUpdate = true;
		scrollbar.value = 1f;
		FilterProduct("");
	}

	private void UpdateSortMode()
	{
		string[] array = new string[2]
		{
			"最新",
			"人气"
		};
		// The label index is the enum value divided by 2, so values 0 and 1 pick the first label
		// and 2 and 3 the second.
		txtSortMode.text = array[(int)sort_type / 2];
		if (sort_type == E_MarketSort.DataDescending)
		{
			imgSortMode.sprite = imgDateFirst;
		}
		else
		{
			imgSortMode.sprite = imgHotFirst;
		}
	}

	/// <summary>
	/// Default browse mode: page 1 replaces the whole list and the scroll is reset to the top.
	/// </summary>
	private void GetProducts()
	{
		lastSearchMode = EAvatarShopProductList.Default;
		UpdatePageSetting();
		StartCoroutine(SingletonBehaviour<MarketRequest>.Instance.GetProductList(delegate(MarketProduct[] list)
		{
			listProduct = list;
			listProductShowing = (listProduct.Clone() as MarketProduct[]);
			lockScrollUpdate = true;
			scrollbar.value = 1f;
			UpdateProductList();
			UpdatePageButton();
			GC.blackScreen.hideConnecting();
		}, 1));
	}

	/// <summary>
	/// The page request repeats whichever mode loaded the list: the plain product list, or
	/// FilterProduct with the last keyword.
	/// </summary>
	private void GetExtraProducts()
	{
		isAppendProductList = true;
		switch (lastSearchMode)
		{
		default:
			StartCoroutine(SingletonBehaviour<MarketRequest>.Instance.GetProductList(delegate(MarketProduct[] list)
			{
				foreach (MarketProduct marketProduct in list)
				{
					int num = listProduct.Length;
					System.Array.Resize(ref listProduct, num + 1);
					listProduct[num] = marketProduct;
				}
				listProductShowing = (listProduct.Clone() as MarketProduct[]);
				lockScrollUpdate = true;
				UpdateProductList();
				UpdatePageButton();
			}, nowPage));
			break;
		case EAvatarShopProductList.Search:
			lockScrollUpdate = true;
			FilterProduct(lastSearchWord);
			break;
		}
	}

	private void UpdatePageSetting()
	{
		nowPage = 1;
	}

	/// <summary>
	/// Draws up to nowPage * CommodityItemPerPage products, skipping purchased ones without
	/// counting them; on page 2 with 10 per page up to 20 items appear. An empty list shows the DIY
	/// button and tips.
	/// </summary>
	private void UpdateProductList()
	{
		Tools.CleanChildren(nodeProductList.transform);
		int num = 0;
		int num2 = nowPage * CommodityItemPerPage;
		for (int i = 0; num < num2 && i < listProductShowing.Length; i++)
		{
			if (!IsPurchased(listProductShowing[i]))
			{
				CreateProduct(listProductShowing[i], nodeProductList.transform).Init(listProductShowing[i], _is_in_cart: false, this);
				num++;
			}
		}
		bool flag = nodeProductList.transform.childCount == 0;
		btnGoDIY.SetActive(flag);
		txtTips.gameObject.SetActive(flag);
		isAppendProductList = false;
		lockScrollUpdate = false;
	}

	/// <summary>
	/// Linear search of the saved purchased ids.
	/// </summary>
	private bool IsPurchased(MarketProduct product)
	{
		string[] purchasedAvatar = GM.MyData.avatarData.purchasedAvatar;
		string productid = product.Productid;
		return purchasedAvatar.Contains(productid);
	}

	/// <summary>
	/// Fills only name, price and sales; callers must still call Init on the returned item.
	/// </summary>
	private CommodityItem CreateProduct(MarketProduct card, Transform node)
	{
		CommodityItem commodityItem = Object.Instantiate(this.commodityItem, node);
		commodityItem.Name.text = card.ProductName;
		commodityItem.Price.text = "" + card.SalePrice;
		commodityItem.Popurarity.text = "" + card.Sales;
		return commodityItem;
	}

	/// <summary>
	/// Adding a product already in the cart does nothing; the caller sets the item's in-cart icon
	/// itself.
	/// </summary>
	public void AddShoppingCard(MarketProduct product)
	{
		if (!listShoppingCart.Contains(product))
		{
			listShoppingCart.Add(product);
			UpdateShoppingCart();
		}
	}

	public void RemoveShoppingCart(string pid)
	{
		MarketProduct marketProduct = listShoppingCart.Find((MarketProduct item) => item.Productid == pid);
		if (marketProduct != null)
		{
			RemoveShoppingCart(marketProduct);
		}
	}

	/// <summary>
	/// Also drops the product's cached dialog icon by name; in-cart icons are refreshed even when
	/// the product was not in the cart.
	/// </summary>
	public void RemoveShoppingCart(MarketProduct product)
	{
		if (listShoppingCart.Contains(product))
		{
			listShoppingCart.Remove(product);
			UpdateShoppingCart();
			dialog.cacheIcon.RemoveAll((KeyValuePair<string, Sprite> item) => item.Key == product.ProductName);
		}
		UpdateProductIncartState();
	}

	/// <summary>
	/// Total is the float sum of SalePrice; the badge count is capped at 99 and hidden at 0.
	/// </summary>
	public void UpdateShoppingCart()
	{
		Tools.CleanChildren(nodeShoppingCart.transform);
		float num = 0f;
		int num2 = 0;
		for (int i = 0; i < listShoppingCart.Count; i++)
		{
			CommodityItem commodityItem = CreateProduct(listShoppingCart[i], nodeShoppingCart.transform);
			commodityItem.Init(listShoppingCart[i], _is_in_cart: true, this);
			num += (float)commodityItem.product.SalePrice;
			num2++;
		}
		if (num2 > 99)
		{
			num2 = 99;
		}
		txtCartCount.text = num2.ToString();
		nodeCartCount.SetActive(num2 != 0);
		txtTotalPrices.text = $"{num}";
	}

	/// <summary>
	/// Any item whose border is already showing is deselected, so clicking the selected item again
	/// deselects it; every other item is selected only if it is _item.
	/// </summary>
	public void UpdateSelectState(CommodityItem _item)
	{
		CommodityItem[] componentsInChildren = nodeProductList.GetComponentsInChildren<CommodityItem>();
		foreach (CommodityItem commodityItem in componentsInChildren)
		{
			if (!commodityItem.imgBorder.activeSelf)
			{
				commodityItem.SetSelectState(commodityItem == _item);
			}
			else
			{
				commodityItem.SetSelectState(isSelected: false);
			}
		}
		componentsInChildren = nodeShoppingCart.GetComponentsInChildren<CommodityItem>();
		foreach (CommodityItem commodityItem2 in componentsInChildren)
		{
			if (!commodityItem2.imgBorder.activeSelf)
			{
				commodityItem2.SetSelectState(commodityItem2 == _item);
			}
			else
			{
				commodityItem2.SetSelectState(isSelected: false);
			}
		}
	}

	private void GetPurchasedItems()
	{
		UpdatePurchasedList();
	}

	/// <summary>
	/// Only cards matching purchasedFilter are drawn; equipped cards are orange and unequipped ones
	/// gray.
	/// </summary>
	public void UpdatePurchasedList()
	{
		Tools.CleanChildren(nodePurchasedList.transform);
		for (int i = 0; i < listPurchased.Count; i++)
		{
			if (listPurchased[i] != null && purchasedFilter.IsMatchType(listPurchased[i].avatarType))
			{
				PurchasedAvatar purchasedAvatar = Object.Instantiate(this.purchasedAvatar, nodePurchasedList.transform);
				purchasedAvatar.imageBase.color = ((!listPurchased[i].IsUnequipped()) ? GM.COL_ORANGE : GM.COL_GRAY);
				purchasedAvatar.Init(listPurchased[i], this);
			}
		}
		FillupPurchasedList();
	}

	public void ClickShop2Cart()
	{
		mobileShoppingCart.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Pads the grid with empty cells to finish the last row and fill at least three rows, using
	/// listPurchased.Count. With 4 per row and 6 avatars: 4 - 6 % 4 = 2 cells, then 12 - 6 - 2 = 4
	/// more, 12 cells in all. A multiple of 4 such as 8 adds a whole empty row of 4.
	/// </summary>
	private void FillupPurchasedList()
	{
		int num = purchasedLineItem - listPurchased.Count % purchasedLineItem;
		int i;
		for (i = 0; i < num; i++)
		{
			Object.Instantiate(unpruchasedAvatarGrid, nodePurchasedList.transform);
		}
		if (listPurchased.Count < purchasedLineItem * 3)
		{
			int num2 = purchasedLineItem * 3 - listPurchased.Count - i;
			for (int j = 0; j < num2; j++)
			{
				Object.Instantiate(unpruchasedAvatarGrid, nodePurchasedList.transform);
			}
		}
	}
}
