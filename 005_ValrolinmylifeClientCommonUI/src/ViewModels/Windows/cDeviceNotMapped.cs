/*
 * Backs the window shown when an imported device is not yet assigned to any patient. The user
 * picks a patient through a lazily created patient selector, or falls back to the active patient,
 * and the assign command registers the device for that patient. Selection changes flow through
 * OnPatientSelectionChangedEvent, which updates the chosen patient id, the prompt text and the
 * command's enabled state. After assigning, the active patient is switched to the chosen one if
 * they differ and reloaded from storage, while DeviceOwnerId and SelectedPatientId report the
 * result to the caller.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cDeviceNotMapped : ViewModelBase
    {

        private readonly iFormatting moFormatting;
        private readonly cDevice moDevice;
        private readonly iDeviceService moDeviceService;
        private readonly iMessageService moMessagingService;

        private Guid moCurrentPatientId;
        private cPatient moCurrentPatient;
        private string mtConnectedDevice;
        private string mtMapDeviceToPatientX;
        private string mtWindowTitle;

        private iUIPatientService moUIPatientService;
        private IExecutionContext moExecutionContext;
        private cLanguageService moLanguageService;

        private cPatientPresenter moSelectedPatient;
        private cPatientSelectorControl moPatientSElector;

        public cDeviceNotMapped(
            iFormatting poFormatting
            ,cDevice poDevice
            ,iDeviceService poDeviceService
            ,iMessageService poMessagingService
            ,iUIPatientService poUIPatientService
            ,IExecutionContext poExecutionContext
            ,cLanguageService poLanguageService)
        {
            moExecutionContext = poExecutionContext;
            moFormatting = poFormatting;
            moDevice = poDevice;
            moLanguageService = poLanguageService;

            moDeviceService = poDeviceService;
            moMessagingService = poMessagingService;

            moUIPatientService = poUIPatientService;

            // Guid.Empty means no patient is chosen yet, which keeps the assign command disabled.
            moCurrentPatientId = Guid.Empty;

            // This reads the active patient's id directly, so an active patient must exist when
            // the window is built.
            SelectedPatientId = moUIPatientService.GetActivePatient().Patient.Id;

            CancelCommand = new RelayCommand(OnCancelCommandAction, () => { return true; });

            // The command must exist before OnPatientSelectionChangedEvent runs at the end of the
            // constructor, because that method raises its CanExecuteChanged.
            AssignDeviceToCurrentPatientCommand 
                = new RelayCommand(
                    OnAssignDeviceToCurrentPatientAction
                    ,GetCanExecuteAssignDeviceCommand);

            WindowTitle = MylifeTranslationDesigner.GetString("UnmappedDevice");

            var loDeviceTypes = moDeviceService.GetDeviceTypes();
            ConnectedDevice = loDeviceTypes[moDevice.DeviceTypeId].Name 
                + " " 
                + moDevice.SerialNumber;

            moUIPatientService = poUIPatientService;

            // Passing null takes the fallback branch, so the window opens with the active patient
            // preselected unless that patient is the service's NullPatient.
            OnPatientSelectionChangedEvent(null);
        }

        public RelayCommand AssignDeviceToCurrentPatientCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public string ConnectedDevice
        {
            get { return mtConnectedDevice; }
            set { Set(() => ConnectedDevice, ref mtConnectedDevice, value); }
        }

        public string MapDeviceToPatientX
        {
            get { return mtMapDeviceToPatientX; }
            set { Set(() => MapDeviceToPatientX, ref mtMapDeviceToPatientX, value); }
        }

        /// <summary>
        /// The selector is created on first read, usually by the view's binding, and its
        /// PatientSelected callback is routed into this view model.
        /// </summary>
        public cPatientSelectorControl PatientSelector
        {
            get 
            {
                if (moPatientSElector == null)
                {
                    moPatientSElector = new cPatientSelectorControl(moLanguageService, moUIPatientService, moExecutionContext);
                    moPatientSElector.PatientSelected = OnPatientSelectionChangedEvent;

                }
                return moPatientSElector;
            }
        }

        public string WindowTitle 
        {
            get { return mtWindowTitle; }
            set { Set(() => WindowTitle, ref mtWindowTitle, value); }
        }

        public Guid DeviceOwnerId { get; private set; }

        public Guid SelectedPatientId { get; private set; }

        /// <summary>
        /// The assign button is enabled only while a patient id other than Guid.Empty has been
        /// chosen.
        /// </summary>
        private bool GetCanExecuteAssignDeviceCommand()
        {
            return moCurrentPatientId != Guid.Empty;
        }

        private void OnCancelCommandAction()
        {
        }

        /// <summary>
        /// Asks the user to confirm closing and returns the answer; closing the window is left to
        /// the caller.
        /// </summary>
        public bool DoYouWantToCancel()
        {
            return moMessagingService.DisplayMessage(
                MylifeTranslationDesigner.GetString("Warning"),
                    MylifeTranslationDesigner.GetString("Message_ClosingWindowWillCancelImport")
                    +Environment.NewLine
                    +MylifeTranslationDesigner.GetString("Message_DoYouWantToCloseThisWindow"),
                    TypeOfMessage.Question,true);
        }

        private void OnAssignDeviceToCurrentPatientAction()
         {
            // The device is registered under the chosen patient's id, and DeviceOwnerId keeps that
            // id for the caller.
            if (moDevice != null)
            {
                moDeviceService.AddDevice(moDevice, moCurrentPatientId);
                DeviceOwnerId = moCurrentPatientId;

                // If patient on whatever selector has changed, send that message
                if (moUIPatientService.GetActivePatient().Patient.Id != moCurrentPatientId)
                {
                    // The active patient is switched only when the chosen patient is a different
                    // one, which avoids a needless change.
                    moUIPatientService.ChangePatientFromImportService(moSelectedPatient);
                }

                SelectedPatientId = DeviceOwnerId;

                // Reloading refreshes the active patient's stored data, which now includes the
                // newly assigned device.
                moUIPatientService.ReLoadCurrentPatientFromStorage();
                moUIPatientService.GetActivePatient();
            }
         }

        /// <summary>
        /// A non-null argument is a user choice from the selector. A null argument falls back to
        /// the active patient, unless the active patient is null or the NullPatient; in that case
        /// the previous choice is kept and the prompt shows an empty name. For example, opening the
        /// window with the NullPatient active leaves the id at Guid.Empty, so the assign command
        /// stays disabled.
        /// </summary>
        private void OnPatientSelectionChangedEvent(cPatientPresenter poSelectedPatient)
        {
             string ctPatientFullName = string.Empty;
            if (poSelectedPatient != null)
             {
                moCurrentPatientId = poSelectedPatient.Patient.Id;
                moCurrentPatient = poSelectedPatient.Patient;
                ctPatientFullName = poSelectedPatient.PatientFullName;
                moSelectedPatient = poSelectedPatient;
            }
             else if (moUIPatientService.GetActivePatient() != null
                 && moUIPatientService.GetActivePatient().Patient.Id
                     != moUIPatientService.NullPatient.Patient.Id
                 && poSelectedPatient == null)
             {
                cPatientPresenter loCurrentPatient
                    = moUIPatientService.GetActivePatient();
                 moCurrentPatientId = loCurrentPatient.Patient.Id;
                 moCurrentPatient = loCurrentPatient.Patient;
                 moSelectedPatient = loCurrentPatient;
                ctPatientFullName = loCurrentPatient.PatientFullName;
            }
        
            // The translated prompt gets the patient's full name inserted as its first format
            // argument.
            MapDeviceToPatientX =
                string.Format(
                    MylifeTranslationDesigner.GetString("AssignDeviceToPatienX")
                    , ctPatientFullName);

            // The command is asked to re-query GetCanExecuteAssignDeviceCommand because
            // moCurrentPatientId may have changed.
            AssignDeviceToCurrentPatientCommand.RaiseCanExecuteChanged();
        }

    }
}
