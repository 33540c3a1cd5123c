/*
 * Presents one search hit that wraps either an event or a patient. Whenever the event presenter is
 * not null, it takes precedence for the date, description and icon. The date is captured once at
 * construction, while the description and icon are re-read from the presenters on every access.
 */
using GalaSoft.MvvmLight;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    public class cSearchResultPresenter : ViewModelBase
    {
        private string mtDate;
        private readonly string mtSearchTerm;
        
        public cSearchResultPresenter(cEventPresenter poEventPresenter, cPatientPresenter poPatientPresenter, string ptSearchTerm)
        {
            this.mtSearchTerm = ptSearchTerm;
            EventPresenter = poEventPresenter;
            PatientPresenter = poPatientPresenter;
            // At least one presenter must be non-null: with no event, the patient's birth date is
            // read and a null patient throws. Later changes to EventPresenter do not update Date.
            mtDate = poEventPresenter != null ? poEventPresenter.Date : poPatientPresenter.DateOfBirth; 
        }

        public string Date
        {
            get
            {
                return mtDate;
            }
            set
            {
                Set(() => Date, ref mtDate, value);
            }
        }

        public string DescriptionLabel
        {
            get
            {
                // Checked on every read, so reassigning EventPresenter later changes the
                // description but leaves Date as captured.
                if (this.EventPresenter == null)
                {
                    return this.PatientPresenter.PatientFullName;
                }
                return this.EventPresenter.EventDescriptionLabel;
            }
        }

        /// <summary>
        /// Returns a file path to an png file that represents the currently selected event type.
        /// </summary>
        public string IconFilePath {
            get
            {
                if (EventPresenter == null)
                {
                    // Patient hits get an empty path, so they show no icon.
                    return string.Empty;
                }
                return this.EventPresenter.IconFilePath;
            }
        }

        public cEventPresenter EventPresenter { get; set; }

        public cPatientPresenter PatientPresenter { get; set; }
    }
}
