/// <summary>
/// Names for the event action numbers. Each value is the action number that BQMcompiler writes
/// and dungeonController places for the same event (the originalID of its part).
/// </summary>
public static class EventActionHelper
{
	public enum ID
	{
		CONTROLL_EVENT = 3,				//sign, NPC talk
		SCORE_ITEM = 5,					//sparkle
		SIDE_DOOR = 9,					//door, opens on its condition
		SIDE_DOOR_0 = 10,				//floor door, closes on its condition
		VIEW_MESSAGE = 13,				//ball
		FALL_PLATE = 17,				//floor that rises
		IF = 26,						//shooter
		FALL_FALLOOR_ON = 30,			//floor that sinks
		BUTTON = 34,					//switch
		FALL_FLOOR_ON = 35,				//lever
		OPEN_ROTATING_DOOR = 41,		//key door
		CHECK_TOMBSTONE = 42,			//crumbling floor
		SHORT_MESSAGE_UP = 44,			//short sign
		CLEAR_MESSAGE = 49,				//stairs (goal)
		BRIDGE_LOCKED_FALLOON = 51,		//meteor point
		BROKE_ALL = 52,					//barrel
		WORP_PLATE = 78,				//warp
		KEY_GET = 87,					//heart
		RAFT_BOM_ITEM = 88,				//item box
		CLEAR = 91,						//stairs (quest)
		BROKE_DUMMY = 131,				//stop panel
		SKIP_SOUTH = 132,				//skip panel
		CONFUSH_TRAP = 133,				//confusion panel
		ROTATE_STATE = 134,				//rotating needle
		JUMPING_LED = 135,				//jump panel
		ON_OFF_LOGIC = 141,				//LED
		DOTCOLOR_LOGIC = 142,			//colour LED
		WAY_COLOR_LOGIC = 143,			//parity
		SINGLE_COLOR_LOGIC = 144,		//logic
		CONDENCER = 145,				//condenser
		BRIDGE_LOCKED = 147,			//drawbridge
		ARROW_FIRE_TARGET = 149,		//bonfire
		TREASURE_PLATE_00 = 999,		//gold
	}
}
