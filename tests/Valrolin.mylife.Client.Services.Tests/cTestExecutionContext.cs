/*
 * Keeps the user preferences in memory and answers the rest with fixed values: user "test", the
 * UTC zone, and null for the language service and global preferences. Updates to the global
 * preferences are ignored.
 */
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Services.Tests
{
    /// <summary>
    /// Execution context as the program hands it to the services: the user's preferences and a time zone (UTC here).
    /// </summary>
    public class cTestExecutionContext : IExecutionContext
    {
        private cUserPreferences moUserPreferences;

        public cTestExecutionContext(cUserPreferences poUserPreferences)
        {
            moUserPreferences = poUserPreferences;
        }

        public cLanguageService LanguageService => null;
        public string UserId => "test";
        public DateTimeZone ExecutionContextDateTimeZone => DateTimeZone.Utc;
        public event UserPreferencesChangedDelegate UserPreferencesChanged;

        public cUserPreferences GetUserPreferences() => moUserPreferences;
        public cGlobalPreferences GetGlobalPreferences() => null;
        public void UpdateGlobalPreferences(cGlobalPreferences poPreferences) { }

        /// <summary>
        /// The stored preferences are replaced before the event is raised, so a handler that calls
        /// GetUserPreferences already gets the new ones; pbCalledFromSettings is not used.
        /// </summary>
        public void UpdateUserPreferencesTo(cUserPreferences poPreferences, bool pbCalledFromSettings = false)
        {
            moUserPreferences = poPreferences;
            UserPreferencesChanged?.Invoke(poPreferences);
        }
    }
}
