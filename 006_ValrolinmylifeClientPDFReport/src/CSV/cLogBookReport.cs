/*
 * Builds the logbook as one semicolon-separated text. It starts with a header line of column
 * titles in the report's culture, then adds one line per event from AllChronologicalLogbookEvents,
 * in list order. Every field goes through the base GetEscapedString: a non-blank value is quoted
 * with its inner quotes doubled, and a null or blank value becomes an empty field. The header and
 * the rows share the same eight columns in the same order, so a new column has to be added to
 * both.
 */
using Valrolin.mylife.Core.AppLanguage;
using System.Text;
using Valrolin.mylife.Client.PDFReport.Pages;

namespace Valrolin.mylife.Client.PDFReport.CSV
{
    public class cLogbookReport : aCSVReport
    {
        public cLogbookReport(IPDFReportData poReportData)
            : base(poReportData)
        {
        }

        public override string GetCSVReport()
        {
            var poStringBuilder = new StringBuilder();
            // ResourceManager.GetString returns null for a missing key, and GetEscapedString turns
            // that null into an empty header field rather than failing.
            poStringBuilder.AppendLine(GetEscapedString(MylifeTranslation.ResourceManager.GetString("Day", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Date", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Time", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Event", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Value", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Unit", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Information", moReportData.CurrentCulture))
                                       + ";" + GetEscapedString(MylifeTranslation.ResourceManager.GetString("Note", moReportData.CurrentCulture)));
            // With no events, the result is just the header line and its line break.
            foreach (var oCurrentReportEvent in moReportData.AllChronologicalLogbookEvents)
            {
                var psCSVLine = "";
                psCSVLine = GetEscapedString(oCurrentReportEvent.DayOfWeek)
                            + ";" + GetEscapedString(oCurrentReportEvent.Date)
                            + ";" + GetEscapedString(oCurrentReportEvent.Time)
                            + ";" + GetEscapedString(oCurrentReportEvent.Label)
                            + ";" + GetEscapedString(oCurrentReportEvent.Value)
                            + ";" + GetEscapedString(oCurrentReportEvent.Unit)
                            + ";" + GetEscapedString(oCurrentReportEvent.InformationAsLargeString)
                            + ";" + GetEscapedString(oCurrentReportEvent.UserComment)
                            ;
                // AppendLine ends each record with Environment.NewLine. GetEscapedString strips
                // that same sequence from field values, so a note with line breaks stays inside
                // one record.
                poStringBuilder.AppendLine(psCSVLine);
            }
            return poStringBuilder.ToString();
        }
    }
}
