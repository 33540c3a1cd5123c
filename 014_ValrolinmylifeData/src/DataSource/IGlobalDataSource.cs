using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    /// <summary>
    /// Storage contract for the single set of global preferences. Both getters create default
    /// preferences when none exist yet, so callers do not need to handle a missing value.
    /// </summary>
    public interface IGlobalDataSource
    {
        /// <summary>
        /// Try-Pattern for fethcing the global preferences, since there are only NoValue-Members it throws no exception if the are not present
        /// Will implicitly create an instance of preference on local system and store it in memory if not present.
        /// </summary>
        /// <param name="poPreferences"></param>
        /// <returns></returns>
        bool TryGetGlobalPreferences(out cGlobalPreferencesDTO poPreferences);

        /// <summary>
        /// Fetches the global preferences, since there are only NoValue-Members it throws no exception on empty data. Will implicitly create an instance of 
        /// preference on local system and store it in memo, so subsequent calls will work even if there is no preference yet
        /// </summary>
        cGlobalPreferencesDTO GetGlobalPreferences();

        /// <summary>
        /// Update the preferences
        /// </summary>
        /// <param name="poPreferences"></param>
        cGlobalPreferencesDTO SaveGlobalPreferences(cGlobalPreferencesDTO poPreferences);
    }
}
