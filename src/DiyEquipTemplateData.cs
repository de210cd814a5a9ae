/*
 * Holds one row of an equipment template table: priority, attack, defence, the five rare attribute
 * values and the rare attribute and unlock fields, with no growth or HP columns.
 */
using UnityEngine;

public class DiyEquipTemplateData : BaseCsvData
{
    public int Priority
    {
        get;
        set;
    }
    public int ATK
    {
        get;
        set;
    }
    public int DEF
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
    /// Uses the same mapping as the body template: Accu reads HIT and Block reads GUARD, and a type
    /// outside the five rare ones logs an error and returns -1.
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
        Debug.LogError("获取模板稀有属性值失败 类型错误");
        return -1;
    }
}
