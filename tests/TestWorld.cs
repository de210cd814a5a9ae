using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// What the tests share: a fresh world for each case, and objects found or made by path as a scene holds them.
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

    // A field as the inspector sets it.
    public static void Set(object o, string field, object value)
    {
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
    }
}
