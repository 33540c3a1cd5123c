/*
 * Turns a date range kind into its localized label by looking up a fixed resource key in
 * MylifeTranslation for the given culture.
 */
using System.Globalization;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    public static class cPDFDateRangeKindExtension
    {
        public static string GetTranslation(this ePDFDateRangeKind poSelf, CultureInfo poCurrentCulture)
        {
            switch (poSelf)
            {
                case ePDFDateRangeKind.PersonalDateRange:
                    return MylifeTranslation.ResourceManager.GetString("PersonalDateRange", poCurrentCulture);
                case ePDFDateRangeKind.Last14Days:
                    return MylifeTranslation.ResourceManager.GetString("Last14Days", poCurrentCulture);
                // The member Last3Month maps to the plural key "Last3Months"; the other keys match
                // their member names.
                case ePDFDateRangeKind.Last3Month:
                    return MylifeTranslation.ResourceManager.GetString("Last3Months", poCurrentCulture);
                case ePDFDateRangeKind.LastMonth:
                    return MylifeTranslation.ResourceManager.GetString("LastMonth", poCurrentCulture);
                case ePDFDateRangeKind.Last7Days:
                    return MylifeTranslation.ResourceManager.GetString("Last7Days", poCurrentCulture);
                case ePDFDateRangeKind.Yesterday:
                    return MylifeTranslation.ResourceManager.GetString("Yesterday", poCurrentCulture);
                case ePDFDateRangeKind.Today:
                    return MylifeTranslation.ResourceManager.GetString("Today", poCurrentCulture);
                // A kind without a case gets an empty label. A key absent from the resources
                // yields null from ResourceManager.GetString instead.
                default:
                    return "";
            }
        }
    }
}
