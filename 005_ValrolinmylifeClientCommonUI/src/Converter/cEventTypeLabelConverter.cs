/*
 * One-way converter that turns an event into a translated label for its type. The checks run in a
 * fixed order: blood glucose, then basal rate, other basal types, bolus, and two fixed type ids.
 * An id that matches several tests gets the first matching label, and an unmatched id gives an
 * empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Convert an Event to its EventTypeName.
    /// </summary>
    public class cEventTypeLabelConverter : IValueConverter
    {
        /// <summary>
        /// Convert an Event to its EventTypeName.
        /// </summary>
        public object Convert(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The value is taken with "as", but its id is read at once, so a null or non-event
            // value fails here.
            var loEvent = poValue as cEvent;
            if (cManufacturerEventTypes.IsBgValueEventType(loEvent.EventTypeId))
                return MylifeTranslation.BloodGlucose;
            else if (loEvent.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalRate)
            {
                // Basal-rate events whose cEventBasalRate has IsTemporary set get the temporary
                // label; all other basal-rate events get the plain basal-rate label.
                if (loEvent as cEventBasalRate is var loEventBasal && loEventBasal.IsTemporary) 
                    return MylifeTranslation.TemporaryBasalRate;
                else return MylifeTranslation.BasalRate;
            }
            else if (cManufacturerEventTypes.IsBasalEventType(loEvent.EventTypeId))
                return MylifeTranslation.Basal;
            else if (cManufacturerEventTypes.IsBolusEvent(loEvent.EventTypeId))
                return MylifeTranslation.Bolus;
            else if (9 == loEvent.EventTypeId)
                return MylifeTranslation.Exercise;
            else if (8 == loEvent.EventTypeId)
                return MylifeTranslation.Carbohydrates;
            else return "";
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
