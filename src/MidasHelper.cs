using System;
using System.Collections.Generic;
using MSDKHelper;
using MidasPay;

//米大师支付: the game's side of the billing SDK; answers come back through MidasHandler.
public class MidasHelper
{
    /// <summary>
    /// Set while a payment waits for a new login; MSDKHandler then calls Repay instead of logging in
    /// to the game server.
    /// </summary>
    public static bool isReauth = false;

    public static List<MidasMpInfoUnit> listFirstMp = new List<MidasMpInfoUnit>();
    public static List<MidasMpInfoUnit> listUTPMp = new List<MidasMpInfoUnit>();

    public static Action OnGetMP;

    private static int lastPurchaseIndex = -1;

    /// <summary>
    /// Fills the request with the login of the last SaveLoginRet.
    /// </summary>
    public static T InitAPMidasBaseRequest<T>(T request) where T : APMidasBaseRequest
    {
        request.openId = MSDKHandler.userOpenId;
        request.openKey = MSDKHandler.userOpenKey;
        request.sessionId = MSDKHandler.userSessionId;
        request.sessionType = MSDKHandler.userSessionType;
        request.pf = MSDKHandler.userPF;
        request.pfKey = MSDKHandler.userPF_KEY;
        return request;
    }

    //营销活动信息
    public static void GetInfo()
    {
        MidasPayService.Instance.GetInfo("mp", InitAPMidasBaseRequest(new APMidasBaseRequest()), MidasHandler.Instance);
    }

    /// <summary>
    /// Buys the card at purchase_index of TopUpList.purchase_id2money; the amount is in tokens,
    /// 100 to a yuan.
    /// </summary>
    public static void Pay(int purchase_index)
    {
        lastPurchaseIndex = purchase_index;
        var request = InitAPMidasBaseRequest(new APMidasGameRequest());
        request.saveValue = (TopUpList.purchase_id2money[purchase_index] * 100).ToString();
        MidasPayService.Instance.Pay(request, MidasHandler.Instance);
    }

    //重新授权后继续支付
    public static void Repay()
    {
        if (lastPurchaseIndex >= 0)
        {
            Pay(lastPurchaseIndex);
        }
    }
}
