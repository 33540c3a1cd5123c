/*
 * Carries the time of the last language update and the list of supported locales, and compares two
 * such containers for equality.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.Serialization;
using Valrolin.mylife.Core.AppLanguage.Language;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Container for global preferences data.
    /// </summary>
    public class cGlobalPreferencesDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(LastLanguageUpdate))]
        public DateTime LastLanguageUpdate { get; set; }

        [DataMember(Name = nameof(SupportedLanguages))]
        public List<cLocale> SupportedLanguages { get; set; }

        public static bool ObjectsAreEqual(cGlobalPreferencesDTO poPref1, cGlobalPreferencesDTO poPref2)
        {
            if (poPref1 == poPref2)
            {
                return true;
            }
            if ((poPref1 == null) || (poPref2 == null))
            {
                return false;
            }

            // The lists count as equal when they are the same instance or hold equal cLocale items
            // in the same order via SequenceEqual. The update times must match exactly, ticks
            // included.
            return (poPref1.SupportedLanguages.Equals(poPref2.SupportedLanguages) ||
                (poPref2.SupportedLanguages != null && poPref1.SupportedLanguages.SequenceEqual(poPref2.SupportedLanguages))) &&
                poPref1.LastLanguageUpdate.Equals(poPref2.LastLanguageUpdate);
        }
    }
}
