/*
 * Holds the table of device event types the client knows by id, each with a translated label and
 * an icon, plus static helpers that sort raw event type ids into groups such as glucose, bolus,
 * basal and priming. The constructor stores the entity factory and then builds the table at once,
 * so each instance has its list ready, while the static helpers need no instance.
 * GetManufacturerEventTypes and GetEditableManufacturerEventTypes hand out new lists drawn from
 * that table, the second filtered by EditableEventTypes. GetStoredEventTypes maps a report-level
 * event type to the stored ids a query has to cover.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.CommonUIResources.Properties;

namespace Valrolin.mylife.Client.Services
{
    public class cManufacturerEventTypes
    {
        private readonly cEventTypeFactory moEventTypeFactory;

        /// <summary>
        /// Lookup table built by FillManufacturerEventList; each call to that method replaces it as
        /// a whole, and callers only ever receive copies or filtered lists of it.
        /// </summary>
        private List<cEventType> moManufacturerEventTypes;

        // Event type ids, as the device importers write them.
        public const int BloodGlucoseMeasurementId = 2;
        public const int TotalDailyInsulinId = 3;
        public const int mcTypeIdBasalProfileTemp = 4;
        public const int MealBolusId = 5;
        public const int BolusExtended = 6;
        public const int BolusCombined = 7;
        public const int FoodId = 8;
        public const int ExerciseId = 9;
        public const int BlockAlarmOffId = 14;
        public const int DateChangedId = 15;
        public const int TimeChangedId = 16;
        /// <summary>
        /// Id 17 is the one IsBasalRateEventType checks, and it is part of the insulin group in
        /// GetStoredEventTypes.
        /// </summary>
        public const int mcTypeIdBasalRate = 17;
        public const int BlockAlarmOnId = 18;
        public const int OtherMeasurementId = 19;
        public const int PrimingFinishedId = 20;
        public const int PumpModeChangedId = 21;
        /// <summary>
        /// Id 22 is the one IsBasalEventType checks, kept apart from the basal rate id 17.
        /// </summary>
        public const int BasalInsulinId = 22;
        public const int mcTypeIdMotionDetected = 23;
        public const int mcTypeIdPauseDetected = 24;
        public const int mcTypeIdInitiatedFromSystemCommon = 28;
        public const int mcTypeIdInitiatedFromSystemCommonFirmware = 29;

        /// <summary>
        /// Ids treated as blood glucose values. 1 and 2 match the BloodGlucose and
        /// BloodGlucoseManualEntry entries of the table, but 27 has no entry there, so
        /// IsBgValueEventType accepts it even though it is never listed.
        /// </summary>
        private static readonly HashSet<int> moBloodGlucoseEventTypes = new HashSet<int>() { 1, 2 , 27 };

        public static bool IsBasalRateEventType(int piEventTypeId)
        {
            return piEventTypeId == mcTypeIdBasalRate;
        }
        public static bool IsBasalEventType(int piEventTypeId)
        {
            return piEventTypeId == BasalInsulinId;
        }

        /// <summary>
        /// Ids whose events can be edited: other measurement (19), exercise (9), food (8), meal
        /// bolus (5), manual glucose (2) and basal insulin (22). The list is public and mutable, so
        /// any change to it affects later calls to GetEditableManufacturerEventTypes on this
        /// instance.
        /// </summary>
        public List<int> EditableEventTypes = new List<int>() { 19, 9, 8, 5, 2, 22 };

        private static readonly HashSet<int> moDecimalValueEventTypes = new HashSet<int>() { };

        public cManufacturerEventTypes(cEventTypeFactory poEventTypeFactory)
        {
            this.moEventTypeFactory = poEventTypeFactory;
            // Runs only after the factory is stored, because every GeEventFor call goes through
            // it.
            this.FillManufacturerEventList();
        }

        public static int[] GetBloodGlucoseEventTypes()
        {
            // Returns a fresh array on each call, so a caller can change it without touching the
            // set.
            return moBloodGlucoseEventTypes.ToArray();
        }

        /// <summary>
        /// The stored ids a report's event type of cEventType stands for: glucose, insulin (bolus
        /// and basal, as the reports read them together), food or exercise; any other id stands
        /// for itself.
        /// </summary>
        public static int[] GetStoredEventTypes(int piEventTypeId)
        {
            // Traced: cEventType.NutritionCarbohydrates gives { 8 }, BloodGlucose gives the three
            // glucose ids 1, 2 and 27, and each of the four insulin cases gives the same six ids.
            switch (piEventTypeId)
            {
                case cEventType.BloodGlucose:
                    return GetBloodGlucoseEventTypes();
                case cEventType.InsulinBolus:
                case cEventType.InsulinManualBolus:
                case cEventType.BolusAndBasalRate:
                case cEventType.BolusAndBasalRatePump:
                    return new[] { MealBolusId, BolusExtended, BolusCombined, mcTypeIdBasalRate, BasalInsulinId, mcTypeIdBasalProfileTemp };
                case cEventType.NutritionCarbohydrates:
                    return new[] { FoodId };
                case cEventType.Exercise_old:
                    return new[] { ExerciseId };
            }
            // Fallback: an id that matches none of the cases comes back alone in a one-element
            // array, so callers can always query by a list.
            return new[] { piEventTypeId };
        }

        public static bool IsBgValueEventType(int piEventTypeId)
        {
            return moBloodGlucoseEventTypes.Contains(piEventTypeId);
        }

        public static bool IsDecimalValueEventType(int piEventTypeId)
        {
            return moDecimalValueEventTypes.Contains(piEventTypeId);
        }

        public List<cEventType> GetManufacturerEventTypes()
        {
            // Caller should not be able to modify the lookup table
            return new List<cEventType>(this.moManufacturerEventTypes);
        }

        public static bool IsBolusEvent(int piEventId)
        {
            // Ids 5, 6 and 7 are MealBolusId, BolusExtended and BolusCombined. Any other id is not
            // a bolus, including the total daily insulin id 3.
            switch (piEventId)
            {
                case 5:
                case 7:
                case 6:
                    return true;
            }
            return false;
        }

        public static bool IsPrimingEvent(int piEventId)
        {
            // Ids 20, 23 and 24 are PrimingFinishedId, mcTypeIdMotionDetected and
            // mcTypeIdPauseDetected, which the table labels Priming, TubePriming and
            // NeedlePriming.
            switch (piEventId)
            {
                case 20:
                case 23:
                case 24:
                    return true;
            }
            return false;
        }

        public List<cEventType> GetEditableManufacturerEventTypes()
        {
            // The result follows the order of the table, not the order of EditableEventTypes. With
            // the default list it yields ids 2, 5, 8, 9, 22, 19, because the table places 22
            // before 19.
            IEnumerable<cEventType> loMatchList = moManufacturerEventTypes.Where(moManufacturerEventType => this.EditableEventTypes.Contains(moManufacturerEventType.Id));

            // When nothing matches, a new empty list is returned.
            if (loMatchList == null || loMatchList.Count() == 0)
            {
                return new List<cEventType>();
            }
            else
            {
                return loMatchList.ToList();
            }
        }

        public void FillManufacturerEventList()
        {
            // Entries are not in id order: 22 follows 17, 24 comes before 23, and 26 comes before
            // 25, and GetManufacturerEventTypes returns them in this order. Ids 27, 28 and 29 have
            // no entry. Labels are looked up by key when the table is built, so calling this again
            // rebuilds the table with whatever the translation lookup gives at that moment.
            moManufacturerEventTypes = new List<cEventType>()
            {
                GeEventFor(
                    1,
                    MylifeTranslationDesigner.GetString("BloodGlucose"),
                    Resources.evtBloodGlucose),
                GeEventFor(
                    2,
                    MylifeTranslationDesigner.GetString("BloodGlucoseManualEntry"),
                    Resources.evtBloodGlucoseManual),
                GeEventFor(
                    3,
                    MylifeTranslationDesigner.GetString("TotalDailyInsulin"),
                    Resources.evtTotalDailyBasalRate),
                GeEventFor(
                    4,
                    MylifeTranslationDesigner.GetString("TemporaryBasalRate"),
                    Resources.evtTemporaryBasalRate),
                GeEventFor(
                    5,
                    MylifeTranslationDesigner.GetString("Bolus"),
                    Resources.evtBolus),
                GeEventFor(
                    6,
                    MylifeTranslationDesigner.GetString("BolusExtended"),
                    Resources.evtBolusExtended),
                GeEventFor(
                    7,
                    MylifeTranslationDesigner.GetString("BolusCombined"),
                    Resources.evtBolusCombined),
                GeEventFor(
                    8,
                    MylifeTranslationDesigner.GetString("Carbohydrates"),
                    Resources.evtCarbohydrates),
                GeEventFor(
                    9,
                    MylifeTranslationDesigner.GetString("Exercise"),
                    Resources.evtExercise),
                GeEventFor(
                    10,
                    MylifeTranslationDesigner.GetString("PodActivated"),
                    Resources.evtPodActivated),
                GeEventFor(
                    11,
                    MylifeTranslationDesigner.GetString("PodDeactivated"),
                    Resources.evtPodDeactivated),
                GeEventFor(
                    12,
                    MylifeTranslationDesigner.GetString("DeliveryStopped"),
                    Resources.evtDeliveryStopped),
                GeEventFor(
                    13,
                    MylifeTranslationDesigner.GetString("DeliveryStarted"),
                    Resources.evtDeliveryStarted),
                GeEventFor(
                    14,
                    MylifeTranslationDesigner.GetString("Alarm"),
                    Resources.evtAlarm),
                GeEventFor(
                    15,
                    MylifeTranslationDesigner.GetString("ChangedDate"),
                    Resources.evtChangedDate),
                GeEventFor(
                    16,
                    MylifeTranslationDesigner.GetString("ChangedTime"),
                    Resources.evtChangedTime),
                GeEventFor(
                    17,
                    MylifeTranslationDesigner.GetString("BasalRate"),
                    Resources.evtBasalRate),
                GeEventFor(
                    22,
                    MylifeTranslationDesigner.GetString("Basal"),
                    Resources.evtTotalDailyBasalRate),
                GeEventFor(
                    18,
                    MylifeTranslationDesigner.GetString("Indications"),
                    Resources.evtIndications),
                GeEventFor(
                    19,
                    MylifeTranslationDesigner.GetString("InfusionSetChange"),
                    Resources.evtInfusionSetChange),
                GeEventFor(
                    20,
                    MylifeTranslationDesigner.GetString("Priming"),
                    Resources.evtPriming),
                GeEventFor(
                    21,
                    MylifeTranslationDesigner.GetString("Rewind"),
                    Resources.evtRewind),
                GeEventFor(
                    24,
                    MylifeTranslationDesigner.GetString("NeedlePriming"),
                    Resources.evtNeedlePriming),
                GeEventFor(
                    23,
                    MylifeTranslationDesigner.GetString("TubePriming"),
                    Resources.evtTubePriming),
                GeEventFor(
                    26,
                    MylifeTranslationDesigner.GetString("ChangedBasalRateCap"),
                    Resources.evtBasalRateCap),
                GeEventFor(
                    25,
                    MylifeTranslationDesigner.GetString("ChangedBolusAmountCap"),
                    Resources.evtBolusAmountCap)
            };
        }
        /// <summary>
        /// Forwards the id, label and icon unchanged to the factory that the constructor stored.
        /// </summary>
        private cEventType GeEventFor(int piEventTypeId, string ptDescriptionLabel, System.Drawing.Bitmap poIconToUse)
        {
            return this.moEventTypeFactory.GetManufacturerEvent(piEventTypeId, ptDescriptionLabel, poIconToUse);
        }
    }
}
