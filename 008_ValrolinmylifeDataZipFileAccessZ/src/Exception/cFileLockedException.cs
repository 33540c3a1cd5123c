/*
 * Reports that a directory lock could not be taken and keeps the directory and the lock file
 * prefix. The global and patient directory exceptions use these to build their own messages. This
 * message is fixed English text naming the combined path, with the cause kept as the inner
 * exception.
 */
using System;
using System.IO;


namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cFileLockedException : System.Exception
  {
    public string Directory { get; private set; }

    public string LockFilePrefix { get; private set; }

    public cFileLockedException(string ptDirectory, string ptLockfilePrefix, System.Exception poInnerException) :
      base(GetErrorMessage(ptDirectory, ptLockfilePrefix), poInnerException)
    {
      Directory = ptDirectory;
      LockFilePrefix = ptLockfilePrefix;
    }

    private static string GetErrorMessage(string ptDirectory, string ptLockfilePrefix)
    {
#pragma warning disable CA1304
#pragma warning disable CA1307
      return string.Format("File {0} is locked", Path.Combine(ptDirectory, ptLockfilePrefix));
#pragma warning restore CA1304
#pragma warning restore CA1307
    }
  }
}
