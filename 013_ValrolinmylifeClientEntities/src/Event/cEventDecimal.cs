using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event to save a decimal. 
    /// </summary>
    public class cEventDecimal : cEvent
    {
        #region Properties
        /// <summary>
        /// Backingfield for the event´s decimal value.
        /// </summary>
        private decimal mdValue = decimal.Zero;

        /// <summary>
        /// Gets or sets the data member Value.
        /// </summary>
        public decimal Value
        {
            get { return this.mdValue; }
            // SetProperty raises change notification when the value is assigned.
            set { SetProperty(() => Value, ref this.mdValue, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the value of the event casted to decimal.
        /// </summary>
        /// <returns></returns>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return this.Value;
        }

        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            // Unlike the bolus events, the text comes from the supplied formatting rather than a
            // fixed "N2".
            return poFormatting.GetFormattedDecimal(this.Value);
        }
        #endregion
    }
}
