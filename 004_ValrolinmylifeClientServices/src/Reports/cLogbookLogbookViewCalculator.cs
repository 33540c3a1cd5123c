/*
 * Builds per-day logbook models for an inclusive date range. Start first creates one day model per
 * date. It then sends each event to its local day and hour and collects CGM events per day, sorted
 * by time. It also feeds every event to a per-day bolus and basal calculator. Finally it copies
 * that calculator's per-day insulin totals into the day models by position.
 */
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cLogbookLogbookViewCalculator
    {
        private iFormatting moFormatting;
        private cDateTimeService moDateTimeService;

        public cLogbookLogbookViewCalculator(iFormatting poFormatting, cDateTimeService poDateTimeService)
        {
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
        }

        /// <summary>
        /// Orders CGM events by EventDateTime, earliest first, and places a null argument before
        /// the other one.
        /// </summary>
        public int CompareEventCgm(cEventCgm poX, cEventCgm poY)
        {
            if (poX == null)
            {
                return -1;
            }

            if (poY == null)
            {
                return 1;
            }

            if (poX.EventDateTime < poY.EventDateTime)
            {
                return -1;
            }

            return 1;
        }

        public Dictionary<LocalDate, cDayEventSortModel> Start(LocalDate pdtFrom,
                                                                LocalDate pdtTo,
                                                                List<cEvent> pcolEvents,
                                                                eBloodGlucoseUnit pePrefferedBloodGlucoseUnit,
                                                                cPatientProfile poPatientProfile)

        {
            // The insulin calculator covers the same range as the day models, so its per-day
            // totals can be paired with them below.
            cBolusBasalRatePerDayCalculator olBolusCalculator = new cBolusBasalRatePerDayCalculator(moDateTimeService, pdtFrom, pdtTo);

            // Days must exist before events arrive, because events whose date has no entry are not
            // placed in hourly models.
            Dictionary<LocalDate, cDayEventSortModel> lcolDataCollection = InitialzeDataCollection(pdtFrom, pdtTo);



            foreach (cEvent loEvent in pcolEvents)
            {
                SortEventsToHoursAndDay(loEvent, lcolDataCollection);

                olBolusCalculator.ProcessEvent(loEvent);

            }

            // Days without CGM data get an empty list, so later code can read CgmEvents without a
            // null check. Other lists are sorted because the order of incoming events is not
            // relied on.
            foreach (var loTest in lcolDataCollection)
            {
                if (loTest.Value.CgmEvents == null)
                {
                    loTest.Value.CgmEvents = new List<cEventCgm>();
                }
                else
                {
                    loTest.Value.CgmEvents.Sort(CompareEventCgm);
                }
            }

            // This result only serves to receive TotalInsulinAmountPerDay from the calculator.
            cStatisticsResult statisticsResult = new cStatisticsResult(eBloodGlucoseUnit.MG_DL);
            olBolusCalculator.FillResult(statisticsResult);
            // Pairs the i-th day entry with the i-th insulin entry by position and checks that
            // their dates agree.
            for (int i = 0; i < lcolDataCollection.Count; i++)
            {
                try
                {
                    if (lcolDataCollection.ElementAt(i).Key.Equals(statisticsResult.TotalInsulinAmountPerDay.ElementAt(i).Date) != true)
                    {
                        throw new Exception("Dates for calculation do not match");
                    }

                    if (i < statisticsResult.TotalInsulinAmountPerDay.Count)
                    {
                        lcolDataCollection.ElementAt(i).Value.TotalAmountInsulin = statisticsResult.TotalInsulinAmountPerDay.ElementAt(i).Value;
                    }

                }
                catch (Exception olEx)
                {
                    // Days beyond the insulin list, such as CGM-only days added outside the range,
                    // only produce a console message and keep their default total. Any other
                    // failure, such as a date mismatch, is logged and rethrown, which ends Start.
                    if (i >= statisticsResult.TotalInsulinAmountPerDay.Count)
                    {
                        Console.WriteLine("Insulin Index: " + i.ToString() + " from " + statisticsResult.TotalInsulinAmountPerDay.Count.ToString() + " elements only.");
                    }
                    else
                    {
                        aLogger.LogException(this, olEx, "check if the cBolusBasalRatePerDayCalculator was added and initialized correctly");
                        throw;
                    }
                }

            }

            return lcolDataCollection;
        }

        /// <summary>
        /// Initializes the data collection.
        /// </summary>
        /// <param name="from">Range from.</param>
        /// <param name="to">Range to.</param>
        private Dictionary<LocalDate, cDayEventSortModel> InitialzeDataCollection(LocalDate from, LocalDate to)
        {
            Dictionary<LocalDate, cDayEventSortModel> lcolDataCollection = new Dictionary<LocalDate, cDayEventSortModel>();
            DateTime ldTime = moDateTimeService.LocalDateToDateTime(from);
            // Example: from the 1st to the 3rd, the difference is 2 days, and adding 1 below makes
            // the range inclusive, giving 3 entries. If the end date is before the start date, the
            // count is zero or less and the collection stays empty.
            int iDayCount = (moDateTimeService.LocalDateToDateTime(to) - ldTime).Days;
            iDayCount += 1;

            for (int i = 0; i < iDayCount; i++)
            {
                lcolDataCollection.Add(from.PlusDays(i), new cDayEventSortModel(moFormatting, from.PlusDays(i))); // One entry per day of the range
            }
            return lcolDataCollection;
        }

        public eBloodGlucoseUnit PreferredBloodGlucoseUnit { get; set; }

        public cPatientProfile PatientProfile { get; set; }

        /// <summary>
        /// Sorts the events according to their hours.The sorted events are stored in the appropriate HourEvent model
        /// </summary>
        /// <param name="poEvent">Current event to be worked on.</param>
        /// <param name="pcolDataCollection">Reference to the collection containing one day which in turn has 24 hours, sorted accordingly</param>
        private void SortEventsToHoursAndDay(cEvent poEvent, Dictionary<LocalDate, cDayEventSortModel> pcolDataCollection)
        {
            int iHour;
            LocalDate loTime;

            // The date and the hour both come from the event's local date-time, so an event is
            // filed under the day and hour shown to the user.
            loTime = GetLocalDateTime(poEvent.EventDateTime);
            iHour = GetTimeIndexFromEvent(poEvent);

            // AddEvent is calld on the HourEventModel wthin pcolDataCollection so than cDayEventSortModel will also modified
            try
            {
                // Events dated outside the prepared range throw KeyNotFoundException here and are
                // left out of the hourly models without notice.
                pcolDataCollection[loTime].Hours[iHour].AddEvent(poEvent);
            }
            catch (KeyNotFoundException)
            {
            }
            // Only exact cEventCgm instances match this type check, so a subclass would not be
            // collected here.
            if (poEvent.GetType() == typeof(cEventCgm))
            {

                // Unlike hourly placement, CGM events outside the range create their own day
                // entry. That entry comes after the range and has no matching insulin total in
                // Start.
                if (pcolDataCollection.Keys.Contains(loTime) == false)
                {
                    pcolDataCollection.Add(loTime, new cDayEventSortModel(moFormatting, loTime));
                }

                if (pcolDataCollection[loTime].CgmEvents == null)
                {
                    pcolDataCollection[loTime].CgmEvents = new List<cEventCgm>();
                }
                pcolDataCollection[loTime].CgmEvents.Add(poEvent as cEventCgm);
            }
        }
        
        /// <summary>
        /// Keeps only the calendar date of the event's local date-time.
        /// </summary>
        private LocalDate GetLocalDateTime(Instant poInstant)
        {
            return moDateTimeService.GetAsLocalDateTime(poInstant).Date;
        }

        private int GetTimeIndexFromEvent(cEvent poEvent)
        {
            // Gives the local hour from 0 to 23, which is used as the index into a day's Hours.
            return moDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime).Hour;
        }
    }
}
