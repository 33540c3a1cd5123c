/*
 * Computes a configurable set of report statistics from events over an inclusive date range.
 * Process resets its state and builds one calculator per requested statistic. It fills gaps in
 * basal rate data with synthesized midnight events, then routes each event by type to the matching
 * calculator list. Afterwards every calculator writes into the shared cStatisticsResult and label
 * texts are set; callers read it through Result. Calculators, options, date service and result are
 * instance state replaced on each Process call.
 */
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report;
using NodaTime;
using System;
using System.Linq;
using System.Collections.Generic;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cStatisticsCalculator
    {
        private cDateTimeService moDateTimeService;
        private cStatisticsCalculationOptions moOptions;
        /// <summary>
        /// Null until Process first runs; each Process call replaces it.
        /// </summary>
        private cStatisticsResult moResult;

        /// <summary>
        /// One list per calculator kind. InitializeCalculators adds only to the lists for
        /// statistics in the options, so a list can stay empty.
        /// </summary>
        private List<iBgCalculator> moBgEventTypeCalculators;
        private List<iDecimalValCalculator> moDecimalValEventTypeCalculators;
        private List<iBolusBasalValueCalculator> moBolusBasalEventTypeCalculators;
        private List<iTextEventCalculator> moTextEventTypeCalculators;
        private List<iCarbCalculator> moCarbCalculators;
        private List<iCoefficientCalculator> moCoefficientCalculators;

        private LocalDate mdtInclusiveLower;
        private LocalDate mdtInclusiveUpper;

        public cStatisticsCalculator()
        {
        }

        public cStatisticsResult Result
        {
            get
            {
                return moResult;
            }
        }

        /// <summary>
        /// pbIsCGM limits BG statistics to CGM readings. pbPenBasal selects cEventBasal instead of
        /// cEventBasalRate events and turns off midnight event synthesis.
        /// </summary>
        public void Process(IEnumerable<cEvent> paEvents, cStatisticsCalculationOptions poOptions, cDateTimeService poDateTimeService, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, bool pbIsCGM, bool pbPenBasal = false)
        {
            // Fresh lists on each call keep calculators from an earlier call out of this run.
            moBgEventTypeCalculators = new List<iBgCalculator>();
            moDecimalValEventTypeCalculators = new List<iDecimalValCalculator>();
            moBolusBasalEventTypeCalculators = new List<iBolusBasalValueCalculator>();
            moTextEventTypeCalculators = new List<iTextEventCalculator>();
            moCarbCalculators = new List<iCarbCalculator>();
            moCoefficientCalculators = new List<iCoefficientCalculator>();
            mdtInclusiveLower = pdtInclusiveLower;
            mdtInclusiveUpper = pdtInclusiveUpper;
            moOptions = poOptions;
            moDateTimeService = poDateTimeService;
            // The result must exist with IsCGMData set before ProcessEvents, because event routing
            // reads that flag.
            moResult = new cStatisticsResult(moOptions.PreferredBloodGlucoseUnit);
            moResult.IsCGMData = pbIsCGM;
            // Runs after options and date service are stored, since calculator constructors take
            // both.
            InitializeCalculators();
            // ToList makes a new list, so synthesized events are appended to it and not to the
            // caller's collection.
            paEvents = AddMissingBasalRateEvents(paEvents.ToList(), pbPenBasal).AsEnumerable();
            ProcessEvents(paEvents);
            // FillResults must follow ProcessEvents, and SetLabelTexts works on the filled result.
            FillResults();
            SetLabelTexts();
        }
        /// <summary>
        /// if a BasalRate event is missing at the start or end of a day
        /// then its value is inferred from events close to those points in time
        /// </summary>
        private List<cEvent> AddMissingBasalRateEvents(List<cEvent> paEvents, bool pbPenBasal)
        {
            // Carries the basal event most recently copied into a midnight slot across days. A run
            // of days without basal events keeps repeating that value.
            cEvent loLastMidnightEvent = null;
            // The day range comes from the options, and the time of day is dropped.
            DateTime ldtFrom = new DateTime(moOptions.InclusiveLower.Year, moOptions.InclusiveLower.Month, moOptions.InclusiveLower.Day);
            DateTime ldtTo = new DateTime(moOptions.InclusiveUpper.Year, moOptions.InclusiveUpper.Month, moOptions.InclusiveUpper.Day);
            // Same list object as the input: synthesized start-of-day events are added to it
            // directly.
            List<cEvent> loNewList = paEvents;

            // Groups events by the calendar day the date service gives for each instant, keyed by
            // that day's Ticks and sorted by time. The last basal event of a day is therefore its
            // latest. The map never receives synthesized events.
            Dictionary<long, List<cEvent>> ldicEventMap = paEvents.GroupBy(g => moDateTimeService.InstantToDateTime(g.EventDateTime).Date)
                                                                .ToDictionary(g => g.Key.Ticks, g => g.OrderBy(e => e.EventDateTime).ToList());

            // Visits every day from first to last inclusive; a lower bound after the upper gives
            // no iterations.
            for (DateTime ldtCurrent = ldtFrom; ldtCurrent.Ticks <= ldtTo.Ticks; ldtCurrent = ldtCurrent.AddDays(1))
            {
                bool llbIsFirstDay = ldtCurrent.Ticks == ldtFrom.Ticks;
                bool llbIsLastDay = ldtCurrent.Ticks == ldtTo.Ticks;
                DateTime ldtPrev = ldtCurrent.AddDays(-1);
                DateTime ldtNext = ldtCurrent.AddDays(1);

                // Days without events get an empty list instead of a missing key.
                List<cEvent> loAllEventItemsOfCurrentDay = ldicEventMap.ContainsKey(ldtCurrent.Ticks)
                    ? ldicEventMap[ldtCurrent.Ticks]
                    : new List<cEvent>();
                List<cEvent> loAllEventItemsOfPrevDay = ldicEventMap.ContainsKey(ldtPrev.Ticks)
                    ? ldicEventMap[ldtPrev.Ticks]
                    : new List<cEvent>();
                List<cEvent> loAllEventItemsOfNextDay = ldicEventMap.ContainsKey(ldtNext.Ticks)
                    ? ldicEventMap[ldtNext.Ticks]
                    : new List<cEvent>();
                bool penBasal = pbPenBasal;
                List<cEvent> loBasalEventsCurrent = GetBasalRateEvents(loAllEventItemsOfCurrentDay, penBasal);

                List<cEvent> loBasalEventsNext = GetBasalRateEvents(loAllEventItemsOfNextDay, penBasal).OrderBy(e => e.EventDateTime).ToList();
                List<cEvent> loBasalEventsPrev = GetBasalRateEvents(loAllEventItemsOfPrevDay, penBasal).OrderBy(e => e.EventDateTime).ToList();

                // In pen basal mode nothing is synthesized and the list comes back as it went in.
                if (!pbPenBasal)
                {
                    // Add item to current day if needed
                    cEvent itemToAdd = InterpolateToStartOfCurrentDay(ref loLastMidnightEvent, ldtCurrent, llbIsFirstDay, loBasalEventsCurrent, loBasalEventsPrev);

                    if (itemToAdd != null)
                    {
                        loNewList.Add(itemToAdd);
                    }

                    // Add next day items to current day if needed
                    InterpolateToEndOfCurrentDay(ldtTo, ldicEventMap, llbIsLastDay, ldtNext, ref loAllEventItemsOfNextDay, penBasal, loBasalEventsCurrent, ref loBasalEventsNext);
                }
            }
            return loNewList;
        }
        /// <summary>
        /// Add missing item to the start of the current day eg an item at 00:00:00 daily
        /// </summary>
        public cEvent InterpolateToStartOfCurrentDay(ref cEvent poLastMidnightEvent, DateTime poCurrent, Boolean pbIsFirstDay, List<cEvent> poBasalItemInterpolationList, List<cEvent> poBasalEventsPrev)
        {
            cEvent newEvent = null;
            // The first day of the range never gets a start event.
            if (!pbIsFirstDay)
            {
                // The previous day's last basal event gives today's midnight value, unless it
                // already sits exactly at today's midnight (compared in Ticks).
                if (poBasalEventsPrev.Count > 0)
                {
                    cEvent loPrevMaxEvent = poBasalEventsPrev.Last();
                    if (moDateTimeService.InstantToDateTime(loPrevMaxEvent.EventDateTime).Ticks != poCurrent.Ticks)
                    {
                        Instant pdtMidnight = moDateTimeService.DateTimeToInstant(poCurrent);
                        cEvent loMidnightEvent = CreateNewMidnightEvent(loPrevMaxEvent, pdtMidnight);
                        loMidnightEvent.EventDateTime = pdtMidnight;
                        // Remembered so later days without basal data can reuse this source.
                        poLastMidnightEvent = loPrevMaxEvent;
                        // Inserted at index 0 so the day's list keeps time order, with midnight
                        // first.
                        poBasalItemInterpolationList.Insert(0, loMidnightEvent);
                        newEvent = loMidnightEvent;
                    }
                }
                else if (poLastMidnightEvent != null)
                {
                    // The previous day had no basal events, so the remembered source is reused and
                    // stays unchanged. Example: 0.8 last seen two days ago gives a 0.8 midnight
                    // event on each empty day.
                    Instant pdtMidnight = moDateTimeService.DateTimeToInstant(poCurrent);
                    cEvent loMidnightEvent = CreateNewMidnightEvent(poLastMidnightEvent, pdtMidnight);
                    poBasalItemInterpolationList.Insert(0, loMidnightEvent);
                    newEvent = loMidnightEvent;
                }
            }
            // Null when no event was needed or no source exists yet.
            return newEvent;
        }
        private static cEvent CreateNewMidnightEvent(cEvent poSourceEvent, Instant pdtMidnight)
        {
            cEvent loMidnightEvent;
            // Exact type check: only a cEventBasal itself takes this branch. Any other source must
            // be a cEventBasalRate, or the cast below fails.
            if (poSourceEvent.GetType() == typeof(cEventBasal))
            {
                loMidnightEvent = new cEventBasal(((cEventBasal)poSourceEvent).Value);
            }
            else
            {
                loMidnightEvent = new cEventBasalRate(((cEventBasalRate)poSourceEvent).BasalRate, ((cEventBasalRate)poSourceEvent).IsTemporary);
                // UserComment is copied only from basal rate sources.
                loMidnightEvent.UserComment = poSourceEvent.UserComment;
            }
            // Copies EventTypeId and source metadata, so the copy is routed like its source in
            // ProcessEvents.
            loMidnightEvent.EventDateTime = pdtMidnight;
            loMidnightEvent.EventTypeId = poSourceEvent.EventTypeId;
            loMidnightEvent.EventSourceIsManualEntry = poSourceEvent.EventSourceIsManualEntry;
            loMidnightEvent.DeviceId = poSourceEvent.DeviceId;
            loMidnightEvent.NotForIOB = poSourceEvent.NotForIOB;
            loMidnightEvent.PatientId = poSourceEvent.PatientId;
            loMidnightEvent.Marker = poSourceEvent.Marker;
            loMidnightEvent.IsRunning = poSourceEvent.IsRunning;
            loMidnightEvent.InformationFromDevice = poSourceEvent.InformationFromDevice;
            return loMidnightEvent;
        }
        /// <summary>
        /// Add missing item to the end of the current day eg an item at midnight of the next day
        /// </summary>
        public cEvent InterpolateToEndOfCurrentDay(DateTime poTo, Dictionary<long, List<cEvent>> pdicEventMap, Boolean pbIsLastDay, DateTime poNext, ref List<cEvent> poAllEventItemsOfNextDay,
            bool pbPenBasal, List<cEvent> poBasalItemInterpolationList, ref List<cEvent> poBasalEventsNext)
        {
            cEvent newEvent = null;
            // The last day of the range never gets an end event.
            if (!pbIsLastDay)
            {
                // Latest basal event of the current day. It is the inserted midnight event when
                // the day has none of its own; with no basal event at all, nothing is added.
                cEvent maxItem = poBasalItemInterpolationList.LastOrDefault();
                if (maxItem != null)
                {
                    // Skipped when that event already lies at the next day's midnight.
                    if (moDateTimeService.InstantToDateTime(maxItem.EventDateTime).Ticks != poNext.Ticks)
                    {
                        cEvent loNextBasalEvent = poBasalEventsNext.FirstOrDefault();
                        // If the next day has no basal event, the search moves ahead one day at a
                        // time while the day is before poTo. The ref parameters end up on the day
                        // where it stopped. Example: range ends day 5, current day 2, day 3 empty,
                        // day 4 starts with 0.5 at 06:00. The loop stops on day 4 and a 0.5 event
                        // goes to day 3's 00:00.
                        for (DateTime ldtNext = new DateTime(poNext.Year, poNext.Month, poNext.Day);
                            loNextBasalEvent == null && ldtNext.Ticks < poTo.Ticks;
                            loNextBasalEvent = poBasalEventsNext.FirstOrDefault())
                            {
                            ldtNext = ldtNext.AddDays(1);
                            poAllEventItemsOfNextDay = pdicEventMap.ContainsKey(ldtNext.Ticks)
                                ? pdicEventMap[ldtNext.Ticks]
                                : new List<cEvent>();
                            poBasalEventsNext = GetBasalRateEvents(poAllEventItemsOfNextDay, pbPenBasal);
                        }
                        if (loNextBasalEvent != null)
                        {
                            // Stamped at the next day's midnight, the end of the current day, with
                            // the value of the first basal event found ahead.
                            Instant pdtMidnight = moDateTimeService.DateTimeToInstant(poNext);
                            cEvent lEvent = CreateNewMidnightEvent(loNextBasalEvent, pdtMidnight);
                            // Appended so the day's list stays in time order; nothing is added
                            // when no later basal event exists up to poTo.
                            poBasalItemInterpolationList.Add(lEvent);
                            newEvent = lEvent;
                        }
                    }
                }
            }
            return newEvent;
        }

        /// <summary>
        /// Returns all cEventBasalRate events from a list, or all cEventBasal events for pen basal
        /// </summary>
        public List<cEvent> GetBasalRateEvents(List<cEvent> poEventList, bool pbPenBasal = false)
        {
            List<cEvent> paEvents = new List<cEvent>();
            // The is test also matches subclasses. Input order is kept and the input list is not
            // changed; an empty input yields an empty list.
            foreach (cEvent item in poEventList)
            {
                if (item is cEventBasalRate && !pbPenBasal)
                {
                    paEvents.Add(item);
                }
                if (item is cEventBasal && pbPenBasal)
                {
                    paEvents.Add(item);
                }
            }
            return paEvents;
        }

        private void FillResults()
        {
            // All calculators write into the same result in the order BG, decimal value,
            // bolus/basal, carb, coefficient. Within a kind, the order is the one
            // InitializeCalculators added them in.
            foreach (iBgCalculator poBgEventTypeCalculator in moBgEventTypeCalculators)
            {
                poBgEventTypeCalculator.FillResult(moResult);
            }
            foreach (iDecimalValCalculator poDoubleValCalculator in moDecimalValEventTypeCalculators)
            {
                poDoubleValCalculator.FillResult(moResult);
            }
            foreach (iBolusBasalValueCalculator poBolusBasalValCalculator in moBolusBasalEventTypeCalculators)
            {
                poBolusBasalValCalculator.FillResult(moResult);
            }
            foreach (iCarbCalculator poCarbCalculator in moCarbCalculators)
            {
                poCarbCalculator.FillResult(moResult);
            }
            foreach (iCoefficientCalculator poCoefficientCalculator in moCoefficientCalculators)
            {
                poCoefficientCalculator.FillResult(moResult);
            }
        }

        public void SetLabelTexts()
        {

            // Needs Process to have created the lists and result first. Here decimal-value
            // calculators come before BG, and coefficient calculators get no label step.
            foreach (iDecimalValCalculator poDoubleValCalculator in moDecimalValEventTypeCalculators)
            {
                poDoubleValCalculator.SetLabelTexts(moResult);
            }
            foreach (iBgCalculator poBgEventTypeCalculator in moBgEventTypeCalculators)
            {
                poBgEventTypeCalculator.SetLabelTexts(moResult);
            }
            foreach (iBolusBasalValueCalculator poBolusBasalValCalculator in moBolusBasalEventTypeCalculators)
            {
                poBolusBasalValCalculator.SetLabelTexts(moResult);
            }
            foreach (iCarbCalculator poCarbCalculator in moCarbCalculators)
            {
                poCarbCalculator.SetLabelTexts(moResult);
            }
        }

        private void InitializeCalculators()
        {
            // Each statistic in the options adds one calculator. Date-based ones get the date
            // service, and per-day ones also get the options' inclusive bounds. Many statistics
            // share the BG list, so the order here is the order in which they see events and fill
            // the result.
            if (moOptions.Contains(eStatisticsValue.HbA1c))
                moBgEventTypeCalculators.Add(new cEstimatedHbA1cCalculator(moOptions.Formatting));
            if (moOptions.Contains(eStatisticsValue.BgReadingsCount))
                moBgEventTypeCalculators.Add(new cBgReadingsCountCalculator());
            if (moOptions.Contains(eStatisticsValue.BgAverageReadingsPerDay))
                moBgEventTypeCalculators.Add(new cAverageBgReadingsPerDayCalculator(moDateTimeService));
            if (moOptions.Contains(eStatisticsValue.BolusBasalRatePerDay))
                moBolusBasalEventTypeCalculators.Add(new cBolusBasalRatePerDayCalculator(moDateTimeService, moOptions.InclusiveLower, moOptions.InclusiveUpper));
            if (moOptions.Contains(eStatisticsValue.BgAverageValue))
                moBgEventTypeCalculators.Add(new cAverageBgCalculator());
            if (moOptions.Contains(eStatisticsValue.BgStdDev))
                moBgEventTypeCalculators.Add(new cStdDevCalculator());
            if (moOptions.Contains(eStatisticsValue.BgRanges))
                moBgEventTypeCalculators.Add(new cBgRangeCalculator(moOptions.PatientProfile));
            if (moOptions.Contains(eStatisticsValue.AGPRanges))
                moBgEventTypeCalculators.Add(new cAGPRangeCalculator(moOptions.UserPreferenecs));
            if (moOptions.Contains(eStatisticsValue.BgDistribution))
                moBgEventTypeCalculators.Add(new cDistributionCalculator(moDateTimeService, moOptions.PatientProfile, moOptions.PreferredBloodGlucoseUnit));
            if (moOptions.Contains(eStatisticsValue.BGMedianMiddlePerHour))
                moBgEventTypeCalculators.Add(new cTrendReportCalculator(moDateTimeService));
            if (moOptions.Contains(eStatisticsValue.CarbPerDay))
                moCarbCalculators.Add(new cCarbReadingsCountCalculator(moDateTimeService, moOptions.InclusiveLower, moOptions.InclusiveUpper, moOptions.PreferredNutritionUnit));
            if (moOptions.Contains(eStatisticsValue.Quartile))
                moBgEventTypeCalculators.Add(new cQuartileCalculator(moOptions));
            if (moOptions.Contains(eStatisticsValue.CoefficientOfVariation))
                moCoefficientCalculators.Add(new cCoefficientCalculator());
            if (moOptions.Contains(eStatisticsValue.NumberOfDays))
                moBgEventTypeCalculators.Add(new cNumberOfDaysCalculator(moDateTimeService));
            if (moOptions.Contains(eStatisticsValue.TimeCGMActive))
                moBgEventTypeCalculators.Add(new cTimeCGMActiveCalculator());
            if (moOptions.Contains(eStatisticsValue.GMI))
                moBgEventTypeCalculators.Add(new cGlucoseManagementIndicatorCalculator(moOptions.Formatting));
        }

        private void ProcessBgEvent(cEventBg poEvent)
        {
            foreach (iBgCalculator poBgEventTypeCalculator in moBgEventTypeCalculators)
            {
                // Control measurements are kept from every BG calculator.
                if (!poEvent.IsControlMeasurement())
                {
                    poBgEventTypeCalculator.ProcessEvent(poEvent);
                }
            }
        }
        private void ProcessDecimalValueEvent(cEventDecimal poEvent)
        {
            foreach (iDecimalValCalculator poDoubleValEventTypeCalculator in moDecimalValEventTypeCalculators)
            {
                poDoubleValEventTypeCalculator.ProcessEvent(poEvent);
            }
        }
        private void ProcessTextValueEvent(cEventText poEvent)
        {
            foreach (iTextEventCalculator poEventTextCalculator in moTextEventTypeCalculators)
            {
                poEventTextCalculator.ProcessEvent(poEvent);
            }
        }

        private void ProcessBolusBasalEvent(cEvent poEvent)
        {
            foreach (iBolusBasalValueCalculator poEventBolusBasalValCalculator in moBolusBasalEventTypeCalculators)
            {
                poEventBolusBasalValCalculator.ProcessEvent(poEvent);
            }
        }

        private void ProcessCarbEvents(cEventCarb cEventCarb)
        {
            foreach (iCarbCalculator poEventCarbCalculator in moCarbCalculators)
            {
                poEventCarbCalculator.ProcessEvent(cEventCarb);
            }
        }
        private void ProcessEvents(IEnumerable<cEvent> paEvents)
        {
            // A null sequence leaves every calculator untouched.
            if (paEvents == null)
            {
                return;
            }
            foreach (cEvent poEvent in paEvents)
            {
                //Bolus
                if (poEvent is cEventBolus || poEvent is cEventCombinedBolus || poEvent is cEventExtendedBolus || poEvent.EventTypeId == cManufacturerEventTypes.mcTypeIdBasalRate
                    || poEvent.EventTypeId == cManufacturerEventTypes.BasalInsulinId)
                {
                    ProcessBolusBasalEvent(poEvent);
                }
                //BG
                else if (poEvent is cEventBg)
                {
                    // In CGM mode only cEventCgm readings count toward BG statistics; otherwise
                    // every cEventBg does.
                    if (moResult.IsCGMData && poEvent is cEventCgm)
                    {
                        ProcessBgEvent((cEventBg)poEvent);
                    }
                    else if (!moResult.IsCGMData)
                    {
                        ProcessBgEvent((cEventBg)poEvent);
                    }
                }
                //Decimal 
                else if (poEvent is cEventDecimal)
                {
                    ProcessDecimalValueEvent((cEventDecimal)poEvent);
                }
                //Text
                else if (poEvent is cEventText)
                {
                    ProcessTextValueEvent((cEventText)poEvent);
                }
                //Carbs
                else if (poEvent is cEventCarb)
                {
                    ProcessCarbEvents((cEventCarb)poEvent);
                }
            }
        }

    }
}
