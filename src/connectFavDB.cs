/*
 * Stores favourites in table favorits of favorit.db, keyed by kind and id with two names and a
 * date; its inserts fill kind, id, dname, bname, date in that order.
 */
using UnityEngine;
using System.Data;

public class favoritList
{

    long id;
    string dname;
    string bname;

}


public class connectFavDB
{

    SqliteDatabase sqlDB;

    // Use this for initialization
    public connectFavDB()
    {
        //DB接続
        sqlDB = new SqliteDatabase("favorit.db");

    }

    public void sqlExecute(string sql)
    {
        this.sqlDB.ExecuteNonQuery(sql);

    }


    public int countFavorit(int kind){
		return (int)sqlDB.ExecuteQuery("select count(id) as countall from favorits where kind=" + kind).Rows[0]["countall"];
    }

    public bool isFavorit(long id,int kind)
    {
		if ((int)sqlDB.ExecuteQuery("select count(id) as countall from favorits where id=" + id + " and kind = " + kind).Rows[0]["countall"] > 0) return true;
        return false;

    }

	/// <summary>
	/// Returns every row of that kind, newest date first.
	/// </summary>
	public DataTable getFavorit(int kind)
    {
		return sqlDB.ExecuteQuery("select * from favorits where kind=" + kind + " order by date desc ");

    }

	/// <summary>
	/// Inserts a row on each call without checking isFavorit, and stamps the current Unix time.
	/// </summary>
	public void setFavorit(long id,string bname,string dname,int kind){

		long date = timeUtil.getUnixTime(System.DateTime.Now);	

		string dnameSql = escapeSql(dname);
		string bnameSql = escapeSql(bname);

		Debug.Log("insert into favorits values("+ kind + "," + id + ",'" + dnameSql + "','" + bnameSql + "'," + date + ")");
		sqlDB.ExecuteNonQuery("insert into favorits values(" + kind + "," + id + ",'" + dnameSql + "','" + bnameSql + "'," + date + ")");

    }

	/// <summary>
	/// Doubles single quotes so the names fit inside '...' literals, so it's becomes it''s; null
	/// becomes an empty string.
	/// </summary>
	static string escapeSql(string s){
		if (s == null) return "";
		return s.Replace("'", "''");
	}

	/// <summary>
	/// Removes every row that matches both kind and id.
	/// </summary>
	public void removeFavorit(long id,int kind){
		sqlDB.ExecuteNonQuery("delete from favorits where kind=" + kind +" and id=" + id);
	}
	
	public void close()
	{
		sqlDB = null;
		System.GC.Collect();
		main.Instance.saveMydata();
	}

}
