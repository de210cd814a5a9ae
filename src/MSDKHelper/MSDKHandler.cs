/*
 * Drives MSDK sign-in and keeps the resulting account data in static fields. InitEventHandler
 * subscribes to the friend, login and web view events and stores the success and failure
 * callbacks. Login then starts the SDK sign-in for a channel, and OnLoginRetEvent handles the
 * reply. On a valid reply, SaveLoginRet copies user, token and channel data into the statics, and
 * CallLogicServerLogin sends them to the game server, which fires LoginSuccess on State 200. Most
 * failure paths call LoginFailed directly, so InitEventHandler must run before any login.
 */
using GCloud.MSDK;
using LitJson;
using System;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using UnityEngine;

namespace MSDKHelper {
    public class MSDKHandler {
        /// <summary>
        /// Chooses the key sent as the open key: the pay token for QQ, a fixed text for Apple, and
        /// the access token for WeChat or any other channel. Both tokens are filled by SaveLoginRet
        /// and stay empty until it runs.
        /// </summary>
        public static string userOpenKey => platform switch {
            eLoginPlatform.ePlatform_QQ => userPayToken,
            eLoginPlatform.ePlatform_Weixin => userAccessToken,
            eLoginPlatform.ePlatform_Apple => "apple",
            _ => userAccessToken,
        };

        /// <summary>
        /// Each interface overwrites the result, so the value comes from the last interface that
        /// has an IPv4 or IPv6 unicast address. Within one interface, the first IPv4 address ends
        /// that interface's scan, and an IPv6 address is kept only if no IPv4 address follows it.
        /// With no address at all, an empty string is returned.
        /// </summary>
        public static string GetIP() {
            var IP = "";

            foreach (var _interface in NetworkInterface.GetAllNetworkInterfaces())
                foreach (var addr in _interface.GetIPProperties().UnicastAddresses)
                    if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                        // IPv4
                        IP = addr.Address.ToString();
                        break;
                    } else if (addr.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) {
                        // IPv6
                        IP = addr.Address.ToString();
                    }
            return IP;
        }

        public static bool IsLoggedIn = false;
        public static string userOpenId = "";
        public static string userName = "";
        public static string userToken = "";
        public static string userAvatar = "";
        public static string userAccessToken = "";
        public static string userPayToken = "";
        public static string userSessionId = "";
        public static string userSessionType = "";
        public static string userPF = "";
        public static string userPF_KEY = "";
        public static string userOS = "1";

        public static string loginState;
        public static string loginMessage;
        public static bool isShowDiffAcount = false;
        /// <summary>
        /// Set by SaveLoginRet from the reply's channel id; userOpenKey and TP2Login read it.
        /// </summary>
        public static eLoginPlatform platform;//  QQ Weixin

        /// <summary>
        /// Copied from the reply's RealNameAuth in SaveLoginRet.
        /// </summary>
        public static bool isNendRealName;

        public static Action LoginSuccess;
        public static Action<bool, string> LoginFailed;

        /// <summary>
        /// Remembers the last channel passed to Login, so a call with no argument retries the same
        /// channel; until one is passed it holds the enum default.
        /// </summary>
        private static eLoginPlatform _currentLoginPlatform;

        /// <summary>
        /// The handlers are added with +=, so calling this a second time subscribes them again, and
        /// each SDK event then runs them twice.
        /// </summary>
        public static void InitEventHandler(MSDKLogin ui_login, Action _LoginSuccess, Action<bool, string> _LoginFailed) {
            Debug.Log("初始化事件监听");
            // 添加好友相关事件
            MSDKFriend.FriendRetEvent += OnFriendRetEvent;
            MSDKFriend.QuereyFriendEvent += OnQuereyFriendEvent;
            //注册登录接口回调
            GCloud.MSDK.MSDKLogin.LoginRetEvent += OnLoginRetEvent;
            GCloud.MSDK.MSDKLogin.LoginBaseRetEvent += OnLoginBaseRetEvent;
            MSDKWebView.WebViewRetEvent += OnWebViewRetEvent;

            LoginSuccess = _LoginSuccess;
            LoginFailed = _LoginFailed;
        }

        static public void OnFriendRetEvent(MSDKBaseRet baseRet) {
            string retMethod = "";

            // Method ids 211, 212 and 214 label the reply as Share, SendMessage or AddFriend; any
            // other id leaves the label empty.
            if (baseRet.MethodNameId == 211) {
                retMethod = "Share";
            }
            else if (baseRet.MethodNameId == 212) {
                retMethod = "SendMessage";
            }
            else if (baseRet.MethodNameId == 214) {
                retMethod = "AddFriend";
            }
            Debug.LogError($"{Time.time}//baseRet.RetCode:{baseRet.RetCode},");
            switch (baseRet.RetCode) {
                // Only RetCode 11 opens a dialog with the reply details; every other code is only
                // logged.
                case 11:
                    main.View($"分享失败=> {Time.time} =>\n" +
                        $"ExtraJson{retMethod}\n" +
                        $"RetCode:{baseRet.RetCode}\n" +
                        $"retMsg:{baseRet.RetMsg}\n" +
                        $"ExtraJson{baseRet.ExtraJson}\n" +
                        $"{baseRet.ToString()}");
                    break;
                default:
                    break;
            }
            Debug.Log(retMethod + baseRet.ToString());
        }

        /// <summary>
        /// 查询好友回包事件
        /// </summary>
        /// <param name="friendRet">查询好友回包消息。</param>
        static public void OnQuereyFriendEvent(MSDKFriendRet friendRet) {
            string retMethod = "";
            if (friendRet.MethodNameId == 213) {
                retMethod = "QueryFriends";
            }

            Debug.Log(retMethod + friendRet.ToString());
        }

        /// <summary>
        /// Removes only the friend and web view handlers; the two login handlers stay subscribed.
        /// </summary>
        void OnDestroy() {
            // 强烈建议在调用登录接口前先取消订阅，避免重复订阅和登录接口回包失效等问题。
            MSDKFriend.FriendRetEvent -= OnFriendRetEvent;
            MSDKFriend.QuereyFriendEvent -= OnQuereyFriendEvent;
            MSDKWebView.WebViewRetEvent -= OnWebViewRetEvent;
        }

        /// <summary>
        /// Passing None keeps the channel from an earlier call; a channel that matches no case is
        /// only logged.
        /// </summary>
        public static void Login(eLoginPlatform thisPlatform = eLoginPlatform.None) {

            if (thisPlatform != eLoginPlatform.None) {
                _currentLoginPlatform = thisPlatform;
            }
            switch (_currentLoginPlatform) {
                case eLoginPlatform.ePlatform_Guest:
                    GCloud.MSDK.MSDKLogin.Login("Guest", "user_info,inapp_freiends", "", "");
                    break;
                case eLoginPlatform.ePlatform_Weixin:
                    // When WeChat is not installed, the extra JSON asks the SDK for a QR code
                    // login instead.
                    if (MSDKTools.IsAppInstalledWeChat) {
                        GCloud.MSDK.MSDKLogin.Login("WeChat", "user_info,inapp_freiends", "", "");
                    }
                    else {
                        GCloud.MSDK.MSDKLogin.Login("WeChat", "user_info,inapp_freiends", "", "{\"QRCode\":true}");
                    }
                    break;
                case eLoginPlatform.ePlatform_QQ:
                    GCloud.MSDK.MSDKLogin.Login("QQ", "user_info,inapp_freiends", "", "");
                    break;
                case eLoginPlatform.ePlatform_Apple:
                    GCloud.MSDK.MSDKLogin.Login("Apple", "user_info,inapp_freiends", "", "");
                    break;
                default:
                    Debug.Log("未知渠道");
                    break;
            }
        }

        /// <summary>
        /// Handles the SDK login reply. A reply with RealNameAuth set fails at once with an empty
        /// message. Otherwise the connecting screen is hidden and the token expiry picks the path:
        /// an expired token fails unless RetCode is 21, in which case nothing more happens, while a
        /// valid token leads to saving the data and the server login.
        /// </summary>
        static void OnLoginRetEvent(MSDKLoginRet loginRet) {
            if (loginRet.RealNameAuth == true) {
                LoginFailed?.Invoke(false, "");
            }
            else {

                main.Instance.blackscreen.hideConnecting();
                // TokenExpire is compared as Unix seconds, so a token whose expiry lies in the
                // past is treated as a failed login.
                if (IxsaBex.Tools.IsTimeExpired(loginRet.TokenExpire)) {
                    if (loginRet.RetCode != 21) {
                        // During a payment re-authorisation, a failure asks whether to log out
                        // instead of calling LoginFailed. Accepting clears the logged-in flag,
                        // saves locally and to the cloud, and then returns to the login screen.
                        if (MidasHelper.isReauth) {
                            MidasHelper.isReauth = false;
                            main.Instance.mainDialog.view(
                                result => {
                                    if (result) {

                                        GM.MyData.IsAccountLogined = false;
                                        GM.MyData.save();
                                        main.Instance.blackscreen.show();
                                        SingletonBehaviour<CloudSave>.Instance.Save(() => {
                                            main.Instance.blackscreen.hide();
                                            main.Instance.HandleLoginFailed(false, "登出成功！");
                                        }
                                        );
                                    }
                                }
                                , "<color=yellow>授权失败</color>" +
                                "\n\n要回到登录界面重新登陆游戏吗？");

                        }
                        else {
                            // An automatic login fails with an empty message, while a manual one
                            // shows a failure text.
                            string message = MSDKLogin.isAutologin ? "" : "登录失败";
                            LoginFailed?.Invoke(false, message);

                        }
                    }
                }

                else {
                    // 重新授权，直接支付
                    if (MidasHelper.isReauth) {
                        SaveLoginRet(loginRet);
                        MidasHelper.Repay();
                        MidasHelper.isReauth = false;
                        return;
                    }
                    GM.MyData.IsAccountLogined = true;
                    switch (loginRet.MethodNameId) {
                        // 自动登录    
                        case 111:
                            // When the reply comes from an automatic login (method id 111) and the
                            // restart helper asks to skip it, the handler stops after setting the
                            // logged-in flag. The reply is then neither saved nor sent to the
                            // server.
                            if (SingletonBehaviour<RestartHelper>.Instance.IsSkipAutologin) {
                                return;
                            }
                            break;
                    }
                    Debug.Log($"登录成功:\r\n{loginRet.MethodNameId} {loginRet.OpenId}");

                    // Must come before CallLogicServerLogin, because TP2Login reads the userOpenId
                    // and platform that SaveLoginRet sets.
                    SaveLoginRet(loginRet);
                    CallLogicServerLogin(loginRet);
                    GM.Landscape = 0;
                }

            }

        }
        /// <summary>
        /// Shows the reply JSON on the test panel, signs in to TP2, then sends the open id, token,
        /// pf and pf key to the game server. The first reply with State 200 stores the server token
        /// and diamond count and fires LoginSuccess. Later 200 replies return early because
        /// IsLoggedIn is already set. Any other state, or a reply that throws while being parsed or
        /// cast, goes to AnalyzeFailed, and a transport error goes to LoginError.
        /// </summary>
        static void CallLogicServerLogin(MSDKLoginRet loginRet) {
            main.Instance.TestPanel.text = "\r\njson:" + loginRet.ToJsonString();
            TP2Login();
            SingletonBehaviour<MSDKRequest>.Instance.Login(data => {
                // Starts as an empty object, so AnalyzeFailed still gets a value when parsing
                // throws.
                var obj = new JsonData();
                try {
                    obj = JsonMapper.ToObject(data);
                    if ((int)ExtenJsonData.Get(obj, "State", true) == 200) {
                        if (IsLoggedIn) { return; }
                        GM.tokenMSDK = (string)obj["token"];
                        GM.MyData.avatarData.diamond = (int)ExtenJsonData.Get(obj, "Money", true);
                        IsLoggedIn = true;
                        LoginSuccess();

                    }
                    else {
                        AnalyzeFailed(obj);

                    }

                }
                catch (Exception e) {
                    AnalyzeFailed(obj);
                    Debug.Log("登录失败 服务器错误:\r\n" + data);

                }
            }, () => {
                LoginError();
            }, loginRet.OpenId, loginRet.Token, loginRet.Pf, loginRet.PfKey);
        }
        static void LoginError() {
            LoginFailed(false, "登录失败:\r\n服务器通讯发生故障");
        }
        /// <summary>
        /// Adds the server's Msg to the failure text when it is present; otherwise it reports a
        /// bare failure.
        /// </summary>
        static void AnalyzeFailed(JsonData obj) {
            if (string.IsNullOrEmpty((string)ExtenJsonData.Get(obj, "Msg", true))) {
                LoginFailed(false, "登录失败");
            }
            else {
                LoginFailed(false, "登录失败:\r\n" + (string)ExtenJsonData.Get(obj, "Msg", true));
            }
        }

        /// <summary>
        /// The provider is 2 for WeChat and 1 for any other channel. The call uses the open id that
        /// SaveLoginRet stored, so it depends on that call having run first.
        /// </summary>
        static void TP2Login() {
            //普通登陆
            var provider = 1;
            //微信登陆
            if (platform == eLoginPlatform.ePlatform_Weixin) provider = 2;

            //TP2账号登陆
            Tp2Sdk.Tp2UserLogin(provider, 0, userOpenId, "");

        }

        /// <summary>
        /// Method id 119 sends the reply to the different-account check, and 117 reports a logout
        /// through LoginFailed; other ids are only logged.
        /// </summary>
        static void OnLoginBaseRetEvent(MSDKBaseRet baseRet) {
            Debug.Log("OnBaseRetNotify in Login");
            switch (baseRet.MethodNameId) {
                case 119:
                    handleDiifAccount(baseRet);
                    break;
                case 117:
                    LoginFailed(false, "账号登出成功");
                    break;
            }

        }

        /// <summary>
        /// Handles web view messages. Id 413 carries JSON with a type and a value: a successful
        /// account removal logs the player out, and a failed one shows part of the value. Id 411
        /// only logs when the last URL came from news.
        /// </summary>
        public static void OnWebViewRetEvent(MSDKWebViewRet webViewRet) {
            if (webViewRet.MethodNameId == 413) {
                var data = JsonMapper.ToObject(webViewRet.MsgJsonData);
                var type = (string)ExtenJsonData.Get(data, "type", false);
                var value = (string)ExtenJsonData.Get(data, "value", false);
                if (type.Equals("gacc:write_off_success")) {

                    // The callback ignores its argument, so any button on this dialog runs the
                    // logout.
                    main.Instance.mainDialog.view(
                        _b => {

                            GM.MyData.IsAccountLogined = false;
                            GM.MyData.save();
                            main.Instance.blackscreen.show();
                            SingletonBehaviour<CloudSave>.Instance.Save(() => {
                                main.Instance.blackscreen.hide();
                                main.Instance.HandleLoginFailed(false, "");
                                main.Instance.configPanel.hideStart();
                            }
                            );
                        },
                        "\u3000\u3000\u3000\u3000\u3000\u3000温馨提示\n\n" +
                        "\u3000\u3000" + value + ",您将回到登录界面！", "回登录界面");
                }
                else if (type.Equals("gacc:write_off_fail")) {
                    // Takes the third field of value, so "a|b|reason" shows "reason"; a value with
                    // fewer than three fields throws IndexOutOfRangeException.
                    var _failmsg = value.Split('|')[2];
                    main.Instance.mainDialog.view(
                        _b => {
                        },
                        "\u3000\u3000\u3000\u3000\u3000\u3000温馨提示\n\n" +
                        "\u3000\u3000" + _failmsg + "！", "知道了");
                }

            }
            else if (webViewRet.MethodNameId == 411) {
                if (WebViewTool.IsLastUrlFromNews)
                    Debug.LogError("未实现关闭webview回调");
            }
        }

        /// <summary>
        /// Always sets GM.MyData.userName and then runs action. An empty name, a name the text
        /// check rejects, or one that fails the ngword filter gets a generated name; otherwise the
        /// SDK name is kept. When the name is not empty, action runs only after the text check
        /// replies.
        /// </summary>
        public static void CheckUserName(Action action) {
            if (string.IsNullOrEmpty(userName)) {
                // The int Random.Range excludes its maximum, so the offset is 0 to 25 plus 0 or
                // 32, which gives 'A'–'Z' or 'a'–'z'. For example, 3 + 32 + 'A' is 'd'.
                var _char = (char)(UnityEngine.Random.Range(0, 26) + UnityEngine.Random.Range(0, 2) * 32 + 'A');
                GM.MyData.userName = "冒险家" + _char;
                action();
                return;
            }

            SingletonBehaviour<HealthyPlayRequest>.Instance.CheckText(ECheckText.Search, userName, (res, msg) => {
                var ng = new ngword(userName);
                if (!res || !ng.result) {
                    var _char = (char)(UnityEngine.Random.Range(0, 26) + UnityEngine.Random.Range(0, 2) * 32 + 'A');
                    GM.MyData.userName = "冒险家" + _char;
                }
                else GM.MyData.userName = userName;
                action();

            });
        }

        /// <summary>
        /// Copies the reply into the static fields, and the ChannelInfo JSON supplies the access
        /// and pay tokens. If reading the tokens throws, LoginFailed is called and the method
        /// returns, so pf, avatar, platform and session fields keep the values of the previous
        /// login.
        /// </summary>
        static void SaveLoginRet(MSDKLoginRet loginRet) {
            userName = loginRet.UserName;
            // \p{Cs} matches UTF-16 surrogate code units, so every character outside the Basic
            // Multilingual Plane is dropped.
            userName = Regex.Replace(userName, @"\p{Cs}", ""); // エラー回避用のゴミ＆絵文字削除
            userOpenId = loginRet.OpenId;
            userToken = loginRet.Token;

            // 獲得登錄信息
            JsonData channelInfo = null;
            if (loginRet.ChannelInfo != null) {
                channelInfo = JsonMapper.ToObject(loginRet.ChannelInfo);
            }

            try {
                userAccessToken = (string)ExtenJsonData.Get(channelInfo, "access_token", false);
                userPayToken = (string)ExtenJsonData.Get(channelInfo, "pay_token", false);
            }
            catch (System.Exception e) {
                LoginFailed(false, "解析登录数据出错:\r\n" + e.ToString());
                return;
            }


            userPF = loginRet.Pf;
            userPF_KEY = loginRet.PfKey;
            userAvatar = loginRet.PictureUrl;

            isNendRealName = loginRet.RealNameAuth;


            // The channel id is cast directly to the enum. The session fields change only for
            // Guest, Apple, QQ and WeChat, and any other id keeps the earlier values.
            platform = (eLoginPlatform)loginRet.ChannelId;
            switch (platform) {
                case eLoginPlatform.ePlatform_Guest:
                case eLoginPlatform.ePlatform_Apple:
                    userSessionId = "hy_gameid";
                    userSessionType = "st_dummy";
                    break;
                case eLoginPlatform.ePlatform_QQ:
                case eLoginPlatform.ePlatform_Weixin:
                    userSessionId = "itopid";
                    userSessionType = "itop";
                    break;


            }


        }

        /// <summary>
        /// Codes 1012 and 1013 ask for a new login; 0, 1011 and 1014 are ignored; any other code
        /// reports its number through LoginFailed.
        /// </summary>
        static void handleDiifAccount(MSDKBaseRet baseRet) {
            switch (baseRet.RetCode) {
                case 1013:
                    LoginFailed(false, "需要重新登录");
                    break;
                case 1012:
                    LoginFailed(false, "需要重新登录");
                    break;
                case 0:
                    break;
                case 1011:
                    break;
                case 1014:
                    break;
                default:
                    LoginFailed(false, "登录异常 错误信息 :" + baseRet.RetCode);
                    break;
            }
        }
    }


}
