/*
 * Basal dose event whose numeric value is rounded for display and which suppresses device text.
 * Value and Basal read and write the same field, so setting either changes both getters, though
 * the notification names only the property that was set. The constructor writes the field
 * directly, so construction raises no change notification.
 */
using System;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventBasal : cEvent
    {
        #region Fields ============================================================================
        private decimal mdBasal;
        private bool mbIsTemporary;
        #endregion Fields

        #region Properties ========================================================================
        public decimal Value { get => mdBasal; set => SetProperty(() => Value, ref mdBasal, value); }
        public decimal Basal { get => mdBasal; set => SetProperty(() => Basal, ref mdBasal, value); }
        #endregion Properties

        #region Constructors ======================================================================
        public cEventBasal(decimal pdBasal)
        {
            this.mdBasal = pdBasal;
        }
        #endregion Constructors

        #region Methods ===========================================================================
        /// <summary>
        /// Math.Round on a decimal rounds midpoints to even by default, e.g. 1.125 becomes 1.12 and
        /// 1.135 becomes 1.14.
        /// </summary>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return Math.Round(Basal, 2);
        }

        public override string GetValueAsText(iFormatting poFormatting)
        {
            return poFormatting.GetFormattedDecimal(Math.Round(Basal, 2));
        }

        /// <summary>
        /// Returns empty text, so no device information is shown for this event.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            return "";
        }
        #endregion Methods
    }
}
