using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Unit a blood glucose value is shown in; stored as int in the preferences.
    /// </summary>
    public enum eBloodGlucoseUnit
    {
        Undefined = 0,
        MG_DL = 1,
        MmolL = 2
    }

    public static class cBloodGlucoseUnitExtensions
    {
        public static string GetTranslation(this eBloodGlucoseUnit peUnit)
        {
            switch (peUnit)
            {
                case eBloodGlucoseUnit.MG_DL:
                    return MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                case eBloodGlucoseUnit.MmolL:
                    return MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
                default:
                    return string.Empty;
            }
        }
    }
}
