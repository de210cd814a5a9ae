/*
 * Base for singleton components that talk to the game server through coroutines. Before sending,
 * each request waits its turn on a static countdown. Static fields are separate for each closed
 * generic type, so that countdown is shared only by requests of the same T. Requests can add
 * identity headers and show and hide a connecting overlay on the gameController's black screen.
 * Failures are shown through the message view before OnError runs; on success the response text or
 * handler goes to the callback. The string GetRequest can switch to the older WWW path.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

public class RequestBase<T> : SingletonBehaviour<T> where T : MonoBehaviour
{

    #region 全局变量
    /// <summary>
    /// PrefixURL puts this in front of relative URLs.
    /// </summary>
    public static string URLPrefix = "http://203.0.113.19:8001";
    public static Regex RgHttpPfx = new Regex("^http");
    public static Regex RgURLSubfix = new Regex("([^/]*?)(?=\\?)");

    /// <summary>
    /// Seconds of queued delay. Each request adds QuestInterval and waits for the total that was
    /// there before it, and Update subtracts elapsed time. For example, three requests started in
    /// one frame wait 0, 0.2 and 0.4 seconds.
    /// </summary>
    private static float countdown = 0;
    private static float lasttime;
    public const float QuestInterval = 0.2f;

    public gameController GC;
    #endregion

    //判断POST和GET的URL格式
    public static string PrefixURL(string url)
    {
        // Any URL starting with http, including https, is used as is; anything else gets URLPrefix
        // in front.
        return (RgHttpPfx.IsMatch(url) ? "" : URLPrefix) + url;
    }

    public static string RequestToken
    {
        // Without Steam the MSDK token is used. With Steam, a missing token is logged and an empty
        // string is returned.
        get
        {
            if (GM.NOSTEAM)
            {
                return GM.tokenMSDK;
            }
            else
            {
                if (string.IsNullOrEmpty(MarketRequestSteam.token))
                {
                    Debug.Log("进行STEAM登录，但登录失败了");
                    return "";
                }
                else
                {
                    return MarketRequestSteam.token;
                }
            }
        }
    }

    //设定Header头
    public UnityWebRequest setHeader(UnityWebRequest request)
    {
        request.SetRequestHeader("app-user-id", RequestToken);
        // User name, platform and OS are base64-encoded through apiController; version and
        // language go out as plain text.
        request.SetRequestHeader("app-user-name", apiController.base64encode(GM.MyData.userName));
        request.SetRequestHeader("app-platform", apiController.base64encode(Application.platform.ToString()));
        request.SetRequestHeader("app-ver", GM.VERSION.ToString());
        request.SetRequestHeader("app-lang", GM.LANGUAGE_FILENAME);
        request.SetRequestHeader("app-lang-sys", apiController.getSystemLanguage());
        request.SetRequestHeader("app-os", apiController.base64encode(SystemInfo.operatingSystem));
        return request;
    }

    protected UnityWebRequest getPostRequest(string url,List<IMultipartFormSection> formData, bool isSetHeader =true){

		Debug.Log("<color=blue>Server POST:</color> " + url);
        
        UnityWebRequest request = UnityWebRequest.Post(url, formData);
        request.timeout = 5000;

        if (isSetHeader) { 
			request = setHeader(request);
		}

		return request;
	}


	protected IEnumerator PostRequest(string url, List<IMultipartFormSection> formData, System.Action<string> Callback, System.Action OnError = null, bool showConnect = true, bool showErrorMessage = true, bool isSetHeader = true){

        countdown += QuestInterval;
        // Waits for the queued delay before building and sending the request, so the headers
        // reflect the state at send time.
        yield return new WaitForSeconds(countdown - QuestInterval);
        Debug.Log(url);

        UnityWebRequest www = getPostRequest(url,formData, isSetHeader);

		if (showConnect) ShowConnectUI();

		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError) {
            HandleError(www, showErrorMessage);
            OnError?.Invoke();
		} else {
			string json = www.downloadHandler.text;

			Callback?.Invoke(json);
		}

		// One frame passes between the callback and hiding the overlay.
		yield return null;

        if (showConnect) HideConnectUI();
	}



	//获得-----------------------------------------

	public IEnumerator GetRequest(string url, System.Action<string> Callback, System.Action OnError = null, bool showConnect = true, bool showErrorMessage = true, bool forcedReload = false, bool useWWW = false ){
        // The WWW path receives the same flags, including forcedReload.
        if (useWWW) return GetRequestWWW(url, Callback, OnError, showConnect, showErrorMessage, forcedReload);
        // The lambda's explicitly typed DownloadHandler parameter selects the DownloadHandler
        // overload instead of this one, and passes it the response text.
        return GetRequest(url,(UnityEngine.Networking.DownloadHandler data )=>{ Callback((data as DownloadHandler).text); }, OnError, showConnect, showErrorMessage, forcedReload);
    }

    //DownloadHandler只来自UnityWebRequest，useWWW在此不可用
    public IEnumerator GetRequest(string url, System.Action<DownloadHandler> Callback, System.Action OnError = null, bool showConnect = true, bool showErrorMessage = true, bool forcedReload = false, bool useWWW = false )
    {
        countdown += QuestInterval;
        yield return new WaitForSeconds(countdown - QuestInterval);

        // Adds a timestamp only after the wait, so the value reflects the actual send time.
        if (forcedReload) url = ReloadURL(url);
        Debug.Log(url);

        UnityWebRequest www = UnityWebRequest.Get(url);

        if (showConnect) ShowConnectUI();

		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError) {
            HandleError(www, showErrorMessage);
            OnError?.Invoke();
		} else {
            var json = www.downloadHandler.text;

            Callback?.Invoke(www.downloadHandler);
		}
		yield return null;

		if (showConnect) HideConnectUI();
	}


    //经由WWW获得
    IEnumerator GetRequestWWW(string url, System.Action<string> Callback, System.Action OnError, bool showConnect, bool showErrorMessage, bool forcedReload)
    {
        countdown += QuestInterval;
        yield return new WaitForSeconds(countdown - QuestInterval);

        if (forcedReload) url = ReloadURL(url);
        Debug.Log(url);

        WWW www = new WWW(url);

        if (showConnect) ShowConnectUI();

        yield return www;

        if (!string.IsNullOrEmpty(www.error)) {
            var err = string.Format("网络错误！:{0}\n{1}", www.error, www.url);
            DebugTest.Log(err);
            if(showErrorMessage)
                main.View(err);
            OnError?.Invoke();
        } else {
            Callback?.Invoke(www.text);
        }
        yield return null;

        if (showConnect) HideConnectUI();
    }

    //强制重新读取：加上时间参数，避开缓存
    static string ReloadURL(string url)
    {
        // Adds t=<ticks> after ? or &, depending on whether a query already exists; for example,
        // a/b?x=1 becomes a/b?x=1&t=<ticks>.
        return url + (url.Contains("?") ? "&" : "?") + "t=" + System.DateTime.Now.Ticks;
    }


    //错误处理------------------------------------------------
    protected void HandleError(UnityWebRequest www,bool showErrorMessage = true)
    {
        var err = string.Format("网络错误！:{0}\n{1}", www.responseCode,  www.url);
        DebugTest.Log(err);
        if(showErrorMessage)
            main.View(err);
    }

	protected void ShowConnectUI()
	{
        // An empty action is passed because nothing needs to run when the overlay appears.
        GC.blackScreen.showConnecting(()=>{});
	}
	protected void HideConnectUI()
	{
        GC.blackScreen.hideConnecting();
    }




    
    /// <summary>
    /// Uses unscaled time so the queue still drains when timeScale is 0. A value that goes below
    /// zero is reset to 0 on the next frame. Subclasses that override Update must call this one, or
    /// the waits keep growing.
    /// </summary>
    protected virtual void Update()
    {
        if (countdown > 0)
        {
            countdown -= Time.unscaledDeltaTime;
        }
        else
        {
            countdown = 0;
        }
    }
}
