/*
 * Gold and play-ticket totals with a lastId, plus one depositInner entry per dungeon.
 */
using System.Collections.Generic;

public class deposit{
	public int totalGold;
    public int totalPlayTicket;
    public long lastId;
    public List<depositInner> depositList;
}
