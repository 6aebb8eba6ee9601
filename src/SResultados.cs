/*
 * Drives the results screen of one gait assessment. On start it fills the session dropdown, loads
 * which exercises have data and translates the labels. It then fills the variable panels and the
 * kinematic charts from the first exercise's results held in Game_settings. Panel values are
 * compared with age-band norms from valoracionMarchaPatron and shown as coloured percentile
 * labels, while each chart plots left and right curves, averaged over cycles and repetitions,
 * against a norm band from valoracionMarchaKinematics. Exports write an assessment CSV, a raw-data
 * CSV, or a PDF built from six panel captures taken by PDFCamera in a coroutine, and picking
 * another session reloads the scene so Start rebuilds everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using MathNet.Numerics.Distributions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ChartUtil;
using Debug = UnityEngine.Debug;
using System.IO;

/// <summary>
///     SResultados clase reponsable de mostrar todos los datos recogidos durante el último ejercicio
/// </summary>
public class SResultados : MonoBehaviour
{
    #region Fields
    

    /// <summary>	
    /// Textos panel 1 constantes
    /// </summary>
    public TextMeshProUGUI[] textToFill;
    /// <summary>
    /// Sprites paneles principales de resultados
    /// </summary>
    public Sprite[] panelsSprites;
    /// <summary>
    /// Gameobjects paneles principales de resultados
    /// </summary>
    public GameObject[] panelsGO;
    /// <summary>
    /// Imagen del panel actual (sprite)
    /// </summary>
    public Image panelImage;
    /// <summary>
    /// Dropdown de lista de sesions
    /// </summary>
    public Dropdown dSesiones;
    /// <summary>
    /// Etiquetas de textos para traducción
    /// </summary>
    public TextMeshProUGUI[] texts;
    /// <summary>
    /// Gameobject del popup que indica que el pdf se ha guardado
    /// </summary>
    public GameObject popupSaved;
    /// <summary>
    /// Gameobjects de los headers de todos los paneles de valoración
    /// </summary>
    public GameObject[] HeaderPanels;
    /// <summary>
    /// Prefab de panel de variable (usado en la serie de valoraciones, cabecera de parámetros de valoración)
    /// </summary>
    public GameObject VariablePanelPrefab;
    /// <summary>
    /// lista de cada uno de los gameobjects de los paneles de valoracion
    /// </summary>
    public List<GameObject> VariablesPanel = new List<GameObject>();
    /// <summary>
    /// GameObject que oculta la interfaz mientras se capturan los paneles
    /// </summary>
    public GameObject Oclusion;
    /// <summary>
    /// Limites del panel de resultados en superficie de captura (3MD)
    /// </summary>
    public Transform[] screenshotLimits;
    

    /// <summary>
    /// Cámara usada para capturar los paneles del informe PDF
    /// </summary>
    public Camera PDFCamera;

    #endregion

    #region Animation norms
    /// <summary>
    /// Children of one VariablesPanel entry, gathered by Panels(type) in hierarchy order.
    /// </summary>
    private List<GameObject> panels;
    /// <summary>
    /// One flag per exercise. Start replaces this array with the one the database loader returns.
    /// Indices 0 to 4 gate the mobility button and index 5 the NoseTarget button.
    /// </summary>
    private bool[] exerciseDone = new bool[8];
    public GameObject[] chartButtons;
    /// <summary>
    /// Index into panelsGO of the panel on show; ChangePanel sets it and ChangePanelAdd steps it.
    /// </summary>
    private int currentPanel = 0;
    /// <summary>
    /// Number of blank cells written for each exercise in the assessment CSV when that exercise has
    /// fewer repetitions than the row being written; entry k pads exercise k.
    /// </summary>
    private int [] numResultsReal = {6, 6, 6, 6, 3, 9, 6, 6};

    /// <summary>
    /// Botón que desencadena la perte del reporte correspondiente a todas las pruebas realizadas de movilidad articular y análisis activa de hombro
    /// </summary>
    public Button buttonMovility;
    /// <summary>
    /// Bótón que desencadena la parte del reporte NoseTarget
    /// </summary>
    public Button buttonNoseTarget;

    /// <summary>
    /// Holds the last CSV header written by printCsvValoration or PrintRawData.
    /// </summary>
    private string header;
    private string patientData;
    /// <summary>
    /// Cleared before the PDF is built; ShowsReportPosturography waits until it becomes true before
    /// opening the file.
    /// </summary>
    public bool pdfDone;

    private List<TextMeshProUGUI> titlesText = new List<TextMeshProUGUI>();

    /// <summary>
    /// Positions in the averaged result list that FillPanel never shows; it steps over each one
    /// once as it walks the value texts.
    /// </summary>
    private int[] skip = new int [] {1,4,7,10,13};
    /// <summary>
    /// Base parameter names, one per chart in the order FillCharts finds the charts. Izq and Der
    /// are appended to pick the left and right series, and the same name picks the norm columns in
    /// getPatternValues.
    /// </summary>
    private string[] dataNames = new string[] { 
         "trunkObliquity", "trunkTilt", "trunRotation", "pelvicObliquity", "pelvicTilt", "pelvicRotation", "abAdCadera", "caderaSagitalCinematic",
         "valVarRodilla", "rodillaSagitalCinematic", "cadera", "rodilla", "tobillo"
        };
    /// <summary>
    /// Sessions in the order shown in the dropdown, current session first, so a dropdown index maps
    /// straight to an entry here.
    /// </summary>
    private List<Session> listaSesionesReorganizada = new List<Session>();
    private List<string> variablesCSV = new List<string>();
    #endregion


    /// <summary>
    /// Al iniciar la aplicación conectar con la base de datos y carcar los historicod de mov activa
    /// </summary>
    void Start()
    {
        ActualizarDropDown();
        // Replaces the default flags with those the loader returns for this patient and session.
        exerciseDone = Game_settings.game_Settings.fillDataFromDB(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session);
        // Exercise 0 counts as done whatever the database returns.
        exerciseDone[0] = true;
        CambiarTextos();
        // Each header panel index goes to SetPanel, which fills that index's variable panel and
        // redraws every chart. The charts clear their series first, so repeated calls do not stack
        // lines.
        for (int i = 0; i < HeaderPanels.Length; i++)
        {
            SetPanel(i);
        }
    }

    /// <summary>
    /// Traduce todos los textos disponibles de la interfaz a lenguaje seleccionado
    /// </summary>
    void CambiarTextos()
    {
        // Translated strings are consumed in one running sequence: three per header panel, then
        // one per child of the first variable panel, then one per entry of texts. Changing the
        // count or order of any of these UI lists shifts every later label. Example: with four
        // header panels, entries 0 to 11 go to the headers and entry 12 to the first variable
        // child.
        var multilang = MultilanguageManager.multilanguageManager.GetTexts();
        int current = 0;
        for (int i = 0; i < HeaderPanels.Length; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                // Children 3, 4 and 5 of each header hold its three column labels.
                HeaderPanels[i].transform.GetChild(3 + j).GetComponent<TMPro.TextMeshProUGUI>().text = multilang[current];
                current++;
            }
        }
        for (int i = 0; i < VariablesPanel[0].transform.childCount; i++)
        {
            // Only the first TextMeshProUGUI found under each child is relabelled.
            VariablesPanel[0].transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>()[0].text = multilang[current];
            current++;
        }
        foreach (TextMeshProUGUI t in texts)
        {
            t.text = multilang[current];

            // The Reps label also gets the repetition count of exercise 0 appended after the
            // translated text.
            if(t.name == "Reps")
            {
                t.text += string.Format(": {0}", Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList.Count);

            }
            // After the label is set, FillUserText fills the value held in child 0 from the active
            // patient.
            FillUserText(t);
            current++;
        }

    }

    public void Back()
    {
        // Destroys the persistent settings object so it does not carry into scene 0.
        Destroy(Game_settings.game_Settings.gameObject);
        SceneManager.LoadScene(0);
    }
    /// <summary>
    /// Motodo de apoyo para obtener la configuración de la persona
    /// </summary>
    /// <param name="t">Texto a apoyar</param>
    void FillUserText(TextMeshProUGUI t)
    {
        // Matches on the label object's name; names not listed leave the value untouched.
        switch (t.name)
        {
            case "Name":
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = Game_settings.game_Settings.patientActive.name;
                break;
            case "Sex":
                string genero = "";
                // Gender code 1 gives male and 2 gives female, in English or Spanish depending on
                // the current language. Any other code leaves the value empty.
                switch (Game_settings.game_Settings.patientActive.gender)
                {
                    case 1:
                        if(MultilanguageManager.multilanguageManager.currentLen == (int)MultilanguageManager.Languages.EN)
                            genero = "Male";
                        else
                            genero = "Masculino";
                        break;
                    case 2:
                        if (MultilanguageManager.multilanguageManager.currentLen == (int)MultilanguageManager.Languages.EN)
                            genero = "Female";
                        else
                            genero = "Femenino";
                        break;
                }
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = genero;
                break;
            case "Weight":
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = Game_settings.game_Settings.patientActive.weight + " kg";
                break;
            case "Height":
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = Game_settings.game_Settings.patientActive.height + " cm";
                break;
            case "Birthday":
                // The birthdate is read as day/month/year separated by slashes, so the year is
                // field 2.
                string[] fecha = Game_settings.game_Settings.patientActive.birthdate.Split('/');
                var birthdate = new DateTime(int.Parse(fecha[2]), int.Parse(fecha[1]), int.Parse(fecha[0]));
                DateTime to = DateTime.Today;
                // Subtracting the birth ticks from today gives a date counted from year 1, whose
                // year minus one is the number of whole years lived. Example: a span of 34 years
                // and 9 months lands in year 35, so 34 is shown.
                to = to.AddTicks(-birthdate.Ticks);
                int edad = to.Year - 1;
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = edad.ToString();
                break;
            case "Patology":
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = Game_settings.game_Settings.patientActive.pathology.ToString();
                break;
            case "Assessment":
                // Shows the date of the session selected in Game_settings, read fresh from the
                // database.
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = getSession(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session).date;
                break;
            case "Observaciones":
                t.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = Game_settings.game_Settings.patientActive.description;
                break;

        }
    }

    /// <summary>
    ///  Ajustar el tamaño del panel de cabecera(columnas y filas)
    /// </summary>
    /// <param name="columnCount">Número de columnas del panel</param>
    /// <param name="header">Gameobject del panel de cabecera</param>
    /// <param name="ySize">Tamaño en pixeles de la altura de cada fila</param>
    void SetHeaderProperties(int columnCount, int idExercise, GameObject header = null, float ySize = 30)
    {
        // Without a header object, the panel of idExercise gets the fixed width 383.5, which is
        // what the formula below gives for four columns.
        if (header == null)
        {
            HeaderPanels[idExercise].GetComponent<RectTransform>().sizeDelta = new Vector2(383.5f, ySize);
            return;
        }
        // Width is 78 per column, plus 12.5 for each of the columnCount + 1 gaps, plus 9. Example:
        // 4 columns give 312 + 62.5 + 9 = 383.5.
        header.GetComponent<RectTransform>().sizeDelta = new Vector2(((78 * columnCount) + (12.5f * (columnCount + 1)) + 9), ySize);

    }

    /// <summary>
    /// Método para obtener user y rellenar el panel correspondiente
    /// </summary>
    void Panels(int type)
    {
        // Replaces the list contents with the direct children of VariablesPanel[type].
        panels.Clear();
        for (int i = 0; i < VariablesPanel[type].transform.childCount; i++)
        {
            panels.Add(VariablesPanel[type].transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Rellenar los panles correspondiente a valoracioness (cuatros tipos)
    /// </summary>
    /// <param name="type">Número de cada una de las seccciones de valoración</param>
    public void SetPanel(int type)
    {
        // FillPanel writes the value texts of one panel; FillCharts then redraws every chart,
        // whatever the type.
        FillPanel(type);
        FillCharts();
    }

    /// <summary>
    /// Linear search of skip; true when i is one of the hidden list positions.
    /// </summary>
    bool containsInt(int i)
    {
        foreach (int j in skip)
        {
            if (i == j)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Método Iniciar todos los textos variables en pantalla (Plataforma estática y oscilación corporal)
    /// </summary>
    void FillPanel(int type)
    {

        float[] list = null;
        int index = 0;
        // Averaged values of exercise 0 drive every panel; an empty result leaves all texts as
        // they were.
        list = Game_settings.game_Settings.gs_exercise_results[0].Average(false).ToArray();
        if (list.Length < 1)
        {
            return;
        }
        // index runs across all children and all their texts, so the order of the averaged list
        // must match the order of non-title texts in the hierarchy. Example: once position 0 is
        // shown, index is 1, which is in skip, so the next text shows position 2.
        for (int i = 0; i < VariablesPanel[type].transform.childCount; i++)
        {
            foreach (TextMeshProUGUI t in VariablesPanel[type].transform.GetChild(i).GetComponentsInChildren<TextMeshProUGUI>())
            {          
                if (t.name != "Title")
                {
                    // A skipped index is stepped over once, so two skipped indices in a row
                    // would not both be passed.
                    if (containsInt(index))
                    {
                        index++;
                    }
                    // Zero or negative averages are shown as "-", but index still advances so
                    // later texts stay aligned.
                    if (list[index] > 0) //fill Text and add color feedback
                    {
                        // Panel 0 shows the mean and where it falls in the age norm; other panels
                        // show the spread of that parameter across repetitions.
                        if (type == 0)
                        {
                            t.text = list[index].ToString("0.00");
                            // The percentile is the share of the norm distribution above the
                            // value, so 50 means the value equals the norm mean.
                            float percentil = CalculatePercentil(list[index], index);
                            
                            // Below 0.1 or above 99.9 lies more than about 3.09 standard
                            // deviations from the norm mean and is marked red. Only English and
                            // Spanish get a label here; other languages append nothing.
                            if (percentil < 0.1f || percentil > 99.9f)
                            {
                                switch (MultilanguageManager.multilanguageManager.currentLen)
                                {
                                    case (int)MultilanguageManager.Languages.EN:
                                        t.text += "\n<color=#e61919>" + "VA (PR "+percentil.ToString("0.0")+") " + "</color>";
                                        break;
                                    case (int)MultilanguageManager.Languages.ES:
                                        t.text += "\n<color=#e61919>" + "MA (PR " + percentil.ToString("0.0") + ") " + "</color>";
                                        break;
                                }

                            }
                            else if (percentil < 15.9f || percentil > 84.1f)
                            {
                                // Between 0.1 and 15.9, or between 84.1 and 99.9, lies beyond
                                // about one standard deviation and is marked orange.
                                t.text += "\n<color=#f59622ff>" + "A (PR "+percentil.ToString("0.0")+")  " +"</color>";
                            }
                            else
                            {
                                // Within one standard deviation of the norm mean (15.9 to 84.1) is
                                // marked green.
                                t.text += "\n<color=#308446ff>" + "NA (PR "+percentil.ToString("0.0")+") " + "</color>";
                            }
                        }
                        else
                        {
                            // Population standard deviation of parameter index over the
                            // repetitions of exercise 0, taken around the averaged value.
                            t.text = CalculateTypicalDeviation(list[index], index).ToString("0.000");
                        }
                        index++;
                    }
                    else
                    {
                        t.text = "-";
                        index++;
                    }
                    
                }
            }
        }
    }

    void FillCharts()
    {

        // Charts are collected from panelsGO index 2 onward in hierarchy order. Chart j is paired
        // with dataNames[j] and title j, so there can be no more charts than entries in dataNames.
        var charts = new List<Chart>();
        for (int i = 2; i < panelsGO.Length; i++)
        {
            foreach (Chart chart in panelsGO[i].GetComponentsInChildren<Chart>())
            {
                charts.Add(chart);
            }
        }

        // With no repetitions, the charts keep whatever series they had.
        if (Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList.Count <= 0)
            return;
        // Chart titles come from one translated string split on semicolons.
        var titles = MultilanguageManager.multilanguageManager.GetTexts("Charts").Split(';');
        int current = 0;
        for (int j = 0; j < charts.Count; j++)
        {
            
            // Series are cleared first so each call redraws from scratch.
            charts[j].chartData.series.Clear();
            charts[j].chartOptions.title.mainTitle = titles[current];

            current++;
            
            var leftSide = new List<float[]>();
            var rightSide = new List<float[]>();
            var dataList = new List<float[]>();
            // For each repetition, the left and right series of this parameter are split into
            // cycles and averaged into one 100-point cycle. First throws if a repetition lacks the
            // named series.
            foreach(ResultsGait res in Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList)
            {
                var temp = GetMean(getCycles(res.resultsParamCinem.First(x=> x.name == dataNames[j] + "Izq").values));
                leftSide.Add(temp);
                temp = GetMean(getCycles(res.resultsParamCinem.First(x => x.name == dataNames[j] + "Der").values));
                rightSide.Add(temp);
            }
             

            // The per-repetition cycles are averaged again, giving one left and one right curve of
            // 100 points.
            dataList.Add(GetMean(leftSide));
            dataList.Add(GetMean(rightSide));

            // Smoothing is always on here. Only the cadera, rodilla and tobillo charts get the
            // norm band shifted to the patient's overall mean.
            SetChart(dataList, dataNames[j], charts[j], true, (dataNames[j]=="cadera" || dataNames[j]=="rodilla" || dataNames[j] == "tobillo")); 


        }
    }

    /// <summary>
    /// Rellenar un chart
    /// </summary>
    /// <param name="data"></param>
    /// <param name="name"></param>
    /// <param name="chart"></param>
    /// <param name="smooth"></param>
    void SetChart(List<float[]> data, string name, Chart chart, bool smooth, bool addMean)
    {
        // Shading stays off while the series are added one at a time, each DrawData call redrawing
        // the chart, and is turned on only for the final update.
        chart.chartOptions.plotOptions.lineChartOption.enableShade = false;
        // The norm band is read for age band 10 whatever the patient's age; it comes back as
        // upper, lower and mean curves of 100 points each.
        List<float[]> patron = getPatternValues(10, name);
        float[] pLeft = data[0];
        float[] pRight = data[1];

        if(!smooth)
        {
            // Left is drawn with colour index 0 and right with 1.
            DrawData(GetSerie(pLeft), chart, 0);
            DrawData(GetSerie(pRight), chart, 1);
        }
        else
        {
            // SmoothSignal keeps the length, so the smoothed curves still have 100 points.
            DrawData(GetSerie(SmoothSignal(pLeft)), chart, 0);
            DrawData(GetSerie(SmoothSignal(pRight)), chart, 1);
        }


        if(addMean)
        {
            Debug.Log(name + "MEAN");
            var d1 = new  List<float[]>();
            d1.Add(pLeft);
            d1.Add(pRight);

            // avg is the overall mean of both sides: the two curves are averaged pointwise, then
            // over their 100 points. Example: a left side averaging 20 and a right side averaging
            // 30 lift every point of the band by 25.
            float avg = GetMean(GetMean(d1));
            for(int i=0;i < patron.Count; i++)
            {
                for(int j=0;j<100;j++)
                {
                    // Shifts the band in place; the inner bound of 100 matches the length
                    // getPatternValues resamples to.
                    patron[i][j] += avg;
                }
            }

            // A shifted band may lie far from zero, so the y axis is set to fit the data instead
            // of starting at zero.
            chart.chartOptions.yAxis.autoAxisValues = true;
            chart.chartOptions.yAxis.startFromZero = false;
        }

        // All three norm curves share colour index 2 and are drawn after the patient curves.
        DrawData(GetSerie(patron[0]), chart, 2);
        DrawData(GetSerie(patron[1]), chart, 2);
        DrawData(GetSerie(patron[2]), chart, 2);

        chart.chartOptions.plotOptions.lineChartOption.enableShade = true;
        chart.UpdateChart();
        // Only the first shade object found after the update is recoloured.
        chart.transform.GetComponentsInChildren<LineChartShade>()[0].color = new Color(190 / 255f, 255 / 255f, 200 / 255f);
        
    }

    /// <summary>
    /// Tranform a List of cycles into One
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    float[] GetMean(List<float[]> data)
    {
        // Each input cycle is resampled to 100 points and summed pointwise, then the sum is
        // divided by the number of cycles. An empty list yields NaN at every point, since 0/0 is
        // NaN for floats.
        float[] result = new float[100];

        foreach(float [] d in data)
        {
            float[] temp = Resample(d, 100);
            for(int i =0; i<result.Length; i++)
            {
                result[i] += temp[i];
            }    
        }

        for(int i=0;i<result.Length;i++)
        {
            result[i] /= data.Count; 
        }

        return result;
    }


    /// <summary>
    /// Obtain one value from List
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    float GetMean(float[] data)
    {
        float result = 0;
        foreach(float d in data)
        {
            result += d;
        }

        // An empty array gives 0/0, which is NaN.
        result = result / data.Length;
        return result;
    }

    /// <summary>
    /// Smooth Signal
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    float[] SmoothSignal( float [] data)
    {
        // Moving average over 11 samples that leaves out the centre sample, so it divides by the
        // 10 samples actually summed.
        int window = 11;
        int half = (window - 1) / 2;
        List<float> result = new List<float>();

        // The first five samples are copied unchanged because the window cannot be centred on
        // them.
        for(int i = 0; i < half; i ++ )
        {
            result.Add(data[i]);

        }

        // Window i covers data[i] to data[i + 10] and stands for centre i + 5, so centres 5 to
        // Length - 7 are averaged.
        for(int i=0; i<data.Length - window; i ++ )
        {
            float avg = 0;
            for(int j = 0; j<window; j ++ )
            {
                if (j != half)
                {
                    avg += data[i + j];
                }
            }

            avg /= window - 1;
            result.Add(avg);
        }

        // The last six samples are copied unchanged, so the output keeps the input's length.
        // Example: 100 samples give 5 + 89 + 6 = 100 values.
        for(int i=data.Length - 1 - half; i < data.Length; i ++ )
        {
            result.Add(data[i]);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Transform List into One Candle 
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    ChartUtil.Series GetSerie(float [] data)
    {

        // Each value becomes a point whose x is its position, from 0 to Length - 1.
        ChartUtil.Series serie = new Series();
  
        for (int i = 0; i < data.Length; i++)
        {
            serie.data.Add(new Data(data[i], serie.data.Count, true));
        }
        return serie;
    }

    /// <summary>
    /// retorna lista de ciclos de un float[] y elimina el elemento separador
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    List<float[]> getCycles(float[] data)
    {
        List<float[]> cycles = new List<float[]>();
        List<float> temp = new List<float>();
        for (int i = 0; i < data.Length; i++)
        {

            // The value 666 ends a cycle and is dropped; a run of separators does not create empty
            // cycles. Example: [1, 2, 666, 666, 3] gives [1, 2] and [3].
            if (data[i] == 666)
            {
                if(temp.Count >0)
                {
                    cycles.Add(temp.ToArray());
                    temp.Clear();
                }
            }
            else
            {
                temp.Add(data[i]);
            }
        }
        // Samples after the last separator form a final cycle.
        if(temp.Count > 0)
        {
            cycles.Add(temp.ToArray());
        }

        return cycles;
    }

    /// <summary>
    /// resamplea una matriz a una con un número fijo de puntos
    /// </summary>
    /// <param name="source"> matriz a resamplear</param>
    /// <param name="n">Número de puntos de la matriz resampleada</param>
    /// <returns></returns>
    float[] Resample(float[] source, int n)
    {
        // Linear interpolation onto n evenly spaced points, with the first and last samples copied
        // as they are. It needs at least two source samples and n of at least two.
        int m = source.Length;
        var target = new float[n];
        target[0] = source[0];
        target[n - 1] = source[m - 1];
        for (int t = 1; t < n-1; t++)
        {
            float x = t * (float)(m - 1) / (n - 1);    // gets the input array index as a float
            int ind = (int)x;                     // the integer part is the array index (floor of x)               
            // Example: with m = 5, n = 100 and t = 50, x is about 2.02, so the value is source[2]
            // plus 2 per cent of the step to source[3]. Because t is at most n - 2, x stays below
            // m - 1 and ind + 1 stays in range.
            target[t] = source[ind] + (source[ind + 1] - source[ind]) * (x - ind);
        }
        return target;
    }

    /// <summary>
    /// Mostrar chart
    /// </summary>
    /// <param name="serie"></param>
    /// <param name="chart"></param>
    void DrawData(ChartUtil.Series serie, Chart chart, int index)
    {
        // The new series is last in the list, so its colour index is set there before the redraw.
        chart.chartData.series.Add(serie);
        chart.chartData.series[chart.chartData.series.Count - 1].colorIndex = index;
        chart.UpdateChart();

    }

    /// <summary>
    /// Reads the norm curves for one parameter and returns the upper band, lower band and mean, 100
    /// points each, or null when a query or a parse throws.
    /// </summary>
    public List<float[]> getPatternValues(int age, string name)
    {
        // Reduces age to a band that starts every ten years: below 20 gives 10, 20 to 29 gives 20,
        // up to the last band, 70 or more, which gives 70.
        int bdRange = 70;
        for (int i = 20; i <= 70; i += 10)
        {
            if (age < i)
            {
                bdRange = i - 10;
                break;
            }
        }

        // The left column is read first, then the right.
        string[] columns = new string[] { name + "Izq",  name + "Der"};

        List<float[]> resultdata = new List<float[]>();

        for (int j=0; j<2; j++)
        {
            //READ
            IDbConnection dbconn = dbconnection.openConection();
            IDbCommand dbcmd = dbconn.CreateCommand();
            // The column comes from name by string formatting; the age band goes in as a
            // parameter.
            string sqlQuery = string.Format("SELECT {0} FROM valoracionMarchaKinematics WHERE anios = $anios", columns[j]);
            dbcmd.CommandText = sqlQuery;

            IDbDataParameter aniosV = dbcmd.CreateParameter();
            aniosV.ParameterName = "anios";
            aniosV.Value = bdRange;
            dbcmd.Parameters.Add(aniosV);
           
            try
            {
                IDataReader reader = dbcmd.ExecuteReader();

                // Two rows are read per column, giving four curves in this order: left first row,
                // left second row, right first row, right second row.
                for(int i = 0; i < 2; i ++)
                {
                    reader.Read();
                    var temp = new List<float>();
                    // Each cell is a semicolon-separated list whose decimals may use commas;
                    // commas become points before parsing.
                    var dd = reader.GetString(0).Split(';');
                    foreach (string d in dd)
                    {
                        var t = d.Replace(',', '.');

                        temp.Add(float.Parse(t));
                    }

                    resultdata.Add(Resample(temp.ToArray(), 100));
                    
                }
                reader.Close();
                dbcmd.Dispose();
                dbconn.Close();

            }
            catch (Exception)
            {
                dbconn.Close();

                return null; //value with no connection
            }
        }

        // Left and right are averaged: resultdata[0] becomes the mean of the two first rows and
        // resultdata[1] the mean of the two second rows.
        for(int i=0; i<2;i++)
        {
            for(int j = 0; j < 100; j ++ )
            {
                resultdata[i][j] += resultdata[i+2][j];
                resultdata[i][j] /= 2;
            }
        }

        float[] upper = new float[100];
        float[] lower = new float[100];

        // The first-row average is the centre and the second-row average the half-width of the
        // band. Example: a centre of 12 and a half-width of 3 give upper 15 and lower 9.
        var mean = resultdata[0];
        for(int i=0; i<100;i++)
        {
            upper[i] = mean[i] + resultdata[1][i];
            lower[i] = mean[i] - resultdata[1][i];
        }


        // SetChart depends on this order: upper, lower, mean.
        resultdata.Clear();
        resultdata.Add(upper);
        resultdata.Add(lower);
        resultdata.Add(mean);

        return resultdata;

    }

    /// <summary>
    /// Returns (min, max) over all values; with no values it stays (+infinity, -infinity).
    /// </summary>
    Vector2 GetMinMax(List<float[]> data)
    {
        float minimum = float.PositiveInfinity;
        float maximum = float.NegativeInfinity;
        foreach (float[] aray in data)
        {
            foreach(float f in aray)
            {
                if(f > maximum)
                {
                    maximum = f;
                }
                if(f < minimum)
                {
                    minimum = f;
                }
            }
        }

        return new Vector2(minimum, maximum);
    }

    /// <summary>
    /// Same whole-years calculation as the Birthday case of FillUserText.
    /// </summary>
    static int GetAge(Patient patient)
    {
        string[] fecha = patient.birthdate.Split('/');
        var birthdate = new DateTime(int.Parse(fecha[2]), int.Parse(fecha[1]), int.Parse(fecha[0]));
        DateTime to = DateTime.Today;
        to = to.AddTicks(-birthdate.Ticks);
        return (to.Year - 1);
    }
    /// <summary>
    /// Calcula el percentil de un valor respecto una gratina estadística
    /// </summary>
    /// <param name="value"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    float CalculatePercentil(float value, int index)
    {
        // Mean and standard deviation come from two queries on the patient's age band and this
        // parameter index; a failed query gives 0.
        float mean = getOneValueByRange(GetAge(Game_settings.game_Settings.patientActive), index, 0);
        float stdDev = getOneValueByRange(GetAge(Game_settings.game_Settings.patientActive), index, 1);

        // Create a normal distribution with the specified mean and standard deviation
        Normal normalDist = new Normal(mean, stdDev);

        // Calculate the area to the right of the specified value
        double cumulativeDist = normalDist.CumulativeDistribution(value);
        // Returns the upper-tail percentage. Example: a value one standard deviation above the
        // mean has a cumulative value of 0.841, giving about 15.9.
        return (100 - (float)cumulativeDist * 100);
    }

    /// <summary>
    /// obtain mean or stddev for an age range
    /// </summary>
    /// <param name="age">edad</param>
    /// <param name="index">indice parámetro</param>
    /// <param name="dev">0 mean, 1 stddev</param>
    /// <returns></returns>
    public float getOneValueByRange(int age, int index, int dev)
    {
        //READ
        IDbConnection dbconn = dbconnection.openConection();
        IDbCommand dbcmd = dbconn.CreateCommand();

        // tipo selects the row: 0 for the mean and 1 for the standard deviation, as passed in dev.
        string sqlQuery = "SELECT * FROM valoracionMarchaPatron WHERE edad = $age AND tipo = $de";
        dbcmd.CommandText = sqlQuery;
        // Same ten-year banding as getPatternValues. Example: age 34 stops at i = 40 and gives
        // band 30.
        int bdRange = 70;
        for (int i = 20; i <= 70; i += 10)
        {
            if (age < i)
            {
                bdRange = i - 10;
                break;
            }
        }

        IDbDataParameter ageV = dbcmd.CreateParameter();
        ageV.DbType = DbType.String;
        ageV.ParameterName = "age";
        ageV.Value = bdRange;
        dbcmd.Parameters.Add(ageV);//age

        IDbDataParameter deV = dbcmd.CreateParameter();
        deV.DbType = DbType.Int32;
        deV.ParameterName = "de";
        deV.Value = dev;
        dbcmd.Parameters.Add(deV);

        try
        {
            IDataReader reader = dbcmd.ExecuteReader();

            reader.Read();
            // Columns before index 4 are not parameter values, so parameter k is read from column
            // k + 4. Only the first matching row is used.
            float value = reader.GetFloat(index + 4);
            reader.Close();
            dbcmd.Dispose();
            dbconn.Close();
            return value;


        }
        catch (Exception)
        {
            dbconn.Close();

            // Any thrown exception returns 0.
            return 0; //value with no connection
        }
        
    }


    /// <summary>
    /// Get string Header
    /// </summary>
    /// <returns></returns>
    string getHeader()
    {

        //READ
        IDbConnection dbconn = dbconnection.openConection();
        IDbCommand dbcmd = dbconn.CreateCommand();

        // Reads column names from one norm row with fixed age 10 and tipo 0; only the names are
        // used, not the values.
        string sqlQuery = "SELECT * FROM valoracionMarchaPatron WHERE edad = 10 AND tipo = 0";
        dbcmd.CommandText = sqlQuery;

        IDataReader reader;
        // This local hides the header field, which this method leaves unchanged.
        string header = "";

        try
        {
            reader = dbcmd.ExecuteReader();
            reader.Read();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Columns whose names contain Izq or Der are left out, and the rest are joined
                // with a trailing semicolon. On failure an empty string is returned.
                if (!(reader.GetName(i).Contains("Izq") || reader.GetName(i).Contains("Der")))
                {
                    header += (reader.GetName(i) + ";");
                }
            }
            dbconn.Close();
            return header;

        }
        catch (Exception)
        {
            dbconn.Close();
            

            return ""; //value with no connection
        }
    }

    /// <summary>
    /// Population standard deviation (divide by N) of resultsList[count] across the repetitions of
    /// exercise 0, around the given mean. With no repetitions it is NaN.
    /// </summary>
    float CalculateTypicalDeviation(float mean, int count)
    {
        float sum = 0;
        foreach (ResultsGait resultsGait in Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList)
        {
            sum += Mathf.Pow((resultsGait.resultsList[count] - mean), 2);
        }
        sum /= Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList.Count;
        return Mathf.Sqrt(sum);
    }

    /// <summary>
    /// Same calculation over an array; an empty array gives NaN.
    /// </summary>
    float CalculateTypicalDeviation(float mean, float[] data)
    {
        float sum = 0;
        foreach (float d in data)
        {
            sum += Mathf.Pow((d - mean), 2);
        }
        sum /= data.Length;
        return Mathf.Sqrt(sum);
    }

    /// <summary>
    /// Drop down de cada una de las sesiones guardadas
    /// </summary>
    void ActualizarDropDown()
    {
        Patient user = Game_settings.game_Settings.patientActive;
        Session sesionActual = getSession(user.idPatient, Game_settings.game_Settings.session);
        List<Session> currentSesions = getListSession(user.idPatient);
        var ops = new List<string>();
        //Dropdown ordnear las sesiones por predeterminado
        int i = 0;
        // Finds the current session, moves it to the front and removes it from the list. The break
        // right after RemoveAt ends the loop before the changed list is enumerated further.
        foreach (Session s in currentSesions)
        {
            if (s.idSession == sesionActual.idSession)
            {
                listaSesionesReorganizada.Add(s);
                ops.Add(sesionActual.date);
                currentSesions.RemoveAt(i);
                break;
            }
            i++;
        }
        // The remaining sessions follow in database order. If the current session is not found,
        // all sessions are listed in that order.
        foreach (Session s in currentSesions)
        {
            listaSesionesReorganizada.Add(s);
            ops.Add(s.date);
        }
        // AddOptions appends to whatever options the dropdown already holds.
        dSesiones.AddOptions(ops);
    }

    /// <summary>
    /// Cambiar paneles principales (Izquierda y derecha, con posibilidad de exportar a pdf y csv)
    /// </summary>
    /// <param name="index"></param>
    public void ChangePanel(int index)
    {
        // Panels without their own sprite keep the current background.
        if (index < panelsSprites.Length)
        {
            panelImage.sprite = panelsSprites[index];
        }
        // All panels are hidden, then only panelsGO[index] is shown.
        foreach (GameObject panel in panelsGO)
        {
            panel.SetActive(false);
        }
        panelsGO[index].SetActive(true);
        currentPanel = index;

    }
    public void ChangePanelAdd(int index)
    {
        // Steps through panels 2 to Length - 1 and wraps at both ends. Example: with six panels, 5
        // + 1 wraps to 2 and 2 - 1 wraps to 5.
        currentPanel += index;
        if (currentPanel >= panelsGO.Length)
        {
            currentPanel = 2;
        }
        if (currentPanel < 2)
        {
            currentPanel = panelsGO.Length - 1;
        }
        // The stepped panels all use sprite 2.
        panelImage.sprite = panelsSprites[2];
        foreach (GameObject panel in panelsGO)
        {
            panel.SetActive(false);
        }
        panelsGO[(currentPanel)].SetActive(true);
    }

    /// <summary>
    /// Al seleccionar un elemento del dropdown recargar la pantalla con los nuevos datos
    /// </summary>
    /// <param name="i"></param>
    public void dropDownSelect(int i)
    {

        // Reloading the scene runs Start again with the chosen session id.
        Game_settings.game_Settings.session = listaSesionesReorganizada[i].idSession;
        SceneManager.LoadScene("S6Resultados");
    }
    /// <summary>
    /// obtener sesiones de un paciente de la base de datos
    /// </summary>
    /// <param name="idPatient">id del paciente</param>
    /// <returns></returns>
    public static List<Session> getListSession(int idPatient)
    {
        // Each session helper opens its own connection and closes it after the DAO call.
        IDbConnection dbconn = dbconnection.openConection();

        SessionDAO daoSession = new SessionDAO(dbconn);
        List<Session> list = daoSession.getAllfromOneUser(idPatient);
        dbconn.Close();
        return list;
    }

    /// <summary>
    /// Obetner sesión de un paciente de la base de datos
    /// </summary>
    /// <param name="idPatient">id del paciente</param>
    /// <param name="idSession">id de la sesión</param>
    /// <returns></returns>
    public static Session getSession(int idPatient, int idSession)
    {
        IDbConnection dbconn = dbconnection.openConection();

        SessionDAO daoSession = new SessionDAO(dbconn);
        Session session = daoSession.getOne(idSession, idPatient);
        dbconn.Close();
        return session;
    }

    /// <summary>
    /// añadir comentario a la sesión actual
    /// </summary>
    /// <param name="comment">comentario a añadir</param>
    public void addComment(string comment)
    {
        IDbConnection dbconn = dbconnection.openConection();

        SessionDAO daoSession = new SessionDAO(dbconn);
        daoSession.addComment(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session, comment);
        dbconn.Close();
    }

    private void checkExerciseFinished()
    {
        // The mobility button is enabled when any of exercises 0 to 4 has data, and greyed out
        // otherwise.
        if (exerciseDone[0] == true ||
            exerciseDone[1] == true ||
            exerciseDone[2] == true ||
            exerciseDone[3] == true ||
            exerciseDone[4] == true)
        {
            buttonMovility.interactable = true;
            buttonMovility.GetComponentInChildren<TMP_Text>().color = new Color(231f / 255f, 20f / 255f, 112f / 255f);//#e71470
        }
        else
        {
            buttonMovility.interactable = false;
            buttonMovility.GetComponentInChildren<TMP_Text>().color = new Color(0.52f, 0.52f, 0.52f);//#858585
        }

        // The NoseTarget button follows exercise 5 alone.
        if (exerciseDone[5] == true)
        {
            buttonNoseTarget.interactable = true;
            buttonNoseTarget.GetComponentInChildren<TMP_Text>().color = new Color(231f / 255f, 20f / 255f, 112f / 255f);//#e71470
        }
        else
        {
            buttonNoseTarget.interactable = false;
            buttonNoseTarget.GetComponentInChildren<TMP_Text>().color = new Color(0.52f, 0.52f, 0.52f);//#858585
        }

    }
    public void printCsvValoration()
    {

        string date = getSession(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session).date;
        // Backslashes, slashes and colons in the session date become underscores so the date can
        // be part of a file name.
        date = date.Replace('\\', '_');
        date = date.Replace('/', '_');
        date = date.Replace(':', '_');
        string nombre = Game_settings.game_Settings.patientActive.name + "_Assessment_" + date + ".csv";
        string fileLocation = "C:/SELDELOR/Gait/Reports_Excel";
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }
        // Any earlier file with the same name is deleted, so each export starts empty.
        if (File.Exists(fileLocation + "/" + nombre))
        {
            File.Delete(fileLocation + "/" + nombre);
        }
        FileStream file = new FileStream(fileLocation + "/" + nombre, FileMode.OpenOrCreate);
        string[] multiLang = MultilanguageManager.multilanguageManager.GetTexts();
        // The label shown to the user joins the second-to-last translated string with the folder.
        string filepath = multiLang[multiLang.Length - 2] + " " + fileLocation;
        textToFill[0].text = filepath;

        StreamWriter writer = new StreamWriter(file, Encoding.Default);

        header = MultilanguageManager.multilanguageManager.GetTexts("CSV");

        writer.WriteLine(header);

        // One row per repetition number, up to the largest repetition count of any exercise.
        int maxCount = GetExerciseWithMaxReps();
        for (int repNum =0; repNum < maxCount; repNum++)
        {
            // Each row starts with four empty cells.
            string resultRep = " ; ; ; ;";
            // The last two exercises are left out of the CSV.
            for (int exNum = 0; exNum < Game_settings.game_Settings.gs_exercise_results.Length - 2; exNum++)
            {
                if (repNum < Game_settings.game_Settings.gs_exercise_results[exNum].resultRepetitionList.Count)
                {
                    foreach (float result in Game_settings.game_Settings.gs_exercise_results[exNum].resultRepetitionList[repNum].resultsList)
                    {
                        resultRep += (result + ";");
                    }
                }
                else
                {
                    // An exercise without this repetition is padded with numResultsReal[exNum]
                    // blank cells so later exercises stay in their columns.
                    for(int j=0; j < numResultsReal[exNum]; j ++ )
                    {
                        resultRep += " ;";
                    }
                }
            }

            writer.WriteLine(resultRep);

        }
        //final texts patient data
        patientData = Game_settings.game_Settings.patientActive.name + ";" +
            Game_settings.game_Settings.patientActive.birthdate + ";" +
            Game_settings.game_Settings.patientActive.weight + ";" +
            Game_settings.game_Settings.patientActive.height;
        // A final row holds the name, birthdate, weight and height.
        writer.WriteLine(patientData);

        writer.Flush();
        writer.Close();

        // Opens the finished file with the program the system associates with .csv files.
        Process.Start(fileLocation + "/" + nombre);
    }

    int GetExerciseWithMaxReps()
    {
        // Returns the largest repetition count over all exercises, not an exercise index; 0 when
        // none has repetitions.
        int maxValue = 0;
        for (int i=0; i< Game_settings.game_Settings.gs_exercise_results.Length; i++)
        {
            if (Game_settings.game_Settings.gs_exercise_results[i].resultRepetitionList.Count > maxValue)
                maxValue = Game_settings.game_Settings.gs_exercise_results[i].resultRepetitionList.Count;
        }

        return maxValue;
    }


    public void buttonPrintValoration(int index)
    {

        // The occluder and the hidden chart buttons keep these UI parts out of the captures.
        Oclusion.SetActive(true);
        foreach (GameObject g in chartButtons)
        {
            g.SetActive(false);
        }
        // After all captures, the callback restores the UI, shows the saved popup with the target
        // folder and starts building the PDF from the image paths.
        StartCoroutine(TakeScreenShot((string[] result) =>
        {
            foreach (GameObject g in chartButtons)
            {
                g.SetActive(true);
            }
            Oclusion.SetActive(false);
            popupSaved.SetActive(true);
            var multilang = MultilanguageManager.multilanguageManager.GetTexts();
            string filepath = multilang[multilang.Length - 2] + " C:/SELDELOR/Gait/Reports_PDF";
            textToFill[0].text = filepath;
            StartCoroutine(ShowsReportPosturography(Game_settings.game_Settings.patientActive, result));

            //MANDAR A PDF

        }));
    }

    Texture2D Resize(Texture2D texture2D, int targetX, int targetY)
    {
        // Scales the texture on the GPU and reads it back.
        RenderTexture rt = new RenderTexture(targetX, targetY, 24);
        // The temporary target is made active so ReadPixels copies from it; afterwards active is
        // reset and the target is released.
        RenderTexture.active = rt;
        Graphics.Blit(texture2D, rt);
        Texture2D result = new Texture2D(targetX, targetY);
        result.ReadPixels(new Rect(0, 0, targetX, targetY), 0, 0);
        result.Apply();
        RenderTexture.active = null;
        rt.Release();
        return result;
    }

    IEnumerator TakeScreenShot(Action<string[]> callback)
    {
        Oclusion.SetActive(true);
        // Six panels are captured, so panelsGO must hold at least six.
        string[] paths = new string[6];
        Texture2D[] bmps = new Texture2D[6];

        for (int i = 0; i < bmps.Length; i++)
        {
            // Each panel is shown, PDFCamera is pointed at a fresh screen-sized target, and a
            // one-second wait lets it render before the read-back.
            ChangePanel(i);

            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
            rt.Create();
            PDFCamera.targetTexture = rt;
            yield return new WaitForSeconds(1);

            Texture2D newScreenshot = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);

            // ReadPixels copies from the active render texture, so the camera target is made
            // active first.
            RenderTexture.active = rt;
            newScreenshot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            newScreenshot.Apply();
            bmps[i] = newScreenshot;


            if (newScreenshot != null)
            {
                // The capture is cropped to the screenshot limits, then scaled to 1840 pixels
                // wide, keeping the aspect ratio. Example: a 920 by 600 crop has a ratio of about
                // 1.53 and becomes 1840 by 1200.
                Texture2D sliced = SliceTexture(newScreenshot);
              
                float texImageRatio = (float)sliced.width / sliced.height;


                //definimqos una anchura que nos interesa
                //desde esta altura calculamos la proporción de la imagen con la altura nueva escalada.

                int newWidth = 1840;
                int newHeight = (int)(newWidth / texImageRatio);

                sliced = Resize(sliced, newWidth, newHeight);
                // SaveTextureAsJPG also releases and clears PDFCamera's target, so the next pass
                // starts with a new one.
                paths[i] = SaveTextureAsJPG(sliced, Application.persistentDataPath + "/Imagenes/", i + "_image");
            }
        }

        // Panel 0 is shown again before the paths go to the callback.
        ChangePanel(0);
        callback(paths);

        yield return null;
    }



    /// <summary>
    /// panelType 1 is true when any of exercises 0 to 4 has data, and 2 when exercise 5 has; other
    /// values give false.
    /// </summary>
    bool checkExerciseFinishd(int panelType)
    {

        switch (panelType)
        {
            case 1:
                if (exerciseDone[0] == true ||
                    exerciseDone[1] == true ||
                    exerciseDone[2] == true ||
                    exerciseDone[3] == true ||
                    exerciseDone[4] == true)
                {
                    return true;
                }
                break;
            case 2:
                if (exerciseDone[5] == true)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    public Texture2D SliceTexture(Texture2D sourceTex)
    {

        // Both limit transforms are projected with the main camera: limit 0 gives the left and
        // lower edge, and limit 1 the right and upper edge, in screen pixels with y growing
        // upward.
        int left = (int)Camera.main.WorldToScreenPoint(screenshotLimits[0].position).x;
        int right = (int)Camera.main.WorldToScreenPoint(screenshotLimits[1].position).x;

        int up = (int)Camera.main.WorldToScreenPoint(screenshotLimits[0].position).y;
        int down = (int)Camera.main.WorldToScreenPoint(screenshotLimits[1].position).y;

        // Size of the crop. Example: left 100, right 1020, up 50 and down 650 give 920 by 600.
        int newWidthToScreenshootWithScreenFactor = right - left;
        int newHeightToScreenshootWithScreenFactor = down - up;

        Texture2D res = new Texture2D(newWidthToScreenshootWithScreenFactor, newHeightToScreenshootWithScreenFactor);
        // Copies pixel by pixel, shifting the crop so it starts at (0, 0) in the result.
        for (int y = up; y < down; y++)
            for (int x = left; x < right; x++)
                res.SetPixel(x - left, y - up, sourceTex.GetPixel(x, y));

        res.Apply();
        return res;


    }

    public string SaveTextureAsJPG(Texture2D _texture, string _fullPath, string name)
    {
        // Encodes the texture as JPG, creates the folder if needed and writes name.jpg, replacing
        // any file of that name.
        byte[] _bytes = _texture.EncodeToJPG();


        if (!Directory.Exists(_fullPath))
            Directory.CreateDirectory(_fullPath);

        File.WriteAllBytes((_fullPath + name + ".jpg"), _bytes);

        // Releasing here relies on the pixels having already been read from PDFCamera's target, as
        // TakeScreenShot does before calling.
        PDFCamera.targetTexture.Release();
        PDFCamera.targetTexture = null;
        return _fullPath + name + ".jpg";
    }


    IEnumerator ShowsReportPosturography(Patient user, string[] paths)
    {
        string userName = user.name;

        ////FOR PDF PURPOSES the following characters are not NOT ALLOWED ON FILENAME ==> \ / : 
        string date = getSession(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session).date.Replace(' ', '-');

        // Spaces become dashes, and backslashes, slashes and colons become underscores, for the
        // PDF file name.
        date = date.Replace('\\', '_');
        date = date.Replace('/', '_');
        date = date.Replace(':', '_');
        string nombre = userName + "_Assessment_" + date + ".pdf";
        string fileLocation = "C:/SELDELOR/Gait/Reports_PDF";
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }
        pdfBuilder builder = GetComponent<pdfBuilder>();
        string backgroundPath = Application.streamingAssetsPath + "/MediaUpperlimb/background.jpg";
        string savePDFPath = fileLocation + "/" + nombre;
        // pdfDone is cleared before building, so the wait below ends only once this build is
        // reported done.
        pdfDone = false;
        // The builder gets the media folder, the exercise flags, the six image paths, a background
        // image and the output path.
        builder.buildPDFPosturography(Application.streamingAssetsPath + "/MediaUpperlimb", exerciseDone, paths, backgroundPath, savePDFPath);
        string pathfile = "file:" + savePDFPath;

        try
        {
            // Opening with OpenOrCreate creates an empty file if the builder has not written one
            // yet; the result is not used here.
            IsFileLocked(savePDFPath);

        }
        catch (IOException ex)///Ha habido un problema al comprobar si la extensión estaba cerrada.
        {
            Debug.Log(ex);
        }

        // This class only ever sets pdfDone to false, so the loop relies on another component
        // setting it to true; it checks every two seconds.
        while (pdfDone == false)
        {
            yield return new WaitForSeconds(2);
        }

        // Opens the PDF through a file: URL with the system's default viewer.
        Application.OpenURL(pathfile);

    }

    private bool IsFileLocked(string filename)
    {
        bool returnValue = false;

        try
        {
            // Exclusive open: an IOException means another process holds the file.
            File.Open(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None).Close();
        }
        catch (IOException)
        {
            returnValue = true; //file is locked
        }

        return returnValue;
    }

    /// <summary>
    /// Writes RAW data of all the joints from te active exercise
    /// </summary>
    public void PrintRawData()
    {
        // Same file-name cleanup as the assessment CSV, with _Joints_ in the name.
        string date = getSession(Game_settings.game_Settings.patientActive.idPatient, Game_settings.game_Settings.session).date;
        date = date.Replace('\\', '_');
        date = date.Replace('/', '_');
        date = date.Replace(':', '_');
        string nombre = Game_settings.game_Settings.patientActive.name + "_Joints_" + date + ".csv";
        string fileLocation = "C:/SELDELOR/Gait/Reports_RawData";
        if (!Directory.Exists(fileLocation))
        {
            Directory.CreateDirectory(fileLocation);
        }
        if (File.Exists(fileLocation + "/" + nombre))
        {
            File.Delete(fileLocation + "/" + nombre);
        }
        FileStream file = new FileStream(fileLocation + "/" + nombre, FileMode.OpenOrCreate);
        string[] multiLang = MultilanguageManager.multilanguageManager.GetTexts();
        string filepath = multiLang[multiLang.Length - 2] + " " + fileLocation;
        textToFill[0].text = filepath;

        StreamWriter writer = new StreamWriter(file, Encoding.Default);

        header = MultilanguageManager.multilanguageManager.GetTexts("CSVRAW");

        writer.WriteLine(header);

        // Each repetition of exercise 0 writes its cameraData as it is, with no separator added
        // between repetitions.
        foreach(ResultsGait results in Game_settings.game_Settings.gs_exercise_results[0].resultRepetitionList)
        {
            writer.Write(results.cameraData);
        }

  

        writer.Flush();
        writer.Close();

        // Opens the file with the system's default program for it.
        Process.Start(fileLocation + "/" + nombre);
    }


}
