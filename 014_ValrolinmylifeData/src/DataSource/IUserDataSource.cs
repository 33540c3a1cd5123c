/*
 * Declares reading and saving of user preferences, with a Try form whose bool result reports
 * whether preferences came back.
 */
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface IUserDataSource
    {
        bool TryGetUserPreferences(out cUserPreferencesDTO poPreferences);

        cUserPreferencesDTO GetUserPreferences();

        cUserPreferencesDTO SaveUserPreferences(cUserPreferencesDTO poPreferences);
    }
}
