/*
 * Runs the detail window for one dungeonCard in the make list: it fills the name, comment,
 * thumbnail, color and tag controls from the card, and its buttons edit, publish, copy, move,
 * play, delete or tag that card. Name and comment stay in the InputFields until checkNameChange
 * copies them into the card and sets changeCard, and hideStart is where a changed card is saved
 * and sent to CloudSave. Most button handlers first send name plus comment through
 * HealthyPlayRequest.CheckText, then run checkAllInput's ngword test before acting. Copy, move and
 * publish close the window and pass a slot choice to makeListPanelRef.selectHeaderStart, whose
 * callback rewrites the GM.MyData box arrays, saves them and refreshes the affected slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class sortListCard
{
	public sortListCard(long time, string name)
	{
		this.time = time;
		this.name = name;
	}
	public long time;
	public string name;
}

public class makeWinDetail : _WINbase {

	public makeListPanel makeListPanelRef;
	public GameObject makeListPanel;
	public playWinTag playWinTag;
	public dungeonCard card;
	/// <summary>
	/// Set when name, comment or color have been changed on the card; hideStart saves the card only
	/// while it is set. showStart clears it, but showStartBackFromEdit leaves it as it was.
	/// </summary>
	bool changeCard;
	int sizeid;
	/// <summary>
	/// Name and comment as last loaded or accepted; checkNameChange compares the fields against
	/// these, and hideStart restores them when a field fails the ngword test.
	/// </summary>
	string originalName;
	string originalComment;
	/// <summary>
	/// Loads the card into the controls before showing; changeCard is cleared only after loading,
	/// so a fresh open starts with no pending save.
	/// </summary>
	public void showStart(dungeonCard card)
	{
		mainController.IC.moveScene(-1);
		this.card = card;
		setCardInfo();
		setColor();
		show();
		changeCard = false;
		checkPermit();
	}
	/// <summary>
	/// Return path from the map editor: it uses showImmediate instead of show, keeps changeCard,
	/// and calls changeThumb again after showing so the image matches thumb.png as it is on disk at
	/// that moment.
	/// </summary>
	public void showStartBackFromEdit(dungeonCard card)
	{
		this.card = card;
		setCardInfo();
		setColor();
		showImmediate();
		changeThumb();
		checkPermit();
	}

	public override void showDone()
	{
		mainController.IC.moveScene(15);
	}

	public void hideStart()
	{
		// If either field fails ngword, both the card and the fields go back to the last accepted
		// text, so checkNameChange below finds no difference and the rejected text is never saved.
		if (!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result
			|| !new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result)
		{
			card.name = originalName;
			card.comment = originalComment;
			transform.Find("infobox/InputName").GetComponent<InputField>().text = originalName;
			transform.Find("infobox/InputComment").GetComponent<InputField>().text = originalComment;
		}
		checkNameChange();
		if (changeCard)
		{
			mainController.saving.show(2);
			// The cloud upload runs only when save reports success; the saving overlay is hidden
			// either way.
			if(card.save())
			{
				//load済みのファイルの名前を変更するとき用
				CloudSave.Instance.UploadFile(card.getName());
			}
			mainController.saving.hide();
		}
		// The list entry gets the current name and color whether or not anything was saved.
		makeListPanelRef.changeCardDetail(card.name, card.cardColor);
		hide();
		mainController.IC.moveScene(-1);
	}

	public override void hideDone()
	{
	}

	public void checkPermit()
	{
		// Exactly one of the two is active: the label when permit is true, the lock icon when it
		// is false.
		transform.Find("infobox/btnpublic/tx").gameObject.SetActive(card.permit);
		transform.Find("infobox/btnpublic/lock").gameObject.SetActive(!card.permit);
	}
	void checkNameChange()
	{
		// Copies both fields into the card if either one differs, then adopts them as the new
		// originals, so a second call with unchanged fields does nothing and leaves changeCard as
		// it was.
		if(originalName != transform.Find("infobox/InputName").GetComponent<InputField>().text
			|| originalComment != transform.Find("infobox/InputComment").GetComponent<InputField>().text)
		{
			card.name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
			card.comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
			changeCard = true;
			originalName = card.name;
			originalComment = card.comment;
		}
	}

	public void setCardInfo()
	{	
		Debug.Log(card.getName());

		// Taken before the fields are filled, so checkNameChange starts out seeing no difference.
		originalName = card.name;
		originalComment = card.comment;

		transform.Find("infobox/Imagebase/tx").GetComponent<Text>().text = GM.message[596];
		transform.Find("infobox/btnAddTag/btnAddTagTx").GetComponent<Text>().text = GM.message[360];
		transform.Find("infobox/btnDelete/tx").GetComponent<Text>().text = GM.message[229];
		transform.Find("infobox/btnCopy/tx").GetComponent<Text>().text = GM.message[228];
		transform.Find("infobox/btnpublic/tx").GetComponent<Text>().text = GM.message[232];
		transform.Find("infobox/btnModify/tx").GetComponent<Text>().text = GM.message[231];
		transform.Find("infobox/InputName/Placeholder").GetComponent<Text>().text = GM.message[233];
		transform.Find("infobox/InputComment/Placeholder").GetComponent<Text>().text = GM.message[234];

		changeThumb();
		string a = "";
		// The credit line appears only when originalUserName is neither null nor empty; otherwise
		// the label is cleared.
		if (card.originalUserName != "" && card.originalUserName != null)
		{
			a = GM.message[207] + card.originalUserName;
		}
		transform.Find("infobox/originalUser").GetComponent<Text>().text = a;
		transform.Find("infobox/InputName").GetComponent<InputField>().text = card.name;
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = card.comment;
		DateTime dt = timeUtil.getDateTime(card.dateModify);
		// The modify time is converted by timeUtil and shown to the minute in yyyy/MM/dd HH:mm
		// form.
		transform.Find("infobox/modify").GetComponent<Text>().text = dt.ToString("yyyy/MM/dd HH:mm");

		checkTagButton();//記載タグ
	}
	//使われてない...
	void inputNameEnd(InputField input)
	{
		Debug.Log(input.text);
	}
	void inputCommentEnd(InputField input)
	{
		Debug.Log(input.text);
	}

	/// <summary>
	/// Looks for thumb.png in the card's folder under GM.getPath(). When the file is present, its
	/// bytes are decoded into a new texture on the RawImage and the placeholder is hidden;
	/// otherwise the placeholder shows and the RawImage is hidden.
	/// </summary>
	public void changeThumb()
	{
		string dataPath = GM.getPath();
		if (System.IO.File.Exists(dataPath + card.getName() + "/thumb.png"))
		{
			byte[] readBinary = System.IO.File.ReadAllBytes(dataPath + card.getName() + "/thumb.png");

			// Textureのサイズは仮です。サイズは自動で変更されます。
			Texture2D readTexture = new Texture2D(0, 0);

			//Textureの読み込み
			readTexture.LoadImage(readBinary);

			// 画像ファイルをRawImageで表示する
			transform.Find("infobox/Imagebase").gameObject.SetActive(false);
			transform.Find("infobox/image").gameObject.SetActive(true);
			transform.Find("infobox/image").GetComponent<RawImage>().texture = readTexture;
		}
		else
		{
			transform.Find("infobox/Imagebase").gameObject.SetActive(true);
			transform.Find("infobox/image").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The color changes only after the remote check of name plus comment passes and then the
	/// ngword check passes; when the remote check fails, msg is shown and the color stays. Setting
	/// changeCard makes hideStart save the new color.
	/// </summary>
	public void changeCardColor(int c)
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック
				card.cardColor = c;
				setColor();
				changeCard = true;
			}
			else {
				main.View(msg);
			}
		});

	}


	public void setColor()
	{
		// cardColor indexes GM.CARDCOLOR directly, so it has to lie within that array's range.
		transform.Find("infobox").GetComponent<Image>().color = GM.CARDCOLOR[card.cardColor];
		transform.Find("close").GetComponent<Image>().color = GM.CARDCOLOR[card.cardColor];
	}

	/// <summary>
	/// Commits the pending name and comment into the card before passing it to the editor, so
	/// loadAndInit gets the edited text; nothing is saved here.
	/// </summary>
	public void clickModify()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック

				checkNameChange();
				mainController.editMap.setParent(makeListPanel);
				mainController.editMap.loadAndInit(card);
			}
			else {
				main.View(msg);
			}
		});
	}


	/// <summary>
	/// Does nothing further unless card.permit is true. A thumb.png must exist, and when the card
	/// has a thumbKey, the key makeThumbKey computes from the current file bytes must match it;
	/// otherwise message 180 is shown and the card stays where it is. A card with an empty thumbKey
	/// passes with any existing thumbnail.
	/// </summary>
	public void clickPublic()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (!res) {
				main.View(msg);
				return;
			}
			if (!checkAllInput()) return;//入力チェック
			if (card.permit)
			{
				string dataPath = GM.getPath();
				if (System.IO.File.Exists(dataPath + card.getName() + "/thumb.png"))
				{
					if (!string.IsNullOrEmpty(card.thumbKey))
					{
						byte[] readBinary = System.IO.File.ReadAllBytes(dataPath + card.getName() + "/thumb.png");
						if (card.thumbKey != mainController.editMap.makeThumbKey(readBinary))
						{
							mainController.mainMessage.view(GM.message[180], true);
							return;
						}
					}
					movePublic();
				}
				else
				{
					mainController.mainMessage.view(GM.message[180], true);
				}
			}
		});
	}

	/// <summary>
	/// Closes the window through hideStart, which saves pending changes, and asks for a slot in
	/// mode 1. If the chosen publishedBox slot is empty, it receives this card's name from myBox,
	/// the old myBox slot is blanked, nowBoxNumber moves to the chosen index, and the card is
	/// compiled before the published window opens. A negative choice reopens this window.
	/// </summary>
	public void movePublic()
	{
		hideStart();
		makeListPanelRef.selectHeaderStart(new makeListPanel.selectHeaderCallback((selectID) =>
			{
				if (selectID >= 0)
				{
					if (string.IsNullOrEmpty(GM.MyData.publishedBox[selectID]))
					{
						// The name is read from myBox before that slot is blanked; swapping these
						// two lines would publish an empty string.
						GM.MyData.publishedBox[selectID] = GM.MyData.myBox[makeListPanelRef.nowBoxNumber];
						GM.MyData.myBox[makeListPanelRef.nowBoxNumber] = "";
						makeListPanelRef.nowBoxNumber = selectID;
						mainController.saveMydata();
						BQMcompiler m = new BQMcompiler(card);
						m.compileAndSave();
						makeListPanelRef.renewCard(selectID);
						makeListPanelRef.winPublished.showStart(card);
					}
				}
				else
				{
					show();
				}
			}), GM.message[181], 1);
	}

	/// <summary>
	/// After both checks and committing edits, the window closes and a slot is chosen in mode 0. An
	/// empty myBox slot gets the copy at once. An occupied slot first asks for confirmation, then
	/// deletes the card stored there and copies over it. Cancelling the slot choice reopens the
	/// window.
	/// </summary>
	public void clickCopy()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック
				checkNameChange();
				hideStart();
				makeListPanelRef.selectHeaderStart(new makeListPanel.selectHeaderCallback((selectID) =>
				{
					if (selectID >= 0)
					{
						if (string.IsNullOrEmpty(GM.MyData.myBox[selectID]))
						{
							copyCard(selectID, card);
						}
						else
						{
							mainController.mainDialog.view(new dialog.dialogCallback((success) =>
							{
								if (success)
								{
									dungeonCard cardDelete = makeListPanelRef.loadLocalFile(GM.MyData.myBox[selectID]);
									if (cardDelete != null)
									{
										cardDelete.delete();
									}
									cardDelete = null;
									copyCard(selectID, card);
								}
							}), GM.message[182]);
						}
					}
					else
					{
						show();
					}
				}), GM.message[183], 0);
			}
			else {
				main.View(msg);
			}
		});

	}

	/// <summary>
	/// The copy's name is the source name cut to 35 characters, with message 228 and "_" in front;
	/// a 40-character name keeps its first 35. The new card is saved first. Then the source map
	/// data is unpacked with MsgPack, given newcard's make time and prefix, and saved. Only after
	/// that is the thumbnail copied and the slot pointed at the new card. A failed save at either
	/// stage shows message 671 and leaves the slot unchanged.
	/// </summary>
	public void copyCard(int selectID, dungeonCard card)
	{
		mainController.saving.show(1);
		string name = card.name;
		if (name.Length > 35)
		{
			name = name.Substring(0, 35);
		}
		name = GM.message[228] + "_" + name;
		dungeonCard newcard = new dungeonCard(name, card.comment, card.mapSizeX, card.mapSizeY, card.permit, card.originalUserName, card.originalUserID);

		if (newcard.save())
		{
			mapDataLocal m = new mapDataLocal(card);

			MsgPack.ObjectPacker ol = new MsgPack.ObjectPacker();
			m = ol.Unpack<mapDataLocal>(m.load());
			m.dateMake = m.dateModify = newcard.dateMake;
			m.prefix = newcard.prefix;
			if (m.save())
			{
				string dataPath = GM.getPath();
				//サムネが無い時も考慮
				try
				{
					// Copy errors of type IOException are only logged; the slot below is still
					// assigned to the new card, which then has no thumbnail.
					if (System.IO.File.Exists(dataPath + card.getName() + "/thumb.png"))
					{
						System.IO.File.Copy(dataPath + card.getName() + "/thumb.png", dataPath + newcard.getName() + "/thumb.png");
					}
				}
				catch (System.IO.IOException e)
				{
					Debug.LogError(e.Message);
					Debug.Log("err");
				}

				GM.MyData.myBox[selectID] = newcard.getName();
				mainController.saveMydata();
				makeListPanelRef.renewCard(selectID);
				m = null;
				newcard = null;
				card = null;
			}
			else
			{
				mainController.mainMessage.view((bool a) => { }, GM.message[671]);
			}
		}
		else
		{
			mainController.mainMessage.view((bool a) => { }, GM.message[671]);
		}
		mainController.saving.hide();
	}

	/// <summary>
	/// Moves the slot entry, not the card's files: the name string in the current slot goes to the
	/// chosen myBox slot, and the old slot becomes empty. If the target already holds a card,
	/// confirmation is asked and that card's files are deleted first. Both slots are refreshed
	/// after MyData is saved.
	/// </summary>
	public void clickMove()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック
				checkNameChange();
				hideStart();
				makeListPanelRef.selectHeaderStart(new makeListPanel.selectHeaderCallback((selectID) =>
				{
					if (selectID >= 0)
					{
						if (string.IsNullOrEmpty(GM.MyData.myBox[selectID]))
						{
							GM.MyData.myBox[selectID] = GM.MyData.myBox[makeListPanelRef.nowBoxNumber];
							GM.MyData.myBox[makeListPanelRef.nowBoxNumber] = "";
							mainController.saveMydata();
							makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
							makeListPanelRef.renewCard(selectID);
						}
						else
						{
							mainController.mainDialog.view(new dialog.dialogCallback((success) =>
							{
								if (success)
								{
									dungeonCard cardDelete = makeListPanelRef.loadLocalFile(GM.MyData.myBox[selectID]);
									if (cardDelete != null)
									{
										cardDelete.delete();
									}
									GM.MyData.myBox[selectID] = GM.MyData.myBox[makeListPanelRef.nowBoxNumber];
									GM.MyData.myBox[makeListPanelRef.nowBoxNumber] = "";
									mainController.saveMydata();
									makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
									makeListPanelRef.renewCard(selectID);
								}
							}), GM.message[182]);
						}
					}
					else
					{
						show();
					}
				}), GM.message[185], 0);
			}
			else {
				main.View(msg);
			}
		});
	}

	/// <summary>
	/// After both checks and a confirmation dialog, the loading panel's callback hides the top
	/// panel, compiles and saves the card, clears and deactivates the make list, and starts the
	/// dungeon with this card.
	/// </summary>
	public void clickPlay()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック

				mainController.mainDialog.view(new dialog.dialogCallback((success) =>
				{
					if (success)
					{
						GC.loadingPanel.show(new loadingPanel.dialogCallback(() =>
						{
							mainController.topPanel.hideThis();
							BQMcompiler m = new BQMcompiler(card);
							m.compileAndSave();
							makeListPanelRef.deleteList();
							makeListPanel.SetActive(false);
							mainController.GC.startDungeon(card, null, true, true, false);
						})
						);
					}
				}), GM.message[250]);
			}
			else {
				main.View(msg);
			}
		});
	}

	/// <summary>
	/// On confirmation, the name is taken for CloudSave before the local delete and before card is
	/// set to null. The current slot is blanked, saved and refreshed, and the window closes through
	/// hide instead of hideStart, so the deleted card is neither saved nor written back to the
	/// list.
	/// </summary>
	public void clickDelete()
	{
		mainController.mainDialog.view(new dialog.dialogCallback((success) =>
		{
			if (success)
			{
				CloudSave.Instance.Delete(card.getName());
				card.delete();
				card = null;
				GM.MyData.myBox[makeListPanelRef.nowBoxNumber] = "";
				mainController.saveMydata();
				makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
				hide();
			}
		}), GM.message[155]);
	}

	//オフィシャルアップロード
	public void clickOfficialUP()
	{
		// Behind the connecting screen, the card is compiled and saved, then publishMapOfficial
		// runs as a coroutine on this component. Both the success and error callbacks hide the
		// connecting screen; on success the returned card_id is also shown.
		mainController.GC.blackScreen.showConnecting(new blackScreen.dialogCallback(() =>
		{
			BQMcompiler m = new BQMcompiler(card);
			m.compileAndSave();
			IEnumerator exec = GC.mainController.api.publishMapOfficial(
				card.getName(),
				new apiController.publishCallback((long card_id, long publish_date) => {
					mainController.GC.blackScreen.hideConnecting();
					mainController.mainMessage.view( "upload成功 id=" + card_id ?? "", true);
				}),
				new apiController.errorCallback(() => {
					mainController.GC.blackScreen.hideConnecting();
				})
			);
			StartCoroutine(exec);
		}));

	}

	/// <summary>
	/// Appends the tag after a space, then re-evaluates whether more tags may be added.
	/// </summary>
	public void addTag(string tagname)
	{
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = transform.Find("infobox/InputComment").GetComponent<InputField>().text + " " + tagname;
		checkTagButton();
	}

	public void checkTagButton()
	{
		List<string> k = apiController.getTagListFromString(transform.Find("infobox/InputComment").GetComponent<InputField>().text);
		// The add-tag button stays enabled while fewer than three tags are found in the comment;
		// with two it is on, and a third turns it off.
		if (k.Count < 3)
		{
			transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = true;
		}
		else
		{
			transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = false;
		}
		k.Clear();
	}

	/// <summary>
	/// Called after the remote check passes; a false result, with the warning shown, stops the
	/// caller's action.
	/// </summary>
	public bool checkAllInput()
	{
        if (!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result ||
            !new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result)
        {
            mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
			return false;
        }
		return true;
	}

	/// <summary>
	/// Only warns when the name field fails ngword; the text is neither cleared nor reverted here,
	/// since checkAllInput and hideStart handle rejection.
	/// </summary>
	public void doneInputName()
	{
		if (!new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
		}
	}
	public void doneInputComment()
	{
		if (!new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], true);
		}
	}

	public void changeInput()
	{
		// Writes the name back after GM.RemoveNewLine; the comment field is not touched.
		transform.Find("infobox/InputName").GetComponent<InputField>().text = GM.RemoveNewLine(transform.Find("infobox/InputName").GetComponent<InputField>().text);
		
	}

	public void clickAddTag()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		HealthyPlayRequest.Instance.CheckText(ECheckText.Search, name + comment, (bool res, string msg) => {
			if (res) {
				if (!checkAllInput()) return;//入力チェック
				playWinTag.showStart(1);
			}
			else {
				main.View(msg);
			}
		});
	}
}
