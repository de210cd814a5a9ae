/*
 * Drives a two-tab guild screen. Tab 0 fetches the player's deposit list from the server, shows a
 * per-dungeon earnings table ending in a totals row, and lets the player withdraw everything with
 * btnOK. Tab 1 shows the embedded quest panel. showStart fills the texts and opens the panel,
 * showDone creates the hero view and hideDone destroys it, and the table rows under
 * infobox/list/filebox/Grid are rebuilt through deleteList, setMidashi and makeList. depositData
 * is filled by makeTab0 and then read by setFukidashi, makeList and clickOK.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class guildPanel : _UIbase{
	public IdleQuestPanel questPanel;

	int sizeid;
	/// <summary>
	/// Holds the last deposit response. It is null until the first tab 0 fetch succeeds, and
	/// clickOK sends its lastId.
	/// </summary>
	deposit depositData;
	int nowTabid;
	GameObject heroView = null;
	int clearCount;
	int okNumber;

	public void showStart () {
		sceneID = 10;
		SetupGuildContent();

		setMidashi();

		transform.Find("tablist/btn1/tx").GetComponent<Text>().text = GM.message[356] + GM.message[359];
		transform.Find("tablist/btn2/tx").GetComponent<Text>().text = GM.message[355] + GM.message[359];

		show();

		// Reset to -1 so that the setTab(1) below always differs from nowTabid and builds tab 1,
		// even if the panel was left on tab 1 the last time it was open.
		nowTabid = -1;
		setTab(1);

		mainController.IC.moveScene(-1);
	}

	void SetupGuildContent(){
		transform.Find ("goldbank").GetComponent<goldviewer>().setMyGold();
		transform.Find ("diamond").GetComponent<DiamondViewer>().GetBalance();
		transform.Find("title").GetComponent<Text>().text = GM.message[263];
		// The label shows the cached GM.MyData.depositGold. makeTab0 refreshes that value and then
		// calls this method again, so the label follows the fetched total.
		transform.Find("infobox/btnOK/tx").GetComponent<Text>().text = GM.message[265] + " " + GM.MyData.depositGold;
		transform.Find("infobox/fukidashi/Text").GetComponent<Text>().text = "";
		transform.Find("YOU/tx").GetComponent<Text>().text = GM.message[618];
		transform.Find("GUILD/tx").GetComponent<Text>().text = GM.message[263];
		// Set true here and back to false in hideDone.
		transform.parent.GetComponent<topPanel>().topChildPanelActive = true;


		// The button is disabled on every setup. Only setFukidashi turns it back on, once the
		// fetched deposit has gold or play tickets.
		transform.Find("infobox/btnOK").GetComponent<Button>().interactable = false;
	}

	public override void showDone(){
		mainController.IC.moveScene( 10 );
		mainController.IC.moveCursor( transform.Find("infobox/btnOK").GetComponent<controllerButton>() );
		mainController.mainMessage.viewTutrial("bankwin",GM.message[267]);

		// A new instance is made on each showDone and hideDone destroys it; heroView keeps only
		// the latest one.
		heroView = GameObject.Instantiate((GameObject)Resources.Load("heroview"), new Vector3(0, 0, 0), Quaternion.identity);
		heroView.name = "heroView";
		
		questPanel.UpdateUI();

	}

	public override void hideStart(){
		mainController.IC.moveScene( -1 );
		// Refreshes the top panel's gold, which a withdrawal here may have changed.
		transform.parent.GetComponent<topPanel>().setMyGold();
		hide();
		mainController.topPanel.show();
	}

	public override void hideDone(){
		Destroy(heroView);
		heroView = null;

		deleteList();
		transform.parent.GetComponent<topPanel>().topChildPanelActive = false;
	}

	public void setTab(int tabid){
		// Clicking the tab that is already shown is ignored, so nothing is fetched again.
		if(tabid != nowTabid){
			nowTabid = tabid;

			if(nowTabid == 0){
				transform.Find("tablist/btn1").GetComponent<Image>().color = GM.CARDCOLOR[1];
				transform.Find("tablist/btn2").GetComponent<Image>().color = new Color(0,0,0);
				makeTab0();
			}else{
				transform.Find("tablist/btn1").GetComponent<Image>().color = new Color(0,0,0);
				transform.Find("tablist/btn2").GetComponent<Image>().color = GM.CARDCOLOR[1];
				makeTab1();
			}

			// For tab ids 0 and 1 exactly one of the two boxes is shown. Any other id goes through
			// the tab 1 branch but hides both.
			transform.Find("infobox").gameObject.SetActive( ((nowTabid == 0) ? true : false) );
			transform.Find("infobox2").gameObject.SetActive( ((nowTabid == 1) ? true : false) );
		}
	}

	void makeTab0(){
		// Clears the old rows and puts the header back first, so the header sits above the rows
		// that makeList adds later.
		deleteList();
		setMidashi();

		// The request starts only inside the showConnecting callback. Both the success and the
		// failure callback hide the connecting screen; on failure the grid keeps only the header.
		mainController.GC.blackScreen.showConnecting(delegate(){
			IEnumerator coroutine = mainController.api.getDepositList(delegate(deposit tempDeposit){
				depositData = tempDeposit;
				// Cached before SetupGuildContent runs, so the button label it writes shows the
				// new total.
				GM.MyData.depositGold = depositData.totalGold;

				mainController.GC.blackScreen.hideConnecting();
				SetupGuildContent();
				setFukidashi();
				makeList();
			},delegate{
				mainController.GC.blackScreen.hideConnecting();
			});
			// Started on mainController, so the coroutine belongs to that object rather than to
			// this panel.
			mainController.StartCoroutine(coroutine);
		});
	}

	void setFukidashi(){
		// Playtickets alone also enable the button, and clickOK accepts them as well.
		if(depositData.totalGold > 0 || depositData.totalPlayTicket > 0){
			string temp = GM.message[264];
			// Every '*' in message 264 is replaced by the gold total; for example, totalGold 250
			// puts "250" where '*' was.
			temp = temp.Replace("*", depositData.totalGold.ToString() );
			transform.Find("infobox/fukidashi/Text").GetComponent<Text>().text = temp;
			transform.Find("infobox/btnOK").GetComponent<Button>().interactable = true;

		}else{
			// This branch leaves btnOK as SetupGuildContent or an earlier call left it.
			transform.Find("infobox/fukidashi/Text").GetComponent<Text>().text = GM.message[266];
		}
	}

	void makeList(){
		GameObject temp = (GameObject)Resources.Load("UIparts/salesList");

		GameObject cardList;
		int count = 0;
		int totalall = 0;
		foreach (depositInner key in depositData.depositList){
			cardList = GameObject.Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity);
			cardList.transform.SetParent(transform.Find("infobox/list/filebox/Grid").gameObject.transform);
			cardList.transform.localScale = new Vector3(1f, 1f, 1f);
			cardList.transform.localPosition = Vector3.zero;

			// Rows alternate shades: rows 0, 1 and 2 come out light, dark, light.
			if(count % 2 == 0){
				cardList.GetComponent<Image>().color = new Color(0.85f, 0.85f, 0.85f);
			}else{
				cardList.GetComponent<Image>().color = new Color(0.71f, 0.71f, 0.71f);
			}

			cardList.transform.Find("dname").GetComponent<Text>().text = key.title;
			cardList.transform.Find("clear").GetComponent<Text>().text = key.clearTotalGold.ToString();
			cardList.transform.Find("death").GetComponent<Text>().text = key.deathTotalGold.ToString();
			cardList.transform.Find("copy").GetComponent<Text>().text = key.forkTotalGold.ToString();
			// The row total is clear + death + copy gold; for example, 10, 5 and 3 give 18. The
			// same sum is added to totalall.
			cardList.transform.Find("total").GetComponent<Text>().text = (key.clearTotalGold + key.deathTotalGold + key.forkTotalGold).ToString();

			totalall += (key.clearTotalGold + key.deathTotalGold + key.forkTotalGold);//合計

			count++;
		}
		//合計
		cardList = GameObject.Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity);
		cardList.transform.SetParent(transform.Find("infobox/list/filebox/Grid").gameObject.transform);
		cardList.transform.localScale = new Vector3(1f, 1f, 1f);
		cardList.transform.localPosition = Vector3.zero;
		// Only the total cell of this last row is filled; for example, rows of 18 and 7 give 25.
		// Its other cells keep whatever the prefab holds.
		cardList.transform.Find("total").GetComponent<Text>().text = totalall.ToString();
		//色
		cardList.GetComponent<Image>().color = new Color(1, 0.75f, 0.85f);
		// The pink row tint and red total text set this row apart from the data rows.
		cardList.transform.Find("total").GetComponent<Text>().color = new Color(1f, 0f, 0f);

		mainController.topPanel.hideFukidashi();
	}

	void setMidashi(){
		// The header uses the same cell names as the data rows (dname, clear, death, copy and
		// total), filled with localized titles.
		GameObject temp = (GameObject)Resources.Load("UIparts/salesListTitle");
		GameObject cardList = GameObject.Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity);
		cardList.transform.SetParent(transform.Find("infobox/list/filebox/Grid").gameObject.transform);
		cardList.transform.localScale = new Vector3(1f, 1f, 1f);
		cardList.transform.localPosition = Vector3.zero;
		cardList.transform.Find("dname").GetComponent<Text>().text = GM.message[233];
		cardList.transform.Find("clear").GetComponent<Text>().text = GM.message[629];
		cardList.transform.Find("death").GetComponent<Text>().text = GM.message[631];
		cardList.transform.Find("copy").GetComponent<Text>().text = GM.message[228];
		cardList.transform.Find("total").GetComponent<Text>().text = GM.message[630];
	}

	void deleteList(){
		// Destroy takes effect at the end of the frame. Looping over the live children is
		// therefore fine, and rows added later in the same frame, as setMidashi does, are not
		// removed.
		foreach(Transform child in transform.Find("infobox/list/filebox/Grid").transform){
			Destroy(child.gameObject);
		}
		// After each clear, this unloads assets that are no longer referenced and forces a garbage
		// collection.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void clickOK(){
		//回収するものが無い時は今すぐ回収出来ません
		if(GM.MyData.depositGold == 0 && (depositData == null || depositData.totalPlayTicket == 0)){
			mainController.IC.moveCursor();
			return;
		}
		mainController.GC.blackScreen.showConnecting(delegate(){
			// Sends the lastId from the most recent deposit fetch.
			IEnumerator coroutine = mainController.api.withdrawAll(depositData.lastId,delegate(){
				// The goldbank display is credited with depositGold before that value is set to 0
				// below; if the two lines were swapped, nothing would be added.
				transform.Find("goldbank").GetComponent<goldviewer>().addMyGold(GM.MyData.depositGold);
				mainController.GC.blackScreen.hideConnecting();
				GM.MyData.depositGold = 0;
				depositData.totalGold = 0;
				depositData.totalPlayTicket = 0;

				GC.playSE(24);

				// The table drops back to just the header. With both totals now 0, setFukidashi
				// shows message 266.
				deleteList();
				setMidashi();
				setFukidashi();

				mainController.SteamController.UnlockAchievement(2);

				mainController.IC.moveCursor();
			},delegate{
				mainController.IC.moveCursor();
				mainController.GC.blackScreen.hideConnecting();
			});
			StartCoroutine(coroutine);
		});
	}

	void makeTab1(){
		// UpdateData gets a callback that activates the quest panel when it completes. UpdateUI
		// runs straight away without waiting for that callback.
		questPanel.UpdateData(delegate{
			questPanel.gameObject.SetActive(true);
		}, true);

		questPanel.UpdateUI();
	}

	public void clickRewardOKbtn(){
		mainController.IC.moveCursor();
	}

	public void clickReward(int id){
		//報酬を受け取る処理
		if(reward[id,1] < 0){ //体力の場合
			GM.MyData.getBody( reward[id,1] * -1 );
			mainController.mainMessage.view(GM.message[358], true);
		}else{
			transform.Find("goldbank").GetComponent<goldviewer>().addMyGold(reward[id,1]);
		}
		// setBitFlag(10, id) runs after either branch, for the claimed id.
		GM.MyData.setBitFlag(10, id);
	}

	/// <summary>
	/// There are 41 rows, indexed 0 to 40. clickReward reads only the second column of the row at
	/// the given id.
	/// </summary>
	int[,] reward = new int[,]{
		{5, 100},
		{10, 200},
		{20, 300},
		{30, 400},
		{50, 1000},
		{80, 1000}, 
		{100, 2000},
		{120, 1000},
		{150, 1000},
		{180, 1000}, 
		{200, 1000},
		{230, 1000}, 
		{250, -33}, 
		{280, 1000}, 
		{300, 1000},
		{350, 1000},
		{400, 1000},
		{450, 1000},
		{500, -34},
		{550, 1000}, 
		{600, 2500},
		{650, 2500},
		{700, 2500},
		{750, 2500},
		{800, 2500},
		{850, 2500},
		{900, 5000},
		{950, 5000},
		{1000, -35},
		{1250, 5000}, 
		{1500, 5000}, 
		{1750, 5000},
		{2000, 10000},
		{3000, 20000},
		{4000, 30000},
		{5000, 40000},
		{6000, 50000},
		{7000, 60000},
		{8000, 70000},
		{9000, 80000},
		{10000, 100000}
	};
}
