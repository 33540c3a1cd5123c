/*
 * Adds a time delta, a version and a 1.5 pump settings block to the 1.0 device upload. Its
 * ObjectsAreEqual hides the 1.0 one when both arguments have the 1.5 type. It repeats the 1.0
 * checks and then also requires TimeDeltaInSeconds and Version to match.
 */
using System.Runtime.Serialization;
using Valrolin.mylife.Data.Entities._1_0;

namespace Valrolin.mylife.Data.Entities._1_5
{
    public class cDeviceUploadDTO : _1_0.cDeviceUploadDTO
    {
        #region Public Properties

        [DataMember(Name = "TimeDeltaInSeconds")]
        public long TimeDeltaInSeconds { get; set; }

        [DataMember(Name = "Version")]
        public string Version { get; set; }

        /// <summary>
        /// Written under "YpsopumpSettings15" next to the inherited member written as
        /// "YpsopumpSettings", so both blocks can travel in one upload without a key clash.
        /// </summary>
        [DataMember(Name = "YpsopumpSettings15")]
        public cYpsopumpSettingsDTO15 YpsopumpSettings15 { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Null handling matches 1.0: same reference or both null gives true, one null gives false.
        /// The inherited checks are copied here rather than delegated to the base method. A field
        /// added to the 1.0 comparison therefore has to be added here as well.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceUploadDTO poDeviceUpload1, cDeviceUploadDTO poDeviceUpload2)
        {
            if (ReferenceEquals(poDeviceUpload1, poDeviceUpload2))
            {
                return true;
            }

            if (poDeviceUpload1 == null || poDeviceUpload2 == null)
            {
                return false;
            }

            return poDeviceUpload1.Id == poDeviceUpload2.Id &&
                   poDeviceUpload1.DeviceSerialNumber == poDeviceUpload2.DeviceSerialNumber &&
                   poDeviceUpload1.ActiveBasalProgramName == poDeviceUpload2.ActiveBasalProgramName &&
                   cBasalProgramDTO.ObjectsAreEqual(poDeviceUpload1.BasalPrograms, poDeviceUpload2.BasalPrograms) &&
                   poDeviceUpload1.PatientId == poDeviceUpload2.PatientId &&
                   poDeviceUpload1.UploadDateTime == poDeviceUpload2.UploadDateTime &&
                   poDeviceUpload1.DeviceName == poDeviceUpload2.DeviceName &&
                   poDeviceUpload1.DeviceTypeId == poDeviceUpload2.DeviceTypeId &&
                   cOmnipodSettingsDTO.ObjectsAreEqual(poDeviceUpload1.OmnipodSettings, poDeviceUpload2.OmnipodSettings) &&
                   cYpsopumpSettingsDTO.ObjectsAreEqual(poDeviceUpload1.YpsopumpSettings11, poDeviceUpload2.YpsopumpSettings11) &&
                   poDeviceUpload1.TimeDeltaInSeconds == poDeviceUpload2.TimeDeltaInSeconds &&
                   poDeviceUpload1.Version == poDeviceUpload2.Version
                   ;
        }

        #endregion
    }
}
