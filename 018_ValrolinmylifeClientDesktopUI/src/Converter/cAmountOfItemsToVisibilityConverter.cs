/*
 * Turns a bound collection into a Visibility: Visible when it holds at least one item, Collapsed
 * otherwise, and any non-null converter parameter swaps the two results. Converting back is not
 * supported.
 */
namespace Valrolin.mylife.Client.DesktopUI.Converter
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// Calculates the visibility of an element depending on the amount of items. 
  /// </summary>
  public class cAmountOfItemsToVisibilityConverter : IValueConverter
  {
    #region === Methods ===
    public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
    {
      // A null value, or one that is not an IEnumerable<object>, counts as empty.
      IEnumerable<object> loCollection = poValue as IEnumerable<object>;
      bool lbCondition = false;

      if (loCollection != null && loCollection.Any())
      {
        lbCondition = true;
      }

      // Only null is checked, so any parameter value at all, even "false", inverts the result.
      if (poParameter != null)
      {
        lbCondition = !lbCondition;
      }

      if (lbCondition)
      {
        return Visibility.Visible;
      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
