/*
 * Holds a loaded SVG and/or bitmap with the rectangle from its metadata.
 */
using Svg.Skia;
using SkiaSharp;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    internal class cImageData
    {
        public SKSvg SvgImage { get; set; }

        public SKBitmap Image { get; set; }

        public SKRect ImageSize { get; set; }
    }
}
