/*
 * View model for the patient page, which hosts one sub-view in CurrentView chosen by SetView: the
 * patient list (administration only), the add-patient view, or a settings view for a selected
 * patient. While the page is displayed, an active-patient change from elsewhere navigates to the
 * dashboard, and patient data changes are pushed into the settings view. Whenever this page
 * changes the active patient itself, it detaches that handler around the ChangePatient call so its
 * own change does not navigate away. Sub-view models receive NavigationToPatientPageRequested as a
 * callback to switch views, and a messenger message can switch the patient at any time.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.CommonUI.Messages;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cPatientPage : cPageViewModelBase
    {
        /// <summary>
        /// Compared with the installation country name; when they are equal, adding a patient skips
        /// the consent dialog.
        /// </summary>
        private const string POLAND = "Polska";

        private readonly cDateTimeService moDateTimeService;
        private readonly iDeviceService moDeviceService;
        private readonly IExecutionContext moExecutionContext;

        private readonly IPatientService moPatientService;
        private IAuditLogService moAuditlogService;

        private iMessageService moMessageService;
        private iUIPatientService moUiPatientService;
        private ePatientSettingsViews meSelectedView;
        private iUIDeviceImportService moUIDeviceImportService;
        /// <summary>
        /// Kept so BeforePageIsClosed can tell the list view it is closing.
        /// </summary>
        private cPatientSettingsNoPatientSelected moNoPatientSSelectedViewmodel;
        /// <summary>
        /// True between BeforePageIsDisplayed and BeforePageIsClosed; ChangePatientNeeded uses it
        /// to decide whether to reattach the active-patient handler.
        /// </summary>
        private bool mbIsPageDisplayed;
        private cOnlineServiceWrapper moOnlineServiceWrapper;

        public cPatientPage(
            IExecutionContext poExecutionContext,
            IPatientService poPatientService,
            iDeviceService poDeviceService,
            cLanguageService poLanguageService,
            iFormatting poFormatting,
            cDateTimeService poDateTimeService,
            IAuditLogService poAuditlogService,
            iMessageService poMessageService,
            iUIPatientService poUIPatientService,
            iUIFilterSelectorService poFilterSelectorService, iUIDeviceImportService poUIDeviceImportService, cOnlineServiceWrapper poOnlineServiceWrapper)
            : base(poLanguageService, poFormatting, poUIPatientService, poFilterSelectorService)
        {
            gk = poLanguageService;
            moExecutionContext = poExecutionContext;
            moPatientService = poPatientService;
            moMessageService = poMessageService;
            moUIDeviceImportService = poUIDeviceImportService;
            moOnlineServiceWrapper = poOnlineServiceWrapper;

            // Name follows the administration setting at construction: "Patient" when enabled,
            // "UserSettings" otherwise.
            ChangePageName(moExecutionContext.GetUserPreferences().AdministrationEnabled);

            moUiPatientService = poUIPatientService;
            moDeviceService = poDeviceService;
            moDateTimeService = poDateTimeService;
            moAuditlogService = poAuditlogService;

            // Unlike the service events, this registration is not tied to display state, so the
            // message is handled while the page is hidden too.
            Messenger.Default.Register<cNotifyPatientPageToChangePatientTo>(this, ChangePatientNeeded);
        }
        
        private cViewModelBase moCurrentView;

        private void ChangePatientNeeded(cNotifyPatientPageToChangePatientTo poMessage)
        {
            // Detached while switching patients so that this page's own change does not trigger
            // the dashboard navigation in the handler. While the page is displayed it is attached
            // again even when the message carries neither a presenter nor a patient.
            moUiPatientService.ActivePatientChanged -= MoUiPatientService_ActivePatientChanged;

            //Two options: Change patient by changing patient presenter: e.g. to null patient, or change by using patient object form DTO format
            if (poMessage.PatientPresenter != null)
            {   
                moUiPatientService.ChangePatient(poMessage.PatientPresenter);
            }
            else if (poMessage.Patient != null)
            {
                // A patient given as an entity is wrapped in a new presenter with the current
                // device types before it becomes active.
                moUiPatientService.ChangePatient(new cPatientPresenter(poMessage.Patient, gj, moDeviceService.GetDeviceTypes()));
            }

            if (mbIsPageDisplayed)
            {
                moUiPatientService.ActivePatientChanged += MoUiPatientService_ActivePatientChanged;
            }
        }

        protected override bool GetFilterHeaderSectionAvailable()
        {
            return false;
        }

        public cViewModelBase CurrentView
        {
            get { return moCurrentView; }
            // Set from MvvmLight raises PropertyChanged only when the view model instance actually
            // changes.
            set { Set(() => CurrentView, ref moCurrentView, value); }
        }

        /// <summary>
        /// Unlike GetPageName, which always returns "Patient", this sets the displayed name from
        /// the flag.
        /// </summary>
        public void ChangePageName(bool pbIsAdministrationEnabled)
        {
            if (pbIsAdministrationEnabled)
            {
                PageName = MylifeTranslationDesigner.GetString("Patient");
            }
            else
            {
                PageName = MylifeTranslationDesigner.GetString("UserSettings");
            }
        }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("Patient");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.PatientPage; }
        }

        /// <summary>
        /// When set, the next display opens this sub-view instead of the usual choice;
        /// BeforePageIsClosed clears it.
        /// </summary>
        public Client.CommonUI.Messages.SubViews? PreSetSubView { get; internal set; }

        protected override void OnViewLoaded()
        {
        }

        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            mbIsPageDisplayed = true;
            moUiPatientService.ActivePatientChanged += MoUiPatientService_ActivePatientChanged;
            moUiPatientService.PatientDataChanged += MoUiPatientService_PatientDataChanged;

            // A preset view always uses the null patient. A preset of Patient_AddPatient opens the
            // add view, and any other preset opens the list.
            if (PreSetSubView != null)
            {
                if (PreSetSubView == Messages.SubViews.Patient_AddPatient)
                {
                    SetView(ePatientSettingsViews.AddPatient, moUiPatientService.NullPatient);
                }
                else
                {
                    SetView(ePatientSettingsViews.PatientList, moUiPatientService.NullPatient);
                }
                return;
            }

            // Administrators get the list. Other users get the add view when the active patient's
            // Id is Guid.Empty, otherwise the overall settings view.
            if (moExecutionContext.GetUserPreferences().AdministrationEnabled)
            {
                SetView(ePatientSettingsViews.PatientList, moUiPatientService.GetActivePatient());
            }
            else
            {
                if (moUiPatientService.GetActivePatient().Patient.Id == Guid.Empty)
                {
                    //ND patient
                    SetView(ePatientSettingsViews.AddPatient, moUiPatientService.GetActivePatient());
                }
                else
                {
                    //standard patient
                    SetView(ePatientSettingsViews.Overall, moUiPatientService.GetActivePatient());
                }
            }
        }

        //Update the CurrentView without loading the patient, no patient change involved
        private void MoUiPatientService_PatientDataChanged()
        {
            // Only a selected-patient settings view is refreshed; a list or any other view ignores
            // data changes.
            var loActiveUser = moUiPatientService.GetActivePatient();
            if (CurrentView is cPatientSettingsPatientSelected)
                ((cPatientSettingsPatientSelected)CurrentView).UpdatePatient(loActiveUser);
        }

        /// <summary>
        /// Reached only for patient changes not made by this page, because the page's own
        /// ChangePatient calls run with this handler detached.
        /// </summary>
        private void MoUiPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            Messenger.Default.Send(new cNavigateToViewModelMessage() { GoToViewModel = typeof(cDashboardPage) }); //im case of change, go to dashboard anyway
        }

        /// <summary>
        /// Shows the requested sub-view and records it in meSelectedView. Requesting the list
        /// without administration leaves CurrentView unchanged. Declining consent returns early and
        /// leaves meSelectedView at its old value.
        /// </summary>
        private void SetView(ePatientSettingsViews peSelectedView, cPatientPresenter poPatientPresenter)
        {
            if (peSelectedView == ePatientSettingsViews.PatientList)
            {
                if (moExecutionContext.GetUserPreferences().AdministrationEnabled)
                {
                    cTableSetup loTableSetup = moExecutionContext.GetUserPreferences().GetTableSetupFor(eTable.ePatienTable);
                    // A new list view model is built on each request, given the navigation
                    // callback, and filled with local data before it is shown.
                    moNoPatientSSelectedViewmodel = new cPatientSettingsNoPatientSelected(gk, moExecutionContext, moUiPatientService, gj, moDeviceService, loTableSetup, moMessageService, moAuditlogService, NavigationToPatientPageRequested, moOnlineServiceWrapper);
                    moNoPatientSSelectedViewmodel.RefreshLocalData();
                    CurrentView = moNoPatientSSelectedViewmodel;
                }
            }
            else if (peSelectedView == ePatientSettingsViews.AddPatient)
            {
                Instant? loPatientConsentTimeStamp = null;

                var loUserPreferences = moExecutionContext.GetUserPreferences();
                // Consent is asked only for administrators outside the POLAND installation; for
                // all others the timestamp stays null.
                if (loUserPreferences.AdministrationEnabled && !loUserPreferences.InstallationCountryName.Equals(POLAND))
                {
                    cDisplayPatientConsentDialogResult loResult = moMessageService.DisplayPatientConstentDialog(moExecutionContext);
                    if (loResult.Confirmed)
                    {
                        // The confirmed time is converted to an Instant for the new patient, and
                        // the active patient is reset to the null patient with the handler
                        // detached, so no dashboard navigation follows.
                        loPatientConsentTimeStamp = moDateTimeService.DateTimeToInstant(loResult.ConfirmationTimeStamp);
                        //In case of changing of patient push ise changed we need to unassing the postback operation of the event

                        moUiPatientService.ActivePatientChanged -= MoUiPatientService_ActivePatientChanged;
                        moUiPatientService.ChangePatient(moUiPatientService.NullPatient);
                        moUiPatientService.ActivePatientChanged += MoUiPatientService_ActivePatientChanged;
                    }
                    else
                    {
                        //Consent declined: leave a preset sub-view by going to the dashboard
                        if (PreSetSubView != null)
                        {
                            // Declined with a preset sub-view: the page leaves for the dashboard.
                            // Without a preset, the current view simply stays.
                            MessengerInstance.Send(new cNavigateToViewModelMessage() { GoToViewModel = typeof(cDashboardPage) }); 
                        }
                        return;
                    }
                }

                CurrentView = new cPatientSettingsPatientSelected(gk, peSelectedView, poPatientPresenter, gj,
                    moExecutionContext, moPatientService, moDeviceService, moUiPatientService, moAuditlogService,
                    moDateTimeService, moMessageService, moUIDeviceImportService, loPatientConsentTimeStamp, NavigationToPatientPageRequested);
            }
            else
            {
                // Any other view first makes the given presenter the active patient without
                // triggering navigation, then shows its settings view with no consent timestamp.
                moUiPatientService.ActivePatientChanged -= MoUiPatientService_ActivePatientChanged;

                moUiPatientService.ChangePatient(poPatientPresenter);

                moUiPatientService.ActivePatientChanged += MoUiPatientService_ActivePatientChanged;

                CurrentView = new cPatientSettingsPatientSelected(gk, peSelectedView, poPatientPresenter, gj,
                    moExecutionContext, moPatientService, moDeviceService, moUiPatientService, moAuditlogService,
                    moDateTimeService, moMessageService, moUIDeviceImportService, null, NavigationToPatientPageRequested);
            }

            meSelectedView = peSelectedView;
        }

        private void NavigationToPatientPageRequested(ePatientSettingsViews peSelectedView, cPatientPresenter poPatientPresenter)
        {
            // A null presenter is replaced by the null patient, so SetView always receives a
            // presenter.
            if (poPatientPresenter == null)
            {
                poPatientPresenter = moUiPatientService.NullPatient;
            }
            SetView(peSelectedView, poPatientPresenter);
        }
        private void NavigationToPatientPageRequested(ePatientSettingsViews peSelectedView, cPatient poPatient)
        {
            // Entity overload: wraps the patient in a presenter with the current device types and
            // takes the same path.
            cPatientPresenter loPatientPresenter = new cPatientPresenter(poPatient, gj, moDeviceService.GetDeviceTypes());
            NavigationToPatientPageRequested(peSelectedView, loPatientPresenter);
        }

        public override void BeforePageIsClosed()
        {
            // Cleared first, so a later ChangePatientNeeded message leaves the active-patient
            // handler detached while the page is hidden.
            mbIsPageDisplayed = false;
            moUiPatientService.ActivePatientChanged -= MoUiPatientService_ActivePatientChanged;
            moUiPatientService.PatientDataChanged -= MoUiPatientService_PatientDataChanged;

            if (moNoPatientSSelectedViewmodel != null)
            {
                moNoPatientSSelectedViewmodel.ViewIsClosing();
            }

            // Cleared so the next display falls back to the administration and patient-based
            // choice.
            PreSetSubView = null;
        }
    }
}
