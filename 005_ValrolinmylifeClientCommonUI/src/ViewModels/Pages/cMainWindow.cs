/*
 * Main window view model: it holds the ordered list of navigable pages, switches the current page,
 * and tracks cloud sync state, the loading dialog and the active patient. Navigation arrives
 * through ChangePageCommand or as a cNavigateToViewModelMessage from the MVVM Light messenger, and
 * both end in DisplayPage. DisplayPage cancels earlier navigations still in flight, runs the close
 * and display hooks of the old and new pages, and swaps the filter selector service. Service
 * events feed the rest of the state: the message service toggles ShowLoadingDialog, the sync
 * service and network facade set CloudSyncState, and date selection changes are debounced before a
 * CGM data sync. CreatePDFReport gathers data through cPDFReportDataColector and hands it to
 * cPDFReport.
 */
using System.IO.Compression;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Windows;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.PDFReport;
using Valrolin.mylife.Client.Report;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.Common.Tools;
using Microsoft.Win32;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cMainWindow : ViewModelBase, IPageChanger
    {
        private readonly iUIChartAndStatisticsDataService            moUIChartDataAndStatisticsService;
        private readonly iMessageService                             moMessageService;
        private readonly iXamlClient                                 moXamlClient;
        private readonly IExecutionContext                           moExecutionContext;
        private readonly IOnlineService                              moOnlineService;
        private readonly iApplicationService                         moApplicationService;
        private readonly IPatientService                             moPatientService;
        private readonly iEventService                               moEventService;
        private readonly iUIPatientService                           moUIPatientService;
        private readonly iUIDateSelectionService                     moUIDateSelectionService;
        private readonly iSVGExport                                  moSvgExport;
        private readonly iFormatting                                 moFormatting;
        private readonly cSearchResultsPage                          moSearchResultsPage;
        private          IPageViewModel                              moCurrentPageViewModel;
        private          bool                                        mbIsSynchronizing;
        private          cPatientSelectorControl                     moPatientSelector;

        private readonly cDateTimeService                                    moDateTimeService;
        /// <summary>
        /// Debounce table for CGM syncs, keyed by a Guid made for each date change; the value turns
        /// true once that call has started. Each date change clears the table, so at most the
        /// newest pending call survives.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool>                    moCGMCallScheduledCalls       = new ConcurrentDictionary<Guid, bool>();
        private readonly iUISynchService                                     moUISynchService;
        /// <summary>
        /// Pages whose DisplayPage call has begun but not finished; a new navigation marks every
        /// other entry cancelled.
        /// </summary>
        private          List<IPageViewModel>                                lcolRunningNavigations        = new List<IPageViewModel>();
        private          ObservableCollection<IPageViewModel>                moViewModel;
        /// <summary>
        /// Quiet period, in milliseconds, that a date selection must stay unchanged before CGM data
        /// is synchronized.
        /// </summary>
        private const    int                                                 moCGMCallDelayMs = 1000;
        private          bool                                                mbShowLoadingDialog;
        private          cPatientPresenter                                   moCurrentPatient;
        private          RelayCommand                                        moStartCloudSyncCommand;
        private          eCloudSyncState                                     meCloudSyncState;
        private          iUIDeviceImportService                              moDeviceImportService;
        private          iDeviceService                                      moDeviceService;
        private          iUINetworkFacade                                    moUINetworkFacade;
        private          iUIFilterSelectorService                            moFilterSelectorService;

        public cMainWindow(cDateTimeService poDateTimeService,
                           iMessageService poMessageService,
                           iXamlClient poXamlClient,
                           IExecutionContext poExecutionContext,
                           iUIDeviceImportService poDeviceImportService,
                           iApplicationService poApplicationService,
                           IOnlineService poOnlineService,
                           iEventService poEventService,
                           iDeviceService poDeviceService,
                           iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService,
                           cAboutSoftwarePage poAboutSoftwarePage,
                           cDashboardPage poDashboardPage,
                           cDistributionPage poDistributionPage,
                           cInsulinReportPage poInsulinReportPage,
                           cLogbookPage poLogbookPage,
                           cOpenUserManualPage poOpenUserManualPage,
                           cOverallViewPage poOverallviewPage,
                           cPatientPage poPatientPage,
                           cPumpSettingsPage poPumpSettingsPage,
                           cSettingsPage poSettingsPage,
                           cStandardDayPage poStandardDayPage,
                           cTrendReportPage poTrendReportPage,
                           iUIPatientService poUIPatientService,
                           iUIDateSelectionService poUIDateSelectionService,
                           iFormatting poFormatting,
                           cLanguageService poLanguageService,
                           cSearchResultsPage poSearchResultsPage,
                           iSVGExport poSvgExport,
                           iUISynchService poUISynchService,
                           iUINetworkFacade poUINetworkFacade)
        {
            aLogger.LogDebug(this, "Starting cApplication and constructing cMainWindow ... ");
            moUIChartDataAndStatisticsService             = poUIChartDataAndStatisticsService;
            moDateTimeService                             = poDateTimeService;
            moMessageService                              = poMessageService;
            moDeviceImportService                         = poDeviceImportService;
            moFormatting                                  = poFormatting;
            moUIDateSelectionService                      = poUIDateSelectionService;
            moUIPatientService                            = poUIPatientService;
            moDeviceService                               = poDeviceService;
            moEventService                                = poEventService;
            moApplicationService                          = poApplicationService;
            moOnlineService                               = poOnlineService;
            moXamlClient                                  = poXamlClient;
            moExecutionContext                            = poExecutionContext;
            moSvgExport                                   = poSvgExport;
            moUISynchService                              = poUISynchService;
            moUINetworkFacade                             = poUINetworkFacade;
            GetPageHelpCommand                            = new RelayCommand(OnPageHelpRequestedAction, () => true);
            moSearchResultsPage                           = poSearchResultsPage;
            this.CloudSyncState                           = eCloudSyncState.NotAvailable;
            // Pages are added in a fixed order, which is the order bindings on ViewModels
            // enumerate them; cSearchResultsPage is kept aside and is not in this list.
            ViewModels                                    = new ObservableCollection<IPageViewModel>();
            ViewModels.Add(poDashboardPage);
            ViewModels.Add(poOverallviewPage);
            ViewModels.Add(poLogbookPage);
            ViewModels.Add(poStandardDayPage);
            ViewModels.Add(poDistributionPage);
            ViewModels.Add(poInsulinReportPage);
            ViewModels.Add(poTrendReportPage);
            ViewModels.Add(poPumpSettingsPage);
            ViewModels.Add(poPatientPage);
            ViewModels.Add(poSettingsPage);
            ViewModels.Add(poOpenUserManualPage);
            ViewModels.Add(poAboutSoftwarePage);

            aLogger.LogDebug(this, "Will start to display the dashboardpage now ... ");
            // The dashboard can be shown before any filter selector is held, because DisplayPage
            // takes FilterSelectorService from the page when none is set yet.
            this.DisplayPage(poDashboardPage);

            // Loading dialog visibility follows the message service events through
            // ShowLoadingDialog.
            moMessageService.DisplayLoadingDialogEvent += (sender, args) => { this.ShowLoadingDialog = true; };
            moMessageService.EndLoadingDialogEvent     += (sender, args) => { this.ShowLoadingDialog = false; };

            moPatientSelector = new cPatientSelectorControl(poLanguageService, poUIPatientService, poExecutionContext);
            moUIPatientService.ActivePatientChanged    += MoUIPatientService_ActivePatientChanged;
            moUISynchService.PatientSyncCompleted      += MoUISynchService_PatientSyncCompleted;

            moUIDateSelectionService.DateSelectionChanged += MoUIDateSelectionService_DateSelectionChanged;
            moUIDateSelectionService.SecondDateSelectionChanged += MoUIDateSelectionService_DateSelectionChanged;

            moUINetworkFacade.OnConnectivityChanged += MoUINetworkFacade_InternetConnectivityChanged;
            // The handler is attached before monitoring starts, so a report raised as monitoring
            // begins reaches it.
            moUINetworkFacade.StartMonitoringInternetConnection();

            // Other view models navigate by sending cNavigateToViewModelMessage, with this
            // instance registered as the recipient.
            Messenger.Default.Register<cNavigateToViewModelMessage>(this, NavigateToViewModel);
            // ChangePatient runs after the ActivePatientChanged subscription, so a change event it
            // raises reaches MoUIPatientService_ActivePatientChanged and sets CurrentPatient.
            moUIPatientService.ChangePatient(moUIPatientService.NullPatient);
            this.RaisePropertyChanged();
            aLogger.LogDebug(this, "Finished the construction of cMainWindow ... ");
        }

        /// <summary>
        /// While sync is NotAvailable, connectivity changes leave the state alone. Otherwise
        /// regaining the connection sets Failed and losing it sets NoInternetAccess, so any earlier
        /// result, such as a completed sync, is replaced either way.
        /// </summary>
        private void MoUINetworkFacade_InternetConnectivityChanged(bool pbIsConnected)
        {
            if (this.CloudSyncState == eCloudSyncState.NotAvailable)
                return;

            if (pbIsConnected)
                this.CloudSyncState = eCloudSyncState.Failed;
            else
                this.CloudSyncState = eCloudSyncState.NoInternetAccess;
        }

        #region Eventhandling

        /// <summary>
        /// Whatever state the sync service reports, including IsSynchronizing, is copied to
        /// CloudSyncState, which SynchronizePatient uses as its guard.
        /// </summary>
        private void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            this.CloudSyncState = peCloudSyncState;
        }

        private void MoDeviceImportService_ImportCompleted()
        {
        }

        private void MoDeviceImportService_ImportStarted()
        {
        }

        #endregion

        #region Properties

        public bool ShowLoadingDialog
        {
            get => this.mbShowLoadingDialog;
            set
            {
                // Only real changes raise PropertyChanged, so repeated display or end events do
                // not renotify bindings.
                if (value == this.mbShowLoadingDialog)
                {
                    return;
                }

                this.mbShowLoadingDialog = value;
                RaisePropertyChanged(nameof(ShowLoadingDialog));
            }
        }

        public cPatientPresenter CurrentPatient
        {
            get => this.moCurrentPatient;
            set
            {
                this.moCurrentPatient = value;
                RaisePropertyChanged(nameof(CurrentPatient));
            }
        }

        public iFormatting Formatting => this.moFormatting;

        public cDateTimeService DateTimeService => this.moDateTimeService;

        public RelayCommand StartCloudSyncCommand
        {
            get
            {
                // The command is created on first read and reused afterwards; it has no
                // CanExecute, so the guard against double syncs lives in SynchronizePatient.
                if (moStartCloudSyncCommand == null)
                    moStartCloudSyncCommand =  new RelayCommand(SynchronizePatient);
                return moStartCloudSyncCommand;
            }
        }

        public iMessageService MessageService => moMessageService;

        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            this.CurrentPatient = poChangedPatient;
            // For a patient whose Id is Guid.Empty, cloud sync is set to NotAvailable; for any
            // other patient the state is left as it was until the sync service reports.
            if (poChangedPatient.Patient.Id == Guid.Empty)
                this.CloudSyncState = eCloudSyncState.NotAvailable;
            // Re-raises CurrentPageViewModel so bindings on the current page re-read it for the
            // new patient.
            RaisePropertyChanged(nameof(CurrentPageViewModel));
        }

        public eCloudSyncState CloudSyncState
        {
            get => this.meCloudSyncState;
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged.
                this.meCloudSyncState = value; 
                RaisePropertyChanged(nameof(this.CloudSyncState));
            }
        }

        public iUIDeviceImportService DeviceImportService
        {
            get => this.moDeviceImportService;
            set
            {
                this.moDeviceImportService = value; RaisePropertyChanged(nameof(DeviceImportService));
            }
        }

        public iUIDateSelectionService DateSelectionService => this.moUIDateSelectionService;

        private void NavigateToViewModel(cNavigateToViewModelMessage obj)
        {
            IPageViewModel viewModel;

            // A sub view first presets state on a target page. The settings page jumps to its
            // dashboard view, the patient page receives the sub view, and the chronological
            // logbook receives the sub view plus the payload event. The target page is then shown
            // through the lookup below.
            if (obj.SubView != SubViews.None)
            {
                if (obj.SubView == SubViews.Settings_DashboardSwitch)
                {
                    ((cSettingsPage)this.ViewModels.Where(x => x.GetType().Equals(typeof(cSettingsPage))).FirstOrDefault()).PreSelectedView = eSettingsViews.Dashboard;
                }
                else if (obj.GoToViewModel.Equals(typeof(cPatientPage)))
                {
                    ((cPatientPage)this.ViewModels.Where(x => x.GetType().Equals(typeof(cPatientPage))).FirstOrDefault()).PreSetSubView = obj.SubView;
                }

                else if (obj.SubView == SubViews.Logbook_Chronological)
                {
                    var laLog  = (cLogbookPage)this.ViewModels.Where(x => x.GetType().Equals(typeof(cLogbookPage))).FirstOrDefault();
                    laLog.PreselectedSubView = obj.SubView;
                    laLog.PreSetEventPresenter = obj.Payload;
                }
            }
            else if (obj.GoToViewModel.Equals(typeof(cSearchResultsPage)))
            {
                // cSearchResultsPage is not in ViewModels, so it is displayed directly; this
                // shortcut applies only when SubView is None.
                DisplayPage(moSearchResultsPage);
                return;
            }

            // First throws InvalidOperationException if no page in ViewModels has exactly the
            // requested runtime type; subclasses do not match.
            viewModel = this.ViewModels.Where(x => x.GetType().Equals(obj.GoToViewModel)).First();

            this.DisplayPage(viewModel);
        }

        public iUIPatientService UIPatientService => this.moUIPatientService;

        public iDeviceService DeviceService
        {
            get => this.moDeviceService;
            set
            {
                this.moDeviceService = value;
                RaisePropertyChanged(nameof(DeviceService));
            }
        } 

        public cPatientSelectorControl PatientSelector 
        {
            get => this.moPatientSelector;
            set
            {
                // Null assignments are ignored, so PatientSelector never becomes null once the
                // constructor has set it.
                if (value == null)
                    return;

                this.moPatientSelector = value;
                this.RaisePropertyChanged(nameof(cMainWindow.PatientSelector));
            }
        }

        public iUIFilterSelectorService FilterSelectorService 
        { 
            get => this.moFilterSelectorService;
            set
            {
                this.moFilterSelectorService = value;
                RaisePropertyChanged(nameof(this.FilterSelectorService));
            } 
        }

        public ObservableCollection<IPageViewModel> ViewModels
        {
            get => moViewModel;
            set => moViewModel = value;
        }

        public void SynchronizePatient()
        {
            if (this.CloudSyncState == eCloudSyncState.IsSynchronizing)
                return; //There is already sync going on in the mainwindow. do not proceed.

            // The active patient is read when the sync is requested and handed to the sync
            // service, whose PatientSyncCompleted event later sets CloudSyncState.
            cPatientPresenter loActivePatient = moUIPatientService.GetActivePatient();
            moUISynchService.SynchPatient(loActivePatient);
        }

        private void MoUIDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            // Debounces date changes: each change gets a new Guid, clears earlier entries and
            // schedules a check after moCGMCallDelayMs. Sync runs only if this Guid is still
            // present and not yet started when the delay ends. Example: changes at 0 ms and 400
            // ms; the second clears the first Guid, so a single SynchronizeCGMData runs at about
            // 1400 ms.
            Tuple<Guid, bool> loNewCall = new Tuple<Guid, bool>(Guid.NewGuid(), false);
            moCGMCallScheduledCalls.Clear();
            System.Threading.Tasks.Task.Delay(moCGMCallDelayMs).ContinueWith(loTask =>
            {
                bool lbWasStartedInTime;
                if (moCGMCallScheduledCalls.TryGetValue(loNewCall.Item1, out lbWasStartedInTime))
                {
                    if (!lbWasStartedInTime)
                    {
                        // TryUpdate succeeds only from false to true, so the entry is marked
                        // started before the sync call.
                        moCGMCallScheduledCalls.TryUpdate(loNewCall.Item1, true, false);
                        this.SynchronizeCGMData();
                    }
                }
            });
            // The entry is added after the delay is scheduled; with a 1000 ms delay it is normally
            // present when the continuation checks it.
            moCGMCallScheduledCalls.TryAdd(loNewCall.Item1, loNewCall.Item2);
        }

        private void SynchronizeCGMData()
        {
            cPatientPresenter loActivePatient = moUIPatientService.GetActivePatient();

            // Patients without CGM mode active skip the sync entirely.
            if (!loActivePatient.IsCGMModeActive())
                return;
            moUISynchService.SynchCGMData(loActivePatient);
        }

        #endregion

        #region PageHandling
        public IPageViewModel CurrentPageViewModel
        {
            get => moCurrentPageViewModel;
            // The final true makes MVVM Light broadcast a PropertyChangedMessage through the
            // messenger in addition to raising PropertyChanged.
            set { Set(() => CurrentPageViewModel, ref moCurrentPageViewModel, value, true); }
        }

        public RelayCommand<IPageViewModel> ChangePageCommand
        {
            // Created on first use; each execution goes straight to DisplayPage with the command
            // parameter as the page.
            get { return _changePageCommand ?? (_changePageCommand = new RelayCommand<IPageViewModel>(DisplayPage)); }
        }

        public RelayCommand GetPageHelpCommand { get; private set; }

        public void DisplayPage(IPageViewModel poPage)
        {
            aLogger.LogDebug(this, String.Format("Trying to display page {0}", poPage.PageName ?? ""));
            
            // Pages are compared by runtime type, so a request for the type already shown returns
            // before any hooks run.
            if (this.CurrentPageViewModel?.GetType() == poPage?.GetType())
            {
                // View already active... don't do anything
                return;
            }

            // Pages flagged this way never become current; SpecialPageWhichMayNotNavigatedTo
            // handles them, and only cOpenUserManualPage triggers an action there.
            if (poPage.PageIsNotToBeDisplayed)
            {
                this.SpecialPageWhichMayNotNavigatedTo(poPage);
                return;
            }

            // Every navigation still running from an earlier call is marked cancelled, so its own
            // DisplayPage will not make it current. The requested page is removed first, so its
            // new request does not cancel it. ToList forces the lazy Select to run; without it
            // IsCancelled would never be set.
            if (lcolRunningNavigations.Any())
            {
                if (lcolRunningNavigations.Contains(poPage))
                    lcolRunningNavigations.Remove(poPage);
                lcolRunningNavigations = lcolRunningNavigations.Select(c =>
                {
                    c.IsCancelled = true;
                    return c;
                }).ToList();
            }

            lcolRunningNavigations.Add(poPage);

            if (this.moCurrentPageViewModel != null)
            {
                // Leaving the settings page is refused while no installation country is stored.
                // The page is taken off the running list and nothing else changes.
                if (this.moCurrentPageViewModel.GetType().FullName == typeof(cSettingsPage).FullName &&
                    string.IsNullOrWhiteSpace(this.moExecutionContext.GetUserPreferences().InstallationCountryName))
                {
                    lcolRunningNavigations.Remove(poPage);
                    return;
                }

                // The old page loses its current flag before the hooks run, even if the new page
                // is later cancelled.
                this.moCurrentPageViewModel.IsCurrentPage = false;
            }

            // The filter selector service is replaced only when none is held or its type differs
            // from the new page's, so pages with the same selector type keep the current instance.
            if (FilterSelectorService != null)
            {
                if (FilterSelectorService.GetType() != poPage.FilterSelectorService.GetType())
                {
                    this.FilterSelectorService = poPage.FilterSelectorService;
                }
            }
            else
            {
                this.FilterSelectorService = poPage.FilterSelectorService;
            }

            // The old page is told it is closing before the new page prepares; a navigation
            // started meanwhile can set poPage.IsCancelled.
            this.CurrentPageViewModel?.BeforePageIsClosed();
            poPage.BeforePageIsDisplayed();

            // A cancelled page gets its close hook instead of becoming current. Setting
            // CurrentPageViewModel to null first produces two property changes, so bindings see
            // the clear before the new page.
            if (!poPage.IsCancelled)
            {
                poPage.IsCurrentPage = true;
                this.CurrentPageViewModel = null;
                this.CurrentPageViewModel = poPage;
            }
            else
            {
                poPage.BeforePageIsClosed();
            }

            // Whatever the outcome, the page leaves the running list.
            lcolRunningNavigations.Remove(poPage);
        }

        private void SpecialPageWhichMayNotNavigatedTo(IPageViewModel poPage)
        {
            if (poPage.GetType() == typeof(cOpenUserManualPage))
            {
                this.DisplayManual();
                return;
            }
        }

        private void DisplayManual()
        {
            this.moXamlClient.OpenUserManual(this.moExecutionContext.GetUserPreferences().ManualLanguage);
        }

        private RelayCommand<IPageViewModel> _changePageCommand;

        /// <summary>
        /// Help opens the user manual at the current page's HelpMark. When the installation country
        /// equals "Deutschland" in an ordinal, case-sensitive comparison, the preferred manual
        /// language is used; otherwise the current UI language is used.
        /// </summary>
        private void OnPageHelpRequestedAction()
        {
            if (string.Equals(this.moExecutionContext.GetUserPreferences().InstallationCountryName, "Deutschland"))
            {
                this.moXamlClient.OpenUserManualAtMark(this.moExecutionContext.GetUserPreferences().ManualLanguage,
                                                       this.CurrentPageViewModel.HelpMark);
                return;
            }

            this.moXamlClient.OpenUserManualAtMark(this.moExecutionContext.LanguageService.CurrentLanguage,
                                                   this.CurrentPageViewModel.HelpMark);
        }

        private bool mbIsCollapsedMenu;

        public bool IsCollapsedMenu
        {
            get => mbIsCollapsedMenu;
            set
            {
                mbIsCollapsedMenu = value;
                RaisePropertyChanged(nameof(IsCollapsedMenu));
            }
        }

        /// <summary>
        /// Create a pdf report
        /// </summary>
        /// <param name="peReportType">Indicates the reportType (standard, daily, weekly, monthly,....)</param>
        /// <param name="parrPagesToPrint">Pages to print.</param>
        public async Task CreatePDFReport(SelectedDateServiceModel poSelectedDate, SelectedDateServiceModel poSelectedDateSecondary, cFilterSettings poSelectedFilterSettings, cPatient poCurrentPatient, bool pbStandardReport, eReportType[] peReportType, params ePDFReportPage[] parrPagesToPrint)
        {
            cDeviceUpload loLatestUpload = null;
            // Pump settings for the report come only from the pump settings page while it is
            // current, using its first selected upload; in every other case null is passed on.
            if (parrPagesToPrint.Contains(ePDFReportPage.PumpSettings))
            {
                var loPage = this;
                if (loPage.CurrentPageViewModel is cPumpSettingsPage)
                    loLatestUpload = ((cPumpSettingsPage) loPage.CurrentPageViewModel).SelectedUploadFirst?.PumpSettings;
            }

            // A new collector is built for each report from this window's services, including the
            // filter selector service set by the last DisplayPage.
            cPDFReportDataColector pdfReportDataCollector = new cPDFReportDataColector(this.moExecutionContext, this.UIPatientService, this.moDeviceService, this.moFormatting, this.moDateTimeService, this.moUIChartDataAndStatisticsService, this.moEventService, this.moSvgExport, this.moFilterSelectorService, this.moUIDateSelectionService);

            // Report data is prepared asynchronously; Create is then called on the assembled
            // report without awaiting.
            cPDFReport loReport = new cPDFReport(await pdfReportDataCollector.PreparePDFData(poSelectedDate, poSelectedDateSecondary, poSelectedFilterSettings, poCurrentPatient, pbStandardReport, peReportType, loLatestUpload, parrPagesToPrint), moMessageService);

            loReport.Create();
        }
        #endregion
    }
}
