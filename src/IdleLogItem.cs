/// <summary>
/// One queued step of a shown fight: wait pretime seconds, then run action.
/// </summary>
public class IdleLogItem
{
    public float pretime;
    public System.Action action;
    /// <summary>
    /// Dead marks the step that plays a death.
    /// </summary>
    public EIdleCharaState charaState;
}
