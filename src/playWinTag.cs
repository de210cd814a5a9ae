/*
 * Lists playListPanelRef.tagList as word buttons without delete buttons. When a tag is picked, it
 * is sent on close to one of three targets chosen by makeMode: 0 starts a play-list search, 1 adds
 * it through makeWinDetailRef, and 2 through makeWinPublishedRef. Any other mode, or closing
 * without a pick, sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class playWinTag : _WINbase {

	public playListPanel playListPanelRef;
	public string search;

	public makeWinDetail makeWinDetailRef;
	public makeWinPublished makeWinPublishedRef;

	private int makeMode = 0;

	public void showStart( int makeMode ){
		// Takes the panel from mainController on every open, replacing whatever reference the
		// field held.
		playListPanelRef = mainController.playListController;

		UnityEngine.Debug.Log("WINTAG");

		this.makeMode = makeMode;
		search = "";

		makeList();
		show();
	}

	public override void showDone(){}

	public void hideStart(){
		hide();
	}

	public override void hideDone(){
		deleteList();
		if(!string.IsNullOrEmpty(search)){
			switch( makeMode ){
				case 0:
					playListPanelRef.serachStart(search);
					break;
				case 1:
					makeWinDetailRef.addTag(search);
					break;
				case 2:
					makeWinPublishedRef.addTag(search);
					break;

			}
		}
	}

	void makeList(){
		GameObject temp = (GameObject)Resources.Load("UIparts/word");

		for(int i = 0; i < playListPanelRef.tagList.Length;i++){
			GameObject cardList = GameObject.Instantiate(temp, new Vector3(0, 0, 0), Quaternion.identity);
			cardList.transform.SetParent(transform.Find("infobox/scroll/history").transform);
			cardList.transform.localScale = new Vector3(1f, 1f, 1f);
			cardList.transform.localPosition = Vector3.zero;

			cardList.transform.Find("tx").GetComponent<Text>().text = playListPanelRef.tagList[i];
			cardList.GetComponent<wordBtn>().initialize(i);

			// wordBtn.initialize looks up the del child, so it must run before this line; Destroy
			// only takes effect at the end of the frame.
			Destroy(cardList.transform.Find("del").gameObject);
		}
		// Two tags per row at 120 each: 5 tags give ceil(2.5) = 3 rows, so 360 high.
		transform.Find("infobox/scroll/history").GetComponent<RectTransform>().sizeDelta = new Vector2(800, 120 * Mathf.CeilToInt(playListPanelRef.tagList.Length / 2f) );
	}

	void deleteList(){
		foreach(Transform child in transform.Find("infobox/scroll/history").transform){
			Destroy(child.gameObject);
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public void reserHistory(){
		playListPanelRef.mainController.mainDialog.view(delegate(bool success){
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
			UnityEngine.Debug.Log( playListPanelRef.tagList[id] );
			search = playListPanelRef.tagList[id];
			hideStart();
		}
	}

}
