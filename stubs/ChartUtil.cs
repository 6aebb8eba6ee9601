// Stand-in for the chart widget (ChartUtil): a renderer, so it holds the chart's data and options
// and draws nothing.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChartUtil
{
    public class Data
    {
        public float value;
        public float x;
        public Data(float value) { this.value = value; }
        public Data(float value, float x) : this(value) { this.x = x; }
        public Data(float value, float x, bool show) : this(value, x) { }
    }

    public class Series
    {
        public string name = "";
        public List<Data> data = new List<Data>();
        public bool show = true;
        public int colorIndex;
    }

    public class ChartData : MonoBehaviour
    {
        public List<string> categories = new List<string>();
        public List<Series> series = new List<Series>();
    }

    public class ChartOptions : MonoBehaviour
    {
        public class Legend { public int horizontalRows = 1; }
        public class LineChartOption { public bool enableShade; }
        public class PlotOptions { public LineChartOption lineChartOption = new LineChartOption(); }
        public class Title { public string mainTitle = ""; }
        public class YAxis { public bool autoAxisValues; public bool startFromZero = true; }

        public Legend legend = new Legend();
        public PlotOptions plotOptions = new PlotOptions();
        public Title title = new Title();
        public YAxis yAxis = new YAxis();
    }

    public class LineChartShade : MaskableGraphic { }

    public class Chart : MonoBehaviour
    {
        public ChartData chartData { get { return GetComponent<ChartData>(); } }
        public ChartOptions chartOptions { get { return GetComponent<ChartOptions>(); } }

        /// <summary>With shading on, the chart gets a child holding its shade.</summary>
        public void UpdateChart()
        {
            if (chartOptions.plotOptions.lineChartOption.enableShade && GetComponentInChildren<LineChartShade>() == null)
                new GameObject("Shade").AddComponent<LineChartShade>().transform.SetParent(transform, false);
        }
    }
}
