using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Keeps the CSV tables read from Resources, one table a row type, each row keyed by its ID.
/// The first line names the row class's properties; every later line is one row, its cells split on commas.
/// </summary>
public class CsvDataCached
{
    private static Dictionary<Type, object> cache = new Dictionary<Type, object>();

    /// <summary>
    /// Reads the table at path (for example "CSV/IdleBody") and replaces any earlier copy of it.
    /// An empty cell leaves the member at its default value.
    /// </summary>
    public static void CachedCsvFile<T>(string path) where T : BaseCsvData, new()
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        string[] lines = asset.text.Replace("\r\n", "\n").Split('\n');
        string[] header = lines[0].Split(',');
        Dictionary<int, T> table = new Dictionary<int, T>();
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0)
            {
                continue;
            }
            string[] cells = lines[i].Split(',');
            T row = new T();
            for (int c = 0; c < header.Length && c < cells.Length; c++)
            {
                string name = header[c].Trim();
                PropertyInfo property = typeof(T).GetProperty(name);
                if (property != null)
                {
                    property.SetValue(row, ToValue(property.PropertyType, cells[c]));
                }
            }
            table[row.ID] = row;
        }
        cache[typeof(T)] = table;
    }

    public static Dictionary<int, T> GetCsvFileDatas<T>() where T : BaseCsvData
    {
        return (Dictionary<int, T>)cache[typeof(T)];
    }

    /// <summary>
    /// Enums take a number or a member name; numbers are read with the invariant culture.
    /// </summary>
    private static object ToValue(Type type, string cell)
    {
        if (cell.Length == 0)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : cell;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, cell.Trim());
        }
        return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
    }
}
