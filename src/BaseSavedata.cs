/*
 * Serialises a save object with MsgPack's ObjectPacker, encrypts the bytes with Crypt.AES,
 * Base64-encodes them and stores the result in PlayerPrefs under a key given by the subclass. load
 * runs the same steps in reverse.
 */
using MsgPack;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseSavedata
{
	/// <summary>
	/// Shared by all subclasses; holds the time of the last disk flush and is also reset by every
	/// load.
	/// </summary>
	private static float lasttime;

	public List<ulong> counter;

	public bool save(Func<string> GetSaveKey)
	{
		return this.save(false, GetSaveKey);
	}

	public bool save(bool immidiatery, Func<string> GetSaveKey)
	{
		ObjectPacker objectPacker = new ObjectPacker();
		Crypt.AES aES = new Crypt.AES();
		string value = Convert.ToBase64String(aES.EncryptAESLocal(objectPacker.Pack(this)));
		PlayerPrefs.SetString(GetSaveKey(), value);
		PlayerPrefs.SetInt("saveversion", GM.SAVEVERSION);
		// Flushes to disk at most once per five seconds unless immidiatery is true. For example,
		// after a load at 0s, saves at 1s and 3s only update PlayerPrefs in memory and return
		// false.
		if (Time.realtimeSinceStartup - BaseSavedata.lasttime > 5f || immidiatery)
		{
			BaseSavedata.lasttime = Time.realtimeSinceStartup;
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	public static T load<T>(Func<string> GetSaveKey, Action<T> InitFun = null) where T : new()
	{
		BaseSavedata.lasttime = Time.realtimeSinceStartup;
		T t = Activator.CreateInstance<T>();
		if (PlayerPrefs.HasKey(GetSaveKey()))
		{
			ObjectPacker objectPacker = new ObjectPacker();
			Crypt.AES aES = new Crypt.AES();
			// If decoding, decrypting or unpacking fails, the error is logged, the stored key is
			// deleted and the new default instance is returned; InitFun is not called on this
			// path.
			try
			{
				byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString(GetSaveKey()));
				byte[] bytes2 = aES.DecryptAESLocal(bytes);
				t = objectPacker.Unpack<T>(bytes2);
			}
			catch (FormatException ex)
			{
                Debug.LogError(ex.ToString());
				PlayerPrefs.DeleteKey(GetSaveKey());
			}
			catch (Exception ex2)
			{
                Debug.LogError(ex2.ToString());
				PlayerPrefs.DeleteKey(GetSaveKey());
			}
            Debug.Log("userdata loaded");
		}
		else
		{
            Debug.Log("make userdata ");
			if (InitFun != null)
			{
				InitFun(t);
			}
		}
		return t;
	}
}
