/*
 * Turns one day's basal rate events into numbered printable values for the timeline, with the
 * day's total insulin as the sum. Events are collected hour by hour. An hour with several events,
 * or a single event not starting on the full hour, also goes into a second list, whose values are
 * then marked as averages for that hour. The first averaged value of each hour gets a notes index
 * and a note listing the hour's rates. piNotesCursor and piMarkerCursor advance by reference, so
 * numbering continues in the caller.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.PDFReport.Model.TimeLineChart;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
    class cTimeLineValueDrawerBasalRate : cTimeLineValueDrawer
    {
        internal static cValueData<cBasalrateValue> DetermineAndPrintBasalValues(cDayEventSortModel poData, cDateTimeService poDateTimeService, ref int piNotesCursor, ref int piMarkerCursor)
        {            
            var lcolBasalRateValues = new List<cBasalrateValue>();
            var lcolOffsetAverageValues = new List<cBasalrateValue>();
            var liPrevHourWithNoteAndMarker = -1;

            foreach (var loHourSortModel in poData.Hours)
            {
                if (loHourSortModel.BasalRateEvents.Any())
                {
                    if (loHourSortModel.BasalRateEvents.Count > 1)
                    {
                        IList<cBasalrateValue> lcolConvertedValuesFromHour = new List<cBasalrateValue>();
                        loHourSortModel.BasalRateEvents.ForEach(x => lcolConvertedValuesFromHour.Add(x.ToBasalrateValue(poDateTimeService)));
                        
                        // Sorting by timestamp fixes the within-hour order that the reversed note
                        // text later relies on.
                        lcolConvertedValuesFromHour = lcolConvertedValuesFromHour.OrderBy(x => x.Timestamp).ToList();
                        
                        lcolOffsetAverageValues.AddRange(lcolConvertedValuesFromHour);
                        lcolBasalRateValues.AddRange(lcolConvertedValuesFromHour);
                    }
                    else
                    {
                        var loConvertedValue = loHourSortModel.BasalRateEvents.First().ToBasalrateValue(poDateTimeService);
                        // A lone event on the full hour is printed plainly; only one starting
                        // later in the hour counts as an offset value.
                        if (loConvertedValue.Timestamp.Minute > 0)
                        {
                            lcolOffsetAverageValues.Add(loConvertedValue);
                        }
                        lcolBasalRateValues.Add(loConvertedValue);                        
                    }                    
                }
            }

            Dictionary<int, cPrintableValue<cBasalrateValue>> ldicPrintableAverageValues = new Dictionary<int, cPrintableValue<cBasalrateValue>>();

            // Keys count down from Count − 1 to 0, so the earliest value gets the highest key.
            var liValueCount = lcolBasalRateValues.Count() - 1;
            foreach (var loItem in lcolBasalRateValues)
            {
                // A value with its own note takes the next notes number, otherwise −1; the marker
                // index starts as the same number.
                var liNoteIndex = !String.IsNullOrEmpty(loItem.Note) ? piNotesCursor++ : -1;
                var liMarkerIndex = liNoteIndex;
                if (loItem.Value != null)
                {
                    // Deferred query over the offset list, matching by hour only.
                    var lbSameHour = lcolOffsetAverageValues.Where(bval => bval.Timestamp.Hour == loItem.Timestamp.Hour).Select(c => c.Value);
                    if (lbSameHour.Any() && loItem.Value.HasValue)
                    {
                        // Averaged entries start with notes index 0, which CalculateValueWidth
                        // leaves out of the width.
                        var loDataEntry = new cPrintableValue<cBasalrateValue>(loItem, true, loItem.Timestamp, 0, liMarkerIndex);

                        // Only the first averaged value of an hour carries the note; later ones
                        // keep index 0. Without its own note it draws fresh notes and marker
                        // numbers, yet the entry keeps the marker index given at construction.
                        if (liPrevHourWithNoteAndMarker != loItem.Timestamp.Hour)
                        {                            
                            if (liNoteIndex == -1)
                            {
                                liNoteIndex = piNotesCursor++;
                                liMarkerIndex = piMarkerCursor++;
                            }

                            loDataEntry.NotesIndex = liNoteIndex;                            

                            if (lbSameHour.Any())
                            {
                                // Lists the hour's rates latest first in the current culture's
                                // number format; e.g. 08:00 at 0.5 and 08:30 at 0.7 give "0.7,
                                // 0.5".
                                loDataEntry.Note = String.Join(", ", lbSameHour.Reverse());
                            } else
                            {
                                loDataEntry.Note = lbSameHour.FirstOrDefault().ToString();
                            }

                            liPrevHourWithNoteAndMarker = loItem.Timestamp.Hour;
                        }

                        ldicPrintableAverageValues.Add(liValueCount, loDataEntry);
                        
                        liValueCount--;
                        continue;
                    }
                }
                // Values without a rate, or with no offset values in their hour, are stored as
                // non-averages with their own note index.
                ldicPrintableAverageValues.Add(liValueCount, new cPrintableValue<cBasalrateValue>(loItem, false, loItem.Timestamp, liNoteIndex, liMarkerIndex));
                liValueCount--;
            }

            return new cValueData<cBasalrateValue>() { Values = ldicPrintableAverageValues, Sum = poData.TotalAmountInsulin };
        }
    }
}
