using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names, pictures and unlocking of the table equipment: swords from 1001, shields from 2001 and
/// bodies from 3001 (Idledata's id offsets). Body pictures are shot once with the off-screen hero
/// view and kept until Clear.
/// </summary>
public class TraditionalEquip
{
    private static gameController GC;
    private static GameObject heroView;
    private static Dictionary<int, Sprite> bodyImages = new Dictionary<int, Sprite>();

    public static void Init(gameController gc)
    {
        GC = gc;
    }

    /// <summary>
    /// Drops the kept body pictures and the hero view used to shoot them.
    /// </summary>
    public static void Clear()
    {
        bodyImages.Clear();
        if (heroView != null)
        {
            Object.Destroy(heroView);
            heroView = null;
        }
    }

    /// <summary>
    /// Gives the player the piece with this full id, adds it to the running equipment and queues
    /// its icon for the next dialog, which then offers to open the equipment.
    /// </summary>
    public static void Unlock(int id)
    {
        if (id >= Idledata.BodyIDFix)
        {
            GM.MyData.getBody(id - Idledata.BodyIDFix);
        }
        else if (id >= Idledata.ShieldIDFix)
        {
            GM.MyData.shieldList[id - Idledata.ShieldIDFix] = true;
        }
        else
        {
            GM.MyData.swordList[id - Idledata.WeaponIDFix] = true;
        }
        Idledata.AddEquipToRunningData(id, CsvDataCached.GetCsvFileDatas<IdleEquipCsvData>(), CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>());
        main.DialogCache(GetName(id), GetImage(EIdleRewardType.Loot, id));
    }

    public static string GetName(int id)
    {
        if (id >= Idledata.BodyIDFix)
        {
            return CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>()[id].Name;
        }
        return CsvDataCached.GetCsvFileDatas<IdleEquipCsvData>()[id].ProductName;
    }

    /// <summary>
    /// kind is AvatarType's SWORD, SHIELD or BODY; index counts from 0 within that kind.
    /// </summary>
    public static Sprite GetImage(int kind, int index)
    {
        switch (kind)
        {
            case AvatarType.SWORD:
                return Resources.Load("Items/item_sword_" + index, typeof(Sprite)) as Sprite;
            case AvatarType.SHIELD:
                return Resources.Load("Items/item_shield_" + index, typeof(Sprite)) as Sprite;
            default:
                return GetBodyImage(index);
        }
    }

    /// <summary>
    /// A loot reward carries the full id: 3005 gives body picture 4.
    /// </summary>
    public static Sprite GetImage(EIdleRewardType type, int id)
    {
        return GetImage(id / 1000 - 1, id % 1000 - 1);
    }

    /// <summary>
    /// Null when there is no body prefab for this index (or only a blank one, without its bodyData).
    /// </summary>
    public static Sprite GetBodyImage(int index)
    {
        if (bodyImages.ContainsKey(index))
        {
            return bodyImages[index];
        }
        GameObject prefab = (GameObject)Resources.Load("players/p" + index + "/player");
        if (prefab == null || prefab.GetComponent<bodyData>() == null)
        {
            return null;
        }
        if (heroView == null)
        {
            heroView = Object.Instantiate((GameObject)Resources.Load("heroview"), new Vector3(-1000, 0, 0), Quaternion.identity);
            heroView.name = "heroView";
        }
        Sprite sprite = Sprite.Create(prefab.GetComponent<bodyData>().makeImage(heroView, GC, false), new Rect(0, 0, 170, 170), Vector2.zero);
        bodyImages.Add(index, sprite);
        return sprite;
    }
}
