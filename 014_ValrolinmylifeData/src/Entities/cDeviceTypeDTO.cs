using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// The data transfer object for a device type.
    /// </summary>
    public class cDeviceTypeDTO : cDataTransferObjectBase
    {
        #region properties

        /// <summary>
        /// Device type id.
        /// </summary>
        [DataMember(Name = nameof(DeviceTypeId), IsRequired = true)]
        public int DeviceTypeId { get; set; }

        /// <summary>
        /// The mapped SIDiary id.
        /// </summary>
        [DataMember(Name = nameof(SIDiaryDeviceTypeMappingId), IsRequired = true)]
        public string SIDiaryDeviceTypeMappingId { get; set; }

        /// <summary>
        /// Type.
        /// </summary>
        [DataMember(Name = nameof(Type), IsRequired = true)]
        public string Type { get; set; }

        /// <summary>
        /// Name.
        /// </summary>
        [DataMember(Name = nameof(Name), IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Manufacturer.
        /// </summary>
        [DataMember(Name = nameof(Manufacturer), IsRequired = true)]
        public string Manufacturer { get; set; }

        #endregion properties

        #region public methods

        /// <summary>
        /// Compare two <see cref="cDeviceTypeDTO"/> objects.
        /// </summary>
        /// <param name="poDevice1"><see cref="cDeviceTypeDTO"/> object to compare.</param>
        /// <param name="poDevice2"><see cref="cDeviceTypeDTO"/> object to compare.</param>
        /// <returns>True, if the two values are equal, otherwise false.</returns>
        public static bool ObjectsAreEqual(cDeviceTypeDTO poDevice1, cDeviceTypeDTO poDevice2)
        {
            // The same instance, or both null, counts as equal.
            if (poDevice1 == poDevice2)
            {
                return true;
            }
            // Exactly one null is never equal to a real object.
            if ((poDevice1 == null) || (poDevice2 == null))
            {
                return false;
            }

            // All five mapped members must match. The string members use ordinal comparison, so
            // differences in case make the objects unequal. Null equals null, but null never
            // equals an empty string.
            return (poDevice1.DeviceTypeId == poDevice2.DeviceTypeId)
                && string.Equals(poDevice1.SIDiaryDeviceTypeMappingId, poDevice2.SIDiaryDeviceTypeMappingId)
                && poDevice1.Type == poDevice2.Type
                && poDevice1.Name == poDevice2.Name
                && poDevice1.Manufacturer == poDevice2.Manufacturer;
        }

        #endregion public methods
    }
}
