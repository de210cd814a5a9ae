/*
 * Holds the metadata for one voxel avatar piece of type 0, 1 or 2 and handles its encrypted save
 * and load, thumbnail lookup and equipping. Cards made in the game go through initCard, which
 * stamps the creation time, resets the counters and picks the voxel size from the type, while the
 * long constructor fills fields from supplied values instead. GetFileName is the hub: an active
 * card is filed under productID and an inactive one under the inherited getName(). load, save,
 * SetEquip and IsUnequipped all build paths or compare equip slots with that name. save packs the
 * whole object with MsgPack, encrypts it and writes it to that folder as avatarcard.bin.
 */
using UnityEngine;

public class avatarCard : _localIO
{
	/// <summary>
	/// initCard sets this to -1 for a card that has no assigned id yet.
	/// </summary>
	public long id;
	/// <summary>
	/// When active is true, this replaces getName() as the folder name and equip name, so it must
	/// be set before such a card is saved or equipped. SelfCheck fills it in when it is empty.
	/// </summary>
	public string productID;
	public bool active;
	public bool permit; // 公開するかどうか
	public string name;
	public string comment;
	public int	playCount;
	public int	clearCount;
	public int	avaragePlayTime;
	public int firstPlayTime;
	public float star;
	public long	datePublished;
	public int favoriteCount;
	public int version;

	public int SizeX;
	public int SizeY;
	public int SizeZ;
	public int avatarType;// 0:剣 1:盾
	public string language; //カードを作った言語 
	public string userID;
	public string userName;
	public string originalUserName;
	public string originalUserID;
	public bool graveMessage;
	public bool editable;
	public int cardColor;
	public long dateLastPlay;
	public int price;
	public string thumbKey;

	public avatarCard() {
	}

	public	avatarCard(string name, string comment, int type) {
		// Makes a non-public card with an empty original user name and id.
		initCard(name,comment,type,false,"","");
	}

	public	avatarCard(string name, string comment, int type, bool permit, string oname, string oid) {
		initCard(name,comment,type,permit,oname,oid);
	}

	public void	initCard(string name, string comment, int type, bool permit, string oname, string oid) {
		dateMake = timeUtil.getUnixTime(System.DateTime.Now);
		id = -1;
		active = false;
		this.permit = permit;
		this.name = name;
		this.comment = comment;
		this.playCount = 0;
		this.clearCount = 0;
		this.avaragePlayTime = 0;
		this.star = 0.0f;
		this.datePublished = 0;
		this.favoriteCount = 0;
		this.version = GM.VERSION;
		this.language = GM.LANGUAGE;
		this.avatarType = type;
		this.originalUserName = oname;
		this.originalUserID = oid;
		this.userID = "";
		this.dateLastPlay = 0;

		this.graveMessage = false;
		this.price = -1;
		filename = "avatarcard";
		setPrefix();
		// Must run after avatarType is assigned because it switches on that value. For a type
		// outside 0–2 the sizes keep whatever values they already had.
		setSizeByType();
	}

	/// <summary>
	/// Rebuilds a card from supplied values without calling initCard. prefix and dateMake come from
	/// the arguments rather than setPrefix, cardColor is zeroed, and SizeZ, language, userID and
	/// productID are not assigned here.
	/// </summary>
	public	avatarCard(int id, bool active, bool permit , string name, string comment, string userName, bool editable, int playCount, int clearCount, int difficulity, int avaragePlayTime,float star, long dateUpdate, long datePublished, int favoriteCount, int version, string prefix, long d, int x, int y, int type) {
		this.id = id;
		this.active = active;
		this.permit = permit;
		this.name = name;
		this.comment = comment;
		this.playCount = playCount;
		this.clearCount = clearCount;
		this.avaragePlayTime = avaragePlayTime;
		this.star = star;
		this.datePublished = datePublished;
		this.favoriteCount = favoriteCount;
		this.version = version;
		this.dateMake = d;
		this.prefix = prefix;
		this.SizeX = x;
		this.SizeY = y;
		this.avatarType = type;
		this.cardColor =  0;
		this.editable = editable;
		this.userName = userName;
		graveMessage = false;
		filename = "avatarcard";
	}

	
	/// <summary>
	/// Stamps the current Unix time as the last play time and writes the card under the cache path
	/// instead of the main path.
	/// </summary>
	public void	saveLastPlaytime() {
		dateLastPlay = timeUtil.getUnixTime (System.DateTime.Now);
		Debug.Log ("playTime " + dateLastPlay + ": " + GM.getCashPath());
		save (GM.getCashPath());
	}

	/// <summary>
	/// 0 and 1 get their own labels, and every other value, including 2, gets the body label.
	/// </summary>
	public string GetStringAvatarType() {
		if (avatarType == 0) {
			return "剑";
		} else if (avatarType == 1) {
			return "盾";
		} else {
			return "身体";
		}
	}

	/// <summary>
	/// Sizes are in voxels for each type: type 0 gives 7 × 16 × 5, type 1 gives 9 × 10 × 3, and
	/// type 2 gives a 16-voxel cube.
	/// </summary>
	private void setSizeByType() {
		switch (avatarType) { 
		case 0:
			//剑
			SizeX = 7;
			SizeY = 16;
			SizeZ = 5;
			break;
		case 1:
			//盾
			SizeX = 9;
			SizeY = 10;
			SizeZ = 3;
			break;
		case 2:
			//身体
			SizeX = 16;
			SizeY = 16;
			SizeZ = 16;
			break;
		}

	}

	/// <summary>
	/// For an active card this tries the productID folder first and then falls back to the
	/// getName() folder. An active card whose productID thumbnail is missing therefore still shows
	/// its local one. If neither file exists, it logs an error and returns null.
	/// </summary>
	public Texture2D GetThumb() {
		Texture2D texture = null;
		string path = GM.getPath ();
		string fn = getName ();
		if (active) {
			if (!string.IsNullOrEmpty (productID)) {
				texture = GetTxt (path + productID + "/" + "thumb.png");
			}
		}
		if (texture == null) {
			texture = GetTxt (path + fn +"/" + "thumb.png");
		}
		if (texture != null) {
			return texture;
		} else {
		
			Debug.LogError("Can't found thumb ");
			return null;
		}

	}

	/// <summary>
	/// Returns null for a missing file. Otherwise LoadImage resizes the 0×0 texture to the image's
	/// own dimensions.
	/// </summary>
	private Texture2D GetTxt(string path){
		if (System.IO.File.Exists(path)) {
			byte[] pData = System.IO.File.ReadAllBytes (path);
			Texture2D texture = new Texture2D (0, 0);
			texture.LoadImage (pData);

			return texture;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Equipping writes GetFileName() into the slot that matches avatarType, and for a sword or
	/// shield it also sets the matching numeric index in the save data to -1. Unequipping clears
	/// the slot to an empty string and leaves that index alone. Types outside 0–2 do nothing in
	/// either case.
	/// </summary>
	public void SetEquip(bool is_equip) {
		if (is_equip)
		{
			if (this.avatarType == 0)
			{
				GM.MyData.sword = -1;
				GM.MyData.avatarData.EquiptingSword = GetFileName();
			}
			else if (this.avatarType == 1)
			{
				GM.MyData.shield = -1;
				GM.MyData.avatarData.EquiptingShield = GetFileName();
			}
			else if (this.avatarType == 2)
			{
				GM.MyData.avatarData.EquiptingBody = GetFileName();
			}
		}
		else
		{
			if (this.avatarType == 0)
			{
				GM.MyData.avatarData.EquiptingSword = "";
			}
			else if (this.avatarType == 1)
			{
				GM.MyData.avatarData.EquiptingShield = "";
			}
			else if (this.avatarType == 2)
			{
				GM.MyData.avatarData.EquiptingBody = "";
			}
		}
	}
	
	public string GetFileName()
	{
		if (this.active)
		{
			return this.productID;
		}
		else
		{
			return this.getName();
		}
	}
	
	/// <summary>
	/// Returns true when the slot for this card's type holds another name or is empty. A type
	/// outside 0–2 matches none of the clauses and yields false.
	/// </summary>
	public bool IsUnequipped()
	{
		if (((this.avatarType == 0) && (GM.MyData.avatarData.EquiptingSword != this.GetFileName())) ||
			((this.avatarType == 1) && (GM.MyData.avatarData.EquiptingShield != this.GetFileName())) ||
			((this.avatarType == 2) && (GM.MyData.avatarData.EquiptingBody != this.GetFileName())))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks only by folder name, with the file name fixed as avatarcard.bin rather than taken
	/// from the filename field.
	/// </summary>
	public static bool CheckFileExist(string fn) {
		return System.IO.File.Exists (GM.getPath () + fn + "/" + "avatarcard.bin");

	}

	/// <summary>
	/// Returns the decrypted bytes rather than an unpacked card, so the caller must unpack them. It
	/// always reads from GM.getPath(), whatever path save was given. Any read failure returns null,
	/// but only IO errors are logged.
	/// </summary>
	public byte[]	load() {

		Crypt.AES		crypt = new Crypt.AES ();
		string path = GM.getPath();
		byte[] key;
		
		try {
			key = System.IO.File.ReadAllBytes(path + GetFileName() + "/" + filename + ".bin");
		} 
		catch (System.IO.IOException e) {
			Debug.LogError (e.Message);
			return null;
		} 
		catch (System.Exception)
		{
			return null;
		}
		return crypt.DecryptAESLocal(key);
	}

	/// <summary>
	/// Fills in productID only when it is null or empty; an existing value stays even if it differs
	/// from pid.
	/// </summary>
	public void SelfCheck(string pid) {
		if (string.IsNullOrEmpty (this.productID)) {
			Debug.LogError ("Wrong productID" + this.productID + ",has been fixed.");
			this.productID = pid;
		}
	}

	/// <summary>
	/// dateModify is stamped before packing so that the written data carries it. The target folder
	/// is path plus GetFileName(), and both it and path are created when absent. Only IO errors
	/// return false; exceptions from packing or encryption propagate to the caller.
	/// </summary>
	public bool	save(string path) {

		dateModify = timeUtil.getUnixTime (System.DateTime.Now);
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker ();
		Crypt.AES crypt = new Crypt.AES ( );
		byte[] data = crypt.EncryptAESLocal( packer.Pack( this ) );
		try {
			if (!System.IO.Directory.Exists (path)) {
				System.IO.Directory.CreateDirectory (path);
			}
			if (!System.IO.Directory.Exists (path + GetFileName () + "/")) {
				System.IO.Directory.CreateDirectory (path + GetFileName () + "/");
			}

			System.IO.File.WriteAllBytes(path + GetFileName() + "/" + filename + ".bin",data);
			
		} 
		catch (System.IO.IOException e) {
			Debug.LogError (e.Message);
			return false;
		} 
		Debug.Log ("save " + path + GetFileName () + "/" + filename + ".bin");
		return true;

	}

}
