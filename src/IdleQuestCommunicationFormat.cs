/*
 * Holds quest progress parsed from the backend; IdleQuestData adds the quest's CSV definition and
 * picks its reward icon. csvdata must be set before Init or IsComplelte.
 */
using JetBrains.Annotations;
using LitJson;
using UnityEngine;

/// <summary>
/// 用来解析后台数据的格式，仅用来获取数据，不要想在这里面写点什么
/// FinishCount 与 int Argument 比较是否完成挑战任务
/// </summary>
public class IdleQuestCommunicationFormat
{
	public IdleQuestCommunicationFormat() { }
	public int FinishCount;
	public int OldID;
	public bool IsTakeReward;
	public bool IsReceive;
}	
public class IdleQuestData : IdleQuestCommunicationFormat
{
	public QuestCsvData csvdata;
	public Sprite image;
	public IdleQuestData ()
	{
	}
	/// <summary>
	/// 传入奖励图标
	/// </summary>
	public void Init(Sprite gold,Sprite diamond,Sprite potionBig,Sprite potionSmall)
	{
		// RewardArgument / 1000: 3025 gives 3, so GetImage receives 2 and 3025 minus BodyIDFix.
		int Class = csvdata.RewardArgument / 1000;
		switch(csvdata.RewardType)
		{
			case (EIdleQuestRewardType.Money):
				image = gold;
				break;

			case (EIdleQuestRewardType.Diamond):
				image = diamond;
				break;

			case (EIdleQuestRewardType.Equip):
				image = TraditionalEquip.GetImage(Class -1 , csvdata.RewardArgument - Idledata.BodyIDFix);

				break;
			case (EIdleQuestRewardType.StaminaPotion):
				// Any value other than 1001 gets the small potion; reward types not listed leave
				// image unchanged.
				if(csvdata.RewardArgument == 1001)
				{
					image = potionBig;
				}
				else{
					image = potionSmall;
				}
				break;
		}
	}
	/// <summary>
	/// 返回是否达成
	/// </summary>
	/// <returns></returns>
	public bool IsComplelte()
	{
		return csvdata.Argument <= FinishCount;
	}
}
