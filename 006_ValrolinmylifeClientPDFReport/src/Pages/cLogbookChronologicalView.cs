/*
 * Lays out and draws the chronological logbook section of a PDF report: one table row per logbook
 * event, in the order the events arrive, split across as many pages as needed.
 * PrepareDataForReport must run first. It measures the filter block, fixes the column widths from
 * translated captions and sample values, wraps each row's text, and assigns every row a position
 * and a page. GetMaxAmountOfPagesForView and CreatePages then read the page list this produced.
 * CreatePages draws header, filter block, table and footer for each page. If nothing was laid out,
 * it emits a single no-data page instead.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NodaTime;
using SkiaSharp;
using Svg.Skia;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.ChronologicalChart;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    /// <summary>
    /// Report page that turns the report data's chronological event list into paginated table
    /// pages; the column widths in the mf fields are shared state between the layout pass and the
    /// drawing pass.
    /// </summary>
    internal class cLogbookChronologicalView : aPDFPage
    {
        /// <summary>
        /// Pages built by PrepareDataForReport, each holding its rows with their final layout; it
        /// stays unset until that method runs, so page counting and drawing depend on it having
        /// run.
        /// </summary>
        protected List<cChronologicalPage> mcolChronologicalPages;
        /// <summary>
        /// Base row height in points; every row gets this plus 18, so a one-line row is 32 points
        /// tall.
        /// </summary>
        private const int DEFAULT_ROW_HEIGHT = 14;
        /// <summary>
        /// Column widths in points, measured in SetMaxLengthForColumns with the chart label font
        /// and including padding; DeterminePageData uses their sum to size the information column,
        /// and CreatePageContent adds them up to place each column's left edge.
        /// </summary>
        private float mfLongestPossibleTime;
        private float mfLongestPossibleDate;
        private float mfLongestPossibleUnit;
        private float mfLongestPossibleLabel;
        private float mfLongestPossibleValue;
        private float mfLongestPossibleWeekDay;

        /// <summary>
        ///     Filter area of report
        /// </summary>
        internal IPageLayoutElement FilterRect => new cPageLayoutElement
        {
            X = MarginLeft,
            Y = PageHeader.Y + PageHeader.Height,
            Width = Width - (MarginLeft + MarginRight),
            Height = 24
        };

        /// <summary>
        /// Target icon size in points: SVG icons are scaled to this width, bitmap icons to this
        /// height, and the event column reserves it.
        /// </summary>
        int miImageWidth = 10;
        /// <summary>
        /// Padding in points between a column separator and its text, applied on both sides when
        /// widths are measured.
        /// </summary>
        int miOffsetToText = 3;
        /// <summary>
        /// Unit text longer than this many characters is cut to it, both when the unit column is
        /// measured and when units are drawn, so measured and drawn text agree.
        /// </summary>
        int MAX_CHARS_UNIT = 14;

        internal cLogbookChronologicalView(IPDFReportData poPDFReportData, ePageFormat pePageFormat) : base(poPDFReportData, pePageFormat)
        {
            // The title comes from the translated "Chronological" resource for the report's
            // culture.
            PageTitle = MylifeTranslation.ResourceManager.GetString("Chronological", moPdfReportData.CurrentCulture);
        }

        /// <summary>
        /// Layout pass: computes where rows start below the filter block and distributes all
        /// chronological events over pages starting at the given page number.
        /// </summary>
        public override void PrepareDataForReport(int piCurrentStartPageNumber = 0)
        {
            // Remembered so page numbering starts where the previous report section ended.
            miCurrentPDFPageNumber = piCurrentStartPageNumber;
            //build layout of report on each page
            var liNextOffset = CalculateFilterHeight();
            // Space left between the filter block and the footer.
            var piRemainingPageHeight = CalculateRemainingPageHeight(liNextOffset);
            var pfNextOffset = liNextOffset;
            // The null fallback guarantees an empty list, so later Count and Any calls on the page
            // list do not throw.
            mcolChronologicalPages = DeterminePageData(pfNextOffset, piRemainingPageHeight, piCurrentStartPageNumber,
                                                       moPdfReportData.AllChronologicalLogbookEvents) ?? [];
        }

        /// <summary>
        /// Reports at least one page, because an empty view still prints a no-data page in
        /// CreatePages.
        /// </summary>
        public override int GetMaxAmountOfPagesForView()
        {
            if (!mcolChronologicalPages.Any())
            {
                return 1;
            }
            return mcolChronologicalPages.Count;
        }


        /// <summary>
        ///     get remaining height of page without header and footer
        /// </summary>
        /// <param name="piNextOffset">height of header and filter area</param>
        /// <returns></returns>
        private int CalculateRemainingPageHeight(int piNextOffset)
        {
            // Example: page height 842, offset 150, footer height 40 gives 652 points.
            return Height - (piNextOffset + PageFooter.Height);
        }

        /// <summary>
        ///     prepare logbook for each chronological pdf page
        /// </summary>
        /// <param name="pfNextOffset">height of filter area</param>
        /// <param name="piRemainingPageHeight">height of real pdf area</param>
        /// <param name="piStartPageNumber">page number on first pdf page</param>
        /// <param name="pcolData">list of entries that should be written to pdf</param>
        /// <returns>list of chronological pdf pages</returns>
        private List<cChronologicalPage> DeterminePageData(float pfNextOffset, int piRemainingPageHeight, int piStartPageNumber, List<cPDFReportEventPresenter> pcolData)
        {

            List<cChronologicalPage> colLogbookPages = new List<cChronologicalPage>();
            int liNextOffset = (int)pfNextOffset;
            // Column widths must be measured before wrapping, because the information, value and
            // event widths below derive from them.
            SetMaxLengthForColumns();
            using (var poPaint = cFontExtensions.GetFont(eFont.ChronologicalChartLabel))
            {
                // Total width of all fixed columns; the information column gets whatever page
                // width is left over.
                var lfMaxTextWidth = mfLongestPossibleDate + mfLongestPossibleTime + mfLongestPossibleUnit + mfLongestPossibleLabel + mfLongestPossibleValue + mfLongestPossibleWeekDay;

                // Rows are appended to the current page until one no longer fits above the footer;
                // the page then closes and a new one begins.
                cChronologicalPage loPage = new cChronologicalPage();
                loPage.PageNumber = piStartPageNumber;
                foreach (var loRow in pcolData)
                {
                    // Information width = page width minus both margins minus the fixed columns
                    // minus one padding pair; e.g. 595 - 40 - 40 - 400 - 6 = 109 points.
                    var lfLineWidth = this.Width - MarginRight - MarginLeft - lfMaxTextWidth - 2 * miOffsetToText;
                    GetCharCountFittingLineWidth(loRow.InformationAsLargeString, lfLineWidth, poPaint);
                    // Wrapped lines are stored on the row so CreatePageContent can tell
                    // single-line from multi-line cells without measuring again.
                    var loliInformation = WrapText(loRow.InformationAsLargeString, lfLineWidth, poPaint);

                    loRow.InformationAsLines = loliInformation.ToList();

                    // Value text wraps 5 points narrower than its column, and event labels 25
                    // points narrower, which leaves room for the icon drawn in front of the label.
                    var loliValue = WrapText(loRow.Value, mfLongestPossibleValue - 5, poPaint);
                    loRow.ValueAsLines = loliValue.ToList();

                    var loliLabel = WrapText(loRow.Label, mfLongestPossibleLabel - 25, poPaint);
                    loRow.LabelAsLines = loliLabel.ToList();


                    // The row height follows the column that wrapped into the most lines; empty
                    // text may wrap to zero lines, so the count is raised to at least 1.
                    int maxTextLines = Math.Max(loliInformation.Count(), Math.Max(loliValue.Count(), loliLabel.Count()));
                    maxTextLines = maxTextLines == 0 ? 1 : maxTextLines;
                    // Starting height for a one-line row (14 + 18 = 32).
                    int liRowHeight = DEFAULT_ROW_HEIGHT + 18;

                    // MaximumTextLinesForOneEntry > 1, es ist in mindestens einer Spalte verteilt
                    //also: MaximumTextLinesForOneEntry -1 um die Zeilenhöhe mehr nötig
                    if (maxTextLines > 1)
                    {
                        // For each column that wrapped, the height of its whole unwrapped string
                        // is measured; the tallest of these is used as the line height for every
                        // extra line.
                        float lfTextRowHeightInformation = 0;
                        float lfTextRowHeightValue = 0;
                        float lfTextRowHeightLabel = 0;
                        if (loliInformation.Count() > 1)
                        {
                            SKRect loInformationBounds = new SKRect();
                            poPaint.MeasureText(loRow.InformationAsLargeString, ref loInformationBounds);
                            lfTextRowHeightInformation = loInformationBounds.Height;
                        }
                        if (loliValue.Count() > 1)
                        {
                            SKRect loValueBounds = new SKRect();
                            poPaint.MeasureText(loRow.Value, ref loValueBounds);
                            lfTextRowHeightValue = loValueBounds.Height;
                        }
                        if (loliLabel.Count() > 1)
                        {
                            SKRect loLabelBounds = new SKRect();
                            poPaint.MeasureText(loRow.Label, ref loLabelBounds);
                            lfTextRowHeightLabel = loLabelBounds.Height;
                        }
                        // Lines beyond the first add (line height + 6) each; e.g. 3 lines with a
                        // 9-point text height give 32 + 2 × 15 = 62.
                        var extraRows = maxTextLines - 1;

                        var lfMaxTextRowHeight = Math.Max(lfTextRowHeightInformation, Math.Max(lfTextRowHeightLabel, lfTextRowHeightValue));
                        liRowHeight = (int)(liRowHeight + (extraRows * (lfMaxTextRowHeight + 6)));
                    }


                    //does not fit
                    if (liNextOffset + liRowHeight > PageFooter.Y)
                    {
                        // The row moves to a fresh page: the offset goes back to the first row
                        // position below the filter block, the finished page is stored, and the
                        // new page takes the next page number.
                        liNextOffset = (int)pfNextOffset;
                        colLogbookPages.Add(loPage);
                        var liPageNumber = loPage.PageNumber;
                        liPageNumber++;
                        loPage = new cChronologicalPage();
                        loPage.PageNumber = liPageNumber;
                    }
                    // The layout keeps the row's top at the running offset, its X at the left
                    // margin and its width as the information column width; drawing spans the full
                    // printable width regardless.
                    loRow.Layout = new cPageLayoutElement
                    {
                        Height = liRowHeight,
                        Width = (int)lfLineWidth,
                        X = MarginLeft,
                        Y = liNextOffset
                    };
                    // The next row starts directly below this one, with no gap.
                    liNextOffset += liRowHeight;
                    loPage.Rows.Add(loRow);
                }
                // The last page, possibly empty, is always added, so the list holds at least one
                // page even when there are no events.
                colLogbookPages.Add(loPage);
            }
            return colLogbookPages;
        }


        /// <summary>
        /// Sets each column width to the wider of its translated caption and its longest expected
        /// content, measured with the chart label font plus padding.
        /// </summary>
        private void SetMaxLengthForColumns()
        {
            string ptDayCaption = MylifeTranslation.ResourceManager.GetString("Day", moPdfReportData.CurrentCulture);
            string ptDateCaption = MylifeTranslation.ResourceManager.GetString("Date", moPdfReportData.CurrentCulture);
            string ptTimeCaption = MylifeTranslation.ResourceManager.GetString("Time", moPdfReportData.CurrentCulture);
            string ptLabelCaption = MylifeTranslation.ResourceManager.GetString("Event", moPdfReportData.CurrentCulture);
            string ptValueCaption = MylifeTranslation.ResourceManager.GetString("Value", moPdfReportData.CurrentCulture);
            string ptUnitCaption = MylifeTranslation.ResourceManager.GetString("Unit", moPdfReportData.CurrentCulture);
            string ptInformationCaption = MylifeTranslation.ResourceManager.GetString("Information", moPdfReportData.CurrentCulture);

            // Weekday names are looked up without an explicit culture, so ResourceManager uses the
            // current UI culture here rather than the report culture.
            string monday = MylifeTranslation.ResourceManager.GetString("Monday");
            string tuesday = MylifeTranslation.ResourceManager.GetString("Tuesday");
            string wednesday = MylifeTranslation.ResourceManager.GetString("Wednesday");
            string thursday = MylifeTranslation.ResourceManager.GetString("Thursday");
            string friday = MylifeTranslation.ResourceManager.GetString("Friday");
            string saturday = MylifeTranslation.ResourceManager.GetString("Saturday");
            string sunday = MylifeTranslation.ResourceManager.GetString("Sunday");
            List<string> lcolWeekdays = [monday, tuesday, wednesday, thursday, friday, saturday, sunday];
            // Keeps the weekday name or names with the most characters; the first of them is
            // measured as the widest day text.
            var msLongestWeekDay = lcolWeekdays.Where(loWeekday => loWeekday.Length == lcolWeekdays.Max(x => x.Length)).ToList();

            var ptPrefferedNutrition = moPdfReportData.UserPreferences.PreferredNutritionUnit.GetTranslation();
            var ptPrefferedBloogGlucose = moPdfReportData.UserPreferences.PreferredBloodGlucoseUnit.GetTranslation();
            var ptUnitsInsulin = MylifeTranslation.ResourceManager.GetString("UnitsInsulin", moPdfReportData.CurrentCulture);
            var ptExerciceDuration = MylifeTranslationDesigner.GetString("ExerciseDurationMin", moPdfReportData.CurrentCulture);
            var ptUnitPerHour = MylifeTranslationDesigner.GetString("UnitsPerHour", moPdfReportData.CurrentCulture);
            // Longest Unit string among all event types; a null Unit sorts as shortest, and an
            // empty type list would make First throw.
            var ptBloodKetoneStick = moPdfReportData.AllEventTypes.OrderByDescending(x => x.Unit?.Length).First().Unit;
            List<string> lcolUnits = new List<string> { ptPrefferedNutrition, ptPrefferedBloogGlucose, ptUnitsInsulin, ptExerciceDuration, ptUnitPerHour, ptBloodKetoneStick };
            // Candidate units with the most characters; only their character count feeds the
            // heuristic below.
            var loliLongestUnit = lcolUnits.Where(loUnit => loUnit.Length == lcolUnits.Max(x => x.Length)).ToList();



            // A time with two-digit hour and minute and a date with two-digit day and month give
            // sample strings as long as any real value in this format.
            var clSampleTime = moPdfReportData.Formatting.GetFormattedTime(new LocalTime(23, 59));
            var clSampleDate = moPdfReportData.Formatting.GetShortDate(new LocalDate(2000, 12, 31));

            var clMaxDesignerCellBloodGlucose = moPdfReportData.AllEventTypes.Where(x => x.IsUserDefined == false).OrderByDescending(x => x.DescriptionLabel.Length).First().DescriptionLabel; //is not dynamic, descriptioncolumn can change
            // The longest unit's character count is turned into a string of wide letters, so the
            // column allows for wide glyphs and not just the actual unit.
            var clHeuristicLongestUnitString = GetHeuristicallyMaxSpaceConsumedByUnitText(loliLongestUnit.First());
            var clMaxLabelString = msLongestWeekDay.First();
            var clMaxValueString = "1234567890";

            // Each column keeps whichever is longer in characters, the caption or the sample
            // content; e.g. a 6-character date caption against an 8-character sample date keeps
            // the sample.
            string ptMaxDayText = clMaxLabelString.Length > ptDayCaption.Length ? clMaxLabelString : ptDayCaption;
            string ptMaxDateText = clSampleDate.Length > ptDateCaption.Length ? clSampleDate : ptDateCaption;
            string ptMaxTimeText = clSampleTime.Length > ptTimeCaption.Length ? clSampleTime : ptTimeCaption;
            string ptMaxLabelText = clMaxDesignerCellBloodGlucose.Length > ptLabelCaption.Length ? clMaxDesignerCellBloodGlucose : ptLabelCaption;
            string ptMaxValueText = clMaxValueString.Length > ptValueCaption.Length ? clMaxValueString : ptValueCaption;
            string ptMaxUnitText = clHeuristicLongestUnitString.Length > ptUnitCaption.Length ? clHeuristicLongestUnitString : ptUnitCaption;
            // Same character cap that CreatePageContent applies to unit text when drawing.
            ptMaxUnitText = ptMaxUnitText.Length <= MAX_CHARS_UNIT ? ptMaxUnitText : ptMaxUnitText.Substring(0, MAX_CHARS_UNIT);

            using (var poPaint = cFontExtensions.GetFont(eFont.ChronologicalChartLabel))
            {
                // The day column pads 5 points on each side; the event column also reserves the
                // icon width plus 5 points, because the label is drawn after the icon.
                mfLongestPossibleWeekDay = poPaint.MeasureText(ptMaxDayText) + 10; //5 vor dem text, 5 nach dem Text
                mfLongestPossibleDate = poPaint.MeasureText(ptMaxDateText) + 2 * miOffsetToText;
                mfLongestPossibleTime = poPaint.MeasureText(ptMaxTimeText) + 2 * miOffsetToText;
                mfLongestPossibleLabel = poPaint.MeasureText(ptMaxLabelText) + 2 * miOffsetToText + miImageWidth + 5; //feld beginnt mit bild
                mfLongestPossibleValue = poPaint.MeasureText(ptMaxValueText) + 2 * miOffsetToText;
                mfLongestPossibleUnit = poPaint.MeasureText(ptMaxUnitText) + 2 * miOffsetToText;
                // If the preferred blood glucose unit was not the text measured, it is measured on
                // its own, and the column widens when that unit is wider.
                if (!ptMaxUnitText.Contains(ptPrefferedBloogGlucose))
                {
                    var lfUnitMmolLwidth = poPaint.MeasureText(ptPrefferedBloogGlucose) + 2 * miOffsetToText;
                    if (lfUnitMmolLwidth > mfLongestPossibleUnit)
                    { mfLongestPossibleUnit = lfUnitMmolLwidth; }
                }
            }
        }

        /// <summary>
        ///     show unit columns wider then some
        /// </summary>
        /// <param name="ptLongestPossibleUnitReal"></param>
        /// <returns></returns>
        static string GetHeuristicallyMaxSpaceConsumedByUnitText(string ptLongestPossibleUnitReal)
        {
            return ptLongestPossibleUnitReal.Length switch
            {
                0 or 1 or 2 => "mm",
                3 => "mmm",
                4 => "mmmm",
                5 => "mmmmm",
                6 => "mmol/L",
                _ => ptLongestPossibleUnitReal + "m",
            };
        }

        /// <summary>
        /// Emits the PDF pages; the page counter goes up once for every page begun, matching the
        /// count from GetMaxAmountOfPagesForView.
        /// </summary>
        public override void CreatePages(SKDocument poPDFDocument, int piStartPageNumber, int piTotalPage)
        {
            miCurrentPDFPageNumber = piStartPageNumber;
            miTotalAmountOfPDFPages = piTotalPage;
            // No rows at all (no pages, or a single empty page) produce one page with header,
            // no-data notice and footer.
            if (mcolChronologicalPages.Count == 0 || mcolChronologicalPages.Count == 1 && mcolChronologicalPages.First().Rows.Count == 0)
            {
                var poPageCanvas = poPDFDocument.BeginPage(Width, Height);
                CreateHeader(poPageCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                DrawNoDataToPlotForWholePage(poPageCanvas, 350, 85);
                CreateFooter(poPageCanvas, PageFooter.AsSkRect());
                poPDFDocument.EndPage();
                miCurrentPDFPageNumber++;
            }
            else {
                // Each laid-out page gets its own canvas; rows are drawn at the Y positions fixed
                // during layout.
                foreach (var loPage in mcolChronologicalPages)
                {
                    var poPageCanvas = poPDFDocument.BeginPage(Width, Height);
                    CreateHeader(poPageCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                    CreatePageContent(poPageCanvas, loPage.Rows);
                    CreateFooter(poPageCanvas, PageFooter.AsSkRect());
                    poPDFDocument.EndPage();
                    miCurrentPDFPageNumber++;
                }
            }
        }

        /// <summary>
        ///     main method for chronological data printing
        /// </summary>
        /// <param name="poPageCanvas">pdf canvas</param>
        /// <param name="pcolRows">entries to show on page</param>
        protected void CreatePageContent(SKCanvas poPageCanvas, List<cPDFReportEventPresenter> pcolRows)
        {
            // The filter block is drawn even when the page has no rows, and the column positions
            // are computed before the early return.
            DrawFilterArea(poPageCanvas);
            // Column left edges are running sums of the measured widths, in the order day, date,
            // time, event, value, unit, information.
            var liWeekDayXPosition = MarginLeft;
            var liXDatePosition = liWeekDayXPosition + mfLongestPossibleWeekDay;
            var liXTimePosition = liXDatePosition + mfLongestPossibleDate;
            var liXlabelPosition = liXTimePosition + mfLongestPossibleTime;
            var liXValuePosition = liXlabelPosition + mfLongestPossibleLabel;
            var liXUnitPosition = liXValuePosition + mfLongestPossibleValue;
            var liXInformationPosition = liXUnitPosition + mfLongestPossibleUnit;
            // Without rows there is no first row Y to place the header captions, so drawing stops
            // here.
            if (!pcolRows.Any())
            {
                return;
            }

            using (var poPaint = cFontExtensions.GetFont(eFont.ChronologicalChartLabel))
            using (SKPaint rectPaint = new SKPaint() { Color = cColorExtensions.GetColor(eColor.Grey), IsAntialias = true })
            using (SKPaint rectPaintNormal = new SKPaint() { Color = cColorExtensions.GetColor(eColor.VeryLightGrey), IsAntialias = true })
            using (SKPaint rectPaintMarked = new SKPaint() { Color = cColorExtensions.GetColor(eColor.LightGrey), IsAntialias = true })
            {
                poPaint.IsAntialias = true;
                SKPaint loRowFillPaint;
                // Column captions sit on a baseline 10 points above the first row's top.
                int liHeaderOffsetToRowTop = pcolRows.First().Layout.Y - 10;
                var ptDayCaption = MylifeTranslation.ResourceManager.GetString("Day", moPdfReportData.CurrentCulture);
                var ptDateCaption = MylifeTranslation.ResourceManager.GetString("Date", moPdfReportData.CurrentCulture);
                var ptTimeCaption = MylifeTranslation.ResourceManager.GetString("Time", moPdfReportData.CurrentCulture);
                var ptLabelCaption = MylifeTranslation.ResourceManager.GetString("Event", moPdfReportData.CurrentCulture);
                var ptValueCaption = MylifeTranslation.ResourceManager.GetString("Value", moPdfReportData.CurrentCulture);
                var ptUnitCaption = MylifeTranslation.ResourceManager.GetString("Unit", moPdfReportData.CurrentCulture);
                var ptInformationCaption = MylifeTranslation.ResourceManager.GetString("Information", moPdfReportData.CurrentCulture);
                //Header
                poPageCanvas.DrawText(ptDayCaption, liWeekDayXPosition + 5, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptDateCaption, liXDatePosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptTimeCaption, liXTimePosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptLabelCaption, liXlabelPosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptValueCaption, liXValuePosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptUnitCaption, liXUnitPosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);
                poPageCanvas.DrawText(ptInformationCaption, liXInformationPosition + miOffsetToText, liHeaderOffsetToRowTop, poPaint);

                // One-based row counter that picks the alternating fill and marks the first and
                // last rows for rounded corners.
                int liRow = 1;
                foreach (var loRow in pcolRows)
                {
                    // Even rows use the light grey fill and odd rows the very light grey fill,
                    // giving striped rows.
                    loRowFillPaint = liRow % 2 == 0 ? rectPaintMarked : rectPaintNormal;
                    SKImage? poImage = null;
                    cImageData? poImageData = null;
                    // Built-in event types get a bundled icon chosen by event type ID;
                    // user-defined types load their icon from the file at IconPath.
                    if (!loRow.IsUserDefined)
                    {
                        // Event types with an SVG icon keep the vector data and are drawn scaled.
                        // Other built-in types fall back to the default icon, turned into a bitmap
                        // image where it has one (the default icon is an SVG, so it stays vector).
                        if (ExistsSVG(loRow.EventTypeID))
                        {
                            poImageData = GetSkSVGForEventTypeID(loRow.EventTypeID);
                        }
                        else
                        {
                            poImageData = GetSkSVGForEventTypeID(loRow.EventTypeID);
                            if (poImageData?.Image != null)
                            {
                                poImage = SKImage.FromBitmap(poImageData.Image);
                                poImageData = null;
                            }
                        }
                    }
                    else
                    {
                        poImage = GetImage(loRow.IconPath);
                    }
                    SKRect poTextBounds = new SKRect();
                    poPaint.MeasureText(loRow.Label, ref poTextBounds);
                    // Baseline that vertically centres one-line text in the row; e.g. row top 100,
                    // height 32 and label height 8 give 100 + 16 + 4 = 120.
                    var lfTextHeight = loRow.Layout.Y + (loRow.Layout.Height / 2) + (poTextBounds.Height / 2);
                    var poRect = new SKRect(loRow.Layout.X, loRow.Layout.Y, Width - MarginRight, loRow.Layout.Y + loRow.Layout.Height);
                    // A lone row is fully rounded. In a longer list, the first row draws a square
                    // lower half under a rounded rect, which leaves only the top corners rounded,
                    // and the last row does the mirror image.
                    if (pcolRows.Count == 1)
                    {
                        poPageCanvas.DrawRoundRect(poRect, new SKSize(8, 8), loRowFillPaint);
                    }
                    else
                    {
                        if (liRow == 1)
                        {
                            var poFirstRowRect = new SKRect(
                                loRow.Layout.X,
                                loRow.Layout.Y + (loRow.Layout.Height / 2),
                                Width - MarginRight,
                                loRow.Layout.Y + loRow.Layout.Height);
                            poPageCanvas.DrawRect(poFirstRowRect, loRowFillPaint);
                            poPageCanvas.DrawRoundRect(poRect, new SKSize(8, 8), loRowFillPaint);
                        }
                        else if (liRow == pcolRows.Count)
                        {
                            var poLastRowRect = new SKRect(
                                loRow.Layout.X,
                                loRow.Layout.Y,
                                Width - MarginRight,
                                loRow.Layout.Y + loRow.Layout.Height / 2);
                            poPageCanvas.DrawRect(poLastRowRect, loRowFillPaint);
                            poPageCanvas.DrawRoundRect(poRect, new SKSize(8, 8), loRowFillPaint);
                        }
                        else
                        {
                            // Middle rows are plain rectangles, so the striped block reads as one
                            // rounded table.
                            poPageCanvas.DrawRect(poRect, loRowFillPaint);
                        }
                        liRow++;
                    }

                    // Each column gets its text plus a grey vertical separator at its left edge,
                    // spanning the row height.
                    poPageCanvas.DrawText(loRow.DayOfWeek, liWeekDayXPosition + 5, lfTextHeight, poPaint);
                    poPageCanvas.DrawLine(new SKPoint(liXDatePosition, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXDatePosition, loRow.Layout.Y), rectPaint);
                    poPageCanvas.DrawText(loRow.Date, liXDatePosition + miOffsetToText, lfTextHeight, poPaint);
                    poPageCanvas.DrawLine(new SKPoint(liXTimePosition, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXTimePosition, loRow.Layout.Y), rectPaint);
                    poPageCanvas.DrawText(loRow.Time, liXTimePosition + miOffsetToText, lfTextHeight, poPaint);
                    poPageCanvas.DrawLine(new SKPoint(liXlabelPosition, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXlabelPosition, loRow.Layout.Y), rectPaint);
                    // SVG data is preferred over a bitmap; at most one of the two is set for a
                    // row.
                    if (poImageData != null)
                    {
                        DrawSvg(poPageCanvas, liXlabelPosition + miOffsetToText, loRow.Layout.Y, poImageData, loRow.Layout.Height);
                    }
                    else if (poImage != null)
                    {
                        // Centres the bitmap vertically using integer arithmetic; e.g. a 32-point
                        // row with a 10-pixel icon gives a 11-point offset below the row top.
                        var liHeightOffset = (loRow.Layout.Height - poImage.Height) / 2;
                        liHeightOffset += loRow.Layout.Y;
                        poPageCanvas.DrawImage(poImage, liXlabelPosition + miOffsetToText, liHeightOffset, poPaint);
                    }
                    // Single-line labels start 15 points further right so they clear the icon;
                    // wrapped labels get the same shift through the offset argument.
                    if (loRow.LabelAsLines.Count < 2)
                    {
                        poPageCanvas.DrawText(loRow.Label, liXlabelPosition + miOffsetToText + 15, lfTextHeight, poPaint); // 15 = unterer bereich des bildes, damit das erste wort unterhalb des bildes beginnt
                    }
                    else
                    {
                        DrawMoreThenOneTextRow(poPageCanvas, loRow.Layout.Y, loRow.Layout.Height, loRow.Label, loRow.LabelAsLines, liXlabelPosition + 15, poPaint);
                    }
                    poPageCanvas.DrawLine(new SKPoint(liXValuePosition, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXValuePosition, loRow.Layout.Y), rectPaint);
                    if (loRow.ValueAsLines.Count < 2)
                    {
                        poPageCanvas.DrawText(loRow.Value, liXValuePosition + miOffsetToText, lfTextHeight, poPaint);
                    }
                    else
                    {
                        // Wrapped values and information are stacked from the row top by
                        // DrawMoreThenOneTextRow rather than being centred.
                        DrawMoreThenOneTextRow(poPageCanvas, loRow.Layout.Y, loRow.Layout.Height, loRow.Value, loRow.ValueAsLines, liXValuePosition, poPaint);
                    }
                    poPageCanvas.DrawLine(new SKPoint(liXUnitPosition, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXUnitPosition, loRow.Layout.Y), rectPaint);
                    // Unit text is cut to the same character cap used when the column was
                    // measured, and drawn at the unit column's left edge plus padding.
                    var ptUnitText = loRow.Unit.Length <= MAX_CHARS_UNIT ? loRow.Unit : loRow.Unit.Substring(0, MAX_CHARS_UNIT);
                    poPageCanvas.DrawText(ptUnitText, liXValuePosition + mfLongestPossibleValue + miOffsetToText, lfTextHeight, poPaint);//indent the unit size that it is placed after value

                    // Closing separator at the right edge of the unit column, which is the left
                    // edge of the information column.
                    poPageCanvas.DrawLine(new SKPoint(liXUnitPosition + mfLongestPossibleUnit, loRow.Layout.Y + loRow.Layout.Height), new SKPoint(liXUnitPosition + mfLongestPossibleUnit, loRow.Layout.Y), rectPaint);
                    if (loRow.InformationAsLines.Count < 2)
                    {
                        poPageCanvas.DrawText(loRow.InformationAsLargeString, liXInformationPosition + miOffsetToText, lfTextHeight, poPaint);
                    }
                    else
                    {
                        DrawMoreThenOneTextRow(poPageCanvas, loRow.Layout.Y, loRow.Layout.Height, loRow.InformationAsLargeString, loRow.InformationAsLines, liXInformationPosition, poPaint);
                    }
                }
            }
        }

        /// <summary>
        /// Draws pre-wrapped lines top-down starting near the row top. The line height comes from
        /// the bounds of the whole unwrapped text, and each line advances by that height plus 5
        /// points. Example: row top 100, text height 8 gives baselines 109, 122, 135.
        /// </summary>
        private void DrawMoreThenOneTextRow(SKCanvas poPageCanvas, int piY, int piRowHeight, string ptOneLineText, List<string> pcolLinesToBeDrawn, float pfOffsetToText, SKPaint poPaint)
        {
            SKRect textBounds = new SKRect();
            float textHeight = 0;
            poPaint.MeasureText(ptOneLineText, ref textBounds);
            var ly = pcolLinesToBeDrawn.Count * (textBounds.Height + 5);
            //calculate begin of text in row, format is vertically centered to rowheight
            //startposition - text height ist dann startpunkt für das zwirschenzeilenpadding
            textHeight = piY + (textBounds.Height / 2) + 5;
            // Every line is indented by the column offset plus the usual text padding.
            foreach (var loLine in pcolLinesToBeDrawn)
            {
                poPageCanvas.DrawText(loLine, pfOffsetToText + miOffsetToText, textHeight, poPaint);
                textHeight = textHeight + textBounds.Height + 5; //5 ist padding unten
            }
        }

        /// <summary>
        /// Draws an SVG picture scaled to the icon width, with its aspect ratio kept, and centred
        /// vertically in the given height.
        /// </summary>
        private void DrawSvg(SKCanvas poCanvas, float pfXPosition, float pfYPosition, cImageData poMarker, float pfHeight)
        {
            var lfScaleFactor = 0f;
            SKPicture loPicture = poMarker.SvgImage.Picture;
            //Scaling:
            lfScaleFactor = miImageWidth / loPicture.CullRect.Width;
            var liFinalHeight = loPicture.CullRect.Height * lfScaleFactor;
            var lfYOffset = (pfHeight - (liFinalHeight)) / 2;
            lfYOffset += pfYPosition;
            // Translate accumulates on the canvas matrix, so the matrix is reset afterwards;
            // ResetMatrix restores identity, not any earlier transform.
            poCanvas.Translate(pfXPosition, lfYOffset);  //Positioning
            var scaling = SKMatrix.MakeScale(lfScaleFactor, lfScaleFactor); //Scaling
            poCanvas.DrawPicture(poMarker.SvgImage.Picture, ref scaling, null);
            // Without this reset, every later drawing call on the page would be shifted by this
            // icon's position.
            poCanvas.ResetMatrix();
        }

        /// <summary>
        /// Maps an event type ID to a bundled PDF icon. Checks run top to bottom and the first
        /// match returns. Any ID not listed, Glucose among them, falls through to the PDFBG image.
        /// </summary>
        private cImageData? GetSkSVGForEventTypeID(int piEventTypeID, bool pbPenMode = false)
        {
            if (piEventTypeID == (int)eEventType.Food)
            {
                return ImageExtensions.GetImage(eImage.PDFCarbs, true);
            }

            if (piEventTypeID == (int)eEventType.Exercise)
            {
                return ImageExtensions.GetImage(eImage.PDFExercise, true);
            }

            if (piEventTypeID == (int)eEventType.Basal)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBasalLight, true);
            }

            if (piEventTypeID == (int)eEventType.InsulinSetChange)
            {
                return ImageExtensions.GetImage(eImage.PDFInsulinSetChange, true);
            }

            if (piEventTypeID == (int)eEventType.BasalRate)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBasalLight, true);
            }

            if (piEventTypeID == (int)eEventType.BasalRate)
            {
                return ImageExtensions.GetImage(eImage.PDFWhiteBg, true);
            }

            if (piEventTypeID == (int)eEventType.Bolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBoluEntryLight, true);
            }

            if (piEventTypeID == (int)eEventType.ExtendedBolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBolusExtendedEntryLight, true);
            }

            if (piEventTypeID == (int)eEventType.CombinedBolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBolusCombinationEntryLight, true);
            }

            if (piEventTypeID == (int)eEventType.DateChanged)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpDateChangedLight, true);
            }

            if (piEventTypeID == (int)eEventType.TimeChanged)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpTimeChangedLight, true);
            }

            if (piEventTypeID == (int)eEventType.Bolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBolucActiveLight, true);
            }

            if (piEventTypeID == (int)eEventType.Bolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBolusStoppedLight, true);
            }

            if (piEventTypeID == (int)eEventType.PumpActivated)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpActivatedLight, true);
            }

            if (piEventTypeID == (int)eEventType.PumpDeactivated)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpDeactivatedLight, true);
            }

            if (piEventTypeID == (int)eEventType.NeedlePriming)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuCannulaPrimingLight, true);
            }

            if (piEventTypeID == (int)eEventType.PrimingFinished)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPrimingLIght, true);
            }

            if (piEventTypeID == (int)eEventType.PumpActivated)
            {
                return ImageExtensions.GetImage(eImage.PDFNoseLight, true);
            }

            if (piEventTypeID == (int)eEventType.BasalRate)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBasalALight, true);
            }

            if (piEventTypeID == (int)eEventType.Bolus)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuBolusLight0180Arrow, true);
            }

            if (piEventTypeID == (int)eEventType.Alarm)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpAlertLight, true);
            }

            if (piEventTypeID == (int)eEventType.Indication)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuPumpIndicationLight, true);
            }

            if (piEventTypeID == (int)eEventType.Rewind)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuRotReturenedLight, true);
            }

            if (piEventTypeID == (int)eEventType.TemporaryBasal)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuTemporaryBasalCLight, true);
            }

            if (piEventTypeID == (int)eEventType.TotalDailyInsulin)
            {
                return ImageExtensions.GetImage(eImage.PDFYpuTotalInsulinPerDayLight, true);
            }
            return ImageExtensions.GetImage(eImage.PDFBG, true);
        }

        /// <summary>
        /// Lists the built-in event types that take the SVG path in CreatePageContent; IDs not
        /// listed still receive the fallback icon, handled through the bitmap branch.
        /// </summary>
        private bool ExistsSVG(int piEventTypeID)
        {
            if (piEventTypeID == (int)eEventType.Food
                || piEventTypeID == (int)eEventType.Exercise
                || piEventTypeID == (int)eEventType.Basal
                || piEventTypeID == (int)eEventType.InsulinSetChange
                || piEventTypeID == (int)eEventType.BasalRate
                || piEventTypeID == (int)eEventType.Glucose
                || piEventTypeID == (int)eEventType.BasalRate
                || piEventTypeID == (int)eEventType.Bolus
                || piEventTypeID == (int)eEventType.ExtendedBolus
                || piEventTypeID == (int)eEventType.CombinedBolus
                || piEventTypeID == (int)eEventType.DateChanged
                || piEventTypeID == (int)eEventType.TimeChanged
                || piEventTypeID == (int)eEventType.Bolus
                || piEventTypeID == (int)eEventType.Bolus
                || piEventTypeID == (int)eEventType.PumpActivated
                || piEventTypeID == (int)eEventType.PumpDeactivated
                || piEventTypeID == (int)eEventType.NeedlePriming
                || piEventTypeID == (int)eEventType.PrimingFinished
                || piEventTypeID == (int)eEventType.PumpActivated
                || piEventTypeID == (int)eEventType.BasalRate
                || piEventTypeID == (int)eEventType.Bolus
                || piEventTypeID == (int)eEventType.Alarm
                || piEventTypeID == (int)eEventType.Indication
                || piEventTypeID == (int)eEventType.Rewind
                || piEventTypeID == (int)eEventType.TemporaryBasal
                || piEventTypeID == (int)eEventType.TotalDailyInsulin)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///     get event icon as skia image
        /// </summary>
        /// <param name="ptIconPath">path to icon file</param>
        /// <returns>icon in skia format</returns>
        private SKImage? GetImage(string ptIconPath)
        {
            // A blank path yields no icon, and the row is drawn without one.
            if (string.IsNullOrWhiteSpace(ptIconPath))
            {
                return null;
            }
            try
            {
                // The file is read in full and decoded with Skia; any read or decode exception is
                // logged and turned into a null icon.
                var originalImage = SKBitmap.Decode(File.ReadAllBytes(ptIconPath));
                //backwards calculation to achieve 10x10 picture size
                var scaleFaktor = originalImage.Height / miImageWidth;
                var newWidth = originalImage.Width / scaleFaktor;
                var newHeight = miImageWidth;
                var resized = originalImage.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.High);
                var result = SKImage.FromBitmap(resized);
                return result;
            }
            catch (Exception ex)
            {
                // The log entry carries the path and the exception message; the caller then draws
                // the row without an icon.
                aLogger.LogError(this, "Icon on path " + ptIconPath + "could not be read to SKImage Object.\n\r" + ex.Message);
                return null;
            }
        }

        /// <summary>
        ///     get height of filter area incl. box
        /// </summary>
        /// <returns>height of filter area</returns>
        private int CalculateFilterHeight()
        {
            // Returns the absolute Y where the first table row starts: the filter block's top plus
            // the label height, extra height for wrapped filter lines, and 20 points of spacing.
            var liFilterHeight = 0f;
            var liMargin = 5;
            SKRect poFilterBounds = new SKRect();
            using (SKPaint poPaintFilterLabel = cFontExtensions.GetFont(eFont.FilterLabel))
            {
                string ptFilterLabel = MylifeTranslation.ResourceManager.GetString("Filter", moPdfReportData.CurrentCulture) + ":";
                poPaintFilterLabel.MeasureText(ptFilterLabel, ref poFilterBounds);
            }
            // FilterRect.Y is the bottom of the page header, so the result is an absolute page
            // coordinate, not just a height.
            liFilterHeight = poFilterBounds.Height + FilterRect.Y;
            using (SKPaint poPaintFilterSetting = cFontExtensions.GetFont(eFont.FilterText))
            {
                var ptFilterText = moPdfReportData.FilterSettings.GetSelectedSettingsAsString(moPdfReportData.CurrentCulture, moPdfReportData.StatisticsResult.IsCGMData);
                GetCharCountFittingLineWidth(ptFilterText, FilterRect.Width, poPaintFilterSetting);
                // The first filter line shares its line with the "Filter:" label, so it wraps to
                // the filter width minus the label width and a 5-point margin.
                var poFilterTextLines = WrapText(ptFilterText, FilterRect.Width - (poFilterBounds.Width + liMargin), poPaintFilterSetting);
                // Only multi-line filter text adds height: the number of wrapped lines times
                // (label height + 5). Example: 3 lines with an 11-point label add 48 points.
                if (poFilterTextLines.Count() > 1)
                {
                    var ptTextnew = string.Join("", poFilterTextLines.ToArray(), 1, poFilterTextLines.Count() - 1);
                    WrapText(ptTextnew, FilterRect.Width, poPaintFilterSetting);
                    liFilterHeight += poFilterTextLines.Count() * (poFilterBounds.Height + 5);
                }
            }
            // Example: a 60-point header bottom, an 11-point label and 3 wrapped lines give 60 +
            // 11 + 48 + 20 = 139.
            return (int)liFilterHeight + 20; // add space between filter verticalText filter header
        }

        /// <summary>
        ///     writes filter header and text + box around
        /// </summary>
        /// <param name="poPageCanvas">pdf page canvas</param>
        private void DrawFilterArea(SKCanvas poPageCanvas)
        {
            // Draws the "Filter:" label and the selected filter settings; its line spacing matches
            // the height reserved in CalculateFilterHeight.
            var textHeight = 0f;
            var liTextMargin = 5;//margin to filter text from "filter:"
            SKRect poFilterBounds = new SKRect();
            //Draw static "Filter:" Label
            using (SKPaint poPaintFilterLabel = cFontExtensions.GetFont(eFont.FilterLabel))
            {
                string ptFilterLabel = MylifeTranslation.ResourceManager.GetString("Filter", moPdfReportData.CurrentCulture) + ":";
                poPaintFilterLabel.MeasureText(ptFilterLabel, ref poFilterBounds);
                // Label and first settings line share a baseline 24 points (the FilterRect height)
                // above the filter block's top.
                poPageCanvas.DrawText(ptFilterLabel, FilterRect.X, FilterRect.Y - FilterRect.Height, poPaintFilterLabel);
            }
            // Continuation lines start 5 points above FilterRect.Y and move down by the label
            // height plus 5 for each line.
            textHeight = FilterRect.Y - 5;//position after filter Y position
            using (SKPaint poPaintFilterSetting = cFontExtensions.GetFont(eFont.FilterText))
            {
                var lsFilterSettings = moPdfReportData.FilterSettings.GetSelectedSettingsAsString(moPdfReportData.CurrentCulture, moPdfReportData.StatisticsResult.IsCGMData);
                GetCharCountFittingLineWidth(lsFilterSettings, FilterRect.Width, poPaintFilterSetting);

                //wrap text
                var lcolFilterWordLines = WrapText(lsFilterSettings, FilterRect.Width - (poFilterBounds.Width + liTextMargin), poPaintFilterSetting);
                // The first wrapped line goes right after the label, offset by the label's
                // measured width plus the 5-point margin.
                poPageCanvas.DrawText(lcolFilterWordLines.First(), FilterRect.X + poFilterBounds.Width + liTextMargin, FilterRect.Y - FilterRect.Height, poPaintFilterSetting);
                if (lcolFilterWordLines.Count() > 1)
                {
                    // Lines after the first are joined into one string and wrapped again at the
                    // full filter width, since they no longer share a line with the label.
                    var lsFirstTextRow = string.Join("", lcolFilterWordLines.ToArray(), 1, lcolFilterWordLines.Count() - 1);
                    var lcolFilterFirstRowLines = WrapText(lsFirstTextRow, FilterRect.Width, poPaintFilterSetting);
                    foreach (string loLine in lcolFilterFirstRowLines)
                    {
                        // Continuation lines start at the left edge of the filter block, under the
                        // label.
                        poPageCanvas.DrawText(loLine, FilterRect.X, textHeight, poPaintFilterSetting);
                        textHeight = textHeight + poFilterBounds.Height + 5;
                    }
                }
            }
        }
    }
}
