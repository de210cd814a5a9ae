/*
 * Looks up a JsonData key first as given, then in lower case. On a miss it returns an empty-string
 * JsonData, and shows a network error first if needException is set.
 */
using LitJson;
using UnityEngine;

public static class ExtenJsonData
{
	public static JsonData Get(this JsonData obj,string key,bool needException = true)
	{
		if (obj.Keys.Contains(key))
		{
			return obj[key];
		}
		else if (obj.Keys.Contains(key.ToLower()))
		{
			return obj[key.ToLower()];
		}
		else if (needException)
		{
			main.View("发生网络通讯错误");
			return "";
		}
		else
		{
			return "";
		}
	}
}
