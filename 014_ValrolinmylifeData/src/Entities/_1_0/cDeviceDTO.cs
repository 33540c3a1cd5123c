/*
 * Holds one device assigned to a patient for serialization, and compares devices by value. The
 * instance Equals checks the seven properties itself. The static ObjectsAreEqual overloads send a
 * single pair to the base's ReferenceAndContentEquals, and send arrays to the base's element-wise
 * helper, with the single-device comparison passed in as the comparer.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities._1_0
{
    public class cDeviceDTO : cDataTransferObjectBase, IEquatable<cDeviceDTO>
    {
        #region Public Properties

        [DataMember(Name = "DeviceId", IsRequired = true)]
        public Guid DeviceId { get; set; }

        [DataMember(Name = "DeviceTypeId", IsRequired = true)]
        public int DeviceTypeId { get; set; }

        [DataMember(Name = "SerialNumber", IsRequired = true)]
        public string SerialNumber { get; set; }

        [DataMember(Name = "PatientId", IsRequired = true)]
        public Guid PatientId { get; set; }

        [DataMember(Name = "AddDate", IsRequired = true)]
        public long  AddDate { get; set; }

        [DataMember(Name = "RemoveDate")]
        public long?  RemoveDate { get; set; }

        [DataMember(Name = "LastDeviceImportId")]
        public Guid? LastDeviceImportId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// A single pair is compared by passing both references to the inherited
        /// ReferenceAndContentEquals.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceDTO poDevice1, cDeviceDTO poDevice2)
        {
            return ReferenceAndContentEquals(poDevice1, poDevice2);
        }

        public static bool ObjectsAreEqual(cDeviceDTO[] paDevices1, cDeviceDTO[] paDevices2)
        {
            // The method group ObjectsAreEqual is passed to the inherited array helper as the
            // comparer used for the elements.
            return ObjectsAreEqual(paDevices1, paDevices2, ObjectsAreEqual);
        }

        /// <summary>
        /// Returns false for a null argument before any property is read. Otherwise all seven
        /// properties must match. Strings compare by content. The nullable RemoveDate and
        /// LastDeviceImportId use lifted equality: two records whose RemoveDate is null (and whose
        /// other fields are equal) are equal, but a null RemoveDate against 0 is not.
        /// </summary>
        public bool Equals(cDeviceDTO poDeviceDTO)
        {
            return poDeviceDTO != null &&
                   AddDate == poDeviceDTO.AddDate &&
                   DeviceId == poDeviceDTO.DeviceId &&
                   DeviceTypeId == poDeviceDTO.DeviceTypeId &&
                   PatientId == poDeviceDTO.PatientId &&
                   RemoveDate == poDeviceDTO.RemoveDate &&
                   SerialNumber == poDeviceDTO.SerialNumber &&
                   LastDeviceImportId == poDeviceDTO.LastDeviceImportId
                   ;
        }

        #endregion
    }
}
