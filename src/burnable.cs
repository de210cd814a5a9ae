/*
 * Handles a flammable or ice obstacle that burns once when a particle system named "fireframe"
 * hits it. burn shows a fire or steam effect, adds 30 score, and sets walkable for its cell from
 * the cell's first event action, much as brokable does. With doubleMode, it lowers doubleObj
 * instead of touching the map. It then rechecks active events and destroys itself.
 */
using UnityEngine;

public class burnable : MonoBehaviour
{
	public bool mapCombine = true;
	private int xy;
	private gameController GC;
	private GameObject collaps;
	public int CollapsType;
	private eventAction ea;
	public bool ice;
	/// <summary>
	/// When set, the map is left unchanged and doubleObj is lowered to y 0.
	/// </summary>
	public bool doubleMode;
	public GameObject doubleObj;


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
		mapCombine = false;
	}

	public void burn()
	{
        if (!broken)
        {
			// Several particle collisions can arrive, so the flag makes burning happen only once.
			broken = true;

			if (!ice)
            {
				collaps = (GameObject)Resources.Load("effects/burnEffects");
			}
            else
            {
				collaps = (GameObject)Resources.Load("effects/steamEffects");
			}
			

			if (mapCombine)
			{
				Vector3 v = gameObject.transform.parent.transform.position;
				// Same position-to-cell conversion as brokable: 1.6-unit cells, with rows along
				// negative z.
				xy = (int)(((v.x + 0.02f) / 1.6f) + (((v.z - 0.02f) / 1.6f) * -1) * GC.newdungeon.map.xsize);
			}


			GC.addScore(30);
			GC.playSE(61);

			GameObject collapsObj;
			collapsObj = Instantiate(collaps, transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity);
			collapsObj.transform.eulerAngles = new Vector3(-90, 0, 0);
			Destroy(collapsObj, 2f);

			if (!doubleMode)
			{
				if (GC.newdungeon.map.events[xy] != 0)
				{
					eventAction ea = GC.newdungeon.map.eventTableData[GC.newdungeon.map.events[xy] - 1].eventActions[0];
					switch (ea.action)
					{
						case 49:
						case 91:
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
						case 141:
						case 142:
						case 143:
						case 144:
						case 145:
							GC.newdungeon.map.walkable[xy] = false;
							break;
						case 14:
						case 26:
						case 35:
						case 118:
						case 134:
							// These actions recheck events here, and again after the switch.
							GC.checkActiveEvents();
							break;
						case 41:
							break;
						case 2:
							GC.newdungeon.checkEvent(GC.newdungeon.map.events[xy], xy % GC.newdungeon.map.xsize, xy / GC.newdungeon.map.xsize, 0);
							GC.newdungeon.map.walkable[xy] = true;
							break;
						case 3:
							// Unlike brokable, option[5] 2 or 3 removes the event and frees the
							// cell, and other values keep it blocked.
							if (ea.option[5] == 2 || ea.option[5] == 3)
							{
								Destroy(ea.eventObj);
								GC.newdungeon.map.events[xy] = 0;
								GC.newdungeon.map.walkable[xy] = true;
							}
							else
							{
								GC.newdungeon.map.walkable[xy] = false;
							}
							break;
						case 135:
							ea.eventObj.GetComponent<jumpPanel>().brokeWall();
							GC.newdungeon.map.walkable[xy] = true;
							GC.checkActiveEvents();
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
			}
			else
            {
				LeanTween.moveY(doubleObj, 0f, 0.3f).setEase(LeanTweenType.easeInQuad);
			}

			GC.checkActiveEvents();
			Destroy(gameObject);
		}
	}

	public void OnParticleCollision(GameObject other)
	{
		Debug.Log(other.name);
		// Only particles from an object named "fireframe" burn it.
		switch (other.name)
		{
			case "fireframe":
				burn();
				break;
		}
	}
}
