/*
 * Keeps the idle-mode save data (stamina, team level, stage level, nine equipment slots, potion
 * stock) and a static list allMyEquip of all equipment the player can use. That list is filled
 * from two sources. Built-in items come from CSV tables through InitTraditionalEquip,
 * AddEquipToRunningData and CSV2IdleEquip. Market items come through TranslateEquipData and
 * CollectAtt, and ClearUnpurchasedEquip prunes them. Instance loads lazily and calls DefaultData
 * for a new save, and GetGrewValue turns a base stat and a growth value into a level-scaled stat.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Idledata : BaseSavedata {
    /// <summary>
    /// Per-level multiplier used by GetGrewValue.
    /// </summary>
    public static float GrowRate = 1.05f;
    /// <summary>
    /// These offsets turn a zero-based index into an item ID and back: body index 0 is 3001, sword
    /// index 0 is 1001, shield index 0 is 2001. The image paths use the index.
    /// </summary>
    public static int BodyIDFix = 3001;
    public static int WeaponIDFix = 1001;
    public static int ShieldIDFix = 2001;

    private static Idledata _instance = null;
    public static Idledata Instance {
        get {
            if (_instance == null)
            {
                // DefaultData runs only when PlayerPrefs has no entry for this key.
                _instance = load<Idledata>(getSaveDataKey, DefaultData);
            }
            return _instance;
        }
        set { _instance = value; }
    }
    
    public static string SavefileName {
        get { return "idledata"; }
    }

    public bool team_lv_changed;
    public int team_exp;

	public int ap = 24;
    public int ap_max = 24;
    public int team_lv = 1;
    public int level_forward;

    private int _level;
    public int level {
        get{ return _level; }
        // Zero or negative levels are stored as 1.
        set{ if(value <= 0){ _level = 1; }else{ _level = value; } }
    }

    /// <summary>
    /// Nine slots; DefaultData fills them as three shield, sword and body triples.
    /// </summary>
    public string[] equipping = new string[9];

    /// <summary>
    /// Static, so it is not tied to any loaded instance; the methods below rebuild it from CSV and
    /// market data.
    /// </summary>
    public static List<IdleEquipData> allMyEquip = new List<IdleEquipData>();
    /// <summary>
    /// prefix_image and prefix_id are paired by index: 0 is shield, 1 is sword.
    /// </summary>
    private static string[] prefix_image = new string[]{"Items/item_shield_","Items/item_sword_"};
    private static int[] prefix_id = new int[]{ ShieldIDFix, WeaponIDFix };
    
    public int staminaPotionBig;
    public string idStaminaPotionBig = "";
    public int staminaPotionSmall;
    public string idStaminaPotionSmall = "";
    public bool startIdle;

    public static string getSaveDataKey(){
        string res = (SavefileName ?? "");
        if(GM.DEBUG){
            if(!GM.LOCAL){
                res = SavefileName + "_dev";
            }else{
                res = SavefileName + "_local";
            }
        }
        return res;
    }

    public static void ChargeMoveFlag(int forward = 1) {
        // For example, forward 1 gives stepPower 16 and forward -1 gives -16.
        GM.MyData.stepPower = 16 * forward;
    }

    /// <summary>
    /// Collects the IDs of the owned shields and swords among indices 0–11, and the bodies among
    /// indices 0–99 for which checkBody is true. It adds each ID not already present to allMyEquip
    /// without body images. Unless dataOnly is set, it then fills in missing images for entries
    /// whose productID has at most five characters.
    /// </summary>
    public static void InitTraditionalEquip(bool dataOnly = false) {
        Dictionary<int, IdleEquipCsvData> equipDataDic = CsvDataCached.GetCsvFileDatas<IdleEquipCsvData>();
        Dictionary<int, IdleBodyCsvData> bodyDataDic = CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>();
        List<int> needsLoadList = new List<int>();
        for (int i = 0; i < 12; i++) {
            bool[] canuseShieldSword = new bool[] { GM.MyData.shieldList[i], GM.MyData.swordList[i] };
            for (int j = 0; j < 2; j++) {
                if (canuseShieldSword[j]) {
                    // For example, shield index 0 gives 2001 and sword index 2 gives 1003.
                    needsLoadList.Add(i + prefix_id[j]);
                }
            }
        }
        for (int i = 0; i < 100; i++) {
            if (GM.MyData.checkBody(i)) {
                needsLoadList.Add(i + BodyIDFix);
            }
        }
        foreach (int id in needsLoadList) {
            AddEquipToRunningData(id, equipDataDic, bodyDataDic);
        }
        if (!dataOnly) {
            int intId = 0;
            foreach (IdleEquipData data in allMyEquip) {
                // Only IDs of five characters or fewer are parsed as integers here. Body entries
                // (parts_type 2) get their image from TraditionalEquip, and the others get a
                // sprite from Resources.
                if (data.image == null && data.productID.Length <= 5) {
                    if (data.parts_type == 2) {
                        intId = int.Parse(data.productID) - BodyIDFix;
                        data.image = TraditionalEquip.GetBodyImage(intId);
                    }
                    else {
                        intId = int.Parse(data.productID);
                        // For example, ID 2003 loads "Items/item_shield_2" and ID 1003 loads
                        // "Items/item_sword_2".
                        if (intId > 2000) {//盾
                            data.image = Resources.Load(prefix_image[0] + (intId - ShieldIDFix), typeof(Sprite)) as Sprite;
                        }
                        else {//剣
                            data.image = Resources.Load(prefix_image[1] + (intId - WeaponIDFix), typeof(Sprite)) as Sprite;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift entries still to be visited. An entry is
    /// removed only if its ID is longer than four characters and no product in list has the same
    /// Productid, so short built-in IDs are always kept.
    /// </summary>
    public static void ClearUnpurchasedEquip(MarketProduct[] list) {
        IdleEquipData idleEquipData = null;
        for (int i = allMyEquip.Count - 1; i >= 0; i--) {
            idleEquipData = allMyEquip[i];
            if (idleEquipData.productID.Length > 4) {
                // 此防具的 消耗型-ID 再也 产品价格表 中无法找到。
                if (list.FirstOrDefault((MarketProduct v) => {
                    return v.Productid == idleEquipData.productID;
                }) == null) {
                    allMyEquip.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Updates each product's local card, then adds a new entry for every product ID not yet in
    /// allMyEquip. The entry's attributes come from CollectAtt and its attack target from the
    /// product. CB_All runs right after the loop, and nothing here waits for the GenerateLocalData
    /// callbacks.
    /// </summary>
    public static void TranslateEquipData(MarketProduct[] products, Action CB_perItem = null, Action CB_All = null) {
        foreach (MarketProduct item in products) {
            SyncCardInfoFromServer(item);

            if (!allMyEquip.Exists((IdleEquipData abc) => {
                return abc.productID == item.Productid;
            })) {
                IdleEquipData equip = new IdleEquipData
                {
                    name = item.ProductName,
                    productID = item.Productid,
                    parts_type = AvatarType.GetCategoryType(item.CategoryName)
                };
                // On success, the sprite covers the whole downloaded texture, with a centred pivot
                // and 100 pixels per unit. On failure, the image stays null and an error is
                // logged. CB_perItem runs in both cases.
                item.GenerateLocalData((bool is_success) => {
                    if (is_success)
                    {
                        equip.image = Sprite.Create(item.img, new Rect(0, 0, item.img.width, item.img.height), new Vector2(0.5f, 0.5f), 100);
                    }
                    else
                    {
                        equip.image = null;
                        Debug.LogError(item.Productid + "下载失败");
                    }
                    if (CB_perItem != null)
                        CB_perItem();
                });
                CollectAtt(equip, item.Attribute);
                equip.Cast2AttackTarget(item.Attribute.Target);

                // The entry is added whether or not its image has arrived, so readers of
                // allMyEquip can see entries with a null image.
                allMyEquip.Add(equip);
            }
        }
        if (CB_All != null)
            CB_All();
    }
    //幽灵防具的属性初始化。
    private static void SyncCardInfoFromServer(MarketProduct product) {
        // Copies the sales count, sale price and override name from the server product into the
        // locally stored card and saves it. If there is no local file for the product, nothing is
        // done.
        avatarCard syncData = makeAvatarListPanel.loadLocalFile(product.Productid);
        if (syncData == null)
            return;
        syncData.playCount = product.Sales;
        syncData.price = product.SalePrice;
        syncData.SetOverrideName(product.Productid);
        syncData.save(true); //内部会自动判断是否需要保存
    }

    public void Save() {
        save(getSaveDataKey);
    }

    /// <summary>
    /// Fills equip.attribute and exactly two extra slots from the item's settings. Bodies (Part 2)
    /// take seven base stats plus a target value from the DiyBodyTemplateData row for TemplateID.
    /// Parts 0 and 1 take a single Attack or Defence value equal to RareAttribute1Value, and read
    /// rare values from the DiyEquipTemplateData row for Rarity. Each slot is the rare attribute if
    /// it is unlocked, Locked if it exists but is still locked, and None if it does not exist.
    /// </summary>
    public static List<IdleEquipAttribute> CollectAtt(IdleEquipData equip, DiyEquipCommunication diyinfo) {
        Dictionary<int, DiyBodyTemplateData> bodyDataDic = CsvDataCached.GetCsvFileDatas<DiyBodyTemplateData>();
        Dictionary<int, DiyEquipTemplateData> equipDataDic = CsvDataCached.GetCsvFileDatas<DiyEquipTemplateData>();
        List<IdleEquipAttribute> cmnAtt = new List<IdleEquipAttribute>();
        List<IdleEquipAttribute> ramAtt = new List<IdleEquipAttribute>();
        EIdleEquipAttType[] rareKey = new EIdleEquipAttType[] {
            (EIdleEquipAttType)diyinfo.RareAttribute1, (EIdleEquipAttType)diyinfo.RareAttribute2
        };
        int[] rareVal = new int[] { diyinfo.RareAttribute1Value, diyinfo.RareAttribute2Value };

        if (diyinfo.Part == 2) {
            // The dictionary indexer throws KeyNotFoundException when the template ID has no row.
            DiyBodyTemplateData dataBase = bodyDataDic[diyinfo.TemplateID];
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Attack, value = dataBase.ATK_0 });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.AttackGrow, value = dataBase.ATK_G });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Defence, value = dataBase.DEF_0 });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.DefenceGrow, value = dataBase.DEF_G });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Hp, value = dataBase.HP_0 });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.HpGrow, value = dataBase.HP_G });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Position, value = dataBase.Position });
            cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Target, value = dataBase.RareAttri });
            for (int i = 0; i < 2; i++) {
                // For example, with TotalRareAttribute 2 and Unlocked 1 the slots become [rare
                // attribute 1, Locked]; with TotalRareAttribute 1 they become [rare attribute 1 or
                // Locked, None].
                if (i < diyinfo.TotalRareAttribute) {
                    if (i < diyinfo.Unlocked) {
                        ramAtt.Add(new IdleEquipAttribute {
                            type = rareKey[i],
                            value = dataBase.GetRareAttributeInTemplate(rareKey[i])
                        });
                    }
                    else {
                        ramAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Locked, value = 0 });
                    }
                }
                else {
                    ramAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.None, value = 0 });
                }
            }
        }
        else {
            DiyEquipTemplateData dataBase = equipDataDic[diyinfo.Rarity];
            if (diyinfo.Part == 0) {
                cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Attack, value = diyinfo.RareAttribute1Value });
            }
            else {
                cmnAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Defence, value = diyinfo.RareAttribute1Value });
            }
            for (int i = 0; i < 2; i++) {
                if (i < diyinfo.TotalRareAttribute) {
                    if (i < diyinfo.Unlocked) {
                        ramAtt.Add(new IdleEquipAttribute {
                            type = rareKey[i],
                            value = dataBase.GetRareAttributeInTemplate(rareKey[i])
                        });
                    }
                    else {
                        ramAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Locked, value = 0 });
                    }
                }
                else {
                    ramAtt.Add(new IdleEquipAttribute { type = EIdleEquipAttType.None, value = 0 });
                }
            }
        }
        // Also true when both values are 0, that is, for items with no rare attributes.
        equip.allUnlocked = (diyinfo.Unlocked == diyinfo.TotalRareAttribute);
        equip.attribute = cmnAtt;
        // ramAtt always has two entries; they are copied into the existing extra_attribute array
        // element by element instead of replacing the array.
        for (int i = 0; i < equip.extra_attribute.Length; i++) {
            equip.extra_attribute[i] = ramAtt[i];
        }
        return cmnAtt;
    }

    /// <summary>
    /// Reads a JSON array of box items. OldID "1001" sets the big potion count and product ID, and
    /// "1002" sets the small ones; if the same OldID appears twice, the later entry wins. A missing
    /// type resets its count to 0 but keeps the product ID it had before.
    /// </summary>
    public void InitGamerBox(string data) {
        Debug.Log(data); //"OldID":1001,"Qty":6,"PID":"MyMT"
        IdleGamerBoxData[] itemArr = LitJson.JsonMapper.ToObject<IdleGamerBoxData[]>(data);

        bool get1001 = false;
        bool get1002 = false;
        foreach (IdleGamerBoxData item in itemArr) {
            if (item.OldID == "1001") {
                staminaPotionBig = item.Qty;
                idStaminaPotionBig = item.ProductID;
                get1001 = true;
            }
            else if (item.OldID == "1002") {
                staminaPotionSmall = item.Qty;
                idStaminaPotionSmall = item.ProductID;
                get1002 = true;
            }
        }
        if (!get1001) { staminaPotionBig = 0; }
        if (!get1002) { staminaPotionSmall = 0; }
    }

    /// <summary>
    /// Marks shield and sword indices 0–2 as usable and calls getBody for indices 0–2. It then
    /// checks the nine equipping slots. The instance passed in comes fresh from load, with new
    /// string[9], so every slot is null and the default layout is always applied on a first run.
    /// </summary>
    public static void DefaultData(Idledata newdata){
        bool id_all_invalid;
        for (int i = 0; i < 3; i++){
            GM.MyData.shieldList[i] = true;
            GM.MyData.swordList[i] = true;
            GM.MyData.getBody(i);
        }

        id_all_invalid = true;
        for (int i = 0; i < newdata.equipping.Length; i++){
            // A slot counts as set only if it is neither null, empty nor "-1".
            if (newdata.equipping[i] != "-1" && !string.IsNullOrEmpty(newdata.equipping[i])){
                id_all_invalid = false;
                break;
            }
        }
        if (id_all_invalid) {
            // Three shield, sword and body triples; for example, slots 0–2 hold shield 2001, sword
            // 1001 and body 3001.
            newdata.equipping = new string[] { "2001", "1001", "3001",
                                               "2002", "1002", "3002",
                                               "2003", "1003", "3003" };
        }
    }

    public static void AddEquipToRunningData(int id, Dictionary<int, IdleEquipCsvData> equipDataDic, Dictionary<int, IdleBodyCsvData> bodyDataDic) {
        // With this flag set, new entries are built with dataOnly true, so their body images are
        // left for InitTraditionalEquip or LinkEquipImage to fill in.
        bool loadWithNoImage = true;
        // Matches entries by comparing productID strings with id.ToString().
        if (allMyEquip.Exists((IdleEquipData abc) => {
            return abc.productID == id.ToString();
        })) {
            IdleEquipData equip = allMyEquip.Find((IdleEquipData abc) => {
                return abc.productID == id.ToString();
            });
            if (equip.image == null && !loadWithNoImage){
                equip.image = TraditionalEquip.GetBodyImage(id - BodyIDFix);
            }
        }
        else {//untreated
            allMyEquip.Add(CSV2IdleEquip(id, loadWithNoImage));
        }
    }

    /// <summary>
    /// IDs below 3000 are read from IdleEquipCsvData. They are shields above 2000 and swords
    /// otherwise, and their sprite loads whatever dataOnly says. IDs from 3000 up are bodies from
    /// IdleBodyCsvData, with parts_type 2, growth stats and an attack target; their image is loaded
    /// only when dataOnly is false. For example, CRIT 0, HIT 5, GUARD 0, DODGE 3 and Toughness 4
    /// give extra slots [Accu 5, Dodge 3].
    /// </summary>
    public static IdleEquipData CSV2IdleEquip(int id, bool dataOnly) {
        Dictionary<int, IdleEquipCsvData> equipDataDic = CsvDataCached.GetCsvFileDatas<IdleEquipCsvData>();
        Dictionary<int, IdleBodyCsvData> bodyDataDic = CsvDataCached.GetCsvFileDatas<IdleBodyCsvData>();
        IdleEquipData equip;
        List<KeyValuePair<EIdleEquipAttType, int>> extraCandidates = new List<KeyValuePair<EIdleEquipAttType, int>>();

        if (id < 3000) {
            // Throws KeyNotFoundException when the ID has no CSV row.
            IdleEquipCsvData csvData = equipDataDic[id];
            equip = new IdleEquipData { name = csvData.ProductName, productID = csvData.ID.ToString(), parts_type = csvData.Part };
            if (id > 2000) {//盾
                equip.image = Resources.Load(prefix_image[0] + (id - ShieldIDFix), typeof(Sprite)) as Sprite;
            }
            else {//剣
                equip.image = Resources.Load(prefix_image[1] + (id - WeaponIDFix), typeof(Sprite)) as Sprite;
            }
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Attack, value = csvData.ATK });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Defence, value = csvData.DEF });
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Crit, csvData.CRIT));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Accu, csvData.HIT));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Block, csvData.GUARD));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Dodge, csvData.DODGE));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Toughness, csvData.Toughness));
        }
        else {
            IdleBodyCsvData bodyData = bodyDataDic[id];
            equip = new IdleEquipData { name = bodyData.Name, productID = bodyData.ID.ToString(), parts_type = 2 };
            if (!dataOnly) {
                equip.image = TraditionalEquip.GetBodyImage(id - BodyIDFix);
            }
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Attack, value = bodyData.ATK_0 });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.AttackGrow, value = bodyData.ATK_G });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Defence, value = bodyData.DEF_0 });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.DefenceGrow, value = bodyData.DEF_G });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Hp, value = bodyData.HP_0 });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.HpGrow, value = bodyData.HP_G });
            equip.attribute.Add(new IdleEquipAttribute { type = EIdleEquipAttType.Position, value = bodyData.Position });
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Crit, bodyData.CRIT));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Accu, bodyData.HIT));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Block, bodyData.GUARD));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Dodge, bodyData.DODGE));
            extraCandidates.Add(new KeyValuePair<EIdleEquipAttType, int>(EIdleEquipAttType.Toughness, bodyData.Toughness));
            equip.Cast2AttackTarget(bodyData.Target);
        }

        // the first two non-zero extra values become the extra attributes, the rest stay empty
        int filled = 0;
        foreach (KeyValuePair<EIdleEquipAttType, int> candidate in extraCandidates) {
            if (candidate.Value != 0 && filled < 2) {
                equip.extra_attribute[filled++] = new IdleEquipAttribute { type = candidate.Key, value = candidate.Value };
            }
            if (filled == 2) {
                break;
            }
        }
        // Any slot left after the loop is set to None, so both extra slots are always filled.
        for (int i = filled; i < 2; i++) {
            equip.extra_attribute[i] = new IdleEquipAttribute { type = EIdleEquipAttType.None, value = 0 };
        }
        return equip;
    }

    /// <summary>
    /// Treats productID as a numeric body ID and loads its image only when none is set; int.Parse
    /// throws on non-numeric IDs.
    /// </summary>
    public static void LinkEquipImage(IdleEquipData equip) {
        if (equip.image == null) {
            equip.image = TraditionalEquip.GetBodyImage(int.Parse(equip.productID) - BodyIDFix);
        }
    }

    /// <summary>
    /// Level 1 returns orig unchanged. Otherwise, with r = GrowRate, the formula is the closed form
    /// of orig + growth·(r + r² + … + r^(level−1)). For example, orig 10, growth 100 and level 3
    /// give 10 + 105 + 110.25 = 225.25, which rounds to 225. Level 0 gives orig − growth.
    /// </summary>
    public static int GetGrewValue(int orig,int growth,int level){
        float unit = growth;
        float grew_value = Mathf.Pow(GrowRate, level) * unit;
        if (level == 1) {
            return orig;
        }
        else {
            return Mathf.RoundToInt((unit - grew_value) / (1 - GrowRate) - unit + orig);
        }
    }
}
