/*
 * Models an equipment piece: IdleEquipAttribute pairs a type with a value, and IdleEquipData keeps
 * a list of base attributes, two extra slots that start Locked, an attack target and display data.
 * Its methods read values from the list, growing HP, attack and defence with the team level, and
 * write labels and values into UI Text pairs through the shared static label and suffix mappings.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class IdleEquipAttribute
{
    public EIdleEquipAttType type;

    public int value;
}

public class IdleEquipData : IComparable
{
    public string name;

    public string productID;

    public int parts_type = 2;

    public EIdleAttackTarget attackTarget;

    public EIdleAttackTarget target_selector;

    public Sprite image;

    public bool allUnlocked;

    public List<IdleEquipAttribute> attribute = new List<IdleEquipAttribute>();

    /// <summary>
    /// The constructor fills both slots with Locked and 0, so a new piece reads as two locked slots
    /// rather than nulls.
    /// </summary>
    public IdleEquipAttribute[] extra_attribute = new IdleEquipAttribute[2];

    public IdleEquipData()
    {
        extra_attribute[0] = new IdleEquipAttribute() { type = EIdleEquipAttType.Locked, value = 0 };
        extra_attribute[1] = new IdleEquipAttribute() { type = EIdleEquipAttType.Locked, value = 0 };
    }

    public void Cast2AttackTarget(int target)
    {
        // The cast has no range check, so an unmatched integer is kept and GetAttackTargetString
        // later shows it as its number.
        attackTarget = (EIdleAttackTarget)target;
    }

    public string GetAttackTargetString()
    {
        switch (attackTarget)
        {
            case EIdleAttackTarget.FrontFirst:
                return "优先前排";
            case EIdleAttackTarget.MiddleFirst:
                return "优先中排";
            case EIdleAttackTarget.BackFirst:
                return "优先后排";
            default:
                return attackTarget.ToString();
        }
    }

    /// <summary>
    /// For HP, attack and defence, either the base or the grow type returns the grown value from
    /// both list entries and the team level; other types return their raw value. First throws if a
    /// needed entry is missing.
    /// </summary>
    public int GetGrewValue(EIdleEquipAttType type)
    {
        int grow;
        int baseValue;
        int result = -1;
        switch (type)
        {
            case EIdleEquipAttType.Hp:
            case EIdleEquipAttType.HpGrow:
                baseValue = attribute.First(item => item.type == EIdleEquipAttType.Hp).value;
                grow = attribute.First(item => item.type == EIdleEquipAttType.HpGrow).value;
                result = Idledata.GetGrewValue(baseValue, grow, Idledata.Instance.team_lv);
                break;
            case EIdleEquipAttType.Attack:
            case EIdleEquipAttType.AttackGrow:
                baseValue = attribute.First(item => item.type == EIdleEquipAttType.Attack).value;
                grow = attribute.First(item => item.type == EIdleEquipAttType.AttackGrow).value;
                result = Idledata.GetGrewValue(baseValue, grow, Idledata.Instance.team_lv);
                break;
            case EIdleEquipAttType.Defence:
            case EIdleEquipAttType.DefenceGrow:
                baseValue = attribute.First(item => item.type == EIdleEquipAttType.Defence).value;
                grow = attribute.First(item => item.type == EIdleEquipAttType.DefenceGrow).value;
                result = Idledata.GetGrewValue(baseValue, grow, Idledata.Instance.team_lv);
                break;
            default:
                result = attribute.First(item => item.type == type).value;
                break;
        }

        return result;
    }

    /// <summary>
    /// Shows the entry at list position num; any num outside the list shows the locked label with
    /// empty content.
    /// </summary>
    public void GetAttributeString(int num, Text title, Text content, string prefix, string suffix)
    {
        for (int i = 0; i < attribute.Count; ++i)
        {
            if (i == num)
            {
                SetText(attribute[i], title, content, prefix, suffix);
                return;
            }
        }
        title.text = "未解锁";
        content.text = "";
    }

    /// <summary>
    /// Shows the first entry of the given type; prefix and suffix wrap the number, so "+" and "%"
    /// with value 12 give +12%.
    /// </summary>
    public void GetAttributeString(EIdleEquipAttType type, Text title, Text content, string prefix = "", string suffix = "")
    {
        for (int i = 0; i < attribute.Count; ++i)
        {
            if (attribute[i].type == type)
            {
                SetText(attribute[i], title, content, prefix, suffix);
                return;
            }
        }

        title.text = "未解锁";
        content.text = "";
    }

    public static void SetText(IdleEquipAttribute attr, Text title, Text content, string prefix = "", string suffix = "")
    {
        if (attr.type == EIdleEquipAttType.Locked)
        {
            title.text = "未解锁";
            content.text = "";
            return;
        }

        title.text = Attribute2String(attr.type);
        content.text = prefix + attr.value.ToString() + suffix;
    }

    /// <summary>
    /// index must be 0 or 1; slots other than Locked and None show label, a space, value and unit,
    /// so Crit 5 ends in 5%.
    /// </summary>
    public string GetExtraAttributeString(int index)
    {
        if (extra_attribute[index].type == EIdleEquipAttType.Locked)
            return "未激活属性";
        if (extra_attribute[index].type == EIdleEquipAttType.None)
            return "无属性";
        return Attribute2String(extra_attribute[index].type) + " " + extra_attribute[index].value.ToString() + AttributeSubFix(extra_attribute[index].type);
    }

    /// <summary>
    /// Only Locked and eight stat types have labels; None and the grow types fall to the error
    /// text.
    /// </summary>
    public static string Attribute2String(EIdleEquipAttType type)
    {
        switch (type)
        {
            case EIdleEquipAttType.Locked:
                return "无";
            case EIdleEquipAttType.Attack:
                return "攻击";
            case EIdleEquipAttType.Defence:
                return "防御";
            case EIdleEquipAttType.Crit:
                return "暴击";
            case EIdleEquipAttType.Accu:
                return "命中";
            case EIdleEquipAttType.Block:
                return "格挡";
            case EIdleEquipAttType.Dodge:
                return "闪避";
            case EIdleEquipAttType.Toughness:
                return "韧性";
            case EIdleEquipAttType.Hp:
                return "最大血量";
            default:
                return "Error attribute type";
        }
    }

    /// <summary>
    /// Crit, Block and Dodge show as percentages; every other type has no unit.
    /// </summary>
    public static string AttributeSubFix(EIdleEquipAttType type)
    {
        switch (type)
        {
            case EIdleEquipAttType.Locked:
                return "";
            case EIdleEquipAttType.Attack:
                return "";
            case EIdleEquipAttType.Defence:
                return "";
            case EIdleEquipAttType.Crit:
                return "%";
            case EIdleEquipAttType.Accu:
                return "";
            case EIdleEquipAttType.Block:
                return "%";
            case EIdleEquipAttType.Dodge:
                return "%";
            case EIdleEquipAttType.Toughness:
                return "";
            case EIdleEquipAttType.Hp:
                return "";
            default:
                return "";
        }
    }

    /// <summary>
    /// Orders by each piece's first attribute value, so both lists must be non-empty; a null or
    /// non-equipment argument counts as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        IdleEquipData r = obj as IdleEquipData;
        if (r == null)
        {
            return 0;
        }
        else
        {
            return attribute[0].value.CompareTo(r.attribute[0].value);
        }
    }
}
