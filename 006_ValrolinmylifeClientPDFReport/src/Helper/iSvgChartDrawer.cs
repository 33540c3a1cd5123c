/*
 * Contract for drawing SVG chart markup onto a SkiaSharp canvas within an allowed area, given the
 * image's own size.
 */
using SkiaSharp;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
    public interface iSvgChartDrawer
    {
        void DrawSvg(SKCanvas poPageCanvas, float pfAllowedWidthForChart, float pfAllowedHeightForChart, float pfWidthOfImageFromSvg, float pfHeightOfImageFromSvg, string ptSvg);
    }
}
