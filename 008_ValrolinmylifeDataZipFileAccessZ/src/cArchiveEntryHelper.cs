/*
 * Compares two version strings as plain text with culture-aware CompareTo, so "1_5" ranks lower
 * than "1_7".
 */
using System;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip
{
  public static class cArchiveEntryHelper
  {
    public static bool DataVersionIsLowerThan(string ptVersion1, string ptVersion2)
    {
      return ptVersion1.CompareTo(ptVersion2) < 0;
    }
  }
}
