/// <summary>
/// What the player is doing when the healthy-play limit asks the game to quit: Normal quits at once,
/// Edit saves first, Dungeon lets the run finish (WaitingQuit until then).
/// </summary>
public enum ERestartProtectType
{
    Edit,
    Normal,
    WaitingQuit,
    Dungeon,
}
