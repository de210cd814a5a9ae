/*
 * Drives the dungeon play menu, which has list buttons, pickup tags, a search box with history, a
 * lock overlay and step medals. showStart fills the labels and stats and opens the panel. showDone
 * registers scene 1 and runs any pending link search. The list, search and equip entry points run
 * only when idlebattlePanel is null or reports IsBossFight. Update also closes the panel on back
 * input only while buttonLock is clear. showLock and hideLock set and clear that lock, and
 * hideLock also checks whether step has crossed a new medal threshold.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic; // 追加

/// <summary>
/// Record of list name, search string, user name and page, set through its constructor.
/// </summary>
public class wordHistoryData{
	public string listName;
	public string searchString;
	public string userName;
	public int page;
	public wordHistoryData(string listName,string searchString,string userName,int page){
		this.listName=listName;
		this.searchString=searchString;
		this.userName=userName;
		this.page=page;
	}
}

public class playListPanel:_UIbase
{
	public GameObject playPanel,listGroup;
	public playDungeonList dungeonListRef;
	public map2dview map2dview;
	public string[] tagList;
	public favoritPanel favoritRef;
	public equipPanel equipPanel;
	public IdleBattlePanel idlebattlePanel;
	public string linkTarget="";

	public goldviewer my_goldview;
	/// <summary>
	/// Set by showLock and cleared by hideLock. While true, Update ignores input, clickListButton
	/// and clickSearch return early, and hideStart skips hide().
	/// </summary>
	public bool buttonLock;//操作してるときだけ有効化

	public int lastClearCount;
	private int clearNumTemp;


	/// <summary>
	/// Makes makePickupTag create tag buttons only once; later calls only toggle the tag area's
	/// visibility.
	/// </summary>
	private bool tagmade;
	public void showStart(){
		showStart("");
	}
	public void showStart(string linkTarget){
		showStart(linkTarget,false);
	}
	/// <summary>
	/// Landscape==1 uses root paths such as "input/InputField", while portrait nests them under
	/// "btngroup/scroll". linkTarget is kept so showDone can start a search with it.
	/// </summary>
	public void showStart(string linkTarget,bool deeplink){
		idlebattlePanel.Init(this);
		if(GM.CHINESE){
			transform.Find("btngroup/scroll/Panel/btn1/new").gameObject.SetActive(false);
		}
		this.linkTarget=linkTarget;
		if(GM.Landscape==1){
			transform.Find("btngroup/scroll/Panel").GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		}
		buttonLock=false;
		setMyInfo(true);

		playPanel.SetActive(true);
		show(!deeplink);
	
		dungeonListRef.setParent(gameObject);
		favoritRef.setParent(gameObject);

		transform.Find("btngroup/scroll/Panel/btn0/tx").GetComponent<Text>().text=GM.message[194];
		transform.Find("btngroup/scroll/Panel/btn1/tx").GetComponent<Text>().text=GM.message[195];
		transform.Find("btngroup/scroll/Panel/btn2/tx").GetComponent<Text>().text=GM.message[196];
		transform.Find("btngroup/scroll/Panel/btn4/tx").GetComponent<Text>().text=GM.message[198];
		transform.Find("btngroup/scroll/Panel/btn5/tx").GetComponent<Text>().text=GM.message[199];
		transform.Find("btngroup/scroll/Panel/btn6/tx").GetComponent<Text>().text=GM.message[200];
		transform.Find("btngroup/scroll/Panel/btn7/tx").GetComponent<Text>().text=GM.message[201];
		transform.Find("btngroup/scroll/Panel/btn8/tx").GetComponent<Text>().text=GM.message[202];
		transform.Find("btngroup/scroll/Panel/btn9/tx").GetComponent<Text>().text=GM.message[588];
		transform.Find("title").GetComponent<Text>().text=GM.message[178];

		// The button group is the full screen width and 430 less than the screen height.
		transform.Find("btngroup").GetComponent<RectTransform>().sizeDelta=new Vector2(GM.ScreenWidth,GM.ScreenHeight-430);
		
		if(GM.Landscape==1){
			transform.Find("input/InputField/Placeholder").GetComponent<Text>().text=GM.message[268];
		}else{
			transform.Find("btngroup/scroll/input/InputField/Placeholder").GetComponent<Text>().text=GM.message[268];
		}
		setMedal();
		setMyInfo(true);
		GC.playBGM(1);

	}
	/// <summary>
	/// sceneID must equal inputController.scene for Update to react to back input, so both are set
	/// to 1 here.
	/// </summary>
	public override void showDone(){
		mainController.IC.moveScene(1);
		sceneID=1;

		mainController.mainMessage.viewTutrial("playtut1",GM.splitMessage(286));
		GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(false);
			if(!string.IsNullOrEmpty(linkTarget)){
				serachStart(linkTarget);
			}

		idlebattlePanel.Show();
	}
	
	/// <summary>
	/// Runs only when IsBossFight is true. In that case the top panel returns and the scene moves
	/// back even when buttonLock keeps hide() from running.
	/// </summary>
	public override void hideStart(){
		
		if(idlebattlePanel.IsBossFight){
			GC.mainController.frontCanvas.transform.Find("topPanel").gameObject.SetActive(true);
			idlebattlePanel.Hide();
			if(!buttonLock)
				hide();
			mainController.IC.moveScene(-1);
			mainController.topPanel.show();
		}
	}

	public override void hideDone(){
		mainController.topPanel.topPanelStart();
		map2dview.hide();
	}

	public override void childShowEnd(){
		map2dview.hide();
	}

	public override void childHideStart(){
		setMyInfo(false);
		map2dview.moveCheck();
	}	

	public override void childHideEnd(){
	}	

	/// <summary>
	/// checkSwipe runs every unlocked frame, whatever the scene or dialogue state.
	/// </summary>
	public override void Update(){
		if(!buttonLock){
				if(sceneID==inputController.scene && !GM.winbaseON && !GC.dialogueON && !GM.blackScreenON){
					if(Input.GetKeyUp(KeyCode.Escape)||GC.Player0.GetButtonUp("DASH")||GC.Player0.GetButtonDown("CANCEL")||Input.GetKeyUp(KeyCode.Z)||Input.GetKeyUp(KeyCode.RightShift)||Input.GetKeyUp(KeyCode.LeftShift)||Input.GetMouseButtonUp(1)){
						// A focused search field takes the keys, so back input does not close the
						// panel while the player is typing.
						if(!transform.Find(GM.Landscape==1?"input/InputField":"btngroup/scroll/input/InputField").GetComponent<InputField>().isFocused){
							Debug.Log("sceneID"+sceneID);
							map2dview.checkAndStopCoroutin();
							hideStart();
						}
					}
				}
				checkSwipe();
		}
	}


	/// <summary>
	/// Tag area visibility follows tagList each call. At most 8 buttons are built, three per row
	/// and 64 down per row. In landscape, n=4 lands at (200,-34); in portrait it lands at
	/// (230,-34).
	/// </summary>
	public void makePickupTag(){

		if(GM.Landscape==1){
			if(tagList==null || tagList.Length==0){
				transform.Find("tag").gameObject.SetActive(false);
			}else{
				transform.Find("tag").gameObject.SetActive(true);
			}
		}else{
			if(tagList==null || tagList.Length==0){
				transform.Find("btngroup/scroll/tag").gameObject.SetActive(false);
			}else{
				transform.Find("btngroup/scroll/tag").gameObject.SetActive(true);
			}
		}


		if(!tagmade){

			GameObject tagBtn=(GameObject)Resources.Load("UIparts/tag");
			GameObject tmpTag;

			Transform tagParent;
			if(GM.Landscape==1){
				tagParent=transform.Find("tag/grid").transform;
			}else{
				tagParent=transform.Find("btngroup/scroll/tag/grid").transform;
			}


			int n=0;
			foreach(string s in tagList){
				tmpTag=Instantiate(tagBtn,new Vector3(0,0,0),Quaternion.identity) as GameObject;
				tmpTag.transform.SetParent(tagParent);
				tmpTag.name="tag"+n;
				tmpTag.transform.localScale=new Vector3(1,1,1);
				tmpTag.transform.localPosition=Vector3.zero;
				if(GM.Landscape==1){
				tmpTag.GetComponent<RectTransform>().sizeDelta=new Vector2(190,50);
				tmpTag.GetComponent<RectTransform>().anchoredPosition=new Vector2((n%3)*200,30+(n/3)*(-64));
				}else{
				tmpTag.GetComponent<RectTransform>().anchoredPosition=new Vector2((n%3)*230,30+(n/3)*(-64));
				}
				tmpTag.transform.Find("tx").GetComponent<Text>().text=s;
				// n is the tag's index in tagList, the index clickTag reads.
				tmpTag.GetComponent<wordBtn>().initializeTag(n,transform);
				n++;
				if(n>=8)break;//9個目以移行表示しない
			}

			tagmade=true;
		}
	}


	/// <summary>
	/// Portrait only. Row index = -y/88. The grid is scrolled so that band row*88..row*88+88 fits
	/// in the window tagPos..tagPos+tagSize. Example: y=-176 gives row 2, band 176..264. With
	/// tagPos 0 and tagSize 200, 264&gt;200, so tagPos becomes 64.
	/// </summary>
	public void checkScroll(controllerButton nowSelectedBtn){
		if(nowSelectedBtn.name.Substring(0,3)!="tag"){return;}
		int btnMuki=(int)(nowSelectedBtn.GetComponent<RectTransform>().anchoredPosition.y*-1/88);		
		float tagPos=transform.Find("btngroup/scroll/tag/grid").GetComponent<RectTransform>().anchoredPosition.y;
		float tagSize=transform.Find("btngroup/scroll/tag").GetComponent<RectTransform>().sizeDelta.y;
		if(btnMuki*88+88 > (tagPos+tagSize)){
			tagPos=(btnMuki*88+88)-tagSize;
		}else if(btnMuki*88 < tagPos){
			tagPos=btnMuki*88;
		}else{
			return;
		}
		transform.Find("btngroup/scroll/tag/grid").GetComponent<RectTransform>().anchoredPosition=new Vector2(0,tagPos);
	}

	/// <summary>
	/// Opens a connectDB for the clear count and closes it after use. Clear count and step are
	/// zero-padded to 6 digits.
	/// </summary>
	public void setMyInfo(bool cleraflg){
	
		connectDB myDB=new connectDB();//データベース接続

		transform.Find("2dBack/clear/info").GetComponent<Text>().text=GM.zeroText(myDB.countClear(),6);
		transform.Find("2dBack/step/info").GetComponent<Text>().text=GM.zeroText(GM.MyData.step,6);
		my_goldview.setMyGold();
	
		myDB.close();//データベースを閉じる

	}

	/// <summary>
	/// Writes the idle level into the step field, replacing the step value that setMyInfo shows.
	/// </summary>
	public void setStep(){
		transform.Find("2dBack/step/info").GetComponent<Text>().text=GM.zeroText(GM.MyData.idledata.level,6);
	}

	/// <summary>
	/// Spawns g/4 gold chips, capped at 15. For example, g=40 gives 10, g=100 gives 15, and g&lt;4
	/// gives none. The gold view is increased by g 0.8 seconds later.
	/// </summary>
	public void getGoldText(int g){
		for(int i=0;i<(g/4<15?g/4:15);i++){
			GameObject goldChipInstance=Instantiate(Resources.Load("effects2D/goldChip") as GameObject,new Vector3(0,0,0),Quaternion.identity) as GameObject;
			goldChipInstance.transform.SetParent(my_goldview.transform);
			goldChipInstance.transform.localScale=new Vector3(1.4f,1.4f,1.4f);
			goldChipInstance.tag="event";
			goldChipInstance.GetComponent<drainAnime>().initGC(GC, new Vector3(426,-1375));
			goldChipInstance.transform.localScale=new Vector3(2.8f,2.8f,2.8f);
		}
		StartCoroutine(getCoinsText(g));
	}
	

	IEnumerator getCoinsText(int g){
		
		yield return new WaitForSeconds(0.8f);
		my_goldview.addMyGold(g);
	}

	
	public void clickListButton(int id){
		if(idlebattlePanel!=null)
             if(!idlebattlePanel.IsBossFight) return;

		// Runs before the lock check, so the card buffer is reset even when a locked click does
		// nothing else.
		DungeonListHelper.ResetCardsBuffer();
		if(buttonLock){return;}//ロック中は内容作動しない
		string moveTarget="";
		// Ids outside 0–9 leave moveTarget empty, and it is still passed on.
		switch(id){
			case 0:
				moveTarget="new";break;
			case 1:
				moveTarget="rank";break;
			case 2:
				moveTarget="random";break;
			case 3:
				moveTarget="honer";break;
			case 4:
				moveTarget="history";break;
			case 5:
				moveTarget="official";break;
			case 6:
				moveTarget="recommend";break;
			case 7:
				moveTarget="death";break;
			case 8:
				moveTarget="rank-new";break;
			case 9:
				moveTarget="favorit";break;
		}
		// Id 9 opens the favorites panel instead of the dungeon list.
		if(id==9){
			favoritRef.showStart();
		}else{
			dungeonListRef.showStart(moveTarget,id);
		}
	}

	public void clickSearch(){
		if(idlebattlePanel!=null)
             if(!idlebattlePanel.IsBossFight) return;

		if(buttonLock){return;}//ロック中は内容作動しない
		string searchValue;
		if(GM.Landscape==1){
		searchValue=transform.Find("input/InputField").GetComponent<InputField>().text;
		}else{
		searchValue=transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().text;
		}


		// Empty input shows message 268, the same text as the field placeholder.
		if(string.IsNullOrEmpty(searchValue)){
			mainController.mainMessage.view(GM.message[268],true);
			return;
		}

		// The search starts only if ngword reports true and the asynchronous CheckText callback
		// returns res true. A false res shows the returned msg instead.
		if(new ngword(searchValue).result){
			SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText(ECheckText.Search, searchValue, (bool res, string msg) =>
			{
				if(!res) 
				{ 
					main.View(msg); 
					return;
				}

				serachStart(searchValue);
				return;
			});
		}else{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING],true);
		}

	}
	/// <summary>
	/// Records the word in history before opening the list in "search" mode.
	/// </summary>
	public void serachStart(string word){

		if(idlebattlePanel!=null)
             if(!idlebattlePanel.IsBossFight) return;

		addHistory(word);
		dungeonListRef.showStart("search",word,0);
	}


	/// <summary>
	/// Moves a repeated word to the end instead of duplicating it. Above 30 entries, the oldest
	/// (index 0) is dropped. For example, adding a new word to 30 gives 31, and the first entry is
	/// removed.
	/// </summary>
	public void addHistory(string word){
		Debug.Log(word);
		if(GM.MyData.serachHistory==null)GM.MyData.serachHistory=new List<string>();
		GM.MyData.serachHistory.Remove(word);
		GM.MyData.serachHistory.Add(word);//一番上に
		if(GM.MyData.serachHistory.Count>30)
		GM.MyData.serachHistory.Remove(GM.MyData.serachHistory[0]);//一番上に来るように
			

	}
	

	/// <summary>
	/// id indexes tagList directly, so it must come from a built tag.
	/// </summary>
	public void clickTag(int id){
		serachStart(tagList[id]);
	}

	/// <summary>
	/// The lock overlay grows from 0.2 to full scale over 0.4 seconds.
	/// </summary>
	public void showLock(){
		buttonLock=true;
		transform.Find("btnLock").gameObject.SetActive(true);	
		if(GM.CHINESE){	
			transform.Find("btnLock/btnLock/Text").GetComponent<Text>().text="...";
		}
		transform.Find("btnLock/btnLock").transform.localScale=new Vector3(0.2f,0.2f,0.2f);
		LeanTween.scale(transform.Find("btnLock/btnLock").gameObject,new Vector3(1,1,1),0.4f);
	}

	/// <summary>
	/// The lock clears at once, while the overlay shrinks and is deactivated in endHideLock after
	/// the tween.
	/// </summary>
	public void hideLock(){
		buttonLock=false;
		transform.Find("btnLock/btnLock").transform.localScale=new Vector3(0.2f,0.2f,0.2f);
		LeanTween.scale(transform.Find("btnLock/btnLock").gameObject,new Vector3(0.2f,0.2f,0.2f),0.4f).setOnComplete(endHideLock);	

	
		// Step thresholds for medal levels 1–5, stored in counter[9]. The level is only ever
		// raised. For example, step 3000 sets level 3 if counter[9] is below 3.
		int[] clearTrigler=new int[]{500,1000,2500,5000,10000};

		bool newmedal=false;

		if(GM.MyData.step>=clearTrigler[0]){
			if(GM.MyData.step>=clearTrigler[1]){
				if(GM.MyData.step>=clearTrigler[2]){
					if(GM.MyData.step>=clearTrigler[3]){
						if(GM.MyData.step>=clearTrigler[4]){
							if(GM.MyData.counter[9]<5){
							GM.MyData.counter[9]=5;
							newmedal=true;

							}
						}else{
							if(GM.MyData.counter[9]<4){
							GM.MyData.counter[9]=4;
							newmedal=true;
							}
						}
					}else{
						if(GM.MyData.counter[9]<3){
						GM.MyData.counter[9]=3;
						newmedal=true;
						}
					}
				}else{
					if(GM.MyData.counter[9]<2){
					GM.MyData.counter[9]=2;
					newmedal=true;
					}
				}
			}else{
				if(GM.MyData.counter[9]<1){
				GM.MyData.counter[9]=1;
				newmedal=true;
				}
			}
		
		}



		// In message 349, * becomes the new level's threshold, @ becomes message 349+level, and #
		// becomes (1-getPlayGoldRate())*100. For level 3 that means "2500" and message 352.
		if(newmedal){
			string tmpMessage=GM.message[349];
			tmpMessage=tmpMessage.Replace("*",clearTrigler[(int)GM.MyData.counter[9]-1].ToString());
			tmpMessage=tmpMessage.Replace("@",GM.message[349+(int)GM.MyData.counter[9]]);
			tmpMessage=tmpMessage.Replace("#",((1-GM.MyData.getPlayGoldRate())*100).ToString());
			mainController.mainMessage.view(tmpMessage,true);
			setMedal();
		}

	}
	void endHideLock(){

		transform.Find("btnLock").gameObject.SetActive(false);	

	}


	/// <summary>
	/// Level 0 hides the medal. Otherwise only the child named level-1 (0–4) stays active.
	/// </summary>
	void setMedal(){
		Debug.Log("medal "+GM.MyData.counter[9]);
		if(GM.MyData.counter[9]!=0){
		transform.Find("medal").gameObject.SetActive(true);
		for(int i=0;i<5;i++){		
			transform.Find("medal/"+i).gameObject.SetActive(false);
		}
		transform.Find("medal/"+(int)(GM.MyData.counter[9]-1)).gameObject.SetActive(true);
		}else{
			transform.Find("medal").gameObject.SetActive(false);
		}
	}


	/// <summary>
	/// Strips line breaks from the portrait search field's text.
	/// </summary>
	public void changeInput(){//スクリプトaddしてもタブメニュが出ないので前からついてるとこにつける
		transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().text=GM.RemoveNewLine(transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().text);
	}

	public void clickEquip(){
		if(idlebattlePanel!=null)
             if(!idlebattlePanel.IsBossFight) return;
		equipPanel.showStart(null);
	}

	/// <summary>
	/// Same guard as the parameterless clickEquip. onhide is passed to equipPanel.showStart.
	/// </summary>
	public void clickEquip(System.Action onhide=null){
		if(idlebattlePanel!=null)
             if(!idlebattlePanel.IsBossFight) return;
		equipPanel.showStart(onhide);
	}
	/// <summary>
	/// Toggles focus on the portrait search field, and returns the cursor through IC.moveCursor
	/// when leaving it.
	/// </summary>
	public void searchInputFocus(){
			if(transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().isFocused){
				transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().DeactivateInputField();
				mainController.IC.moveCursor();
			}else{
				transform.Find("btngroup/scroll/input/InputField").GetComponent<InputField>().ActivateInputField();
			}
	}
}
