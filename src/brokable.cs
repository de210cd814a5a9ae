/*
 * Handles a breakable map object (a stone, or a barrel when set up with initializeBarrel). Each
 * broke call uses up one point of durability, showing a "burnt" child, and the object breaks once
 * durability goes below zero. Breaking plays an effect, sets walkable for its cell from that
 * cell's first event action, ignites a linked bomb, places a drop item event and destroys the
 * object.
 */
using UnityEngine;

public class brokable : MonoBehaviour
{
	/// <summary>
	/// Objects placed with the map keep this true and work out their cell from the parent's
	/// position; both initializers clear it.
	/// </summary>
	public bool mapCombine = true;
	private int xy;
	private int item;
	private int itemnum;
	private gameController GC;
	private GameObject collaps;
	public int CollapsType;
	/// <summary>
	/// Hits absorbed before breaking. Example: 1 goes to 0 on the first hit (burnt shown) and to -1
	/// on the second, which breaks the object; 0 breaks on the first hit.
	/// </summary>
	public int durability;
	private eventAction ea;
	private int kind;
	private float py;

	public bool ballBrokable;

	private itemBomStart initBomBall;


	private bool broken;
	// Start is called before the first frame update
	void Start()
	{
		GameObject gc = GameObject.Find("gameController");
		GC = gc.GetComponent<gameController>();
		broken = false;
	}

	public void initialize(int xy, int item, int itemnum)
	{
		broken = false;
		this.xy = xy;
		this.item = item;
		this.itemnum = itemnum;
		mapCombine = false;
		if (this.item == 0)
		{
			// Range(0, 15) gives 0 to 14, so a 1-in-15 chance sets itemnum to 8.
			if (Random.Range(0, 15) < 1)
			{
				this.itemnum = 8;
			}
		}
		kind = 0;
		py = 0;
	}

	public void initializeBarrel(int xy, int item, int itemnum, eventAction ea)
    {
		kind = 1;
		this.ea = ea;
		broken = false;
		this.xy = xy;
		this.item = item;
		this.itemnum = itemnum;
		mapCombine = false;
		// Barrel effects spawn 1.2 units higher.
		py = 1.2f;
	}

	public void brokeBall()
    {
        // Rolling balls only break objects with ballBrokable set.
        if (ballBrokable)
        {
			broke();
        }
    }

	public void setInitBomb(itemBomStart b)
    {
		Debug.Log("setiniulkj");
		initBomBall = b;
    }

	public void broke()
	{
        if (!broken)
        {
			durability--;
            if (durability >= 0)
            {
				transform.Find("burnt").gameObject.SetActive(true);
				return;
			}
			broken = true;
			if (kind == 0)
            {
				collaps = (GameObject)Resources.Load("effects/stoneCollapse" + CollapsType);
			}
			else
            {

				collaps = (GameObject)Resources.Load("effects/barrelBomb");
			}
			if (mapCombine)
			{
				Vector3 v = gameObject.transform.parent.transform.position;
				// Cells are 1.6 units wide and rows run along negative z. Example: parent at (3.2,
				// 0, -4.8) with xsize 10 gives 2.0125 + 3.0125 * 10 = 32.1, which truncates to 32,
				// cell (2,3).
				xy = (int)(((v.x + 0.02f) / 1.6f) + (((v.z - 0.02f) / 1.6f) * -1) * GC.newdungeon.map.xsize);
			}

			GC.addScore(10);

			GC.playSE(14);
			GameObject collapsObj;
			collapsObj = Instantiate(collaps, transform.position + new Vector3(0, py, 0), Quaternion.identity);
			collapsObj.transform.eulerAngles = new Vector3(-90, 0, 0);
			Destroy(collapsObj, 2f);
			if (GC.newdungeon.map.events[xy] != 0)
			{
				eventAction ea = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].eventActions[0];
				Debug.Log(ea.action);
				switch (ea.action)
				{
					case 49:
					case 91:
						// option[0] 0 or 1 frees the cell (0 also destroys the parent); any other
						// value blocks it, and 2 also activates the event.
						if (ea.option[0] == 0 || ea.option[0] == 1)
						{
							GC.newdungeon.map.walkable[xy] = true;
						}
						else
						{
							GC.newdungeon.map.walkable[xy] = false;
						}

						if (ea.option[0] == 0)
						{
							Destroy(gameObject.transform.parent.gameObject);
						}

						if (ea.option[0] == 2)
						{
							ea.active = true;
						}
						break;
					case 26:
					case 141:
					case 142:
					case 143:
					case 144:
					case 145:
						GC.newdungeon.map.walkable[xy] = false;
						break;
					case 14:
					case 35:
					case 41:
					case 118:
					case 134:
						break;

					case 2:
						// xy % xsize and xy / xsize recover the cell's x and y.
						GC.newdungeon.checkEvent(GC.newdungeon.map.events[xy], xy % GC.newdungeon.map.xsize, xy / GC.newdungeon.map.xsize,0);
						GC.newdungeon.map.walkable[xy] = true;
						break;
					case 3:
						// option[5] 0 or 1 keeps the cell blocked; other values remove the event
						// object and free the cell.
						if (ea.option[5] == 0 || ea.option[5] == 1)
						{
							GC.newdungeon.map.walkable[xy] = false;
						}
						else
                        {
							Destroy(ea.eventObj);
							GC.newdungeon.map.events[xy] = 0;
							GC.newdungeon.map.walkable[xy] = true;
						}
						break;

					case 135:
						ea.eventObj.GetComponent<jumpPanel>().brokeWall();
						GC.newdungeon.map.walkable[xy] = true;
						break;
					default:
						GC.newdungeon.map.walkable[xy] = true;
						break;
				}
			}
			else
			{
				GC.newdungeon.map.walkable[xy] = true;
			}

			if (initBomBall != null)
            {
				initBomBall.ignition(false);
            }

			makeItem();
			GC.checkActiveEvents();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Items 1 to 5 add event-table entries with their codes at this cell. Any other item clears
	/// the barrel event's map entry, if there is one.
	/// </summary>
	void makeItem()
	{
		switch (item)
		{
			case 1:
				GC.newdungeon.addEventTable(38, xy, itemnum);
				break;
			case 2:
				GC.newdungeon.addEventTable(37, xy, itemnum);
				break;
			case 3:
				GC.newdungeon.addEventTable(39, xy, itemnum);
				break;
			case 4:
				GC.newdungeon.addEventTable(88, xy, itemnum);
				break;
			case 5:
				GC.newdungeon.addEventTable(40, xy, itemnum);
				break;
			default:
				if(ea != null)
                {
					GC.newdungeon.map.events[ea.xy] = 0;
                }
				break;
		}
	}

}
