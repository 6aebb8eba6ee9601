using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// One repetition of the gait exercise: the raw camera data, the spatio-temporal values (also
/// kept ";"-joined in results) and the kinematic curves.
/// </summary>
[Serializable]
public class ResultsGait
{
    public int idData;
    public int idUser;
    public string cameraData;
    public string results;
    public List<float> resultsList;
    public List<ParamCinem> resultsParamCinem;
    public int repetition;
    public int session;

    public ResultsGait(int idUser, string cameraData, string results, int repetition, int session, List<float> resultsList, List<ParamCinem> resultsParamCinem)
    {
        this.idUser = idUser;
        this.cameraData = cameraData;
        this.results = results;
        this.repetition = repetition;
        this.session = session;
        this.resultsList = resultsList;
        this.resultsParamCinem = resultsParamCinem;
    }

    /// <summary>
    /// A stored row: the values are parsed back from results and the curves from their JSON.
    /// </summary>
    public ResultsGait(int idData, int idUser, string cameraData, string results, string resultsCinemJson, int repetition, int session)
        : this(idUser, cameraData, results, repetition, session, new List<float>(), JsonConvert.DeserializeObject<List<ParamCinem>>(resultsCinemJson))
    {
        this.idData = idData;
        foreach (string value in results.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            resultsList.Add(float.Parse(value, CultureInfo.InvariantCulture));
        }
    }
}
