/*
 * Converts patient lists to and from JSON for the profile archive entry with prefix "patient". The
 * entry is tied to the patient Guid passed to the aZipEntry base. Versions 1_0 through 1_7 all map
 * to the same Serialize and Deserialize pair, so every registered version is read and written in
 * one JSON shape. LatestVersion returns 1_6, and 1_7 is also registered in both maps.
 */
using System.Collections.Generic;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
  public class cZipEntryPatient : aZipEntry<cPatientDTO, cZipArchiveProfile>
  {
    private const string VERSION_1_0 = "1_0";
    private const string VERSION_1_5 = "1_5";
    private const string VERSION_1_6 = "1_6";
    private const string VERSION_1_7 = "1_7";

    public override string ZipEntryPrefix
    {
      get { return "patient"; }
    }

    public override string LatestVersion
    {
      get { return VERSION_1_6; }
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

    /// <summary>
    /// Every key points at the same method, so reading gives the same result whichever of these
    /// versions is stored. A version string not listed here has no entry.
    /// </summary>
    private Dictionary<string, DeserializerFunction> moDeserializers = new Dictionary<string, DeserializerFunction>
    {
      { VERSION_1_0, Deserialize },
      { VERSION_1_5, Deserialize },
      { VERSION_1_6, Deserialize },
      { VERSION_1_7, Deserialize },
    };

    private Dictionary<string, SerializerFunction> moSerializers = new Dictionary<string, SerializerFunction>
    {
      { VERSION_1_0, Serialize },
      { VERSION_1_5, Serialize },
      { VERSION_1_6, Serialize },
      { VERSION_1_7, Serialize },
    };

    #endregion

    #region Constructor

    public cZipEntryPatient(aZipArchive<cZipArchiveProfile> poArchive, System.Guid poPatient) : base(poArchive, poPatient)
    {
    }

    #endregion

    #region Serializers and Deserializers

    /// <summary>
    /// One method serves every version, so ptCurrentVersion has no effect on the output.
    /// </summary>
    protected static string Serialize(IEnumerable<cPatientDTO> poList, string ptCurrentVersion)
    {
      return poList.JsonSerialize();
    }

    /// <summary>
    /// The same parser is used for each registered version key. It reads the text as one JSON array
    /// of patients.
    /// </summary>
    protected static List<cPatientDTO> Deserialize(string ptJSONData)
    {
      return ptJSONData.JsonDeserialize<List<cPatientDTO>>();
    }

    #endregion
  }
}
