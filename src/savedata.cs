/*
 * The player's persistent save: gold, owned parts and bodies, box slots, dungeon lists, and a
 * counter list used both as 20 general slots and as bit flags. save also saves the avatar and idle
 * singletons, then packs, encrypts and base64-encodes this object into PlayerPrefs. The key
 * depends on the debug and local settings. Flushes to disk happen at most once every five seconds
 * unless an immediate save is requested. load and loadFromString reverse the process and fall back
 * to a fresh default object on any failure. checkCounter must run after unpacking because counter
 * has no initializer.
 */
using UnityEngine;
using System.Collections.Generic;

public class savedata
{
	public string				apiToken;
	public string				userId;
	public string				userName;
	public bool[]				swordList = new bool[12];
	public bool[]				shieldList = new bool[12];
	public int					sword;
	public int					shield;
	public int					challengeMode;
	public bool					unlimited;
	public bool					partsPack;
	public int					myBoxMax;
	public string[]				myBox = new string[256];
	public int					publishedBoxMax;
	public string[]				publishedBox = new string[256];
	public bool					isAccountLogined;
	public int					gold;
	public int					depositGold;
	public List<long>			cleardDungeon = new List<long>();
	public List<long>			favoritDungeon = new List<long>();
	public List<string>			serachHistory = new List<string>();
	public List<int>			myParts = new List<int>();
	public List<int>			myBody = new List<int>();
	public int					liketotal;
	public int					step;
	public int					stepPower;
	public long					minetime;
	public long					mineRand;
	public int					nextMineGold;
	public int					nowBody;
	public List<ulong>			counter;


	private string _myId;
	
	public Avatardata avatarData
	{
		get
		{
			return Avatardata.Instance;
		}
	}
	public Idledata idledata
	{
		get
		{
			return Idledata.Instance;
		}
	}

	#region AccountLogined
	/// <summary>
	/// Stored in PlayerPrefs separately from the isAccountLogined field and from the encrypted
	/// save.
	/// </summary>
	public bool IsAccountLogined
	{
		get
		{
			return PlayerPrefs.GetInt("AccountLogined", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("AccountLogined", value ? 1 : 0);
		}
	}
	#endregion

	/// <summary>
	/// Reads counter[9] from the global save rather than from this object. Values 1 to 5 give 0.9
	/// down to 0.5. A value of 0 wraps to the largest ulong after subtracting 1 and, like 6 or
	/// more, gives 1.0.
	/// </summary>
	public float	getPlayGoldRate() {
		ulong backcheck = GM.MyData.counter[9];
		ulong result = backcheck - 1;
		if (result > 4) return 1.0f;
		switch ((int)result) {
		case 0:
			return 0.9f;
		case 1:
			return 0.8f;
		case 2:
			return 0.7f;
		case 3:
			return 0.6f;
		case 4:
			return 0.5f;
		}
		return 1.0f;
	}

	/// <summary>
	/// b is 1-based, so b = 1 tests the lowest bit of counter[i].
	/// </summary>
	public bool		checkBitFlag(int i,int b) {
		if ((((counter [i] >> (b - 1)) & 1) == 1)) {
			return true;
		}
		return false;
	}

	public void		setBitFlag(int i,int b) {
		ulong backup = ((ulong)1) << (b - 1);
		counter [i] = counter [i] | backup;
	}

	public bool		checkFlag(int b) {
		if ((((challengeMode >> (b - 1)) & 1) == 1)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Also 1-based: setFlag(3) ORs 4 into challengeMode.
	/// </summary>
	public void		setFlag(int b) {
		int bit = (1<< (b-1));
		challengeMode = challengeMode | bit;
	}

	/// <summary>
	/// These two check challengeMode bits of the global save: bit 2 (value 2) here and bit 3 (value
	/// 4) below.
	/// </summary>
	public bool		isAfter1028() {
		return GM.MyData.checkFlag(2);
	}

	public bool		isAfter116() {
		return GM.MyData.checkFlag(3);
	}

	/// <summary>
	/// Acts only when counter is null, creating 20 zero slots. An existing list of any length is
	/// kept as it is.
	/// </summary>
	public void		checkCounter() {
		if (counter == null) {
			counter = new List<ulong>();
			for (int i = 0; i < 20; i++) {
				counter.Add(0);
			}
		}
	}

	public savedata() {
		checkCounter();

		userId = "";
		userName = "";

		sword = -1;
		shield = -1;
		for(int i =0;i<12;i++){
			swordList [i] = false;
			shieldList[i] = false;
		}
		challengeMode = 0;

		for (int i = 0; i < 256; i++) {
			myBox [i] = "";
			publishedBox [i] = "";
		}

		// Starting gold is 1000, raised to 9999999 when GM.CHINESEREVIEW is set.
		gold = 1000;
		if (GM.CHINESEREVIEW) {
			gold = 9999999;
		}
		cleardDungeon = new List<long>();
		favoritDungeon = new List<long>();
		serachHistory = new List<string>();
		myParts = new List<int>();
		myBody = new List<int>();
		nowBody = 0;
		liketotal = 0;
		stepPower = 0;
		step = 0;
		minetime = 0;
		nextMineGold = 100;
		mineRand = 0;
		unlimited = false;
		partsPack = false;
	}

	void Start(){
	}

	public void	setUnlimited() {
		unlimited = true;
	}

	/// <summary>
	/// Grants every part with a positive price that the global save does not yet own, and returns
	/// how many were added.
	/// </summary>
	public int	setPartsPack() {
		partsPack = true;
		mapparts partsData = new mapparts();
		int	i = 0;
		foreach (parts a in partsData.partsList) {
			if(a.price >0 && !GM.MyData.checkParts(a.id)) {
				GM.MyData.getParts(a.id);
				i++;
			}
		}
		System.GC.Collect();
		return i;
	}

	public bool	checkBody(int id) {
		foreach (int a in myBody) {
			if(a == id) {
				return true;
			}
		}
		return false;
	}

	public void	getBody(int id) {
		if(checkBody(id) == false) {
			myBody.Add(id);
		}
	}

	public void	getParts(int id) {
		if(checkParts(id) == false) {
			myParts.Add(id);
		}
	}

	/// <summary>
	/// With GM.DEBUG set, every part counts as owned.
	/// </summary>
	public bool	checkParts(int id) {
		if(GM.DEBUG) {
			return true;
		}
		foreach (int a in myParts) {
			if(a == id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// counter[8] accumulates every amount passed in, even when gold is capped at 999999999.
	/// </summary>
	public void	getGold(int g) {
		counter [8] += (uint)g;
		if ((gold+g)>999999999) {
			gold = 999999999;
			return;
		}
		gold+=g;
	}

	/// <summary>
	/// Floors at zero: reducing 200 gold by 300 leaves 0.
	/// </summary>
	public void	reduceGold(int g) {
		if ((gold-g) < 0) {
			gold = 0;
			return;
		}
		gold-=g;
	}

	/// <summary>
	/// Parses userId from its fourth character onward as an integer and caches the result, so
	/// "usr0042" gives "42". Returns null when userId is empty. A non-numeric tail throws
	/// FormatException.
	/// </summary>
	public string	GetMyId() {
		if (!string.IsNullOrEmpty(userId)){
			if (string.IsNullOrEmpty(_myId)) {
				_myId = int.Parse(userId.Substring(3)).ToString();
			}
			return _myId;
		}
		return null;
	}

	public bool	checkUnLimited() {
		return true;
	}

	public int	getFavoritMax() {
		if (unlimited)
			return 100;
		else
			return 10;
	}

	public int	getMapmax() {
		return 25;
	}

	public int	getMaxEvent() {
		return GM.MAXEVENT;
	}

	public int	getBoxMax() {
		if (unlimited) {
			return 120;
		} else {
			return 120;
		}
	}

	/// <summary>
	/// Counts non-empty slots among the first getBoxMax() entries of the 256-slot array.
	/// </summary>
	public int myBoxCount() {
		int i = 0;
		for (int k = 0 ; k < getBoxMax() ; k ++ ) {
			if (!string.IsNullOrEmpty(myBox[k])) {
				i += 1;
			}
		}
		return i;
	}

	public int getPublishedBoxCount() {
		int i = 0;
		for (int k = 0 ; k < getBoxMax() ; k ++ ) {
			if (!string.IsNullOrEmpty(publishedBox[k])) {
				i += 1;
			}
		}
		return i;
	}

	public int	getPublishedBoxMax() {
		if (unlimited || GM.DEBUG) {
			return 120;
		} else {
			return 120;
		}
	}

	public int	getAvatarMax() {
		if (unlimited) {
			return 120;
		} else {
			return 120;
		}
	}

	/// <summary>
	/// Counts the same way over the avatar singleton's slot array rather than this object's fields.
	/// </summary>
	public int myAvatarCount() {
		int i = 0;
		for (int k = 0 ; k < getAvatarMax() ; k ++ ) {
			if (!string.IsNullOrEmpty(avatarData.myAvatar[k])) {
				i += 1;
			}
		}
		return i;
	}

	public int getPublishedAvatarCount() {
		int i = 0;
		for (int k = 0 ; k < getAvatarMax() ; k ++ ) {
			if (!string.IsNullOrEmpty(avatarData.publishedAvatar[k])) {
				i += 1;
			}
		}
		return i;
	}

	public int	getPublishedAvatarMax() {
		if (unlimited || GM.DEBUG) {
			return 120;
		} else {
			return 120;
		}
	}

	/// <summary>
	/// Release builds use one key, while debug builds use separate keys for server and local modes,
	/// so their saves stay apart.
	/// </summary>
	public static string getSaveDataKey() {
		string key = "savedata";
		if( GM.DEBUG )
		{
			if(! GM.LOCAL)
				key = "savedata_dev";
			else
				key = "savedata_local";
		}
		return key;
	}
	
	/// <summary>
	/// Returns true only when PlayerPrefs.Save was called this time; otherwise the values are set
	/// in PlayerPrefs but not yet flushed. The five-second window is measured from the static
	/// lasttime, which load also resets.
	/// </summary>
	public bool	save(bool immidiatery)
	{
		avatarData.Save ();
		
		idledata.Save ();
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		Crypt.AES crypt = new Crypt.AES ();
		string data = System.Convert.ToBase64String( crypt.EncryptAESLocal( packer.Pack( this ) ) );
		PlayerPrefs.SetString(getSaveDataKey(), data);
		PlayerPrefs.SetInt ("saveversion", GM.SAVEVERSION);
		if ((Time.realtimeSinceStartup - lasttime) > 5.0f || immidiatery) {
			lasttime = Time.realtimeSinceStartup;
			PlayerPrefs.Save();			
			return true;
		}
		return false;

	}
	
	public bool	save()
	{
		return save(false);

	}

	static float	lasttime = 0.0f;


	public static savedata	load()
	{
		// Starting the window here means a non-immediate save within five seconds of loading does
		// not flush.
		lasttime = Time.realtimeSinceStartup;

		savedata work = new savedata();
		if(PlayerPrefs.HasKey(getSaveDataKey()))
		{
			
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			Crypt.AES crypt = new Crypt.AES( );
			try {
				byte[] key = System.Convert.FromBase64String(PlayerPrefs.GetString(getSaveDataKey()));
				byte[] orig = crypt.DecryptAESLocal( key );
				work = packer.Unpack<savedata> ( orig );
				work.checkCounter();
			} catch (System.FormatException e) {
				Debug.Log(e.ToString());
				PlayerPrefs.DeleteKey(getSaveDataKey());
			} catch (System.Exception e) {
				Debug.Log(e.ToString());
				PlayerPrefs.DeleteKey(getSaveDataKey());
			}
			Debug.Log( "userdata loaded" );
		}
		else
		{
			Debug.Log( "make userdata " );
			
		}
		return work;
	}

	/// <summary>
	/// Decodes the same way as load but never reads or deletes PlayerPrefs. A failure returns the
	/// default object.
	/// </summary>
	public static savedata	loadFromString(string saveDataString)
	{
		savedata work = new savedata();
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		Crypt.AES crypt = new Crypt.AES( );
		try {
			byte[] key = System.Convert.FromBase64String(saveDataString);
			byte[] orig = crypt.DecryptAESLocal( key );
			work = packer.Unpack<savedata> ( orig );
			work.checkCounter();
		} catch (System.FormatException e) {
			Debug.Log(e.ToString());
		} catch (System.Exception e) {
			Debug.Log(e.ToString());
		}
		return work;
	}
}
