namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Loads a device image from an absolute file path. A missing path or file gives no image.
    /// </summary>
    public class cDorbetiaDeviceToImageSourceConverter : IValueConverter
    {
        #region Implemented Interfaces

        #region IValueConverter

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value.
        ///     If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="poValue">
        ///     The value that is produced by the binding target.
        /// </param>
        /// <param name="poTargetType">
        ///     The type to convert to.
        /// </param>
        /// <param name="poParameter">
        ///     The converter parameter to use.
        /// </param>
        /// <param name="poCulture">
        ///     The culture to use in the converter.
        /// </param>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            string tImagePath = poValue as string;

            // File.Exists returns false for null or empty text, so a value that is not a string
            // also yields null.
            if (!File.Exists(tImagePath))
            {
                return null;
            }

            // The bitmap loads from the file URI as an absolute path. A relative path passes
            // File.Exists but would make this Uri constructor throw.
            BitmapImage lBitmap = new BitmapImage(new Uri(tImagePath, UriKind.Absolute));
            return lBitmap;
        }

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <returns>
        ///     A converted value.
        ///     If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">
        ///     The value that is produced by the binding target.
        /// </param>
        /// <param name="targetTypes">
        ///     The type to convert to.
        /// </param>
        /// <param name="parameter">
        ///     The converter parameter to use.
        /// </param>
        /// <param name="culture">
        ///     The culture to use in the converter.
        /// </param>
        public object ConvertBack(
            object value,
            Type targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
