/*
 * View model for a success report that compares glucose readings in a selected date range with a
 * period of equal length just before it. When the patient changes, the start date is reset to 1
 * January 1970, which acts as a marker. RefreshLocalData then replaces that marker with the latest
 * events day, or with 13 days before today if there are no events. When the range changes, the
 * control's selected index is saved to the user preferences and the data is refreshed. Each
 * refresh passes both event lists, the range length and the preferred glucose unit to the report
 * service, and publishes the indicators it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Reports
{
	public class cDashboardSuccessReport : cTranslatedViewModelWithInitialization
	{
		private string mtTrendsShortPatientName;

		private readonly iCurrentPatientChangeNotifier mPatientChangeNotifier;
		private readonly cSuccessReportService mSuccessReportService;

		private readonly cDashboardDateRangeControl mtSuccessDateControl;
		private readonly iFormatting mUiServices;
		private iEventService moEventService;
		private cDateTimeService moDateTimeService;
		private cFilterSettings moFilterSettings;
		private IExecutionContext moExecutionContext;

		public cDashboardSuccessReport(cSuccessReportService pSuccessReportService,
			iCurrentPatientChangeNotifier pPatientChangeNotifier,
			cLanguageService poLanguage, iFormatting pUiServices, cDashboardDateRangeControl successDateControl,
			iEventService poEventService, cDateTimeService poDateTimeService, IExecutionContext poExecutionContext) :
			base(poLanguage)
		{
			mSuccessReportService = pSuccessReportService;
			mPatientChangeNotifier = pPatientChangeNotifier;
			mPatientChangeNotifier.SelectedPatientChangedEvent += OnPatientChanged;
			mUiServices = pUiServices;
			mtSuccessDateControl = successDateControl;
			moExecutionContext = poExecutionContext;

			moEventService = poEventService;
			moDateTimeService = poDateTimeService;

			// These settings are fixed at construction and shared by both period queries. They
			// cover whole days and both device and manual glucose entries.
			moFilterSettings = new cFilterSettings();
			moFilterSettings.AllDay = true;
			moFilterSettings.ShowDeviceGlucoseEntries = true;
			moFilterSettings.ShowManualGlucoseEntries = true;

			SuccessDateControl.DateRangeChangedEvent += SuccessDateControl_DateRangeChangedEvent;
			DiabetesIndicators = new ObservableCollection<sDiabetesIndicator>();
		}

		private void SuccessDateControl_DateRangeChangedEvent(object sender, cDatePickerChangeEventArgs e)
		{
			var oUserPrefs = moExecutionContext.GetUserPreferences();
			
			// Only the selected index of the control is stored, not the dates themselves.
			oUserPrefs.TrendReportSelTimeInterval = SuccessDateControl.SelectedIndex;
			moExecutionContext.UpdateUserPreferencesTo(oUserPrefs, false);
			RefreshLocalData();
		}

		public ObservableCollection<sDiabetesIndicator> DiabetesIndicators { get; private set; }

		public cDashboardDateRangeControl SuccessDateControl
		{
			get { return mtSuccessDateControl; }
		}

		public string TrendsShortPatientName
		{
			get { return mtTrendsShortPatientName; }
			set { Set(() => TrendsShortPatientName, ref mtTrendsShortPatientName, value); }
		}

		/// <summary>
		/// A language change reloads only the title text. The indicators are not recomputed.
		/// </summary>
		protected override void OnLanguageChanged(object sender, EventArgs e)
		{
			UpdatePageControls();
		}

		/// <summary>
		/// The indicators are recomputed each time the view loads.
		/// </summary>
		protected override void OnViewLoaded()
		{
			RefreshLocalData();
		}

		private void LoadTextFieldValues()
		{
			var oPatient = mPatientChangeNotifier.SelectedPatient;
			TrendsShortPatientName = MylifeTranslationDesigner.GetString("Trends") + " " + mUiServices.GetPatientNameShort(oPatient.FirstName, oPatient.LastName);
		}

		private void OnPatientChanged(object sender, cPatientChangedEventArgs e)
		{
			LoadTextFieldValues();

			// This marker date makes RefreshLocalData choose a new start from the patient's data.
			var oBaseLocalDate = new LocalDate(1970, 1, 1);
			mtSuccessDateControl.PeriodStartDate = oBaseLocalDate;
			RefreshLocalData();
		}

		private void RefreshLocalData()
		{
			var oPatient = mPatientChangeNotifier.SelectedPatient;
			// With no patient selected, nothing is refreshed and DiabetesIndicators keeps its
			// earlier contents.
			if (oPatient == cPatient.Null)
				return;
			var oBaseLocalDate = new LocalDate(1970, 1, 1);
			if (mtSuccessDateControl.PeriodStartDate == oBaseLocalDate)
			{
				LocalDate? oLatestEventsDay = moEventService.GetLatestEventsRangeDay(oPatient.Id, -1);
				if (!oLatestEventsDay.HasValue)
				{
					DateTime oFallbackStartDate = DateTime.Now.AddDays(-13);
					mtSuccessDateControl.PeriodStartDate = new LocalDate(oFallbackStartDate.Year, oFallbackStartDate.Month, oFallbackStartDate.Day);
				}
				else
				{
					mtSuccessDateControl.PeriodStartDate = oLatestEventsDay.Value;
				}
			}

			// Only the calendar parts are copied, so both DateTimes are at midnight and their
			// difference is a whole number of days.
			DateTime oDateStartDate = new DateTime(mtSuccessDateControl.PeriodStartDate.Year,
				mtSuccessDateControl.PeriodStartDate.Month, mtSuccessDateControl.PeriodStartDate.Day);
			DateTime oDateEndDate = 
				new DateTime(mtSuccessDateControl.PeriodEndDate.Year, mtSuccessDateControl.PeriodEndDate.Month, mtSuccessDateControl.PeriodEndDate.Day);
			// Both ends count; for example 1 to 14 March gives 14 days.
			TimeSpan oDateDifference = oDateEndDate.AddDays(1) - oDateStartDate;

			var oPatientEvents = GetEvents(oPatient);
			// A new collection is assigned instead of clearing the old one. Bindings therefore
			// only see it through the property change raised at the end.
			DiabetesIndicators = new ObservableCollection<sDiabetesIndicator>();
			var oDiabetesIndicators = 
				mSuccessReportService.GetReportIndicators(new sReportCalculationOptions(oPatient, oPatientEvents[0], oPatientEvents[1], oDateDifference,
					moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit));
			foreach (var indicator in oDiabetesIndicators)
			{
				DiabetesIndicators.Add(indicator);
			}

			this.RaisePropertyChanged(() => DiabetesIndicators);
		}

		private List<cEventBg> GetEventsAsEventBg(cEvent[] paEvents)
		{
			var oEventBgList = new List<cEventBg>();
			// Null or empty input gives an empty list.
			if (paEvents == null || paEvents.Length == 0)
				return oEventBgList;
			foreach(var oEvent in paEvents)
			{
				// An element that is not a cEventBg is added as null, so the result always has as
				// many entries as the input.
				oEventBgList.Add(oEvent as cEventBg);
			}

			return oEventBgList;
		}

		private List<List<cEventBg>> GetEvents(cPatient poPatient)
		{
			List<cEventBg> pBeforeEvents;
			List<cEventBg> pAfterEvents;
	
			// Only the glucose readings are queried.
			var minMealEvents = cManufacturerEventTypes.GetBloodGlucoseEventTypes();
			var pFilterPredicate = Valrolin.mylife.Client.Services.cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
				poPatient.PatientProfile, moFilterSettings, moDateTimeService, minMealEvents);
	
			var eventsBeforeList = moEventService.GetEventsMatching(poPatient.Id,
				mtSuccessDateControl.PeriodStartDate,
				mtSuccessDateControl.PeriodEndDate, pFilterPredicate);
			// The comparison period ends the day before the selected start and starts the selected
			// length earlier; for 20 to 30 April (11 days) it runs from 9 to 19 April.
			var eventsAfterList = moEventService.GetEventsMatching(poPatient.Id,
				mtSuccessDateControl.PeriodStartDate.Minus(NodaTime.Period.Between(mtSuccessDateControl.PeriodStartDate, mtSuccessDateControl.PeriodEndDate) + NodaTime.Period.FromDays(1)),
				mtSuccessDateControl.PeriodStartDate.Minus(NodaTime.Period.FromDays(1)), pFilterPredicate);

			cEvent[] oFilteredPatientEvents = eventsBeforeList;
			cEvent[] oPostFilteredPatientEvents = eventsAfterList;

			pBeforeEvents = GetEventsAsEventBg(oFilteredPatientEvents);
			pAfterEvents = GetEventsAsEventBg(oPostFilteredPatientEvents);

			// The selected-range list comes first and the comparison list second; RefreshLocalData
			// relies on this order.
			return new List<List<cEventBg>>() { pBeforeEvents, pAfterEvents };
		}

		private void UpdatePageControls()
		{
			LoadTextFieldValues();
		}
	}
}
