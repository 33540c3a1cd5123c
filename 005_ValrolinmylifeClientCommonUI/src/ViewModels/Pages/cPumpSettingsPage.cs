/*
 * Shows the pump settings and bolus calculator settings of the active patient, and lets the user
 * step through each pump's uploads or compare two uploads from pumps of the same device type.
 * ReInitializeViewForSelectedPatient drives every reload: ResetViews clears the selections and
 * adds placeholder rows, LoadBolusCalculatorSettings fills the bolus tables, and UseUploads groups
 * pump uploads by name and serial number, newest first, then selects the newest upload of the most
 * recently uploaded device. The main-device and compared-device setters rebuild each other's
 * device lists. SelectedUploadFirst and ComparedUpload feed the earlier and later sides of
 * DeviceUploadComparison, which the basal chart reads. BeforePageIsDisplayed creates that
 * comparison and subscribes to patient and import events, and BeforePageIsClosed clears state and
 * unsubscribes, so the two calls must come in pairs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cPumpSettingsPage : cPageViewModelBase
    {
        /// <summary>
        /// Maps each pump's name-and-serial key to its device type id. UseUploads fills it, and
        /// GetAllPumpsForDeviceType reads it to find pumps of the same type.
        /// </summary>
        private Dictionary<string, int> mdicAllDevicesTypeAndName;
        private readonly cDateTimeService moDateTimeService;
        private readonly iDeviceService moPumpDataUploadService;
        private cDeviceUploadComparison moDeviceUploadComparison;
        private eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
        private eNutritionUnit mePreferredNutritionUnit;
        private readonly IExecutionContext moExecutionContext;
        private iMessageService moMessageService;
        private iDeviceService moDeviceService;
        private iUIPatientService moUIPatientService;
        private iUIFilterSelectorService moUIFilterSelectorService;
        private iUIDateSelectionService moUIDateSelectionService;
        private readonly iUIDeviceImportService moUIDeviceImportService;
        private List<string> mcolAllAvailableDeviceNamesForPatient;
        private const int SingleDeviceCount = 1;
        /// <summary>
        /// Uploads per pump key, held newest first because UseUploads adds them in descending
        /// upload time. Index 0 is the latest upload, so "next" means a lower index and "previous"
        /// a higher one.
        /// </summary>
        private Dictionary<string, List<cPumpDataUploadPresenter>> mdicAllImportsPerPump;
        /// <summary>
        /// Device list for the main selector. The ComparedDevice setter replaces it with the
        /// devices that share the compared pump's type.
        /// </summary>
        private cModelSorter<string> mcolAllDevices;
        public cModelSorter<string> AllAvailableDevices
        {
            get { return mcolAllDevices; }
            set { mcolAllDevices = value; }
        }
        private BolusCalculatorPresenter moBolusCalculatorPresenter;
        private cMylifeChartData moChartData;
        private static cPatientProfile moCurrentPatientProfile;
        private Visibility moActiveBasalPopupVisibility = Visibility.Hidden;
        private bool mbIsColumnVisible;
        private Visibility mbShowChartButtonVisibility = Visibility.Hidden;
        /// <summary>
        /// Starts as Current. It becomes None when the patient has no id or no pump uploads.
        /// </summary>
        private PumpSettingsView meSelectedView = PumpSettingsView.Current;
        private cPositionModel<string> moSelectedMainDevice;
        /// <summary>
        /// The upload on the earlier side of the comparison. The stepping helpers change it by ref,
        /// and the caller then assigns it back through its setter so that notifications fire and
        /// the comparison updates.
        /// </summary>
        private cPumpDataUploadPresenter moSelectedUploadFirst;
        private List<cPumpDataUploadPresenter> mcolAllUploadsForSelectedPump;
        /// <summary>
        /// Same-type devices offered for comparison, rebuilt each time the main device changes.
        /// </summary>
        private cModelSorter<string> mcolAllComparableDevices;
        private List<cPumpDataUploadPresenter> mcolComparableUploads;
        private cPumpDataUploadPresenter moComparedUpload;
        private cPositionModel<string> moComparedDevice;

        public cPumpSettingsPage(IExecutionContext poExecutionContext, cLanguageService poLanguage, cDateTimeService poDateTimeService, iFormatting poFormatting,
            iDeviceService poDeviceService, iMessageService poMessageService, iUIPatientService poUiPatientService,
            iUIFilterSelectorService poFilterSelectorService, iUIDateSelectionService poUIDateSelectionService,
            iUIDeviceImportService poUIDeviceImportService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            // The same device service is kept in two fields. Units read from preferences here are
            // read again in OnViewLoaded before each reload.
            moMessageService = poMessageService;
            moDateTimeService = poDateTimeService;
            moPumpDataUploadService = poDeviceService;
            moUIFilterSelectorService = poFilterSelectorService;
            moUIDateSelectionService = poUIDateSelectionService;
            moDeviceUploadComparison = new cDeviceUploadComparison(Formatting, moDateTimeService);
            moDeviceService = poDeviceService;
            moUIDeviceImportService = poUIDeviceImportService;
            moExecutionContext = poExecutionContext;
            var colPreferences = poExecutionContext.GetUserPreferences();
            mePreferredBloodGlucoseUnit = colPreferences.PreferredBloodGlucoseUnit;
            mePreferredNutritionUnit = colPreferences.PreferredNutritionUnit;
            moUIPatientService = poUiPatientService;
            mcolAllUploadsForSelectedPump = new List<cPumpDataUploadPresenter>();
            mdicAllImportsPerPump = new Dictionary<string, List<cPumpDataUploadPresenter>>();

            // Next and previous map to newer and older uploads, because every upload list is
            // sorted newest first.
            SelectNextUploadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SelectNextAction);
            SelectPreviousUploadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SelectPreviousAction);
            SelectNextComparableUploadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SelectNextComparableUploadAction);
            SelectPreviousComparableUploadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SelectPreviousComparableUploadAction);
            ClearSelectionCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ClearComparisonSelectionAction);
            ShowActiveBasalProgramCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ShowActiveBasalProgramChartAction);
            HideChartCommand = new GalaSoft.MvvmLight.Command.RelayCommand(HideChartAction);

            // Each of the three row collections starts empty. ResetViews adds one placeholder row
            // to each, and the loaded settings replace those rows.
            moBolusCalculatorPresenter = new BolusCalculatorPresenter();
            moBolusCalculatorPresenter.BolusCalculatorBGEntries = new System.Collections.ObjectModel.ObservableCollection<cBolusCalculatorEntry>();
            moBolusCalculatorPresenter.BolusCalculatorIoBEntries = new System.Collections.ObjectModel.ObservableCollection<cBolusCalculatorEntry>();
            moBolusCalculatorPresenter.BolusCalculatorCorrectionFactorEntries = new System.Collections.ObjectModel.ObservableCollection<cBolusCalculatorEntry>();
        }

        public BolusCalculatorPresenter BolusCalcPresenter
        {
            get { return moBolusCalculatorPresenter; }
            set
            {
                moBolusCalculatorPresenter = value;
                RaisePropertyChanged("" + nameof(BolusCalcPresenter) + "");
            }
        }

        public cMylifeChartData ChartData
        {
            get { return moChartData; }
            set
            {
                moChartData = value;
                RaisePropertyChanged("" + nameof(ChartData) + "");
            }
        }

        /// <summary>
        /// Static, so bindings can reach it without the instance. It is set when the page is
        /// displayed and whenever the active patient changes.
        /// </summary>
        public static cPatientProfile CurrentPatientProfile
        {
            get { return moCurrentPatientProfile; }
            set
            {
                moCurrentPatientProfile = value;
                NotifyStaticPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so a call from
        /// CurrentPatientProfile's setter reports "CurrentPatientProfile".
        /// </summary>
        protected static void NotifyStaticPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string ptPropertyName = null)
        {
            StaticPropertyChanged?.Invoke(null, new System.ComponentModel.PropertyChangedEventArgs(ptPropertyName));
        }

        /// <summary>
        /// WPF binds to static properties by listening for a static event with this name and
        /// signature.
        /// </summary>
        public static event System.ComponentModel.PropertyChangedEventHandler StaticPropertyChanged;

        /// <summary>
        /// Clearing ComparedDevice already nulls the compared upload and its list. The net effect
        /// is an empty later comparison side and a hidden chart button.
        /// </summary>
        private void ClearComparisonSelectionAction()
        {
            ComparedDevice = null;
            ComparableUploads = null;
            ComparedUpload = null;
        }

        /// <summary>
        /// The popup becomes visible before the data is built. ChartData is null when either side
        /// of the comparison is missing.
        /// </summary>
        private void ShowActiveBasalProgramChartAction()
        {
            ActiveBasalPopupVisibility = Visibility.Visible;
            ChartData = GetMylifeChartData();
        }

        private void HideChartAction()
        {
            ActiveBasalPopupVisibility = Visibility.Hidden;
        }

        public GalaSoft.MvvmLight.Command.RelayCommand ClearSelectionCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand SelectNextUploadCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand SelectPreviousUploadCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand SelectNextComparableUploadCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand SelectPreviousComparableUploadCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand ShowActiveBasalProgramCommand { get; private set; }

        public GalaSoft.MvvmLight.Command.RelayCommand HideChartCommand { get; private set; }
        public Visibility ActiveBasalPopupVisibility
        {
            get { return moActiveBasalPopupVisibility; }
            set
            {
                moActiveBasalPopupVisibility = value;
                RaisePropertyChanged("" + nameof(ActiveBasalPopupVisibility) + "");
            }
        }

        public Visibility ShowChartButtonVisibility
        {
            get { return mbShowChartButtonVisibility; }
            set
            {
                mbShowChartButtonVisibility = value;
                RaisePropertyChanged("" + nameof(ShowChartButtonVisibility) + "");
            }
        }

        /// <summary>
        /// Sets the flags for each view and then notifies. None gives an empty page with the column
        /// hidden, while Comparison and Current show data with the column visible.
        /// IsColumnVisible's own setter raises nothing, so the notification here is the only one
        /// the UI gets for it.
        /// </summary>
        public PumpSettingsView SelectedView
        {
            get { return meSelectedView; }
            set
            {
                meSelectedView = value;
                switch (value)
                {
                    case PumpSettingsView.None:
                        PumpDataUploadIsEmpty = true;
                        IsColumnVisible = false;
                        break;
                    case PumpSettingsView.Comparison:
                        PumpDataUploadIsEmpty = false;
                        IsColumnVisible = true;
                        break;
                    default:
                        PumpDataUploadIsEmpty = false;
                        IsColumnVisible = true;
                        break;
                }
                RaisePropertyChanged("" + nameof(PumpDataUploadIsEmpty) + "");
                RaisePropertyChanged("" + nameof(SelectedView) + "");
                RaisePropertyChanged("" + nameof(IsColumnVisible) + "");

            }
        }

        public bool IsColumnVisible
        {
            get { return mbIsColumnVisible; }
            set { mbIsColumnVisible = value; }
        }

        public cDeviceUploadComparison DeviceUploadComparison
        {
            get { return moDeviceUploadComparison; }
            set
            {
                moDeviceUploadComparison = value;
                RaisePropertyChanged("" + nameof(DeviceUploadComparison) + "");
            }
        }
        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("DeviceSettings");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.PumpSettingsPage; }
        }

        /// <summary>
        /// A custom numeric format that carries the translated unit as literal text, so 1.5 becomes
        /// "1.50 " followed by the unit text.
        /// </summary>
        public static string FormatStringBasalWithUnits
        {
            get { return "{0:0.00 "+MylifeTranslationDesigner.GetString("UnitsInsulin")+"}"; }
        }

        /// <summary>
        /// "#" digits print nothing for zero, so 2.5 gives "2.5  h" and 0 gives only "  h".
        /// </summary>
        public static string FromatStringWithHours
        {
            get { return "{0:#.##  h}"; }
        }

        /// <summary>
        /// Three sections for positive, zero and negative values: 4 gives "4 h", 0 gives a single
        /// space, and any negative value gives "-".
        /// </summary>
        public static string FormatOmniPodAutoOff
        {
            get { return "{0:#.## h; ;-}"; }
        }

        /// <summary>
        /// Only SelectedView's setter changes it, and that setter raises the notification.
        /// </summary>
        public bool PumpDataUploadIsEmpty { get; set; }

        protected override void OnViewLoaded()
        {
            // Preferences are read again here so that the presenters built during the reload use
            // the units the user currently prefers.
            var preferences = moExecutionContext.GetUserPreferences();
            mePreferredNutritionUnit = preferences.PreferredNutritionUnit;
            mePreferredBloodGlucoseUnit = preferences.PreferredBloodGlucoseUnit;
            ReInitializeViewForSelectedPatient();
        }

        private cMylifeChartData GetMylifeChartData()
        {
            // Both comparison sides must be set before anything is built. Basal entries are
            // unwrapped to their models, with the earlier side as device 1 and the later side as
            // device 2, and the device name array keeps the same order. Both ends of the date
            // range are read with .Value, so both must be set. The event list is passed empty.
            if (moDeviceUploadComparison.EarlierPumpSettings == null || moDeviceUploadComparison.LaterPumpSettings == null) return null;
            var tcolSelectedPatient = moUIPatientService.GetActivePatient().Patient;
            var taNameDevices = new[] { moDeviceUploadComparison.EarlierPumpSettings.NameAndSerialNumber, moDeviceUploadComparison.LaterPumpSettings.NameAndSerialNumber };

            var taBasalProgramEntry = moDeviceUploadComparison.EarlierPumpSettings.ActiveBasalProgram.BasalProgramEntries;
            var taBasalProgramEntry1 = moDeviceUploadComparison.LaterPumpSettings.ActiveBasalProgram.BasalProgramEntries;
            var tcBasalProgramEntryList = new cBasalProgramEntry[taBasalProgramEntry.Count()];
            for (var ii = 0; ii < taBasalProgramEntry.Count(); ii++)
            {
                tcBasalProgramEntryList[ii] = taBasalProgramEntry.ElementAt(ii).Model;
            }

            var tcBasalProgramEntryList1 = new cBasalProgramEntry[taBasalProgramEntry1.Count()];
            for (var ii = 0; ii < taBasalProgramEntry1.Count(); ii++)
            {
                tcBasalProgramEntryList1[ii] = taBasalProgramEntry1.ElementAt(ii).Model;
            }

            return new cMylifeChartData
            {
                DateTimeService = moDateTimeService,
                UserPreferences = moExecutionContext.GetUserPreferences(),
                FilterSettings = moUIFilterSelectorService.GetCurrentFilterSettings(),
                Formatting = Formatting,
                PatientProfile = tcolSelectedPatient.PatientProfile,
                PatientTherapy = tcolSelectedPatient.PatientTherapy,
                DateFrom = moUIDateSelectionService.GetCurrentDateRange().DateFrom.Value,
                DateTo = moUIDateSelectionService.GetCurrentDateRange().DateTo.Value,
                EventList = new List<cEvent>(),
                BasalProgramEntryDev1 = tcBasalProgramEntryList,
                BasalProgramEntryDev2 = tcBasalProgramEntryList1,
                DeviceNames = taNameDevices,
                IsCGMMode = tcolSelectedPatient.IsCGMModeActive()
            };
        }

        /// <summary>
        /// ResetViews runs first so that nothing from the previous patient remains. An empty
        /// patient id switches to the None view before the loading dialog opens, and every later
        /// exit closes the dialog. Bolus settings load before the uploads, so ActiveBasalProfile is
        /// null at that point, because ResetViews just cleared SelectedUploadFirst;
        /// InitUIForSelectedMainDevice fills it later.
        /// </summary>
        private void ReInitializeViewForSelectedPatient()
        {
            ResetViews();
            var tcolSelectedPatient = moUIPatientService.GetActivePatient();
            if (tcolSelectedPatient.Patient.Id == Guid.Empty)
            {
                SelectedView = PumpSettingsView.None;
                return;
            }
            moMessageService.DisplayLoadingDialog();
            LoadBolusCalculatorSettings(tcolSelectedPatient.Patient.Id);
            // The service is asked only for pump uploads, and UseUploads filters by the same type
            // again.
            var taUploadHistory = moPumpDataUploadService.GetDeviceUploads(tcolSelectedPatient.Patient.Id, loUpload => loUpload.DeviceTypeId == (int)eDeviceType.Pump);
            if (taUploadHistory == null || !taUploadHistory.Any())
            {
                SelectedView = PumpSettingsView.None;
                moMessageService.EndLoadingDialog();
                return;
            }
            UseUploads(taUploadHistory);
            SelectedView = PumpSettingsView.Current;
            moMessageService.EndLoadingDialog();

        }

        /// <summary>
        /// Selections go through their setters so that dependent lists and the comparison update.
        /// Setting SelectedMainDevice to null makes InitUIForSelectedMainDevice do nothing.
        /// DeviceUploadComparison must not be null here, because the SelectedUploadFirst setter
        /// writes to it.
        /// </summary>
        public void ResetViews()
        {
            mdicAllDevicesTypeAndName?.Clear();
            mdicAllImportsPerPump?.Clear();
            mcolAllComparableDevices = null;
            mcolAllDevices = null;
            mcolAllUploadsForSelectedPump?.Clear();
            mcolComparableUploads?.Clear();
            SelectedMainDevice = null;
            SelectedUploadFirst = null;
            ComparedDevice = null;
            ComparedUpload = null;
            moBolusCalculatorPresenter?.Clear();
            // One whole-day placeholder row per table. The Set methods replace a table only when
            // its setting has entries, so an empty setting keeps its placeholder.
            SetEmptyRow(CalcType.BgEntry);
            SetEmptyRow(CalcType.CorrectionFactor);
            SetEmptyRow(CalcType.ICRatio);
        }

        public void LoadBolusCalculatorSettings(Guid poPatientGuid)
        {
            var tcBolusCalcSettings = moUIPatientService.GetCurrentBolusCalcSettings(poPatientGuid);

            // Reads the current main upload, which is null during a full reload.
            moBolusCalculatorPresenter.ActiveBasalProfile = SelectedUploadFirst?.ActiveBasalProgram?.BasalProgramName;
            moBolusCalculatorPresenter.BolusCalcStatus = tcBolusCalcSettings.UseSuggestedBolus ? MylifeTranslationDesigner.GetString("BolusSettingsOn") : MylifeTranslationDesigner.GetString("BolusSettingsOff");
            // A zero minimum BG or zero maximum bolus shows the placeholder. A nonzero maximum
            // bolus such as 10 shows "10 " followed by the insulin unit text.
            moBolusCalculatorPresenter.MinBgForCalc = tcBolusCalcSettings.MinimumBGForCalculationInMgPerDL == 0 ? cConstantsPC.EMPTY_PLACEHOLDER : GetFormattedTargetValues(tcBolusCalcSettings.MinimumBGForCalculationInMgPerDL);
            moBolusCalculatorPresenter.MaxBolusSuggestion = tcBolusCalcSettings.MaxBolusInU == 0 ? cConstantsPC.EMPTY_PLACEHOLDER : string.Format("{0} {1}", tcBolusCalcSettings.MaxBolusInU, MylifeTranslationDesigner.GetString("UnitsInsulin"));

            SetBolusTargetValue(tcBolusCalcSettings);
            SetCorrectionFactor(tcBolusCalcSettings);
            SetCarbsRatio(tcBolusCalcSettings);

            moBolusCalculatorPresenter.InsDuration = SetDurationOfInsulin(tcBolusCalcSettings);
            moBolusCalculatorPresenter.IoBDefinition = SetIOBHandlingMode(tcBolusCalcSettings);
        }

        /// <summary>
        /// A missing duration shows the placeholder. Otherwise Formatting converts the minutes and
        /// the translated hours label is appended.
        /// </summary>
        private string SetDurationOfInsulin(cBoluscalcSettings poBolusCalcSettings)
        {
            if (poBolusCalcSettings.DurationOfInsulinActivityInMinutes.HasValue)
            {
                var tsDurationInsulin = Formatting.GetMinutesInHoursAndMinutes(poBolusCalcSettings.DurationOfInsulinActivityInMinutes);
                return tsDurationInsulin + " " + MylifeTranslationDesigner.GetString("Hours");
            }

            return cConstantsPC.EMPTY_PLACEHOLDER;
        }

        /// <summary>
        /// Any mode other than the two listed shows the "NoContextDefined" text.
        /// </summary>
        private string SetIOBHandlingMode(cBoluscalcSettings poBolusCalcSettings)
        {
            switch (poBolusCalcSettings.IOBHandlingMode)
            {
                case eIOBHandlingMode.SubtractFromCorrectionAndMeal:
                    return MylifeTranslationDesigner.GetString("UI_SubtractFromCorrectionAndMeal");
                case eIOBHandlingMode.SubtractFromCorrectionOnly:
                    return MylifeTranslationDesigner.GetString("UI_SubtractFromCorrection");
                default:
                    return MylifeTranslationDesigner.GetString("NoContextDefined");
            }
        }

        /// <summary>
        /// Chooses which table SetEmptyRow fills. ICRatio rows go into BolusCalculatorIoBEntries,
        /// the same collection that SetCarbsRatio fills.
        /// </summary>
        private enum CalcType
        {
            BgEntry,
            CorrectionFactor,
            ICRatio
        }

        private void SetEmptyRow(CalcType poCalcType)
        {
            // The period spans the whole day in the user's time format, and the value is the
            // placeholder.
            var tsTimePeriod = moExecutionContext.GetUserPreferences().PreferredTimeFormat == eTimeFormat.AmPm ? "12:00am - 11:59pm" : "00:00 - 24:00";
            var tsTime = cConstantsPC.EMPTY_PLACEHOLDER;

            switch (poCalcType)
            {
                case CalcType.BgEntry:
                    moBolusCalculatorPresenter.BolusCalculatorBGEntries.Add(new cBolusCalculatorEntry(tsTimePeriod, tsTime));
                    break;
                case CalcType.ICRatio:
                    moBolusCalculatorPresenter.BolusCalculatorIoBEntries.Add(new cBolusCalculatorEntry(tsTimePeriod, tsTime));
                    break;
                default:
                    moBolusCalculatorPresenter.BolusCalculatorCorrectionFactorEntries.Add(new cBolusCalculatorEntry(tsTimePeriod, tsTime));
                    break;
            }
        }

        /// <summary>
        /// Returns before Clear when there are no targets, which keeps the placeholder row.
        /// Exceptions are logged and not rethrown, so a failure partway through leaves the rows
        /// added so far.
        /// </summary>
        private void SetBolusTargetValue(cBoluscalcSettings poBolusCalcSettings)
        {
            try
            {
                if(poBolusCalcSettings.TargetBG.Count == 0) return;

                moBolusCalculatorPresenter.BolusCalculatorBGEntries.Clear();

                foreach (var tcBGTarget in poBolusCalcSettings.TargetBG)
                {
                    var tsTimeRange = GetBCTimeRangeFormat(tcBGTarget.TargetBGStartTimeAsTicks, tcBGTarget.TargetBGEndTimeAsTicks);
                    var tsTargetBG = GetFormattedTargetValues(tcBGTarget.TargetBGValueInMgPerDl);

                    moBolusCalculatorPresenter.BolusCalculatorBGEntries.Add(new cBolusCalculatorEntry(tsTimeRange, tsTargetBG));
                }
            }
            catch(Exception ex)
            {
                aLogger.LogException(GetType(), ex, "Error while setting Bolus Target Value row");
            }
        }

        /// <summary>
        /// Follows the same pattern as the target rows. Each value is the grams of carbs followed
        /// by "/" and the translated per-insulin text, so 12 becomes "12/" plus that text.
        /// </summary>
        private void SetCarbsRatio(cBoluscalcSettings poBolusCalcSettings)
        {
            try
            {
                if(poBolusCalcSettings.ICRatio.Count == 0) return;

                moBolusCalculatorPresenter.BolusCalculatorIoBEntries.Clear();

                foreach (var tcCarbRatio in poBolusCalcSettings.ICRatio)
                {
                    var tsTimeRange = GetBCTimeRangeFormat(tcCarbRatio.ICRatioStartTimeAsTicks, tcCarbRatio.ICRatioEndTimeAsTicks);
                    moBolusCalculatorPresenter.BolusCalculatorIoBEntries.Add(new cBolusCalculatorEntry(tsTimeRange, $"{tcCarbRatio.ICRatioValueInGCarbs}/{MylifeTranslationDesigner.GetString("CarbsPerInsulin")}"));
                }
            }
            catch(Exception ex)
            {
                aLogger.LogException(GetType(), ex, "Error while setting Carb Ratio row");
            }
        }

        /// <summary>
        /// The correction factor value goes through the blood glucose formatting, so it appears in
        /// the preferred unit, followed by "/" and the insulin unit text.
        /// </summary>
        private void SetCorrectionFactor(cBoluscalcSettings poBolusCalcSettings)
        {
            try
            {
                if(poBolusCalcSettings.CorrectionFactor.Count == 0) return;

                moBolusCalculatorPresenter.BolusCalculatorCorrectionFactorEntries.Clear();

                foreach (var tcCorrectonFactor in poBolusCalcSettings.CorrectionFactor)
                {
                    var tsTimeRange = GetBCTimeRangeFormat(tcCorrectonFactor.CorrectionFactorStartTimeAsTicks, tcCorrectonFactor.CorrectionFactorEndTimeAsTicks);
                    var tsCorrectionFactor = GetFormattedTargetValues(tcCorrectonFactor.CorrectionFactorValueInMgPerDlPerU);

                    moBolusCalculatorPresenter.BolusCalculatorCorrectionFactorEntries.Add(new cBolusCalculatorEntry(tsTimeRange, tsCorrectionFactor + "/" + MylifeTranslationDesigner.GetString("UnitsInsulin")));
                }
            }
            catch(Exception ex)
            {
                aLogger.LogException(GetType(), ex, "Error while setting Correction Factor row");
            }
        }

        /// <summary>
        /// Takes a value in mg/dL and shows it in the preferred unit with that unit's translated
        /// name. In mg/dL mode, 100 becomes "100 " plus the unit name; the other unit uses AsMmolL.
        /// </summary>
        private string GetFormattedTargetValues(decimal pdValue)
        {
            var tcBloodGlucose = new sBloodGlucose(pdValue);
            var tsTranslation = mePreferredBloodGlucoseUnit.GetTranslation();
            return mePreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL ? string.Format("{0} {1}", tcBloodGlucose.AsMgDl, tsTranslation) : string.Format("{0} {1}", tcBloodGlucose.AsMmolL, tsTranslation);
        }

        /// <summary>
        /// Start and end are tick counts from midnight. For example, 09:30 is 342,000,000,000 ticks
        /// and prints as "09:30", or "09:30 AM" in the AM/PM format.
        /// </summary>
        private string GetBCTimeRangeFormat(long poStartTime, long poEndTime)
        {
            var tcLocalTime = ToLocalTimeType(poStartTime);
            var tsTimeFrom = GetTime(tcLocalTime);
            var tcLocalTimeTo = ToLocalTimeType(poEndTime);
            var tsTimeTo = GetTime(tcLocalTimeTo);
            return tsTimeFrom + " - " + tsTimeTo;
        }

        private LocalTime ToLocalTimeType(long pValue)
        {
            // default(LocalTime) is midnight, and NodaTime's LocalTime arithmetic wraps around the
            // day. A full-day end of 864,000,000,000 ticks therefore becomes 00:00.
            LocalTime tcTimeStart = default(LocalTime);
            return tcTimeStart.PlusTicks(pValue);
        }

        private string GetTime(LocalTime poLocalTime)
        {
            // Only the hour, minute and second are taken, and the fixed date part never appears in
            // the output. The formats drop the seconds, and the invariant culture keeps the AM/PM
            // markers in English, so 13:05 prints "01:05 PM" or "13:05".
            var tdDateTime = new DateTime(1991, 11, 06, poLocalTime.Hour, poLocalTime.Minute, poLocalTime.Second);
            return moExecutionContext.GetUserPreferences().PreferredTimeFormat == eTimeFormat.AmPm ? tdDateTime.ToString("hh:mm tt", CultureInfo.InvariantCulture) : tdDateTime.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Starts from fresh collections. Each pump upload becomes a presenter built with the
        /// current units. Uploads are grouped by NameAndSerialNumber: the first upload seen for a
        /// key records its type id and device name, so the device list is ordered by each device's
        /// newest upload. Later uploads are appended, which keeps each list newest first.
        /// </summary>
        public void UseUploads(cDeviceUpload[] paUploadHistory)
        {
            mdicAllDevicesTypeAndName = new Dictionary<string, int>();
            mdicAllImportsPerPump = new Dictionary<string, List<cPumpDataUploadPresenter>>();
            mcolAllUploadsForSelectedPump = new List<cPumpDataUploadPresenter>();
            mcolComparableUploads = new List<cPumpDataUploadPresenter>();

            var tcolPumpHistoryFromLatest = paUploadHistory
                .Where(loUpload => loUpload.DeviceTypeId == (int)eDeviceType.Pump)
                .OrderByDescending(loUpload => loUpload.UploadDateTime)
                .Select(loUpload => new cPumpDataUploadPresenter(loUpload, Formatting, moDateTimeService, mePreferredBloodGlucoseUnit, mePreferredNutritionUnit, moDeviceService));

            var tcDeviceNameList = new List<string>();

            foreach (var poUpload in tcolPumpHistoryFromLatest.ToList())
            {
                if (!mdicAllImportsPerPump.ContainsKey(poUpload.NameAndSerialNumber))
                {
                    mdicAllDevicesTypeAndName.Add(poUpload.NameAndSerialNumber, poUpload.PumpSettings.DeviceTypeId);
                    tcDeviceNameList.Add(poUpload.NameAndSerialNumber);
                    mdicAllImportsPerPump.Add(poUpload.NameAndSerialNumber, new List<cPumpDataUploadPresenter> { poUpload });
                }
                else
                {
                    var tlcPresenter = mdicAllImportsPerPump[poUpload.NameAndSerialNumber];
                    tlcPresenter.Add(poUpload);

                    mdicAllImportsPerPump[poUpload.NameAndSerialNumber] = tlcPresenter;
                }
            }

            mcolAllAvailableDeviceNamesForPatient = tcDeviceNameList;
            mcolAllDevices = new cModelSorter<string>(tcDeviceNameList, new cNoSortingComparer());
            RaisePropertyChanged("" + nameof(AllAvailableDevices) + "");

            // Zero when no upload passes the pump filter, in which case the selections stay null.
            if (mdicAllImportsPerPump.Count > 0)
            {
                // The setter runs InitUIForSelectedMainDevice, which already selects this device's
                // uploads and comparable devices. The statements below then set the upload list
                // and the latest upload again explicitly.
                SelectedMainDevice = mcolAllDevices.First();
                mcolAllUploadsForSelectedPump = mdicAllImportsPerPump[moSelectedMainDevice.Model];

                RaisePropertyChanged("" + nameof(AllAvailableDevices) + "");
                RaisePropertyChanged("" + nameof(SelectedMainDevice) + "");

                SelectedUploadFirst = mcolAllUploadsForSelectedPump.First();
            }
        }

        private void SelectNextAction()
        {
            // SetNextUpload changes the field by ref. Assigning it back through the setter updates
            // the earlier comparison side and raises notifications. The compared upload is passed
            // so that Comparison view can skip it.
            SetNextUpload(ref moSelectedUploadFirst, mcolAllUploadsForSelectedPump, ComparedUpload);
            SelectedUploadFirst = moSelectedUploadFirst;
        }

        private void SelectPreviousAction()
        {
            SetPreviousUpload(ref moSelectedUploadFirst, mcolAllUploadsForSelectedPump, ComparedUpload);
            SelectedUploadFirst = moSelectedUploadFirst;
        }

        /// <summary>
        /// Moves to an older upload (index + 1), and returns early on a null or empty list. An
        /// upload that is not in the list has index -1, so index 0, the latest, is picked; this is
        /// how a device switch lands on the newest upload. At the last index nothing changes. In
        /// Comparison view, when the target is the other upload, it skips one further: with four
        /// uploads, current 0 and other at 1 selects 2, and when the other is last the selection
        /// stays.
        /// </summary>
        private void SetPreviousUpload(ref cPumpDataUploadPresenter poUploadToBeSet, List<cPumpDataUploadPresenter> pcolAllAvailableUploads, cPumpDataUploadPresenter poOtherUploadtoBeCompared)
        {
            if (pcolAllAvailableUploads == null || !pcolAllAvailableUploads.Any()) return;

            var tiCurrentIndex = pcolAllAvailableUploads.IndexOf(poUploadToBeSet);

            if (tiCurrentIndex > pcolAllAvailableUploads.Count - 2) return;

            var tiSelectedIndex = tiCurrentIndex + 1;

            var tcSelectedUpload = pcolAllAvailableUploads[tiSelectedIndex];

            if (SelectedView == PumpSettingsView.Comparison && tcSelectedUpload.Equals(poOtherUploadtoBeCompared))
            {
                if (pcolAllAvailableUploads.IndexOf(tcSelectedUpload) > pcolAllAvailableUploads.Count - 2) return;
                tiCurrentIndex = tiSelectedIndex + 1;

                poUploadToBeSet = pcolAllAvailableUploads[tiCurrentIndex];
            }
            else
            {
                poUploadToBeSet = tcSelectedUpload;
            }
        }

        public cPositionModel<string> SelectedMainDevice
        {
            get
            {
                if (moSelectedMainDevice == null) return null;

                return moSelectedMainDevice;
            }
            set
            {
                // The setter notifies and then rebuilds the dependent UI. The ComparedDevice
                // setter writes the backing field instead, so this rebuild does not run there.
                moSelectedMainDevice = value;
                RaisePropertyChanged("" + nameof(SelectedMainDevice) + "");
                InitUIForSelectedMainDevice(value);
            }
        }

        /// <summary>
        /// A null or blank model does nothing. Otherwise the method switches the upload list and
        /// moves through SetPreviousUpload: an upload from another device is not found, so the
        /// newest is chosen, but reselecting the same device moves one upload older. It then
        /// refreshes the basal profile name and rebuilds the comparable devices.
        /// </summary>
        public void InitUIForSelectedMainDevice(cPositionModel<string> poSelectedDevice)
        {
            var tsMainDevice = poSelectedDevice?.Model;
            if (!string.IsNullOrWhiteSpace(tsMainDevice))
            {
                AllUploadsForSelectedPump = mdicAllImportsPerPump[tsMainDevice];

                SetPreviousUpload(ref moSelectedUploadFirst, mcolAllUploadsForSelectedPump, ComparedUpload);
                SelectedUploadFirst = moSelectedUploadFirst;

                if(moBolusCalculatorPresenter != null)
                {
                    moBolusCalculatorPresenter.ActiveBasalProfile = SelectedUploadFirst?.ActiveBasalProgram?.BasalProgramName;
                }

                var tcLoComparedDeviceBackup = ComparedDevice;
                var tcLoComparedUploadBackup = ComparedUpload;

                var tcColAllComparableDevices = GetAllPumpsForDeviceType(poSelectedDevice);

                AllComparableDevices = new cModelSorter<string>(tcColAllComparableDevices, new cNoSortingComparer());
                RaisePropertyChanged("" + nameof(AllComparableDevices) + "");

                // The compared device is restored by model through its backing field. This avoids
                // the ComparedDevice setter, which would reset the compared upload and rebuild the
                // main device list. The compared upload and its list are then restored as well.
                if (tcLoComparedDeviceBackup != null)
                {
                    moComparedDevice = AllComparableDevices.Where(x => x.Model == tcLoComparedDeviceBackup.Model).FirstOrDefault();
                    RaisePropertyChanged("" + nameof(ComparedDevice) + "");
                    ComparedUpload = tcLoComparedUploadBackup;
                    mcolComparableUploads = mdicAllImportsPerPump[ComparedDevice.Model];
                }
            }
        }

        /// <summary>
        /// Always writes the earlier side of DeviceUploadComparison. The comparison is null after
        /// BeforePageIsClosed until the next BeforePageIsDisplayed.
        /// </summary>
        public cPumpDataUploadPresenter SelectedUploadFirst
        {
            get { return moSelectedUploadFirst; }
            set
            {
                moSelectedUploadFirst = value;
                DeviceUploadComparison.EarlierPumpSettings = moSelectedUploadFirst;
                RaisePropertyChanged("" + nameof(DeviceUploadComparison) + "");
                RaisePropertyChanged("" + nameof(SelectedUploadFirst) + "");
            }
        }

        public List<cPumpDataUploadPresenter> AllUploadsForSelectedPump
        {
            get { return mcolAllUploadsForSelectedPump; }
            set
            {
                mcolAllUploadsForSelectedPump = value;
                RaisePropertyChanged("" + nameof(AllUploadsForSelectedPump) + "");
            }
        }

        public cModelSorter<string> AllComparableDevices
        {
            get { return mcolAllComparableDevices; }
            set
            {
                mcolAllComparableDevices = value;
                RaisePropertyChanged("" + nameof(AllComparableDevices) + "");
            }
        }

        public List<cPumpDataUploadPresenter> ComparableUploads
        {
            get { return mcolComparableUploads; }
            set
            {
                mcolComparableUploads = value;
                RaisePropertyChanged("" + nameof(ComparableUploads) + "");
            }
        }

        /// <summary>
        /// A non-null value fills both sides and shows the chart button. Null clears only the later
        /// side and hides the button.
        /// </summary>
        public cPumpDataUploadPresenter ComparedUpload
        {
            get { return moComparedUpload; }
            set
            {
                moComparedUpload = value;

                if (ComparedUpload != null)
                {
                    DeviceUploadComparison.EarlierPumpSettings = SelectedUploadFirst;
                    DeviceUploadComparison.LaterPumpSettings = ComparedUpload;
                    ShowChartButtonVisibility = Visibility.Visible;
                }
                else
                {
                    DeviceUploadComparison.LaterPumpSettings = null;
                    ShowChartButtonVisibility = Visibility.Hidden;
                }
                RaisePropertyChanged("" + nameof(DeviceUploadComparison) + "");
                RaisePropertyChanged("" + nameof(ComparedUpload) + "");
            }
        }

        /// <summary>
        /// Clears the compared upload and its list before switching, so an upload from another
        /// device is never paired. It then picks the newest upload of the new device, skipping
        /// SelectedUploadFirst in Comparison view; if that is the only upload, the compared upload
        /// stays null. Finally it limits the main device list to the same type and restores the
        /// main selection by model through the backing field. InitUIForSelectedMainDevice therefore
        /// does not run, and the main upload is kept.
        /// </summary>
        public cPositionModel<string> ComparedDevice
        {
            get { return moComparedDevice; }
            set
            {
                ComparedUpload = null;
                ComparableUploads = null;

                moComparedDevice = value;
                RaisePropertyChanged(nameof(ComparedDevice));

                if (value == null) return;

                ComparableUploads = mdicAllImportsPerPump[value.Model];

                SetPreviousUpload(ref moComparedUpload, mcolComparableUploads, SelectedUploadFirst);
                ComparedUpload = moComparedUpload;

                var tcLoSelectedMainDeviceBackup = SelectedMainDevice;
                var tcLoSelectedUploadBackup = SelectedUploadFirst;
                var tcColAllComparableDevices = GetAllPumpsForDeviceType(value);

                AllAvailableDevices = new cModelSorter<string>(tcColAllComparableDevices, new cNoSortingComparer());
                RaisePropertyChanged("" + nameof(AllAvailableDevices) + "");

                if (tcLoSelectedMainDeviceBackup != null)
                {
                    moSelectedMainDevice = AllAvailableDevices.Where(x => x.Model == tcLoSelectedMainDeviceBackup.Model).FirstOrDefault();
                    RaisePropertyChanged("" + nameof(SelectedMainDevice) + "");
                    SelectedUploadFirst = tcLoSelectedUploadBackup;
                }
            }
        }

        /// <summary>
        /// Returns the keys with the same type id. The selected device is included only if it has
        /// more than one upload. For example, with same-type pumps A (three uploads) and B (one
        /// upload), A is offered A and B, while B is offered only A.
        /// </summary>
        private IEnumerable<string> GetAllPumpsForDeviceType(cPositionModel<string> poSelectedDevice)
        {
            var tiDEviceTypeId = mdicAllDevicesTypeAndName[poSelectedDevice.Model];

            if (mdicAllImportsPerPump[poSelectedDevice.Model].Count > 1)
            {
                return mdicAllDevicesTypeAndName.Where(x => x.Value.Equals(tiDEviceTypeId)).Select(x => x.Key);
            }
            else
            {
                return mdicAllDevicesTypeAndName.Where(x => x.Value.Equals(tiDEviceTypeId) && !x.Key.Equals(poSelectedDevice.Model)).Select(x => x.Key);
            }
        }

        private void SelectNextComparableUploadAction()
        {
            // Mirrors SelectNextAction for the compared side, skipping the main upload.
            SetNextUpload(ref moComparedUpload, mcolComparableUploads, SelectedUploadFirst);
            ComparedUpload = moComparedUpload;
        }

        /// <summary>
        /// Moves to a newer upload (index - 1). An index of -1 (not found) or 0 leaves the
        /// selection unchanged, so unlike SetPreviousUpload this never picks an initial upload. In
        /// Comparison view it skips the other upload: current 3 with the other at 2 selects 1, and
        /// with the other at 0 it stays.
        /// </summary>
        private void SetNextUpload(ref cPumpDataUploadPresenter poUploadToBeSet, List<cPumpDataUploadPresenter> pcolListWithAllUploads, cPumpDataUploadPresenter poOtherUploadToBeCompared)
        {
            if (pcolListWithAllUploads == null || !pcolListWithAllUploads.Any()) return;

            var tiCurrentIndex = pcolListWithAllUploads.IndexOf(poUploadToBeSet);

            if (tiCurrentIndex <= 0) return;

            var tiSelectedIndex = tiCurrentIndex - 1;

            var tcSelectedUpload = pcolListWithAllUploads[tiSelectedIndex];

            if (SelectedView == PumpSettingsView.Comparison)
            {
                if (tcSelectedUpload.Equals(poOtherUploadToBeCompared))
                {
                    tiCurrentIndex = pcolListWithAllUploads.IndexOf(tcSelectedUpload);
                    if (tiCurrentIndex <= 0) return;
                    tiCurrentIndex--;

                    poUploadToBeSet = pcolListWithAllUploads[tiCurrentIndex];
                }
                else
                {
                    poUploadToBeSet = tcSelectedUpload;
                }
            }
            else
            {
                poUploadToBeSet = tcSelectedUpload;
            }
        }

        private void SelectPreviousComparableUploadAction()
        {
            // Mirrors SelectPreviousAction for the compared side.
            SetPreviousUpload(ref moComparedUpload, mcolComparableUploads, SelectedUploadFirst);
            ComparedUpload = moComparedUpload;
        }

        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            // The static profile is set before events are attached. Each display gets a new
            // comparison object, assigned to the field without a notification.
            CurrentPatientProfile = moUIPatientService.GetActivePatient().Patient.PatientProfile;
            moDeviceUploadComparison = new cDeviceUploadComparison(Formatting, moDateTimeService);
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged += MoUIPatientService_PatientDataChanged;
            moUIDeviceImportService.ImportCompleted += MoUIDeviceImportService_ImportCompleted;
        }

        /// <summary>
        /// A finished device import reloads everything for the current patient.
        /// </summary>
        private void MoUIDeviceImportService_ImportCompleted()
        {
            ReInitializeViewForSelectedPatient();
        }

        /// <summary>
        /// Any change to patient data triggers a full reload.
        /// </summary>
        private void MoUIPatientService_PatientDataChanged()
        {
            ReInitializeViewForSelectedPatient();
        }

        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            // The static profile is updated before the reload so bindings see the new patient.
            CurrentPatientProfile = poChangedPatient.Patient.PatientProfile;
            ReInitializeViewForSelectedPatient();
        }

        protected override bool GetFilterHeaderSectionAvailable()
        {
            // Tells the base class that this page has no filter header section.
            return false;
        }

        /// <summary>
        /// Fields are cleared directly so that no selection setter runs its reselection logic.
        /// DeviceUploadComparison goes through its setter and notifies. The handlers removed here
        /// are exactly the ones BeforePageIsDisplayed adds.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();
            mcolAllComparableDevices = null;
            mcolAllDevices = null;
            mdicAllImportsPerPump.Clear();
            mcolAllUploadsForSelectedPump.Clear();
            moComparedDevice = null;
            moComparedUpload = null;
            moSelectedMainDevice = null;
            moSelectedUploadFirst = null;
            DeviceUploadComparison = null;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;
        }
    }
}
