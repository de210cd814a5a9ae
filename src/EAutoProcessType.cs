/// <summary>
/// Lists kinds of automatic processing; its only member is DestroySelf.
/// </summary>
public enum EAutoProcessType
{
    DestroySelf,
}
