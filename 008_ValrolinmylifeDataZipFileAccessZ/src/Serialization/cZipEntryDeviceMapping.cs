/*
 * Converts the "devices" entry of a profile archive to and from a JSON list of cDeviceDTO. The
 * base class aZipEntry reaches the two version tables through the overridden DeserializerMap and
 * SerializerMap properties, and each table is keyed by a version string such as "1_6". All four
 * known versions point at the same pair of static methods, so the JSON layout is the same
 * whichever version label is used.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    public class cZipEntryDeviceMapping : aZipEntry<cDeviceDTO, cZipArchiveProfile>
    {
#region VERSIONING

        /// <summary>
        /// Keys are underscore strings and must match the table keys exactly, because a Dictionary
        /// with string keys compares them ordinally and case-sensitively.
        /// </summary>
        private const string VERSION_1_0 = "1_0";
        private const string VERSION_1_5 = "1_5";
        private const string VERSION_1_6 = "1_6";
        private const string VERSION_1_7 = "1_7";

        #endregion

        #region ENTITY_METADATA

        public override string ZipEntryPrefix => "devices";

        /// <summary>
        /// Names "1_7", which is a key in both tables, so the latest version can be read and
        /// written.
        /// </summary>
        public override string LatestVersion => VERSION_1_7;

        #endregion ENTITY_METADATA

        #region (DE|)SERIALIZERS

        protected override Dictionary<string, DeserializerFunction> DeserializerMap => moDeserializers;

        protected override Dictionary<string, SerializerFunction> SerializerMap => moSerializers;

        /// <summary>
        /// A collection initializer calls Add, so a repeated version key would throw
        /// ArgumentException as soon as an entry object is constructed; each instance builds its
        /// own table.
        /// </summary>
        private Dictionary<string, DeserializerFunction> moDeserializers =
            new Dictionary<string, DeserializerFunction>()
            {
                { VERSION_1_0, Deserialize },
                { VERSION_1_5, Deserialize },
                { VERSION_1_6, Deserialize },
                { VERSION_1_7, Deserialize },
            };

        private Dictionary<string, SerializerFunction> moSerializers =
            new Dictionary<string, SerializerFunction>()
            {
                { VERSION_1_0, Serialize },
                { VERSION_1_5, Serialize },
                { VERSION_1_6, Serialize },
                { VERSION_1_7, Serialize },
            };

        #endregion (DE|)SERIALIZERS

        #region CONSTRUCTORS

        public cZipEntryDeviceMapping(aZipArchive<cZipArchiveProfile> poArchive, Guid poPatient) : base(poArchive, poPatient)
        {
        }

        #endregion CONSTRUCTORS

#region (DE|)SERIALIZATIONS

        /// <summary>
        /// Serializes the DTOs to a current version compliant JSON string
        /// </summary>
        protected static string Serialize(IEnumerable<cDeviceDTO> poList, string ptCurrentVersion)
        {
            // Every serializer entry routes here, so the text written is the same for "1_0" and
            // "1_7" alike.
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes the JSON string to a list of DTOs
        /// </summary>
        protected static List<cDeviceDTO> Deserialize(string ptJSONData)
        {
            return ptJSONData.JsonDeserialize<List<cDeviceDTO>>();
        }

#endregion

    }
}
