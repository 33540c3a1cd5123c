/*
 * Prepares the list of devices the user can import from and handles the choice. The constructor
 * logs its inputs, drops the first entry whose name contains "omnipod", sorts the rest by display
 * name, and then moves every entry whose name contains "valrolin" to the front while keeping their
 * sorted order. Choosing a device needs SelectedDevice to be set. USB and COM-port devices first
 * ask for a port through SerialPortSelectionRequest and cancel when none comes back. The outcome
 * goes back to the caller through CancelAction or DeviceSelectedAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cSelectDeviceTypeForDataImport : ViewModelBase
    {
        private cDeviceImportDorbetiaDevice moSelectedDevice;
        private string mtWindowTitle;

        /// <summary>
        /// Asked for a port number when the selected device needs one; returning null cancels the
        /// selection.
        /// </summary>
        public Func<int?> SerialPortSelectionRequest;

        public cSelectDeviceTypeForDataImport(List<cDeviceImportDorbetiaDevice> poSupportedOtherDeviceTypes,
            string ptOtherDeviceTypeImageDirectory)

        {
            try
            {
                // The log line reads Count and Capacity of the list; any exception there is logged
                // and the constructor carries on.
                aLogger.LogDebug(GetType(),
                    "cSelectDeviceTypeForDataImport  (List<cDeviceImportDorbetiaDevice> poSupportedOtherDeviceTypes ': count:" +
                    poSupportedOtherDeviceTypes.Count + "'  " + poSupportedOtherDeviceTypes.Capacity +
                    ",    ptOtherDeviceTypeImageDirectory : '" + ptOtherDeviceTypeImageDirectory + "'  )     ");
            }
            catch (Exception oException)
            {
                aLogger.LogException(this, oException);
            }

            WindowTitle = MylifeTranslationDesigner.GetString("SelectDeviceToImportFrom");

            // The same list instance as the argument, so the removal, sort and reordering below
            // also change the caller's list, and DeviceTypes refers to it too.
            List<cDeviceImportDorbetiaDevice> eDorbetiaSupportedDeviceTypes = poSupportedOtherDeviceTypes;

            // Name matching is case-insensitive through ToLower. Only the first matching entry is
            // removed; with no match, Remove is handed null.
            eDorbetiaSupportedDeviceTypes.Remove(eDorbetiaSupportedDeviceTypes.Where(x => x.DisplayName.ToLower().Contains("omnipod")).FirstOrDefault());

            DeviceTypes = eDorbetiaSupportedDeviceTypes;
            
            // Culture-aware comparison of display names; the reordering below keeps this order
            // within each group.
            DeviceTypes.Sort(
                delegate(cDeviceImportDorbetiaDevice item1, cDeviceImportDorbetiaDevice item2)
                {
                    return String.Compare(item1.DisplayName, item2.DisplayName);
                });

            IEnumerable<cDeviceImportDorbetiaDevice> eDorbetiaDevices =
                eDorbetiaSupportedDeviceTypes.Where(x => x.DisplayName.ToLower().Contains("valrolin"));
            // After the above sort to get Valrolin devices to the front of the list but in alphabetical order

            if (eDorbetiaDevices != null && eDorbetiaDevices.Any())
            {
                // The Where query above is deferred, so its matches are copied into a list here;
                // enumerating the query after RemoveAll would yield nothing.
                List<cDeviceImportDorbetiaDevice> eMoveTheseDorbetiaDevicesToTheTopOfTheList = new List<cDeviceImportDorbetiaDevice>();
                eMoveTheseDorbetiaDevicesToTheTopOfTheList.AddRange(eDorbetiaDevices);
                
                eDorbetiaSupportedDeviceTypes
                    .RemoveAll(
                        x => x.DisplayName.ToLower().Contains("valrolin"));

                // The moved devices keep their sorted order at the front. For example, after
                // sorting A, Valrolin X, Valrolin Y, Z, the list becomes Valrolin X, Valrolin Y, A, Z.
                eDorbetiaSupportedDeviceTypes.InsertRange(0, eMoveTheseDorbetiaDevicesToTheTopOfTheList);


            }

            OtherDeviceTypeImageDirectory = ptOtherDeviceTypeImageDirectory;

            CancelCommand = new RelayCommand(OnCancelAction, () => true);
            // The Select button is enabled only while a device is selected; the SelectedDevice
            // setter calls RaiseCanExecuteChanged so the button follows the selection.
            SelectDevice = new RelayCommand(OnSelectDeviceAction, GetDeviceSelectionEnabled);
        }

        public RelayCommand CancelCommand { get; set; }

        public RelayCommand SelectDevice { get; set; }

        public Action CancelAction { get; set; }

        public Action DeviceSelectedAction { get; set; }

        public List<cDeviceImportDorbetiaDevice> DeviceTypes { get; set; }

        public string OtherDeviceTypeImageDirectory { get; set; }

        public cDeviceImportDorbetiaDevice SelectedDevice
        {
            get => moSelectedDevice;
            set
            {
                Set(() => SelectedDevice, ref moSelectedDevice, value);
                SelectDevice.RaiseCanExecuteChanged();
            }
        }

        public int? SelectedPortNumber { get; set; }

        public string WindowTitle
        {
            get => mtWindowTitle;
            set => Set(() => WindowTitle, ref mtWindowTitle, value);
        }

        private bool GetDeviceSelectionEnabled()
        {
            return SelectedDevice != null;
        }

        private void OnCancelAction()
        {
            CancelAction();
        }

        private void OnSelectDeviceAction()
        {
            aLogger.LogDebug(GetType(), " Import button clicked, ");
            if (IsPortSelectionNeeded())
            {
                // A null answer means no port was chosen, so the whole selection is cancelled
                // instead of reporting a device.
                SelectedPortNumber = SerialPortSelectionRequest();
                if (!SelectedPortNumber.HasValue)
                {
                    CancelAction();
                    return;
                }
            }

            DeviceSelectedAction();
        }

        private bool IsPortSelectionNeeded()
        {
            // Only USB and COM-port connections need a port number; any other connection type goes
            // straight to DeviceSelectedAction.
            return SelectedDevice.ConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.USB
                   || SelectedDevice.ConnectionType == cDeviceImportDorbetiaDevice.eSDConnectionType.ComPort;
        }
    }
}
