/*
 * Hashes the UTF-8 bytes of a string with SHA-256. It returns the 32-byte digest as 95 characters
 * of hyphen-separated uppercase hex pairs.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Dorbetia.UI.SvgCharts.Helper
{
    public static class cSha256Helper
    {
        public static string CalcSha256Hash(string ptSource)
        {
            SHA256Managed loSha256Hash = new SHA256Managed();
            Stream loStream = new MemoryStream(new UTF8Encoding().GetBytes(ptSource));
            return BitConverter.ToString(loSha256Hash.ComputeHash(loStream));
        }
    }
}
