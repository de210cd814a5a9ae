/*
 * Holds the serializable records for dungeons, maps, search pages, rankings, news and presents.
 * Most are plain data, but mapDataLocal also manages its event list. Events link to each other by
 * object reference in memory. On save, those references are reduced to stubs holding mapid and id,
 * written through the base class's save, and then resolved back against the same list. The card
 * classes set filename and prefix, which the inherited save routines use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
/// <summary>
/// A placed map event. linkTarget points at another event in memory; targetx and targety default to
/// -1.
/// </summary>
public class localEvent{
	//---
	//EventData
	public int id;            	//オブジェクト毎に一意なID（同じオブジェクトを再利用できるように）
	public int x;             	//イベント位置
	public int y;
	public int rotation;			//イベント回転
	public int color;
	public localEvent linkTarget;
	public int targetx;			//転送targetあたしくしとくべ
	public int targety;
	public int mapid;			//datamapidだと！
	public bool initposition;
	public int dualput;
	public int raftput;
	public int content;
	public int originalID;
	public bool link;
	public bool linkhole;
	public string message;
	public string messageE;
	public string message2;
	//---

	public localEvent(){}

	/// <summary>
	/// Starts content at 0, both targets at -1 and all three messages empty; linkTarget stays null
	/// until it is assigned elsewhere.
	/// </summary>
	public localEvent(int id , 
							int x , 
							int y, 
							int rotation, 
							int color,
							int mapid,
							int dualput,
							int originalID,
							bool link,
							bool linkhole,
							int raftput){
		this.id = id;
		this.x = x;
		this.y = y;
		this.rotation = rotation;	// 0 : 北, 1 : 東, 2 : 南, 3 : 西
		this.color = color;
		this.mapid = mapid;
		this.targetx = this.targety = -1;
		this.initposition = false;
		this.dualput = dualput;
		this.content = 0;
		this.targetx = this.targety = -1;
		this.originalID = originalID;
		this.link = link;
		this.linkhole = linkhole;
		this.message = "";
		this.messageE = "";
		this.message2 = "";
		this.raftput = raftput;
	}

}
public class eventContent{
	public List<string> arg = new List<string>();
	
}
/// <summary>
/// One dungeon map stored as a flat array of xsize*ysize tile values, together with its event list.
/// </summary>
[Serializable]
public class mapDataLocal : _localIO{
	//Save Parameters
	public long id;
	//---
	public ushort[] mapchip = new ushort[0];
	public List<localEvent> eventData = new List<localEvent>();
	public ushort xsize;
	public ushort ysize;
	/// <summary>
	/// Copies size, creation date and prefix from the card, so the map is saved under the same
	/// prefix as that card.
	/// </summary>
	public mapDataLocal(dungeonCard dc){
		filename = "map";
		xsize = (ushort)dc.mapSizeX;
		ysize = (ushort)dc.mapSizeY;
		this.dateMake = dc.dateMake;
		this.prefix = dc.prefix;
		initialize();
	}	
	public void initialize(){
		eventData = new List<localEvent>();
		// Array.Resize keeps existing tiles up to the new length and zero-fills any added cells; a
		// 10 by 8 map gets 80 entries.
		Array.Resize(ref mapchip , xsize * ysize);
	}
	/// <summary>
	/// linkCut and relink bracket the save, so the written data holds only mapid and id for each
	/// link. Live references are restored afterwards whether or not the save succeeded.
	/// </summary>
	public bool saveMapData(){
		linkCut();
		bool result = save();
		relink();
		return result;
	}
	private void linkCut(){
		foreach(localEvent le in eventData){
			if(le.linkTarget != null){
				int mapid = le.linkTarget.mapid;
				int id = le.linkTarget.id;
				// A fresh stub replaces the reference, so the save never touches the target object
				// itself.
				le.linkTarget = new localEvent();
				le.linkTarget.mapid = mapid;
				le.linkTarget.id = id;
			}
		}
	}
	/// <summary>
	/// Only events with link set are restored, and only to an event in this map's own list with the
	/// same mapid and id. If none matches, the stub stays; if several match, the last one wins.
	/// </summary>
	private void relink(){
		foreach(localEvent le in eventData){
			if(le.link){
				foreach(localEvent ll in eventData){
					if(le.linkTarget != null && le.linkTarget.mapid == ll.mapid && le.linkTarget.id == ll.id){
						le.linkTarget = ll;
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns the first event at the cell in list order, or null if there is none.
	/// </summary>
	public localEvent isEventExist(int x , int y){
		foreach(localEvent le in eventData){
			if(le.x == x && le.y == y){
				return le;
			}
		}
		return null;
	}
	public localEvent isEventExistLinkHole(int x , int y){
		foreach(localEvent le in eventData){
			if(le.x == x && le.y == y && le.linkhole){
				return le;
			}
		}
		return null;
	}
	/// <summary>
	/// Matches on cell and id rather than on object identity, so a copy of an event finds the
	/// stored one.
	/// </summary>
	public localEvent isEventExist(localEvent me){
		foreach(localEvent le in eventData){
			if(le.x == me.x && le.y == me.y && le.id == me.id){
				return le;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns every event at the cell, or an empty list if there is none.
	/// </summary>
	public List<localEvent> isEventExists(int x , int y){
		List<localEvent> list = new List<localEvent>();
		foreach(localEvent le in eventData){
			if(le.x == x && le.y == y){
				list.Add(le);
			}
		}
		return list;
	}
	/// <summary>
	/// Finds an event other than ev at the cell that would clash with a new placement. dualput 1
	/// against 2, or 2 against 1, is skipped, and raftput works the same way. Any other pair,
	/// including 0, counts as a clash. If ev is null, no event is excluded.
	/// </summary>
	public localEvent isEventExist(int x , int y, int dualput , int raftput,localEvent ev){

		foreach(localEvent le in eventData){
			if(le.x == x && le.y == y && ev != le){
				if(dualput == 1 && le.dualput == 2){continue;}
				if(dualput == 2 && le.dualput == 1){continue;}
				if(raftput == 1 && le.raftput ==2){continue;}
				if(raftput == 2 && le.raftput ==1){continue;}
				return le;
			}
		}
		return null;
	}	
	public localEvent isEventExist(int x , int y, int id){
		foreach(localEvent le in eventData){
			if(le.x == x && le.y == y && id == le.id){
				return le;
			}
		}
		return null;
	}
}
/// <summary>
/// One page of search results. The three-argument constructor leaves extCards as an empty list, and
/// neither constructor sets totalCount.
/// </summary>
[Serializable]
public class searchList{
	public List<dungeonCard> cards = new List<dungeonCard>();
	public List<extendCard> extCards = new List<extendCard>();
	public int currentPage;
	public int maxPage;
	public int totalCount;
	public searchList(int c, int m , List<dungeonCard> cards){
		currentPage = c;
		maxPage = m;
		this.cards = cards;
	}	
	public searchList(int c, int m , List<dungeonCard> cards, List<extendCard> extCards){
		currentPage = c;
		maxPage = m;
		this.cards = cards;
		this.extCards = extCards;
	}
}
[Serializable]
public class extendCard : _localIO{
	//localにはいらない情報がいる（あくまで一時的なもの）
	//---
	public long id;
	//---
	public void saveExtend(dungeonCard card){
		// Saved under the file name cardEx with the card's prefix and last-play time, through
		// saveCache rather than save.
		this.filename = "cardEx";
		this.prefix = card.prefix;
		this.dateModify = card.dateLastPlay;
		saveCache();
	}
	
	public List<string> stringData 	= new List<string>();
	public List<int> 	intData 	= new List<int>();
	public List<long> 	longData 	= new List<long>();
	public List<bool> 	boolData 	= new List<bool>();
	/// <summary>
	/// The lists are rebuilt here, so every new instance starts with empty data.
	/// </summary>
	public extendCard(long dateLastPlay){
		this.dateModify = dateLastPlay;
		stringData = new List<string>();
		intData = new List<int>();
		longData = new List<long>();
		boolData = new List<bool>();
	}
}
[Serializable]
public class dungeonCard : _localIO{
	//Local Master Data  game don't read serverdata
	//Save Parameters 
	public long id;
	public bool active;
	public bool permit;
	public string name ;
	public string comment;
	public int playCount;
	public int clearCount;
	public int avaragePlayTime ;
	public int firstPlayTime;
	public float star;
	public long datePublished;
	public int favoriteCount;
	public int version;
	public int mapSizeX;
	public int mapSizeY;
	public string language;
	public string userID;				//serverdataのuserIDと一致させること
	public string userName;
	public string originalUserName;
	public string originalUserID;
	//---

	//Local Only
	public bool graveMessage;
	public bool editable;
	public int cardColor;
	public long dateLastPlay;
	public int price;
	public string thumbKey;
	//---
	public dungeonCard(){}
	public dungeonCard(string name , string comment, int size){
		initDungeonCard(name, comment, size, size);
	}
	public dungeonCard(string name , string comment, int sizex , int sizey){
		initDungeonCard(name, comment, sizex, sizey);
	}
	public dungeonCard(string name , string comment, int sizex , int sizey, bool permit, string oname, string oid){
		initDungeonCard(name, comment, sizex, sizey, permit, oname, oid);
	}
	/// <summary>
	/// Sets counters and star to zero, id to -1 and price to 10, and takes version and language
	/// from GM. The creation time is the current Unix time.
	/// </summary>
	public void initDungeonCard(string name , string comment, int sizex , int sizey, bool permit = false , string oname = "" , string oid = ""){
		dateMake = timeUtil.getUnixTime(DateTime.Now);
		this.id = -1;
		this.active = false;
		this.permit = permit;
		this.name 	= name;
		this.comment= comment;
		playCount 	= 0;
		clearCount 	= 0;
		avaragePlayTime= 0;
		star		= 0.0f;
		datePublished = 0;
		favoriteCount = 0;
		version 	= GM.VERSION;
		mapSizeX = sizex;
		mapSizeY = sizey;
		language = GM.LANGUAGE;
		originalUserName = oname;
		originalUserID = oid;
		userID = "";
		this.dateLastPlay = 0;
		this.graveMessage = false;
		this.price = 10;
		//---
		this.filename = "card";
		setPrefix();
		Debug.Log("DC作成: " + dateMake);
	}
	/// <summary>
	/// Builds a card from listing values. cardColor starts at 0, while dateLastPlay, price and
	/// language keep their defaults.
	/// </summary>
	public dungeonCard(int id, bool active, bool permit, string name , string comment , string userName , bool editable, 
		int playCount, int clearCount, int difficulity, int avaragePlayTime, float star, long dateUpdate, long datePublished, int favoriteCount, int version,
		string prefix, long d , int x , int y){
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
		dateMake =  d;
		this.prefix = prefix;
		mapSizeX = x;
		mapSizeY = y;
		this.cardColor = 0;
		this.editable = editable;
		this.userName = userName;
		this.graveMessage = false;
		this.filename = "card";
	}
	/// <summary>
	/// Stamps the current Unix time and saves to GM's cache path instead of calling the
	/// parameterless save.
	/// </summary>
	public void saveLastPlaytime(){
		dateLastPlay = timeUtil.getUnixTime(DateTime.Now);
		Debug.Log("playTime " + dateLastPlay + ": " +GM.getCashPath());
		save(GM.getCashPath());
	}


}
//---
[Serializable]
public class ranking{
	/// <summary>
	/// The player's own rank and score; ranklist starts empty and is filled by the caller.
	/// </summary>
	public int myRank;
	public int score;
	public List<rankdata> ranklist;
	public ranking(int myRank,int score){
		this.myRank = myRank;
		this.score = score;
		this.ranklist = new List<rankdata>();
	}
}
[Serializable]
public class rankdata{
	public int rank;
	public string name;
	public string userID;
	public int score;
	public rankdata(int rank, string name, string userID, int score){
		this.rank = rank;
		this.name = name;
		this.userID = userID;
		this.score = score;
	}
}
//---
[Serializable]
public class newRecord{
	public long dateMake;

}
[Serializable]
public class news{
	public bool onetime;
	public int id;
	public string text;
	public long date;
	public news(int id , string text , bool onetime){
		this.id = id;
		this.text = text;
		this.onetime = onetime;
	}
}
[Serializable]
public class firster{
	public string name;
	public string userID;
	public int playTime;
	public firster(string name , string userID , int playTime){
		this.name = name;
		this.userID = userID;
		this.playTime = playTime;
	}
}
[Serializable]
public class present{
	public string id;
	public int kind;
	public int data;
	/// <summary>
	/// Not set by the constructor, so it stays 0 unless it is assigned later.
	/// </summary>
	public int option;
	public present(string id , int kind , int data){
		this.id = id;
		this.kind = kind;
		this.data = data;
	}
}
[Serializable]
public class presentData{
	public List<present> presentlist;
	public string description;
}
