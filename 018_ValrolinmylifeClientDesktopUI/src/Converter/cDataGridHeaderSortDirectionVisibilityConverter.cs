/*
 * Multi-value converter that picks a header icon from a data grid column's custom sort direction.
 * It reads the column header from the first bound value and returns a bitmap from application
 * resources, or null when the header has no column.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Valrolin.mylife.Client.CommonUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
    public class cDataGridHeaderSortDirectionVisibilityConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The first value must be a DataGridColumnHeader; any other type makes this cast
            // throw.
            var headerLabel = (System.Windows.Controls.Primitives.DataGridColumnHeader)values[0];

            if (headerLabel.Column != null)
            {
                // The column's attached sort direction picks the icon: Ascending and Descending each
                // have their own, and an unsorted column falls back to the carbohydrate icon.
                var direction = DataGridUtil.GetMylifeSortDirection(headerLabel.Column);

                if (direction == eMylifeSortDirection.Ascending) return Application.Current.FindResource("EyeIcon") as BitmapImage;
                if (direction == eMylifeSortDirection.Descending) return Application.Current.FindResource("BolusPen") as BitmapImage;
                return Application.Current.FindResource("Carbohydrate") as BitmapImage;

            }
            
            // A header not tied to a column, such as the grid's filler header, gets no image.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
