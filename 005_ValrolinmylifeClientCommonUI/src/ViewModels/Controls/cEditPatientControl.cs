/*
 * View model behind a form that creates or edits a patient. The constructor clones the given
 * patient twice: a working copy that the bound properties read and write directly, and a snapshot
 * that cancel restores from and that the edit audit entry is built from. Validation runs only when
 * SaveCommand fires; it fills a per-property error dictionary exposed through
 * INotifyDataErrorInfo. A valid save may first offer an existing matching patient, then logs an
 * audit activity, adds or updates the patient through the service and invokes the save callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NodaTime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Client.Entities.Validators;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    /// <summary>
    /// Errors come only from ValidateViewModel, so a view bound through INotifyDataErrorInfo shows
    /// nothing until the first save attempt.
    /// </summary>
    public class cEditPatientControl : cViewModelBase, INotifyDataErrorInfo
    {
        #region Fields

        private iMessageService moMessageService; 
        private readonly bool mbIsNewPatient;
        private cPositionModel<string> mtSelectedGender;
        private readonly IExecutionContext moExecutionContext;
        private readonly cModelSorter<string> moGenderValues;
        /// <summary>
        /// Working copy edited through the properties below; cancel replaces it with a fresh clone
        /// of moOldPatient.
        /// </summary>
        private cPatient moPatient;
        private IAuditLogService moAuditlogService;
        /// <summary>
        /// Snapshot taken before any edit; only ever cloned, never written, so repeated cancels all
        /// restore the same values.
        /// </summary>
        private cPatient moOldPatient;
        /// <summary>
        /// Applied to the patient only when a new patient is saved; ignored on edit.
        /// </summary>
        private Instant? mdtPatientConsentTimeStamp;
        private Action<ePatientSettingsViews, cPatient> moSavePatientChangedAction;
        private Action moCancelAction;
        /// <summary>
        /// Keyed by property name; each list holds at most one message because
        /// UpdateValidationErrors replaces the list on every failure.
        /// </summary>
        private Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
        private bool mbContinuousValidationEnabled;
        private iUIPatientService moUIPatientService;
        private iFormatting moFormatting;
        /// <summary>
        /// DateTime copy of the patient's LocalDate for the date picker; kept in step only through
        /// the DateOfBirth setter.
        /// </summary>
        private DateTime? mdtDateOfBirth;
        private bool mbCancelIsVisible;

        #endregion

        #region Constructors
        /// <summary>
        /// Assigns nothing: commands, services and the patient stay null.
        /// </summary>
        public cEditPatientControl()
        {
             
        }

        public cEditPatientControl(iMessageService poMessageService, cLanguageService poLanguageService,
                                   IExecutionContext poExecutionContext, cDateTimeService poDateTimeService,
                                   cPatient poPatient, IAuditLogService poAuditlogService,
                                   Instant? pdtPatientConfirmation, iUIPatientService poUIPatientService,
                                   iFormatting poFormatting,
                                   Action<ePatientSettingsViews, cPatient> poSaveEditPatientChangesAction,
                                   Action poCancelAction) : base(poLanguageService)
        {
            moMessageService = poMessageService;
            moFormatting = poFormatting;
            moUIPatientService = poUIPatientService;
            moCancelAction = poCancelAction;
            SaveCommand = new RelayCommand(SaveChangesAction);
            CancelCommand = new RelayCommand(CancelChangesAction, delegate () { return true; });
            moSavePatientChangedAction = poSaveEditPatientChangesAction;
            moExecutionContext = poExecutionContext;
            moAuditlogService = poAuditlogService;
            mdtPatientConsentTimeStamp = pdtPatientConfirmation;
            // An empty Guid marks a new patient; the id is replaced further down, so this flag is
            // the lasting record of that.
            mbIsNewPatient = poPatient.Id.Equals(Guid.Empty);
            // Cancel is hidden only when creating a patient while administration is disabled in
            // the user preferences.
            if (mbIsNewPatient && !moExecutionContext.GetUserPreferences().AdministrationEnabled)
            {
                CancelIsVisible = false;
            }
            else
            {
                CancelIsVisible = true;
            }

            // Separate clones keep edits off the caller's object and off the snapshot.
            moPatient = (cPatient) poPatient.Clone();
            moOldPatient = (cPatient) poPatient.Clone();

            // The ElementAt lookups below and the index mapping (0 Choose, 1 Female, 2 Male)
            // depend on this list order being kept.
            moGenderValues = new cModelSorter<string>(new List<string>()
            {
                MylifeTranslationDesigner.GetString("Choose"),
                MylifeTranslationDesigner.GetString("Female"),
                MylifeTranslationDesigner.GetString("Male")
            }, new cNoSortingComparer());
            RaisePropertyChanged("GenderValues");

            if (moPatient.Gender == eGender.eUnknown)
            {
                // Assigning SelectedGender runs its setter, which writes the gender back to
                // moPatient; "Choose" matches neither label, so eUnknown is written.
                SelectedGender = moGenderValues.First();
            }
            else if (moPatient.Gender == eGender.Female)
            {
                SelectedGender = moGenderValues.ElementAt(1);
            }
            else //If Patient Gender Male
            {
                // Any gender other than eUnknown and Female lands on the third entry.
                SelectedGender = moGenderValues.ElementAt(2);
            }

            if (IsNewPatient)
            {
                mdtDateOfBirth = null;
                // Only the working copy gets the new id; moOldPatient keeps the empty Guid.
                moPatient.Id = Guid.NewGuid();
            }
            else
            {
                if (moPatient.DateOfBirth.HasValue == false)
                {
                    // Goes through the setter, which with null raises the change but leaves the
                    // patient's DateOfBirth as it is.
                    DateOfBirth = null;
                }
                else
                {
                    // Writes the field directly, so no change notification is raised here.
                    mdtDateOfBirth = poDateTimeService.LocalDateToDateTime(moPatient.DateOfBirth.Value);
                }
            }

            // Called after every constructor write to moPatient (gender and id).
            moPatient.CleanAll();
        }

        #endregion

        #region Properties
        public iFormatting FormattingProperty => moFormatting;
        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }

        public DateTime? DateOfBirth
        {
            get => mdtDateOfBirth;
            set
            {
                mdtDateOfBirth = value;
                if (value != null)
                {
                    // Only the date part is kept, e.g. 1980-05-17 14:30 becomes LocalDate
                    // 1980-05-17. A null value leaves the patient's previous date in place.
                    moPatient.DateOfBirth = new LocalDate(value.Value.Year, value.Value.Month, value.Value.Day);
                }
                RaisePropertyChanged("DateOfBirth");
            }
        }

        public bool CancelIsVisible
        {
            get => mbCancelIsVisible;
            // MvvmLight's Set raises PropertyChanged only when the value actually changes.
            set => Set(() => CancelIsVisible, ref mbCancelIsVisible, value);
        }

        public cModelSorter<string> GenderValues => moGenderValues;
        public bool IsNewPatient => mbIsNewPatient;
        /// <summary>
        /// Read from the execution context on every access rather than cached.
        /// </summary>
        public eHeightUnit PreferredHeightUnit => moExecutionContext.GetUserPreferences().PreferredHeightUnit;
        public eWeightUnit PreferredWeightUnit => moExecutionContext.GetUserPreferences().PreferredWeightUnit;
        #endregion

        #region SelectedProperties

        public cPositionModel<string> SelectedGender
        {
            get => mtSelectedGender;
            set
            {
                Set(() => SelectedGender, ref mtSelectedGender, value);
                eGender lenGender = eGender.eUnknown;
                // Ordinal, case-sensitive match of the chosen label against the enum translations;
                // the list labels come from GetString, so both sources must produce identical
                // strings or the result is eUnknown.
                if (String.CompareOrdinal(value.Model, eGender.Male.GetTranslation()) == 0)
                {
                    lenGender = eGender.Male;
                }
                else if (String.CompareOrdinal(value.Model, eGender.Female.GetTranslation()) == 0)
                {
                    lenGender = eGender.Female;
                }
                moPatient.Gender = lenGender;
            }
        }

        private void CancelChangesAction()
        {
            // Clones again so later cancels still start from the untouched snapshot.
            moPatient = (cPatient) moOldPatient.Clone();
            // A null property name tells bindings that every property changed, so the form rereads
            // the restored patient.
            RaisePropertyChanged(null);
            moCancelAction?.Invoke();
        }

        #endregion

        #region Validator-Fields

        /// <summary>
        /// These wrappers write straight into moPatient without validating; errors appear only
        /// after SaveChangesAction.
        /// </summary>
        public string FirstName
        {
            get => moPatient.FirstName;
            set
            {
                moPatient.FirstName = value;
                RaisePropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get => moPatient.LastName;
            set
            {
                moPatient.LastName = value;
                RaisePropertyChanged("LastName");
            }

        }

        public sHeight Height
        {
            get => moPatient.Height;
            set
            {
                moPatient.Height = value;
                RaisePropertyChanged("Height");
            }
        }

        public sWeight Weight
        {
            get => moPatient.Weight;
            set
            {
                moPatient.Weight = value;
                RaisePropertyChanged("Weight");
            }
        }

        public string EmailAddress
        {
            get => moPatient.EmailAddress;
            set
            {
                moPatient.EmailAddress = value;
                RaisePropertyChanged("EmailAddress");
            }
        }

        public string PhoneNumber1
        {
            get => moPatient.PhoneNumber1;
            set
            {
                moPatient.PhoneNumber1 = value;
                RaisePropertyChanged("PhoneNumber1");
            }
        }

        public string PhoneNumber2
        {
            get => moPatient.PhoneNumber2;
            set
            {
                moPatient.PhoneNumber2 = value;
                RaisePropertyChanged("PhoneNumber2");
            }
        }

		public string Notes
		{
			get => moPatient.Notes;
			set
			{
				moPatient.Notes = value;
				RaisePropertyChanged("Notes");
			}
		}
		#endregion

		#region MessageFunctions


		private void SaveChangesAction()
        {
            mbContinuousValidationEnabled = true;

            // On failure the errors stay in the dictionary for the view and nothing is saved or
            // logged.
            if (ValidateViewModel() == false)
                return;
            
            cActivity lActivity;

            if (mbIsNewPatient)
            {
                // True means the user chose an existing patient; that flow already selected and
                // navigated, so no add or audit happens here.
                if (CheckIfPatientAlreadyExistsAndUserWantsToSelect(moPatient))
                {
                    return;
                }

                if (mdtPatientConsentTimeStamp != null)
                {
                    moPatient.PatientConsentConfirmedDate = mdtPatientConsentTimeStamp;
                }
                var leActivityType = eActivities.AddedPatient;
                lActivity = cActivity.GetActivityFromPatient(moPatient, leActivityType);
            }
            else //Edited Patient
            {
                var leActivityType = eActivities.EditedPatient;
                // The edit activity is built from the snapshot, i.e. the values before this edit.
                lActivity = cActivity.GetActivityFromPatient(moOldPatient, leActivityType);
            }
            moAuditlogService.AddActivity(lActivity);

            if (IsNewPatient)
            {
                moUIPatientService.AddPatient(moPatient);
                //Inform dashboard about the change of patient 
                Messenger.Default.Send(new cNotifyPatientPageToChangePatientTo { Patient = moPatient });
            }
            else
            {
	            moUIPatientService.UpdatePatient(moPatient);
            }

            // Both add and update pass the working copy to the callback.
            moSavePatientChangedAction?.Invoke(ePatientSettingsViews.Overall, moPatient);
        }

        /// <summary>
        /// Match is case-insensitive on first and last name via ToLower plus exact DateOfBirth
        /// equality; the first hit wins, e.g. "anna MEIER" matches "Anna Meier" with the same date.
        /// </summary>
        private bool CheckIfPatientAlreadyExistsAndUserWantsToSelect(cPatient poAddedPatient)
        {
            //Exist the other patient exist check seperately because of different formats.
            //During patient registration formatting is in control of the control or has not been executed (when notification-service).
            //In the patient list it can be the case that the patient exists, but with a different formating.
            cPatientPresenter lPatient = moUIPatientService.GetAllPatients().FirstOrDefault(x =>
                 x.Patient.FirstName.ToLower() == poAddedPatient.FirstName.ToLower() && x.Patient.LastName.ToLower() == poAddedPatient.LastName.ToLower() && x.Patient.DateOfBirth == poAddedPatient.DateOfBirth);

            if (lPatient != null)
            {
                var lbPatientExists = moMessageService.PatientExists(lPatient.Patient, moFormatting);
                // The dialog result is a nullable bool; null or false means carry on and add the
                // new patient.
                if (lbPatientExists != null && lbPatientExists.Value)
                {
                    if (lPatient!=null)
                        moAuditlogService.AddActivity(cActivity.GetActivityFromPatient(lPatient.Patient, eActivities.SelectedPatient));
                    moUIPatientService.SelectPatientByID(lPatient.Patient.Id);

                    // Sends the dashboard navigation, then true tells the caller to stop the save.
                    MessengerInstance.Send(new cNavigateToViewModelMessage
                        {GoToViewModel = typeof(cDashboardPage)});

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every checked property is cleared first so messages from an earlier attempt disappear,
        /// then failures are re-added.
        /// </summary>
        private bool ValidateViewModel()
        {
            UpdateValidationErrors("FirstName", true);
            UpdateValidationErrors("LastName", true);
            UpdateValidationErrors("SelectedGender", true);
            UpdateValidationErrors("DateOfBirth", true);
            UpdateValidationErrors("EmailAddress", true);
            UpdateValidationErrors("PhoneNumber1", true);
            UpdateValidationErrors("PhoneNumber2", true);

            if (String.IsNullOrWhiteSpace(moPatient.FirstName))
            {
                UpdateValidationErrors("FirstName", false, MylifeTranslation.PleaseEnterAFirstnameValidation);
            }

            if (String.IsNullOrWhiteSpace(moPatient.LastName))
            {
                UpdateValidationErrors("LastName", false, MylifeTranslation.PleaseEnterALastnameValidation);
            }

            if (moPatient.Gender == eGender.eUnknown)
            {
                UpdateValidationErrors("SelectedGender", false, MylifeTranslation.GenderValidation);

            }

            // A null DateOfBirth is passed to the validator as-is; whether it is allowed is the
            // validator's decision.
            var lenValidator = new BirthDateValidator(moPatient.DateOfBirth);
            if (lenValidator.IsValid == false)
            {
                UpdateValidationErrors("DateOfBirth", false, lenValidator.ErrorMessage);                
            }

            // The MailAddress constructor throws on malformed input; any exception is reported as
            // an invalid address. Empty or whitespace input skips the check.
            try
            {
                if (!String.IsNullOrWhiteSpace(EmailAddress))
                {
                    MailAddress lMail = new MailAddress(EmailAddress);
                    // The 255-character limit applies to the parsed address after trimming.
                    if (lMail.Address.Trim().Length > 255)
                    {
                        UpdateValidationErrors("EmailAddress", false, MylifeTranslation.EmailAdressTooLong);
                    }
                }
                    
            }
            catch
            {
                UpdateValidationErrors("EmailAddress", false, MylifeTranslation.InvalidEmailAdress);
            }

            if (!String.IsNullOrWhiteSpace(PhoneNumber1))
            {
                handlePhoneNumberValidation("PhoneNumber1", PhoneNumber1);
            }

            if (!String.IsNullOrWhiteSpace(PhoneNumber2))
            {
                handlePhoneNumberValidation("PhoneNumber2", PhoneNumber2);
            }            
            
            // Valid only when no property has an entry left.
            return !mdicValidationErrors.Any();
        }
        private void handlePhoneNumberValidation(string ptPropertyName, string ptPhoneNumber)
        {
            // Allows an optional leading plus, then one or more digits, spaces, dots, parentheses,
            // slashes or hyphens; "+49 (0)30/123-45" passes, "12a" fails.
            Regex regex = new Regex(@"^\+?[0-9 .\)\(\/\-]+$");
            Match match = regex.Match(ptPhoneNumber);
            // Length is counted after trimming; 30 is also the number passed into the message
            // format.
            if (!match.Success || ptPhoneNumber.Trim().Length > 30)
            {
                UpdateValidationErrors(ptPropertyName, false, string.Format(MylifeTranslation.InvalidPhoneNumber, 30));
                return;
            }           
        }
        #endregion

        #region INotifyDataErrorInfo Members


        /// <summary>
        /// Invalid replaces the property's list with one message and always raises ErrorsChanged;
        /// valid removes the entry and raises only if one existed.
        /// </summary>
        private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            ICollection<string> lcolList=null;
            if (!pbValid)
            {
                lcolList = new List<string>();
                lcolList.Add(ptErrorMessage);

                mdicValidationErrors[ptPropertyName] = lcolList;
                RaiseErrorsChanged(ptPropertyName);
            }
            else
            {
                if (mdicValidationErrors.ContainsKey(ptPropertyName))
                {
                    mdicValidationErrors.Remove(ptPropertyName);
                    RaiseErrorsChanged(ptPropertyName);                    
                }
            }
        }

        public System.Collections.IEnumerable GetErrors(string ptProperty)
        {
            // Returns null for an empty name, since no entity-level errors are kept, and for
            // properties without errors.
            if (String.IsNullOrEmpty(ptProperty) || !mdicValidationErrors.ContainsKey(ptProperty))
                return null;
            else
            {
                return this.mdicValidationErrors[ptProperty];
            }

        }

        /// <summary>
        /// Computed from the dictionary on each read; no PropertyChanged is raised for it.
        /// </summary>
        public bool HasErrors => mdicValidationErrors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string ptPropertyName)
        {
            // Checked for null so raising with no subscribers does nothing.
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(ptPropertyName));
            }
                
        }

        #endregion
    }
}
