/*
 * Maps global preferences (the supported languages and the last language update) between
 * cGlobalPreferences and cGlobalPreferencesDTO by plain assignment in both directions, and neither
 * method checks its argument for null.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cGlobalPreferencesFactory
    {
        public cGlobalPreferences FromDataTransport(cGlobalPreferencesDTO poValue)

        {
            return new cGlobalPreferences
            {
                SupportedLanguages = poValue.SupportedLanguages,
                LastLanguageUpdate = poValue.LastLanguageUpdate
            };
        }



        public cGlobalPreferencesDTO ToDataTransport(cGlobalPreferences poValue)
        {
            return new cGlobalPreferencesDTO
            {
                SupportedLanguages = poValue.SupportedLanguages,
                LastLanguageUpdate = poValue.LastLanguageUpdate
            };
        }


    }
}
