// Stand-in for the Midas billing SDK (MidasPay): the pay service and the callbacks the game implements.
// No billing service on this machine: every payment answers unpaid (failed), and no offers are reported.
using System.Collections.Generic;

namespace MidasPay
{
    public class APMidasBaseRequest
    {
        public string openId;
        public string openKey;
        public string sessionId;
        public string sessionType;
        public string pf;
        public string pfKey;
    }

    public class APMidasGameRequest : APMidasBaseRequest
    {
        public string saveValue;
    }

    public class APMidasResponse
    {
        public int resultCode;
        public string resultInerCode;
        public string resultMsg;
    }

    public interface MidasInitCallback
    {
        void OnMidasInitFinished(Dictionary<string, object> result);
    }

    public interface MidasPayCallback
    {
        void OnMidasPayFinished(APMidasResponse result);
    }

    public interface MidasGetInfoCallback
    {
        void GetInfoFinished(string type, int retCode, string json);
    }

    public interface MidasGetLocalPriceCallback { }

    public class MidasPayService
    {
        // An answer other than 0 is unpaid; the inner code is not "0", so it reads as a failure, not a cancel.
        const int ResultPayFailed = -1;

        public static MidasPayService Instance { get; } = new MidasPayService();

        public void SetProcess(string process) { }

        public void SetLogEnable(bool enable) { }

        public void Initialize(string env, string process, string idfa, APMidasBaseRequest request, MidasInitCallback callback)
        {
            callback.OnMidasInitFinished(new Dictionary<string, object>());
        }

        public void Pay(APMidasBaseRequest request, MidasPayCallback callback)
        {
            callback.OnMidasPayFinished(new APMidasResponse { resultCode = ResultPayFailed, resultInerCode = ResultPayFailed.ToString(), resultMsg = "no billing service on this machine" });
        }

        /// <summary>Marketing info: answers with no offers ("Msg" holds an empty JSON object).</summary>
        public void GetInfo(string type, APMidasBaseRequest request, MidasGetInfoCallback callback)
        {
            callback.GetInfoFinished(type, 0, "{\"Msg\":\"{}\"}");
        }
    }
}
