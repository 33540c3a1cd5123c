/*
 * Collects everything a PDF report needs into one object: statistics, filters, date range,
 * patient, formatting, preferences, the page list, logbook and insulin event data, and the pump
 * settings tables. The constructor checks its inputs and asks for some collections only when a
 * page that uses them is requested. It then stores the inputs in properties, sorts the insulin
 * events by time and builds the UI culture. As its last step it builds the output file path in the
 * temp folder from a name prefix, the patient's name and the local time.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.PDFReport
{
    public class cPDFReportData : IPDFReportData
    {
        public cPDFReportData(
            cStatisticsResult poStatisticsResult,
            cFilterSettings poFilterSettings,
            cDateRange poDateServiceModel,
            cPatient poPatient,
            iFormatting poFormatting,
            cUserPreferences poUserPreferences,
            cDateTimeService poDateTimeService,
            List<cEvent> pcolAllInsulinRelatedEventsInTimeRange,
            List<cPDFReportEventPresenter> pcolChronologicalLogookData,
            List<cEventType> pcolEventTypes,
            iBasalRateTable poPumpSettingsBasalRate,
            iBolusSettingsTable poPumpSettingsBolusTable,
            List<eReportType> pcolReportTypes,
            bool pbStandardReportOrder,
            params cPDFPageData[] parrPages)
        {
            // The checks run in parameter order, except that the pages array is checked second, so
            // when several arguments are null the first failing check decides which exception is
            // thrown.
            if (poStatisticsResult == null)
            {
                throw new ArgumentNullException("poStatisticsResult may not be null");
            }
            StatisticsResult = poStatisticsResult;

            if ((parrPages == null))
            {
                throw new ArgumentNullException("parrPages may not be null");
            }
            // The params array is copied into a new list, so later changes to the caller's array
            // do not reach Pages.
            Pages = parrPages.ToList();

            if (poFilterSettings == null)
            {
                throw new ArgumentNullException("poFilterSettings may not be null");
            }
            FilterSettings = poFilterSettings;

            if (poDateServiceModel == null)
            {
                throw new ArgumentNullException(nameof(poDateServiceModel));
            }
            SelectedDate = poDateServiceModel;

            if (poPatient == null)
            {
                throw new ArgumentNullException("poPatient may not be null");
            }
            Patient = poPatient;

            if (poFormatting == null)
            {
                throw new ArgumentNullException("poFormatting may not be null");
            }
            Formatting = poFormatting;

            if (poUserPreferences == null)
            {
                throw new ArgumentNullException("poUserPreferences may not be null");
            }
            UserPreferences = poUserPreferences;

            if (poDateTimeService == null)
            {
                throw new ArgumentNullException("poDateTimeService may not be null");
            }
            DatetimeService = poDateTimeService;

            StandardReportOrder = pbStandardReportOrder;

            // A logbook page needs the chronological logbook data and at least one event type, and
            // an empty event type list is rejected just like a null one; without a logbook page
            // both may be null and are stored as given.
            if (parrPages.Any(x => x.Page == ePDFReportPage.LogbookPage))
            {
                if (pcolChronologicalLogookData == null || pcolEventTypes == null || !pcolEventTypes.Any())
                {
                    throw new ArgumentNullException("pcolChronologicalLogookData may not be null");
                }
            }

            AllChronologicalLogbookEvents = pcolChronologicalLogookData;
            AllEventTypes = pcolEventTypes;

            // Report types are required for every report, whatever pages it has, and a null or
            // empty list throws.
            if (pcolReportTypes == null || !pcolReportTypes.Any())
            {
                throw new ArgumentNullException("pcolReportTypes may not be null");
            }
            ReportTypes = pcolReportTypes;

            // Insulin events are required only when an insulin report page is present, and an
            // empty list passes the check.
            if (parrPages.Any(x => x.Page == ePDFReportPage.InsulinReport)
                && pcolAllInsulinRelatedEventsInTimeRange == null)
            {
                throw new ArgumentNullException("pcolAllInsulinRelatedEventsInTimeRange may not be null");
            }

            // The pump settings tables are not checked, so both may be null even when a pump
            // settings page is requested.
            if (parrPages.Any(x => x.Page == ePDFReportPage.PumpSettings))
            {
                //nothing minimum required at the moment
            }
            PumpSettingsBasalRateData = poPumpSettingsBasalRate;
            PumpSettingsBolusSettingsData = poPumpSettingsBolusTable;

            // Sorted ascending by EventDateTime into a new list; when the argument is null the
            // property stays null.
            AllInsulinRelatedEventsInTimeRange = pcolAllInsulinRelatedEventsInTimeRange?.OrderBy(x => x.EventDateTime).ToList();

            // A new CultureInfo is created from the UI language name, so a name that is not a
            // known culture throws here.
            CurrentCulture = new CultureInfo(poUserPreferences.UiLanguage.Name);

            // This call must stay after DatetimeService is assigned, because SetFilePath reads the
            // property rather than a parameter.
            SetFilePath(poPatient);
        }

        public iBasalRateTable PumpSettingsBasalRateData { get; internal set; }

        public iBolusSettingsTable PumpSettingsBolusSettingsData { get; set; }

        public CultureInfo CurrentCulture { get; internal set; }

        public List<cEvent> AllInsulinRelatedEventsInTimeRange { get; internal set; }

        public cDateTimeService DatetimeService { get; internal set; }

        public cUserPreferences UserPreferences { get; internal set; }

        public iFormatting Formatting { get; internal set; }

        public cPatient Patient { get; internal set; }

        public cFilterSettings FilterSettings { get; internal set; }

        public cDateRange SelectedDate { get; internal set; }

        public cStatisticsResult StatisticsResult { get; internal set; }

        public List<cPDFPageData> Pages { get; internal set; }

        /// <summary>
        /// Full path in the temp folder without a file extension, set only by SetFilePath.
        /// </summary>
        public string PathAndNameToCreateFile { get; internal set; }

        public List<cPDFReportEventPresenter> AllChronologicalLogbookEvents { get; set; }

        public List<cEventType> AllEventTypes { get; set; }

        public List<eReportType> ReportTypes { get; set; }

        public bool StandardReportOrder { get; set; }

        private void SetFilePath(cPatient poPatient)
        {
            string ltSoftwareName;
            // The toggle picks one of two fixed file name prefixes.
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                ltSoftwareName = "ValrolinSoftware_Report_";
            }
            else
            {
                ltSoftwareName = "altevoSoftware_Report_";
            }

            DateTime loLocalDateTimeNow = DatetimeService.GetLocalDateTimeNow();
            // Date and time parts are not zero-padded, so month 3 and day 5 give "35", and 9:07:02
            // gives "9_7_2".
            string ltTimestamp = loLocalDateTimeNow.Year.ToString()
                                    + loLocalDateTimeNow.Month.ToString()
                                    + loLocalDateTimeNow.Day.ToString()
                                    + "_"
                                    + loLocalDateTimeNow.Hour.ToString()
                                    + "_"
                                    + loLocalDateTimeNow.Minute.ToString()
                                    + "_"
                                    + loLocalDateTimeNow.Second.ToString();

            ltSoftwareName = ltSoftwareName + poPatient.LastName + "_" + poPatient.FirstName + "_" + ltTimestamp;

            //remove illegal chars
            var invalidChars = Path.GetInvalidFileNameChars().ToList();
            // Every character the platform forbids in file names is removed from the whole name,
            // including characters in the patient's names; a name made only of such characters
            // leaves just the prefix and the timestamp.
            invalidChars.ForEach(x => ltSoftwareName = ltSoftwareName.Replace(x.ToString(), ""));

            // Placed in the directory returned by Path.GetTempPath.
            PathAndNameToCreateFile = Path.Combine(Path.GetTempPath(), ltSoftwareName);
        }
    }
}
