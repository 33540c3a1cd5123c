using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Returns the height of the children element as an double value in DIP
    /// </summary>
    public class ItemCountToContentHeightConverter : IValueConverter
    {
        /// <summary>
        /// Item count times the row height, for example 20 items × 30 gives 600. The count must be
        /// an int, or the cast throws.
        /// </summary>
        public object Convert(object poAmountOfItems, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            return (int)poAmountOfItems * (double)Application.Current.FindResource("LogbookViewColumnHeight");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
