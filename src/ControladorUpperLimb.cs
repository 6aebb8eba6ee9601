using System.Data;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using System.Numerics;
using TMPro;
using ChartUtil;

/// <summary>
/// Results screen for an upper-limb exercise: shows the last repetition and the average, lets staff
/// keep or drop the last repetition, and saves kept ones to the database.
/// </summary>
public class ControladorUpperLimb : MonoBehaviour
{
    // Estos son los paneles que mostraremos en la pantalla de resultados, 
    // en los cuales se mostrarán los valores de las pruebas que el paciente ha realizado
    public List<Button> buttonList = new List<Button>();

    /// <summary>
    /// Indexed by exercise id; the number of values per repetition that are charted for each of the
    /// eight exercises.
    /// </summary>
    private int[] numberResults = new int[] { 2, 2, 2, 2, 1, 7, 1, 1 }; // Numero total de resultados para cada prueba
    public GameObject HeaderPanel; // Encabezado del panel de media
    public GameObject HeaderRepPanel; // Encabezado del panel de ultimo
    public GameObject VariablePanelPrefab; // Panel de variables (solo visual)
    public GameObject VariablesPanel; // Panel de la media
    public GameObject VariablesPanelRep; // Panel del ultimo
    public TMP_Text title; // titulo
    public TMP_Text[] tTexts; // textos a traducir

    public Button buttonContinue;

    public ChartData chartData;
    private List<GameObject> panels = new List<GameObject>();
    private List<string> Titles = new List<string>();
    private List<string> Columns = new List<string>();
    private List<string> dataSeriesStrings = new List<string>();
    /// <summary>
    /// Result indices passed over when filling panels; see containsInt.
    /// </summary>
    private int[] skip = new int[] { 1, 4, 7, 10, 13 };

    private void Start()
    {
        // Se ejecuta cuando se ha iniciado la escena
        // Comprobamos si se ha realizadoo una rep, y el exercicio enn que estamos
        // para mostrar unos paneles y los valores en concreto

        // Cambiamos los textos (encabezado y títulos de los valores)
        CambiarTextos();
        // Activar panel de la ultima repetición si se acaba de realizar una repetición
        if (Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].repDone)
        {
            // The last-repetition panel is shown only right after a repetition; repDone is then
            // reset so that reloading the scene does not show it again.
            HeaderRepPanel.transform.parent.parent.gameObject.SetActive(true);
            SetPanel(true);
            Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].repDone = false;
        }

        // The average panel is always filled; it excludes the last repetition while the
        // last-repetition panel is visible, since that repetition is not yet confirmed.
        SetPanel(false);
    }

    private void Panels(bool rep)
    {
        panels.Clear();
        if (rep)
        {
            for (int i = 0; i < VariablesPanelRep.transform.childCount; ++i)
                panels.Add(VariablesPanelRep.transform.GetChild(i).gameObject);
            return;
        }

        for (int i = 0; i < VariablesPanel.transform.childCount; ++i)
            panels.Add(VariablesPanel.transform.GetChild(i).gameObject);
    }

    /// <summary>
    /// F5 adds a random repetition and reloads the scene, so the screen can be tried without a
    /// capture.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            fakeFillList();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    // Cambiar los textos (titulo del ejercicio y los valores)
    private void CambiarTextos()
    {
        string[] texts = MultilanguageManager.multilanguageManager.GetTexts();
        title.text = Game_settings.game_Settings.names[Game_settings.game_Settings.gs_id_exercise];

        // The texts array is consumed in a fixed order: 3 header texts, one per variable panel,
        // then one per entry in tTexts; reordering panels shifts every label.
        int j = 0;
        // Mientras hayan resultados, ir cambiando los textos
        for (int i = 0; i < 3; ++i)
        {
            HeaderPanel.transform.GetChild(3 + i).GetComponent<TextMeshProUGUI>().text = texts[i];
            HeaderRepPanel.transform.GetChild(3 + i).GetComponent<TextMeshProUGUI>().text = texts[i];
            j++;
        }

        for (int i = 0; i < VariablesPanel.transform.childCount; ++i)
        {
            VariablesPanel.transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>()[0].text = texts[j];
            VariablesPanelRep.transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>()[0].text = texts[j];
            j++;
        }

        foreach (TextMeshProUGUI tt in tTexts)
        {
            tt.text = texts[j];
            if (tt.name == "Reps")
                tt.text += string.Format(": {0}", Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].resultRepetitionList.Count);
            j++;
        }
    }

    // Setear los paneles, dependiendo si es la repeticion o el panel de la media
    public void SetPanel(bool lastRep)
    {
        Panels(lastRep);
        FillPanel(lastRep, Game_settings.game_Settings.gs_id_exercise, HeaderRepPanel.transform.parent.parent.gameObject.activeSelf);
    }

    /// <summary>
    /// Matches i against the skip indices (1, 4, 7, 10, 13).
    /// </summary>
    private bool containsInt(int i)
    {
        for (int j = 0; j < skip.Length; j++)
        {
            if (i == skip[j])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Writes result values into the non-"Title" text fields in child order; values of 0 or below
    /// show "-". When an index is in skip, one value is stepped over, for example fields receive
    /// res[0], res[2], res[3], res[5].
    /// </summary>
    private void FillPanel(bool lastRep, int type, bool excludeLast = true)
    {
        float[] res = null;
        int j = 0;
        if (lastRep)
        {
            // Obtener los resultados de la ultima repeticion
            res = Game_settings.game_Settings.gs_exercise_results[type].GetLast();
            // No results leaves the panel text unchanged.
            if (res.Length < 1)
                return;
            // Mientras hayan resultados, ir rellenando paneles
            for (int i = 0; i < VariablesPanelRep.transform.childCount; ++i)
            {
                TextMeshProUGUI[] texts = VariablesPanelRep.transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>();
                foreach (TextMeshProUGUI t in texts)
                {
                    if (t.name != "Title")
                    {
                        if (containsInt(j))
                        {
                            j++;
                        }

                        // Stops filling the current panel when results run out; later panels still
                        // check the same bound.
                        if (j >= res.Length)
                            break;
                        if (res[j] > 0)
                        {
                            t.text = res[j].ToString("0.00");
                            j++;
                        }
                        else
                        {
                            t.text = "-";
                            j++;
                        }


                    }
                }

            }
        }
        else
        {
            // Obtener los resultados de la media
            res = Game_settings.game_Settings.gs_exercise_results[type].Average(excludeLast).ToArray();
            if (res.Length < 1)
                return;

            // Mientras hayan resultados, ir rellenando paneles
            for (int i = 0; i < VariablesPanel.transform.childCount; ++i)
            {
                TextMeshProUGUI[] texts = VariablesPanel.transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>();
                foreach (TextMeshProUGUI t in texts)
                {
                    if (t.name != "Title")
                    {
                        if (containsInt(j))
                        {
                            j++;
                        }

                        if (j >= res.Length)
                            break;
                        if (res[j] > 0)
                        {
                            t.text = res[j].ToString("0.00");
                            j++;
                        }
                        else
                        {
                            t.text = "-";
                            j++;
                        }
                    }
                }
            }
        }
    }

    public void ClearPanels()
    {
        foreach (GameObject p in panels)
            Destroy(p);
    }

    // Quitar la última repetición
    public void RemoveLastRep()
    {
        Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].resultRepetitionList.RemoveAt(Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].resultRepetitionList.Count - 1);
        FillPanel(false, Game_settings.game_Settings.gs_id_exercise, false);
    }

    // Confrimar la última repetición, para tener en cuenta en el cáluclo de la media
    public void ConfirmLastRep()
    {
        buttonContinue.interactable = true;

        saveInBBDD(Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].resultRepetitionList[Game_settings.game_Settings.gs_exercise_results[Game_settings.game_Settings.gs_id_exercise].resultRepetitionList.Count - 1], Game_settings.game_Settings.session);
        FillPanel(false, Game_settings.game_Settings.gs_id_exercise, false);

    }

    public void StartTest()
    {
        // Comenzar el ejercicio
        SceneManager.LoadScene("ExerciseScene");
    }

    public void Continue()
    {
        // Si era el último ejercicio, pasar a la pantalla de resultados
        // Si no, pasar a la pantalla entre ejercicios
        if (Game_settings.game_Settings.nextExercise() == -1)
            SceneManager.LoadScene("S6Resultados");
        else
            SceneManager.LoadScene("S5ResultadosEntreEjercicios");
    }

    /// <summary>
    /// Deletes this exercise's stored results for the active patient and session before moving on.
    /// </summary>
    public void Skip()
    {
        DeleteResults();
        Continue();
    }

    // BBDD
    public void DeleteResults()
    {
        int type = Game_settings.game_Settings.gs_id_exercise;

        // With no repetitions in memory the database is not touched.
        if (Game_settings.game_Settings.gs_exercise_results[type].resultRepetitionList.Count > 0)
        {
            IDbConnection dbconn = dbconnection.openConection();
            ResultUpperLimbDAO daoResult = new ResultUpperLimbDAO(dbconn);
            daoResult.delete(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session, Game_settings.game_Settings.gs_id_exercise);
            dbconn.Close();
        }

    }

    private void SetButtons(bool set)
    {
        foreach (Button b in buttonList)
        {
            b.interactable = set;
        }
    }

    /// <summary>
    /// Builds a random repetition, values in [0, 20), with the parameter count per exercise from
    /// numberOfParams, and flags repDone so the next load shows it.
    /// </summary>
    private void fakeFillList()
    {
        Game_settings gs = Game_settings.game_Settings;
        int type = Game_settings.game_Settings.gs_id_exercise;

        List<float> list = new List<float>();
        string stringresult = "";
        int[] numberOfParams = new int[8] { 24, 6, 6, 6, 3, 9, 6, 6 };
        for (int i = 0; i < numberOfParams[type]; i++)
        {
            float f = UnityEngine.Random.Range(0.000f, 20.000f);
            list.Add(f);
            stringresult += list[i].ToString();
            if (i < numberOfParams[type] - 1)
                stringresult += ";";
        }
        List<ParamCinem> paramCine = new List<ParamCinem>();
        ResultsGait repetition = new ResultsGait(gs.patientActive.idPatient, "", stringresult, gs.gs_exercise_results[gs.gs_id_exercise].resultRepetitionList.Count, gs.session, list, paramCine);
        gs.gs_exercise_results[type].resultRepetitionList.Add(repetition);
        gs.gs_exercise_results[type].repDone = true;
    }

    /// <summary>
    /// Charts at most the last 5 repetitions (3 for exercise ids above 4, which also get a two-row
    /// legend), one series per charted value; dataSeriesStrings needs at least numberResults[type]
    /// names.
    /// </summary>
    public void drawGraphicEz(List<ResultsGait> results, ChartData chartData, List<string> dataSeriesStrings)
    {
        chartData.categories.Clear();
        chartData.series.Clear();
        int type = Game_settings.game_Settings.gs_id_exercise;

        int shownRepetitions = 5;

        if (type > 4)
        {
            chartData.gameObject.GetComponent<ChartOptions>().legend.horizontalRows = 2;
            shownRepetitions = 3;
        }

        Series[] series = new Series[numberResults[type]];
        for (int i = 0; i < series.Length; i++)
        {
            series[i] = new Series();
            series[i].name = dataSeriesStrings[i];
            chartData.series.Add(series[i]);
        }

        // The start index is clamped at 0, so with 2 results both are drawn, and with 8 results
        // and 5 repetitions shown, 4 to 8 are labeled.
        for (int i = results.Count - shownRepetitions < 0 ? 0 : results.Count - shownRepetitions; i < results.Count; ++i)
        {
            var r = results[i];
            string[] texts = MultilanguageManager.multilanguageManager.GetTexts();
            chartData.categories.Add(texts[22] + " " + (i + 1));
            for (int j = 0; j < numberResults[type]; ++j)
            {
                series[j].data.Add(new Data(r.resultsList[j]));
                series[j].show = true;
            }
        }

        // With no results, a blank category with hidden zero points is added so the chart still
        // has something to draw.
        if (results.Count == 0)
        {
            chartData.categories.Add(" ");
            for (int j = 0; j < numberResults[type]; ++j)
            {
                series[j].data.Add(new Data(0));
                series[j].show = false;
            }
        }

        chartData.gameObject.GetComponent<Chart>().UpdateChart();
    }

    // Guardar resultados en base de datos
    public void saveInBBDD(ResultsGait resultUpperLimb, int idSession)
    {
        IDbConnection dbconn = dbconnection.openConection();
        ResultUpperLimbDAO daoResult = new ResultUpperLimbDAO(dbconn);
        daoResult.addResultUpperLimb(resultUpperLimb);
        // Opens its own connection, so two connections are open at the same time during this call.
        finishSession(idSession);
        dbconn.Close();
    }

    // Marcar una sesión como finalizada en BBDD
    // Se marca como finalizada cuando se rellena al menos una repetición
    private void finishSession(int idSession)
    {
        IDbConnection dbconn = dbconnection.openConection();
        SessionDAO daoSession = new SessionDAO(dbconn);
        daoSession.setFinished(idSession); // Marcar como finalizada
        dbconn.Close();
    }

}
