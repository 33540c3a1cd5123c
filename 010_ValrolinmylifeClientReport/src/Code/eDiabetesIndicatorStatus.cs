/*
 * Defines quality ratings for a diabetes indicator and an extension that turns each rating into
 * display text. The text comes from the caller's resource manager and culture when both are given,
 * otherwise from MylifeTranslationDesigner, with the member name as resource key.
 */
using System.Globalization;
using System.Resources;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Report.Code
{
    public enum eDiabetesIndicatorStatus
    {
        Unknown,
        Poor,
        Satisfactory,
        Good,
        Excellent
    }

    public static class eDiabetesIndicatorStatusExtension
    {
        public static string GetTranslation(this eDiabetesIndicatorStatus value, CultureInfo loCultInfo = null, ResourceManager loLanguageManager = null)
        {
            // Passing only one of culture or manager falls back to the default translator.
            bool withCult = (loCultInfo != null && loLanguageManager!=null);

            // Any value outside the named members reaches the default branch and returns this
            // literal untranslated.
            string ltValue = "Unknown";
            switch (value)
            {
                // Unknown returns at once; the other members assign and break, with the same
                // outcome.
                case eDiabetesIndicatorStatus.Unknown:
                    return withCult? loLanguageManager.GetString("Unknown",loCultInfo) : MylifeTranslationDesigner.GetString("Unknown");
                    
                case eDiabetesIndicatorStatus.Poor:
                    ltValue = withCult? loLanguageManager.GetString("Poor", loCultInfo) : MylifeTranslationDesigner.GetString("Poor");
                    break;
                case eDiabetesIndicatorStatus.Satisfactory:
                    ltValue = withCult? loLanguageManager.GetString("Satisfactory", loCultInfo) : MylifeTranslationDesigner.GetString("Satisfactory");
                    break;
                case eDiabetesIndicatorStatus.Good:
                    ltValue = withCult? loLanguageManager.GetString("Good", loCultInfo) : MylifeTranslationDesigner.GetString("Good");
                    break;
                case eDiabetesIndicatorStatus.Excellent:
                    ltValue = withCult? loLanguageManager.GetString("Excellent", loCultInfo) : MylifeTranslationDesigner.GetString("Excellent");
                    break;
                default:
                    break;
            }

            return ltValue;
        }
        
    }
}
