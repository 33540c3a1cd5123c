/*
 * Reports that no zip entry with the given prefix was found, keeping the archive file and the
 * prefix. When the file is null the message names only the prefix; otherwise it also names the
 * file by its short name.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  /// <summary>
  /// Zip Entry Not Found
  /// </summary>
  [Serializable]
  public class cZipFileLoadNoZipEntryException : aZipFileAccessException
  {
    public cZipFileLoadNoZipEntryException(FileInfo poZipFile, string ptPrefix) :
      base(CreateMsg(poZipFile, ptPrefix))
    {
      File = poZipFile;
      Prefix = ptPrefix;
    }

    private static string CreateMsg(FileInfo poZipFile, string ptPrefix)
    {
      return poZipFile == null
        ? string.Format(MylifeTranslationDesigner.GetString("Error_MissingZipEntry"), ptPrefix)
        : string.Format(MylifeTranslationDesigner.GetString("Error_MissingZipEntryInFile"), ptPrefix, poZipFile.Name);
    }

    public FileInfo File { get; private set; }
    public string Prefix { get; private set; }
  }
}
