/*
 * Arena panel that keeps a delegate pointing at the list-refresh routine for the active tab and
 * caches the reward and rank CSV tables when it is shown. Tab clicks swap the delegate between the
 * arena list and reward list routines. CleanList empties the item container before a list is
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleArenaPanel : _UIbase
{
	public GameObject nodeItemList;

	public TeamWindow objLineup;

	public ArenaOpponentListItem prefabOpponent;

	public int nowSelecting = -1;

	private Action UpdateListUI;

	private Dictionary<int, IdleArenaRewardCSVData> rewardData;

	private Dictionary<int, IdleArenaRankCsvData> rankData;

	public void ShowStart()
	{
		// Each show resets the delegate to the arena list routine, whichever tab was active
		// before.
		UpdateListUI = UpdateListBattleArena;
		rewardData = CsvDataCached.GetCsvFileDatas<IdleArenaRewardCSVData>();
		rankData = CsvDataCached.GetCsvFileDatas<IdleArenaRankCsvData>();
	}

	public void HideStart()
	{
	}

	public void ClickBattleArena()
	{
		UpdateListUI = UpdateListBattleArena;
	}

	public void ClickTop10()
	{
		UpdateListUI = UpdateListBattleArena;
	}

	public void ClickRewardList()
	{
		UpdateListUI = UpdateListReward;
	}

	private void LoadRewardCSV()
	{
	}

	private void UpdateListBattleArena()
	{
	}

	private void UpdateListReward()
	{
	}

	private void CleanList()
	{
		// Opponent rows are destroyed, while any other child of the container is only deactivated,
		// so it stays in the hierarchy.
		for (int num = nodeItemList.transform.childCount - 1; num >= 0; num--)
		{
			GameObject gameObject = nodeItemList.transform.GetChild(num).gameObject;
			if (gameObject.GetComponent<ArenaOpponentListItem>() != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
			else
			{
				gameObject.SetActive(value: false);
			}
		}
	}
}
