/*
 * Runs the settings screen: it loads stored preferences into GM at startup, shows them as on/off
 * toggles and labels, writes them back to PlayerPrefs, and applies them to quality, audio and the
 * cache folder. Opening goes through showStart, which pauses play and moves input to scene 13 once
 * the show animation ends; closing goes through hideStart, which restores play, saves and applies
 * settings. The screen also handles account actions: switching or cancelling the account, data
 * transfer and restore through coroutines started behind a connecting overlay, and privacy pages.
 * GM.CACHEMAX is always capped through chengeCachemax before it is saved or applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GCloud.MSDK;
using MSDKHelper;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.UI;

public class config : _UIbase
{
	/// <summary>
	/// Holds GC.nowPlaying while the screen is open, so hideStart can restore it.
	/// </summary>
	public bool tempPlaying;

	public screenManager screenManager;

	public GameObject touchBar;

	public GameObject seBar;

	public GameObject bgmBar;

	public GameObject migratecodeview;

	private bool bannerTemp;

	public string migrationKey;

	private bool migrationSuccessFlg;

	public staffroll staffroll;

	public ControlMapper ControlMapper;

	public remap reMap;

	public configSetting configData = new configSetting();

	public controllerButton BGMobj;

	public controllerButton SEobj;

	/// <summary>
	/// The index order here is the dropdown order; getLanguage and getLanguageInt convert between
	/// index and name using this array.
	/// </summary>
	private string[] langName = new string[9] { "Japanese", "English", "简体中文", "繁体中文", "Korean", "Russian", "French", "German", "Spanish" };

	public languageWin languageWin;

	private const string QuitGamePath = "https://gacc-account-web.odp.qq.com/writeoff.html";

	/// <summary>
	/// While true, Update ignores the close keys, so Escape and the other buttons reach the key
	/// mapper; clickKeyConfig sets it, and doneKeyconfig and showStart clear it.
	/// </summary>
	private bool nowkeyConfig;

	private const string CancelGameTips = "\u3000\u3000尊敬的{0}，对您注销本游戏深表遗憾。为保障您的账号安全和相关权益，您需先行检查，并确保和承诺您申请注销的游戏账号已经同时满足以下条件，这些条件包括但不限于：\n1.<b><color=#ff0000>账号处于安全状态</color></b>：最近两周内无开启二级密码、免密操作等敏感操作，账号为正常使用中且无被盗等风险。且账号未处于违规处理（违规处理指账号因违反该游戏相关协议、规则被采取封号及其他处理措施）期间。\n2.<b><color=#ff0000>游戏收益已结清或得到妥善处理</color></b>：包括但不限于点券、钻石、金币、道具、体验卡、会员权益及其他游戏收益等。请您妥善处理您的游戏收益，若注销时未处理，视为您自愿放弃该等游戏收益;\n3.<b><color=#ff0000>账号无未完成状态订单</color></b>：包括但不限于基于该游戏账号产生的有关网络游戏虚拟货币、虚拟道具、周边商品等的订单；\n4.如存在<b><color=#ff0000>战队创建者身份、亲密关系及其他互动关系的，确保该等关系已解除</color></b>：包括但不限于确保情侣、死党、闺蜜、师徒等关系解除，创建战队的用户需解除战队创建者身份；\n5.<b><color=#ff0000>账号无任何纠纷</color></b>：包括投诉举报、被投诉举报、国家机关调查、仲裁、诉讼等纠纷；\n\n您知悉并同意：在您的游戏账号注销后，将（可能）产生包括但不限于如下后果，并需要您自行承担：\n1.您将无法登录、使用该游戏账号，您的好友无法与您在本游戏内进行互动；\n2.除法律法规或本协议另有规定外，您该游戏账号下的个人信息将会被删除或匿名化处理。您无法再找回您的个人信息，也无权要求我们找回，前述个人信息包括但不限于：头像、昵称、战绩、充值和消费记录、地理位置、聊天记录等内容。如您的账号曾因违反国家相关法律法规及（或）《腾讯游戏许可及服务协议》相关规定被我们采取封号及（或）其他处理措施的，为了维护您及其他相关权利人的合法权益所必须，在您游戏账号注销后我们可能会对与该账号违规行为有关的游戏数据保留3年。在保留期限内，我们除将该数据用于维护您及其他相关权利人的合法权益外，不会用于其他目的 。\n3.账号注销的，本游戏的相关收益也将会被删除，据此，也特别提示您，在您注销本游戏账号前请您妥善处理您的游戏收益或相关的游戏收益已结清。一旦您注销本游戏账号，如该游戏账号下还存在游戏收益的（包括在本游戏使用期间已产生的及未来可能产生的游戏收益），视为您自愿放弃该游戏收益，且我们有权对该游戏账号下的全部游戏收益做清除处理，因此产生的后果由您自行承担，您同意不会要求我们恢复或赔偿该游戏收益。前述游戏收益包括但不限于：游戏会员权益、等级；与游戏角色成长升级相关的所有数据（包括但不限于经验值、荣誉值、声望值、称号等）；尚未使用的网络游戏虚拟货币、虚拟道具等虚拟物品（如卡券、金币、钻石、道具及其他等）；已经购买的未到期的服务；已产生但未消耗完毕的其他游戏收益或未来预期的游戏收益等。\n4.账号一旦注销，将无法恢复。即使您在注销后以相同QQ、微信或腾讯认可的其他账号作为游戏账号再次向我们申请注册登录本游戏的，此时该账号将视为新的用户账号。因此，我们善意地提醒您在申请注销前对需要备份的内容提前做好备份；\n5.账号一旦注销（指锁定期届满，账号正式注销），您与我们签署的有关本游戏的《腾讯游戏许可及服务协议》终止（但已约定继续生效的除外）。但该等协议的终止并不影响游戏账号注销前您使用本游戏服务应当承担的相关责任，您仍需要对游戏账号注销前使用本游戏服务的行为承担相应责任，包括但不限于可能产生的违约责任、损害赔偿责任及履约义务等。\n6.其他因账号注销（可能）产生的后果。";

	/// <summary>
	/// The cache limit last applied; setSceneFromConfig compares it with GM.CACHEMAX and calls
	/// manageCacheFolder only when the two differ.
	/// </summary>
	private int CACHEMAXTEMP;

	/// <summary>
	/// userId and userPw are filled by clickTransfer and passed on by clickSendID; userPw stays
	/// unset until an upload reports its password.
	/// </summary>
	private string userId;

	private string userPw;

	/// <summary>
	/// Closes only when no key remap, staff roll, dialogue or black screen is active and the input
	/// scene is 13. Z is ignored while any child InputField has focus, so typing a Z into the ID or
	/// history field does not close the screen.
	/// </summary>
	public override void Update()
	{
		if (!nowkeyConfig && !staffroll.staffnow && !GC.dialogueON && !GM.blackScreenON)
		{
			if (Input.GetKeyUp(KeyCode.Escape) || GC.Player0.GetButtonUp("DASH") || GC.Player0.GetButtonUp("CANCEL") || (Input.GetKeyUp(KeyCode.Z) && !Array.Exists(GetComponentsInChildren<InputField>(), f => f.isFocused)))
			{
				if (mainController.IC.scene == 13)
				{
					clickCloseConfig();
				}
			}
		}
	}

	public override void Start()
	{
		setRatio();
	}

	public void setRatio()
	{
		RectTransform component = base.transform.Find("configGroup").GetComponent<RectTransform>();
	}

	public void clickConfig()
	{
		showStart();
	}

	/// <summary>
	/// nowButtonPressed blocks a second open. nowPlaying is copied before it is cleared. Input goes
	/// to scene -1 here and only moves to 13 in showDone, after the show animation.
	/// </summary>
	public void showStart()
	{
		if (!mainController.nowButtonPressed)
		{
			GM.configON = true;
			tempPlaying = GC.nowPlaying;
			GC.nowPlaying = false;
			nowkeyConfig = false;
			setOnOff();
			base.gameObject.SetActive(value: true);
			mainController.nowButtonPressed = true;
			setText();
			base.sceneID = 13;
			mainController.IC.moveScene(-1);
			show();
		}
	}

	/// <summary>
	/// Also called by onChangeLanguage, so every label is re-read from the newly loaded GM.message
	/// table.
	/// </summary>
	private void setText()
	{
		base.transform.Find("title").GetComponent<Text>().text = GM.message[15];
		base.transform.Find("myid").GetComponent<Text>().text = "";
		base.transform.Find("configGroup/pnl/shadow").GetComponent<Text>().text = GM.message[112];
		base.transform.Find("configGroup/pnl/sound").GetComponent<Text>().text = GM.message[113];
		base.transform.Find("configGroup/pnl/BGM/Text").GetComponent<Text>().text = GM.message[114];
		base.transform.Find("configGroup/pnl/SE/Text").GetComponent<Text>().text = GM.message[115];
		base.transform.Find("configGroup/pnl/message").GetComponent<Text>().text = GM.message[133];
		base.transform.Find("configGroup/pnl/landscape").GetComponent<Text>().text = GM.message[127];
		base.transform.Find("configGroup/pnl/history").GetComponent<Text>().text = "保存记录的数量";
		Button quitButton = base.transform.Find("configGroup/pnl/buttonGroup/quit").GetComponent<Button>();
		if ((bool)quitButton)
		{
			quitButton.interactable = true;
			quitButton.gameObject.GetComponentInChildren<Text>().text = "注销账号";
		}
		Button changeLoginButton = base.transform.Find("configGroup/pnl/buttonGroup/changeLogin").GetComponent<Button>();
		if ((bool)changeLoginButton)
		{
			changeLoginButton.interactable = true;
			changeLoginButton.gameObject.GetComponentInChildren<Text>().text = "切换账号";
		}
		base.transform.Find("configGroup/pnl/vpbig").GetComponent<Text>().text = GM.message[134];
		base.transform.Find("configGroup/pnl/vp").GetComponent<Text>().text = GM.message[120];
		base.transform.Find("configGroup/pnl/vp/desc").GetComponent<Text>().text = GM.message[16];
		base.transform.Find("configGroup/pnl/flick").GetComponent<Text>().text = GM.message[116];
		base.transform.Find("configGroup/pnl/flick/desc").GetComponent<Text>().text = GM.message[131];
		base.transform.Find("configGroup/pnl/flick/reset/Text").GetComponent<Text>().text = GM.message[620];
		base.transform.Find("configGroup/pnl/flick/low").GetComponent<Text>().text = GM.message[627];
		base.transform.Find("configGroup/pnl/flick/high").GetComponent<Text>().text = GM.message[628];
		base.transform.Find("configGroup/pnl/base4/desc").GetComponent<Text>().text = GM.message[36];
		base.transform.Find("configGroup/pnl/base4/desc2").GetComponent<Text>().text = GM.message[39];
		base.transform.Find("configGroup/pnl/base4/transfer/text").GetComponent<Text>().text = GM.message[37];
		base.transform.Find("configGroup/pnl/base4/retrive/text").GetComponent<Text>().text = GM.message[38];
		base.transform.Find("configGroup/pnl/base4/InputFieldID/Placeholder").GetComponent<Text>().text = GM.message[600];
		base.transform.Find("configGroup/pnl/base4/InputField/Placeholder").GetComponent<Text>().text = GM.message[621];
		base.transform.Find("configGroup/pnl/tapmode").GetComponent<Text>().text = GM.message[122];
		base.transform.Find("configGroup/pnl/tapmode/on/desc").GetComponent<Text>().text = GM.message[123];
		base.transform.Find("configGroup/pnl/tapmode/off/desc").GetComponent<Text>().text = GM.message[124];
		setTab1();
	}

	public override void showDone()
	{
		mainController.IC.moveScene(13);
	}

	/// <summary>
	/// The logged-in flag is cleared and saved locally before the cloud save. The black screen
	/// stays up until the save callback returns to login and closes this screen.
	/// </summary>
	public void OnChangeUserNameHandler()
	{
		mainController.mainDialog.view(delegate(bool success)
		{
			if (success)
			{
				GM.MyData.IsAccountLogined = false;
				GM.MyData.save();
				main.Instance.blackscreen.show();
				SingletonBehaviour<CloudSave>.Instance.Save(delegate
				{
					main.Instance.blackscreen.hide();
					main.Instance.HandleLoginFailed(false, "登出成功！");
					hideStart();
				});
			}
		}, "<color=yellow>切换账号</color>\n\n要更换账号回到登录界面吗？");
	}

	/// <summary>
	/// The dialog's false result, from the second button, quits; the first button just dismisses
	/// the dialog.
	/// </summary>
	public void clickQuitApp()
	{
		mainController.mainDialog.view(delegate(bool result)
		{
			if (!result)
			{
				Application.Quit();
			}
		}, "　　　　　　　　温馨提示\n\n继续玩下去，有更精彩的关卡等着您哦，确定要离开游戏？", "继续游戏", "暂时离开");
	}

	/// <summary>
	/// Builds the account-cancel query from the OS tag, request token, channel number and IP, then
	/// appends the SDK-encoded form of that whole URL as one more parameter before opening it in
	/// the SDK web view.
	/// </summary>
	public void clickCancelAccount()
	{
		string browser = "Android";
		string text = "https://gacc-account-web.odp.qq.com/writeoff.html?ADTAG=client&os=" + browser + "&gameid=" + RequestBase<MSDKRequest>.RequestToken + string.Format("&channelid={0}", (int)MSDKHelper.MSDKHandler.platform) + "&outerIp=" + MSDKHelper.MSDKHandler.GetIP();
		string encodeUrl = MSDKWebView.GetEncodeUrl(text);
		MSDKWebView.OpenUrl(text + "&itopencodeparam=" + encodeUrl, MSDKWebViewOrientation.Auto, false, true, "", false);
	}

	public void clickCloseConfig()
	{
		hideStart();
	}

	/// <summary>
	/// Order matters: setPref clamps and stores the values before setSceneFromConfig applies them,
	/// so the applied cache limit matches the saved one.
	/// </summary>
	public override void hideStart()
	{
		mainController.IC.moveScene(-1);
		if (GC.playerScript != null)
		{
			GC.playerScript.VirtualPad.SetActive(GM.virtualPad);
		}
		else
		{
			GC.playerScript.VirtualPad.SetActive(value: false);
		}
		GC.nowPlaying = tempPlaying;
		mainController.nowButtonPressed = false;
		setPref();
		setSceneFromConfig();
		mainController.topPanel.show();
		hide();
	}

	/// <summary>
	/// GM.configON stays true until the hide animation ends, then a full garbage collection runs.
	/// </summary>
	public override void hideDone()
	{
		GM.configON = false;
		System.GC.Collect();
	}

	/// <summary>
	/// Each toggle has an on and an off child, and exactly one is shown. The permission rows
	/// reflect the live OS permission, not a stored value.
	/// </summary>
	private void setOnOff()
	{
		base.transform.Find("configGroup/pnl/shadow/on").gameObject.SetActive(GM.shadow);
		base.transform.Find("configGroup/pnl/shadow/off").gameObject.SetActive(!GM.shadow);
		base.transform.Find("configGroup/pnl/sound/on").gameObject.SetActive(GM.sound);
		base.transform.Find("configGroup/pnl/sound/off").gameObject.SetActive(!GM.sound);
		base.transform.Find("configGroup/pnl/message/on").gameObject.SetActive(GM.gravestoneMSG);
		base.transform.Find("configGroup/pnl/message/off").gameObject.SetActive(!GM.gravestoneMSG);
		base.transform.Find("configGroup/pnl/隐私权限").gameObject.SetActive(true);
		bool phoneState = PermissionTest.IsPermission("android.permission.READ_PHONE_STATE");
		base.transform.Find("configGroup/pnl/隐私权限/手机状态/on").gameObject.SetActive(phoneState);
		base.transform.Find("configGroup/pnl/隐私权限/手机状态/off").gameObject.SetActive(!phoneState);
		bool storage = PermissionTest.IsPermission("android.permission.WRITE_EXTERNAL_STORAGE");
		base.transform.Find("configGroup/pnl/隐私权限/数据存储/on").gameObject.SetActive(storage);
		base.transform.Find("configGroup/pnl/隐私权限/数据存储/off").gameObject.SetActive(!storage);
		base.transform.Find("configGroup/pnl/vp/on").gameObject.SetActive(GM.virtualPad);
		base.transform.Find("configGroup/pnl/vp/off").gameObject.SetActive(!GM.virtualPad);
		base.transform.Find("configGroup/pnl/tapmode/on").gameObject.SetActive(GM.tapMode);
		base.transform.Find("configGroup/pnl/tapmode/off").gameObject.SetActive(!GM.tapMode);
		for (int i = 0; i < 4; i++)
		{
			base.transform.Find("configGroup/pnl/landscape/Image" + i).GetComponent<Image>().color = new Color(1f, 1f, 1f);
		}
		// Picks the orientation image as LandscapeTemp*2 + LandscapeFlip, with any nonzero value
		// counting as 1. For example, Temp 1 and Flip 0 give Image2, which is tinted with
		// CARDCOLOR[1] after all four images are reset to white.
		int num = 0;
		if (GM.LandscapeTemp == 0)
		{
			if (GM.LandscapeFlip == 0)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
		}
		else if (GM.LandscapeFlip == 0)
		{
			num = 2;
		}
		else
		{
			num = 3;
		}
		base.transform.Find("configGroup/pnl/landscape/Image" + num).GetComponent<Image>().color = GM.CARDCOLOR[1];
		base.transform.Find("configGroup/pnl/vpbig/on").gameObject.SetActive(GM.bigVvirtualPad);
		base.transform.Find("configGroup/pnl/vpbig/off").gameObject.SetActive(!GM.bigVvirtualPad);
	}

	/// <summary>
	/// The new orientation is applied only in the message callback. An ls outside 0–3 changes
	/// nothing, but the screen is still refreshed and saved.
	/// </summary>
	public void clickLandScape(int ls)
	{
		mainController.mainMessage.view(delegate
		{
			switch (ls)
			{
			case 0:
				GM.LandscapeTemp = 0;
				GM.LandscapeFlip = 0;
				break;
			case 1:
				GM.LandscapeTemp = 0;
				GM.LandscapeFlip = 1;
				break;
			case 2:
				GM.LandscapeTemp = 1;
				GM.LandscapeFlip = 0;
				break;
			case 3:
				GM.LandscapeTemp = 1;
				GM.LandscapeFlip = 1;
				break;
			}
			setOnOff();
			setPref();
		}, GM.message[218]);
	}

	/// <summary>
	/// Loads preferences first, then forces glow off on the main, map and capture cameras, whatever
	/// was stored.
	/// </summary>
	public void initialize()
	{
		initializeSP();
		GM.GLOWEFFECT = false;
		GC.mainCameraRef.GetComponent<MK.Glow.MKGlowFree>().enabled = GM.GLOWEFFECT;
		mainController.editMap.mapCamera.GetComponent<MK.Glow.MKGlowFree>().enabled = GM.GLOWEFFECT;
		mainController.editMap.capCamera.GetComponent<MK.Glow.MKGlowFree>().enabled = GM.GLOWEFFECT;
	}

	/// <summary>
	/// Each preference falls back to the default given here when it has never been saved.
	/// </summary>
	private void initializeSP()
	{
		GM.shadow = PlayerPrefs.GetInt("shadow", 1) == 1;
		GM.sound = PlayerPrefs.GetInt("sound", 1) == 1;
		GM.touchDistance = PlayerPrefs.GetFloat("touchDistance", 28f);
		GM.virtualPad = PlayerPrefs.GetInt("virtualPad", 1) == 1;
		GM.admon = PlayerPrefs.GetInt("admon", 0) == 1;
		GM.AdDate = PlayerPrefs.GetString("addate", "");
		GM.bgmVolume = PlayerPrefs.GetFloat("bgmVolume", 0.3f);
		GM.seVolume = PlayerPrefs.GetFloat("seVolume", 0.3f);
		GM.viewRotMode = PlayerPrefs.GetInt("viewRotMode", 1) == 1;
		GM.tapMode = PlayerPrefs.GetInt("tapMode", 1) == 1;
		GM.gravestoneMSG = PlayerPrefs.GetInt("gravestoneMSG", 1) == 1;
		GM.bigVvirtualPad = PlayerPrefs.GetInt("bigVvirtualPad", 0) == 1;
		GM.CACHEMAX = PlayerPrefs.GetInt("CACHEMAX", 24);
		// The copy is taken before setSceneFromConfig clamps the value. A stored 24 on an account
		// without the unlimited flag is cut to 10, so the values differ and manageCacheFolder runs
		// once at startup.
		CACHEMAXTEMP = GM.CACHEMAX;
		GM.worlddata = PlayerPrefs.GetInt("worlddata", 0) == 1;
		base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = GM.CACHEMAX.ToString();
		// Options are cleared before they are added, so calling this again does not duplicate the
		// list. The language row is hidden when GM.CHINESE is set but is still filled.
		base.transform.Find("configGroup/pnl/language/drop").GetComponent<Dropdown>().ClearOptions();
		List<string> list = new List<string>();
		for (int i = 0; i < langName.Length; i++)
		{
			list.Add(langName[i]);
		}
		if (GM.CHINESE)
		{
			base.transform.Find("configGroup/pnl/language").gameObject.SetActive(false);
		}
		base.transform.Find("configGroup/pnl/language/drop").GetComponent<Dropdown>().AddOptions(list);
		base.transform.Find("configGroup/pnl/language/drop").GetComponent<Dropdown>().value = getLanguageInt(GM.LANGUAGE);
		base.transform.Find("configGroup/pnl/language/drop").GetComponent<Dropdown>().onValueChanged.AddListener(onChangeLanguage);
		setSceneFromConfig();
	}

	/// <summary>
	/// Loads settings from configSetting instead of PlayerPrefs, then normalises the server
	/// language and applies the scene settings the same way.
	/// </summary>
	private void initializeSTANDALONE()
	{
		configData = new configSetting();
		configData.load();
		CACHEMAXTEMP = configData.CACHEMAX;
		langCheck();
		setSceneFromConfig();
	}

	/// <summary>
	/// Any SERVERLANGUAGE not found in languageWin.langlist becomes "Other".
	/// </summary>
	private void langCheck()
	{
		for (int i = 0; i < languageWin.langlist.Length; i++)
		{
			if (GM.SERVERLANGUAGE == languageWin.langlist[i])
			{
				return;
			}
		}
		GM.SERVERLANGUAGE = "Other";
	}

	/// <summary>
	/// chengeCachemax runs before CACHEMAX is written, so only a capped value is stored.
	/// PlayerPrefs.Save then writes everything to disk at once. viewRotMode is stored separately by
	/// saveViewRotMode.
	/// </summary>
	public void setPref()
	{
		PlayerPrefs.SetInt("shadow", GM.shadow ? 1 : 0);
		PlayerPrefs.SetInt("sound", GM.sound ? 1 : 0);
		PlayerPrefs.SetFloat("touchDistance", GM.touchDistance);
		PlayerPrefs.SetFloat("bgmVolume", GM.bgmVolume);
		PlayerPrefs.SetFloat("seVolume", GM.seVolume);
		PlayerPrefs.SetInt("virtualPad", GM.virtualPad ? 1 : 0);
		PlayerPrefs.SetInt("Landscape", GM.LandscapeTemp);
		PlayerPrefs.SetInt("LandscapeFlip", GM.LandscapeFlip);
		PlayerPrefs.SetInt("gravestoneMSG", GM.gravestoneMSG ? 1 : 0);
		PlayerPrefs.SetInt("tapMode", GM.tapMode ? 1 : 0);
		PlayerPrefs.SetInt("bigVvirtualPad", GM.bigVvirtualPad ? 1 : 0);
		PlayerPrefs.SetInt("bigVvirtualPad", GM.bigVvirtualPad ? 1 : 0);
		PlayerPrefs.SetString("configLanguage", GM.LANGUAGE_FILENAME);
		PlayerPrefs.SetString("serverLanguage", GM.SERVERLANGUAGE);
		PlayerPrefs.SetInt("worlddata", GM.worlddata ? 1 : 0);
		chengeCachemax();
		PlayerPrefs.SetInt("CACHEMAX", GM.CACHEMAX);
		Debug.Log("GM.CACHEMAX " + GM.CACHEMAX);
		PlayerPrefs.Save();
	}

	public void saveViewRotMode()
	{
		PlayerPrefs.SetInt("viewRotMode", GM.viewRotMode ? 1 : 0);
	}

	/// <summary>
	/// l must be 0–8, the length of langName.
	/// </summary>
	private string getLanguage(int l)
	{
		return langName[l];
	}

	/// <summary>
	/// A name not in langName maps to index 0, the first entry.
	/// </summary>
	private int getLanguageInt(string l)
	{
		for (int i = 0; i < langName.Length; i++)
		{
			if (l == langName[i])
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Keeps the history field in 0–999 as it is edited; the tighter cap of 10 or 120 is applied
	/// later by chengeCachemax.
	/// </summary>
	public void changeHistory()
	{
		if (int.Parse(base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text) < 0)
		{
			base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = "0";
		}
		if (int.Parse(base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text) > 999)
		{
			base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = "999";
		}
	}

	/// <summary>
	/// Selecting the current language does nothing. Otherwise the message table is dropped and
	/// reloaded, and both this screen and the top panel are relabelled.
	/// </summary>
	public void onChangeLanguage(int value)
	{
		if (getLanguageInt(GM.LANGUAGE) != value)
		{
			GM.LANGUAGE = getLanguage(value);
			GM.message = null;
			System.GC.Collect();
			mainController.loadMessage();
			setText();
			mainController.topPanel.setText();
		}
	}

	public void clickLanguge(int id)
	{
		GC.playSE(70);
		onChangeLanguage(id);
		mainController.IC.moveCursor();
	}

	public void chengeCachemax()
	{
		// An empty or non-numeric field keeps the current GM.CACHEMAX; parsing runs before any
		// clamping.
		int num;
		if (!int.TryParse(base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text, out num))
		{
			num = GM.CACHEMAX;
		}
		// Accounts with the unlimited flag are capped at 120 and others at 10; for example, "50"
		// becomes 10 without the flag. Values below zero are not raised here. The capped number is
		// written back to the field.
		if (GM.MyData.checkUnLimited())
		{
			if (num > 120)
			{
				num = 120;
			}
		}
		else if (num > 10)
		{
			num = 10;
		}
		base.transform.Find("configGroup/pnl/history/input").GetComponent<InputField>().text = num.ToString();
		GM.CACHEMAX = num;
	}

	/// <summary>
	/// Shadows select quality level 7 and no shadows select level 8. Sound sets the master volume
	/// to 0.8 or 0, while the BGM and SE sources get their own stored volumes.
	/// </summary>
	private void setSceneFromConfig()
	{
		if (GM.shadow)
		{
			QualitySettings.SetQualityLevel(7, applyExpensiveChanges: true);
		}
		else
		{
			QualitySettings.SetQualityLevel(8, applyExpensiveChanges: true);
		}
		chengeCachemax();
		if (CACHEMAXTEMP != GM.CACHEMAX)
		{
			CACHEMAXTEMP = GM.CACHEMAX;
			mainController.playListController.dungeonListRef.manageCacheFolder();
		}
		if (GM.sound)
		{
			AudioListener.volume = 0.8f;
		}
		else
		{
			AudioListener.volume = 0f;
		}
		// GC is looked up again by object name before the per-source volumes are set.
		GameObject gameObject = GameObject.Find("gameController");
		GC = gameObject.GetComponent<gameController>();
		GC.audioSourceBGM.volume = GM.bgmVolume;
		GC.audioSource.volume = GM.seVolume;
	}

	/// <summary>
	/// The new quality level is applied only when setSceneFromConfig runs, for example on close.
	/// </summary>
	public void clickShadow()
	{
		GC.playSE(70);
		GM.shadow = !GM.shadow;
		setOnOff();
		mainController.IC.moveCursor();
	}

	public void OnClickChangePermission()
	{
		PermissionTest.OpenSettingAndChangePermission();
	}

	/// <summary>
	/// Unlike the other toggles, this one is saved at once.
	/// </summary>
	public void clickWorld()
	{
		GC.playSE(70);
		GM.worlddata = !GM.worlddata;
		setOnOff();
		setPref();
		mainController.IC.moveCursor();
	}

	/// <summary>
	/// spData is neither shown by setOnOff nor stored by setPref.
	/// </summary>
	public void clickSpdungeon()
	{
		GC.playSE(70);
		GM.spData = !GM.spData;
		setOnOff();
		mainController.IC.moveCursor();
	}

	/// <summary>
	/// Applied at once through setSceneFromConfig, so the master volume changes before the screen
	/// closes.
	/// </summary>
	public void clickSound()
	{
		GC.playSE(70);
		GM.sound = !GM.sound;
		setOnOff();
		setSceneFromConfig();
		mainController.IC.moveCursor();
	}

	/// <summary>
	/// After the pad size changes, the controller and the player recompute their layout ratios.
	/// </summary>
	public void clickVpsize()
	{
		GM.bigVvirtualPad = !GM.bigVvirtualPad;
		setOnOff();
		setSceneFromConfig();
		if (GC != null)
		{
			GC.setRatio();
		}
		if (GC.playerScript != null)
		{
			GC.playerScript.setRatio();
		}
	}

	public void clickMessage()
	{
		GC.playSE(70);
		GM.gravestoneMSG = !GM.gravestoneMSG;
		setOnOff();
		mainController.IC.moveCursor();
	}

	public void clickController()
	{
		GM.virtualPad = !GM.virtualPad;
		setOnOff();
	}

	/// <summary>
	/// Stored only when setPref next runs.
	/// </summary>
	public void clickReset()
	{
		GM.touchDistance = 27f;
	}

	public void clickTapmode()
	{
		GM.tapMode = !GM.tapMode;
		setOnOff();
	}

	/// <summary>
	/// Counts secretButton presses; -1 stops counting after the unlock.
	/// </summary>
	private int secret;

	/// <summary>
	/// In BETA builds the counter starts at 0, so the 21st press makes it 21, which is above 20;
	/// that press sets the unlimited flag, shows "ok" and sets the counter to -1.
	/// </summary>
	public void secretButton()
	{
		if (GM.BETA)
		{
			if (secret >= 0)
			{
				secret++;
			}
			if (secret > 20)
			{
				GM.MyData.setUnlimited();
				mainController.mainMessage.view("ok", true);
				secret = -1;
			}
		}
	}

	/// <summary>
	/// After confirmation the upload coroutine is created, but it starts only once the connecting
	/// overlay is shown. Its password callback fills and opens the transfer view, and its last
	/// callback hides the overlay.
	/// </summary>
	public void clickTransfer()
	{
		string tempUserId = GM.MyData.userId;
		userId = tempUserId;
		mainController.mainDialog.view(delegate(bool success)
		{
			if (success)
			{
				IEnumerator migrationAction = mainController.api.setMigration(delegate(int totalCount)
				{
					Debug.Log("startUpload: " + totalCount);
				}, delegate(int nowCount, int totalCount)
				{
					Debug.Log("uploaded: " + nowCount + " / " + totalCount);
				}, delegate(string pass)
				{
					userPw = pass;
					Debug.Log("id: " + tempUserId);
					base.transform.Find("transferView/comment").GetComponent<Text>().text = GM.message[41];
					base.transform.Find("transferView/id").GetComponent<Text>().text = "ID:" + tempUserId;
					base.transform.Find("transferView/pw").GetComponent<Text>().text = "PW:" + pass;
					base.transform.Find("transferView").gameObject.SetActive(value: true);
				}, delegate
				{
					mainController.GC.blackScreen.hide(0.2f);
				});
				mainController.GC.blackScreen.showConnecting(delegate
				{
					StartCoroutine(migrationAction);
				});
			}
		}, GM.message[40]);
	}

	public void clickSendID()
	{
		share.openSendID(userId, userPw);
	}

	/// <summary>
	/// Here the dialog's true result quits, the opposite of clickQuitApp.
	/// </summary>
	public void clickQUIT()
	{
		mainController.mainDialog.view(delegate(bool success)
		{
			if (success)
			{
				Application.Quit();
			}
		}, GM.message[45]);
	}

	/// <summary>
	/// Indexes 0–3 each open one agreement or privacy page in the web view; any other index does
	/// nothing.
	/// </summary>
	public void OnClickPrivacyHandle(int index)
	{
		switch (index)
		{
		case 0:
			WebViewTool.OpenUrl("http://game.qq.com/contract.shtml", false);
			break;
		case 1:
			WebViewTool.OpenUrl("http://game.qq.com/privacy_guide.shtml", false);
			break;
		case 2:
			WebViewTool.OpenUrl("https://game.qq.com/privacy_guide_children.shtml", false);
			break;
		case 3:
			WebViewTool.OpenUrl("https://game.qq.com/game_account_cancellation_agreement.shtml", false);
			break;
		}
	}

	public void clickRetrive()
	{
		string text = base.transform.Find("configGroup/pnl/base4/InputFieldID").GetComponent<InputField>().text;
		string text2 = base.transform.Find("configGroup/pnl/base4/InputField").GetComponent<InputField>().text;
		// The ID needs at least 10 characters and the password exactly 5. For example, a
		// 10-character ID with "12345" passes, while a 4-character password shows message 42 and
		// no request is made.
		if (text.Length < 10 || text2.Length != 5)
		{
			mainController.mainMessage.view(GM.message[42], true);
			return;
		}
		// A successful restore shows a dialog whose close quits the app. A failure hides the
		// overlay and shows message 42. The last callback only hides the overlay.
		IEnumerator restoreAction = mainController.api.setRestore(text, text2, delegate(int totalCount)
		{
			Debug.Log("startDownload: " + totalCount);
		}, delegate(int nowCount, int totalCount)
		{
			Debug.Log("download: " + nowCount + " / " + totalCount);
		}, delegate
		{
			mainController.mainDialog.view(delegate
			{
				Application.Quit();
			}, GM.message[43], GM.message[26]);
		}, delegate
		{
			mainController.GC.blackScreen.hide(0.2f);
			mainController.mainMessage.view(GM.message[42], true);
		}, delegate
		{
			mainController.GC.blackScreen.hide(0.2f);
		});
		mainController.GC.blackScreen.showConnecting(delegate
		{
			StartCoroutine(restoreAction);
		});
	}

	public void clickControllerBtn(int id)
	{
	}

	/// <summary>
	/// The tab switches only when reMap reports a connected controller; otherwise only the cursor
	/// moves.
	/// </summary>
	public void clickTab0()
	{
		GC.playSE(70);
		if (reMap.connectedController)
		{
			setTab0();
		}
		else
		{
			mainController.IC.moveCursor();
		}
	}

	public void clickTab1()
	{
		GC.playSE(70);
		setTab1();
	}

	private void setTab0()
	{
	}

	private void setTab1()
	{
	}

	public void clickKeyConfig()
	{
		nowkeyConfig = true;
		ControlMapper.Open();
	}

	/// <summary>
	/// reMap is initialised again after the mapper closes, so new bindings take effect.
	/// </summary>
	public void doneKeyconfig()
	{
		nowkeyConfig = false;
		reMap.initialize();
		Debug.Log("done keycon");
	}
}
