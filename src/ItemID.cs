/// <summary>
/// Item kinds for gameController.makeGetItem, numbered as the pickups pass them (1 to 5 are also
/// the box contents).
/// </summary>
public enum ItemID
{
	ARROW = 1,
	BOM = 2,
	WAND = 3,
	BOX = 4,
	KEY = 5,
	KEY2 = 6,			//meat
	SMALL_HEAL = 13,	//heart 0
	BIG_HEAL = 14,		//heart 1
}
