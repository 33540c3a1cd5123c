/*
 * Reports a directory that should exist but does not, keeping its DirectoryInfo. The translated
 * message uses the full path, so the argument must not be null.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileMissingDirectoryException : aZipFileAccessException
  {
    public cZipFileMissingDirectoryException(DirectoryInfo poDirectoryInfo) : base(
      string.Format(MylifeTranslationDesigner.GetString("Error_MissingDirectory"), poDirectoryInfo.FullName))
    {
      DirectoryInfo = poDirectoryInfo;
    }

    public DirectoryInfo DirectoryInfo { get; private set; }
  }
}
