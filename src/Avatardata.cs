/*
 * Keeps the player's avatar save data: three 256-slot tables of avatar IDs, the saved body, sword
 * and shield choices, and separate preview slots for those three. Instance loads the data lazily
 * through BaseSavedata.load, using the key from getSaveDataKey, and runs SelfInspection before
 * returning it. The EquiptingBody, EquiptingSword and EquiptingShield properties send each read
 * and write to the preview slot while AvatarMarket.IsShowing is true, and to the saved field
 * otherwise. Choices made while browsing the market therefore never reach saved data, and
 * ResetPreviewState discards them.
 */
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class Avatardata : BaseSavedata
{
    public static Avatardata Instance
    {
        get
        {
            // The first access loads from PlayerPrefs; load gets no InitFun here, so a first run
            // starts from the field initialisers. SelfInspection then replaces any arrays that
            // came back null from the stored data.
            if (_instance == null)
            {
                _instance = load<Avatardata>(getSaveDataKey);
                _instance.SelfInspection();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    public static string SavefileName
    {
        get
        {
            return "avatardata";
        }
    }

    /// <summary>
    /// Preview slot, reached only through EquiptingBody while the market is showing;
    /// ResetPreviewState clears it.
    /// </summary>
    private string equiptingBodyPV = "";

    private string equiptingSwordPV = "";

    private string equiptingShieldPV = "";

    public string[] myAvatar = new string[256];

    public string[] publishedAvatar = new string[256];

    public string[] purchasedAvatar = new string[256];

    public string equiptingBody = "";
    /// <summary>
    /// For example, setting EquiptingBody while AvatarMarket.IsShowing is true writes only
    /// equiptingBodyPV, and a later read with the market closed returns the untouched
    /// equiptingBody.
    /// </summary>
    public string EquiptingBody
    {
        get
        {
            if (AvatarMarket.IsShowing)
                return equiptingBodyPV;
            else
                return equiptingBody;
        }
        set
        {
            if (AvatarMarket.IsShowing)
                equiptingBodyPV = value;
            else
                equiptingBody = value;
        }
    }

    /// <summary>
    /// Clears only the three preview slots; the saved equipment fields keep their values.
    /// </summary>
    public void ResetPreviewState()
    {
        equiptingBodyPV = "";
        equiptingSwordPV = "";
        equiptingShieldPV = "";
    }

    public string equiptingSword = "";
    public string EquiptingSword
    {
        get
        {
            if (AvatarMarket.IsShowing)
                return equiptingSwordPV;
            else
                return equiptingSword;
        }
        set
        {
            if (AvatarMarket.IsShowing)
                equiptingSwordPV = value;
            else
                equiptingSword = value;
        }
    }

    public string equiptingShield = "";
    public string EquiptingShield
    {
        get
        {
            if (AvatarMarket.IsShowing)
                return equiptingShieldPV;
            else
                return equiptingShield;
        }
        set
        {
            if (AvatarMarket.IsShowing)
                equiptingShieldPV = value;
            else
                equiptingShield = value;
        }
    }

    public int myAvatarMax = 120;

    public int publishedAvatarMax = 120;

    public int diamond;

    private static Avatardata _instance;

    /// <summary>
    /// Only null arrays are replaced, each with a new 256-slot array. An existing array is kept at
    /// whatever length it has.
    /// </summary>
    public void SelfInspection()
    {
        if (myAvatar == null)
        {
            myAvatar = new string[256];
        }
        if (publishedAvatar == null)
        {
            publishedAvatar = new string[256];
        }
        if (purchasedAvatar == null)
        {
            purchasedAvatar = new string[256];
        }
    }

    /// <summary>
    /// Treats each saved equipment ID as a directory name under GM.getPath() and clears the slot to
    /// empty when that directory is absent. Preview slots are not checked.
    /// </summary>
    public void FixData()
    {
        if (!Directory.Exists(GM.getPath() + equiptingBody))
        {
            equiptingBody = "";
        }
        if (!Directory.Exists(GM.getPath() + equiptingSword))
        {
            equiptingSword = "";
        }
        if (!Directory.Exists(GM.getPath() + equiptingShield))
        {
            equiptingShield = "";
        }
    }

    /// <summary>
    /// Release builds use "avatardata". With GM.DEBUG set, the key becomes "avatardata_dev", or
    /// "avatardata_local" when GM.LOCAL is also set, so each build mode uses its own PlayerPrefs
    /// entry.
    /// </summary>
    public static string getSaveDataKey()
    {
        string text = (SavefileName ?? "");
        if (GM.DEBUG)
        {
            if (!GM.LOCAL)
            {
                text = SavefileName + "_dev";
            }
            else
            {
                text = SavefileName + "_local";
            }
        }
        return text;
    }

    public void Save()
    {
        save(getSaveDataKey);
    }

    /// <summary>
    /// Stores productID in the first null or empty slot. When all 256 slots are filled, the ID is
    /// dropped without notice. The scan reads this instance's array, but the write goes to
    /// GM.MyData.avatarData.purchasedAvatar at the index found.
    /// </summary>
    public void AddPurchasedItem(string productID)
    {
        for (int i = 0; i < purchasedAvatar.Length; i++)
        {
            if (string.IsNullOrEmpty(purchasedAvatar[i]))
            {
                GM.MyData.avatarData.purchasedAvatar[i] = productID;
                break;
            }
        }
    }
}
