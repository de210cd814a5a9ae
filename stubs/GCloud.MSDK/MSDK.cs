// Stand-in for the GCloud MSDK sign-in service (GCloud.MSDK): login, friends/share, web view, app checks.
// It answers as the service would for a guest on a machine with neither the WeChat nor the QQ app:
// Login succeeds for the channel asked for with an OpenId and Token made on this machine, AutoLogin with
// no earlier login answers "not logged in", the apps are not installed and a share answers failed.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GCloud.MSDK
{
    public static class MSDK
    {
        public static bool isDebug;

        public static void Init() { }
    }

    public class MSDKBaseRet
    {
        public int MethodNameId;
        public int RetCode;
        public string RetMsg = "";
        public string ExtraJson = "";
    }

    public class MSDKLoginRet : MSDKBaseRet
    {
        public string OpenId = "";
        public string Token = "";
        public long TokenExpire;
        public int ChannelId;
        public string ChannelInfo;
        public string UserName = "";
        public string PictureUrl = "";
        public string Pf = "";
        public string PfKey = "";
        public bool RealNameAuth;

        public string ToJsonString()
        {
            return JsonSerializer.Serialize(this, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public class MSDKFriendRet : MSDKBaseRet { }

    public class MSDKWebViewRet : MSDKBaseRet
    {
        public string MsgJsonData = "";
    }

    public class MSDKFriendReqInfo
    {
        public int Type;
        public string Desc;
        public string ImagePath;
    }

    public enum MSDKWebViewOrientation { Auto }

    public static class MSDKLogin
    {
        // Method ids of the answers: 111 is the auto login (as MSDKHandler reads it), 110 a login asked for.
        const int MethodLogin = 110, MethodAutoLogin = 111;
        const int RetNotLoggedIn = 1;
        static readonly TimeSpan TokenLife = TimeSpan.FromDays(30);
        // Channel names and their ids, the numbers MSDKHelper.eLoginPlatform gives them.
        static readonly Dictionary<string, int> channelIds = new Dictionary<string, int> { { "WeChat", 1 }, { "QQ", 2 }, { "Guest", 3 }, { "Apple", 15 } };

        static MSDKLoginRet last;

        public static event Action<MSDKLoginRet> LoginRetEvent;
        public static event Action<MSDKBaseRet> LoginBaseRetEvent;

        public static void Login(string channel, string permissions, string subChannel, string extraJson)
        {
            string openId = Hash(Environment.MachineName + "/" + Environment.UserName + "/" + channel);
            string token = Guid.NewGuid().ToString("N");
            last = new MSDKLoginRet
            {
                MethodNameId = MethodLogin,
                ExtraJson = extraJson,
                OpenId = openId,
                Token = token,
                TokenExpire = DateTimeOffset.UtcNow.Add(TokenLife).ToUnixTimeSeconds(),
                ChannelId = channelIds.TryGetValue(channel, out int id) ? id : 0,
                ChannelInfo = JsonSerializer.Serialize(new Dictionary<string, string> { { "access_token", token }, { "pay_token", token } }),
                Pf = channel + "-" + subChannel,
                PfKey = Hash(openId + token),
            };
            LoginRetEvent?.Invoke(last);
        }

        public static void AutoLogin()
        {
            MSDKLoginRet ret = GetLoginRet();
            ret.MethodNameId = MethodAutoLogin;
            LoginRetEvent?.Invoke(ret);
        }

        /// <summary>The last login, or a "not logged in" answer whose token has long expired.</summary>
        public static MSDKLoginRet GetLoginRet()
        {
            if (last == null)
                return new MSDKLoginRet { RetCode = RetNotLoggedIn, RetMsg = "not logged in" };
            return last;
        }

        static string Hash(string s)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).Substring(0, 32);
        }
    }

    public static class MSDKFriend
    {
        // Method ids as MSDKHandler names them; 11 is the failed share it shows to the player.
        const int MethodShare = 211, MethodSendMessage = 212, RetShareFailed = 11;

        public static event Action<MSDKBaseRet> FriendRetEvent;
        public static event Action<MSDKFriendRet> QuereyFriendEvent;

        public static void SendMessage(MSDKFriendReqInfo info, string channel)
        {
            FriendRetEvent?.Invoke(new MSDKBaseRet { MethodNameId = MethodSendMessage, RetCode = RetShareFailed, RetMsg = channel + " app not installed" });
        }

        public static void Share(MSDKFriendReqInfo info, string channel)
        {
            FriendRetEvent?.Invoke(new MSDKBaseRet { MethodNameId = MethodShare, RetCode = RetShareFailed, RetMsg = channel + " app not installed" });
        }
    }

    public static class MSDKWebView
    {
        public static event Action<MSDKWebViewRet> WebViewRetEvent;

        /// <summary>No web view here: the page opens in the system browser.</summary>
        public static void OpenUrl(string url, MSDKWebViewOrientation orientation = MSDKWebViewOrientation.Auto, bool fullScreen = false, bool useURLEncode = true, string extraJson = "", bool isBrowser = false)
        {
            UnityEngine.Application.OpenURL(url);
        }

        public static string GetEncodeUrl(string url)
        {
            return Uri.EscapeDataString(url);
        }
    }

    public static class MSDKTools
    {
        public static bool IsAppInstalledQQ => false;
        public static bool IsAppInstalledWeChat => false;
    }
}
