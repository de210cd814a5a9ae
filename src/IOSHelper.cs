/*
 * Makes sure the map table list has an entry with id 53. If it is missing, a one-cell entry is
 * appended with chip 53, rand 1, not walkable and a pitfall. Existing entries are left as they
 * are.
 */
using System.Collections.Generic;

public class IOSHelper
{
	public static void FixMaptable(List<mapTable> mapTableData)
	{
		var hasId53 = false;
		foreach(var mapTable in mapTableData)
		{
			if(mapTable.id == 53)
			{
				hasId53 = true;
				break;
			}
		}
		if(!hasId53)
			mapTableData.Add(new mapTable { chip = new int[]{ 53 }, id = 53, rand =
										new int[]{ 1 }, walkable = new bool[1],
										pitfall = new bool[]{ true }} );
	}
}
