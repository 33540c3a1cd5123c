/*
 * Turns an eHelpMark into the text key passed along with it, a single switch with one case per
 * member. Every named member except None returns a string equal to its own member name, so the
 * result matches ToString() for those values.
 */
using System;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public static class cHelpMarkExtensions
    {
        public static string GetTranslation(this eHelpMark peHelpMark)
        {
            switch (peHelpMark)
            {
                // None means no help position, so it yields the empty string rather than the text
                // "None".
                case eHelpMark.None:
                    return string.Empty;
                case eHelpMark.DashboardPage:
                    return "DashboardPage";
                case eHelpMark.OverallViewPage:
                    return "OverallViewPage";
                case eHelpMark.LogBookPage:
                    return "LogBookPage";
                case eHelpMark.StandardDayPage:
                    return "StandardDayPage";
                case eHelpMark.DistributionPage:
                    return "DistributionPage";
                case eHelpMark.InsulinReportPage:
                    return "InsulinReportPage";
                case eHelpMark.TrendReportPage:
                    return "TrendReportPage";
                case eHelpMark.PumpSettingsPage:
                    return "PumpSettingsPage";
                case eHelpMark.PatientPage:
                    return "PatientPage";
                case eHelpMark.AboutSoftwarePage:
                    return "AboutSoftwarePage";
                case eHelpMark.SearchResultsPage:
                    return "SearchResultsPage";
                case eHelpMark.SettingsPage:
                    return "SettingsPage";
                // A value outside the declared members, such as (eHelpMark)99, throws here. A
                // member added to eHelpMark without a case here throws as well.
                default:
                    throw new ArgumentOutOfRangeException(nameof(peHelpMark), peHelpMark, null);
            }
        }
    }
}
