/*
 * Groups the events of one hour into lists by kind and derives display data from them. This
 * includes a combined list, a three-item display slice, sums per kind, an average blood-glucose
 * value and the number of kinds present. AddEvent sends each event to exactly one list.
 * OtherEvents keeps events that match no kind but is left out of AllEvents,
 * MoreEventsThanDisplayed and AmountEventTypes. HourTime starts at -1 until a caller assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cHourEventSortModel
    {
        private iFormatting moFormatting;

        private List<cEvent> mcolEventTypeIDs;

        public cHourEventSortModel(iFormatting poFormatting)
        {
            moFormatting = poFormatting;

            BGEvents = new List<cEventBg>();

            BolusEvents = new List<cEvent>();

            BasalValueEvents = new List<cEvent>();

            BasalRateEvents = new List<cEvent>();

            CarbohydrateEvents = new List<cEvent>();

            ExerciseEvents = new List<cEvent>();

            OtherEvents = new List<cEvent>();

            HourTime = -1;
        }

        public int HourTime { get; set; }

        public List<cEventBg> BGEvents { get; }

        public List<cEvent> BolusEvents { get; }

        public List<cEvent> BasalValueEvents { get; }

        public List<cEvent> BasalRateEvents { get; }

        public List<cEvent> CarbohydrateEvents { get; }

        public List<cEvent> ExerciseEvents { get; }

        public List<cEvent> OtherEvents { get; }

        /// <summary>
        /// Returns at most the first three entries of AllEvents. That order is by kind first (BG,
        /// bolus, basal value, basal rate, carbohydrate, exercise) and by insertion order within
        /// each kind. No sorting by time happens here.
        /// </summary>
        public List<cEvent> EventsToDisplayInChronologicalOrder
        {
            get
            {
                if (AllEvents.Count <= 3)
                {
                    return AllEvents;
                }

                return AllEvents.GetRange(0, 3);
            }
        }

        public List<cEvent> AllEvents
        {
            get
            {
                // A new list is built on every read, so changing it does not affect the per-kind
                // lists.
                List<cEvent> lcolAllEvents = new List<cEvent>();
                lcolAllEvents.AddRange(BGEvents);
                lcolAllEvents.AddRange(BolusEvents);
                lcolAllEvents.AddRange(BasalValueEvents);
                lcolAllEvents.AddRange(BasalRateEvents);
                lcolAllEvents.AddRange(CarbohydrateEvents);
                lcolAllEvents.AddRange(ExerciseEvents);

                return lcolAllEvents;
            }
        }

        public bool MoreEventsThanDisplayed
        {
            get
            {
                // Counts the same six lists as AllEvents. Example: two BG and two bolus events
                // give 4 > 3, so this is true while the display shows two BG events and one bolus.
                return BGEvents.Count + BolusEvents.Count + BasalRateEvents.Count + BasalValueEvents.Count + ExerciseEvents.Count + CarbohydrateEvents.Count > 3;
            }
        }

        public void AddEvent(cEvent poEvent)
        {
            // An event with a BG type must be a cEventBg, or the cast throws. Control measurements
            // skip this branch and go on to the checks below.
            if (cManufacturerEventTypes.IsBgValueEventType(poEvent.EventTypeId) && !((cEventBg)poEvent).IsControlMeasurement())
            {
                BGEvents.Add(poEvent as cEventBg);
                return;
            }

            if (cManufacturerEventTypes.IsBolusEvent(poEvent.EventTypeId))
            {
                BolusEvents.Add(poEvent);
                return;
            }

            if (cManufacturerEventTypes.IsBasalEventType(poEvent.EventTypeId))
            {
                BasalValueEvents.Add(poEvent);
                return;
            }

            // The checks run in order and the first match wins, so an event type accepted by
            // several tests lands in the earliest list.
            if (cManufacturerEventTypes.IsBasalRateEventType(poEvent.EventTypeId))
            {
                BasalRateEvents.Add(poEvent);
                return;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.ExerciseId)
            {
                ExerciseEvents.Add(poEvent);
                return;
            }
            else if (poEvent.EventTypeId == cManufacturerEventTypes.FoodId)
            {
                CarbohydrateEvents.Add(poEvent);
                return;
            }
            else
            {
                // Events kept here do not appear in any combined view or count of this model.
                OtherEvents.Add(poEvent);
            }
        }

        /// <summary>
        /// Averages in mg/dL and rounds to a whole number, with midpoints going to even. Example:
        /// 100 and 101 give 201 / 2 = 100.5, which becomes 100. With no BG events the result is a 0
        /// mg/dL value.
        /// </summary>
        public sBloodGlucose AvgBG
        {
            get
            {
                decimal prAverage = 0;

                if (BGEvents.Any())
                {
                    prAverage = BGEvents.Sum(x => x.Value.AsMgDl);
                    prAverage = System.Math.Round(prAverage / BGEvents.Count, 0);
                }

                return new sBloodGlucose(prAverage, eBGValueType.GlucoseConcentrationInMGDL);
            }
        }

        public decimal SumBolus
        {
            get
            {
                return BolusEvents.Sum(x => x.GetValueAsDecimal(moFormatting));
            }
        }

        public decimal SumBasalValue
        {
            get
            {
                return BasalValueEvents.Sum(x => x.GetValueAsDecimal(moFormatting));
            }
        }

        public decimal SumExercise
        {
            get
            {
                // Each exercise value is parsed from its display text as an integer, and int.Parse
                // throws FormatException on text that is not a whole number.
                return ExerciseEvents.Sum(x => int.Parse(x.GetValueAsText(moFormatting)));
            }
        }

        public decimal SumCarbohydrates
        {
            get
            {
                return CarbohydrateEvents.Sum(x => x.GetValueAsDecimal(moFormatting));
            }
        }

        /// <summary>
        /// Counts how many of the six displayed kinds have at least one event, giving 0 to 6.
        /// Example: BG and carbohydrate events only give 2.
        /// </summary>
        public int AmountEventTypes
        {
            get
            {
                int miStripes = 0;

                if (BGEvents.Any())
                {
                    ++miStripes;
                }

                if (BolusEvents.Any())
                {
                    ++miStripes;
                }

                if (BasalValueEvents.Any())
                {
                    ++miStripes;
                }

                if (BasalRateEvents.Any())
                {
                    ++miStripes;
                }

                if (ExerciseEvents.Any())
                {
                    ++miStripes;
                }

                if (CarbohydrateEvents.Any())
                {
                    ++miStripes;
                }

                return miStripes;
            }
        }
    }
}
