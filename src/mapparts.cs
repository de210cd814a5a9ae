using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// One part of the map editor's palette. Tiles (mode 0, id below 1000) write originalID into the
/// map's chips, an index of the parts table from 1. Events (mode 1) become a localEvent whose
/// originalID is the action number that BQMcompiler compiles.
/// </summary>
public class parts
{
	public int id;
	public int originalID;
	public string j;			//title
	public string jd;			//description
	public int tab;
	public int mode;
	public int target;			//1: has a target cell
	public bool link;			//can link to a linkhole
	public bool linkhole;		//can be linked to
	public bool energy;			//powers its links
	public bool content;
	public bool message;
	public int initpos;			//1: has a switchable start state
	public int color;			//number of colours
	public int nowColor;
	public float height;
	public int dualput;			//1: lower layer, 2: upper layer of a cell
	public int raftput;			//1: raft, 2: rides a raft
	public bool debug;
	public bool limited;
	public int price;
	public bool secret;
	public int op;				//monster or object number
	public string res;			//prefab shown in the editor

	/// <summary>
	/// The title and description come from CSV/Mapparts when it has the part's row, else j and jd.
	/// </summary>
	public string getTitle()
	{
		MappartsCsvData row;
		if (CsvDataCached.GetCsvFileDatas<MappartsCsvData>().TryGetValue(id, out row))
		{
			return row.Name;
		}
		return j;
	}

	public string getDescription()
	{
		MappartsCsvData row;
		if (CsvDataCached.GetCsvFileDatas<MappartsCsvData>().TryGetValue(id, out row))
		{
			return row.Disctription;
		}
		return jd;
	}

	public int getPrice()
	{
		MappartsCsvData row;
		if (CsvDataCached.GetCsvFileDatas<MappartsCsvData>().TryGetValue(id, out row))
		{
			return row.Price;
		}
		return price;
	}

	/// <summary>
	/// res names the prefab; a {0} in it stands for the colour c.
	/// </summary>
	public GameObject getEventResouce(int c)
	{
		return (GameObject)Resources.Load(string.Format(res, c));
	}
}

/// <summary>
/// The catalogue of parts, read from Resources/mapparts on every new instance, so each keeps its
/// own nowColor.
/// </summary>
public class mapparts
{
	public List<parts> partsList;

	public mapparts()
	{
		partsList = JsonMapper.ToObject<List<parts>>(Resources.Load<TextAsset>("mapparts").text);
	}

	/// <summary>
	/// null when no part has the id.
	/// </summary>
	public parts getPartsByID(int id)
	{
		foreach (parts p in partsList)
		{
			if (p.id == id)
			{
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// The tile whose originalID is the chip. Chip 0 (an empty cell) gives a blank part, id 0 and
	/// originalID 0, which putParts places as nothing.
	/// </summary>
	public parts getIdByOriginalID(int originalID)
	{
		foreach (parts p in partsList)
		{
			if (p.mode == 0 && p.originalID == originalID)
			{
				return p;
			}
		}
		return new parts();
	}
}
