/*
 * Serves reference data and app-version lookups, creating one table adapter per call. The
 * NewerThan methods return every row that a table's GetDataNewerThan query yields for a timestamp.
 * The version helpers share TryGetValidVersion: they take its first matching row and expose the
 * row itself, its ID or its FILE_VERSION. GetVersionInfo picks a fallback language from a brand
 * toggle before it queries release text.
 */
using System;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.WebService.Data
{
    public static class cCloud
    {
        /// <summary>
        /// Fallback language codes: en-CA when the toggle reports a non-mylife brand, otherwise
        /// en-GB.
        /// </summary>
        private static string DEFAULT_LANGUAGE_EU = "en-GB";
        private static string DEFAULT_LANGUAGE_CAN = "en-CA";

        public static DataSetMylife.T_DISTRIBUTORDataTable GetDistributorsNewerThan(DateTime poNewerThan)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_DISTRIBUTORTableAdapter())
            {
                var loReturnValue = loAdapter.GetDataNewerThan(poNewerThan);
                return loReturnValue;
            }
        }

        public static DataSetMylife.T_G6_COMPATIBLE_COUNTRYDataTable GetCompatibleCountriesNewerThan(DateTime poNewerThan)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_G6_COMPATIBLE_COUNTRYTableAdapter())
            {
                var loReturnValue = loAdapter.GetDataNewerThan(poNewerThan);
                return loReturnValue;
            }
        }

        public static DataSetMylife.T_G6_COMPATIBLE_DEVICEDataTable GetDevicesNewerThan(DateTime poNewerThan)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_G6_COMPATIBLE_DEVICETableAdapter())
            {
                var loReturnValue = loAdapter.GetDataNewerThan(poNewerThan);
                return loReturnValue;
            }
        }

        public static DataSetMylife.T_PLATFORMDataTable GetPlatformById(int piPlatformId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PLATFORMTableAdapter())
            {
                var loReturnValue = loAdapter.GetDataById(piPlatformId);
                return loReturnValue;
            }
        }

        /// <summary>
        /// Returns whatever the adapter's GetNewerVersions query yields; this method does no
        /// comparison of its own.
        /// </summary>
        public static DataSetMylife.T_VERSIONDataTable GetNewerVersions(int piAppPlatform, string ptAppVersion)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_VERSIONTableAdapter())
            {
                return loAdapter.GetNewerVersions(piAppPlatform, ptAppVersion);
            }
        }


        /// <summary>
        /// A version counts as valid when the platform-and-version query yields at least one row.
        /// The first row is handed out; otherwise poRow is null.
        /// </summary>
        public static Boolean TryGetValidVersion(int piAppPlatform, string ptAppVersion, out DataSetMylife.T_VERSIONRow poRow)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_VERSIONTableAdapter())
            {
                foreach (var loRow in loAdapter.GetDataByPlatformAndVersion(piAppPlatform, ptAppVersion))
                {
                    poRow = loRow;
                    return true;
                }
            }

            poRow = null;
            return false;
        }

        /// <summary>
        /// On a miss the id is 0, so callers should check the return value rather than the id.
        /// </summary>
        public static Boolean TryGetValidVersionId(int piAppPlatform, string ptAppVersion, out int piIdVersion)
        {
            if (cCloud.TryGetValidVersion(piAppPlatform, ptAppVersion, out DataSetMylife.T_VERSIONRow loRow))
            {
                piIdVersion = loRow.ID;
                return true;
            }

            piIdVersion = 0;
            return false;
        }

        /// <summary>
        /// On a miss the out value is string.Empty, not null.
        /// </summary>
        public static Boolean TryGetValidFileVersion(int piAppPlatform, string ptAppVersion, out string ptFileVersion)
        {
            if (cCloud.TryGetValidVersion(piAppPlatform, ptAppVersion, out DataSetMylife.T_VERSIONRow loRow))
            {
                ptFileVersion = loRow.FILE_VERSION;
                return true;
            }

            ptFileVersion = string.Empty;
            return false;
        }

        public static string GetVersionInfo(int piVersionId, string ptLanguage)
        {
            // The toggle is read again on every call, so the default follows its current state.
            var lsDefaultLanguage = cToggleSwitchService.Instance.IsNonMylifeBrand ? DEFAULT_LANGUAGE_CAN : DEFAULT_LANGUAGE_EU;
            using (var loAdapter = new DataSetMylifeTableAdapters.T_VERSION_INFOTableAdapter())
            {
                // A null ptLanguage is replaced by the default, and the default is also passed as
                // its own argument. For example, with the toggle off and ptLanguage null, both
                // arguments are en-GB. Only the first row's INFO is returned.
                foreach (var loRow in loAdapter.GetDataByVersionAndLanguage(piVersionId, ptLanguage ?? lsDefaultLanguage, lsDefaultLanguage))
                {
                    return loRow.INFO;
                }
            }

            // No matching row gives an empty string, not null.
            return "";
        }

        public static DataSetMylife.T_FEATURE_COUNTRYDataTable GetFeaturesNewerThan(DateTime poNewerThan)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_FEATURE_COUNTRYTableAdapter())
            {
                var loReturnValue = loAdapter.GetDataNewerThan(poNewerThan);
                return loReturnValue;
            }
        }
    }
}
