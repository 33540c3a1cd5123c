/*
 * Synchronises patient data with online storage and reports progress to the UI through the
 * PatientSyncCompleted state event and three per-patient Guid events. SynchPatient checks account
 * credentials and connectivity, uploads the patient, and may then start a background CGM readings
 * fetch. When that fetch runs, its outcome, not the upload's, sets the final state. SynchCGMData
 * runs only that fetch, for a patient that already has an online ID. SynchronizePatientList drives
 * the patient list sync through cOnlineServiceWrapper and turns its added and deleted callbacks
 * into events, and HandleCloudUpdates runs three update checks one after another.
 */
using System;
using System.Threading.Tasks;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Handle the synchronisation of the current patient with the online storage
    /// </summary>
    public class cUISynchService : iUISynchService
    {
        private readonly IOnlineService moOnlineService;

        private readonly iApplicationService moApplicationService;

        /// <summary>
        /// Supplies the two date ranges that bound the CGM fetch.
        /// </summary>
        private readonly iUIDateSelectionService moUIDateSelectionService;

        private readonly IExecutionContext moExecutionContext;

        private readonly cOnlineServiceWrapper moOnlineServiceWrapper;

        /// <summary>
        /// Connectivity is checked in CheckSyncPreconditions and again before each CGM fetch is
        /// started.
        /// </summary>
        private readonly iUINetworkFacade moUINetworkFacade;

        private readonly iMessageService moMessageService;

        public event EventHandler<Guid>? SynchedPatientAdded;

        public event EventHandler<Guid>? SynchedPatientDeleted;

        public event EventHandler<Guid>? SynchedPatientChanged;

        public cUISynchService(IOnlineService poOnlineService, iApplicationService poApplicationService, iUIDateSelectionService poUIDateSelectionService,
                               IExecutionContext poExecutionContext, cOnlineServiceWrapper poOnlineServiceWrapper, iUINetworkFacade poUINetworkFacade,
                               iMessageService poMessageService)
        {
            moOnlineService = poOnlineService;
            moApplicationService = poApplicationService;
            moUIDateSelectionService = poUIDateSelectionService;
            moExecutionContext = poExecutionContext;
            moOnlineServiceWrapper = poOnlineServiceWrapper;
            moUINetworkFacade = poUINetworkFacade;
            moMessageService = poMessageService;
        }

        /// <summary>
        /// Raised with IsSynchronizing first and a final state later. When the CGM fetch runs, the
        /// final state is raised from a thread-pool task, so handlers can run off the calling
        /// thread.
        /// </summary>
        public event PatientSyncCompletedDelegate? PatientSyncCompleted;

        /// <summary>
        /// Returns quietly, with no state event, for an empty patient ID or the null patient. A
        /// failed precondition raises NotAvailable or NoInternetAccess instead of IsSynchronizing.
        /// </summary>
        public void SynchPatient(cPatientPresenter poPatientToSynch)
        {
            if (poPatientToSynch.PatientId == Guid.Empty || poPatientToSynch.Patient == cPatient.Null)
            {
                return;
            }

            if (!CheckSyncPreconditions())
            {
                return;
            }

            PatientSyncCompleted?.Invoke(eCloudSyncState.IsSynchronizing);

            try
            {
                // An empty Guid from the online storage counts as failure, and
                // SynchedPatientChanged is then not raised.
                Guid llOnlineId = moOnlineService.SynchronizeWithOnlineStorage(poPatientToSynch.Patient.Id, moApplicationService.GetPlatform(), cOnlineServiceWrapper.GetAppVersionLong());

                if (llOnlineId == Guid.Empty)
                {
                    PatientSyncCompleted?.Invoke(eCloudSyncState.Failed);
                    return;
                }

                SynchedPatientChanged?.Invoke(this, poPatientToSynch.PatientId);

                SelectedDateServiceModel loFirstDateRange = moUIDateSelectionService.GetCurrentDateRange();
                SelectedDateServiceModel loSecondDataRange = moUIDateSelectionService.GetCurrentSecondDateRange();

                // The CGM fetch needs CGM mode, a start on the second range, an end on the first
                // range and a live connection. If any of these is missing, the upload alone counts
                // as Successful.
                if (poPatientToSynch.IsCGMModeActive() && loSecondDataRange.DateFrom != null && loFirstDateRange.DateTo != null && moUINetworkFacade.IsConnectedToInternet)
                {
                    // The time of day is replaced with 23:59:59, so a DateTo at 08:30 still
                    // includes readings from the rest of that day.
                    DateTime ldtDateTo = new DateTime(loFirstDateRange.DateTo.Value.Year, loFirstDateRange.DateTo.Value.Month, loFirstDateRange.DateTo.Value.Day, 23, 59, 59);

                    // Fire-and-forget: exceptions inside this task are not caught by the
                    // surrounding catch, so Successful is raised only if the fetch finishes
                    // without throwing, and Failed is raised by the task itself otherwise.
                    // The fetch spans from the start of the second range to the end of the first
                    // range.
                    _ = Task.Run(() => FetchCGMReadingsAsync(llOnlineId, loSecondDataRange.DateFrom.Value, ldtDateTo));
                }
                else
                {
                    PatientSyncCompleted?.Invoke(eCloudSyncState.Successful);
                }
            }
            catch (Exception loEx)
            {
                aLogger.LogException(this, loEx);
                PatientSyncCompleted?.Invoke(eCloudSyncState.Failed);
            }
        }

        /// <summary>
        /// Unlike SynchPatient, this skips the credential and connectivity preconditions and needs
        /// the patient's existing OnlineId. IsSynchronizing is raised inside the background task
        /// just before the fetch. A missing date or connection raises Failed straight away, without
        /// IsSynchronizing.
        /// </summary>
        public void SynchCGMData(cPatientPresenter poPatientToSynch)
        {
            if (poPatientToSynch.PatientId == Guid.Empty || poPatientToSynch.Patient == cPatient.Null || poPatientToSynch.Patient.OnlineId == Guid.Empty)
            {
                return;
            }

            try
            {
                SelectedDateServiceModel loFirstDateRange = moUIDateSelectionService.GetCurrentDateRange();
                SelectedDateServiceModel loSecondDataRange = moUIDateSelectionService.GetCurrentSecondDateRange();

                if (loSecondDataRange.DateFrom != null && loFirstDateRange.DateTo != null && moUINetworkFacade.IsConnectedToInternet)
                {
                    DateTime ldtDateTo = new DateTime(loFirstDateRange.DateTo.Value.Year, loFirstDateRange.DateTo.Value.Month, loFirstDateRange.DateTo.Value.Day, 23, 59, 59);

                    _ = Task.Run(async () =>
                    {
                        PatientSyncCompleted?.Invoke(eCloudSyncState.IsSynchronizing);

                        await FetchCGMReadingsAsync(poPatientToSynch.Patient.OnlineId, loSecondDataRange.DateFrom.Value, ldtDateTo);
                    });
                }
                else
                {
                    PatientSyncCompleted?.Invoke(eCloudSyncState.Failed);
                }
            }
            catch (Exception loEx)
            {
                // Covers only the date lookups and the task start; errors inside the fetch are
                // handled by FetchCGMReadingsAsync.
                aLogger.LogException(this, loEx);
                PatientSyncCompleted?.Invoke(eCloudSyncState.Failed);
            }
        }

        /// <summary>
        /// Raises Successful when the fetch finishes and Failed, after logging, when it throws.
        /// </summary>
        private async Task FetchCGMReadingsAsync(Guid pgOnlineId, DateTime pdtFrom, DateTime pdtTo)
        {
            try
            {
                await moOnlineService.GetCGMReadingsAsync(pgOnlineId, pdtFrom, pdtTo);
                PatientSyncCompleted?.Invoke(eCloudSyncState.Successful);
            }
            catch (Exception loTaskEx)
            {
                aLogger.LogException(this, loTaskEx);
                PatientSyncCompleted?.Invoke(eCloudSyncState.Failed);
            }
        }

        /// <summary>
        /// Returns false after raising NotAvailable when preferences are missing or the username or
        /// password is blank, or after raising NoInternetAccess when offline. Credentials are
        /// checked first, so an offline user without an account gets NotAvailable.
        /// </summary>
        private bool CheckSyncPreconditions()
        {
            cUserPreferences? loUserPrefs = moExecutionContext.GetUserPreferences();

            if (loUserPrefs == null || String.IsNullOrWhiteSpace(loUserPrefs.OnlineAccountUsername) || String.IsNullOrWhiteSpace(loUserPrefs.OnlineAccountPassword))
            {
                PatientSyncCompleted?.Invoke(eCloudSyncState.NotAvailable);
                return false;
            }

            if (!moUINetworkFacade.IsConnectedToInternet)
            {
                // The message is shown without awaiting it, so the state event and the return
                // follow at once.
                _ = moMessageService.ShowWhenMainWIndowInForeGroundAsync(MylifeTranslationDesigner.GetString("Error"), MylifeTranslationDesigner.GetString("UserNotAuthenticated"), TypeOfMessage.Error);
                PatientSyncCompleted?.Invoke(eCloudSyncState.NoInternetAccess);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a task that completes when the first of two results is set, because TrySetResult
        /// ignores any later one. With the flag true, a call of loOnSyncCompleted by the wrapper
        /// sets true and can end the wait before the sync does. With the flag false that callback
        /// does nothing, and the task ends with false only when StartSyncPatientList finishes.
        /// Because ContinueWith runs however the sync ended, a faulted sync still completes the
        /// returned task instead of faulting it.
        /// </summary>
        public Task SynchronizePatientList(bool pbReturnDirectlyWithoutWaitingForSyncToFinish)
        {
            TaskCompletionSource<object?> loTCS = new TaskCompletionSource<object?>();

            Action loOnSyncCompleted;
            if (pbReturnDirectlyWithoutWaitingForSyncToFinish)
            {
                loOnSyncCompleted = () =>
                {
                    loTCS.TrySetResult(true);
                };
            }
            else
            {
                loOnSyncCompleted = () =>
                {
                };
            }

            Task<bool> loTask = cOnlineServiceWrapper.StartSyncPatientList(moOnlineService, OnPatientAdded, OnPatientDeleted, loOnSyncCompleted).ContinueWith(poTask =>
            {
                return loTCS.TrySetResult(false);
            });
            cMisc.RunTaskWithExceptionHandling(this, loTask);
            return loTCS.Task;
        }

        /// <summary>
        /// These two methods forward the wrapper's callbacks as events, with this service as
        /// sender.
        /// </summary>
        private void OnPatientAdded(Guid poPatientId)
        {
            SynchedPatientAdded?.Invoke(this, poPatientId);
        }

        private void OnPatientDeleted(Guid poPatientId)
        {
            SynchedPatientDeleted?.Invoke(this, poPatientId);
        }

        /// <summary>
        /// Each step starts only after the previous one finishes, and an exception stops the
        /// remaining steps and propagates to the caller.
        /// </summary>
        public async Task HandleCloudUpdates()
        {
            await moOnlineServiceWrapper.SearchForUpdate();
            await moOnlineServiceWrapper.StartCheckForLanguageUpdate();
            await moOnlineServiceWrapper.SyncDistributors(moExecutionContext);
        }
    }

    public delegate void PatientSyncCompletedDelegate(eCloudSyncState peCloudSyncState);


    public interface iUISynchService
    {
        event EventHandler<Guid> SynchedPatientChanged;
        event EventHandler<Guid> SynchedPatientAdded;
        event EventHandler<Guid> SynchedPatientDeleted;
        event PatientSyncCompletedDelegate PatientSyncCompleted;
        
        void SynchPatient(cPatientPresenter poPatientToSynch);
        void SynchCGMData(cPatientPresenter poPatientToSynch);
        Task SynchronizePatientList(bool pbDoNotWaitUntilSyncIsFinished);
        Task HandleCloudUpdates();
    }



    /// <summary>
    /// These are the states passed to PatientSyncCompleted, and SynchPatient can raise every one of
    /// them.
    /// </summary>
    public enum eCloudSyncState
    {
        NotAvailable,
        Successful,
        Failed,
        IsSynchronizing,
        NoInternetAccess
    };
}
