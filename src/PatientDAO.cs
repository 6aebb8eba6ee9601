/*
 * Reads and writes rows of the SQLite Patient table through a connection handed in at
 * construction, turning each row into a Patient object and each Patient back into named command
 * parameters. Every method creates its own command on that shared connection, and none of them
 * opens or closes it, so the caller has to open it before the first call. The read methods map
 * columns by position, so they depend on the table's column order, and they close the reader and
 * dispose the command before returning. A patient can be removed outright with delete or hidden
 * with setActiveFalse, and the active-only queries then leave hidden patients out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mono.Data.Sqlite;
using System.Data;


public class PatientDAO {

    /// <summary>
    /// Set once by the constructor and used by every method; this class never replaces, opens or
    /// closes it.
    /// </summary>
    private IDbConnection dbcon;


    public PatientDAO(IDbConnection dbcon)
    {
        this.dbcon = dbcon;
    }

    /// <summary>
    /// Inserts a new row built from the patient's fields. idPatient is not in the column list, so
    /// the database supplies the key, and this method does not write that key back into the object.
    /// </summary>
    public void addPatient(Patient patient)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        // Each $ placeholder in this statement gets one parameter of the same name, added below.
        dbcmd.CommandText = "INSERT INTO Patient (name, birthdate, gender, pathology, height, weight, description, active) VALUES ($name, $birthdate, $gender, $pathology, $height, $weight, $description, $active)";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "name";
        param.Value = patient.name;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "birthdate";
        param.Value = patient.birthdate;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "gender";
        param.Value = patient.gender;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "pathology";
        param.Value = patient.pathology;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "height";
        param.Value = patient.height;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "weight";
        param.Value = patient.weight;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "description";
        param.Value = patient.description;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        // active is bound as a Boolean. getAllActives and getByNameActives later keep only rows
        // where active = 1.
        param.DbType = DbType.Boolean;
        param.ParameterName = "active";
        param.Value = patient.active;
        dbcmd.Parameters.Add(param);


        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Overwrites every listed column of the row whose idPatient equals patient.idPatient. If no
    /// row has that id, the statement changes nothing and no error is raised.
    /// </summary>
    public void update(Patient patient) {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "UPDATE Patient SET name = $name, birthdate = $birthdate, gender = $gender, pathology = $pathology, height = $height, weight = $weight, description = $description, active = $active WHERE idPatient = $id";

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "name";
        param.Value = patient.name;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "birthdate";
        param.Value = patient.birthdate;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "gender";
        param.Value = patient.gender;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "pathology";
        param.Value = patient.pathology;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "height";
        param.Value = patient.height;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "weight";
        param.Value = patient.weight;
        dbcmd.Parameters.Add(param);

        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "description";
        param.Value = patient.description;
        dbcmd.Parameters.Add(param);

        // This parameter picks the row in the WHERE clause; the others supply the new values.
        param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "id";
        param.Value = patient.idPatient;
        dbcmd.Parameters.Add(param);


        param = dbcmd.CreateParameter();
        param.DbType = DbType.Boolean;
        param.ParameterName = "active";
        param.Value = patient.active;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Removes the row for good, unlike setActiveFalse, which keeps it and only clears the active
    /// flag.
    /// </summary>
    public void delete(Patient patient)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "DELETE FROM Patient WHERE idPatient = $id";


        // Only this fixed text is logged; the id actually bound to the command does not appear in
        // the message.
        string query = "DELETE FROM Patient where idPatient = $id";
        Debug.Log("query " + query);



        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "id";
        param.Value = patient.idPatient;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the patient whose idPatient equals id, or null when no row matches; in both cases
    /// the reader is closed and the command disposed first.
    /// </summary>
    public Patient getOne(int id)
    {
        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Patient WHERE idPatient = $id";

        dbcmd.CommandText = query;

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "id";
        param.Value = id;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        if (!reader.Read())
        {
            reader.Close();
            dbcmd.Dispose();
            return null;
        }
        // The id comes from the argument rather than column 0. Columns 1 to 7 are read by
        // position, with 3, 5 and 6 read as integers, so a change in the table's column order
        // breaks this mapping. active is the only column looked up by name.
        Patient patient = new Patient(id, reader[1].ToString(), reader[2].ToString(), reader.GetInt32(3), reader[4].ToString(), reader.GetInt32(5), reader.GetInt32(6), reader[7].ToString(), reader.GetBoolean(reader.GetOrdinal("active")));
        reader.Close();
        dbcmd.Dispose();
        return patient;
            
    }

    /// <summary>
    /// Returns every patient, active or not, sorted by name in ascending order; an empty table
    /// gives an empty list rather than null.
    /// </summary>
    public List<Patient> getAll()
    {
        List<Patient> patients = new List<Patient>();



        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Patient ORDER BY name ASC";

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            // Same mapping as in getOne, except that the id is read from column 0.
            Patient patient = new Patient(reader.GetInt32(0), reader[1].ToString(), reader[2].ToString(), reader.GetInt32(3), reader[4].ToString(), reader.GetInt32(5), reader.GetInt32(6), reader[7].ToString(), reader.GetBoolean(reader.GetOrdinal("active")));

            patients.Add(patient);
        }
        reader.Close();
        dbcmd.Dispose();
        return patients;
    }

    /// <summary>
    /// Returns patients whose name contains nombre anywhere. For example, "an" becomes LIKE '%an%'
    /// and matches both "Ana" and "Juan". An empty string matches every row. There is no ORDER BY,
    /// so the order of the result is not fixed.
    /// </summary>
    public List<Patient> getByName(string nombre) {
        List<Patient> patients = new List<Patient>();

        IDbCommand dbcmd = dbcon.CreateCommand();
        // The wildcards are joined to the value inside SQL, so the search text is still passed as
        // a parameter rather than pasted into the statement.
        string query = "SELECT * FROM Patient WHERE name LIKE '%' || $nombre || '%' ";

        dbcmd.CommandText = query;

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "nombre";
        param.Value = nombre;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read()) {
            Patient patient = new Patient(reader.GetInt32(0), reader[1].ToString(), reader[2].ToString(), reader.GetInt32(3), reader[4].ToString(), reader.GetInt32(5), reader.GetInt32(6), reader[7].ToString(), reader.GetBoolean(reader.GetOrdinal("active")));
            patients.Add(patient);
        }
        reader.Close();
        dbcmd.Dispose();
        return patients;
    }

    /// <summary>
    /// Same substring search as getByName, further limited to rows with active = 1. Patients hidden
    /// by setActiveFalse never appear here.
    /// </summary>
    public List<Patient> getByNameActives(string nombre)
    {
        List<Patient> patients = new List<Patient>();

        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Patient WHERE name LIKE '%' || $nombre || '%' AND active = 1";

        dbcmd.CommandText = query;

        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "nombre";
        param.Value = nombre;
        dbcmd.Parameters.Add(param);

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            Patient patient = new Patient(reader.GetInt32(0), reader[1].ToString(), reader[2].ToString(), reader.GetInt32(3), reader[4].ToString(), reader.GetInt32(5), reader.GetInt32(6), reader[7].ToString(), reader.GetBoolean(reader.GetOrdinal("active")));
            patients.Add(patient);
        }
        reader.Close();
        dbcmd.Dispose();
        return patients;
    }

    /// <summary>
    /// Soft delete that sets active to 0 for the patient's row and keeps every other column. The
    /// row still shows up in getAll, getOne and getByName.
    /// </summary>
    public void setActiveFalse(Patient patient) 
    { 

        IDbCommand dbcmd = dbcon.CreateCommand();
        dbcmd.CommandText = "UPDATE Patient SET active = 0 WHERE idPatient = $id";


        // Only this fixed text is logged; the statement that runs is the UPDATE above.
        string query = "set Patient active false";
        Debug.Log("query " + query);



        IDbDataParameter param = dbcmd.CreateParameter();
        param.DbType = DbType.String;
        param.ParameterName = "id";
        param.Value = patient.idPatient;
        dbcmd.Parameters.Add(param);

        dbcmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Like getAll, but only patients with active = 1, again sorted by name in ascending order.
    /// </summary>
    public List<Patient> getAllActives()
    {
        List<Patient> patients = new List<Patient>();



        IDbCommand dbcmd = dbcon.CreateCommand();
        string query = "SELECT * FROM Patient WHERE active = 1 ORDER BY name ASC";

        dbcmd.CommandText = query;

        IDataReader reader = dbcmd.ExecuteReader();

        while (reader.Read())
        {
            Patient patient = new Patient(reader.GetInt32(0), reader[1].ToString(), reader[2].ToString(), reader.GetInt32(3), reader[4].ToString(), reader.GetInt32(5), reader.GetInt32(6), reader[7].ToString(), reader.GetBoolean(reader.GetOrdinal("active")));

            patients.Add(patient);
        }
        reader.Close();
        dbcmd.Dispose();
        return patients;
    }
}
