/*
 * Carbohydrate intake event built from an amount in grams of carbohydrate or BE through
 * FromValueIn. Its numeric value is converted to the user's preferred nutrition unit by
 * iFormatting, and its text is the formatted form of that same number. Any other unit throws
 * ArgumentOutOfRangeException.
 */
using System;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventCarb : cEvent
    {
        private sNutrition moValue;

        public sNutrition Value { get => moValue; set => SetProperty(() => Value, ref moValue, value); }

        public static cEventCarb FromValueIn(decimal pdValue, eNutritionUnit peNutritionUnit)
        {
            switch (peNutritionUnit)
            {
                case eNutritionUnit.Carbohydrate:
                    return new cEventCarb() { Value = sNutrition.FromCarb(pdValue) };

                case eNutritionUnit.BE:
                    return new cEventCarb() { Value = sNutrition.FromBE(pdValue) };

                default: throw new ArgumentOutOfRangeException(nameof(peNutritionUnit), peNutritionUnit, null);
            }

        }

        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return poFormatting.GetNutritionInPreferredUnit(Value);
        }

        /// <summary>
        /// Reuses GetValueAsDecimal so the text always shows the converted amount, not the stored
        /// one.
        /// </summary>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            return poFormatting.GetFormattedDecimal(GetValueAsDecimal(poFormatting));
        }
    }
}
