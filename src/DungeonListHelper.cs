/*
 * Keeps static buffers of dungeon-list UI objects, cards and extended cards for the trial list.
 * They are filled from search results or one item at a time, and read back as arrays.
 * ResetCardsBuffer destroys the buffered game objects and empties all three lists. Each Get method
 * returns an empty array when passed true; otherwise it returns a copy of its list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 全功能试玩列表专用
/// </summary>
public class DungeonListHelper
{
	public static List<GameObject>	monoObj	= new List<GameObject>();
	public static List<dungeonCard>		cards	= new List<dungeonCard>();
	public static List<extendCard>		excards = new List<extendCard>();

	private static bool IsCompelete = false;

	/// <summary>
	/// 清理已缓冲好的关卡信息
	/// </summary>
	public static void ResetCardsBuffer()
	{
		foreach(var m in monoObj)
			Object.Destroy(m);
		monoObj.Clear();
		cards.Clear();
		excards.Clear();
	}
	/// <summary>
	/// 缓冲搜索列表的额外数据
	/// </summary>
	/// <param name="_searchList"></param>
	public static void BufferCardInSearchList(searchList _searchList)
	{
		// Only indexes 28 and 29 are copied, so a list of 29 adds one entry. extCards is read at
		// the same index, so it must be at least as long as cards.
		if(_searchList.cards.Count > 28)
			for(int i = 28;i < 30 && i < _searchList.cards.Count;i++)
			{
				cards.Add(_searchList.cards[i]);
				excards.Add(_searchList.extCards[i]);
			}
	}

	/// <summary>
	/// 存入关卡信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static void AddMonoObjBuffer(GameObject _card)
	{
		monoObj.Add(_card);
	}

	/// <summary>
	/// 存入sheetcard信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static void AddCardBuffer(dungeonCard _card)
	{
		cards.Add(_card);
	}

	/// <summary>
	/// 存入sheetcard信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static void AddExcardBuffer(extendCard _card)
	{
		excards.Add(_card);
	}

	/// <summary>
	/// 取出关卡信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static GameObject[] GetMonoObjBuffer(bool IsOdd)
	{
		// ToArray makes a copy, so later changes to the buffer do not reach an array already
		// returned.
		if(IsOdd)
			return new GameObject[0];
		else
			return monoObj.ToArray();
	}

	/// <summary>
	/// 取出sheetcard信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static dungeonCard[] GetCardsBuffer(bool IsOdd)
	{
		if(IsOdd)
			return new dungeonCard[0];
		else
			return cards.ToArray();
	}

	/// <summary>
	/// 取出sheetcard信息缓冲，用于向服务器请求数量后的处理
	/// </summary>
	public static extendCard[] GetExCardsBuffer(bool IsOdd)
	{
		if(IsOdd)
			return new extendCard[0];
		else
			return excards.ToArray();
	}

	public static void MarkCompelte()
	{
		IsCompelete = true;
	}
	public static void ChangeOdevity()
	{
		// Only clears the flag; calling it while the flag is already false changes nothing.
		if(IsCompelete)
			IsCompelete = false;
	}
}
