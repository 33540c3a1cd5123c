using System.Globalization;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Omnipod setting, taken over as int from the device's settings; no member is named in the code.
    /// </summary>
    public enum eTemporaryBasalType
    {
    }

    /// <summary>
    /// Omnipod setting, taken over as int from the device's settings; no member is named in the code.
    /// </summary>
    public enum eExtendedBolusType
    {
    }

    public static class cOmnipodSettingTypesExtensions
    {
        // No member is named, so the text is the stored number.
        public static string GetTranslation(this eTemporaryBasalType peType, CultureInfo poCulture)
        {
            return ((int)peType).ToString(poCulture);
        }

        public static string GetTranslation(this eExtendedBolusType peType, CultureInfo poCulture)
        {
            return ((int)peType).ToString(poCulture);
        }
    }
}
