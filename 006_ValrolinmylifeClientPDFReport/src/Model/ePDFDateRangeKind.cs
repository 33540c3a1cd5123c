/*
 * Preset reporting periods, from one day up to three months, plus a personal range.
 */
namespace Valrolin.mylife.Client.PDFReport.Model
{
    public enum ePDFDateRangeKind
    {
        Today,
        Yesterday,
        Last7Days,
        Last14Days,
        LastMonth,
        Last3Month,
        PersonalDateRange
    }
}
