/*
 * Gathers what a PDF report needs for one patient: matching events, SVG chart images for each
 * requested chart page, pump basal and bolus tables, logbook entries and statistics, all packed
 * into a cPDFReportData. PreparePDFData is the only public entry point. It queries events once per
 * date range, then walks the page types in a fixed order, so the page list follows that order
 * rather than the order of the requested pages. Chart pages go through
 * CreateExportedSVGStringChart, which builds chart data with InitChartDataForExport and sends each
 * chart to the SVG export service, sometimes several times for one page. Several helpers read the
 * active patient, current filter and current date range from the injected UI services instead of
 * from the arguments.
 */
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.Code
{
	/// <summary>
	/// Keeps no state besides the injected services; each PreparePDFData call builds its own lists
	/// and tables.
	/// </summary>
	public class cPDFReportDataColector
	{
		/// <summary>
		/// Supplies the user preferences. PreparePDFData reads them once, while the chart-data and
		/// statistics helpers read them again on their own calls.
		/// </summary>
		private readonly Services.IExecutionContext moExecutionContext;
		private readonly UIServices.iUIPatientService moUIPatientService;
		private readonly iDeviceService moDeviceService;
		private readonly iFormatting moFormatting;
		private readonly cDateTimeService moDateTimeService;
		private readonly iUIChartAndStatisticsDataService moUIChartDataAndStatisticsService;
		private readonly iEventService moEventService;
		private readonly iSVGExport moSvgExport;
		/// <summary>
		/// The current filter from this service drives the insulin-event, statistics and logbook
		/// queries, independent of the filter passed to PreparePDFData.
		/// </summary>
		private readonly iUIFilterSelectorService moFilterSelectorService;
		private readonly iUIDateSelectionService moUIDateSelectionService;

		public cPDFReportDataColector(
			Services.IExecutionContext poExecutionContext,
			UIServices.iUIPatientService poUIPatientService,
			iDeviceService poDeviceService,
			iFormatting poFormatting,
			cDateTimeService poDateTimeService,
			iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService,
			iEventService poEventService,
			iSVGExport poSvgExport,
			iUIFilterSelectorService poUIFilterSelectorService,
			iUIDateSelectionService poUIDateSelectionService
			)
		{
			moExecutionContext = poExecutionContext;
			moUIPatientService = poUIPatientService;
			moDeviceService = poDeviceService;
			moFormatting = poFormatting;
			moDateTimeService = poDateTimeService;
			moUIChartDataAndStatisticsService = poUIChartDataAndStatisticsService;
			moEventService = poEventService;
			moSvgExport = poSvgExport;
			moFilterSelectorService = poUIFilterSelectorService;
			moUIDateSelectionService = poUIDateSelectionService;
		}

		public async Task<cPDFReportData> PreparePDFData(
			SelectedDateServiceModel poSelectedDate,
			SelectedDateServiceModel poSelectedDateSecondary,
			cFilterSettings poSelectedFilterSettings,
			cPatient poCurrentPatient,
			bool pbIsStandardReport,
			eReportType[] peReportType,
			cDeviceUpload poSelectedImportInPage,
			params ePDFReportPage[] parrPagesToPrint)
		{
			// Read once and reused for the bolus table culture, the logbook view data and the
			// returned report.
			cUserPreferences loUserSettings = moExecutionContext.GetUserPreferences();
			// Filled by the Prepare helpers in the order of the calls below; pages that were not
			// requested add nothing.
			List<cPDFPageData> lcolPageData = new List<cPDFPageData>();

			// Stays empty unless an insulin page is requested, because it is only assigned inside
			// the insulin callbacks below.
			List<cEvent> lcolInsulinEvents = new List<cEvent>();
			//PumpSettings
			iBolusSettingsTable loBolusTable = null;
			// Both tables stay null unless PumpSettings is requested, since only the PumpSettings
			// callback assigns them.
			iBasalRateTable loBasalTable = null;

			// Events for the main range under the caller's filter, limited to the event types that
			// the requested chart pages need.
			cEvent[] laEventMatches = GetAllMatchingEvents(parrPagesToPrint, poSelectedFilterSettings, poSelectedDate, poCurrentPatient);

			// A new settings object with AllDay forced on, so the caller's
			// poSelectedFilterSettings stays unchanged; these events become the Distribution
			// page's second list.
			cFilterSettings loFilterSettingsWithAllDay = new cFilterSettings();
			loFilterSettingsWithAllDay.CopyValuesFrom(poSelectedFilterSettings);
			loFilterSettingsWithAllDay.AllDay = true;
			cEvent[] laDistEvents = GetAllMatchingEvents(parrPagesToPrint, loFilterSettingsWithAllDay, poSelectedDate, poCurrentPatient);

			// Empty rather than null when there is no secondary range, so the Trend page always
			// receives an array.
			cEvent[] laEventMachesSecondRange = new cEvent[0];
			if (poSelectedDateSecondary != null)
			{
				laEventMachesSecondRange = GetAllMatchingEvents(parrPagesToPrint, poSelectedFilterSettings, poSelectedDateSecondary, poCurrentPatient);
			}

			// The order of these calls sets the report's page order: OverallView, Logbook,
			// DailySummary, StandardDay, AGP, Distribution, InsulinReport, InsulinDayByDay, Trend,
			// then PumpSettings.
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.OverallView, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, null, null, parrPagesToPrint);
			// Logbook and DailySummary are added with no SVG content.
			PreparePDFDataParrPages(lcolPageData, ePDFReportPage.LogbookPage, null, parrPagesToPrint);

			PreparePDFDataParrPages(lcolPageData, ePDFReportPage.DailySummary, null, parrPagesToPrint);

			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.StandardDayView, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, null, null, parrPagesToPrint);
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.AGPView, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, null, null, parrPagesToPrint);
			// Distribution receives the AllDay events as its second event list, which reaches the
			// chart as SecondaryEventList.
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.DistributionView, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, laDistEvents, null, parrPagesToPrint);
			// The callback runs only if InsulinReport is requested, after its charts are exported.
			// If both insulin pages are requested, the same query runs twice and the second result
			// replaces the first.
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.InsulinReport, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, null,
				() => { lcolInsulinEvents = GetInsulinReportEvents(poCurrentPatient, poSelectedDate); }, parrPagesToPrint);
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.InsulinDayByDayReport, poSelectedDate, null, poSelectedFilterSettings, poCurrentPatient, laEventMatches, null,
				() => { lcolInsulinEvents = GetInsulinReportEvents(poCurrentPatient, poSelectedDate); }, parrPagesToPrint);
			// Trend is the only page that uses the secondary range and its events.
			await PreparePDFDataSVGPagesAsync(lcolPageData, ePDFReportPage.TrendReport, poSelectedDate, poSelectedDateSecondary, poSelectedFilterSettings, poCurrentPatient, laEventMatches, laEventMachesSecondRange, null, parrPagesToPrint);

			PreparePDFDataParrPages(lcolPageData, ePDFReportPage.PumpSettings, () =>
			{
				cDeviceUpload loPumpDeviceUpload = null;
				// A settings record whose PatientId is Guid.Empty is treated as absent.
				cBoluscalcSettings loCurrentBolusCalcSettings = moUIPatientService.GetCurrentBolusCalcSettings(poCurrentPatient.Id);

				if (loCurrentBolusCalcSettings is not null && loCurrentBolusCalcSettings.PatientId == Guid.Empty)
					loCurrentBolusCalcSettings = null;

				// Upload choice: the import selected in the page wins. Otherwise the code takes
				// the last import of the first active device that has a version and is not of type
				// Xsiboo. Failing that, it takes the newest pump upload by upload time, which may
				// be null.
				if (poSelectedImportInPage != null)
				{
					loPumpDeviceUpload = poSelectedImportInPage;
				}
				else
				{
					cDevice loActiveDevice = poCurrentPatient.Devices?.FirstOrDefault(x => !string.IsNullOrEmpty(x.Version) && x.Active && x.DeviceTypeId != (int)eDeviceType.Xsiboo);
					if (loActiveDevice != null)
					{
						// First() throws InvalidOperationException if no upload has the device's
						// LastDeviceImportId, unlike the FirstOrDefault fallback below.
						loPumpDeviceUpload = moDeviceService.GetDeviceUploads(poCurrentPatient.Id, loUpload => loUpload.Id == loActiveDevice.LastDeviceImportId).First();
					}
					else
					{
						loPumpDeviceUpload = moDeviceService
							.GetDeviceUploads(poCurrentPatient.Id, loUpload => loUpload.DeviceTypeId == (int)eDeviceType.Pump)
							.OrderByDescending(d => d.UploadDateTime.ToUnixTimeTicks())
							.FirstOrDefault();
					}
				}

				cPumpSettingsGatherer loPumpSettingsGatherer = new cPumpSettingsGatherer();

				// No bolus table is built without settings or when IOB handling is None.
				if (loCurrentBolusCalcSettings == null || loCurrentBolusCalcSettings.IOBHandlingMode == eIOBHandlingMode.None)
				{
					loBolusTable = null;
				}
				else
				{
					// Values are formatted in the user's glucose unit and with a culture built
					// from the UI language name.
					loBolusTable = loPumpSettingsGatherer.GetBolusSettingsTable(
						moFormatting,
						loCurrentBolusCalcSettings,
						loUserSettings.PreferredBloodGlucoseUnit,
						new CultureInfo(loUserSettings.UiLanguage.Name));
				}

				// The basal table comes from the chosen upload, so it stays null when no upload
				// was found.
				if (loPumpDeviceUpload == null)
				{
					loBasalTable = null;
				}
				else
				{
					loBasalTable = loPumpSettingsGatherer.GetBasalRateTable(loPumpDeviceUpload, moDateTimeService);
				}
			}, parrPagesToPrint);

			List<cPDFReportEventPresenter> lcolLogBookEntries = new List<cPDFReportEventPresenter>(); //only for PDF Export is entries list seperate from statistic, to ensure(due to CGM events) the right detail level
			// Two queries over the same range: the list with CGM events feeds the logbook view
			// data, and the list without them builds the printed entries.
			List<cEvent> lcolLogBookEntriesWithCGM = GetEventsForLogbook(poSelectedDate, true);
			List<cEvent> lcolLogbookEventsWithoutCGM = GetEventsForLogbook(poSelectedDate, false);

			// DateFrom and DateTo must be set; .Value throws on a null date.
			var loLogBookViewData = moUIChartDataAndStatisticsService.GetLogbookViewData(poSelectedDate.DateFrom!.Value, poSelectedDate.DateTo!.Value, lcolLogBookEntriesWithCGM, loUserSettings.PreferredBloodGlucoseUnit);

			// Statistics are computed from the main-range events; the logbook view data is
			// attached to the result afterwards.
			var loStatisticResult = GetStatisticsForPDFReport(parrPagesToPrint, laEventMatches);
			loStatisticResult.LogbookViewReportData = loLogBookViewData;

			if (lcolLogbookEventsWithoutCGM.Any())
			{
				// Each event becomes a cEventPresenter using the statistics' glucose unit and BE
				// for nutrition, then is turned into its PDF form. GetPatientEventTypes is called
				// again for every event.
				lcolLogBookEntries = lcolLogbookEventsWithoutCGM.Select((cEvent item) => new cEventPresenter(
					item,
					moFormatting,
					moDateTimeService,
					moEventService.GetPatientEventTypes(poCurrentPatient.Id),
					loStatisticResult.PreferredBgUnit, eNutritionUnit.BE).AsPDFData(moFormatting)).ToList();
			}

			List<cEventType> lcolEventTypes = moEventService.GetPatientEventTypes(poCurrentPatient.Id).TypeDefinitions;

			// The date range passes through ToPDFRange, and the report types are copied into a
			// list.
			return new cPDFReportData(loStatisticResult, poSelectedFilterSettings, poSelectedDate.ToPDFRange(), poCurrentPatient, moFormatting, loUserSettings, moDateTimeService,
				lcolInsulinEvents,
				lcolLogBookEntries, lcolEventTypes,
				loBasalTable, loBolusTable, peReportType.ToList(), pbIsStandardReport, lcolPageData.ToArray());
		}

		/// <summary>
		/// Adds a page without chart content when that page is requested, then runs the optional
		/// callback; for pages not requested nothing happens.
		/// </summary>
		private void PreparePDFDataParrPages(
			List<cPDFPageData> pcolPageData,
			ePDFReportPage pePageType,
			Action poExecuteIfContains,
			params ePDFReportPage[] parrPagesToPrint)
		{
			if (parrPagesToPrint.Contains(pePageType))
			{
				pcolPageData.Add(new cPDFPageData(pePageType, null));
				poExecuteIfContains?.Invoke();
			}
		}

		/// <summary>
		/// Exports the charts for a requested page and adds the page only if at least one SVG
		/// string came back. The callback still runs when no page was added, as long as the page
		/// was requested.
		/// </summary>
		private async Task PreparePDFDataSVGPagesAsync(
			List<cPDFPageData> pcolPageData,
			ePDFReportPage pePageType,
			SelectedDateServiceModel poSelectedDate,
			SelectedDateServiceModel poSelectedDateSecond,
			cFilterSettings poSelectedFilterSettings,
			cPatient poCurrentPatient,
			cEvent[] paEventMatches,
			cEvent[] paEventMatchesSecond,
			Action poExecuteIfContains,
			params ePDFReportPage[] parrPagesToPrint)
		{
			if (parrPagesToPrint.Contains(pePageType))
			{
				string[] laSVGText = await CreateExportedSVGStringChart(pePageType, poSelectedFilterSettings, poCurrentPatient, poSelectedDate, paEventMatches, poSelectedDateSecond, paEventMatchesSecond);

				if (!laSVGText.IsNullOrEmpty<string>())
				{
					pcolPageData.Add(new cPDFPageData(pePageType, laSVGText));
				}

				poExecuteIfContains?.Invoke();
			}
		}

		/// <summary>
		/// Unions the event type IDs needed by the requested chart pages and runs one event query
		/// for the patient. OverallView types are added as returned; each later source adds only
		/// IDs not already in the list. AGPView and TrendReport both use
		/// GetEventTypesForTrendReport, so requesting both adds nothing extra. Logbook,
		/// DailySummary, InsulinDayByDay and PumpSettings add no types here.
		/// </summary>
		private cEvent[] GetAllMatchingEvents(ePDFReportPage[] poPages, cFilterSettings poFilterSettings, SelectedDateServiceModel poDateServiceModel, cPatient poPatient)
		{
			List<int> lcolAllEventTypesNeeded = new List<int>();

			if (poPages.Contains(ePDFReportPage.OverallView))
				lcolAllEventTypesNeeded.AddRange(moUIChartDataAndStatisticsService.GetEventTypesForOverallView(poDateServiceModel.DateFrom!.Value, poDateServiceModel.DateTo!.Value));

			if (poPages.Contains(ePDFReportPage.DistributionView))
				lcolAllEventTypesNeeded.AddRange(
					moUIChartDataAndStatisticsService.GetEventTypesForDistributionView().Where(p => !lcolAllEventTypesNeeded.Contains(p)));

			if (poPages.Contains(ePDFReportPage.StandardDayView))
				lcolAllEventTypesNeeded.AddRange(
					moUIChartDataAndStatisticsService.GetEventTypesForStandardDayView().Where(p => !lcolAllEventTypesNeeded.Contains(p)));

			if (poPages.Contains(ePDFReportPage.InsulinReport))
				lcolAllEventTypesNeeded.AddRange(
					moUIChartDataAndStatisticsService.GetEventTypesForInsulinReportPage().Where(p => !lcolAllEventTypesNeeded.Contains(p)));

			if (poPages.Contains(ePDFReportPage.AGPView))
				lcolAllEventTypesNeeded.AddRange(
					moUIChartDataAndStatisticsService.GetEventTypesForTrendReport().Where(p => !lcolAllEventTypesNeeded.Contains(p)));

			if (poPages.Contains(ePDFReportPage.TrendReport))
				lcolAllEventTypesNeeded.AddRange(
					moUIChartDataAndStatisticsService.GetEventTypesForTrendReport().Where(p => !lcolAllEventTypesNeeded.Contains(p)));

			// The passed filter is used here, so the AllDay copy widens only the query it is given
			// to.
			Predicate<cEventDTO> leEventPredicate = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(poPatient.PatientProfile, poFilterSettings, moDateTimeService, lcolAllEventTypesNeeded.ToArray());

            cEvent[] laEventMatches = moEventService.GetEventsMatching(poPatient.Id,
				moDateTimeService.DateTimeToLocalDate(poDateServiceModel.DateFrom!.Value),
				moDateTimeService.DateTimeToLocalDate(poDateServiceModel.DateTo!.Value),
				leEventPredicate);
			return laEventMatches;
		}

		/// <summary>
		/// Picks the chart types for the page, builds chart data for the full range and returns one
		/// SVG string per export. It returns null for pages that have no chart type in the switch,
		/// such as the logbook.
		/// </summary>
		private async Task<string[]> CreateExportedSVGStringChart(ePDFReportPage poPage, cFilterSettings poFilterSettings, cPatient poPatient, SelectedDateServiceModel poDateServiceModel, cEvent[] paEvents,
													SelectedDateServiceModel poDateServiceModelSecond, cEvent[] paEventsSecond)
		{
			List<cMylifeChart> loCharts = new List<cMylifeChart>();
			// The modal chart is used on the AGP page only when there are fewer than 30 events and
			// CGM mode is off. For example, 29 events without CGM give the modal chart, while 30
			// give the AGP chart plus the day-by-day chart.
			bool lbIsModalView = paEvents.Length < 30 && !poPatient.IsCGMModeActive();

			// add specific chart to list
			switch (poPage)
			{
				case ePDFReportPage.DistributionView:
					loCharts.Add(new cDistributionChart());
					break;

				case ePDFReportPage.InsulinReport:
					loCharts.Add(new cInsulinReportChart());
					break;

				case ePDFReportPage.InsulinDayByDayReport:
					loCharts.Add(new cInsulinDayByDayChart());
					break;

				case ePDFReportPage.OverallView:
					loCharts.Add(new cOverallViewTimerangeChart());
					break;

				case ePDFReportPage.StandardDayView:
					loCharts.Add(new cStandardDayChart());
					break;

				case ePDFReportPage.TrendReport:
					// CGM mode picks the CGM variant of the trend chart.
					if (poPatient.IsCGMModeActive())
					{
						loCharts.Add(new cTrendReportChartCGM());
					}
					else
					{
						loCharts.Add(new cTrendReportChart());
					}
					break;

				case ePDFReportPage.AGPView:
					if (lbIsModalView)
					{
						loCharts.Add(new cModalViewChart());
					}
					else
					{
						loCharts.Add(new cAgpReportChart());
						loCharts.Add(new cOverallViewDayByDayChart());
					}
					break;
			}

			// Create chart data
			var loChartData = InitChartDataForExport(poFilterSettings, poDateServiceModel, poDateServiceModelSecond, poPatient, false, paEvents, paEventsSecond);

			// Send charts to svg-export
			if (loCharts.IsNullOrEmpty() || loChartData == null)
			{
				// Pages outside the switch leave loCharts empty and end here with null, which
				// PreparePDFDataSVGPagesAsync checks with IsNullOrEmpty before adding a page.
				aLogger.LogDebug(this, "export is finished.");
				return null;
			}

			List<string> loExport = new List<string>();
			foreach (var loChart in loCharts)
			{
				switch (poPage)
				{
					case ePDFReportPage.InsulinDayByDayReport:
					case ePDFReportPage.InsulinReport:
						{
							// For insulin charts the chart data is rebuilt with explicit
							// preferences, an explicit CGM flag and no secondary range.
							var loPreferences = moExecutionContext.GetUserPreferences();
							var lbIsCgmModeActive = poPatient.IsCGMModeActive();
							// extend chart data for export
							if (poPage == ePDFReportPage.InsulinDayByDayReport)
							{
								// Insulin Day By Day
								loChartData = InitChartDataForExport(poFilterSettings, poDateServiceModel, null, poPatient, false, paEvents, null, loPreferences, lbIsCgmModeActive);
								loChart.ChartData = loChartData;

								loExport.Add(await moSvgExport.SendSvgChart(loChart));
							}
							else
							{ // Insulin Report
								// Key 0 of the weekly ranges is the full range and the rest are
								// calendar weeks. The first SVG therefore covers the whole period,
								// followed by one SVG per week.
								Dictionary<int, DateTime[]> loWeeks = CalculateWeeklyTimeranges(new DateTime(loChartData.DateFrom.Ticks), new DateTime(loChartData.DateTo.Ticks));
								for (int liWeekNr = 0; liWeekNr < loWeeks.Count; liWeekNr++)
								{
									var laRow = loWeeks[liWeekNr];

									var loServiceModel = new SelectedDateServiceModel { SelectedKindOfDateRange = eDateRangeKind.PersonalDateRange, DateFrom = laRow[0], DateTo = laRow[1] };

									// The end is the last day plus one day, and the filter below
									// includes the start and excludes that end.
									long llStartTicks = moDateTimeService.DateTimeToInstant(laRow[0]).ToUnixTimeTicks();
									long llEndTicks = moDateTimeService.DateTimeToInstant(laRow[1].AddDays(1)).ToUnixTimeTicks();

									// Events whose exact type is cEventCgm are left out of every
									// week.
									var loEventsWeek = paEvents.Where(e => e.EventDateTime.ToUnixTimeTicks() >= llStartTicks && e.EventDateTime.ToUnixTimeTicks() < llEndTicks && (e.GetType() != typeof(cEventCgm))).ToList();

									loChartData = InitChartDataForExport(poFilterSettings, loServiceModel, null, poPatient, false, loEventsWeek, null, loPreferences, lbIsCgmModeActive);
									loChart.ChartData = loChartData;
									string lcExport = await moSvgExport.SendSvgChart(loChart);
									loExport.Add(lcExport);
								}
							}
							break;
						}

					default:
						{
							// Default Chart
							loChart.ChartData = loChartData;
							loExport.Add(await moSvgExport.SendSvgChart(loChart));
							break;
						}
				}
			}
			// Modal View and Trends share the same reporting page
			if (poPage == ePDFReportPage.AGPView && !lbIsModalView)
			{
				// remove the full range day by day chart from export
				loExport.RemoveAt(1);

				// create small trend(2 weeks) reports to fit layout
				DateTime loFromDate = (DateTime)poDateServiceModel.DateFrom;
				// The RemoveAt(1) above drops the full-range day-by-day export, because the
				// non-modal AGP case adds the AGP chart first and the day-by-day chart second. The
				// limit here is midnight after DateTo: a DateTo on day 29 gives day 30 at 00:00.
				DateTime loUntilDate = ((DateTime)poDateServiceModel.DateTo).AddDays(1);
				loUntilDate = new DateTime(loUntilDate.Year, loUntilDate.Month, loUntilDate.Day, 0, 0, 0);
				// Splits the range into 12-day windows starting at DateFrom. With DateFrom on day
				// 0 at 00:00 and a limit of day 30, the windows are days 0–12, 12–24 and 24–30,
				// giving three day-by-day SVGs after the AGP one. The do-while always exports at
				// least one window.
				do
				{
					DateTime loDateTo = ((DateTime)loFromDate).AddDays(12); // Chart starts at 0.0 at first day and ends at 23:59 last day
					if (loDateTo > loUntilDate)
					{
						loDateTo = loUntilDate;
					}

					// Each window's chart ends one second before its limit, and the same chart
					// object is reused with new data on every pass.
					loChartData = InitChartDataForExport(poFilterSettings, new SelectedDateServiceModel { DateFrom = loFromDate, DateTo = loDateTo.AddSeconds(-1) }, poDateServiceModelSecond, poPatient, false, paEvents, paEventsSecond);
					// loCharts[1] is the cOverallViewDayByDayChart added in the non-modal AGP
					// case; ExportChartData is called before each send.
					loCharts[1].ChartData = loChartData;
					((cOverallViewDayByDayChart)loCharts[1]).ExportChartData();
					var lcExport = await moSvgExport.SendSvgChart(loCharts[1]);
					loExport.Add(lcExport);
					loFromDate = loDateTo;
				} while (loUntilDate > loFromDate);
			}

			// For AGP the result holds the AGP chart followed by the 12-day windows; for the
			// insulin report it holds the full range followed by the weeks.
			return loExport.ToArray();
		}
		/// <summary>
		/// Splits a range into Monday-to-Sunday weeks keyed 0, 1, 2 and so on, so callers can loop
		/// by index up to Count. Key 0 is the whole range, key 1 runs from the start to the first
		/// Sunday, and later keys are full weeks, with the last one cut at the range end. Times of
		/// day in the inputs carry over, since only AddDays is used.
		/// </summary>
		private Dictionary<int, DateTime[]> CalculateWeeklyTimeranges(DateTime pdtFullStart, DateTime pdtFullend)
		{
			Dictionary<int, DateTime[]> Result = new Dictionary<int, DateTime[]>();

			DateTime[] RowTime = new DateTime[2] { pdtFullStart, pdtFullend };
			Result.Add(0, RowTime);

			// Days from the start to the next Monday: a Wednesday gives (1 - 3 + 7) % 7 = 5, a
			// Sunday gives 1, and a Monday gives 0, which is raised to 7 so a Monday start keeps a
			// full first week.
			int daystillEndofweek = ((int)DayOfWeek.Monday - (int)pdtFullStart.DayOfWeek + 7) % 7;
			if (daystillEndofweek == 0) daystillEndofweek = 7; //End of Week

			DateTime dtTimerangeStart = pdtFullStart.AddDays(daystillEndofweek);

			DateTime dtFirstEnd = pdtFullStart.AddDays(daystillEndofweek - 1);
			// If the range ends before the first Sunday, key 1 ends at the range end and the loop
			// below adds nothing.
			if (DateTime.Compare(dtFirstEnd, pdtFullend) > 0) dtFirstEnd = pdtFullend;
			Result.Add(1, new DateTime[2] { pdtFullStart, dtFirstEnd });

			int TMRnr = 2;
			// Example: the start is a Wednesday and the end the Tuesday 13 days later. Key 1 runs
			// from the start to start+4 (Sunday), key 2 from start+5 to start+11, and key 3 from
			// start+12 to the end, clamped. The next start, start+19, is past the end, so the loop
			// stops.
			while (DateTime.Compare(dtTimerangeStart, pdtFullend) <= 0)
			{
				DateTime[] TMRweek;
				if (DateTime.Compare(dtTimerangeStart.AddDays(6), pdtFullend) > 0)
				{
					TMRweek = new DateTime[2] { dtTimerangeStart, pdtFullend };
				}
				else
				{
					TMRweek = new DateTime[2] { dtTimerangeStart, dtTimerangeStart.AddDays(6) };
				}
				Result.Add(TMRnr, TMRweek);
				dtTimerangeStart = dtTimerangeStart.AddDays(7);
				TMRnr = TMRnr + 1;
			}
			return Result;
		}

		/// <summary>
		/// Converts the arrays to lists. The secondary list stays null when no secondary events are
		/// given, but paEvents itself must not be null.
		/// </summary>
		private cMylifeChartData InitChartDataForExport(cFilterSettings poFilterSettings, SelectedDateServiceModel poDateServiceModel, SelectedDateServiceModel poDateServiceModelSecond, cPatient poPatient, bool pbDisplayChartValues, cEvent[] paEvents, cEvent[] paEventsSecond, cUserPreferences poPreferences = null, bool? pbIsCgmModeActive = null)
		{
			return InitChartDataForExport(poFilterSettings, poDateServiceModel, poDateServiceModelSecond, poPatient, pbDisplayChartValues, paEvents.ToList(), paEventsSecond?.ToList(), poPreferences, pbIsCgmModeActive);
		}

		/// <summary>
		/// Without a secondary range, both secondary dates fall back to DateTime.Now. Preferences
		/// and the CGM flag fall back to the execution context and the patient when not passed, and
		/// pen mode is set only for MDI therapy. Every call in this class passes false for
		/// pbDisplayChartValues.
		/// </summary>
		private cMylifeChartData InitChartDataForExport(cFilterSettings poFilterSettings, SelectedDateServiceModel poDateServiceModel, SelectedDateServiceModel poDateServiceModelSecond, cPatient poPatient, bool pbDisplayChartValues, List<cEvent> plstEvents, List<cEvent> plstEventsSecond, cUserPreferences poPreferences = null, bool? pbIsCgmModeActive = null) =>
			new()
			{
				DateTimeService = moDateTimeService,
				UserPreferences = poPreferences ?? moExecutionContext.GetUserPreferences(),
				FilterSettings = poFilterSettings,
				Formatting = moFormatting,

				PatientProfile = poPatient.PatientProfile,
				PatientTherapy = poPatient.PatientTherapy,
				//default Timerange
				DateFrom = poDateServiceModel.DateFrom!.Value,
				DateTo = poDateServiceModel.DateTo!.Value,
				EventList = plstEvents,
				//Secondary Range for TrendChart
				SecondaryDateFrom = poDateServiceModelSecond != null ? poDateServiceModelSecond.DateFrom!.Value : DateTime.Now,
				SecondaryDateTo = poDateServiceModelSecond != null ? poDateServiceModelSecond.DateTo!.Value : DateTime.Now,
				SecondaryEventList = plstEventsSecond,
				DisplayValues = pbDisplayChartValues,
				IsCGMMode = pbIsCgmModeActive ?? poPatient.IsCGMModeActive(),
				IsPenMode = poPatient.PatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.MDI
			};

		/// <summary>
		/// Queries events of the insulin report types over the given range, using the filter
		/// currently held by the filter selector service rather than the one passed to
		/// PreparePDFData. A null result becomes an empty list.
		/// </summary>
		private List<cEvent> GetInsulinReportEvents(cPatient poCurrentPatient, SelectedDateServiceModel poSelectedDate)
		{
			var larrTypes = moUIChartDataAndStatisticsService.GetEventTypesForInsulinReportPage().ToArray();
			var loEventPredicate = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(poCurrentPatient.PatientProfile, moFilterSelectorService.GetCurrentFilterSettings(), moDateTimeService, larrTypes);
			var larrEvents = moEventService.GetEventsMatching(poCurrentPatient.Id,
					  moDateTimeService.DateTimeToLocalDate(poSelectedDate.DateFrom!.Value),
					  moDateTimeService.DateTimeToLocalDate(poSelectedDate.DateTo!.Value),
					  loEventPredicate);

			if (larrEvents is null)
				return new List<cEvent>();

			return larrEvents.ToList();
		}

		/// <summary>
		/// Returns null when no pages are requested. The statistic types come from the requested
		/// pages, while the date range, patient, filter and preferences come from the UI services;
		/// the events passed in are the main-range matches.
		/// </summary>
		private cStatisticsResult GetStatisticsForPDFReport(ePDFReportPage[] parrPagesToPrint, cEvent[] paEvents)
		{
			if (parrPagesToPrint is null || parrPagesToPrint.Length == 0)
				return null;

			var loCurrentDateServiceModel = moUIDateSelectionService.GetCurrentDateRange();
			cPatientPresenter loActivePatient = moUIPatientService.GetActivePatient();
			cUserPreferences loUserPreferences = moExecutionContext.GetUserPreferences();
			cFilterSettings loFilterSettings = moFilterSelectorService.GetCurrentFilterSettings();

			// OverallView adds its types without a duplicate check. DistributionView,
			// StandardDayView, InsulinReport and AGPView all draw on the same distribution-view
			// source, checked against the list, while the remaining page types add no statistics.
			var loStatisticType = new List<eStatisticsValue>();

			// OverallView
			GetStatisticsForPDFReportParrPages(parrPagesToPrint, loStatisticType, ePDFReportPage.OverallView, false);
			// DistributionView
			GetStatisticsForPDFReportParrPages(parrPagesToPrint, loStatisticType, ePDFReportPage.DistributionView, true);
			// Daybyday
			GetStatisticsForPDFReportParrPages(parrPagesToPrint, loStatisticType, ePDFReportPage.StandardDayView, true);
			// Insulin
			GetStatisticsForPDFReportParrPages(parrPagesToPrint, loStatisticType, ePDFReportPage.InsulinReport, true);
			// Trend
			GetStatisticsForPDFReportParrPages(parrPagesToPrint, loStatisticType, ePDFReportPage.AGPView, true);

			var laStatistics = moUIChartDataAndStatisticsService.GetStatisticsResultsFor(paEvents,
				loCurrentDateServiceModel.DateFrom!.Value,
				loCurrentDateServiceModel.DateTo!.Value,
				loUserPreferences.PreferredNutritionUnit,
				loUserPreferences.PreferredBloodGlucoseUnit,
				loFilterSettings,
				loActivePatient.Patient.PatientProfile,
				loUserPreferences.DateFormat,
				loUserPreferences.PreferredTimeFormat,
				loStatisticType,
				loActivePatient.IsCGMModeActive(),
				loUserPreferences);

			return laStatistics;
		}

		/// <summary>
		/// Adds statistic types for one page when it is requested. pbWithExclusion selects the
		/// distribution-view set, checked for duplicates; otherwise the overall-view set is added
		/// as returned.
		/// </summary>
		private void GetStatisticsForPDFReportParrPages(ePDFReportPage[] parrPagesToPrint, List<eStatisticsValue> poStatisticValue, ePDFReportPage poPage, bool pbWithExclusion)
		{
			if (parrPagesToPrint.Contains(poPage))
			{
				if (pbWithExclusion)
					poStatisticValue.AddRange(moUIChartDataAndStatisticsService.GetStatisticTypesForDistributionView().Where(p => !poStatisticValue.Contains(p)));
				else
					poStatisticValue.AddRange(moUIChartDataAndStatisticsService.GetStatisticTypesForOverallView());
			}
		}

		/// <summary>
		/// Uses the active patient and the current filter from the UI services and queries tracked
		/// events over the range. It then drops events that are invisible in the logbook,
		/// optionally drops CGM events, and sorts the rest by event time in ascending order.
		/// </summary>
		private List<cEvent> GetEventsForLogbook(SelectedDateServiceModel poDateRange, bool pbWithCgmEvents)
		{
			cPatientPresenter loActivePatient = moUIPatientService.GetActivePatient();
			cUserPreferences loUserPreferences = moExecutionContext.GetUserPreferences();
			cFilterSettings loFilterSettings = moFilterSelectorService.GetCurrentFilterSettings();
			var leEventTypes = moEventService.GetPatientEventTypes(loActivePatient.Patient.Id);
			var leEventPredicate = cDataSourcePredicates.GetTrackedEventsQuery(loActivePatient.Patient.PatientProfile, loFilterSettings, leEventTypes, moDateTimeService);
			var larrEvents = moEventService.GetEventsMatching(loActivePatient.Patient.Id,
											  moDateTimeService.DateTimeToLocalDate(poDateRange.DateFrom!.Value),
											  moDateTimeService.DateTimeToLocalDate(poDateRange.DateTo!.Value),
											  leEventPredicate);
			var leFilterEventsForLogBook = FilterForLogBook(larrEvents, pbWithCgmEvents);

			return leFilterEventsForLogBook?.OrderBy(x => x.EventDateTime).ToList() ?? new List<cEvent>();
		}

		private IEnumerable<cEvent> FilterForLogBook(IEnumerable<cEvent> poEvents, bool pbWithCgmEvents)
		{
			// The condition reduces to: pbWithCgmEvents is true, or the event's exact type is not
			// cEventCgm.
			return poEvents.Where(loEvent => !loEvent.IsInvisibleForLogBook() && (pbWithCgmEvents || (!pbWithCgmEvents && loEvent.GetType() != typeof(cEventCgm))));
		}
	}
}
