/*
 * Holds raw bytes for one import: one byte array per alert, event, system entry and setting entry,
 * plus single arrays for two software versions, system date, time and serial number.
 */
namespace MacUploader
{
    public class cQuarovoPumpImportData15DTO : cDataTransferObjectBase
    {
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
