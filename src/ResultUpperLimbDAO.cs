/*
 * Stores and queries session results in the SQLite Result table, mapping each row to a ResultsGait
 * object. Rows are grouped by user and by an integer session number. getNumberSessionsUser lists a
 * user's distinct sessions, getSessionResult loads the rows of one session, and getAllSessionsUser
 * combines the two into one list per session. The connection is supplied by the caller and reused
 * by every method; no method here opens or closes it. The resultsParamCinem data is stored as a
 * JSON string produced by Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.Data;
using Newtonsoft.Json;


public class ResultUpperLimbDAO
{

    /// <summary>
    /// Set once by the constructor and shared by every method.
    /// </summary>
    private IDbConnection dbcon;

    public ResultUpperLimbDAO(IDbConnection dbcon)
    {
        this.dbcon = dbcon;
    }

    /// <summary>
    /// Inserts one result row. idData is not in the column list, so the database supplies it.
    /// </summary>
    public void addResultUpperLimb(ResultsGait resultUpperLimb)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "INSERT INTO Result (idUser, cameraData, results, resultsCinem, repetition, session) VALUES ($idUser, $cameraData, $results, $json , $repetition, $session)";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idUser";
        param.Value = resultUpperLimb.idUser;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "cameraData";
        param.Value = resultUpperLimb.cameraData;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "results";
        param.Value = resultUpperLimb.results;
        dbcmd.Parameters.Add(param);

        // Turns resultsParamCinem into a JSON string, which is stored in the resultsCinem column
        // through the $json placeholder.
        string json = JsonConvert.SerializeObject(resultUpperLimb.resultsParamCinem);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "json";
        param.Value = json;
        dbcmd.Parameters.Add(param);



        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "repetition";
        param.Value = resultUpperLimb.repetition;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "session";
        param.Value = resultUpperLimb.session;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Rewrites the columns named in the SET list for the row whose idData equals
    /// resultUpperLimb.idData. If no row matches, the statement changes nothing.
    /// </summary>
    public void update(ResultsGait resultUpperLimb)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "UPDATE Result SET idUser = $idUser, cameraData = $cameraData, results = $results, repetition = $repetition, session = $session WHERE idData = $idData";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idUser";
        param.Value = resultUpperLimb.idUser;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "cameraData";
        param.Value = resultUpperLimb.cameraData;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "results";
        param.Value = resultUpperLimb.results;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "repetition";
        param.Value = resultUpperLimb.repetition;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "session";
        param.Value = resultUpperLimb.session;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idData";
        param.Value = resultUpperLimb.idData;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Removes every row of this user in this session in one statement, so all repetitions of that
    /// session go together.
    /// </summary>
    public void delete(int idUser, int idSession,int idExercise) {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "DELETE FROM Result WHERE idUser = $idUser AND session = $idSession";


        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idUser";
        param.Value = idUser;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idSession";
        param.Value = idSession;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();

    }

    /// <summary>
    /// Returns the result whose idData equals id, or null when no row matches.
    /// </summary>
    public ResultsGait getOne(int id)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Result WHERE idData = $idData";

        dbcmd.CommandText = query;

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "idData";
        param.Value = id;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        if (!reader.Read())
        {
            reader.Close();
            dbcmd.Dispose();
            return null;
        }
        // Columns 0 and 1 are read as integers, 3 to 5 as text and 6 and 7 as integers, all by
        // position, so the Result table's column order must match these reads. The same mapping is
        // repeated in every method that builds a ResultsGait.
        ResultsGait result = new ResultsGait(reader.GetInt32(0), reader.GetInt32(1), reader[3].ToString(), reader[4].ToString(), reader[5].ToString(), reader.GetInt32(6), reader.GetInt32(7));
        reader.Close();
        dbcmd.Dispose();
        return result;
            
    }

    /// <summary>
    /// Returns every stored result for all users, in no fixed order.
    /// </summary>
    public List<ResultsGait> getAll()
    {
        List<ResultsGait> results = new List<ResultsGait>();
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Result";

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            ResultsGait result = new ResultsGait(reader.GetInt32(0), reader.GetInt32(1), reader[3].ToString(), reader[4].ToString(), reader[5].ToString(), reader.GetInt32(6), reader.GetInt32(7));
            results.Add(result);
        }
        reader.Close();
        dbcmd.Dispose();
        return results;
    }

    /// <summary>
    /// Returns every result of one user across all sessions; a user with no results gets an empty
    /// list.
    /// </summary>
    public List<ResultsGait> getByUserId(int idUser)
    {
        List<ResultsGait> results = new List<ResultsGait>();
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Result WHERE idUser = " + idUser + " "; 

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            ResultsGait result = new ResultsGait(reader.GetInt32(0), reader.GetInt32(1), reader[3].ToString(), reader[4].ToString(), reader[5].ToString(), reader.GetInt32(6), reader.GetInt32(7));
            results.Add(result);
        }
        reader.Close();
        dbcmd.Dispose();
        return results;
    }

    /// <summary>
    /// Returns the highest session number stored for the user. For example, rows with sessions 1, 3
    /// and 2 sort to 3, 2, 1, and LIMIT 1 keeps 3.
    /// </summary>
    public int getLastSessionUser(int idUser)
    {
        int lastSession =0;
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT session FROM Result WHERE idUser = " + idUser + " ORDER BY session DESC LIMIT 1 ";

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        // With no rows for this user, the initial value of 0 is returned.
        if (!reader.Read())
        {
            reader.Close();
            dbcmd.Dispose();
            return lastSession;
        }

        lastSession = reader.GetInt32(0);
        reader.Close();
        dbcmd.Dispose();
        return lastSession;
    }

    /// <summary>
    /// Returns the user's session numbers, each only once and highest first. For example, rows with
    /// sessions 1, 1, 2 and 3 give [3, 2, 1].
    /// </summary>
    public List<int> getNumberSessionsUser(int idUser)
    {
        List<int> sessions = new List<int>();
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT DISTINCT session FROM Result WHERE idUser = " + idUser + " ORDER BY session DESC ";

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            int session = reader.GetInt32(0);
            sessions.Add(session);
        }
        reader.Close();
        dbcmd.Dispose();
        return sessions;
    }


    /// <summary>
    /// Returns every row of one session for one user, for example all repetitions recorded in that
    /// session.
    /// </summary>
    public List<ResultsGait> getSessionResult(int numSession, int idUser) {

        List<ResultsGait> results = new List<ResultsGait>();

        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Result WHERE session = " + numSession + " AND idUser = " + idUser;

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            ResultsGait result = new ResultsGait(reader.GetInt32(0), reader.GetInt32(1), reader[3].ToString(), reader[4].ToString(), reader[5].ToString(), reader.GetInt32(6), reader.GetInt32(7));
            results.Add(result);
        }
        reader.Close();
        dbcmd.Dispose();
        return results;
    }


    /// <summary>
    /// Builds one list per session, newest session number first. For example, sessions [3, 1] give
    /// two inner lists, the first holding the session 3 rows. This takes one query for the session
    /// numbers plus one query per session.
    /// </summary>
    public List<List<ResultsGait>> getAllSessionsUser(int idUser) {
        List<List<ResultsGait>> results = new List<List<ResultsGait>>();

        List<int> sessions = getNumberSessionsUser(idUser);

        for (int i=0; i<sessions.Count; i++)
        {
            results.Add(getSessionResult(sessions[i],idUser));
        }
        return results;
    }


}
