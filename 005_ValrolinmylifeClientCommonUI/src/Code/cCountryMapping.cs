/*
 * Maps a country's native-language name to its two-letter ISO region code. One literal name is
 * checked first and returns "CN" directly. Any other name is matched against the regions of all
 * specific .NET cultures. Lookup failures return an empty string and are logged, whether nothing
 * matched or an exception was thrown.
 */
using System;
using System.Globalization;
using System.Linq;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cCountryMapping
    {
        // Hongkong Fallback auf China
        public string GetCurrentCountryIn2Iso(string ptCurrentCountryName)
        {
            // Hongkong Home country fallback auf China
            if (ptCurrentCountryName.Equals("中国"))
            {
                return "CN";
            }

            try
            {
                // Several cultures share one region, so duplicates occur, and the first region
                // whose NativeName equals the input exactly (case-sensitive) wins.
                RegionInfo oCountry = (from oCulture in CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                                       select new RegionInfo(oCulture.Name))
                                      .FirstOrDefault(oRegion => oRegion.NativeName == ptCurrentCountryName);

                if (oCountry == null)
                {
                    aLogger.LogInfo(this, "Country- mapping wurde nicht gefunden: " + ptCurrentCountryName);
                    return "";
                }
                else
                {
                    return oCountry.TwoLetterISORegionName;
                }
            }
            catch (Exception oException)
            {
                // Exceptions from enumerating cultures or building a RegionInfo are logged and
                // then fall through to the empty-string return below.
                aLogger.LogInfo(this, "Country- mapping wurde nicht gefunden:");
                aLogger.LogException(this, oException);
            }
            return "";
        }

    }
}
