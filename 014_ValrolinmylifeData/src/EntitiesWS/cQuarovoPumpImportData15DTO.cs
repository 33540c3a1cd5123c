/*
 * Bundles raw pump import payloads as byte arrays: jagged arrays for alerts, events, system
 * entries and settings, and flat arrays for the versions, date, time and serial number.
 */
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
    public class cQuarovoPumpImportData15DTO : cDataTransferObjectBase
    {
        public cQuarovoPumpImportData15DTO() { }

        /// <summary>
        /// Copies property by property, assigning array references, so the new object shares every
        /// array with poData; a null poData throws NullReferenceException.
        /// </summary>
        public cQuarovoPumpImportData15DTO(cQuarovoPumpImportData15DTO poData)
        {
            Alerts = poData.Alerts;
            Events = poData.Events;
            MasterSoftwareVersion = poData.MasterSoftwareVersion;
            SerialNumber = poData.SerialNumber;
            Settings = poData.Settings;
            SupervisorSoftwareVersion = poData.SupervisorSoftwareVersion;
            SystemDate = poData.SystemDate;
            SystemEntries = poData.SystemEntries;
            SystemTime = poData.SystemTime;
        }

        public byte[][] Alerts { get; set; }

        public byte[][] Events { get; set; }

        public byte[][] SystemEntries { get; set; }

        public byte[][] Settings { get; set; }

        public byte[] MasterSoftwareVersion { get; set; }

        public byte[] SupervisorSoftwareVersion { get; set; }

        public byte[] SystemDate { get; set; }

        public byte[] SystemTime { get; set; }

        public byte[] SerialNumber { get; set; }
    }
}
