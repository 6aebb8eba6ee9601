using System.Collections.Generic;

/// <summary>
/// Least-squares line through the points (xAxisValues[i], y[i]).
/// </summary>
public class Trendline {

    public float Slope;
    public List<float> xAxisValues;

    public Trendline(List<float> yAxisValues, List<float> xAxisValues)
    {
        this.xAxisValues = xAxisValues;
        int n = yAxisValues.Count;
        float sumX = 0, sumY = 0, sumXY = 0, sumXX = 0;
        for (int i = 0; i < n; i++)
        {
            sumX += xAxisValues[i];
            sumY += yAxisValues[i];
            sumXY += xAxisValues[i] * yAxisValues[i];
            sumXX += xAxisValues[i] * xAxisValues[i];
        }
        float denominator = n * sumXX - sumX * sumX;
        // One point, or none, has no slope.
        Slope = denominator == 0 ? 0 : (n * sumXY - sumX * sumY) / denominator;
    }
}
