/*
 * Handles the "distributors" entry of a distributor archive, turning lists of
 * cValrolinDistributorDTO into JSON and back. The only version is "1_0", and both tables map it to
 * the _1_0 methods, so reading and writing use one format. The base class reaches these tables
 * through the overridden map properties.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    public class cZipEntryDistributor : aZipEntry<cValrolinDistributorDTO, cZipArchiveDistributors>
    {
#region VERSIONING

        private const string VERSION_1_0 = "1_0";

#endregion

        #region ENTITY_METADATA

        public override string ZipEntryPrefix => "distributors";

        /// <summary>
        /// Same constant as the single table key, so the latest version always finds its serializer
        /// and deserializer.
        /// </summary>
        public override string LatestVersion => VERSION_1_0;

        #endregion ENTITY_METADATA

        #region (DE|)SERIALIZERS

        protected override Dictionary<string, DeserializerFunction> DeserializerMap => moDeserializers;

        protected override Dictionary<string, SerializerFunction> SerializerMap => moSerializers;

        /// <summary>
        /// Adding another version means adding a key here and in moSerializers; a repeated key
        /// would throw ArgumentException when the entry is constructed.
        /// </summary>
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

        #endregion (DE|)SERIALIZERS

        #region CONSTRUCTORS

        /// <summary>
        /// No patient id is taken, so the base is built from the archive alone.
        /// </summary>
        public cZipEntryDistributor(aZipArchive<cZipArchiveDistributors> poArchive) : base(poArchive)
        {
        }

        #endregion CONSTRUCTORS

#region (DE|)SERIALIZATIONS IMPLEMENTATION

        /// <summary>
        /// Serializes the DTOs to a V1.0 compliant JSON string
        /// </summary>
        protected static string Serialize_1_0(IEnumerable<cValrolinDistributorDTO> poList, string ptCurrentVersion)
        {
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes a V1.0 compliant JSON string to a list of DTOs
        /// </summary>
        protected static List<cValrolinDistributorDTO> Deserialize_1_0(string ptJSONData)
        {
            // The result type must stay List<cValrolinDistributorDTO> to fit the table's
            // DeserializerFunction.
            return ptJSONData.JsonDeserialize<List<cValrolinDistributorDTO>>();
        }

#endregion
    }
}
