/*
 * Rewraps a cFileLockedException raised for a patient lock. The message names the directory
 * combined with the lock prefix, and the lock error's original inner cause is kept; cPatientLock
 * throws it.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cPatientDirectoryLockedException : System.Exception
  {
    public cPatientDirectoryLockedException(cFileLockedException poEx) : base(string.Format(MylifeTranslationDesigner.GetString("Error_GlobalDirectoryLocked"), Path.Combine(poEx.Directory, poEx.LockFilePrefix)), poEx.InnerException)
    {
    }
  }
}
