/*
 * Sums a day's insulin and splits it into basal and bolus percentages, and pads basal event lists
 * with copies at day boundaries. GetBolusEvents and GetBasalRateEvents select the relevant events
 * from a list; the two Interpolate methods add basal copies at the start or end of a day;
 * CalculatePieData then totals the lists. The ChartData field must be assigned first, since basal
 * summing and both interpolation methods convert times through its DateTimeService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts
{
    class cInsulinReportCommon
    {
        /// <summary>
        /// Must be set before CalculatePieData or either Interpolate method is called, or the time
        /// conversions dereference null.
        /// </summary>
        public cMylifeChartData ChartData;
        /// <summary>
        /// Which case applies depends on list counts, not on sums, so a basal list whose amounts
        /// total zero still gives 100 % basal when there are no boluses. When both lists are empty,
        /// or both are non-empty but sum to zero, both percentages stay 0.
        /// </summary>
        public cInsulinDayByDayPieData CalculatePieData(DateTime poCurrent, List<cEvent> pcolBolusEventList, List<cEvent> pcolBasalEventList, bool pbPenMode)
        {
            decimal bolusPercentage = 0m;
            decimal basalPercentage = 0m;
            double basalSum = CalculateBasalInsulinSum(poCurrent, pcolBasalEventList, pbPenMode);
            double bolusSum = CalculateBolusInsulinSum(pcolBolusEventList);

            var oPieData = new cInsulinDayByDayPieData();
            if (pcolBolusEventList.Count == 0 && pcolBasalEventList.Count > 0)
            { //100% basal insulin
                basalPercentage = 100;
            }
            if (pcolBolusEventList.Count > 0 && pcolBasalEventList.Count == 0)
            { //100% bolus insulin
                bolusPercentage = 100;
            }
            else if (pcolBolusEventList.Count > 0 && pcolBasalEventList.Count > 0 && (bolusSum + basalSum) > 0)
            {
                // Example: basal 22.8 and bolus 15.2 give 22.8 / 38 = 0.6, so 60 % basal and 40 %
                // bolus. Math.Round on a double rounds midpoints to even (62.5 becomes 62), and
                // bolus takes the remainder, so the pair always totals 100.
                basalPercentage = (decimal)Math.Round(((basalSum / (basalSum + bolusSum)) * 100));
                bolusPercentage = (100 - basalPercentage);
            }
            
            oPieData.bolusPercentage = bolusPercentage;
            oPieData.basalPercentage = basalPercentage;
            oPieData.totalBasalSum = basalSum;
            oPieData.totalBolusSum = bolusSum;
            return oPieData;
        }

        /// <summary>
        /// Adds AmountOfBolus for single and extended boluses and SumOfBolus for combined ones; any
        /// other event type adds zero.
        /// </summary>
        private static double CalculateBolusInsulinSum(List<cEvent> pcolBolusEventList)
        {
            double bolusSum = 0;
            for (var iX = 0; iX < pcolBolusEventList.Count; iX++)
            {
                double oneBolusSum = 0;
                var Event = pcolBolusEventList[iX];
                if (Event is cEventBolus)
                {
                    oneBolusSum = (double)((cEventBolus)Event).AmountOfBolus;
                }
                else if (Event is cEventCombinedBolus)
                {
                    oneBolusSum = (double)((cEventCombinedBolus)Event).SumOfBolus;
                }
                else if (Event is cEventExtendedBolus)
                {
                    oneBolusSum = (double)((cEventExtendedBolus)Event).AmountOfBolus;
                }
                bolusSum += oneBolusSum;
            }
            return bolusSum;
        }

        /// <summary>
        /// Each event lasts until the next event, and the last one runs to poCurrent plus one day,
        /// so the list must be in ascending time order. Example with poCurrent at midnight: 0.8 at
        /// 00:00 and 1.0 at 06:00 give 360 × 0.8 / 60 = 4.8 plus 1080 × 1.0 / 60 = 18, for a total
        /// of 22.8.
        /// </summary>
        private double CalculateBasalInsulinSum(DateTime poCurrent, List<cEvent> pcolBasalEventList, bool pbPenMode)
        {
            double basalSum = 0;
            for (var iX = 0; iX < pcolBasalEventList.Count; iX++)
            {
                var oItem = pcolBasalEventList[iX];
                DateTime dTime1 = ChartData.DateTimeService.InstantToDateTime(oItem.EventDateTime);
                DateTime dTime2;

                if (iX < pcolBasalEventList.Count - 1)
                {
                    var oItemNext = pcolBasalEventList[iX + 1];
                    dTime2 = ChartData.DateTimeService.InstantToDateTime(oItemNext.EventDateTime);
                }
                else
                {
                    dTime2 = new DateTime(poCurrent.Ticks).AddDays(1);
                }

                TimeSpan span = new TimeSpan(dTime2.Ticks - dTime1.Ticks);
                double amount = 0;
                // The match is on the exact runtime type, so any other type, a subclass included,
                // contributes an amount of zero.
                if (oItem.GetType() == typeof(cEventBasal))
                {
                    amount = double.Parse(((cEventBasal)oItem).Value.ToString());
                }
                else if (oItem.GetType() == typeof(cEventBasalRate))
                {
                    amount = double.Parse(((cEventBasalRate)oItem).BasalRate.ToString());
                }

                // In pen mode each event's value counts once as a dose and its span is ignored;
                // otherwise the value is an hourly rate multiplied by the span in hours.
                double basalValue = pbPenMode ? amount : (((span.TotalMinutes) * amount) / (60));
                basalSum += basalValue;
            }
            return basalSum;
        }

        /// <summary>
        /// Appends a copy of the list's last event, stamped at loNext, so the day's final basal
        /// value is closed at the next day's boundary. An empty list is left unchanged, and only
        /// loNext and the list are read.
        /// </summary>
        public void InterpolateToEndOfCurrentDay(DateTime loTo, Dictionary<long, List<cEvent>> ldicEventMap, bool lbIsLastDay, DateTime loNext,
            ref List<cEvent> loAllEventItemsOfNextDay, bool lbPenBsal, List<cEvent> loBasalItemInterpolationList, ref List<cEvent> loBasalEventsNext)
        {
            var oLastItem = loBasalItemInterpolationList.LastOrDefault();
            if (oLastItem != null)
            {
                NodaTime.Instant oDateTimeInstant = ChartData.DateTimeService.DateTimeToInstant(loNext);
                cEvent newMidnightEvent = CreateNewMidnightEvent(oLastItem, oDateTimeInstant);
                loBasalItemInterpolationList.Add(newMidnightEvent);
            }
        }

        /// <summary>
        /// Pen mode keeps cEventBasal doses; otherwise it keeps cEventBasalRate rates. The two
        /// kinds never appear together in the result.
        /// </summary>
        public List<cEvent> GetBasalRateEvents(List<cEvent> poEventList, bool pbPenBasal = false)
        {
            var oBasalEvents = new List<cEvent>();
            foreach (cEvent oEvent in poEventList)
            {
                if (oEvent is cEventBasalRate&&!pbPenBasal)
                {
                    oBasalEvents.Add(oEvent);
                }
                if (oEvent is cEventBasal && pbPenBasal)
                {
                    oBasalEvents.Add(oEvent);
                }
            }
            return oBasalEvents;
        }

        /// <summary>
        /// On any day but the first, this puts a copy at loCurrent at the front of the list, so the
        /// first span starts at the day boundary. It copies the previous day's last event, or, when
        /// the previous day had none, the carried loLastMidnightEvent. It returns the inserted
        /// event, or null when nothing was added.
        /// </summary>
        public cEvent InterpolateToStartOfCurrentDay(ref cEvent loLastMidnightEvent, DateTime loCurrent, bool lbIsFirstDay, 
            List<cEvent> poBasalItemInterpolationList, List<cEvent> loBasalEventsPrev)
        {
            cEvent loMidnightEvent = null;
            if (!lbIsFirstDay) //provide basal rate at "midnight" (even if missing in recorded data) -> else starting time is erroneous
            {
                if (loBasalEventsPrev.Count > 0)
                {
                    var lastEntryOfPrevDayList = loBasalEventsPrev.Last();
                    // Ticks are compared exactly; an event already sitting at loCurrent means no
                    // copy is needed.
                    if (ChartData.DateTimeService.InstantToDateTime(lastEntryOfPrevDayList.EventDateTime).Ticks != loCurrent.Ticks)
                    {
                        NodaTime.Instant oDateTimeInstant = ChartData.DateTimeService.DateTimeToInstant(loCurrent);
                        cEvent newMidnightEvent = CreateNewMidnightEvent(lastEntryOfPrevDayList, oDateTimeInstant);
                        newMidnightEvent.EventDateTime = oDateTimeInstant;
                        // The ref parameter keeps the previous day's real last event, not the
                        // copy, so a later day with no basal events can carry it forward.
                        loLastMidnightEvent = lastEntryOfPrevDayList;
                        poBasalItemInterpolationList.Insert(0, newMidnightEvent);
                        loMidnightEvent = newMidnightEvent;
                    }
                }
                else if (loLastMidnightEvent != null)
                {
                    //problem with first day if not first day of (filtered) data set
                    //=> copy forward from last available midnight event
                    NodaTime.Instant oDateTimeInstant = ChartData.DateTimeService.DateTimeToInstant(loCurrent);
                    cEvent newMidnightEvent = CreateNewMidnightEvent(loLastMidnightEvent, oDateTimeInstant);
                    poBasalItemInterpolationList.Insert(0, newMidnightEvent);
                    loMidnightEvent = newMidnightEvent;
                }
            }
            return loMidnightEvent;
        }

        /// <summary>
        /// A cEventBasal is copied by its Value; every other event is cast to cEventBasalRate, so
        /// the input must be one of these two types or the cast throws.
        /// </summary>
        private static cEvent CreateNewMidnightEvent(cEvent poLast, NodaTime.Instant pdtMidnight)
        {
            cEvent newMidnightEvent = null;
            if (poLast.GetType() == typeof(cEventBasal))
            {
                newMidnightEvent = new cEventBasal(((cEventBasal)poLast).Value);
                newMidnightEvent.EventDateTime = pdtMidnight;
            }
            else
            {
                newMidnightEvent = new cEventBasalRate(((cEventBasalRate)poLast).BasalRate, false);
                newMidnightEvent.EventDateTime = pdtMidnight;
            }
            return newMidnightEvent;
        }

        /// <summary>
        /// Keeps single, combined and extended boluses in their original order, which is the same
        /// set that CalculateBolusInsulinSum can total.
        /// </summary>
        public List<cEvent> GetBolusEvents(List<cEvent> poEventList)
        {
            var oBolusEvents = new List<cEvent>();
            foreach (cEvent oEvent in poEventList)
            {
                if (oEvent is cEventBolus || oEvent is cEventCombinedBolus || oEvent is cEventExtendedBolus)
                {
                    oBolusEvents.Add(oEvent);
                }
            }
            return oBolusEvents;
        }
    }
}
