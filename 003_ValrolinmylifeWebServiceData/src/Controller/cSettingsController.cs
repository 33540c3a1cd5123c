/*
 * Looks up one setting value by its key in the settings table and returns an empty string when no
 * row matches the key.
 */
using Valrolin.mylife.WebService.Data.Models;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.WebService.Data.Controller
{
    public static class cSettingsController
    {
        /// <summary>
        /// Gets the setting by a settings key.
        /// </summary>
        /// <param name="ptSettingsKey">The settings key.</param>
        /// <returns>The setting.</returns>
        public static string GetSettingByKey(string ptSettingsKey)
        {
            var lsSetting = string.Empty;

            using (var settingsAdapter = new DataSetMylifeTableAdapters.T_SETTINGSTableAdapter())
            {
                foreach (var row in settingsAdapter.GetDataBySettingsKey(ptSettingsKey))
                {
                    // Only the first row the adapter returns is used; any further rows with the
                    // same key are ignored.
                    lsSetting = row.VALUE;
                    break;
                }
            }

            return lsSetting;
        }
    }
}
