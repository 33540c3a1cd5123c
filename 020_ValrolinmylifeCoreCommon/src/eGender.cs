/*
 * Gives a patient's gender as translated display text.
 */
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Stored as int with the patient.
    /// </summary>
    public enum eGender
    {
        eUnknown = 0,
        Male = 1,
        Female = 2
    }

    public static class cGenderExtensions
    {
        public static string GetTranslation(this eGender peGender)
        {
            switch (peGender)
            {
                case eGender.Male:
                    return MylifeTranslationDesigner.GetString("Male");
                case eGender.Female:
                    return MylifeTranslationDesigner.GetString("Female");
                // Covers eUnknown and any stored int outside the three members, so every value
                // gets the "Unknown" text rather than an empty one.
                default:
                    return MylifeTranslationDesigner.GetString("Unknown");
            }
        }
    }
}
