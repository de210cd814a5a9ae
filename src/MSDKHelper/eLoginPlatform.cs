namespace MSDKHelper {
    /// <summary>
    /// Sign-in platforms. The numbers are the sign-in service's channel ids: MSDKHandler casts
    /// loginRet.ChannelId to this type, and MSDKRequest sends the number as channelid.
    /// </summary>
    public enum eLoginPlatform {
        None = 0,
        ePlatform_Weixin = 1,
        ePlatform_QQ = 2,
        ePlatform_Guest = 3,
        ePlatform_Apple = 15,
    }
}
