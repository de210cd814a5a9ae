/*
 * Drives the login window: opening it moves the input controller to its scene and shows the login
 * buttons. Each platform button checks the agreement toggle before starting an MSDK login, then
 * swaps the buttons for a connecting screen. Consent is stored in PlayerPrefs, either by agreeing
 * in the first-start panel or by logging in with the toggle ticked, and refusing the agreement can
 * quit the application. The base class runs the show and hide transitions, and after hiding,
 * hideDone changes the scene and runs HideCallback. AutoLogin sets isAutologin, and showStart
 * clears it whenever the window reopens.
 */
using MSDKHelper;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MSDKLogin : _WINbase
{
    public const string PREF_KEY_FIRST_START = "FirstStartUp";
    private const string Privacy_Agreement_Key = "PrivacyAgreement";

    /// <summary>
    /// Scene number that showStart passes to the input controller while the login window is open.
    /// </summary>
    public const int sceneID = 29;

    /// <summary>
    /// 第一次启动
    /// </summary>
    public GameObject objFirstProtocol;
    /// <summary>
    /// 设备信息收集
    /// </summary>
    public GameObject perMissionObject;
    /// <summary>
    /// 登陆按钮整体
    /// </summary>
    public GameObject LoginButton;
    public GameObject objWechatButton;
    public GameObject objGameCenterButton;
    public GameObject objGuestButton;

    public Toggle toggleRead;

    /// <summary>
    /// 隐藏完成后的回调
    /// </summary>
    private Action HideCallback;

    /// <summary>
    /// Static, so they keep the last values ShowLoginButton read from MSDK, whichever instance read
    /// them.
    /// </summary>
    public static bool isQQInstalled;
    public static bool isWeChatInstalled;

    public bool firstLoginToday;
    public static bool isAutologin = false;

    /// <summary>
    /// 初次启动时，提醒用户玩法时间较长
    /// </summary>
    [SerializeField]
    private RectTransform ageAlert;

    public void showStart()
    {
        // Returns early when the window and its buttons are already visible, so a repeated call
        // does not restart the transition or reset the cloud sync state.
        if (gameObject.activeSelf && LoginButton.activeSelf) return;

        show();

        CloudSave.Instance.ResetSyncState();
        main.Instance.IC.moveScene(sceneID);
        ShowLoginButton();

        // Clears the transition lock and the auto-login flag that AutoLogin sets before a silent
        // login.
        GM.transitLock = false;
        isAutologin = false;
    }

    public override void showDone()
    {
        mainController.IC.moveScene(-1);
        mainController.configPanel.onChangeLanguage(2);
    }

    public void hideStart()
    {
        mainController.IC.moveScene(-1);
        hide();
    }

    public override void hideDone()
    {
        // Runs after the hide transition: unlocks transitions, returns input to scene 0, then runs
        // HideCallback if one is set.
        GM.transitLock = false;
        Debug.Log("登录");
        main.Instance.IC.moveScene(0);
        HideCallback?.Invoke();
    }

    #region -==按钮响应==-
    /// <summary>
    /// Each platform button works in the same order: stop if the agreement toggle is unticked,
    /// start the MSDK login, then hide the buttons behind the connecting screen.
    /// </summary>
    public void ClickWX()
    {
        if (!CheckReadProt())
        { return; }
        Debug.Log("卧槽，微信登录啦");
        MSDKHandler.Login(eLoginPlatform.ePlatform_Weixin);
        HideLoginButton();
    }

    public void ClickQQ()
    {
        Debug.Log("什么，QQ登录啦");

        if (!CheckReadProt())
        { return; }

        MSDKHandler.Login(eLoginPlatform.ePlatform_QQ);
        HideLoginButton();
    }

    public void ClickApple()
    {
        Debug.Log("纳尼,苹果登录啦");
        if (!CheckReadProt())
        { return; }
        MSDKHandler.Login(eLoginPlatform.ePlatform_Apple);
        HideLoginButton();
    }

    public void ClickGuest()
    {
        Debug.Log("纳尼，游客登录");

        if (!CheckReadProt())
        { return; }

        MSDKHandler.Login(eLoginPlatform.ePlatform_Guest);
        HideLoginButton();
    }
    /// <summary>
    /// Starts an MSDK auto-login without the agreement check and without hiding the buttons;
    /// isAutologin stays true until showStart runs again.
    /// </summary>
    public void AutoLogin()
    {
        CloudSave.Instance.ResetSyncState();
        isAutologin = true;
        GCloud.MSDK.MSDKLogin.AutoLogin();

    }
    #endregion

    #region -==显示隐藏登录按钮==-
    /// <summary>
    /// 显示登录按钮
    /// </summary>
    public void ShowLoginButton()
    {
        LoginButton.SetActive(true);

        bool showpri = IsFirstStart();

        // The permission panel is shown every time, while the first-start panel and the toggle
        // take their states from IsFirstStart and IsPrivacyAgreement.
        perMissionObject.SetActive(true);
        objFirstProtocol.SetActive(showpri);

        toggleRead.isOn = IsPrivacyAgreement();

        isQQInstalled = GCloud.MSDK.MSDKTools.IsAppInstalledQQ;
        isWeChatInstalled = GCloud.MSDK.MSDKTools.IsAppInstalledWeChat;

        // The Game Center and guest buttons stay hidden whenever the buttons are shown.
        objGameCenterButton.SetActive(false);
        objGuestButton.SetActive(false);
    }

    /// <summary>
    /// Agreeing stores both the first-start and consent keys as 1, closes the panel and ticks the
    /// toggle. Refusing opens a two-button dialog and quits the application when it reports false.
    /// </summary>
    public void ClickProtocol(bool isAgree)
    {
        if (isAgree)
        {
            PlayerPrefs.SetInt(PREF_KEY_FIRST_START, 1);
            PlayerPrefs.SetInt(Privacy_Agreement_Key, 1);
            objFirstProtocol.SetActive(false);
            toggleRead.isOn = true;
            AudioHelper.CloseWindow();
        }
        else
        {
            mainController.mainDialog.view(result =>
            {
                if (!result)
                {
                    Application.Quit();
                }
            }, _secondTips, "上一步", "不用了");
        }
    }

    private const string _secondTips = "尊敬的用户，您需要详细阅读并同意<color=#52A3CC>腾讯游戏用户协议</color>、<color=#52A3CC>隐私保护指引</color>和<color=#52A3CC>儿童隐私保护指引</color>，才可进入游戏哦。";

    /// <summary>
    /// 点击检测是否勾选同意
    /// </summary>
    /// <returns></returns>
    private bool CheckReadProt()
    {
        // Mirrors the toggle into the consent key on every login press, writing 1 or 0, and shows
        // a reminder when the toggle is unticked; the result is the toggle state itself.
        if (toggleRead.isOn)
        {
            PlayerPrefs.SetInt(Privacy_Agreement_Key, 1);
            return toggleRead.isOn;
        }
        else
        {
            PlayerPrefs.SetInt(Privacy_Agreement_Key, 0);
            main.View("请勾选同意下方的<color=#52A3CC>腾讯游戏用户协议</color>、<color=#52A3CC>隐私保护指引</color>和<color=#52A3CC>儿童隐私保护指引</color>，方可进入游戏。");
            return toggleRead.isOn;
        }
    }

    /// <summary>
    /// 点击协议链接
    /// </summary>
    /// <param name="index"></param>
    public void ClickProt(int index)
    {
        // Indexes 0 to 2 each open one agreement page in the web view, and any other index does
        // nothing.
        switch (index)
        {
            case 0:
                WebViewTool.OpenUrl("http://game.qq.com/contract.shtml");
                break;
            case 1:
                WebViewTool.OpenUrl("http://game.qq.com/privacy_guide.shtml");
                break;
            case 2:
                WebViewTool.OpenUrl("https://game.qq.com/privacy_guide_children.shtml");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 隐藏登录按钮
    /// </summary>
    private void HideLoginButton()
    {
        // Called only after a login request has started; the connecting screen is shown with no
        // callback.
        LoginButton.SetActive(false);
        main.Instance.blackscreen.showConnecting(null);
    }

    /// <summary>
    /// 是否第一次启动
    /// </summary>
    public bool IsFirstStart()
    {
        PlayerPrefs.SetInt(PREF_KEY_FIRST_START, 1);
        return false;
    }

    /// <summary>
    /// 是否已经同意连接且同意协议
    /// </summary>
    public bool IsPrivacyAgreement()
    {
        return false;
    }

    /// <summary>
    /// Shows or hides the age reminder panel.
    /// </summary>
    public void AgeAlertView(bool isActive)
    {
        ageAlert.gameObject.SetActive(isActive);
    }

    #endregion
}
