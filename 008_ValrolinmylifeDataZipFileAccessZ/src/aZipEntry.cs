using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
  /// <summary>
  /// Generic class that allows to manage a zip entry within a zip archive
  /// </summary>
  /// <typeparam name="T_DTO"></typeparam>
  public abstract class aZipEntry<T_DTO, T_Archive>
    where T_Archive : aZipArchive<T_Archive>
  {
    #region constants
    /// <summary>
    /// format: [zip entry prefix]_[patient Guid]_[zip entry version].json
    /// </summary>
    private const string ENTRY_PATTERN_PATIENT = @"{0}_{1}_v{2}.json";
    /// <summary>
    /// format: [zip entry prefix]_[patient Guid]_v(.*).json
    /// </summary>
    private const string REGEX_PATTERN_PATIENT = @"{0}_{1}_v(.*)\.json";
    /// <summary>
    /// format: [zip entry prefix]_[zip entry version].json
    /// </summary>
    private const string ENTRY_PATTERN_GLOBAL = @"{0}_v{1}.json";
    /// <summary>
    /// format: [zip entry prefix]_v(.*).json
    /// </summary>
    private const string REGEX_PATTERN_GLOBAL = @"{0}_v(.*)\.json";

    private static readonly Encoding ENCODING = Encoding.UTF8;
    #endregion constants

    #region readonly members
    private readonly Regex moRegex;
    #endregion readonly members
    #region variables
    private string mtEntryNameLatestVersion;
    private string mtCurrentDataVersion;
    private readonly Guid moPatientId;
    #endregion

    protected delegate List<T_DTO> DeserializerFunction(string ptVersion);
    protected delegate string SerializerFunction(List<T_DTO> poList, string ptCurrentVersion);
    /// <summary>
    /// Each child implements his ways of deserializing raw to underlying formats
    /// </summary>
    protected abstract Dictionary<string, DeserializerFunction> DeserializerMap { get; }
    /// <summary>
    /// Each child implements his ways of serializing underlying format to formats
    /// </summary>
    protected abstract Dictionary<string, SerializerFunction> SerializerMap { get; }

    /// <summary>
    /// Version identifier appended to the zip-entry naming scheme
    /// </summary>
    public abstract string LatestVersion { get; }

    /// <summary>
    /// Prefix added to the zip-entry naming scheme 
    /// </summary>
    public abstract string ZipEntryPrefix { get; }
    /// <summary>
    /// The zip-archive containing this entry
    /// </summary>
    public aZipArchive<T_Archive> Archive { get; private set; }

    #region events

    /// <summary>
    /// Event raised when the data of this zip entry is about to be replaced
    /// </summary>
    public event ChangedEventHandler<T_DTO, T_Archive> Changed;
    #endregion events

    /// <summary>
    /// ZipEntryPrefix and LatestVersion are read here before the derived constructor runs, so they
    /// must not depend on derived fields.
    /// </summary>
    public aZipEntry(aZipArchive<T_Archive> poArchive, Guid poPatient)
    {
      Archive = poArchive;
      
      // The GUID is formatted the same way as in ENTRY_PATTERN_PATIENT, so entries written by this
      // instance are found again.
      moRegex = new Regex(string.Format(REGEX_PATTERN_PATIENT, ZipEntryPrefix, poPatient));
      moPatientId = poPatient;
      // Writes use LatestVersion in the entry name until SetVersion is called.
      SetVersion(LatestVersion);

      // Subscribing the archive lets PutList mark it for saving on Dispose.
      Changed += poArchive.ZipEntryData_Changed;
    }

    public aZipEntry(aZipArchive<T_Archive> poArchive)
    {
      Archive = poArchive;

      moRegex = new Regex(string.Format(REGEX_PATTERN_GLOBAL, ZipEntryPrefix));
      // Guid.Empty selects the global naming scheme in SetVersion.
      moPatientId = Guid.Empty;
      SetVersion(LatestVersion);

      Changed += poArchive.ZipEntryData_Changed;
    }

    /// <summary>
    /// Current version of the zip entry
    /// </summary>
    public string Version => mtCurrentDataVersion;

    /// <summary>
    /// Rename the zip entry with a different version postfix
    /// </summary>
    public void SetVersion(string ptDataVersion)
    {
      if (moPatientId == Guid.Empty)
      {
        // Example: prefix "settings" and version "1_7" give "settings_v1_7.json".
        mtEntryNameLatestVersion = string.Format(ENTRY_PATTERN_GLOBAL, ZipEntryPrefix, ptDataVersion);
      }
      else
      {
        mtEntryNameLatestVersion = string.Format(ENTRY_PATTERN_PATIENT, ZipEntryPrefix, moPatientId, ptDataVersion);
      }
      // Only the name for the next write changes; an existing entry keeps its name until PutList
      // rewrites it.
      mtCurrentDataVersion = ptDataVersion;
    }

    public static string GetEntryNamePatient(string ptZipEntryPrefix, Guid poPatientId, string ptZipEntryVersion)
    {
      return string.Format(ENTRY_PATTERN_PATIENT, ptZipEntryPrefix, poPatientId, ptZipEntryVersion);
    }

    public string ExtractCurrentVersion()
    {
      // The version comes from the entry name found in the archive, not from Version.
      if (TryFindZipEntry(out _, out string loVersion))
      {
        return loVersion;
      }
      return null;
    }

    /// <summary>
    /// If zip-entries are implemented responsible to deal with their version differences by awareness of data-classes,
    /// this method will offer a solution.
    /// </summary>
    /// <param name="poEntry"></param>
    public virtual void MergeWithLastVersionBase(aZipEntry<T_DTO, T_Archive> poEntry)
    {
      //default implementation does nothing
    }

    /// <summary>
    /// Attempts to locate a zip-entry by matching their available/loaded set of patterns for this entry.
    /// </summary>
    /// <param name="poZipEntry">output: if successful, holding the zip-entry instance to handle further</param>
    /// <returns>returns true if successful, false otherwise.</returns>
    private bool TryFindZipEntry(out ZipArchiveEntry poZipEntry, out string ptVersion)
    {
      // The first entry whose name matches wins; later matches are ignored.
      foreach (var loZipEntry in Archive.Archive.Entries)
      {
        var loMatch = moRegex.Match(loZipEntry.Name);
        if (loMatch.Success)
        {
          // Group 1 is the text between "_v" and ".json", e.g. "1_5".
          ptVersion = loMatch.Groups[1].Value;
          poZipEntry = loZipEntry;
          return true;
        }
      }
      ptVersion = null;
      poZipEntry = null;
      return false;
    }

    /// <summary>
    /// Event publishing. Called by PutList after the zip entry-data has changed.
    /// </summary>
    private void OnChanged(ZipArchiveEntry poOldEntry, IEnumerable<T_DTO> poNewData)
    {
      Changed?.Invoke(this, poOldEntry, poNewData);
    }

    /// <summary>
    /// Serialize DTO-list to its implementation in the zip archive
    /// </summary>
    /// <param name="poList">List of data-transfer-objects</param>
    public void PutList(IEnumerable<T_DTO> poList)
    {
      if (TryFindZipEntry(out ZipArchiveEntry loZipEntry, out string loCurrentVersion))
      {
        // The old entry is removed before the null check, so a null list only deletes the entry.
        // Changed is not raised then, so the deletion alone does not mark the archive for saving.
        loZipEntry.Delete();
      }
      if (poList == null)
      {
        return;
      }
      // Raised before the new entry is written; loZipEntry is null when none existed and is
      // otherwise already deleted.
      OnChanged(loZipEntry, poList);
      // The serializer receives the version read from the old entry (null if there was none) and
      // the target version.
      string ltJson = Serialize(poList, loCurrentVersion, mtCurrentDataVersion);
      
      // The new entry always takes the name from SetVersion, so a rewrite can change the version
      // in the name.
      loZipEntry = Archive.Archive.CreateEntry(mtEntryNameLatestVersion, CompressionLevel.Fastest);
      using (StreamWriter loWriter = new StreamWriter(loZipEntry.Open(), ENCODING))
      {
        loWriter.Write(ltJson);
      }
    }

    /// <summary>
    /// Wrapper method, to save only one instance in the zip entry
    /// </summary>
    public void PutObject(T_DTO poObject)
    {
      PutList(new List<T_DTO> { poObject });
    }

    /// <summary>
    /// Converts a zip-entry to a higher version
    /// </summary>
    /// <param name="ptVersion"></param>
    public void ConvertToVersion(string ptVersion)
    {
      // Without an existing entry there is nothing to convert, and the target version is not
      // applied.
      if (TryFindZipEntry(out var loZipEntry, out var loVersion) == false)
      {
        return;
      }
      // This read uses the deserializer of the stored version, so it must come before SetVersion.
      TryGetList(out var loListTmp);
      // Setting the version first makes PutList write under the new name and use the new
      // serializer.
      SetVersion(GetZipEntryVersion(ptVersion));
      if (loListTmp != null)
      {
        PutList(loListTmp);
      }
    }

    protected virtual string GetZipEntryVersion(string ptVersion)
    {
      return ptVersion;
    }

    /// <summary>
    /// Attempts to find a pattern matching zip entry in the underlying archive and deserialize it
    /// </summary>
    /// <param name="poList">In case of success: Deserialized zip entry list</param>
    /// <returns></returns>
    public bool TryGetList(out List<T_DTO> poList)
    {
      if (TryFindZipEntry(out var loZipEntry, out string loVersion))
      {
        string ltJson;
        using (StreamReader loReader = new StreamReader(loZipEntry.Open(), ENCODING))
        {
          ltJson = loReader.ReadToEnd();
        }
        // The deserializer is picked by the version in the entry name, falling back to
        // LatestVersion.
        poList = Deserialize(loVersion, ltJson);
        return true;
      }
      poList = null;
      return false;
    }

    public bool TryGetObjectList(out List<object> poList)
    {
      if (TryFindZipEntry(out var loZipEntry, out var loVersion))
      {
        string ltJson;
        using (StreamReader loReader = new StreamReader(loZipEntry.Open(), ENCODING))
        {
          ltJson = loReader.ReadToEnd();
        }
        // Untyped read that bypasses the version maps.
        poList = JsonConvert.DeserializeObject<List<object>>(ltJson);
        return true;
      }
      poList = null;
      return false;
    }

    public List<T_DTO> GetList()
    {
      if (TryGetList(out var loList) == true)
      {
        return loList;
      }
      throw new cZipFileLoadNoZipEntryException(Archive.FileInfo, ZipEntryPrefix);
    }
      
    /// <summary>
    /// Wrapper method for reading out a zip entry directly into DTO format in case of only one expected entry
    /// </summary>
    /// <param name="poObject">output: Deserialized zip entry</param>
    /// <returns></returns>
    public bool TryGetObject(out T_DTO poObject)
    {
      // Only the first element is returned; an empty list gives false.
      if (TryGetList(out List<T_DTO> loList) && loList != null)
      {
        using (List<T_DTO>.Enumerator loEnum = loList.GetEnumerator())
        {
          if (loEnum.MoveNext())
          {
            poObject = loEnum.Current;
            return true;
          }
        }
      }
      poObject = default(T_DTO);
      return false;
    }

    /// <summary>
    /// Wrapper method for reading out a zip entry directly into DTO format in case of only one expected entry
    /// </summary>
    /// <returns></returns>
    public T_DTO GetObject()
    {
      if (TryGetObject(out var loResult) == true)
      {
        return loResult;
      }
      throw new cZipFileLoadNoZipEntryException(Archive.FileInfo, ZipEntryPrefix);
    }

    /// <summary>
    /// Method using the internally specified map of serializer functions to serialize
    /// the specified list into JSON string
    ///
    /// SerializerMAp member can be different for each zip entry.
    /// </summary>
    /// <param name="poList"></param>
    /// <param name="ptCurrentVersion"></param>
    /// <param name="ptTargetVersion"></param>
    /// <returns></returns>
    protected string Serialize(IEnumerable<T_DTO> poList, string ptCurrentVersion, string ptTargetVersion)
    {
      if (SerializerMap != null)
      {
        // An unknown target version falls back to the LatestVersion serializer; a missing map or
        // missing fallback throws.
        if (SerializerMap.TryGetValue(ptTargetVersion, out var loSerializter)
            || SerializerMap.TryGetValue(LatestVersion, out loSerializter))
        {
          return loSerializter(poList.ToList(), ptCurrentVersion);
        }
      }
      throw new cVersionNotSupportedException<T_DTO, T_Archive>(ptTargetVersion, this);
    }

    /// <summary>
    /// Method using the internally specified map of deserializer functions to deserialize
    /// the specified JSON
    ///
    /// DeserializerMap member can be different for each zip entry.
    /// </summary>
    /// <param name="ptVersion"></param>
    /// <param name="ptSerializedData"></param>
    /// <returns></returns>
    protected List<T_DTO> Deserialize(string ptVersion, string ptSerializedData)
    {
      if (DeserializerMap != null)
      {
        // An unknown stored version falls back to the LatestVersion deserializer; a missing map or
        // missing fallback throws.
        if (DeserializerMap.TryGetValue(ptVersion, out var loDeserializer)
            || DeserializerMap.TryGetValue(LatestVersion, out loDeserializer))
        {
          return loDeserializer(ptSerializedData);
        }
      }
      throw new cVersionNotSupportedException<T_DTO, T_Archive>(ptVersion, this);
    }

    /// <summary>
    /// In a static manner, the Patient Id can be extracted from the Zip-File itself, without depending on an
    /// existing instance.
    /// </summary>
    /// <param name="ptZipEntryPrefix"></param>
    /// <param name="poArchive"></param>
    /// <returns></returns>
    /// <exception cref="cZipFileLoadNoZipEntryException"></exception>
    /// <exception cref="cZipFileLoadAmbiguousZipEntryException"></exception>
    internal static Guid ExtractPatientId(string ptZipEntryPrefix,
      ZipArchive poArchive)
    {
      //[zip entry prefix]_[patient Guid]_v(.*).json
      string ltRegex = $@"^{ptZipEntryPrefix}_(?<patientId>[^_]{{36}})_v(.*)\.json$";
      // The 36 characters match the hyphenated GUID form used in patient entry names, and the
      // pattern is anchored at both ends.
      Regex loRegex = new Regex(ltRegex);
      var loEntryMatches = from loZipEntry in poArchive.Entries
        let loMatch = loRegex.Match(loZipEntry.Name)
        where loMatch.Success
        select new {Match = loMatch, Entry = loZipEntry};

      using (var loIterator = loEntryMatches.GetEnumerator())
      {
        if (loIterator.MoveNext())
        {
          // 36 characters that do not parse as a GUID are treated like a missing entry.
          if (Guid.TryParse(loIterator.Current.Match.Groups["patientId"].Value, out var result) == false)
          {
            throw new cZipFileLoadNoZipEntryException(null, "patient");
          }
          if (loIterator.MoveNext())
          {
            // A second matching entry throws even when it carries the same GUID.
            throw new cZipFileLoadAmbiguousZipEntryException(null, loIterator.Current.Entry);
          }
          return result;
        }
      }
      // No entry matched the patient pattern.
      throw new cZipFileLoadNoZipEntryException(null, "patient");
    }
  }
}
