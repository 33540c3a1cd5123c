/*
 * WPF value converter that maps an eDateRangeKind to its translated display text, testing six
 * named kinds in turn and returning the personal-range text for any other value; converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.CommonUI.UIServices;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public class cDateRangeKindToTranslationConverter : IValueConverter
    {
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The unboxing cast throws if the bound value is null or is not an eDateRangeKind.
            var loDateRangeKind = (eDateRangeKind)poValue;
            if (loDateRangeKind == eDateRangeKind.Today) return MylifeTranslation.Today;

            if (loDateRangeKind == eDateRangeKind.Yesterday) return MylifeTranslation.Yesterday;

            if (loDateRangeKind == eDateRangeKind.Last7Days) return MylifeTranslation.Last7Days;

            if (loDateRangeKind == eDateRangeKind.Last14Days) return MylifeTranslation.Last14Days;

            if (loDateRangeKind == eDateRangeKind.LastMonth) return MylifeTranslation.LastMonth;

            if (loDateRangeKind == eDateRangeKind.Last3Month) return MylifeTranslation.Last3Month;

            // Any kind not matched above, including values added to the enum later, falls through
            // to this text.
            return MylifeTranslation.PersonalDateRange;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings that use this converter must be one-way, since converting back always
            // throws.
            throw new NotSupportedException();
        }
    }
}
