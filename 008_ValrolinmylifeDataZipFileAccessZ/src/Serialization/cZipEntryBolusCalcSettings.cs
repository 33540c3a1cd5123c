using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
    public class cZipEntryBolusCalcSettings : aZipEntry<cBoluscalcSettingsDTO, cZipArchiveProfile>
    {
#region VERSIONING

        // User preferences introduced with v.1.5.0, so before we call it 1.0 only here.
        private const string VERSION_1_0 = "1_0";

        // 1.5.0 of the mobile app we have to distinguish between scenarios:
        // - existing customer got an update to v.1.5.0, so we get 1.0
        // - existing customer got an update to v.1.5.x higher than 0, so we get 1.5
        // - existing customer installs his first version of the app, so we should get 1.5
        private const string VERSION_1_5 = "1_5";
        private const string VERSION_1_6 = "1_6";
        /// <summary>
        /// The latest version, and also the target that GetZipEntryVersion falls back to for any
        /// version it does not recognise.
        /// </summary>
        private const string VERSION_1_7 = "1_7"; // new version with correction bolus and updated user settings

        #endregion

        #region ENTITY_METADATA

        public override string ZipEntryPrefix => "boluscalc_settings";

        public override string LatestVersion => VERSION_1_7;

        #endregion ENTITY_METADATA

        #region (DE|)SERIALIZERS

        protected override Dictionary<string, DeserializerFunction> DeserializerMap => moDeserializers;

        protected override Dictionary<string, SerializerFunction> SerializerMap => moSerializers;

        /// <summary>
        /// VERSION_1_6 has no entry here, so its data must be redirected by GetZipEntryVersion
        /// before the lookup; all three keys share one deserializer.
        /// </summary>
        private Dictionary<string, DeserializerFunction> moDeserializers =
            new Dictionary<string, DeserializerFunction>()
            {
                { VERSION_1_0, Deserialize },
                { VERSION_1_5, Deserialize },
                { VERSION_1_7, Deserialize },
            };

        /// <summary>
        /// Keys must match the deserializer map so that a version readable here can also be written
        /// back.
        /// </summary>
        private Dictionary<string, SerializerFunction> moSerializers =
            new Dictionary<string, SerializerFunction>()
            {
                { VERSION_1_0, Serialize },
                { VERSION_1_5, Serialize },
                { VERSION_1_7, Serialize },
            };

        #endregion (DE|)SERIALIZERS

        #region CONSTRUCTORS

        public cZipEntryBolusCalcSettings(aZipArchive<cZipArchiveProfile> poArchive, Guid poPatientId) : base(poArchive, poPatientId)
        {
        }

        #endregion CONSTRUCTORS

        /// <summary>
        /// Normalises a stored version to a key of both maps. For example "1_6" gives "1_5", while
        /// "1_8", an empty string or null gives "1_7".
        /// </summary>
        protected override string GetZipEntryVersion(string ptVersion)
        {
            switch (ptVersion)
            {
                // V_1_0 still valid
                case VERSION_1_0:
                    return VERSION_1_0;

                // V_1_5 and V_1_6 redirect to 1.5
                case VERSION_1_5:
                // Grouped with 1_5 because VERSION_1_6 is not a key in either map.
                case VERSION_1_6:
                    return VERSION_1_5;

                // V_1_7 or higher
                default:
                    return VERSION_1_7;
            }
        }

#region (DE|)SERIALIZATIONS

        /// <summary>
        /// Serializes the DTOs to a current version compliant JSON string
        /// </summary>
        protected static string Serialize(IEnumerable<cBoluscalcSettingsDTO> poList, string ptCurrentVersion)
        {
            // The same JSON shape is written for every version; ptCurrentVersion is ignored.
            return poList.JsonSerialize();
        }

        /// <summary>
        /// Deserializes the JSON string to a list of DTOs
        /// </summary>
        protected static List<cBoluscalcSettingsDTO> Deserialize(string ptJSONData)
        {
            return ptJSONData.JsonDeserialize<List<cBoluscalcSettingsDTO>>();
        }

#endregion

    }
}
