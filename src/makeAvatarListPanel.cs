/*
 * Runs the avatar-maker screen: a scrolling grid of save slots, with one tab for the player's own
 * avatar cards, one for published cards and one for a market window. Each slot holds a folder name
 * in GM.MyData.avatarData. Loading a tab destroys the grid, and a coroutine then rebuilds it card
 * by card, reading each folder's encrypted, MessagePack-packed avatarcard.bin through
 * loadLocalFile. A click opens the new, detail or published window. While selectMode is on, a
 * click instead hands the slot index to the callback that the caller registered. Dragging moves a
 * folder name into an empty slot, and sorting packs the slots newest first; both save the slot
 * arrays and redraw cards found by the name "card" plus index.
 */
using System.Collections;
using System.Collections.Generic;
using Crypt;
using MsgPack;
using UnityEngine;
using UnityEngine.UI;

public class makeAvatarListPanel : _UIbase
{
	/// <summary>
	/// Receives the chosen slot index when a selection ends, or -1 when the selection header is
	/// closed.
	/// </summary>
	public delegate void selectHeaderCallback(int a);

	public GameObject makePanel;

	public GameObject listGroup;

	public GameObject selectHeader;

	public GameObject dragCard;

	public DiamondViewer viewerDiamond;

	public GameObject sortButton;

	public makeAvatarWinDetail winDetail;

	public makeAvatarWinNew winNew;

	public makeAvatarWinPublished winPublished;

	public AvatarMarket winMarket;

	public AvatarMarket winMarket_Portable;

	/// <summary>
	/// Slot index of the card last clicked; changeCardDetail, UpdatePublishedCard and the
	/// broken-file dialogs use it later to find which grid card to update.
	/// </summary>
	public int nowBoxNumber;

	/// <summary>
	/// While true, card clicks end a selection instead of opening windows, and clickTab ignores
	/// every tab change.
	/// </summary>
	public bool selectMode;

	/// <summary>
	/// 0 is the player's own box, 1 the published box and 2 the market; -1 means no tab is loaded,
	/// so the next clickTab(0) always reloads.
	/// </summary>
	public int nowSelectedTab;

	/// <summary>
	/// Set by showStart; when true, showDone shows the timed alert once, and alertEnd clears the
	/// flag again.
	/// </summary>
	private bool joystick;

	/// <summary>
	/// The running list-building coroutine, kept so that a new load can stop it before a second one
	/// adds cards to the same grid.
	/// </summary>
	private Coroutine listCoroutine;

	/// <summary>
	/// IDs of the active published cards seen while the published list was built; checkRejectedCard
	/// sends them to the server.
	/// </summary>
	private List<long> publisedCardID;

	private long dateA;

	private long dateB;

	/// <summary>
	/// Callback registered by selectHeaderStart; it is called exactly once per selection, by
	/// clickSelectHeaderClose or selectHeaderEnd.
	/// </summary>
	private selectHeaderCallback savedCallback;

	/// <summary>
	/// Tab that was open when a selection started, or -1 for play mode; after a cancel it decides
	/// whether the panel closes or the tab is restored.
	/// </summary>
	private int backupnowSelectedTab;

	public bool selectCancel;

	/// <summary>
	/// Slot the current drag started from; droppedCard and endDragCard compare against it.
	/// </summary>
	private int dragStartId;

	/// <summary>
	/// nowDrag blocks card clicks and drives setDragMove. nowDrag2 gates droppedCard, so the drop
	/// logic does not depend on whether endDragCard has already cleared nowDrag.
	/// </summary>
	public bool nowDrag;

	public bool nowDrag2;

	private float ny;

	private float yper;

	/// <summary>
	/// Grid height in units, set only by loadAndSetFileList; scrollPos uses it as the upper limit
	/// for its scroll offset.
	/// </summary>
	private float listBoxSize;

	/// <summary>
	/// Vertical scroll offsets saved for tab 0 and tab 1, so that each tab reopens where it was
	/// left.
	/// </summary>
	private float[] tabScroll = new float[2];

	public void showStart(bool joystick)
	{
		viewerDiamond.GetBalance();
		this.joystick = joystick;
		mainController.IC.moveScene(-1);
		Debug.Log("MULTITOUCH ON");
		GM.deepLinkOK = false;
		base.transform.Find("alert").gameObject.SetActive(value: false);
		Input.multiTouchEnabled = true;
		base.transform.Find("title").GetComponent<Text>().text = "制作装扮";
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		base.transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2(GM.ScreenWidth, GM.ScreenHeight - 360f);
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, 900f);
		makePanel.SetActive(value: true);
		show();
		// nowSelectedTab is reset to -1 first, because otherwise clickTab(0) would return early
		// when tab 0 was already current and no list would load.
		nowSelectedTab = -1;
		clickTab(0, se: false);
		setMyInfo();
		nowDrag = false;
		selectMode = false;
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		tabScroll[0] = 0f;
		tabScroll[1] = 0f;
		if (GM.CHINESE)
		{
			base.transform.Find("help").gameObject.SetActive(value: false);
		}
		// The scroll view's scrollbar is detached and hidden, so the list scrolls only by dragging
		// and by scrollPos.
		base.transform.Find("filebox").GetComponent<ScrollRect>().verticalScrollbar = null;
		base.transform.Find("Scrollbar").gameObject.SetActive(value: false);
	}

	public override void showDone()
	{
		sceneID = 14;
		mainController.IC.moveScene(14);
		GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(value: false);
		// Only when the panel was opened with joystick true, the alert fades its backdrop alpha
		// from 0 to 0.88 over 0.2 seconds in unscaled time. alertShow then keeps it up for 1.8
		// seconds before alertView fades it out.
		if (joystick)
		{
			base.transform.Find("alert").gameObject.SetActive(value: true);
			base.transform.Find("alert/Text").GetComponent<Text>().text = GM.message[637];
			base.transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
			LeanTween.value(base.gameObject, 0f, 1f, 0.2f).setIgnoreTimeScale(useUnScaledTime: true).setOnUpdate(delegate(float val)
			{
				base.transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.88f * val);
			})
				.setOnComplete((System.Action)alertShow);
		}
	}

	private void alertShow()
	{
		StartCoroutine(alertView());
	}

	private IEnumerator alertView()
	{
		yield return new WaitForSeconds(1.8f);
		LeanTween.value(base.gameObject, 1f, 0f, 0.2f).setIgnoreTimeScale(useUnScaledTime: true).setOnUpdate(delegate(float val)
		{
			base.transform.Find("alert").GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.88f * val);
		})
			.setOnComplete((System.Action)alertEnd);
	}

	private void alertEnd()
	{
		base.transform.Find("alert").gameObject.SetActive(value: false);
		// Clearing the flag here means the alert appears only once for each showStart(true).
		joystick = false;
	}

	public override void hideStart()
	{
		mainController.IC.moveScene(-1);
		main.Instance.inputView.HideStart();
		// In select mode the panel stays visible and only the scene input is reset. The top panel
		// is shown again only when the selection did not start in play mode.
		if (!selectMode)
		{
			GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(value: true);
			if (backupnowSelectedTab != -1)
			{
				mainController.topPanel.show();
			}
			hide();
			winMarket.HideStart();
			winMarket_Portable.HideStart();
		}
	}

	public override void hideDone()
	{
		// Removing the cards and resetting the tab to -1 makes the next showStart rebuild the grid
		// from the slot arrays.
		deleteList();
		nowSelectedTab = -1;
		mainController.nowTitle = true;
	}

	private void setMyInfo()
	{
		// The tab labels show used and maximum counts for the own box and the published box;
		// renewCard calls this again after every change.
		base.transform.Find("tablist/GridGroup/btn1/tx").GetComponent<Text>().text = "我的装扮 " + GM.MyData.myAvatarCount() + "/" + GM.MyData.getAvatarMax();
		base.transform.Find("tablist/GridGroup/btn2/tx").GetComponent<Text>().text = "公开装扮 " + GM.MyData.getPublishedAvatarCount() + "/" + GM.MyData.getPublishedAvatarMax();
	}

	public override void childShowEnd()
	{
		// While a child window covers the panel, its cards are destroyed to free their thumbnails,
		// and the new-card and detail windows are closed at once.
		deleteList();
		winNew.hideImmediate();
		winDetail.hideImmediate();
		GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(value: false);
	}

	public override void childHideStart()
	{
		loadList();
	}

	public override void childHideEnd()
	{
		GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(value: true);
	}

	public void clickTab(int id)
	{
		clickTab(id, se: true);
	}

	/// <summary>
	/// The sound plays even when the click is then ignored because selection is active or the tab
	/// is already open.
	/// </summary>
	public void clickTab(int id, bool se)
	{
		if (se)
		{
			GC.playSE(70);
		}
		if (selectMode || id == nowSelectedTab)
		{
			return;
		}
		// Every tab button is greyed first, and then only the chosen one and the bar take the
		// colour CARDCOLOR[1 + id].
		for (int i = 1; i <= 3; i++)
		{
			base.transform.Find("tablist/GridGroup/btn" + i).GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
		}
		base.transform.Find("tablist/GridGroup/btn" + (id + 1)).GetComponent<Image>().color = GM.CARDCOLOR[1 + id];
		base.transform.Find("bar").GetComponent<Image>().color = GM.CARDCOLOR[1 + id];
		switch (id)
		{
		case 0:
			// Entering tab 0 means tab 1 is being left, so the current offset is stored in slot 1;
			// case 1 does the reverse.
			tabScroll[1] = base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
			nowSelectedTab = 0;
			// The grid stays hidden behind the connecting overlay until the loading coroutine
			// finishes and shows it again.
			base.transform.Find("filebox/GridGroup").gameObject.SetActive(value: false);
			Debug.Log("QA test Time.scale = " + Time.timeScale);
			GC.blackScreen.showConnecting(delegate
			{
			});
			loadList();
			break;
		case 1:
			tabScroll[0] = base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y;
			nowSelectedTab = 1;
			base.transform.Find("filebox/GridGroup").gameObject.SetActive(value: false);
			GC.blackScreen.showConnecting(delegate
			{
			});
			loadListPublished();
			break;
		}
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, tabScroll[nowSelectedTab]);
		// Every tab change passes through here, so choosing tab 0 or 1 also closes an open market.
		ShowMarket(id == 2);
	}

	public void ShowMarket(bool newstate)
	{
		AvatarMarket avatarMarket = winMarket;
		// When GM.Landscape is 0, the portable market window is used instead of the landscape one.
		if (GM.Landscape == 0)
		{
			avatarMarket = winMarket_Portable;
		}
		if (newstate)
		{
			nowSelectedTab = 2;
			avatarMarket.showStart();
		}
		else
		{
			avatarMarket.HideStart();
		}
		// The sort button is hidden while the market is showing, because sorting applies only to
		// the two slot boxes.
		sortButton.SetActive(!newstate);
	}

	private void loadList()
	{
		if (listCoroutine != null)
		{
			StopCoroutine(listCoroutine);
		}
		deleteList();
		listCoroutine = StartCoroutine(loadAndSetFileList());
	}

	private void loadListPublished()
	{
		if (listCoroutine != null)
		{
			StopCoroutine(listCoroutine);
		}
		deleteList();
		listCoroutine = StartCoroutine(loadAndSetFileListPublic(checkReject: true));
	}

	/// <summary>
	/// Builds one card for each slot of the own box and yields one frame after every eighth card (i
	/// = 7, 15, …), which spreads the instantiation over several frames.
	/// </summary>
	private IEnumerator loadAndSetFileList()
	{
		GameObject dcres = (GameObject)Resources.Load("maker/avatarFileCard");
		for (int i = 0; i < GM.MyData.getBoxMax(); i++)
		{
			GameObject temp = Object.Instantiate(dcres, new Vector3(0f, 0f, 0f), Quaternion.identity);
			temp.name = "card" + i;
			temp.transform.SetParent(base.transform.Find("filebox/GridGroup").gameObject.transform);
			temp.transform.localScale = new Vector3(1f, 1f, 1f);
			temp.transform.localPosition = Vector3.zero;
			temp.transform.Find("Imagebase/tx").GetComponent<Text>().text = GM.message[596];
			// A non-empty slot whose file fails to load is drawn as a broken card; clicking it
			// later offers to delete it.
			if (!string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[i]))
			{
				avatarCard avatarCard2 = loadLocalFile(GM.MyData.avatarData.myAvatar[i]);
				if (avatarCard2 != null)
				{
					setThumbnail(avatarCard2, temp);
					temp.transform.GetComponent<Image>().color = GM.CARDCOLOR[avatarCard2.cardColor];
					temp.transform.Find("name").GetComponent<Text>().text = avatarCard2.name;
				}
				else
				{
					makeBrokenFile(temp);
				}
			}
			else
			{
				// The flag is used up by the first empty slot found: 0.25 seconds later, clickCard
				// opens the new-card window on that slot, and no other slot reacts to the flag.
				if (AvatarMarket.FLAG_OPEN_CREATE_AVATAR)
				{
					AvatarMarket.FLAG_OPEN_CREATE_AVATAR = false;
					int emptyId = i;
					LeanTween.delayedCall(0.25f, (System.Action)delegate
					{
						clickCard(emptyId);
					});
				}
				temp.GetComponent<Image>().color = new Color(0.46f, 0.46f, 0.46f, 0.63f);
				temp.transform.Find("white").gameObject.SetActive(value: false);
				temp.transform.Find("name").gameObject.SetActive(value: false);
				temp.transform.Find("Imagebase").gameObject.SetActive(value: false);
				temp.transform.Find("image").gameObject.SetActive(value: false);
			}
			temp.transform.Find("no").GetComponent<Text>().text = (i + 1).ToString();
			temp.GetComponent<AvatarCardBtn>().setFileId(i);
			if (i % 8 == 7)
			{
				yield return null;
			}
		}
		// Each row is 268 units high, and one more row is reserved while the selection header is
		// shown. For example, 30 slots in 4 columns give ceil(7.5) = 8 rows, so 2144, or 2412 in
		// select mode.
		listBoxSize = (float)(selectMode ? 268 : 0) + 268f * Mathf.CeilToInt((float)GM.MyData.getBoxMax() / (float)(int)(GM.ScreenWidth / 228f));
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, listBoxSize);
		GC.blackScreen.hideConnecting();
		base.transform.Find("filebox/GridGroup").gameObject.SetActive(value: true);
	}

	private void makeBrokenFile(GameObject temp)
	{
		// A broken card is drawn dark, with a fixed shield icon and no name, so it is clearly
		// different from both empty and valid cards.
		temp.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 0.63f);
		temp.transform.Find("white").gameObject.SetActive(value: false);
		temp.transform.Find("Imagebase").GetComponent<Image>().sprite = Resources.Load("Items/item_shield_12", typeof(Sprite)) as Sprite;
		temp.transform.Find("Imagebase").GetComponent<RectTransform>().sizeDelta = new Vector2(120f, 120f);
		temp.transform.Find("Imagebase").GetComponent<Image>().color = new Color(1f, 1f, 1f);
		temp.transform.Find("name").GetComponent<Text>().text = "";
		temp.transform.Find("Imagebase").gameObject.SetActive(value: true);
		temp.transform.Find("Imagebase/tx").gameObject.SetActive(value: false);
		temp.transform.Find("image").gameObject.SetActive(value: false);
	}

	private IEnumerator loadAndSetFileListPublic(bool checkReject)
	{
		// The ID list is rebuilt on every load, so that only the active cards currently in the
		// slots are sent for the rejection check.
		if (publisedCardID != null)
		{
			publisedCardID.Clear();
			publisedCardID = null;
		}
		publisedCardID = new List<long>();
		GameObject dcres = (GameObject)Resources.Load("maker/avatarFileCard");
		for (int i = 0; i < GM.MyData.getPublishedAvatarMax(); i++)
		{
			GameObject temp = Object.Instantiate(dcres, new Vector3(0f, 0f, 0f), Quaternion.identity);
			temp.name = "card" + i;
			temp.transform.SetParent(base.transform.Find("filebox/GridGroup").gameObject.transform);
			temp.transform.localScale = new Vector3(1f, 1f, 1f);
			temp.transform.localPosition = Vector3.zero;
			if (!string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[i]))
			{
				avatarCard avatarCard2 = loadLocalFile(GM.MyData.avatarData.publishedAvatar[i]);
				if (avatarCard2 != null)
				{
					setThumbnail(avatarCard2, temp);
					// Active, published cards are drawn yellow and inactive ones grey; the own box
					// uses the card's chosen colour instead.
					temp.transform.GetComponent<Image>().color = (avatarCard2.active ? GM.COL_YELLOW : GM.COL_GRAY);
					temp.transform.Find("name").GetComponent<Text>().text = avatarCard2.name;
					if (avatarCard2.active)
					{
						publisedCardID.Add(avatarCard2.id);
						Debug.Log(avatarCard2.id);
					}
				}
				else
				{
					makeBrokenFile(temp);
				}
			}
			else
			{
				hideCard(temp);
			}
			temp.transform.Find("no").GetComponent<Text>().text = (i + 1).ToString();
			temp.GetComponent<AvatarCardBtn>().setPunblicedId(i);
			if (i % 8 == 7)
			{
				yield return null;
			}
		}
		// The height uses getPublishedBoxMax while the loop ran to getPublishedAvatarMax, and
		// listBoxSize is not updated on this tab.
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth / 228f) * 228 - 18, (float)(selectMode ? 268 : 0) + 268f * Mathf.CeilToInt((float)GM.MyData.getPublishedBoxMax() / (float)(int)(GM.ScreenWidth / 228f)));
		// checkReject is false when the list reloads after a rejection, so that reload does not
		// start a second server check.
		if (checkReject)
		{
			checkRejectedCard();
		}
		GC.blackScreen.hideConnecting();
		base.transform.Find("filebox/GridGroup").gameObject.SetActive(value: true);
	}

	public void checkRejectedCard()
	{
		List<long> responceRejectedId2 = new List<long>();
		// The server replies with the IDs it rejected. Each active, published card whose ID is in
		// that reply is reset by clearCard, and the flag records that at least one card changed.
		StartCoroutine(mainController.api.getDeletedDungeon(publisedCardID, delegate(List<long> responceRejectedId)
		{
			responceRejectedId2 = responceRejectedId;
			bool flag = false;
			if (responceRejectedId2 != null && responceRejectedId2.Count > 0)
			{
				for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
				{
					if (!string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[i]))
					{
						avatarCard avatarCard2 = loadLocalFile(GM.MyData.avatarData.publishedAvatar[i]);
						if (avatarCard2 != null && avatarCard2.active)
						{
							foreach (long item in responceRejectedId2)
							{
								int num = (int)item;
								if (avatarCard2.id == num)
								{
									clearCard(avatarCard2);
									flag = true;
								}
							}
						}
					}
				}
			}
			if (flag)
			{
				mainController.mainMessage.view(delegate
				{
					// The message may be dismissed after the player has left the tab or the panel,
					// so the reload happens only if tab 1 is still open, the panel is active and
					// no transition is locked.
					if (nowSelectedTab == 1 && base.gameObject.activeSelf && !GM.transitLock)
					{
						if (listCoroutine != null)
						{
							StopCoroutine(listCoroutine);
						}
						deleteList();
						listCoroutine = StartCoroutine(loadAndSetFileListPublic(checkReject: false));
					}
				}, GM.message[528]);
			}
			if (responceRejectedId2 != null)
			{
				responceRejectedId2.Clear();
			}
			responceRejectedId2 = null;
		}));
	}

	/// <summary>
	/// Clears the card's public state and statistics so it is no longer treated as published. It
	/// saves the card with tempEmpty set, and the saving indicator is shown during the save.
	/// </summary>
	public void clearCard(avatarCard card)
	{
		card.active = false;
		card.id = 0L;
		card.playCount = 0;
		card.clearCount = 0;
		card.avaragePlayTime = 0;
		card.star = 0f;
		card.permit = true;
		card.datePublished = 0L;
		card.favoriteCount = 0;
		card.graveMessage = false;
		card.editable = false;
		mainController.saving.show(2);
		card.save(tempEmpty: true);
		mainController.saving.hide();
	}

	public void renewCard(int number)
	{
		GameObject gameObject = base.transform.Find("filebox/GridGroup/card" + number).gameObject;
		string text = "";
		// The tab decides which box the slot index refers to: tab 0 uses the own box, and any
		// other tab uses the published box.
		text = ((nowSelectedTab != 0) ? GM.MyData.avatarData.publishedAvatar[number] : GM.MyData.avatarData.myAvatar[number]);
		if (!string.IsNullOrEmpty(text))
		{
			avatarCard avatarCard2 = loadLocalFile(text);
			if (avatarCard2 != null)
			{
				if (nowSelectedTab == 1)
				{
					if (avatarCard2.active)
					{
						gameObject.GetComponent<Image>().color = GM.COL_YELLOW;
					}
					else
					{
						gameObject.GetComponent<Image>().color = GM.COL_GRAY;
					}
				}
				else
				{
					gameObject.transform.GetComponent<Image>().color = GM.CARDCOLOR[avatarCard2.cardColor];
				}
				gameObject.transform.Find("name").GetComponent<Text>().text = avatarCard2.name;
				// hideCard may have switched these parts off, for example when a drag started, so
				// they are switched on again before the thumbnail is set.
				gameObject.transform.Find("white").gameObject.SetActive(value: true);
				gameObject.transform.Find("name").gameObject.SetActive(value: true);
				gameObject.transform.Find("Imagebase").gameObject.SetActive(value: true);
				setThumbnail(avatarCard2, gameObject);
			}
			else
			{
				makeBrokenFile(gameObject);
			}
		}
		else
		{
			hideCard(gameObject);
		}
		setMyInfo();
	}

	public void hideCard(GameObject temp)
	{
		temp.GetComponent<Image>().color = new Color(0.46f, 0.46f, 0.46f, 0.63f);
		temp.transform.Find("white").gameObject.SetActive(value: false);
		temp.transform.Find("name").gameObject.SetActive(value: false);
		temp.transform.Find("Imagebase").gameObject.SetActive(value: false);
		temp.transform.Find("image").gameObject.SetActive(value: false);
	}

	/// <summary>
	/// A card with a thumbnail shows it in the RawImage and hides the placeholder. Without one,
	/// only the image is hidden, and the placeholder keeps its previous state.
	/// </summary>
	public void setThumbnail(avatarCard d, GameObject temp)
	{
		GM.getPath();
		Texture2D texture2D = d.GetThumb();
		if ((bool)texture2D)
		{
			temp.transform.Find("Imagebase").gameObject.SetActive(value: false);
			temp.transform.Find("image").gameObject.SetActive(value: true);
			temp.transform.Find("image").GetComponent<RawImage>().texture = texture2D;
		}
		else
		{
			temp.transform.Find("image").gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Reads the file avatarcard.bin in the slot's folder under GM.getPath(), decrypts it with the
	/// local AES key and unpacks it as an avatarCard. Any exception returns null, and callers treat
	/// null as a missing or broken card.
	/// </summary>
	public static avatarCard loadLocalFile(string fn)
	{
		ObjectPacker objectPacker = new ObjectPacker();
		AES aES = new AES();
		try
		{
			byte[] data = System.IO.File.ReadAllBytes(GM.getPath() + fn + "/avatarcard.bin");
			byte[] bytes = aES.DecryptAESLocal(data);
			return objectPacker.Unpack<avatarCard>(bytes);
		}
		catch (System.IO.IOException)
		{
			Debug.Log("Do not have localfile :" + GM.getPath() + fn + "/avatarcard.bin");
			return null;
		}
		catch (System.FormatException)
		{
			Debug.Log("ObjectPackerで解凍できない");
			return null;
		}
		catch (System.Security.Cryptography.CryptographicException)
		{
			Debug.Log("暗号の解凍ができない");
			return null;
		}
		catch
		{
			return null;
		}
	}

	private int compareDC(avatarCard x, avatarCard y)
	{
		dateA = x.dateModify;
		dateB = y.dateModify;
		if (dateA < dateB)
		{
			return 1;
		}
		if (dateA > dateB)
		{
			return -1;
		}
		return 1;
	}

	public void reList()
	{
		// reList reloads whichever slot box is current: tab 0 reloads the own box, and any other
		// tab reloads the published box.
		deleteList();
		if (nowSelectedTab == 0)
		{
			loadList();
		}
		else
		{
			loadListPublished();
		}
	}

	public void deleteList()
	{
		// Each card and its direct children are destroyed. Unity then unloads assets that are no
		// longer referenced, and a full garbage collection runs.
		foreach (Transform item in base.transform.Find("filebox/GridGroup").gameObject.transform)
		{
			foreach (Transform item2 in item)
			{
				Object.Destroy(item2.gameObject);
			}
			Object.Destroy(item.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void clickCard(int id)
	{
		// A click that ends a drag is ignored so that it does not also open a window.
		if (nowDrag)
		{
			return;
		}
		if (!selectMode)
		{
			nowBoxNumber = id;
			if (string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[id]))
			{
				winNew.showStart();
				return;
			}
			avatarCard avatarCard2 = loadLocalFile(GM.MyData.avatarData.myAvatar[id]);
			if (avatarCard2 != null)
			{
				winDetail.showStart(avatarCard2);
			}
			else
			{
				// If the player confirms, the slot's folder is deleted, and the slot is cleared
				// only if deletion succeeded or the folder no longer exists. The data is then
				// saved and the card redrawn.
				mainController.mainDialog.view(delegate(bool success)
				{
					if (success)
					{
						if (System.IO.Directory.Exists(GM.getPath() + GM.MyData.avatarData.myAvatar[id]))
						{
							if (deleteFolder(GM.getPath() + GM.MyData.avatarData.myAvatar[id]))
							{
								GM.MyData.avatarData.myAvatar[id] = "";
							}
						}
						else
						{
							GM.MyData.avatarData.myAvatar[id] = "";
						}
						mainController.saveMydata();
						renewCard(nowBoxNumber);
					}
				}, GM.message[530]);
			}
		}
		else if (nowBoxNumber != id || backupnowSelectedTab != 0)
		{
			selectHeaderEnd(id);
		}
	}

	public void clickCardPublished(int id)
	{
		if (nowDrag)
		{
			return;
		}
		if (!selectMode)
		{
			nowBoxNumber = id;
			if (!string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[id]))
			{
				avatarCard card = loadLocalFile(GM.MyData.avatarData.publishedAvatar[id]);
				if (card != null)
				{
					winPublished.showStart(card);
				}
				else
				{
					mainController.mainDialog.view(delegate(bool success)
					{
						if (success)
						{
							if (System.IO.Directory.Exists(GM.getPath() + GM.MyData.avatarData.publishedAvatar[id]))
							{
								if (deleteFolder(GM.getPath() + GM.MyData.avatarData.publishedAvatar[id]))
								{
									GM.MyData.avatarData.publishedAvatar[id] = "";
								}
							}
							else
							{
								GM.MyData.avatarData.publishedAvatar[id] = "";
							}
							mainController.saveMydata();
							renewCard(nowBoxNumber);
						}
					}, GM.message[530]);
				}
			}
		}
		else if (string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[id]))
		{
			selectHeaderEnd(id);
		}
	}

	/// <summary>
	/// Updates only the grid card at nowBoxNumber, so the caller depends on that slot having been
	/// clicked last.
	/// </summary>
	public void changeCardDetail(string name, int c)
	{
		base.transform.Find("filebox/GridGroup/card" + nowBoxNumber + "/name").GetComponent<Text>().text = name;
		base.transform.Find("filebox/GridGroup/card" + nowBoxNumber).GetComponent<Image>().color = GM.CARDCOLOR[c];
	}

	public void UpdatePublishedCard(avatarCard card)
	{
		base.transform.Find("filebox/GridGroup/card" + nowBoxNumber).GetComponent<Image>().color = (card.active ? GM.COL_YELLOW : GM.COL_GRAY);
	}

	public void changeCardDetail(string name)
	{
		base.transform.Find("filebox/GridGroup/card" + nowBoxNumber + "/name").GetComponent<Text>().text = name;
	}

	public void setDetail(avatarCard card)
	{
		winDetail.showStartBackFromEdit(card);
	}

	public void selectHeaderStart(selectHeaderCallback Callback, string modetx, int tab)
	{
		selectHeaderStart(Callback, modetx, tab, playMode: false);
	}

	/// <summary>
	/// The header slides up from -300 to 0 over 0.25 seconds, and the grid grows by one 268-unit
	/// row to make room for it.
	/// </summary>
	public void selectHeaderStart(selectHeaderCallback Callback, string modetx, int tab, bool playMode)
	{
		selectHeader.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -300f);
		selectHeader.SetActive(value: true);
		LeanTween.move(selectHeader.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), 0.25f).setEase(LeanTweenType.linear);
		selectHeader.transform.Find("textbox/Text").GetComponent<Text>().text = modetx;
		if (playMode)
		{
			backupnowSelectedTab = -1;
		}
		else
		{
			backupnowSelectedTab = nowSelectedTab;
		}
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.x, base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.y + 268f);
		// The tab is switched before selectMode is set, because clickTab ignores every call once
		// selectMode is true.
		if (tab != nowSelectedTab)
		{
			Debug.Log("tab " + tab);
			clickTab(tab);
		}
		selectMode = true;
		savedCallback = Callback;
	}

	public void clickSelectHeaderClose()
	{
		selectHeaderHide();
		// The callback receives -1 on cancel. selectCancel is set right after the hide tween
		// starts, which is before the 0.15-second tween completes and selectHeaderEndHide reads
		// it.
		savedCallback(-1);
		selectCancel = true;
	}

	public void selectHeaderEnd(int selectedNumber)
	{
		Debug.Log("moselectHeaderCallbackve");
		selectHeaderHide();
		savedCallback(selectedNumber);
		selectCancel = false;
	}

	private void selectHeaderHide()
	{
		LeanTween.move(selectHeader.GetComponent<RectTransform>(), new Vector3(0f, -300f, 0f), 0.15f).setEase(LeanTweenType.linear).setOnComplete(selectHeaderEndHide);
		// This removes the extra row that selectHeaderStart added to the grid height.
		base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.x, base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta.y - 268f);
	}

	private void selectHeaderEndHide()
	{
		selectHeader.SetActive(value: false);
		selectMode = false;
		Debug.Log("backupnowSelectedTab " + backupnowSelectedTab);
		// After a cancel, a selection started in play mode closes the whole panel, and any other
		// selection returns to the tab open before it, if that tab has changed.
		if (selectCancel && backupnowSelectedTab == -1)
		{
			hideStart();
		}
		else if (selectCancel && backupnowSelectedTab != nowSelectedTab)
		{
			clickTab(backupnowSelectedTab);
		}
	}

	private void checkExitCard(string s)
	{
		string dname = s.Substring(s.LastIndexOf("/") + 1, s.Length - s.LastIndexOf("/") - 1);
		for (int i = 0; i < GM.MyData.getBoxMax(); i++)
		{
			if (GM.MyData.avatarData.myAvatar[i] == dname)
			{
				return;
			}
		}
		for (int j = 0; j < GM.MyData.getPublishedBoxMax(); j++)
		{
			if (GM.MyData.avatarData.publishedAvatar[j] == dname)
			{
				return;
			}
		}
		Debug.Log("C 管理外の破損ファイル");
		deleteFolder(s);
	}

	/// <summary>
	/// Deletes only the files directly inside the folder and then the folder itself, without
	/// recursion. A folder that still has a subfolder raises IOException, which returns false; only
	/// IOException is caught.
	/// </summary>
	public bool deleteFolder(string fn)
	{
		try
		{
			string[] files = System.IO.Directory.GetFiles(fn, "*.*");
			string[] array = files;
			foreach (string path in array)
			{
				System.IO.File.Delete(path);
			}
			System.IO.Directory.Delete(fn, recursive: false);
			return true;
		}
		catch (System.IO.IOException ex)
		{
			Debug.LogError(ex.Message);
			return false;
		}
	}

	private bool checkExsistCard(string dname)
	{
		for (int i = 0; i < GM.MyData.getBoxMax(); i++)
		{
			if (dname == GM.MyData.avatarData.myAvatar[i])
			{
				return true;
			}
		}
		for (int j = 0; j < GM.MyData.getPublishedBoxMax(); j++)
		{
			if (dname == GM.MyData.avatarData.publishedAvatar[j])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts the folder name into the first empty slot of the own box; if every slot is full,
	/// nothing changes.
	/// </summary>
	public void setCardEmptyArea(string dname)
	{
		for (int i = 0; i < GM.MyData.getBoxMax(); i++)
		{
			if (string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[i]))
			{
				GM.MyData.avatarData.myAvatar[i] = dname;
				return;
			}
		}
		Debug.Log("空きなし");
	}

	public void setCardEmptyAreapublishedBox(string dname)
	{
		for (int i = 0; i < GM.MyData.getPublishedBoxMax(); i++)
		{
			if (string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[i]))
			{
				GM.MyData.avatarData.publishedAvatar[i] = dname;
				break;
			}
		}
	}

	public void clickSortCard()
	{
		mainController.mainDialog.view(delegate(bool success)
		{
			if (success)
			{
				List<sortListCard> list = new List<sortListCard>();
				if (nowSelectedTab == 0)
				{
					for (int i = 0; i < GM.MyData.getBoxMax(); i++)
					{
						if (!string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[i]))
						{
							// loadLocalFile returns null for a missing or undecodable card, so a
							// broken card is kept and sorted as the oldest.
							avatarCard sortCard = loadLocalFile(GM.MyData.avatarData.myAvatar[i]);
							list.Add(new sortListCard((sortCard != null) ? sortCard.dateModify : 0L, GM.MyData.avatarData.myAvatar[i]));
						}
					}
					// The comparison orders the long dates directly, newest first.
					list.Sort((sortListCard a, sortListCard b) => b.time.CompareTo(a.time));
					// The sorted names fill the slots from index 0 upward, and every slot after
					// them is cleared. For example, ["a","","b"] with dates a=5 and b=9 becomes
					// ["b","a",""].
					int num = 0;
					foreach (sortListCard item in list)
					{
						GM.MyData.avatarData.myAvatar[num] = item.name;
						num++;
					}
					for (int j = num; j < GM.MyData.getBoxMax(); j++)
					{
						GM.MyData.avatarData.myAvatar[j] = "";
					}
					GM.MyData.save();
					reList();
					// The grid scrolls back to the top, because the newest card is now in the
					// first slot.
					base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
				}
				else
				{
					// The published box is sorted the same way, with missing files dated 0 so that
					// they sort last.
					for (int k = 0; k < GM.MyData.getPublishedBoxMax(); k++)
					{
						if (!string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[k]))
						{
							avatarCard sortCardPublished = loadLocalFile(GM.MyData.avatarData.publishedAvatar[k]);
							list.Add(new sortListCard((sortCardPublished != null) ? sortCardPublished.dateModify : 0L, GM.MyData.avatarData.publishedAvatar[k]));
						}
					}
					list.Sort((sortListCard a, sortListCard b) => b.time.CompareTo(a.time));
					int num2 = 0;
					foreach (sortListCard item2 in list)
					{
						GM.MyData.avatarData.publishedAvatar[num2] = item2.name;
						num2++;
					}
					for (int l = num2; l < GM.MyData.getPublishedBoxMax(); l++)
					{
						GM.MyData.avatarData.publishedAvatar[l] = "";
					}
					mainController.saveMydata();
					reList();
					base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
				}
				list.Clear();
				list = null;
			}
		}, GM.message[192]);
	}

	public void setDragCard(int id, Vector3 xy)
	{
		// A drag starts only from a non-empty slot of the current box; on an empty slot both drag
		// flags stay false.
		bool flag = false;
		nowDrag = false;
		nowDrag2 = false;
		if (nowSelectedTab == 0)
		{
			if (!string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[id]))
			{
				flag = true;
			}
		}
		else if (!string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[id]))
		{
			flag = true;
		}
		if (flag)
		{
			dragCard.SetActive(value: true);
			dragCard.transform.position = xy;
			dragStartId = id;
			nowDrag = true;
			nowDrag2 = true;
			// The floating card copies the source card's name, colour and any thumbnail, and the
			// source card is then blanked so the card appears lifted out of the grid.
			dragCard.transform.Find("name").GetComponent<Text>().text = base.transform.Find("filebox/GridGroup/card" + id + "/name").GetComponent<Text>().text;
			dragCard.transform.GetComponent<Image>().color = base.transform.Find("filebox/GridGroup/card" + id).GetComponent<Image>().color;
			if (base.transform.Find("filebox/GridGroup/card" + id + "/image").gameObject.activeSelf)
			{
				dragCard.transform.Find("image").GetComponent<RawImage>().texture = base.transform.Find("filebox/GridGroup/card" + id + "/image").GetComponent<RawImage>().texture;
				dragCard.transform.Find("image").gameObject.SetActive(value: true);
			}
			else
			{
				dragCard.transform.Find("image").gameObject.SetActive(value: false);
			}
			hideCard(base.transform.Find("filebox/GridGroup/card" + id).gameObject);
		}
	}

	public void setDragMove(Vector3 xy)
	{
		if (nowDrag)
		{
			dragCard.transform.position = xy;
		}
	}

	/// <summary>
	/// While dragging near the screen edges, the list auto-scrolls faster the nearer the pointer is
	/// to the edge.
	/// </summary>
	public void scrollPos(Vector3 xy)
	{
		// yper is the pointer's height as a fraction of the screen. Values outside the open range
		// 0 to 1 do not scroll, which also prevents division by zero below.
		yper = xy.y / GM.screenVertical;
		if (!(yper > 0f) || !(yper < 1f))
		{
			return;
		}
		if (yper < 0.15f)
		{
			// Below 0.15, the offset grows by 0.15/yper*10 each call; at yper 0.05 that is 30
			// units. It is capped at listBoxSize minus the visible height, ScreenHeight-600.
			ny = base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y + 0.15f / yper * 10f;
			if (ny > listBoxSize - (GM.ScreenHeight - 600f))
			{
				ny = listBoxSize - (GM.ScreenHeight - 600f);
			}
			base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, ny);
		}
		else if (yper > 0.58f)
		{
			// Above 0.58, the offset shrinks by 0.58/(1-yper)*10 each call; at yper 0.9 that is 58
			// units. It never goes below 0.
			ny = base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition.y - 0.58f / (1f - yper) * 10f;
			if (ny < 0f)
			{
				ny = 0f;
			}
			base.transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, ny);
		}
	}

	public void endDragCard(int id)
	{
		if (nowDrag)
		{
			dragCard.SetActive(value: false);
			// A card released on its own slot is redrawn here, because droppedCard makes no change
			// when the target is the source slot.
			if (id == dragStartId)
			{
				renewCard(dragStartId);
			}
			nowDrag = false;
		}
	}

	public void droppedCard(int id)
	{
		if (nowDrag2)
		{
			if (nowSelectedTab == 0)
			{
				if (id != dragStartId)
				{
					// The folder name moves only into an empty slot, and the source slot is
					// cleared, so slots are never swapped or overwritten. If the target is
					// occupied, only the source card is redrawn.
					if (string.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[id]))
					{
						GM.MyData.avatarData.myAvatar[id] = GM.MyData.avatarData.myAvatar[dragStartId];
						GM.MyData.avatarData.myAvatar[dragStartId] = "";
						mainController.saveMydata();
						renewCard(dragStartId);
						renewCard(id);
					}
					else
					{
						renewCard(dragStartId);
					}
				}
			}
			else if (id != dragStartId)
			{
				if (string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[id]))
				{
					GM.MyData.avatarData.publishedAvatar[id] = GM.MyData.avatarData.publishedAvatar[dragStartId];
					GM.MyData.avatarData.publishedAvatar[dragStartId] = "";
					mainController.saveMydata();
					renewCard(dragStartId);
					renewCard(id);
				}
				else
				{
					renewCard(dragStartId);
				}
			}
			nowDrag2 = false;
		}
	}

	/// <summary>
	/// On confirmation, the help page opens in the system browser.
	/// </summary>
	public void clickHelp()
	{
		mainController.mainDialog.view(delegate(bool success)
		{
			if (success)
			{
				Application.OpenURL("http://help.example/help");
			}
		}, GM.message[293]);
	}

	public void OnEquiptPanelClose()
	{
		// Only the portable market is refreshed, and only while it is active, so that it shows
		// updated thumbnails and purchases after the equip panel closes.
		if (winMarket_Portable.gameObject.activeSelf)
		{
			winMarket_Portable.UpdateThumbnail();
			winMarket_Portable.UpdatePurchasedList();
		}
	}
}
