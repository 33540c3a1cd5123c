/*
 * Holds an integer position and size and turns them into an SKRect spanning X to X+Width and Y to
 * Y+Height.
 */
using SkiaSharp;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
	public class cPageLayoutElement : IPageLayoutElement
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public int X { get; set; }
		public int Y { get; set; }

		public SKRect AsSkRect()
		{
			return new SKRect(
				X,
				Y,
				X + Width,
				Y + Height
			);
		}
	}
}
