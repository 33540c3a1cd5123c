/*
 * Extends the _1_5 device upload with a newer pump settings record and three service version
 * strings. Two uploads are compared field by field, and nested settings and basal programs are
 * delegated to their own types' ObjectsAreEqual.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cDeviceUploadDTO : _1_5.cDeviceUploadDTO
    {
        /// <summary>
        /// Serialized under the name YpsopumpSettings151.
        /// </summary>
        [DataMember(Name = nameof(YpsopumpSettings151))]
        public cYpsopumpSettingsDTO151 YpsopumpSettings151 { get; set; }

        [DataMember(Name = nameof(PumpBaseServiceVersion))]
        public string PumpBaseServiceVersion { get; set; }

        [DataMember(Name = nameof(SettingsServiceVersion))]
        public string SettingsServiceVersion { get; set; }

        [DataMember(Name = nameof(HistoryServiceVersion))]
        public string HistoryServiceVersion { get; set; }

        /// <summary>
        /// Identical references or two nulls give true, and one null gives false, before any field
        /// is read.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceUploadDTO poDeviceUpload1, cDeviceUploadDTO poDeviceUpload2)
        {
            if (poDeviceUpload1 == poDeviceUpload2) return true;
            if (poDeviceUpload1 == null || poDeviceUpload2 == null) return false;

            // The && chain stops at the first differing field, and strings compare ordinally.
            // cYpsopumpSettingsDTO151 declares no comparer of its own, so that call reaches the
            // inherited settings comparer, and the members it adds are not compared.
            return
                poDeviceUpload1.Id == poDeviceUpload2.Id &&
                poDeviceUpload1.DeviceSerialNumber == poDeviceUpload2.DeviceSerialNumber &&
                poDeviceUpload1.ActiveBasalProgramName == poDeviceUpload2.ActiveBasalProgramName &&
                cBasalProgramDTO.ObjectsAreEqual(poDeviceUpload1.BasalPrograms, poDeviceUpload2.BasalPrograms) &&
                poDeviceUpload1.PatientId == poDeviceUpload2.PatientId &&
                poDeviceUpload1.UploadDateTime == poDeviceUpload2.UploadDateTime &&
                poDeviceUpload1.DeviceName == poDeviceUpload2.DeviceName &&
                poDeviceUpload1.DeviceTypeId == poDeviceUpload2.DeviceTypeId &&
                cOmnipodSettingsDTO.ObjectsAreEqual(poDeviceUpload1.OmnipodSettings, poDeviceUpload2.OmnipodSettings) &&
                cYpsopumpSettingsDTO.ObjectsAreEqual(poDeviceUpload1.YpsopumpSettings11, poDeviceUpload2.YpsopumpSettings11) &&
                cYpsopumpSettingsDTO.ObjectsAreEqual(poDeviceUpload1.YpsopumpSettings15, poDeviceUpload2.YpsopumpSettings15) &&
                cYpsopumpSettingsDTO151.ObjectsAreEqual(poDeviceUpload1.YpsopumpSettings151, poDeviceUpload2.YpsopumpSettings151) &&
                poDeviceUpload1.TimeDeltaInSeconds == poDeviceUpload2.TimeDeltaInSeconds &&
                poDeviceUpload1.Version == poDeviceUpload2.Version &&
                poDeviceUpload1.PumpBaseServiceVersion == poDeviceUpload2.PumpBaseServiceVersion &&
                poDeviceUpload1.SettingsServiceVersion == poDeviceUpload2.SettingsServiceVersion &&
                poDeviceUpload1.HistoryServiceVersion == poDeviceUpload2.HistoryServiceVersion;
        }
    }
}
