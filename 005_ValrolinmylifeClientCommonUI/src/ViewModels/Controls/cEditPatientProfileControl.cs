/*
 * Backs a form that edits a patient profile's glucose thresholds, its AGP target range and
 * fourteen meal and night time windows. It works on a clone, so the caller's profile is untouched
 * until save. Glucose thresholds bind straight through to the clone. Each time window end is a
 * cTimePickerControl whose TimeChangedEvent writes the picked time back into the clone. Saving
 * turns on live validation, records glucose errors in an INotifyDataErrorInfo dictionary and time
 * ordering errors in the pickers, then writes either to the patient and patient service or to the
 * default profile in user preferences. Cancelling either hands off to a callback or restores the
 * backup and rebuilds the pickers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Support;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    /// <summary>
    /// Implements INotifyDataErrorInfo for the glucose threshold and AGP properties. Time window
    /// errors go into each picker through SetValidationResult instead, so they never appear in
    /// GetErrors or HasErrors.
    /// </summary>
    public class cEditPatientProfileControl : cViewModelBase, INotifyDataErrorInfo
    {
        #region Members

        /// <summary>
        /// Stays false until the first save attempt. Once true, every PropertyChanged from the
        /// working profile reruns ValidateView, so errors appear and clear as the user edits.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool mbContinuousValidationEnabled;
        /// <summary>
        /// Snapshot of the working profile, taken at construction and again after each successful
        /// save. Cancel copies its fields back into moPatientProfile.
        /// </summary>
        private cPatientProfile moProfileBackup;
        private readonly iFormatting moFormatting;
        /// <summary>
        /// Passed unchanged to every cTimePickerControl that InitializeTimeRangeViewModels creates.
        /// </summary>
        private cLanguageService mtLanguageService;
        /// <summary>
        /// Clone of the profile given to the constructor. Every glucose and time edit lands here,
        /// and this instance is what gets persisted on save.
        /// </summary>
        private readonly cPatientProfile moPatientProfile;
        /// <summary>
        /// Decides which unit limit messages are shown in. It also picks the unit the lower
        /// target's minimum is compared in.
        /// </summary>
        private readonly eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
        private readonly eTimeFormat mePreferredTimeFormat;
        private IAuditLogService moAuditlogService;
        private cPatient moPatient;
        /// <summary>
        /// Invoked by cancel in the settings view instead of restoring the backup.
        /// </summary>
        private readonly Action moCancelAction;
        /// <summary>
        /// Called after a successful save in the settings view, with the overall view and the
        /// updated patient.
        /// </summary>
        private readonly Action<ePatientSettingsViews, cPatient> moRequestNavigation;
        private iUIPatientService moUIPatientService;
        private IExecutionContext moExecutionContext;
        /// <summary>
        /// AGP targets read from user preferences in the constructor. Cancel puts them back into
        /// the AGP properties. They are assigned only in the constructor, not after a save.
        /// </summary>
        private sBloodGlucose msAGPUpperTargetBack;
        private sBloodGlucose msAGPLowerTargetBack;
        private cTimePickerControl mdtNightTimeRangeFrom;
        private cTimePickerControl mdtNightTimeRangeTo;
        private cTimePickerControl mdtBeforeBreakfastTimeRangeTo;
        private cTimePickerControl mdtBeforeBreakfastTimeRangeFrom;
        private cTimePickerControl mdtAfterBreakfastTimeRangeTo;
        private cTimePickerControl mdtAfterBreakfastTimeRangeFrom;
        private cTimePickerControl mdtBeforeLunchTimeRangeTo;
        private cTimePickerControl mdtBeforeLunchTimeRangeFrom;
        private cTimePickerControl mdtAfterLunchTimeRangeTo;
        private cTimePickerControl mdtAfterLunchTimeRangeFrom;
        private cTimePickerControl mdtBeforeDinnerTimeRangeTo;
        private cTimePickerControl mdtBeforeDinnerTimeRangeFrom;
        private cTimePickerControl mdtAfterDinnerTimeRangeTo;
        private cTimePickerControl mdtAfterDinnerTimeRangeFrom;
        /// <summary>
        /// Editable AGP range held on this view model. It reaches user preferences only when a save
        /// passes validation.
        /// </summary>
        private sBloodGlucose moAGPUpperTargetRange;
        private sBloodGlucose moAGPLowerTargetRange;
        /// <summary>
        /// Maps a bound property name to its error messages for INotifyDataErrorInfo.
        /// UpdateValidationErrors keeps at most one message per key.
        /// </summary>
        private Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
        private bool mbIsPatientSettingsView;

        #endregion

        /// <summary>
        /// The steps depend on their order. The clone must exist before the backup is taken, the
        /// AGP values are loaded before the commands exist, and the pickers are built from the
        /// clone's times. If the clone turns out null, the constructor returns at the check below.
        /// SaveCommand, CancelCommand, the AGP values and every picker are then left unset.
        /// </summary>
        public cEditPatientProfileControl(iFormatting poFormatting,
                                          cPatientProfile poPatientProfile,
                                          eBloodGlucoseUnit poPreferredBloodGlucoseUnit,
                                          eTimeFormat poPreferredTimeFormat,
                                          cLanguageService poLanguageService,
                                          IAuditLogService poAuditlogService,
                                          cPatient poPatient,
                                          bool pbIsPatientSettingsView,
                                          iUIPatientService poUIPatientService,
                                          IExecutionContext poExecutionContext,
                                          Action poCancelAction,
                                          Action<ePatientSettingsViews, cPatient> poRequestNavigation) : base(poLanguageService)
        {

            moExecutionContext = poExecutionContext;
            moUIPatientService = poUIPatientService;

            mePreferredBloodGlucoseUnit = poPreferredBloodGlucoseUnit;
            mePreferredTimeFormat = poPreferredTimeFormat;
            mtLanguageService = poLanguageService;

            // Cloning keeps edits off the caller's instance. A clone that is not a cPatientProfile
            // becomes null through the as cast.
            moPatientProfile = poPatientProfile.Clone() as cPatientProfile;

            moFormatting = poFormatting;

            moAuditlogService = poAuditlogService;
            moPatient = poPatient;

            moCancelAction = poCancelAction;
            moRequestNavigation = poRequestNavigation;

            IsPatientSettingsView = pbIsPatientSettingsView;

            // Every later step dereferences moPatientProfile, so a null clone stops construction
            // here.
            if (moPatientProfile == null)
            {
                return;
            }

            // Taken before any edit, this gives cancel its starting point.
            MakePatientProfileBackup();

            // The AGP range is kept in user preferences rather than in the profile. Both the
            // cancel backup and the editable values are read from there.
            msAGPUpperTargetBack = moExecutionContext.GetUserPreferences().AGPUpperTarget;
            msAGPLowerTargetBack = moExecutionContext.GetUserPreferences().AGPLowerTarget;

            AGPUpperTargetRange = moExecutionContext.GetUserPreferences().AGPUpperTarget;
            AGPLowerTargetRange = moExecutionContext.GetUserPreferences().AGPLowerTarget;

            // Both commands call private methods of this class. They are created only when a
            // profile clone exists.
            SaveCommand                                        =   new RelayCommand(SaveChangesAction);
            CancelCommand                                      =   new RelayCommand(CancelChangesAction);
            // The handler is attached now, but it validates nothing until SaveChangesAction has
            // set mbContinuousValidationEnabled.
            moPatientProfile.PropertyChanged                   +=  OnPatientProfilePropertyChanged;

            // Builds the pickers from the clone's current times and wires their change handlers
            // into the clone.
            InitializeTimeRangeViewModels();

            // CleanAll is called after setup, so it covers whatever state the earlier steps left
            // on the profile.
            moPatientProfile.CleanAll();
        }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public event EventHandler<cPatientProfileEditEventArgs> PatientProfileUpdatedEvent;

        #region Properties

        /// <summary>
        /// Each picker property below exposes one end of a time window. The setters swap the picker
        /// instance and notify the view. InitializeTimeRangeViewModels assigns the backing fields
        /// directly, which raises no notification.
        /// </summary>
        public cTimePickerControl NightTimeRangeFrom
        {
            get
            {
                return mdtNightTimeRangeFrom;
            }

            set
            {
                mdtNightTimeRangeFrom = value;
                RaisePropertyChanged(nameof(NightTimeRangeFrom));
            }
        }

        public cTimePickerControl NightTimeRangeTo
        {
            get
            {
                return mdtNightTimeRangeTo;
            }

            set
            {
                mdtNightTimeRangeTo = value;
                RaisePropertyChanged(nameof(NightTimeRangeTo));
            }
        }

        public cTimePickerControl BeforeBreakfastTimeRangeTo
        {
            get
            {
                return mdtBeforeBreakfastTimeRangeTo;
            }

            set
            {
                mdtBeforeBreakfastTimeRangeTo = value;
                RaisePropertyChanged(nameof(BeforeBreakfastTimeRangeTo));
            }
        }

        public cTimePickerControl BeforeBreakfastTimeRangeFrom
        {
            get
            {
                return mdtBeforeBreakfastTimeRangeFrom;
            }

            set
            {
                mdtBeforeBreakfastTimeRangeFrom = value;
                RaisePropertyChanged(nameof(BeforeBreakfastTimeRangeFrom));
            }
        }

        public cTimePickerControl AfterBreakfastTimeRangeTo
        {
            get
            {
                return mdtAfterBreakfastTimeRangeTo;
            }

            set
            {
                mdtAfterBreakfastTimeRangeTo = value;
                RaisePropertyChanged(nameof(AfterBreakfastTimeRangeTo));
            }
        }

        public cTimePickerControl AfterBreakfastTimeRangeFrom
        {
            get
            {
                return mdtAfterBreakfastTimeRangeFrom;
            }

            set
            {
                mdtAfterBreakfastTimeRangeFrom = value;
                RaisePropertyChanged(nameof(AfterBreakfastTimeRangeFrom));
            }
        }

        public cTimePickerControl BeforeLunchTimeRangeTo
        {
            get
            {
                return mdtBeforeLunchTimeRangeTo;
            }

            set
            {
                mdtBeforeLunchTimeRangeTo = value;
                RaisePropertyChanged(nameof(BeforeLunchTimeRangeTo));
            }
        }

        public cTimePickerControl BeforeLunchTimeRangeFrom
        {
            get
            {
                return mdtBeforeLunchTimeRangeFrom;
            }

            set
            {
                mdtBeforeLunchTimeRangeFrom = value;
                RaisePropertyChanged(nameof(BeforeLunchTimeRangeFrom));
            }
        }

        public cTimePickerControl AfterLunchTimeRangeTo
        {
            get
            {
                return mdtAfterLunchTimeRangeTo;
            }

            set
            {
                mdtAfterLunchTimeRangeTo = value;
                RaisePropertyChanged(nameof(AfterLunchTimeRangeTo));
            }
        }

        public cTimePickerControl AfterLunchTimeRangeFrom
        {
            get
            {
                return mdtAfterLunchTimeRangeFrom;
            }

            set
            {
                mdtAfterLunchTimeRangeFrom = value;
                RaisePropertyChanged(nameof(AfterLunchTimeRangeFrom));
            }
        }

        public cTimePickerControl BeforeDinnerTimeRangeTo
        {
            get
            {
                return mdtBeforeDinnerTimeRangeTo;
            }

            set
            {
                mdtBeforeDinnerTimeRangeTo = value;
                RaisePropertyChanged(nameof(BeforeDinnerTimeRangeTo));
            }
        }

        public cTimePickerControl BeforeDinnerTimeRangeFrom
        {
            get
            {
                return mdtBeforeDinnerTimeRangeFrom;
            }

            set
            {
                mdtBeforeDinnerTimeRangeFrom = value;
                RaisePropertyChanged(nameof(BeforeDinnerTimeRangeFrom));
            }
        }

        public cTimePickerControl AfterDinnerTimeRangeTo
        {
            get
            {
                return mdtAfterDinnerTimeRangeTo;
            }

            set
            {
                mdtAfterDinnerTimeRangeTo = value;
                RaisePropertyChanged(nameof(AfterDinnerTimeRangeTo));
            }
        }

        public cTimePickerControl AfterDinnerTimeRangeFrom
        {
            get
            {
                return mdtAfterDinnerTimeRangeFrom;
            }

            set
            {
                mdtAfterDinnerTimeRangeFrom = value;
                RaisePropertyChanged(nameof(AfterDinnerTimeRangeFrom));
            }
        }

        #endregion

        /// <summary>
        /// Translated name of the preferred unit, for labels beside the glucose inputs.
        /// </summary>
        public string BloodGlucoseUnit
        {
            get
            {
                return mePreferredBloodGlucoseUnit.GetTranslation();
            }
        }

        /// <summary>
        /// GlucoseTargetLower, GlucoseTargetUpper, GlucoseHyper and GlucoseHypo pass straight
        /// through to the working profile. ValidateGlucoseValues uses these same property names as
        /// error keys, which is how the messages reach the bound fields.
        /// </summary>
        public sBloodGlucose GlucoseTargetLower
        {
            get
            {
                return moPatientProfile.GlucoseTargetLower;
            }

            set
            {
                moPatientProfile.GlucoseTargetLower = value;
                RaisePropertyChanged(nameof(GlucoseTargetLower));
            }
        }

        public sBloodGlucose GlucoseTargetUpper
        {
            get
            {
                return moPatientProfile.GlucoseTargetUpper;
            }

            set
            {
                moPatientProfile.GlucoseTargetUpper = value;
                RaisePropertyChanged(nameof(GlucoseTargetUpper));
            }
        }

        public sBloodGlucose GlucoseHyper
        {
            get
            {
                return moPatientProfile.GlucoseHyper;
            }

            set
            {
                moPatientProfile.GlucoseHyper = value;
                RaisePropertyChanged(nameof(GlucoseHyper));
            }
        }

        /// <summary>
        /// The AGP range is held on this view model and written to user preferences only on save.
        /// Its setters raise only this view model's PropertyChanged, not the profile's, so live
        /// validation does not rerun when they change.
        /// </summary>
        public sBloodGlucose AGPUpperTargetRange
        {
            get
            {
                return moAGPUpperTargetRange;
            }

            set
            {
                moAGPUpperTargetRange = value;
                RaisePropertyChanged(nameof(AGPUpperTargetRange));
            }
        }   

        public sBloodGlucose AGPLowerTargetRange
        {
            get
            {
                return moAGPLowerTargetRange;
            }

            set
            {
                moAGPLowerTargetRange = value;
                RaisePropertyChanged(nameof(AGPLowerTargetRange));
            }
        }   

        public sBloodGlucose GlucoseHypo
        {
            get
            {
                return moPatientProfile.GlucoseHypo;
            }

            set
            {
                moPatientProfile.GlucoseHypo = value;
                RaisePropertyChanged(nameof(GlucoseHypo));
            }
        }

        /// <summary>
        /// Returns the working clone, not the instance passed to the constructor.
        /// </summary>
        public cPatientProfile PatientProfile => moPatientProfile;

        public eBloodGlucoseUnit PreferredBloodGlucoseUnit => mePreferredBloodGlucoseUnit;

        /// <summary>
        /// Picks the save and cancel paths. True saves to the given patient and navigates away, and
        /// cancel defers to the callback. False saves as the default profile in user preferences,
        /// and cancel restores the backup in place.
        /// </summary>
        public bool IsPatientSettingsView
        {
            get { return mbIsPatientSettingsView; }
            set
            {
                mbIsPatientSettingsView = value; 
                RaisePropertyChanged(nameof(IsPatientSettingsView)); 
            }
        }

        /// <summary>
        /// Read from user preferences on every get.
        /// </summary>
        public bool IsClinicAccount => moExecutionContext.GetUserPreferences().AdministrationEnabled;

        /// <summary>
        /// In the settings view, cancel only invokes the callback and leaves the working copy as it
        /// is. Otherwise it clears glucose errors, restores the AGP values and the profile backup,
        /// and rebuilds the pickers from the restored times.
        /// </summary>
        private void CancelChangesAction()
        {
            if (IsPatientSettingsView)
            {
                moCancelAction?.Invoke();
                return;
            }

            //clear existing errors
            if (mdicValidationErrors.Count > 0)
            {
                // Loops over a copy because UpdateValidationErrors removes keys. Removing keys
                // from the dictionary being enumerated would throw InvalidOperationException.
                foreach (var loItem in new Dictionary<string, ICollection<string>>(mdicValidationErrors))
                {
                    UpdateValidationErrors(loItem.Key, true);
                }
            }

            // Restores the AGP values read in the constructor, not values from a later save.
            AGPLowerTargetRange = msAGPLowerTargetBack;
            AGPUpperTargetRange = msAGPUpperTargetBack;

            // Copies into the existing working instance instead of replacing it. The
            // PropertyChanged subscription and the PatientProfile reference therefore stay
            // attached to the same object.
            moProfileBackup.CopyAllFieldValuesTo(moPatientProfile);
            moPatientProfile.CleanAll();

            RaisePropertyChanged(() => PatientProfile);

            // The restored times go into new pickers. The old pickers, together with any
            // validation marks they carried, are replaced.
            InitializeTimeRangeViewModels();

            // The picker fields were assigned without notifications. A null property name tells
            // bindings that every property changed.
            RaisePropertyChanged(null);

            RaisePropertyChanged(nameof(CancelChangesAction));
        }

        #region Private Methods

        /// <summary>
        /// Creates all fourteen pickers with the same language service, time format, formatting and
        /// a value of 10. It seeds each picker from the matching profile time, then subscribes a
        /// handler that copies the picker's Time back into that same profile property. Called from
        /// the constructor and on cancel, and each call makes new pickers.
        /// </summary>
        private void InitializeTimeRangeViewModels()
        {
            mdtNightTimeRangeFrom                    =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);  
            mdtNightTimeRangeTo                      =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);  
            mdtBeforeBreakfastTimeRangeFrom          =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtBeforeBreakfastTimeRangeTo            =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterBreakfastTimeRangeFrom           =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterBreakfastTimeRangeTo             =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtBeforeLunchTimeRangeFrom              =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtBeforeLunchTimeRangeTo                =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterLunchTimeRangeFrom               =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterLunchTimeRangeTo                 =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtBeforeDinnerTimeRangeFrom             =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtBeforeDinnerTimeRangeTo               =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterDinnerTimeRangeFrom              =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);
            mdtAfterDinnerTimeRangeTo                =   new cTimePickerControl(mtLanguageService, mePreferredTimeFormat, moFormatting, 10);

            // Seeding happens before the handlers below are attached, so any event raised while
            // loading the initial times is not written back into the profile.
            NightTimeRangeFrom.InitializePicker(moPatientProfile.NightTimeRangeFrom);
            NightTimeRangeTo.InitializePicker(moPatientProfile.NightTimeRangeTo);       
            BeforeBreakfastTimeRangeFrom.InitializePicker(moPatientProfile.BeforeBreakfastTimeRangeFrom);
            BeforeBreakfastTimeRangeTo.InitializePicker(moPatientProfile.BeforeBreakfastTimeRangeTo);
            AfterBreakfastTimeRangeFrom.InitializePicker(moPatientProfile.AfterBreakfastTimeRangeFrom);
            AfterBreakfastTimeRangeTo.InitializePicker(moPatientProfile.AfterBreakfastTimeRangeTo);
            BeforeLunchTimeRangeFrom.InitializePicker(moPatientProfile.BeforeLunchTimeRangeFrom);
            BeforeLunchTimeRangeTo.InitializePicker(moPatientProfile.BeforeLunchTimeRangeTo);
            AfterLunchTimeRangeFrom.InitializePicker(moPatientProfile.AfterLunchTimeRangeFrom);
            AfterLunchTimeRangeTo.InitializePicker(moPatientProfile.AfterLunchTimeRangeTo);
            BeforeDinnerTimeRangeFrom.InitializePicker(moPatientProfile.BeforeDinnerTimeRangeFrom);
            BeforeDinnerTimeRangeTo.InitializePicker(moPatientProfile.BeforeDinnerTimeRangeTo);
            AfterDinnerTimeRangeFrom.InitializePicker(moPatientProfile.AfterDinnerTimeRangeFrom);
            AfterDinnerTimeRangeTo.InitializePicker(moPatientProfile.AfterDinnerTimeRangeTo);

            // Each handler casts sender to read Time. The profile property it writes is fixed by
            // the picker it is attached to, so a picker and its profile field must stay paired
            // when windows are added or renamed.
            NightTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.NightTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };
 
            NightTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.NightTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };

            BeforeBreakfastTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeBreakfastTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };

            BeforeBreakfastTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeBreakfastTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };

            AfterBreakfastTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterBreakfastTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };

            AfterBreakfastTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterBreakfastTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };

            BeforeLunchTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeLunchTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };

            BeforeLunchTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeLunchTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };

            AfterLunchTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterLunchTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };

            AfterLunchTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterLunchTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };

            BeforeDinnerTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeDinnerTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };
            BeforeDinnerTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.BeforeDinnerTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };
    
            AfterDinnerTimeRangeFrom.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterDinnerTimeRangeFrom = ((cTimePickerControl)sender).Time;
                                                   };

            AfterDinnerTimeRangeTo.TimeChangedEvent += (sender, args) => 
                                                   {
                                                       moPatientProfile.AfterDinnerTimeRangeTo = ((cTimePickerControl)sender).Time;
                                                   };
        }

        /// <summary>
        /// Replaces the previous snapshot with a fresh clone of the working profile.
        /// </summary>
        private void MakePatientProfileBackup()
        {
            moProfileBackup = (cPatientProfile) moPatientProfile.Clone();
        }

        /// <summary>
        /// Has no effect until a save has been attempted, so edits made before the first save are
        /// not validated.
        /// </summary>
        private void OnPatientProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (mbContinuousValidationEnabled)
            {
                ValidateView();
            }
        }

        /// <summary>
        /// Validation is turned on before the first check, so even a failed save leaves live
        /// validation running. A failed check returns with nothing persisted and the backup left as
        /// it was.
        /// </summary>
        private void SaveChangesAction()
        {
            mbContinuousValidationEnabled = true;
            if (!ValidateView())
            {
                return;
            }

            // The profile is marked clean and a new backup is taken before persisting, so a later
            // cancel outside the settings view returns to these saved values.
            moPatientProfile.CleanAll();

            MakePatientProfileBackup();

            //Flag
            if (moAuditlogService != null && moPatient != null)
            {
                // Logged only when both the audit service and a patient were supplied. The entry
                // is built from the patient and the just-validated profile.
                moAuditlogService.AddActivity(cActivity.GetActivityFromPatient(moPatient, moPatientProfile, eActivities.PctActivityFlag));
            }

            if (IsPatientSettingsView)
            {
                // Settings path. It stores the AGP targets in user preferences, gives the patient
                // this control's own working profile instance rather than a copy, pushes it
                // through the patient service, and then requests navigation.
                var userPreferences = moExecutionContext.GetUserPreferences();
                userPreferences.AGPUpperTarget = AGPUpperTargetRange;
                userPreferences.AGPLowerTarget = AGPLowerTargetRange;
                moExecutionContext.UpdateUserPreferencesTo(userPreferences);

                // The patient and this control now share one profile object, so later edits made
                // through this control also change the patient's profile.
                moPatient.PatientProfile = moPatientProfile;
                moUIPatientService.UpdateProfile(moPatientProfile);

                // Returns after requesting navigation, so the default-profile branch below never
                // runs for the settings view.
                moRequestNavigation?.Invoke(ePatientSettingsViews.Overall, moPatient);

                return;
            }

            // Default path. The working profile becomes the default profile in user preferences
            // together with the AGP targets, and no navigation is requested.
            var loUserPreferences = moExecutionContext.GetUserPreferences();
            loUserPreferences.DefaultPatientProfile = moPatientProfile;
            loUserPreferences.AGPUpperTarget = AGPUpperTargetRange;
            loUserPreferences.AGPLowerTarget = AGPLowerTargetRange;
            moExecutionContext.UpdateUserPreferencesTo(loUserPreferences);
        }

        /// <summary>
        /// Runs both checks without short-circuiting. Glucose errors and picker marks are refreshed
        /// together even when the first check fails.
        /// </summary>
        private bool ValidateView()
        {
            var lbResult = true;

            if (!ValidateGlucoseValues())
            {
                lbResult = false;
            }

            if (!ValidateTimeFrames())
            {
                lbResult = false;
            }

            return lbResult;
        }

        /// <summary>
        /// Clears the six glucose and AGP error keys, then applies every rule without stopping
        /// early. When two rules fail for one property, the later message replaces the earlier one,
        /// since UpdateValidationErrors stores a single message. Most limits are compared in mg/dL.
        /// The one exception is the lower target's minimum for mmol/L users.
        /// </summary>
        private bool ValidateGlucoseValues()
        {
            var lbResult = true;

            UpdateValidationErrors(nameof(GlucoseTargetLower), true);
            UpdateValidationErrors(nameof(GlucoseTargetUpper), true);
            UpdateValidationErrors(nameof(GlucoseHypo), true);
            UpdateValidationErrors(nameof(GlucoseHyper), true);
            UpdateValidationErrors(nameof(AGPLowerTargetRange), true);
            UpdateValidationErrors(nameof(AGPUpperTargetRange), true);

            // Example: lower 110 and upper 105 mg/dL fails here. The lower's range check below
            // then replaces this message on AGPLowerTargetRange, and the repeated order check
            // further down writes the order message back on both fields.
            if (AGPUpperTargetRange.AsMgDl < AGPLowerTargetRange.AsMgDl)
            {
                UpdateValidationErrors(nameof(AGPLowerTargetRange), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                UpdateValidationErrors(nameof(AGPUpperTargetRange), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                lbResult = false;
            }

            // The AGP upper target must be 100 to 180 mg/dL inclusive, so 185 fails and 180
            // passes. The message shows both limits in the preferred unit.
            if (AGPUpperTargetRange.AsMgDl > 180 || AGPUpperTargetRange.AsMgDl < 100)
            {
                UpdateValidationErrors(nameof(AGPUpperTargetRange), false, String.Format(MylifeTranslation.AGPMaximalTargetRangeValidation, sBloodGlucose.FromMgDl(100).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting),
                                                                                   sBloodGlucose.FromMgDl(180).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                lbResult = false;
            }

            // The AGP lower target must be 70 to 100 mg/dL inclusive. A lower and an upper of 100
            // both pass all three AGP checks.
            if (AGPLowerTargetRange.AsMgDl > 100 || AGPLowerTargetRange.AsMgDl < 70)
            {
                UpdateValidationErrors(nameof(AGPLowerTargetRange), false, String.Format(MylifeTranslation.AGPMinimalTargetRangeValidation, sBloodGlucose.FromMgDl(70).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting),
                                                                                   sBloodGlucose.FromMgDl(100).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                lbResult = false;
            }

            // Runs after the range checks, so when the range is reversed, the order message is the
            // one left on both AGP fields.
            if (AGPUpperTargetRange.AsMgDl < AGPLowerTargetRange.AsMgDl)
            {
                UpdateValidationErrors(nameof(AGPLowerTargetRange), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                UpdateValidationErrors(nameof(AGPUpperTargetRange), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                lbResult = false;
            }

            // The personal target range must not be reversed. Equal bounds are accepted.
            if (moPatientProfile.GlucoseTargetUpper.AsMgDl < moPatientProfile.GlucoseTargetLower.AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseTargetLower), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                UpdateValidationErrors(nameof(GlucoseTargetUpper), false, MylifeTranslation.BloodGlucoseTargetRangeTwistedValidation);
                lbResult = false;
            }

            // Hypo must not exceed the lower target. For example, hypo 75 with a lower target of
            // 70 flags both fields.
            if (moPatientProfile.GlucoseHypo.AsMgDl > moPatientProfile.GlucoseTargetLower.AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHypo), false, MylifeTranslation.HypoglycaemiaLesserTargetRangeValidation);
                UpdateValidationErrors(nameof(GlucoseTargetLower), false, MylifeTranslation.HypoglycaemiaLesserTargetRangeValidation);
                lbResult = false;
            }

            // Hyper must be at least the upper target, and equal values pass.
            if (moPatientProfile.GlucoseHyper.AsMgDl < moPatientProfile.GlucoseTargetUpper.AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHyper), false, MylifeTranslation.HyperglycaemiaGreaterTargetRangeValidation);
                UpdateValidationErrors(nameof(GlucoseTargetUpper), false, MylifeTranslation.HyperglycaemiaGreaterTargetRangeValidation);
                lbResult = false;
            }

            // Hypo limits are 50 to 90 mg/dL inclusive. The limit text comes from GetAsTextInUnits
            // rather than AsTextWithUnit.
            if (moPatientProfile.GlucoseHypo.AsMgDl < sBloodGlucose.FromMgDl(50).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHypo), false,
                                       String.Format(MylifeTranslation.ValidationError_ValueNeedsToBeAtLeast,
                                                     sBloodGlucose.FromMgDl(50).GetAsTextInUnits(PreferredBloodGlucoseUnit)));
                lbResult = false;
            }

            // Example: hypo 95 with a lower target of 80 first gets the below-target message
            // above. This at-most message then replaces it on GlucoseHypo, while
            // GlucoseTargetLower keeps the earlier message.
            if (moPatientProfile.GlucoseHypo.AsMgDl > sBloodGlucose.FromMgDl(90).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHypo), false,
                                       String.Format(MylifeTranslation.ValidationError_ValueNeedsToBeAtMost,
                                                     sBloodGlucose.FromMgDl(90).GetAsTextInUnits(PreferredBloodGlucoseUnit)));
                lbResult = false;
            }

            // Hyper limits are 160 to 300 mg/dL inclusive.
            if (moPatientProfile.GlucoseHyper.AsMgDl < sBloodGlucose.FromMgDl(160).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHyper), false,
                                       String.Format(MylifeTranslation.ValidationError_ValueNeedsToBeAtLeast,
                                                     sBloodGlucose.FromMgDl(160).GetAsTextInUnits(PreferredBloodGlucoseUnit)));
                lbResult = false;
            }

            if (moPatientProfile.GlucoseHyper.AsMgDl > sBloodGlucose.FromMgDl(300).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseHyper), false,
                                       String.Format(MylifeTranslation.ValidationError_ValueNeedsToBeAtMost,
                                                     sBloodGlucose.FromMgDl(300).GetAsTextInUnits(PreferredBloodGlucoseUnit)));
                lbResult = false;

            }

            // The upper target must lie between 60 and 300 mg/dL inclusive.
            if (moPatientProfile.GlucoseTargetUpper.AsMgDl < sBloodGlucose.FromMgDl(60).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseTargetUpper), false,
                                       String.Format(MylifeTranslation.BloodGlucoseMinimalTargetRangeValidation, sBloodGlucose.FromMgDl(60).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                lbResult = false;
            }

            if (moPatientProfile.GlucoseTargetUpper.AsMgDl > sBloodGlucose.FromMgDl(300).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseTargetUpper), false,
                                       String.Format(MylifeTranslation.BloodGlucoseMaximalTargetRangeValidation, sBloodGlucose.FromMgDl(300).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                lbResult = false;
            }

            // The lower target's minimum depends on the preferred unit. It is 60 compared in mg/dL
            // for mg/dL users, otherwise 3.3 compared in mmol/L, and the message shows the limit
            // in that same unit.
            if (PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                if (moPatientProfile.GlucoseTargetLower.AsMgDl < sBloodGlucose.FromMgDl(60).AsMgDl)
                {
                    UpdateValidationErrors(nameof(GlucoseTargetLower), false,
                                           String.Format(MylifeTranslation.BloodGlucoseMinimalTargetRangeValidation, sBloodGlucose.FromMgDl(60).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                    lbResult = false;
                }
            }
            else
            {
                if (moPatientProfile.GlucoseTargetLower.AsMmolL < sBloodGlucose.FromMmolL((decimal)3.3).AsMmolL)
                {
                    UpdateValidationErrors(nameof(GlucoseTargetLower), false,
                                           String.Format(MylifeTranslation.BloodGlucoseMinimalTargetRangeValidation, sBloodGlucose.FromMmolL((decimal)3.3).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                    lbResult = false;
                }
            }

            // The lower target must not exceed 300 mg/dL, the same ceiling as the upper target.
            if (moPatientProfile.GlucoseTargetLower.AsMgDl > sBloodGlucose.FromMgDl(300).AsMgDl)
            {
                UpdateValidationErrors(nameof(GlucoseTargetLower), false,
                                       String.Format(MylifeTranslation.BloodGlucoseMaximalTargetRangeValidation, sBloodGlucose.FromMgDl(300).AsTextWithUnit(PreferredBloodGlucoseUnit, moFormatting)));
                lbResult = false;
            }

            return lbResult;
        }

        /// <summary>
        /// Marks every picker valid with an empty message, then checks the windows in a fixed
        /// sequence. It returns false at the first failure, so a single call marks at most one pair
        /// of pickers. A broken window further along shows up only once the earlier one passes.
        /// </summary>
        private bool ValidateTimeFrames()
        {
            // Without this reset, marks from an earlier validation would stay on pickers that are
            // now in order.
            NightTimeRangeFrom.SetValidationResult(true, "");
            NightTimeRangeTo.SetValidationResult(true, "");
            BeforeBreakfastTimeRangeFrom.SetValidationResult(true, "");
            BeforeBreakfastTimeRangeTo.SetValidationResult(true, "");
            AfterBreakfastTimeRangeFrom.SetValidationResult(true, "");
            AfterBreakfastTimeRangeTo.SetValidationResult(true, "");
            BeforeLunchTimeRangeFrom.SetValidationResult(true, "");
            BeforeLunchTimeRangeTo.SetValidationResult(true, "");
            AfterLunchTimeRangeFrom.SetValidationResult(true, "");
            AfterLunchTimeRangeTo.SetValidationResult(true, "");
            BeforeDinnerTimeRangeFrom.SetValidationResult(true, "");
            BeforeDinnerTimeRangeTo.SetValidationResult(true, "");
            AfterDinnerTimeRangeFrom.SetValidationResult(true, "");
            AfterDinnerTimeRangeTo.SetValidationResult(true, "");

            // Only check with the pairs that don't overlap over midnight
            if (!TimeRangeIsAfterAnOther(BeforeBreakfastTimeRangeFrom.Time, BeforeBreakfastTimeRangeTo.Time))
            {
                // Before breakfast must not end before it starts. Equal start and end times pass.
                BeforeBreakfastTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeBreakfast));
                BeforeBreakfastTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeBreakfast));
                return false;
            }

            // Only the first broken window in this chain is flagged. A failure here marks the
            // pickers and the method returns false immediately.
            if (!TimeRangeIsAfterAnOther(AfterBreakfastTimeRangeFrom.Time, AfterBreakfastTimeRangeTo.Time))
            {
                AfterBreakfastTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterBreakfast));
                AfterBreakfastTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterBreakfast));
                return false;
            }
            else if (!TimeRangeIsAfterAnOther(BeforeLunchTimeRangeFrom.Time, BeforeLunchTimeRangeTo.Time))
            {
                BeforeLunchTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeLunch));
                BeforeLunchTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeLunch));
                return false;
            }
            else if (!TimeRangeIsAfterAnOther(AfterLunchTimeRangeFrom.Time, AfterLunchTimeRangeTo.Time))
            {
                AfterLunchTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterLunch));
                AfterLunchTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterLunch));
                return false;
            }
            else if (!TimeRangeIsAfterAnOther(BeforeDinnerTimeRangeFrom.Time, BeforeDinnerTimeRangeTo.Time))
            {
                BeforeDinnerTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeDinner));
                BeforeDinnerTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.BeforeDinner));
                return false;
            }
            else if (!TimeRangeIsAfterAnOther(AfterDinnerTimeRangeFrom.Time, AfterDinnerTimeRangeTo.Time))
            {
                AfterDinnerTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterDinner));
                AfterDinnerTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.CheckEntryValidation, MylifeTranslation.AfterDinner));
                return false;
            }

            // From here on, each window's end is compared with the next window's start, from the
            // end of the night through to after dinner. For example, a night ending 06:30 with
            // before breakfast starting 06:00 marks both pickers. A night window such as 22:00 to
            // 06:00 takes part only through its end here. NightTimeRangeFrom is reset above but
            // not compared anywhere.
            if (!TimeRangeIsAfterAnOther(NightTimeRangeTo.Time, BeforeBreakfastTimeRangeFrom.Time))
            {
                NightTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.NightTime, MylifeTranslation.BeforeBreakfast));
                BeforeBreakfastTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.NightTime, MylifeTranslation.BeforeBreakfast));
                return false;
            }

            // Windows may touch. Before breakfast ending 08:00 with after breakfast starting 08:00
            // passes.
            if (!TimeRangeIsAfterAnOther(BeforeBreakfastTimeRangeTo.Time, AfterBreakfastTimeRangeFrom.Time))
            {
                BeforeBreakfastTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeBreakfast, MylifeTranslation.AfterBreakfast));
                AfterBreakfastTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeBreakfast, MylifeTranslation.AfterBreakfast));
                return false;
            }

            if (!TimeRangeIsAfterAnOther(AfterBreakfastTimeRangeTo.Time, BeforeLunchTimeRangeFrom.Time))
            {
                AfterBreakfastTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.AfterBreakfast, MylifeTranslation.BeforeLunch));
                BeforeLunchTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.AfterBreakfast, MylifeTranslation.BeforeLunch));
                return false;
            }

            if (!TimeRangeIsAfterAnOther(BeforeLunchTimeRangeTo.Time, AfterLunchTimeRangeFrom.Time))
            {
                BeforeLunchTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeLunch, MylifeTranslation.AfterLunch));
                AfterLunchTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeLunch, MylifeTranslation.AfterLunch));
                return false;
            }

            if (!TimeRangeIsAfterAnOther(AfterLunchTimeRangeTo.Time, BeforeDinnerTimeRangeFrom.Time))
            {
                AfterLunchTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.AfterLunch, MylifeTranslation.BeforeDinner));
                BeforeDinnerTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.AfterLunch, MylifeTranslation.BeforeDinner));
                return false;
            }

            // Last link in the sequence. The after-dinner end is not compared with the night
            // start.
            if (!TimeRangeIsAfterAnOther(BeforeDinnerTimeRangeTo.Time, AfterDinnerTimeRangeFrom.Time))
            {
                BeforeDinnerTimeRangeTo.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeDinner, MylifeTranslation.AfterDinner));
                AfterDinnerTimeRangeFrom.SetValidationResult(false, String.Format(MylifeTranslation.TimeRangesValidation, MylifeTranslation.BeforeDinner, MylifeTranslation.AfterDinner));
                return false;
            }
            // Reached only when every within-window check and every adjacency check passed.
            return true;
        }

        /// <summary>
        /// Returns true when the first time is not later than the second, so equal times count as
        /// ordered. LocalTime has no date, so 23:00 against 01:00 returns false.
        /// </summary>
        private bool TimeRangeIsAfterAnOther(LocalTime poFirstTimeRange, LocalTime poTimeRangeAfterFirstOne)
        {
            if (poFirstTimeRange > poTimeRangeAfterFirstOne)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An invalid call replaces any messages for the property with the one given and always
        /// raises ErrorsChanged. A valid call removes the entry and raises ErrorsChanged only if an
        /// entry existed, so clearing an already clean property sends no notification.
        /// </summary>
        private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            ICollection<string> poErrorList = null;

            if (!pbValid)
            {
                poErrorList = new List<string>();
                poErrorList.Add(ptErrorMessage);
                mdicValidationErrors[ptPropertyName] = poErrorList;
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
        #endregion

        #region INotifyDataErrorInfo event handling

        /// <summary>
        /// Returns null rather than an empty collection for a null or empty name, which is the
        /// entity-level query, and for properties with no errors.
        /// </summary>
        public IEnumerable GetErrors(string ptProperty)
        {
            if (string.IsNullOrEmpty(ptProperty)
                || !mdicValidationErrors.ContainsKey(ptProperty))
            {
                return null;
            }

            // Returns the stored collection itself, which holds the single message set by
            // UpdateValidationErrors.
            return mdicValidationErrors[ptProperty];
        }

        /// <summary>
        /// Counts dictionary entries only, so time window problems held in the pickers leave this
        /// false.
        /// </summary>
        public bool HasErrors => mdicValidationErrors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Raised for one property at a time, always from UpdateValidationErrors.
        /// </summary>
        void RaiseErrorsChanged(string ptPropertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(ptPropertyName));
        }
        #endregion
    }
}
