/*
 * Lays out and draws the logbook pages of the PDF report. Each day gets a horizontal 24-hour chart
 * with rows for glucose (single readings or a CGM curve), carbs, bolus, basal and exercise, an
 * insulin summary, and optional notes and marker areas, all under a legend of marker icons.
 * PrepareDataForReport turns the per-day statistics into cChartDataTimeLine entries, splits days
 * whose notes or markers would overrun a page into continuation entries, and gives each entry a
 * page number and a vertical position. GetMaxAmountOfPagesForView and CreatePages then read that
 * layout, so PrepareDataForReport has to run first. While one chart is drawn,
 * IntializeBasicRectangles fills the row rectangle properties that every Draw method reads, and
 * the note and marker counter fields carry numbering across all days.
 */
using NodaTime;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Helper.Logbook;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.TimeLineChart;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    /// <summary>
    /// Page view that both plans the logbook page breaks and draws the pages with SkiaSharp; page
    /// size, margins, header, footer and text wrapping are reached through inherited members.
    /// </summary>
    internal class cLogbookLogbookView : aPDFPage
    {
        /// <summary>
        /// One entry per day, built before any page splitting; the layout pass works on a copy of
        /// this list, so its order and count stay as built, though the split pass changes some
        /// entries in place.
        /// </summary>
        private List<cChartDataTimeLine> mcolDailyData;
        /// <summary>
        /// Layout result: each element pairs a day or continuation entry with its page number and
        /// its rectangle on that page. It is null until PrepareDataForReport runs.
        /// </summary>
        private IEnumerable<cTimeLineChartData> mcolTimeLines;

        /// <summary>
        /// Gap in points between the page header and the marker legend, also added in
        /// CreatePageContent; its value also supplies the label ten in the 12-hour axis array.
        /// </summary>
        private const int EMPTY_SPACE_TO_TOP = 10;

        /// <summary>
        /// Side of each legend icon at the top of the page, and the minimum height a legend row is
        /// given.
        /// </summary>
        private const float MARKER_IN_HEADER_SIZE = 18f;
        /// <summary>
        /// Used in DrawMarkerLayout to pull the second legend row up: 18 × 0.2 × 2 = 7.2 points.
        /// </summary>
        private const float MARKER_MARGIN_SIZE_RATIO = 0.2f;
        /// <summary>
        /// Side in points to which each per-day marker icon is scaled; the same value serves as the
        /// A4 chart spacing and as the minute shift in DrawTimeOfDay.
        /// </summary>
        private const int MARKER_UNDER_TABLE_SIZE = 15;

        /// <summary>
        /// Delimiter inside a note line: DrawAverageNoteText splits on it and draws every second
        /// part as a raised index.
        /// </summary>
        internal const char AverageIndexSeparator = '\x001F';

        /// <summary>
        /// Width of the left label column; hour positions, grid stripes, value text, note text and
        /// marker icons all start this far from a row's left edge.
        /// </summary>
        public const float FirstNumberOffset = 63f;
        /// <summary>
        /// Space kept free at the right end of the hour axis, subtracted before the width is
        /// divided into hour slots.
        /// </summary>
        public const float LastNumberOffset = 23f;
        /// <summary>
        /// CalcCurrentLineRect pulls each marker line rectangle this far left of the marker column.
        /// </summary>
        public const float DailySumAvgOffset = 3f;

        /// <summary>
        /// Number of hour labels (0 to 24), and so the number of equal slots the axis and grid are
        /// divided into; also the fallback blocks-per-line count when no marker icon can be
        /// measured.
        /// </summary>
        public const int HoursOfDayLabelCount = 25;

        /// <summary>
        /// Separator stroke widths; InitializeTimeLineRect also uses them as the gaps between
        /// stacked rows.
        /// </summary>
        private const float GridLinestrokeWidthNormal = 0.75f;
        private const float GridLinestrokeWidthBold = 1f;

        /// <summary>
        /// Row heights: 14 for most rows, 20 for the basal row, which holds a step graph with text.
        /// </summary>
        private const float GridLineRegularHeight = 14f;
        private const float GridLineExtendedHeight = 20f;

        private const float MinusOffsetNotesMarkers = 3f;

        internal const int TimelineChartRightBorderSpacing = -2;

        /// <summary>
        /// Blocks one marker label takes when icons are actually drawn in DrawMarkerArea; the
        /// layout estimates use 2 per entry instead, through GetNumberOfMarkerLines and
        /// GetMarkersFittingInArea.
        /// </summary>
        private const int MarkerIndexLabelSpace = 1;

        /// <summary>
        /// The bolus share is printed in the summary only while it is below this value.
        /// </summary>
        private const decimal MAX_PERCENTAGE = 100;

        /// <summary>
        /// Running note and marker index counters, passed by reference to the value helpers for
        /// every day; nothing in this class resets them, so whatever those helpers advance them to
        /// carries over from one day to the next.
        /// </summary>
        private int miNotesCounter = 1;
        private int miMarkerCounter = 1;
        /// <summary>
        /// Height of the CGM row; it takes the place of the 14-point BG row, which is why the chart
        /// grows by 36 in CGM mode.
        /// </summary>
        public const int CGM_GRAPH_HEIGHT = 50;

        /// <summary>
        /// Area for the marker legend just below the header. A new element is built on every read,
        /// so a value assigned to the returned object is not seen by the next read, which reports
        /// Height 60 again.
        /// </summary>
        protected cPageLayoutElement MarkerContainerLayout
        {
            get
            {
                return new cPageLayoutElement
                {
                    Width = Width - (MarginLeft + MarginRight),
                    Height = 60,
                    X = 0,
                    Y = PageHeader.Height + EMPTY_SPACE_TO_TOP
                };
            }
        }
        internal SKRect ExcerciseRect { get; set; }
        internal SKRect BasalRect { get; set; }
        public SKRect BolusRect { get; set; }
        public SKRect CarbsRect { get; set; }
        public SKRect BgRect { get; set; }
        public SKRect CgmRect { get; set; }
        public SKRect TimelineTimeXAxisRect { get; set; }
        public SKRect TimeLineTimesOfDay { get; set; }
        public SKRect TimeLineSummary { get; set; }

        /// <summary>
        /// Outer box of one day chart. Its Y sits directly under the legend and its Height is the
        /// per-day grid height including the spacing to the next chart; CGM mode adds 36 for the
        /// taller glucose row.
        /// </summary>
        public IPageLayoutElement TimeLineChart
        {
            get
            {
                return new cPageLayoutElement
                {
                    Width = Width - MarginLeft - MarginRight,
                    Height = 116 + SpaceBetweenTimeLineCharts + (moPdfReportData.Patient.IsCGMModeActive() ? 36 : 0),
                    X = MarginLeft,
                    Y = MarkerContainerLayout.Height + MarkerContainerLayout.Y
                };
            }
        }

        /// <summary>
        /// Note row template: Height 7 is the height of one wrapped note line and X 63 indents the
        /// note text past the label column; Width follows the chart so lines span it.
        /// </summary>
        public IPageLayoutElement TimeLineChartNote
        {
            get
            {
                return new cPageLayoutElement
                {
                    Width = TimeLineChart.Width,
                    Height = 7,
                    X = 63,
                    Y = 92
                };
            }
        }

        /// <summary>
        /// Marker row template: Height 14 is the row height used when estimating marker area
        /// heights, and X 63 is where marker icons start inside the chart.
        /// </summary>
        public IPageLayoutElement TimeLineChartMarker
        {
            get
            {
                return new cPageLayoutElement
                {
                    Width = 71,
                    Height = 14,
                    X = 63,
                    Y = 90
                };
            }
        }

        /// <summary>
        /// Vertical gap added below each chart: 15 on A4 and 12 for any other format.
        /// </summary>
        public int SpaceBetweenTimeLineCharts
        {
            get
            {
                switch (PageFormat)
                {
                    case ePageFormat.DinA4:
                        return MARKER_UNDER_TABLE_SIZE;
                }

                return 12;
            }
        }

        internal cLogbookLogbookView(IPDFReportData poPDFReportData, ePageFormat pePageFormat)
            : base(poPDFReportData, pePageFormat)
        {
            PageTitle = MylifeTranslation.ResourceManager.GetString("Logbook", moPdfReportData.CurrentCulture);
        }

        /// <summary>
        /// Draws all logbook pages into the document. With no printable data on any day a single
        /// page with a no-data message is drawn; otherwise one PDF page per distinct page number in
        /// mcolTimeLines, each with header, that page's charts and footer. miCurrentPDFPageNumber
        /// starts at piStartPage and is advanced once per emitted page.
        /// </summary>
        public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
        {
            miTotalAmountOfPDFPages = piTotalPage;
            miCurrentPDFPageNumber = piStartPage;

            // Distinct keeps first-occurrence order, and the layout only ever raises the page
            // number, so pages come out in ascending order.
            List<int> lcolPageNumbers = mcolTimeLines.Select(x => x.PageNumber).Distinct().ToList();

            // When every entry is empty, the page is still emitted, so the view always yields at
            // least one page, matching GetMaxAmountOfPagesForView.
            if (!CheckForData(mcolTimeLines))
            {
                SKCanvas loCanvas = poPDFDocument.BeginPage(Width, Height);
                CreateHeader(loCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                DrawNoDataToPlotForWholePage(loCanvas, 350f, 85);
                CreateFooter(loCanvas, PageFooter.AsSkRect());
                poPDFDocument.EndPage();

                miCurrentPDFPageNumber += 1;
            }
            else
            {
                // Each page number gets its own BeginPage/EndPage pair; entries are filtered from
                // the full layout for each page.
                foreach (int liPageNumber in lcolPageNumbers)
                {
                    List<cTimeLineChartData> lcolChartDataForPage = mcolTimeLines.Where(x => x.PageNumber == liPageNumber).ToList();

                    // The canvas from BeginPage is disposed only after EndPage has been called
                    // inside the using block.
                    using (SKCanvas loCanvas = poPDFDocument.BeginPage(Width, Height))
                    {
                        CreateHeader(loCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                        CreatePageContent(loCanvas, lcolChartDataForPage);
                        CreateFooter(loCanvas, PageFooter.AsSkRect());
                        poPDFDocument.EndPage();

                        miCurrentPDFPageNumber += 1;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true as soon as one entry has anything to show: an insulin total, markers,
        /// notes, or any printable series. An empty sequence returns false.
        /// </summary>
        private bool CheckForData(IEnumerable<cTimeLineChartData> poChartDatas)
        {
            foreach (cTimeLineChartData lo in poChartDatas)
            {
                cChartDataTimeLine loChart = lo.Data;

                // CGM data counts only through its first curve: no curves, a null first curve or
                // an empty first curve all count as none.
                if (loChart.InsulinSumPerDay == 0
                    && loChart.MarkersToBePrinted.Count == 0
                    && loChart.NotesToBePrinted.Count == 0
                    && (!loChart.PrintableBgValues.HasValues
                    && !loChart.PrintableBolusValues.HasValues
                    && !loChart.PrintableCarbValues.HasValues
                    && !loChart.PrintableExerciseValues.HasValues
                    && !loChart.PrintablePenBasalValues.HasValues
                    && !loChart.PrintablePumpBasalValues.HasValues
                    && (!loChart.CgmDrawingData.Any() || loChart.CgmDrawingData.ElementAt(0) == null || !loChart.CgmDrawingData.ElementAt(0).Any())))
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws every chart assigned to one page; each chart takes its position from its own
        /// Layout inside DrawTimeLineChart, and the legend is drawn at its fixed spot for each
        /// chart in the list.
        /// </summary>
        private void CreatePageContent(SKCanvas poPageCanvas, List<cTimeLineChartData> pcolTimeLinesToBeDrawn)
        {
            foreach (cTimeLineChartData loCurrent in pcolTimeLinesToBeDrawn)
            {
                // DrawMarkerLayout draws the legend and returns the height it used, rounded up
                // here.
                MarkerContainerLayout.Height = System.Math.Max(MarkerContainerLayout.Height, (int)System.Math.Ceiling(DrawMarkerLayout(poPageCanvas)));
                // pbDrawChart is always true here, so the grid, axis and row labels are drawn for
                // every entry.
                DrawTimeLineChart(poPageCanvas, new SKRect(MarginLeft, MarkerContainerLayout.Y + MarkerContainerLayout.Height + TimeLineTimesOfDay.Height + EMPTY_SPACE_TO_TOP, TimeLineChart.Width + TimeLineChart.X, MarginBottom), default, true, loCurrent);
            }
        }

        /// <summary>
        /// Draws the legend: twelve icon-and-label pairs in two rows of six columns. The first row
        /// starts at the legend's top; the second starts below the tallest first-row entry. Returns
        /// the height consumed: first row height plus 5.4, plus the larger of the container height
        /// (60) and the second row height.
        /// </summary>
        private float DrawMarkerLayout(SKCanvas poPageCanvas)
        {
            using (SKPaint loTextPaint = eFont.MarkerLabel.GetFont())
            {
                float lfMarkerHeight = 0f;

                string lsMarkerSickness = MylifeTranslation.ResourceManager.GetString("Sickness", moPdfReportData.CurrentCulture);
                string lsMarkerMissedMeal = MylifeTranslation.ResourceManager.GetString("MissedMeal", moPdfReportData.CurrentCulture);
                string lsMarkerMissedBolus = MylifeTranslation.ResourceManager.GetString("MissedBolus", moPdfReportData.CurrentCulture);
                string lsMarkerPremeal = MylifeTranslation.ResourceManager.GetString("PreMeal", moPdfReportData.CurrentCulture);
                string lsMarkerPostMEal = MylifeTranslation.ResourceManager.GetString("PostMeal", moPdfReportData.CurrentCulture);
                string lsMarkerPreBedtime = MylifeTranslation.ResourceManager.GetString("PreBedTime", moPdfReportData.CurrentCulture);

                // Top of the first legend row, shared by all six first-row entries.
                int liMarkerContainerLayoutYOff = MarkerContainerLayout.Y;

                // Each DrawMarker call returns the height its label used; the row height is the
                // largest of these, but never below the 18-point icon size.
                lfMarkerHeight = System.Math.Max(MARKER_IN_HEADER_SIZE, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerSickness.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(1), lsMarkerSickness));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerMissedMeal.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(2), lsMarkerMissedMeal));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerMissedBolus.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(3), lsMarkerMissedBolus));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerPremeal.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(4), lsMarkerPremeal));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerPostMeal.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(5), lsMarkerPostMEal));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerPreBedtime.GetImage(), liMarkerContainerLayoutYOff, GetColumnStartPointLeft(6), lsMarkerPreBedtime));

                string lsMarkerSport = MylifeTranslation.ResourceManager.GetString("Sport", moPdfReportData.CurrentCulture);
                string lsMarkerSpecial = MylifeTranslation.ResourceManager.GetString("Special", moPdfReportData.CurrentCulture);
                string lsMarkerKetones = MylifeTranslation.ResourceManager.GetString("Ketones", moPdfReportData.CurrentCulture);
                string lsMarkerStress = MylifeTranslation.ResourceManager.GetString("Stress", moPdfReportData.CurrentCulture);
                string lsMarkerMenstruation = MylifeTranslation.ResourceManager.GetString("Menstruation", moPdfReportData.CurrentCulture);
                string lsMarkerAlcohol = MylifeTranslation.ResourceManager.GetString("Alcohol", moPdfReportData.CurrentCulture);

                // Top of the second row: first row height plus 9 minus 7.2. With every label on
                // one line at a text size of 8, each label reports 8 × 1.5 + 3.6 = 15.6, the row
                // keeps 18, and the second row starts 19.8 below the first.
                float lfOffSet = MarkerContainerLayout.Y + lfMarkerHeight + 9 - MARKER_IN_HEADER_SIZE * MARKER_MARGIN_SIZE_RATIO * 2;
                // First-row height plus 5.4, added to the height this method returns.
                float lfDistance = lfMarkerHeight + 3 * 1.8f;

                // The second row's height is measured afresh, again starting from the icon size.
                lfMarkerHeight = MARKER_IN_HEADER_SIZE;
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerExercise.GetImage(), lfOffSet, GetColumnStartPointLeft(1), lsMarkerSport));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerSpecialEvent.GetImage(), lfOffSet, GetColumnStartPointLeft(2), lsMarkerSpecial));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerKetones.GetImage(), lfOffSet, GetColumnStartPointLeft(3), lsMarkerKetones));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerStress.GetImage(), lfOffSet, GetColumnStartPointLeft(4), lsMarkerStress));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerMenstruation.GetImage(), lfOffSet, GetColumnStartPointLeft(5), lsMarkerMenstruation));
                lfMarkerHeight = System.Math.Max(lfMarkerHeight, DrawMarker(poPageCanvas, loTextPaint, eImage.MarkerAlcohol.GetImage(), lfOffSet, GetColumnStartPointLeft(6), lsMarkerAlcohol));

                // Example: single-line labels throughout give 23.4 + max(60, 18) = 83.4, which
                // CreatePageContent rounds up to 84.
                return lfDistance + System.Math.Max(MarkerContainerLayout.Height, lfMarkerHeight);
            }
        }

        /// <summary>
        /// Draws one legend entry: the icon scaled to 18×18 at the given top-left, and its label to
        /// the right, wrapped to fit its column. Returns the label block height, lines × 1.5 × text
        /// size + 3.6, which can be smaller than the icon.
        /// </summary>
        private float DrawMarker(SKCanvas poPageCanvas, SKPaint poTextPaint, cImageData poImage, float pfMargingFromTop, float pfMarginFromLeft, string ptLabelText)
        {
            float lfMarkerSpaceBlockSize = MARKER_IN_HEADER_SIZE;
            DrawMarkerIconScaled(poPageCanvas, poImage, pfMargingFromTop, pfMarginFromLeft, lfMarkerSpaceBlockSize);

            int liLinesCount = 1;

            // Line pitch for wrapped labels, also the unit of the returned height.
            float lfVerticalOffsetPerLine = poTextPaint.TextSize * 1.5f;

            // Wrap width: one sixth of the inner page width, the column width used by
            // GetColumnStartPointLeft, less 19.8.
            float lfMaxWidth = (Width - MarginLeft - MarginRight) / 6.0f - 19.8f;

            SKRect loBounds = new SKRect();
            poTextPaint.MeasureText(ptLabelText, ref loBounds);

            // Top of the measured text relative to its baseline, usually negative; subtracting it
            // below moves the baseline down so the glyph tops, not the baseline, land on the
            // computed position.
            float lfLabelYOff = loBounds.Location.Y;

            // A label that fits is still returned as a single-element list, which selects the
            // single-line branch.
            List<string> lcolTextLines = WrapText(ptLabelText, lfMaxWidth, poTextPaint).ToList();

            // Label text starts right after the 18-point icon.
            float lfHorizontalPosition = pfMarginFromLeft + MARKER_IN_HEADER_SIZE;
            if (lcolTextLines.Count == 1)
            {
                // Single line: the glyph top is placed half a text size above top + 9, the icon's
                // middle, which centres the text on the icon.
                float liVerticalPosition = pfMargingFromTop + 9 - poTextPaint.TextSize / 2f - lfLabelYOff;
                poPageCanvas.DrawText(ptLabelText, new SKPoint(lfHorizontalPosition, liVerticalPosition), poTextPaint);
                liLinesCount = 1;
            }
            else
            {
                for (int i = 0; i < lcolTextLines.Count; i++)
                {
                    // Wrapped lines: the first glyph top sits 3.6 below the icon top and each
                    // further line is one pitch lower.
                    float liVerticalPosition = pfMargingFromTop + 3.6f - lfLabelYOff + i * lfVerticalOffsetPerLine;
                    poPageCanvas.DrawText(lcolTextLines[i], new SKPoint(lfHorizontalPosition, liVerticalPosition), poTextPaint);
                }

                liLinesCount = lcolTextLines.Count;
            }

            return liLinesCount * lfVerticalOffsetPerLine + 3.6f;
        }

        /// <summary>
        /// Draws an SVG picture scaled so its cull rectangle fills a pfTargetSize square at the
        /// given point. Width and height are scaled separately, so a non-square picture is
        /// stretched to a square. Save and Restore keep the translation from reaching later
        /// drawing.
        /// </summary>
        private static void DrawMarkerIconScaled(SKCanvas poPageCanvas, cImageData poImage, float pfMargingFromTop, float pfMarginFromLeft, float pfTargetSize)
        {
            poPageCanvas.Save();

            float lfScalingFactor = pfTargetSize / poImage.SvgImage.Picture.CullRect.Width;
            float lfScalingFactor2 = pfTargetSize / poImage.SvgImage.Picture.CullRect.Height;
            SKMatrix loNewMatrix = SKMatrix.CreateScale(lfScalingFactor, lfScalingFactor2);

            poPageCanvas.Translate(pfMarginFromLeft, pfMargingFromTop);
            poPageCanvas.DrawPicture(poImage.SvgImage.Picture, ref loNewMatrix);
            poPageCanvas.Restore();
        }

        /// <summary>
        /// Left x of legend column 1 to 6. Example: with an inner width of 540, column 3 starts at
        /// MarginLeft + 180.
        /// </summary>
        protected float GetColumnStartPointLeft(int piColumnIndex)
        {
            return (Width - MarginLeft - MarginRight) / 6f * (piColumnIndex - 1) + MarginLeft;
        }

        /// <summary>
        /// Draws one day chart at the position in poChartData.Layout. The row rectangles are
        /// recomputed first, then the grid when pbDrawChart is set, then each series that has
        /// values, the summary, the notes area and the marker area.
        /// </summary>
        protected void DrawTimeLineChart(SKCanvas poPageCanvas, SKRect poRefRect, SKRect poNoteRect, bool pbDrawChart, cTimeLineChartData poChartData)
        {
            int[] larrXAxisValues;
            // The 24-hour format labels 0 to 24; the 12-hour format labels 12, 1 to 11, 12, 1 to
            // 11, 12. Both have 25 entries, matching HoursOfDayLabelCount.
            if (moPdfReportData.UserPreferences.PreferredTimeFormat == eTimeFormat.Format24)
            {
                larrXAxisValues = Enumerable.Range(0, HoursOfDayLabelCount).ToArray();
            }
            else
            {
                // EMPTY_SPACE_TO_TOP equals 10 and supplies the two labels for hour ten.
                larrXAxisValues = new int[] { 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, EMPTY_SPACE_TO_TOP, 11, 12, 1, 2, 3, 4, 5, 6, 7, 8, 9, EMPTY_SPACE_TO_TOP, 11, 12 };
            }
            // Must run before any Draw call below, because all of them read the row rectangle
            // properties this sets.
            IntializeBasicRectangles(poChartData.Layout.AsSkRect());
            if (pbDrawChart)
            {
                DrawTimesOfDay(poPageCanvas, moPdfReportData.Patient.PatientProfile);
                DrawTimelineXAxis(poPageCanvas, poChartData.Data, larrXAxisValues);
                DrawGridWithLabels(poPageCanvas, larrXAxisValues.Length, moPdfReportData.Patient.PatientTherapy.DiabetesTherapyType);
            }

            // In CGM mode the glucose row shows the CGM curve and single BG values are not drawn;
            // otherwise BG values are drawn only when there are any.
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                DrawCgmSeriesForDay(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
            }
            else if (poChartData.Data.PrintableBgValues.HasValues)
            {
                DrawBgValues(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
            }
            if (poChartData.Data.PrintableCarbValues.HasValues)
            {
                DrawCarbValues(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
            }

            if (poChartData.Data.PrintableBolusValues.HasValues)
            {
                DrawBolusValues(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
            }

            // Pump therapy (CSII) draws the pump basal step graph; any other therapy draws pen
            // basal doses as values in the same row.
            if (moPdfReportData.Patient.PatientTherapy.DiabetesTherapyType == eDiabetesTherapyType.CSII)
            {
                if (poChartData.Data.PrintablePumpBasalValues.HasValues)
                {
                    DrawBasal(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
                }
            }
            else
            {
                if (poChartData.Data.PrintablePenBasalValues.HasValues)
                {
                    DrawPenBasalValues(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
                }
            }

            if (poChartData.Data.PrintableExerciseValues.HasValues)
            {
                DrawExerciseValues(poPageCanvas, poChartData.Data, moPdfReportData.CurrentCulture);
            }

            // The summary is written even for a day without insulin, showing the total alone.
            DrawSummaryArea(poPageCanvas, poChartData);

            // Bottom of the notes area, handed to DrawMarkerArea as the marker area's top; it
            // stays 0 when no notes area is drawn.
            float noteAreaHeight = 0f;
            if (poChartData.Data.DrawNotesArea)
            {
                // The lines come from FormattedNoteLines, which holds only this page's share of
                // a split day's notes. Continuation entries have an empty NotesToBePrinted.
                noteAreaHeight = DrawNotesArea(poPageCanvas, poChartData.Layout.AsSkRect(), TimeLineChartNote.AsSkRect(), poChartData.Data.FormattedNoteLines, false);
            }

            if (poChartData.Data.DrawMarkerArea)
            {
                DrawMarkerArea(poPageCanvas, poChartData.Layout.AsSkRect(), poChartData.Data.MarkersToBePrinted, noteAreaHeight, TimeLineChartMarker.AsSkRect().Left);
            }
        }
        /// <summary>
        /// Writes the summary row: the translated insulin label in the normal font followed by the
        /// daily total in bold, then, when the total is positive and the bolus share is below 100,
        /// the bolus label and its percentage. Each piece starts after the measured width of the
        /// one before: 5 points between a label and its value, 20 between the insulin value and the
        /// bolus label.
        /// </summary>
        private void DrawSummaryArea(SKCanvas poPageCanvas, cTimeLineChartData poChartData)
        {
            float lfXMargin = GridLineExtendedHeight;
            float lfXMarginBetweenLabels = 5f;

            SKRect loLabelBounds = new SKRect();
            SKRect loValueBounds = new SKRect();
            SKRect loValueBoundsbolus = new SKRect();

            // The insulin amount goes through a translated format string that receives the daily
            // total.
            String loLabel = String.Format("{0}:", MylifeTranslationDesigner.GetString("Insulin", moPdfReportData.CurrentCulture));
            String loValue = String.Format(MylifeTranslationDesigner.GetString("InsulinAmountWithUnit", moPdfReportData.CurrentCulture), poChartData.Data.InsulinSumPerDay);

            // The bolus label is followed by one space character.
            String loLabelBolus = string.Format("{0}{1}", MylifeTranslation.BolusWithColon, ' ');
            String loValueBolus = string.Format("{0} {1}", poChartData.Data.BolusPercentageForDay, MylifeTranslationDesigner.GetString("UnitPercent"));

            using (SKPaint loPaint = eFont.TimeLineDataLabelNormalFont.GetFont())
            {
                // Baselines are computed per font so normal and bold text each centre in the
                // summary row.
                float lfVerticalOffset = GetVerticalCenter(TimeLineSummary, loPaint);
                loPaint.MeasureText(loLabel, ref loLabelBounds);
                loPaint.MeasureText(loLabelBolus, ref loValueBoundsbolus);

                using (SKPaint loBoldPaint = eFont.TimeLineDataLabelBoldFont.GetFont())
                {
                    {
                        float lfBoldVerticalOffset = GetVerticalCenter(TimeLineSummary, loBoldPaint);
                        loPaint.MeasureText(loValue, ref loValueBounds);

                        float labelHorizontalOffset = TimeLineSummary.Left;

                        poPageCanvas.DrawText(loLabel, labelHorizontalOffset, lfVerticalOffset, loPaint);
                        labelHorizontalOffset += loLabelBounds.Width + lfXMarginBetweenLabels;
                        poPageCanvas.DrawText(loValue, labelHorizontalOffset, lfBoldVerticalOffset, loBoldPaint);

                        // Skipped for days without insulin and when bolus makes up the whole
                        // total.
                        if (poChartData.Data.BolusPercentageForDay < MAX_PERCENTAGE && poChartData.Data.InsulinSumPerDay > 0)
                        {
                            labelHorizontalOffset += loValueBounds.Width + lfXMargin;
                            poPageCanvas.DrawText(loLabelBolus, labelHorizontalOffset, lfVerticalOffset, loPaint);
                            labelHorizontalOffset += loValueBoundsbolus.Width + lfXMarginBetweenLabels;
                            poPageCanvas.DrawText(loValueBolus, labelHorizontalOffset, lfBoldVerticalOffset, loBoldPaint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the breakfast, lunch and dinner brackets in the row above the hour axis; each
        /// spans from the end of the before-meal range to the start of the after-meal range in the
        /// patient profile.
        /// </summary>
        private void DrawTimesOfDay(SKCanvas poPageCanvas, cPatientProfile poPatientProfile)
        {
            DrawTimeOfDay(poPageCanvas, poPatientProfile.BeforeBreakfastTimeRangeTo, poPatientProfile.AfterBreakfastTimeRangeFrom, MylifeTranslation.ResourceManager.GetString("Breakfast", moPdfReportData.CurrentCulture));
            DrawTimeOfDay(poPageCanvas, poPatientProfile.BeforeLunchTimeRangeTo, poPatientProfile.AfterLunchTimeRangeFrom, MylifeTranslation.ResourceManager.GetString("Lunch", moPdfReportData.CurrentCulture));
            DrawTimeOfDay(poPageCanvas, poPatientProfile.BeforeDinnerTimeRangeTo, poPatientProfile.AfterDinnerTimeRangeFrom, MylifeTranslation.ResourceManager.GetString("Dinner", moPdfReportData.CurrentCulture));
        }

        /// <summary>
        /// Draws one bracket: a tick at each end joined by a horizontal line, with the label
        /// centred above. Positions come from CalculateHorizontalOffset after the time is shifted
        /// by one hour and fifteen minutes.
        /// </summary>
        private void DrawTimeOfDay(SKCanvas poPageCanvas, LocalTime pdtFrom, LocalTime pdtTo, string ptLabel)
        {
            int liHourTimeShift = 1;
            int liMinuteTimeShift = MARKER_UNDER_TABLE_SIZE;

            using (SKPaint loArrowPaint = eFont.TimeLineDayTime.GetFont())
            {
                loArrowPaint.IsStroke = true;
                loArrowPaint.Style = SKPaintStyle.Stroke;
                loArrowPaint.StrokeWidth = 1f;
                loArrowPaint.StrokeCap = SKStrokeCap.Square;

                // Example: 07:30 becomes hour 8, minute 45, so the x is FirstNumberOffset plus
                // 8.75 hour slots. Minutes above 45 go past 60, which the linear minute term
                // simply carries into the next slot.
                float lfXAxisFrom = CalculateHorizontalOffset(TimeLineTimesOfDay, pdtFrom.Hour + liHourTimeShift, pdtFrom.Minute + liMinuteTimeShift, 0f);
                float lfXAxisTo = CalculateHorizontalOffset(TimeLineTimesOfDay, pdtTo.Hour + liHourTimeShift, pdtTo.Minute + liMinuteTimeShift, 0f);

                // Midpoint of the bracket, where the centred label goes.
                float lfXAxisCenter = ((lfXAxisTo - lfXAxisFrom) / 2f) + lfXAxisFrom;

                // Ticks run from 2 to 7 points above the row bottom; the horizontal line sits 7
                // above it.
                SKPoint loArrowStart = new SKPoint(lfXAxisFrom, TimeLineTimesOfDay.Bottom - 2);
                SKPoint loArrowAfterCurve = new SKPoint(lfXAxisFrom, TimeLineTimesOfDay.Bottom - 7);
                SKPoint loArrowBeforeCurve = new SKPoint(lfXAxisTo, TimeLineTimesOfDay.Bottom - 7);
                SKPoint loArrowEnd = new SKPoint(lfXAxisTo, TimeLineTimesOfDay.Bottom - 2);

                poPageCanvas.DrawLine(loArrowStart, loArrowAfterCurve, loArrowPaint);
                poPageCanvas.DrawLine(loArrowAfterCurve, loArrowBeforeCurve, loArrowPaint);
                poPageCanvas.DrawLine(loArrowBeforeCurve, loArrowEnd, loArrowPaint);

                using (SKPaint loTextPaint = eFont.TimeLineDayTimeFont.GetFont())
                {
                    loTextPaint.TextAlign = SKTextAlign.Center;
                    loTextPaint.IsAntialias = true;

                    // TextAlign Center makes this x the middle of the label; its baseline is 4
                    // points below the row top.
                    poPageCanvas.DrawText(ptLabel, new SKPoint(lfXAxisCenter, TimeLineTimesOfDay.Top + 4), loTextPaint);
                }
            }
        }

        /// <summary>
        /// Gives every entry a page number and a top position. Days are first split so notes and
        /// markers fit, then entries are stacked down the page, and an entry taller than what is
        /// left on the page starts the next one. An entry's height is the spacing, plus the chart
        /// height when it draws the grid, plus its note and marker areas.
        /// </summary>
        private IEnumerable<cTimeLineChartData> CalculatedLayoutForTimelineChart(int piStartPageNumber, List<cChartDataTimeLine> pcolChartDataList)
        {
            // Space from the legend's bottom to the footer, used as a full page's budget.
            int lfFreePageSpace = PageFooter.Y - (MarkerContainerLayout.Y + MarkerContainerLayout.Height);
            // Top of the first chart on every later page.
            int liTimelineStartPosition = MarkerContainerLayout.Y + MarkerContainerLayout.Height + SpaceBetweenTimeLineCharts;

            // A copy, so insertions do not change the caller's list; the entries themselves are
            // shared and the split may change them.
            List<cChartDataTimeLine> lcolDailyWithExtraPageBreaks = pcolChartDataList.ToList();
            InsertExtraPageBreakChartData(lcolDailyWithExtraPageBreaks, liTimelineStartPosition, lfFreePageSpace);

            // The first page begins directly under the legend.
            int liNextPageMaximum = PageFooter.Y - TimeLineChart.Y;
            int liCurrentTimelineStartPosition = TimeLineChart.Y;

            int liCurrentPageNumber = piStartPageNumber;
            List<cTimeLineChartData> lcolChartDatas = new List<cTimeLineChartData>();
            foreach (cChartDataTimeLine loChartData in lcolDailyWithExtraPageBreaks)
            {
                // Spacing is counted for every entry, even one that draws no grid.
                int liTimeLineHeight = SpaceBetweenTimeLineCharts;
                if (loChartData.DrawGrid)
                {
                    liTimeLineHeight += TimeLineChart.Height;
                }

                if (loChartData.DrawNotesArea)
                {
                    // Note height uses FormattedNoteLines, which for a split day already holds
                    // only that entry's share.
                    liTimeLineHeight += GetNoteAreaHeight(loChartData.FormattedNoteLines);
                }

                if (loChartData.DrawMarkerArea)
                {
                    liTimeLineHeight += GetMarkerAreaHeight(loChartData.MarkersToBePrinted);
                }

                // Example: with a budget of 700 and three entries of 300, the first two leave 100,
                // so the third goes on the next page number, at liTimelineStartPosition, with the
                // full 700 budget.
                if (liTimeLineHeight > liNextPageMaximum)
                {
                    liNextPageMaximum = lfFreePageSpace;
                    liCurrentTimelineStartPosition = liTimelineStartPosition;

                    liCurrentPageNumber += 1;
                }
                // Width and X come from the chart template; Y and Height belong to this entry.
                lcolChartDatas.Add(new cTimeLineChartData { Data = loChartData, PageNumber = liCurrentPageNumber, Layout = new cPageLayoutElement { Height = liTimeLineHeight, Width = TimeLineChart.Width, X = TimeLineChart.X, Y = liCurrentTimelineStartPosition } });

                liNextPageMaximum -= liTimeLineHeight;
                liCurrentTimelineStartPosition += liTimeLineHeight;
            }

            return lcolChartDatas;
        }

        /// <summary>
        /// Pages this view needs: 1 for the no-data page, otherwise the span from the lowest to the
        /// highest assigned page number. Example: pages 3 to 5 give 3. CheckForData returns false
        /// for an empty list, so Last and First are never reached on an empty sequence.
        /// </summary>
        public override int GetMaxAmountOfPagesForView()
        {
            if (!CheckForData(mcolTimeLines))
            {
                return 1;
            }
            IOrderedEnumerable<cTimeLineChartData> lo = mcolTimeLines.OrderBy(x => x.PageNumber);
            return lo.Last().PageNumber - lo.First().PageNumber + 1;
        }

        /// <summary>
        /// Must run before GetMaxAmountOfPagesForView and CreatePages, which both read
        /// mcolTimeLines; piCurrentStartPageNumber becomes the page number of the first entry.
        /// </summary>
        public override void PrepareDataForReport(int piCurrentStartPageNumber)
        {
            mcolDailyData = GetDailyChartLineData(moPdfReportData.StatisticsResult.LogbookViewReportData);
            mcolTimeLines = CalculatedLayoutForTimelineChart(piCurrentStartPageNumber, mcolDailyData);
        }

        /// <summary>
        /// Splits oversized days into continuation entries inserted right after them, in two passes
        /// over the list: notes first, then markers. Both passes run from the end to the start, so
        /// insertions land after index i, never shift entries still to be visited, and are not
        /// examined again by the same pass. The marker pass does see entries the note pass added.
        /// </summary>
        private void InsertExtraPageBreakChartData(List<cChartDataTimeLine> poChartDataList, int poTimeLineStartPosition, int poMaxAvailableFreePageSpace)
        {
            for (int i = poChartDataList.Count() - 1; i >= 0; i--)
            {
                cChartDataTimeLine loChartData = poChartDataList[i];

                // Notes are wrapped again here from NotesToBePrinted rather than taken from
                // FormattedNoteLines.
                IEnumerable<string> lcolNoteLines = GetNoteLines(loChartData);

                if (lcolNoteLines != null && lcolNoteLines.Any())
                {
                    int liNoteRowHeight = TimeLineChartNote.Height;
                    int liNoteLinesHeight = lcolNoteLines.Count() * liNoteRowHeight;

                    // Markers are not part of this test; the second pass handles them.
                    if (TimeLineChart.Height + liNoteLinesHeight > poMaxAvailableFreePageSpace)
                    {
                        // Row height 7 is passed so the split uses the same unit as the test
                        // above.
                        List<List<string>> lcolNoteLinesPerPage = GetNoteLinesPerPage(loChartData, liNoteRowHeight, poMaxAvailableFreePageSpace);
                        // Copy taken before the Clear below, which empties the original
                        // dictionary; without it the last continuation would receive no markers.
                        Dictionary<string, ISet<cImageData>> ldicMarkersToBePrintedCopy = new Dictionary<string, ISet<cImageData>>(loChartData.MarkersToBePrinted);

                        // The day keeps the first page's note lines and gives up its markers,
                        // which move to the last continuation so they appear after all notes.
                        loChartData.FormattedNoteLines = lcolNoteLinesPerPage[0];
                        loChartData.MarkersToBePrinted.Clear();

                        List<cChartDataTimeLine> lcolNewChartData = new List<cChartDataTimeLine>();
                        // GetNoteLinesPerPage applies the same overflow test as above, so at least
                        // two chunks exist and this loop adds one entry per extra chunk.
                        for (int j = 1; j < lcolNoteLinesPerPage.Count(); j++)
                        {
                            // Continuation entries carry only their day's date, insulin summary,
                            // note lines and markers. Their value series are left empty, so the
                            // grid repeated for them shows that day without a second copy of its
                            // values.
                            cChartDataTimeLine loNewChartData = new cChartDataTimeLine
                            {
                                Date = loChartData.Date,
                                InsulinSumPerDay = loChartData.InsulinSumPerDay,
                                BolusPercentageForDay = loChartData.BolusPercentageForDay,
                                FormattedNoteLines = lcolNoteLinesPerPage[j],
                                NotesToBePrinted = new Dictionary<int, string>(),
                                MarkersToBePrinted = new Dictionary<string, ISet<cImageData>>()
                            };

                            // Only the last continuation gets the markers.
                            if (j == lcolNoteLinesPerPage.Count() - 1)
                            {
                                loNewChartData.MarkersToBePrinted = ldicMarkersToBePrintedCopy;
                            }

                            lcolNewChartData.Add(loNewChartData);
                        }

                        // Inserted after the day so continuations follow it in page order.
                        poChartDataList.InsertRange(i + 1, lcolNewChartData);
                    }
                }
            }

            for (int i = poChartDataList.Count - 1; i >= 0; i--)
            {
                cChartDataTimeLine loCurrentChartData = poChartDataList[i];

                // Only entries that have markers and draw a marker area are checked.
                if (loCurrentChartData.MarkersToBePrinted != null && loCurrentChartData.MarkersToBePrinted.Any() && loCurrentChartData.DrawMarkerArea)
                {
                    int liTimeLineHeight = 0;

                    if (loCurrentChartData.DrawGrid)
                    {
                        liTimeLineHeight = TimeLineChart.Height;
                    }

                    // Note height uses the lines already assigned, which for a split day is only
                    // this entry's share.
                    int liNoteAreaHeight = 0;
                    if (loCurrentChartData.DrawNotesArea)
                    {
                        int liNoteRowHeight = TimeLineChartNote.Height;
                        liNoteAreaHeight = loCurrentChartData.FormattedNoteLines.Count() * liNoteRowHeight;
                    }

                    int liMarkerSpaceBlockHeight = TimeLineChartMarker.Height;

                    // The marker area height is estimated with 2 label blocks per entry and 14
                    // points per line.
                    int liMaxSpaceBlocksPerLine = GetMaxSpaceBlocksPerLine(loCurrentChartData.MarkersToBePrinted);
                    int liNumberOfMarkerLines = GetNumberOfMarkerLines(loCurrentChartData.MarkersToBePrinted, liMaxSpaceBlocksPerLine);
                    int liMarkerAreaHeight = liNumberOfMarkerLines * liMarkerSpaceBlockHeight;

                    // Example: a 131-point chart, 3 note lines (21) and 6 marker lines (84) need
                    // 236; with a budget of 200 the markers are split.
                    if (liTimeLineHeight + liNoteAreaHeight + liMarkerAreaHeight > poMaxAvailableFreePageSpace)
                    {
                        // Height above the marker area on the entry's own page.
                        int liOffsetHeight = liTimeLineHeight + liNoteAreaHeight;

                        List<Dictionary<string, ISet<cImageData>>> lcolMarkersToBePrintedPerPage = GetMarkerDictionariesPerPage(loCurrentChartData, poTimeLineStartPosition, liOffsetHeight, poMaxAvailableFreePageSpace);

                        // The first share stays with the current entry; the rest become new
                        // entries.
                        loCurrentChartData.MarkersToBePrinted = lcolMarkersToBePrintedPerPage[0];

                        List<cChartDataTimeLine> lcolNewChartData = new List<cChartDataTimeLine>();
                        for (int j = 1; j < lcolMarkersToBePrintedPerPage.Count; j++)
                        {
                            // Each continuation entry made from markers carries its day's date,
                            // insulin summary and that page's share of the markers.
                            cChartDataTimeLine loNewChartData = new cChartDataTimeLine
                            {
                                Date = loCurrentChartData.Date,
                                InsulinSumPerDay = loCurrentChartData.InsulinSumPerDay,
                                BolusPercentageForDay = loCurrentChartData.BolusPercentageForDay,
                                FormattedNoteLines = new List<string>(),
                                NotesToBePrinted = new Dictionary<int, string>(),
                                MarkersToBePrinted = lcolMarkersToBePrintedPerPage[j]
                            };

                            lcolNewChartData.Add(loNewChartData);
                        }

                        // Continuations from this pass carry no notes and empty value series.
                        poChartDataList.InsertRange(i + 1, lcolNewChartData);
                    }
                }
            }
        }

        /// <summary>
        /// Splits one entry's markers into per-page shares and returns at least one dictionary;
        /// when the markers already fit, the single element is the whole dictionary.
        /// </summary>
        private List<Dictionary<string, ISet<cImageData>>> GetMarkerDictionariesPerPage(cChartDataTimeLine poChartData, int piTimeLinePosition, int piOffsetHeight, int piMaxAvailableFreePageSpace)
        {
            int liMarkerAreaHeight = GetMarkerAreaHeight(poChartData.MarkersToBePrinted);

            // Amount by which chart, notes and markers overrun the budget; zero or less means no
            // split.
            int liRemainingSpace = piOffsetHeight + liMarkerAreaHeight - piMaxAvailableFreePageSpace;

            // Top of the marker area on the entry's own page: the later-page chart start plus the
            // chart and notes above it.
            int liYOffset = piTimeLinePosition + piOffsetHeight;
            int liMarkerAreaBottom = PageFooter.Y;

            List<Dictionary<string, ISet<cImageData>>> lcolMarkerDictionariesPerPage = new List<Dictionary<string, ISet<cImageData>>>();

            Dictionary<string, ISet<cImageData>> ldicRemainingMarkers = poChartData.MarkersToBePrinted;

            // Markers are packed page by page until the remainder fits in the free space. The
            // first page starts below the chart and notes. Later pages start below the grid that
            // continuation entries draw too, and every page ends at the footer.
            while (liRemainingSpace > 0)
            {
                // Blocks per line is recomputed from the remaining markers because it is measured
                // from the first remaining icon.
                int liCurrentMaxAmountOfMarkers = GetMaxSpaceBlocksPerLine(ldicRemainingMarkers);

                // Passes 2 as the label space per entry, matching the layout estimate.
                cFittingMarkerData loFittingMarkerData = GetMarkersFittingInArea(ldicRemainingMarkers, liYOffset, liMarkerAreaBottom, liCurrentMaxAmountOfMarkers, 2);
                lcolMarkerDictionariesPerPage.Add(loFittingMarkerData.FittingMarkers);
                ldicRemainingMarkers = loFittingMarkerData.LeftOverMarkers;

                // An empty remainder still counts as one line, since CalculateMarkerLinesCount
                // never returns less than 1, so the loop ends once the chart plus one marker line
                // fits the budget.
                liMarkerAreaHeight = GetMarkerAreaHeight(ldicRemainingMarkers);
                liRemainingSpace = TimeLineChart.Height + liMarkerAreaHeight - piMaxAvailableFreePageSpace;
                liYOffset = piTimeLinePosition + TimeLineChart.Height; // new page therefore move below the next page's grid
            }

            // The remainder, possibly empty, is the last page's share.
            lcolMarkerDictionariesPerPage.Add(ldicRemainingMarkers);
            return lcolMarkerDictionariesPerPage;
        }

        /// <summary>
        /// Takes entries in order while their cost fits the area; an entry costs its marker count
        /// plus the label space. The row height comes from the first icon of the first entry, so
        /// the dictionary and its first set must not be empty, or First throws. Once one entry
        /// fails, every later entry goes to the leftovers too, even a smaller one, so marker order
        /// is kept.
        /// </summary>
        internal static cFittingMarkerData GetMarkersFittingInArea(Dictionary<string, ISet<cImageData>> pcolMarkersToBePrinted, float pfMarkerAreaTop, float pfMarkerAreaBottom, int piMaxMarkerCountPerLine, int iMarkerIndexLabelSpace)
        {
            float lfOneRowHeight = pcolMarkersToBePrinted.First().Value.First().ImageSize.Height;
            float lfMarkerAreaHeight = pfMarkerAreaBottom - pfMarkerAreaTop;

            int liTotalMarkerCount = 0;
            // Number of whole rows that fit between top and bottom.
            int liMaxLinesThatFitInArea = (int)System.Math.Floor(lfMarkerAreaHeight / lfOneRowHeight);

            Dictionary<string, ISet<cImageData>> ldicFittingMarkers = new Dictionary<string, ISet<cImageData>>();
            Dictionary<string, ISet<cImageData>> ldicLeftOverMarkers = new Dictionary<string, ISet<cImageData>>();

            bool lbTransferedEverything = false;
            foreach (KeyValuePair<string, ISet<cImageData>> loPair in pcolMarkersToBePrinted)
            {
                int liCurrentMarkerCount = loPair.Value.Count + iMarkerIndexLabelSpace;

                // Strict less-than: with 10 blocks per line and 2 rows, entries of 3 markers cost
                // 5 each; after 15 the next would reach 20, which is not below 20, so it is left
                // over.
                if (liTotalMarkerCount + liCurrentMarkerCount < piMaxMarkerCountPerLine * liMaxLinesThatFitInArea && !lbTransferedEverything)
                {
                    ldicFittingMarkers.Add(loPair.Key, loPair.Value);
                    liTotalMarkerCount += liCurrentMarkerCount;
                }
                else
                {
                    lbTransferedEverything = true;
                    ldicLeftOverMarkers.Add(loPair.Key, loPair.Value);
                }
            }

            return new cFittingMarkerData { FittingMarkers = ldicFittingMarkers, LeftOverMarkers = ldicLeftOverMarkers };
        }

        /// <summary>
        /// Splits one entry's wrapped note lines into per-page chunks, the first for the entry's
        /// own page and one for each continuation; the result always ends with the remainder, so it
        /// holds at least one list.
        /// </summary>
        private List<List<string>> GetNoteLinesPerPage(cChartDataTimeLine poChartData, int piNoteRowHeight, int piMaxAvailableFreePageSpace)
        {
            int liNoteLinesHeight = poChartData.FormattedNoteLines.Count() * piNoteRowHeight;

            int lfRemainingSpace = TimeLineChart.Height + liNoteLinesHeight - piMaxAvailableFreePageSpace;

            List<List<string>> lcolNoteLinesPerPage = new List<List<string>>();

            IEnumerable<string> lcolRemainingLines = poChartData.FormattedNoteLines;
            // Each pass takes enough lines that the rest no longer overflows, plus one extra line
            // of margin. For example, with 7-point rows and 20 points of overflow, 20/7 = 2 lines
            // must move, so a page keeps count - 3 lines. Later pages are tested with the chart
            // height too, because continuation entries draw the grid as well.
            while (lfRemainingSpace > 0)
            {
                // Integer division drops a partial line of overflow; the extra line taken off
                // below covers it.
                int liLinesCountToFit = lfRemainingSpace / piNoteRowHeight;

                int liLinesCountForCurrentPage = lcolRemainingLines.Count() - liLinesCountToFit - 1;
                lcolNoteLinesPerPage.Add(lcolRemainingLines.Take(liLinesCountForCurrentPage).ToList());

                // Skip is deferred, so each Count below enumerates the chained Skip calls again.
                lcolRemainingLines = lcolRemainingLines.Skip(liLinesCountForCurrentPage);

                liNoteLinesHeight = lcolRemainingLines.Count() * piNoteRowHeight;
                lfRemainingSpace = TimeLineChart.Height + liNoteLinesHeight - piMaxAvailableFreePageSpace;
            }

            lcolNoteLinesPerPage.Add(lcolRemainingLines.ToList());

            return lcolNoteLinesPerPage;
        }

        /// <summary>
        /// Wraps the entry's notes into lines that fit the chart width less the 63-point label
        /// column.
        /// </summary>
        private IEnumerable<string> GetNoteLines(cChartDataTimeLine poChartData)
        {
            using (SKPaint loNotePaint = eFont.TimeLineNote.GetFont())
            {
                float lfLeftOffset = TimeLineChart.Width - 63;

                string lsConcatingTextPart = BuildNoteText(poChartData.NotesToBePrinted);

                return WrapText(lsConcatingTextPart, lfLeftOffset, loNotePaint);
            }
        }

        /// <summary>
        /// Height of a notes area: lines × 7.
        /// </summary>
        private int GetNoteAreaHeight(IEnumerable<string> pcolNotes)
        {
            int liNoteRowHeight = TimeLineChartNote.Height;
            return pcolNotes.Count() * liNoteRowHeight;
        }

        /// <summary>
        /// Builds one entry per day, in the order the dictionary enumerates, holding the day's
        /// printable series, notes and markers. The counters are passed by reference to each value
        /// helper in turn, so any indexes they hand out follow the order BG, carbs, bolus, pump
        /// basal, pen basal, exercise, and then continue into the next day.
        /// </summary>
        private List<cChartDataTimeLine> GetDailyChartLineData(Dictionary<LocalDate, cDayEventSortModel> poLogbookViewReportData)
        {
            List<cChartDataTimeLine> lcolChartData = new List<cChartDataTimeLine>();
            foreach (KeyValuePair<LocalDate, cDayEventSortModel> loDay in poLogbookViewReportData)
            {
                // The day's DateTime is kept on the entry; the x-axis label later derives its
                // short date from it.
                DateTime ldtDay = moPdfReportData.DatetimeService.LocalDateToDateTime(loDay.Value.Date);
                string lsDay = moPdfReportData.Formatting.GetShortDateFromDateTime(ldtDay);

                Dictionary<int, string> ldicNotesToBePrinted = new Dictionary<int, string>();
                Dictionary<string, ISet<cImageData>> ldicMarkersToBePrinted = new Dictionary<string, ISet<cImageData>>();
                // BG values are grouped even in CGM mode, but in that mode their notes and markers
                // are not collected.
                cValueDataBg ltBgValues = cTimeLineValueDrawerBg.DetermineAndGroupPrintBgValues(loDay.Value, moPdfReportData.DatetimeService, moPdfReportData.Formatting, moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit, cTimeLineValueDrawer.PrintBg(moPdfReportData.CurrentCulture, moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit), ref miNotesCounter, ref miMarkerCounter);
                // CGM curves for the day; they are drawn only in CGM mode.
                var lcolCgmDrawingData = cTimeLineValueDrawerBg.DetermineCGMSeries(loDay.Value);

                if (!moPdfReportData.Patient.IsCGMModeActive())
                {
                    AddNotesAndMarkersWithIndexToDictionary(ltBgValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);
                }

                cValueData<decimal> ltCarbValues = cTimeLineValueDrawerGeneral.DetermineAndGroupPrintValues(cTimeLineValueDrawerGeneral.eValueType.Carb, loDay.Value, moPdfReportData.DatetimeService, ref miNotesCounter, null, 1);
                AddNotesAndMarkersWithIndexToDictionary(ltCarbValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);
                cValueData<decimal> ltBolusValues = cTimeLineValueDrawerGeneral.DetermineAndGroupPrintValues(cTimeLineValueDrawerGeneral.eValueType.Bolus, loDay.Value, moPdfReportData.DatetimeService, ref miNotesCounter, null, 1);
                AddNotesAndMarkersWithIndexToDictionary(ltBolusValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);
                // Pump and pen basal are both collected whatever the therapy; DrawTimeLineChart
                // picks one of them for drawing.
                cValueData<cBasalrateValue> ltBasalValues = cTimeLineValueDrawerBasalRate.DetermineAndPrintBasalValues(loDay.Value, moPdfReportData.DatetimeService, ref miNotesCounter, ref miMarkerCounter);
                AddNotesAndMarkersWithIndexToDictionary(ltBasalValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);
                cValueData<decimal> ltPenBasalValues = cTimeLineValueDrawerGeneral.DetermineAndGroupPrintValues(cTimeLineValueDrawerGeneral.eValueType.PenBasal, loDay.Value, moPdfReportData.DatetimeService, ref miNotesCounter, null, 1);
                AddNotesAndMarkersWithIndexToDictionary(ltPenBasalValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);
                cValueData<decimal> ltExerciseValues = cTimeLineValueDrawerGeneral.DetermineAndGroupPrintValues(cTimeLineValueDrawerGeneral.eValueType.Exercise, loDay.Value, moPdfReportData.DatetimeService, ref miNotesCounter, null, 1);
                AddNotesAndMarkersWithIndexToDictionary(ltExerciseValues.Values, ldicNotesToBePrinted, ldicMarkersToBePrinted);


                // FormattedNoteLines is wrapped once here; a later split may replace it with a
                // page's share.
                cChartDataTimeLine loDaySortModel = new cChartDataTimeLine()
                {
                    PrintableBgValues = ltBgValues,
                    MarkersToBePrinted = ldicMarkersToBePrinted,
                    NotesToBePrinted = ldicNotesToBePrinted,
                    FormattedNoteLines = GetNoteLines(ldicNotesToBePrinted),

                    PrintableCarbValues = ltCarbValues,
                    PrintableBolusValues = ltBolusValues,
                    PrintablePumpBasalValues = ltBasalValues,
                    PrintablePenBasalValues = ltPenBasalValues,
                    PrintableExerciseValues = ltExerciseValues,

                    Date = ldtDay,
                    DateAsString = lsDay,
                    InsulinSumPerDay = loDay.Value.TotalAmountInsulin,
                    BolusPercentageForDay = loDay.Value.PercentBolusInsulin,
                    CgmDrawingData = lcolCgmDrawingData
                };

                lcolChartData.Add(loDaySortModel);
            }

            return lcolChartData;
        }

        /// <summary>
        /// Number of marker icons that fit side by side between the two x positions, with the first
        /// icon's width as the block size. Example: 400 points with 15-point icons gives 26. If the
        /// dictionary or its first set is empty, First throws and the fallback 25 is returned.
        /// </summary>
        private int CalcMaxSpaceBlocksPerLine(float pfMarkerAreaLeft, float pfMarkerAreaRight, Dictionary<string, ISet<cImageData>> pdicMarkersToBePrinted)
        {
            try
            {
                cImageData marker = pdicMarkersToBePrinted.First().Value.First();
                float lfFreeSpaceForMarkerLine = pfMarkerAreaRight - pfMarkerAreaLeft;
                float lfSpaceBlockSize = marker.ImageSize.Width;
                return (int)Math.Floor(lfFreeSpaceForMarkerLine / lfSpaceBlockSize);
            }
            catch (Exception)
            {
                return HoursOfDayLabelCount;
            }
        }

        /// <summary>
        /// Lines needed when each entry takes one label block plus one block per icon; at least 1.
        /// Example: entries with 2, 2 and 1 markers and 4 blocks per line need (5 + 3) / 4 = 2
        /// lines.
        /// </summary>
        private int CalculateMarkerLinesCount(Dictionary<string, ISet<cImageData>> pdicMarkersToBePrinted, int piMaxMarkersPerLine)
        {
            int liMarkerLinesCount = (int)Math.Ceiling((pdicMarkersToBePrinted.Values.Sum(val => val.Count) + pdicMarkersToBePrinted.Count) / (double)piMaxMarkersPerLine);

            if (liMarkerLinesCount <= 0)
            {
                return 1;
            }

            return liMarkerLinesCount;
        }

        private static SKRect CalcCurrentLineRect(SKRect poRefRect, float pfMarkerDrawAreaOffsetX, float pfRowHeight, float pfVerticalOffset, int piNumberOfMarkerLines, int piLineIndex)
        {
            float lfAreaLeft = poRefRect.Left + pfMarkerDrawAreaOffsetX - DailySumAvgOffset;
            float lfAreaTop = pfVerticalOffset - ((piNumberOfMarkerLines - piLineIndex) * pfRowHeight);
            float lfAreaBottom = pfVerticalOffset - ((piNumberOfMarkerLines - piLineIndex - 1) * pfRowHeight);
            return new SKRect(lfAreaLeft, lfAreaTop, poRefRect.Right, lfAreaBottom);
        }

        /// <summary>
        /// Draws the icons of one marker entry on a line, starting at block piLineSpaceBlocksUsed,
        /// one block per icon. Stops when the line is full and returns the blocks used together
        /// with the icons not yet drawn; when all fit, LeftOverMarkers stays null. Icons without an
        /// SVG picture are skipped and use no block.
        /// </summary>
        internal cMarkerLayoutData DrawMarkerIconsPerEntry(SKCanvas poCanvas, SKRect poReferenceRect, string ptEntryIndex, ISet<cImageData> pcolMarkers, int piMaxLineSpaceBlockCount, int piLineSpaceBlocksUsed)
        {
            // Working copy of the set; drawn icons are removed from it so the rest can be handed
            // back.
            HashSet<cImageData> pcolLeftOverMarkers = new HashSet<cImageData>(pcolMarkers);
            foreach (cImageData marker in pcolMarkers)
            {
                if (piLineSpaceBlocksUsed >= piMaxLineSpaceBlockCount)
                {
                    return new cMarkerLayoutData { SpaceBlocksUsed = piLineSpaceBlocksUsed, LeftOverMarkers = pcolLeftOverMarkers };
                }
                if (marker.SvgImage == null)
                {
                    continue;
                }

                // Blocks are one icon width wide; each icon is centred vertically in the line by
                // its ImageSize height.
                float lfXMarker = poReferenceRect.Left + (piLineSpaceBlocksUsed * marker.ImageSize.Width);
                float lfYMarker = poReferenceRect.Bottom - poReferenceRect.Height / 2f - marker.ImageSize.Height / 2f;

                // Drawn at 15 points whatever its ImageSize.
                DrawMarkerIconScaled(poCanvas, marker, lfYMarker, lfXMarker, MARKER_UNDER_TABLE_SIZE);

                piLineSpaceBlocksUsed++;
                pcolLeftOverMarkers.Remove(marker);
            }

            return new cMarkerLayoutData { SpaceBlocksUsed = piLineSpaceBlocksUsed };
        }

        /// <summary>
        /// Draws an SVG picture at a point, scaled uniformly so its width matches the marker's
        /// ImageSize width; ResetMatrix afterwards clears the translation from the canvas.
        /// </summary>
        private static void DrawSvg(SKCanvas loCanvas, float pfXPosition, float pfYPosition, cImageData poMarker)
        {
            SKPicture lo = poMarker.SvgImage.Picture;
            loCanvas.Translate(pfXPosition, pfYPosition);
            float lfScalingFactor = poMarker.ImageSize.Width / lo.CullRect.Width;
            SKMatrix loNewMatrix = SKMatrix.MakeScale(lfScalingFactor, lfScalingFactor);
            loCanvas.DrawPicture(poMarker.SvgImage.Picture, ref loNewMatrix);
            loCanvas.ResetMatrix();
        }

        /// <summary>
        /// Draws the marker area below the notes: a separator line, the marker label with its icon
        /// in the left column, then each entry as its index label followed by its icons, wrapping
        /// to a new line when a line is full, and a closing separator. The line count here uses one
        /// label block per entry, as the drawing does.
        /// </summary>
        private void DrawMarkerArea(SKCanvas poPageCanvas, SKRect poRefRect, Dictionary<string, ISet<cImageData>> pcolMarkersToBePrinted, float pfVerticalOffset, float pfNoteRectLeft)
        {
            float lfMarkerAreaOffsetX = pfNoteRectLeft;
            // Top separator at the bottom of the notes area.
            poPageCanvas.DrawLine(poRefRect.Left, pfVerticalOffset, poRefRect.Right, pfVerticalOffset, new SKPaint { IsAntialias = true, Color = eColor.LightGrey.GetColor(), StrokeWidth = GridLinestrokeWidthBold });

            // Icons start 63 points, the marker template's X, in from the chart's left edge.
            int piMaxMarkersPerLine = CalcMaxSpaceBlocksPerLine(poRefRect.Left + lfMarkerAreaOffsetX, poRefRect.Right, pcolMarkersToBePrinted);
            int liNumberOfMarkerLines = CalculateMarkerLinesCount(pcolMarkersToBePrinted, piMaxMarkersPerLine);

            int liLineIndex = 0; // holds the current row index
            int lfSpaceRectLeftOffset = 0;

            // Defaults used only when the first entry has no icon; otherwise row height and block
            // width come from that icon's ImageSize.
            float lfRowHeight = 12f;
            float lfSpaceBlockWidth = 12f;
            float lfLabelTopMargin = 2f;

            string lsFirstMarkerKey = pcolMarkersToBePrinted.Keys.FirstOrDefault();
            if (lsFirstMarkerKey != null && pcolMarkersToBePrinted[lsFirstMarkerKey] != null && pcolMarkersToBePrinted[lsFirstMarkerKey].FirstOrDefault() != null)
            {
                lfRowHeight = pcolMarkersToBePrinted[lsFirstMarkerKey].FirstOrDefault().ImageSize.Height;
                lfSpaceBlockWidth = pcolMarkersToBePrinted[lsFirstMarkerKey].FirstOrDefault().ImageSize.Width;
            }

            // The label sits in the left column on the first line, 2 points below the separator.
            AddIconAndLabelToRectangle(poPageCanvas, new SKRect(poRefRect.Left, pfVerticalOffset + lfLabelTopMargin, poRefRect.Left + FirstNumberOffset, pfVerticalOffset + lfLabelTopMargin + lfRowHeight), eImage.TimelineMarkerLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("TimeLineMarker"));
            // From here pfVerticalOffset is the bottom of the marker area, which
            // CalcCurrentLineRect counts lines up from.
            pfVerticalOffset += liNumberOfMarkerLines > 0 ? liNumberOfMarkerLines * lfRowHeight : lfRowHeight;

            foreach (string markerKey in pcolMarkersToBePrinted.Keys)
            {
                SKRect currentMarkerLineRect = CalcCurrentLineRect(poRefRect, lfMarkerAreaOffsetX, lfRowHeight, pfVerticalOffset, liNumberOfMarkerLines, liLineIndex);

                // Label x is the current block count times the block width.
                DrawMarkerLabel(poPageCanvas, currentMarkerLineRect, markerKey, lfSpaceRectLeftOffset * lfSpaceBlockWidth);
                lfSpaceRectLeftOffset += MarkerIndexLabelSpace;

                // Icons start right after the label block.
                cMarkerLayoutData lcolMarkerData = DrawMarkerIconsPerEntry(poPageCanvas, currentMarkerLineRect, markerKey, pcolMarkersToBePrinted[markerKey], piMaxMarkersPerLine, lfSpaceRectLeftOffset);

                lfSpaceRectLeftOffset = lcolMarkerData.SpaceBlocksUsed;
                ISet<cImageData> remainingMarkers = lcolMarkerData.LeftOverMarkers;

                // detects when the current line size is full (depends on max amount of markers per line)
                if (lfSpaceRectLeftOffset >= piMaxMarkersPerLine)
                {
                    liLineIndex++; // forces the drawing to move one row downwards
                    // The new line starts at block 0; when the previous call stopped mid-entry,
                    // its leftover icons continue there.
                    currentMarkerLineRect = CalcCurrentLineRect(poRefRect, lfMarkerAreaOffsetX, lfRowHeight, pfVerticalOffset, liNumberOfMarkerLines, liLineIndex);
                    lfSpaceRectLeftOffset = 0;

                    if (remainingMarkers != null && remainingMarkers.Any())
                    {
                        lfSpaceRectLeftOffset = DrawMarkerIconsPerEntry(poPageCanvas, currentMarkerLineRect, markerKey, remainingMarkers, piMaxMarkersPerLine, lfSpaceRectLeftOffset).SpaceBlocksUsed;
                    }
                }
            }
            if (liNumberOfMarkerLines <= 1)
            {
                pfVerticalOffset += 4; // leaves a bit more space if only one row is drawn
            }
            // Closing separator, 4 points lower when there is a single line.
            poPageCanvas.DrawLine(poRefRect.Left, pfVerticalOffset, poRefRect.Right, pfVerticalOffset, new SKPaint { IsAntialias = true, Color = eColor.LightGrey.GetColor(), StrokeWidth = GridLinestrokeWidthBold });
        }

        /// <summary>
        /// Writes a marker index such as "3" or "12A" followed by a colon, vertically centred on
        /// its line and nudged right when short.
        /// </summary>
        private void DrawMarkerLabel(SKCanvas poPageCanvas, SKRect poReferenceRect, string ptOutputText, float pfHorizontalOffset)
        {
            SKPaint loPaint = eFont.TimeLineNote.GetFont();
            string lsUpdatedText = ptOutputText.TrimStart() + ":";
            // Example: "3:" has length 2 and moves 6 right; "12A:" has length 4 and moves 1.
            float lfOffset = GetOffsetForTextSize(lsUpdatedText.Length);
            SKPath loTextPath = new SKPath();
            SKRect loTextRect = new SKRect();
            loPaint.MeasureText(lsUpdatedText, ref loTextRect);
            // Floor keeps both halves on whole points before they are added.
            float lfYPosition = poReferenceRect.Top + (float)Math.Floor(poReferenceRect.Height / 2) + (float)Math.Floor(loTextRect.Height / 2);
            loTextPath.MoveTo(poReferenceRect.Left + pfHorizontalOffset + lfOffset, lfYPosition);
            loTextPath.LineTo(poReferenceRect.Right, lfYPosition);
            poPageCanvas.DrawTextOnPath(lsUpdatedText, loTextPath, 0, 0, loPaint);
        }

        /// <summary>
        /// Extra left offset by label length, colon included: 6 for up to 2 characters, 3 for 3, 1
        /// for 4, none beyond.
        /// </summary>
        private float GetOffsetForTextSize(int piTextLength)
        {
            switch (piTextLength)
            {
                case 1:
                    return 6f;
                case 2:
                    return 6f;
                case 3:
                    return 3f;
                case 4:
                    return 1f;
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// Draws the notes label and the wrapped note lines below the chart grid and returns the y
        /// where the area ends. With pbNoGrid false the area starts at the chart top plus the full
        /// chart height, and the label rectangle then has zero height, so its icon and text centre
        /// on that line. Example: chart top 300, chart height 131, 3 lines of 7 give 300 + 131 + 21
        /// = 452.
        /// </summary>
        private float DrawNotesArea(SKCanvas poPageCanvas, SKRect poReferenceRectangle, SKRect poNoteRectangle, IEnumerable<string> pcolLines, bool pbNoGrid)
        {
            float lfVerticalOffset = pbNoGrid ? 5 : poReferenceRectangle.Top + TimeLineChart.Height;

            const float lfOffsetForIcon = 2;
            float labelRectTop = pbNoGrid ? poReferenceRectangle.Top + lfOffsetForIcon : poReferenceRectangle.Top + TimeLineChart.Height;
            float labelRectBottom = pbNoGrid ? poReferenceRectangle.Top + lfOffsetForIcon + poNoteRectangle.Height : poReferenceRectangle.Top + TimeLineChart.Height;
            AddIconAndLabelToRectangle(poPageCanvas, new SKRect(poReferenceRectangle.Left, labelRectTop, poReferenceRectangle.Right, labelRectBottom), eImage.TimelineNotesLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("Notes", moPdfReportData.CurrentCulture));

            // Note text starts at the note template's X (63) from the chart's left edge.
            int liLinesUsed = DrawNotesContent(poPageCanvas, pcolLines, poReferenceRectangle.Left + poNoteRectangle.Left, lfVerticalOffset, poNoteRectangle);

            // An empty list still reserves one line, since DrawNotesContent returns at least 1.
            lfVerticalOffset += liLinesUsed * poNoteRectangle.Height;
            return lfVerticalOffset;
        }

        /// <summary>
        /// Draws each line along its own horizontal path 2 points below the current y, one note row
        /// apart, and returns the number of lines, or 1 when there are none.
        /// </summary>
        private int DrawNotesContent(SKCanvas canvas, IEnumerable<string> lines, float horizontalOffset, float verticalOffset, SKRect noteRect)
        {
            using (SKPaint loNotePaint = eFont.TimeLineNote.GetFont())
            {
                foreach (String lsLine in lines)
                {
                    using (SKPath textPath = new SKPath())
                    {
                        textPath.MoveTo(horizontalOffset, verticalOffset + 2);
                        textPath.LineTo(horizontalOffset + noteRect.Width, verticalOffset + 2);

                        DrawAverageNoteText(canvas, loNotePaint, lsLine.Trim(), textPath);
                    }
                    verticalOffset += noteRect.Height;
                }

                // Reporting 1 for an empty list keeps the label row's space in the area height.
                return lines.Any() ? lines.Count() : 1;
            }
        }

        /// <summary>
        /// Draws a note line whose parts are separated by AverageIndexSeparator: parts at even
        /// positions in normal text on the path, parts at odd positions in the index font, raised
        /// by half the normal text size. Each part starts where the previous one ended, measured
        /// with the font it was drawn in. A line without the separator is drawn as one normal part.
        /// </summary>
        private void DrawAverageNoteText(SKCanvas poPageCanvas, SKPaint poPaint, string ptCompletePart, SKPath poTextPath)
        {
            float lfTextOffset = 0;

            string[] larrNoteParts = ptCompletePart.Split(AverageIndexSeparator);
            for (int i = 0; i < larrNoteParts.Length; i++)
            {
                float lfOffset;
                if (((i + 1) % 2) == 0) // character is average index (highlight relevant information for BG average)
                {
                    using (SKPaint poIndexPaint = eFont.TimeLineIndex.GetFont())
                    {
                        lfOffset = -poPaint.TextSize / 2f;

                        poPageCanvas.DrawTextOnPath(larrNoteParts[i], poTextPath, lfTextOffset, lfOffset, poIndexPaint);
                        lfTextOffset += poIndexPaint.MeasureText(larrNoteParts[i]);
                    }

                    continue;
                }

                lfOffset = 0;

                poPageCanvas.DrawTextOnPath(larrNoteParts[i], poTextPath, lfTextOffset, lfOffset, poPaint);
                lfTextOffset += poPaint.MeasureText(larrNoteParts[i]);
            }
        }

        /// <summary>
        /// Fills the axis row grey, writes the weekday abbreviation in bold and the short date in
        /// the left column, then the hour labels.
        /// </summary>
        private void DrawTimelineXAxis(SKCanvas poPageCanvas, cChartDataTimeLine poChartData, int[] parrXTimeAxisLabels)
        {
            poPageCanvas.DrawRect(TimelineTimeXAxisRect, new SKPaint { Color = eColor.LightGrey.GetColor(), IsStroke = false });

            // The printed date comes from DatetimeService's local view of the stored DateTime,
            // while the weekday below formats the DateTime directly in the report culture.
            LocalDateTime loLocalDateTime = moPdfReportData.DatetimeService.GetAsLocalDateTime(moPdfReportData.DatetimeService.DateTimeToInstant(poChartData.Date));
            string lsDateShortDate = moPdfReportData.Formatting.GetShortDate(new LocalDate(loLocalDateTime.Year, loLocalDateTime.Month, loLocalDateTime.Day));

            AddLabelToRectangle(poPageCanvas, TimelineTimeXAxisRect, poChartData.Date.ToString("ddd", moPdfReportData.CurrentCulture), lsDateShortDate);
            DrawTimeLineChartXAxisLabels(poPageCanvas, parrXTimeAxisLabels, FirstNumberOffset, LastNumberOffset);
        }

        /// <summary>
        /// Stacks the rows of one chart from the top of poRefRect: times of day (14), hour axis, BG
        /// or CGM, carbs, bolus, basal (20), exercise and summary. BG and CGM rectangles are both
        /// computed from the axis, and carbs attaches below whichever is active, so everything
        /// beneath moves down by 36 in CGM mode. Example: an axis bottom of 100 gives BG 101 to
        /// 114.75 and carbs 115.5 to 129.5.
        /// </summary>
        private void IntializeBasicRectangles(SKRect poRefRect)
        {
            TimeLineTimesOfDay = new SKRect(poRefRect.Left, poRefRect.Top, poRefRect.Right, poRefRect.Top + GridLineRegularHeight);

            TimelineTimeXAxisRect = InitializeTimeLineRect(TimeLineTimesOfDay, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthNormal);
            BgRect = InitializeTimeLineRect(TimelineTimeXAxisRect, GridLineRegularHeight, GridLinestrokeWidthBold, GridLinestrokeWidthNormal);
            CgmRect = InitializeTimeLineRect(TimelineTimeXAxisRect, CGM_GRAPH_HEIGHT, GridLinestrokeWidthBold, GridLinestrokeWidthNormal);

            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                CarbsRect = InitializeTimeLineRect(CgmRect, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthNormal);
            }
            else
            {
                CarbsRect = InitializeTimeLineRect(BgRect, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthNormal);
            }

            BolusRect = InitializeTimeLineRect(CarbsRect, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthNormal);
            BasalRect = InitializeTimeLineRect(BolusRect, GridLineExtendedHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthNormal);
            ExcerciseRect = InitializeTimeLineRect(BasalRect, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthBold);
            TimeLineSummary = InitializeTimeLineRect(ExcerciseRect, GridLineRegularHeight, GridLinestrokeWidthNormal, GridLinestrokeWidthBold);
        }

        /// <summary>
        /// Returns the row below poReferenceRect: its top one upper stroke width below the
        /// reference bottom, its bottom at pfHeight plus the lower stroke width below it, leaving
        /// room for a separator line between rows.
        /// </summary>
        private SKRect InitializeTimeLineRect(SKRect poReferenceRect, float pfHeight, float pfStrokeWidthUpperDelimiter, float pfStrokeWidthLowerDelimiter)
        {
            return new SKRect(poReferenceRect.Left, poReferenceRect.Bottom + pfStrokeWidthUpperDelimiter, poReferenceRect.Right, poReferenceRect.Bottom + pfHeight + pfStrokeWidthLowerDelimiter);
        }

        /// <summary>
        /// Estimated marker area height for layout: lines at 2 label blocks per entry, times 14. An
        /// empty dictionary still gives 14, one line.
        /// </summary>
        private int GetMarkerAreaHeight(Dictionary<string, ISet<cImageData>> pcolMarkes)
        {
            SKRect lo = TimeLineChartMarker.AsSkRect();
            int maxSpaceBlocksPerLine = GetMaxSpaceBlocksPerLine(pcolMarkes);
            return (int)(GetNumberOfMarkerLines(pcolMarkes, maxSpaceBlocksPerLine) * lo.Height);
        }

        /// <summary>
        /// Blocks per line from the marker column start to the chart's right edge, on the chart
        /// template rather than a specific entry's layout.
        /// </summary>
        private int GetMaxSpaceBlocksPerLine(Dictionary<string, ISet<cImageData>> pcolMarkers)
        {
            SKRect loDrawRect = TimeLineChart.AsSkRect();
            SKRect loMarkerChart = TimeLineChartMarker.AsSkRect();
            return CalculateMaxSpaceBlocksPerLine(loDrawRect.Left + loMarkerChart.Left, loDrawRect.Right, pcolMarkers);
        }

        private int GetNumberOfMarkerLines(Dictionary<string, ISet<cImageData>> pcolMarkers, int piMaxSpaceBlocksPerLine)
        {
            return CalculateMarkerLinesCount(pcolMarkers, piMaxSpaceBlocksPerLine, 2);
        }

        /// <summary>
        /// Lines needed when each entry reserves pdMarkerIndexLabelSpace blocks for its label; at
        /// least 1. Example: entries with 2, 2 and 1 markers, label space 2 and 4 blocks per line
        /// give (5 + 6) / 4 = 2.75, so 3 lines.
        /// </summary>
        internal static int CalculateMarkerLinesCount(Dictionary<string, ISet<cImageData>> pcolMarkersToBePrinted, int piMaxMarkersPerLine, double pdMarkerIndexLabelSpace)
        {
            int liMarkerLinesCount = (int)Math.Ceiling((pcolMarkersToBePrinted.Values.Sum(val => val.Count) + pcolMarkersToBePrinted.Count * pdMarkerIndexLabelSpace) / piMaxMarkersPerLine);
            if (liMarkerLinesCount <= 0)
            {
                return 1;
            }

            return liMarkerLinesCount;
        }

        /// <summary>
        /// Writes two label parts in the left column: the first in bold starting 2 points in, the
        /// second in the regular font 4 points after the first part's measured width. Both paths
        /// end at FirstNumberOffset.
        /// </summary>
        internal void AddLabelToRectangle(SKCanvas poPageCanvas, SKRect poRect, string ptLabelPart1, string ptLabelPart2)
        {
            SKPaint loLabelBoldPaint = eFont.TimeLineDataLabelBoldFont.GetFont();
            SKPaint loLabelRegularPaint = eFont.TimeLineDataLabelNormalFont.GetFont();

            SKPath loTextPath = new SKPath();
            loTextPath.MoveTo(poRect.Left + 2, GetRectangleMiddleForText(poRect, loLabelBoldPaint));
            loTextPath.LineTo(poRect.Left + FirstNumberOffset, GetRectangleMiddleForText(poRect, loLabelBoldPaint));

            poPageCanvas.DrawTextOnPath(ptLabelPart1, loTextPath, 0, 0, loLabelBoldPaint);

            loTextPath = new SKPath();
            loTextPath.MoveTo(poRect.Left + loLabelBoldPaint.MeasureText(ptLabelPart1) + 4, GetRectangleMiddleForText(poRect, loLabelRegularPaint));
            loTextPath.LineTo(poRect.Left + FirstNumberOffset, GetRectangleMiddleForText(poRect, loLabelRegularPaint));

            poPageCanvas.DrawTextOnPath(ptLabelPart2, loTextPath, 0, 0, loLabelRegularPaint);
        }

        /// <summary>
        /// Baseline that centres text of the paint's size in the rectangle: the middle plus half
        /// the text size. Example: a rectangle from 100 to 114 at size 8 gives 111.
        /// </summary>
        internal static float GetRectangleMiddleForText(SKRect poBasicRect, SKPaint poPaint)
        {
            return poBasicRect.Bottom - poBasicRect.Height / 2 + poPaint.TextSize / 2;
        }

        /// <summary>
        /// Writes the hour labels along the axis row. The space between the two offsets is split
        /// into as many slots as there are labels, and label i is centred on the left edge of slot
        /// i, the same edges DrawRectangleAsGrid uses for its stripes. Example: a 500-point row
        /// gives (500 − 86) / 25 = 16.56 per hour.
        /// </summary>
        private void DrawTimeLineChartXAxisLabels(SKCanvas poPageCanvas, int[] parrXAxisValueLabels, float poFirstNumberOffset, float poLastNumberOffset)
        {
            SKPaint loTextPaint = eFont.TimeLineAxisLabel.GetFont();

            float lfPixelsPerHour = (float)(TimelineTimeXAxisRect.Width - poFirstNumberOffset - poLastNumberOffset) / parrXAxisValueLabels.Length;

            float lfFirstNumberWidthOffset = loTextPaint.MeasureText(parrXAxisValueLabels[0].ToString());

            SKPath loTextPath = new SKPath();
            // The path starts half the first label's width left of the first slot edge, so offsets
            // along it are measured from there.
            loTextPath.MoveTo(new SKPoint(TimelineTimeXAxisRect.Left + poFirstNumberOffset - (lfFirstNumberWidthOffset / 2), TimelineTimeXAxisRect.Bottom - TimelineTimeXAxisRect.Height / 2 + loTextPaint.TextSize / 2));
            loTextPath.LineTo(new SKPoint(TimelineTimeXAxisRect.Right - poLastNumberOffset, TimelineTimeXAxisRect.Bottom - TimelineTimeXAxisRect.Height / 2 + loTextPaint.TextSize / 2));

            float lfXOffset = 0;

            poPageCanvas.DrawTextOnPath(parrXAxisValueLabels[0].ToString(), loTextPath, lfXOffset, 0, loTextPaint);
            for (int i = 0; i < parrXAxisValueLabels.Length; i++)
            {
                float lfLabelOffset = loTextPaint.MeasureText(parrXAxisValueLabels[i].ToString());

                // Corrects for the path's start and half this label's width, so the label centre
                // lands at FirstNumberOffset + i × slot width.
                lfXOffset = lfPixelsPerHour * i - lfLabelOffset / 2 + lfFirstNumberWidthOffset / 2;
                poPageCanvas.DrawTextOnPath(parrXAxisValueLabels[i].ToString(), loTextPath, lfXOffset, 0, loTextPaint);
            }
        }

        /// <summary>
        /// Draws the stripes, separators and row labels of one chart. The glucose row is the CGM
        /// row in CGM mode and the BG row otherwise. The bolus icon is the pen one for MDI and the
        /// pump one for any other therapy; the basal icon is the pump one for CSII and the pen one
        /// for any other.
        /// </summary>
        private void DrawGridWithLabels(SKCanvas poPageCanvas, int piXTimeAxisLabelsCount, eDiabetesTherapyType peTherapyType)
        {
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                DrawRectangleAsGrid(poPageCanvas, CgmRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);
            }
            else
            {
                DrawRectangleAsGrid(poPageCanvas, BgRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);
            }

            DrawRectangleAsGrid(poPageCanvas, CarbsRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);
            DrawRectangleAsGrid(poPageCanvas, BolusRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);
            DrawRectangleAsGrid(poPageCanvas, BasalRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);
            DrawRectangleAsGrid(poPageCanvas, ExcerciseRect, FirstNumberOffset, piXTimeAxisLabelsCount, LastNumberOffset);

            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                DrawSeparationLines(poPageCanvas, CgmRect, GridLinestrokeWidthNormal);
            }
            else
            {
                DrawSeparationLines(poPageCanvas, BgRect, GridLinestrokeWidthNormal);
            }
            DrawSeparationLines(poPageCanvas, CarbsRect, GridLinestrokeWidthNormal);
            DrawSeparationLines(poPageCanvas, BolusRect, GridLinestrokeWidthNormal);
            DrawSeparationLines(poPageCanvas, BasalRect, GridLinestrokeWidthNormal);
            DrawSeparationLines(poPageCanvas, ExcerciseRect, GridLinestrokeWidthBold);
            DrawSeparationLines(poPageCanvas, TimeLineSummary, GridLinestrokeWidthNormal);

            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                AddIconAndLabelToRectangle(poPageCanvas, CgmRect, eImage.TimelineBgLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("TimeLineCgm", moPdfReportData.CurrentCulture));
            }
            else
            {
                AddIconAndLabelToRectangle(poPageCanvas, BgRect, eImage.TimelineBgLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("TimeLineBg", moPdfReportData.CurrentCulture));
            }

            AddIconAndLabelToRectangle(poPageCanvas, CarbsRect, eImage.TimelineCarbsLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("TimeLineCarbs", moPdfReportData.CurrentCulture));
            eImage poBolusIcon = eImage.TimelineBolusPumpLabel;
            if (peTherapyType == eDiabetesTherapyType.MDI)
            {
                poBolusIcon = eImage.TimelineBolusPenLabel;
            }
            AddIconAndLabelToRectangle(poPageCanvas, BolusRect, poBolusIcon.GetImage(), MylifeTranslation.ResourceManager.GetString("Bolus", moPdfReportData.CurrentCulture));

            cImageData poBasalIcon;
            if (peTherapyType == eDiabetesTherapyType.CSII)
            {
                poBasalIcon = eImage.TimelineBasalLabel.GetImage();
            }
            else
            {
                poBasalIcon = eImage.TimelineBasalPenLabel.GetImage();
            }
            AddIconAndLabelToRectangle(poPageCanvas, BasalRect, poBasalIcon, MylifeTranslation.ResourceManager.GetString("Basal", moPdfReportData.CurrentCulture));
            AddIconAndLabelToRectangle(poPageCanvas, ExcerciseRect, eImage.TimelineExerciseLabel.GetImage(), MylifeTranslation.ResourceManager.GetString("Exercise", moPdfReportData.CurrentCulture));
        }

        /// <summary>
        /// Draws an optional icon 2 points from the row's left, vertically centred, and the label
        /// 14 points further right, ending at the left column's edge. No icon is drawn when poIcon
        /// or its bitmap is null.
        /// </summary>
        internal void AddIconAndLabelToRectangle(SKCanvas poPageCanvas, SKRect poBasicRect, cImageData poIcon, string ptLabel)
        {
            using (SKPaint loTextPaint = eFont.TimeLineDataLabelNormalFont.GetFont())
            {
                if (poIcon?.Image != null)
                {
                    poPageCanvas.DrawBitmap(poIcon.Image, new SKRect
                    {
                        Left = poBasicRect.Left + 2,
                        Top = poBasicRect.Top + poBasicRect.Height / 2 - poIcon.ImageSize.Height / 2,
                        Right = poBasicRect.Left + 2 + poIcon.ImageSize.Width,
                        Bottom = poBasicRect.Bottom - poBasicRect.Height / 2 + poIcon.ImageSize.Height / 2
                    });
                }

                SKPath loTextPath = new SKPath();
                loTextPath.MoveTo(poBasicRect.Left + 2 + GridLineRegularHeight, GetRectangleMiddleForText(poBasicRect, loTextPaint));
                loTextPath.LineTo(poBasicRect.Left + FirstNumberOffset, GetRectangleMiddleForText(poBasicRect, loTextPaint));
                poPageCanvas.DrawTextOnPath(ptLabel, loTextPath, 0, 0, loTextPaint);
            }

        }
        /// <summary>
        /// Fills the hour stripes of one row from FirstNumberOffset to the right edge, alternating
        /// very light grey and white starting with grey. The first count − 1 segments have equal
        /// width; the last runs to the rectangle's right edge, covering the end offset too.
        /// </summary>
        private void DrawRectangleAsGrid(SKCanvas poPageCanvas, SKRect poReferenceRect, float pfStartOffset, int piSegmentCount, float pfEndOffset)
        {
            float lfLeftOffset = poReferenceRect.Left + pfStartOffset;
            float lfSegmentWidth = (poReferenceRect.Width - pfStartOffset - pfEndOffset) / piSegmentCount;
            float lfRightOffset = lfLeftOffset + lfSegmentWidth;

            for (int i = 0; i < piSegmentCount - 1; i++)
            {
                SKRect loSegment = new SKRect(lfLeftOffset, poReferenceRect.Top, lfRightOffset, poReferenceRect.Bottom);
                poPageCanvas.DrawRect(loSegment, new SKPaint { Color = i % 2 == 0 ? eColor.VeryLightGrey.GetColor() : eColor.White.GetColor(), IsStroke = false });

                lfLeftOffset = lfRightOffset;
                lfRightOffset += lfSegmentWidth;
            }

            // The last segment's colour continues the pattern: with 25 segments it is index 24, so
            // grey.
            SKRect loSegment2 = new SKRect(lfLeftOffset, poReferenceRect.Top, poReferenceRect.Right, poReferenceRect.Bottom);
            poPageCanvas.DrawRect(loSegment2, new SKPaint { Color = piSegmentCount % 2 == 0 ? eColor.White.GetColor() : eColor.VeryLightGrey.GetColor(), IsStroke = false });
        }

        /// <summary>
        /// Static twin of CalcMaxSpaceBlocksPerLine used by the layout estimates; same rule and the
        /// same fallback of 25 when no icon can be read.
        /// </summary>
        internal static int CalculateMaxSpaceBlocksPerLine(float pfMarkerAreaLeft, float pfMarkerAreaRight, Dictionary<string, ISet<cImageData>> pfMarkersToBePrinted)
        {
            try
            {
                cImageData marker = pfMarkersToBePrinted.First().Value.First();
                float lfFreeSpaceForMarkerLine = pfMarkerAreaRight - pfMarkerAreaLeft;
                float lfSpaceBlockSize = marker.ImageSize.Width;
                return (int)Math.Floor(lfFreeSpaceForMarkerLine / lfSpaceBlockSize);
            }
            catch (Exception)
            {
                return HoursOfDayLabelCount;
            }
        }
        /// <summary>
        /// Draws a light grey line under a row; the line is centred half a stroke below the bottom
        /// edge, so its whole width lies below the row.
        /// </summary>
        internal void DrawSeparationLines(SKCanvas poPageCanvas, SKRect poReferenceRec, float pfStrokeWidth)
        {
            SKPaint loLinePaint = new SKPaint { IsAntialias = true, Color = eColor.LightGrey.GetColor(), StrokeWidth = pfStrokeWidth };
            poPageCanvas.DrawLine(poReferenceRec.Left, poReferenceRec.Bottom + loLinePaint.StrokeWidth / 2, poReferenceRec.Right, poReferenceRec.Bottom + loLinePaint.StrokeWidth / 2, loLinePaint);
        }

        /// <summary>
        /// Draws the single BG values in the BG row and the daily average at the row's sum
        /// position.
        /// </summary>
        private void DrawBgValues(SKCanvas poPageCanvas, cChartDataTimeLine poEventsForOneDay, CultureInfo poCulture)
        {
            cTimeLineValueDrawerBg.DrawValueToRectangle(poPageCanvas, BgRect, poEventsForOneDay.PrintableBgValues, cTimeLineValueDrawer.PrintBg(poCulture, moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit), moPdfReportData.Patient.PatientProfile, moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit);
            cTimeLineValueDrawerBg.DrawSum(poPageCanvas, BgRect, cTimeLineValueDrawer.PrintBg(poCulture, moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit), poEventsForOneDay.PrintableBgValues.DailyAverage);
        }

        /// <summary>
        /// Maps a mg/dL value linearly onto the CGM row: 0 at the bottom, pfMaxMgDl at pfDrawHeight
        /// above it. Example: 300 of 600 with a 49.75-point height lands 24.875 above the bottom;
        /// values above the maximum go past the row top.
        /// </summary>
        internal float GetYCoordinateForMgDlValue(float pfValueInMgDl, float pfMaxMgDl, float pfDrawHeight)
        {
            return CgmRect.Bottom - (pfValueInMgDl / pfMaxMgDl * pfDrawHeight);
        }

        /// <summary>
        /// Draws the target range band and each CGM curve of the day as a connected black line.
        /// Time maps linearly from FirstNumberOffset across 24 hours to 41 points before the right
        /// edge; values use a fixed 600 mg/dL scale whatever the user's glucose unit.
        /// </summary>
        private void DrawCgmSeriesForDay(SKCanvas poPageCanvas, cChartDataTimeLine poEventsForOneDay, CultureInfo poCulture)
        {
            float cgmGraphNearestNumberOffset = 41f;

            float lfXMin = CgmRect.Left + FirstNumberOffset;
            float lfXMax = CgmRect.Right - cgmGraphNearestNumberOffset;

            float lfCgmMaxMgDl = 600;
            float lfDrawWidth = CgmRect.Right - CgmRect.Left - FirstNumberOffset - cgmGraphNearestNumberOffset;
            float lfDrawHeight = CgmRect.Bottom - CgmRect.Top;

            var loPaint = new SKPaint();
            loPaint.Color = SKColors.Black;
            loPaint.Style = SKPaintStyle.Stroke;
            loPaint.StrokeWidth = 1;

            float lfCgmTargetUpper = (float)moPdfReportData.Patient.PatientProfile.GlucoseTargetUpper.AsMgDl;
            float lfCgmTargetLower = (float)moPdfReportData.Patient.PatientProfile.GlucoseTargetLower.AsMgDl;

            float lfCgmTargetUpperY = GetYCoordinateForMgDlValue(lfCgmTargetUpper, lfCgmMaxMgDl, lfDrawHeight);
            float lfCgmTargetLowerY = GetYCoordinateForMgDlValue(lfCgmTargetLower, lfCgmMaxMgDl, lfDrawHeight);

            // The upper target gives the smaller y, so it is passed as the band's top.
            DrawTargetRangeStripeIteratingRectangles(poPageCanvas, lfXMin, lfXMax, lfCgmTargetUpperY, lfCgmTargetLowerY);

            foreach (List<cValueDataCgm> loCgmValuesOneCurve in poEventsForOneDay.CgmDrawingData)
            {
                var poPoints = new SKPoint[loCgmValuesOneCurve.Count];

                for (int i = 0; i < loCgmValuesOneCurve.Count; i++)
                {
                    var loTime = moPdfReportData.DatetimeService.InstantToDateTime(loCgmValuesOneCurve[i].Time);
                    // Only the time of day is used: ticks since midnight over the ticks in 24
                    // hours give the fraction of the draw width.
                    var ldtDrawingHelper = System.TimeSpan.FromTicks(loTime.TimeOfDay.Ticks);
                    var ldtTwentyFour = new System.TimeSpan(0, 24, 0, 0, 0);
                    // Example: a reading at 06:00 lands a quarter of the draw width past lfXMin.
                    float lxCoordinate = lfXMin + ((float)ldtDrawingHelper.Ticks / ldtTwentyFour.Ticks) * lfDrawWidth;

                    float loMgDlValue = (float)loCgmValuesOneCurve[i].CgmValue.AsMgDl;
                    float lyCoordinate = GetYCoordinateForMgDlValue(loMgDlValue, lfCgmMaxMgDl, lfDrawHeight);
                    var poPoint = new SKPoint(lxCoordinate, lyCoordinate);
                    poPoints[i] = poPoint;
                }

                // Polygon mode joins consecutive points, so separate curves stay unconnected.
                poPageCanvas.DrawPoints(SKPointMode.Polygon, poPoints, loPaint);
            }
        }

        /// <summary>
        /// Fills the band between the two target lines with 24 equal hourly strips in two
        /// alternating shades.
        /// </summary>
        private void DrawTargetRangeStripeIteratingRectangles(SKCanvas poPageCanvas, float pfXMin, float pfXMax, float pfYMin, float pfYMax)
        {
            var loPaint1 = new SKPaint { Color = new SKColor(218, 231, 154), Style = SKPaintStyle.Fill };
            var loPaint2 = new SKPaint { Color = new SKColor(213, 226, 151), Style = SKPaintStyle.Fill };
            float i, j;

            for (int k = 0; k < 24; k++)
            {
                bool lbUseLightColor = k % 2 == 0;
                i = pfXMin + k * (pfXMax - pfXMin) / 24;
                j = pfXMin + (k + 1) * (pfXMax - pfXMin) / 24;
                var loRect = new SKRect(i, pfYMin, j, pfYMax);
                poPageCanvas.DrawRect(loRect, lbUseLightColor ? loPaint2 : loPaint1);
            }
        }

        private void DrawCarbValues(SKCanvas poPageCanvas, cChartDataTimeLine poChartData, CultureInfo poCulture)
        {
            cTimeLineValueDrawerGeneral.DrawValueToRectangle(poPageCanvas, CarbsRect, poChartData.PrintableCarbValues, cTimeLineValueDrawer.PrintCarbSum(poCulture));
            cTimeLineValueDrawerGeneral.DrawSum(poPageCanvas, CarbsRect, cTimeLineValueDrawer.PrintCarbSum(poCulture), poChartData.PrintableCarbValues.Sum);
        }

        private void DrawBolusValues(SKCanvas poPageCanvas, cChartDataTimeLine poDaySortModel, CultureInfo poCulture)
        {
            cTimeLineValueDrawerGeneral.DrawValueToRectangle(poPageCanvas, BolusRect, poDaySortModel.PrintableBolusValues, cTimeLineValueDrawer.PrintBolusOrBasal(poCulture));
            cTimeLineValueDrawerGeneral.DrawSum(poPageCanvas, BolusRect, cTimeLineValueDrawer.PrintBolusOrBasal(poCulture), poDaySortModel.PrintableBolusValues.Sum);
        }

        private void DrawBasal(SKCanvas poPageCanvas, cChartDataTimeLine poChartData, CultureInfo poCulture)
        {
            CreateBasalGraph(poPageCanvas, BasalRect, poChartData.PrintablePumpBasalValues.Values, cTimeLineValueDrawer.PrintBasal(poCulture));
            cTimeLineValueDrawerGeneral.WriteBasalGraphSum(poPageCanvas, BasalRect, poChartData.PrintablePumpBasalValues.Sum, cTimeLineValueDrawer.PrintBasalSum(poCulture));
        }

        /// <summary>
        /// Draws the pump basal step graph inside the basal row. Entries are read by keys 0 to
        /// Count − 1, so the keys must run contiguously from 0. Each entry's horizontal line runs
        /// from its own time to the x of the entry before it, and the first entry's runs to the
        /// right edge, so the graph is built right to left. Temporary rates are pink and others
        /// purple.
        /// </summary>
        private void CreateBasalGraph(SKCanvas poPageCanvas, SKRect poBasalRect, Dictionary<int, cPrintableValue<cBasalrateValue>> poBasalData, Func<decimal?, string> poBasalValuePrinter)
        {
            // Inset 0.5 top and bottom; the horizontal range runs from FirstNumberOffset to 41
            // points before the right edge.
            SKRect loBasalTimelineRect = new SKRect() { Bottom = poBasalRect.Bottom - 0.5f, Left = poBasalRect.Left + FirstNumberOffset, Right = poBasalRect.Right - 41f, Top = poBasalRect.Top + 0.5f };

            using (SKPaint loBasalLinePaint = new SKPaint() { IsAntialias = true, Color = eColor.Purple.GetColor(), StrokeWidth = 1, StrokeCap = SKStrokeCap.Round })
            {
                float lfX0Axis = 0;
                float lfX1Axis = 0;
                float lfYAxis = 0;
                float lfPreviousYAxis = 0;
                float lfSplitYAxis = -1;

                // Scale top: 1.1 × the day's highest rate, or 0 when every rate is null.
                decimal pdCurrentDayBasalMax = (poBasalData.Values.Max(elem => elem.Value.Value) ?? 0) * 1.1m;

                // Hours that hold more than one entry; text placement below uses them.
                var limitedHoursSplittingList = poBasalData.GroupBy(bv => bv.Value.Timestamp.Hour).Where(g => g.Count() > 1).Select(g => g.Key).ToList();

                int lfHourBefore = -1;
                for (int i = 0; i < poBasalData.Count; i++)
                {
                    // The colour is set per entry, which also undoes the pink set for a temporary
                    // connector in the previous round.
                    loBasalLinePaint.Color = poBasalData[i].Value.Temporary ? eColor.Pink.GetColor() : eColor.Purple.GetColor();

                    // True when this and the previous rate are both null; such intervals get no
                    // connector.
                    bool lbIsNullValueInterval = false;
                    if (i != 0)
                    {
                        lbIsNullValueInterval = poBasalData[i].Value.Value == null && poBasalData[i - 1].Value.Value == null;
                    }

                    // The first entry's text bounds run from its x to the right edge, like its
                    // line.
                    if (i == 0)
                    {
                        lfX0Axis = DrawFirstBasalLine(poPageCanvas, lfX0Axis, loBasalTimelineRect, poBasalData[i].Timestamp, poBasalData[i].Value, loBasalLinePaint, ref lfX1Axis, ref lfYAxis, pdCurrentDayBasalMax);
                        string lsBasalIndex = (poBasalData[i].NotesIndex > 0 ? poBasalData[i].NotesIndex.ToString() : "");

                        // The rate text is shown only for entries with a NotesIndex of −1 or
                        // lower; otherwise the printer receives null.
                        decimal? ldFormatedCurrentBasalValue = poBasalData[i].NotesIndex <= -1 ? poBasalData[i].Value.Value : null;
                        DrawFirstBasalLineText(poPageCanvas, loBasalTimelineRect, lfYAxis, lfX0Axis, poBasalValuePrinter(ldFormatedCurrentBasalValue), lsBasalIndex);

                        lfPreviousYAxis = lfYAxis;
                    }

                    if (i > 0)
                    {
                        bool lbIsPreviousBasalTemporary = poBasalData[i - 1].Value.Temporary;

                        lfX0Axis = DrawAllOtherBasalLines(poPageCanvas, lfX0Axis, loBasalTimelineRect, poBasalData[i].Timestamp, poBasalData[i].Value, lfX1Axis, loBasalLinePaint, lfPreviousYAxis, ref lfYAxis, lbIsPreviousBasalTemporary, pdCurrentDayBasalMax, lbIsNullValueInterval);
                        string lsBasalIndex = (poBasalData[i].NotesIndex > 0 ? poBasalData[i].NotesIndex.ToString() : string.Empty);

                        decimal? ldFormatedCurrentBasalValue = poBasalData[i].NotesIndex <= -1 ? poBasalData[i].Value.Value : null;
                        // On the first entry met for an hour with several entries, the x of the
                        // entry before it is remembered; the next indexed text is centred between
                        // its own x and that remembered x instead of the previous entry's x.
                        if (limitedHoursSplittingList.Contains(poBasalData[i].Timestamp.Hour))
                        {
                            if (lfHourBefore != poBasalData[i].Timestamp.Hour)
                            {
                                lfSplitYAxis = lfX1Axis;
                                lfHourBefore = poBasalData[i].Timestamp.Hour;
                            }
                        }

                        if (string.IsNullOrEmpty(lsBasalIndex))
                        {
                            DrawAllOtherBasalLineText(poPageCanvas, loBasalTimelineRect, lfYAxis, lfX0Axis, lfX1Axis, poBasalValuePrinter(ldFormatedCurrentBasalValue), lsBasalIndex);
                        }
                        else
                        {
                            // Falls back to the previous entry's x when nothing was remembered,
                            // then clears the remembered value.
                            lfSplitYAxis = lfSplitYAxis > -1 ? lfSplitYAxis : lfX1Axis;
                            DrawAllOtherBasalLineText(poPageCanvas, loBasalTimelineRect, lfYAxis, lfX0Axis, lfSplitYAxis, poBasalValuePrinter(ldFormatedCurrentBasalValue), lsBasalIndex);
                            lfSplitYAxis = -1; // reset split y coordinate
                        }
                    }

                    // This entry's x becomes the far end of the next entry's line.
                    lfX1Axis = lfX0Axis;

                    lfPreviousYAxis = lfYAxis;
                }
            }
        }

        /// <summary>
        /// Draws one later basal segment: its horizontal line from its own x to the previous
        /// entry's x at its level, red when the rate is above the scale top or negative, then,
        /// unless both rates are null, a vertical connector at the previous x between the previous
        /// and current levels, drawn again in pink when the previous rate was temporary. Returns
        /// this entry's x.
        /// </summary>
        private float DrawAllOtherBasalLines(SKCanvas poPageCanvas, float pfX0AxisPostion, SKRect poBasalTimelineRect, DateTime pdtBasalTimeStamp, cBasalrateValue poCurrentBasalValue, float pfX1AxisPostion, SKPaint poBasalLinePaint, float pfPreviousYAxisPostion, ref float pfYAxisPostion, bool pbIsPreviousBasalTemporary, decimal pdCurrentDayBasalMax, bool pbIsConsecutiveNull)
        {
            decimal pdBasalMax = pdCurrentDayBasalMax;
            SKPaint loBasalLineOnMaxPaint = new SKPaint { IsAntialias = true, Color = eColor.Red.GetColor(), StrokeWidth = GridLinestrokeWidthBold, StrokeCap = SKStrokeCap.Round };
            pfX0AxisPostion = CalculateBasalLineCoordinates(poBasalTimelineRect, pdtBasalTimeStamp, poCurrentBasalValue, out pfYAxisPostion, pdBasalMax, 1440, 0);
            if (poCurrentBasalValue.Value != null)
            {
                poPageCanvas.DrawLine(poBasalTimelineRect.Left + pfX0AxisPostion, poBasalTimelineRect.Bottom - pfYAxisPostion, poBasalTimelineRect.Left + pfX1AxisPostion, poBasalTimelineRect.Bottom - pfYAxisPostion, poCurrentBasalValue.Value > pdBasalMax || poCurrentBasalValue.Value < 0 ? loBasalLineOnMaxPaint : poBasalLinePaint);
            }

            if (!pbIsConsecutiveNull)
            {
                poPageCanvas.DrawLine(poBasalTimelineRect.Left + pfX1AxisPostion, poBasalTimelineRect.Bottom - pfYAxisPostion, poBasalTimelineRect.Left + pfX1AxisPostion, poBasalTimelineRect.Bottom - pfPreviousYAxisPostion, poBasalLinePaint);
            }

            if (pbIsPreviousBasalTemporary && !pbIsConsecutiveNull)
            {
                poBasalLinePaint.Color = eColor.Pink.GetColor();
                poPageCanvas.DrawLine(poBasalTimelineRect.Left + pfX1AxisPostion, poBasalTimelineRect.Bottom - pfYAxisPostion, poBasalTimelineRect.Left + pfX1AxisPostion, poBasalTimelineRect.Bottom - pfPreviousYAxisPostion, poBasalLinePaint);
            }
            return pfX0AxisPostion;
        }

        private void DrawFirstBasalLineText(SKCanvas poPageCanvas, SKRect poBasalTimelineRect, float pfYAxisPostion, float pfX0AxisPostion, string ptFormatedCurrentBasalValue, string ptBasalNotesIndex)
        {
            SKRect loTextBoundsRec = new SKRect() { Bottom = poBasalTimelineRect.Bottom - pfYAxisPostion, Left = poBasalTimelineRect.Left + pfX0AxisPostion, Right = poBasalTimelineRect.Right, Top = poBasalTimelineRect.Top };

            DrawsBasalText(poPageCanvas, ptFormatedCurrentBasalValue, loTextBoundsRec, ptBasalNotesIndex);
        }

        /// <summary>
        /// Returns the x of a timestamp and outputs the line height for a rate. x is the width over
        /// piMinsInDay times minutes since midnight; height is the row height over the scale top
        /// rounded up, times the rate; zero and null rates give piBasalMinValue. Example: a
        /// 19-point row, highest rate 2.0 (scale 2.2, rounded to 3), 06:30 gives x = width × 390 /
        /// 1440, and a rate of 2.0 sits 12.67 above the bottom.
        /// </summary>
        private static float CalculateBasalLineCoordinates(SKRect poBasalTimelineRect, DateTime pdtBasalTimeStamp, cBasalrateValue poCurrentBasalValue, out float pfYAxisPostion, decimal pdBasalMax, int piMinsInDay, int piBasalMinValue)
        {
            float lfXAxisPostion = (poBasalTimelineRect.Width / piMinsInDay * (pdtBasalTimeStamp.Hour * 60 + pdtBasalTimeStamp.Minute));
            if (poCurrentBasalValue.Value != null)
            {
                pfYAxisPostion = poCurrentBasalValue.Value != 0 ? (poBasalTimelineRect.Height / (float)Math.Ceiling(pdBasalMax)) * (float)poCurrentBasalValue.Value.Value : piBasalMinValue;
            }
            else
            {
                pfYAxisPostion = piBasalMinValue;
            }

            return lfXAxisPostion;
        }

        /// <summary>
        /// Draws the first entry's line from its time to the right edge at its level; a null rate
        /// draws nothing. Returns the entry's x.
        /// </summary>
        private float DrawFirstBasalLine(SKCanvas poPageCanvas, float lfX0AxisPostion, SKRect poBasalTimelineRect, DateTime pdtBasalTimeStamp, cBasalrateValue poCurrentBasalValue, SKPaint poBasalLinePaint, ref float pfX1AxisPostion, ref float pfYAxisPostion, decimal pdCurrentDayBasalMax)
        {
            decimal pdBasalMax = pdCurrentDayBasalMax;
            SKPaint loBasalLineOnMaxPaint = new SKPaint { IsAntialias = true, Color = eColor.Red.GetColor(), StrokeWidth = GridLinestrokeWidthBold, StrokeCap = SKStrokeCap.Round };
            lfX0AxisPostion = CalculateBasalLineCoordinates(poBasalTimelineRect, pdtBasalTimeStamp, poCurrentBasalValue, out pfYAxisPostion, pdBasalMax, 1440, 0);
            if (poCurrentBasalValue.Value != null)
            {
                poPageCanvas.DrawLine(poBasalTimelineRect.Left + lfX0AxisPostion, poBasalTimelineRect.Bottom - pfYAxisPostion, poBasalTimelineRect.Right, poBasalTimelineRect.Bottom - pfYAxisPostion, poCurrentBasalValue.Value > pdBasalMax || poCurrentBasalValue.Value < 0 ? loBasalLineOnMaxPaint : poBasalLinePaint);
            }

            return lfX0AxisPostion;
        }

        /// <summary>
        /// Text bounds span from this entry's x to the given end x, from the row top down to the
        /// line's level.
        /// </summary>
        private void DrawAllOtherBasalLineText(SKCanvas poPageCanvas, SKRect poBasalTimelineRect, float pfYAxisPostion, float pfX0AxisPostion, float pfX1AxisPostion, string ptFormatedCurrentBasalValue, string ptBasalNotesIndex)
        {
            SKRect loTextBoundsRec = new SKRect() { Bottom = poBasalTimelineRect.Bottom - pfYAxisPostion, Left = poBasalTimelineRect.Left + pfX0AxisPostion, Right = poBasalTimelineRect.Left + pfX1AxisPostion, Top = poBasalTimelineRect.Top };

            DrawsBasalText(poPageCanvas, ptFormatedCurrentBasalValue, loTextBoundsRec, ptBasalNotesIndex);
        }

        /// <summary>
        /// Writes a basal rate with its optional note index, the pair centred on the middle of the
        /// bounds. When the text is shorter than the space between the line and the row top, it
        /// goes 2 points above the line; otherwise 8 points below it. The index follows the rate
        /// directly, raised by 3 points.
        /// </summary>
        private void DrawsBasalText(SKCanvas poPageCanvas, string ptFormattedCurrentBasalValue, SKRect poBounds, string ptBasalNotesIndex)
        {
            SKRect loCurrentBasalValueTextBounds = new SKRect();
            SKRect loIndexValueTextBounds = new SKRect();
            int fiAdjustBasalValuex = 3;
            SKPaint poPaint = eFont.TimeLineDataLabelNormalFont.GetFont();
            SKPaint poIndexPaint = eFont.TimeLineIndex.GetFont();

            bool lbIsBasalNotesIndexNotNull = !string.IsNullOrEmpty(ptBasalNotesIndex);

            poIndexPaint.MeasureText(ptBasalNotesIndex, ref loIndexValueTextBounds);
            poPaint.MeasureText(ptFormattedCurrentBasalValue, ref loCurrentBasalValueTextBounds);

            // Half the combined width of rate and index, so subtracting it from the middle gives
            // the pair's left edge.
            float lfWidthHalvesBasalValue = (((loCurrentBasalValueTextBounds.Width) + (lbIsBasalNotesIndexNotNull ? (poIndexPaint.MeasureText(ptBasalNotesIndex)) : 0)) / 2);
            // Start of the index relative to the middle: (rate width − index width) / 2, which
            // equals the pair's left edge plus the rate width.
            float widthHalvesNotesIndex = ((loCurrentBasalValueTextBounds.Width) - (lbIsBasalNotesIndexNotNull ? (poIndexPaint.MeasureText(ptBasalNotesIndex)) : 0)) / 2;

            float lfLeftAxisPositionForBasalValue = poBounds.MidX - lfWidthHalvesBasalValue;

            SKPath loTextPath = new SKPath();

            if (loCurrentBasalValueTextBounds.Height < (poBounds.Bottom - poBounds.Top))
            {
                // Y Axis Position detects to print above the tick or below
                loTextPath.MoveTo(lfLeftAxisPositionForBasalValue, poBounds.Bottom - 2);
                loTextPath.LineTo(lfLeftAxisPositionForBasalValue + loCurrentBasalValueTextBounds.Width, poBounds.Bottom - 2);
                poPageCanvas.DrawTextOnPath(ptFormattedCurrentBasalValue, loTextPath, 0, 0, poPaint);
                if (lbIsBasalNotesIndexNotNull)
                {
                    SKPath textPathsIndex = new SKPath();
                    textPathsIndex.MoveTo(poBounds.MidX + widthHalvesNotesIndex, poBounds.Bottom - 2 - fiAdjustBasalValuex);
                    textPathsIndex.LineTo(poBounds.MidX + widthHalvesNotesIndex + loIndexValueTextBounds.Width, poBounds.Bottom - 2 - fiAdjustBasalValuex);
                    poPageCanvas.DrawTextOnPath(ptBasalNotesIndex, textPathsIndex, 0, 0, poIndexPaint);
                }
            }
            else
            {
                // Y Axis Position detects to print above the tick or below
                loTextPath.MoveTo(lfLeftAxisPositionForBasalValue, poBounds.Bottom + 8);
                loTextPath.LineTo(lfLeftAxisPositionForBasalValue + loCurrentBasalValueTextBounds.Width, poBounds.Bottom + 8);
                poPageCanvas.DrawTextOnPath(ptFormattedCurrentBasalValue, loTextPath, 0, 0, poPaint);
                if (lbIsBasalNotesIndexNotNull)
                {
                    SKPath loLabelPath = new SKPath();
                    loLabelPath.MoveTo(poBounds.MidX + widthHalvesNotesIndex, poBounds.Bottom + 8 - fiAdjustBasalValuex);
                    loLabelPath.LineTo(poBounds.MidX + widthHalvesNotesIndex + loIndexValueTextBounds.Width, poBounds.Bottom + 8 - fiAdjustBasalValuex);
                    poPageCanvas.DrawTextOnPath(ptBasalNotesIndex, loLabelPath, 0, 0, poIndexPaint);
                }
            }
        }

        /// <summary>
        /// Pen basal doses are written as single values in the basal row, with their sum, like
        /// bolus values.
        /// </summary>
        private void DrawPenBasalValues(SKCanvas poPageCanvas, cChartDataTimeLine poChartData, CultureInfo poCulture)
        {
            cTimeLineValueDrawerGeneral.DrawValueToRectangle(poPageCanvas, BasalRect, poChartData.PrintablePenBasalValues, cTimeLineValueDrawer.PrintBolusOrBasal(poCulture));
            cTimeLineValueDrawerGeneral.DrawSum(poPageCanvas, BasalRect, cTimeLineValueDrawer.PrintBolusOrBasal(poCulture), poChartData.PrintablePenBasalValues.Sum);
        }

        /// <summary>
        /// Exercise values and their sum are formatted as durations.
        /// </summary>
        private void DrawExerciseValues(SKCanvas poPageCanvas, cChartDataTimeLine poChartData, CultureInfo poCulture)
        {
            cTimeLineValueDrawerGeneral.DrawValueToRectangle(poPageCanvas, ExcerciseRect, poChartData.PrintableExerciseValues, new Func<decimal, string>(cTimeLineValueDrawer.PrintDuration));
            cTimeLineValueDrawerGeneral.DrawSum(poPageCanvas, ExcerciseRect, new Func<decimal, string>(cTimeLineValueDrawer.PrintDuration), poChartData.PrintableExerciseValues.Sum);
        }

        /// <summary>
        /// Adds each value's note under its NotesIndex and its markers under keys made from
        /// MarkerIndex; values with a MarkerIndex of 0 or below add no markers. For averaged values
        /// marker i gets a letter suffix, so the first is "3A"; otherwise the key is the bare
        /// index. Dictionary.Add throws on a repeated key, so note indexes must be unique within a
        /// day and a non-averaged value can carry at most one marker set.
        /// </summary>
        private void AddNotesAndMarkersWithIndexToDictionary<T>(Dictionary<int, cPrintableValue<T>> pdicPrintableValues, Dictionary<int, string> pdicNotesToBePrinted, Dictionary<string, ISet<cImageData>> pdicMarkersToBePrinted)
        {
            foreach (cPrintableValue<T> value in pdicPrintableValues.Values)
            {
                if (!string.IsNullOrEmpty(value.Note))
                {
                    pdicNotesToBePrinted.Add(value.NotesIndex, value.Note);
                }
                if (value.Markers.Count > 0)
                {
                    if (value.MarkerIndex > 0)
                    {
                        for (int i = 0; i < value.Markers.Count; i++)
                        {
                            // Example Marker index List: 1A 1B 1C 2 3A 3B (two character index needs more space)
                            pdicMarkersToBePrinted.Add(value.MarkerIndex.ToString() + (value.IsAverage ? Convert.ToChar(i + 65).ToString() : ""), value.Markers[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a horizontal path across the rectangle at the baseline that centres text of the
        /// paint's size; both ends use the same y.
        /// </summary>
        internal static SKPath CreateTextPath(SKRect poReferenceRect, SKPaint poValuePaint)
        {
            SKPath textPath = new SKPath();
            float XAxisFromTextPath = poReferenceRect.Left;
            float YAxisFromTextPath = poReferenceRect.Bottom - poReferenceRect.Height / 2 + poValuePaint.TextSize / 2;
            float XAxisToTextPath = poReferenceRect.Right;
            float YAxisToTextPath = GetVerticalCenter(poReferenceRect, poValuePaint);
            textPath.MoveTo(new SKPoint(XAxisFromTextPath, YAxisFromTextPath));
            textPath.LineTo(new SKPoint(XAxisToTextPath, YAxisToTextPath));
            return textPath;
        }

        /// <summary>
        /// Same formula as GetRectangleMiddleForText: the rectangle's middle plus half the text
        /// size.
        /// </summary>
        internal static float GetVerticalCenter(SKRect poReferenceRect, SKPaint poPaint)
        {
            return poReferenceRect.Bottom - poReferenceRect.Height / 2 + poPaint.TextSize / 2;
        }

        /// <summary>
        /// Returns the x, relative to the rectangle's left edge, where text of width pfTextWidth
        /// must start to be centred on a time of day; only the rectangle's width is used. Example:
        /// a 500-point rectangle gives 16.56 per hour, so 14:30 with 10-point text gives 63 +
        /// 231.84 + 8.28 − 5 = 298.12.
        /// </summary>
        internal static float CalculateHorizontalOffset(SKRect poReferenceRect, int piHourOfTheDay, int piMinutes, float pfTextWidth)
        {
            float lfPixelsPerHour = (float)(poReferenceRect.Width - FirstNumberOffset - LastNumberOffset) / HoursOfDayLabelCount;
            return FirstNumberOffset + (lfPixelsPerHour * piHourOfTheDay) - (pfTextWidth / (float)2.0) + (lfPixelsPerHour / 60 * piMinutes);
        }

        /// <summary>
        /// Writes one value centred on its time, then the Ø character after it when pbIsAverage,
        /// then the note index when there is a note or any marker. The index's vertical offset is
        /// the index size minus the value size, so a smaller index font draws it raised.
        /// </summary>
        internal static void DrawValue<U>(SKCanvas poPageCanvas, SKPath poTextPath, float pfOverlapOffset, SKRect poReferenceRect, int piHourOfDay, string ptValue, string ptNotes, int piNotesIndex, int piMarkersCount, Func<string, string> poValuePrinter, DateTime pdtTimeStamp, bool pbIsAverage, SKPaint poPaint, SKPaint poIndexPaint, SKPaint poAveragePaint)
        {
            float lfTextBefore = poPaint.MeasureText(poValuePrinter(ptValue));
            float lfXOff = CalculateHorizontalOffset(poReferenceRect, piHourOfDay, pdtTimeStamp.Minute, lfTextBefore);

            poPageCanvas.DrawTextOnPath(poValuePrinter(ptValue), poTextPath, lfXOff, pfOverlapOffset, poPaint);

            if (pbIsAverage)
            {
                // The Ø is placed right after the value, and its width is added so the index
                // follows it.
                poPageCanvas.DrawTextOnPath("Ø", poTextPath, lfXOff + lfTextBefore, pfOverlapOffset, poAveragePaint);
                lfTextBefore += poAveragePaint.MeasureText("Ø");
            }

            if (!string.IsNullOrEmpty(ptNotes) || piMarkersCount > 0)
            {
                poPageCanvas.DrawTextOnPath(piNotesIndex.ToString(), poTextPath, lfXOff + lfTextBefore, poIndexPaint.TextSize - poPaint.TextSize + pfOverlapOffset, poIndexPaint);
            }
        }

        /// <summary>
        /// Joins notes as the key and a colon, 4 spaces, the note, then 8 spaces, in dictionary
        /// order. Example: {3: "late meal"} gives "3:    late meal        ". An empty dictionary
        /// gives an empty string.
        /// </summary>
        internal static string BuildNoteText(Dictionary<int, string> pdicNotesDictionary)
        {
            string lsConcatingTextPart = "";
            foreach (int key in pdicNotesDictionary.Keys)
            {
                string lsSpace = new String(' ', 4);
                lsConcatingTextPart = lsConcatingTextPart + key + ":" + lsSpace;
                lsConcatingTextPart = lsConcatingTextPart + pdicNotesDictionary[key];
                lsConcatingTextPart = lsConcatingTextPart + lsSpace + lsSpace;
            }
            return lsConcatingTextPart;
        }

        /// <summary>
        /// Overload used while entries are being built, before any FormattedNoteLines exist; it
        /// wraps at the chart width minus 63 like the other overload.
        /// </summary>
        private IEnumerable<string> GetNoteLines(Dictionary<int, string> pdicNotesToBePrinted)
        {
            using (SKPaint loNotePaint = eFont.TimeLineNote.GetFont())
            {
                float lfLeftOffset = TimeLineChart.Width - 63;

                string lsConcatingTextPart = BuildNoteText(pdicNotesToBePrinted);

                return WrapText(lsConcatingTextPart, lfLeftOffset, loNotePaint);
            }
        }
    }
}
