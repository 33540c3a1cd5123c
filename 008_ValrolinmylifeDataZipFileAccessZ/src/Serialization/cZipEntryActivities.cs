/*
 * Converts lists of cActivityDTO to and from JSON for the archive entry with prefix "activities".
 * The constructor passes only the archive to the aZipEntry base, with no patient Guid. The base
 * receives one serializer map and one deserializer map, both keyed by version string. Only "1_0"
 * is registered, and it is also reported as LatestVersion.
 */
using System.Collections.Generic;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
  public class cZipEntryActivities : aZipEntry<cActivityDTO, cZipArchiveActivity>
  {
    private const string VERSION_1_0 = "1_0";

    public override string ZipEntryPrefix
    {
      get { return "activities"; }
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

    public cZipEntryActivities(aZipArchive<cZipArchiveActivity> poArchive) : base(poArchive)
    {
    }

    #endregion

    #region Serializers and Deserializers

    /// <summary>
    /// The version argument is not used here. The whole list becomes one JSON string, with no
    /// checksum step.
    /// </summary>
    protected static string Serialize_1_0(IEnumerable<cActivityDTO> poList, string ptCurrentVersion)
    {
      return poList.JsonSerialize();
    }

    /// <summary>
    /// Reads the whole text as one JSON array of activities.
    /// </summary>
    protected static List<cActivityDTO> Deserialize_1_0(string ptJSONData)
    {
      return ptJSONData.JsonDeserialize<List<cActivityDTO>>();
    }

    #endregion
  }
}
