/*
 * Search page view model that looks up either patients or the active patient's events and shows
 * the matches in a sortable grid. StartSearchForSearchTerm signals the previous search's token,
 * clears the grid and awaits ExecuteSearchFor. ExecuteSearchFor first waits for any earlier run,
 * then fills the shared moMatchingObjects list on a thread-pool task, and the caller copies that
 * list into a new cModelSorter. Clicking a grid column installs a cSearchResultsTableSort on the
 * collection view, and double-clicking a row navigates through the messenger to the dashboard or
 * the logbook. A change of active patient reruns the current search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// The patient search runs only when no patient is active, and the event search runs only for
    /// the active patient, so one results list never mixes both kinds.
    /// </summary>
    public class cSearchResultsPage : cPageViewModelBase, iSearchResultDisplay
    {
        #region Member

        private bool mbIsScrollBarThumbVisible;
        /// <summary>
        /// Together with mtLastSortColumn, this holds the header text and direction of the column
        /// most recently clicked.
        /// </summary>
        private ListSortDirection? moLastSortDirection;
        /// <summary>
        /// This list is filled on a thread-pool thread by GetMatchingEvents or GetMatchingPatients
        /// and read on the caller's side once the search task has finished.
        /// </summary>
        private List<cSearchResultPresenter> moMatchingObjects;
        /// <summary>
        /// ExecuteSearchFor replaces this source on every call, and StartSearchForSearchTerm
        /// cancels the current one, so a search still waiting finds its own captured token
        /// cancelled.
        /// </summary>
        private CancellationTokenSource moSearchCancellationTokenSource;
        /// <summary>
        /// This holds the WhenAll task of the latest search so that a following ExecuteSearchFor
        /// can await it before it starts.
        /// </summary>
        private Task moRunningSearch;
        private cPositionModel<cSearchResultPresenter> moSelectedObject;
        private string mtLastSortColumn;
        private string mtSearchTerm;
        private readonly cDashboardPage moDashboardPage;
        private readonly IExecutionContext moExecutionContext;
        private readonly iDeviceService moDeviceService;
        private readonly cDateTimeService moDateTimeService;
        private readonly iEventService moEventService;
        private readonly cLogbookPage moLogbookPage;
        private readonly IPageChanger moPageChanger;
        private readonly iUIPatientService moPatientService;
        private cPatientPresenter moCurrentPatient;
        private cModelSorter<cSearchResultPresenter> moSearchResults;
        private bool mbIsLoading;
        private ICommand moMouseDoubleClickCommand;

        #endregion

        #region Constructor & Destructor

        public cSearchResultsPage(cLanguageService poLanguage, iFormatting poFormatting, iEventService poEventService,
            cDateTimeService poDateTimeService, cLogbookPage poLogbookPage, cDashboardPage poDashboardPage,
            IExecutionContext poExecutionContext, iDeviceService poDeviceService, iUIPatientService poUIPatientService, iUIFilterSelectorService poFilterSelectorService)
            : base(poLanguage, poFormatting, poUIPatientService, poFilterSelectorService)
        {
            moPatientService = poUIPatientService;
            moEventService = poEventService;
            moDateTimeService = poDateTimeService;
            moLogbookPage = poLogbookPage;
            moDashboardPage = poDashboardPage;
            moExecutionContext = poExecutionContext;
            moDeviceService = poDeviceService;
            // Subscribing here lets a change of active patient rerun the search for the new
            // patient.
            moPatientService.ActivePatientChanged += MoPatientService_ActivePatientChanged;
        }

     


        private async void MoPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            moCurrentPatient = poChangedPatient;
            if (!String.IsNullOrEmpty(SearchTerm))
            {
                var tempSearch = SearchTerm;
                // The term is cleared first because StartSearchForSearchTerm returns early when
                // the new term equals SearchTerm, which would otherwise skip the rerun.
                SearchTerm = string.Empty;
                await StartSearchForSearchTerm(tempSearch);
            }
        }


        #endregion



        #region Properties

        public bool IsScrollBarThumbVisible
        {
            set => Set(() => IsScrollBarThumbVisible, ref mbIsScrollBarThumbVisible, value);
            get => mbIsScrollBarThumbVisible;
        }

        public cModelSorter<cSearchResultPresenter> SearchResults
        {
            get => moSearchResults;
            private set
            {
                // The backing field is set directly and the event is raised by name, so a new
                // sorter always notifies the view, even if it holds the same items.
                moSearchResults = value;
                RaisePropertyChanged("SearchResults");
            } 
        }

        public bool IsLoading
        {
            get => mbIsLoading;
            set => Set(() => IsLoading, ref mbIsLoading, value);
        }

        public string SearchTerm
        {
            get => mtSearchTerm;
            set => Set(() => SearchTerm, ref mtSearchTerm, value);
        }

        #endregion

        /// <summary>
        ///     This header should not be displayed on this page so we override this method and return false here.
        /// </summary>
        /// <returns></returns>
        protected override bool GetFilterHeaderSectionAvailable()
        {
            return false;
        }

        public cPositionModel<cSearchResultPresenter> SelectedObject
        {
            get => moSelectedObject;
            set => Set(() => SelectedObject, ref moSelectedObject, value);
        }

        public async Task StartSearchForSearchTerm(string ptSearchTerm)
        {
            // Any search still in progress is signalled first, so when its ExecuteSearchFor
            // resumes it throws OperationCanceledException into its own catch below.
            if (moSearchCancellationTokenSource != null) moSearchCancellationTokenSource.Cancel();
            // Entering the same term twice, for example "abc" then "abc", leaves the current
            // results as they are.
            if (ptSearchTerm == SearchTerm) return;
            SearchTerm = ptSearchTerm;
            IsLoading = true;
            // The grid is emptied at once, so old matches never appear beside a spinner for a new
            // term.
            SearchResults = new cModelSorter<cSearchResultPresenter>(new List<cSearchResultPresenter>(), new cNoSortingComparer());
            // IsNullOrWhiteSpace alone covers null, "" and "   ", so a blank term ends with an
            // empty grid and loading switched off.
            if (string.IsNullOrEmpty(ptSearchTerm) || string.IsNullOrWhiteSpace(ptSearchTerm))
            {
                IsLoading = false;
                return;
            }

            // When the search starts from another page, a navigation message is sent so that the
            // results page comes to the front.
            if (!string.IsNullOrEmpty(ptSearchTerm) && !IsCurrentPage)
            {
                MessengerInstance.Send(new cNavigateToViewModelMessage {GoToViewModel = typeof(cSearchResultsPage)});
            }

            try
            {
                await ExecuteSearchFor(ptSearchTerm);
                SearchResults = new cModelSorter<cSearchResultPresenter>(new List<cSearchResultPresenter>(), new cNoSortingComparer());
                // The matches are copied into a new list, so the sorter keeps its items even when
                // the next search clears moMatchingObjects.
                var oListOfResultItem = new List<cSearchResultPresenter>();
                foreach (cSearchResultPresenter oSearchResultPresenter in moMatchingObjects)
                {
                    oListOfResultItem.Add(oSearchResultPresenter);
                }
                IsLoading = false;
                SearchResults = new cModelSorter<cSearchResultPresenter>(oListOfResultItem, new cNoSortingComparer());
            }
            catch (OperationCanceledException )
            {
                // A search superseded by a newer one ends here with an empty grid instead of
                // showing results for an old term.
                SearchResults = new cModelSorter<cSearchResultPresenter>(new List<cSearchResultPresenter>(), new cNoSortingComparer());
                IsLoading = false;
            }
        }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("SearchResults");
        }

        public override eHelpMark HelpMark => eHelpMark.SearchResultsPage;

        #region Nested Classes

        #region cSearchResultsTableSort

        /// <summary>
        /// The comparer is chosen by matching the column header against the translated "Name" and
        /// "Date" strings; any other header leaves moComparerInUse as the base class sets it.
        /// </summary>
        private class cSearchResultsTableSort : cTableSortBase<cSearchResultPresenter>
        {
            #region Constructor

            public cSearchResultsTableSort(ListSortDirection poSortDirection, string ptColumnName) : base(poSortDirection)
            {
                if (string.CompareOrdinal(ptColumnName, MylifeTranslationDesigner.GetString("Name")) == 0)
                {
                    moComparerInUse = CompareByTypeAndName;
                }
                else if (string.CompareOrdinal(ptColumnName, MylifeTranslationDesigner.GetString("Date")) == 0)
                {
                    moComparerInUse = CompareByTypeAndDate; 
                }

            }

            #endregion

            #region Overrides of cTableSortBase<cSearchResultPresenter>

            /// <summary>
            /// Events sort before patients in ascending order: with x a patient and y an event the
            /// result is 1, so x goes after y, and Descending negates it to -1. Two items of the
            /// same kind give 0.
            /// </summary>
            private int CompareByType(cSearchResultPresenter x, cSearchResultPresenter y)
            {
                var liResult = 0;
                if (x.PatientPresenter != null && y.EventPresenter != null)
                {
                    liResult = 1;
                }
                else if (x.EventPresenter != null && y.PatientPresenter != null)
                {
                    liResult = -1;
                }

                if (moSortDirection == ListSortDirection.Descending)
                {
                    liResult = -liResult;
                }

                return liResult;
            }

            private int CompareByTypeAndDate(cSearchResultPresenter x, cSearchResultPresenter y)
            {
                var liResult = CompareByType(x, y);
                if (liResult != 0)
                {
                    return liResult;
                }

                // Results built in this class carry exactly one of the two presenters, so if both
                // are not patients here, both are events and are compared by event time.
                if (x.PatientPresenter != null && y.PatientPresenter != null )
                {
                    return CompareLocalDate(x.PatientPresenter.Patient.DateOfBirth, y.PatientPresenter.Patient.DateOfBirth);
                }
                // The event times are compared as long tick counts from ToUnixTimeTicks.
                return CompareLongs(x.EventPresenter.Event.EventDateTime.ToUnixTimeTicks(), y.EventPresenter.Event.EventDateTime.ToUnixTimeTicks());
            }

            private int CompareByTypeAndName(cSearchResultPresenter x, cSearchResultPresenter y)
            {
                var liResult = CompareByType(x, y);
                if (liResult != 0)
                {
                    return liResult;
                }

                if (x.PatientPresenter != null && y.PatientPresenter != null)
                {
                    // Patients are compared by full name, with date of birth as the tie-break.
                    return ComparePersons(x.PatientPresenter, y.PatientPresenter);
                }
                return CompareEvents(x.EventPresenter, y.EventPresenter);
            }

            private int CompareEvents(cEventPresenter x, cEventPresenter y)
            {
                // Events with the same description label fall back to their event time, so equal
                // labels still have a stable order.
                var liResult = CompareStrings(x.EventDescriptionLabel, y.EventDescriptionLabel);
                if (liResult != 0)
                {
                    return liResult;
                }

                return CompareLongs(x.Event.EventDateTime.ToUnixTimeTicks(), y.Event.EventDateTime.ToUnixTimeTicks());
            }

            private int ComparePersons(cPatientPresenter x, cPatientPresenter y)
            {
                var liResult = CompareStrings(x.PatientFullName, y.PatientFullName);
                if (liResult != 0)
                {
                    return liResult;
                }

                return CompareLocalDate(x.Patient.DateOfBirth, y.Patient.DateOfBirth);
            }
            #endregion

        }

        #endregion

        #endregion

        /// <summary>
        /// The command is created on first access and cached, and it sets SelectedObject before
        /// navigating because GoToSelectedSearchResult reads that property.
        /// </summary>
        public ICommand MouseDoubleClickCommand => moMouseDoubleClickCommand ?? (moMouseDoubleClickCommand = new RelayCommand<cPositionModel<cSearchResultPresenter>>(delegate (cPositionModel<cSearchResultPresenter> item)
                                                                                                                                                 {
                                                                                                                                                     SelectedObject = item;
                                                                                                                                                     GoToSelectedSearchResult();
                                                                                                                                                 }));
        public void GoToSelectedSearchResult()
        {
            // Nothing happens when no row or an empty row is selected.
            if (SelectedObject == null || SelectedObject.Model == null)
            {
                return;
            }

            if (SelectedObject.Model.PatientPresenter != null)
            {
                // A patient result makes that patient active and opens the dashboard, and the
                // method returns so the logbook branch below does not run.
                moPatientService.SelectPatientByID(SelectedObject.Model.PatientPresenter.Patient.Id);
                Messenger.Default.Send(new cNavigateToViewModelMessage { GoToViewModel = typeof(cDashboardPage) }) ;
                return;
            }

            // An event result opens the chronological logbook and passes the event presenter as
            // the payload.
            Messenger.Default.Send(new cNavigateToViewModelMessage {GoToViewModel = typeof(cLogbookPage), SubView = SubViews.Logbook_Chronological, Payload = SelectedObject.Model.EventPresenter });
        }

        public void SortingByDataGridColumn(DataGridColumn poColumn)
        {
            // The header is cast to string, so this expects columns whose Header is plain text
            // matching the translated names used by cSearchResultsTableSort.
            mtLastSortColumn = (string)poColumn.Header;
            moLastSortDirection = poColumn.SortDirection;
            PerformSort(mtLastSortColumn, moLastSortDirection, poColumn);
        }
        /// <summary>
        /// The await on the previous search comes before the first cancellation check, so a call
        /// replaced while it waits ends with OperationCanceledException and never touches
        /// moMatchingObjects.
        /// </summary>
        private async Task ExecuteSearchFor(string ptSearchTerm)
        {
            moSearchCancellationTokenSource = new CancellationTokenSource();
            var loCancellationToken = moSearchCancellationTokenSource.Token;
            // A previous search that is still running is awaited first, so only one search fills
            // the result list at a time.
            if (moRunningSearch != null)
            {
                try
                {
                    // Errors of the earlier search are dropped here; that search's own catch logs
                    // them.
                    await moRunningSearch;
                }
                catch (Exception)
                {
                }
            }
            // The check after waiting throws if StartSearchForSearchTerm cancelled this call while
            // it was waiting for the previous search.
            loCancellationToken.ThrowIfCancellationRequested();
            Task allTasks = null;
            // A fresh list is set before the search, so an early return below leaves an empty
            // result rather than the previous matches.
            moMatchingObjects = new List<cSearchResultPresenter>();

            try
            {
                // No active patient, or one with an empty Guid id, means the search looks for
                // patients rather than events.
                if (moCurrentPatient == null || moCurrentPatient.Patient.Id == Guid.Empty)
                {
                    // While a sync or import blocks changing the patient, the method returns with an
                    // empty result list rather than searching patients.
                    if (!moPatientService.IsPatientChangeAvailable())
                    {
                        return;
                    }

                    var t1 = SearchPatientsAsync(ptSearchTerm);
                    allTasks = Task.WhenAll(t1);
                }
                else
                {
                    var t2 = SearchEventsAsync(ptSearchTerm);
                    allTasks = Task.WhenAll(t2);
                }

                // The task is stored before it is awaited so that a search starting meanwhile can
                // wait for this one.
                moRunningSearch = allTasks;
                await allTasks;
            }
            catch (Exception exception)
            {
                // A failure is logged and the results are reset to an empty list, so the page
                // shows no partial matches.
                aLogger.LogException(this, exception);

                AggregateException loException = allTasks.Exception;
                aLogger.LogException(this, loException);

                moMatchingObjects = new List<cSearchResultPresenter>();
            }
            // The second check keeps a search cancelled while it was running from publishing its
            // results.
            loCancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        ///     Gets all the Events of the patient that match the searchTerm.
        /// </summary>
        private void GetMatchingEvents(string ptSearchTerm, Guid poPatientId)
        {
            // The event types and unit preferences are read once and shared by every result
            // presenter built below.
            var loEventTypes = moEventService.GetPatientEventTypes(poPatientId);
            var lePreferredBGUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;
            var loPreferredNutritionUnit = moExecutionContext.GetUserPreferences().PreferredNutritionUnit;
            //Search in all events
            cSearchResultPresenter[] searchResultPresenters = Array.ConvertAll(
                moEventService.FindEventsBy(ptSearchTerm, poPatientId), item => new cSearchResultPresenter(new cEventPresenter(item, gj, moDateTimeService, loEventTypes, lePreferredBGUnit, loPreferredNutritionUnit), null, ptSearchTerm));
            // Clear followed by AddRange replaces the list contents instead of appending to
            // results from an earlier run.
            moMatchingObjects.Clear();
            moMatchingObjects.AddRange(searchResultPresenters);
        }

        /// <summary>
        ///     Gets all the Patients that match the searchTerm.
        /// </summary>
        private void GetMatchingPatients(string ptSearchTerm)
        {
            moDeviceService.GetDeviceTypes();
            //Search in all patients
            cSearchResultPresenter[] searchResultPresenters = Array.ConvertAll(moPatientService.FindPatientsBy(ptSearchTerm), item => new cSearchResultPresenter(null, item, ptSearchTerm));
            // As with events, the list contents are replaced so that only matches for this term
            // remain.
            moMatchingObjects.Clear();
            moMatchingObjects.AddRange(searchResultPresenters);
        }

        private void PerformSort(string ptColumnName, ListSortDirection? poSortDirection, DataGridColumn poColumn = null)
        {
            // An empty header means no sort is applied and the column's sort arrow stays
            // unchanged.
            if (ptColumnName == string.Empty)
            {
                return;
            }

            // The new direction is the reverse of the column's current one: Ascending becomes
            // Descending, while Descending or null becomes Ascending, so the first click on a
            // column sorts ascending.
            var loSortDirection = poSortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            if (poColumn != null)
            {
                // Writing the direction back to the column keeps the grid's sort arrow in step
                // with the applied sort.
                poColumn.SortDirection = loSortDirection;
            }

            // The comparer is set on the default view of the current SearchResults object; a later
            // search creates a new sorter and with it a new view.
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(SearchResults);
            view.CustomSort = new cSearchResultsTableSort( loSortDirection,ptColumnName);
        }

        /// <summary>
        ///     Get all the events of the current patient
        /// </summary>
        private Task SearchEventsAsync(string ptSearchTerm)
        {
            if (moCurrentPatient == null || moCurrentPatient.Patient.Id.Equals(Guid.Empty))
            {
                // When no patient is active, the returned task does no work, so moMatchingObjects
                // stays empty.
                return Task.Run(() => { });
            }

            // The patient id is read again inside the lambda, so it is the id at the moment the
            // thread-pool task runs.
            return Task.Run(() => { GetMatchingEvents(ptSearchTerm, moCurrentPatient.Patient.Id); });
        }

        private Task SearchPatientsAsync(string ptSearchTerm)
        {
            // The patient lookup runs on a thread-pool thread, and ExecuteSearchFor awaits it.
            return Task.Run(() => { GetMatchingPatients(ptSearchTerm); });
        }
    }
}
