/*
 * Turns the device payload of a time-change event into a localized sentence showing the new time
 * in the current culture's short time pattern "t". If the codec cannot decode the payload, the raw
 * payload is returned unchanged.
 */
using Valrolin.mylife.Core.AppLanguage;
using NodaTime;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event to save time changes
    /// </summary>
    public class cEventTimeChanged : cEvent
    {
        #region Methods

        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            LocalTime changedTo;

            if (cTimeChangedEventCodec.TryDecode(InformationFromDevice, out changedTo))
            {
                var changedToText = changedTo.ToString("t", System.Globalization.CultureInfo.CurrentCulture);
                return string.Format(MylifeTranslationDesigner.GetString("EventTimeChangedInformation"), changedToText);
            }

            return InformationFromDevice;
        }
        #endregion
    }
}
