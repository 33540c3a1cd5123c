using Valrolin.mylife.Core.AppLanguage;
using NodaTime;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// Event to save date changes
    /// </summary>
    [DataContract(Name = "cDateChanged")]
    public class cEventDateChanged : cEvent
    {
        #region Methods
        /// <summary>
        /// Gets the formatted information from device.
        /// </summary>
        public override string GetFormattedInformationFromDevice()
        {
            // Only here to convert "old contract" into new contract and database structure.
            LocalDate changedTo;
            // If the payload cannot be decoded as a date, the raw stored text is returned as it
            // is.
            if (cDateChangedEventCodec.TryDecode(InformationFromDevice, out changedTo))
            {
                // "d" is the short date pattern of the current UI culture.
                string changedToText = changedTo.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
                return string.Format(MylifeTranslationDesigner.GetString("EventDateChangedInformation"), changedToText);
            }

            return InformationFromDevice;
        }
        #endregion
    }
}
