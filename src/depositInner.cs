/// <summary>
/// Per-dungeon clear, death and fork counts, the gold from each, and play tickets.
/// </summary>
public class depositInner{
    public long dungeon_id;
	public string title;
    public int clearCount;
    public int deathCount;
    public int forkCount;
    public int clearTotalGold;
    public int deathTotalGold;
    public int forkTotalGold;
    public int playTicket;
}
