/*
 * Reports that an archive entry carries a version this code cannot read, keeping that version and
 * the entry. The translated message is filled with the entry prefix, the archive path, the
 * rejected version and the latest supported version, in that order.
 */
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cVersionNotSupportedException<T, T_Archive> : aZipFileAccessException
    where T_Archive : aZipArchive<T_Archive>
  {
    public cVersionNotSupportedException(string ptVersion, aZipEntry<T, T_Archive> poZipEntry) : base(CreateMessage(ptVersion, poZipEntry))
    {
      Version = ptVersion;
      ZipEntry = poZipEntry;
    }

    private static string CreateMessage(string ptVersion, aZipEntry<T, T_Archive> poZipEntry)
    {
      string ltArchivePath;
      // Any failure while reaching the archive's file info falls back to an empty path, so a
      // broken archive reference still yields a message.
      try
      {
        ltArchivePath = poZipEntry.Archive.FileInfo.FullName;
      }
      catch (System.Exception)
      {
        ltArchivePath = "";
      }

      string ltEntryPrefix = poZipEntry.ZipEntryPrefix;
      string ltLatestVersion = poZipEntry.LatestVersion;
      return string.Format(MylifeTranslationDesigner.GetString("Error_VersionNotSupported"), ltEntryPrefix, ltArchivePath, ptVersion, ltLatestVersion);
    }

    public string Version { get; private set; }

    public aZipEntry<T, T_Archive> ZipEntry { get; private set; }
  }
}
