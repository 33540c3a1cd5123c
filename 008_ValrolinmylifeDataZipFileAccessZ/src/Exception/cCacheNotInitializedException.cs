/*
 * Signals that a cache was used before it was set up, as an InvalidOperationException with a
 * translated message.
 */
using System;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  public class cCacheNotInitializedException : InvalidOperationException
  {
    public cCacheNotInitializedException() : base(MylifeTranslationDesigner.GetString("Error_CacheNotInitialized"))
    {
    }
  }
}
