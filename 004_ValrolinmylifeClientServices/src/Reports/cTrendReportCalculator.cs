/*
 * Sorts blood glucose readings into 24 buckets by the hour of their local time, then builds
 * per-hour average and median series for a trend report. ProcessEvent is called once per reading
 * and appends its mg/dL value to the bucket for that local hour. FillResult then reduces each
 * bucket with mdGetAverage and mdGetMedian, places each result at the middle of its hour, drops
 * hours whose value came out as 0, and stores both series on the result. Nothing in the class
 * clears the buckets, so values gathered by every ProcessEvent call on an instance stay in every
 * later FillResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services.Reports.TrendReport;

namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// Keeps the per-hour readings as instance state between the ProcessEvent calls and the
    /// FillResult call that reads them.
    /// </summary>
    internal class cTrendReportCalculator : iBgCalculator
    {
        /// <summary>
        /// The 24 buckets map one-to-one onto local hours: mcolTimslotN holds the readings for hour
        /// N-1. For example, a reading at 14:37 local time lands in mcolTimslot15, and one at 00:05
        /// lands in mcolTimslot1.
        /// </summary>
        private List<decimal> mcolTimslot1;
        private List<decimal> mcolTimslot2;
        private List<decimal> mcolTimslot3;
        private List<decimal> mcolTimslot4;
        private List<decimal> mcolTimslot5;
        private List<decimal> mcolTimslot6;
        private List<decimal> mcolTimslot7;
        private List<decimal> mcolTimslot8;
        private List<decimal> mcolTimslot9;
        private List<decimal> mcolTimslot10;
        private List<decimal> mcolTimslot11;
        private List<decimal> mcolTimslot12;
        private List<decimal> mcolTimslot13;
        private List<decimal> mcolTimslot14;
        private List<decimal> mcolTimslot15;
        private List<decimal> mcolTimslot16;
        private List<decimal> mcolTimslot17;
        private List<decimal> mcolTimslot18;
        private List<decimal> mcolTimslot19;
        private List<decimal> mcolTimslot20;
        private List<decimal> mcolTimslot21;
        private List<decimal> mcolTimslot22;
        private List<decimal> mcolTimslot23;
        private List<decimal> mcolTimslot24;

        /// <summary>
        /// Turns each event timestamp into local time before the hour is read, so bucket boundaries
        /// follow the local clock rather than the stored timestamp.
        /// </summary>
        private cDateTimeService moDateTimeService;

        /// <summary>
        /// All 24 lists are created empty here, so ProcessEvent can append without null checks, and
        /// an hour with no readings reaches the helpers with Count 0 rather than null.
        /// </summary>
        public cTrendReportCalculator(cDateTimeService poDateTimeService)
        {
            moDateTimeService = poDateTimeService;
            mcolTimslot1 = new List<decimal>();
            mcolTimslot2 = new List<decimal>();
            mcolTimslot3 = new List<decimal>();
            mcolTimslot4 = new List<decimal>();
            mcolTimslot5 = new List<decimal>();
            mcolTimslot6 = new List<decimal>();
            mcolTimslot7 = new List<decimal>();
            mcolTimslot8 = new List<decimal>();
            mcolTimslot9 = new List<decimal>();
            mcolTimslot10 = new List<decimal>();
            mcolTimslot11 = new List<decimal>();
            mcolTimslot12 = new List<decimal>();
            mcolTimslot13 = new List<decimal>();
            mcolTimslot14 = new List<decimal>();
            mcolTimslot15 = new List<decimal>();
            mcolTimslot16 = new List<decimal>();
            mcolTimslot17 = new List<decimal>();
            mcolTimslot18 = new List<decimal>();
            mcolTimslot19 = new List<decimal>();
            mcolTimslot20 = new List<decimal>();
            mcolTimslot21 = new List<decimal>();
            mcolTimslot22 = new List<decimal>();
            mcolTimslot23 = new List<decimal>();
            mcolTimslot24 = new List<decimal>();
        }

        public void ProcessEvent(cEventBg poBgEvent)
        {
            // The bucket is chosen from the converted value. A reading whose local time is 23:59
            // goes to mcolTimslot24 even if its stored timestamp falls on a different hour.
            var loDateTime = moDateTimeService.GetAsLocalDateTime(poBgEvent.EventDateTime);
            switch (loDateTime.Hour)
            {
                case 0:
                    // Every bucket stores the reading as AsMgDl, whatever unit the user prefers,
                    // so all averages and medians are computed in mg/dL. PreferredBgUnit is only
                    // handed to cTrendReportValue later, in FillResult.
                    mcolTimslot1.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 1:
                    mcolTimslot2.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 2:
                    mcolTimslot3.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 3:
                    mcolTimslot4.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 4:
                    mcolTimslot5.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 5:
                    mcolTimslot6.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 6:
                    mcolTimslot7.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 7:
                    mcolTimslot8.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 8:
                    mcolTimslot9.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 9:
                    mcolTimslot10.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 10:
                    mcolTimslot11.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 11:
                    mcolTimslot12.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 12:
                    mcolTimslot13.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 13:
                    mcolTimslot14.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 14:
                    mcolTimslot15.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 15:
                    mcolTimslot16.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 16:
                    mcolTimslot17.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 17:
                    mcolTimslot18.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 18:
                    mcolTimslot19.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 19:
                    mcolTimslot20.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 20:
                    mcolTimslot21.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 21:
                    mcolTimslot22.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 22:
                    mcolTimslot23.Add(poBgEvent.Value.AsMgDl);
                    break;
                case 23:
                    mcolTimslot24.Add(poBgEvent.Value.AsMgDl);
                    break;
                // DateTime.Hour is always 0 to 23, so every reading matches one of the cases
                // above, and this branch adds nothing.
                default:
                    break;
            }
        }

        public void FillResult(cStatisticsResult poResult)
        {
            // Both lists receive one entry per hour in ascending hour order. loListMiddle takes
            // the arithmetic mean of each bucket and loListMedian takes its median; both use the
            // helpers' default of 0 decimal places.
            var loListMiddle = new List<cTrendReportValue>();
            var loListMedian = new List<cTrendReportValue>();
            // The second argument is the position of the point: hour h is placed at h + 0.5, the
            // middle of that hour, so 0.5 stands for 00:00 to 01:00. Because rounding is to whole
            // mg/dL, readings of 100 and 101 average to 100.5, which Math.Round's default to-even
            // rule turns into 100.
            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot1), 0.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot1), 0.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot2), 1.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot2), 1.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot3), 2.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot3), 2.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot4), 3.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot4), 3.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot5), 4.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot5), 4.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot6), 5.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot6), 5.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot7), 6.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot7), 6.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot8), 7.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot8), 7.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot9), 8.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot9), 8.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot10), 9.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot10), 9.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot11), 10.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot11), 10.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot12), 11.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot12), 11.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot13), 12.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot13), 12.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot14), 13.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot14), 13.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot15), 14.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot15), 14.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot16), 15.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot16), 15.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot17), 16.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot17), 16.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot18), 17.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot18), 17.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot19), 18.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot19), 18.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot20), 19.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot20), 19.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot21), 20.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot21), 20.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot22), 21.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot22), 21.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot23), 22.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot23), 22.5, poResult.PreferredBgUnit));

            loListMiddle.Add(new cTrendReportValue(mdGetAverage(mcolTimslot24), 23.5, poResult.PreferredBgUnit));
            loListMedian.Add(new cTrendReportValue(mdGetMedian(mcolTimslot24), 23.5, poResult.PreferredBgUnit));

            // An hour with no readings gets 0 from both helpers, and removing entries whose Value
            // is 0 takes that hour out of the series. Any hour whose computed value is 0 is
            // removed the same way. Each series is filtered on its own, so the lists can hold
            // fewer than 24 points, and the remaining points keep their x positions, leaving gaps
            // where hours are missing.
            loListMedian.RemoveAll(x => x.Value == 0);
            loListMiddle.RemoveAll(x => x.Value == 0);

            // Both properties are replaced with the new lists rather than appended to.
            poResult.TrendReportMeasurementsMedian = loListMedian;
            poResult.TrendReportMeasurementsMiddle = loListMiddle;
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }

        /// <summary>
        /// Calculate the average of values
        /// </summary>
        /// <param name="pcolValues">List of values</param>
        /// <param name="psRounding">number of decimal places</param>
        /// <returns>Average</returns>
        private decimal mdGetAverage(List<decimal> pcolValues, short psRounding = 0)
        {
            // Returns 0 for a null or empty list. FillResult relies on that 0 to recognise an hour
            // with no readings and drop it.
            if (pcolValues == null || pcolValues.Count == 0)
            {
                return 0;
            }

            // Adds up the values as decimals, divides by the count and rounds to psRounding
            // places, with midpoints going to the even neighbour. For example, 100, 101 and 103
            // give 304 / 3 = 101.33…, which becomes 101 at the default of 0 places.
            return Math.Round(pcolValues.Sum() / pcolValues.Count, psRounding);
        }

        /// <summary>
        /// Calculate the median of values
        /// </summary>
        /// <param name="pcolValues">List of values</param>
        ///  <param name="psRounding">number of decimal places</param>
        /// <returns>Median</returns>
        private decimal mdGetMedian(List<decimal> pcolValues, short psRounding = 0)
        {
            if (pcolValues == null || pcolValues.Count == 0)
            {
                return 0;
            }

            // Sorts a copy of the values, so the bucket passed in keeps the order in which
            // readings arrived.
            List<decimal> loValues = pcolValues.OrderBy(x => x).ToList();
            decimal ldResult;
            int liCount = loValues.Count;
            if (liCount == 1)
            {
                // A single value is returned as it is and skips the Math.Round at the end. A lone
                // reading of 100.4 therefore comes back as 100.4, while longer lists are rounded.
                return pcolValues.ElementAt(0);
            }
            else if (liCount % 2 == 0)
            {
                // Count is Even
                liCount /= 2;
                // With an even count the two middle sorted values are averaged. For a count of 4,
                // liCount becomes 2 and indexes 1 and 2 are used: sorted 90, 100, 110, 130 gives
                // (100 + 110) / 2 = 105.
                ldResult = loValues.ElementAt(liCount - 1);
                ldResult += loValues.ElementAt(liCount);

                ldResult /= 2;
            }
            else
            {
                // Count is Odd
                liCount -= 1;
                // With an odd count, (count - 1) / 2 + 1 is the 1-based position of the middle
                // value. For a count of 5, liCount goes 4, then 2, then 3, so index 2, the third
                // sorted value, is returned.
                liCount /= 2;
                liCount += 1;
                ldResult = loValues.ElementAt(liCount - 1);
            }

            // Rounds with Math.Round's default to-even rule for midpoints. For example, an
            // even-count median of 100.5 becomes 100 and one of 101.5 becomes 102 at the default
            // of 0 places.
            return Math.Round(ldResult, psRounding);
        }
    }
}
