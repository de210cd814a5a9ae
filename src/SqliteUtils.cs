/*
 * Holds query results in memory: a DataTable keeps an ordered list of column names and a list of
 * DataRow dictionaries keyed by those names. AddRow pairs each value with the column at the same
 * position, and the table indexer returns rows by position. SqliteException only passes a message
 * to the base Exception.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 処理結果の行データを格納
/// </summary>
public class DataRow : Dictionary<string, object>
{
    /// <summary>
    ///カラム名に対応した値を取得する
    /// </summary>
    /// <param name="column">カラム名</param>
    /// <returns>カラムに対応した値。カラムが見つからない場合は、null。</returns>
    public new object this[string column]
    {
        get
        {
            // A missing column gives null instead of the KeyNotFoundException the base dictionary
            // throws; this holds only when the object is typed as DataRow, since the indexer is
            // hidden with new, not overridden.
            if (this.ContainsKey(column))
            {
                return base[column];
            }
            else
            {
                return null;
            }
        }
        set
        {

            if (this.ContainsKey(column))
            {
                base[column] = value;
            }
            else
            {
                this.Add(column, value);
            }
        }
    }
}

/// <summary>
/// 処理結果
/// </summary>
public class DataTable
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DataTable()
    {
        Columns = new System.Collections.Generic.List<string>();
        Rows = new System.Collections.Generic.List<DataRow>();
    }

    /// <summary>
    /// カラム
    /// </summary>
    public System.Collections.Generic.List<string> Columns { set; get; }

    /// <summary>
    /// 行
    /// </summary>
    public System.Collections.Generic.List<DataRow> Rows { set; get; }

    /// <summary>
    /// 行インデックスに対応する行データを取得し
    /// </summary>
    /// <param name="row">行インデックス</param>
    /// <returns>行データ</returns>
    public DataRow this[int row]
    {
        get
        {
            return Rows[row];
        }
    }

    /// <summary>
    /// 行を追加する
    /// </summary>
    /// <param name="values">カラム数と同じ数のデータ</param>
    public void AddRow(object[] values)
    {
        // For example, two columns and three values throw here before any row is built, so no
        // partial row is added.
        if (values.Length != this.Columns.Count)
        {
            throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
        }

        var row = new DataRow();

        for (int i = 0; i < values.Length; i++)
        {
            // Values pair by position: with Columns ["id","name"] and values [1,"a"], the row gets
            // id=1 and name="a"; a repeated column name keeps the later value.
            row[this.Columns[i]] = values[i];
        }
        this.Rows.Add(row);
    }
}

/// <summary>
/// SQLite用ランタイムエラー
/// </summary>
public class SqliteException : Exception
{
    public SqliteException(string message)
        : base(message)
    {

    }
}
