/*
 * WPF value converter that maps the chronological popup's mode to the visibility of one of two
 * icons, chosen by the converter parameter. "edit" is visible only in NoteReading and "close" in
 * every other mode, and any other parameter throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
  public class ChronologicalPopupIconVisibility : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var eMode = (cChronologicalViewPopup.ePopupMode) value;

      if (parameter.ToString().Equals("edit"))
      {
        if (eMode == cChronologicalViewPopup.ePopupMode.NoteReading)
          return Visibility.Visible;
        return Visibility.Collapsed;
      }

      if (parameter.ToString().Equals("close"))
      {
        if (eMode != cChronologicalViewPopup.ePopupMode.NoteReading)
          return Visibility.Visible;
        return Visibility.Collapsed;
      }

      throw new NotImplementedException("ChronologicalPopupIconVisibility run into issues: " + parameter + " not yet known");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Works one way only: converting back returns UnsetValue, so no value flows back to the
      // source.
      return DependencyProperty.UnsetValue;
    }
  }
}
