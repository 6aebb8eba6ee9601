/*
 * Builds a synthetic signal of four rise-and-fall segments, tagged left and right in turn, and
 * plots it against two reference curves read from a SQLite table. Start fills fullData and the
 * four index lists. SetChart then cuts fullData into per-side cycles, averages each side in
 * DrawData and adds the reference rows from getPatternValues. Every drawn series has 100 points,
 * so all curves share one x axis.
 */
using UnityEngine;
using System.Data;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.Linq;


public class DataTester : MonoBehaviour
{

    public List<float> fullData;

    public ChartUtil.Chart[] chart;

    // Start is called before the first frame update
    void Start()
    {
        // Random.Range(int, int) excludes its upper bound, so this gives 15 to 44 samples per
        // segment, the same for all four segments.
        int totalsteps = Random.Range(60, 180) / 4;

        ChartUtil.Series series1 = new ChartUtil.Series();

        List<int>[] indexes = new List<int>[4];

        bool rightStep = false;


        for (int j = 0; j < 4; j++)
        {
            float num = 0;

            float extra = Random.Range(0.00025f, 0.0003f);
            bool start = false;
            for (int i = 0; i < totalsteps; i++)
            {
                // With totalsteps = 15, i from 0 to 7 adds extra eight times and i from 8 to 14
                // subtracts it seven times, so a segment ends one step above zero.
                if (i <= totalsteps / 2)
                {
                    num += extra;
                }
                else
                {
                    num -= extra;
                }

                if (i < totalsteps - 1)//Pisada
                {
                    // Only the first sample of a segment sets start, and it records that sample's
                    // global index in the side's Despegue list.
                    if (start is false)
                    {
                        start = true;
                        if (rightStep is false)
                        {
                            indexLDespegue.Add(series1.data.Count);
                        }
                        else
                        {
                            indexRDespegue.Add(series1.data.Count);
                        }
                    }
                }
                else//despegue
                {
                    // At the last sample the closing index is stored and the side flips, so
                    // segments 0 and 2 are left and segments 1 and 3 are right.
                    if (start is true)
                    {
                        start = false;
                        if (rightStep is false)
                        {
                            indexL.Add(series1.data.Count);
                        }
                        else
                        {
                            indexR.Add(series1.data.Count);
                        }
                        rightStep = !rightStep;
                    }
                }

                // series1 only supplies the running count used as the global index, so the indices
                // match positions in fullData only when fullData is empty before Start.
                series1.data.Add(new ChartUtil.Data(num, series1.data.Count));

                fullData.Add(num);

            }
        }
        // The slot order matters because getCycles reads starts from slots 2 and 3 and ends from
        // slots 0 and 1. With totalsteps = 15, left gets starts [0, 30] and ends [14, 44].
        indexes[0] = indexL;
        indexes[1] = indexR;
        indexes[2] = indexLDespegue;
        indexes[3] = indexRDespegue;

        SetChart(indexes, fullData.ToArray(), chart[0]);
    }
    public List<int> indexL = new List<int>();
    public List<int> indexLDespegue = new List<int>();
    public List<int> indexR = new List<int>();
    public List<int> indexRDespegue = new List<int>();


    private void SetChart(List<int>[] indexes, float[] data, ChartUtil.Chart chart)
    {

        chart.chartOptions.plotOptions.lineChartOption.enableShade = false;

        List<float[]>[] cycles = getCycles(indexes, fullData.ToArray());

        // The two reference rows come from age band 10. Row 0 is drawn before the side means and
        // row 1 after them. If the query fails, the null result makes dataAge[0] throw.
        List<float[]> dataAge = getPatternValues(10, "caderaIzq");
        List<float[]> list = new List<float[]>();
        list.Add(dataAge[0]);

        DrawData(list, chart, false);



        DrawData(cycles[0], chart, true);

        DrawData(cycles[1], chart, true);

        List<float[]> list2 = new List<float[]>();
        list2.Add(dataAge[1]);

        DrawData(list2, chart, false);

        chart.chartOptions.plotOptions.lineChartOption.enableShade = true;

        chart.UpdateChart();

        // Moves and flattens the first shade object that the update created. This throws if the
        // chart has no LineChartShade child.
        chart.GetComponentsInChildren<ChartUtil.LineChartShade>()[0].GetComponent<RectTransform>().localPosition = new Vector3(0, 65, 0);

        chart.GetComponentsInChildren<ChartUtil.LineChartShade>()[0].GetComponent<RectTransform>().localScale = new Vector3(1.0f, 0.6f, 1.0f);
    }



    private List<float[]>[] getCycles(List<int>[] indexes, float[] data)
    {
        List<float[]> leftStepCycle = getFootCycle(indexes, data, 2, 0);

        List<float[]> rightStepCycle = getFootCycle(indexes, data, 3, 1);


        List<List<float[]>> cyclesList = new List<List<float[]>>();
        cyclesList.Add(leftStepCycle);
        cyclesList.Add(rightStepCycle);

        return cyclesList.ToArray();
    }


    /// <summary>
    /// Pairs the i-th start with the i-th end and leaves out the end sample, so a segment of 15
    /// samples yields 14 values. The end list needs at least as many entries as the start list.
    /// </summary>
    private List<float[]> getFootCycle(List<int>[] indexes, float[] data, int startIndex, int endIndex)
    {
        List<float[]> cycles = new List<float[]>();
        for (int i = 0; i < (indexes[startIndex].Count); i++)
        {
            List<float> temp = new List<float>();
            for (int j = indexes[startIndex][i]; j < indexes[endIndex][i]; j++)
            {
                temp.Add(data[j]);
            }
            cycles.Add(temp.ToArray());
        }

        return cycles;
    }



    /// <summary>
    /// Copies both endpoints and linearly interpolates the rest. With 14 source values and n = 100,
    /// i = 50 gives a position of 650/99 ≈ 6.57, so the result is s[6] + 0.57·(s[7] − s[6]). When n
    /// &gt; 2, the source needs at least two values.
    /// </summary>
    private float[] Resample(float[] source, int n)
    {
        int sourceLength = source.Length;
        float[] result = new float[n];

        // Asignar el primer y último valor
        result[0] = source[0];
        result[n - 1] = source[sourceLength - 1];

        // Interpolación
        for (int i = 1; i < n - 1; i++)
        {
            // Calcular la posición en el array original
            float position = i * (float)(sourceLength - 1) / (n - 1);

            // Las posiciones en el array original
            int indexBefore = (int)position;

            // Interpolación lineal
            result[i] = source[indexBefore] + (source[indexBefore + 1] - source[indexBefore]) * (position - indexBefore);
        }
        return result;
    }

    /// <summary>
    /// With mean set, each array is resampled to 100 points and averaged pointwise into one series.
    /// Otherwise the arrays are joined end to end, with x counting on. An empty list with mean set
    /// divides zero by zero and gives NaN points.
    /// </summary>
    private void DrawData(List<float[]> data, ChartUtil.Chart chart, bool mean)
    {
        ChartUtil.Series temp = new ChartUtil.Series();

        float[] avgValues = new float[100];

        foreach (var item in data)
        {
            if (mean == true)
            {
                float[] resampled = Resample(item, 100);

                for (int i = 0; i < avgValues.Length; i++)
                {
                    avgValues[i] += resampled[i];
                }
            }
            else
            {

                for (int i = 0; i < item.Length; i++)
                {
                    temp.data.Add(new ChartUtil.Data(item[i], temp.data.Count));
                }
            }

        }
        if (mean == true)
        {
            for (int i = 0; i < avgValues.Length; i++)
            {
                avgValues[i] /= data.Count;
                temp.data.Add(new ChartUtil.Data(avgValues[i], temp.data.Count));
            }
        }


        chart.chartData.series.Add(new ChartUtil.Series());

        // colorIndex equals the series' position, so the colours follow the drawing order.
        chart.chartData.series[chart.chartData.series.Count - 1].colorIndex = chart.chartData.series.Count - 1;

        chart.chartData.series[chart.chartData.series.Count - 1].data = temp.data;


        chart.UpdateChart();

    }


    /// <summary>
    /// Reads two rows from the given column. Each row is a ';'-separated list of floats and is
    /// resampled to 100 points. Any failure, such as fewer than two rows or a value that can't be
    /// parsed, closes the connection and returns null.
    /// </summary>
    public List<float[]> getPatternValues(int age, string name)
    {
        int patternAge = 70;
        // Rounds the age down to its decade between 10 and the last band, 70: 37 gives 30, under
        // 20 gives 10, 70 or more gives 70.
        for (int i = 20; i <= 70; i = i + 10)
        {
            if (age < i)
            {
                patternAge = i - 10;
                break;
            }
        }


        IDbConnection dbconn = dbconnection.openConection();
        IDbCommand dbcmd1 = dbconn.CreateCommand();
        // The column name is wrapped in double quotes with inner quotes doubled, and the age goes
        // in as an integer.
        string sql = string.Format("SELECT \"{0}\" FROM valoracionMarchaGraficasPatron WHERE edad = {1}", (name ?? string.Empty).Replace("\"", "\"\""), patternAge);
        dbcmd1.CommandText = sql;
        try
        {
            IDataReader reader = dbcmd1.ExecuteReader();
            List<float[]> returnedPatterns = new List<float[]>();
            for (int i = 0; i < 2; i++)
            {
                reader.Read();
                List<float> temp = new List<float>();
                string stringPattern = reader.GetString(0);
                Debug.Log(reader.GetString(0));
                foreach (string value in stringPattern.Split(';'))
                {
                    temp.Add(float.Parse(value));
                }
                returnedPatterns.Add(Resample(temp.ToArray(), 100));
            }


            reader.Close();
            dbcmd1.Dispose();
            dbconn.Close();
            return returnedPatterns;
        }
        catch (System.Exception)
        {
            dbconn.Close();
            return null;
        }

    }

}
