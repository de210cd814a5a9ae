/*
 * Drives the detail window for one saved avatar card. Showing it fills the name and comment
 * fields, thumbnail, colour and equip label from the card, and typed edits stay in the input
 * fields until checkNameChange copies them onto the card. Most actions first send name plus
 * comment to HealthyPlayRequest.CheckText, then re-check them locally with checkAllInput, and act
 * only inside that callback. Closing through hideStart saves any recorded change, uploads the
 * card's file when the save succeeds, and refreshes the list panel. Copy, move and publish pick a
 * target slot through the list panel's selectHeaderStart, then rewrite the slot arrays in
 * GM.MyData.avatarData before saving user data and redrawing those slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class makeAvatarWinDetail : _WINbase
{
	/// <summary>
	/// Opens the window for a card chosen from the list, clears changeCard so the new card starts
	/// with no pending save, and sets the equip label from this card's state.
	/// </summary>
	public void showStart(avatarCard card)
	{
		mainController.IC.moveScene(-1);
		this.card = card;
		setCardInfo();
		setColor();
		show();
		changeCard = false;
		CheckEquip();
	}

	/// <summary>
	/// Shown on return from the editor: it appears without animation and does not move the input
	/// scene or reset changeCard, so a change recorded before editing still gets saved on close.
	/// </summary>
	public void showStartBackFromEdit(avatarCard card)
	{
		this.card = card;
		setCardInfo();
		setColor();
		showImmediate();
		changeThumb();
	}

	public override void showDone()
	{
        mainController.IC.moveScene(15);
	}

	/// <summary>
	/// If either field fails the ngword check, both the card and the fields go back to the values
	/// captured at load. checkNameChange then finds no difference, so rejected text is never saved.
	/// </summary>
	public void hideStart()
	{
		if(new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result == false
		 || new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result == false)
		{
			card.name = originalName;
			card.comment = originalComment;
            transform.Find("infobox/InputName").GetComponent<InputField>().text = originalName;
			transform.Find("infobox/InputComment").GetComponent<InputField>().text = originalComment;
		}
		
		checkNameChange();
		// Saves only when a colour or text change was recorded. The cloud upload happens only when
		// the local save reports success, and the saving indicator is hidden either way.
		if(changeCard)
		{
			mainController.saving.show(2);
			if(card.save(true))
			{
				SingletonBehaviour<CloudSave>.Instance.UploadFile(card.GetFileName());
			}
			mainController.saving.hide();
		}
		// The list panel receives the final name and colour even when nothing was saved.
		makeListPanelRef.changeCardDetail(card.name,card.cardColor);
		hide();
        mainController.IC.moveScene(-1);
	}

	public override void hideDone()
	{
	}

	/// <summary>
	/// When either field differs from the captured values, it copies both fields onto the card and
	/// marks it changed. It also moves the captured values forward, so a second call without new
	/// typing does nothing.
	/// </summary>
	private void checkNameChange()
	{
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

	/// <summary>
	/// Fills every label and field from the card and captures originalName and originalComment,
	/// which hideStart and checkNameChange later compare against. Calling it again discards any
	/// unsaved typing.
	/// </summary>
	public void setCardInfo()
	{
		Debug.Log(card.getName());

		originalName = card.name;
		originalComment = card.comment;

		transform.Find("infobox/Imagebase/tx").GetComponent<Text>().text = GM.message[596];
		transform.Find("infobox/btnAddTag/btnAddTagTx").GetComponent<Text>().text = GM.message[360];
		transform.Find("infobox/btnDelete/tx").GetComponent<Text>().text = GM.message[229];
		transform.Find("infobox/btnCopy/tx").GetComponent<Text>().text = GM.message[228];
		transform.Find("infobox/btnpublic/tx").GetComponent<Text>().text = GM.message[232];
		transform.Find("infobox/btnModify/tx").GetComponent<Text>().text = GM.message[231];

		transform.Find("infobox/InputName/Placeholder").GetComponent<Text>().text = "装扮名";
		transform.Find("infobox/InputComment/Placeholder").GetComponent<Text>().text = GM.message[234];
		changeThumb();
		

		// Without an original user name the line is set to empty text, so a previously shown
		// card's text does not remain.
		string tx = "";
		if(card.originalUserName != "" && card.originalUserName != null)
		{
			tx = GM.message[207]+card.originalUserName;
		}
		transform.Find("infobox/originalUser").GetComponent<Text>().text = tx;

		transform.Find("infobox/InputName").GetComponent<InputField>().text = card.name;
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = card.comment;

		System.DateTime date = timeUtil.getDateTime(card.dateModify);
		transform.Find("infobox/modify").GetComponent<Text>().text = card.GetStringAvatarType()+date.ToString("yyyy/MM/dd HH:mm");
		
		// Must run after the comment field is set, because the add-tag button state is computed
		// from that text.
		checkTagButton();
	}
	void inputNameEnd(InputField input)
	{
		Debug.Log(input.text);
	}

	void inputCommentEnd(InputField input)
	{
		Debug.Log(input.text);
	}

	/// <summary>
	/// Looks for thumb.png in the card's folder under GM.getPath(). When found, it loads it into a
	/// new texture, which LoadImage resizes from 0x0 to the image size, and swaps the Imagebase
	/// placeholder for the RawImage. Otherwise the placeholder is shown.
	/// </summary>
	public void changeThumb()
	{
		string savepath = GM.getPath();
		if (File.Exists(savepath + card.getName() + "/thumb.png"))
		{
			byte[] fileData = File.ReadAllBytes(savepath + card.getName() + "/thumb.png");
			Texture2D tex = new Texture2D(0, 0);
			tex.LoadImage(fileData);
			transform.Find("infobox/Imagebase").gameObject.SetActive(false);
			transform.Find("infobox/image").gameObject.SetActive(true);
			transform.Find("infobox/image").GetComponent<RawImage>().texture = tex;
		}else{
			transform.Find("infobox/Imagebase").gameObject.SetActive(true);
			transform.Find("infobox/image").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The colour is applied only later, inside the callback, after the remote check and
	/// checkAllInput both pass. It is then marked as changed so hideStart saves it.
	/// </summary>
	public void changeCardColor(int c)
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}

					card.cardColor = c;
					setColor();
					changeCard = true;
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// cardColor is used directly as an index into GM.CARDCOLOR, so it must be within that array.
	/// </summary>
	public void setColor()
	{
		transform.Find("infobox").GetComponent<Image>().color = GM.CARDCOLOR[card.cardColor];
		transform.Find("close").GetComponent<Image>().color = GM.CARDCOLOR[card.cardColor];
	}

	/// <summary>
	/// Commits the typed name and comment to the card before handing it to the editor, so the
	/// editor receives the current text. The editor is parented to makeListPanel.
	/// </summary>
	public void clickModify()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}
					checkNameChange();
					
					mainController.editAvatar.setParent(makeListPanel);
					mainController.editAvatar.loadAndInit(card);
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// Publishing requires a thumbnail. Without thumb.png, a message is shown and nothing moves.
	/// </summary>
	public void clickPublic()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}

					string movePublicMsg = "公开需要展示图。请在编辑模式使用相机工具进行拍摄。";
					if (File.Exists(GM.getPath() + card.getName() + "/thumb.png"))
					{
						// A card with no thumbKey passes with any existing thumbnail. Otherwise
						// the key computed from the file's current bytes by makeThumbKey must
						// equal the stored one.
						if(!string.IsNullOrEmpty(card.thumbKey))
						{
							byte[] fileData = File.ReadAllBytes(GM.getPath() + card.getName() + "/thumb.png");
							if(card.thumbKey != mainController.editAvatar.makeThumbKey(fileData))
							{
								mainController.mainMessage.view(movePublicMsg, noop:true);
								return;
							}
						}
						movePublic();
					}
					else
					{
						mainController.mainMessage.view(movePublicMsg, noop:true);
					}
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// An unequipped card gets message 1 as the label and can_equip true. An equipped card gets the
	/// fixed label and can_equip false.
	/// </summary>
	public void CheckEquip()
	{
		if(card.IsUnequipped()){
			txtEquipButton.text = GM.message[1];
			can_equip = true;
		}else{
			txtEquipButton.text = "卸下";
			can_equip = false;
		};
	}

	/// <summary>
	/// Passes the flag from the last CheckEquip to the card, then re-reads the card so the label
	/// and flag flip for the next click.
	/// </summary>
	public void ClickEquip()
	{
		card.SetEquip(can_equip);
		CheckEquip();
	}

	/// <summary>
	/// Closes first, saving edits, then asks the list panel for a published slot in mode 1. A
	/// non-negative selectID moves this card's entry from myAvatar[nowBoxNumber] into
	/// publishedAvatar[selectID], but only when that slot is empty. It then stamps dateModify,
	/// makes selectID the current box, saves, redraws and opens the published window. An occupied
	/// slot changes nothing and leaves this window closed; a negative selectID reopens it.
	/// </summary>
	public void movePublic()
	{
		hideStart();
		makeListPanelRef.selectHeaderStart
		(
			(selectID) =>
			{
				if(selectID >= 0)
				{
					if(string.IsNullOrEmpty(GM.MyData.avatarData.publishedAvatar[selectID]))
					{
						GM.MyData.avatarData.publishedAvatar[selectID] = GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber];
						GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber] ="";
						card.dateModify = timeUtil.getUnixTime(DateTime.Now);
						makeListPanelRef.nowBoxNumber = selectID;
						mainController.saveMydata();
						makeListPanelRef.renewCard(selectID);
						makeListPanelRef.winPublished.showStart(card);
					}
				}
				else
				{
					show();
				}
			},
			GM.message[181],
			1
		);
	}

	/// <summary>
	/// After the checks, commits the edits, closes with a save, and asks for a myAvatar slot in
	/// mode 0. An empty slot receives a copy at once. An occupied slot is confirmed with dialog
	/// 182, and on confirmation the card stored there is loaded and deleted before copying. A
	/// negative selectID reopens this window.
	/// </summary>
	public void clickCopy()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}
					checkNameChange();
					hideStart();
					
					makeListPanelRef.selectHeaderStart
					(
						(selectID) =>
						{
							if(selectID >= 0)
							{
								if(String.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[selectID]))
								{
									copyCard(selectID ,card);
								}
								else
								{
									mainController.mainDialog.view(
										(success) =>
										{
											if(success)
											{
												avatarCard c = makeAvatarListPanel.loadLocalFile(GM.MyData.avatarData.myAvatar[selectID]);
												if(c!=null)
												{
													c.delete();
												}
												c = null;
												copyCard(selectID,card);
											}
										},
										GM.message[182]
									);
								}
							}
							else
							{
								show();
							}
						},
						GM.message[183],
						0
					);
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// Builds a new card named message 228 plus "_" plus the source name. The source's comment,
	/// type, permit and original user are carried over.
	/// </summary>
	public void copyCard(int selectID, avatarCard card)
	{
		mainController.saving.show(1);

		string name = card.name;
		// Names longer than 35 characters are cut to characters 0–34, so a 40-character name loses
		// its last 5 before the prefix is added.
		if(name.Length > 35)
		{
			name = name.Substring(0,35);
		}
		name = GM.message[228]+"_"+name;

		avatarCard c = new avatarCard(name, card.comment, card.avatarType, card.permit, card.originalUserName, card.originalUserID);
		if(c.save(true))
		{
			avatarDataLocal ad = new avatarDataLocal(card);
			// The source's stored data is unpacked with MsgPack into a new object. It is then
			// given the new card's make date, as both make and modify date, and its prefix before
			// saving, so the copied data belongs to the new card.
			MsgPack.ObjectPacker cUnpacker = new MsgPack.ObjectPacker();
			ad = cUnpacker.Unpack<avatarDataLocal>(ad.load());
			ad.dateMake = ad.dateModify = c.dateMake;
			ad.prefix = c.prefix;
			if(ad.save(true))
			{
			
				string savepath = GM.getPath();
				// A failed thumbnail copy is only logged; the copy is still registered in the
				// slot, just without a thumbnail.
				try
				{
					if(File.Exists(savepath + card.getName() + "/thumb.png"))
					{
						File.Copy(savepath + card.getName() + "/thumb.png", savepath + c.getName() + "/thumb.png");
					}
				}
				catch(IOException e)
				{
					Debug.LogError("err " + e.Message);
				}
				
				
				// The slot stores the new card's getName() value, and user data is saved before
				// the slot is redrawn.
				GM.MyData.avatarData.myAvatar[selectID] = c.getName();
				mainController.saveMydata();
				makeListPanelRef.renewCard(selectID);

				ad = null;
				c = null;
				card = null;
			}
			else
			{
				// Either failed save shows message 671 and leaves every slot unchanged.
				mainController.mainMessage.view(
				(bool a)=>{},
				GM.message[671]);
			}
		}
		else
		{
			mainController.mainMessage.view(
			(bool a)=>{},
			GM.message[671]);
		}

		mainController.saving.hide();
	}
	
	/// <summary>
	/// Works like clickCopy but moves the entry. The current box's value goes to
	/// myAvatar[selectID], the current box is emptied, and both slots are saved and redrawn. When
	/// the target is occupied and dialog 182 is confirmed, the card there is loaded and deleted
	/// first.
	/// </summary>
	public void clickMove()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}
					checkNameChange();
					hideStart();
					
					makeListPanelRef.selectHeaderStart
					(
						(selectID) =>
						{
							if(selectID >= 0)
							{
								if(String.IsNullOrEmpty(GM.MyData.avatarData.myAvatar[selectID]))
								{
									GM.MyData.avatarData.myAvatar[selectID] =  GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber];
									GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber] ="";
									mainController.saveMydata();
									makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
									makeListPanelRef.renewCard(selectID);
								}
								else
								{
									mainController.mainDialog.view(
										(success) =>
										{
											if(success)
											{
												avatarCard c = makeAvatarListPanel.loadLocalFile(GM.MyData.avatarData.myAvatar[selectID]);
												c.delete();

												GM.MyData.avatarData.myAvatar[selectID] =  GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber];
												GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber] ="";
												mainController.saveMydata();
												makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
												makeListPanelRef.renewCard(selectID);
											}
										},
										GM.message[182]
									);
								}
							}
							else
							{
								show();
							}
						},
						GM.message[185],
						0
					);
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// After the checks and a confirmation with message 250, shows the loading panel and hides the
	/// top panel from its callback. No card data is changed.
	/// </summary>
	public void clickPlay()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}

					mainController.mainDialog.view(
						(success) =>
						{
							if(success)
							{
								GC.loadingPanel.show(
									()=>
									{
										mainController.topPanel.hideThis();
									}
								);
							}
						},
						GM.message[250]
					);
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}

	/// <summary>
	/// After confirmation, deletes the card's cloud file and local files, clears the current box,
	/// saves and redraws it. card is null from here until showStart or showStartBackFromEdit sets a
	/// new one.
	/// </summary>
	public void clickDelete()
	{
		mainController.mainDialog.view(
			(success) =>
			{
				if(success)
				{
					//cloud
					SingletonBehaviour<CloudSave>.Instance.Delete(card.GetFileName());

					//local
					card.delete();
					card = null;

					GM.MyData.avatarData.myAvatar[makeListPanelRef.nowBoxNumber] ="";
					mainController.saveMydata();
					makeListPanelRef.renewCard(makeListPanelRef.nowBoxNumber);
					hide();
				}
			},GM.message[155]
		);
	}

	/// <summary>
	/// Only shows the connecting screen, with an empty callback.
	/// </summary>
	public void clickOfficialUP()
	{
		mainController.GC.blackScreen.showConnecting(
			()=>{}
		);
	}

	/// <summary>
	/// Appends a space and the tag to the comment field only. The card itself changes when
	/// checkNameChange later sees the new comment.
	/// </summary>
	public void addTag(string tagname)
	{
		transform.Find("infobox/InputComment").GetComponent<InputField>().text = transform.Find("infobox/InputComment").GetComponent<InputField>().text + " " + tagname;
		checkTagButton();
	}

	/// <summary>
	/// Parses tags from the comment with apiController.getTagListFromString. Two tags keep the add
	/// button usable, while three or more disable it.
	/// </summary>
	public void checkTagButton()
	{
		List<string> tags =  apiController.getTagListFromString(transform.Find("infobox/InputComment").GetComponent<InputField>().text);
		if(tags.Count < 3)
		{
			transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = true;
		}
		else
		{
			transform.Find("infobox/btnAddTag").GetComponent<Button>().interactable = false;
		}
		tags.Clear();
	}

	/// <summary>
	/// The local check shared by the actions. It fails when ngword rejects either field, or when
	/// CheckCharOutLimit reports the name beyond limit 4. Each failure shows its message and
	/// returns false so the caller stops.
	/// </summary>
	public bool checkAllInput()
	{
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;

		if(new ngword(name).result == false || new ngword(comment).result == false)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
			return false;
		}

		if(TextHelper.CheckCharOutLimit(transform.Find("infobox/InputName").GetComponent<InputField>().text, 4) == true)
		{
			mainController.mainMessage.view("长度限制为最多四个字", noop:true);	
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only warns; the text stays in the field and is caught again by checkAllInput or hideStart.
	/// </summary>
	public void doneInputName()
	{
		if(new ngword(transform.Find("infobox/InputName").GetComponent<InputField>().text).result == false)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
		}
	}
	public void doneInputComment()
	{
		if(new ngword(transform.Find("infobox/InputComment").GetComponent<InputField>().text).result == false)
		{
			mainController.mainMessage.view(GM.message[(int)GM.messageCode.NGWORD_WARNING], noop:true);		
		}
	}

	/// <summary>
	/// Rewrites the name field with GM.RemoveNewLine applied to its own text.
	/// </summary>
	public void changeInput()
	{
		transform.Find("infobox/InputName").GetComponent<InputField>().text = GM.RemoveNewLine(transform.Find("infobox/InputName").GetComponent<InputField>().text);
	}

	/// <summary>
	/// List panel that holds nowBoxNumber, redraws slots and provides the slot picker.
	/// </summary>
	public makeAvatarListPanel makeListPanelRef;
	/// <summary>
	/// Object passed to the editor as its parent in clickModify.
	/// </summary>
	public GameObject makeListPanel;
	public Text txtEquipButton;
	/// <summary>
	/// Flag that ClickEquip hands to card.SetEquip; only CheckEquip sets it.
	/// </summary>
	private bool can_equip;

	/// <summary>
	/// Set by colour changes and by checkNameChange; hideStart saves and uploads only when it is
	/// true.
	/// </summary>
	private bool changeCard;
	public playWinTag playWinTag;
	public avatarCard card;

	private int sizeid;
	/// <summary>
	/// Captured by setCardInfo and moved forward by checkNameChange. hideStart restores these when
	/// a field fails ngword.
	/// </summary>
	private string originalName;
	private string originalComment;

	/// <summary>
	/// Opens the tag window with showStart(1) only after the remote and local text checks pass.
	/// </summary>
	public void clickAddTag()
	{
		//禁止タグをチェックする
		string name = transform.Find("infobox/InputName").GetComponent<InputField>().text;
		string comment = transform.Find("infobox/InputComment").GetComponent<InputField>().text;
		SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText
		(
			ECheckText.Search,
			name+comment,
			(res, msg) =>
			{
				if(res == true)
				{
					if(checkAllInput() == false)
					{
						return;
					}

					playWinTag.showStart(1);			
				}
				else
				{
					main.View(msg);
				}
			}
		);
	}
}
