/*
 * One quest row: description, quest type, a condition with its integer argument, and a reward type
 * with its integer argument.
 */
using System;
using UnityEngine;

public class QuestCsvData : BaseCsvData
{
    public string Description { get; set; }

    public EdileQuestType Type { get; set; }

    public EIdleQuest Condition { get; set; }

    public int Argument { get; set; }

    public EIdleQuestRewardType RewardType { get; set; }

    public int RewardArgument { get; set; }
}
