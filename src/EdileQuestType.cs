/// <summary>
/// Tab of an idle quest: the quest panel shows tab 0 (main) with Type 1 and tab 1 (daily) with
/// Type 2.
/// </summary>
public enum EdileQuestType
{
    主线 = 1,
    日常 = 2,
}
