/*
 * Asks a native BLE library for connected devices, reads each one from a shared byte buffer as a
 * 12-character ASCII entry, and broadcasts one discovery message per device through the default
 * messenger. StartDeviceQuery runs this once, synchronously; StopDeviceQuery does nothing.
 */
using Valrolin.mylife.Client.DeviceImport.Models.Messages;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valrolin.mylife.Client.DeviceImport.QuarovoPump
{
    public class cBleDllDeviceQuery : iQuarovoPumpDeviceQuery
    {
        /// <summary>
        /// Reused by every query, so each call overwrites the entries of the previous one.
        /// </summary>
        readonly byte[] maBuffer = new byte[8096];

        [DllImport("BLE.dll", EntryPoint = "getConnectedDevices")]
        static extern int getConnectedDevices([MarshalAs(UnmanagedType.LPArray)] Byte[] buffer);

        public bool StartDeviceQuery()
        {
            return DiscoverDevices();
        }
        public void StopDeviceQuery()
        {
        }

        /// <summary> 
        /// discover BLE devices - use "getConnectedDevices" method from DLL
        /// </summary> 
        private bool DiscoverDevices()
        {
            int lcDevices;
            try
            {
                lcDevices = getConnectedDevices(maBuffer);
            }
            catch
            {
                // Any exception from the native call counts as a failed query, the same as finding
                // zero devices.
                return false;
            }

            if (lcDevices <= 0)
            {
                return false;
            }

            for (int liWork = 0; liWork <= lcDevices - 1; liWork++)
            {
                GetDeviceCharacteristics(liWork, out var lcMacAddress, out var piSerialNo);

                var loMsg = new cQuarovoPumpDiscoveryMessage(lcMacAddress, piSerialNo);
                Messenger.Default.Send(loMsg);
            }

            return true;
        }

        private void GetDeviceCharacteristics(int piIdx, out string ptMacAddress, out int piSerialNo)
        {
            // Device i sits at bytes i*12 to i*12+11, so index 2 reads bytes 24 to 35.
            ptMacAddress = Encoding.ASCII.GetString(maBuffer, piIdx * 12, 12);

            // The last six characters are parsed as hex and 10000000 is added, so "00000A" gives
            // 10000010.
            piSerialNo = Convert.ToInt32(ptMacAddress.Substring(6, 6), 16) + 10000000;
        }
    }
}
