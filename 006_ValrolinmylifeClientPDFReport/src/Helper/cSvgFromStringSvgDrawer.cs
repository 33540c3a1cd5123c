/*
 * Draws an SVG string onto a SkiaSharp canvas, scaled from the SVG's stated size to the space
 * allowed. The scale is either per axis or one shared scale that keeps the aspect ratio.
 */
using SkiaSharp;
using Svg.Skia;
using System.IO;
using System.Text;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
	internal class cSvgFromStringSvgDrawer : iSvgChartDrawer
	{
		/// <summary>
		/// When true, both axes use the smaller of the two scales, so the image keeps its
		/// proportions and fits both limits.
		/// </summary>
		bool mbUseEqualXandYScale = false;
		public cSvgFromStringSvgDrawer()
		{
			mbUseEqualXandYScale = false;
		}

		public cSvgFromStringSvgDrawer(bool pbUseEqualXandYScale)
		{
			mbUseEqualXandYScale = pbUseEqualXandYScale;
		}

		public void DrawSvg(SKCanvas poPageCanvas, float pfAllowedWidthForChart, float pfAllowedHeightForChart, float pfWidthOfImageFromSvg, float pfHeightOfImageFromSvg, string ptSvg)
		{
			// Zero source sizes are rejected before they are used as divisors, and nothing is
			// drawn in these cases.
			if (string.IsNullOrEmpty(ptSvg) || poPageCanvas == null || pfWidthOfImageFromSvg == 0 || pfHeightOfImageFromSvg == 0)
			{
				return;
			}
			// Fully transparent rgba attribute values are rewritten to "none" before parsing.
			string lsTestSvg = ptSvg.Replace("\"rgba(0,0,0,0)\"", "\"none\"");
			using (MemoryStream loMemoryStream = new MemoryStream(Encoding.BigEndianUnicode.GetBytes(lsTestSvg)))
			{
				var loSvg = new SKSvg();
				var loImage = loSvg.Load(loMemoryStream);
				if (loImage != null)
				{
					poPageCanvas.Save();
					//Fix Values
					float lfXScale = pfAllowedWidthForChart / pfWidthOfImageFromSvg;
					float lfYScale = pfAllowedHeightForChart / pfHeightOfImageFromSvg;
					if (mbUseEqualXandYScale)
					{
						// For example, 400x300 allowed and a 200x100 source give scales 2 and 3;
						// with equal scaling both become 2.
						lfXScale = lfYScale = global::System.Math.Min(lfXScale, lfYScale);
					}
					var loMatrix = SKMatrix.MakeScale(lfXScale, lfYScale);
					poPageCanvas.DrawPicture(loImage, ref loMatrix);
					poPageCanvas.Restore();
				}
				loSvg.Dispose();
				loImage?.Dispose();
			};
		}
	}
}
