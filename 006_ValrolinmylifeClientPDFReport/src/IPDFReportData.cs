/*
 * Collects every input a report export reads: filter settings, statistics, event lists, culture,
 * formatting, patient, pump settings tables, target file path and page list. The CSV and Excel
 * logbook exporters read CurrentCulture for their column titles and AllChronologicalLogbookEvents
 * for their rows. Most members are read-only, while the event lists, event types, report types,
 * bolus settings table and StandardReportOrder can also be set.
 */
using System.Collections.Generic;
using System.Globalization;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.Information;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.PDFReport
{
    public interface IPDFReportData
    {
        cFilterSettings FilterSettings { get; }
        cStatisticsResult StatisticsResult { get; }
        /// <summary>
        /// Both logbook exporters write one record per entry in this list, in list order, so its
        /// order is the export order.
        /// </summary>
        List<cPDFReportEventPresenter> AllChronologicalLogbookEvents { get; set; }
        List<cEventType> AllEventTypes { get; set; }
        cUserPreferences UserPreferences { get; }
        /// <summary>
        /// A list rather than a single value, so several output kinds can be requested together.
        /// </summary>
        List<eReportType> ReportTypes { get; set; }
        List<cEvent> AllInsulinRelatedEventsInTimeRange { get; }
        cDateTimeService DatetimeService { get; }
        CultureInfo CurrentCulture { get; }
        cDateRange SelectedDate { get; }
        iBasalRateTable PumpSettingsBasalRateData { get; }
        iBolusSettingsTable PumpSettingsBolusSettingsData { get; set; }
        string PathAndNameToCreateFile { get; }
        iFormatting Formatting { get; }
        cPatient Patient { get; }
        List<cPDFPageData> Pages { get; }

        /// <summary>
        /// are we going for the standard order or otherwise for the userdefined order
        /// </summary>
        bool StandardReportOrder { get; set; }
    }
}
