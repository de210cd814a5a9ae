/*
 * Holds game-wide settings and shared state in static fields, so any script can read them without
 * a reference to the scene object. On Awake, one instance copies its inspector flags and version
 * values into matching statics, so those statics keep their defaults until that Awake has run.
 * Static helpers build storage folders under Application.persistentDataPath, fetch message text by
 * index with a numeric fallback, pad numbers with zeros, and split or flatten text.
 */
using UnityEngine;
using System.Collections.Generic;

public class GM : MonoBehaviour
{

    /// <summary>
    /// Awake copies these inspector values into static twins such as NOSTEAM, BETA and VERSION; a
    /// later change on the instance does not reach the statics.
    /// </summary>
    public bool NO_STEAM;//PC offline
    public bool DEBUG_MODE;//true debug mode
    public bool DEMO_MODE;//demo mode
    public bool BETA_MODE;//admenu on
    public int VERSION_NUM;//version of number
    public string VERSION_ST;//version of string
    public bool CHINESE_MODE;//chinese only on/off
    public bool CHINESE_REVIEW;//steam chinese review for age check
    public bool CHINESE_LOGIN;//chinese auth login system
    public bool AVATAR_EDIT;//tutorial edit skip



    public static bool nowOpenWin = false;
    //ロック　一つしか開けられないモード
    private static bool _transitLock = false;
    public static bool windowLock = false;
    //MSDKトークン
    public static string tokenMSDK;

    //NOSTEAMモードかどうか
    public static bool NOSTEAM;
    //社内デバッグ機能付きかどうか
    public static bool BETA;
    public static bool AVATAREDIT;
    public static bool CHINESELOGIN;
    //リリース可能バージョンかどうかのデバッグモードフラグ
    public static bool DEBUG = false;
    //諸情報等をまとめたデータファイルの形式バージョン
    public static int SAVEVERSION = 0;

    //バージョン（数値のみ）
    public static int VERSION;
    //体験版フラグ
    public static bool DEMO;
    //generate save file on pc folder
    public static bool LOCAL;
    //バージョン（文字）
    public static string VERSION_TOP;
    //undo次第
    public static int UNDOMAX = 50;

    //中国語モード
    public static bool CHINESE;
    public static bool CHINESEREVIEW;
    public static bool UNDERAGE = false;//under 18years old

    //steam server codes
    public static string SERVERLANGUAGE;

    //特殊演出を有効にするかどうか
    public static bool GLOWEFFECT = true;

    //イベント最大使用数
    public static int MAXEVENT = 256;
    public static int MAXLEVEL = 99;
    public static float MAXEXP = 100f;
    //アップデートが完了したかどうか
    public static bool ALLEVENTOK;
    //システムの言語形態
    public static string SYSYTEMLANGUAGE;
    //使用言語
    public static string LANGUAGE = "简体中文";
    /// <summary>
    /// The two Chinese display names map to their file-name forms; any other LANGUAGE value is
    /// returned unchanged.
    /// </summary>
    public static string LANGUAGE_FILENAME { get {
            if(LANGUAGE == "简体中文")
            {
                return "ChineseSimplified";
            }
            else if(LANGUAGE == "繁体中文")
            {
                return "ChineseTraditional";
            }
            else
            {
                return LANGUAGE;
            }
        } }
    public static float OrthographicSize = 9f;
    public static bool spData = true;
    public static float startTime;

    //音声が聞こえる距離
    public static float SOUNDDISTANCE = 8f;
    //アイテムの所持許容数
    public static int MAXCONSUMEITEM = 256;//(255以上だと、拾ったものが増えない)
    //弓矢の所持数制限
    public static int MAX_ARROW = 200;
    //爆弾の所持数制限
    public static int MAX_SHELL = 200;
    //小爆弾の所持数制限
    public static int MAX_BOMB = 100;
    //差し込める効果音の数
    public static int MAX_SE = 5;
    //ゴールドの所持制限
    public static int MAXGOLD = 99999999;
    public static int CANVASSCALE = 960;
    //画面幅
    public static float ScreenHeight;
    public static float ScreenWidth;
    //PC,MAC等の解像度を登録用
    public static int screenLong;
    public static int screenShort;
    //端末の向き
    public static int screenVertical;
    public static int screenHorizontal;
    //mapgamenのUIの下画面を暗くするか
    public static bool viewMode;
    //3dモードで見るか
    public static bool viewMode3D;
    //CSVから取り出した文字列
    public static string[] message;
    //messageの番号 (DYING_MESSAGE_1 + n は n 番目の死亡メッセージ)
    public enum messageCode
    {
        /// <summary>
        /// Each value is an index into message, so Message((int)messageCode.RIP) reads entry 674.
        /// </summary>
        OK_COMMENT = 23,
        SHARE_COMMENT = 28,
        TIME_MIN = 258,
        TIME_SEC = 259,
        NGWORD_WARNING = 336,
        MY_BEST = 364,
        CLEAR_MESSAGE = 624,
        RETURN_COMMENT = 625,
        RETRY_COMMENT = 672,
        QUIT_COMMENT = 673,
        RIP = 674,
        SCORE_INFO_1 = 675,
        SCORE_INFO_2 = 676,
        SAVE_COMMENT = 677,
        PLACE_DYING = 678,
        PAUSE_RE_START = 679,
        PAUSE_RESET = 680,
        MESSAGE_GET_COMPLETE = 681,
        LEVEL_UP = 682,
        COMBO = 683,
        WARNING22 = 684,
        DYING_COMMENT = 685,
        DYING_CLEAR = 686,
        DYING_MESSAGE_1 = 687,
    }
    //shadow
    public static bool shadow;
    //slider sound bgm  //se
    public static bool sound;
    //admob
    public static bool admon;
    //マップ画面表示 ベース　//trueで表示
    public static bool uibaseON = false;
    //マップ画面表示 ベース　//trueで表示
    public static bool winbaseON = false;
    //コンフィグ表示中
    public static bool configON = false;
    //ブラックスクリーン表示中
    public static bool blackScreenON = false;
    //仮想パッドON
    public static bool virtualPad;
    //広告更新日
    public static string AdDate;
    //横向き設定
    public static int Landscape;
    public static int LandscapeTemp;
    public static int LandscapeFlip;
    public static int LandscapeFlipTemp;
	//視点回転モード
	public static bool viewRotMode;
	//カメラにタッチで攻撃するか function in actor.cs Update
	public static bool tapMode;
    public static bool gravestoneMSG;
    public static bool bigVvirtualPad;
	public static int CACHEMAX;
    public static string CACHEFOLDER = "bqmchache";
    public static string USERFOLDER = "userdata";
    public static bool cardDrag;
    //data 読み込み管理
    public static bool worlddata;
    public static bool deepLinkOK;
    public static List<monsterLibrary> monsterLibraryData = new List<monsterLibrary>();
    public static int attackButtonX_port;
    public static int attackButtonY_port;
    public static int attackButtonX_land;
    public static int attackButtonY_land;
	public static float touchDistance = 27f;
    public static int arrowCount;
    public static int shellCount;
    public static int bombCount;
    public static float bgmVolume = 0.5f;
	public static float seVolume = 0.5f;
    public static string STEAMLANGUAGE;
    //テキストについての情報
    public static Color COL_GRAY = new Color(0.609f, 0.609f, 0.609f);
    public static Color COL_BLUE = new Color(0.0625f, 0.414f, 0.9453f);
    public static Color COL_YELLOW = new Color(1f, 0.8f, 0.023f);
    public static Color COL_GRAY_BLUE = new Color(0.31f, 0.505f, 0.740f);
    /// <summary>
    /// Reads the sixth card color, so changing CARDCOLOR[5] also changes this color.
    /// </summary>
    public static Color COL_ORANGE
    {
        get { return CARDCOLOR[5]; }
    }

    public static savedata MyData;
    public static string tempDebug;

    public static string screenShotPath;

    /// <summary>
    /// Seven colors indexed from 0. Entries 0 and 2 hold the same values as COL_YELLOW and
    /// COL_BLUE, but Color is a struct, so editing one does not change the other.
    /// </summary>
    public static Color[] CARDCOLOR = new Color[7] {
        new Color(1f, 0.8f, 0.023f),
        new Color(1f, 0f, 0.43f),
        new Color(0.0625f, 0.414f, 0.9453f),
        new Color(0.144f, 0.76f, 0.148f),
        new Color(0.695f, 0.281f, 0.785f),
        new Color(1f, 0.613f, 0.132f),
        new Color(0f, 0.69f, 0.97f),
    };
    //タイトルタップ人数
    public static int nowMode;


    /// <summary>
    /// Runs once when the object loads. If several GM objects exist, the last Awake to run wins,
    /// because each one overwrites the same statics.
    /// </summary>
    void Awake()
    {
        DEBUG = false;

        // Turns off output from Debug.Log and related calls through the default logger for the
        // rest of the run, unless something turns it back on.
        Debug.unityLogger.logEnabled = false;
        VERSION = VERSION_NUM;
        BETA = BETA_MODE;
        DEMO = DEMO_MODE;
        NOSTEAM = NO_STEAM;
        VERSION_TOP = VERSION_ST;

        CHINESE = CHINESE_MODE;
        CHINESEREVIEW = CHINESE_REVIEW;
        CHINESELOGIN = CHINESE_LOGIN;
        AVATAREDIT = AVATAR_EDIT;

        if (DEBUG)
        {
            Debug.Log("<color=yellow>DegugMode:True 現在デバッグモード Ver." + VERSION + "</color>");
        }
        else
        {
            Debug.Log("<color=#55AAFF>DegugMode:false リリース可能  Ver." + VERSION + "</color>");
        }
    }

    //ジェネレート等を含むスリープをロックするパブリック
    public static bool transitLock
    {
        // Plain wrapper over the private flag; setting it has no side effects.
        get { return _transitLock; }
        set
        {
            _transitLock = value;
        }
    }

    /// <summary>
    /// Indexes past the end fall back to the index as text. For example, with 700 loaded lines,
    /// Message(800) returns "800" instead of throwing.
    /// </summary>
    public static string Message(int index)
    {
        if(message.Length <= index)
        {
            return index.ToString();
        }
        return message[index];
    }
    /// <summary>
    /// Same folder as getPCDataPath: the user folder under the persistent data path, ending in a
    /// slash so file names can be appended directly.
    /// </summary>
    public static string getSavePath()
    {
        return Application.persistentDataPath + "/" + USERFOLDER + "/";
    }
    public static string getPCDataPath()
    {
        return Application.persistentDataPath + "/" + USERFOLDER + "/";
    }
    public static  string getPath()
    {
        return Application.persistentDataPath + "/bqmdata/";
    }
    /// <summary>
    /// With CHINESELOGIN on, the cache folder nests inside the user folder; otherwise it sits
    /// beside it at the top of the persistent data path.
    /// </summary>
    public static string getCashPath()
    {
        if (CHINESELOGIN)
        {
            return Application.persistentDataPath + "/" + USERFOLDER + "/" + CACHEFOLDER + "/";
        }
        else
        {
            return Application.persistentDataPath + "/" + CACHEFOLDER + "/";
        }
    }

    public static string getRestorePath()
    {
        return Application.persistentDataPath + "/bqmdata_restore/";
    }
    /// <summary>
    /// Prepends zeros until the digit string reaches keta characters, so zeroText(7, 3) gives
    /// "007". A number already that long or longer, like zeroText(1234, 2), comes back unpadded.
    /// </summary>
    public static string zeroText(int num,int keta)
    {
        string rt = "";
        int ketaN = num.ToString().Length;
        for(int i = ketaN;i< keta; i++)
        {
            rt += "0";
        }

        return rt + num.ToString();
    }
    
    /// <summary>
    /// Fetches the text for id through TextHelper.ReplaceMessage and splits it with the string
    /// overload.
    /// </summary>
    public static string[] splitMessage(int id)
    {
        return splitMessage(TextHelper.ReplaceMessage(id));
    }

    /// <summary>
    /// A bar standing alone on its own line first becomes a plain separator, so "A\r\n|\r\nB"
    /// yields {"A", "B"} without stray line breaks; any other bar splits as it is.
    /// </summary>
    public static string[] splitMessage(string tx)
    {
        return  tx.Replace("\r\n|\r\n", "|").Split('|');
    }

    /// <summary>
    /// Strips every carriage return and line feed and joins the lines with no space, so "a\r\nb"
    /// becomes "ab".
    /// </summary>
    public static string RemoveNewLine(string self)
    {
        return self.Replace("\r", "").Replace("\n", "");
    }
}
