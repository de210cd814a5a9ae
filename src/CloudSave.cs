/*
 * Restores and pushes the player's cloud save. Load fetches the file listing through CloudRequest.
 * AnalyzeCloudSave then starts a download per entry: it decrypts and unpacks the three save
 * objects into their static holders, writes the database files under persistentDataPath and copies
 * keyed backup files under GM.getPath(). LoadNetworking waits until analyzCount reaches
 * requestSend before reporting. Save uploads only after a successful download, and UploadFile
 * pushes a folder's files that are newer than the cloud listing. CloudSaveData is one listing
 * entry.
 */
using System;
using System.Collections;
using System.IO;
using LitJson;
using MsgPack;
using UnityEngine;
using UnityEngine.Networking;

public class CloudSaveData
{
	public string filepath;

	public string filetype;

	public string filekey;

	public string ts;

	/// <summary>
	/// An empty or null ts counts as 0.
	/// </summary>
	public long TimeStamp => int.Parse(string.IsNullOrEmpty(ts) ? "0" : ts);
}
public class CloudSave : SingletonBehaviour<CloudSave>
{
	private string analyzeMsg = string.Empty;

	private string uploadMsg = string.Empty;

	public string testString;

	public string cloudjson;

	public CloudSaveData[] cloudInfo;

	/// <summary>
	/// Each name is stored on disk as name + ".db" under persistentDataPath.
	/// </summary>
	private string[] keysDatabase = new string[4] { "favorit", "flag", "playdata", "dungeonRecords" };

	private bool analyzeSucces;

	/// <summary>
	/// Downloads finished (including failures) against downloads started in the current analysis;
	/// LoadNetworking waits for these two to match.
	/// </summary>
	private int analyzCount;

	private int requestSend;

	private bool uploadSucces;

	private int uploadedCount;

	private int uploadRequestSend;

	/// <summary>
	/// Set only by a successful load; Save refuses to upload while it is false, and ResetSyncState
	/// clears it.
	/// </summary>
	private bool isDownloadedCloudSave;

	private const string database1 = "favorit";

	private const string database2 = "flag";

	private const string database3 = "playdata";

	private const string database4 = "dungeonRecords";

	public void ResetSyncState()
	{
		isDownloadedCloudSave = false;
		// Replaces the in-memory saves with fresh defaults and deletes the four local database
		// files.
		RemoveOldData();
	}

	[ContextMenu("测试删除")]
	public void Testfn2()
	{
		Delete(testString);
	}

	[ContextMenu("测试保存")]
	public void Testfn()
	{
		SingletonBehaviour<CloudRequest>.Instance.UploadSavePrefers(null);
	}

	[ContextMenu("测试文件名")]
	public void Testfn3()
	{
		string[] directories = Directory.GetDirectories(GM.getPath());
		foreach (string path in directories)
		{
			string[] files = Directory.GetFiles(path);
			foreach (string path2 in files)
			{
				new FileInfo(path2);
			}
		}
	}

	public static long GetTimeStamp(DateTime dateTime)
	{
		// Converts to Unix seconds: 621355968000000000 is the tick count of the Unix epoch, and
		// 10,000,000 ticks make one second. Example: a time 100 seconds after the epoch is
		// 1,000,000,000 ticks past it, and 1,000,000,000 / 10,000,000 = 100.
		return (dateTime.ToUniversalTime().Ticks - 621355968000000000L) / 10000000;
	}

	public void Delete(string filekey)
	{
		SingletonBehaviour<CloudRequest>.Instance.DeleteFilesByKey(filekey, delegate(string data)
		{
			(int, string) tuple = JsonHelper.Quick(data);
			// Status 200 counts as success; any other status logs the returned message.
			int item = tuple.Item1;
			string item2 = tuple.Item2;
			if (item != 200)
			{
				Debug.LogError("删除错误:" + item2);
			}
		});
	}

	public void Load(System.Action<bool, string> callback)
	{
		SingletonBehaviour<CloudRequest>.Instance.GetSavePrefers(delegate(string data)
		{
			(int, string) tuple = JsonHelper.Quick(data);
			int item = tuple.Item1;
			string item2 = tuple.Item2;
			// A non-200 status reports false with the message; otherwise the raw JSON is kept in
			// cloudjson and the listing is processed.
			if (item != 200)
			{
				callback(arg1: false, item2);
			}
			else
			{
				cloudjson = data;
				StartCoroutine(LoadNetworking(callback, data));
			}
		});
	}

	private void RemoveOldData()
	{
		GM.MyData = new savedata();
		Idledata.Instance = new Idledata();
		Idledata.DefaultData(Idledata.Instance);
		Avatardata.Instance = new Avatardata();
		string[] array = keysDatabase;
		foreach (string path in array)
		{
			File.Delete(Path.Combine(Application.persistentDataPath, path + ".db"));
		}
	}

	private void AnalyzeCloudSave(string data)
	{
		// Starts as true and is cleared by any failed download or unpack. When the skip flag is
		// set, it returns before resetting the counters, so nothing new is awaited.
		analyzeSucces = true;
		if (SingletonBehaviour<TestRequest>.Instance.skipDownloadSavedata)
		{
			return;
		}
		JsonData jsonData = JsonMapper.ToObject(data);
		cloudInfo = JsonMapper.ToObject<CloudSaveData[]>(ExtenJsonData.Get(jsonData, "files", true).ToJson());
		// Reset before any request starts; the downloads finish asynchronously and raise
		// analyzCount later.
		analyzCount = 0;
		requestSend = 0;
		string path = GM.getPath();
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		CloudSaveData[] array = cloudInfo;
		foreach (CloudSaveData cloudData in array)
		{
			// Entries outside the "prefs" key are plain backup files mirrored to disk. They go
			// through GetBytes and never touch the counters, so LoadNetworking does not wait for
			// them.
			if (cloudData.filekey != "prefs")
			{
				DownloadBackupFile(cloudData);
				continue;
			}
			if (cloudData.filetype == "savedata")
			{
				DownloadData(cloudData.filepath, cloudData.filetype, delegate(byte[] _data)
				{
					SetData(_data, cloudData.filetype, delegate(savedata decrydata)
					{
						GM.MyData = decrydata;
					});
				});
				continue;
			}
			if (cloudData.filetype == "avatardata")
			{
				DownloadData(cloudData.filepath, cloudData.filetype, delegate(byte[] _data)
				{
					SetData(_data, cloudData.filetype, delegate(Avatardata decrydata)
					{
						Avatardata.Instance = decrydata;
					});
				});
				continue;
			}
			if (cloudData.filetype == "idledata")
			{
				DownloadData(cloudData.filepath, cloudData.filetype, delegate(byte[] _data)
				{
					SetData(_data, cloudData.filetype, delegate(Idledata decrydata)
					{
						Idledata.Instance = decrydata;
					});
				});
				continue;
			}
			// Any other prefs type is ignored.
			string filetype = cloudData.filetype;
			switch (filetype)
			{
			case "favorit":
			case "flag":
			case "playdata":
			case "dungeonRecords":
				DownloadData(cloudData.filepath, cloudData.filetype, delegate(byte[] _data)
				{
					SetDatabaseSave(cloudData.filetype, _data);
				});
				break;
			}
		}
	}

	private void DownloadData(string path, string type, System.Action<byte[]> callback)
	{
		StartCoroutine(SingletonBehaviour<CloudRequest>.Instance.GetRequest(path, delegate(DownloadHandler _data)
		{
			// On success the callback itself must raise analyzCount (SetData and SetDatabaseSave
			// do); the error path counts here instead.
			callback(_data.data);
		}, delegate
		{
			OnDownloadFailed();
			analyzCount++;
		}, forcedReload: false, useWWW: false));
		requestSend++;
	}

	private void DownloadBackupFile(CloudSaveData item)
	{
		string text = GM.getPath() + item.filekey + "/" + item.filetype;
		// Rejects entries whose key or type would resolve outside the save root, e.g. a filetype
		// of "../x".
		if (!IsInsideSavePath(text))
		{
			Debug.LogError("云端文件路径无效：" + item.filekey + "/" + item.filetype);
			return;
		}
		if (File.Exists(text))
		{
			FileInfo fileInfo = new FileInfo(text);
			// A local copy written later than the cloud timestamp is kept; an equal or older one
			// is overwritten.
			if (GetTimeStamp(fileInfo.LastWriteTime) > item.TimeStamp)
			{
				Debug.Log($"{item.filetype}\t/cld:{item.ts} earlier than local /lrt:{GetTimeStamp(fileInfo.LastWriteTime)}");
				return;
			}
		}
		SingletonBehaviour<CloudRequest>.Instance.GetBytes(item.filepath, delegate(byte[] bytes)
		{
			string text2 = GM.getPath() + item.filekey + "/";
			if (!Directory.Exists(text2))
			{
				Directory.CreateDirectory(text2);
			}
			text2 += item.filetype;
			Debug.Log("从云端读入数据：" + text2);
			File.WriteAllBytes(text2, bytes);
		}, OnDownloadFailed);
	}

	private static bool IsInsideSavePath(string path)
	{
		string basePath = GM.getPath();
		// An empty base resolves against the current directory. The separator is appended so that
		// a sibling folder such as "save2" does not pass as inside "save".
		string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			root += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
	}

	private void OnDownloadFailed()
	{
		analyzeSucces = false;
		if (string.IsNullOrEmpty(analyzeMsg))
		{
			analyzeMsg = "";
		}
		analyzeMsg += "下载存档失败\r\n";
	}

	private IEnumerator LoadNetworking(System.Action<bool, string> callback, string data)
	{
		AnalyzeCloudSave(data);
		yield return new WaitUntil(() => analyzCount == requestSend);
		// Once all counted downloads finish, these two flags are forced off, whatever the cloud
		// copy held.
		GM.MyData.unlimited = false;
		GM.MyData.partsPack = false;
		analyzeMsg = (analyzeSucces ? "解析成功" : "存档解析错误");
		// Only a fully successful load unlocks Save.
		isDownloadedCloudSave = analyzeSucces;
		callback(analyzeSucces, analyzeMsg);
	}

	public void Save(System.Action callback = null)
	{
		// Does nothing when the player is not logged in. The callback runs only after the whole
		// upload batch completes.
		if (MSDKHelper.MSDKHandler.IsLoggedIn)
		{
			if (!isDownloadedCloudSave)
			{
				Debug.LogError("尝试在下载存档之前进行存档同步，这可能导致游戏时间更久的存档丢失。");
			}
			else
			{
				SingletonBehaviour<CloudRequest>.Instance.UploadSavePrefers(delegate
				{
					callback?.Invoke();
				});
			}
		}
	}

	private void SetData<T>(byte[] data, string dataKey, System.Action<T> assignData)
	{
		Debug.Log("avatardata:" + Convert.ToBase64String(data));
		// Records the downloaded payload in CloudRequest's duplicate cache under the type key.
		SingletonBehaviour<CloudRequest>.Instance.CheckDulplicate(dataKey, Convert.ToBase64String(data));
		try
		{
			ObjectPacker objectPacker = new ObjectPacker();
			Crypt.AES aES = new Crypt.AES();
			byte[] data2 = data;
			// The bytes are AES-decrypted and then MessagePack-unpacked into T; any exception
			// marks the analysis as failed.
			byte[] bytes = aES.DecryptAESLocal(data2);
			assignData(objectPacker.Unpack<T>(bytes));
		}
		catch (Exception message)
		{
			Debug.LogError(message);
			analyzeSucces = false;
		}
		finally
		{
			// The finally block counts the download even when unpacking throws, so the wait in
			// LoadNetworking can end.
			analyzCount++;
		}
	}

	private void SetDatabaseSave(string filename, byte[] data)
	{
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename + ".db"), data);
		analyzCount++;
	}

	public void UploadFile(string id)
	{
		Debug.Log("云同步 Key:" + id);
		// id names a subfolder under GM.getPath(); a missing folder means there is nothing to
		// upload.
		string text = GM.getPath() + id;
		if (!Directory.Exists(text))
		{
			return;
		}
		uploadRequestSend = 0;
		uploadedCount = 0;
		uploadSucces = true;
		string[] files = Directory.GetFiles(text);
		foreach (string text2 in files)
		{
			bool flag = false;
			CloudSaveData[] array = cloudInfo;
			foreach (CloudSaveData cloudSaveData in array)
			{
				FileInfo fileInfo = new FileInfo(text2);
				// A file is skipped when the listing has the same key and name with a cloud ts at
				// least its local write time, so cloudInfo must already hold a listing from Load.
				// Example: cloud ts 1000 and local 990 skips the file; local 1010 uploads it.
				if (cloudSaveData.filekey == id && cloudSaveData.filetype == fileInfo.Name && long.Parse(cloudSaveData.ts) >= GetTimeStamp(fileInfo.LastWriteTime))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				Debug.Log("正在同步:" + text2);
				uploadRequestSend++;
				SingletonBehaviour<CloudRequest>.Instance.UploadSingleFile(text2, id, delegate(string data)
				{
					uploadedCount++;
					(int, string) tuple = JsonHelper.Quick(data);
					int item = tuple.Item1;
					string item2 = tuple.Item2;
					// &= keeps the flag false after any non-200 reply, and uploadMsg holds the
					// message of the latest failure.
					uploadSucces &= item == 200;
					if (!uploadSucces)
					{
						uploadMsg = item2;
					}
				}, "");
			}
		}
		// Logs the overall result once every started upload has called back.
		StartCoroutine(IEWaitUploadFinish(delegate
		{
			Debug.Log((!uploadSucces) ? ("发生错误\r\n" + uploadMsg) : "上传成功");
		}));
	}

	private IEnumerator IEWaitUploadFinish(System.Action callback)
	{
		yield return new WaitUntil(() => uploadedCount == uploadRequestSend);
		callback();
	}
}
