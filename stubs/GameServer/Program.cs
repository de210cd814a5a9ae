// Stand-in for the game's server: the routes that apiController and the RequestBase services call, on
// 127.0.0.1 (port 31111 by default, or the first argument). What is sent up is kept in state.json and files
// under its data folder ($GAME_SERVER_DATA, else voxeldungeon-server in the local application data folder);
// lists, searches and downloads answer from that. What needs the real server's game rules (rankings,
// deposits, news, presents, mails, quests, idle fights, balances) gets the plainest answer the game accepts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Web;
using MsgPack;

namespace GameServer
{
    public static partial class Program
    {
        static string dataFolder;
        static Store store = new Store();
        static readonly JsonSerializerOptions stateJsonOptions = new JsonSerializerOptions { IncludeFields = true };
        static readonly ObjectPacker packer = new ObjectPacker();
        static readonly Crypt.AES aes = new Crypt.AES();
        static readonly Regex safeName = new Regex("^[A-Za-z0-9_-][A-Za-z0-9_.-]*$");
        static readonly string[] served = { "map", "migration", "save", "product" };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 31111;
            dataFolder = Environment.GetEnvironmentVariable("GAME_SERVER_DATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "voxeldungeon-server");
            Directory.CreateDirectory(dataFolder);
            string stateFile = Path.Combine(dataFolder, "state.json");
            if (File.Exists(stateFile)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(stateFile), stateJsonOptions);

            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Console.WriteLine("game server on http://127.0.0.1:" + port + "/, data in " + dataFolder);
            while (true)
            {
                HttpListenerContext c = http.GetContext();
                Request r = new Request(c.Request);
                byte[] answer = null;
                try
                {
                    answer = r.path.StartsWith("/up/bin/") ? Download(r.path.Substring(8))
                        : routes.TryGetValue(r.path, out Func<Request, byte[]> route) ? route(r) : null;
                    if (!r.path.StartsWith("/up/bin/")) File.WriteAllText(stateFile, JsonSerializer.Serialize(store, stateJsonOptions));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(r.path + ": " + e);
                    c.Response.StatusCode = 500;
                }
                if (answer == null && c.Response.StatusCode == 200) c.Response.StatusCode = 404;
                Console.WriteLine(c.Response.StatusCode + " " + c.Request.HttpMethod + " " + r.path);
                c.Response.OutputStream.Write(answer ?? new byte[0]);
                c.Response.Close();
            }
        }

        // ---- answers

        static byte[] Text(string s)
        {
            return Encoding.UTF8.GetBytes(s);
        }

        static byte[] Json(object o)
        {
            return JsonSerializer.SerializeToUtf8Bytes(o);
        }

        /// <summary>A reply read by JsonHelper.Quick: State and Msg, with the extra keys the caller reads.</summary>
        static byte[] State(int state, string msg = "", Dictionary<string, object> more = null)
        {
            Dictionary<string, object> o = more ?? new Dictionary<string, object>();
            o["State"] = state;
            o["Msg"] = msg;
            return Json(o);
        }

        static byte[] Ok(Request r)
        {
            return State(200);
        }

        /// <summary>Packed by the game's ObjectPacker and encrypted by its Crypt.AES, as apiController reads.</summary>
        static byte[] Packed(object o)
        {
            return aes.EncryptAES(packer.Pack(o));
        }

        static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static string NewKey(int length, string chars = "abcdefghijkmnpqrstuvwxyz23456789")
        {
            return new string(Enumerable.Range(0, length).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        }

        /// <summary>A path under the data folder from names the caller sent, or null if one is not a plain name.</summary>
        static string Under(params string[] names)
        {
            if (names.Any(n => n == null || !safeName.IsMatch(n) || n == "..")) return null;
            return Path.Combine(new[] { dataFolder }.Concat(names).ToArray());
        }

        static void Save(string file, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
        }

        /// <summary>/up/bin/...: the files kept of dungeons, transfers, cloud saves and products.</summary>
        static byte[] Download(string rest)
        {
            string[] names = rest.Split('/');
            string file = served.Contains(names[0]) ? Under(names) : null;
            return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
    }

    /// <summary>One request: its path, query, multipart form (a file part under its file name) and headers.</summary>
    public class Request
    {
        public readonly string path;
        public readonly NameValueCollection query;
        public readonly NameValueCollection headers;
        public readonly string host;
        public readonly Dictionary<string, List<byte[]>> form = new Dictionary<string, List<byte[]>>();

        public Request(HttpListenerRequest q)
        {
            path = q.Url.AbsolutePath;
            query = HttpUtility.ParseQueryString(q.Url.Query);
            headers = q.Headers;
            host = q.Headers["Host"];
            byte[] body;
            using (MemoryStream m = new MemoryStream())
            {
                q.InputStream.CopyTo(m);
                body = m.ToArray();
            }
            Match b = Regex.Match(q.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (b.Success) ReadForm(body, Encoding.ASCII.GetBytes("--" + b.Groups[1].Value));
        }

        void ReadForm(byte[] body, byte[] boundary)
        {
            int at = body.AsSpan().IndexOf(boundary);
            while (at >= 0)
            {
                int start = at + boundary.Length + 2;
                int next = start > body.Length ? -1 : body.AsSpan(start).IndexOf(boundary);
                if (next < 0) return;
                next += start;
                int headEnd = start + body.AsSpan(start).IndexOf(Encoding.ASCII.GetBytes("\r\n\r\n"));
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                Match name = Regex.Match(head, "filename=\"?([^\";\r\n]*)");
                if (!name.Success) name = Regex.Match(head, "[; ]name=\"?([^\";\r\n]*)");
                string key = name.Groups[1].Value;
                if (!form.ContainsKey(key)) form[key] = new List<byte[]>();
                form[key].Add(body[(headEnd + 4)..(next - 2)]);
                at = next;
            }
        }

        /// <summary>A query value, else a form value.</summary>
        public string this[string key]
        {
            get { return query[key] ?? (form.TryGetValue(key, out List<byte[]> v) ? Encoding.UTF8.GetString(v[0]) : null); }
        }

        public byte[] File(string name)
        {
            return form.TryGetValue(name, out List<byte[]> v) ? v[0] : null;
        }

        public long Long(string key)
        {
            return long.TryParse(this[key], out long n) ? n : 0;
        }

        /// <summary>apiController's user id and name, from its headers.</summary>
        public string User => headers["app-user-id"] ?? "";

        public string UserName
        {
            get
            {
                try { return Encoding.UTF8.GetString(Convert.FromBase64String(headers["app-user-name"] ?? "")); }
                catch (FormatException) { return ""; }
            }
        }
    }
}
