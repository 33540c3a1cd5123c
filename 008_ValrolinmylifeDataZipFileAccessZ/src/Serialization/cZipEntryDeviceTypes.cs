/*
 * Serializes lists of cDeviceTypeDTO for the "device_types" entry of a device-type archive, in a
 * single format keyed "1_0". Each table has exactly one entry, so a version string other than
 * "1_0" finds no match in either dictionary. Serialize_1_0 and Deserialize_1_0 are the only
 * methods registered.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    /// <summary>
    ///     v1.2 of the app needs new DEVICETYPE file
    /// </summary>
    public class cZipEntryDeviceTypes : aZipEntry<cDeviceTypeDTO, cZipArchiveDeviceType>
    {
#region VERSIONING

        private const string VERSION_1_0 = "1_0";

#endregion

        #region ENTITY_METADATA

        public override string ZipEntryPrefix => "device_types";

        /// <summary>
        /// LatestVersion and the only key of both tables are the same constant, so the reported
        /// latest version always has a reader and a writer.
        /// </summary>
        public override string LatestVersion => VERSION_1_0;

        #endregion ENTITY_METADATA

        #region (DE|)SERIALIZERS

        protected override Dictionary<string, DeserializerFunction> DeserializerMap => moDeserializers;

        protected override Dictionary<string, SerializerFunction> SerializerMap => moSerializers;

        private Dictionary<string, DeserializerFunction> moDeserializers =
            new Dictionary<string, DeserializerFunction>()
            {
                { VERSION_1_0, Deserialize_1_0 },
            };

        private Dictionary<string, SerializerFunction> moSerializers =
            new Dictionary<string, SerializerFunction>()
            {
                { VERSION_1_0, Serialize_1_0 },
            };

#endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Only the archive is passed to the base; unlike the device mapping and readout entries,
        /// no patient id is given.
        /// </summary>
        public cZipEntryDeviceTypes(aZipArchive<cZipArchiveDeviceType> poArchive) : base(poArchive)
        {
        }

        #endregion CONSTRUCTORS

        #region (DE|)SERIALIZATIONS IMPLEMENTATION

        /// <summary>
        /// Serializes the DTOs to a V1.0 compliant JSON string
        /// </summary>
        protected static string Serialize_1_0(IEnumerable<cDeviceTypeDTO> poList, string ptCurrentVersion)
        {
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes a V1.0 compliant JSON string to a list of DTOs
        /// </summary>
        protected static List<cDeviceTypeDTO> Deserialize_1_0(string ptJSONData)
        {
            // Expects the whole entry text to hold a list of device types, not one object.
            return ptJSONData.JsonDeserialize<List<cDeviceTypeDTO>>();
        }

#endregion
    }
}
