using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// What the tests share: a fresh world for each case, objects found or made by path as a scene holds them, and a local server.
static class TestWorld
{
    // No objects, a new persistent-data folder (save files, PlayerPrefs, databases) and new save data.
    public static string Fresh(string name)
    {
        FrameLoop.Reset();
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid())).FullName;
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        PlayerPrefs.DeleteAll();
        GM.MyData = new savedata();
        return dir;
    }

    public static GameObject Child(GameObject parent, string path)
    {
        foreach (string name in path.Split('/'))
        {
            Transform t = parent.transform.Find(name);
            if (t == null)
            {
                t = new GameObject(name).transform;
                t.SetParent(parent.transform);
            }
            parent = t.gameObject;
        }
        return parent;
    }

    // The gameController as the scenes hold it, not started: its audio source and every sound effect.
    public static gameController GameControllerWithSounds()
    {
        GameObject gcObj = new GameObject("gameController");
        gcObj.SetActive(false);
        gameController GC = gcObj.AddComponent<gameController>();
        GC.audioSource = gcObj.AddComponent<AudioSource>();
        GC.SE = new AudioClip[100];
        for (int i = 0; i < GC.SE.Length; i++)
        {
            GC.SE[i] = new AudioClip();
        }
        return GC;
    }

    // main's question box as the scene holds it, hidden until asked.
    public static dialog Dialog(main m)
    {
        m.mainDialog = new GameObject("dialog").AddComponent<dialog>();
        m.mainDialog.comment = Child(m.mainDialog.gameObject, "comment").AddComponent<Text>();
        m.mainDialog.nodeItemList = Child(m.mainDialog.gameObject, "items");
        m.mainDialog.gameObject.AddComponent<CanvasGroup>();
        foreach (string part in new[] { "waku/input", "waku/page", "waku/OK/Text", "waku/CANCEL/Text" })
        {
            Child(m.mainDialog.gameObject, part).AddComponent<Text>();
        }
        Child(m.mainDialog.gameObject, "waku/OK").AddComponent<controllerButton>();
        Child(m.mainDialog.gameObject, "waku/CANCEL").AddComponent<controllerButton>();
        m.mainDialog.gameObject.SetActive(false);
        return m.mainDialog;
    }

    // A reply as apiController reads it: packed by the game's ObjectPacker and encrypted by its AES.
    public static byte[] Packed(object o)
    {
        return new Crypt.AES().EncryptAES(new MsgPack.ObjectPacker().Pack(o));
    }

    // A field as the inspector sets it.
    public static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }

    // A server on 127.0.0.1 (port 0: a free one) that answers each request by answer(what was sent), null for 404, and keeps what it was sent.
    public sealed class Listener : IDisposable
    {
        public record Sent(string path, NameValueCollection headers, string body);

        readonly HttpListener http = new HttpListener();
        public readonly string Prefix;
        public readonly List<Sent> got = new List<Sent>();

        public Listener(Func<Sent, string> answer, int port = 0) : this(r => answer(r) is string s ? Encoding.UTF8.GetBytes(s) : null, port) { }

        public Listener(Func<Sent, byte[]> answer, int port = 0)
        {
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Prefix = "http://127.0.0.1:" + port;
            http.Prefixes.Add(Prefix + "/");
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = http.GetContext();
                        Sent sent = new Sent(c.Request.Url.PathAndQuery, c.Request.Headers, new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd());
                        lock (got) got.Add(sent);
                        byte[] data = answer(sent);
                        c.Response.StatusCode = data == null ? 404 : 200;
                        c.Response.OutputStream.Write(data ?? new byte[0], 0, data?.Length ?? 0);
                        c.Response.Close();
                    }
                }
                catch (Exception) { } // closed
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => http.Close();
    }
}
