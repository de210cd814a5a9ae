/*
 * Shows the details of one dungeon card in a Unity window and acts on it. The actions are play,
 * fork (copy into a local slot), rate or report, favorite the dungeon or its builder, view a
 * first-clear ranking, and jump to searches by user or tag. showStart stores the card and its
 * extended data, resets the link flags and fills every field through setInformation before showing
 * the window. hideDone runs after the window closes and reads whichever link flag a click set,
 * then asks the parent playDungeonList either to re-search or to close the detail window. The
 * local favorite, play and record databases are opened and closed inside each method that uses
 * them. Gold is taken for play and fork only after the dungeon data is available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Crypt;
using MsgPack;

/// <summary>
/// Detail window for a single dungeon card; card and extcard must be set by showStart before any
/// other method reads them.
/// </summary>
public class playWinCardDetail : _WINbase {
	public playDungeonList playDungeonListRef;
	public GameObject playDungeonList;
	public ReportView reportView;
	public GameObject btnReport;
	/// <summary>
	/// These three flags are set by the link clicks and read once in hideDone, in the order user
	/// name, original author, tag; showStart clears them all.
	/// </summary>
	bool userNameLink = false;
	bool originalLink = false;
	bool tagLink = false;
	/// <summary>
	/// Tag text to search for when tagLink is set; hideDone empties it after use.
	/// </summary>
	string linkString = "";

	public GameObject makeListPanel;
	dungeonCard card;
	extendCard extcard;
	bool favDungeon = false;
	bool favBuilder = false;
	/// <summary>
	/// Tags parsed from the card comment; clickTag indexes it with the number given to each tag
	/// button, so button order must match list order.
	/// </summary>
	List<string> tagList;
	/// <summary>
	/// True while the ranking panel is open or sliding closed; it keeps clickRankingList from
	/// building a second list.
	/// </summary>
	bool nowShowRanking = false;
	/// <summary>
	/// Set while a favorite toggle is running so a second click in the same call is ignored.
	/// </summary>
	bool favlock = false;


	/// <summary>
	/// Entry point. The card and extcard are stored before setInformation because it reads both. A
	/// null thumbnail hides the image object instead of showing an empty texture. The input scene
	/// is set to -1 here, and showDone later sets it to 3, which MyUpdate compares against.
	/// </summary>
	public void showStart(dungeonCard card, extendCard extcard, Texture thumb) {
		Debug.Log("ID: " + card.getName());
		favlock = false;
		this.card = card;
		this.extcard = extcard;
		linkString = "";

		userNameLink = false;
		originalLink = false;
		tagLink = false;
		rankingHideFast();

		if (thumb != null) {
			transform.Find("infobox/image").gameObject.SetActive(true);
			transform.Find("infobox/image").GetComponent<RawImage>().texture = thumb;
		} else {
			transform.Find("infobox/image").gameObject.SetActive(false);
		}
		setInformation();
		btnReport.SetActive(false);
		show();
		mainController.IC.moveScene(-1);
	}

	/// <summary>
	/// Only swaps the stored card; the displayed fields stay as they were until setInformation is
	/// called again.
	/// </summary>
	public void showStartBackFromEdit(dungeonCard card) {
		this.card = card;
	}

	/// <summary>
	/// Makes this window's scene the active input scene and puts the cursor on the Play button, so
	/// controller input only reaches it once showing is done.
	/// </summary>
	public override void showDone() {
		sceneID = 3;
		mainController.IC.moveScene(3);
		mainController.IC.moveCursor(transform.Find("infobox/btnPlay").GetComponent<controllerButton>());
	}

	/// <summary>
	/// Every link click sets its flag and then calls this; the search itself happens later in
	/// hideDone.
	/// </summary>
	public void hideStart() {
		mainController.IC.moveScene(-1);
		hide();
	}

	/// <summary>
	/// Tag buttons are destroyed here because setTag adds new ones on each show and would otherwise
	/// stack them.
	/// </summary>
	public override void hideDone() {
		foreach (Transform child in transform.Find("infobox/tagList/tagGroup").transform) {
			GameObject.Destroy(child.gameObject);
		}

		if (userNameLink) {
			transform.parent.GetComponent<playDungeonList>().reSearch("@" + card.userID,card.userName);
		} else if (originalLink) {
			transform.parent.GetComponent<playDungeonList>().reSearch("@" + card.originalUserID,card.originalUserName);
		} else if (tagLink) {
			transform.parent.GetComponent<playDungeonList>().reSearch("#" + linkString);
			linkString = "";
		} else {
			transform.parent.GetComponent<playDungeonList>().closeDetailWin();
		}
	}

	/// <summary>
	/// Input is read only when no dialogue or black screen is up and this window's scene is the
	/// current input scene. Page buttons jump the comment 100 units. The right stick past ±0.35
	/// moves it 8 units per frame, and both checks can act in the same frame.
	/// </summary>
	public override void MyUpdate() {
		if (!GC.dialogueON && !GM.blackScreenON && sceneID == inputController.scene) {
			if (GC.Player0.GetButtonUp("pagenext")) {
				commentScroll(100);
			} else if (GC.Player0.GetButtonUp("pageprev")) {
				commentScroll(-100);
			}
			if (GC.Player0.GetAxis("RVIRTICAL1") < -0.35f) {
				commentScroll(8);
			} if (GC.Player0.GetAxis("RVIRTICAL1") > 0.35f) {
				commentScroll(-8);
			}

		}
	}

	/// <summary>
	/// Adds value to the comment text's anchored y and forces x to 0; there is no clamp, so
	/// repeated scrolling can move the text out of view.
	/// </summary>
	void commentScroll(float value) {
		transform.Find("infobox/combox/comment").GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, transform.Find("infobox/combox/comment").GetComponent<RectTransform>().anchoredPosition.y + value);
	}

	public void setInformation() {
		setInformation(false);
	}

	void setFavIcon() {
		transform.Find("infobox/favd/on").gameObject.SetActive(favDungeon);
		transform.Find("infobox/favb/on").gameObject.SetActive(favBuilder);
	}

	/// <summary>
	/// Type 1 favorites are keyed by dungeon id and type 0 by builder id; int.Parse throws a
	/// FormatException if userID is not an integer string.
	/// </summary>
	public void setInformation(bool clear) {
		#region お気に入りボタン
		connectFavDB cf = new connectFavDB();
		favDungeon = cf.isFavorit(card.id,1);
		favBuilder = cf.isFavorit(int.Parse(card.userID),0);
		cf.close();
		setFavIcon();
		#endregion

		connectDB c = new connectDB();
		// Rating is allowed only after the local database has recorded at least one play of this
		// dungeon.
		if (c.getPlay(card.id) > 0) {
			transform.Find("infobox/starBtn").GetComponent<Button>().interactable = true;
		} else {
			transform.Find("infobox/starBtn").GetComponent<Button>().interactable = false;
		}

		// The send button is disabled once getStar returns 16 or more for this dungeon.
		if (c.getStar(card.id) >= 16) {
			transform.Find("infobox/sendBtn").GetComponent<Button>().interactable = false;
		} else {
			transform.Find("infobox/sendBtn").GetComponent<Button>().interactable = true;
		}

		//ボタンの初期位置をすべてこの場所に
		transform.Find("infobox/btnShare").GetComponent<controllerButton>().right = transform.Find("infobox/btnPlay").GetComponent<controllerButton>();
		// Each show resets the Play/Share navigation links, the Play button's position and size,
		// and hides Fork, so layout changes from an earlier card do not carry over.
		transform.Find("infobox/btnPlay").GetComponent<controllerButton>().left = transform.Find("infobox/btnShare").GetComponent<controllerButton>();
		transform.Find("infobox/btnPlay").GetComponent<controllerButton>().left = transform.Find("infobox/btnShare").GetComponent<controllerButton>();
		transform.Find("infobox/btnShare").GetComponent<controllerButton>().right = transform.Find("infobox/btnPlay").GetComponent<controllerButton>();
		transform.Find("infobox/btnPlay").GetComponent<RectTransform>().anchoredPosition = new Vector2(522f, -702f);
		transform.Find("infobox/btnFork").gameObject.SetActive(false);

		transform.Find("infobox/btnPlay").GetComponent<RectTransform>().sizeDelta = new Vector2(700f, 120f);

		transform.Find("infobox/id/tx").GetComponent<Text>().text = card.id.ToString();
		c.close();

		transform.Find("infobox/firstTime/name").GetComponent<Text>().text = "";
		transform.Find("infobox/firstTime/name").gameObject.SetActive(false);
		transform.Find("infobox/rankClick").gameObject.SetActive(false);
		// stringData[0] is shown as the first clearer's name, and stringData[1] is compared with
		// the player's own id further down. Both are read only when the list holds at least two
		// entries.
		if (extcard.stringData.Count > 1 && !string.IsNullOrEmpty(extcard.stringData[1])) {
			transform.Find("infobox/firstTime/name").GetComponent<Text>().text = extcard.stringData[0];
			transform.Find("infobox/firstTime/name").gameObject.SetActive(true);
			if (!GM.CHINESEREVIEW) {
				transform.Find("infobox/rankClick").gameObject.SetActive(true);
			}
		}
		// With an original author line shown, the comment box shrinks from 220 to 185 high and
		// moves from y -174 to -210 to make room for it.
		string originalName = "";
		if (card.originalUserName != "" && card.originalUserName != null) {
			originalName = GM.message[207] + card.originalUserName;
			transform.Find("infobox/original/name").GetComponent<Text>().text = originalName;
			transform.Find("infobox/original").gameObject.SetActive(true);
			transform.Find("infobox/combox").GetComponent<RectTransform>().sizeDelta = new Vector2(460f, 185f);
			transform.Find("infobox/combox").GetComponent<RectTransform>().anchoredPosition = new Vector2(189f, -210f);
		} else {
			transform.Find("infobox/original").gameObject.SetActive(false);
			transform.Find("infobox/combox").GetComponent<RectTransform>().sizeDelta = new Vector2(460f, 220f);
			transform.Find("infobox/combox").GetComponent<RectTransform>().anchoredPosition = new Vector2(189f, -174f);
		}
		
		transform.Find("infobox/name").GetComponent<Text>().text = card.name;
		setTag();
		transform.Find("infobox/creator").GetComponent<Text>().text = GM.message[219];
		transform.Find("infobox/playCount").GetComponent<Text>().text = GM.message[220];
		transform.Find("infobox/deathCount").GetComponent<Text>().text = GM.message[221];
		transform.Find("infobox/clearCount").GetComponent<Text>().text = GM.message[222];
		transform.Find("infobox/clearAv").GetComponent<Text>().text = GM.message[223];
		transform.Find("infobox/clearTime").GetComponent<Text>().text = GM.message[224];
		transform.Find("infobox/mapsize").GetComponent<Text>().text = GM.message[225];
		transform.Find("infobox/myBest").GetComponent<Text>().text = GM.message[(int)GM.messageCode.MY_BEST];
		transform.Find("infobox/starBtn/tx").GetComponent<Text>().text = GM.message[226];
		transform.Find("infobox/btnPlay/tx").GetComponent<Text>().text = GM.message[227];
		transform.Find("infobox/btnFork/tx").GetComponent<Text>().text = GM.message[228];

		// A free card shows the same free label on both Play and Fork.
		if (card.price == 0) {
			transform.Find("infobox/btnPlay/price/tx").GetComponent<Text>().text = GM.message[110];
			transform.Find("infobox/btnFork/price/tx").GetComponent<Text>().text = GM.message[110];
		} else {
			// When counter[9] is positive the play price is discounted. For example, price 10 with
			// a rate of 0.75 gives ceil(7.5) = 8, labelled 25%. The fork price is always five
			// times the undiscounted price.
			if (GM.MyData.counter[9] > 0) {
				transform.Find("infobox/btnPlay/price/tx").GetComponent<Text>().text = Mathf.CeilToInt(card.price * GM.MyData.getPlayGoldRate()).ToString() + "<size=30>(" + ((1f - GM.MyData.getPlayGoldRate()) * 100f) + "%" + GM.message[617] + ")</size>";
			} else {
				transform.Find("infobox/btnPlay/price/tx").GetComponent<Text>().text = card.price.ToString();
			}
			transform.Find("infobox/btnFork/price/tx").GetComponent<Text>().text = (card.price*5).ToString();
		}
		Debug.Log("<color=yellow>" + "name: " + card.userName + "</color>");
		transform.Find("infobox/creator/tx").GetComponent<Text>().text = card.userName;
		transform.Find("infobox/playCount/tx").GetComponent<Text>().text = card.playCount.ToString();
		// The death count is plays minus clears.
		transform.Find("infobox/deathCount/tx").GetComponent<Text>().text = (card.playCount - card.clearCount).ToString();
		transform.Find("infobox/clearCount/tx").GetComponent<Text>().text = "(" + card.clearCount.ToString() + ")";
		// The percentage is the share of plays that did not clear, floored. For example, 8 plays
		// and 3 clears give 5/8 = 62.5, shown as 62%. The playCount guard avoids dividing by zero.
		if (card.playCount > 0) {
			transform.Find("infobox/clearAv/tx").GetComponent<Text>().text = (Mathf.Floor((float)(card.playCount - card.clearCount) / (float)card.playCount * 100)).ToString() + "%";
		} else {
			transform.Find("infobox/clearAv/tx").GetComponent<Text>().text = "-";
		}
		if (card.avaragePlayTime > 0) {
			transform.Find("infobox/clearTime/tx").GetComponent<Text>().text = Mathf.Floor((card.avaragePlayTime / 100 / 60)).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText(card.avaragePlayTime / 100 % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(card.avaragePlayTime % 100, 2);
		} else {
			transform.Find("infobox/clearTime/tx").GetComponent<Text>().text = "-";
		}
		if (card.firstPlayTime > 0) {
			transform.Find("infobox/firstTime/tx").GetComponent<Text>().text = Mathf.Floor((card.firstPlayTime / 100 / 60)).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText(card.firstPlayTime / 100 % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(card.firstPlayTime % 100, 2);
		} else {
			transform.Find("infobox/firstTime/tx").GetComponent<Text>().text = "-";
		}

		// getFastest returns -1 when no local best exists. If the player is the first clearer
		// (stringData[1] equals their id), the first clear time is stored as their local best so
		// it shows from then on.
		connectRecordDB cr = new connectRecordDB();
		int record = cr.getFastest(card.id);
		if (record == -1) {
			if (extcard.stringData.Count > 1 && extcard.stringData[1] == GM.MyData.GetMyId()) {
				Debug.Log("更新");
				record = card.firstPlayTime;
				cr.setFastest(card.id, record);
			}
		}
		cr.close();

		if (record != -1) {
			// Times are in hundredths of a second. For example, 12345 becomes 12345/100 = 123
			// seconds, 123/60 = 2 minutes, 123%60 = 3 shown as 03, and 12345%100 = 45.
			transform.Find("infobox/myBest/tx").GetComponent<Text>().text = Mathf.Floor((record / 100 / 60)).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText(record / 100 % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(record % 100, 2);
		} else {
			transform.Find("infobox/myBest/tx").GetComponent<Text>().text = "-";
		}

		transform.Find("infobox/mapsize/tx").GetComponent<Text>().text = card.mapSizeX + "x" + card.mapSizeY;
		// The star bar width scales with the rating out of 5; 3.5 stars gives 100 × 0.7 = 70
		// units.
		transform.Find("infobox/star").GetComponent<RectTransform>().sizeDelta = new Vector2(100f * (card.star / 5f), 17f);
	}

	public void ClickReport() {
		reportView.Show(card.id.ToString(), false);
	}

	/// <summary>
	/// Cards made with a newer app version are refused before any gold check. The gold check uses
	/// the discounted price. Inside the loading panel callback, a cached dungeon is charged and
	/// started at once. Otherwise the data is downloaded and getDungeonCallback charges and starts
	/// it, so a failed download costs nothing.
	/// </summary>
	public void clickPlay() {
		Debug.Log("VERSION card:" + card.version + "  app:" + GM.VERSION);
		if (card.version > GM.VERSION) {
			mainController.mainMessage.view(GM.message[532], true);
			return;
		}
		if (GM.MyData.gold >= Mathf.CeilToInt(card.price * GM.MyData.getPlayGoldRate())) {

			GM.deepLinkOK = false;

			GC.loadingPanel.show(() =>
			{
				if (playDungeonListRef.checkCache()) {
					Debug.Log("CACHE START");
					GM.MyData.gold -= Mathf.CeilToInt(card.price * GM.MyData.getPlayGoldRate());
					playDungeonListRef.setGold();
					playDungeonListRef.startDungeon();
					return;
				}
				Debug.Log("CONNECT START");
				playDungeonListRef.manageCacheFolder();
				IEnumerator coroutine = GC.mainController.api.getDungeon(card.id, card.editable, getDungeonCallback, getDungeonErrorCallback);
				StartCoroutine(coroutine);
			});
			
		} else {
			mainController.mainMessage.view(GM.message[5], true);
		}
	}

	public void getDungeonCallback() {
		GM.MyData.gold -= Mathf.CeilToInt(card.price * GM.MyData.getPlayGoldRate());
		playDungeonListRef.startDungeon();
	}

	/// <summary>
	/// Shows the error message and hides the loading panel only when that message is dismissed.
	/// </summary>
	public void getDungeonErrorCallback() {
		mainController.mainMessage.view(
			(bool a) => {
				GC.loadingPanel.hide();
			}, GM.message[187]
		);
	}

	/// <summary>
	/// When rating is not allowed the click only re-places the cursor.
	/// </summary>
	public void clickStarBtn() {
		if(transform.Find("infobox/starBtn").GetComponent<Button>().interactable) {
			transform.Find("starWin").GetComponent<playWinSetStar>().showStart(card.id);
		} else {
			mainController.IC.moveCursor();
		}
	}

	/// <summary>
	/// Input scene is set to -1 while the confirm dialog is open. Confirming opens the report view,
	/// and cancelling returns the cursor to the send button.
	/// </summary>
	public void clickSendBtn() {
		if (transform.Find("infobox/sendBtn").GetComponent<Button>().interactable) {
			mainController.IC.moveScene(-1);
			mainController.mainDialog.view((bool ok) => {
				if (ok) {
					ClickReport();
				} else {
					mainController.IC.moveCursor(transform.Find("infobox/sendBtn").GetComponent<controllerButton>());
				}
			}, GM.message[582]);
		} else {
			mainController.IC.moveCursor();
		}
	}

	/// <summary>
	/// Fork flow: check gold for five times the price, confirm, then pick a slot in makeListPanel.
	/// A negative slot id means the pick was cancelled. An empty slot is copied into directly. A
	/// filled slot needs a second confirmation, after which the old card is deleted before copyCard
	/// writes the new one.
	/// </summary>
	public void clickFork() {
		if (GM.MyData.gold >= card.price*5) {
			mainController.mainDialog.view((bool success) => {
				if (success) {
					makeListPanel.SetActive(true);
					makeListPanel.GetComponent<makeListPanel>().showStart(false);

					makeListPanel.GetComponent<makeListPanel>().selectHeaderStart((int selectID) => {
						if (selectID >= 0) {
							if (string.IsNullOrEmpty(GM.MyData.myBox[selectID])) {
								Debug.Log(selectID);
								copyCard(selectID, card, () =>
								mainController.mainMessage.view((bool ok) => {
									makeListPanel.GetComponent<makeListPanel>().hideStart();
									// The copy's gold is taken locally and reported to the server
									// only after the success message is closed, and copyCard shows
									// that message only once the copy is in its slot.
									playDungeonListRef.reduceGold(card.price*5);
									StartCoroutine(GC.mainController.api.payFromFork(card.id));
								}, GM.message[206]));
								
							} else {
								mainController.mainDialog.view((bool ok) => {
									if (ok) {
										dungeonCard edittgtcard = makeListPanel.GetComponent<makeListPanel>().loadLocalFile(GM.MyData.myBox[selectID]);
										if (edittgtcard != null) {
											edittgtcard.delete();
											edittgtcard = null;
										}

										copyCard(selectID, card, () =>
										mainController.mainMessage.view((bool okview) => {
											makeListPanel.GetComponent<makeListPanel>().hideStart();
											playDungeonListRef.reduceGold(card.price*5);
											StartCoroutine(GC.mainController.api.payFromFork(card.id));
										}, GM.message[206]));
									} else {
										makeListPanel.GetComponent<makeListPanel>().hideStart();
									}
								}, GM.message[182]);
							}
						} else {
							makeListPanel.GetComponent<makeListPanel>().hideStart();
						}

					},GM.message[183], 0, true);
				}
			}, GM.message[205]);
		} else {
			mainController.mainMessage.view(GM.message[5], true);
		}
	}

	/// <summary>
	/// Downloads the dungeon into a folder named after the card, then moves it to the card prefix
	/// plus the current Unix time. Next it decrypts and unpacks card.bin, turns the card into an
	/// unpublished local copy, re-saves the card and map, and registers the copy in the chosen
	/// slot. copied runs only at the very end. An IOException is logged and a missing card.bin or
	/// map.bin deletes the download folder, and in both cases no gold is taken.
	/// </summary>
	public void copyCard(int selectID, dungeonCard card, System.Action copied) {
		string prefix = GM.getPath() + card.getName() + "/";
		IEnumerator coroutine = GC.mainController.api.getDungeon(card.id, card.editable, prefix, () => {

			MsgPack.ObjectPacker packer = new ObjectPacker();
			Crypt.AES decoder = new Crypt.AES();

			if (File.Exists(prefix + "card.bin") && File.Exists(prefix + "map.bin"))
			{

				try {
					string pre = card.getPrefix();
					long time = timeUtil.getUnixTime(System.DateTime.Now);
					string convdestination = GM.getPath() + pre + time + "/";
					// The folder name built from prefix and Unix time is also written as dateMake
					// on both the card and the map, so they stay paired.
					Directory.Move(prefix, convdestination);

					byte[] encryptedGet = File.ReadAllBytes(convdestination + "card.bin");
					byte[] decodeResultbytes = decoder.DecryptAESLocal(encryptedGet);
					dungeonCard cardData = new dungeonCard();
					cardData = packer.Unpack<dungeonCard>(decodeResultbytes);
					cardData.filename = "card";
					cardData.prefix = pre;
					cardData.dateMake = time;
					// Keeps credit with the first author. If the downloaded card has no original
					// author, the card's own author becomes the original. Otherwise the card's
					// original author is carried over.
					if (string.IsNullOrEmpty(cardData.originalUserName)) {
						Debug.Log("ok " + card.userName);
						cardData.originalUserName = card.userName;
						cardData.originalUserID = card.userID;
					} else {
						cardData.originalUserName = card.originalUserName;
						cardData.originalUserID= card.originalUserID;
					}

					// Id -1 and zeroed stats, rating, activity and permit mark the copy as a new
					// local dungeon with no server history.
					cardData.id = -1;
					cardData.active = false;
					cardData.playCount = 0;
					cardData.clearCount = 0;
					cardData.avaragePlayTime = 0;
					cardData.favoriteCount = 0;
					cardData.dateLastPlay = 0;
					cardData.star = 0f;
					cardData.permit = false;

					cardData.save();

					// The map object is built from the saved cardData, then replaced by unpacking
					// its load() bytes, and gets the same time and prefix as the card.
					mapDataLocal mapData = new mapDataLocal(cardData);
					mapData = packer.Unpack<mapDataLocal>(mapData.load());
					mapData.dateMake = time;
					mapData.prefix = pre;

					mapData.save();

					// The slot is filled and MyData saved only after both files are written, so
					// the slot never names a half-made copy.
					GM.MyData.myBox[selectID] = cardData.getName();

					mainController.saveMydata();
					makeListPanel.GetComponent<makeListPanel>().renewCard(selectID);
					copied();
				} catch (IOException e) {
					Debug.LogError(e.Message);
				}

			} else {
				makeListPanel.GetComponent<makeListPanel>().deleteFolder(GM.getPath() + card.getName());
			}


		}, getDungeonErrorCallback);
		StartCoroutine(coroutine);
	}

	public void clickShare() {
		string shareText = TextHelper.DungeonShareText(card);
		SharingHelper.Instance.SetSharingInfo(card, shareText, true, false);
		SharingHelper.Instance.Show();
	}

	public void clickUserName() {
		userNameLink = true;
		hideStart();
	}

	public void clickUserOriginalName() {
		originalLink = true;
		hideStart();
	}

	/// <summary>
	/// Tags come from the card comment. The group width is reserved for every tag at 156 units
	/// each, but at most three buttons are made, because the loop stops once i reaches 3. Each tag
	/// that gets a button has "#tag" removed from the displayed comment, so tags past the third
	/// stay in the text.
	/// </summary>
	public void setTag() {
		if (tagList == null) {
			tagList = new List<string>();
		} else {
			tagList.Clear();
		}

		string text = card.comment;

		//2020/02/06 複数のタグを登録できるように変更+タグ検索追加
		tagList = apiController.getTagListFromString(text);
		transform.Find("infobox/tagList/tagGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		transform.Find("infobox/tagList/tagGroup").GetComponent<RectTransform>().sizeDelta = new Vector2(tagList.Count * 156, 0);

		int i = 0;
		GameObject preset = (GameObject)Resources.Load("UIparts/tagmini");
		foreach (var tag in tagList) {
			GameObject newTag = Instantiate(preset, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			newTag.transform.SetParent(transform.Find("infobox/tagList/tagGroup").transform);
			newTag.transform.localScale = new Vector3(1f, 1f, 1f);
			newTag.transform.localPosition = Vector3.zero;
			newTag.transform.Find("tx").GetComponent<Text>().text = tag;
			text = text.Replace("#" + tag, "");

			newTag.GetComponent<wordBtn>().initializeTagDetail(i);
			newTag.name = "tag" + i;
			i++;
			if (i > 2)
				break;
		}
		Text textTag = transform.Find("infobox/combox/comment").GetComponent<UnityEngine.UI.Text>();
		if (textTag != null) {
			textTag.text = text;
			textTag.rectTransform.anchoredPosition = new Vector2(0, 0);
		}
	}

	/// <summary>
	/// id is the index passed to initializeTagDetail, which matches the tag's position in tagList.
	/// </summary>
	public void clickTag(int id) {
		tagLink = true;
		linkString = tagList[id];
		hideStart();
	}

	/// <summary>
	/// Copies the card id to the clipboard with a leading asterisk.
	/// </summary>
	public void clickID() {
		mainController.copyClipBoard("*" + card.id.ToString());
	}

	/// <summary>
	/// Starts the ranking request and slides the panel in from x 640 to 45 over 0.35 seconds.
	/// </summary>
	public void clickRankingList() {
		if (!nowShowRanking) {
			nowShowRanking = true;
			setRankin10();
			transform.Find("infobox/ranking").gameObject.SetActive(true);
			transform.Find("infobox/ranking/rankbase").GetComponent<RectTransform>().anchoredPosition = new Vector2(640f, 0f);
			LeanTween.move(transform.Find("infobox/ranking/rankbase").GetComponent<RectTransform>(), new Vector2(45f, 0f), 0.35f).setEase(LeanTweenType.easeOutQuad);

		}
	}

	public void pushRnakingButton() {
	}

	/// <summary>
	/// Ties share a rank because rankview changes only when a time is greater than the previous
	/// one. For example, times 500, 500 and 700 show ranks 1, 1 and 3. Rows sit at y -45 - 46 ×
	/// index, and medal icons i1 to i3 are shown for ranks up to 3. Faded empty rows pad the list
	/// to 10, and none are added when 10 or more entries arrive. Both failure callbacks only hide
	/// the connecting indicator.
	/// </summary>
	private void setRankin10() {
		transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(true);
		IEnumerator coroutine = GC.mainController.api.getFirsterList(card.id, (List<firster> firsterList) => {
			Debug.Log("成功 " + firsterList.Count);
			GameObject preset = (GameObject)Resources.Load("UIParts/rankfast");
			transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(false);
			int rank = 0;
			int rankview = 1;
			int prev = 0;
			foreach (var firster in firsterList) {
				if (prev < firster.playTime) {
					rankview = rank + 1;
				}
				Debug.Log(firster.userID + " : " + firster.name + " / " + firster.playTime.ToString());
				GameObject newobj = Instantiate(preset, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				newobj.transform.SetParent(transform.Find("infobox/ranking/rankbase/ranklist").gameObject.transform);
				newobj.transform.localScale = new Vector3(1f, 1f, 1f);
				newobj.transform.localPosition = Vector3.zero;
				newobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(251f, -45f - 46f * rank);
				newobj.transform.Find("rankno").GetComponent<Text>().text = rankview.ToString();
				if (string.IsNullOrEmpty(firster.name)) {
					firster.name = "No Name";
				}
				newobj.transform.Find("name").GetComponent<Text>().text = firster.name;
				newobj.transform.Find("time").GetComponent<Text>().text = Mathf.Floor((firster.playTime / 100 / 60)).ToString() + GM.message[(int)GM.messageCode.TIME_MIN] + GM.zeroText(firster.playTime / 100 % 60, 2) + GM.message[(int)GM.messageCode.TIME_SEC] + GM.zeroText(firster.playTime % 100, 2);
				if (rankview <= 3)
					newobj.transform.Find("i" + rankview).gameObject.SetActive(true);
				prev = firster.playTime;
				rank++;
			}
			for (int i = rank; i < 10; i++) {
				GameObject newobj = Instantiate(preset, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
				newobj.transform.SetParent(transform.Find("infobox/ranking/rankbase/ranklist").gameObject.transform);
				newobj.transform.localScale = new Vector3(1f, 1f, 1f);
				newobj.transform.localPosition = Vector3.zero;
				newobj.GetComponent<RectTransform>().anchoredPosition = new Vector2(251f, -45f - 46f * i);
				newobj.GetComponent<Image>().color = new Color(1, 1, 1, 0.4f);
			}

		}, () => {
			transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(false);
			Debug.Log("error");
		}, () => {
			transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(false);
			Debug.Log("error");
		});
		StartCoroutine(coroutine);
	}

	/// <summary>
	/// Slides the panel back to x 640 over 0.2 seconds; rankingEnd then clears the state and the
	/// rows.
	/// </summary>
	public void clickCloseRankingList() {
		if (nowShowRanking) {
			transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(true);
			LeanTween.move(transform.Find("infobox/ranking/rankbase").GetComponent<RectTransform>(), new Vector2(640f, 0f), 0.2f).setOnComplete(rankingEnd).setEase(LeanTweenType.easeInQuad);
		}
	}

	void rankingEnd() {
		transform.Find("infobox/ranking").gameObject.SetActive(false);
		nowShowRanking = false;
		delRankList();
	}

	/// <summary>
	/// Closes the ranking at once without waiting for the tween, so a newly shown card never starts
	/// with an old list open.
	/// </summary>
	void rankingHideFast() {
		transform.Find("infobox/ranking").gameObject.SetActive(false);
		LeanTween.move(transform.Find("infobox/ranking/rankbase").GetComponent<RectTransform>(), new Vector2(640f, 0f), 0.8f);
		nowShowRanking = false;
		delRankList();
	}

	/// <summary>
	/// Hides the connecting indicator and destroys every ranking row, so each opening builds its
	/// list from scratch.
	/// </summary>
	void delRankList() {
		transform.Find("infobox/ranking/rankbase/connect").gameObject.SetActive(false);
		foreach (Transform child in transform.Find("infobox/ranking/rankbase/ranklist").transform) {
			GameObject.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Adding a builder (type 0) needs the current count to be below getFavoritMax; removing has no
	/// limit. favBuilder flips only when the database was actually changed, then the icons are
	/// refreshed.
	/// </summary>
	public void clickFavBulder() {
		if (!favlock) {
			favlock = true;
			connectFavDB cf = new connectFavDB();
			if (!favBuilder) {
				if (cf.countFavorit(0) < GM.MyData.getFavoritMax()) {
					cf.setFavorit(int.Parse(card.userID), card.userName, "", 0);
					favBuilder = !favBuilder;
				} else {
					mainController.mainMessage.view(GM.message[591], true);
				}
			} else {
				cf.removeFavorit(int.Parse(card.userID), 0);
				favBuilder = !favBuilder;

			}
			cf.close();
			setFavIcon();
			favlock = false;
			mainController.IC.moveCursor();
		}
	}

	/// <summary>
	/// Same as the builder toggle but for the dungeon (type 1). It also sends a like or unlike
	/// request whose callback does nothing, so the local state does not depend on that request's
	/// result.
	/// </summary>
	public void clickFavDungeon() {
		if (!favlock) {
			favlock = true;
			connectFavDB cf = new connectFavDB();
			if (!favDungeon) {
				if (cf.countFavorit(1) < GM.MyData.getFavoritMax()) {
					cf.setFavorit(card.id, card.userName, card.name, 1);

					// 開発の世界のほうでもLike
					IdleQuestRequest.Instance.LikeDungeon(() => { }, card.id);
					
					favDungeon = !favDungeon;
				} else {
					mainController.mainMessage.view(GM.message[591], true);
				}
			} else {
				cf.removeFavorit(card.id, 1);
				favDungeon = !favDungeon;

				// 開発の世界でもUnlike
				IdleQuestRequest.Instance.UnlikeDungeon(() => { }, card.id);
			}
			cf.close();
			setFavIcon();
			favlock = false;
			mainController.IC.moveCursor();
		}
	}
}
