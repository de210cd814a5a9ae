/*
 * Shows the saved search words as a two-column grid of buttons, newest first, and lets the player
 * pick one, delete one or clear them all. Picking a word stores it in search and closes the
 * window; hideDone then passes it to playListPanelRef.serachStart and returns to scene 1. Rows are
 * named by their display position, so the controller wiring in setController and the delete
 * mapping in clickDelWordFromControll both convert between that name and the index in
 * GM.MyData.serachHistory.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class playWinSearchHistory : _WINbase {

	public playListPanel playListPanelRef;
	public string search;

	public void showStart(){
		mainController.IC.moveScene( -1 );
		sceneID = 21;
		// Cleared on each open, so clickWord accepts one pick and hideDone starts a search only
		// when a word was picked.
		search = "";

		transform.Find("delHistory/tx").GetComponent<Text>().text = GM.message[271];

		show();
	}

	public override void showDone(){
		makeList();
		mainController.IC.moveScene(21);
	}

	public void hideStart(){
		mainController.IC.moveScene( -1 );
		hide();
	}

	public override void hideDone(){
		deleteList();
		if(!string.IsNullOrEmpty(search)){
			playListPanelRef.serachStart(search);
		}
		mainController.IC.moveScene(1);
	}

	void makeList(){
		GameObject temp = (GameObject)Resources.Load("UIparts/word");

		for(int i = GM.MyData.serachHistory.Count - 1; i >= 0;i--){
			GameObject cardList = GameObject.Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity);
			// The list is walked from the end, so the newest entry becomes child "0". With 5
			// entries, index 4 gets the name 0 and index 0 gets the name 4, while wordBtn still
			// receives the real list index.
			cardList.name = (GM.MyData.serachHistory.Count - i - 1).ToString();
			cardList.transform.SetParent(transform.Find("infobox/scroll/history").transform);
			cardList.transform.localPosition = Vector3.zero;
			cardList.transform.localScale = new Vector3(1f, 1f, 1f);

			cardList.transform.Find("tx").GetComponent<Text>().text = GM.MyData.serachHistory[i];
			cardList.GetComponent<wordBtn>().initialize(i);
		}
		// The height is 120 per entry, not per two-column row; for example, 6 entries give 720.
		transform.Find("infobox/scroll/history").GetComponent<RectTransform>().sizeDelta = new Vector2(800, 120 * GM.MyData.serachHistory.Count);
		StartCoroutine(setController());
	}

	IEnumerator setController(){
		// Waits 0.01 s before looking up the new children by name.
		yield return new WaitForSeconds(0.01f);

		//コントローラボタンの紐付け
		int bottonMax = GM.MyData.serachHistory.Count;

		controllerButton temp;

		int tate = 2;
		// maxTate is the index of the last row: 5 buttons in 2 columns give ceil(2.5) - 1 = 2.
		int maxTate = Mathf.CeilToInt((float)bottonMax / (float)tate) - 1;

		for(int i = 0; i < bottonMax; i++){

			temp = transform.Find("infobox/scroll/history/" + i).GetComponent<controllerButton>();

			//最初はcurcorを合わせておく
			if(i == 0){
				mainController.IC.nowSelectedBtn = temp;
			}

			int yoko = i % tate;
			int ue   = i / tate;

			//上の列
			if(ue != 0){
				temp.up = transform.Find("infobox/scroll/history/" + (i-tate)).GetComponent<controllerButton>();
			}
			//下の列：下の列が上の列に書き込まれる事があるので注意
			if(ue != maxTate){

				// With 5 buttons, button 2 points down to 4. Button 3 has no button 5, and because
				// its row 1 is above the last row, its down link falls back to the last button, 4.
				if(transform.Find("infobox/scroll/history/" + (i+tate)) != null){
					temp.down = transform.Find("infobox/scroll/history/" + (i+tate)).GetComponent<controllerButton>();
				}
				else if(maxTate > ue){
					temp.down = transform.Find("infobox/scroll/history/" + (bottonMax-1)).GetComponent<controllerButton>();
				}
			}
			//左
			if(yoko != 0){
				temp.left = transform.Find("infobox/scroll/history/" + (i-1)).GetComponent<controllerButton>();
			}
			//右：一番右の列と、ボタン総数の最後以外
			if(yoko != tate - 1 && i != bottonMax - 1){
				// The right link is skipped in the right column and on the last button; for
				// example, button 4 of 5 sits in the left column and gets none.
				temp.right = transform.Find("infobox/scroll/history/" + (i+1)).GetComponent<controllerButton>();
			}

		}

		StartCoroutine(setDefaultController());
	}

	IEnumerator setDefaultController(){
		yield return new WaitForSeconds(0.01f);

		UnityEngine.Debug.Log(GM.MyData.serachHistory.Count);

		if(GM.MyData.serachHistory.Count > 0){
			// The cursor goes to child 0, the newest entry; an empty history clears the selection
			// instead.
			mainController.IC.moveCursor(transform.Find("infobox/scroll/history/" + 0).GetComponent<controllerButton>());
		}else{
			mainController.IC.nowSelectedBtn = null;
		}
	}

	void deleteList(){
		foreach(Transform child in transform.Find("infobox/scroll/history").transform){
			Destroy(child.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void reserHistory(){
		mainController.mainDialog.view(delegate(bool success){
			// The history is cleared and rebuilt only after the dialog is confirmed.
			if(success){
				GM.MyData.serachHistory.Clear();
				deleteList();
				makeList();
			}
		}, GM.message[270]);
	}

	public void clickWord(int id){
		//search がセットされていない時だけ動く
		if(string.IsNullOrEmpty(search)){
			UnityEngine.Debug.Log( GM.MyData.serachHistory[id] );
			search = GM.MyData.serachHistory[id];
			hideStart();
		}
	}

	public void clickDelWordFromControll(controllerButton nowSelectedBtn){
		if(nowSelectedBtn != null){
			// Turns the display-order name back into a list index: with 5 entries, the name "0"
			// gives 5 - 1 - 0 = 4.
			int id = GM.MyData.serachHistory.Count - 1 - int.Parse(nowSelectedBtn.gameObject.name);
			clickDelWord(id);
		}
	}

	public void clickDelWord(int id){
		mainController.IC.hideCursor();
		mainController.mainDialog.view(delegate(bool success){
			if(success){
				// Removes the first entry equal to serachHistory[id], then rebuilds the grid.
				GM.MyData.serachHistory.Remove( GM.MyData.serachHistory[id] );
				deleteList();
				makeList();
			}else{
				// On cancel the cursor goes back to the same row, found with the same Count - id -
				// 1 naming that makeList uses.
				mainController.IC.moveCursor( transform.Find("infobox/scroll/history/" + (GM.MyData.serachHistory.Count - id - 1)).GetComponent<controllerButton>() );
			}
		}, GM.message[590]);
	}
}
