/*
 * Shows a four-tab ranking screen, where tabs 1 and 2 also get three period selectors, and fills a
 * scroll list with rows built from the rankbar prefab using data from mainController.api.
 * showStart labels the UI and resets state, then showDone opens tab 2. Each tab or period change
 * clears the rows, requests data behind a connecting overlay, and rebuilds the list in makeList.
 * Clicking a name stores a link in showList and closes the panel. hideDone opens that link only
 * once hiding has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


public class rankingPanel : _UIbase {

	/// <summary>
	/// Replaced with an empty ranking before each request and with the server result on success;
	/// setMyInfo and makeList read it.
	/// </summary>
	private ranking ranks;
	/// <summary>
	/// Starts at -1 so that the first setTab call never takes its early return.
	/// </summary>
	private int nowTab;
	private int nowKind; //0:this 1:last

	/// <summary>
	/// Holds the running request so hideStart can stop it and no callback fires after the panel
	/// closes.
	/// </summary>
	private Coroutine TempC;



	public void showStart(){
		sceneID=11;
		mainController.IC.moveScene (-1);

		nowTab = -1;
		nowKind = 0;
		showList = "";

		transform.parent.GetComponent<topPanel> ().topChildPanelActive = true;
		show ();

		transform.Find ("tablist/GridGroup/btn0/tx").GetComponent<Text> ().text = GM.message [276];

		transform.Find ("tablist/GridGroup/btn1/tx").GetComponent<Text> ().text = GM.message [277];
		transform.Find ("tablist/GridGroup/btn2/tx").GetComponent<Text> ().text = GM.message [278];
		transform.Find ("tablist/GridGroup/btn3/tx").GetComponent<Text> ().text = GM.message [361];


		transform.Find ("title").GetComponent<Text> ().text = GM.message [269];
		transform.Find ("selects/sel0/tx").GetComponent<Text> ().text = "本周";
		transform.Find ("selects/sel1/tx").GetComponent<Text> ().text = "上周";
		transform.Find ("selects/sel2/tx").GetComponent<Text> ().text = GM.message [599];


	}
	public override void showDone(){
		mainController.IC.moveScene (11);
		setTab (2);
	}
	public override void hideStart(){
		hide ();

		// Stops the request and hides the overlay here because a stopped coroutine never runs the
		// callbacks that would hide it.
		mainController.IC.moveScene (-1);
		if (TempC != null) {
			StopCoroutine(TempC);
		}



		mainController.GC.blackScreen.hideConnecting ();
		mainController.topPanel.show ();

	}
	public override void hideDone(){
		deleteList ();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();


		transform.parent.GetComponent<topPanel> ().topChildPanelActive = false;
		// The link is opened only after the panel is fully hidden, so a name click first closes
		// this screen.
		if (!string.IsNullOrEmpty (showList)) {
			mainController.showLink(showList);
		}



	}

	public override void childShowEnd(){
	}
	public override void childHideStart(){
	}
	public override void childHideEnd(){
	}

	private string showList="";




	public override void MyUpdate(){

		// Page buttons are ignored while a window, dialogue or black screen is up.
		if (GM.winbaseON||GC.dialogueON||GM.blackScreenON) {
			return;
		}


		// Tabs run in the order 2, 1, 3, 0 with no wraparound, so pagenext does nothing on tab 0
		// and pageprev does nothing on tab 2.
		if (GC.Player0.GetButtonUp ("pagenext")) {
			switch (nowTab) {
			case 1:
				setTab (3);
				break;
			case 2:
				setTab (1);
				break;
			case 3:
				setTab (0);
				break;
			}
		}else if (GC.Player0.GetButtonUp ("pageprev")) {
			switch (nowTab) {
			case 0:
				setTab (3);
				break;
			case 1:
				setTab (2);
				break;
			case 3:
				setTab (1);
				break;
			}
		}



	}




	public void setTab(int tab){
		// Repeated selection of the same tab keeps the loaded list rather than fetching again.
		if (tab == nowTab) {
			return;
		}
		deleteList ();


		for (int a = 0; a < 4; a++) {
			transform.Find("tablist/GridGroup/btn"+a).GetComponent<Image>().color = new Color (0.0f, 0.0f, 0.0f);
		}
		transform.Find("tablist/GridGroup/btn"+tab).GetComponent<Image>().color = GM.CARDCOLOR[1];
		transform.Find("myinfo/filebox/GridGroup").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);

		nowTab = tab;
		// Every tab change resets the period to 0.
		setKind (0);

		// Tabs 0 and 3 have no period selectors, so the info block moves up and the list gets 85
		// units more height. With ScreenHeight 1920 that gives 1505 here against 1420 on tabs 1
		// and 2.
		if (nowTab == 0||nowTab== 3) {
			transform.Find ("myinfo").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -318);
			transform.Find ("selects").gameObject.SetActive (false);
		} else {
			transform.Find ("myinfo").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -391);
			transform.Find ("selects").gameObject.SetActive (true);
		}
		transform.Find ("myinfo/filebox").GetComponent<RectTransform> ().sizeDelta = new Vector2 (980, GM.ScreenHeight-500 + (transform.Find ("selects").gameObject.activeSelf ? 0 : 85));

		loadRankData ();
		if (nowTab == 3) {
			mainController.helpView.show(GM.message[363]);
		} else {
			// Help text for tabs 0 to 2 sits at consecutive message indices starting at 273.
			mainController.helpView.show(GM.message[tab+273]);
		}

		mainController.IC.hideCursor ();
		mainController.IC.nowSelectedBtn = null;
		if (nowTab == 2||nowTab==1) {
			mainController.IC.moveCursor (transform.Find ("selects/sel0").GetComponent<controllerButton> ());
		}
	}
	/// <summary>
	/// kind must be 0 to 2, because only sel0 to sel2 exist for Find.
	/// </summary>
	public void setKind(int kind){
		nowKind = kind;

		for (int a = 0; a < 3; a++) {
			transform.Find ("selects/sel" + a).GetComponent<Image> ().color = new Color (0.6f, 0.6f, 0.6f);
		}
		transform.Find ("selects/sel" + nowKind).GetComponent<Image> ().color = GM.CARDCOLOR[1];
	}
	public void clickKind(int kind){
		// Periods only apply where the selectors are visible.
		if (nowTab == 2||nowTab==1) {
			deleteList ();
			setKind (kind);
			loadRankData ();
			mainController.IC.moveCursor ();
		}
	}


	void loadRankData(){
		ranks = new ranking (0,0);

		// The request starts inside the overlay callback. On success makeList hides the overlay;
		// the two other callbacks hide it directly.
		mainController.GC.blackScreen.showConnecting(delegate () {

			IEnumerator e = mainController.api.getRanking(nowTab,nowKind
				,delegate(ranking responceRank) {

					ranks = responceRank;
					makeList();
					TempC=null;

			},delegate() {

					mainController.GC.blackScreen.hideConnecting ();
					TempC=null;

			},delegate() {

					mainController.GC.blackScreen.hideConnecting ();
					TempC=null;
			});
			TempC = StartCoroutine (e);
		});


	}


	void makeList(){
		setMyInfo (true);
		GameObject tempo=(GameObject)Resources.Load ("UIparts/rankbar");
		GameObject tempGO;

		Color rankC=new Color(0.56f,0.56f,0.56f);
		int k = 0;
		// Rows alternate background and the grey used for a missing name, so row 0 is blue and row
		// 1 is black.
		foreach (rankdata r in ranks.ranklist) {
			tempGO = Instantiate (tempo, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;

			tempGO.transform.SetParent (transform.Find ("myinfo/filebox/GridGroup").gameObject.transform);
			tempGO.transform.localScale = new Vector3 (1, 1, 1);
			tempGO.transform.localPosition = Vector3.zero;

			if (k % 2 == 0) {
				tempGO.GetComponent<Image> ().color = GM.COL_BLUE;
				rankC=new Color(0.56f,0.56f,0.56f);
			} else {
				tempGO.GetComponent<Image> ().color = new Color (0.0f, 0.0f, 0.0f);
				rankC=new Color(0.43f,0.43f,0.43f);
			}


			tempGO.transform.Find ("rank").GetComponent<Text> ().text = r.rank + "";
			// Appending "" turns a null name into an empty string, so null and empty both show
			// "(No Name)".
			if (r.name + "" == "") {
				tempGO.transform.Find ("name").GetComponent<Text> ().text = "(No Name)";
				tempGO.transform.Find ("name").GetComponent<Text> ().color = rankC;
			} else {
				tempGO.transform.Find ("name").GetComponent<Text> ().text = r.name + "";
			}
			// Only tabs 2 and 3 make names clickable, each through a different rankBtn setup.
			switch (nowTab) {
			case 2:
				tempGO.transform.Find ("name").GetComponent<rankBtn> ().initialize (r.userID);
				break;
			case 3:
				tempGO.transform.Find ("name").GetComponent<rankBtn> ().initializeFast (r.userID);
				break;
			}


			tempGO.transform.Find ("value").GetComponent<Text> ().text = r.score + "";

			switch (r.rank) {
			case 1:
				tempGO.transform.Find ("r1").gameObject.SetActive (true);
				break;
			case 2:
				tempGO.transform.Find ("r2").gameObject.SetActive (true);
				break;
			case 3:
				tempGO.transform.Find ("r3").gameObject.SetActive (true);
				break;
			}
			if (r.userID == GM.MyData.GetMyId ()) {
				// Ranks 1 to 3 already show a medal, so the "me" marker is added only below them.
				if (r.rank > 3) {
					tempGO.transform.Find ("me").gameObject.SetActive (true);
				}
				tempGO.transform.Find ("name").GetComponent<Text> ().color = new Color (1, 1, 1);
				tempGO.GetComponent<Image> ().color = GM.CARDCOLOR [1];

			}

			k++;
		}
		mainController.GC.blackScreen.hideConnecting ();

		// Each row is 70 high, so 10 rows give a content height of 700.
		transform.Find ("myinfo/filebox/GridGroup").GetComponent<RectTransform> ().sizeDelta = new Vector2 (900, 70*k);

	}


	void setMyInfo(bool setInfo){
		transform.Find ("myinfo/title").GetComponent<Text> ().text = GM.message [272];

		string sOrder="-";
		string sValue="-";
		// A rank or score of zero or less, or a call with false, shows "-".
		if (setInfo) {
			if(ranks.myRank>0){
				sOrder=ranks.myRank+"";
			}
			if(ranks.score>0){
				sValue=ranks.score+"";
			}
			
		}


		transform.Find ("myinfo/rank").GetComponent<Text> ().text = sOrder;
		transform.Find ("myinfo/value").GetComponent<Text> ().text = sValue;
	}

	public void clickName(string userID){
		showList = "@"+userID;

		hideStart();

	}
	public void clickFast(string userID){
		showList = "@"+userID+"-f";

		hideStart();

	}



	/// <summary>
	/// Clears the current rows and the player's own rank and score before a new list is loaded.
	/// </summary>
	void deleteList(){
		setMyInfo (false);
		foreach (Transform child in transform.Find ("myinfo/filebox/GridGroup").transform) {
			Destroy (child.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}


}
