/*
 * Wraps an I/O failure while loading a file and keeps the file. The translated message uses its
 * full path, so the file argument must not be null.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileLoadIOException : aZipFileAccessException
  {
    public cZipFileLoadIOException(FileInfo poFileInfo, System.Exception poInnerException) : base(
      string.Format(MylifeTranslationDesigner.GetString("Error_LoadFile"), poFileInfo.FullName),
      poInnerException)
    {
      FileInfo = poFileInfo;
    }

    public FileInfo FileInfo { get; private set; }
  }
}
