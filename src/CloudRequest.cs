/*
 * Sends cloud save traffic to the game server: fetching the backup listing, deleting a stored file
 * key, uploading saves and local database files, downloading raw bytes and registering the
 * player's ids. Uploads run as coroutines. _uploadTotal counts posts started and _uploadedCount
 * counts posts finished, whether they succeed or fail, and CorWaitingUpload waits for the two to
 * match before calling back. _lastFileString remembers the last payload recorded per key, so
 * unchanged data is not posted again. A failed post forgets its entry, so the next attempt resends
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class CloudRequest : RequestBase<CloudRequest>
{
	private int _uploadTotal;

	private int _uploadedCount;

	/// <summary>
	/// Keyed either by save type (e.g. "savedata") or by filekey plus file name (e.g.
	/// "prefsfavorit.db"); the value is the last serialized payload seen for that key.
	/// </summary>
	private readonly Dictionary<string, string> _lastFileString = new Dictionary<string, string>();

	private static string UrlGetBackup => RequestBase<CloudRequest>.URLPrefix + "/SysApi/GetGamerFile";

	private static string UrlSaveFile => RequestBase<CloudRequest>.URLPrefix + "/SysApi/SaveProgress";

	private static string UrlDeleteKey => RequestBase<CloudRequest>.URLPrefix + "/SysApi/DeleteGamerFile";

	private static string UrlSetUserId => RequestBase<CloudRequest>.URLPrefix + "/SysApi/SetUserID";

	public void GetSavePrefers(System.Action<string> callback)
	{
		// The request token is sent as the gamerid query parameter, and the callback receives the
		// raw response text.
		string url = UrlGetBackup + "?gamerid=" + RequestBase<CloudRequest>.RequestToken;
		StartCoroutine(GetRequest(url, delegate(string data)
		{
			Debug.Log(data);
			callback(data);
		}, null, forcedReload: false, useWWW: true));
	}

	public void DeleteFilesByKey(string key, System.Action<string> callback)
	{
		// The file key is appended to the query string as given, next to the token.
		string url = UrlDeleteKey + "?gamerid=" + RequestBase<CloudRequest>.RequestToken + "&filekey=" + key;
		StartCoroutine(GetRequest(url, delegate(string data)
		{
			Debug.Log(data);
			callback(data);
		}, null, forcedReload: false, useWWW: true));
	}

	public void UploadSavePrefers(System.Action<string> callback)
	{
		// Both counters start from zero for each batch; each Upload* call below raises
		// _uploadTotal only when it actually posts.
		_uploadTotal = 0;
		_uploadedCount = 0;
		UploadSingleSave("savedata", savedata.getSaveDataKey());
		UploadSingleSave("avatardata", Avatardata.getSaveDataKey());
		UploadSingleSave("idledata", Idledata.getSaveDataKey());
		// The three PlayerPrefs saves go up under their type names, and the four database files go
		// up under filekey "prefs" with a fixed type, the same names CloudSave matches when
		// restoring.
		UploadSingleFile(Path.Combine(Application.persistentDataPath, "favorit.db"), "prefs", null, "favorit");
		UploadSingleFile(Path.Combine(Application.persistentDataPath, "flag.db"), "prefs", null, "flag");
		UploadSingleFile(Path.Combine(Application.persistentDataPath, "playdata.db"), "prefs", null, "playdata");
		UploadSingleFile(Path.Combine(Application.persistentDataPath, "dungeonRecords.db"), "prefs", null, "dungeonRecords");
		StartCoroutine(CorWaitingUpload(callback));
	}

	private IEnumerator CorWaitingUpload(System.Action<string> callback)
	{
		// The one-second delay always comes first; if every upload was skipped as a duplicate,
		// both counters are zero and the callback fires right after it.
		yield return new WaitForSeconds(1f);
		yield return new WaitUntil(() => _uploadTotal == _uploadedCount);
		// The callback gets an empty string whether the posts succeeded or failed.
		callback?.Invoke("");
	}

	private void UploadSingleSave(string type, string prefskey)
	{
		string serializedData = PlayerPrefs.GetString(prefskey);
		// Skips the post when this exact string was last recorded for the type.
		if (CheckDulplicate(type, serializedData))
		{
			return;
		}
		Debug.Log("存储 UploadSingleSave: \r\ntype:" + type + "\r\nfile:" + serializedData);
		List<IMultipartFormSection> list = new List<IMultipartFormSection>();
		list.Add(new MultipartFormDataSection("gamerid", RequestBase<CloudRequest>.RequestToken));
		list.Add(new MultipartFormDataSection("filekey", "prefs"));
		list.Add(new MultipartFormDataSection("fileType", type));
		list.Add(new MultipartFormDataSection("file", serializedData));
		string uRL_SaveFile = UrlSaveFile;
		// Counted before the post starts, so the waiter's comparison already includes this
		// request.
		_uploadTotal++;
		StartCoroutine(PostRequest(uRL_SaveFile, list, delegate(string data)
		{
			_uploadedCount++;
			Debug.Log("UploadSingleSave: " + data + "\r\ntype:" + type + "\r\nfile:" + serializedData);
		}, delegate
		{
			// On failure the cached payload is dropped, so the next upload of this type is not
			// treated as a duplicate; the post still counts as finished.
			_lastFileString.Remove(type);
			_uploadedCount++;
		}, false, true, true));
	}

	public void UploadSingleFile(string path, string bkkey, System.Action<string> callback, string fileType = "")
	{
		if (!File.Exists(path))
		{
			Debug.LogError("要存储的文件不存在=> " + path);
			return;
		}
		FileInfo fileInfo = new FileInfo(path);
		byte[] inArray = File.ReadAllBytes(path);
		// File bytes are base64-encoded and deduplicated under bkkey plus the file name, e.g.
		// "prefs" + "flag.db".
		string serializedData = apiController.base64encode(inArray);
		if (CheckDulplicate(bkkey + fileInfo.Name, serializedData))
		{
			return;
		}
		// An empty fileType falls back to the file name, e.g. "flag.db"; UploadSavePrefers passes
		// the bare name "flag" instead.
		string type = (string.IsNullOrEmpty(fileType) ? fileInfo.Name : fileType);
		Debug.Log("准备存储 UploadSingleFile: \r\ntype:" + type + "\r\nfile:" + serializedData);
		List<IMultipartFormSection> list = new List<IMultipartFormSection>();
		list.Add(new MultipartFormDataSection("gamerid", RequestBase<CloudRequest>.RequestToken));
		list.Add(new MultipartFormDataSection("filekey", bkkey));
		list.Add(new MultipartFormDataSection("fileType", type));
		list.Add(new MultipartFormDataSection("file", serializedData));
		string uRL_SaveFile = UrlSaveFile;
		_uploadTotal++;
		StartCoroutine(PostRequest(uRL_SaveFile, list, delegate(string data)
		{
			_uploadedCount++;
			// The caller's callback runs only on success; the error path below only updates the
			// cache and the counter.
			callback?.Invoke(data);
			Debug.Log("UploadSingleFile: " + data + "\r\ntype:" + type + "\r\nfile:" + serializedData);
		}, delegate
		{
			// Uses the same key as the duplicate check above, so a retry of this file is sent
			// again.
			_lastFileString.Remove(bkkey + fileInfo.Name);
			_uploadedCount++;
		}, false, true, true));
	}

	public void GetBytes(string url, System.Action<byte[]> callback, System.Action onError = null)
	{
		StartCoroutine(GetRequest(url, delegate(DownloadHandler data)
		{
			// Passes the raw response body bytes on; onError is handed straight to the request.
			callback(data.data);
		}, onError, forcedReload: false, useWWW: false));
	}

	/// <summary>
	/// Returns true only when key already holds exactly str. Otherwise it records str and returns
	/// false, so every call also updates the cache. Example: ("savedata","A") gives false, "A"
	/// again gives true, then "B" gives false and stores "B".
	/// </summary>
	public bool CheckDulplicate(string key, string str)
	{
		if (!_lastFileString.ContainsKey(key))
		{
			_lastFileString.Add(key, str);
			return false;
		}
		if (_lastFileString[key] == str)
		{
			return true;
		}
		_lastFileString[key] = str;
		return false;
	}

	public void SendUserId(string myId, string gameId, string openId, System.Action<bool> callback)
	{
		List<IMultipartFormSection> list = new List<IMultipartFormSection>();
		list.Add(new MultipartFormDataSection("gamerid", gameId));
		// The userid field carries myId with a fixed suffix appended, while the log below prints
		// myId as passed in.
		list.Add(new MultipartFormDataSection("userid", myId + "345"));
		list.Add(new MultipartFormDataSection("openid", openId));
		list.Add(new MultipartFormDataSection("name", GM.MyData.userName));
		list.Add(new MultipartFormDataSection("id", GM.MyData.userId));
		string uRL_SetUserId = UrlSetUserId;
		// Reports true on any successful response, without inspecting the body, and false when the
		// request errors.
		StartCoroutine(PostRequest(uRL_SetUserId, list, delegate(string data)
		{
			callback?.Invoke(obj: true);
			Debug.Log("SendUserId: " + uRL_SetUserId + " " + data + "\r\ngamerid:" + gameId + "\r\nuserid:" + myId + "\r\nopenid:" + openId + "\r\nname:" + GM.MyData.userName);
		}, delegate
		{
			callback?.Invoke(obj: false);
		}, false, false, false));
	}
}
