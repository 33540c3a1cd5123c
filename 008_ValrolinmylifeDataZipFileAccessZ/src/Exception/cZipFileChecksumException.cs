/*
 * Reports a zip file whose CRC32 check failed. It carries the cCRC32ChecksumResult, which tells a
 * value mismatch apart from an unreadable checksum. The message names only the file's full path,
 * or an empty string when the file is null.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Entities;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileChecksumException : aZipFileAccessException
  {
    public cZipFileChecksumException(FileInfo poFile, cCRC32ChecksumResult poChecksumResult) : base(CreateMessage(poFile))
    {
      ChecksumResult = poChecksumResult;
      File = poFile;
    }

    private static string CreateMessage(FileInfo poFile)
    {
      var loFileName = poFile == null ? "" : poFile.FullName;
      return string.Format(MylifeTranslationDesigner.GetString("Error_FileChecksumInvalid"), loFileName);
    }

    public cCRC32ChecksumResult ChecksumResult { get; private set; }
    public FileInfo File { get; private set; }
  }
}
