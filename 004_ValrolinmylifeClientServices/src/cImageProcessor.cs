using System.Drawing;
using System.Drawing.Imaging;

namespace Valrolin.mylife.Client.Services
{
    public class cImageProcessor
    {
        /// <summary>
        /// Any image whose side reaches pMaxImageDimension is forced to a square of that size, so
        /// the aspect ratio is not kept.
        /// </summary>
        public static bool ProcessImageFile(string pSourcePath, string pDestinationPath, int pMaxImageDimension)
        {
            // This is created outside the try, so if loading throws there is nothing to dispose.
            Bitmap oDrawingBitmap = new Bitmap(pSourcePath);
            try
            {
                if ((oDrawingBitmap.Height >= pMaxImageDimension) || (oDrawingBitmap.Width >= pMaxImageDimension))
                {
                    Bitmap test_image = ResizeImage(oDrawingBitmap, pMaxImageDimension, pMaxImageDimension);
                    oDrawingBitmap.Dispose();//because we will change it, so no need for this particular photo. dispose this for freeing the memory
                    oDrawingBitmap = test_image;
                }
                // Saves in PNG format whatever the destination extension, because the Save
                // overload takes no format.
                oDrawingBitmap.Save(pDestinationPath);
                return true;
            }
            finally
            {
                // Disposes either the original or the resized bitmap, whichever oDrawingBitmap
                // holds at this point.
                oDrawingBitmap.Dispose();
            }
        }
        /// <summary>
        /// Scales the whole source image to fill the target rectangle; the caller owns the returned
        /// bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy replaces destination pixels and keeps source alpha instead of
                // blending it.
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors the edge pixels so high-quality scaling does not draw a
                    // faint border around the image.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }
            return destImage;
        }

        public static void SaveTextAsImage(string ptTextToBeIcon, string ptTempFilePath)
        {
            // A 1x1 bitmap exists only to get a Graphics for measuring the text.
            Bitmap bitmap = new Bitmap(1, 1);
            Graphics graphics = Graphics.FromImage(bitmap);
            // Create the Font object for the image text drawing.
            Font objFont = new Font("Arial", 48);
            // Measure the Text first to define the size of the Bitmap. The instance 
            // of graphics is used to call MeasureString method that measures the
            // string with specified font object.

            SizeF size = graphics.MeasureString(ptTextToBeIcon, objFont);
            // Create the bmpImage again with the correct size for the text 
            // and font.
            Bitmap bitmapImage = new Bitmap(bitmap, (int)size.Width, (int)size.Height);
            // Add the colors to the new bitmap.
            Graphics objGraphics = Graphics.FromImage(bitmapImage);
            // The text is drawn at the origin, so the measured size from MeasureString is the area
            // it covers.
            objGraphics.DrawString(
                ptTextToBeIcon,            //This is the text that will be added to the image
                objFont,                                // Font  The font that is used in the new image. 
                Brushes.DimGray, //Brush.. it could possible be another constant. I think the color of the used letters depends on the Patient than User :<.. for now just static color
                0, //X - Coordinate
                0 //Y - Coordinate
            );
            objFont.Dispose();

            // Flush all graphics changes to the bitmap
            objGraphics.Flush();
            objGraphics.Dispose();

            // Save new image as Bitmap            
            bitmapImage.Save(ptTempFilePath);
            // bitmap and graphics from the measuring step are not disposed here.
            bitmapImage.Dispose();
        }
    }
}
