/*
 * Turns one day's hourly events of a chosen kind into printable per-hour values and draws them,
 * and their totals, on a timeline chart. DetermineAndGroupPrintValues reads the day model through
 * GetEventsFor, GetHourSumFor and GetDailySumFor. It builds an hour-keyed cValueData<decimal> and
 * numbers the hours that carry notes from a cursor the caller holds. DrawValueToRectangle draws
 * such data hour by hour, carrying overlap state from one drawn hour to the next. DrawSum and
 * WriteBasalGraphSum print a single total right-aligned along a horizontal line in a rectangle.
 */
using SkiaSharp;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.TimeLineChart;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
	internal class cTimeLineValueDrawerGeneral : cTimeLineValueDrawer
	{
		/// <summary>
		/// Selects which hourly event list and which sums the lookup methods below read.
		/// </summary>
		internal enum eValueType
		{
			Carb,
			Bolus,
			PenBasal,
			Exercise
		}

		/// <summary>
		/// Horizontal offset passed to DrawTextOnPath; with right-aligned text it ends the total 2
		/// units before the path's right end.
		/// </summary>
		internal const int TimelineChartRightBorderSpacing = -2;

		#region Bolus/Carb/Exercise/PenBasal
		/// <summary>
		/// Draws every hour key from 0 to 24 found in poData.Values; hours without a key are
		/// skipped and draw nothing.
		/// </summary>
		internal static void DrawValueToRectangle<U>(SKCanvas poPageCanvas, SKRect poReferenceRect, cValueData<U> poData, Func<U, string> poValuePrinter) where U : struct
		{
			SKPaint loValueFont = eFont.TimeLineDataLabelNormalFont.GetFont();
			SKPaint loIndexFont = eFont.TimeLineIndex.GetFont();
			SKPaint loAverageFont = eFont.TimeLineDataLabelAveragePaint.GetFont();
			SKPath loTextPath = CreateTextPath(poReferenceRect, loValueFont);
			float lfLastOffset = default(float);
			bool lbLastOverlap = false;
			for (int liHourIndex = 0; liHourIndex < 25; liHourIndex++)
			{
				if (poData.Values.ContainsKey(liHourIndex))
				{
					bool lbOverlap = false;
					if (liHourIndex < 25)
					{
						// Overlap is only tested against the directly following hour, so a value
						// whose next hour is empty never counts as overlapping.
						if (poData.Values.ContainsKey(liHourIndex + 1))
						{
							lbOverlap = CheckPrintableValueOverlap(poData.Values, liHourIndex, liHourIndex + 1, poReferenceRect, poValuePrinter, loValueFont, loIndexFont, loAverageFont);
						}
					}
					// The offset depends on the previous drawn value's overlap flag and offset, so
					// values are placed in hour order. For example, if hours 3 and 5 have values
					// but hour 4 does not, hour 3's flag is false, and hour 5 starts from a
					// non-overlap state.
					float lfHorizontalOffset = GetHorizontalOverlapOffset(lbOverlap, lbLastOverlap, lfLastOffset);
					DrawValue(poPageCanvas, loTextPath, lfHorizontalOffset, poReferenceRect, liHourIndex, poData.Values[liHourIndex], poValuePrinter, loValueFont, loIndexFont, loAverageFont);
					// Only updated when a value is drawn, so these always describe the last drawn
					// hour, not the previous hour index.
					lbLastOverlap = lbOverlap;
					lfLastOffset = lfHorizontalOffset;
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds a horizontal path from x=3 to the rectangle's right edge at the height
		/// GetVerticalCenter gives. It then draws the formatted sum right-aligned on it, so the
		/// text ends near the right border and grows to the left.
		/// </summary>
		internal static void DrawSum(SKCanvas poPageCanvas, SKRect poReferenceRect, Func<decimal, string> poValuePrinter, decimal pdSum)
		{
			SKPaint loFont = eFont.TimeLineDataValueBoldFont.GetFont();
			loFont.TextAlign = SKTextAlign.Right;
			SKPath loPath = new SKPath();
			loPath.MoveTo(3, GetVerticalCenter(poReferenceRect, loFont));
			loPath.LineTo(poReferenceRect.Right, GetVerticalCenter(poReferenceRect, loFont));
			string lsValueAsText = poValuePrinter(pdSum);
			poPageCanvas.DrawTextOnPath(lsValueAsText, loPath, TimelineChartRightBorderSpacing, 0, loFont);
		}

		/// <summary>
		/// Same layout as DrawSum, used for the total of the basal graph rectangle.
		/// </summary>
		internal static void WriteBasalGraphSum(SKCanvas poPageCanvas, SKRect poBasalRect, decimal pdSum, Func<decimal, string> poPrinter)
		{
			SKPaint loFont = eFont.TimeLineDataValueBoldFont.GetFont();
			loFont.TextAlign = SKTextAlign.Right;
			SKPath loPath = new SKPath();
			loPath.MoveTo(3, GetVerticalCenter(poBasalRect, loFont));
			loPath.LineTo(poBasalRect.Right, GetVerticalCenter(poBasalRect, loFont));
			string lsValueAsText = poPrinter(pdSum);
			poPageCanvas.DrawTextOnPath(lsValueAsText, loPath, TimelineChartRightBorderSpacing, 0, loFont);
		}

		/// <summary>
		/// Groups the day's events of one kind into hours 0 to 23, keyed by hour, and adds the
		/// daily total. piNotesCursor is passed by ref, so numbering continues across calls for the
		/// caller.
		/// </summary>
		internal static cValueData<decimal> DetermineAndGroupPrintValues(eValueType peValueType, cDayEventSortModel poValuesForOneDay, cDateTimeService poDateTimeService, ref int piNotesCursor, Func<object, string> poNotesExtractor, int piDecimalPlaces)
		{
			Dictionary<int, cPrintableValue<decimal>> loGroupedPrintableValuesForOneDay = new Dictionary<int, cPrintableValue<decimal>>();
			for (int i = 0; i < 24; i++)
			{
				List<cEvent> loEvents = GetEventsFor(peValueType, i, poValuesForOneDay);
				if (loEvents.Any())
				{
					// Post-increment: the hour gets the current cursor value and the cursor moves
					// on. For example, with the cursor at 4, an hour with a comment gets index 4
					// and leaves the cursor at 5. Hours without any comment get -1 and leave the
					// cursor unchanged.
					int liAddIndex = loEvents.Any(x => !string.IsNullOrWhiteSpace(x.UserComment))
						? piNotesCursor++
						: -1;
					int liStartIndex = liAddIndex;
					int liEndIndex = liAddIndex;
					decimal lo = GetHourSumFor(peValueType, i, poValuesForOneDay);
					var loHourTime = poDateTimeService.GetAsLocalDateTime(loEvents.FirstOrDefault().EventDateTime);
					DateTime loTime = poDateTimeService.LocalDateTimeToDateTime(loHourTime);
					DateTime loHourTimeNormalized;
					// With several events in the hour, the shown time is normalised to half past.
					// For example, events at 07:12 and 07:45 give 07:30. A single event keeps its
					// exact local time.
					if (loEvents.Count() > 1)
					{
						loHourTimeNormalized = new DateTime(loTime.Year, loTime.Month, loTime.Day, loTime.Hour, 30, 0, 0);
					}
					else
					{
						loHourTimeNormalized = new DateTime(loTime.Year, loTime.Month, loTime.Day, loTime.Hour, loTime.Minute, loTime.Second, loTime.Millisecond);
					}
					// Start and end note index are the same single index; the note joins every
					// non-blank comment of the hour with NotesSeparator, or is empty.
					cPrintableValue<decimal> loPrintableValue = new cPrintableValue<decimal>(lo, false, loHourTimeNormalized, liStartIndex, liEndIndex)
					{
						Note = loEvents.Any(x => !string.IsNullOrWhiteSpace(x.UserComment))
								? string.Join(NotesSeparator, loEvents.Where(x => !string.IsNullOrWhiteSpace(x.UserComment)).Select(x => x.UserComment))
								: ""
					};
					loGroupedPrintableValuesForOneDay.Add(i, loPrintableValue);
				}
			}
			// The daily total comes from GetDailySumFor, not from adding the grouped hour values.
			decimal ldDailySum = GetDailySumFor(peValueType, poValuesForOneDay);
			return new cValueData<decimal>()
			{
				Values = loGroupedPrintableValuesForOneDay,
				Sum = ldDailySum
			};
		}

		/// <summary>
		/// Returns the hour's event list for the given kind; an unmatched kind or a null list
		/// yields a new empty list, so callers can always call Any on the result.
		/// </summary>
		internal static List<cEvent> GetEventsFor(eValueType peValueType, int piHour, cDayEventSortModel poDaySortModel)
		{
			List<cEvent> loReturn = new List<cEvent>();
			List<cEvent> loEvents = null;
			if (peValueType == eValueType.Bolus)
			{
				loEvents = poDaySortModel.Hours[piHour].BolusEvents;
			}
			else if (peValueType == eValueType.Carb)
			{
				loEvents = poDaySortModel.Hours[piHour].CarbohydrateEvents;
			}
			else if (peValueType == eValueType.PenBasal)
			{
				loEvents = poDaySortModel.Hours[piHour].BasalValueEvents;
			}
			else if (peValueType == eValueType.Exercise)
			{
				loEvents = poDaySortModel.Hours[piHour].ExerciseEvents;
			}
			if (loEvents == null)
			{
				return loReturn;
			}
			// This is the model's own list, not a copy, so changes to it change the day model.
			return loEvents;
		}

		/// <summary>
		/// Reads the precomputed hour total for the kind; -1 is returned for a kind none of the
		/// branches match.
		/// </summary>
		internal static decimal GetHourSumFor(eValueType peValueType, int piHour, cDayEventSortModel poDaySortModel)
		{
			if (peValueType == eValueType.Bolus)
			{
				return poDaySortModel.Hours[piHour].SumBolus;
			}
			else if (peValueType == eValueType.Carb)
			{
				return poDaySortModel.Hours[piHour].SumCarbohydrates;
			}
			else if (peValueType == eValueType.PenBasal)
			{
				return poDaySortModel.Hours[piHour].SumBasalValue;
			}
			else if (peValueType == eValueType.Exercise)
			{
				return poDaySortModel.Hours[piHour].SumExercise;
			}
			return decimal.MinusOne;
		}

		/// <summary>
		/// Bolus, pen basal and exercise add up the 24 hourly totals; carbs use the day's own
		/// carbohydrate total. An unmatched kind gives -1.
		/// </summary>
		internal static decimal GetDailySumFor(eValueType peValueType, cDayEventSortModel poDaySortModel)
		{
			if (peValueType == eValueType.Bolus)
			{
				return poDaySortModel.Hours.Sum(x => x.SumBolus);
			}
			else if (peValueType == eValueType.Carb)
			{
				return poDaySortModel.SumCarbohydrates.AsCarb;
			}
			else if (peValueType == eValueType.PenBasal)
			{
				return poDaySortModel.Hours.Sum(x => x.SumBasalValue);
			}
			else if (peValueType == eValueType.Exercise)
			{
				return poDaySortModel.Hours.Sum(x => x.SumExercise);
			}
			return decimal.MinusOne;
		}
	}
}
