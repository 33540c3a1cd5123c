/*
 * Turns one separator-delimited line into a dictionary by reading its items in pairs, where each
 * odd-position item is a key and the item after it is its value.
 */
namespace Valrolin.mylife.Client.DeviceImport.Helper
{
    using System;
    using System.Collections.Generic;

    public static class cCsvFormatHelper
    {
        public static Dictionary<string, string> ParseKeyValueLine(string ptLine, char[] pcSeperator)
        {
            if (String.IsNullOrEmpty(ptLine))
                return null;
            
            var ltKeyValueLine = ptLine.Split(pcSeperator);

            var liItemCount = ltKeyValueLine.Length;
            // A trailing item without a partner is dropped: "a;1;b;2;a;3;c" has 7 items, so only
            // the first 6 are paired.
            if (liItemCount % 2 > 0) liItemCount--; // every key has an associated value.
            if (liItemCount.Equals(0))
                return null;

            Dictionary<string, string> loAllKeyValuePairs = new Dictionary<string, string>();
            string ltKey = string.Empty;
            for (int i = 1; i <= liItemCount; i++)
            {
                if ((i % 2).Equals(0)) // if (i is even)
                {
                    // Empty and repeated keys are skipped, so the first value wins; the example
                    // above yields {a=1, b=2}.
                    if (loAllKeyValuePairs.ContainsKey(ltKey) || string.IsNullOrEmpty(ltKey))
                        ltKey = string.Empty;
                    else
                        loAllKeyValuePairs.Add(ltKey, ltKeyValueLine[i - 1]);
                }
                else // is odd
                {
                    ltKey = ltKeyValueLine[i - 1];
                }
            }
            return loAllKeyValuePairs;
        }
    }
}
