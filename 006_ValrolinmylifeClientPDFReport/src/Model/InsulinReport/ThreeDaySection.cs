/*
 * An immutable value that holds one three-day section of the insulin report chart as SVG text. It
 * also carries the section's width, height and vertical offset for placing it on the page.
 */
namespace Valrolin.mylife.Client.PDFReport.Model.InsulinReport
{
    readonly struct ThreeDaySection
    {
        public ThreeDaySection(int width, int height, int yOffset, string stringifiedSvgChartSection)
        {
            Width = width;
            Height = height;
            YOffset = yOffset;
            StringifiedSvgChartSection = stringifiedSvgChartSection;
        }

        public int Width { get; }
        public int Height { get; }
        public int YOffset { get; }
        public string StringifiedSvgChartSection { get; }
    }
}
