/*
 * Extends the 1.0 device record with Active and Version and widens equality so it covers both.
 */
using System;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.Entities._1_0;

namespace Valrolin.mylife.Data.Entities._1_5
{
    public class cDeviceDTO : _1_0.cDeviceDTO, IEquatable<cDeviceDTO>
    {
        #region Public Properties

        [DataMember(Name = "Active", IsRequired = false)]
        public bool Active { get; set; }

        [DataMember(Name = "Version", IsRequired = false)]
        public string Version { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Hides the 1.0 static for 1.5-typed arguments and likewise passes the pair to
        /// ReferenceAndContentEquals.
        /// </summary>
        public static bool ObjectsAreEqual(cDeviceDTO poDevice1, cDeviceDTO poDevice2)
        {
            return ReferenceAndContentEquals(poDevice1, poDevice2);
        }

        public static bool ObjectsAreEqual(cDeviceDTO[] paDevices1, cDeviceDTO[] paDevices2)
        {
            return ObjectsAreEqual(paDevices1, paDevices2, ObjectsAreEqual);
        }

        public bool Equals(cDeviceDTO poDeviceDTO)
        {
            // base.Equals returns false for null before poDeviceDTO.Active is read, so the &&
            // chain never dereferences null. A call made with a 1.0-typed argument binds to the
            // base overload and compares only the 1.0 fields.
            return base.Equals(poDeviceDTO) && Active == poDeviceDTO.Active && Version == poDeviceDTO.Version;
        }

        #endregion Public Methods
    }
}
