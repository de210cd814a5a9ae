/// <summary>
/// The type passed to box.initialize: 0 is a plain box, 3 a bomb ball (box sets bom for it).
/// </summary>
public enum boxKind
{
    NORMAL = 0,
    BALL = 3,
}
