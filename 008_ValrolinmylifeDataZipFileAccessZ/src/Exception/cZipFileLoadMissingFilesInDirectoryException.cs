/*
 * Reports that expected files are absent from a directory and keeps the directory path. The
 * message is fixed English text, not a translated string.
 */
using System;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileLoadMissingFilesInDirectoryException : aZipFileAccessException
  {
    public cZipFileLoadMissingFilesInDirectoryException(string ptDirectory) : base(
      string.Format("files missing in directory {0}", ptDirectory))
    {
      Directory = ptDirectory;
    }

    public string Directory { get; private set; }
  }
}
