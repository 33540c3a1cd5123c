/*
 * Describes one device upload for a patient: its basal programs, serial number, active program
 * name, upload time and optional pump-specific settings blocks. It also decides whether two
 * uploads match. ObjectsAreEqual first handles reference identity and nulls. It then compares
 * scalar fields directly and passes the basal program list and each settings block to the
 * ObjectsAreEqual of that block's own DTO type. Because the chain uses &&, it stops at the first
 * mismatch.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities._1_0
{
    public class cDeviceUploadDTO : cDataTransferObjectBase
    {
        #region Public Properties

        [DataMember(Name = "Id", IsRequired = true)]
        public Guid Id { get; set; }

        [DataMember(Name = "PatientId", IsRequired = true)]
        public Guid PatientId { get; set; }

        [DataMember(Name = "BasalPrograms", IsRequired = true)]
        public List<cBasalProgramDTO> BasalPrograms { get; set; }

        [DataMember(Name = "DeviceName", IsRequired = true)]
        public string DeviceName { get; set; }

        /// <summary>
        /// DeviceTypeId is not marked IsRequired, so input that lacks it still deserializes and
        /// leaves the int at its default.
        /// </summary>
        [DataMember(Name = "DeviceTypeId")]
        public int DeviceTypeId { get; set; }

        [DataMember(Name = "DeviceSerialNumber", IsRequired = true)]
        public string DeviceSerialNumber { get; set; }

        [DataMember(Name = "ActiveBasalProgramName", IsRequired = true)]
        public string ActiveBasalProgramName { get; set; }

        [DataMember(Name = "UploadDateTime", IsRequired = true)]
        public long UploadDateTime { get; set; }

        [DataMember(Name = "OmnipodSettings")]
        public cOmnipodSettingsDTO OmnipodSettings { get; set; }

        /// <summary>
        /// This member is written under the name "YpsopumpSettings" rather than the property name
        /// YpsopumpSettings11. Renaming the property keeps the serialized key, but changing Name
        /// breaks existing data.
        /// </summary>
        [DataMember(Name = "YpsopumpSettings")]
        public cYpsopumpSettingsDTO11 YpsopumpSettings11 { get; set; }
    
        #endregion

        #region Public Methods

        /// <summary>
        /// Same reference, including both null, returns true; exactly one null returns false. The
        /// nested list and settings comparisons run only once every field before them in the chain
        /// has matched. They receive the nested values as they are, which can be null, for example
        /// an upload without OmnipodSettings.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceUploadDTO poDeviceUpload1, cDeviceUploadDTO poDeviceUpload2)
        {
            if(ReferenceEquals(poDeviceUpload1, poDeviceUpload2))
            {
                return true;
            }

            if(poDeviceUpload1 == null || poDeviceUpload2 == null)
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
                   cYpsopumpSettingsDTO.ObjectsAreEqual(poDeviceUpload1.YpsopumpSettings11, poDeviceUpload2.YpsopumpSettings11)
                   ;      
        }

        #endregion
    }
}
