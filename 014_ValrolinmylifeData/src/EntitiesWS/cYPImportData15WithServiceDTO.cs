/*
 * Extends the pump import data with three byte-array service versions and adds constructors that
 * copy from either the base type or this type.
 */
namespace Valrolin.mylife.Data.EntitiesWS
{
    public class cYPImportData15WithServiceDTO : cQuarovoPumpImportData15DTO
    {
        public cYPImportData15WithServiceDTO() { }

        /// <summary>
        /// Copies only the base arrays, so the three service versions stay null.
        /// </summary>
        public cYPImportData15WithServiceDTO(cQuarovoPumpImportData15DTO poData) : base(poData) { }

        public cYPImportData15WithServiceDTO(cYPImportData15WithServiceDTO poData) : base(poData)
        {
            PumpBaseServiceVersion = poData.PumpBaseServiceVersion;
            HistoryServiceVersion = poData.HistoryServiceVersion;
            SettingsServiceVersion = poData.SettingsServiceVersion;
        }

        public byte[] PumpBaseServiceVersion { get; set; }

        public byte[] HistoryServiceVersion { get; set; }

        public byte[] SettingsServiceVersion { get; set; }
    }
}
