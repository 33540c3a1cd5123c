/*
 * Turns an event's device payload into display text. A blank payload yields nothing, an encoded
 * localized message is decoded by cLocalizedMessageCodec, and any other text is looked up as a
 * translation key. If none of these produces text, the base class formatting is used.
 */
using System.Runtime.Serialization;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Shares the contract name cEventText with the cEventText class.
    /// </summary>
    [DataContract(Name = "cEventText")]
    public class cEventLocalizedInformation : cEvent
    {
        #region Methods

        protected bool TryGetLocalizedInformation(out string ptLocalizedInformation)
        {
            if (string.IsNullOrWhiteSpace(InformationFromDevice))
            {
                ptLocalizedInformation = null;
                return false;
            }

            if (cLocalizedMessageCodec.TryDecodeLocalizedMessage(InformationFromDevice, out ptLocalizedInformation))
            {
                return true;
            }

            // Only for LEGACYCODE
            ptLocalizedInformation = MylifeTranslationDesigner.GetString(InformationFromDevice);
            // Success here depends only on the lookup result being non-null.
            return ptLocalizedInformation != null;
        }

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            string ltLocalizedInformation;
            if (TryGetLocalizedInformation(out ltLocalizedInformation))
            {
                return ltLocalizedInformation;
            }

            return base.GetFormattedInformationFromDevice();
        }
        #endregion
    }
}
