/*
 * Basal rate event whose rate and temporary flag are fixed at construction. The constructor also
 * encodes both into InformationFromDevice, so the stored device text matches the typed fields.
 * Display uses the rate rounded to two places, and the formatted device information shows only a
 * translated label for temporary rates.
 */
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventBasalRate : cEvent
    {
        #region Fields ============================================================================
        private decimal mdBasalRate;
        private bool mbIsTemporary;
        private bool mbIsManualInjected;

        #endregion Fields
        #region Properties ========================================================================
        /// <summary>
        /// Read-only, because the encoded InformationFromDevice written by the constructor would no
        /// longer match a changed rate or flag.
        /// </summary>
        public decimal BasalRate => mdBasalRate;
        public bool IsTemporary => mbIsTemporary;

        public bool IsManualInjected
        {
            get => mbIsManualInjected;
            set => SetProperty(() => IsManualInjected, ref mbIsManualInjected, value, false);
        }
        #endregion Properties

        #region Constructors ======================================================================
        public cEventBasalRate(decimal pdBasalRate, bool pbTemporary = false)
            : base()
        {
            mdBasalRate = pdBasalRate;
            mbIsTemporary = pbTemporary;
            // This assignment goes through the inherited property setter, unlike the two field
            // writes above.
            InformationFromDevice = cEventValuesEncoder.EncodeBasalRateEventValues(pdBasalRate, pbTemporary);
        }
        #endregion Constructors
        #region Methods ===========================================================================
        /// <summary>
        /// Midpoints round to even, e.g. 0.755 becomes 0.76 and 0.745 becomes 0.74.
        /// </summary>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return System.Math.Round(BasalRate, 2);
        }

        public override string GetValueAsText(iFormatting poFormatting)
        {
            return poFormatting.GetFormattedDecimal(System.Math.Round(BasalRate, 2));
        }

        /// <summary>
        /// The device text itself is never shown here: a temporary rate gives the translated
        /// "BasalRateTypeTemporary" label and any other rate gives empty text.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            if (IsTemporary)
            {
                return MylifeTranslationDesigner.GetString("BasalRateTypeTemporary");
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion Methods
    }
}
