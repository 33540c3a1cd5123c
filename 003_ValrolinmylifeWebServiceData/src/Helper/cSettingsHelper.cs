/*
 * Reads a value from the application's appSettings by key; every key takes the default branch, and
 * a missing key yields null.
 */
using System.Configuration;

namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class cSettingsHelper
    {
        public static string GetSettingByKey(string ltKey)
        {
            switch (ltKey)
            {
                default:
                    return ConfigurationManager.AppSettings[ltKey];
            }
        }
    }
}
