/*
 * Picks an image for a multi-binding from an image URI string, a bolus flag and an event type
 * number. When the flag is true and the event type equals the bolus value of eEventType, it
 * returns the application resource "PenBlack" in place of the URI image. Otherwise a non-empty URI
 * is loaded into a BitmapImage. No values, a non-string URI or an empty URI give null, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Resolves the right image to the given uri and eventType
    /// </summary>
    public class cUriAndEventToCachedImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length == 0)
            {
                return null;
            }

            string imgUri = values[0] as string;

            if (imgUri != null)
            {
                bool isBolus;
                // A flag that is not a bool skips the bolus check, and the URI image is loaded.
                if (values[1] is bool)
                {
                    isBolus = (bool)values[1];
                    if (isBolus)
                    {
                        var eventTypeObj = values[2];

                        // If the flag is true but the event type is not an int or is not a bolus,
                        // control falls through to the URI image.
                        if (eventTypeObj is int)
                        {
                            int eventType = (int)eventTypeObj;

                            if (eventType == (int)eEventType.Bolus)
                            {
                                // locate the resource 
                                return Application.Current.FindResource("PenBlack");
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(imgUri))
                {
                    var loBitmapImage = new BitmapImage();
                    loBitmapImage.BeginInit();
                    loBitmapImage.UriSource = new Uri(imgUri);
                    // OnLoad reads the whole image during EndInit. IgnoreImageCache makes it read
                    // the file again even when the same URI was loaded before.
                    loBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    loBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    loBitmapImage.EndInit();
                    return loBitmapImage;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
