/*
 * Wraps a failure while saving and keeps the file name exactly as given. The name goes unchanged
 * into the translated message.
 */
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipFileSaveException : aZipFileAccessException
  {
    public cZipFileSaveException(string ptFileName, System.Exception poInnerException) : base(
      string.Format(MylifeTranslationDesigner.GetString("Error_SaveFile"), ptFileName), poInnerException)
    {
      FileName = ptFileName;
    }

    public string FileName { get; private set; }
  }
}
