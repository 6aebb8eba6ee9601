/*
 * Fits a trend line to a series by pairing each value with its 1-based position; for example,
 * values 5 and 7 become points (1, 5) and (2, 7).
 */
using System.Collections.Generic;


public class Statistics {

    //Sample trend line
    public Trendline CalculateLinearRegression(float[] values){

        List<float> YLine = new List<float>();
        List<float> XLine = new List<float>();

        for (int i = 0; i < values.Length; i++) {
            YLine.Add(values[i]);
            XLine.Add(i + 1);
        }

        Trendline regression = new Trendline(YLine, XLine);

        return regression;
    }

}
