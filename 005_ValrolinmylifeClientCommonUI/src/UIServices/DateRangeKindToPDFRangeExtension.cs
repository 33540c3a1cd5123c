/*
 * Converts the UI's selected date range into the date range used by the PDF report. A switch maps
 * each range kind onto the PDF kind of the same name. The result is built from the model's start
 * date, end date and the mapped kind.
 */
namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    using Valrolin.mylife.Client.PDFReport.Model;
    using System;

    public static class DateRangeKindToPDFRangeExtension
    {
        public static cDateRange ToPDFRange(this SelectedDateServiceModel poSelf)
        {
            ePDFDateRangeKind leKindOfRange;

            switch (poSelf.SelectedKindOfDateRange)
            {
                case eDateRangeKind.Last14Days:
                    leKindOfRange = ePDFDateRangeKind.Last14Days;
                    break;
                case eDateRangeKind.Last3Month:
                    leKindOfRange = ePDFDateRangeKind.Last3Month;
                    break;
                case eDateRangeKind.Last7Days:
                    leKindOfRange = ePDFDateRangeKind.Last7Days;
                    break;
                case eDateRangeKind.LastMonth:
                    leKindOfRange = ePDFDateRangeKind.LastMonth;
                    break;
                case eDateRangeKind.PersonalDateRange:
                    leKindOfRange = ePDFDateRangeKind.PersonalDateRange;
                    break;
                case eDateRangeKind.Today:
                    leKindOfRange = ePDFDateRangeKind.Today;
                    break;
                case eDateRangeKind.Yesterday:
                    leKindOfRange = ePDFDateRangeKind.Yesterday;
                    break;
                default:
                    // Any kind without a case here fails the conversion. A new eDateRangeKind
                    // member therefore needs a matching case before it can be exported.
                    throw new NotImplementedException(nameof(poSelf));
            }

            // Value throws InvalidOperationException when either date is null. Both DateFrom and
            // DateTo must be set before calling.
            return new cDateRange(poSelf.DateFrom.Value, poSelf.DateTo.Value, leKindOfRange);
        }
    }
}
