/*
 * Shows a scrollable grid of dungeon cards for one list: a named server list such as "new" or
 * "rank", a search term, or the local play history ("history"). showStart resets the layout and
 * the word history, and showDone starts loading through checkAndLoad. For "history", checkAndLoad
 * scans the local cache folders in a coroutine. For other lists it asks the api for one page and
 * keeps an encrypted MessagePack copy under temporaryCachePath/search, which is reused for five
 * minutes. makeList then rebuilds the card objects as "dc0", "dc1", …, and setController links
 * them into a navigation grid by those names. On odd pages only the first 28 cards get objects,
 * and an even page appends cards held in DungeonListHelper's buffers. clickCard, startDungeon and
 * backFromGame carry the chosen card into a game and record the result in connectDB, while
 * wordHistory is a stack of list and search steps that back navigation pops.
 */
using System.Collections; // 列挙型を使用するのに必要

using System.Collections.Generic; // List

using UnityEngine;    			// Unity全般
using UnityEngine.UI; 			// UIパーツ
using UnityEngine.SceneManagement;		// シーンマネージャ
using System;
using System.IO;

using MsgPack;
using Crypt;


public class playDungeonList : _UIbase {

	public long[] officialDungeonIDs;



	public GameObject playListPanel;
	public favoritPanel favoritPanel;

	public searchList dungeonSearchList;

	public playWinCardDetail playWinCardDetailRef;

	/// <summary>
	/// Set by showStart; makeList shows the help message for "history" or "official" only on the
	/// first build after that, then clears it.
	/// </summary>
	private bool firstView;


	//文字遷移履歴
	public List<wordHistoryData> wordHistory;

	/// <summary>
	/// Card picked by clickCard; startDungeon, backFromGame, sendStar, checkCache and clickShare
	/// all read it.
	/// </summary>
	private dungeonCard card;
	private extendCard extCard;


	/************************************
	リストを作る元の文字列
	 ***********************************/
	public string listName;


	/************************************
	リストを作る元の文字列
	 ***********************************/
	public string listSearchValue;

	/************************************
	リストのタイトル
	 ***********************************/
	public string titleName;

	/// <summary>
	/// Chooses the scene hideDone returns to: 22 with a favoritPanel reload when true, otherwise 1.
	/// </summary>
	private bool fromFavorit;


	/// <summary>
	/// Running checkAndLoadCacheCo, if any; it is stopped before a restart and in hideDone.
	/// </summary>
	private Coroutine listCoroutine;




	/// <summary>
	/// Index of the card opened in the detail window; closeDetailWin reselects "dc"+nowid, and
	/// startDungeon reads the matching extCards entry.
	/// </summary>
	private int nowid;

	/// <summary>
	/// Blocks repeated clickShare calls; only showStart and reSearch clear it.
	/// </summary>
	private bool screenlock;

	public void setGold(){
		transform.Find("gold").GetComponent<goldviewer> ().setMyGold ();
		// The second label shows GM.MyData.stepPower, formatted through GM.zeroText with 4 as its
		// second argument.
		transform.Find("niku/info").GetComponent<Text>().text = GM.zeroText(GM.MyData.stepPower,4);

	}
	public void reduceGold(int g){
		GM.MyData.reduceGold (g);
		transform.Find ("gold").GetComponent<goldviewer> ().setMyGold ();
	}

	/// <summary>
	/// Same as showStart, except that fav=true makes hideDone go back to the favourites scene and
	/// reload favoritPanel.
	/// </summary>
	public void showStartFromFav(string listName, string listSearchValue, int btnID){
		listCoroutine = null;
		showStart (listName, listSearchValue, btnID, true);
	}



	/// <summary>
	/// Entry for list names without a search term; the search value becomes "".
	/// </summary>
	public void showStart(string listName, int btnID){
		listCoroutine = null;
		showStart (listName, "", btnID, false);
	}


	public void showStart(string listName, string listSearchValue, int btnID){
		showStart (listName, listSearchValue, btnID, false);
	}

	public void showStart(string listName, string listSearchValue, int btnID, bool fav){
		fromFavorit = fav;
		//クリックした文字列をキーにダンジョンリストを表示
		clearWordHistory ();
		setBackButton ();

		// The first history entry has page 0, so the back button stays dimmed until a second entry
		// is pushed.
		setWordHistory (listName, listSearchValue, "", 0);
		firstView = true;
		// Paging buttons stay hidden until makeList sees maxPage > 1.
		transform.Find("pagebtn").gameObject.SetActive(false);
		this.listName = listName;
		this.listSearchValue = listSearchValue;

		changeWorldBtn ();

		transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2( GM.ScreenWidth , GM.ScreenHeight-230);

		titleName = setTitleName (listName);

		// setTitleName returns "" for "search", so a search list uses the search value itself as
		// its title.
		if (listName == "search") {


			titleName = listSearchValue;

			transform.Find ("share").gameObject.SetActive (false);
		} else {

			transform.Find ("share").gameObject.SetActive (false);

		}

		transform.Find("title").GetComponent<Text>().text= titleName;

		transform.Find("filebox/GridGroup").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		// The grid width is the number of whole 228-wide columns that fit, times 228, minus 18; a
		// 1920-wide screen gives 8 columns and 1806.
		transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = new Vector2((int)(GM.ScreenWidth/228)*228-18,900);


		// The history list prunes the cache folders before listing them and offers the cache-clear
		// button in place of the world button.
		if (listName == "history") {
			//キャッシュの整理
			manageCacheFolder();
			//マップのキャッシュをもとにリストを作る
			transform.Find ("chaceclear").gameObject.SetActive (true);
			transform.Find ("world").gameObject.SetActive (false);
			transform.Find ("chaceclear/Text").GetComponent<Text> ().text = GM.message [203];

		} else {
			transform.Find ("chaceclear").gameObject.SetActive (false);
			showWorldBtn ();
		}
		setLanguage ();
		setGold ();
		screenlock = false;
		show();

	}


	/// <summary>
	/// Runs once the panel has been shown; loading always starts from page 1.
	/// </summary>
	public override void showDone(){
		checkAndLoad();
		Debug.Log("showDone:playDungeonList");
	}


    /// <summary>
    /// Update reacts only while IC.scene equals sceneID, so moving IC to scene -1 stops input to
    /// this panel during the hide.
    /// </summary>
    public override void hideStart(){
		hide ();
		mainController.IC.moveScene (-1);
	}

	/// <summary>
	/// The cache-scan coroutine is stopped before the data is dropped, otherwise it would keep
	/// adding to a list that deleteAll has cleared.
	/// </summary>
	public override void hideDone(){
		if (listCoroutine != null) {
			StopCoroutine (listCoroutine);
			listCoroutine = null;
		}

		deleteAll();
		if (fromFavorit) {
			mainController.IC.moveScene (22);
			favoritPanel.reload (true);
		}else{
			mainController.IC.moveScene (1);
		}

	}




	/// <summary>
	/// Removes only the card objects; the loaded data stays. It then asks Unity to unload unused
	/// assets and forces a GC pass.
	/// </summary>
	private void deleteList(){
		foreach (Transform child in transform.Find("filebox/GridGroup").transform)
		{
			Destroy(child.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect ();
	}

	/// <summary>
	/// Also drops the loaded cards and the word history. After this, setWordHistory ignores calls
	/// until clearWordHistory creates a new list.
	/// </summary>
	private void deleteAll(){
		foreach (Transform child in transform.Find("filebox/GridGroup").transform)
		{
			Destroy(child.gameObject);
		}


		if (dungeonSearchList != null && dungeonSearchList.cards != null) {
			dungeonSearchList.cards.Clear ();
			dungeonSearchList. cards = null;
		}
		if (wordHistory != null) {
			wordHistory.Clear ();
			wordHistory = null;
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect ();
	}



	/************************************
	初期化 カードの読み込み開始
	 ***********************************/


	public void checkAndLoad(){
		checkAndLoad (1);
	}


	/// <summary>
	/// The page number matters only for api lists; the history list is always rebuilt from the
	/// whole cache.
	/// </summary>
	public void checkAndLoad(int page){
		if (this.listName == "history") {
			//キャッシュから探す　なければ終了
			checkAndLoadCache ();
		} else {
			//APIから探す
			loadDungeonCardData(page);
		}
	}
	/// <summary>
	/// Loads page 0 of the current list. The history is then rebuilt with a single entry, because
	/// deleteAll has discarded it.
	/// </summary>
	public void reloadCardList(){
		transform.Find("pagebtn").gameObject.SetActive(false);

		deleteAll ();
		checkAndLoad(0);
		clearWordHistory();
		setWordHistory (listName, listSearchValue, "", 0);

	}

	/// <summary>
	/// Drops the cached copies of pages 1 to 20 for this list so that checkAndLoad must fetch
	/// again. The names match loadDungeonCardData: for "rank" with an empty search and spData off,
	/// page 2 is "rank____1_0_" + VERSION + "__2.bin".
	/// </summary>
	public void reloadTopSwipe(){
		if (dungeonSearchList.cards != null) {
			dungeonSearchList.cards.Clear ();
			dungeonSearchList. cards = null;
		}
		if (dungeonSearchList.extCards != null) {
			dungeonSearchList.extCards.Clear ();
			dungeonSearchList. extCards = null;
		}
		//削除
		string cache_path = Application.temporaryCachePath + "/search/";
		// This middle "1" is fixed in both methods; the real page number is the suffix.
		string page = "1";
		string t = (GM.spData) ? "1" : "0";
		string cache_file_name = listName + "___" + listSearchValue +  "_" + page + "_" + t + "_" + GM.VERSION.ToString () + "__";
		string extension = ".bin";
		for (int i = 1; i <= 20; i++) {
			if (File.Exists (cache_path + cache_file_name + i.ToString () + extension)) {
				try{
					File.Delete (cache_path + cache_file_name + i.ToString () + extension);
				}catch (IOException e) {
					Debug.LogError (e.Message);
				}
			}
		}

		checkAndLoad ();
	}




	/// <summary>
	/// sceneID -1 blocks Update input until lateShowFunc sets it back to 2 after the grid is built.
	/// </summary>
	private void loadDungeonCardData(int pageNo){
		sceneID = -1;
		string cache_path = Application.temporaryCachePath + "/search/";
		string page = "1";
		string t = (GM.spData) ? "1" : "0";
		// The cache key combines list name, search value, the spData flag, GM.VERSION and the
		// page, so each of these gets its own file.
		string cache_file_name = listName + "___" + listSearchValue +  "_" + page + "_" + t + "_" + GM.VERSION.ToString () + "__"+pageNo.ToString ()+".bin";

		mainController.GC.blackScreen.showConnecting (() => {
			// The api coroutine is only created here; it is started at the end and only when no
			// fresh cache file was used.
			IEnumerator api = GC.mainController.api.getDungeonList(listName,listSearchValue,  pageNo,
				(searchList responceSearchList) => {//done
					// On success the list is shown first, and then the response is packed with
					// MessagePack, encrypted and written as the new cache file for this page.
					dungeonSearchList = responceSearchList;
					makeList();
					mainController.GC.blackScreen.hideConnecting();


					if(!Directory.Exists(cache_path)){
						Directory.CreateDirectory (cache_path);
					}


					// Files are written only for names that apiController.isValidFileName accepts;
					// the same check guards the cache read below.
					if (apiController.isValidFileName (cache_file_name)) {
						if (File.Exists (cache_path + cache_file_name)) {
							try{
								File.Delete (cache_path + cache_file_name);
							}catch (IOException e) {
								Debug.LogError (e.Message);
							}
						}

						//ダンジョンパックを展開

						ObjectPacker  packer = new ObjectPacker();
						AES aes = new AES ();
						byte[] packData = aes.EncryptAESLocal(packer.Pack ((searchList)responceSearchList));

						//パックを保存
						try{
							File.WriteAllBytes ( cache_path + cache_file_name, packData );
						}catch (IOException e) {
							Debug.LogError (e.Message);
						}
					}

				},
				() => {
					mainController.GC.blackScreen.hide (0.3f);
					hideStart ();

				},
				() => {
					mainController.GC.blackScreen.hide (0.3f);
					mainController.mainMessage.view((bool OK) => {
						hideStart ();
					},GM.message[260]);
				});
			// Set only when a cached file has been read, decrypted, unpacked and shown; otherwise
			// the api request runs.
			bool searchCacheDone = false;
			//サーチのキャッシュがあったら使う
			if(listName != "random" && apiController.isValidFileName (cache_file_name) &&
				File.Exists (cache_path + cache_file_name)){
				//キャッシュを5分間使う
				DateTime s = File.GetCreationTime(cache_path + cache_file_name).AddMinutes(5);
				DateTime n = System.DateTime.Now;

				if(s > n){
					AES aes = new AES ();
					ObjectPacker  packer = new ObjectPacker();

					// Any failure to read, decrypt or unpack is swallowed, so a damaged file
					// simply falls through to the api.
					try{
						Debug.Log ("search cache load: "+cache_path + cache_file_name);

						byte[] temp = File.ReadAllBytes(cache_path + cache_file_name);
						dungeonSearchList = packer.Unpack<searchList>( aes.DecryptAESLocal(temp) );
						makeList();
						mainController.GC.blackScreen.hideConnecting();
						searchCacheDone = true;
					}catch{
						//ファイルが不完全だったらapiから読み込む
					}
				}else{
					//ファイルの期限が切れていたら削除して
					try{
						File.Delete (cache_path + cache_file_name);
					}catch (IOException e) {
						Debug.LogError (e.Message);
					}
				}
			}

			//キャッシュがなかったらapiから受け取る
			if(!searchCacheDone)
				GC.StartCoroutine(api);
		});
	}






	//キャッシュから探す場合
	private void checkAndLoadCache(){
        // Only one scan runs at a time; an earlier one is stopped before the new one starts.
        sceneID = -1;
        if (listCoroutine != null)
        {
            StopCoroutine(listCoroutine);
        }
        listCoroutine = StartCoroutine(checkAndLoadCacheCo());
	}

	private IEnumerator  checkAndLoadCacheCo(){
		// Starts from an empty list, so cards and extCards are filled in parallel by index.
		dungeonSearchList = new searchList (1,1, new List<dungeonCard> ());


		ObjectPacker  packer = new ObjectPacker();
		AES aes = new AES ();
		// Every subfolder of the cache path is treated as one dungeon whose card.bin holds its
		// card.
		string[] dirs = Directory.GetDirectories (GM.getCashPath ());

		int i = 0;
		foreach (string dir in dirs) {
			try{
				byte[] cardData = File.ReadAllBytes(dir+"/card.bin");
				byte[] undec_buffer = aes.DecryptAESLocal( cardData );

				// Each card gets a placeholder extendCard built from its dateLastPlay, which is
				// replaced when cardEx.bin exists, so extCards always has an entry at the same
				// index.
				dungeonSearchList.cards.Add(new dungeonCard());
				dungeonSearchList.cards[dungeonSearchList.cards.Count-1] = packer.Unpack<dungeonCard>( undec_buffer );
				dungeonSearchList.extCards.Add( new extendCard( dungeonSearchList.cards[dungeonSearchList.cards.Count-1].dateLastPlay ) );
				//拡張データはダウンロードしていたら貼り付ける
				if (File.Exists (dir + "/cardEx.bin")) { 
					byte[] extendData = File.ReadAllBytes(dir+"/cardEx.bin");
					byte[] eundec_buffer = aes.DecryptAESLocal( extendData );
					dungeonSearchList.extCards[dungeonSearchList.extCards.Count-1] =	packer.Unpack<extendCard>(eundec_buffer);
					Debug.Log("HISTRY EX "+ dungeonSearchList.extCards[dungeonSearchList.extCards.Count-1].stringData[0]);
				}

				//最初の一式(28)の後は、３パット目以降を隠して配置しない、参照だけ残す
				if(i > 27 && (dungeonSearchList.currentPage%2) == 1 ){
					DungeonListHelper.AddCardBuffer( dungeonSearchList.cards[dungeonSearchList.cards.Count-1]);
					DungeonListHelper.AddExcardBuffer( dungeonSearchList.extCards[dungeonSearchList.extCards.Count-1]);
				}
			} catch (IOException e) {
				Debug.LogError (e.Message);
			}

			i++;
			// Yields after every eighth folder (i = 7, 15, …) to spread file reads over frames.
			if(i%8 == 7)
				yield return null;

		}
		//キャッシュからとってきた時は日時でソート 





		List<dungeonCard> unsortedCards = new List<dungeonCard> (dungeonSearchList.cards);
		List<extendCard> unsortedEx = new List<extendCard> (dungeonSearchList.extCards);
		dungeonSearchList.cards.Sort(
			delegate(dungeonCard a, dungeonCard b) {

				// Newest dateLastPlay first.
				return b.dateLastPlay.CompareTo(a.dateLastPlay);
			}
		);
		//ダンジョンの拡張データも同じ順番にしておこう
		for (int k = 0; k < dungeonSearchList.cards.Count; k++) {
			dungeonSearchList.extCards [k] = unsortedEx [unsortedCards.IndexOf (dungeonSearchList.cards [k])];
		}
		makeList ();
	}
		







	/// <summary>
	/// Default build, which also scrolls back to the top.
	/// </summary>
	public void makeList(){
		makeList (true);
	}



	/************************************
	リストを作る
	 ***********************************/
    public void makeList(bool scroolReset)
    {
		DungeonListHelper.ChangeOdevity ();
		// 後ろは既存分として、参照しておく
		if ((dungeonSearchList.currentPage % 2) == 1) {
			DungeonListHelper.ResetCardsBuffer ();
			DungeonListHelper.BufferCardInSearchList (dungeonSearchList);
		}

		if (firstView) {
			switch (listName) {
			case "history":
				mainController.helpView.show (GM.message [288]);
				break;
			case "official":
				mainController.helpView.show (GM.message [289]);
				break;
			case "new":
				break;
			case "rank":
				break;
			case "random":
				break;
			case "honer":
				break;
			}//end switch	
			firstView = false;
		}//firstview end
        deleteList();
		if (scroolReset) {
			transform.Find ("filebox/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
		}
		int fileId = 0;
        GameObject temp = (GameObject)Resources.Load("maker/dungeonFileWorld");
        GameObject card;

        connectDB linkDB = new connectDB();


		// For a search starting with "@", the title is prefixed by a name. Values ending in "-f"
		// use stringData[0] of the first extended card; others use the first card's userName. Both
		// need at least one card.
		if (listName == "search" && listSearchValue.Length > 0 && listSearchValue.Substring (0, 1) == "@") {

			if (listSearchValue.EndsWith ("-f", StringComparison.Ordinal)) {
				if (dungeonSearchList.extCards [0].stringData.Count > 0) {
					transform.Find ("title").GetComponent<Text> ().text = dungeonSearchList.extCards [0].stringData [0] + " " + listSearchValue;
				}
			} else {
				transform.Find ("title").GetComponent<Text> ().text = dungeonSearchList.cards [0].userName + " " + listSearchValue;
			}
		}


		bool rank = false;
		int currentPlace = 0;
		// Rank numbers continue across pages: page 3 with 20 cards starts at (3-1)*20+1 = 41.
		if (listName == "rank" || listName == "rank-new") {
			rank = true;
			currentPlace = (dungeonSearchList.currentPage - 1) * dungeonSearchList.cards.Count;
		}


		int bedge = 0;


		float fheight;

		// On an even page, buffered cards not already in the list are appended, each with its
		// extendCard at the same index.
		if((dungeonSearchList.currentPage%2) == 0){
			dungeonCard[] bufferCards = DungeonListHelper.GetCardsBuffer((dungeonSearchList.currentPage%2) == 1 );
			extendCard[] bufferEx = DungeonListHelper.GetExCardsBuffer((dungeonSearchList.currentPage%2) == 1 );

			for(int i = 0; i < bufferCards.Length; i++){
				dungeonCard entry = bufferCards[i];
				if (entry != null && !dungeonSearchList.cards.Contains (entry)) {
					dungeonSearchList.cards.Add (bufferCards [i]);
					dungeonSearchList.extCards.Add (bufferEx [i]);
				}
			}

		}

		for (int i = 0; i < dungeonSearchList.cards.Count; i++) {


			dungeonCard c = dungeonSearchList.cards [i];

			extendCard ex;
			// Extended data with no strings is treated as absent, so the "fs" check below is
			// skipped.
			if(dungeonSearchList.extCards[i].stringData.Count > 0){

				ex = dungeonSearchList.extCards [i];
			}else{
				ex = null;
			}
			card = Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			card.transform.SetParent(transform.Find("filebox/GridGroup").gameObject.transform);
			card.transform.localScale = new Vector3(1 , 1 , 1);
			card.transform.localPosition = Vector3.zero;

			card.transform.Find("name").GetComponent<Text>().text = c.name;
			card.transform.Find("creator").GetComponent<Text>().text = c.userName;
			// The star bar is 100 wide at five stars; 3 stars gives 60.
			card.transform.Find("star").GetComponent<RectTransform>().sizeDelta =
				new Vector2(100.0f*((float)c.star/5.0f),17);


			// Death rate is (plays - clears) / plays * 100, truncated: 10 plays with 3 clears
			// shows 70. With no plays it shows "-" and dp stays 0.
			int dp = 0;
			if (c.playCount > 0) {
				dp = (int)(((float)(c.playCount - c.clearCount) / (float)c.playCount) * 100);
				card.transform.Find ("death/tx").GetComponent<Text> ().text = dp.ToString ();
			} else {
				card.transform.Find ("death/tx").GetComponent<Text> ().text = "-";
			}
			// A full 100 swaps the number for the dedicated "100" object.
			if (dp == 100) {
				card.transform.Find("death/tx").gameObject.SetActive(false);
				card.transform.Find("death/100").gameObject.SetActive(true);

			}


			// A price of 0 shows message 110 in place of the number.
			if (c.price == 0) {
				card.transform.Find ("price/Text").GetComponent<Text> ().text = GM.message [110];
			} else {
				card.transform.Find ("price/Text").GetComponent<Text>().text =
					c.price.ToString ();
			}


			// Three cases: -1 greys the card; any other nonzero value marks it cleared, and adds
			// "fs" when stringData[1] equals the player's own id; 0 leaves the default look.
			int cleard = linkDB.getClear (c.id);
			if (cleard != -1) {

				if (cleard != 0) {
					bedge++;
					card.GetComponent<Image> ().color = GM.CARDCOLOR [6];
					card.transform.Find ("death").GetComponent<Image> ().color = GM.CARDCOLOR [6];
					card.transform.Find ("death/tx").GetComponent<Text> ().color = new Color (1, 1, 1);
					card.transform.Find ("cleaed").gameObject.SetActive (true);

					if (ex != null) {
						if( ex.stringData.Count > 1 && ex.stringData[1] == GM.MyData.GetMyId()){
							card.transform.Find ("fs").gameObject.SetActive (true);
						}
					}
				}

			} else {
				card.GetComponent<Image> ().color = GM.COL_GRAY;
				card.transform.Find ("death").GetComponent<Image> ().color = GM.COL_GRAY;
				card.transform.Find ("death/tx").GetComponent<Text> ().color = new Color (1, 1, 1);
			}

			if (rank) {
				card.transform.Find ("rank").gameObject.SetActive (true);
				card.transform.Find ("rank/Text").GetComponent<Text> ().text = (currentPlace + fileId + 1).ToString ();
			} else {
				// Non-rank lists remove the rank label object entirely.
				Destroy (card.transform.Find ("rank").gameObject);
			}


			setThumbnail(c,card);
			// fileId rises with i, so the id given to the button is the card's index in
			// dungeonSearchList.cards, which clickCard uses.
			card.GetComponent<dungeonCardBtnWorld>().setFileId(fileId);


			// setController, closeDetailWin, clickCard and lateShowFunc find cards by this "dc"
			// name.
			card.name = "dc" + fileId;
			//3，4パット目部分 既存のカードと結合されるオブジェクトはキャッシュに含めない
			if(i > 27 && (dungeonSearchList.currentPage%2) == 1  ){
				card.transform.SetParent (null);

				Destroy (card);
			}



			fileId++;
		}//end for
		linkDB.close ();
		if (listName == "official") {
			mainController.checkOfficialClear();
		}



		StartCoroutine (setController (false));


		// Height of one grid row: 348.
		float base_height = 288+10+50;//boxの縦サイズの半分+10

		//boxの総個数
		int max_box = fileId;

		//3，4パット目部分 既存のカードを表示させない

		if((dungeonSearchList.currentPage%2) == 1 && fileId>=28){
			max_box = 28;
		}

		// Rows are rounded up: 28 cards in 8 columns gives 4 rows and a height of 1392.
		fheight = base_height * Mathf.CeilToInt( (float)max_box / (float)(int)(GM.ScreenWidth/228) );


		transform.Find("filebox/GridGroup").GetComponent<RectTransform>().sizeDelta = 
			new Vector2((int)(GM.ScreenWidth/228)*228-18, fheight);



		// With paging, the box is 340 shorter to fit the buttons. Next is hidden on the last page
		// and prev on the first.
		if (dungeonSearchList.maxPage > 1) {
			transform.Find ("pagebtn").gameObject.SetActive (true);
			transform.Find ("pagebtn/prev").gameObject.SetActive (true);
			transform.Find ("pagebtn/next").gameObject.SetActive (true);
			transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2( GM.ScreenWidth , GM.ScreenHeight-340);
			if (dungeonSearchList.currentPage == dungeonSearchList.maxPage) {
			transform.Find ("pagebtn/next").gameObject.SetActive (false);

			}
			if (dungeonSearchList.currentPage == 1) {
			transform.Find ("pagebtn/prev").gameObject.SetActive (false);

			}

		}else{
			transform.Find("filebox").GetComponent<RectTransform>().sizeDelta = new Vector2( GM.ScreenWidth , GM.ScreenHeight-220);
		}


		DungeonListHelper.MarkCompelte();

	}

	/// <summary>
	/// The short wait lets the cards destroyed in deleteList disappear, so the Find calls below see
	/// only the new "dc" cards.
	/// </summary>
	IEnumerator setController(bool returnWin){
		yield return new WaitForSeconds (0.01f);
		//チュートリアルの流れでダンジョンを読み込んだらコントローラーを切り替える
		mainController.IC.moveScene (2);


		controllerButton tempScript;
		// Number of cards to link: at most 28 on odd pages, otherwise the list plus
		// DungeonListHelper.monoObj.Count.
		int bedge = (dungeonSearchList.currentPage % 2) == 1 ? Math.Min (dungeonSearchList.cards.Count, 28) : dungeonSearchList.cards.Count + DungeonListHelper.monoObj.Count;
		int yy = (int)(GM.ScreenWidth/228);
		// Index of the last row; 20 cards in 8 columns gives edgeY 2.
		int edgeY = ((int)Math.Ceiling((float)bedge/(float)yy)) -1;
		Debug.Log (yy+" : "+edgeY +"   "+bedge + " "+returnWin);
		//カードを端から端まで見る
		for(int i=0;i<bedge;i++){
			Transform dcBtn = transform.Find("filebox/GridGroup/dc"+i);
			if(dcBtn!=null){
				tempScript = dcBtn.GetComponent<controllerButton>();//本体のスクリプト
				// Returning from the detail window keeps the selection set by closeDetailWin.
				if(i==0 && !returnWin){
					mainController.IC.nowSelectedBtn = tempScript;
				}
				int x = i%yy;
				int y = (int)(i/yy);
				if (y != 0) {
					// Neighbours follow the row-major grid: with 8 columns, dc9 gets up dc1, down
					// dc17, left dc8 and right dc10.
					tempScript.up = transform.Find ("filebox/GridGroup/dc" + (i - (yy))).GetComponent<controllerButton> ();
				}
				// Down is linked only when a card exists below, since the last row may be short.
				if (y != edgeY) {
					//最後のカードの時
					if (transform.Find ("filebox/GridGroup/dc" + (i + (yy))) != null) {
						tempScript.down = transform.Find ("filebox/GridGroup/dc" + (i + (yy))).GetComponent<controllerButton> ();
					}
				}
				if (x != 0) {tempScript.left = transform.Find("filebox/GridGroup/dc"+(i-1)).GetComponent<controllerButton>();}
				// Right stops at the row edge and at the last card.
				if(x != yy-1 && i != bedge -1){ tempScript.right = transform.Find("filebox/GridGroup/dc"+(i+1)).GetComponent<controllerButton>(); }
			}
		}

		StartCoroutine(lateShowFunc());
	}

	/// <summary>
	/// Turns Update input back on (sceneID 2) and falls back to dc0 when no button is selected,
	/// before moving the cursor.
	/// </summary>
	private IEnumerator lateShowFunc(){
		yield return new WaitForSeconds (0.01f);
		sceneID = 2;
		Debug.Log ("sada  "+mainController.IC.nowSelectedBtn);
		//if no saved button
		if (mainController.IC.nowSelectedBtn == null) {
			mainController.IC.nowSelectedBtn = transform.Find ("filebox/GridGroup/dc0").GetComponent<controllerButton> ();
		}
		mainController.IC.moveCursor();
	}






	/// <summary>
	/// Reselects the card that was opened and relinks the grid with returnWin true, so dc0 does not
	/// take the selection.
	/// </summary>
	public void closeDetailWin(){

		mainController.IC.nowSelectedBtn = transform.Find ("filebox/GridGroup/dc"+nowid).GetComponent<controllerButton> ();

		StartCoroutine (setController (true));
	}

	public void checkScroll(controllerButton nowSelectedBtn){
	}






	/// <summary>
	/// Both calls use currentPage from before the load; the history entry records the page being
	/// requested.
	/// </summary>
	public void clickNext(){
		sceneID = -1;

		mainController.IC.hideCursor();
		loadDungeonCardData (dungeonSearchList.currentPage + 1);
		setWordHistory (listName, listSearchValue, titleName, dungeonSearchList.currentPage + 1);
	}



	/// <summary>
	/// Going back is done by popping the word history rather than by loading currentPage-1, so it
	/// needs an earlier entry.
	/// </summary>
	public void clickPrev(){

		if(dungeonSearchList.currentPage != 1){
			sceneID = -1;

			mainController.IC.hideCursor();
			clickBackButton ();

		}
	}


    

    /// <summary>
    /// Input is handled only when no window, dialog or black screen is up and IC is on this panel's
    /// scene.
    /// </summary>
    public override void Update() {
		if (GM.winbaseON == false && GC.dialogueON == false && !GM.blackScreenON &&
			mainController.IC.scene == this.sceneID) {

			if (Input.GetKeyUp (KeyCode.Escape) || GC.Player0.GetButtonUp ("DASH") ||
				GC.Player0.GetButtonUp ("CANCEL")
				|| Input.GetKeyUp(KeyCode.Z)||	Input.GetKeyUp(KeyCode.LeftShift) ||
				Input.GetKeyUp(KeyCode.RightShift) || Input.GetMouseButtonUp(1)) {
				//戻る
				sceneID = -1;
				if (dungeonSearchList != null) {
					hideStart ();
				} else {
					hideStart ();
				}
			}else if( GC.Player0.GetButtonUp ("pagenext") ){
				// Page-next works only while the next button is visible; page-prev relies on
				// clickPrev's own page check.
				if (transform.Find ("pagebtn/next").gameObject.activeSelf) {
					Debug.Log ("<color=yellow>nectx</color>");

					clickNext ();
				}
			}else if ( GC.Player0.GetButtonUp ("pageprev") ) {
				Debug.Log("<color=yellow>nectx</color>");

				clickPrev ();
			}
		}
		// Called every frame, whether or not the panel has input.
		checkSwipe ();

	}


	/// <summary>
	/// Uses thumb.png from the card's cache folder when present; otherwise it asks the api, which
	/// reports back to viewThumbnail.
	/// </summary>
	public void setThumbnail(dungeonCard d, GameObject temp){


		string pan;

		pan = GM.getCashPath();
		if(File.Exists (pan+d.getName()+"/thumb.png")){
			viewThumbnail (pan+d.getName()+"/thumb.png", temp);
		}else{
			IEnumerator api = GC.mainController.api.getThumbnail(d.id, temp , viewThumbnail);
			StartCoroutine(api);
		}


	}





	/***********************************************
	 * サムネイル取得後のコールバック
	************************************************/
	public void viewThumbnail(string file_name, GameObject temp){
		// Texture2Dを生成. 
		if(file_name != null && File.Exists (file_name)){

			byte[] readBinary;
			readBinary = File.ReadAllBytes(file_name);
			// LoadImage resizes the empty 0x0 texture to the PNG's size.
			Texture2D t2d = new Texture2D(0,0);
			// Texture2DにpngのByte配列を読み込ませる.
			t2d.LoadImage(readBinary);

			// The card may have been destroyed while the thumbnail was downloading; Unity's bool
			// check on a destroyed object is false.
			if(temp){
				Transform image_base = temp.transform.Find ("Imagebase");
				if(image_base){
					image_base.gameObject.SetActive(false);
				}
				Transform thumbnail = temp.transform.Find ("image");

				if(thumbnail){
					thumbnail.gameObject.SetActive(true);
					thumbnail.GetComponent<RawImage> ().texture = t2d;
				}
			}
		}
	}





	/// <summary>
	/// Also reused by startDungeon, backFromGame and sendStar. The detail window reuses the texture
	/// already shown on the card.
	/// </summary>
	public void clickCard(int id){

		nowid = id;

		card = dungeonSearchList.cards[id];
		extCard = dungeonSearchList.extCards [id];

		playWinCardDetailRef.showStart (card,dungeonSearchList.extCards[id], transform.Find("filebox/GridGroup/dc"+id.ToString()+"/image").GetComponent<RawImage>().texture);
	}



	public void startDungeon(){
		mainController.IC.moveScene (-1);
		mainController.SteamController.UnlockAchievement(0);
		mainController.SteamController.changeGameStates(0);
		GC.fadeOutBGM (0.4f);

		ObjectPacker  packer = new ObjectPacker();
		AES aes = new AES ();
		//エディットで作ったダンジョンは最終プレイ時間だけ更新されていないので、ここで情報を上書き
		if (File.Exists (GM.getCashPath()+card.id.ToString()+"/card.bin")) {
			byte[] cardData = File.ReadAllBytes(GM.getCashPath()+card.id.ToString()+"/card.bin");
			byte[] undec_buffer = aes.DecryptAESLocal( cardData );
			card = packer.Unpack<dungeonCard>( undec_buffer );
			card.filename = "card";
			card.saveLastPlaytime ();
			if (dungeonSearchList.extCards[nowid].stringData.Count > 0) {
				dungeonSearchList.extCards [nowid].saveExtend (card);
			}
		}
		// The grid is dropped before the game starts; backFromGame rebuilds it with
		// makeList(false).
		deleteList ();
		GC.startDungeon (card, extCard,false,false,false);
		playListPanel.SetActive (false);
	}


	public void backFromGame(bool clear){
        
        
		Debug.Log ("RETURN MENU");

        // After the fade, the detail window gets the result, and setICscene moves IC to scene 3
        // 0.03 s later.
        GC.blackScreen.hide(() => {
        	playWinCardDetailRef.setInformation (clear);
			StartCoroutine( setICscene() );
        }, 0.3f);

		transform.parent.gameObject.SetActive(true);

		setGold ();
		GC.playBGM (1);

		//クリア扱いだったら　情報更新（SteamにもAPI送る）
		connectDB connectDB = new connectDB();
		if (clear) {
			Debug.Log ("クリアー " + connectDB.isClear (card.id));
			// The first-clear report must be checked before addPlayClear records the clear, or it
			// would never be sent.
			if (!connectDB.isClear (card.id)) {
				mainController.SteamController.changeGameStates(1);
				
				IdleQuestRequest.Instance.CompleteDungeon(() => {
				}, card.id);
			}
			connectDB.addPlayClear (card.id);
		} else {
			connectDB.addPlay (card.id);
		}

		// The enter report is sent on clear and failure alike.
		IdleQuestRequest.Instance.EnterDungeon(() => {
		}, card.id);


		connectDB.close();
		GM.deepLinkOK = true;
		// Rebuilding keeps the scroll position and recolours cards from the updated clear data.
		makeList (false);
	}

	private IEnumerator setICscene(){
		yield return new WaitForSeconds(0.03f);
		mainController.IC.moveScene (3);
	}

	/************************************
	Starをクリックしたとき
	 ***********************************/
	public void sendStar(int star){
		// A star value of 0 sends nothing.
		if (star != 0) {

			IEnumerator api = GC.mainController.api.setStar (card.id, star,
				sendStarCallback);

			StartCoroutine(api);
		}
	}

	public void sendStarCallback(){
	}

	/// <summary>
	/// A cached dungeon counts only when its folder and map.bin both exist.
	/// </summary>
	public bool checkCache(){
		string pan = GM.getCashPath () + card.getName();
		if (Directory.Exists (pan) && File.Exists (pan + "/map.bin")) {
			return true;
		}
		//必要なパスがないからキャッシュなしと判定
		return false;
	}


	/// <summary>
	/// Deletes cache folders that lack card.bin or mapData.bin, editable dungeons without map.bin,
	/// folders without thumb.png, and folders whose files fail to decrypt or unpack. It then trims
	/// the survivors to GM.CACHEMAX.
	/// </summary>
	public void manageCacheFolder(){
		Debug.Log ("MANAGE CHACHE");
		List<dungeonCard> log = new List<dungeonCard>();



		ObjectPacker  packer = new ObjectPacker();
		AES aes = new AES ();
		string[] dirs = Directory.GetDirectories (GM.getCashPath ());
		Debug.Log (GM.getCashPath ());

		int cardnum = -1;

		foreach (string dir in dirs) {
			try{
				// Reset for each folder, so the catch blocks below only remove an entry added for
				// this folder.
				cardnum = -1;
				//マップが壊れていたらフォルダごと削除
				if(File.Exists(dir+"/card.bin") && File.Exists(dir+"/mapData.bin")){
					//mapDataの暗号を解除、中身を読むだけ

					byte[] cardData = File.ReadAllBytes(dir+"/card.bin");
					byte[] undec_buffer = aes.DecryptAESLocal( cardData );

					log.Add(new dungeonCard());
					cardnum = log.Count-1;
					log [cardnum] = packer.Unpack<dungeonCard>( undec_buffer );

					if(log [cardnum].editable){
						if (!File.Exists(dir+"/map.bin")) {
							//カードのデータだけのものは消す
							if(cardnum != -1)
								log.Remove(log [cardnum]);
							mainController.makeListController.deleteFolder (dir);
							continue;
						}
					}

					if( !File.Exists( dir + "/thumb.png") ){
						//カードのデータだけのものは消す
						if(cardnum != -1)
							log.Remove(log [cardnum]);
						mainController.makeListController.deleteFolder (dir);
					}

					//カード比はマップは更新データがないから、消して大丈夫
					//CARDデータのほうが更新は効く

					byte[] mapDataBytes = File.ReadAllBytes(dir+"/mapData.bin");
					byte[] undec_mapBuffer = aes.DecryptAESLocal( mapDataBytes );
					// The unpacked map is discarded; the call only checks that the file can be
					// decoded.
					packer.Unpack<mapData>( undec_mapBuffer );
				}else{
					//マップデータがなかったらキャッシュを削除
					mainController.makeListController.deleteFolder (dir);
				}
			} catch (IOException e) {
				Debug.LogError (e.Message);
			}catch (FormatException _) {
				Debug.Log ("ObjectPackerで解凍できない");
				if(cardnum != -1)
					log.Remove(log [cardnum]);
				mainController.makeListController.deleteFolder (dir);
			}catch (System.Security.Cryptography.CryptographicException _) {
				Debug.Log ("暗号の解凍ができない");
				if(cardnum != -1)
					log.Remove(log [cardnum]);
				mainController.makeListController.deleteFolder (dir);
			}
		}

		Debug.Log ("キャッシュ数 "+log.Count +"/"+GM.CACHEMAX);
		// Sorted newest first and cut from the end: with CACHEMAX 3 and 5 entries, indices 4 and 3
		// (the two oldest) lose their cache.
		if (log.Count >= GM.CACHEMAX) {
			log.Sort(
				delegate(dungeonCard a, dungeonCard b) {

					return b.dateLastPlay.CompareTo(a.dateLastPlay);
				}
			);
			for (int i = log.Count - 1; i >= GM.CACHEMAX; i--) {
				log [i].deleteCache ();
				log.Remove (log [i]);
			}
		}
		log.Clear ();
		log = null;


	}



	/// <summary>
	/// Runs only after the message 204 dialog is confirmed. Files are deleted first because
	/// Directory.Delete(dir, false) throws on a non-empty folder. An IOException skips to the next
	/// folder.
	/// </summary>
	public void deleteAllCacheFolder(){
		mainController.mainDialog.view((bool success) => {
			if(success){
				foreach (string dir in Directory.GetDirectories (GM.getCashPath ())) {
					try{
						//まずフォルダ内を全部消してから

						foreach (string file in Directory.GetFiles (dir, "*.*")) {
							File.Delete(file);
						}
						//フォルダを消す
						Directory.Delete (dir, false);
					} catch (IOException e) {
						Debug.LogError (e.Message);
					}
				}
				deleteAll ();
			}
		} , GM.message [204]);
	}

    public void changeWorldBtn(){
		if (GM.worlddata) {
			transform.Find ("world").GetComponent<Image> ().color = GM.CARDCOLOR [6];
		} else {
			transform.Find ("world").GetComponent<Image> ().color = GM.COL_GRAY;
		}
	}


    /// <summary>
    /// Input to this panel is parked at scene -1 while the dialog is open. Cancelling restores the
    /// previously selected button.
    /// </summary>
    public void clickWorld(){

		mainController.IC.moveScene (-1);

		string text = GM.message [256];
		if (GM.worlddata) {

			if (GM.CHINESE) {
				text = GM.message [257];

			} else {
				// Outside Chinese mode the message includes the system language in brackets.
				text = GM.message [257]+"\n[ "+apiController.getSystemLanguage()+" ]";

			}
		}

		controllerButton tempCursor = mainController.IC.nowSelectedBtn;

		mainController.mainDialog.view((bool success) => {
			if(success){
				// On confirm the world setting flips through configPanel, and the button, label
				// and list are refreshed.
				mainController.configPanel.clickWorld ();
				changeWorldBtn ();
				setLanguage ();
				reloadCardList();
			}else{
				mainController.IC.moveCursor (tempCursor);
			}
		} , text);
		
	}

	/// <summary>
	/// The label reads "[WORLD]" with world data on, otherwise the system language. The official
	/// list always shows GM.LANGUAGE, and Chinese mode shows nothing.
	/// </summary>
	private void setLanguage(){
		if (!GM.CHINESE) {
			if (listName == "official") {
				transform.Find("language").GetComponent<Text>().text = "["+GM.LANGUAGE+"]";
			} else {
				if (GM.worlddata) {
					transform.Find("language").GetComponent<Text>().text = "[WORLD]";
				} else {
					transform.Find("language").GetComponent<Text>().text = "["+apiController.getSystemLanguage()+"]";
				}
			}
		} else {
			transform.Find("language").GetComponent<Text>().text = "";
		}
	}






	/************************************
	リストシェア
	 ***********************************/
	public void clickShare(){
		// Needs at least one loaded card. The old screenshot is removed before a new one is
		// captured, and the share text is built from the last clicked card.
		if (!screenlock && dungeonSearchList != null && dungeonSearchList.cards.Count > 0) {
			screenlock = true;
			if (File.Exists (GM.screenShotPath))
				File.Delete (GM.screenShotPath);

			ScreenCapture.CaptureScreenshot ("ScreenShot.png");

			string text = TextHelper.DungeonShareText (card);

			main.View (TextHelper.DungeonShareTextShow(card), (bool res) => {
				// The text is copied to the clipboard whatever result the dialog returns.
				GUIUtility.systemCopyBuffer = text;
			});

		}
	}




	/********************************************
	 * 別の単語でリストを再検索する
	 * WordHistoryに遷移したり、単語をクリックしたときに呼ばれる
	 *******************************************/
	public void reSearch(string searchString){
		// Searches for a word without a user name and records it in the history.
		reSearch (searchString, "");
	}
	public void reSearch(string searchString, string userName){
		reSearch (searchString, userName, true);
	}
	public void reSearch(string searchString, string userName, bool pushHistory){
		reSearch ("search", searchString, userName, pushHistory,1);
	}

	/// <summary>
	/// clickBackButton passes pushHistory false, so revisiting an entry does not push it again. A
	/// page of 0 from the first history entry loads the list as reloadCardList does.
	/// </summary>
	public void reSearch(string listname, string searchString, string userName, bool pushHistory, int page){
		if (pushHistory) {
			setWordHistory ("search", searchString, userName, 0);
		}
		transform.Find ("chaceclear").gameObject.SetActive (false);
		showWorldBtn ();
		listName = listname;
		listSearchValue = searchString;
		titleName = listSearchValue;

		// A search title is prefixed with the user name when one is given; other lists use their
		// fixed titles.
		if (listname == "search") {
			if (!string.IsNullOrEmpty (userName)) {
				transform.Find ("title").GetComponent<Text> ().text = userName + " " + titleName;
			} else {
				transform.Find ("title").GetComponent<Text> ().text = searchString;
			}
		} else {
			transform.Find ("title").GetComponent<Text> ().text = setTitleName (listname);
		}
		

		transform.Find ("share").gameObject.SetActive (false);

		screenlock = false;
		checkAndLoad(page);
	}


	/********************************************
	 * 単語の遷移を記録する
	 * ダンジョンリストを表示したタイミング、次ページへ行くポイント
	 *******************************************/
	public void setWordHistory(string listname, string word, string username, int page){
		// A null history, as after deleteAll, is ignored.
		if (wordHistory != null) {
			
			wordHistory.Add (
				new wordHistoryData (
					listname,
					word,
					username,
					page
				)
			);
			// Above 24 entries, index 1 is dropped, so the first entry from showStart is always
			// kept as the last back target.
			if (wordHistory.Count > 24) {

				wordHistory.Remove (wordHistory [1]);
			}

			//めり込みや行き詰まりを防ぐため
			setBackButton ();
		}
	}




	/********************************************
	 * back をクリックしたタイミング
	 * WordHistoryに遷移したり、単語をクリックしたときに呼ばれる
	 *******************************************/
	public void clickBackButton(){
		// The second-to-last entry is the target. Popping the last one makes the target the top:
		// [new, "x", "y"] goes back to "x" and leaves [new, "x"].
		if (wordHistory != null) {

			if (wordHistory.Count > 1) {
				string nextListName = wordHistory [wordHistory.Count - 2].listName;
				string searchString = wordHistory [wordHistory.Count - 2].searchString;
				string userName = wordHistory [wordHistory.Count - 2].userName;
				int nextPage = wordHistory [wordHistory.Count - 2].page;

				wordHistory.Remove (wordHistory [wordHistory.Count - 1]);

				//履歴欄には登録しないように
				reSearch (nextListName, searchString, userName,false, nextPage);
				setBackButton ();
			}
		}else{
			mainController.IC.moveCursor ();
		}
	}





	/********************************************
	 * back をクリックしたタイミング
	 * WordHistoryに遷移したり、単語をクリックしたときに呼ばれる
	 *******************************************/
	public void setBackButton(){
		// Fully opaque only when there is somewhere to go back to. This needs a non-null
		// wordHistory.
		if (wordHistory.Count > 1) {
			transform.Find("back").GetComponent<Image> ().color = new Color(1, 1, 1, 1f);
		} else {
			transform.Find ("back").GetComponent<Image> ().color = new Color(1, 1, 1, 0.3f);
		}
	}


	/********************************************
	 * Clear word history
	 * when huge change display
	 *******************************************/
	private void clearWordHistory(){
		if(wordHistory != null){
			wordHistory.Clear ();
			wordHistory = null;
		}
		// Always leaves an empty list, never null.
		wordHistory = new List<wordHistoryData> ();
	}



	private void showWorldBtn(){
		// Hides the world button in every case.
		transform.Find ("world").gameObject.SetActive (false);

	}

	/// <summary>
	/// Maps each list name to its GM.message title; any other name, including "search", gives "".
	/// </summary>
	private string setTitleName(string listname){
		switch(listname){
		case "new":
			return GM.message [194];// "new!!";
		case "rank":
			return GM.message [195];// "rank";
		case "random":
			return GM.message [196];// "random";
		case "honer":
			return GM.message [197];// "honer";
		case "history":
			return GM.message [198];// "histoy";
		case "official":
			return GM.message [199];// "official";
		case "recommend":
			return GM.message [200];// "recommend";
		case "death":
			return GM.message [201];// "death";
		case "rank-new":
			return GM.message [202];// "rank-new";
		default:
			return "";// "";
		}
	}
}
