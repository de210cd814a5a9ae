using UnityEngine;

/// <summary>
/// Jump panel: while its condition holds (jumpUp), a player standing on it is thrown to the
/// target cell. A panel inside a wall does nothing until the wall is broken.
/// </summary>
public class jumpPanel : MonoBehaviour
{
	gameController GC;
	int toX;
	int toY;
	int xy;
	int x;
	int y;
	bool walkable;

	public void initialize(int toX, int toY, int xy, int x, int y, bool walkable)
	{
		GC = GameObject.Find("gameController").GetComponent<gameController>();
		this.toX = toX;
		this.toY = toY;
		this.xy = xy;
		this.x = x;
		this.y = y;
		this.walkable = walkable;
	}

	public void brokeWall()
	{
		walkable = true;
	}

	/// <summary>
	/// Sent by every event check while the condition holds, which includes the check that runs
	/// when the player steps onto the panel.
	/// </summary>
	public void jumpUp()
	{
		if (walkable && GC.playerScript.x + GC.playerScript.y * GC.newdungeon.map.xsize == xy)
		{
			GC.playerScript.warpTo(x, y, toX, toY, 0, 0, 0);
		}
	}

	/// <summary>
	/// Without the condition the panel stays still.
	/// </summary>
	public void jumpDown()
	{
	}
}
