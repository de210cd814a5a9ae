/*
 * AvatarAttribute holds a character's stat values, and CastFromDiyInfo builds one from a
 * DiyEquipCommunication record by looking up its TemplateID in the cached body template table.
 * DiyEquipCommunication carries part, template, rarity, rare attribute, unlock and target values
 * as plain integers.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class AvatarAttribute
{
    public int ATK { get; set; }

    public int ATK_G { get; set; }

    public int DE { get; set; }

    public int DE_G { get; set; }

    public int HP { get; set; }

    public int HP_G { get; set; }

    public int Crit { get; set; }

    public int Block { get; set; }

    public int Dodge { get; set; }

    public int Toughness { get; set; }

    public int Hit { get; set; }

    public int SortIndex { get; set; }

    public string AttackTarget { get; set; }

    public int Physical { get; set; }

    public int Exp { get; set; }

    public AvatarAttribute()
    {
    }

    public static AvatarAttribute CastFromDiyInfo(DiyEquipCommunication diyInfo)
    {
        AvatarAttribute rst = new AvatarAttribute();

        Dictionary<int, DiyBodyTemplateData> body_csv_datas = CsvDataCached.GetCsvFileDatas<DiyBodyTemplateData>();
        // An unknown TemplateID logs an error and returns null, so callers must check the result
        // before use.
        if (!body_csv_datas.ContainsKey(diyInfo.TemplateID))
        {
            Debug.LogError("TemplateID not find.");
            return null;
        }

        DiyBodyTemplateData body_data = body_csv_datas[diyInfo.TemplateID];

        // Only base and growth values for attack, defence and HP are copied; the rare stats,
        // AttackTarget and the other fields keep their defaults.
        rst.ATK = body_data.ATK_0;
        rst.ATK_G = body_data.ATK_G;
        rst.DE = body_data.DEF_0;
        rst.DE_G = body_data.DEF_G;
        rst.HP = body_data.HP_0;
        rst.HP_G = body_data.HP_G;

        return rst;
    }
}

public class DiyEquipCommunication
{
    public int Part;

    public int TemplateID;

    public int Rarity;

    public int RareAttribute1;

    public int RareAttribute2;

    public int RareAttribute1Value;

    public int RareAttribute2Value;

    public int Unlocked;

    public int TotalRareAttribute;

    public int Target;
}
