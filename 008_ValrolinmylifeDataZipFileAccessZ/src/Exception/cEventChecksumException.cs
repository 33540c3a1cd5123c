/*
 * Reports an event whose checksum failed and keeps the file and event for handlers. The translated
 * message takes the event id first and the file's full path second. Both values are read through
 * cMisc.NotNull with an empty-string default.
 */
using System;
using System.IO;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cEventChecksumException : aZipFileAccessException
  {
    public cEventChecksumException(FileInfo poFile, cEventDTO poEvent) : base(
      CreateMessage(poFile, poEvent))
    {
      File = poFile;
      Event = poEvent;
    }

    private static string CreateMessage(FileInfo poFile, cEventDTO poEvent)
    {
      var loFile = cMisc.NotNull(poFile, loEx => loEx.FullName, "");
      var loEvent = cMisc.NotNull(poEvent, loEx => loEx.EventId.ToString(), "");
      return string.Format(MylifeTranslationDesigner.GetString("Error_EventChecksumInvalid"), loEvent, loFile);
    }

    public FileInfo File { get; private set; }

    public cEventDTO Event { get; private set; }
  }
}
