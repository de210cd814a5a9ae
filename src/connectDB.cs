/*
 * Keeps per-dungeon progress in table dungeon of playdata.db. Its inserts fill the columns in the
 * order id, play, clear, star, date. Each setter first selects the row by id, then updates it or
 * inserts a new row, with SQL built by string concatenation. close drops the connection reference,
 * forces a garbage collection and then calls main.Instance.saveMydata.
 */
using UnityEngine;
using System.Data;

public class connectDB
{

    SqliteDatabase sqlDB;

    // Use this for initialization
    public connectDB()
    {
        //DB接続
        sqlDB = new SqliteDatabase("playdata.db");

    }

    public void sqlExecute(string sql)
    {
        this.sqlDB.ExecuteNonQuery(sql);

    }


    /// <summary>
    /// Counts dungeons played at least once; countClear counts those cleared at least once.
    /// </summary>
    public int countPlay(){
        return (int)sqlDB.ExecuteQuery("select count(id) as countall from dungeon where play>0").Rows[0]["countall"];
    }

    public int countClear(){
        return (int)sqlDB.ExecuteQuery("select count(id) as countall from dungeon where clear>0").Rows[0]["countall"];
    }

    public bool isClear(long id)
    {
		int a = (int)sqlDB.ExecuteQuery("select count(id) as countall from dungeon where id=" + id + " and clear>0").Rows[0]["countall"];

        if (a==0) return false;
		return true;

    }


    /// <summary>
    /// Returns the clear count only for rows with play &gt; 0, and -1 when there is no such row.
    /// </summary>
    public int getClear(long id)
    {
        DataTable data;

        data = sqlDB.ExecuteQuery("select clear from dungeon where id=" + id + " and play>0");

        if(data.Rows.Count>0){
            return (int)data.Rows[0]["clear"];
        }

        return -1;

    }

    /// <summary>
    /// Returns 0 when the id has no row.
    /// </summary>
    public int getPlay(long id)
    {
        DataTable data;

        data = sqlDB.ExecuteQuery("select play from dungeon where id=" + id );

        if (data.Rows.Count > 0)
        {
            return (int)data.Rows[0]["play"];
        }

        return 0;

    }

    /// <summary>
    /// An existing row gets play + 1 and a new date; a missing row starts with play 1, clear 0 and
    /// star 0.
    /// </summary>
    public void addPlay(long id){


        long date = timeUtil.getUnixTime(System.DateTime.Now);

        DataTable data;

		data = sqlDB.ExecuteQuery("select play from dungeon where id=" + id);

        if (data.Rows.Count > 0)
        {
            int play = (int)data.Rows[0]["play"];

            play++;

			sqlDB.ExecuteNonQuery("update dungeon set play=" + play + ",date="+date+" where id="+id);
        }
        else{//データがないので新規に作る
			sqlDB.ExecuteNonQuery("insert into dungeon values(" + id + ",1,0,0,"+date+")");
        }

    }


    /// <summary>
    /// Like addPlay but also adds 1 to clear, so a new row starts with play 1 and clear 1.
    /// </summary>
    public void addPlayClear(long id){

        long date = timeUtil.getUnixTime(System.DateTime.Now);

        DataTable data ;

        data = sqlDB.ExecuteQuery("select play,clear from dungeon where id="+id);

        if(data.Rows.Count>0){
			int play = (int)data.Rows[0]["play"];
			int clear = (int)data.Rows[0]["clear"];
            
            play ++;clear ++;
            
			sqlDB.ExecuteNonQuery("update dungeon set play=" + play + ",clear=" + clear + ",date="+date+" where id=" + id);
        }
        else{//データがないので新規に作る
            sqlDB.ExecuteNonQuery("insert into dungeon values(" +id + ",1,1,0,"+date+")");
        }

        
    }


    /// <summary>
    /// Overwrites star; a new row gets play 0, clear 0 and date 0.
    /// </summary>
    public void setStar(long id,int star){
		string sql = "select id from dungeon where id=" + id;
        DataTable data = sqlDB.ExecuteQuery(sql); 
        
        if(data.Rows.Count>0){
            sql = "update dungeon set star=" + star +" where id=" + id;
            Debug.Log("UPDARTE");
        }
        else{
			sql = "insert into dungeon values(" + id + ",0,0," + star + ",0)";
            Debug.Log("INSERT");
        }

        sqlDB.ExecuteNonQuery(sql);

    }
    
    public int getStar(long id){
        
        DataTable data = sqlDB.ExecuteQuery("select star from dungeon where id="+id); 
        
        if(data.Rows.Count>0){
            return (int)data.Rows[0]["star"];        
        }
        
        return 0;

    }

	/// <summary>
	/// ORs 0x10 into the current star value and keeps its lower bits, so star 3 becomes 19; an id
	/// with no row gets star 16.
	/// </summary>
	public void setSend(long id)
	{
		string sql = "select id from dungeon where id=" + id;      
		DataTable data = sqlDB.ExecuteQuery(sql);

		int star = getStar(id);
		star |= 0x10;


		if (data.Rows.Count > 0)
		{
			sql = "update dungeon set star=" + star + " where id=" + id;         
			Debug.Log("UPDARTE");
		}
		else
		{
			sql = "insert into dungeon values(" + id + ",0,0," + star + ",0)";         
			Debug.Log("INSERT");
		}

		sqlDB.ExecuteNonQuery(sql);

	}

	/// <summary>
	/// Releases the database reference and forces a collection before saving through main.Instance.
	/// </summary>
	public void close()
	{
		sqlDB = null;
		System.GC.Collect();
		main.Instance.saveMydata();
	}


}
