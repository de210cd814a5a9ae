/// <summary>
/// parts_type of an IdleEquipData; 2 is a body, as AvatarType.BODY.
/// </summary>
public enum EItemType
{
    Armor = 2,
}
