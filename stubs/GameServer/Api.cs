// Stand-in for the game's server: apiController's routes (/Api/User|Dungeon|Play|Death|Tag|Ranking|News|
// Present|Migration|Official/...). Replies are plain text, or packed and encrypted data classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace GameServer
{
    public static partial class Program
    {
        const int PageSize = 20;
        static readonly string[] mapFiles = { "card.bin", "map.bin", "mapData.bin", "thumb.png" };

        static readonly Dictionary<string, Func<Request, byte[]>> routes = new Dictionary<string, Func<Request, byte[]>>
        {
            ["/Api/User/getUserIdAndToken"] = r => Packed(new[] { NewKey(32), (1000000000 + ++store.lastUser).ToString() }),
            ["/Api/User/getDepositGold"] = r => Text("0"),
            ["/Api/User/getDepositList"] = r => Packed(new deposit { depositList = new List<depositInner>() }),
            ["/Api/User/withdrawAllKey"] = r => Text(NewKey(10)),
            ["/Api/User/withdrawAll"] = r => Text("1"),
            ["/Api/User/saveUserName"] = SaveUserName,
            ["/Api/User/payFromFork"] = r => Text("1"),
            ["/Api/Dungeon/publish"] = r => Publish(r, false),
            ["/Api/Official/publish"] = r => Publish(r, true),
            ["/Api/Dungeon/modify"] = Modify,
            ["/Api/Dungeon/terminate"] = Terminate,
            ["/Api/Dungeon/load"] = r => Find(r) is Dungeon d ? Packed(d.card) : null,
            ["/Api/Dungeon/getList3"] = List,
            ["/Api/Dungeon/sendReport"] = r => Text("1"),
            ["/Api/Dungeon/getOfficialIds"] = r => Packed(Listed().Where(d => d.official).Select(d => d.card.id).ToArray()),
            ["/Api/Dungeon/deleted"] = Deleted,
            ["/Api/Play/result"] = Result,
            ["/Api/Play/star"] = Star,
            ["/Api/Play/getSettingStar"] = r => Text(Find(r) is Dungeon d && d.stars.TryGetValue(r.User, out int s) ? s.ToString() : "0"),
            ["/Api/Play/getFirsterList"] = Firsters,
            ["/Api/Death/post"] = Grave,
            ["/Api/Death/get"] = r => Packed(Find(r)?.graves ?? new List<Grave>()),
            ["/Api/Tag/getRecommendList"] = r => Packed(Listed().SelectMany(d => apiController.getTagListFromString(d.card.comment ?? "")).Distinct().Take(PageSize).ToArray()),
            ["/Api/Ranking/getList"] = r => Packed(new ranking(0, 0)),
            ["/Api/News/getList"] = r => Packed(new List<news>()),
            ["/Api/Present/getList"] = r => Packed(new List<presentData>()),
            ["/Api/Present/received"] = r => Text("1"),
            ["/Api/Migration/uploadFiles"] = MigrationUpload,
            ["/Api/Migration/getKey"] = MigrationKey,
            ["/Api/Migration/getDownloadList"] = MigrationList,
            ["/Api/Migration/finish"] = MigrationFinish,
        }.Concat(Services()).ToDictionary(p => p.Key, p => p.Value);

        static Dungeon Find(Request r)
        {
            return store.dungeons.TryGetValue(r.Long("dungeon_id"), out Dungeon d) ? d : null;
        }

        static IEnumerable<Dungeon> Listed()
        {
            return store.dungeons.Values.Where(d => !d.terminated);
        }

        /// <summary>The folder of apiController.getMapParentPath, under map/.</summary>
        static string MapFolder(long id)
        {
            return Path.Combine(dataFolder, "map", (id / 3000 * 3000).ToString().PadLeft(11, '0'), id.ToString());
        }

        /// <summary>card.bin as the game saves it, with the server's id and counts, so a downloaded card is the listed one.</summary>
        static void SaveCard(Dungeon d)
        {
            Save(Path.Combine(MapFolder(d.card.id), "card.bin"), aes.EncryptAESLocal(packer.Pack(d.card)));
        }

        static byte[] SaveUserName(Request r)
        {
            string name = r["name"];
            if (r.User == "" || string.IsNullOrWhiteSpace(name)) return Text("0");
            store.names[r.User] = name;
            foreach (Dungeon d in store.dungeons.Values.Where(d => d.card.userID == r.User)) d.card.userName = name;
            return Text("1");
        }

        static byte[] Publish(Request r, bool official)
        {
            if (mapFiles.Any(f => r.File(f) == null)) return null;
            dungeonCard card = packer.Unpack<dungeonCard>(aes.DecryptAESLocal(r.File("card.bin")));
            card.id = ++store.lastDungeon;
            card.active = true;
            card.datePublished = Now();
            card.userID = r.User;
            card.userName = store.names.TryGetValue(r.User, out string name) ? name : r.UserName;
            card.playCount = card.clearCount = card.avaragePlayTime = card.firstPlayTime = 0;
            card.star = 0;
            Dungeon d = new Dungeon { card = card, official = official };
            store.dungeons[card.id] = d;
            foreach (string f in mapFiles) Save(Path.Combine(MapFolder(card.id), f), r.File(f));
            SaveCard(d);
            return Packed(new[] { card.id.ToString(), card.datePublished.ToString() });
        }

        static byte[] Modify(Request r)
        {
            Dungeon d = Find(r);
            if (d == null || d.terminated || d.card.userID != r.User) return Text("error");
            d.card.name = r["name"];
            d.card.comment = r["comment"] == " " ? "" : r["comment"];
            SaveCard(d);
            return Text("1");
        }

        static byte[] Terminate(Request r)
        {
            Dungeon d = Find(r);
            if (d == null || d.card.userID != r.User) return null;
            d.terminated = true;
            d.card.active = false;
            return Text("1");
        }

        /// <summary>"*id", "@user id", "#tag", else a word in the name, comment or maker's name.</summary>
        static bool Matches(dungeonCard c, string target)
        {
            if (target.StartsWith("*")) return c.id.ToString() == target.Substring(1);
            if (target.StartsWith("@")) return c.userID == target.Substring(1);
            if (target.StartsWith("#")) return apiController.getTagListFromString(c.comment ?? "").Contains(target.Substring(1));
            return (c.name + " " + c.comment + " " + c.userName).Contains(target, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Pages of 20; "0" when nothing is found.</summary>
        static byte[] List(Request r)
        {
            string type = r["get_type"], target = (r["target"] ?? "").Trim();
            IEnumerable<Dungeon> found = Listed();
            if (type == "official") found = found.Where(d => d.official);
            if (type == "search" && target != "") found = found.Where(d => Matches(d.card, target));
            List<dungeonCard> cards = (type switch
            {
                "rank" or "rank-new" => found.OrderByDescending(d => d.card.playCount),
                "honer" => found.OrderByDescending(d => d.card.clearCount),
                "random" => found.OrderBy(d => RandomNumberGenerator.GetInt32(int.MaxValue)),
                _ => found.OrderByDescending(d => d.card.datePublished),
            }).Select(d => d.card).ToList();
            if (cards.Count == 0) return Text("0");
            int maxPage = (cards.Count + PageSize - 1) / PageSize;
            int page = Math.Clamp((int)r.Long("page_no"), 1, maxPage);
            List<dungeonCard> shown = cards.Skip((page - 1) * PageSize).Take(PageSize).ToList();
            searchList list = new searchList(page, maxPage, shown, shown.Select(c => new extendCard(0)).ToList());
            list.totalCount = cards.Count;
            return Packed(list);
        }

        /// <summary>Of the ids asked about, those this server does not list.</summary>
        static byte[] Deleted(Request r)
        {
            List<long> gone = (r.form.TryGetValue("dungeon_id[]", out List<byte[]> ids) ? ids : new List<byte[]>())
                .Select(b => long.TryParse(System.Text.Encoding.UTF8.GetString(b), out long id) ? id : 0)
                .Where(id => !store.dungeons.TryGetValue(id, out Dungeon d) || d.terminated).ToList();
            return gone.Count == 0 ? Text("0") : Packed(gone);
        }

        static byte[] Result(Request r)
        {
            Dungeon d = Find(r);
            if (d == null) return null;
            float.TryParse((r["play_time"] ?? "").Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float time);
            d.plays.Add(new Play { user = r.User, name = r.UserName, type = (int)r.Long("result_type"), time = time });
            List<Play> clears = d.plays.Where(p => p.type == (int)SendResultType.CLEAR).ToList();
            d.card.playCount = d.plays.Count;
            d.card.clearCount = clears.Count;
            d.card.avaragePlayTime = clears.Count == 0 ? 0 : (int)clears.Average(p => p.time);
            d.card.firstPlayTime = clears.Count == 0 ? 0 : (int)clears[0].time;
            return Text("1");
        }

        static byte[] Star(Request r)
        {
            Dungeon d = Find(r);
            if (d == null) return null;
            d.stars[r.User] = (int)r.Long("star");
            d.card.star = (float)d.stars.Values.Average();
            return Text("1");
        }

        /// <summary>The first clear of each player, in the order they came.</summary>
        static byte[] Firsters(Request r)
        {
            List<firster> list = (Find(r)?.plays ?? new List<Play>()).Where(p => p.type == (int)SendResultType.CLEAR)
                .GroupBy(p => p.user).Select(g => g.First())
                .Select(p => new firster(store.names.TryGetValue(p.user, out string n) ? n : p.name, p.user, (int)p.time)).ToList();
            return list.Count == 0 ? Text("0") : Packed(list);
        }

        static byte[] Grave(Request r)
        {
            Dungeon d = Find(r);
            if (d == null) return null;
            d.graves.Add(new Grave { message = r["message"], x = (int)r.Long("place_x"), y = (int)r.Long("place_y") });
            return Text("1");
        }

        // ---- transfer: the files go to migration/<user id>/; getKey moves them to migration/<user id>-<key>/,
        // the folder that getDownloadList names and /up/bin/migration/ serves, and finish removes.

        static byte[] MigrationUpload(Request r)
        {
            string folder = Under("migration", r.User, r["type"] == "user" ? "user" : r["dungeonDir"]);
            if (folder == null) return null;
            if (r["type"] == "user") Save(Path.Combine(folder, "prefs"), Text(r["prefs"] ?? ""));
            foreach (KeyValuePair<string, List<byte[]>> f in r.form.Where(f => f.Key.Contains('.') && safeName.IsMatch(f.Key)))
                Save(Path.Combine(folder, f.Key), f.Value[0]);
            return Text("1");
        }

        static byte[] MigrationKey(Request r)
        {
            string from = Under("migration", r.User);
            if (from == null || !Directory.Exists(from)) return null;
            string key = NewKey(5);
            Directory.Move(from, from + "-" + key);
            return Text(key);
        }

        static byte[] MigrationList(Request r)
        {
            string name = r["id"] + "-" + r["pass"];
            string folder = Under("migration", name);
            if (folder == null || !Directory.Exists(folder)) return Text("0");
            string[] dirs = Directory.GetDirectories(folder).Select(Path.GetFileName).ToArray();
            IEnumerable<string> files = dirs.SelectMany(dir => Directory.GetFiles(Path.Combine(folder, dir)).Select(f => dir + "/" + Path.GetFileName(f)));
            return Text(name + "|||" + string.Join(",", dirs) + "|||" + string.Join(",", files));
        }

        static byte[] MigrationFinish(Request r)
        {
            string folder = Under("migration", r["id"] + "-" + r["pass"]);
            if (folder == null || !Directory.Exists(folder)) return Text("0");
            Directory.Delete(folder, true);
            return Text("1");
        }
    }
}
