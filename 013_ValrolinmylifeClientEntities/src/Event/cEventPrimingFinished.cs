using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event to save a priming amount. 
    /// </summary>
    [XmlType(Namespace = "Valrolin.mylife.2012.10.23")]
    [DataContract(Namespace = "Valrolin.mylife.2012.10.23", Name = "cEventBasalratechanged")]
    public class cEventPrimingFinished : cEvent
    {
        public decimal PrimingAmount { get; private set; }

        public int MotionStatus { get; private set; }

        /// <summary>
        /// The private constructor leaves FromJson as the only way to create this event.
        /// </summary>
        private cEventPrimingFinished()
        {
        }

        /// <summary>
        /// The result of TryDecode is ignored, so a payload that cannot be decoded yields whatever
        /// defaults the codec sets in its out values, while the raw JSON is still stored.
        /// </summary>
        public static cEventPrimingFinished FromJson(string ptJson)
        {
            decimal ldPrimingAmount;
            int liMotionStatus;
            cPrimingEventCodec.TryDecode(ptJson, out ldPrimingAmount, out liMotionStatus);

            return new cEventPrimingFinished
                    {
                        PrimingAmount = ldPrimingAmount,
                        MotionStatus = liMotionStatus,
                        InformationFromDevice = ptJson
                    };
        }

        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            return PrimingAmount.ToString("N2");
        }

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            // Omitted to prevent showing "You have primed..."
            return string.Empty;
        }
    }
}
