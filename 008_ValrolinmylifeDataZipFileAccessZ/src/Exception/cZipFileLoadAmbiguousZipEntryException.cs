/*
 * Reports a zip entry name that occurs ambiguously, keeping the archive file and the entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileLoadAmbiguousZipEntryException : aZipFileAccessException
  {
    public cZipFileLoadAmbiguousZipEntryException(FileInfo poZipFile, ZipArchiveEntry poZipEntry) :
      base(CreateMsg(poZipFile, poZipEntry))
    {
      File = poZipFile;
      ZipEntry = poZipEntry;
    }

    private static string CreateMsg(FileInfo poZipFile, ZipArchiveEntry poZipEntry)
    {
      // With no file, the message names only the entry. Otherwise it names the entry and the file,
      // both by short name rather than full path. The entry itself must not be null.
      if (poZipFile == null)
      {
#pragma warning disable CA1863
        return string.Format(MylifeTranslationDesigner.GetString("Error_AmbiguousZipEntry"), poZipEntry.Name);
      }
      return string.Format(MylifeTranslationDesigner.GetString("Error_AmbiguousZipEntryInFile"), poZipEntry.Name,poZipFile.Name);
    }

    public FileInfo File { get; private set; }
    public ZipArchiveEntry ZipEntry { get; private set; }
  }
}
