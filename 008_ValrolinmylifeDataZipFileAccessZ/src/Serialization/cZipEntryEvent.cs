/*
 * Converts event lists to and from JSON for entries with prefix "EVT", with one serializer and one
 * deserializer for each format version from 1_0 to 1_7. These are handed to the aZipEntry base
 * through two version-keyed maps. Before writing, each event gets the checksum function of its
 * format and a fresh CRC32Checksum. After reading, each event gets that same function assigned
 * again. Versions 1_0 and 1_5 have their own checksum functions and serialize through
 * version-specific DTO types. Versions 1_6 and 1_7 reuse the 1_5 function and write the current
 * cEventDTO as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization
{
  using Entities = Valrolin.mylife.Data.Entities;
  public class cZipEntryEvent : aZipEntry<cEventDTO, cZipArchiveEvent>
  {
    private const string VERSION_1_0 = "1_0";
    private const string VERSION_1_5 = "1_5";
    private const string VERSION_1_6 = "1_6";
    private const string VERSION_1_7 = "1_7";

    public override string ZipEntryPrefix
    {
      get { return "EVT"; }
    }

    public override string LatestVersion
    {
      get { return VERSION_1_7; }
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
    /// Keys are the version strings. 1_6 and 1_7 keep separate entries even though their methods do
    /// the same work.
    /// </summary>
    private Dictionary<string, DeserializerFunction> moDeserializers = new Dictionary<string, DeserializerFunction>
    {
      { VERSION_1_0, Deserialize_1_0 },
      { VERSION_1_5, Deserialize_1_5 },
      { VERSION_1_6, Deserialize_1_6 },
      { VERSION_1_7, Deserialize_1_7 }
    };

    private Dictionary<string, SerializerFunction> moSerializers = new Dictionary<string, SerializerFunction>
    {
      { VERSION_1_0, Serialize_1_0 },
      { VERSION_1_5, Serialize_1_5 },
      { VERSION_1_6, Serialize_1_6 },
      { VERSION_1_7, Serialize_1_7 }
    };

    #endregion

    #region Constructor

    public cZipEntryEvent(aZipArchive<cZipArchiveEvent> poArchive, Guid poPatient) : base(poArchive, poPatient)
    {
    }

    #endregion

    #region Serializers and Deserializers

    protected static string Serialize_1_0(IEnumerable<cEventDTO> poList, string ptCurrentVersion)
    {
      // poList is enumerated twice, once here to set the checksum fields on each event object and
      // once more when it is serialized below.
      foreach (cEventDTO poEvent in poList)
      {
        // The function is assigned before CRC32Checksum is computed on the same event, so the two
        // steps stay in this order.
        poEvent.CalculateChecksum = Entities._1_0.cEventDTO.CalculateChecksumFn;
        poEvent.CRC32Checksum = poEvent.CalculateCRC32checksum();
      }

      // LINQ Cast throws InvalidCastException for any item that is not an Entities._1_0.cEventDTO.
      // The JSON is then produced from the sequence typed as that older DTO.
      return poList.Cast<Entities._1_0.cEventDTO>().JsonSerialize();
    }

    protected static string Serialize_1_5(IEnumerable<cEventDTO> poList, string ptCurrentVersion)
    {
      foreach (cEventDTO poEvent in poList)
      {
        poEvent.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
        poEvent.CRC32Checksum = poEvent.CalculateCRC32checksum();
      }

      // Same pattern as 1_0, but with the 1_5 DTO type and the 1_5 checksum function.
      return poList.Cast<Entities._1_5.cEventDTO>().JsonSerialize();
    }

    protected static string Serialize_1_6(IEnumerable<cEventDTO> poList, string ptCurrentVersion)
    {
      foreach (cEventDTO poEvent in poList)
      {
        // 1_6 keeps the 1_5 checksum function. Unlike 1_5, it serializes the list as cEventDTO
        // without a cast.
        poEvent.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
        poEvent.CRC32Checksum = poEvent.CalculateCRC32checksum();
      }

      return poList.JsonSerialize();
    }

    protected static string Serialize_1_7(IEnumerable<cEventDTO> poList, string ptCurrentVersion)
    {
      foreach (cEventDTO poEvent in poList)
      {
        // Identical steps to 1_6; the two versions differ only in their map key.
        poEvent.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
        poEvent.CRC32Checksum = poEvent.CalculateCRC32checksum();
      }

      return poList.JsonSerialize();
    }

    protected static List<cEventDTO> Deserialize_1_0(string ptJSONData)
    {
      List<cEventDTO> toList = ptJSONData.JsonDeserialize<List<cEventDTO>>();

      foreach (cEventDTO toDTO in toList)
      {
        // Reattaches the 1_0 checksum function to each parsed event, matching what Serialize_1_0
        // used when writing.
        toDTO.CalculateChecksum = Entities._1_0.cEventDTO.CalculateChecksumFn;
      }

      return toList;
    }

    protected static List<cEventDTO> Deserialize_1_5(string ptJSONData)
    {
      List<cEventDTO> toList = ptJSONData.JsonDeserialize<List<cEventDTO>>();

      foreach (cEventDTO toDTO in toList)
      {
        toDTO.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
      }

      return toList;
    }

    protected static List<cEventDTO> Deserialize_1_6(string ptJSONData)
    {
      List<cEventDTO> toList = ptJSONData.JsonDeserialize<List<cEventDTO>>();

      foreach (cEventDTO toDTO in toList)
      {
        // Data stored as 1_6 or 1_7 is read back with the 1_5 function, the same one their
        // serializers apply.
        toDTO.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
      }

      return toList;
    }

    protected static List<cEventDTO> Deserialize_1_7(string ptJSONData)
    {
      List<cEventDTO> toList = ptJSONData.JsonDeserialize<List<cEventDTO>>();

      foreach (cEventDTO toDTO in toList)
      {
        toDTO.CalculateChecksum = Entities._1_5.cEventDTO.CalculateChecksumFn;
      }

      return toList;
    }

    #endregion
  }
}
