// Stand-in for the game's server: the RequestBase services' routes (/Api/Login, the market, /SysApi/...,
// /TestApi/...). Replies are JSON as JsonHelper and LitJson read them: State and Msg, and the keys asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
    public static partial class Program
    {
        static Dictionary<string, Func<Request, byte[]>> Services()
        {
            return new Dictionary<string, Func<Request, byte[]>>
            {
                ["/Api/Login"] = Login,
                ["/Api/Getbalancem"] = r => State(200, "", new Dictionary<string, object> { ["blance"] = 0 }),
                ["/Api/GetProductList"] = r => Page(OnSale().OrderByDescending(p => p.date), r),
                ["/Api/SerchProduct"] = Search,
                ["/Api/GetGamerProduct"] = r => Json(Player(r["gamerid"]).bought.Where(store.products.ContainsKey).Select(id => Market(store.products[id])).ToArray()),
                ["/Api/BuyProduct"] = Buy,
                ["/Api/UploadProduct"] = Upload,
                ["/Api/EditProduct"] = r =>
                {
                    Product p = Mine(r, "gamerid");
                    if (p == null) return State(404, "no such product");
                    p.SalePrice = (int)r.Long("price");
                    return Ok(r);
                },
                ["/Api/RecallProduct"] = r =>
                {
                    Product p = Mine(r, "gameid");
                    if (p == null) return State(404, "no such product");
                    p.recalled = true;
                    return Ok(r);
                },
                ["/Api/Pay"] = r => State(402, "unpaid"),
                ["/SysApi/SavePayLog"] = Ok,
                ["/SysApi/GetGamerFile"] = CloudList,
                ["/SysApi/SaveProgress"] = CloudSave,
                ["/SysApi/DeleteGamerFile"] = CloudDelete,
                ["/SysApi/SetUserID"] = r =>
                {
                    Gamer g = Player(r["gamerid"]);
                    g.userId = r["id"];
                    g.name = r["name"];
                    return Ok(r);
                },
                ["/SysApi/CheckText"] = Ok,
                ["/SysApi/CheckImage"] = Ok,
                ["/SysApi/StartPlay"] = Ok,
                ["/SysApi/KeepPlay"] = Ok,
                ["/SysApi/EndPlay"] = Ok,
                ["/SysApi/OfflineFight"] = Ok,
                ["/SysApi/AutoFight"] = Ok,
                ["/SysApi/Savelineup"] = r =>
                {
                    Player(r["GamerID"]).lineup = r["lineup"];
                    return Ok(r);
                },
                ["/SysApi/GetGamerBox"] = r => Json(Player(r["gamerid"]).box.Where(b => b.Value > 0).Select(b => new { ProductID = b.Key, OldID = b.Key, Qty = b.Value }).ToArray()),
                ["/SysApi/AddPhysical"] = UsePotion,
                ["/SysApi/GetSettlement"] = Settlement,
                ["/SysApi/GetGamerMissions"] = r => Text("[]"),
                ["/SysApi/ReceiveMission"] = Ok,
                ["/SysApi/MazeComplete"] = Ok,
                ["/SysApi/UploadMaze"] = Ok,
                ["/SysApi/PlayMaze"] = Ok,
                ["/SysApi/LikeMaze"] = Ok,
                ["/SysApi/CancelLikeMaze"] = Ok,
                ["/SysApi/GetGamerMails"] = r => Text("[]"),
                ["/SysApi/TipOff"] = Ok,
                ["/TestApi/AddProductToGamerBox"] = r =>
                {
                    Gamer g = Player(r["gamerid"]);
                    string id = r["ProductID"] ?? "";
                    g.box[id] = (g.box.TryGetValue(id, out int n) ? n : 0) + 1;
                    return Ok(r);
                },
                ["/TestApi/EditGamerLevel"] = Ok,
                ["/TestApi/GotoGK"] = r =>
                {
                    Player(r["gamerid"]).gkindex = (int)r.Long("gkindex");
                    return Ok(r);
                },
            };
        }

        /// <summary>The player a token stands for: the open id it was signed in with, else the token itself.</summary>
        static string Key(string token)
        {
            return store.tokens.TryGetValue(token ?? "", out string open) ? open : token ?? "";
        }

        static Gamer Player(string token)
        {
            string key = Key(token);
            if (!store.gamers.TryGetValue(key, out Gamer g)) store.gamers[key] = g = new Gamer { no = ++store.lastGamer };
            return g;
        }

        /// <summary>A sign-in (the sign-in service's open id, or a ticket) gets a new token.</summary>
        static byte[] Login(Request r)
        {
            string token = NewKey(32);
            store.tokens[token] = r["openid"] ?? r["ticket"] ?? r["gamerid"] ?? token;
            Player(token);
            return State(200, "", new Dictionary<string, object> { ["token"] = token, ["Money"] = 0 });
        }

        // ---- market

        static IEnumerable<Product> OnSale()
        {
            return store.products.Values.Where(p => !p.recalled);
        }

        /// <summary>A product as MarketProduct reads it; the addresses are relative, PrefixURL adds the server.</summary>
        static object Market(Product p)
        {
            string at = "/up/bin/product/" + p.Productid + "/";
            return new
            {
                p.Productid, p.ProductName, p.Sales, p.SalePrice, ImgAddress = at + "thumb.png", FileAddress = at + "avatar.bin",
                Filename = "avatar.bin", p.ModelDetail, p.CategoryName,
            };
        }

        static byte[] Page(IEnumerable<Product> found, Request r)
        {
            int page = Math.Max(1, (int)r.Long("pageindex"));
            return Json(found.Skip((page - 1) * PageSize).Take(PageSize).Select(Market).ToArray());
        }

        static byte[] Search(Request r)
        {
            string name = r["productname"] ?? "";
            string[] categories = (r["category"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<Product> found = OnSale().Where(p => (p.ProductName ?? "").Contains(name, StringComparison.OrdinalIgnoreCase)
                && (categories.Length == 0 || categories.Contains(p.category)));
            return Page(r["sorthottype"] == "1" ? found.OrderByDescending(p => p.Sales) : found.OrderByDescending(p => p.date), r);
        }

        static Product Mine(Request r, string tokenKey)
        {
            return store.products.TryGetValue(r["productid"] ?? "", out Product p) && p.owner == Key(r[tokenKey]) ? p : null;
        }

        static byte[] Upload(Request r)
        {
            string id = "P" + (++store.lastProduct).ToString("D7");
            Save(Path.Combine(dataFolder, "product", id, "avatar.bin"), Convert.FromBase64String(r["file"] ?? ""));
            Save(Path.Combine(dataFolder, "product", id, "thumb.png"), Convert.FromBase64String(r["imagfile"] ?? ""));
            store.products[id] = new Product
            {
                Productid = id, ProductName = r["ProductName"], SalePrice = (int)r.Long("SalePrice"), ModelDetail = r["ModelDetail"],
                CategoryName = r["CategoryName"], category = r["CategoryID"], owner = Key(r["GamerID"]), date = Now(),
            };
            return State(200, "", new Dictionary<string, object> { ["productid"] = id });
        }

        /// <summary>Every product asked for must be on sale; each is bought once. No balance is kept, so none is taken.</summary>
        static byte[] Buy(Request r)
        {
            string[] ids = (r["productid"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0 || ids.Any(id => !store.products.TryGetValue(id, out Product p) || p.recalled)) return State(404, "no such product");
            Gamer g = Player(r["gamerid"]);
            foreach (string id in ids.Where(id => !g.bought.Contains(id)))
            {
                g.bought.Add(id);
                store.products[id].Sales++;
            }
            return Ok(r);
        }

        // ---- cloud save: files in save/<player no>/<filekey>/<filetype>

        static byte[] CloudList(Request r)
        {
            Gamer g = Player(r["gamerid"]);
            string at = "http://" + r.host + "/up/bin/save/" + g.no + "/";
            return State(200, "", new Dictionary<string, object>
            {
                ["files"] = g.files.Select(f => new { filepath = at + f.filekey + "/" + f.filetype, f.filetype, f.filekey, ts = f.ts.ToString() }).ToArray(),
            });
        }

        /// <summary>The file comes in base64; an empty one (no save yet) is not kept.</summary>
        static byte[] CloudSave(Request r)
        {
            Gamer g = Player(r["gamerid"]);
            string key = r["filekey"], type = r["fileType"];
            string file = Under("save", g.no.ToString(), key, type);
            if (file == null) return State(400, "bad file name");
            byte[] bytes = Convert.FromBase64String(r["file"] ?? "");
            g.files.RemoveAll(f => f.filekey == key && f.filetype == type);
            if (bytes.Length == 0) return Ok(r);
            Save(file, bytes);
            g.files.Add(new CloudFile { filekey = key, filetype = type, ts = Now() });
            return Ok(r);
        }

        static byte[] CloudDelete(Request r)
        {
            Gamer g = Player(r["gamerid"]);
            string folder = Under("save", g.no.ToString(), r["filekey"]);
            if (folder == null) return State(400, "bad file name");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            g.files.RemoveAll(f => f.filekey == r["filekey"]);
            return Ok(r);
        }

        // ---- idle battle: the fight and its numbers are the real server's rules

        /// <summary>A potion from the box is used up; what it restores is a rule, so nothing is.</summary>
        static byte[] UsePotion(Request r)
        {
            Gamer g = Player(r["gamerid"]);
            string id = r["productid"] ?? "";
            if (!g.box.TryGetValue(id, out int n) || n <= 0) return State(404, "no such item");
            g.box[id] = n - 1;
            return State(200, "Sucess");
        }

        /// <summary>The boss fight answers "no line-up" (State 1018); the idle reward gives the kept stage, no exp, no stamina.</summary>
        static byte[] Settlement(Request r)
        {
            Gamer g = Player(r["gamerid"]);
            if (r["isboss"] == "true") return State(1018, "no line-up");
            return State(200, "", new Dictionary<string, object> { ["CharacterInfo"] = new { gkindex = g.gkindex, Exp = 0, Physical = 0 } });
        }
    }
}
