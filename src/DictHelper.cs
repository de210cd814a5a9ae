/*
 * Searches the dictionary's values for one whose ID matches, ignoring the keys. It returns default
 * when nothing matches.
 */
using System.Collections.Generic;

public class DictHelper
{
	public static T FindIn<T>(Dictionary<int,T> dict,int id)
		where T:BaseCsvData
	{
		foreach(var pair in dict)
			if(pair.Value.ID == id)
				return pair.Value;
		return default(T);
	}
}
