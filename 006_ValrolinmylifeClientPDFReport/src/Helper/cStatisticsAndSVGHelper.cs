/*
 * Lays out a statistics page section from top to bottom on a SkiaSharp canvas: an optional
 * "Filter:" text block, then a table of label/value blocks placed side by side, then an SVG chart
 * below the table. Each drawing step returns the Y where the next content may start, and
 * DrawFilterStatisticsChart feeds that Y into the next step. The paints passed in are shared
 * between steps and have their text alignment changed along the way. Separator lines use the
 * stroke width given to the constructor.
 */
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using SkiaSharp;
using Svg.Skia;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Globalization;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
	class cStatisticsAndSVGHelper
	{
		/// <summary>
		/// Text returned by GetFormattedValueForDecimalAndLabelModel when the model is null.
		/// </summary>
		public readonly string STATISTIC_NULL_FALLBACK_VALUE = "0";
		private float mfStrokeWith = 0.5f;

		public cStatisticsAndSVGHelper(float pfStrokeWith)
		{
			mfStrokeWith = pfStrokeWith;
		}
		/// <summary>
		/// Returns the Y below the filter and table, not below the chart, since the chart is drawn
		/// into the remaining height.
		/// </summary>
		public float DrawFilterStatisticsChart(
			SKCanvas poPageCanvas,
			IPDFReportData poPdfReportData,
			SKPaint poTableDarkFontPaint,
			SKPaint poTableLightFontPaint,
			float pfBlockDistance,
			float pfBlockWidth,
			List<List<cTableCellContent>> poTableCells,
			CultureInfo poCurrentCulture,
			float pfWidthForTheMultilineFilter,
			int piAvailableWidth,
			int piAvailableHeight,
			float pfSvgWidth,
			float pfSvgHeight,
			iSvgChartDrawer piSvgDrawer,
			string ptSvg,
			float pfRowHeight,
			bool pbDrawFilter)
		{

			float lfPositionX = 0;
			float lfPositionY = 0;
			if (pbDrawFilter)
			{
				lfPositionY = DrawFilter(
					poPageCanvas,
					poTableDarkFontPaint,
					lfPositionX,
					lfPositionY,
					pfRowHeight,
					poTableLightFontPaint,
					poPdfReportData,
					poCurrentCulture,
					pfWidthForTheMultilineFilter);
			}
			float lfMaxPositionYForTable;
			// With no table cells, the chart starts right below the filter, or at 0 when the
			// filter is not drawn.
			if (poTableCells == null || poTableCells.Count() == 0)
			{
				lfMaxPositionYForTable = lfPositionY;
			}
			else
			{

				lfMaxPositionYForTable = DrawTable(
					poPageCanvas,
					poTableDarkFontPaint,
					poTableLightFontPaint,
					pfRowHeight,
					lfPositionY,
					pfBlockDistance,
					pfBlockWidth,
					poTableCells);
			}

			// Rounded up for the height calculation only; the translation uses the unrounded
			// value. For example, a table ending at 120.3 on a 600-high area leaves 600 - 121 =
			// 479 for the chart.
			int liPositionYForNextObject = (int)Math.Ceiling(lfMaxPositionYForTable);
			if (!string.IsNullOrWhiteSpace(ptSvg))
			{
				// Save/Restore keeps the translation from leaking into later drawing on the page
				// canvas.
				poPageCanvas.Save();
				poPageCanvas.Translate(0, lfMaxPositionYForTable);
				int avaibleHeight = piAvailableHeight - liPositionYForNextObject;
				DrawChart(
					poPageCanvas: poPageCanvas,
					piPositionYForNextObject: liPositionYForNextObject,
					piAvailableWidth: piAvailableWidth,
					piAvailableHeight: avaibleHeight,
					pfSvgWidth: pfSvgWidth,
					pfSvgHeight: pfSvgHeight,
					iSvgDrawer: piSvgDrawer,
					ptSvg: ptSvg);
				poPageCanvas.Restore();
			}
			return lfMaxPositionYForTable;
		}

		/// <summary>
		/// Draws the translated "Filter:" label and, to its right, the selected filter settings,
		/// wrapped onto at most one further line. Both paints are set to left alignment here, which
		/// DrawTable later changes again.
		/// </summary>
		private float DrawFilter(SKCanvas poPageCanvas, SKPaint poTableDarkFontPaint, float pfPositionX, float pfPositionY, float pfRowHeight, SKPaint poTableLightFontPaint, IPDFReportData poPdfReportData, CultureInfo poCurrentCulture, float pfWidthForTheMultiLineFilter)
		{

			poTableDarkFontPaint.TextAlign = SKTextAlign.Left;
			poTableLightFontPaint.TextAlign = SKTextAlign.Left;
			//split in Label and Values
			string lsFilter = MylifeTranslation.ResourceManager.GetString("Filter", poCurrentCulture) + ":";
			//Filter draw
			poPageCanvas.DrawText(lsFilter, pfPositionX, pfPositionY, poTableDarkFontPaint);

			SKRect lrBounds = new SKRect();
			// The extra "e" widens the measured label, so the values start about one character
			// after the colon.
			poTableDarkFontPaint.MeasureText(lsFilter + "e", ref lrBounds);
			string lsValues = poPdfReportData.FilterSettings.GetSelectedSettingsAsString(poPdfReportData.CurrentCulture, poPdfReportData.StatisticsResult.IsCGMData);
			// One extra row height is added as spacing below the filter. For example, starting at
			// Y 0 with rows of 12, a single-line value gives 12 + 12 = 24.
			float lfFilterHeight = AddTwoLineText(poPageCanvas, poTableLightFontPaint, lrBounds.Right, pfPositionX, pfPositionY, pfWidthForTheMultiLineFilter, pfRowHeight, lsValues) + pfRowHeight;
			return lfFilterHeight;
		}

		private void DrawChart(
			SKCanvas poPageCanvas,
			int piPositionYForNextObject,
			int piAvailableWidth,
			int piAvailableHeight,
			float pfSvgWidth,
			float pfSvgHeight,
			iSvgChartDrawer iSvgDrawer,
			string ptSvg
		)
		{
			poPageCanvas.Save();
			iSvgDrawer.DrawSvg(
				poPageCanvas,
				piAvailableWidth,
				piAvailableHeight,
				pfSvgWidth,
				pfSvgHeight,
				ptSvg);
			poPageCanvas.Restore();
		}

		/// <summary>
		/// Draws each inner list as a vertical block, all starting at the same Y. It returns the
		/// lowest bottom among the blocks, or the start Y when the list is empty.
		/// </summary>
		private float DrawTable(
			SKCanvas poPageCanvas,
			SKPaint poTableDarkFontPaint,
			SKPaint poTableLightFontPaint,
			float pfRowHeight,
			float pfPositionY,
			float pfBlockDistance,
			float pfBlockWidth,
			List<List<cTableCellContent>> poListTableCellContent)
		{
			float lfPositionX = 0;
			float lfStartPositionY = pfPositionY;
			float lfMaxPositionY = pfPositionY;
			using (SKPaint loLinePaint = new SKPaint
			{
				IsAntialias = true,
				Color = eColor.LightGrey.GetColor(),
				StrokeWidth = mfStrokeWith
			})
			{
				poTableLightFontPaint.TextAlign = SKTextAlign.Left;
				poTableDarkFontPaint.TextAlign = SKTextAlign.Right;
				// Labels get 80% of the block width; longer labels wrap in DrawParameter.
				float lfMaxLabelWidth = 0.8f * pfBlockWidth;
				float lfNewHeight = lfStartPositionY;
				for (int i = 0; i < poListTableCellContent.Count(); i++)
				{
					// Block i is shifted right by i times (width + distance). For example, width
					// 100 and distance 20 put block 2 at x 240. Block 0 draws without a transform.
					if (i > 0)
					{
						poPageCanvas.Save();
						poPageCanvas.Translate((pfBlockWidth + pfBlockDistance) * i, 0);
					}
					lfNewHeight = DrawVerticalBlock(
							poPageCanvas: poPageCanvas,
							poTableDarkFontPaint: poTableDarkFontPaint,
							poLinePaint: loLinePaint,
							pfBlockDistance: pfBlockDistance,
							poTableLightFontPaint: poTableLightFontPaint,
							pfPositionX: lfPositionX,
							pfPositionY: lfStartPositionY,
							pfBlockWidth: pfBlockWidth,
							pfMaxLabelWdith: lfMaxLabelWidth,
							pfRowHeight: pfRowHeight,
							poListLabelValueForVerticalBlock: poListTableCellContent[i]
						);
					if (lfNewHeight > lfMaxPositionY)
					{
						lfMaxPositionY = lfNewHeight;
					}
					if (i > 0)
					{
						poPageCanvas.Restore();
					}
				}
			}
			return lfMaxPositionY;
		}

		/// <summary>
		/// Stacks the cells of one block downward, each starting at the Y the previous cell
		/// returned.
		/// </summary>
		private static float DrawVerticalBlock(SKCanvas poPageCanvas, SKPaint poTableDarkFontPaint, SKPaint poTableLightFontPaint, SKPaint poLinePaint, float pfBlockDistance, float pfPositionX, float pfPositionY, float pfBlockWidth, float pfMaxLabelWdith, float pfRowHeight, List<cTableCellContent> poListLabelValueForVerticalBlock)
		{
			float lfMaxYPosition = pfPositionY;
			for (int i = 0; i < poListLabelValueForVerticalBlock.Count(); i++)
			{
				cTableCellContent loTableCellContent = poListLabelValueForVerticalBlock[i];
				lfMaxYPosition = DrawParameter(
					poPageCanvas,
					poTableDarkFontPaint,
					poTableLightFontPaint,
					poLinePaint,
					pfPositionX,
					lfMaxYPosition,
					pfBlockWidth,
					pfMaxLabelWdith,
					pfRowHeight,
					loTableCellContent,
					pbLineUnderParameter: true);
			}
			return lfMaxYPosition;
		}

		/// <summary>
		/// Draws one value right-aligned at the block's right edge and its label left-aligned at
		/// the block's left. It returns the Y for the next cell, one or two row heights lower.
		/// </summary>
		private static float DrawParameter(
			SKCanvas poPageCanvas,
			SKPaint poTableDarkFontPaint,
			SKPaint poTableLightFontPaint,
			SKPaint poLinePaint,
			float pfPositionX,
			float pfPositionY,
			float pfBlockWidth,
			float pfMaxLabelWdith,
			float pfRowHeight,
			cTableCellContent poParameter,
			bool pbLineUnderParameter)
		{
			string lsText = poParameter.Label;
			string lsValue = poParameter.Value;
			//Values
			poPageCanvas.DrawText(lsValue, pfPositionX + pfBlockWidth, pfPositionY, poTableDarkFontPaint);
			//Labels
			//check line length
			SKRect lrBounds = new SKRect();
			poTableLightFontPaint.MeasureText(lsText, ref lrBounds);
			// A label wider than the allowed width goes to AddTwoLineText with no first-line
			// offset, starting at the block's left.
			if (lrBounds.Right <= pfMaxLabelWdith)
			{
				poPageCanvas.DrawText(lsText, pfPositionX, pfPositionY, poTableLightFontPaint);
				pfPositionY += pfRowHeight;
			}
			else
			{
				pfPositionY = AddTwoLineText(poPageCanvas, poTableLightFontPaint, 0, pfPositionX, pfPositionY, pfMaxLabelWdith, pfRowHeight, lsText);
			}

			//Line under parameter
			if (pbLineUnderParameter)
			{
				// Since the center of the stroke is exactly on the position, half the stroke falls outside the clip-rect and cloud-points occur
				// https://stackoverflow.com/questions/27583664/setting-stroke-width-causes-picture-to-display-cloud-points
				// To work around this issue we set Antialias (a parameter of the paint).
				var lsKpStart = new SKPoint(pfPositionX, pfPositionY - 10);
				// The separator sits 10 units above the next row's baseline, below the text just
				// drawn.
				var lsKpEnd = new SKPoint(pfPositionX + pfBlockWidth, pfPositionY - 10);
				poPageCanvas.DrawLine(lsKpStart, lsKpEnd, poLinePaint);
			}
			return pfPositionY;
		}

		/// <summary>
		/// Draws as many characters as fit in the width left after pfFirstLineOffsetX on the first
		/// line, starting at that offset. Any remainder is drawn whole on a second line starting at
		/// pfPositionX, with no further width check. Returns the Y advanced by one or two row
		/// heights; for example, Y 50 with rows of 12 becomes 74 when the text breaks.
		/// </summary>
		private static float AddTwoLineText(SKCanvas poPageCanvas, SKPaint poTableLightFontPaint, float pfFirstLineOffsetX, float pfPositionX, float pfPositionY, float pfMaxLabelWdith, float pfRowHeight, string ptText)
		{
			long liBreakIndex = poTableLightFontPaint.BreakText(ptText, pfMaxLabelWdith - pfFirstLineOffsetX);
			poPageCanvas.DrawText(ptText.Substring(0, (int)liBreakIndex), pfPositionX + pfFirstLineOffsetX, pfPositionY, poTableLightFontPaint);
			pfPositionY += pfRowHeight;
			if (liBreakIndex < ptText.Count())
			{
				string lsSecondLine = ptText.Substring((int)liBreakIndex, ptText.Length - (int)liBreakIndex);
				poPageCanvas.DrawText(lsSecondLine, pfPositionX, pfPositionY, poTableLightFontPaint);
				pfPositionY += pfRowHeight;
			}
			return pfPositionY;
		}

		public string GetFormattedValueForDecimalAndLabelModel(cDecimalAndLabelModel poValue, iFormatting poFormatting)
		{
			if (poValue == null)
			{
				return STATISTIC_NULL_FALLBACK_VALUE;
			}
			return poFormatting.GetFormattedDecimal(poValue.Value);
		}
	}
}
