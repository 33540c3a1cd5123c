using System;
using Valrolin.mylife.Core.AppLanguage.Language;

namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Class to convert cLocale to string and vice versa.
    /// All enums are not supported for the crypto layer, so enums must be converted to numeric values and vice versa.
    /// </summary>
    public class cLocaleTypeConverter : ITypeConverter
    {
        /// <summary>
        /// ToString
        /// </summary>
        public string ToString(cLocale pLocale)
        {
            // Only the name is stored, so whatever ToLocaleType does on reading back must accept
            // every name written here.
            return pLocale.Name;
        }

        /// <summary>
        /// ToLocale
        /// </summary>
        public cLocale ToLocaleType(string pValue)
        {
            if (!string.IsNullOrEmpty(pValue))
            {
                // The full German and French regional names are stored as the bare language code,
                // so "de-DE" and "de" both load as "de". Any other name, including null or empty,
                // is passed through unchanged.
                if (pValue.ToLower().Equals("de-de"))
                {
                    pValue = "de";
                }
                else if (pValue.ToLower().Equals("fr-fr"))
                {
                    pValue = "fr";
                }
            }

            return new cLocale(pValue);
        }
    }
}
