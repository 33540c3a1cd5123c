/*
 * Holds an exclusive per-patient lock and, while it is held, a table of which clients are in sync
 * for which file ids. The constructor takes a cLockFile keyed by the patient id, waiting up to
 * five minutes. It then optionally loads the JSON sync table from the patient subdirectory's .sync
 * file, dropping stale entries. Callers change the table through SetClient, AddClient and
 * RemoveClient and query it with IsSync. Dispose writes the table back only if it changed, then
 * releases the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Lock
{
  public class cPatientLock : IDisposable
  {
    /// <summary>
    /// Sync timestamps this old or older count as stale: IsSync rejects them and Load discards
    /// them.
    /// </summary>
    public readonly static TimeSpan VALID_TIMESPAN = TimeSpan.FromHours(24);

    /// <summary>
    /// Lock wait in milliseconds; 300000 ms is five minutes.
    /// </summary>
    private const int WAIT_FOR_LOCK = 300000;
    private const string FILENAME_SYNC = ".sync";

    private string mtSyncFileName;
    private bool mbDisposed;

    private cLockFile moLockFile;
    /// <summary>
    /// Maps each file id to the UTC time each client was last marked in sync. It stays null when
    /// pbProcessSync is false, so the table methods must not be called then.
    /// </summary>
    private Dictionary<string,Dictionary<Guid, DateTime>> moSyncTable;
    /// <summary>
    /// Set by every change so that Dispose saves only when needed.
    /// </summary>
    private bool mbSyncTableChanged;

    public cPatientLock(string ptDirectory, Guid poPatientId, bool pbProcessSync = true)
    {
      if (!Directory.Exists(ptDirectory))
      {
        throw new DirectoryNotFoundException(ptDirectory);
      }

      try
      {
        moLockFile = new cLockFile(ptDirectory, poPatientId.ToString(), WAIT_FOR_LOCK);
      }
      catch (cFileLockedException loEx)
      {
        // Lock failures are rewrapped as the patient-specific exception. The lock is taken before
        // the sync file is read, so the read happens under the lock.
        throw new cPatientDirectoryLockedException(loEx);
      }

      if (pbProcessSync)
      {
        // The sync file lives in a subdirectory named after the patient id:
        // directory/patientId/.sync.
        string ltSyncFileName = Path.Combine(Path.Combine(ptDirectory, poPatientId.ToString()), FILENAME_SYNC);
        moSyncTable = Load(ltSyncFileName);
        mtSyncFileName = ltSyncFileName;
      }
    }

    public void SetClient(string ptFileId, Guid poClientId)
    {
      // Replaces every client of the file with this one alone, stamped now. For example, a file
      // synced by A and B becomes synced by C only.
      moSyncTable[ptFileId] = new Dictionary<Guid, DateTime>() { { poClientId, DateTime.UtcNow } };
      mbSyncTableChanged = true;
    }

    public void AddClient(string ptFileId, Guid poClientId)
    {
      Dictionary<Guid, DateTime> loClientTable;

      // Unlike SetClient, this keeps the other clients and only adds or refreshes this client's
      // stamp.
      if (!moSyncTable.TryGetValue(ptFileId, out loClientTable))
      {
        loClientTable = new Dictionary<Guid, DateTime>();
        moSyncTable.Add(ptFileId, loClientTable);
      }

      loClientTable[poClientId] = DateTime.UtcNow;
      mbSyncTableChanged = true;
    }

    public void RemoveClient(Guid poClient, Regex poRegex)
    {
      bool lbRemoved = false;
      foreach (var loSyncEntry in moSyncTable)
      {
        // The && skips Remove for keys the regex rejects. Because |= does not short-circuit, every
        // entry is still visited, and one removal is enough to mark the table changed.
        lbRemoved |= poRegex.IsMatch(loSyncEntry.Key) && loSyncEntry.Value.Remove(poClient);
      }
      if (lbRemoved)
      {
        mbSyncTableChanged = true;
      }
    }

    private void Reset()
    {
      moSyncTable.Clear();
      mbSyncTableChanged = true;
    }

    private static bool IsValid(DateTime poSyncDateTimeUTC)
    {
      // A stamp is valid for strictly less than 24 hours; one taken 23 h 59 min ago still counts.
      return (DateTime.UtcNow - poSyncDateTimeUTC) < VALID_TIMESPAN;
    }

    public bool IsSync(string ptFileId, Guid poClient)
    {
      return IsSync(moSyncTable, ptFileId, poClient);
    }

    private static bool IsSync(Dictionary<string, Dictionary<Guid, DateTime>> poSyncTable, string ptFileId, Guid poClient)
    {
      Dictionary<Guid, DateTime> loClientTable;
      DateTime loTimestamp;

      // Returns false when the file id or the client is unknown, or when the stamp is stale.
      return poSyncTable.TryGetValue(ptFileId, out loClientTable) &&
             loClientTable.TryGetValue(poClient, out loTimestamp) &&
             IsValid(loTimestamp);
    }

    public void Dispose()
    {
      if (mbDisposed)
      {
        return;
      }

      try
      {
        // Saving sits inside try so the lock is released even if writing the sync file throws.
        // mtSyncFileName is null when sync processing was turned off.
        if (mbSyncTableChanged && mtSyncFileName != null)
        {
          Save();
        }
      }
      finally
      {
        if (moLockFile != null)
        {
          moLockFile.Dispose();
        }
      }

      mbDisposed = true;
    }

    private static Dictionary<string, Dictionary<Guid, DateTime>> RemoveExpiredEntries(Dictionary<string, Dictionary<Guid, DateTime>> poData)
    {
      Dictionary<string, Dictionary<Guid, DateTime>> loResult = new Dictionary<string, Dictionary<Guid, DateTime>>();
      foreach (var loFileEntry in poData)
      {
        // Keeps every file id, even one left with no clients, and filters only its client stamps.
        Dictionary<Guid, DateTime> loClients = loFileEntry.Value.Where(loEntry => IsValid(loEntry.Value))
                                                        .ToDictionary(loEntry => loEntry.Key, loEntry => loEntry.Value);
        loResult.Add(loFileEntry.Key, loClients);
      }

      return loResult;
    }

    static private Dictionary<string, Dictionary<Guid, DateTime>> Load(string ptSyncFileName)
    {
      // A missing or blank sync file gives an empty table.
      if (File.Exists(ptSyncFileName))
      {
        var ltSyncJson = File.ReadAllText(ptSyncFileName, Encoding.UTF8);
        if (!string.IsNullOrWhiteSpace(ltSyncJson))
        {
          return RemoveExpiredEntries(JsonConvert.DeserializeObject<Dictionary<string, Dictionary<Guid, DateTime>>>(ltSyncJson));
        }
      }
      return new Dictionary<string, Dictionary<Guid, DateTime>>();
    }

    private void Save()
    {
      var ltSyncJson = JsonConvert.SerializeObject(moSyncTable);
      // Overwrites the whole sync file with the current table as UTF-8 JSON.
      File.WriteAllText(mtSyncFileName, ltSyncJson, Encoding.UTF8);
    }
  }
}
