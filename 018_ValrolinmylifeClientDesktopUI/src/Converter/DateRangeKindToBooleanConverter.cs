/*
 * Maps an eDateRangeKind to a bool for one control per kind, with the converter parameter naming
 * the kind that control stands for, and maps a checked control back to that kind. Parameters match
 * case-insensitively after trimming.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Valrolin.mylife.Client.CommonUI.UIServices;

namespace Valrolin.mylife.Client.DesktopUI.Converter
{
  public class DateRangeKindToBooleanConverter: IValueConverter
  {
    public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
    {
      // The value must be an eDateRangeKind and the parameter non-null; other input throws in the
      // cast or in ToString.
      var loDateRangeKind = (eDateRangeKind)poValue;
      var ltParameter = poParameter.ToString();

      // Example: LastMonth with parameter " LastMonth " gives true, while LastMonth with parameter
      // "last3month" gives false.
      if (loDateRangeKind == eDateRangeKind.Today && ltParameter.ToLower().Trim().Equals("today"))
        return true;
      if (loDateRangeKind == eDateRangeKind.Yesterday && ltParameter.ToLower().Trim().Equals("yesterday"))
        return true;
      if (loDateRangeKind == eDateRangeKind.Last7Days && ltParameter.ToLower().Trim().Equals("last7days"))
        return true;
      if (loDateRangeKind == eDateRangeKind.Last14Days && ltParameter.ToLower().Trim().Equals("last14days"))
        return true;
      if (loDateRangeKind == eDateRangeKind.LastMonth && ltParameter.ToLower().Trim().Equals("lastmonth"))
        return true;
      if (loDateRangeKind == eDateRangeKind.Last3Month && ltParameter.ToLower().Trim().Equals("last3month"))
        return true;
      if (loDateRangeKind == eDateRangeKind.PersonalDateRange && ltParameter.ToLower().Trim().Equals("personal"))
        return true;

      return false;
    }

    /// <summary>
    /// Returns the kind named by the parameter when the control is checked: checking the
    /// "lastmonth" control gives LastMonth. An unchecked control leaves the kind alone.
    /// </summary>
    public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
    {
      // Null and non-bool values are handled like an unchecked control.
      if (!(poValue is bool) || !(bool)poValue)
        return Binding.DoNothing;
      var ltParameter = poParameter.ToString();

      if (ltParameter.ToLower().Trim().Equals("today"))
        return eDateRangeKind.Today;
      if (ltParameter.ToLower().Trim().Equals("yesterday"))
        return eDateRangeKind.Yesterday;
      if (ltParameter.ToLower().Trim().Equals("last7days"))
        return eDateRangeKind.Last7Days;
      if (ltParameter.ToLower().Trim().Equals("last14days"))
        return eDateRangeKind.Last14Days;
      if (ltParameter.ToLower().Trim().Equals("lastmonth"))
        return eDateRangeKind.LastMonth;
      if (ltParameter.ToLower().Trim().Equals("last3month"))
        return eDateRangeKind.Last3Month;
      if (ltParameter.ToLower().Trim().Equals("personal"))
        return eDateRangeKind.PersonalDateRange;

      // A parameter that names no kind returns UnsetValue instead of a kind.
      return DependencyProperty.UnsetValue;
    }
  }
}
