using System.Collections.Generic;
using System.Data;
using UnityEngine;

/// <summary>
/// Settings of the running assessment, kept across scenes: the active patient and session, the
/// exercises with their repetitions, and the exercise names in the current language.
/// </summary>
public class Game_settings : MonoBehaviour
{
    public static Game_settings game_Settings;

    public Exercise[] gs_exercise_results;
    public int gs_id_exercise;
    public string[] names;
    public Patient patientActive;
    public int session;
    public bool[] ejerciciosActivados;
    public string gs_path_0;

    void Awake()
    {
        // The first one is kept; a copy loaded with a later scene removes itself.
        if (game_Settings && game_Settings != this)
        {
            Destroy(gameObject);
            return;
        }
        game_Settings = this;
        DontDestroyOnLoad(gameObject);

        gs_exercise_results = new Exercise[8];
        for (int i = 0; i < gs_exercise_results.Length; i++)
        {
            gs_exercise_results[i] = new Exercise(i);
        }
    }

    public string getExerciseName(int id)
    {
        if (names == null || id >= names.Length)
            return "";
        return names[id];
    }

    /// <summary>
    /// Moves to the next activated exercise and returns its id, or -1 when none is left.
    /// </summary>
    public int nextExercise()
    {
        for (int i = gs_id_exercise + 1; i < ejerciciosActivados.Length; i++)
        {
            if (ejerciciosActivados[i])
            {
                gs_id_exercise = i;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Replaces the repetitions in memory with the ones stored for the session. The Result rows
    /// are read without their exercise, so they all go to exercise 0. Returns, per exercise,
    /// whether it has results.
    /// </summary>
    public bool[] fillDataFromDB(int idPatient, int session)
    {
        IDbConnection dbconn = dbconnection.openConection();
        ResultUpperLimbDAO dao = new ResultUpperLimbDAO(dbconn);
        List<ResultsGait> results = dao.getSessionResult(session, idPatient);
        dbconn.Close();

        bool[] exerciseDone = new bool[gs_exercise_results.Length];
        foreach (Exercise exercise in gs_exercise_results)
        {
            exercise.resultRepetitionList.Clear();
        }
        gs_exercise_results[0].resultRepetitionList.AddRange(results);
        for (int i = 0; i < exerciseDone.Length; i++)
        {
            exerciseDone[i] = gs_exercise_results[i].resultRepetitionList.Count > 0;
        }
        return exerciseDone;
    }
}
