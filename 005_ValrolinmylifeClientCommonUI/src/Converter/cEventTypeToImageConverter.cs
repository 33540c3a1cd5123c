/*
 * Picks the icon resource for an event row from the application resources. Values[0] is the event;
 * for blood glucose events values[1] must be the patient profile, whose target range sets the
 * circle colour. Blood glucose is tested first, then bolus, basal, exercise and food event type
 * ids, and the first match wins; any other event yields null. Keys are looked up with
 * FindResource, which throws if a key is missing.
 */
namespace Valrolin.mylife.Client.CommonUI.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Valrolin.mylife.Client.Entities;
    using Valrolin.mylife.Client.Entities.Event;
    using Valrolin.mylife.Client.Services;
    using Valrolin.mylife.Core.Common;


    public class cEventTypeToImageConverter : IMultiValueConverter
    {
        #region Implemented Interfaces

        #region IMultiValueConverter

        public object Convert(object[] poValues, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            cEvent lEvent = poValues[0] as cEvent;

            // Colored Circle
            if (lEvent is cEventBg lEventBg)
            {
                decimal lBloodGlucoseValueInMg = lEventBg.Value.AsMgDl;
                cPatientProfile lPatientProfile = (cPatientProfile)poValues[1];
                sBloodGlucose lAlarmThreshold = (sBloodGlucose) poValues[2]; 
             
                // The CB marker takes precedence over the range check; a null Marker counts as no
                // marker.
                if (lEventBg.Marker?.Contains("CB") == true)
                {
                    return Application.Current.FindResource("BlueCircle");
                }

                // Bounds compare in mg/dl and are inclusive for green: with a target of 70 to 180,
                // a value of 65 gives red, 180 gives green and 181 gives orange.
                if (lBloodGlucoseValueInMg < lPatientProfile.GlucoseTargetLower.AsMgDl)
                {
                    return Application.Current.FindResource("RedCircle");
                }

                if (lBloodGlucoseValueInMg > lPatientProfile.GlucoseTargetUpper.AsMgDl)
                {
                    return Application.Current.FindResource("OrangeCircle");
                }

                return Application.Current.FindResource("GreenCircle");
            }

            if (cManufacturerEventTypes.IsBolusEvent(lEvent.EventTypeId))
            {
                // Only events not entered by hand get a device bolus icon, and only for meal,
                // combined and extended ids; manual entries and any other bolus id fall through to
                // the pen icon.
                if (!lEvent.EventSourceIsManualEntry)
                {
                    switch (lEvent.EventTypeId)
                    {
                        case cManufacturerEventTypes.MealBolusId:
                            return Application.Current.FindResource("evtBolus");

                        case cManufacturerEventTypes.BolusCombined:
                            return Application.Current.FindResource("evtBolusCombined");

                        case cManufacturerEventTypes.BolusExtended:
                            return Application.Current.FindResource("evtBolusExtended");
                    }
                }

                return Application.Current.FindResource("BolusPen");
            }

            if (cManufacturerEventTypes.IsBasalEventType(lEvent.EventTypeId) 
                || cManufacturerEventTypes.IsBasalRateEventType(lEvent.EventTypeId))
            {
                return Application.Current.FindResource("BasalPump");
            }

            if (cManufacturerEventTypes.ExerciseId == lEvent.EventTypeId)
            {
                return Application.Current.FindResource("Exercise");
            }

            if (cManufacturerEventTypes.FoodId == lEvent.EventTypeId)
            {
                return Application.Current.FindResource("Carbohydrate");
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        #endregion
    }
}
