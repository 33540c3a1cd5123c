/*
 * Grants an exclusive cross-process lock within a directory, made of files opened with
 * FileShare.None and DeleteOnClose. A requester first creates a numbered queue ticket named
 * prefix.N.lock, choosing N one above the highest ticket on disk. It then waits until no lower
 * ticket remains and creates the main lock prefix.lock. After that it closes its ticket and keeps
 * only the main lock until Dispose. Every retry runs against one deadline set in the constructor,
 * and any failure surfaces as cFileLockedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;


namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Lock
{
  public class cLockFile : IDisposable
  {
    private const string LOCKFILE_EXTENSION = "lock";
    /// <summary>
    /// Polling interval in milliseconds between retries, both while queued and while waiting for
    /// the main lock.
    /// </summary>
    private const int SLEEP = 10;
    private const string ORDER_NUMBER_GROUP = "orderNumber";
    /// <summary>
    /// Matches ticket names such as prefix.12.lock and captures 12. The main lock prefix.lock has
    /// no number, so it is never counted as a ticket.
    /// </summary>
    private readonly static Regex soRegexPriorityLockfile = new Regex(@"\.(?<" + ORDER_NUMBER_GROUP + @">\d+)\.lock$");

    /// <summary>
    /// One deadline shared by every retry; IsTimeElapsed compares against it.
    /// </summary>
    private DateTime moMaxTime;
    private bool mbDisposed;

    /// <summary>
    /// Main lock stream held for the object's lifetime. Closing it deletes the file because it was
    /// opened with DeleteOnClose.
    /// </summary>
    private FileStream moLockFile;

    public cLockFile(string ptDirectory, string ptLockfilePrefix, int piMaxMilliseconds)
    {
      if (!Directory.Exists(ptDirectory))
      {
        throw new DirectoryNotFoundException(ptDirectory);
      }
      // The deadline must be set before WaitForLockFile runs, because TryCreateFile and the wait
      // loops read it through IsTimeElapsed.
      moMaxTime = DateTime.Now.AddMilliseconds(piMaxMilliseconds);
      moLockFile = WaitForLockFile(ptDirectory, ptLockfilePrefix);
    }

    private bool IsTimeElapsed()
    {
      return moMaxTime < DateTime.Now;
    }

    /// <summary>
    /// FileMode.CreateNew fails when the name already exists, so only one process can create a
    /// given ticket or main lock. Reading -1 confirms the new file is empty. Failures return false
    /// while time remains, which lets callers retry, and are rethrown once the deadline has passed.
    /// </summary>
    private bool TryCreateFile(string ptFile, out FileStream poFileStream)
    {
      poFileStream = null;
      try
      {
        poFileStream = new FileStream(ptFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
        return poFileStream.ReadByte() == -1;
      }
      catch
      {
        if (poFileStream != null)
        {
          poFileStream.Dispose();
          poFileStream = null;
        }
        if (IsTimeElapsed())
        {
          throw;
        }
        return false;
      }
    }

    protected virtual FileStream WaitForLockFile(string ptDirectory, string ptLockfilePrefix)
    {
      FileStream loFileStreamLock = null;
      try
      {

        DirectoryInfo loDirInfo = new DirectoryInfo(ptDirectory);

        // DefaultIfEmpty adds a placeholder 0 when no tickets exist, so Max does not throw. For
        // example, tickets 3 and 5 give number 6, and an empty directory gives 1.
        List<int> loExistingOrderNumbers = loDirInfo.EnumerateFiles(ptLockfilePrefix + ".*" + "." + LOCKFILE_EXTENSION)
                                                  .Select(loFile => new { loFile, loMatch = soRegexPriorityLockfile.Match(loFile.Name) })
                                                  .Where(loFileAndMatch => loFileAndMatch.loMatch.Success)
                                                  .Select(loFileAndMatch => int.Parse(loFileAndMatch.loMatch.Groups[ORDER_NUMBER_GROUP].Value))
                                                  .DefaultIfEmpty(0)
                                                  .ToList();

        int liOrderNumber = loExistingOrderNumbers.Max() + 1;
        while (true)
        {
          string ltLockfile = ptLockfilePrefix + "." + liOrderNumber.ToString() + "." + LOCKFILE_EXTENSION;
          string ltLockfilePath = Path.Combine(ptDirectory, ltLockfile);
          // If another process created this number first, the tickets are reread and the next free
          // number above the new maximum is tried.
          if (TryCreateFile(ltLockfilePath, out loFileStreamLock))
          {
            loExistingOrderNumbers.Add(liOrderNumber);
            // Removes the placeholder. With no earlier tickets the list goes from [0, 1] to [1],
            // so the wait below ends at once.
            if (loExistingOrderNumbers.ElementAt(0) == 0)
            {
              loExistingOrderNumbers.RemoveAt(0);
            }
            break;
          }
          else
          {
            // reload
            loExistingOrderNumbers = loDirInfo.EnumerateFiles(ptLockfilePrefix + ".*" + "." + LOCKFILE_EXTENSION)
                                                  .Select(loFile => new { loFile, loMatch = soRegexPriorityLockfile.Match(loFile.Name) })
                                                  .Where(loFileAndMatch => loFileAndMatch.loMatch.Success)
                                                  .Select(loFileAndMatch => int.Parse(loFileAndMatch.loMatch.Groups[ORDER_NUMBER_GROUP].Value))
                                                  .DefaultIfEmpty(0)
                                                  .ToList();

            liOrderNumber = loExistingOrderNumbers.Max() + 1;
            continue;
          }
        }

        // Waits until every lower ticket is gone, meaning all earlier requesters have released.
        // This requester's own ticket stays on disk, so a reload never falls back to the
        // placeholder.
        while (loExistingOrderNumbers.Min() != liOrderNumber)
        {
          if (IsTimeElapsed())
          {
            // Names the lower tickets still present, so the timeout message shows which requesters
            // are ahead.
            var loQueuedPriorityLockfiles = loExistingOrderNumbers.Where(liExistingOrdNum => liExistingOrdNum < liOrderNumber)
                                                                  .Select(liExistingOrdNum => ptLockfilePrefix + "." + liExistingOrdNum + "." + LOCKFILE_EXTENSION);
            string ltNewLine = Environment.NewLine;
            throw new TimeoutException("Waiting for the following priority lock files to be processed takes too long:" + ltNewLine + cMisc.ToCSV(loQueuedPriorityLockfiles, ltNewLine, "", ""));
          }
          Thread.Sleep(SLEEP);
          loExistingOrderNumbers = loDirInfo.EnumerateFiles(ptLockfilePrefix + ".*" + "." + LOCKFILE_EXTENSION)
                                                  .Select(loFile => new { loFile, loMatch = soRegexPriorityLockfile.Match(loFile.Name) })
                                                  .Where(loFileAndMatch => loFileAndMatch.loMatch.Success)
                                                  .Select(loFileAndMatch => int.Parse(loFileAndMatch.loMatch.Groups[ORDER_NUMBER_GROUP].Value))
                                                  .DefaultIfEmpty(0)
                                                  .ToList();
        }

        // The main lock file has no number, so only one holder can have it at a time.
        string ltMainLockfilePath = Path.Combine(ptDirectory, ptLockfilePrefix + "." + LOCKFILE_EXTENSION);

        FileStream loFileStreamMainLock;
        // Retries until the main lock can be created. Once the deadline passes, TryCreateFile
        // throws and the catch below ends this loop.
        while (!TryCreateFile(ltMainLockfilePath, out loFileStreamMainLock))
        {
          Thread.Sleep(SLEEP);
        }
        return loFileStreamMainLock;
      }
      catch (System.Exception loEx)
      {
        // Every failure, whether timeout, I/O or parse, is rethrown as cFileLockedException. A
        // warning is logged only when the deadline has passed.
        if (IsTimeElapsed())
        {
          aLogger.LogWarning<cPatientLock>("WaitForLockFile takes too long for patient " + ptLockfilePrefix);
        }
        throw new cFileLockedException(ptDirectory, ptLockfilePrefix, loEx);
      }
      finally
      {
        // The ticket is closed, and so deleted, on every path, which lets the next queued
        // requester move on. On success only the main lock remains open.
        if (loFileStreamLock != null)
        {
          loFileStreamLock.Dispose();
          loFileStreamLock = null;
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Repeated calls do nothing. Only the managed path closes the main lock, and that close
    /// removes its file.
    /// </summary>
    protected virtual void Dispose(bool pbDisposing)
    {
      if (mbDisposed)
      {
        return;
      }
      if (pbDisposing && moLockFile != null)
      {
        moLockFile.Dispose();
      }
      mbDisposed = true;
    }
  }
}
