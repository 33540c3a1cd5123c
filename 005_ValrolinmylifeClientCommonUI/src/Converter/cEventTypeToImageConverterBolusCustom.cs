using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Converter to provide an image representing the event type, using the pen image for a bolus
    /// </summary>
    public class cEventTypeToImageConverterBolusCustom : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="poValues">The value produced by the binding source.</param>
        /// <param name="poTargetType">The type of the binding target property.</param>
        /// <param name="poParameter">The converter parameter to use.</param>
        /// <param name="poCulture">The culture to use in the converter.</param>
        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Both values are read below, so fewer than two gives no image instead of an index
            // error.
            if (poValues.Length < 2)
            {
                return null;
            }

            object lpType = poValues[0];
            int lvType;
            // The event type must arrive boxed as an int; any other type skips the pen check and
            // falls through to the image path.
            if (lpType is int)
            {
                lvType = (int) lpType;
                // A bolus always shows the pen resource, whatever image path was bound alongside
                // it.
                if ((int) eEventType.Bolus == lvType)
                {
                    // locate the resource 
                    return Application.Current.FindResource("PenBlack");
                }
            }
            var ltImagePath = poValues[1] as string;
            // Null and empty paths both mean no image, so the binding target shows nothing.
            if (ltImagePath == null || string.IsNullOrEmpty(ltImagePath))
            {
                return null;
            }

            var loBitmapImage = new BitmapImage();
            loBitmapImage.BeginInit();
            loBitmapImage.UriSource = new Uri(ltImagePath);
            // OnLoad reads the file fully during EndInit, so the file is not held open after
            // loading.
            loBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            // IgnoreImageCache reloads from the path each time, so a replaced file at the same
            // path shows its new content.
            loBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            loBitmapImage.EndInit();
            return loBitmapImage;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetTypes">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
