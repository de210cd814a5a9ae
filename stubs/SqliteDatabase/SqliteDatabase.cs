// Stand-in for the SQLite wrapper SqliteDatabase: a database file in Application.persistentDataPath,
// run through Microsoft.Data.Sqlite. A file that doesn't exist yet is made from the schema shipped
// beside it, StreamingAssets/<name without .db>.sql. ExecuteQuery hands back the scripts' own
// DataTable (SqliteUtils.cs, in the scripts' assembly, hence found by name and typed dynamic);
// INTEGER values come back as int where they fit, TEXT as string, NULL as null.
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class SqliteDatabase
{
    readonly string path;

    public SqliteDatabase(string dbName)
    {
        path = Path.Combine(Application.persistentDataPath, dbName);
        if (File.Exists(path)) return;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        string schema = Path.Combine(Application.streamingAssetsPath, Path.GetFileNameWithoutExtension(dbName) + ".sql");
        using (Open()) { }
        if (File.Exists(schema)) ExecuteNonQuery(File.ReadAllText(schema));
    }

    SqliteConnection Open()
    {
        // No pooling: the game moves and deletes these files between uses.
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        connection.Open();
        return connection;
    }

    public void ExecuteNonQuery(string query)
    {
        using (SqliteConnection connection = Open())
        using (SqliteCommand command = connection.CreateCommand())
        {
            command.CommandText = query;
            command.ExecuteNonQuery();
        }
    }

    public dynamic ExecuteQuery(string query)
    {
        dynamic table = Activator.CreateInstance(Type.GetType("DataTable, Assembly-CSharp", true));
        using (SqliteConnection connection = Open())
        using (SqliteCommand command = connection.CreateCommand())
        {
            command.CommandText = query;
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        values[i] = value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : value;
                    }
                    table.AddRow(values);
                }
            }
        }
        return table;
    }
}
