/*
 * Works around JsonUtility's lack of support for top-level arrays by wrapping arrays in an object
 * with an items field, both when reading and when writing. Quick reads State and Msg from a server
 * reply through the Get extension. HandleMsgBack passes the fully parsed reply to the success
 * callback when State is 200, and otherwise passes Msg to the failure callback.
 */
using System;
using LitJson;
using UnityEngine;

public static class JsonHelper
{
    public static T[] FromJson<T>(string jsonArray)
    {
        jsonArray = WrapArray(jsonArray);
        return FromJsonWrapped<T>(jsonArray);
    }

    public static T[] FromJsonWrapped<T>(string jsonObject)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(jsonObject);
        return wrapper.items;
    }

    private static string WrapArray(string jsonArray)
    {
        return "{ \"items\": " + jsonArray + "}";
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    /// <summary>
    /// The field name items must match the key WrapArray writes, or JsonUtility leaves the array
    /// null.
    /// </summary>
    [Serializable]
    private class Wrapper<T>
    {
        public T[] items;
    }

	public static (int,string) Quick(string data)
	{
		var jsonObj = JsonMapper.ToObject(data);
		// If reading State throws, the state stays -50, so an unreadable reply is never taken as
		// 200.
		int state = -50;
		string msg = "";
		try
		{
			state = (int)jsonObj.Get("State", true);
			msg = (string)jsonObj.Get("Msg", true);
		}
		catch(Exception)
		{
			msg = "解析错误,Json:" + data;
		}

		return (state,msg);
	}

	public static void HandleMsgBack(string data,Action<JsonData> OnSuccess,Action<string> OnFailed)
	{
		try
		{
			// A parse failure in Quick's ToObject happens outside Quick's try, so it lands in the
			// catch below.
			var (state, msg) = Quick(data);
			if (state == 200)
			{
				OnSuccess?.Invoke(JsonMapper.ToObject(data));
			}
			else
			{
				OnFailed?.Invoke(msg);
			}
		}
		catch (Exception)
		{
			OnFailed?.Invoke("网络错误-S1001");
			// The failure callback runs first, then the exception is rethrown, so the caller also
			// sees it.
			throw;
		}
	}
}
