/*
 * Wraps a failure to decrypt a zip stream behind one fixed translated message, keeping the cause
 * as the inner exception.
 */
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public class cZipStreamDecryptException : aZipFileAccessException
  {
    public cZipStreamDecryptException(System.Exception poInnerException) : base(MylifeTranslationDesigner.GetString("Error_DecryptZipStream"), poInnerException)
    {
    }
  }
}
