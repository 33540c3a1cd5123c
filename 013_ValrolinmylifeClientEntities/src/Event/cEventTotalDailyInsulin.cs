using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Valrolin.mylife.Data.TypeConverters;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event for total daily insulin
    /// </summary>
    [DataContract(Name = "cEventTotalDailyInsulin")]
    public class cEventTotalDailyInsulin : cEvent
    {
        #region DataMembers

        /// <summary>
        /// backing field for Bolus
        /// </summary>
        protected decimal mdBolus;

        /// <summary>
        /// Gets the Bolus
        /// </summary>
        public decimal Bolus
        {
            get { return mdBolus; }
        }

        /// <summary>
        /// backing field for Basal
        /// </summary>
        protected decimal mdBasal;

        /// <summary>
        /// Gets the Basal
        /// </summary>
        public decimal Basal
        {
            get { return mdBasal; }
        }

        /// <summary>
        /// backing field for Total
        /// </summary>
        protected decimal mdTotal;

        /// <summary>
        /// Gets the Total
        /// </summary>
        public decimal Total
        {
            get { return mdTotal; }
        }

        /// <summary>
        /// backing field for IsTotalOnly
        /// </summary>
        protected bool mbIsTotalOnly;

        /// <summary>
        /// Gets whether only the total amount is being displayed.
        /// </summary>
        public bool IsTotalOnly
        {
            get { return mbIsTotalOnly; }
        }
        #endregion

        /// <summary>
        /// Lets derived types set all four values directly without decoding anything.
        /// </summary>
        protected cEventTotalDailyInsulin(decimal pdBolus, decimal pdBasal, decimal pdTotal, bool pbIsTotalOnly)
        {
            mdBolus = pdBolus;
            mdBasal = pdBasal;
            mdTotal = pdTotal;
            mbIsTotalOnly = pbIsTotalOnly;
        }

        /// <summary>
        /// If the JSON payload cannot be decoded, the legacy value is read as the total and the
        /// event is marked total-only, so no bolus or basal split is shown.
        /// </summary>
        public cEventTotalDailyInsulin(string ptJson, string ptLegacyValue)
        {
            if (!cTotalDailyInsulinEventCodec.TryDecode(ptJson, out mdBolus, out mdBasal, out mdTotal, out mbIsTotalOnly))
            {
                mdTotal = cDecimalConverter.ToDecimal(ptLegacyValue);
                mbIsTotalOnly = true;
            }
        }

        /// <summary>
        /// Adds the given summand to the internal bolus state, updating total and the sync payload.
        /// </summary>
        public void AddBolus(decimal pdSummand)
        {
            // Total rises by the same summand as bolus, so Total minus Bolus stays equal to the
            // basal part.
            mdBolus += pdSummand;
            mdTotal += pdSummand;
            // The payload is rebuilt from all four values, so a total known only from a legacy
            // value is kept, and a total-only event stays total-only.
            InformationFromDevice = cTotalDailyInsulinEventCodec.Encode(mdBolus, mdBasal, mdTotal, mbIsTotalOnly);
        }

        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            return Total.ToString("N2");
        }

        /// <summary>
        /// Gets the value of the event casted to decimal.
        /// </summary>
        /// <returns></returns>
        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return this.Total;
        }

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            // A total-only event has no bolus/basal split to show, so it gets no detail text.
            if (this.IsTotalOnly) return string.Empty;
            return String.Format(MylifeTranslationDesigner.GetString("EventTotalDailyInsulinInformation"), this.Bolus, this.Basal);
        }
    }
}
