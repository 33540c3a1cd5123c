/*
 * Writes the logbook as one worksheet through the streaming spreadsheet exporter held by the base
 * class. The sheet takes its name from the localized "Logbook" text. Its first row holds eight
 * localized column titles, and each later row holds one event from AllChronologicalLogbookEvents,
 * in list order. Rows and cells are written in the order they are created. The nested using blocks
 * dispose each cell and row before the next one starts, so creation order alone fixes the column
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Documents.SpreadsheetStreaming;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Client.Entities;
using NodaTime;

namespace Valrolin.mylife.Client.PDFReport.Excel
{
     public class cLogbookReport : aExcelReport
    {
        public cLogbookReport(IPDFReportData poPDFReportData, IWorkbookExporter poWorkbook)
            : base(poPDFReportData, poWorkbook)
        {

        }
        /// <summary>
        /// The only return is true, so callers cannot learn of a failure from the result.
        /// </summary>
        public override bool CreateExcelReport()
        {
            // Disposing the worksheet exporter at the end of this block closes the sheet after its
            // last row and before true is returned.
            using (IWorksheetExporter poWorksheetExporter = moWorkbook.CreateWorksheetExporter(MylifeTranslationDesigner.GetString("Logbook", moPdfReportData.CurrentCulture)))
            {
                // The order here must match the order of the cell exporters in the data rows
                // below. Note is looked up through MylifeTranslationDesigner, while the other
                // titles use MylifeTranslation.ResourceManager, both with the report culture.
                List<string> poHeaderStrings = new List<string>()
                {
                    MylifeTranslation.ResourceManager.GetString("Day", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Date", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Time", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Event", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Value", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Unit", moPdfReportData.CurrentCulture),
                    MylifeTranslation.ResourceManager.GetString("Information", moPdfReportData.CurrentCulture),
                    MylifeTranslationDesigner.GetString("Note", moPdfReportData.CurrentCulture)
                };

                using (IRowExporter poHeaderRow = poWorksheetExporter.CreateRowExporter())
                {
                    // Despite its name, the loop variable holds each header title, and each title
                    // is written as one cell from left to right.
                    foreach (string time in poHeaderStrings)
                    {
                        using (ICellExporter headerCell = poHeaderRow.CreateCellExporter())
                        {
                            headerCell.SetValue(time);
                        }
                    }
                }
                // With no events, the sheet ends after the header row.
                if (moPdfReportData.AllChronologicalLogbookEvents.Any())
                {

                    foreach (var oCurrentPDFReportEvent in moPdfReportData.AllChronologicalLogbookEvents)
                    {
                        // Each event becomes exactly one row of eight cells, in the same column
                        // order as the header.
                        using (IRowExporter poDataRow = poWorksheetExporter.CreateRowExporter())
                        {
                            using (ICellExporter dayCell = poDataRow.CreateCellExporter())
                            {
                                // The CSV export passes these same event properties to
                                // GetEscapedString, which takes strings. So cells such as Date,
                                // Time and Value are written as text, not as spreadsheet dates or
                                // numbers.
                                dayCell.SetValue(oCurrentPDFReportEvent.DayOfWeek);
                            }
                            using (ICellExporter dateCell = poDataRow.CreateCellExporter())
                            {
                                dateCell.SetValue(oCurrentPDFReportEvent.Date);
                            }
                            using (ICellExporter timeCell = poDataRow.CreateCellExporter())
                            {
                                timeCell.SetValue(oCurrentPDFReportEvent.Time); 
                            }
                            using (ICellExporter eventCell = poDataRow.CreateCellExporter())
                            {
                                eventCell.SetValue(oCurrentPDFReportEvent.Label);
                            }
                            using (ICellExporter valueCell = poDataRow.CreateCellExporter())
                            {
                                valueCell.SetValue(oCurrentPDFReportEvent.Value);
                            }
                            using (ICellExporter unitCell = poDataRow.CreateCellExporter())
                            {
                                unitCell.SetValue(oCurrentPDFReportEvent.Unit);
                            }
                            using (ICellExporter infoCell = poDataRow.CreateCellExporter())
                            {
                                infoCell.SetValue(oCurrentPDFReportEvent.InformationAsLargeString);
                            }
                            using (ICellExporter noteCell = poDataRow.CreateCellExporter())
                            {
                                noteCell.SetValue(oCurrentPDFReportEvent.UserComment);
                            }
                        }
                    }
                }
                return true;
            }
        }
    }
}
