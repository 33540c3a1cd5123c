/*
 * Abstract base for pump settings. It holds plain get/set values for the bolus step, remaining
 * lifetime, power state, last basal rate event and the bolus and basal caps, plus read-only labels
 * that turn the step and both caps into display text using strings from MylifeTranslationDesigner.
 */
namespace Valrolin.mylife.Client.Entities
{
    using Client.Entities.Event;
    using Valrolin.mylife.Core.AppLanguage;

    public abstract class cYpsopumpSettings
    {
        public decimal BolusIncStep { get; set; }
        public string BolusIncStepLabel
        {
            get
            {
                // Fills the translated InsulinAmountWithUnit template with BolusIncStep and makes
                // no zero check, unlike the two cap labels.
                return string.Format(MylifeTranslationDesigner.GetString("InsulinAmountWithUnit"), this.BolusIncStep);
            }
        }

        public int RemainingLifetime { get; set; }
        public bool PumpIsOn { get; set; }

        public cEventBasalRate LastEventBasalRate { get; set; }

        public decimal BolusAmountCap { get; set; }
        public string BolusAmountCapLabel
        {
            get
            {
                // A cap of zero or less shows "---" instead of an amount.
                if (this.BolusAmountCap > 0m)
                {
                    return string.Format(MylifeTranslationDesigner.GetString("InsulinAmountWithUnit"), this.BolusAmountCap);
                }

                return "---";
            }
        }

        public decimal BasalRateCap { get; set; }
        public string BasalRateCapLabel
        {
            get
            {
                if (this.BasalRateCap > 0m)
                {
                    // The concatenation formats the decimal with the current culture.
                    return this.BasalRateCap + " " + MylifeTranslationDesigner.GetString("UnitsPerHour");
                }

                return "---";
            }
        }
    }
}
