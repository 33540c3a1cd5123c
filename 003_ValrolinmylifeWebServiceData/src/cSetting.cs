/*
 * Reads one settings value by key from the settings table, with keys limited to a fixed set of
 * typed constants.
 */
namespace Valrolin.mylife.WebService.Data
{
    public class cSetting
    {
        /// <summary>
        /// The private constructor makes the static fields here the only keys that can exist, so
        /// GetSetting cannot be called with an arbitrary string.
        /// </summary>
        public class cSettingKey
        {
            public static readonly cSettingKey PATIENT_PATH = new cSettingKey("PATIENT_PATH");
            public static readonly cSettingKey MAX_SYNC_TIME_DIFF = new cSettingKey("MAX_SYNC_TIME_DIFF");

            public string SettingKey { get; private set; }

            private cSettingKey(string ptSettingKey)
            {
                this.SettingKey = ptSettingKey;
            }
        }

        public static string GetSetting(cSettingKey poSetting)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_SETTINGSTableAdapter())
            {
                return loAdapter.GetSettingScalar(poSetting.SettingKey);
            }
        }
    }
}
