/*
 * Reads and writes the "devicereadout" entry of a device-readout archive as a JSON list of
 * cDeviceUploadDTO, for the patient id handed to the base class. Both tables hold the same four
 * keys, "1_0", "1_5", "1_6" and "1_7", and every key points at the same Serialize and Deserialize.
 * LatestVersion reports "1_6", not "1_7", while data labelled "1_7" still resolves through both
 * tables.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    public class cZipEntryDeviceReadout : aZipEntry<cDeviceUploadDTO, cZipArchiveDeviceReadout>
    {
#region VERSIONING
        private const string VERSION_1_0 = "1_0";
        private const string VERSION_1_5 = "1_5";
        private const string VERSION_1_6 = "1_6";
        // security fix version
        private const string VERSION_1_7 = "1_7";

        #endregion
        #region ENTITY_METADATA

        public override string ZipEntryPrefix => "devicereadout";

        /// <summary>
        /// This is the label the entry reports as latest; it is a key in both tables, so it has a
        /// reader and a writer.
        /// </summary>
        public override string LatestVersion => VERSION_1_6;

        #endregion // ENTITY_METADATA

        #region (DE|)SERIALIZERS

        protected override Dictionary<string, DeserializerFunction> DeserializerMap => moDeserializers;

        protected override Dictionary<string, SerializerFunction> SerializerMap => moSerializers;

        /// <summary>
        /// The keys here match those in moSerializers one for one, so any version that can be read
        /// can also be written.
        /// </summary>
        private Dictionary<string, DeserializerFunction> moDeserializers =
            new Dictionary<string, DeserializerFunction>()
            {
                { VERSION_1_0, Deserialize },
                { VERSION_1_5, Deserialize },//Legacy deserializer format for devicereadout application
                { VERSION_1_6, Deserialize },
                { VERSION_1_7, Deserialize },
            };

        private Dictionary<string, SerializerFunction> moSerializers =
            new Dictionary<string, SerializerFunction>()
            {
                { VERSION_1_0, Serialize },
                //Currently there is no legacy serializer format for devicereadout application
                { VERSION_1_5, Serialize},
                { VERSION_1_6, Serialize},
                { VERSION_1_7, Serialize},
            };

        #endregion (DE|)SERIALIZERS

        #region CONSTRUCTORS

        /// <summary>
        /// The archive and patient id go to the base unchanged; the only other state this class
        /// holds is its two tables.
        /// </summary>
        public cZipEntryDeviceReadout(aZipArchive<cZipArchiveDeviceReadout> poArchive, Guid poPatient) : base(poArchive, poPatient)
        {
        }

        #endregion CONSTRUCTORS

        #region (DE|)SERIALIZATIONS

        /// <summary>
        /// Serializes the DTOs to a current version compliant JSON string
        /// </summary>
        protected static string Serialize(IEnumerable<cDeviceUploadDTO> poList, string ptCurrentVersion)
        {
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes the JSON string to a list of DTOs
        /// </summary>
        protected static List<cDeviceUploadDTO> Deserialize(string ptJSONData)
        {
            // The method must keep a signature that fits DeserializerFunction, or the table
            // initializer above stops compiling.
            return ptJSONData.JsonDeserialize<List<cDeviceUploadDTO>>();
        }
        #endregion
    }
}
