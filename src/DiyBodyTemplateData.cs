/*
 * Holds one row of a body template table with base and growth values for attack, defence and HP,
 * the five rare attribute values, and position, priority and unlock fields.
 * GetRareAttributeInTemplate maps a rare attribute type to its column, and
 * AvatarAttribute.CastFromDiyInfo looks rows up by TemplateID to copy the base and growth values.
 */
using UnityEngine;

public class DiyBodyTemplateData : BaseCsvData
{
    public int ATK_0
    {
        get;
        set;
    }
    public int ATK_G
    {
        get;
        set;
    }
    public int DEF_0
    {
        get;
        set;
    }
    public int DEF_G
    {
        get;
        set;
    }
    public int HP_0
    {
        get;
        set;
    }
    public int HP_G
    {
        get;
        set;
    }
    public int CRIT
    {
        get;
        set;
    }
    public int HIT
    {
        get;
        set;
    }
    public int GUARD
    {
        get;
        set;
    }
    public int DODGE
    {
        get;
        set;
    }
    public int Toughness
    {
        get;
        set;
    }
    public int Position
    {
        get;
        set;
    }
    public int Priority
    {
        get;
        set;
    }
    public int RareAttri
    {
        get;
        set;
    }
    public int LockedRareAttri
    {
        get;
        set;
    }
    public int UnlockRate
    {
        get;
        set;
    }
    /// <summary>
    /// Only Crit, Accu, Block, Dodge and Toughness have a column here; Accu reads HIT and Block
    /// reads GUARD.
    /// </summary>
    public int GetRareAttributeInTemplate(EIdleEquipAttType type)
    {
        switch (type)
        {
            case EIdleEquipAttType.Crit:
                return CRIT;
            case EIdleEquipAttType.Accu:
                return HIT;
            case EIdleEquipAttType.Block:
                return GUARD;
            case EIdleEquipAttType.Dodge:
                return DODGE;
            case EIdleEquipAttType.Toughness:
                return Toughness;
        }
        // Any other type, such as Attack or Hp, ends here: the error is logged and -1 is returned,
        // so callers must treat -1 as no value.
        Debug.LogError("获取模板稀有属性值失败 类型错误");
        return -1;
    }
}
