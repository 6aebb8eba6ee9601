/*
 * Reads and writes rows of the Session table through commands made on a connection handed in at
 * construction, with the method arguments bound as parameters. addSession inserts an unfinished
 * session and reads its new id back with last_insert_rowid on the same connection. setFinished
 * later sets its flag to 1, and getAllfromOneUser returns only flagged sessions. getOne and
 * addComment match on both the session id and the patient id, so a session id belonging to another
 * patient finds or changes nothing. Every row read becomes a Session through readSession.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.Data;


/// <summary>
/// Data access for the Session table over a connection it is handed; like PatientDAO, it never
/// opens or closes that connection.
/// </summary>
public class SessionDAO {

    /// <summary>
    /// Shared by every method, which creates a new command on it for each call; the connection must
    /// already be open before any method runs.
    /// </summary>
    private IDbConnection dbcon;


    public SessionDAO(IDbConnection dbcon)
    {
        this.dbcon = dbcon;
    }

    /// <summary>
    /// Inserts a session dated now, with no comments and not finished, and returns it with the id
    /// the database gave it.
    /// </summary>
    public Session addSession(int idPatient)
    {
        // Local time as text in day/month/year hour:minute form, so sorting by this column would
        // not be chronological; getAllfromOneUser orders by idSession instead.
        string date = DateTime.Now.ToString("dd/MM/yyyy HH:mm");

        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "INSERT INTO Session (date, idPatient, comments, finished) VALUES ($date, $idPatient, '', $finished)";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "date";
        param.Value = date;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idPatient";
        param.Value = idPatient;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Boolean;
        param.ParameterName = "finished";
        // Bound as false, so the finished = 1 tests in the queries skip this row until setFinished
        // runs.
        param.Value = false;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();

        // last_insert_rowid is kept per connection, so this must run on the same dbcon right after
        // the insert; another insert on this connection in between would give that row's id
        // instead. The 64-bit result is narrowed by Convert.ToInt32, which throws above
        // int.MaxValue.
        dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "SELECT last_insert_rowid()";
        int idSession = Convert.ToInt32(dbcmd.ExecuteScalar());

        // Built from the values just inserted rather than read back from the table.
        return new Session(idSession, date, idPatient, "", false);
    }

    /// <summary>
    /// Matches on the session id only, with no patient check; an unknown id updates no row and
    /// raises no error.
    /// </summary>
    public void setFinished(int idSession)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "UPDATE Session SET finished = 1 WHERE idSession = $id";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "id";
        param.Value = idSession;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// The patient's finished sessions, newest first.
    /// </summary>
    public List<Session> getAllfromOneUser(int idPatient)
    {
        List<Session> sessions = new List<Session>();

        IDbCommand dbcmd = dbcon.CreateCommand();
        // Newest first depends on ids growing with each insert; sessions never marked finished are
        // left out.
        dbcmd.CommandText = "SELECT * FROM Session WHERE idPatient = $idPatient AND finished = 1 ORDER BY idSession DESC";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idPatient";
        param.Value = idPatient;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        // With no matching rows the loop never runs and the result is an empty list, not null.
        while (reader.Read())
        {
            sessions.Add(readSession(reader));
        }
        return sessions;
    }

    /// <summary>
    /// Returns null when the patient has no session with this id.
    /// </summary>
    public Session getOne(int idSession, int idPatient)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "SELECT * FROM Session WHERE idSession = $idSession AND idPatient = $idPatient";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idSession";
        param.Value = idSession;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idPatient";
        param.Value = idPatient;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        // Only the first matching row is turned into a Session.
        if (!reader.Read())
        {
            return null;
        }
        return readSession(reader);
    }

    /// <summary>
    /// Replaces the session's comments.
    /// </summary>
    public void addComment(int idPatient, int idSession, string comment)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        // Overwrites any earlier comment rather than appending to it. Note the argument order,
        // patient before session, which is the reverse of getOne.
        dbcmd.CommandText = "UPDATE Session SET comments = $comment WHERE idSession = $idSession AND idPatient = $idPatient";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "comment";
        param.Value = comment;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idSession";
        param.Value = idSession;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.Int32;
        param.ParameterName = "idPatient";
        param.Value = idPatient;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    private Session readSession(IDataReader reader)
    {
        // The first four columns are read by position, so they must stay idSession, date,
        // idPatient, comments in that order as SELECT * returns them; finished is found by name. A
        // NULL date or comment becomes an empty string through DBNull.ToString.
        return new Session(reader.GetInt32(0), reader[1].ToString(), reader.GetInt32(2), reader[3].ToString(), reader.GetBoolean(reader.GetOrdinal("finished")));
    }
}
