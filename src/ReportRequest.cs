/// <summary>
/// Builds report URLs from the shared prefix and request token, and sends them as GET requests with
/// forced reload, passing the raw response text to the caller.
/// </summary>
public class ReportRequest : RequestBase<ReportRequest>
{
	public static string URL_ReportAvatar => RequestBase<ReportRequest>.URLPrefix + "/Api/GetProductList?gamerid=" + RequestBase<ReportRequest>.RequestToken;

	public static string URL_ReportMap => RequestBase<ReportRequest>.URLPrefix + "/Api/BuyProduct?gamerid=" + RequestBase<ReportRequest>.RequestToken;

	public static string URL_Report => RequestBase<ReportRequest>.URLPrefix + "/SysApi/TipOff?gamerid=" + RequestBase<ReportRequest>.RequestToken;

	public void ReportAvatar(string avatarID, System.Action<string> callback)
	{
		string uRL_ReportAvatar = URL_ReportAvatar;
		StartCoroutine(GetRequest(uRL_ReportAvatar, callback, null, forcedReload: true, useWWW: true));
	}

	public void ReportMap(string mapID, System.Action<string> callback)
	{
		string uRL_ReportMap = URL_ReportMap;
		StartCoroutine(GetRequest(uRL_ReportMap, callback, null, forcedReload: true, useWWW: true));
	}

	public void Report(string complexID, string reason, System.Action<string> callback)
	{
		string uRL_Report = URL_Report;
		// The report target and the reason text travel as the key and tiptyper query parameters.
		uRL_Report = uRL_Report + "&key=" + complexID;
		uRL_Report = uRL_Report + "&tiptyper=" + reason;
		StartCoroutine(GetRequest(uRL_Report, callback, null, forcedReload: true, useWWW: true));
	}
}
