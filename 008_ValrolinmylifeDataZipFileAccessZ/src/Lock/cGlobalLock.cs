/*
 * Takes a directory-wide lock through the cLockFile base, passing an empty lockfile prefix and the
 * WAIT_FOR_LOCK value of 60000. A cFileLockedException raised while waiting for the lock file is
 * rethrown as cGlobalDirectoryLockedException wrapping it.
 */
using System.IO;

using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Lock
{
  public class cGlobalLock : cLockFile
  {
    #region Constants

    private const int WAIT_FOR_LOCK = 60000;

    #endregion

    #region Constructor
    public cGlobalLock(string ptDirectory) : base(ptDirectory, "", WAIT_FOR_LOCK)
    {
    }
    #endregion

    #region Private methods
    protected override FileStream WaitForLockFile(string ptDirectory, string ptLockfilePrefix)
    {
      try
      {
        return base.WaitForLockFile(ptDirectory, ptLockfilePrefix);
      }
      catch (cFileLockedException poException)
      {
        throw new cGlobalDirectoryLockedException(poException);
      }
    }
    #endregion

  }
}
