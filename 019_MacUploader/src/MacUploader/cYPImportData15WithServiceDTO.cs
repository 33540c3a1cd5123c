using MacUploader;

namespace MacUploader
{
    /**
     * Pump import data transfer object class with service versions.
     */
    public class cYPImportData15WithServiceDTO : cQuarovoPumpImportData15DTO
    {
        /// <summary>
        /// Raw bytes, unlike the string service versions on cDeviceDTO.
        /// </summary>
        public byte[] PumpBaseServiceVersion { get; set; }

        public byte[] SettingsServiceVersion { get; set; }

        public byte[] HistoryServiceVersion { get; set; }
    }
}
