/*
 * Reports two files that both match one load request and keeps both. The message reads both full
 * paths, so neither argument may be null.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileLoadAmbiguousException : aZipFileAccessException
  {
    public cZipFileLoadAmbiguousException(FileInfo poFile1, FileInfo poFile2) : base(
      string.Format(MylifeTranslationDesigner.GetString("Error_AmbiguousFiles"), poFile1.FullName, poFile2.FullName))
    {
      File1 = poFile1;
      File2 = poFile2;
    }

    public FileInfo File1 { get; private set; }
    public FileInfo File2 { get; private set; }
  }
}
