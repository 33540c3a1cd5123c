/*
 * Drives a patient picker in the desktop client: it keeps a sorted master list of patient
 * presenters, mirrors all or part of it into a bound collection, and turns each state of the
 * search box into a set of visibility flags for the view. Selection changes flow through
 * ChangeCurrentPatientTo and HandleCurrentPatientChange, and the UI patient service is told about
 * each new patient. RefreshPatientData rebuilds the master list from the service after a new
 * patient, a device ownership change or view load, and keeps the current selection by id. A
 * placeholder "no patient" presenter always sits at index 0 after a refresh. Startup logic may
 * preselect a patient from a protocol link or, when administration is off, the first real patient.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Client.CommonUI.Messages;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientSelectionControl : cTranslatedViewModelWithInitialization
    {
        public static cPatientSelectionControl moInstance = null;
        public static IPageChanger moPageChanger;

        /// <summary>
        /// Returns the most recently constructed instance, or null before any has been built; the
        /// constructor overwrites it on each construction.
        /// </summary>
        public static cPatientSelectionControl getThis()
        {
            if (moInstance == null)
                return null;

            return moInstance;
        }

        /// <summary>
        ///     this is for synchonized RefreshPatientData from parralel thread from xamarin code.
        /// </summary>
        private object moRefreshPatientDataLock = new object();

        #region Constructors

        /// <summary>
        /// Application.Current.MainWindow must already exist, because its SizeChanged event is
        /// subscribed here. The commands are created before ManualPatientChangeEnabled is set, and
        /// ClearSelectionAction runs last. That call goes through HandleCurrentPatientChange, which
        /// finds the still-empty master list and therefore calls RefreshPatientData, so a missing
        /// patient folder can already end the application during construction.
        /// </summary>
        public cPatientSelectionControl(iUIPatientService poPatientService, cLanguageService poLanguage,
            iFormatting poFormatting, iDeviceService poDeviceService, IExecutionContext poExecutionContext, iMessageService poMessagingService, Services.iMessageService poMessageService, Services.iApplicationService poApplicationService) : base(poLanguage)
        {
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            this.moMessageService = poMessageService;
            moExecutionContext = poExecutionContext;
            moUIPatientService = poPatientService;
            moFormatting = poFormatting;
            moInstance = this;
            moMessagingService = poMessagingService;
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;
            this.moApplicationService = poApplicationService;
            moDeviceTypes = poDeviceService.GetDeviceTypes();
            moAllPatientList = new List<cPatientPresenter>();
            moPatientSelectionList = new ObservableCollection<cPatientPresenter>();

            moNullPatient = new cPatientPresenter(cPatient.Null, moFormatting, null);

            ClearSelectionCommand = new RelayCommand(ClearSelectionAction, GetManualPatientChangeEnabled);
            SearchForPatientCommand = new RelayCommand(SearchForPatientAction, GetManualPatientChangeEnabled);
            ManualPatientChangeEnabled = true;

            ClearSelectionAction();
            UpdatePageControls();
        }

        /// <summary>
        /// Forwards service-side patient changes into the same handling as local selections, so the
        /// filter, list and visibility state follow changes made elsewhere.
        /// </summary>
        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            OnSelectedPatientChangedEvent(this, new cPatientChangedEventArgs(poChangedPatient.Patient));
        }

        /// <summary>
        /// Keeps the popup height in step with the main window, so the result list never grows past
        /// the window.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculatePopupHeight();
        }

        #endregion

        #region Enums

        /// <summary>
        /// Each value maps to one fixed set of visibility flags in UpdateFormControlsVisibility.
        /// </summary>
        private enum eSearchControlState { PatientSelected, NoPatientSelected, NoSelectionAndFilterEmpty, NoSelectionAndFilterLessThan3Symbols, PatientSearchResultList, AdministrationDisabled };

        #endregion

        #region Public Properties

        public bool AdministrationEnabled
        {
            get => mbAdministrationEnabled;
            // Set returns false when the value is unchanged, so the flags are only recomputed on a
            // real toggle. Re-enabling picks the selected or unselected layout from the current
            // PatientIsSelected.
            set
            {
                if (!Set(() => AdministrationEnabled, ref mbAdministrationEnabled, value)) return;
                if (!AdministrationEnabled)
                {
                    UpdateFormControlsVisibility(eSearchControlState.AdministrationDisabled);
                }
                else
                {
                    UpdateFormControlsVisibility(PatientIsSelected ? eSearchControlState.PatientSelected : eSearchControlState.NoPatientSelected);
                }
            }
        }

        public RelayCommand SearchForPatientCommand { get; private set; }

        public RelayCommand ClearSelectionCommand { get; private set; }

        public bool ManualPatientChangeEnabled
        {
            get => mbManualPatientChangeEnabled;
            set => Set(() => ManualPatientChangeEnabled, ref mbManualPatientChangeEnabled, value);
        }

        public bool ClearSelectionVisible
        {
            get => mbClearSelectionVisible;
            set => Set(() => ClearSelectionVisible, ref mbClearSelectionVisible, value);
        }

        /// <summary>
        /// Empty when nothing is selected; SelectedObject's setter raises the change for this
        /// property.
        /// </summary>
        public string CurrentPatientDeviceList
        {
            get
            {
                if (SelectedObject != null)
                    return SelectedObject.DeviceListLimitedToThree;

                return string.Empty;
            }
        }

        public string CurrentPatientNameWithBirthDate
        {
            get
            {
                if (SelectedObject != null)
                    return SelectedObject.PatientNameWithBirthDate;

                return string.Empty;
            }
        }

        public bool NoPatientSelectedButtonVisible
        {
            get => mbNoPatientSelectedButtonVisible;
            set => Set(() => NoPatientSelectedButtonVisible, ref mbNoPatientSelectedButtonVisible, value);
        }

        public bool NoPatientSelectedLabelVisible
        {
            get => mbNoPatientSelectedLabelVisible;
            set => Set(() => NoPatientSelectedLabelVisible, ref mbNoPatientSelectedLabelVisible, value);
        }

        public string PatientFilterText
        {
            get => mtPatientFilterBoxText;
            // Length decides the state: an empty value clears the selection and shows the empty
            // search field, and one or two characters show the field without a popup (for example
            // "ab"). Three or more characters change no flags here; results reach the view through
            // UpdatePatientListWithSearchResults.
            set
            {
                if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(mtPatientFilterBoxText) && mtPatientFilterBoxText.Length > value.Length)
                {
                    ResetPatientList();
                }

                Set(() => PatientFilterText, ref mtPatientFilterBoxText, value);

                if (string.IsNullOrEmpty(mtPatientFilterBoxText))
                {
                    // ClearSelectionAction leaves the NoPatientSelected layout behind, so the
                    // empty-filter layout must be applied after it to keep the search field
                    // visible.
                    ClearSelectionAction();
                    UpdateFormControlsVisibility(eSearchControlState.NoSelectionAndFilterEmpty);
                }
                else if (mtPatientFilterBoxText.Length < 3)
                {
                    UpdateFormControlsVisibility(eSearchControlState.NoSelectionAndFilterLessThan3Symbols);
                }
            }
        }

        public bool PatientIsSelected
        {
            get => mbPatientIsSelected;
            set => Set(() => PatientIsSelected, ref mbPatientIsSelected, value);
        }

        public bool PatientPopupVisible
        {
            get => mbPatientPopupVisible;
            set => Set(() => PatientPopupVisible, ref mbPatientPopupVisible, value);
        }

        public double PopupMaxHeight
        {
            get => mdPopupMaxHeight;
            set => Set(() => PopupMaxHeight, ref mdPopupMaxHeight, value);
        }

        /// <summary>
        /// Replaces the presenter of a synchronised patient by id. SelectedObject is set to null
        /// first so that bindings see a change before the new presenter is assigned. The new
        /// presenter goes to the end of the master list, not into sorted order, until the next
        /// RefreshPatientData sorts it again. PatientSelectionList is not touched here.
        /// </summary>
        public void UpdateSelectedObjectAfterSynch(cPatient poPatient)
        {
            var presenter = new cPatientPresenter(poPatient, moFormatting, moDeviceTypes);
            moAllPatientList.RemoveAll(x => x.Patient.Id == poPatient.Id);
            SelectedObject = null;
            moUIPatientService.UpdatePatient(poPatient);
            moAllPatientList.Add(presenter);
            SelectedObject = presenter;
        }

        #endregion

        #region Private Properties

        public ObservableCollection<cPatientPresenter> PatientSelectionList { get { return moPatientSelectionList; } }

        public bool PatientSearchFieldVisible
        {
            get => mbPatientSearchFieldVisible;
            set => Set(() => PatientSearchFieldVisible, ref mbPatientSearchFieldVisible, value);
        }

        public cPatientPresenter SelectedObject
        {
            get => moSelectedPatient;
            // Both derived display strings are raised on every assignment, even when Set finds the
            // value unchanged.
            set
            {
                Set(() => SelectedObject, ref moSelectedPatient, value);
                RaisePropertyChanged(() => CurrentPatientDeviceList);
                RaisePropertyChanged(() => CurrentPatientNameWithBirthDate);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: the stored last patient and the PatientSelectionChangedEvent come first,
        /// then the local filter, list and selection state, and the UI patient service is told
        /// last. A null argument throws when its Patient is read.
        /// </summary>
        public void ChangeCurrentPatientTo(cPatientPresenter poPatient)
        {
            moSelectedLastPatient = poPatient.Patient;
            OnPatientChanged(poPatient.Patient);
            HandleCurrentPatientChange(poPatient.Patient.Id);
            moUIPatientService.ChangePatient(poPatient);
        }

        /// <summary>
        /// Copies into an array so callers keep a stable snapshot even when a later refresh clears
        /// and refills the master list.
        /// </summary>
        public IEnumerable<cPatientPresenter> GetAllPatients()
        {
            return moAllPatientList.ToArray().AsEnumerable();
        }

        /// <summary>
        /// RaiseCanExecuteChanged makes bound controls re-query GetManualPatientChangeEnabled;
        /// without it the search and clear buttons would stay enabled.
        /// </summary>
        public void LockManualPatientChange()
        {
            ManualPatientChangeEnabled = false;
            SearchForPatientCommand.RaiseCanExecuteChanged();
            ClearSelectionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Leaving an empty search box returns to the "no patient selected" button layout. A
        /// non-empty filter keeps its current layout.
        /// </summary>
        public void PatientFilterLostFocusEvent(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(mtPatientFilterBoxText))
            {
                UpdateFormControlsVisibility(eSearchControlState.NoPatientSelected);
            }
        }

        /// <summary>
        /// Matches a prefix of either the first or the last name, ignoring case: "ma" matches a
        /// last name starting with "Ma". The query is deferred, so it runs against the master list
        /// as it is when enumerated. No minimum length is enforced here.
        /// </summary>
        public IEnumerable<cPatientPresenter> Search(string ptSearchTerm)
        {
            return moAllPatientList.Where(patient => patient.Patient.FirstName.ToLower().StartsWith(ptSearchTerm, StringComparison.InvariantCultureIgnoreCase) || patient.Patient.LastName.ToLower().StartsWith(ptSearchTerm, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Mirror of LockManualPatientChange; the commands must be re-queried or their buttons stay
        /// disabled.
        /// </summary>
        public void UnlockManualPatientChange()
        {
            ManualPatientChangeEnabled = true;
            SearchForPatientCommand.RaiseCanExecuteChanged();
            ClearSelectionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Replaces the bound list with the given matches and switches to the result layout. The
        /// popup opens only if at least one match was added.
        /// </summary>
        public void UpdatePatientListWithSearchResults(IEnumerable<cPatientPresenter> poMatchingPatients)
        {
            PatientSelectionList.Clear();
            foreach (var loPatientPresenter in poMatchingPatients)
            {
                PatientSelectionList.Add(loPatientPresenter);
            }
            UpdateFormControlsVisibility(eSearchControlState.PatientSearchResultList);
        }

        /// <summary>
        /// Both notifications only trigger a full reload; the patient id passed to PatientAdded is
        /// not used.
        /// </summary>
        public void DeviceOwnershipChanged()
        {
            RefreshPatientData();
        }

        public void PatientAdded(Guid poPatientId)
        {
            RefreshPatientData();
        }

        public event EventHandler FocusOnPatientSearchFieldNeededEvent;

        public event SelectedPatientChangeEventHandler PatientSelectionChangedEvent;

        /// <summary>
        /// Only the placeholder's translated caption depends on the language.
        /// </summary>
        protected override void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdatePageControls();
        }

        /// <summary>
        /// The list has to be loaded before the startup selection runs, because that selection
        /// searches the master list. The final notification is raised under the name "OnViewLoaded"
        /// for any listeners that watch for it.
        /// </summary>
        protected override void OnViewLoaded()
        {
            RefreshPatientData();
            CalculatePopupHeight();
			SelectTheOnlyValidPatientWhenAdministrationDisabled();
            RaisePropertyChanged("OnViewLoaded");
        }

        /// <summary>
        /// Leaves 180 units of the window for the rest of the layout: a window 900 high gives a
        /// popup limit of 720.
        /// </summary>
        private void CalculatePopupHeight()
        {
            double windowHeight = Application.Current.MainWindow.ActualHeight;
            PopupMaxHeight = windowHeight - 180;
        }
		
		/// <summary>
		/// With administration on, only the app platform is handled. A startup online id from the
		/// protocol parser selects the matching patient. If no patient matches, the startup values
		/// are reset, an error naming the local data path is shown and, if confirmed, the settings
		/// page opens. With no startup id, only the startup device type is cleared. With
		/// administration off, the first real patient is taken.
		/// </summary>
		private void SelectTheOnlyValidPatientWhenAdministrationDisabled()
        {
            if (AdministrationEnabled)
            {
                if (moApplicationService.GetPlatform() == ePlatform.ePlatformAPP)
                {
                    if (cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID != Guid.Empty)
                    {
                        if (moAllPatientList.Any(x => x.Patient.OnlineId == cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID))
                        {
                            ChangeCurrentPatientTo(moAllPatientList.First(x => x.Patient.OnlineId == cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID));
                            return;
                        }
                        else
                        {
                            var accountPath = cCommonContants.LOCAL_APPLICATION_DATA_PATH; 
                            cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
                            cMylifeProtocolParser.STARTUP_DEVICETYPE = string.Empty;
                            var result = moMessagingService.DisplayMessage(MylifeTranslationDesigner.GetString("AccountsDiffer"), string.Format(MylifeTranslationDesigner.GetString("AccountsDifferContent"), accountPath), TypeOfMessage.Error, true);
                            if(result)
                            {
                                SwitchToSettings();
                                return;
                            }
                        }
                    }
                    else
                    {
                        cMylifeProtocolParser.STARTUP_DEVICETYPE = string.Empty;
                    }
                }
            }
            else
            {
            	// Index 0 holds the placeholder after a refresh, so a count above one means at
            	// least one real patient, and index 1 is the first one in last-name, first-name
            	// order.
            	if (moAllPatientList.Count > 1)
	            {
		            ChangeCurrentPatientTo(moAllPatientList[1]);
	            }
	            else
	            {
		            // Only the displayed object is set here; no change event is raised and the
		            // service is not told.
		            SelectedObject = moNullPatient;
	            }
			}
        }
		
		public void SwitchToSettings()
        {
            // Navigation goes through the MvvmLight default messenger, so whoever handles
            // cNavigateToViewModelMessage performs the page switch.
            Messenger.Default.Send(new cNavigateToViewModelMessage()
            {
                GoToViewModel = typeof(Pages.cSettingsPage),
                SubView = SubViews.Settings_DashboardSwitch
            });
        }

        /// <summary>
        /// A failure while reading the preferences counts as a missing folder. When the folder is
        /// missing, the user may pick a new one. A chosen folder is saved, a restart notice is
        /// shown and a new process of the application's own executable is started. Shutdown is
        /// requested in every missing-folder case, including when the user declines or cancels.
        /// </summary>
        private void CheckPatientDirectoryExists()
        {
            string lsPath;
            try
            {
                lsPath = moExecutionContext.GetUserPreferences().PatientPreferencesPath;
            }
            catch
            {
                lsPath = null;
            }

            if (String.IsNullOrEmpty(lsPath) == true || Directory.Exists(lsPath) == false)
            {
                if(moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Error"),
                    MylifeTranslationDesigner.GetString("PatientFolderNotFound"),
                        TypeOfMessage.Error, true) == true )
                {
                    System.Windows.Forms.FolderBrowserDialog loFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    var loPreferences = moExecutionContext.GetUserPreferences();
                    loFolderDialog.SelectedPath = loPreferences.PatientPreferencesPath;

                    if (loFolderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        loPreferences.PatientPreferencesPath = loFolderDialog.SelectedPath;
                        moExecutionContext.UpdateUserPreferencesTo(loPreferences, false);
                        MessageBox.Show(MylifeTranslationDesigner.GetString("RestartApplication"),
                            MylifeTranslationDesigner.GetString("RestartRequired"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                        Process.Start(System.Windows.Application.ResourceAssembly.Location);
                    }
                }
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        ///     Must be synchronized from xamarin parralel thread
        /// </summary>
        public void RefreshPatientData()
        {
            // C# locks are re-entrant on the same thread, so the nested call from
            // HandleCurrentPatientChange on that thread does not block.
            lock (moRefreshPatientDataLock)
            {
                try
                {
                    // The folder check runs on every refresh, not only at start-up.
                    CheckPatientDirectoryExists();
                    var poPatientList = moUIPatientService.GetAllPatients();
                    TranslateNullPatient();
                    moAllPatientList.Clear();
                    // The placeholder is added first and the service's patients after it, so it
                    // always sits at index 0 ahead of the sorted list.
                    moAllPatientList.Add(moNullPatient);

                    if (poPatientList != null)
                    {
                        // Sorted by last name, then first name; patients with equal names keep
                        // their order from the service.
                        var loPatientOrderedList = poPatientList.OrderBy(loItem => { return loItem.Patient.LastName; }).ThenBy(loItem => { return loItem.Patient.FirstName; });
                        moAllPatientList.AddRange(loPatientOrderedList);
                        if (SelectedObject != null)
                        {
                            var loPatientID = SelectedObject.Patient.Id;
                            ResetPatientList();
                            var loCurrentPatient = moAllPatientList.Where(loItem => { return loItem.Patient.Id == loPatientID; }).FirstOrDefault();
                            // Assigning null first forces a change even when the same presenter
                            // comes back. If the patient no longer exists, FirstOrDefault gives
                            // null, and that null is passed to the service as well.
                            this.SelectedObject = null;
                            this.SelectedObject = loCurrentPatient;
                            moUIPatientService.ChangePatient(this.SelectedObject);
                            this.RaisePropertyChanged(() => this.SelectedObject);
                        }
                        else
                        {
                            // If the service returns null, only the placeholder stays in the
                            // master list and the bound list is not rebuilt.
                            ResetPatientList();
                        }
                    }
                }
                catch (Exception pException)
                {
                    // Errors are logged and not rethrown, so callers cannot tell that a refresh
                    // failed.
                    aLogger.LogException(this, pException);
                }
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Resets the local state with the control's own placeholder, then tells the service using
        /// the service's own NullPatient.
        /// </summary>
        private void ClearSelectionAction()
        {
            ChangeCurrentPatientTo(moNullPatient);
            moUIPatientService.ChangePatient(moUIPatientService.NullPatient);
        }

        private bool GetManualPatientChangeEnabled()
        {
            return ManualPatientChangeEnabled;
        }

        /// <summary>
        /// The filter field is written directly, bypassing the property setter. The setter would
        /// call ClearSelectionAction on an empty value and start this method again.
        /// </summary>
        private void HandleCurrentPatientChange(Guid poPatientId)
        {
            mtPatientFilterBoxText = string.Empty;
            RaisePropertyChanged(() => PatientFilterText);
            // Must follow the filter reset, because ResetPatientList does nothing while a filter
            // is present.
            ResetPatientList();
            SelectedObject = moAllPatientList.Where(item => item.Patient.Id == poPatientId).FirstOrDefault();
            // An id missing from the master list triggers one reload and one retry. If it is still
            // missing, SelectedObject stays null.
            if (SelectedObject == null)
            {
                RefreshPatientData();
                SelectedObject = moAllPatientList.Where(item => item.Patient.Id == poPatientId).FirstOrDefault();
            }

            // The id alone decides the layout, so the placeholder shows the "no patient" button
            // even though it is a selectable entry.
            if (poPatientId != moNullPatient.Patient.Id)
            {
                UpdateFormControlsVisibility(eSearchControlState.PatientSelected);
            }
            else
            {
                UpdateFormControlsVisibility(eSearchControlState.NoPatientSelected);
            }

            RaisePropertyChanged(() => CurrentPatientNameWithBirthDate);
            RaisePropertyChanged(() => CurrentPatientDeviceList);
        }

        private void OnFocusOnPatientSearchFieldNeeded()
        {
            FocusOnPatientSearchFieldNeededEvent?.Invoke(this, EventArgs.Empty);
        }

        private void OnPatientChanged(cPatient poPatient)
        {
            PatientSelectionChangedEvent?.Invoke(this, new cPatientChangedEventArgs(poPatient));
        }

        private void OnSelectedPatientChangedEvent(object sender, cPatientChangedEventArgs eventArgs)
        {
            HandleCurrentPatientChange(eventArgs.CurrentPatient.Id);
        }

        private void OnSelectedPatientPropertiesChangedEvent(object sender, cPatientChangedEventArgs eventArgs)
        {
            HandleCurrentPatientChange(eventArgs.CurrentPatient.Id);
        }

        /// <summary>
        /// Skips while a filter is present, so typing never overwrites shown search results.
        /// Otherwise it copies every master entry, placeholder included.
        /// </summary>
        public void ResetPatientList()
        {
            if (moAllPatientList == null || !string.IsNullOrEmpty(PatientFilterText))
            {
                return;
            }
            PatientSelectionList.Clear();
            foreach (var loPatientItem in moAllPatientList)
            {
                PatientSelectionList.Add(loPatientItem);
            }
            RaisePropertyChanged(() => PatientSelectionList);
        }

        /// <summary>
        /// Shows the empty search field and asks the view to move focus there.
        /// </summary>
        private void SearchForPatientAction()
        {
            UpdateFormControlsVisibility(eSearchControlState.NoSelectionAndFilterEmpty);
            OnFocusOnPatientSearchFieldNeeded();
        }

        /// <summary>
        /// Replaces the placeholder's name and birth date text with the translated "no patient"
        /// caption. It runs on every refresh and every language change.
        /// </summary>
        private void TranslateNullPatient()
        {
            this.moNullPatient.OverridePatientNameWithBirthdate(MylifeTranslationDesigner.GetString("NoPatientSelected"));
        }

        /// <summary>
        /// Every state sets all six flags, so no flag keeps a value from an earlier state. Any
        /// undefined enum value throws.
        /// </summary>
        private void UpdateFormControlsVisibility(eSearchControlState peState)
        {
            switch (peState)
            {
                // Reports a patient as selected but hides the clear and search controls, so the
                // current patient stays visible and cannot be changed from here.
                case eSearchControlState.AdministrationDisabled:
                    NoPatientSelectedLabelVisible = false;
                    PatientSearchFieldVisible = false;
                    PatientIsSelected = true;
                    ClearSelectionVisible = false;
                    NoPatientSelectedButtonVisible = false;
                    PatientPopupVisible = false;
                    break;
                case eSearchControlState.PatientSelected:
                    NoPatientSelectedLabelVisible = false;
                    PatientSearchFieldVisible = false;
                    PatientIsSelected = true;
                    ClearSelectionVisible = true;
                    NoPatientSelectedButtonVisible = false;
                    PatientPopupVisible = false;
                    break;
                case eSearchControlState.NoPatientSelected:
                    NoPatientSelectedLabelVisible = false;
                    PatientSearchFieldVisible = false;
                    PatientIsSelected = false;
                    ClearSelectionVisible = false;
                    NoPatientSelectedButtonVisible = true;
                    PatientPopupVisible = false;
                    break;
                case eSearchControlState.NoSelectionAndFilterEmpty:
                    NoPatientSelectedLabelVisible = true;
                    PatientSearchFieldVisible = true;
                    PatientIsSelected = false;
                    ClearSelectionVisible = false;
                    NoPatientSelectedButtonVisible = false;
                    PatientPopupVisible = false;
                    break;
                // Clear stays visible so the user can abandon the search; the popup opens only
                // when the list has entries.
                case eSearchControlState.PatientSearchResultList:
                    NoPatientSelectedLabelVisible = false;
                    PatientSearchFieldVisible = true;
                    PatientIsSelected = false;
                    ClearSelectionVisible = true;
                    NoPatientSelectedButtonVisible = false;
                    PatientPopupVisible = PatientSelectionList.Count > 0;
                    break;
                case eSearchControlState.NoSelectionAndFilterLessThan3Symbols:
                    NoPatientSelectedLabelVisible = false;
                    PatientSearchFieldVisible = true;
                    PatientIsSelected = false;
                    ClearSelectionVisible = true;
                    NoPatientSelectedButtonVisible = false;
                    PatientPopupVisible = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(peState), peState, null);
            }
        }

        private void UpdatePageControls()
        {
            TranslateNullPatient();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Master list in display order, with the placeholder at index 0 after each refresh;
        /// searches and selection lookups read from it.
        /// </summary>
        private readonly List<cPatientPresenter> moAllPatientList;
        private readonly cGenericTypeCollection<cDeviceType> moDeviceTypes;
        private readonly iFormatting moFormatting;
        /// <summary>
        /// Placeholder presenter built on cPatient.Null with no device types; its id marks "no
        /// selection".
        /// </summary>
        private readonly cPatientPresenter moNullPatient;
        /// <summary>
        /// Bound collection: either every entry in the master list or the current search results.
        /// </summary>
        private readonly ObservableCollection<cPatientPresenter> moPatientSelectionList;
        private readonly iUIPatientService moUIPatientService;
        /// <summary>
        /// Used for the mismatched-account dialog; moMessageService below is a separate injected
        /// service used for the missing-folder dialog.
        /// </summary>
        private readonly iMessageService moMessagingService;
        private bool mbAdministrationEnabled;
        private bool mbClearSelectionVisible;
        private bool mbNoPatientSelectedButtonVisible;
        private bool mbNoPatientSelectedLabelVisible;
        private bool mbPatientIsSelected;
        private bool mbPatientPopupVisible;
        private bool mbPatientSearchFieldVisible;
        private bool mbManualPatientChangeEnabled;

        private cPatientPresenter moSelectedPatient;
        private string mtPatientFilterBoxText;
        private IExecutionContext moExecutionContext;

        #endregion

        private iMessageService moMessageService;
        private double mdPopupMaxHeight;
        private iApplicationService moApplicationService;

        /// <summary>
        /// Set by every ChangeCurrentPatientTo call, including clearing, so it can hold the
        /// placeholder's patient.
        /// </summary>
        public cPatient moSelectedLastPatient;
    }
}
