// Stand-in for the game's server: what it keeps of what is sent up, saved as state.json in its data folder.
using System.Collections.Generic;

namespace GameServer
{
    public class Store
    {
        public long lastDungeon;
        public long lastUser;
        public long lastProduct;
        public int lastGamer;
        public Dictionary<long, Dungeon> dungeons = new Dictionary<long, Dungeon>();
        /// <summary>apiController's user id to the name saved for it.</summary>
        public Dictionary<string, string> names = new Dictionary<string, string>();
        /// <summary>A sign-in token to the open id it was given for.</summary>
        public Dictionary<string, string> tokens = new Dictionary<string, string>();
        /// <summary>The RequestBase services' players, by open id (or by a token that no sign-in gave).</summary>
        public Dictionary<string, Gamer> gamers = new Dictionary<string, Gamer>();
        public Dictionary<string, Product> products = new Dictionary<string, Product>();
    }

    /// <summary>A published dungeon: its card (the four files are in map/), stars by user, plays and graves.</summary>
    public class Dungeon
    {
        public dungeonCard card;
        public bool official;
        public bool terminated;
        public Dictionary<string, int> stars = new Dictionary<string, int>();
        public List<Play> plays = new List<Play>();
        public List<Grave> graves = new List<Grave>();
    }

    public class Play
    {
        public string user;
        public string name;
        public int type;
        public float time;
    }

    /// <summary>Packs as the game's dyingMessageData (the same field names).</summary>
    public class Grave
    {
        public string message;
        public int x;
        public int y;
        public int gold;
    }

    public class Gamer
    {
        public int no;
        public string userId;
        public string name;
        public string lineup;
        public int gkindex = 1;
        public List<string> bought = new List<string>();
        public Dictionary<string, int> box = new Dictionary<string, int>();
        /// <summary>Cloud-save files (in save/no/filekey/filetype) and the time each was sent.</summary>
        public List<CloudFile> files = new List<CloudFile>();
    }

    public class CloudFile
    {
        public string filekey;
        public string filetype;
        public long ts;
    }

    /// <summary>A product on the market; its files are in product/id/.</summary>
    public class Product
    {
        public string Productid;
        public string ProductName;
        public int Sales;
        public int SalePrice;
        public string ModelDetail;
        public string CategoryName;
        public string category;
        public string owner;
        public long date;
        public bool recalled;
    }
}
