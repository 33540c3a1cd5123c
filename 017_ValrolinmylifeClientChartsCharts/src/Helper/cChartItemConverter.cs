/*
 * Turns a list of events into chart series. The methods that take an event list keep the matching
 * event types and pass each match to a ToSeriesItem overload. That overload converts the event's
 * instant to a DateTime through DateTimeService, then sets x to the Unix time, y to the value read
 * through Formatting, and time to the seconds since midnight. The AGP path does three things: it
 * folds readings onto one day, CalculatePercentile interpolates a percentile for each hour, and
 * CalculateSmoothedPercentile blends each hour with its neighbours before GetPercentileItems turns
 * the 25 hourly values into points. The date-range bolus overloads modify the events passed to
 * them.
 */
using NodaTime;
using Dorbetia.UI.SvgCharts.Helper;
using Dorbetia.UI.SvgCharts.Model;
using System.Collections.Generic;
using System;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Charts.Charts.Models;

namespace Valrolin.mylife.Client.Charts.Charts.Helper
{
    /// <summary>
    /// Stores the two services the conversions use: DateTimeService turns event instants into
    /// DateTime values, and Formatting reads event values as decimals.
    /// </summary>
    public class cChartItemConverter
    {
        public cDateTimeService DateTimeService { get; set; }

        public Valrolin.mylife.Core.Common.Tools.iFormatting Formatting { get; set; }

        public cChartItemConverter(cDateTimeService poDateTimeService, Valrolin.mylife.Core.Common.Tools.iFormatting poFormatting)
        {
            DateTimeService = poDateTimeService;
            Formatting = poFormatting;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as Bloodglucose events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetBgItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                // CGM events are taken along with cEventBg events and go through the same cEventBg
                // conversion, so both appear as plain value points in one series.
                if ((moEvent is cEventBg) || (moEvent is cEventCgm))
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventBg)moEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as Bloodglucose events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetBgDistItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            // Each matching event gets the counter value one higher than the previous match, for
            // example 0, 1, 2. This offset is added to x, so readings with identical timestamps
            // still get distinct x values.
            int iSubSecondOffset = 0;
            foreach (cEvent moEvent in poEventList)
            {
                if ((moEvent is cEventBg) || (moEvent is cEventCgm))
                {
                    // Uses the overload that reads the instant with milliseconds, not the one used
                    // by GetBgItems.
                    cMylifeSeriesItem item = ToSeriesItem((cEventBg)moEvent, iSubSecondOffset++);
                    moSeriesList.ItemList.Add(item);
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Builds points for a one-day profile. Every reading keeps only its hour and minute, so
        /// readings from many days fall onto the same 24-hour axis.
        /// </summary>
        public cSeriesItemList GetBGItemsForAGP(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                if ((moEvent is cEventBg) || (moEvent is cEventCgm))
                {
                    // default(DateTime) is midnight on 0001-01-01. Adding only the hour and minute
                    // drops the seconds and the real date, so a reading at 14:37:52 on any day
                    // becomes 0001-01-01 14:37:00, whose time is 52620.
                    DateTime moFakeDate = default(DateTime);
                    DateTime agpEventTime = DateTimeService.InstantToDateTime(moEvent.EventDateTime);
                    moFakeDate = moFakeDate.AddHours(agpEventTime.Hour);
                    moFakeDate = moFakeDate.AddMinutes(agpEventTime.Minute);
                    // The folded time has no instant for DateTimeService to convert, so it travels
                    // in an AgpBGItem and takes the overload that uses the DateTime as given.
                    AgpBGItem moCBItem = new AgpBGItem();
                    moCBItem.moEventTime = moFakeDate;
                    moCBItem.moValue = moEvent.GetValueAsDecimal(Formatting);
                    moSeriesList.ItemList.Add(ToSeriesItem(moCBItem));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as ExtededBolus events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetExtededBolusItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventExtendedBolus)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventExtendedBolus)moEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Same filtering as the overload above, with one addition: a bolus that starts on the last
        /// day of the range has its duration cut so that its bar ends by 23:59:59 of that day.
        /// </summary>
        public cSeriesItemList GetExtededBolusItems(List<cEvent> poEventList, DateTime poFromDate, DateTime poToDate)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            // Moving poToDate to 23:59:59 makes maxTimeInSeconds 86399, the last second of the
            // day.
            poToDate = new DateTime(poToDate.Year, poToDate.Month, poToDate.Day, 23, 59, 59);
            var maxTimeInSeconds = cMylifeChartDataHelper.GetTimeInSeconds(poToDate);

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventExtendedBolus)
                {
                    var ExtededBolusEvent = (cEventExtendedBolus)moEvent;

                    // The full duration is copied into DurationInLabel before any cut. The label
                    // then shows the programmed length while width, taken from DurationInMin,
                    // shows only the part inside the range. The event object is modified in place,
                    // so the caller's list keeps both values.
                    ExtededBolusEvent.DurationInLabel = ExtededBolusEvent.DurationInMin;

                    var eventtime = DateTimeService.InstantToDateTime(ExtededBolusEvent.EventDateTime);
                    // The end time is measured in seconds since midnight of the start day. A bolus
                    // at 22:00 lasting 180 minutes gives 10800 + 79200 = 90000, which is past
                    // 86399.
                    var endTimeInSeconds = (ExtededBolusEvent.DurationInMin * 60) + cMylifeChartDataHelper.GetTimeInSeconds(eventtime);
                    // Only events on the last day can run past 23:59:59. Example: 23:00 plus 120
                    // min is cut to the 3599 s left in the day, which gives DurationInMin = 59.
                    if (endTimeInSeconds > maxTimeInSeconds && eventtime.Date == poToDate.Date)
                    {
                        // Integer division truncates, so 3599 remaining seconds give 59 minutes,
                        // not 60.
                        ExtededBolusEvent.DurationInMin = (maxTimeInSeconds - cMylifeChartDataHelper.GetTimeInSeconds(eventtime)) / 60;
                    }

                    moSeriesList.ItemList.Add(ToSeriesItem(ExtededBolusEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as CombinedBolus events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetCombinedBolusItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventCombinedBolus)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventCombinedBolus)moEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Applies the same last-day cut as the extended-bolus overload, here to combined boluses.
        /// DurationInLabel keeps the full length and DurationInMin may be shortened before
        /// conversion.
        /// </summary>
        public cSeriesItemList GetCombinedBolusItems(List<cEvent> poEventList, DateTime poFromDate, DateTime poToDate)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            poToDate = new DateTime(poToDate.Year, poToDate.Month, poToDate.Day, 23, 59, 59);
            var maxTimeInSeconds = cMylifeChartDataHelper.GetTimeInSeconds(poToDate);

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventCombinedBolus)
                {
                    var CombinedBolusEvent = (cEventCombinedBolus)moEvent;
                    CombinedBolusEvent.DurationInLabel = CombinedBolusEvent.DurationInMin;
                    var eventtime = DateTimeService.InstantToDateTime(CombinedBolusEvent.EventDateTime);
                    var endTimeInSeconds = (CombinedBolusEvent.DurationInMin * 60) + cMylifeChartDataHelper.GetTimeInSeconds(eventtime);
                    if (endTimeInSeconds > maxTimeInSeconds && eventtime.Date == poToDate.Date)
                    {
                        CombinedBolusEvent.DurationInMin = (maxTimeInSeconds - cMylifeChartDataHelper.GetTimeInSeconds(eventtime)) / 60;
                    }
                    moSeriesList.ItemList.Add(ToSeriesItem(CombinedBolusEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as Bolus events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetBolusItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventBolus)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventBolus)moEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// Gets the events from the event list which can be interpreted as BasalRate events and convert them to cSeriesItems
        /// </summary>
        /// <param name="poEventList"></param>
        public cSeriesItemList GetBasalRateItems(List<cEvent> poEventList, bool pbPenBasal = false)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                // The flag chooses between two event types. False keeps cEventBasalRate events and
                // true keeps cEventBasal events, so one call never mixes the two.
                if (moEvent is cEventBasalRate && !pbPenBasal)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventBasalRate)moEvent));
                }
                if (moEvent is cEventBasal && pbPenBasal)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventBasal)moEvent));
                }
            }

            return moSeriesList;
        }

        public cSeriesItemList GetCarbItems(List<cEvent> poEventList)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            foreach (cEvent moEvent in poEventList)
            {
                if (moEvent is cEventCarb)
                {
                    moSeriesList.ItemList.Add(ToSeriesItem((cEventCarb)moEvent));
                }
            }

            return moSeriesList;
        }

        /// <summary>
        /// A plain bolus gets width 0, so it is drawn at a single time with no duration.
        /// </summary>
        public cMylifeSeriesItem ToSeriesItem(cEventBolus poBolusEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBolusEvent.EventDateTime);
            return new cBolusSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBolusEvent.GetValueAsDecimal(Formatting),
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime),
                width = 0,
                type = poBolusEvent.EventTypeId,
                delivered = poBolusEvent.AmountOfBolus,
                recommended = poBolusEvent.CalculatedAmountOfBolus,
                difference = (poBolusEvent.CalculatedAmountOfBolus - poBolusEvent.AmountOfBolus),
                food = poBolusEvent.SuggestedMealBolus,
                correction = poBolusEvent.SuggestedCorrectionBolus,
                active = poBolusEvent.IOB
            };
        }

        /// <summary>
        /// Unlike the plain bolus, y is the bolus amount read directly instead of through
        /// Formatting.
        /// </summary>
        public cMylifeSeriesItem ToSeriesItem(cEventExtendedBolus poBolusEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBolusEvent.EventDateTime);
            return new cBolusSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBolusEvent.AmountOfBolus,
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime),
                width = poBolusEvent.DurationInMin * 60,
                durationShownInLabel = poBolusEvent.DurationInLabel * 60,
                type = poBolusEvent.EventTypeId,
                delivered = poBolusEvent.AmountOfBolus,
                recommended = poBolusEvent.CalculatedAmountOfBolus,
                difference = (poBolusEvent.CalculatedAmountOfBolus - poBolusEvent.AmountOfBolus),
                food = poBolusEvent.SuggestedMealBolus,
                correction = poBolusEvent.SuggestedCorrectionBolus,
                active = poBolusEvent.IOB
            };
        }

        /// <summary>
        /// A combined bolus uses SumOfBolus for both the height and the delivered amount. The
        /// difference is therefore measured against the total, not against one of its parts.
        /// </summary>
        public cMylifeSeriesItem ToSeriesItem(cEventCombinedBolus poBolusEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBolusEvent.EventDateTime);
            return new cBolusSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBolusEvent.SumOfBolus,
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime),
                width = poBolusEvent.DurationInMin * 60,
                durationShownInLabel = poBolusEvent.DurationInLabel * 60,
                type = poBolusEvent.EventTypeId,
                delivered = poBolusEvent.SumOfBolus,
                recommended = poBolusEvent.CalculatedAmountOfBolus,
                difference = (poBolusEvent.CalculatedAmountOfBolus - poBolusEvent.SumOfBolus),
                food = poBolusEvent.SuggestedMealBolus,
                correction = poBolusEvent.SuggestedCorrectionBolus,
                active = poBolusEvent.IOB
            };
        }

        public cMylifeSeriesItem ToSeriesItem(cEventBasalRate poBasalRateEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBasalRateEvent.EventDateTime);
            return new cBasalSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBasalRateEvent.GetValueAsDecimal(Formatting),
                isTemporary = poBasalRateEvent.IsTemporary,
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }

        /// <summary>
        /// Pen basal events have no temporary state, so isTemporary is always false here.
        /// </summary>
        public cMylifeSeriesItem ToSeriesItem(cEventBasal poBasalEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBasalEvent.EventDateTime);
            return new cBasalSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBasalEvent.GetValueAsDecimal(Formatting),
                isTemporary = false,
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }

        public cMylifeSeriesItem ToSeriesItem(cEventBg poBgEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poBgEvent.EventDateTime);
            return new cMylifeSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBgEvent.GetValueAsDecimal(Formatting),
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }

        /// <summary>
        /// The DateTime is used unchanged, without DateTimeService. This suits times already folded
        /// onto 0001-01-01, where time still gives the seconds since midnight.
        /// </summary>
        public cMylifeSeriesItem ToSeriesItem(AgpBGItem poBgEvent)
        {
           
            DateTime moEventDateTime = poBgEvent.moEventTime;
            return new cMylifeSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poBgEvent.moValue,
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }

        public cMylifeSeriesItem ToSeriesItem(cEventBg poBgEvent, int piOffset)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTimeWithMillis(poBgEvent.EventDateTime);
            return new cMylifeSeriesItem()
            {
                x = (int)(cDateTimeHelper.ToUnixTime(moEventDateTime) + piOffset % 60000),
                y = poBgEvent.GetValueAsDecimal(Formatting),
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }

        public cMylifeSeriesItem ToSeriesItem(cEventCarb poCarbEvent)
        {
            DateTime moEventDateTime = DateTimeService.InstantToDateTime(poCarbEvent.EventDateTime);
            return new cMylifeSeriesItem()
            {
                x = (int)cDateTimeHelper.ToUnixTime(moEventDateTime),
                y = poCarbEvent.GetValueAsDecimal(Formatting),
                time = cMylifeChartDataHelper.GetTimeInSeconds(moEventDateTime)
            };
        }


        /// <summary>
        /// Expects keys 0 to 24, as produced by CalculatePercentile or CalculateSmoothedPercentile.
        /// A missing key throws KeyNotFoundException at the lookup.
        /// </summary>
        public cSeriesItemList GetPercentileItems(Dictionary<int, double> poPercentiles)
        {
            cSeriesItemList moSeriesList = new cSeriesItemList();

            for (int i = 0; i <= 24; i++)
            {

                DateTime moFakeDate = default(DateTime);
                // Adding 24 hours to the default date would land on 0001-01-02 00:00 and give time
                // 0. Taking one second off keeps the last point at 23:59:59, time 86399, so the
                // line closes at the right edge.
                if (i == 24)
                    moFakeDate = moFakeDate.AddHours(i).AddSeconds(-1); // so that is not next day 
                else
                    moFakeDate = moFakeDate.AddHours(i);

                AgpBGItem moCBItem = new AgpBGItem();
                moCBItem.moEventTime = moFakeDate;
                moCBItem.moValue = (decimal)poPercentiles[i];
                moSeriesList.ItemList.Add(ToSeriesItem(moCBItem));
            }

            return moSeriesList;
        }

        /// <summary>
        /// pdPercentile is given in percent, for example 25 for the 25th. The result has one value
        /// per key 0 to 24, and key 24 repeats hour 0 so a plotted curve can wrap around midnight.
        /// </summary>
        public Dictionary<int, double> CalculatePercentile(double pdPercentile, List<cEvent> poEventList)
        {
            Dictionary<int, List<double>> moHourDic = new Dictionary<int, List<double>>();
            Dictionary<int, double> moValueDic = new Dictionary<int, double>();

            // Every key from 0 to 24 exists before grouping, so hours without readings still
            // produce an entry (0) in the result.
            for (int i = 0; i <= 24; i++)
            {
                moHourDic.Add(i, new List<double>());
            }

            foreach (cEvent moEvent in poEventList)
            {
                if ((moEvent is cEventBg) || (moEvent is cEventCgm))
                {
                    // Grouping uses the local wall-clock hour, so a reading at 23:40 local time
                    // goes into bucket 23 whatever its UTC time.
                    var agpEventTime = DateTimeService.GetAsLocalDateTime(moEvent.EventDateTime);
                    DateTime eventTimeDate = agpEventTime.ToDateTimeUnspecified();
                    moHourDic[eventTimeDate.Hour].Add((double)moEvent.GetValueAsDecimal(Formatting));
                }
            }
            // Key 24 now refers to the same list object as key 0. Sorting one sorts both, and both
            // give the same percentile.
            moHourDic[24] = moHourDic[0];

            for (int i = 0; i <= 24; i++)
            {
                //sort list
                moHourDic[i].Sort();

                double mdValue = 0;

                // With at least two readings the value is interpolated between two neighbouring
                // sorted values. A single reading is returned as it is, and an hour with no
                // readings gives 0.
                if (moHourDic[i].Count > 1)
                {
                    //calculate percentile
                    double mdProductCheck = ((moHourDic[i].Count + 1) * pdPercentile / 100);
                    double mdProductCheckLow = 0;
                    double mdProductCheckUp = 0;
                    double mdProductOpti = 0;
                    // This is the 1-based rank p/100·(n−1)+1. For [100,120,140,160] and p = 25 it
                    // is 1.75, so indexes 0 and 1 (100 and 120) bracket the result.
                    double mdProduct = (((pdPercentile / 100) * (moHourDic[i].Count - 1)) + 1);

                    if (mdProductCheck >= 1)
                    {
                        int miProductFloor = (int)Math.Floor(mdProduct);
                        mdProductCheckLow = moHourDic[i][miProductFloor - 1];
                        mdProductCheckUp = moHourDic[i][miProductFloor];
                    }
                    else
                    {
                        // Example: p = 10 with 4 readings gives a check of 0.5 and a rank of 1.3,
                        // so the first two values are used with fraction 0.3.
                        mdProductCheckLow = moHourDic[i][0];
                        mdProductCheckUp = moHourDic[i][1];
                    }

                    // When both bracketing values are equal, interpolating would return the same
                    // number, so it is taken directly.
                    if (mdProductCheckLow == mdProductCheckUp)
                    {
                        mdValue = mdProductCheckLow;
                    }
                    else
                    {
                        mdProductOpti = mdProduct - Math.Floor(mdProduct);
                        // Linear interpolation by the fractional part of the rank. For the example
                        // above, 100 + 0.75·(120 − 100) = 115.
                        mdValue = mdProductCheckLow + mdProductOpti * (mdProductCheckUp - mdProductCheckLow);
                    }
                }
                else if (moHourDic[i].Count == 1)
                {
                    mdValue = moHourDic[i][0];
                }
                else
                {
                    mdValue = 0;
                }

                moValueDic.Add(i, mdValue);
            }

            return moValueDic;
        }

        /// <summary>
        /// Each output value is a weighted average with weights 1, 4 and 1 over the previous hour,
        /// the hour itself and the next hour. The input must contain keys 0 to 24.
        /// </summary>
        public Dictionary<int, double> CalculateSmoothedPercentile(Dictionary<int, double> poPercentiles)
        {
            int piWeightLeft = 1;
            int piWeightMiddel = 4;
            int piWeightRight = 1;


            double mdValueLeft;
            double mdValueRight;
            Dictionary<int, double> moValueDic = new Dictionary<int, double>();

            for (int i = 0; i <= 24; i++)
            {
                double mdValueMiddel = poPercentiles[i];

                // The ends wrap around. Hour 0 takes hour 24 as its left neighbour and hour 24
                // takes hour 0 as its right, so midnight is smoothed like any other hour.
                if (i == 0)
                {
                    mdValueLeft = poPercentiles[24];
                    mdValueRight = poPercentiles[i + 1];
                }
                else if (i == 24)
                {
                    mdValueLeft = poPercentiles[i - 1];
                    mdValueRight = poPercentiles[0];
                }
                else
                {
                    mdValueLeft = poPercentiles[i - 1];
                    mdValueRight = poPercentiles[i + 1];
                }

                // The divisor is 6. Neighbours 90 and 180 around a middle value of 120 give (90 +
                // 480 + 180) / 6 = 125.
                double mdValue = (mdValueLeft * piWeightLeft + mdValueMiddel * piWeightMiddel + mdValueRight * piWeightRight) / (piWeightLeft + piWeightMiddel + piWeightRight);

                moValueDic.Add(i, mdValue);

            }

            return moValueDic;
        }
    }

    /// <summary>
    /// Holds a time and a value that are already resolved. ToSeriesItem(AgpBGItem) converts it
    /// without going through DateTimeService.
    /// </summary>
    public class AgpBGItem
    {
        public DateTime moEventTime { get; set; }
        public decimal moValue { get; set; }
    }
}
