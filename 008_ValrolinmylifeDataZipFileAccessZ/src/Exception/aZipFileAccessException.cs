/*
 * Declares the abstract serializable base for the zip access exceptions, so callers can catch them
 * together. Its constructors pass the message and an optional inner exception straight to
 * System.Exception.
 */
using System;
using System.IO.Compression;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Entities;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Exception
{
  [Serializable]
  public abstract class aZipFileAccessException : System.Exception
  {
    protected aZipFileAccessException(string ptMessage) : base(ptMessage)
    {
    }

    protected aZipFileAccessException(string ptMessage, System.Exception poInnerException) :
      base(ptMessage, poInnerException)
    {
    }
  }
}
