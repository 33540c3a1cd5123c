/*
 * Base class for handlers that answer the import API's requests for user input during a device
 * readout. The constructor subscribes to UserActionNeededEvent, and the handler sends each request
 * by its ActionKind to one method. That method shows a question or dialog and writes the answer
 * back into the event args (UserCanceledAction, SelectedPatientId, DeviceOwnerId), which is how
 * the import API receives it. Two action kinds are answered only by subclasses; the base versions
 * throw. Dispose removes the subscription, so an instance should live only for one import and be
 * disposed afterwards.
 */
using GalaSoft.MvvmLight;
using NodaTime;
using System;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService
{
    public abstract class aDeviceImportUIActionHandler : IDisposable
    {
        protected iUIPatientService moUIPatientService;
        protected iMessageService moMessageService;

        protected iDeviceImportAPI moDeviceImportApi;

        protected iDeviceService moDeviceService;

        protected iApplicationService moApplicationService;
        protected iFormatting moFormatting;
        protected cDateTimeService moDateTimeService;

        #region Construction and Destruction

        public aDeviceImportUIActionHandler(iDeviceImportAPI poDeviceImportApi, iUIPatientService poUIPatientService, iMessageService poMessageService, iDeviceService poDeviceService, iApplicationService poApplicationService, iFormatting poFormatting, cDateTimeService poDateTimeService)
        {
            moUIPatientService = poUIPatientService;
            moMessageService = poMessageService;
            moDeviceImportApi = poDeviceImportApi;
            moDeviceService = poDeviceService;
            moApplicationService = poApplicationService;
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            // The API holds this handler through the subscription until Dispose removes it; an
            // undisposed handler would go on answering requests for later imports.
            moDeviceImportApi.UserActionNeededEvent += OnUserActionNeededEvent;
        }

        #endregion Construction and Destruction

        #region Event processing

        /// <summary>
        /// Runs synchronously on whatever thread raises the event, and the API reads the results
        /// from poEventArgs once this returns. An ActionKind without a case throws
        /// ArgumentOutOfRangeException back into the raiser.
        /// </summary>
        private void OnUserActionNeededEvent(object poSender, cDeviceImportUiActionEventArgs poEventArgs)
        {
            switch (poEventArgs.ActionKind)
            {
                case cDeviceImportUiActionEventArgs.eActionKind.SelectOwnerWhenSelectionEmpty:
                    OnActionRequiredSelectionEmptyAndOwnerNotSelected(poEventArgs);
                    break;

                case cDeviceImportUiActionEventArgs.eActionKind.SelectOwnerOrAssignNewOwner:
                    OnActionRequiredWhenDeviceMappedToOtherPatient(poEventArgs);
                    break;

                case cDeviceImportUiActionEventArgs.eActionKind.AssignOwner:
                    OnActionRequiredWhenDeviceNotMapped(poEventArgs);
                    break;

                case cDeviceImportUiActionEventArgs.eActionKind.CorrectImportEventData:
                    OnActionRequiredWhenImportDataToBeFixed(poEventArgs);
                    break;

                case cDeviceImportUiActionEventArgs.eActionKind.SelectOtherDeviceTypeForDataImport:
                    OnActionRequiredSelectOtherDeviceImportType(poEventArgs);
                    break;

                case cDeviceImportUiActionEventArgs.eActionKind.SelectQuarovoPump:
                    OnActionRequiredSelectQuarovoPump(poEventArgs);
                    break;

                default:

                    throw new ArgumentOutOfRangeException(nameof(poEventArgs.ActionKind));
            }
        }

        private void OnActionRequiredWhenImportDataToBeFixed(cDeviceImportUiActionEventArgs poEventArgs)
        {
            var lodDeviceDateTimeOnReadout = poEventArgs.DeviceImportData.DeviceDateTimeOnReadout;
            var lodPcDateTimeOnReadout = poEventArgs.DeviceImportData.PcDateTimeOnReadout;
            // Subtracts the device clock from the PC clock and takes the absolute value. For
            // example, device 12:00 and PC 12:15 give 15 minutes; device 12:15 and PC 12:08 give
            // minus 7, which becomes 7 minutes.
            var lodTimeDifference = Duration.FromTicks(lodPcDateTimeOnReadout.ToUnixTimeTicks() - lodDeviceDateTimeOnReadout.ToUnixTimeTicks()).ToTimeSpan().Duration();
            
            // The limit is strict, so a gap of exactly 10 minutes imports without the correction
            // window, and so does the 7-minute case. The 15-minute case opens it.
            if (lodTimeDifference > TimeSpan.FromMinutes(10))
            {
                // The window lists the entries with their suggested times; what the user keeps
                // ticked there is applied when the import goes on.
                var loExecutionContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<IExecutionContext>();
                var loViewModel = new cDeviceImportValueCorrection(poEventArgs.DeviceImportData, moFormatting, moDateTimeService, loExecutionContext, moMessageService, CommonServiceLocator.ServiceLocator.Current.GetInstance<cManufacturerEventTypes>(), loExecutionContext.LanguageService);
                // Closing the window without importing counts as a cancel.
                poEventArgs.UserCanceledAction = !moMessageService.ShowDeviceImportValueCorrection(loViewModel);
            }
            else
            {
                // A small clock gap lets the import continue with the data unchanged.
                poEventArgs.UserCanceledAction = false;
            }
        }

        /// <summary>
        /// This base version throws, so a subclass whose import can raise this action kind must
        /// override it.
        /// </summary>
        protected virtual void OnActionRequiredSelectOtherDeviceImportType(cDeviceImportUiActionEventArgs poEventArgs)
        {
            throw new NotImplementedException("Call of the base class method OnActionRequiredSelectOtherDeviceImportType aDeviceImportUIActionHandler");
        }

        protected virtual void OnActionRequiredSelectQuarovoPump(cDeviceImportUiActionEventArgs poEventArgs)
        {
            throw new NotImplementedException("Call of the base class method OnActionRequiredSelectQuarovoPump aDeviceImportUIActionHandler");
        }

        private void OnActionRequiredWhenDeviceNotMapped(cDeviceImportUiActionEventArgs poEventArgs)
        {
            var loDevice = poEventArgs.Device;
            // The device gets a fresh Guid before the dialog shows it, which overwrites any id it
            // already had.
            loDevice.DeviceId = Guid.NewGuid();
            var loExecutionContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<IExecutionContext>();
            var loLanguageService = loExecutionContext.LanguageService;
            var loDeviceMappedResult = moApplicationService.GetDialogService().ShowDeviceNotMapped(loDevice, moFormatting, moDeviceService, moMessageService, moUIPatientService, loExecutionContext, loLanguageService);
            poEventArgs.DeviceOwnerId = loDeviceMappedResult.DeviceOwnerId;
            poEventArgs.SelectedPatientId = loDeviceMappedResult.SelectedPatientId;
            // Choosing no patient, left as Guid.Empty, counts as a cancel. DeviceOwnerId is copied
            // whatever the outcome.
            poEventArgs.UserCanceledAction = loDeviceMappedResult.SelectedPatientId == Guid.Empty;
        }

        /// <summary>
        /// The device belongs to someone other than the active patient. The user may switch to the
        /// owner or move the device to the active patient; closing the window cancels the import.
        /// </summary>
        private void OnActionRequiredWhenDeviceMappedToOtherPatient(cDeviceImportUiActionEventArgs poEventArgs)
        {
            var loViewModel = new cDeviceMappedToAnotherPatient(poEventArgs.DeviceSerialNo, moDeviceService, moUIPatientService, moFormatting, moMessageService, poEventArgs.DeviceType.DeviceTypeId);
            poEventArgs.UserCanceledAction = !moMessageService.ShowDeviceMappedToAnotherPatient(loViewModel);
            // The view model's SelectedPatientId is copied even when the user canceled.
            poEventArgs.SelectedPatientId = loViewModel.SelectedPatientId;
        }

        private void OnActionRequiredSelectionEmptyAndOwnerNotSelected(cDeviceImportUiActionEventArgs poEventArgs)
        {
            // Looks up the patient recorded as the device owner and asks the user to switch to
            // that patient and import.
            var patient = moUIPatientService.GetPatientByID(poEventArgs.DeviceOwnerId);
            var fullNameOfPatient = patient.PatientFullName;
            var deviceOwnerId = patient.PatientId;

            var lbYes = moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Confirmation"), string.Format(MylifeTranslationDesigner.GetString("Message_SelectOwnerXAndImportDataFromDevice"), fullNameOfPatient, poEventArgs.DeviceSerialNo), TypeOfMessage.Question, true);

            if (lbYes)
            {
                // The active patient is switched before the selected id is set. On "no",
                // SelectedPatientId is left untouched and the import is marked canceled.
                moUIPatientService.ChangePatientFromImportService(patient);
                poEventArgs.SelectedPatientId = deviceOwnerId;
            }

            poEventArgs.UserCanceledAction = lbYes == false;
        }

        #endregion Event processing

        #region Destruction

        /// <summary>
        /// The mbDisposedValue flag makes repeated Dispose calls harmless. The class has no
        /// finalizer, so only the Dispose(true) path runs.
        /// </summary>
        protected virtual void Dispose(bool pbDisposing)
        {
            if (!mbDisposedValue)
            {
                if (pbDisposing)
                {
                    moDeviceImportApi.UserActionNeededEvent -= OnUserActionNeededEvent;
                }

                mbDisposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private bool mbDisposedValue;
        #endregion Destruction
    }
}
