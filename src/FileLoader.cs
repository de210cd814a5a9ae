/*
 * Loads a Resources text asset and returns its non-empty lines. Splitting on both CR and LF leaves
 * empty strings for CRLF line ends, and those are removed.
 */
using UnityEngine;
using System.Linq;

public class FileLoader
{

	public static string[] LoadFileLines(string filePath)
	{
		var lines = Resources.Load<TextAsset>(filePath).text.Split('\r', '\n').ToList() ;
		lines.RemoveAll(str => string.IsNullOrEmpty(str));
		return lines.ToArray();
	}

}
