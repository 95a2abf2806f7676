/*
 * Runs SQL against one SQLite database and keeps the state of downloaded files in its
 * downloadfiles table. MyDataAccess opens the database file in its constructor and offers two
 * calls: a column query that returns one value per row, and a statement call for writes. SQLiteKit
 * holds one static instance, built from Global.DataPath when the class is first used, and every
 * static helper goes through it. downloadExists decides whether a file must be fetched and records
 * it; the finish and unFinish helpers then set its isfinished and isdeleted flags.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;


public class MyDataAccess:MonoBehaviour
{
    SQLiteDB db;
    string log;
    public MyDataAccess(string dp)
    {
        OpenConnection(dp);
    }


    /// <summary> 
    /// 單一查詢含條件
    /// </summary> 
    /// <param name="tableName">表格名稱</param> 
    /// <param name="itemToSelect">欄位名稱</param> 
    /// <param name="condition">條件敘述</param> 
    /// <returns>查詢結果(傳string[])</returns> 
    public ArrayList SingleSelectWhere(string tableName, string itemToSelect, string condition)
    {



        ArrayList ret = new ArrayList();
        // The table name is quoted and condition is appended as written, so callers pass it with
        // its own leading where. itemToSelect also names the column that is read back, so it must
        // be a single column.
        string sqlQuery = "Select " + itemToSelect + " from '" + tableName + "' " + condition;
        SQLiteQuery query = new SQLiteQuery(db, sqlQuery);
        try
        {
            while (query.Step())
            {
                ret.Add(query.GetString(itemToSelect));
            }
        }
        finally
        {
            // Release runs even when Step throws, so the statement is freed before the exception
            // leaves.
            query.Release();
        }
        return ret;
    }
    public void CloseDB()
    {
    }
    public bool execSQL(string sqlstr)
    {
        bool res;
        SQLiteQuery query = new SQLiteQuery(db, sqlstr);
        try
        {
            // A write yields no row, so getting through Step is the success.
            query.Step();
            // res is set only on this path, so the method either returns true or lets the
            // exception through.
            res = true;
        }
        finally
        {
            query.Release();
        }
        return res;
    }
    public void OpenDB(string dataPath)
    {
    }
    /// <summary>
    /// 資料庫檔案
    /// </summary>
    public void OpenConnection(string dataPath)
    {
        if (db == null)
        {
            db = new SQLiteDB();

            log = string.Empty;
            // An open failure is written to log and not rethrown, so construction still succeeds
            // and the error is kept only in log.
            try
            {
                db.Open(dataPath);
            }
            catch (Exception ex)
            {
                log = log + "\n Fail with Exception " + ex.ToString();
                log = log + "\n on WebPlayer it must give an exception, it's normal.";
            }
        }
        else
        {
            log = string.Empty;
            try
            {
                db.Open(dataPath);
            }
            catch (Exception ex)
            {
                log = log + "\n Fail with Exception " + ex.ToString();
                log = log + "\n on WebPlayer it must give an exception, it's normal.";
            }
        }
    }

    void OnGUI()
    {
    }
    }
public class SQLiteKit
{
    public static long DATA_OPEN_ERR = -1;
    /// <summary>
    /// Created when SQLiteKit is first used, so Global.DataPath must be set by then.
    /// </summary>
    public static MyDataAccess db = new MyDataAccess(Global.DataPath);

    static string Escape(string value)
    {
        // Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        // it's becomes it''s. Null is returned unchanged.
        return value == null ? value : value.Replace("'", "''");
    }

    //執行sql指令
    public static bool execSQL(String sqlstr)
    {
        bool ret = false;
        Debug.LogError("---------?"+Global.DataPath);
        db.OpenDB(Global.DataPath);
        if (db.execSQL(sqlstr))
        {
            ret = true;
        }
        db.CloseDB();
        return ret;
    }

    //long資料型別的查詢
    public static long longQuery(String tableName, String itemToSelect, String condition)
    {
        long ret = -1;
        db.OpenDB(Global.DataPath);
        System.Collections.ArrayList recordList = db.SingleSelectWhere(tableName, itemToSelect, condition);
        string dbstr = string.Empty;
        //long获取数据为空返回-1
        if (recordList.Count > 0)
        {
            // Only the first row is used. With no row, dbstr stays empty, Int64.Parse throws and
            // the catch returns -1, as it does for any non-numeric text.
            dbstr = recordList[0].ToString();
        }
        db.CloseDB();
        if (dbstr != null)
        {
            try
            {
                ret = Int64.Parse(dbstr);

            }
            catch (Exception)
            {
                return -1;
            }
        }
        return ret;
    }
    public static long longQuery(String tableName, int loc)
    {
        long ret = -1;
        return ret;
    }
    //String資料型別的查詢
    public static String stringQuery(String tableName, String itemToSelect, String condition)
    {
        db.OpenDB(Global.DataPath);
        System.Collections.ArrayList recordList = db.SingleSelectWhere(tableName, itemToSelect, condition);
        // With no matching row, the result is the empty string, not null.
        string ret = string.Empty;
        if (recordList.Count > 0)
        {
            ret = (string)recordList[0];
        }
        db.CloseDB();
        return ret;
    }

    //arrayList的查詢
    public static System.Collections.ArrayList arrayQuery(String tableName, String itemToSelect, String condition)
    {
        System.Collections.ArrayList ret = null;
        try
        {
            db.OpenDB(Global.DataPath);
            ret = db.SingleSelectWhere(tableName, itemToSelect, condition);
        }
        catch (Exception e)
        {
            // On an exception, the error is logged and null is returned.
            Debug.LogError(e);
            db.CloseDB();
        }
        db.CloseDB();
        return ret;
    }

    //是否有該檢測下載檔案
    public static bool downloadExists(String filename,Int64 version, string arName)
    {
        //以下查询返回是否isfinish已经finish
        bool ret = false;
        string condition ;
        // A negative version drops the version test and matches the file by name alone.
        if (version >= 0)
        {
             condition = "where fname='" + Escape(filename) + "' and version=" +
                                              version;
        }
        else
        {
             condition = "where fname='" + Escape(filename) + "'";
        }
        int ifinish = (int)longQuery("downloadfiles", "isfinished",condition);
        // -1 means no matching row; 0 means recorded but unfinished, and any other value means
        // finished, so 1 returns true.
        if (ifinish != -1)
        {
            if (ifinish == 0)
            {
                return false;
            }
            return true;
        }
        string dsName=string.Empty;
        if (filename.Contains(".zip"))
        {
            // The data set name is the file name up to its first dot: pack.zip gives pack and
            // a.b.zip gives a. Names without .zip get an empty one.
            dsName = filename.Substring(0,filename.IndexOf("."));
        }
        // A row under another version is reset to the new version with both flags cleared, so the
        // file is fetched again; otherwise a new row is added. Both paths return false, meaning a
        // download is needed.
        string state = stringQuery("downloadfiles", "isfinished","where fname='" + Escape(filename) + "' and version<>" + version);
        if (state != string.Empty)			//已經有檔案但版本不同
        {
            execSQL("update downloadfiles set version=" + version + ",isfinished=0,isdeleted=0 where fname='" + Escape(filename) + "'");
        }
        else
        {
            execSQL("insert into downloadfiles (fname,version,dsname,ar_name) values ('" + Escape(filename) + "','" + version + "','" + Escape(dsName) + "','" + Escape(arName) + "')");
		}

        return false;
    }
    //完成下載
    public static bool finishDownLoad(string filename)
    {
        return execSQL("update downloadfiles set isfinished=1 where fname='" +
                      Escape(filename) + "'");
    }

    public static bool finishUnzip(string filename)
    {
        // File.Delete does not throw when the file itself is absent, so a repeated call still sets
        // the flag.
        System.IO.File.Delete(Global.DownloadPath+filename);
        return execSQL("update downloadfiles set isdeleted=1 where fname='" +
                       Escape(filename) + "'");
    }

    public static bool finishReplace(string filename)
    {
        // Unlike finishUnzip, this removes no file; it only sets the isdeleted flag.
        return execSQL("update downloadfiles set isdeleted=1 where fname='" +
                      Escape(filename) + "'");

    }

    public static bool unFinish(string filename)
    {
        // Clearing isfinished makes downloadExists report the file as not yet downloaded.
        return execSQL("update downloadfiles set isfinished=0 where fname='" +
                          Escape(filename) + "'");
    }
}
