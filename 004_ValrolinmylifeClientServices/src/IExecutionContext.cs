/*
 * Contract for per-user context: the language service, user and global preferences, the user id
 * and a time zone. UserPreferencesChanged subscribers receive a preferences object through the
 * delegate declared here.
 */
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Services
{
    public delegate void UserPreferencesChangedDelegate(cUserPreferences poUserPreferences);

    public interface IExecutionContext
    {
        cLanguageService LanguageService { get; }

        cUserPreferences GetUserPreferences();
        cGlobalPreferences GetGlobalPreferences();

        /// <summary>
        /// pbCalledFromSettings defaults to false when omitted.
        /// </summary>
        void UpdateUserPreferencesTo(cUserPreferences pPreferences, bool pbCalledFromSettings = false);

        void UpdateGlobalPreferences(cGlobalPreferences poPreferences);

        event UserPreferencesChangedDelegate UserPreferencesChanged;

        string UserId { get; }

        DateTimeZone ExecutionContextDateTimeZone { get; }
    }
}
