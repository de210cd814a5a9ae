/// <summary>
/// Ids of the game states sent to SteamController.changeGameStates; the other ids (0 to 3, 5, 6)
/// are written as numbers at their callers.
/// </summary>
public enum StateType
{
    PLAY_TIME = 4,
}
