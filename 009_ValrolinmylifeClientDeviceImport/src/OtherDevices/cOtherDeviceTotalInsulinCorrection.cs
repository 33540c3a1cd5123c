/*
 * Adds the bolus amounts of each local calendar day to that day's total daily insulin event.
 * ProcessEvent accepts events in any order. Boluses seen before a day's total event are summed in
 * a per-day buffer and handed over when the event arrives. Boluses seen afterwards go straight
 * into the event. A day that has boluses but never gets a total event keeps its sum in the buffer,
 * and that sum reaches no event.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using NodaTime;

namespace Valrolin.mylife.Client.DeviceImport.OtherDevices
{
    internal class cOtherDeviceTotalInsulinCorrection
    {
        /// <summary>
        /// Signals a second total event for the same day, and carries the first one so the caller
        /// can log both times.
        /// </summary>
        private class cEventAlreadyExistsException : Exception
        {
            public cEventTotalDailyInsulin ExistingEvent { get; private set; }

            public cEventAlreadyExistsException(cEventTotalDailyInsulin poExsitingEvent)
            {
                this.ExistingEvent = poExsitingEvent;
            }
        }

        /// <summary>
        /// Per-day holder. Before SetEvent, amounts collect in mdSumBolusTmp; after it, they are
        /// passed to the event's AddBolus. For example, 2 and 3 units added first hand 5 to the
        /// event on SetEvent, and a later 1 goes to AddBolus directly.
        /// </summary>
        private class cInsulinSumForADay
        {
            private cEventTotalDailyInsulin moTotalInsulinEvent;
            private decimal mdSumBolusTmp;

            public void Add(decimal pdValue)
            {
                if (moTotalInsulinEvent != null)
                {
                    moTotalInsulinEvent.AddBolus(pdValue);
                }
                else
                {
                    mdSumBolusTmp += pdValue;
                }
            }

            /// <summary>
            /// A second call throws before touching the new event, so the new event receives no
            /// boluses and the first event keeps collecting them.
            /// </summary>
            public void SetEvent(cEventTotalDailyInsulin poTotalInsulinEvent)
            {
                if (moTotalInsulinEvent != null)
                {
                    throw new cEventAlreadyExistsException(moTotalInsulinEvent);
                }
                poTotalInsulinEvent.AddBolus(mdSumBolusTmp);
                moTotalInsulinEvent = poTotalInsulinEvent;
            }
        }

        private Dictionary<LocalDate, cInsulinSumForADay> moSums;
        private cDateTimeService moDateTimeService;

        public cOtherDeviceTotalInsulinCorrection(cDateTimeService poDateTimeService)
        {
            this.moDateTimeService = poDateTimeService;
            this.moSums = new Dictionary<LocalDate, cInsulinSumForADay>();
        }

        /// <summary>
        /// The minute offset shifts the event time before the date is taken, so a bolus delivered
        /// over a duration counts on the day it ends. For example, an extended bolus at 23:30
        /// lasting 60 minutes belongs to the next day.
        /// </summary>
        private cInsulinSumForADay GetInsulinSumForDay(Instant poInstant, long plPlusMinutes)
        {
            LocalDateTime loTimestamp = moDateTimeService.GetAsLocalDateTime(poInstant).PlusMinutes(plPlusMinutes);
            LocalDate loDate = new LocalDate(loTimestamp.Year, loTimestamp.Month, loTimestamp.Day);

            cInsulinSumForADay loInsulinSum;
            if (!moSums.TryGetValue(loDate, out loInsulinSum))
            {
                loInsulinSum = new cInsulinSumForADay();
                moSums[loDate] = loInsulinSum;
            }
            return loInsulinSum;
        }

        private void AddBolusForDay(Instant poInstant, long plPlusMinutes, decimal pdAmount)
        {
            GetInsulinSumForDay(poInstant, plPlusMinutes).Add(pdAmount);
        }

        private void SetTotalInsulinEventForDay(cEventTotalDailyInsulin poEvent)
        {
            cInsulinSumForADay loInsulinSum = GetInsulinSumForDay(poEvent.EventDateTime, 0);

            try
            {
                loInsulinSum.SetEvent(poEvent);
            }
            catch (cEventAlreadyExistsException loEvenException)
            {
                LocalDateTime loExistingDate = moDateTimeService.GetAsLocalDateTime(loEvenException.ExistingEvent.EventDateTime);
                LocalDateTime loNewDate = moDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime);
                string ltCrLf = Environment.NewLine;
                string ltWarningText = "Inconsitent data: There are two TOTAL_DAILY_INSULIN events for the same day:" + ltCrLf
                    + "At {0} and at {1}." + ltCrLf
                    + "All bolusses for this day are added to the event at {0}.";
                aLogger.LogWarning(this, String.Format(ltWarningText, loExistingDate, loNewDate));
            }
        }

        /// <summary>
        /// Other event type ids are ignored. Each cast expects the event object to match its type
        /// id; a mismatch throws InvalidCastException.
        /// </summary>
        public void ProcessEvent(cEvent poEvent)
        {
            switch (poEvent.EventTypeId)
            {
                case cManufacturerEventTypes.TotalDailyInsulinId:
                    cEventTotalDailyInsulin loTotalDailyInsulin = (cEventTotalDailyInsulin)poEvent;
                    SetTotalInsulinEventForDay(loTotalDailyInsulin);
                    break;
                case cManufacturerEventTypes.MealBolusId:
                    cEventBolus loBolus = (cEventBolus)poEvent;
                    AddBolusForDay(loBolus.EventDateTime, 0, loBolus.AmountOfBolus);
                    break;
                case cManufacturerEventTypes.BolusExtended:
                    cEventExtendedBolus loExtendedBolus = (cEventExtendedBolus)poEvent;
                    AddBolusForDay(loExtendedBolus.EventDateTime, loExtendedBolus.DurationInMin, loExtendedBolus.AmountOfBolus);
                    break;
                // The immediate part counts on the start day, and the extended part counts on the
                // day it ends.
                case cManufacturerEventTypes.BolusCombined:
                    cEventCombinedBolus loCombinedBolus = (cEventCombinedBolus)poEvent;
                    AddBolusForDay(loCombinedBolus.EventDateTime, 0, loCombinedBolus.AmountOfBolusImmediate);
                    AddBolusForDay(loCombinedBolus.EventDateTime, loCombinedBolus.DurationInMin, loCombinedBolus.AmountOfBolus);
                    break;
                default:
                    break;
            }
        }
    }
}
