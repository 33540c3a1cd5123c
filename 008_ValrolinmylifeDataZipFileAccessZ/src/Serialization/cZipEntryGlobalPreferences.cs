/*
 * Converts global preference records to and from JSON for the archive entry with prefix
 * "globalsettings". Unlike the patient-bound entries, the constructor passes only the archive to
 * the aZipEntry base, with no patient Guid. Format 1_0 is the sole key in both version maps and is
 * reported as the latest version.
 */
using System.Collections.Generic;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
  public class cZipEntryGlobalPreferences : aZipEntry<cGlobalPreferencesDTO, cZipArchiveGlobalPreferences>
  {
    private const string VERSION_1_0 = "1_0";

    public override string ZipEntryPrefix
    {
      get { return "globalsettings"; }
    }

    public override string LatestVersion
    {
      get { return VERSION_1_0; }
    }

    protected override Dictionary<string, DeserializerFunction> DeserializerMap
    {
      get { return moDeserializers; }
    }

    protected override Dictionary<string, SerializerFunction> SerializerMap
    {
      get { return moSerializers; }
    }

    #region Deserializer and Serializer Maps

    private Dictionary<string, DeserializerFunction> moDeserializers = new Dictionary<string, DeserializerFunction>
    {
      { VERSION_1_0, Deserialize_1_0 }
    };

    private Dictionary<string, SerializerFunction> moSerializers = new Dictionary<string, SerializerFunction>
    {
      { VERSION_1_0, Serialize_1_0 }
    };

    #endregion

    #region Constructor

    public cZipEntryGlobalPreferences(aZipArchive<cZipArchiveGlobalPreferences> poArchive) : base(poArchive)
    {
    }

    #endregion

    #region Serializers and Deserializers

    /// <summary>
    /// ptCurrentVersion is not used. The records go straight to JsonSerialize, with no checksum
    /// step.
    /// </summary>
    protected static string Serialize_1_0(IEnumerable<cGlobalPreferencesDTO> poList, string ptCurrentVersion)
    {
      return poList.JsonSerialize();
    }

    /// <summary>
    /// Expects a JSON array and returns it as a list, even when that array holds a single
    /// preferences record.
    /// </summary>
    protected static List<cGlobalPreferencesDTO> Deserialize_1_0(string ptJSONData)
    {
      return ptJSONData.JsonDeserialize<List<cGlobalPreferencesDTO>>();
    }

    #endregion
  }
}
