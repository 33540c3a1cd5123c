using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DesignTimeData
{
	public class cExampleUserDataService : IUserDataSource
	{
		private bool mbUserSeettingsInitialized;
		private cUserPreferencesDTO mUserPreferenceStore;

		public cExampleUserDataService()
		{
			mbUserSeettingsInitialized = false;
		}

		/// <summary>
		/// Returns application settings (User settings).
		/// </summary>
		/// <returns>User settings</returns>
		public cUserPreferencesDTO GetUserPreferences()
		{
			// Before the first SaveUserPreferences this gives empty preferences.
			return (cUserPreferencesDTO)(this.mUserPreferenceStore ?? new cUserPreferencesDTO()).Clone();
		}

		/// <summary>
		/// Saves application Settings / Preferences (User Settings)
		/// </summary>
		/// <param name="poPreferences">Need to be of type cUserPreferencesDTO</param>
		public cUserPreferencesDTO SaveUserPreferences(cUserPreferencesDTO poPreferences)
		{
			mbUserSeettingsInitialized = true;
			// The stored clone itself is returned, so changes to the returned object reach the
			// store.
			mUserPreferenceStore = poPreferences.Clone() as cUserPreferencesDTO;
			//- User Setting changed
			return this.mUserPreferenceStore;
		}

		/// <summary>
		/// Try to get user settings (local)
		/// </summary>
		/// <param name="poPreferences">UserSetting</param>
		/// <returns>bool</returns>
		public bool TryGetUserPreferences(out cUserPreferencesDTO poPreferences)
		{
			if (mbUserSeettingsInitialized)
			{
				poPreferences = this.mUserPreferenceStore.Clone() as cUserPreferencesDTO;
				return true;
			}
			else
			{
				// Gives null while nothing has been saved.
				poPreferences = default(cUserPreferencesDTO);
				return false;
			}
		}
	}
}
