/*
 * Holds the XML nodes and size of one daily chart in the insulin report. It keeps a root node,
 * optional series and donut nodes, and a width, height and vertical offset that are fixed once
 * built.
 */
using System.Xml;

namespace Valrolin.mylife.Client.PDFReport.Model.InsulinReport
{
    class DailyChart
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public int YOffset { get; private set; }

        public DailyChart(XmlNode rootNode, XmlNode seriesNode, XmlNode donutNode, int width, int height, int yOffset)
        {
            Width = width;
            Height = height;
            YOffset = yOffset;
            RootNode = rootNode;
            DonutNode = donutNode;
            SeriesNode = seriesNode;
        }

        /// <summary>
        /// This shorter constructor leaves SeriesNode and DonutNode null, so code reading charts
        /// built this way must allow for that.
        /// </summary>
        public DailyChart(XmlNode rootNode, int width, int height, int yOffset) : this(rootNode, null, null, width,
            height, yOffset)
        {
        }

        public XmlNode RootNode { get; }
        public XmlNode SeriesNode { get; }
        public XmlNode DonutNode { get; }
    }
}
