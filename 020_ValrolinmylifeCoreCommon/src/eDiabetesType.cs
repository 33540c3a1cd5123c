/*
 * Turns a diabetes type into translated display text and, for ConvertBack, finds the type whose
 * translation equals a given text, falling back to NoInput.
 */
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Stored as int with the therapy.
    /// </summary>
    public enum eDiabetesType
    {
        /// <summary>
        /// NoInput and any stored int not named here reach the default branch of GetTranslation and
        /// show as an empty text.
        /// </summary>
        NoInput = 0,
        Diabetes1 = 1,
        Type2Diabetes = 2,
        GestationalDiabetes = 3,
        Other = 4
    }

    public static class cDiabetesTypeExtensions
    {
        public static string GetTranslation(this eDiabetesType peDiabetesType)
        {
            switch (peDiabetesType)
            {
                case eDiabetesType.Diabetes1:
                    return MylifeTranslationDesigner.GetString("DiabetesType1");
                case eDiabetesType.Type2Diabetes:
                    return MylifeTranslationDesigner.GetString("DiabetesType2");
                case eDiabetesType.GestationalDiabetes:
                    return MylifeTranslationDesigner.GetString("DiabetesTypeGestation");
                case eDiabetesType.Other:
                    return MylifeTranslationDesigner.GetString("DiabetesOther");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The type whose translation is the text; any other text gives NoInput.
        /// </summary>
        public static eDiabetesType ConvertBack(string ptText)
        {
            // NoInput is not searched; it is only the fallback. If two types shared one
            // translation, the earlier one in this array would win.
            foreach (eDiabetesType leType in new[] { eDiabetesType.Diabetes1, eDiabetesType.Type2Diabetes, eDiabetesType.GestationalDiabetes, eDiabetesType.Other })
            {
                // Ordinal comparison: case, accents and spacing must match the translation
                // exactly.
                if (string.CompareOrdinal(ptText, leType.GetTranslation()) == 0)
                {
                    return leType;
                }
            }
            return eDiabetesType.NoInput;
        }
    }
}
