/*
 * Shows a share panel for a dungeon card and sends a rendered picture of it to WeChat or QQ
 * through MSDK. SetSharingInfo fills in the card texts and thumbnail, and a coroutine then renders
 * capCamera after the frame and saves the result as a PNG, keeping its path in imgPath. Show and
 * Hide animate the panel and switch the input scene. The click handlers check the install flags
 * cached by Show, send the saved image to a friend or a timeline, then hide the panel. The first
 * instance is kept in the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GCloud.MSDK;
using MSDKHelper;
using UnityEngine;
using UnityEngine.UI;

public class SharingHelper : MonoBehaviour
{
	/// <summary>
	/// Scene number given to the input controller once the show animation ends; Update listens for
	/// Escape only while this scene is current.
	/// </summary>
	public static int sceneID = 26;

	public static SharingHelper Instance = null;
	/// <summary>
	/// Holds the share action chosen last, which is set just before it runs.
	/// </summary>
	public System.Action lastShareFn = null;
	public static string ch_WX = "WeChat";
	public static string ch_QQ = "QQ";

	public Camera capCamera;
	public GameObject ui;
	public CanvasGroup canvasGroup;
	public Image bg;
	public Text txtDungeonName;
	public Text txtCreatorName;
	public Text txtPlayTimes;
	public Text txtBestTime;
	public Text txtAvgTime;
	public Text txtPassRate;
	public Text txtDungeonNumber;
	public RawImage imgCapture;

	public GameObject[] wxButtons;
	public GameObject[] qqButtons;

	private string sharingText;
	private string imgPath;
	private bool challengeState;
	private bool isQQInstalled;
	private bool isWeChatInstalled;

	// Use this for initialization
	void Start()
	{
		// Keeps the first instance as Instance and destroys any later copy.
		if (Instance == null)
		{
			Instance = this;
		}
		else Destroy(gameObject);

		bg.enabled = false;
		// The panel starts hidden, with its background off, until Show or SetSharingInfo activates
		// it.
		gameObject.SetActive(false);
	}

	public void Show()
	{
		// Guest logins cannot share, so a message is shown and the panel does not open.
		if (MSDKHandler.platform == MSDKHelper.eLoginPlatform.ePlatform_Guest)
		{
			main.View("请登录微信/QQ再分享！");
			return;
		}
		bg.enabled = true;
		ui.SetActive(true);
		gameObject.SetActive(true);
		// The panel grows from 0.3 to full scale as the canvas alpha fades from 0 to 1, both over
		// 0.2 seconds while ignoring time scale, so they still run when the game is paused; the
		// input scene changes only when the fade ends.
		ui.transform.localScale = new Vector3(.3f, .3f, 1);
		LeanTween.scale(ui, new Vector3(1, 1, 1), .2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);

		LeanTween.value(gameObject, 0, 1, .2f).setIgnoreTimeScale(true).setOnUpdate(
		(float val) =>
		{
			canvasGroup.alpha = val;
		}).setOnComplete(() =>
		{
			main.Instance.IC.moveScene(sceneID);
		});

		// The install flags are read here, so the click handlers rely on Show having run first.
		isQQInstalled = MSDKTools.IsAppInstalledQQ;
		isWeChatInstalled = MSDKTools.IsAppInstalledWeChat;

		// A WeChat login shows only the WeChat buttons, a QQ login only the QQ buttons, and any
		// other platform shows both sets.
		switch (MSDKHandler.platform)
        {
            case MSDKHelper.eLoginPlatform.ePlatform_Weixin:
                {
					foreach (var i in wxButtons)
					{
						i.SetActive(true);
					}
					foreach (var i in qqButtons)
					{
						i.SetActive(false);
					}
				}
                break;
            case MSDKHelper.eLoginPlatform.ePlatform_QQ:
                {
					foreach (var i in qqButtons)
					{
						i.SetActive(true);
					}
					foreach (var i in wxButtons)
					{
						i.SetActive(false);
					}
				}
                break;
            default:
                {
					foreach (var i in wxButtons)
					{
						i.SetActive(true);
					}
					foreach (var i in qqButtons)
					{
						i.SetActive(true);
					}
				}
                break;
        }
	}

	public void Hide()
	{
		// Reverses the Show animation. When the fade ends, input returns to the previous scene and
		// the panel and background turn off, while the GameObject stays active.
		LeanTween.scale(ui, new Vector3(.3f, .3f, 1), .2f).setEase(LeanTweenType.easeOutQuad).setIgnoreTimeScale(true);
		LeanTween.value(gameObject, 1, 0, .2f).setIgnoreTimeScale(true).setOnUpdate(
		(float val) =>
		{
			canvasGroup.alpha = val;
		}).setOnComplete(() =>
		{
			main.Instance.IC.moveLastScene();
			ui.SetActive(false);
			bg.enabled = false;
		});
	}

	// Update is called once per frame
	void Update()
	{
		// esc键退出
		if (sceneID == main.Instance.IC.scene &&
			!main.Instance.GC.dialogueON &&
			!GM.blackScreenON &&
			Input.GetKeyUp(KeyCode.Escape))
		{
			Hide();
		}
	}

	/// <summary>
	/// 设置想要分享的信息。
	/// </summary>
	/// <param name="card"></param>
	/// <param name="text"></param>
	/// <param name="_challengeState"></param>
	/// <param name="isInGame"></param>
	public void SetSharingInfo(dungeonCard card, string text, bool _challengeState, bool isInGame = true)
	{
		gameObject.SetActive(true);
		DebugTest.Log("分享数据=》 ");
		DebugTest.Log(string.Format("{0} {1}", card.name, card));
		sharingText = text;
		challengeState = _challengeState;

		txtDungeonName.text = card.name;
		txtCreatorName.text = card.userName;
		txtPlayTimes.text = card.playCount.ToString();
		txtBestTime.text = card.firstPlayTime.ToString();
		txtAvgTime.text = card.avaragePlayTime.ToString();
		// This takes unfinished plays over all plays, in per mille floored to one decimal: 200
		// plays and 150 clears give 25. With zero plays it shows "-", as the card details do.
		txtPassRate.text = card.playCount == 0 ? "-" : (Mathf.Floor((float)(card.playCount - card.clearCount) / card.playCount * 1000) / 10).ToString();
		txtDungeonNumber.text = card.id.ToString();

		// Stays empty if no thumbnail file is found.
		byte[] fileData = new byte[] { };
		// In game the thumbnail is the last screenshot. Otherwise it is searched for in the cache
		// folder, then the main data folder, then the temporary thumbnail folder, and an error is
		// logged if none exists.
		if (isInGame)
		{
			fileData = File.ReadAllBytes(GM.screenShotPath);
		}
		else
		{
			var filePath = GM.getCashPath() + card.getName() + "/thumb.png";
			if (File.Exists(filePath))
			{
				fileData = File.ReadAllBytes(filePath);
			}
			else
			{
				filePath = GM.getPath() + card.getName() + "/thumb.png";
				if (File.Exists(filePath))
				{
					fileData = File.ReadAllBytes(filePath);
				}
				else
				{
					filePath = Application.temporaryCachePath + "/thumbnail/" + card.getName() + ".png";
					if (File.Exists(filePath))
						fileData = File.ReadAllBytes(filePath);
					else
						Debug.LogError("未能找到缩略图");
				}
			}
		}

		// LoadImage resizes this 0 by 0 texture to the size of the loaded image.
		Texture2D territory = new Texture2D(0, 0);
		territory.LoadImage(fileData);
		imgCapture.texture = territory;
		// The picture is 512 wide; in game its height follows the screen ratio, and otherwise it
		// is square.
		if (isInGame)
			imgCapture.GetComponent<RectTransform>().sizeDelta =
				new Vector2(512, GM.ScreenHeight / GM.ScreenWidth * 512);
		else
			imgCapture.GetComponent<RectTransform>().sizeDelta =
				new Vector2(512, 512);

		// The capture runs in a coroutine so the texts and image set above are drawn before the
		// camera renders them.
		StartCoroutine(CorRenderTexture());
	}

	IEnumerator CorRenderTexture()
    {
        // Waits for the frame to finish, then renders capCamera into its target texture and copies
        // those pixels into a new texture through RenderTexture.active.
        yield return new WaitForEndOfFrame();
        capCamera.gameObject.SetActive(true);
        RenderTexture rt = capCamera.targetTexture;
        Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        capCamera.Render();
        RenderTexture.active = capCamera.targetTexture;
        png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        png.Apply();
        yield return new WaitForEndOfFrame();
        capCamera.gameObject.SetActive(false);

        // 保存素材图
        byte[] bytes = png.EncodeToPNG();
        var path = GM.getPath();
        var random = "";
        // Appends five random letters: Range(0, 26) picks the letter and Range(0, 2) times 32
        // picks upper or lower case, so 3 + 32 + 'A' gives 'd'.
        for (int i = 0; i < 5; i++)
        {
            random += (char)(Random.Range(0, 26) + Random.Range(0, 2) * 32 + 'A');
        }
        // imgPath is set only here, so a share started before this coroutine ends sends the
        // previous path.
        imgPath = path + "/thumb" + random + ".png";
        File.WriteAllBytes(imgPath, bytes);

        yield return null;
    }

	/// <summary>
	/// Sends the saved image and text to a friend on the given channel, then hides the panel;
	/// ToTimeline differs only in calling MSDKFriend.Share.
	/// </summary>
	public void ToFriend(string text, string channel)
	{
		MSDKFriendReqInfo friend = new MSDKFriendReqInfo()
		{
			Desc = text,
			Type = 10002,
			ImagePath = imgPath,
		};
		DebugTest.Log(string.Format("ToFriend: {0} {1}", friend, imgPath));
		MSDKFriend.SendMessage(friend, channel);
		Hide();
	}

	public void ToTimeline(string text, string channel)
	{
		MSDKFriendReqInfo friend = new MSDKFriendReqInfo()
		{
			Desc = text,
			Type = 10002,
			ImagePath = imgPath,
		};
		DebugTest.Log(string.Format("ToTimeline: {0} {1}", friend, imgPath));
		MSDKFriend.Share(friend, channel);
		Hide();
	}

	/// <summary>
	/// Each share button stops with a message when its app is not installed. Otherwise it stores
	/// the matching action in lastShareFn and runs it at once.
	/// </summary>
	public void ClickWX()
	{
		if (!isWeChatInstalled)
		{
			main.View("未安装微信");
			return;
		}
		lastShareFn = () => { ToFriend(sharingText, ch_WX); };
		lastShareFn?.Invoke();
	}
	public void ClickWXTimeline()
	{
		if (!isWeChatInstalled)
		{
			main.View("未安装微信");
			return;
		}
		lastShareFn = () => { ToTimeline(sharingText, ch_WX); };
		lastShareFn?.Invoke();
	}
	public void ClickQQ()
	{
		if (!isQQInstalled)
		{
			main.View("未安装QQ");
			return;
		}
		lastShareFn = () => { ToFriend(sharingText, ch_QQ); };
		lastShareFn?.Invoke();
	}
	public void ClickQQTimeline()
	{
		if (!isQQInstalled)
		{
			main.View("未安装QQ");
			return;
		}
		lastShareFn = () => { ToTimeline(sharingText, ch_QQ); };
		lastShareFn?.Invoke();
	}
}
