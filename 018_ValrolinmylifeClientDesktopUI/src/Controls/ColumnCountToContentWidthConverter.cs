/*
 * Multiplies the number of DataGrid columns by the application resource "LogbookViewColumnWidth"
 * to give a total content width in DIP; if the resource were 100, four columns would give 400.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Convertes the column count to the Datagrids content width in DIP.
    /// </summary>
    public class ColumnCountToContentWidthConverter : IValueConverter
    {
        public object Convert(object pcolDataGridColumns, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Any value that is not an ObservableCollection<DataGridColumn> becomes null here, so
            // it is treated like an empty collection and yields 0.
            var colDataGridColumns = pcolDataGridColumns as ObservableCollection<DataGridColumn>;
            if (colDataGridColumns == null || colDataGridColumns.Count == 0)
            {
                return 0;
            }
            else
            {
                return colDataGridColumns.Count * (double)Application.Current.FindResource("LogbookViewColumnWidth");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a width cannot be turned back into columns.
            throw new NotImplementedException();
        }
    }
}
