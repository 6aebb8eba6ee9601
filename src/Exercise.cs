/*
 * Keeps the per-repetition results of one exercise and derives from them a per-parameter average
 * and a copy of the latest repetition. Other code adds to resultRepetitionList and sets repDone;
 * Average and GetLast only read the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Exercise
{
    //Cada pantalla de desplazamiento frontal(D) y desplazamiento lateral(LS) tendra tantos resultados como repeticiones se realicen de cada ejercicio
    public List<ResultsGait> resultRepetitionList;
    public int id_exercise;
    public string name;

    public bool repDone;

    public Exercise(int id_exercise) {
        resultRepetitionList = new List<ResultsGait>();
        this.id_exercise = id_exercise;
        this.name = Game_settings.game_Settings.getExerciseName(id_exercise);
    }

    /// <summary>
    /// Sums each parameter over the counted repetitions and divides by how many of them were above
    /// zero, so zeros stay out of the mean: [2,0] and [4,6] give sums [6,6], counts [2,1] and a
    /// result of [3,6]. The length comes from the first repetition, so no counted repetition may
    /// have more entries than it.
    /// </summary>
    public List<float> Average(bool removeLastRepetition)
    {
        List<float> av = new List<float>();
        if (resultRepetitionList.Count > 0)
        {
            float[] counter = new float[resultRepetitionList[0].resultsList.Count];
            int count = 0;
            // Dropping the last repetition when only one is stored gives count 0 and an empty
            // result, the same as an empty repetition list.
            if (removeLastRepetition)
                count = resultRepetitionList.Count - 1;
            else
                count = resultRepetitionList.Count;

            if (count > 0)
            {
                float[] res = new float[resultRepetitionList[0].resultsList.Count];
                for (int i = 0; i < count; ++i)
                {
                    ResultsGait repetition = resultRepetitionList[i];
                    for (int j = 0; j < repetition.resultsList.Count; ++j)
                    {
                        res[j] += repetition.resultsList[j];
                        if(repetition.resultsList[j] > 0)
                            counter[j]++;
                    }
                }
                for (int i = 0; i < res.Length; i++)
                {
                    if (counter[i] != 0)
                    {
                        av.Add(res[i] / counter[i]);
                    }
                    else
                    {
                        av.Add(0);
                    }
                }
            }
        }

        return av;
    }

    /// <summary>
    /// Needs at least one repetition; with none, the index Count - 1 is -1 and the list access
    /// throws.
    /// </summary>
    public float[] GetLast()
    {
        float[] arr = new float[resultRepetitionList[resultRepetitionList.Count - 1].resultsList.Count];
        ResultsGait repetition = resultRepetitionList[resultRepetitionList.Count - 1];
        for (int i = 0; i < repetition.resultsList.Count; ++i)
        {
            arr[i] = repetition.resultsList[i];
        }
        return arr;
    }

}
