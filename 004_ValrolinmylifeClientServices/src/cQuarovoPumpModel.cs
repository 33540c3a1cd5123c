/*
 * Identifies a pump by serial number and MAC address, with a placeholder text when no address is
 * given. It builds its display name from the serial number.
 */
using System;

namespace Valrolin.mylife.Client.Services
{
    public class cQuarovoPumpModel
    {
        public string DeviceNameAndSerial
        {
            // The name is rebuilt on every read from the current SerialNumber.
            get { return "QuarovoPump " + SerialNumber.ToString(); }
        }

        public int SerialNumber { get; private set; }
        public string MacAddress { get; private set; }

        public cQuarovoPumpModel(int piSerialNumber, string ptMacAddress = "noMacAddress")
        {
            SerialNumber = piSerialNumber;
            MacAddress = ptMacAddress;
            // Each instance gets a new random Guid, so two models with the same serial number
            // still have different IDs.
            ID = Guid.NewGuid();
        }

        private Guid ID
        {
            get;
        }
    }
}
