/*
 * Extends the _1_5 device record with three optional service version strings. Equality combines
 * the inherited comparison with those strings, for single devices and for arrays.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cDeviceDTO : _1_5.cDeviceDTO, IEquatable<cDeviceDTO>
    {
        [DataMember(Name = nameof(PumpBaseServiceVersion), IsRequired = false)]
        public string PumpBaseServiceVersion { get; set; }

        [DataMember(Name = nameof(SettingsServiceVersion), IsRequired = false)]
        public string SettingsServiceVersion { get; set; }

        [DataMember(Name = nameof(HistoryServiceVersion), IsRequired = false)]
        public string HistoryServiceVersion { get; set; }

        /// <summary>
        /// ReferenceAndContentEquals filters out identical and null pairs before calling Equals, so
        /// Equals never receives null on this path.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceDTO poDevice1, cDeviceDTO poDevice2)
        {
            return ReferenceAndContentEquals(poDevice1, poDevice2);
        }

        public static bool ObjectsAreEqual(cDeviceDTO[] paDevices1, cDeviceDTO[] paDevices2)
        {
            // The method group resolves to the single-device overload, so the arrays must match in
            // length and order, element by element.
            return ObjectsAreEqual(paDevices1, paDevices2, ObjectsAreEqual);
        }
        
        public bool Equals(cDeviceDTO poDeviceDTO)
        {
            // Evaluates the base comparison first and stops there on any difference; the version
            // strings are compared ordinally.
            return base.Equals(poDeviceDTO) && PumpBaseServiceVersion == poDeviceDTO.PumpBaseServiceVersion
                         && SettingsServiceVersion == poDeviceDTO.SettingsServiceVersion
                         && HistoryServiceVersion == poDeviceDTO.HistoryServiceVersion;
        }
    }
}
