/// <summary>
/// What a settings slider changes.
/// </summary>
public enum SliderTypeEnum
{
    Music,
    Sound,
    Touch,
}
