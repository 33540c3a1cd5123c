using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
  /// <summary>
  /// Abstract class containing a zip archive, that can be loaded from and saved to disk.
  /// 
  /// Upon creation, this class tries to find and load a zip archive on disk which matches the specified pattern.
  /// The pattern consists of the following format: [FileNameBeforeCRC][CRC 32 checksum][FileNameAfterCRC]
  /// 
  /// When saving, it generates a new file name with the checksum of the data archive.
  /// Additionally, a checksum is created when loading the zip archive. This can be retrieved by calling CheckCRC()
  /// </summary>
  /// <typeparam name="T_Archive">Type wrapped inside the zip archive. This cannot be different from the class implementing this abstract class!</typeparam>
  public abstract class aZipArchive<T_Archive> : IDisposable
    where T_Archive : aZipArchive<T_Archive>
  {
    /// <summary>
    /// Files whose name carries this suffix after the regular pattern are kept as backups by Save
    /// and are only deleted or reported by TryGetFile.
    /// </summary>
    private const string BACKUP_FILE_SUFFIX = ".bak";
    /// <summary>
    /// Save writes to a file with this suffix first and renames it afterwards, so an interrupted
    /// save leaves a file ending in it.
    /// </summary>
    private const string NEW_FILE_SUFFIX = ".new";
    
    #region private members
    private bool mbDisposed;
    private MemoryStream moZipStream;
    private string mtCRCActual;
    private bool mbZipEntryDataChanged;
    private FileInfo moFileInfo;
    private bool mbIsNewFile;
    private string mtDirectory;
    private bool mbMemoryMode;
    #endregion

    #region public members
    /// <summary>
    /// File name section prior to the CRC checksum
    /// </summary>
    public string FileNameBeforeCRC { get; private set; }
    /// <summary>
    /// File name section after to the CRC checksum
    /// </summary>
    public string FileNameAfterCRC { get; private set; }
    #endregion

    #region constructors
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ptDirectory">The directory where archives are stored on disk</param>
    /// <param name="ptSubdir">A subdirectory within the directory root</param>
    /// <param name="ptFileNameBeforeCRC">File name section where the checksum is inserted between</param>
    /// <param name="ptFileNameAfterCRC">File name section where the checksum is inserted between</param>
    /// <param name="pbDoCRCCheck">Toggle that decides if an error should be thrown when the archive CRC missmatches.</param>
    public aZipArchive(
      string ptDirectory,
      string ptSubdir,
      string ptFileNameBeforeCRC,
      string ptFileNameAfterCRC,
      bool pbDoCRCCheck = true)
      : this(Path.Combine(ptDirectory, ptSubdir), ptFileNameBeforeCRC, ptFileNameAfterCRC, pbDoCRCCheck)
    {
    }
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ptDirectory">The directory where archives are stored on disk</param>
    /// <param name="ptFileNameBeforeCRC">File name section where the checksum is inserted between</param>
    /// <param name="ptFileNameAfterCRC">File name section where the checksum is inserted between</param>
    /// <param name="pbDoCRCCheck">Toggle that decides if an error should be thrown when the archive CRC missmatches.</param>
    public aZipArchive(
      string ptDirectory,
      string ptFileNameBeforeCRC,
      string ptFileNameAfterCRC,
      bool pbDoCRCCheck = true)
    {
      mtDirectory = ptDirectory;
      FileNameBeforeCRC = ptFileNameBeforeCRC;
      FileNameAfterCRC = ptFileNameAfterCRC;
      // Directory and name parts are stored first because Save builds the target path from them.
      moZipStream = CreateZipStream(ptDirectory, ptFileNameBeforeCRC, ptFileNameAfterCRC,
        out bool lbFileExists, out moFileInfo, out mtCRCActual);
      // No matching file on disk means a new archive, and CheckCRC then always reports a valid
      // result.
      mbIsNewFile = !lbFileExists;
      // The check runs before any ZipArchive is opened on the stream, so a mismatch throws with
      // only the decrypted bytes loaded.
      if (pbDoCRCCheck)
      {
        cCRC32ChecksumResult loCRCResult = CheckCRC();
        if (!loCRCResult.IsValid)
        {
          throw new cZipFileChecksumException(moFileInfo, loCRCResult);
        }
      }
      // leaveOpen is true so moZipStream stays usable after Archive is disposed; Dispose and
      // ToByteArray read the stream at that point.
      Archive = new ZipArchive(moZipStream, ZipArchiveMode.Update, true, System.Text.Encoding.UTF8);
      mbMemoryMode = false;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="paZipFile">A byte array holding an archived set of files in compressed form.</param>
    public aZipArchive(byte[] paZipFile)
    {
      // Memory mode never touches disk: Save returns at once, and FileInfo and the directory stay
      // null.
      mbMemoryMode = true;
      moZipStream = CreateZipStream(paZipFile);
      Archive = new ZipArchive(moZipStream, ZipArchiveMode.Update, true, System.Text.Encoding.UTF8);
    }
    #endregion

    ~aZipArchive()
    {
      // false keeps Save from running during finalization; only the streams are disposed.
      Dispose(false);
    }

    /// <summary>
    /// When overwritten in a subclass, allow insight into the loaded zip archive for any entry-related version conversion.
    /// </summary>
    /// <param name="poLocalArchive">local view of the zip archive</param>
    protected virtual void CheckEntriesVersion(T_Archive poLocalArchive)
    {
      //does nothing in default implementation.
    }

    /// <summary>
    /// Returns the FileInfo instance in case the file existed on disk.
    /// </summary>
    public FileInfo FileInfo => moFileInfo;

    /// <summary>
    /// The zip archive contained. When overwritten in a subclass, use T_Archive directly.
    /// </summary>
    public ZipArchive Archive { get; private set; }

    /// <summary>
    /// Compares the loaded file CRC to any CRC that might be present in the loaded file name.
    /// The DTOs are then able to decide if version upgrade is required in case they miss match.
    /// </summary>
    /// <returns>true for an exact match and allow further processing on data. False in case of missmatch, yet still tell the DTOs about differences</returns>
    public cCRC32ChecksumResult CheckCRC()
    {
      if (mbIsNewFile == false)
      {
        //we expect a number somewhere in the file name that we can check
        if (uint.TryParse(mtCRCActual, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out uint lCRCInFileName))
        {
          //we have successfully extracted a number from the file name, lets get the CRC from the archive content
          uint lCRCInArchive = cCRC.CRC32(moZipStream.ToArray());
          if (lCRCInFileName != lCRCInArchive)
          {
            return new cCRC32ChecksumResult(lCRCInFileName, lCRCInArchive);
          }
        }
        else
        {
          // Text that is not hex gives a result built from the raw name text.
          return new cCRC32ChecksumResult(mtCRCActual);
        }
      }
      // Reached for new files and whenever the name checksum equals the content checksum.
      return new cCRC32ChecksumResult();
    }

    /// <summary>
    /// Loads a zip archive from disk and decrypts the content into a memory stream for further usage.
    /// </summary>
    /// <param name="ptDirectory">The directory to search in</param>
    /// <param name="ptFileNameBeforeCRC">File name section that the checksum is inserted between</param>
    /// <param name="ptFileNameAfterCRC">File name section that the checksum is inserted between</param>
    /// <param name="pbFileExists">outputs, if a zip archive is present on disk, at all</param>
    /// <param name="poFile">Additional output, giving access to the actual file on disk. NULL in case of no file present.</param>
    /// <param name="ptCRC">Additional output, string containing the checksum of the archive content.</param>
    /// <returns></returns>
    protected MemoryStream CreateZipStream(
      string ptDirectory,
      string ptFileNameBeforeCRC,
      string ptFileNameAfterCRC,
      out bool pbFileExists,
      out FileInfo poFile,
      out string ptCRC)
    {
      if (TryGetFile(ptDirectory, ptFileNameBeforeCRC, ptFileNameAfterCRC, out poFile, out ptCRC))
      {
        pbFileExists = true;
        MemoryStream loInMemoryStream = new MemoryStream((int)poFile.Length);
        try
        {
          using (FileStream loFileStreamEncrypted = new FileStream(poFile.FullName, FileMode.Open, FileAccess.Read))
          {
            cCryptoService.DecryptToStream(loFileStreamEncrypted, loInMemoryStream);
          }
        }
        catch (System.Exception loEx)
        {
          // Any read or decryption failure is reported together with the file it came from.
          throw new cZipFileLoadIOException(poFile, loEx);
        }
        return loInMemoryStream;
      }
      pbFileExists = false;
      // Without a file the archive starts empty; it is only written to disk once an entry changes.
      return new MemoryStream(1024);
    }

    /// <summary>
    /// Tries to find an archive on disk of name-pattern: [FileNameBeforeCRC][CRC 32 checksum][FileNameAfterCRC]
    /// </summary>
    /// <param name="ptDirectory">Directory to search in</param>
    /// <param name="ptFileNameBeforeCRC">File name section that the checksum is inserted between</param>
    /// <param name="ptFileNameAfterCRC">File name section that the checksum is inserted between</param>
    /// <param name="poFile">Output, holding the file instance if found on disk.</param>
    /// <param name="ptCRC">Output, the checksum extracted from the file name.</param>
    /// <returns>True in case of a zip archive found, false otherwise</returns>
    protected static bool TryGetFile(
      string ptDirectory,
      string ptFileNameBeforeCRC,
      string ptFileNameAfterCRC,
      out FileInfo poFile,
      out string ptCRC)
    {
      DirectoryInfo loDirectory = new DirectoryInfo(ptDirectory);

      string ltFileNameBeforePattern = Regex.Escape(ptFileNameBeforeCRC);
      string ltFileNameAfterPattern = Regex.Escape(ptFileNameAfterCRC);
      // Example with parts "data_" and ".zip": "data_00ab12cd.zip.new" gives CRC "00ab12cd" and
      // BakOrNew ".new"; a plain "data_00ab12cd.zip" gives an empty BakOrNew.
      Regex loRegex = new Regex(@"^" + ltFileNameBeforePattern + "(?<CRC>.*)" + ltFileNameAfterPattern + "(?<BakOrNew>.*)$");
      if (loDirectory.Exists == false)
      {
        throw new cZipFileMissingDirectoryException(loDirectory);
      }
      List<KeyValuePair<string, FileInfo>> loListNew = new List<KeyValuePair<string, FileInfo>>();
      List<KeyValuePair<string, FileInfo>> loListBackup = new List<KeyValuePair<string, FileInfo>>();
      List<KeyValuePair<string, FileInfo>> loListFile = new List<KeyValuePair<string, FileInfo>>();
      // The delegate reads loMatch, so it must be assigned for the current file before each
      // loAddResult call.
      Match loMatch = null;
      Action<List<KeyValuePair<string, FileInfo>>, FileInfo> loAddResult = delegate (List<KeyValuePair<string, FileInfo>> loList, FileInfo loFile)
      {
        loList.Add(new KeyValuePair<string, FileInfo>(loMatch.Groups["CRC"].Value, loFile));
      };
      foreach (FileInfo loFile in loDirectory.GetFiles())
      {
        loMatch = loRegex.Match(loFile.Name);
        if (loMatch.Success)
        {
          // Files with any other trailing text match the pattern but are ignored.
          switch (loMatch.Groups["BakOrNew"].Value)
          {
              
            case NEW_FILE_SUFFIX:
              loAddResult(loListNew, loFile);
              break;
            case BACKUP_FILE_SUFFIX:
              loAddResult(loListBackup, loFile);
              break;
            case "":
              loAddResult(loListFile, loFile);
              break;
          }
        }
      }
      //.mylife no backup or new file found
      if (loListFile.Count == 1)
      {
        //.mylife cleanup & return it
        loListNew.ForEach(loKVP => loKVP.Value.Delete());
        // A single regular file wins, and leftover .new or .bak files from an interrupted save are
        // deleted.
        loListBackup.ForEach(loKVP => loKVP.Value.Delete());
        poFile = loListFile[0].Value;
        ptCRC = loListFile[0].Key;
        return true;
      }
      //.mylife no regular zip present and untouched... lets try a new file!
      if (loListNew.Count == 1 && loListFile.Count == 0)
      {
        // Only a .new file and no regular file: the rename in Save did not finish, so the new file
        // is promoted and any backup dropped.
        loListBackup.ForEach(loKVP => loKVP.Value.Delete());
        //.mylife Return new file renamed to not have the NEW_FILE_SUFFIX in the name. This may be helpful for debugging..
        FileInfo loNewFile = loListNew[0].Value;
        // The regex guarantees the name ends in exactly NEW_FILE_SUFFIX, so cutting its length
        // restores the regular name.
        string ltNewNameWithOutNewSuffix = loNewFile.FullName.Substring(0, loNewFile.FullName.Length - NEW_FILE_SUFFIX.Length);
        // MoveTo repoints loNewFile to the renamed path, so poFile refers to the file under its
        // regular name.
        loNewFile.MoveTo(ltNewNameWithOutNewSuffix);
        poFile = loNewFile;
        ptCRC = loListNew[0].Key;
        return true;
      }
      //.mylife several new files or other things going not like expected..
      KeyValuePair<string, FileInfo>? loFirstAmbiguousMatch = null;
      // Any two candidates across all three lists (no regular file, or more than one) are
      // ambiguous and throw.
      foreach (KeyValuePair<string, FileInfo> loIt in loListFile.Union(loListNew).Union(loListBackup))
      {
        if (loFirstAmbiguousMatch == null)
        {
          loFirstAmbiguousMatch = loIt;
        }
        else
        {
          throw new cZipFileLoadAmbiguousException(loFirstAmbiguousMatch.Value.Value, loIt.Value);
        }
      }
      //.mylife only a backup left..
      if (loListBackup.Count == 1 && loListNew.Count == 0 && loListFile.Count == 0)
      {
        // A lone backup is never loaded on its own; it is reported with no inner exception.
        throw new cZipFileLoadIOException(loListBackup[0].Value, null);
      }
      // Nothing matched, so the caller treats the archive as new.
      poFile = null;
      ptCRC = null;
      return false;
    }


    /// <summary>
    /// Loads a zip archive from byte array, eg. in case has been received from rest/web.
    /// </summary>
    /// <param name="paData">The byte array to decrypt.</param>
    /// <returns></returns>
    protected MemoryStream CreateZipStream(byte[] paData)
    {

      MemoryStream loInMemoryStream = new MemoryStream(paData.Length);

      try
      {
        using (MemoryStream loFileStreamEncrypted = new MemoryStream(paData))
        {
          cCryptoService.DecryptToStream(loFileStreamEncrypted, loInMemoryStream);
        }
      }
      catch (System.Exception loEx)
      {
        // Byte-array input fails with its own exception type because there is no file to report.
        throw new cZipStreamDecryptException(loEx);
      }
      return loInMemoryStream;

    }

    /// <summary>
    /// Forms a file name from the input and inserts the CRC32 checksum of the archive content between the two names provided.
    /// </summary>
    /// <returns></returns>
    public string GenerateFileName(string ptFileNameBeforeCRC, string ptFileNameAfterCRC)
    {
      uint lCRC = cCRC.CRC32(moZipStream.ToArray());
      // x8 gives eight lowercase hex digits with zero padding, e.g. 0x00ab12cd becomes "00ab12cd".
      return ptFileNameBeforeCRC + $"{lCRC:x8}" + ptFileNameAfterCRC;
    }

    /// <summary>
    /// Saves the local memory stream into a file on disk. Equips the file with a CRC checksum in the name.
    /// Creates a backup in case another version of the file exists on disk.
    /// </summary>
    /// <exception cref="cZipFileSaveException">Thrown in case the file cannot be written.</exception>
    private void Save()
    {
      //.mylife We don't save anything on disk if we are working on a memory stream only
      if (mbMemoryMode)
      {
        return;
      }

      //.mylife generate file-name
      string ltFileName = GenerateFileName(FileNameBeforeCRC, FileNameAfterCRC);
      string ltPath = Path.Combine(mtDirectory, ltFileName);
      // The data goes to a .new file first so the previous archive stays intact until the write
      // succeeds.
      string ltNewPath = ltPath + NEW_FILE_SUFFIX;

      // EncryptToStream copies from the current position, so the stream has to be rewound.
      moZipStream.Seek(0, System.IO.SeekOrigin.Begin);
      try
      {
        using (FileStream loFileStreamEncrypted = new FileStream(ltNewPath, FileMode.Create, FileAccess.Write))
        {
          cCryptoService.EncryptToStream(moZipStream, loFileStreamEncrypted);
        }
        DateTime loNow = DateTime.UtcNow;
        // A last-write time later than the current UTC time is set back to that time.
        if (File.GetLastWriteTimeUtc(ltNewPath) > loNow)
        {
          File.SetLastWriteTimeUtc(ltNewPath, loNow);
        }
        bool lbFileExists = FileInfo != null && FileInfo.Exists;
        if (lbFileExists)
        {
          // MoveTo repoints FileInfo to the .bak path. This frees the regular path when the
          // checksum, and so the name, is unchanged.
          FileInfo.MoveTo(FileInfo.FullName + BACKUP_FILE_SUFFIX);
        }
        // File.Move throws if the target exists, which is why the old file is moved aside first.
        File.Move(ltNewPath, ltPath);
        if (lbFileExists)
        {
          // FileInfo now refers to the backup, so this removes the backup, not the file just
          // written.
          FileInfo.Delete();
        }
      }
      catch (System.Exception loEx)
      {
        throw new cZipFileSaveException(ltPath, loEx);
      }
    }
    #region IDisposable Support
    
    /// <summary>
    /// Releases memory taken by the zip archive and depending data streams
    /// </summary>
    void IDisposable.Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Releases memory taken by the zip archive and depending data streams
    /// </summary>
    protected virtual void Dispose(bool pbDisposing)
    {
      if (mbDisposed)
      {
        return;
      }
      try
      {
        try
        {
          // Disposing the Update-mode archive writes pending entries into moZipStream, which must
          // happen before Save reads the stream.
          Archive?.Dispose();
          // Only an explicit Dispose with changed entry data saves; the finalizer never does.
          if (pbDisposing && mbZipEntryDataChanged)
          {
            Save();
          }
        }
        finally
        {
          // The stream is released even if Save throws.
          moZipStream?.Dispose();
        }
      }
      catch (System.Exception loEx)
      {
        aLogger.LogException(this, loEx, $"Exception while disposing zip archive {FileNameBeforeCRC}*, " + 
                                         $"{nameof(mbMemoryMode)}: {mbMemoryMode}, {nameof(mbIsNewFile)}: {mbIsNewFile}, {nameof(pbDisposing)}: {pbDisposing}");
        // The exception is rethrown after logging; mbDisposed is still set, so a second Dispose
        // does not retry the save.
        throw;
      }
      finally
      {
        mbDisposed = true;
      }
    }
    #endregion

    /// <summary>
    /// Returns a byte array of the archive, always encrypted.
    /// </summary>
    /// <returns>Byte array</returns>
    public byte[] ToByteArray()
    {
      // Disposing flushes all entries into the stream; Archive cannot be used for reading or
      // writing after this.
      Archive.Dispose();
      moZipStream.Seek(0, System.IO.SeekOrigin.Begin);
      using (MemoryStream loFileStreamEncrypted = new MemoryStream())
      {
        cCryptoService.EncryptToStream(moZipStream, loFileStreamEncrypted);
        return loFileStreamEncrypted.ToArray();
      }
    }

    /// <summary>
    /// Event-handler attached to every entry so that the archive can each set its own dirty-flag.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="poSender">The zip entry that was just updated</param>
    /// <param name="poOldEntry">A reference to the zip entry itself, allowing for deletion</param>
    /// <param name="poNewData">Original DTOs that had generated this zip-entry</param>
    internal void ZipEntryData_Changed<T>(aZipEntry<T, T_Archive> poSender, ZipArchiveEntry poOldEntry, 
      IEnumerable<T>poNewData)
    {
      // Any change from any entry only marks the archive dirty; the arguments are not used.
      mbZipEntryDataChanged = true;
    }
  }
}
