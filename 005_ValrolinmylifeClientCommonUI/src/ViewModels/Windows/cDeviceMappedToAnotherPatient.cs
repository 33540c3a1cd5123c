/*
 * Backs the window shown when a device being imported is already registered to a patient other
 * than the active one. The constructor loads the device by serial number and type, resolves its
 * owner and the active patient, and builds the display strings. The user can either switch the
 * active patient to the owner or move the device to the active patient, and each choice ends in a
 * callback that the hosting view must supply. DeviceOwnerId and SelectedPatientId record the
 * outcome so the caller can read them after the window closes.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.AppLanguage;
using System.Windows;
using System.ComponentModel.Design.Serialization;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cDeviceMappedToAnotherPatient : ViewModelBase
    {

        private readonly cDevice moDevice;
        private readonly iDeviceService moDeviceService;
        private readonly iMessageService moMessagingService;
        private readonly string mtSerialNo;
        private readonly iUIPatientService moUIPatientService;

        private cPatientPresenter moCurrentPatient;
        private cPatientPresenter moOwnerOfDevice;
        private string mtConnectedDevice;
        private string mtWindowTitle;

        public cDeviceMappedToAnotherPatient(
            string ptSerialNo
            ,iDeviceService poDeviceService
            ,iUIPatientService poPatientService
            ,iFormatting poFormatting
            ,iMessageService messagingService
            ,int piDeviceTypeID)
        {
            mtSerialNo = ptSerialNo;
            moDeviceService = poDeviceService;
            moMessagingService = messagingService;
            moUIPatientService = poPatientService;

            WindowTitle = MylifeTranslationDesigner.GetString("DeviceAssignedToAnotherPatient");

            // holds information about which device is what
            var loDeviceTypes = moDeviceService.GetDeviceTypes();
            // The active patient is read before the device lookup, so CurrentPatient is set even
            // when the constructor later throws.
            CurrentPatient = poPatientService.GetActivePatient();

            //the error / switch owner dialog will only open, if the device we use has been already asigned to a map
            if (!moDeviceService.TryGetDevice(mtSerialNo, piDeviceTypeID, out moDevice))
            {
                // The window only makes sense for a registered device, so an unknown serial and
                // type pair stops construction here.
                throw new InvalidOperationException(
                    "no device with serial number " + mtSerialNo);
            }

            // just for informative purposes
            OwnerOfDevice = poPatientService.GetPatientByID(moDevice.MappedPatientId);

            // The device type dictionary is keyed by type id; for example a type named "Meter"
            // with serial "A123" is shown as "Meter A123".
            ConnectedDevice = loDeviceTypes[moDevice.DeviceTypeId].Name
                + " " + moDevice.SerialNumber;

            // Populate the command for changing the patient
            ChangePatientCommand = new RelayCommand(this.OnChangePatientAction, () => { return true; });

            ChangeDeviceOwnerCommand = new RelayCommand(this.OnChangeDeviceOwnerAction, () => { return true; });

            CancelCommand = new RelayCommand(this.OnCancelCommand, () => { return true; });

            // These start as the current owner and the active patient and are only changed by the
            // two action handlers.
            DeviceOwnerId = OwnerOfDevice.Patient.Id;
            SelectedPatientId = CurrentPatient.Patient.Id;
        }

        /// <summary>
        /// This callback and the two below are called without a null check, so the view must assign
        /// them before any command can run.
        /// </summary>
        public Action AfterCurrentPatientChangedToOwnerAction { get; set; }

        public Action AfterDeviceHasNewOwnerAction { get; set; }

        public Action CancelAction { get; set; }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ChangeDeviceOwnerCommand { get; private set; }

        public RelayCommand ChangePatientCommand { get; private set; }

        public string ConnectedDevice
        {
            get { return mtConnectedDevice; }
            set { Set(() => ConnectedDevice, ref mtConnectedDevice, value); }
        }

        public cPatientPresenter CurrentPatient
        {
            get { return moCurrentPatient; }
            set { Set(() => CurrentPatient, ref moCurrentPatient, value); }
        }

        public Guid DeviceOwnerId { get; set; }

        public Func<Window> GetViewWindow { get; set; }

        public cPatientPresenter OwnerOfDevice
        {
            get { return moOwnerOfDevice; }
            set { Set(() => OwnerOfDevice, ref moOwnerOfDevice, value); }
        }

        public Guid SelectedPatientId { get; set; }

        public string WindowTitle 
        {
            get { return mtWindowTitle; }
            set { Set(() => WindowTitle, ref mtWindowTitle, value); }
        }

         private void OnCancelCommand()
         {
             // DisplayMessage returns the user's answer to the question; the window is closed
             // through CancelAction only when the user confirms.
             if (moMessagingService.DisplayMessage(
                 MylifeTranslationDesigner.GetString("Warning")
                 ,MylifeTranslationDesigner.GetString("Message_ClosingWindowWillCancelImport")
                 +Environment.NewLine
                 +MylifeTranslationDesigner.GetString("Message_DoYouWantToCloseThisWindow")
                 ,TypeOfMessage.Question,true)) 
             {
                CancelAction();
             }
         }

        private void OnChangeDeviceOwnerAction()
        {
            // The confirmation text is filled with the old owner's name first and the active
            // patient's name second.
            if(moMessagingService.DisplayMessage(
                MylifeTranslationDesigner.GetString("Confirmation"), 
                string.Format(
                    MylifeTranslationDesigner.GetString("AreYouSureToChangeOwnerFromXToY"),
                    moOwnerOfDevice.PatientFullName, moCurrentPatient.PatientFullName), TypeOfMessage.Question, true))
            {

                // The device is detached from the old owner before being added under the active
                // patient's id, using the same cDevice object that was loaded in the constructor.
                moDeviceService.RemoveDevice(OwnerOfDevice.Patient.Id, moDevice.DeviceId);

                moDeviceService.AddDevice(moDevice, CurrentPatient.Patient.Id);

                // DeviceOwnerId is updated before the callback so the view sees the new owner when
                // it reacts.
                DeviceOwnerId = CurrentPatient.Patient.Id;
                AfterDeviceHasNewOwnerAction();
            }
        }

         private void OnChangePatientAction()
         {
            // No confirmation is asked here: the active patient is switched to the device owner at
            // once, leaving the device's registration unchanged.
            moUIPatientService.ChangePatientFromImportService(OwnerOfDevice);

             // SelectedPatientId now equals DeviceOwnerId, which tells the caller the import
             // continues under the owner.
             SelectedPatientId = OwnerOfDevice.Patient.Id;

             AfterCurrentPatientChangedToOwnerAction();
         }
    }
}
