/*
 * Backs a small dialog that asks the user for a Bluetooth passkey. The typed text is bound to
 * BluetoothNumber; sending hands it to the SerialNumberSelectedAction callback, and cancelling
 * calls CancelAction, and the hosting view must set both callbacks.
 */
using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using System.Threading.Tasks;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cEnterBluetoothCodeNumber : ViewModelBase
    {
        private Tuple<string, string, int> moSelectedDevice;
        private string mtSelectedSerialNumber;
        private string mtWindowTitle;
        private TaskFactory uiFactory;
        private string mtBluetoothNumber;

        public string BluetoothNumber
        {
            get { return mtBluetoothNumber; }
            set { Set(() => BluetoothNumber, ref mtBluetoothNumber, value); }
        }

        /// <summary>
        /// This receives the typed passkey text as entered; whitespace inside it is not trimmed.
        /// </summary>
        public Action<string> SerialNumberSelectedAction { get; set; }

        public Action CancelAction { get; set; }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand SendCodeNumberCommand { get; private set; }


        public cEnterBluetoothCodeNumber()
        {
            // Neither command has a CanExecute check, so both buttons stay enabled and the empty
            // check happens inside the handler.
            SendCodeNumberCommand = new RelayCommand(OnSendCodeNumberCommandAction);
            CancelCommand = new RelayCommand(OnCancelCommandAction);

            WindowTitle = MylifeTranslationDesigner.GetString("BluetoothPasskey");

        }

        public string TextField
        {
            get
            {
                // The label is the translated window title with a trailing colon.
                return MylifeTranslationDesigner.GetString("BluetoothPasskey") + ":";
            }
        }

        public string WindowTitle
        {
            get { return mtWindowTitle; }
            set { Set(() => WindowTitle, ref mtWindowTitle, value); }
        }

        private void OnSendCodeNumberCommandAction()
        {
            // An empty or whitespace-only entry is silently ignored and the dialog stays open.
            if (string.IsNullOrWhiteSpace(BluetoothNumber))
            {
                return;
            }

            // close
            SerialNumberSelectedAction(BluetoothNumber);
        }

        private void OnCancelCommandAction()
        {
            // CancelAction is called without a null check, so the view must assign it first.
            CancelAction();
        }

        private bool IsFieldNotEmpty()
        {
            if (string.IsNullOrWhiteSpace(BluetoothNumber))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

}
