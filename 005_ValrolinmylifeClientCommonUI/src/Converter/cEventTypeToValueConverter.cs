/*
 * Builds the value text shown for an event: the number formatted for its kind, a space, and a unit
 * label. Values[0] is the event, values[2] the blood glucose unit and values[3] the iFormatting
 * used by the insulin, exercise and food texts; values[1] is not read. Event type ids are tested
 * in the order below and the first match wins; an unmatched type gives an empty string.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Valrolin.mylife.Client.Entities.Event;
    using Valrolin.mylife.Client.Services;
    using Valrolin.mylife.Core.AppLanguage;
    using Valrolin.mylife.Core.Common;
    using Valrolin.mylife.Core.Common.Tools;


    public class cEventTypeToValueConverter : IMultiValueConverter
    {
        #region Implemented Interfaces

        #region IMultiValueConverter

        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // The unit and formatter are cast before any type test, so wrongly typed inputs throw
            // even for events that would give an empty string.
            eBloodGlucoseUnit lBloodGlucoseUnit = (eBloodGlucoseUnit) poValues[2];
            cEvent lEvent = poValues[0] as cEvent;
            iFormatting iConverter = (iFormatting)poValues[3];
            


            if (cManufacturerEventTypes.IsBgValueEventType(lEvent.EventTypeId))
            {
                // Blood glucose is the one case formatted by the value itself in the bound unit
                // rather than through iFormatting.
                return (lEvent as cEventBg).Value.GetAsTextInUnits(lBloodGlucoseUnit) 
                               + " "
                               + lBloodGlucoseUnit.GetTranslation();
            }

            // Basal rate is tested before basal, so an id matching both gets the per-hour label.
            if (cManufacturerEventTypes.IsBasalRateEventType(lEvent.EventTypeId))
            {
                return (lEvent as cEventBasalRate).GetValueAsText(iConverter) 
                               + " "
                               + MylifeTranslation.UnitsPerHour;
            }

            if (cManufacturerEventTypes.IsBasalEventType(lEvent.EventTypeId))
            {
                return (lEvent as cEventBasal).GetValueAsText(iConverter)
                               + " "
                               + MylifeTranslation.UnitsInsulin;
            }

            if (cManufacturerEventTypes.IsBolusEvent(lEvent.EventTypeId))
            {
                return lEvent.GetValueAsText(iConverter)
                               + " "
                               + MylifeTranslation.UnitsInsulin;
            }

            if (cManufacturerEventTypes.ExerciseId == lEvent.EventTypeId)
            {
                return lEvent.GetValueAsText(iConverter)
                               + " "
                               + MylifeTranslation.ExerciseDurationMin;
            }

            if (cManufacturerEventTypes.FoodId == lEvent.EventTypeId)
            {
                return lEvent.GetValueAsText(iConverter)
                               + " "
                               + eNutritionUnit.Carbohydrate.GetTranslation();
            }

            return "";
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
