/*
 * Renders the single AGP page of a PDF report with SkiaSharp: a header, a statistics heading, two
 * columns of glucose statistics and the AGP chart SVG taken from the report data. CreatePages
 * opens the page, adjusts the first chart SVG of the AGP page and stores it in mlstSvgParts, then
 * draws header, statistics heading, content and footer before ending the page. CreatePageContent
 * builds the statistics rows with BuildCol1 and BuildCol2, picks the stored chart or a translated
 * no-data picture, and passes everything to cStatisticsAndSVGHelper for layout. The chart must be
 * stored by CreatePages before CreatePageContent reads it by page index.
 */
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.PDF;

using Entities;
using Helper;
using mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Pages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SkiaSharp;
using global::Svg.Skia;

/// <summary>
/// Page view for the AGP section, drawn on one PDF page into the canvas of an SKDocument passed by
/// the caller.
/// </summary>
internal class cAGPView : aPDFPage
{
    /// <summary>
    /// Page count this view reports to the caller, so the AGP section always takes one page.
    /// </summary>
    private const int INITIAL_PAGE_AMOUNT = 1;

    /// <summary>
    /// Fallback chart drawn when there is nothing to plot; its "No data to plot" text is replaced
    /// by the translated phrase before use, so that exact English text must stay in the markup.
    /// </summary>
    private readonly string mtNoDataToPlot = "<svg id=\"chartSvg\" width=\"100%\" height=\"600\"><text x=\"600\" y=\"525\" fill=\"#777777\" id=\"labelId\" style=\"font-size: 1.2em; text-anchor: middle;\">No data to plot</text><g id=\"time_range_chart_nodata\" transform=\"matrix(2.8119,0,0,2.8119,390,90)\"><rect x=\"13.63\" y=\"22.71\" width=\"132.75\" height=\"114.57\" fill=\"none\" style=\"\"></rect><polyline points=\"127.48,69.27,127.48,82.53,105.9,82.53,105.9,96,92.11,96,92.11,70.26,84,70.26,84,76.94,54.96,76.94,54.96,85.56,34.29,85.56,34.29,74.03,25.58,74.03,25.58,99.22,135.69,99.22,135.69,69.27,127.48,69.27\" fill=\"none\"></polyline><rect x=\"24.92\" y=\"68.33\" width=\"111.36\" height=\"31.68\" fill=\"none\" style=\"\"></rect><path d=\"M25.08,99.63h0Zm.5-.41v.41H135.69v-.41Z\" fill=\"none\" style=\"\"></path><rect x=\"24.43\" y=\"98.57\" width=\"112.32\" height=\"1.92\" fill=\"none\" style=\"\"></rect><path d=\"M47,78.77A25.88,25.88,0,1,0,72.85,52.89,25.91,25.91,0,0,0,47,78.77\" fill=\"none\" style=\"\"></path><rect x=\"13.63\" y=\"99.22\" width=\"132.75\" height=\"1.84\" fill=\"#e5e5e5\" style=\"\"></rect><path d=\"M21.24,54.9l5.93-10.66L37.68,68a.92.92,0,0,0,.77.55.94.94,0,0,0,.84-.42l26.51-41L76.36,66a.93.93,0,0,0,1.53.42L99,46.06l14.56,29.47a.92.92,0,0,0,1.68-.07L132,32.93l10.37,23.4,1.68-.75L132.77,30.170a.93.93,0,0,0-1.7,0L114.32,72.85l-14.2-28.73a.93.93,0,0,0-.67-.5.9.9,0,0,0-.79.25L77.73,64,67,24.74a.92.92,0,0,0-1.66-.26L38.67,65.74,28.11,41.81a.93.93,0,0,0-.8-.55.91.91,0,0,0-.84.47L19.63,54Z\" fill=\"#e5e5e5\" style=\"\"></path><path d=\"M97,44.55a2.32,2.32,0,1,0,2.32-2.32A2.32,2.32,0,0,0,97,44.55\" style=\"\" fill=\"#808080\"></path><path d=\"M74.82,65.57a2,2,0,1,0,2-2,2,2,0,0,0-2,2\" fill=\"#999999\" style=\"\"></path><path d=\"M36.12,67.76a2.33,2.33,0,1,0,2.33-2.32,2.32,2.32,0,0,0-2.33,2.32\" fill=\"#808080\" style=\"\"></path><path d=\"M25,42.23a2.33,2.33,0,1,0,2.32-2.32A2.32,2.32,0,0,0,25,42.23\" fill=\"#808080\" style=\"\"></path><path d=\"M112,75.12a2.32,2.32,0,1,0,2.32-2.32A2.32,2.32,0,0,0,112,75.12\" fill=\"#808080\" style=\"\"></path><path d=\"M129.72,30.65A2.33,2.33,0,1,0,132,28.33a2.32,2.32,0,0,0-2.32,2.32\" fill=\"#808080\" style=\"\"></path><path d=\"M63.84,25a2.32,2.32,0,1,0,2.32-2.33A2.32,2.32,0,0,0,63.84,25\" fill=\"#808080\" style=\"\"></path><polyline points=\"136.69,68.27,126.48,68.27,126.48,81.53,104.9,81.53,104.9,95,93.11,95,93.11,69.26,83,69.26,83,75.94,53.95,75.94,53.95,84.56,35.28,84.56,35.28,73.03,24.58,73.03,24.58,99.22,25.58,99.22,25.58,74.03,34.28,74.03,34.28,85.56,54.95,85.56,54.95,76.94,84,76.94,84,70.26,92.11,70.26,92.11,96,105.9,96,105.9,82.53,127.48,82.53,127.48,69.27,135.69,69.27,135.69,99.22,136.69,99.22,136.69,68.27\" fill=\"#e5e5e5\" style=\"\"></polyline><polyline points=\"13.63,101.06,149.38,101.06,149.38,99.22,13.63,99.22\" fill=\"#e5e5e5\" style=\"\"></polyline><path d=\"M136.69,99.63ZM24.58,99.22v.41h1v-.41Zm111.11,0v.41h1v-.41Z\" fill=\"#cfcfcf\" style=\"\"></path><path d=\"M100.73,78.77A27.88,27.88,0,1,1,72.85,50.89a27.88,27.88,0,0,1,27.88,27.88\" fill=\"#ffffff\" style=\"\"></path><path d=\"M100.73,78.77h-2a25.88,25.88,0,1,1-7.58-18.3,25.82,25.82,0,0,1,7.58,18.3h4a29.88,29.88,0,1,0-29.88,29.88,29.88,29.88,0,0,0,29.88-29.88Z\" fill=\"#b2b2b2\" style=\"\"></path><rect x=\"13.1\" y=\"117.25\" width=\"32.52\" height=\"10\" fill=\"#b2b2b2\" transform=\"matrix(0.7071,-0.7071,0.7071,0.7071,-77.8445,56.5669)\" style=\"\"></rect><polyline points=\"51.79,97,39.45,109.34,42.28,112.17,54.62,99.82\" fill=\"#b2b2b2\" style=\"\"></polyline></g></svg>";

    /// <summary>
    /// Chart SVGs stored by CreatePages and read by CreatePageContent at the index given by its
    /// page number.
    /// </summary>
    private List<string> mlstSvgParts = new List<string>();

    internal cAGPView(IPDFReportData poPDFReportData, ePageFormat pePageFormat) : base(poPDFReportData, pePageFormat)
    {
    }

    /// <summary>
    /// Always reports INITIAL_PAGE_AMOUNT, so callers reserve exactly one page for this view.
    /// </summary>
    public override int GetMaxAmountOfPagesForView()
    {
        return INITIAL_PAGE_AMOUNT;
    }
    
    public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
    {
        // Records where this page sits in the whole document before anything is drawn, for the
        // base page drawing that reads these fields.
        miTotalAmountOfPDFPages = piTotalPage;
        miCurrentPDFPageNumber = piStartPage;
        using SKCanvas lPageCanvas = poPDFDocument.BeginPage(Width, Height);
        // ReSharper disable StringLiteralTypo
        var lchartSvg = moPdfReportData.Pages.FirstOrDefault(p=>p.Page == ePDFReportPage.AGPView)?.ChartImagesAsSvg?.FirstOrDefault();
        // ReSharper restore StringLiteralTypo
        lchartSvg = lchartSvg?.Replace("opacity: 0.", "opacity: keep");
        // The three replacements work as a unit: fractional opacities such as "opacity: 0.3" are
        // first masked as "opacity: keep", then any remaining "opacity: 0" becomes "opacity: 1",
        // and the mask is turned back. So "opacity: 0.3" stays as it was and "opacity: 0;" becomes
        // "opacity: 1;". Changing the order would turn 0.3 into 1.3.
        lchartSvg = lchartSvg?.Replace("opacity: 0", "opacity: 1");
        lchartSvg = lchartSvg?.Replace("opacity: keep", "opacity: 0.");
        // ReSharper restore StringLiteralTypo
        lchartSvg = cSvgHelper.EscapeHtmlCharactersForXml(lchartSvg);
        // The title is set before CreateHeader runs so the header shows the AGP heading.
        PageTitle = MylifeTranslation.AGPFullText;
        // A null chart is also stored; CreatePageContent then draws the no-data picture in its
        // place.
        mlstSvgParts.Add(lchartSvg);
        CreateHeader(lPageCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
        var ltotalContentYOffset = 0;
        // Render the StatisticHeader
        CreateStatisticsHeader(lPageCanvas, PageHeading.AsSkRect());
        // Offset the total content field
        ltotalContentYOffset = 20;
        // Page number 0 is passed so the statistics rows are built and the first stored chart is
        // used; the 20 from the line above pushes the content below the statistics heading.
        CreatePageContent(lPageCanvas, ltotalContentYOffset, 0, 0);
        CreateFooter(lPageCanvas, PageFooter.AsSkRect());
        // EndPage closes the page opened by BeginPage; the canvas is disposed by the using
        // declaration when the method returns.
        poPDFDocument.EndPage();
    }
    
    /// <summary>
    /// Creates the PageContent
    /// </summary>
    /// <param name="poPageCanvas"></param>
    /// <param name="piYOffset"></param>
    /// <param name="piHeight"></param>
    protected void CreatePageContent(SKCanvas poPageCanvas, int piYOffset, int piHeight, int piPageNr)
    {
        var llistOfRows = new List<List<cTableCellContent>>();
        // Statistics rows are built only for page 0; any other page number gets an empty row list
        // and shows only the chart.
        if (piPageNr is 0 )
        {
            llistOfRows.Add(BuildCol1(moPdfReportData.Formatting, moPdfReportData.StatisticsResult));
            llistOfRows.Add(BuildCol2(moPdfReportData.Formatting, moPdfReportData.StatisticsResult));
        }
        // Save here is matched by Restore at the end, so the two translations below only affect
        // this content and not the footer drawn afterwards.
        poPageCanvas.Save();
        poPageCanvas.Translate(MarginLeft, 0);
        // Content starts below the header plus the given offset, for example a header height of
        // 100 and offset 20 puts it at y = 120.
        poPageCanvas.Translate(0, PageHeader.Height + piYOffset);
        using var lfontTableHeadingBold = eFont.StandardDayViewTableBold.GetFont();
        using var lfontTableLight = eFont.StandardDayViewTableLight.GetFont();

        // The printable width is split into nine equal columns; with 540 of printable width each
        // column is 60 wide.
        var lcolWidth = (Width - (MarginLeft + MarginRight)) / 9f;
        // This equals six column widths divided by 1.5, that is four columns: with 540 of
        // printable width, (540 - 180) / 1.5 = 240, which is 4 × 60.
        var ltableListCol1 = (Width - MarginLeft - MarginRight - 3 * lcolWidth) / 1.5f;

        var lrulerMarginPadding = 13;
        // Printable width between left and right margins, the same value as chartContentWidth
        // below.
        var availableWidth = Width - (MarginLeft + MarginRight);

        var chartContentWidth = Width - (MarginLeft + MarginRight);
        var chartContentHeight = Height - MarginBottom;
        var curChartImage = mlstSvgParts[piPageNr];
        // The size is taken from the report chart before it may be swapped for the no-data picture
        // below, so both are drawn into the same space.
        // A missing chart, or one without a viewBox, is drawn as the no-data picture in the content space.
        var lhasViewBox = curChartImage?.Contains("viewBox=\"") == true;
        // With a viewBox of "0 0 1200 600" the chart size is (1200, 600); without one the page
        // content space, width minus margins by height minus bottom margin, is used.
        var svgContentBounds = lhasViewBox ? GetSvgDimensions(curChartImage!) : (chartContentWidth, chartContentHeight);
        var svgContentWidth = svgContentBounds.Item1;
        var svgContentHeight = svgContentBounds.Item2;
        if (!lhasViewBox)
            curChartImage = mtNoDataToPlot.Replace("No data to plot", MylifeTranslation.NoDataToPlot);
        // Mode is read from the patient here, while BuildCol1 and BuildCol2 read it from the
        // statistics result; in CGM mode a CGM-active share of zero or less forces the no-data
        // picture, otherwise zero BG readings do.
        if (moPdfReportData.Patient.IsCGMModeActive())
        {
            if (moPdfReportData.StatisticsResult.PercentageCGMActive <= 0)
                curChartImage = mtNoDataToPlot.Replace("No data to plot", MylifeTranslation.NoDataToPlot);
        }
        else
        {
            if (moPdfReportData.StatisticsResult.BgReadingsCount is 0)
                curChartImage = mtNoDataToPlot.Replace("No data to plot", MylifeTranslation.NoDataToPlot);
        }
        // Add the ChartImage here
        // This is a hotfix to fix the AGP Assets
        var lChartHelper = new cStatisticsAndSVGHelper(0.5f);
        // Everything needed for layout is handed over in one call: fonts, column widths and rows
        // for the statistics table, the culture for formatting, the available space, the chart's
        // own size and the chosen SVG with its drawer.
        lChartHelper.DrawFilterStatisticsChart(
            // Values for the PageView
            poPageCanvas, moPdfReportData, lfontTableHeadingBold, lfontTableLight, lcolWidth,
            ltableListCol1, llistOfRows, moPdfReportData.CurrentCulture,
            availableWidth, chartContentWidth, chartContentHeight,
            svgContentWidth, svgContentHeight,
            // Chart renderer + asset information
            new cSvgFromStringSvgDrawer(true),curChartImage,lrulerMarginPadding,true
            );
        // End of HOTFIX

        poPageCanvas.Restore();
    }

    /// <summary>
    /// Gets the Dimensions of the svg string passed as a paramater
    /// </summary>
    /// <param name="poSvgString">Svg as String</param>
    /// <returns>Width and height from current Svg Canvas</returns>
    private (float, float) GetSvgDimensions(String poSvgString)
    {
        // The added 9 is the length of viewBox=" so the slice starts at the first value. The chart
        // must carry a viewBox of four space-separated numbers, and the third and fourth are
        // returned as width and height. For example, "0 0 1200 600" gives (1200, 600). The numbers
        // are read with a point as the decimal separator, as SVG writes them.
        var lviewBoxStart = poSvgString.IndexOf("viewBox=\"") + 9;
        // The end is the next quote after the start, so the slice holds only the viewBox value.
        var lviewBoxEnd = poSvgString.IndexOf("\"", lviewBoxStart);
        // The value is split on single spaces, so the third and fourth parts exist only when the
        // four numbers are separated that way.
        var lsplitArray = poSvgString.Substring(lviewBoxStart, lviewBoxEnd - lviewBoxStart).Split(' ');
        var lsvgwidth = float.Parse(lsplitArray[2], CultureInfo.InvariantCulture);
        var lsvgheight = float.Parse(lsplitArray[3], CultureInfo.InvariantCulture);
        return (lsvgwidth, lsvgheight);
    }

    /// <summary>
    /// Draws the translated "GlucoseStatistics" heading along a straight line on the bottom edge of
    /// the given rectangle, offset 31 from that line; the key name itself is printed when no
    /// translation exists.
    /// </summary>
    private void CreateStatisticsHeader(SKCanvas poPageCanvas, SKRect poContentRect)
    {
        using var lPath = new SKPath();
        lPath.MoveTo(new SKPoint(poContentRect.Left, poContentRect.Bottom));
        lPath.LineTo(new SKPoint(poContentRect.Right, poContentRect.Bottom));
        using var lfont = eFont.FooterUrl.GetFont();
        poPageCanvas.DrawTextOnPath(MylifeTranslation.ResourceManager.GetString("GlucoseStatistics", moPdfReportData.CurrentCulture) ?? "GlucoseStatistics", lPath, 0, 31, 
            lfont);
    }
    /// <summary>
    /// Builds the first statistics column as label and value pairs, with day count, CGM-active
    /// share, average, standard deviation and variability in CGM mode, and reading counts, readings
    /// per day, average, HbA1c, hyper and hypo counts otherwise.
    /// </summary>
    private List<cTableCellContent> BuildCol1(iFormatting piFormatting, cStatisticsResult poResult)
    {
        var ldictcol1 = new Dictionary<string, string>();
        // The branch follows the statistics result's CGM flag, which can differ from the patient
        // mode used to choose the chart in CreatePageContent.
        if (moPdfReportData.StatisticsResult.IsCGMData)
        {
            try
            {
                // Translate returns the English default when the resource has no entry for the
                // culture, so these labels are not null.
                string lnumberofDayLabel = Translate("NumberOfDays", "Number of Days:");
                string lpercentagetimeCGMIsActiveLabel = Translate("TimeCGMIsActive", "% Time CGM is active [%]:");
                string lbgAverageGlucoseLabel = poResult.CgmAverageValueLabel ?? "avg Glucose:";

                ldictcol1.Add(lnumberofDayLabel, poResult.DistinctDaysCount.ToString());
                ldictcol1.Add(lpercentagetimeCGMIsActiveLabel, piFormatting.GetFormattedDecimal(poResult.PercentageCGMActive, 1));
                ldictcol1.Add(lbgAverageGlucoseLabel, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
                // The label comes from the statistics result; without one the literal "0:" is used
                // as the key.
                ldictcol1.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, 1));
                ldictcol1.Add(Translate("GlucoseVariability", "Glucose Variability* [%]:"), poResult.CoefficientOfVariationLabel ?? string.Empty);
            }
            catch (ArgumentNullException e)
            {
                aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
            }
        }
        else
        {
            try
            {
                // Values without CGM
                string lbgAverageGlucoseLabel = GetLabelForAverageGlucose(false, moPdfReportData.StatisticsResult);

                ldictcol1.Add(Translate("NumberOfBGReadings", "Number of BG readings:"), piFormatting.GetFormattedDecimal(poResult.BgReadingsCount));
                ldictcol1.Add(Translate("AvgReadingPerDay", "Ø Readings/day:"), piFormatting.GetFormattedDecimal(poResult.BgAverageReadingsPerDay, 1));
                ldictcol1.Add(lbgAverageGlucoseLabel, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
                ldictcol1.Add(poResult.HbA1cValueLabel ?? "Estimated HbA1c [%]:", piFormatting.GetFormattedDecimal(poResult.HbA1c, 1));
                ldictcol1.Add(Translate("HyperColon", "Hyper:"), piFormatting.GetFormattedDecimal(poResult.HyperBGAmoount));
                ldictcol1.Add(Translate("HypoColon", "Hypo:"), piFormatting.GetFormattedDecimal(poResult.HypoBGAmoount));
            }
            catch (ArgumentNullException e)
            {
                aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
            }
        }



        // Each dictionary entry becomes one table cell with its label and value.
        return CreateListBlockFromDict(ldictcol1);
    }


    /// <summary>
    /// Builds the second statistics column: the within, above and below target percentages, then
    /// coefficient of variation and standard deviation outside CGM data, or GMI with CGM data.
    /// </summary>
    private List<cTableCellContent> BuildCol2(iFormatting piFormatting, cStatisticsResult poResult)
    {
        var ldictcol2 = new Dictionary<string, string>();

        try
        {
            // Values are formatted with one decimal through the report's formatting object, for
            // example 72.46 is shown rounded to one place.
            ldictcol2.Add(Translate("PctWithinTarget", "Within target[%]:"), piFormatting.GetFormattedDecimal(poResult.WithinTargetRangeBgPercentage, 1));
            ldictcol2.Add(Translate("PctAboveTarget", "Above target [%]:"), piFormatting.GetFormattedDecimal(poResult.AboveTargetRangeBgPercentage, 1));
            ldictcol2.Add(Translate("PctBelowTarget", "Below target [%]:"), piFormatting.GetFormattedDecimal(poResult.BellowTargetRangeBgPercentage, 1));
            if (!moPdfReportData.StatisticsResult.IsCGMData)
            {
                // Only show coefficient of variation when not in CGM View
                ldictcol2.Add(Translate("CoefficientOfVariation", "Coefficient of Variation [%]:"), poResult.CoefficientOfVariationLabel ?? string.Empty);
                ldictcol2.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, 1));
            }
            else
            {
                ldictcol2.Add(Translate("GlucoseManagementIndicator", "Glucose Management Indicator (GMI)"), piFormatting.GetFormattedDecimal(poResult.GMI, 1));
            }


        }
        catch (ArgumentNullException e)
        {
            // As in BuildCol1, a failure keeps only the rows added before it, so the column may
            // come out shorter.
            aLogger.LogException(this, e, "PDF Report AGP Build Column 2 Dictionary Failed");
        }
        return CreateListBlockFromDict(ldictcol2);
    }

    #region HelperFunctions

    /// <summary>
    /// Keeps the dictionary's enumeration order and copies every key to Label and every value to
    /// Value; an empty dictionary gives an empty list.
    /// </summary>
    private List<cTableCellContent> CreateListBlockFromDict(Dictionary<string, string> poDict)
    {
        var lList = new List<cTableCellContent>();
        foreach (KeyValuePair<string, string> l in poDict)
        {
            lList.Add(new cTableCellContent { Label = l.Key, Value = l.Value });
        }

        return lList;
    }

    /// <summary>
    /// Translates the given ptTranslationText from CommonResources to the Culture of the current PdfReportData.
    /// </summary>
    /// <param name="ptTranslationText"></param>
    /// <param name="ptDefault"></param>
    /// <returns>Returns the Text in the current cultureInfo of the passed piPdfReportData, default is english.</returns>
    private string Translate(string ptTranslationText, string? ptDefault = null)
    {
        // Looks the key up for the report's culture; when the resource has no entry the default is
        // returned, which is null if no default was passed.
        return MylifeTranslation.ResourceManager.GetString(ptTranslationText, moPdfReportData.CurrentCulture) ?? ptDefault;
    }
    #endregion
}
