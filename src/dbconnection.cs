using System.Data;
using UnityEngine;
using Mono.Data.Sqlite;

/// <summary>
/// The application's SQLite database file under the persistent data folder.
/// </summary>
public static class dbconnection {

    public static string getFileLocation()
    {
        return Application.persistentDataPath + "/gait.db";
    }

    /// <summary>
    /// Opens a new connection; the caller closes it.
    /// </summary>
    public static SqliteConnection openConection()
    {
        SqliteConnection dbconn = new SqliteConnection("URI=file:" + getFileLocation());
        dbconn.Open();
        return dbconn;
    }

    public static bool TableExists(string tableName)
    {
        IDbConnection dbconn = openConection();
        IDbCommand dbcmd = dbconn.CreateCommand();
        dbcmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $name";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "name";
        param.Value = tableName;
        dbcmd.Parameters.Add(param);

        long count = (long)dbcmd.ExecuteScalar();
        dbconn.Close();
        return count > 0;
    }
}
