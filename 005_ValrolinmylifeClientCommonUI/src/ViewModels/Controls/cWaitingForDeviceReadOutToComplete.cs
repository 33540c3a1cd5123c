/*
 * View model for a window shown while a device read-out runs. Construction sets a translated
 * title, wraps the supplied stop action in a cancel command and subscribes to
 * cImportProgressReportMessage on the default messenger. Each message switches the view between a
 * waiting state and a connected state and copies the device name, label and progress value into
 * bindable properties. Setters go through Set, so bindings hear only of actual changes.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cWaitingForDeviceReadOutToComplete : ViewModelBase
    {
        /// <summary>
        /// Generated anew at each process start, so its value differs between runs.
        /// </summary>
        public static readonly Guid MESSEGENER_TOKEN_WAITING_FOR_IMPORT = Guid.NewGuid();

        /// <summary>
        /// Invoked by the cancel command; supplied once at construction and never replaced.
        /// </summary>
        private readonly Action moStopImportAction;
        private double mdProgressValue;
        private string mtConnectedDevice;
        private string mtProgressLabel;
        private string mtWindowTitle;
        private bool mbCancelButtonVisible;
        private bool mbDeviceConnected;
        /// <summary>
        /// Starts true so the view shows the waiting state before the first progress message
        /// arrives.
        /// </summary>
        private bool mbWaitingForDevice = true;

        public cWaitingForDeviceReadOutToComplete(Action poStopImportAction, bool pbCancelButtonVisible = false)
        {
            // Only the debug log line is guarded: with a null action ToString throws, the
            // exception is logged and construction goes on.
            try
            {
                aLogger.LogDebug(GetType(), "  cWaitingForDeviceReadOutToComplete(Action poStopImportAction  '(toString)=" + poStopImportAction.ToString() + "'  , bool pbCancelButtonVisible = false) ");
            }
            catch (Exception e)
            {
                aLogger.LogException(this, e);
            }

            {
                moStopImportAction = poStopImportAction;
                // The can-execute delegate returns true, so the command stays enabled whatever the
                // import state.
                CancelCommand = new RelayCommand(OnCancelAction, () => { return true; });

                WindowTitle = MylifeTranslationDesigner.GetString("ReadingDataFromDevice");

                // Registered without a token, so every cImportProgressReportMessage sent through
                // Messenger.Default reaches UpdateImportStatus for this instance.
                Messenger.Default.Register<cImportProgressReportMessage>(this, UpdateImportStatus);

                // Writes the field directly, so no change notification is raised for the initial
                // visibility.
                mbCancelButtonVisible = pbCancelButtonVisible;
            }
        }

        public RelayCommand CancelCommand { get; private set; }

        public bool CancelButtonVisible
        {
            get
            {
                return mbCancelButtonVisible;
            }
            set {
                Set(() => CancelButtonVisible, ref mbCancelButtonVisible, value);
            }
        }

        public string ConnectedDevice
        {
            get
            {
                return mtConnectedDevice;
            }
            set
            {
                Set(() => ConnectedDevice, ref mtConnectedDevice, value);
            }
        }

        public string ProgressLabel
        {
            get
            {
                return mtProgressLabel;
            }
            set
            {
                Set(() => ProgressLabel, ref mtProgressLabel, value);
            }
        }

        public double ProgressValue
        {
            set
            {
                Set(() => ProgressValue, ref mdProgressValue, value);
            }

            get
            {
                return mdProgressValue;
            }
        }

        public string WindowTitle
        {
            set
            {
                Set(() => WindowTitle, ref mtWindowTitle, value);
            }

            get
            {
                return mtWindowTitle;
            }
        }

        public bool WaitingForDevice
        {
            get => mbWaitingForDevice;
             set => Set(() => WaitingForDevice, ref mbWaitingForDevice, value);
        }

        public bool DeviceConnected
        {
            set
            {
                Set(() => DeviceConnected, ref mbDeviceConnected, value);
            }
            get => mbDeviceConnected;
        }

        private void OnCancelAction()
        {
            aLogger.LogDebug(GetType(), " OnCancelAction() ");
            moStopImportAction();
        }

        private void UpdateImportStatus(cImportProgressReportMessage poImportProgressReportMessage)
        {
            // A blank or whitespace name, e.g. "" or "  ", sets WaitingForDevice true and
            // DeviceConnected false; any other name does the opposite, so the two flags are
            // opposites after each message. Name, label and value are then copied over unchanged.
            if (string.IsNullOrWhiteSpace(poImportProgressReportMessage.ConnectedDevice))
            {
                DeviceConnected = false;
                WaitingForDevice = true;
            }
            else
            {
                WaitingForDevice = false;
                DeviceConnected = true;
            }

            ConnectedDevice = poImportProgressReportMessage.ConnectedDevice;
            ProgressLabel = poImportProgressReportMessage.LabelToDisplay;
            ProgressValue = poImportProgressReportMessage.Value;
        }
    }
}
