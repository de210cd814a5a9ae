/*
 * String helpers: Chinese magnitude suffixes for large numbers, message lookup with a CSV override
 * table, display width that counts CJK characters as two, and share texts for dungeon cards. A
 * share text is a base invitation plus either a failure-rate line or a result line; the Show
 * variants add rich-text markup and a clipboard note.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;

public class TextHelper
{

    public static string[] Quantitifier = new string[] { "", "万", "亿", "万亿" };


	public static string Clamp(int number)
	{
		int level = 0;
		// Divides while the number is above 10000, so exactly 10000 stays as it is. The division
		// truncates: 25000 gives 2万, and 123456789 goes 12345 then 1 at level 2, giving 1亿.
		while (number > 10000)
		{
			number /= 10000;
			level++;
		}
		// Caps the level at the last suffix.
		if (level >= Quantitifier.Length)
			level = Quantitifier.Length-1;
		return number.ToString() + Quantitifier[level];
	}

	public static string ReplaceMessage(int id)
	{
		var lib = CsvDataCached.GetCsvFileDatas<TranslationReplaceCsvData>();
		// Replacement text from the CSV wins over GM.message for the same id.
		if (lib.ContainsKey(id))
		{
			return lib[id].Text;
		}
		return GM.message[id];
	}

	public static void LogMyBox()
	{
		Debug.LogError("状态:" + string.Join("、",GM.MyData.myBox.Where(x=>!string.IsNullOrEmpty(x))));
	}

    public static bool CheckCharOutLimit(string str, int length = 4)
    {
        // True only when the string is longer than length; the default is 4.
        if (str.Length > length)
        {
            return true;
        }
        return false;
    }

    public static int GetStringDisplayWidth(string str)
    {
        // Each character is tested on its own against the basic CJK range U+4E00 to U+9FA5. For
        // example, "ab中" gives 1 + 1 + 2 = 4.
        Regex regZh = new Regex("^[\u4e00-\u9fa5]{0,}$");
        int display = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if (regZh.IsMatch(str[i].ToString()))
                display+=2;
            else
                display += 1;
        }
        return display;
    }

    //--------------------

    public static string DungeonShareText(dungeonCard card)
	{
		return BaseShareText(card) + "\r\n" + ClearRateText(card);
    }

	public static string DungeonShareTextShow(dungeonCard card)
	{
		return BaseShareShowText(card) + "\r\n" + ClearRateText(card) +"\r\n(点击确定后以上文本将复制到您的剪切板中)";
    }

	public static string DungeonEndShareText(dungeonCard card,bool win)
	{
		return BaseShareText(card) + "\r\n" + ChallangeResultText(win);
	}

	public static string DungeonEndShareTextShow(dungeonCard card,bool win)
	{
		return BaseShareShowText(card) + "\r\n" + ChallangeResultText(win)+"\r\n(点击确定后以上文本将复制到您的剪切板中)";
	}

	public static string ChallangeResultText(bool win)
	{

		if (win)
		{
			return "我成功了，你也试试吧。";
		}
		else
		{
			return "我没能通关，交给你了。";
		}
	}

	public static string ClearRateText(dungeonCard card)
	{
		// With no plays the line is empty, which avoids dividing by zero. For example, 4 plays and
		// 1 clear give Floor(3 / 4 * 100) = 75%.
		if(card.playCount == 0)
			return "";
		else
			return  "失败率" + Mathf.Floor((float)(card.playCount - card.clearCount) / (float)card.playCount *100) + "% ，你能过关吗？";
	}

	public static string BaseShareText(dungeonCard card)
	{
		return
		string.Format(
		"《砖块迷宫建造者》邀你挑战迷宫——{0}。\r\n" +
		"在冒险界面中搜索迷宫ID {1} 即可找到。"
		,card.name
		,card.id);
	}

	public static string BaseShareShowText(dungeonCard card)
	{
		return
		string.Format(
		"《砖块迷宫建造者》邀你挑战迷宫\r\n<i><b><color=white>{0}</color></b></i>\r\n" +
		"在冒险界面中搜索迷宫ID <i><b><color=white>{1}</color></b></i> 即可找到。"
		,card.name
		,card.id);
	}

	public static string GetConfigData(int id)
	{
		// Literal backslash-r-backslash-n text in the CSV becomes real line breaks.
		return CsvDataCached.GetCsvFileDatas<ConfigCsvData>()[id].Argument.Replace("\\r\\n", "\r\n");
	}

	public static void ViewAvatarAttributeTutorial()
	{
		var dict = CsvDataCached.GetCsvFileDatas<ConfigCsvData>();
		// The tutorial body is the Argument of config entry 7.
		main.Instance.mainMessage.viewTutrial("avtAtr", dict[7].Argument);
    }
}
