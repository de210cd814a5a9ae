/*
 * Per-tile map layers for one dungeon, each kept as a flat array of xsize × ysize entries, with
 * sizes, dates and prefix copied from a dungeonCard. The constructor sizes the stored layers,
 * initialize sizes the walkability, hazard and monster-position layers, and initializeGenerate
 * does both. System.Array.Resize keeps existing values and pads with defaults, so calling these
 * again keeps any data already present.
 */
using System.Collections.Generic;
using UnityEngine;

public class mapData : _localIO
{
	public ushort		xsize;
	public ushort		ysize;


	public ushort[]		mapchip = new ushort[0];
	public ushort[]		events = new ushort[0];
	public byte[]		rotate = new byte[0];
	public byte[]		rotateEv = new byte[0];

	public bool[]		walkable = new bool[0];
	public bool[]		ball = new bool[0];
	public bool[]		pitfall = new bool[0];
	public bool[]		ice = new bool[0];
	public bool[]		monserWalkable = new bool[0];
	public byte[]		water = new byte[0];
	public List<eventTable>	eventTableData = new List<eventTable>();
	public int[]			monsterXY = new int[0];

	public int				goalXY = 0;

	/// <summary>
	/// The card's sizes are cast to ushort. For example, a 20 × 15 map gives 300 entries in each
	/// array.
	/// </summary>
	public mapData(dungeonCard card) {
		filename = "mapData";
		xsize = (ushort)card.mapSizeX;
		ysize = (ushort)card.mapSizeY;
		dateMake = card.dateMake;
		dateModify = card.dateModify;
		prefix = card.prefix;
		System.Array.Resize (ref mapchip, xsize*ysize);
		System.Array.Resize (ref events, xsize*ysize);
		System.Array.Resize (ref rotate, xsize*ysize);
		System.Array.Resize (ref rotateEv, xsize*ysize);
		System.Array.Resize (ref water, xsize*ysize);
		System.Array.Resize (ref ball, xsize*ysize);
	}

	/// <summary>
	/// Does not size mapchip, events, rotate or rotateEv, so the constructor or initializeGenerate
	/// must have sized those already.
	/// </summary>
	public void initialize() {
		System.Array.Resize (ref walkable, xsize*ysize);
		System.Array.Resize (ref pitfall, xsize*ysize);
		System.Array.Resize (ref ice, xsize*ysize);
		System.Array.Resize (ref monserWalkable, xsize*ysize);
		System.Array.Resize (ref monsterXY, xsize*ysize);
		System.Array.Resize (ref water, xsize*ysize);
		System.Array.Resize (ref ball, xsize*ysize);
	}

	public void initializeGenerate() {
		System.Array.Resize (ref mapchip, xsize*ysize);
		System.Array.Resize (ref events, xsize*ysize);
		System.Array.Resize (ref rotate, xsize*ysize);
		System.Array.Resize (ref rotateEv, xsize*ysize);
		System.Array.Resize (ref water, xsize*ysize);
		initialize();
	}
}
