/*
 * Prepares and draws a day's hourly blood glucose values for a logbook timeline.
 * DetermineAndGroupPrintBgValues turns each hour's events into one printable value, which is
 * either the single reading or an average whose note lists the readings. It numbers notes and
 * markers through ref cursors that the caller carries across calls. DrawValueToRectangle then
 * draws each hour, coloured against the patient's target range and shifted when it overlaps the
 * next hour. DrawSum prints the daily average. DetermineCGMSeries splits sensor readings into
 * series wherever two readings are more than 10 minutes apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using SkiaSharp;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Client.PDFReport.Model.TimeLineChart;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common.Tools;


namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
    internal class cTimeLineValueDrawerBg
    {
        internal const int HoursOfDayLabelCount = 25; //24 labels + 1 label for the average calculation done on the fly in the drawer
        internal const string NotesSeparator = "; ";
        /// <summary>
        /// 0x1F is the ASCII unit separator; it wraps the letter that GetValuesNoteForAverage
        /// appends after each marked reading in an average note, keeping that letter apart from
        /// printable text.
        /// </summary>
        internal const char AverageIndexSeparator = (char)0x1F;

        /// <summary>
        /// The MyLife internal enum for deserializing old markers.
        /// </summary>
        public enum MyLifeMarkerType {
            /// <summary>
            /// Members take the implicit values 0 to 13 in this order; TryDeserializeMarker uses
            /// -1, outside this range, for an unrecognised code.
            /// </summary>
            PreMeal,
            PostMeal,
            PreBedtime,
            MissedMeal,
            Exercise,
            Sickness,
            SpecialEvent,
            MissedBolus,
            Ketones,
            Stress,
            Menstruation,
            Alcohol,
            ControlMeasure,
            Calibration
        }

        /// <summary>
        /// Draw given bg values to their corresponding rectangle.
        /// </summary>
        /// <param name="canvas">the canvas to draw to.</param>
        /// <param name="referenceRect">the reference rectangle to calculate and draw the values in.</param>
        /// <param name="printValues">the bg values to draw.</param>
        /// <param name="bgPrinter">the bg value printer function to use.</param>
        public static void DrawValueToRectangle(
            SKCanvas canvas,
            SKRect referenceRect,
            cValueDataBg printValues,
            Func<decimal, string> bgPrinter,
            cPatientProfile patient,
            eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            // The fonts are fetched once per call and reused for every hour drawn.
            var normalFont = eFont.TimeLineDataLabelNormalFont.GetFont();
            var indexFont = eFont.TimeLineIndex.GetFont();
            var normalAveFont = eFont.TimeLineDataLabelAveragePaint.GetFont();

            // These carry the overlap result and the horizontal offset of the last drawn hour into
            // the next iteration, so GetHorizontalOverlapOffset can alternate or keep the shift.
            var previousOffsetX = 0f;
            var previousValueOverlaps = false;

            // Pre-calculate fixed stuff
            var poTextPath = cTimeLineValueDrawer.CreateTextPath(referenceRect, normalFont);

            // Keys 0 to 24 are checked. DetermineAndGroupPrintBgValues fills only keys 0 to 23, so
            // for its output key 24 is absent and skipped.
            for (var hour = 0; hour < HoursOfDayLabelCount; hour++) {
                // Hours without values are skipped
                if (!printValues.Values.ContainsKey(hour)) {
                    continue;
                }
                var value = printValues.Values[hour];

                // Targets are converted into the display unit before comparison, because the
                // printable values were stored in that unit.
                var paint = AdaptPaintForValue(
                    patient.GlucoseTargetLower.InUnits(peBloodGlucoseUnit),
                    patient.GlucoseTargetUpper.InUnits(peBloodGlucoseUnit),
                    value.Value);

                var valueOverlaps = false;
                // Overlap is tested only against the immediately following hour, and only when
                // that hour also has a value.
                if (hour < HoursOfDayLabelCount && printValues.Values.ContainsKey(hour + 1)) {
                    valueOverlaps = cTimeLineValueDrawer.CheckPrintableValueOverlap(
                        printValues.Values,
                        hour,
                        hour + 1,
                        referenceRect,
                        bgPrinter,
                        paint,
                        indexFont,
                        normalAveFont);
                }

                var offsetX = cTimeLineValueDrawer.GetHorizontalOverlapOffset(
                    valueOverlaps,
                    previousValueOverlaps,
                    previousOffsetX);

                cTimeLineValueDrawer.DrawValue(
                   canvas,
                   poTextPath,
                   offsetX,
                   referenceRect,
                   hour,
                   value,
                   bgPrinter,
                   paint,
                   indexFont,
                   normalAveFont);

                // Hours without a value do not reach this point, so the state carries over to the
                // next hour that has a value.
                previousValueOverlaps = valueOverlaps;
                previousOffsetX = offsetX;
            }

        }

        /// <summary>
        /// When both targets are negative, the neutral font is used. Otherwise the bounds count as
        /// in range: with a lower target of 70 and an upper of 180, the value 70 is green, 69.9 is
        /// red and 181 is orange.
        /// </summary>
        private static SKPaint AdaptPaintForValue<T>(
            decimal pdLowerTarget,
            decimal pdUpperTarget,
            T pdValueToBePrinted)
            where T : struct
        {
            SKPaint paint;
            if (pdLowerTarget < 0 && pdUpperTarget < 0)
            {
                paint = eFont.TimeLineDataValueNormalFont.GetFont();
            }
            else if (Convert.ToDecimal(pdValueToBePrinted) < pdLowerTarget)
            {
                paint = eFont.TimeLineDataValueBoldRedFont.GetFont();
            }
            else if (Convert.ToDecimal(pdValueToBePrinted) > pdUpperTarget)
            {
                paint = eFont.TimeLineDataValueBoldOrangeFont.GetFont();
            }
            else
            {
                paint = eFont.TimeLineDataValueBoldGreenFont.GetFont();
            }

            return paint;
        }

        internal static void DrawSum(
            SKCanvas poPageCanvas,
            SKRect poReferenceRect,
            Func<decimal, string> poValuePrinter,
            decimal pdSum)
        {
            var value = pdSum;
            // TextAlign is set on the paint returned by GetFont, so text is right-aligned at the
            // end of the path, which is the right edge of the reference rectangle.
            var paint = eFont.TimeLineDataValueBoldFont.GetFont();

            paint.TextAlign = SKTextAlign.Right;

            // The path runs horizontally at the rectangle's vertical text centre, from x = 3 to
            // the right edge; the -2 horizontal offset in DrawTextOnPath then moves the text 2
            // units left.
            var path = new SKPath();
            path.MoveTo(3, cTimeLineValueDrawer.GetVerticalCenter(poReferenceRect, paint));
            path.LineTo(poReferenceRect.Right, cTimeLineValueDrawer.GetVerticalCenter(poReferenceRect, paint));

            // The average sign, the printed value and a trailing space: a printer output of "123"
            // gives "Ø123 ".
            var avgText = $"Ø{poValuePrinter(value)} ";

            poPageCanvas.DrawTextOnPath(avgText, path, -2, 0, paint);
        }

        /// <summary>
        /// Determines the bg value to be painted for every hour. And orders the data by time.
        /// </summary>
        /// <param name="poDaySortModel">the daywise bg values to be painted.</param>
        /// <returns>a daywise model containing the average bg and a row of every hour.</returns>
        internal static cValueDataBg DetermineAndGroupPrintBgValues(
            cDayEventSortModel poDaySortModel,
            cDateTimeService poDateTimeService,
            iFormatting poFormatting,
            eBloodGlucoseUnit peBloodGlucoseUnit,
            Func<decimal, string> poBgPrinter,
            ref int piNotesCursor,
            ref int piMarkerCursor)
        {
            // The dictionary is keyed by hour 0 to 23 and holds only hours that have blood glucose
            // events.
            var printValuesForDay = new Dictionary<int, cPrintableValue<decimal>>();

            // poDaySortModel.Hours must have at least 24 entries, one per hour of the day.
            for (var i = 0; i < 24; i++)
            {
                var hourBGEvents = poDaySortModel.Hours[i].BGEvents;

                if (!hourBGEvents.Any())
                    continue;

                // Both conditions are the same, so the note cursor and the marker cursor advance
                // together once for each hour with a comment or marker; -1 means the hour has
                // neither.
                var noteForHour = hourBGEvents.Any(x => !string.IsNullOrWhiteSpace(x.UserComment) || !string.IsNullOrWhiteSpace(x.Marker))
                    ? piNotesCursor++
                    : -1;
                var idxForHour = hourBGEvents.Any(x => !string.IsNullOrWhiteSpace(x.UserComment) || !string.IsNullOrWhiteSpace(x.Marker))
                    ? piMarkerCursor++
                    : -1;

                // For a single reading, the value comes from the hour's AvgBG, the event time is
                // converted to local time, and the note is just the user comment.
                if (hourBGEvents.Count() == 1)
                {
                    var eventForHour = hourBGEvents.First();
                    var localTime = poDateTimeService.GetAsLocalDateTime(eventForHour.EventDateTime);
                    var timeForEvent = poDateTimeService.LocalDateTimeToDateTime(localTime);

                    var bgValueForHour = new cPrintableValue<decimal>(poDaySortModel.Hours[i].AvgBG.InUnits(peBloodGlucoseUnit), false, timeForEvent, noteForHour, idxForHour);
                    bgValueForHour.Note = eventForHour.UserComment;
                    printValuesForDay.Add(i, bgValueForHour);
                }
                else
                {
                    // add note cursor for average event and user comments in values
                    if (idxForHour == -1)
                    {
                        noteForHour = piNotesCursor++;
                        idxForHour = piMarkerCursor++;
                    }

                    var bgValueAvgForHour = new cPrintableValue<decimal>(poDaySortModel.Hours[i].AvgBG.InUnits(peBloodGlucoseUnit), true, DateTime.Now, noteForHour, idxForHour);
                    bgValueAvgForHour.BGValuesToCreateNote = hourBGEvents;

                    // For readings 110 with a marker and 130 without, plus the comment "ate", the
                    // note is 110, then separator, A, separator, then " + 130; ate".
                    bgValueAvgForHour.Note = GetValuesNoteForAverage(hourBGEvents, peBloodGlucoseUnit, poBgPrinter)
                        + (hourBGEvents.Any(x => !string.IsNullOrWhiteSpace(x.UserComment))
                            ? NotesSeparator + string.Join(NotesSeparator, hourBGEvents.Where(x => !string.IsNullOrWhiteSpace(x.UserComment)).Select(x => x.UserComment))
                            : "");

                    printValuesForDay.Add(i, bgValueAvgForHour);
                }
                // Markers
                AddMarkersWithIconsByBg(printValuesForDay[i], hourBGEvents);
            }

            // The daily average is converted into the same unit as the hourly values.
            var avgBGForTodayInUnits = poDaySortModel.AverageBloodGlucose.InUnits(peBloodGlucoseUnit);

            return
                new cValueDataBg
                {
                    Values = printValuesForDay,
                    DailyAverage = avgBGForTodayInUnits,
                };
        }

        /// <summary>
        /// Determines the cgm sensor bulks by time with print range of 10 minutes.
        /// </summary>
        /// <param name="poDaySortModel">the given day values with cgm sensor data</param>
        /// <returns>a daywise model containing the average bg and a row of every hour.</returns>
        internal static IEnumerable<List<cValueDataCgm>> DetermineCGMSeries(
            cDayEventSortModel poDaySortModel)
        {
            // No CGM events gives an empty list of series.
            List<List<cValueDataCgm>> olstSeriesDay = new List<List<cValueDataCgm>>();

            if (poDaySortModel.CgmEvents == null || !poDaySortModel.CgmEvents.Any())
            {
                return olstSeriesDay;
            }

            List<cValueDataCgm> olstPrintableCgm = null;

            for (int i = 0; i < poDaySortModel.CgmEvents.Count; i++)
            {
                cValueDataCgm oPrintValue = new cValueDataCgm();
                oPrintValue.Time = poDaySortModel.CgmEvents[i].EventDateTime;
                oPrintValue.CgmValue = poDaySortModel.CgmEvents[i].Value;

                if (olstPrintableCgm == null)
                {
                    olstPrintableCgm = new List<cValueDataCgm>();
                    olstPrintableCgm.Add(oPrintValue);
                    continue;
                }

                // determine if we have to break the series
                if ((olstPrintableCgm[olstPrintableCgm.Count - 1].Time.ToDateTimeUtc().AddMinutes(10).Ticks) < (oPrintValue.Time.ToDateTimeUtc().Ticks))
                {
                    olstSeriesDay.Add(olstPrintableCgm);
                    olstPrintableCgm = new List<cValueDataCgm>();
                }

                olstPrintableCgm.Add(oPrintValue);
            }
            // The series still open after the loop is added here; with at least one event it is
            // never empty.
            if (olstPrintableCgm != null && olstPrintableCgm.Count > 0)
            {
                olstSeriesDay.Add(olstPrintableCgm);
            }

            return olstSeriesDay;
        }

        /// <summary>
        /// Each reading is printed in the display unit. Readings with a non-empty marker get
        /// letters A, B, C and so on from a counter (65 is 'A'), and the parts are joined with " +
        /// ".
        /// </summary>
        private static string GetValuesNoteForAverage(
            IEnumerable<cEventBg> pcolValuesForHour,
            eBloodGlucoseUnit peBloodGlucoseUnit,
            Func<decimal, string> poBgPrinter)
        {
            var behindAverageIndices = new List<string>();
            var markerCount = 0;
            foreach (var bgValue in pcolValuesForHour)
            {
                string val = poBgPrinter(bgValue.Value.InUnits(peBloodGlucoseUnit));
                if (bgValue.Marker != null && bgValue.Marker.Any())
                {
                    val += $"{AverageIndexSeparator}{Convert.ToChar(markerCount + 65)}{AverageIndexSeparator}";
                    markerCount += 1;
                }
                behindAverageIndices.Add(val);
            }
            return string.Join(" + ", behindAverageIndices);
        }


        /// <summary>
        /// This extends printableValue.Markers in place and returns that same list. It uses the
        /// same marker filter and event order as GetValuesNoteForAverage, so the nth set matches
        /// letter n in an average note.
        /// </summary>
        internal static IList<ISet<cImageData>> AddMarkersWithIconsByBg(cPrintableValue<decimal> printableValue, IEnumerable<cEventBg> bgValues)
        {
            IList<ISet<cImageData>> imgSetList = printableValue.Markers;

            foreach (var bgValue in bgValues.Where(val => val.Marker != null && val.Marker.Any()))
            {
                // An event whose markers give no icon, such as ControlMeasure, unknown codes, or
                // Calibration, still adds an empty set, keeping positions aligned with the
                // letters.
                ISet<cImageData> imgSetSingle = new HashSet<cImageData>();

                bgValue.Marker
                          .DeserializeMarkerList()
                          .GetMarkerImageListFromMarkerList(imgSetSingle);

                imgSetList.Add(imgSetSingle);
            }
            return imgSetList;
        }
    }
}
