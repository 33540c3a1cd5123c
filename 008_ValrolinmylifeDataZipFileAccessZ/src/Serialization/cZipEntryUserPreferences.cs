/*
 * Stores user preferences as a JSON list of cUserPreferencesDTO in a user-preferences archive,
 * under the entry prefix "settings" rather than a name taken from the class. A single version
 * "1_0" is registered, and both tables map it to Serialize_1_0 and Deserialize_1_0. The base class
 * uses the prefix and these tables through the overridden properties.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    /// <summary>
    ///     The version is planned only to be used from version 1.1 onwards
    /// </summary>
    public class cZipEntryUserPreferences : aZipEntry<cUserPreferencesDTO, cZipArchiveUserPreferences>
    {
#region VERSIONING

        private const string VERSION_1_0 = "1_0";

#endregion

        #region ENTITY_METADATA

        /// <summary>
        /// The prefix is "settings", so anything that looks up this entry by name must use that
        /// string.
        /// </summary>
        public override string ZipEntryPrefix => "settings";

        /// <summary>
        /// "1_0" is both the latest version and the only key in each table.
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

        /// <summary>
        /// Each entry object builds this table through a collection initializer, so a repeated key
        /// would throw ArgumentException when the object is constructed.
        /// </summary>
        private Dictionary<string, SerializerFunction> moSerializers =
            new Dictionary<string, SerializerFunction>()
            {
                { VERSION_1_0, Serialize_1_0 },
            };

#endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Built from the archive alone; no patient id reaches the base here.
        /// </summary>
        public cZipEntryUserPreferences(aZipArchive<cZipArchiveUserPreferences> poArchive) : base(poArchive)
        {
        }

        #endregion CONSTRUCTORS

        #region (DE|)SERIALIZERS IMPLEMENTATIONS

        /// <summary>
        /// Serializes the DTOs to a V1.0 compliant JSON string
        /// </summary>
        protected static string Serialize_1_0(IEnumerable<cUserPreferencesDTO> poList, string ptCurrentVersion)
        {
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes a V1.0 compliant JSON string to a list of DTOs
        /// </summary>
        protected static List<cUserPreferencesDTO> Deserialize_1_0(string ptJSONData)
        {
            // Reads the entry text as a list, so preferences come back as a collection even when
            // there is only one set.
            return ptJSONData.JsonDeserialize<List<cUserPreferencesDTO>>();
        }

        #endregion (DE|)SERIALIZERS IMPLEMENTATIONS
    }
}
