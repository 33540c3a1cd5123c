/*
 * Draws one PDF page for the standard day view. It takes the first chart SVG stored for the
 * StandardDayView page, switches "opacity: 0" to "opacity: 1" in it and escapes it for XML, then
 * draws a header, the page content and a footer. CreatePages drives this and advances the
 * inherited page counter after each finished page. CreatePageContent builds three statistics
 * columns through BuildCol1 to BuildCol3 and passes them with the SVG to cStatisticsAndSVGHelper.
 * The first and third columns hold different statistics depending on whether
 * StatisticsResult.IsCGMData is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    /// <summary>
    /// This class draws the graph with the values of the whole day pattern
    /// </summary>
    internal class cStandardDayView : aPDFPage
    {
        internal cStandardDayView(IPDFReportData poPdfReportData, ePageFormat pePageFormat)
            : base(poPdfReportData, pePageFormat)
        {
        }

        public override int GetMaxAmountOfPagesForView()
        {
            // Matches the single loop pass in CreatePages, so callers reserve exactly one page
            // number for this view.
            return 1;
        }

        public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
        {
            // Stores the page range in the inherited fields before drawing; miCurrentPDFPageNumber
            // is then increased once per emitted page.
            miTotalAmountOfPDFPages = piTotalPage;
            miCurrentPDFPageNumber = piStartPage;

            // The null-conditional chain leaves scatter null when no page entry or no image array
            // exists, and the later Replace call keeps that null.
            string scatter = moPdfReportData.Pages.FirstOrDefault(p => p.Page == ePDFReportPage.StandardDayView)?.ChartImagesAsSvg?[0];
            scatter = scatter?.Replace("opacity: 0", "opacity: 1");
            scatter = cSvgHelper.EscapeHtmlCharactersForXml(scatter);
            // Fixed at one, so the loop runs only with tmpCounter 0 and always takes the
            // single-values branch.
            int pages = 1;

            // Call the interface method for page generation.
            for (int tmpCounter = 0; tmpCounter < pages; tmpCounter++)
            {
                // Stays empty on any pass other than the first, so only the first page gets the
                // scatter chart.
                string svgStringToDraw = string.Empty;
                PageTitle = MylifeTranslation.ResourceManager.GetString("StandardDay",
                    moPdfReportData.CurrentCulture);
                if (tmpCounter == 0)
                {
                    svgStringToDraw = scatter;
                    PageTitle = PageTitle + " - " + MylifeTranslation.ResourceManager.GetString("StandardDay_SingleValuesView", moPdfReportData.CurrentCulture);
                }
                else
                {
                    PageTitle = PageTitle + " - " + MylifeTranslation.ResourceManager.GetString("StandardDay_AGPView", moPdfReportData.CurrentCulture);
                }
                // EndPage is called inside the using block, before the canvas is disposed, and the
                // page number advances only after the page is closed.
                using (SKCanvas tmpPageCanvas = poPDFDocument.BeginPage(Width, Height))
                {
                    CreateHeader(tmpPageCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(),
                        PageHeader.AsSkRect());
                    CreatePageContent(tmpPageCanvas, svgStringToDraw);
                    CreateFooter(tmpPageCanvas, PageFooter.AsSkRect());
                    poPDFDocument.EndPage();

                    ++miCurrentPDFPageNumber;
                }
            }
        }

        protected void CreatePageContent(SKCanvas poPageCanvas, string ptSvgString)
        {
            // List order sets the column order in the table: the general counts, then the
            // target-range percentages, then the variability values.
            List<List<cTableCellContent>> loData = new()
            {
                BuildCol1(moPdfReportData.Formatting, moPdfReportData.StatisticsResult),
                BuildCol2(moPdfReportData.Formatting, moPdfReportData.StatisticsResult),
                BuildCol3(moPdfReportData.Formatting, moPdfReportData.StatisticsResult)
            };
            // Both translations shift content right by the left margin and below the header;
            // Restore at the end undoes them, so later drawing on this canvas is not offset.
            poPageCanvas.Save();
            poPageCanvas.Translate(MarginLeft, 0);
            poPageCanvas.Translate(0, PageHeader.Height);

            using (SKPaint toldHeadline = cFontExtensions.GetFont(eFont.StandardDayViewTableBold))
            using (SKPaint tContent = cFontExtensions.GetFont(eFont.StandardDayViewTableLight))
            {
                // One fifteenth of the usable width is one gap; for example, a usable width of 450
                // gives a gap of 30 and a column width of (450 - 90) / 3 = 120, so three columns
                // and three gaps fill the width.
                float columnSpace = ((Width - MarginLeft - MarginRight) / 15f);
                float columnWidth = ((Width - MarginLeft - MarginRight) - (3 * columnSpace)) / 3f;
                float labelWidth = 13;


                float contentWidthLabel = Width - MarginLeft - MarginRight;

                int chartWidth = Width - MarginLeft - MarginRight;
                // Chart height is the full page height minus the bottom margin; the header offset
                // is already applied by the translation above.
                int chartHeigth = Height - MarginBottom;
                // These source dimensions go to the helper along with the target chart size.
                float chartOriginalWidth = 1200;
                float chartOriginalHeigth = 1000;

                // Set the width and heigth of the time range chart to correct display the text "no data"
                if (ptSvgString != null && ptSvgString.Contains("time_range_chart_nodata"))
                {
                    // The no-data chart uses 900 as its source height instead of 1000.
                    chartOriginalHeigth = 900;

                    // Relies on the no-data SVG having a root svg element with a text child that
                    // carries a style attribute; that whole attribute is replaced by a larger,
                    // centred font.
                    var xmlDocument = cSvgHelper.LoadDocumentWithXlinkNamespace(ptSvgString);
                    XmlNode svgNode = xmlDocument.SelectSingleNode("/svg");
                    XmlNode textNode = svgNode.SelectSingleNode("text");

                    // Set Font Size Text
                    XmlNode? styleAttribute = textNode.Attributes.GetNamedItem("style");

                    styleAttribute.Value = "font-size: 1.2em" + "; text-anchor: middle;";

                    // The edited document is written back as a string, so the drawer receives the
                    // modified markup.
                    ptSvgString = xmlDocument.InnerXml;
                }

                cStatisticsAndSVGHelper helper = new cStatisticsAndSVGHelper(0.5f);

                helper.DrawFilterStatisticsChart(
                    poPageCanvas,
                    moPdfReportData,
                    toldHeadline,
                    tContent,
                    columnSpace,
                    columnWidth,
                    loData,
                    moPdfReportData.CurrentCulture,
                    contentWidthLabel,
                    chartWidth,
                    chartHeigth,
                    chartOriginalWidth,
                    chartOriginalHeigth,
                    new cSvgFromStringSvgDrawer(),
                    ptSvgString,
                    labelWidth,
                    true);
            }

            poPageCanvas.Restore();
        }

        #region Private methods

        private List<cTableCellContent> BuildCol1(iFormatting piFormatting, cStatisticsResult poResult)
        {
            // Labels are dictionary keys and their formatted values are the entries;
            // CreateListBlockFromDict turns each pair into a table row.
            Dictionary<string, string> loReturn = new Dictionary<string, string>();
            if (moPdfReportData.StatisticsResult.IsCGMData)
            {
                // Only ArgumentNullException is caught. The entries added before the failure are
                // kept, so a partial column is still drawn and the error is logged.
                try
                {
                    string lNumberOfDays = Translate("NumberOfDays", "Number of Days:");
                    string lTimeCGMActive = Translate("TimeCGMIsActive", "% Time CGM is active [%]:");
                    // Uses the label from the statistics result when one is present, with an
                    // English fallback otherwise.
                    string? lAvgGlucose = poResult.CgmAverageValueLabel ?? "avg Glucose:";

                    loReturn.Add(lNumberOfDays, poResult.DistinctDaysCount.ToString());
                    loReturn.Add(lTimeCGMActive, piFormatting.GetFormattedDecimal(poResult.PercentageCGMActive, 1));
                    loReturn.Add(lAvgGlucose, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
                }
                catch (ArgumentNullException e)
                {
                    Core.Logging.aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
                }
            }
            else
            {
                try
                {
                    string lNumberOfBGReadings = Translate("NumberOfBGReadings", "Number of BG readings:");
                    string? lAvgBG = poResult.BgAverageValueLabel ?? "avg Blood Glucose:";
                    string lAverageReadingsPerDay = Translate("AvgReadingPerDay", "Ø Readings/day:");

                    // Rows are added in this order: readings, readings per day, average, estimated
                    // HbA1c. This order is not the order in which the labels were built.
                    loReturn.Add(lNumberOfBGReadings, piFormatting.GetFormattedDecimal(poResult.BgReadingsCount));
                    loReturn.Add(lAverageReadingsPerDay, piFormatting.GetFormattedDecimal(poResult.BgAverageReadingsPerDay, 1));
                    loReturn.Add(lAvgBG, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
                    // The HbA1c label also falls back to English text when the result provides
                    // none.
                    loReturn.Add(poResult.HbA1cValueLabel ?? "Estimated HbA1c [%]:", piFormatting.GetFormattedDecimal(poResult.HbA1c, 1));
                }
                catch (ArgumentNullException e)
                {
                    Core.Logging.aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed BGM Mode");
                }
            }

            return CreateListBlockFromDict(loReturn);
        }

        private List<cTableCellContent> BuildCol2(iFormatting piFormatting, cStatisticsResult poResult)
        {
            Dictionary<string, string> loReturn = new Dictionary<string, string>();
            try
            {
                // All three target-range percentages are formatted with one decimal place.
                loReturn.Add(Translate("PctWithinTarget", "Within target[%]:"), piFormatting.GetFormattedDecimal(poResult.WithinTargetRangeBgPercentage, 1));
                loReturn.Add(Translate("PctAboveTarget", "Above target [%]:"), piFormatting.GetFormattedDecimal(poResult.AboveTargetRangeBgPercentage, 1));
                loReturn.Add(Translate("PctBelowTarget", "Below target [%]:"), piFormatting.GetFormattedDecimal(poResult.BellowTargetRangeBgPercentage, 1));
            }
            catch (ArgumentNullException e)
            {
                Core.Logging.aLogger.LogException(this, e, "PDF Report Build Column 2 Dictionary Failed BGM Mode");
            }
            return CreateListBlockFromDict(loReturn);
        }

        private List<cTableCellContent> BuildCol3(iFormatting piFormatting, cStatisticsResult poResult)
        {
            Dictionary<string, string> loReturn = new Dictionary<string, string>();
            if (moPdfReportData.StatisticsResult.IsCGMData)
            {
                try
                {
                    // 0: 172.3
                    loReturn.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, 1));
                    // The value shown here is the CoefficientOfVariationLabel string itself, not a
                    // formatted number; it is empty when that label is null.
                    loReturn.Add(Translate("GlucoseVariability", "Glucose Variability* [%]:"), poResult.CoefficientOfVariationLabel ?? string.Empty);
                    loReturn.Add(Translate("GlucoseManagementIndicator", "Glucose Management Indicator (GMI)"), piFormatting.GetFormattedDecimal(poResult.GMI, 1));
                }
                catch (ArgumentNullException e)
                {
                    Core.Logging.aLogger.LogException(this, e, "PDF Report Build Column 3 Dictionary Failed CGM Mode");
                }
            }
            else
            {
                try
                {
                    // Hyper: x,
                    loReturn.Add(Translate("HyperColon", "Hyper:"), piFormatting.GetFormattedDecimal(poResult.HyperBGAmoount));
                    loReturn.Add(Translate("HypoColon", "Hypo:"), piFormatting.GetFormattedDecimal(poResult.HypoBGAmoount));
                    // In meter mode the standard deviation row comes last, after the hyper and
                    // hypo counts.
                    loReturn.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, 1));
                }
                catch (ArgumentNullException e)
                {
                    Core.Logging.aLogger.LogException(this, e, "PDF Report Build Column 3 Dictionary Failed BGM Mode");
                }
            }
            return CreateListBlockFromDict(loReturn);
        }

        private List<cTableCellContent> CreateListBlockFromDict(Dictionary<string, string> poDict)
        {
            var loReturn = new List<cTableCellContent>();
            // Each dictionary entry becomes one cell, with the key as the label and the value as
            // the value.
            foreach (var lItem in poDict)
            {
                loReturn.Add(new cTableCellContent()
                {
                    Label = lItem.Key,
                    Value = lItem.Value
                });
            }

            return loReturn;
        }

        private string Translate(string ptTranslationText, string? ptDefault = null)
        {
            // Returns the resource string for the current culture, or the given default when the
            // resource has no entry. The result can be null when no default is passed.
            return MylifeTranslation.ResourceManager.GetString(ptTranslationText, moPdfReportData.CurrentCulture) ?? ptDefault;
        }
        #endregion
    }
}
