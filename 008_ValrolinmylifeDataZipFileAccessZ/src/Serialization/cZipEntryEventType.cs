/*
 * Converts event type lists to and from JSON for the entry with prefix "eventtypes" in the profile
 * archive. The entry is tied to the patient Guid given to the aZipEntry base. Only format 1_0
 * exists. It is registered in both version-keyed maps that the base receives and is also
 * LatestVersion.
 */
using System.Collections.Generic;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
  public class cZipEntryEventType : aZipEntry<cEventTypeDTO, cZipArchiveProfile>
  {
    private const string VERSION_1_0 = "1_0";

    public override string ZipEntryPrefix
    {
      get { return "eventtypes"; }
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

    public cZipEntryEventType(aZipArchive<cZipArchiveProfile> poArchive, System.Guid poPatient) : base(poArchive, poPatient)
    {
    }

    #endregion

    #region Serializers and Deserializers

    /// <summary>
    /// The version argument is ignored. The list is written as it stands, with no checksum fields
    /// set.
    /// </summary>
    protected static string Serialize_1_0(IEnumerable<cEventTypeDTO> poList, string ptCurrentVersion)
    {
      return poList.JsonSerialize();
    }

    /// <summary>
    /// Parses the whole text as one JSON array of event types.
    /// </summary>
    protected static List<cEventTypeDTO> Deserialize_1_0(string ptJSONData)
    {
      return ptJSONData.JsonDeserialize<List<cEventTypeDTO>>();
    }

    #endregion
  }
}
