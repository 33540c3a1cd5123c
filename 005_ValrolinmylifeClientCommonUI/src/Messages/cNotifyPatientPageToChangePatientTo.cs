using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.Messages
{
    /// <summary>
    /// Carries a patient and its presenter as settable properties; the class does not require
    /// either of them to be set.
    /// </summary>
    public class cNotifyPatientPageToChangePatientTo
    {
        public cPatientPresenter PatientPresenter { get; set; }
        public cPatient Patient { get; set; }
    }
}
