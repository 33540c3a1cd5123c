using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Unit carbohydrates are shown in; stored as int in the preferences. BreadUnit is the old
    /// unit that is no longer offered and gets replaced by BE.
    /// </summary>
    public enum eNutritionUnit
    {
        None = 0,
        Carbohydrate = 1,
        BE = 2,
        BreadUnit = 3
    }

    public static class cNutritionUnitExtensions
    {
        public static string GetTranslation(this eNutritionUnit peUnit)
        {
            switch (peUnit)
            {
                case eNutritionUnit.Carbohydrate:
                    return MylifeTranslationDesigner.GetString("CarbsG");
                case eNutritionUnit.None:
                    return string.Empty;
                default:
                    return MylifeTranslationDesigner.GetString(peUnit.ToString());
            }
        }
    }

    /// <summary>
    /// An amount of carbohydrates, kept in grams.
    /// </summary>
    public struct sNutrition
    {
        #region constants

        /// <summary>Grams of carbohydrate in one exchange unit.</summary>
        public const decimal GRAMS_PER_BE = 10m;

        #endregion constants

        private readonly decimal mdValueInCarb;

        private sNutrition(decimal pdValueInCarb)
        {
            mdValueInCarb = pdValueInCarb;
        }

        public static sNutrition FromCarb(decimal pdValue) => new sNutrition(pdValue);

        public static sNutrition FromBE(decimal pdValue) => new sNutrition(pdValue * GRAMS_PER_BE);

        public decimal AsCarb => mdValueInCarb;

        public decimal AsBE => mdValueInCarb / GRAMS_PER_BE;

        public decimal InUnits(eNutritionUnit peUnit)
        {
            return peUnit == eNutritionUnit.BE ? AsBE : AsCarb;
        }

        public string GetAsTextInUnits(eNutritionUnit peUnit, string ptFormat)
        {
            return InUnits(peUnit).ToString(ptFormat);
        }
    }
}
