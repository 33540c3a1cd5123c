/*
 * A rectangle in integer page coordinates that can be turned into a SkiaSharp SKRect for drawing.
 */
using SkiaSharp;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
    public interface IPageLayoutElement
    {
        int Width { get; set; }
        int Height { get; set; }
        int X { get; set; }
        int Y { get; set; }

        SKRect AsSkRect();
    }
}
