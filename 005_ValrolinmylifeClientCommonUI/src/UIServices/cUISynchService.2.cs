using System;
using System.Threading.Tasks;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Carries the final state of a patient sync.
    /// </summary>
    public delegate void PatientSyncCompletedDelegate(eCloudSyncState peCloudSyncState);


    public interface iUISynchService
    {
        /// <summary>
        /// These events carry the ID of the affected patient.
        /// </summary>
        event EventHandler<Guid> SynchedPatientChanged;
        event EventHandler<Guid> SynchedPatientAdded;
        event EventHandler<Guid> SynchedPatientDeleted;
        event PatientSyncCompletedDelegate PatientSyncCompleted;
        
        void SynchPatient(cPatientPresenter poPatientToSynch);
        void SynchCGMData(cPatientPresenter poPatientToSynch);
        /// <summary>
        /// When pbDoNotWaitUntilSyncIsFinished is true, the task may finish before the sync does.
        /// </summary>
        Task SynchronizePatientList(bool pbDoNotWaitUntilSyncIsFinished);
        Task HandleCloudUpdates();
    }



    /// <summary>
    /// NoInternetAccess is a separate state from Failed.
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
