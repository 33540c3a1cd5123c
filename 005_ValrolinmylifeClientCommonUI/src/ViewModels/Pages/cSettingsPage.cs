/*
 * Settings page that shows one of three sub-views, General, Dashboard or BloodGlucose, in
 * CurrentView. Before the page is shown it subscribes to cAdministrationEnabledInfo messages and
 * builds the view named in PreSelectedView, or General when none is set. It then clears the
 * preselection so a later opening starts at General again. The three navigation commands route to
 * SetView, which builds a fresh control each time and records the choice in SelectedView.
 * IsClinicMode starts from the stored AdministrationEnabled preference and follows the messages
 * until the page closes, when the subscription is dropped and CurrentView is released.
 */
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// The member names matter beyond this class, because cSettingsViewVisibilityConverter compares
    /// them as text with its converter parameter.
    /// </summary>
    public enum eSettingsViews
    {
        General,
        Dashboard,
        BloodGlucose
    }

    public class cSettingsPage : cPageViewModelBase
    {
        private readonly IExecutionContext moExecutionContext;
        private readonly IOnlineService moOnlineService;
        private IAuditLogService moAuditlogService;
        private cPatientPage moPatientPage;
        private iMessageService moMessageService;
        private iDataSources moDataSources;
        private cManufacturerEventTypes moManufacturerEventTypes;
        private iUIPatientService moPatientService;

        /// <summary>
        /// Consumed once by BeforePageIsDisplayed and reset to null there.
        /// </summary>
        public eSettingsViews? PreSelectedView { get; set; }

        public cSettingsPage(iFormatting poFormatting, cLanguageService poLanguageService,
            IExecutionContext pExecutionContext, IOnlineService pOnlineService,
            IAuditLogService poAuditlogService, cPatientPage poPatientPage,
            iMessageService poMessageService, iDataSources poDataSources,
            cManufacturerEventTypes poManufacturerEventTypes, iUIPatientService poUIPatientService, iUIFilterSelectorService poFilterSelectorService)
            : base(poLanguageService, poFormatting, poUIPatientService, poFilterSelectorService)
        {
            moExecutionContext = pExecutionContext;
            moOnlineService = pOnlineService;
            moPatientService = poUIPatientService;
            // Both static fields end up referring to the most recently constructed instance.
            moSEttings = this;
            moDashboardSwitch = this;
            moMessageService = poMessageService;
            moPatientPage = poPatientPage;
            moDataSources = poDataSources;
            moManufacturerEventTypes = poManufacturerEventTypes;
            // The initial clinic mode is read from user preferences at construction; later changes
            // arrive by message.
            mbIsClinicMode = moExecutionContext.GetUserPreferences().AdministrationEnabled;
        }

        private static cSettingsPage moSEttings;
        private static cSettingsPage moDashboardSwitch;

        private cViewModelBase moCurrentView;

        public cViewModelBase CurrentView
        {
            get { return moCurrentView; }
            set
            {
                moCurrentView = value;
                RaisePropertyChanged("CurrentView");
            }
        }

        eSettingsViews eSettingsViews;
        public eSettingsViews SelectedView
        {
            get { return eSettingsViews; }
            set
            {
                eSettingsViews = value;
                RaisePropertyChanged("SelectedView");
            }
        }

        bool mbIsClinicMode;
        public bool IsClinicMode
        {
            get { return mbIsClinicMode; }
            set
            {
                mbIsClinicMode = value;
                RaisePropertyChanged("IsClinicMode");
            }
        }

        /// <summary>
        /// Each read of a command property creates a new RelayCommand whose action builds the
        /// matching view.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand NavigateToGeneralSettingsCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(() => { SetView(eSettingsViews.General); });
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand NavigateToDashboardSettings
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(() => { SetView(eSettingsViews.Dashboard); });
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand NavigateToBloodGlucoseSettingsCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(() => { SetView(eSettingsViews.BloodGlucose); });
            }
        }
                
        /// <summary>
        /// This page offers no filter header section.
        /// </summary>
        protected override bool GetFilterHeaderSectionAvailable()
        {
            return false;
        }

        /// <summary>
        /// A new control is created on every call, so state in the previously shown view is
        /// discarded. A value outside the three members leaves CurrentView as it was but still
        /// updates SelectedView.
        /// </summary>
        private void SetView(eSettingsViews peSelectedView)
        {
            if (peSelectedView == eSettingsViews.General)
            {
                CurrentView = new cGeneralSettingsControl(gk, gj, moExecutionContext,
                    moOnlineService, moPatientPage, moMessageService, moDataSources.GetDistributorDataSource(),
                    moManufacturerEventTypes, moPatientService);
            }
            else if (peSelectedView == eSettingsViews.Dashboard)
            {
                CurrentView = new cDashboardSettingsControl(gk, gj, moExecutionContext,
                    moOnlineService, moPatientPage, moMessageService, moDataSources.GetDistributorDataSource(),
                    moManufacturerEventTypes, moPatientService);
            }
            else if (peSelectedView == eSettingsViews.BloodGlucose)
            {
                // Preferences are read at the moment the view is built, so it shows the current
                // default profile, glucose unit and time format.
                cUserPreferences loPref = moExecutionContext.GetUserPreferences();
                CurrentView = new cEditPatientProfileControl(gj, loPref.DefaultPatientProfile,
                    loPref.PreferredBloodGlucoseUnit, loPref.PreferredTimeFormat, gk, null, null, false, null, moExecutionContext, null, null);
            }

            SelectedView = peSelectedView;
        }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("Settings");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.SettingsPage; }
        }

        protected override void OnViewLoaded()
        {
           
        }

        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            // Registering on each display relies on the Unregister in BeforePageIsClosed; without
            // that, repeated displays would add further handlers.
            MessengerInstance.Register<cAdministrationEnabledInfo>(this, AdminEnabledChanged);
            // No preselection builds the General view; otherwise the preselected view is built.
            if (this.PreSelectedView == null)
            { 
                SetView(eSettingsViews.General);
            }
            else
            {
                SetView(this.PreSelectedView.Value);
            }

            // Clearing the preselection makes the next display fall back to General unless a
            // caller sets it again.
            this.PreSelectedView = null;

        }

        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();
            MessengerInstance.Unregister<cAdministrationEnabledInfo>(this);
            // Dropping CurrentView releases the sub-view, and the next display builds a new one.
            CurrentView = null;
        }

        /// <summary>
        /// Copies the message's flag into IsClinicMode, whose setter raises PropertyChanged for the
        /// bound view.
        /// </summary>
        private void AdminEnabledChanged(cAdministrationEnabledInfo poInfo)
        {
            if (poInfo.IsAdministrationEnabled)
                IsClinicMode = true;
            else IsClinicMode = false;
        }
    }
}
