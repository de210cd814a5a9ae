using System.Collections.Generic;

/// <summary>
/// One step of the map editor's undo list, holding what the step changed as it was before.
/// kind 0: a paint or erase stroke (xy, one cell each with its chip). 1: an event placed (ev).
/// 2: an event deleted (ev, and in linkEv the events that linked to it). 3: an event edited or
/// moved (ev, and its cell in xy[0]). 4: a fill (mapchip, the whole map). permit is the card's
/// publish permit.
/// </summary>
public class undo
{
	public int kind;
	public List<paintPoint> xy;
	public localEvent ev;
	public List<localEvent> linkEv;
	public ushort[] mapchip;
	public bool permit;

	/// <summary>
	/// A stroke; partsId is the part that was painted and is not needed to undo it.
	/// </summary>
	public undo(int partsId, List<paintPoint> xy, bool permit)
	{
		this.kind = 0;
		this.xy = xy;
		this.permit = permit;
	}

	/// <summary>
	/// ev is a copy, so later edits of the event do not reach it.
	/// </summary>
	public undo(int kind, localEvent e, bool permit)
	{
		this.kind = kind;
		this.ev = new localEvent();
		copy(e, this.ev);
		this.permit = permit;
	}

	public undo(int kind, localEvent e, List<localEvent> linkEv, bool permit) : this(kind, e, permit)
	{
		this.linkEv = linkEv;
	}

	public undo(localEvent e, int x, int y, bool permit) : this(3, e, permit)
	{
		this.xy = new List<paintPoint>();
		this.xy.Add(new paintPoint(x, y, 0));
	}

	public undo(ushort[] mapchip, bool permit)
	{
		this.kind = 4;
		this.mapchip = (ushort[])mapchip.Clone();
		this.permit = permit;
	}

	/// <summary>
	/// Copies every field of from onto to, linkTarget as the same reference.
	/// </summary>
	public void copy(localEvent from, localEvent to)
	{
		to.id = from.id;
		to.x = from.x;
		to.y = from.y;
		to.rotation = from.rotation;
		to.color = from.color;
		to.linkTarget = from.linkTarget;
		to.targetx = from.targetx;
		to.targety = from.targety;
		to.mapid = from.mapid;
		to.initposition = from.initposition;
		to.dualput = from.dualput;
		to.raftput = from.raftput;
		to.content = from.content;
		to.originalID = from.originalID;
		to.link = from.link;
		to.linkhole = from.linkhole;
		to.message = from.message;
		to.messageE = from.messageE;
		to.message2 = from.message2;
	}
}

/// <summary>
/// A cell of a stroke and the chip (a part's originalID, 0 for none) it held before.
/// </summary>
public class paintPoint
{
	public int x;
	public int y;
	public int parts;

	public paintPoint(int x, int y, int parts)
	{
		this.x = x;
		this.y = y;
		this.parts = parts;
	}
}
