/*
 * Static helpers that lay out printable values along one horizontal timeline row of a SkiaSharp
 * canvas. A value's width (its text plus an optional average sign and index numbers) feeds
 * CalculateHorizontalOffset, which centres the value on its hour and minute inside the row.
 * CheckPrintableValueOverlap applies the same two steps to a pair of values.
 * GetHorizontalOverlapOffset turns overlap results into a shift, which DrawValue applies when
 * drawing along the path from CreateTextPath. The Print* factories return culture-aware
 * formatters, all routed through GetFormattedValue, that the drawing and width methods take as
 * their value printer.
 */
using Valrolin.mylife.Client.PDFReport.Model.TimeLineChart;
using SkiaSharp;
using System;
using System.Globalization;

namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
    abstract class cTimeLineValueDrawer
    {       
        internal const string NotesSeparator = "; ";
        /// <summary>
        /// Appended right after a value to mark it as an average; its width counts in both
        /// DrawValue and CalculateValueWidth.
        /// </summary>
        internal const string AVERAGE_CHAR = "Ø";   
        
        /// <summary>
        /// Draws a value, then its optional average sign, then its notes index, left to right:
        /// lfValueWidth grows by the sign's width before the index is placed, so the index starts
        /// after both. lfOverlapOffset goes in as the vertical offset of DrawTextOnPath, and
        /// piNotesIndex is passed to CalculateHorizontalOffset as the hour slot.
        /// </summary>
        internal static void DrawValue<U>(SKCanvas poPageCanvas, SKPath poTextPath, float lfOverlapOffset, SKRect poReferenceRect, int piNotesIndex, cPrintableValue<U> poValue, Func<U, string> poValuePrinter, SKPaint poPaint, SKPaint poIndexPaint, SKPaint poAveragePaint)
        {
            // Measure text width
            float lfValueWidth = poPaint.MeasureText(poValuePrinter(poValue.Value));                                                        

            // Calculate current offset
            float lfCurrentOffsetX = CalculateHorizontalOffset(poReferenceRect, piNotesIndex, poValue.Timestamp.Minute, lfValueWidth);            

            // Draw text value on path
            poPageCanvas.DrawTextOnPath(poValuePrinter(poValue.Value), poTextPath, lfCurrentOffsetX, lfOverlapOffset, poPaint);            

            // If average 
            if (poValue.IsAverage)
            {
                poPageCanvas.DrawTextOnPath(AVERAGE_CHAR, poTextPath, lfCurrentOffsetX + lfValueWidth, lfOverlapOffset, poAveragePaint);
                lfValueWidth += poAveragePaint.MeasureText(AVERAGE_CHAR);
            }    
            
            // If note is available            
            if (!String.IsNullOrEmpty(poValue.Note) || poValue.Markers.Count > 0 )
            {
                // The index is drawn whenever a note or a marker exists, and its vertical offset
                // is shifted by the size difference of the two paints; e.g. index size 6 on value
                // size 10 gives 6 − 10 = −4, plus the overlap offset.
                poPageCanvas.DrawTextOnPath(poValue.NotesIndex.ToString(), poTextPath, lfCurrentOffsetX + lfValueWidth, poIndexPaint.TextSize - poPaint.TextSize + lfOverlapOffset, poIndexPaint);                
            }               
        }

        /// <summary>
        /// Sums the space a value needs: the formatted value, the average sign if set, and the
        /// notes and marker indexes only when each is above zero, so 0 and −1 add nothing.
        /// </summary>
        internal static float CalculateValueWidth<U>(cPrintableValue<U> poPrintableValue, Func<U, string> poBgPrinter, SKPaint poValuePaint, SKPaint poIndexPaint, SKPaint poAveragePaint)
        {
            float lfWidth = 0f;
            lfWidth += poValuePaint.MeasureText(poBgPrinter(poPrintableValue.Value));

            if (poPrintableValue.IsAverage)
            {
                lfWidth += poAveragePaint.MeasureText(AVERAGE_CHAR);
            }
            
            if (poPrintableValue.NotesIndex > 0)
            {
                lfWidth += poIndexPaint.MeasureText(poPrintableValue.NotesIndex.ToString());                
            }
            
            if (poPrintableValue.MarkerIndex > 0)
            {
                lfWidth += poIndexPaint.MeasureText(poPrintableValue.MarkerIndex.ToString());
            }

            return lfWidth;
        }

        internal static float CalculateHorizontalOffset(SKRect poReferenceRect, int piHourOfDay, int piMinutes, float pfTextWidth)
        {
            // The row is split into 25 equal hour slots between a 63-unit left margin and a
            // 23-unit right margin. The minute adds a proportional share of one slot, and half the
            // text width is subtracted to centre the text on that time. E.g. width 586 gives (586
            // − 86) / 25 = 20 per hour, and 03:30 with text 10 wide gives 63 + 60 + 10 − 5 = 128.
            var lfHourWidth = (poReferenceRect.Width - 63f - 23f) / 25;
            float lfCurrentOffsetX = 63f + (lfHourWidth * piHourOfDay) - (pfTextWidth / 2) + ((lfHourWidth / 60) * piMinutes);
            return lfCurrentOffsetX;
        }

        /// <summary>
        /// The dictionary keys serve as the hour slot for both values, and each width is computed
        /// before its offset so the test sees the full extent. A key not in the dictionary makes
        /// the indexer throw KeyNotFoundException.
        /// </summary>
        internal static Boolean CheckPrintableValueOverlap<U>(System.Collections.Generic.Dictionary<int, cPrintableValue<U>> pdicPrintableVAlues, int piFirstValueIndex, int piSecondValueIndex, SKRect poReferenceRect, Func<U, string> poBgPrinter, SKPaint poPaint, SKPaint poIndexPaint, SKPaint poAveragePaint)
        {
            
            var loFirstPrintableValue = pdicPrintableVAlues[piFirstValueIndex];
            var lfFirstValueWidth = CalculateValueWidth<U>(loFirstPrintableValue, poBgPrinter, poPaint, poIndexPaint, poAveragePaint);
            var lfFirstValueXOffset = CalculateHorizontalOffset(poReferenceRect, piFirstValueIndex, loFirstPrintableValue.Timestamp.Minute, lfFirstValueWidth);                        

            var loSecondPrintableValue = pdicPrintableVAlues[piSecondValueIndex];
            var lfSecondValueWidth = CalculateValueWidth<U>(loSecondPrintableValue, poBgPrinter, poPaint, poIndexPaint, poAveragePaint);
            var lfSecondValueXOffset = CalculateHorizontalOffset(poReferenceRect, piSecondValueIndex, loSecondPrintableValue.Timestamp.Minute, lfSecondValueWidth);            

            // Overlap means the first value's right edge passes the second's left edge; edges that
            // only touch do not count.
            if ((lfFirstValueXOffset + lfFirstValueWidth) > lfSecondValueXOffset)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns 0, −5 or 2.5. An overlap with the previous value takes priority over one with
        /// the next and flips the previous offset (−5 gives 2.5, 2.5 gives −5), so neighbours in a
        /// chain of overlaps get different offsets. Any other previous offset yields 0, and an
        /// overlap with the next value alone gives −5.
        /// </summary>
        internal static float GetHorizontalOverlapOffset(bool pbOverlapWithNextValue, bool pbOverlapWithPrevValue, float pfPrevOverlapOffset)
        {
            var lfOffsetX = 0f;
            if (pbOverlapWithPrevValue)
            {
                // swap the off set of the currently processed value to the one remaining when a new overlap occurs after an previous one is resolved
                if (pfPrevOverlapOffset == -5f)
                {
                    lfOffsetX = 2.5f;
                }
                else if (pfPrevOverlapOffset == 2.5f)
                {
                    lfOffsetX = -5f;
                }
            }
            else if (pbOverlapWithNextValue)
            {
                lfOffsetX = -5f;
            }

            return lfOffsetX;
        }

        /// <summary>
        /// Builds a straight line across the full width of the rect; both ends share the y that
        /// GetVerticalCenter computes, so text on it runs horizontally.
        /// </summary>
        internal static SKPath CreateTextPath(SKRect poReferenceRect, SKPaint poValuePaint)
        {
            SKPath loTextPath = new SKPath();
            var lfValuesPathStartX = poReferenceRect.Left;
            // Puts the baseline half a text size below the rect's middle so the glyphs sit about
            // centred; e.g. bottom 100, height 20, text size 8 gives 100 − 10 + 4 = 94.
            var lfValuesPathStartY = poReferenceRect.Bottom - (poReferenceRect.Height / 2) + (poValuePaint.TextSize / 2);
            var lfValuesPathEndX = poReferenceRect.Right;
            var lfValuesPathEndY = GetVerticalCenter(poReferenceRect, poValuePaint);
            loTextPath.MoveTo(new SKPoint(lfValuesPathStartX, lfValuesPathStartY));
            loTextPath.LineTo(new SKPoint(lfValuesPathEndX, lfValuesPathEndY));
            return loTextPath;
        }

        internal static String GetFormattedValue(object poValue, CultureInfo poCulture, string poFormat)
        {
            // Null, including a null decimal? boxed by the PrintBasal formatter, becomes an empty
            // string; a value Convert.ToDecimal rejects falls back to its plain ToString without
            // the format.
            if (poValue == null)
                return String.Empty;
            decimal ldValue;
            try
            {
                ldValue = Convert.ToDecimal(poValue);
            }
            catch (Exception)
            {
                // Just return the unformatted object's ToString method
                return poValue.ToString();
            }
            
            return ldValue.ToString(poFormat, poCulture);
        }
             
        internal static string PrintDuration(decimal pdValue)
        {
            // Treats the value as minutes; e.g. 90 gives 01:30. hh is only the hour component, so
            // 1500 minutes (25 h) prints 01:00.
            return TimeSpan.FromMinutes(Convert.ToDouble(pdValue)).ToString(@"hh\:mm");
        }

        /// <summary>
        /// Values come already in the given unit (every caller passes InUnits), so they are only
        /// formatted; e.g. 180 prints as 180 in mg/dL and 10 as 10.0 in mmol/L.
        /// </summary>
        internal static Func<decimal, string> PrintBg(CultureInfo poCulture, Core.Common.eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            // Only MG_DL prints without decimals; any other unit gets one decimal place.
            return value => GetFormattedValue(value, poCulture, peBloodGlucoseUnit == Core.Common.eBloodGlucoseUnit.MG_DL ? "N0" : "N1");
        }
      
        internal static Func<decimal, string> PrintCarbSum(CultureInfo poCulture)
        {
            return ldValue => GetFormattedValue(ldValue, poCulture, "N0");
        }
                
        internal static Func<decimal, string> PrintBolusOrBasal(CultureInfo poCulture)
        {
            return ltValue => GetFormattedValue(ltValue, poCulture, "N1");
        }

        internal static Func<decimal?, string> PrintBasal(CultureInfo poCulture)
        {
            return ltValue => GetFormattedValue(ltValue, poCulture, "N2");
        }

        internal static Func<decimal, string> PrintBasalSum(CultureInfo poCulture)
        {
            // Math.Round with its default midpoint-to-even rule runs before formatting, so 2.25
            // becomes 2.2 and 2.35 becomes 2.4.
            return ltValue => GetFormattedValue(Math.Round(ltValue, 1), poCulture, "N1");
        }

        internal static float GetVerticalCenter(SKRect poReferenceRect, SKPaint poPaint)
        {
            return poReferenceRect.Bottom - poReferenceRect.Height / 2 + poPaint.TextSize / 2;
        }
    }
}
