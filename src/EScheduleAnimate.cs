/// <summary>
/// When a ScheduleBar's background blinks.
/// </summary>
public enum EScheduleAnimate
{
    NoAnimation,
    SwitchWhileZero,
    SwitchWhileOne,
}
