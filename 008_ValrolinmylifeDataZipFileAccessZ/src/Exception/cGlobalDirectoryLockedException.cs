/*
 * Rewraps a cFileLockedException with a translated message that names only its directory. It
 * passes on the lock error's inner cause, not the lock error itself.
 */
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cGlobalDirectoryLockedException : System.Exception
  {
    public cGlobalDirectoryLockedException(cFileLockedException poEx) : base(string.Format(MylifeTranslationDesigner.GetString("Error_GlobalDirectoryLocked"), poEx.Directory), poEx.InnerException)
    {
    }
  }
}
