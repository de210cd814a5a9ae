/*
 * Keeps a fastest time per dungeon id in table dungeons of dungeonRecords.db. setFastest
 * overwrites the stored time without comparing it, or inserts a new row with the remaining columns
 * zero or empty.
 */
using UnityEngine;
using System.Data;


public class connectRecordDB
{

    SqliteDatabase sqlDB;

    // Use this for initialization
    public connectRecordDB()
    {
        //DB接続
        sqlDB = new SqliteDatabase("dungeonRecords.db");

    }



    public void setFastest(long id,int tm)
    {

		long date = timeUtil.getUnixTime(System.DateTime.Now);	

        DataTable data;


		data = sqlDB.ExecuteQuery("select fasttime from dungeons where id=" + id );

        if (data.Rows.Count > 0)
        {
            int fasttime = (int)data.Rows[0]["fasttime"];

			sqlDB.ExecuteNonQuery("update dungeons set fasttime=" + tm + ",date="+date+" where id="+id);
        }
        else{//データがないので新規に作る
			sqlDB.ExecuteNonQuery("insert into dungeons values(" +id + "," + tm + ",0,0,0,0,'',"+date+")");
        }

    }

    /// <summary>
    /// Returns -1 when the id has no row.
    /// </summary>
    public int getFastest(long id)
    {
        DataTable data;

		data = sqlDB.ExecuteQuery("select fasttime from dungeons where id=" + id);

        if (data.Rows.Count > 0)
        {
            return (int)data.Rows[0]["fasttime"];
        }

        return -1;

    }


	public void sqlExecute(string sql)
    {
        this.sqlDB.ExecuteNonQuery(sql);

    }



	
	/// <summary>
	/// Releases the reference, forces a collection, then saves through main.Instance.
	/// </summary>
	public void close()
	{
		sqlDB = null;
		System.GC.Collect();
		main.Instance.saveMydata();
	}



}
