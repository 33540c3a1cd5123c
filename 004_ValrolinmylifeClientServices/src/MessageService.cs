/*
 * Declares the message types, the UI messaging contract and a progress-indicator contract for
 * client services. Through iMessageService, callers request dialogs for messages, errors, device
 * import, Bluetooth passkeys, setup and patient consent. iMessageService also exposes events
 * around a loading dialog. iProgressIndicator takes download progress updates and can be closed.
 */
using System;
using System.Threading.Tasks;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.Handles;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// No values are assigned, so Question is 0 and the default value, and None is last at 5.
    /// </summary>
    public enum TypeOfMessage
    {
        Question,
        Information,
        Error,
        Warning,
        Exception,
        None
    }

    public interface iMessageService
    {
        /// <summary>
        /// Results come back only through the out parameters: the entered passkey, and whether the
        /// dialog was cancelled or the connection dropped.
        /// </summary>
        void ShowBluetoothPasskeyDialog(out string ptPasskey, out bool pbCancelled, out bool pbConnectionLost, cCallbackWaitHandle<int> poDisconnectHandle);

        event EventHandler DisplayLoadingDialogEvent;

        event EventHandler EndLoadingDialogEvent;

        Task DeviceImportDialog(iUIDeviceImportService poDeviceImportService);

        Task DeviceImportDialog(iUIDeviceImportService poDeviceImportService, cBGDeviceModel poBGMeterToImport);

        /// <summary>
        /// Both DisplayMessage overloads return a bool answer; the second also takes the positive
        /// and negative button captions.
        /// </summary>
        bool DisplayMessage(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, bool pbCancelIsVisible = false);

        bool DisplayMessage(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, string ptPositivBtn, string ptNegativBtn, bool pbCancelIsVisible = false);

        /// <summary>
        /// pbCancelIsVisible and pbWait both default to false.
        /// </summary>
        bool DisplayMessageDispatched(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, bool pbCancelIsVisible = false, bool pbWait = false);

        bool SupportDialog(string ptCountry);

        bool SupportFailedDialog();

        Task<bool> ShowWhenMainWIndowInForeGroundAsync(string ptTitle, string ptContent, TypeOfMessage peTypeOfMessage, bool pbCancelIsVisible = false, bool pbWait = false);
        void DisplayException(Exception pException, bool pbDisplayInnerException = true);

        void DisplayLoadingDialog();

        void EndLoadingDialog();

        bool UpdateAvailable(cApplicationUpdateDTO poDisplayInfo, IExecutionContext poExecutionContext);

        /// <summary>
        /// Returns a nullable bool, so a third outcome exists besides true and false.
        /// </summary>
        bool? PatientExists(cPatient poPatient, iFormatting poFormattingService);

        iProgressIndicator GetProgressIndicator();

        bool EnablePatientAdministration();

        aChoosePatientProfileDialog.ClientServerCancelResult ChooseProfile();

        cDisplayPatientConsentDialogResult DisplayPatientConstentDialog(IExecutionContext poExecutionContext);

        /// <summary>
        /// Returns a flag paired with a preferences object, and takes the data sources, language
        /// service and context as inputs.
        /// </summary>
        Tuple<bool, cUserPreferences> DisplaySetupWizard(IUserDataSource poDataSource, cUserPreferences poPreferences,
            cLanguageService poLanguageService, iDistributorDataSource poDistributorDataSource, IExecutionContext poContext);

        void NoBlueToothConnectionDialog();

        /// <summary>
        /// Show the device-import windows of 005's view models cDeviceImportValueCorrection and
        /// cDeviceMappedToAnotherPatient (passed as object, as this layer does not know them); true
        /// when the user goes on with the import, false when the window is cancelled or closed.
        /// </summary>
        bool ShowDeviceImportValueCorrection(object poViewModel);

        bool ShowDeviceMappedToAnotherPatient(object poViewModel);
    }

    public interface iProgressIndicator
    {
        /// <summary>
        /// Takes the standard System.Net download progress arguments.
        /// </summary>
        void Update(System.Net.DownloadProgressChangedEventArgs poUpdate);

        void Close();
    }
}
