/*
 * Renders the trend report as three PDF pages from one SVG chart image held in the report data.
 * CreatePages first adjusts the SVG text, then cuts it into three SVG documents stored in
 * mlstSvgParts, using CalculateCgmSvgParts in CGM mode and CalculateSvgParts otherwise. The
 * ExtractPosition methods read element heights from the parsed SVG, and those heights must be
 * known before each part's root tag is rewritten with a cropping viewBox. Each loop pass then
 * draws the header, the matching SVG part through cStatisticsAndSVGHelper, and the footer, while
 * advancing the page counters shared on aPDFPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using System.Xml;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    class cTrendReportView : aPDFPage
    {
        /// <summary>
        /// Three SVG documents indexed by page number 0 to 2, filled by one of the split methods
        /// before any page content is drawn. They stay empty strings when the chart string is
        /// blank.
        /// </summary>
        private List<string> mlstSvgParts;

        /// <summary>
        /// SVG y of the first text in the chosen chart group minus 20, with fallback 440. It ends
        /// page 0's viewBox outside CGM mode and, less 100, starts page 1's viewBox.
        /// </summary>
        private int miStartHeight2ndSvg;

        /// <summary>
        /// The same measure taken from an earlier chart group in CGM mode. Plus 50, it gives page
        /// 0's viewBox height there.
        /// </summary>
        private int miStartHeight2ndSvgCgm;

        /// <summary>
        /// Top of page 2's viewBox, taken from the ninth chart group (twelfth in CGM mode) minus
        /// 20, with fallback 1500.
        /// </summary>
        private int miStartHeight3rdSvg;

        /// <summary>
        /// Root svg height. The value left by ExtractPositionDataStartChartPage3, which runs last,
        /// is the one that sizes the viewBoxes of pages 1 and 2.
        /// </summary>
        private int miTotalSvgHeight;

        /// <summary>
        /// Page count, also used as the bounds check in CreatePageContent. Both split methods
        /// always produce exactly three parts.
        /// </summary>
        private int miAmountPages = 3;

        internal cTrendReportView(IPDFReportData poPdfReportData, ePageFormat pePageFormat) : base(poPdfReportData, pePageFormat)
        {
            this.PageTitle = MylifeTranslation.ResourceManager.GetString("TrendReport", this.moPdfReportData.CurrentCulture);
        }

        public override int GetMaxAmountOfPagesForView()
        {
            return miAmountPages;
        }

        public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
        {
            // These counters are static on aPDFPage and so shared by all views. The current number
            // starts at piStartPage and goes up once for each page emitted below.
            aPDFPage.miTotalAmountOfPDFPages = piTotalPage;
            aPDFPage.miCurrentPDFPageNumber = piStartPage;
            // Page 0 gets height 840 (990 outside CGM mode) with y offset 0; pages 1 and 2 get 590
            // with y offset -440. All of these are derived from this value.
            int startHeight = 440;
            // Takes the first SVG of the first page entry marked TrendReport. With no such entry
            // or no images the result is null, and the ?. calls below pass that null along.
            string fullSvgChart=this.moPdfReportData.Pages.FirstOrDefault((cPDFPageData p) => p.Page == ePDFReportPage.TrendReport)?.ChartImagesAsSvg?[0];


            // These three steps turn only fully transparent values opaque. Fractional values such
            // as "opacity: 0.4" are first parked as "opacity: keep4", then "opacity: 0" becomes
            // "opacity: 1", then the parked values are restored. Without the parking step,
            // "opacity: 0.4" would become "opacity: 1.4".
            fullSvgChart = fullSvgChart?.Replace("opacity: 0.", "opacity: keep");
            fullSvgChart = fullSvgChart?.Replace("opacity: 0", "opacity: 1");
            fullSvgChart = fullSvgChart?.Replace("opacity: keep", "opacity: 0.");
            // Escaping has to happen before the split methods load this string with XmlDocument.
            fullSvgChart = cSvgHelper.EscapeHtmlCharactersForXml(fullSvgChart);
            fullSvgChart = FixNoDataToPlotImageByMatrixInsteadTranslationAndRotation(fullSvgChart);
            // CGM mode cuts at different chart groups, and the position readers count three extra
            // chart groups ahead of the others.
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                CalculateCgmSvgParts(fullSvgChart);
            }
            else
            {
                CalculateSvgParts(fullSvgChart);
            }

            int height;
            int yOffset;
            for (int piPageNr = 0; piPageNr < this.miAmountPages; piPageNr++)
            {
                if (piPageNr == 0)
                {
                    height = startHeight + 400;
                    if (!moPdfReportData.Patient.IsCGMModeActive())
                    {
                        height += 150; // if we have no cgm (and therfore no distribution chart) we need to enlarge the height to have enough space
                    }

                    yOffset = 0;
                }
                else
                {
                    height = startHeight + 150;
                    yOffset = -startHeight;
                }

                // Each page is begun, filled and ended in turn. EndPage comes before the next
                // BeginPage, and the canvas is disposed only after EndPage.
                using (var pageCanvas = poPDFDocument.BeginPage(this.Width, this.Height))
                {
                    this.CreateHeader(pageCanvas, this.PageLogo.AsSkRect(), this.PageHeading.AsSkRect(), this.PageHeader.AsSkRect());
                    this.CreatePageContent(pageCanvas, yOffset, height, piPageNr);
                    this.CreateFooter(pageCanvas, this.PageFooter.AsSkRect());
                    poPDFDocument.EndPage();
                    aPDFPage.miCurrentPDFPageNumber++;
                }
            }
        }

        /// <summary>
        /// Swaps one exact CSS transform inside a style attribute for an SVG transform attribute
        /// with the same effect. translate(-77.84, 56.56) followed by rotate(-45deg) equals
        /// matrix(cos45, -sin45, sin45, cos45, tx, ty), that is
        /// matrix(0.7071,-0.7071,0.7071,0.7071,-77.8445,56.5669). Any other spacing or values leave
        /// the string untouched.
        /// </summary>
        private static string FixNoDataToPlotImageByMatrixInsteadTranslationAndRotation(string ptTrendFull)
        {
            if (ptTrendFull.Contains("style=\"fill: #b2b2b2; transform: translate(-77.84px, 56.56px) rotate(-45deg)\""))
            {
                ptTrendFull = ptTrendFull.Replace("style=\"fill: #b2b2b2; transform: translate(-77.84px, 56.56px) rotate(-45deg)\"",
                                                  "style=\"fill: #b2b2b2;\" transform=\"matrix(0.7071,-0.7071,0.7071,0.7071,-77.8445,56.5669)\"");
            }

            return ptTrendFull;
        }

        /// <summary>
        /// Rewrites HTML labels held in foreignObject elements as SVG text. AdjustXOffset recentres
        /// them first, while the tags are still named foreignObject. Then the elements and
        /// paragraphs are renamed to text and tspan, the first tspan's words go onto two lines when
        /// longer than 20 characters, and the centred paragraph style becomes text-anchor middle.
        /// </summary>
        private static string ClearUpNoDataToPlotLabel(string ptSvgPart)
        {
            ptSvgPart = AdjustXOffset(ptSvgPart);
            ptSvgPart = ptSvgPart.Replace("foreignObject", "text");
            ptSvgPart = ptSvgPart.Replace("<p ", "<tspan ");
            ptSvgPart = ptSvgPart.Replace("</p>", "</tspan>");
            // Only the first tspan is rebuilt, because IndexOf finds the earliest one.
            if (ptSvgPart.IndexOf("<tspan") != -1)
            {
                int indexOfTspanEnd = ptSvgPart.IndexOf("</tspan>");
                int indexOfTspanBegin = ptSvgPart.IndexOf("<tspan");
                // The text starts after the first ">" following the tspan opening, so the tspan's
                // attributes are skipped.
                int indexOfEndBracket = ptSvgPart.IndexOf(">", indexOfTspanBegin) + 1;
                var actualText = ptSvgPart.Substring(indexOfEndBracket, indexOfTspanEnd - indexOfEndBracket);
                var brokenText = BreakNoDataToPlotText(actualText, 20);
                var newTspanWithBrokenText = "";
                for (int i = 0; i < brokenText.Length; i++)
                {
                    if (i > 0)
                    {
                        // Each line after the first drops 1.3em below the previous one. All lines
                        // use grey 1.2em text.
                        newTspanWithBrokenText += "<tspan dy=\"1.3em\" fill=\"#666666\" font-size=\"1.2em\">" + brokenText[i] + "</tspan>";
                    }
                    else
                    {
                        newTspanWithBrokenText += "<tspan fill=\"#666666\" font-size=\"1.2em\">" + brokenText[i] + "</tspan>";
                    }
                }
                // 8 is the length of "</tspan>", so the cut covers the whole old element. Replace
                // then swaps every identical copy of it.
                var oldTspanText = ptSvgPart.Substring(indexOfTspanBegin, indexOfTspanEnd + 8 - indexOfTspanBegin);
                ptSvgPart = ptSvgPart.Replace(oldTspanText, newTspanWithBrokenText);
            }
            return ptSvgPart.Replace("style=\"text-align: center;\"", "text-anchor=\"middle\"");
        }

        /// <summary>
        /// Moves x and y of each foreignObject by half its width, so x="100" y="40" width="60"
        /// becomes x="130" y="70". Values are parsed and written with the invariant culture, so the
        /// decimal separator is "." whatever the report culture.
        /// </summary>
        private static string AdjustXOffset(string ltSVG)
        {
            // After each tag the search resumes from its closing tag, so the next match is the
            // following element.
            for (int i = 0; ltSVG.IndexOf("<foreignObject", i) != -1; i = ltSVG.IndexOf("</foreignObject", i))
            {
                i = ltSVG.IndexOf("<foreignObject", i);
                // Each attribute is found by its first match at or after the tag start. The
                // replacement below applies only when the tag begins with x and then y, as in the
                // matched prefix.
                int oldXOffsetIndex = ltSVG.IndexOf("x=\"", i) + 3;
                int oldYOffsetIndex = ltSVG.IndexOf("y=\"", i) + 3;
                int widthStringStartIndex = ltSVG.IndexOf("width=\"", i) + 7;
                var endOfX = ltSVG.IndexOf("\"", oldXOffsetIndex);
                var endOfY = ltSVG.IndexOf("\"", oldYOffsetIndex);
                var endOfWidth = ltSVG.IndexOf("\"", widthStringStartIndex);
                string oldXOffsetString = ltSVG.Substring(oldXOffsetIndex, endOfX - oldXOffsetIndex);
                string oldYOffsetString = ltSVG.Substring(oldYOffsetIndex, endOfY - oldYOffsetIndex);
                string widthString = ltSVG.Substring(widthStringStartIndex, endOfWidth - widthStringStartIndex);
                double oldXOffset = double.Parse(oldXOffsetString, System.Globalization.CultureInfo.InvariantCulture);
                double oldYOffset = double.Parse(oldYOffsetString, System.Globalization.CultureInfo.InvariantCulture);
                double width = double.Parse(widthString, System.Globalization.CultureInfo.InvariantCulture);
                oldXOffset = oldXOffset + (width / 2);
                oldYOffset = oldYOffset + (width / 2);

                ltSVG = ltSVG.Replace("<foreignObject x=\"" + oldXOffsetString + "\" y=\"" + oldYOffsetString + "\" ", string.Format(System.Globalization.CultureInfo.InvariantCulture, "<foreignObject x=\"{0}\" y=\"{1}\" ", oldXOffset, oldYOffset));
            }

            return ltSVG;
        }

        /// <summary>
        /// Splits text longer than piLength into two lines at the middle word, so five words give
        /// two words then three. Shorter text comes back as a single line. A single over-long word
        /// gives an empty first line and the word as the second.
        /// </summary>
        private static string[] BreakNoDataToPlotText(string ptNoDataToPlot, int piLength)
        {
            if (ptNoDataToPlot.Length > piLength)
            {
                var words = ptNoDataToPlot.Split(' ');
                int half = words.Length / 2;
                var firstPart = string.Join(" ", words, 0, half);
                var secondPart = string.Join(" ", words, half, words.Length - half);
                return new[] { firstPart, secondPart };
            }

            return new[] { ptNoDataToPlot };
        }

        /// <summary>
        /// Draws one page's chart part below the header, shifted right by the left margin. Save and
        /// Restore keep that translation from reaching the footer drawn afterwards.
        /// </summary>
        protected void CreatePageContent(SKCanvas poPageCanvas, int piYOffset, int piHeight, int piPageNr)
        {
            if (piPageNr < 0 || piPageNr >= miAmountPages)
            {
                throw new ArgumentException("Trendreport may have only have 0, 1 or 2 as pagenr.");
            }

            var tableCells = new List<List<cTableCellContent>>();
            poPageCanvas.Save();
            poPageCanvas.Translate(MarginLeft, 0);
            poPageCanvas.Translate(0, this.PageHeader.Height);
            using (var fontHeader = eFont.TrendReportViewTableBold.GetFont())
            using (var fontDefault = eFont.TrendReportViewTableLight.GetFont())
            {
                float minHeight = 13;
                var width = (float)(this.Width - this.MarginLeft - this.MarginRight);
                var svgWidth = this.Width - this.MarginLeft - this.MarginRight;
                // The drawable height is the page height minus the bottom margin and a further 50.
                var viewPortHeight = this.Height - this.MarginBottom;
                viewPortHeight -= 50;
                var actualTotalHeight = 1300; // 1200 left for 100 margin in the svg element is not enough for "Keine Daten" labels, that properly rendered, so we add an extra 100 px
                // The height chosen in CreatePages (840, 990 or 590) is what the helper receives
                // as its y offset.
                var actualYOffset = piHeight;

                var statisticalHelper = new cStatisticsAndSVGHelper(0.5f);
                // The page number selects the SVG part, so the split methods must have filled
                // mlstSvgParts before this runs.
                var ltActualSVGPart = this.mlstSvgParts[piPageNr];
                // Only page 0 is flagged as first.
                var pbFirstPage = piPageNr == 0;
                statisticalHelper.DrawFilterStatisticsChart(poPageCanvas, moPdfReportData, fontHeader, fontDefault, 0, 0, tableCells, moPdfReportData.CurrentCulture, width, svgWidth, viewPortHeight, actualTotalHeight, actualYOffset, new cSvgFromStringSvgDrawer(true), ltActualSVGPart, minHeight, pbFirstPage);
            }

            poPageCanvas.Restore();
        }

        /// <summary>
        /// Splits the chart outside CGM mode. Page 0 gets everything before the avg_bg chart group.
        /// Page 1 gets the groups from avg_bg up to total_insulin, and page 2 gets the
        /// total_insulin group to the end. Pages 1 and 2 also keep the document start up to the
        /// periodeOne group. Heights from the position readers then replace each part's root tag
        /// with a cropping viewBox, before fill, font and label clean-up.
        /// </summary>
        private void CalculateSvgParts(string ptSvgFullFromChartEngine)
        {
            // The parts are reset first, so a blank chart leaves three empty strings rather than
            // the parts of an earlier call.
            this.mlstSvgParts = new List<string> { string.Empty, string.Empty, string.Empty };
            if (string.IsNullOrWhiteSpace(ptSvgFullFromChartEngine))
            {
                return;
            }

            // Each cut steps back from a group id to the preceding "chart" text and then to the
            // preceding "<g". That gives the index where the chart's group tag opens.
            int indexOfStartChart = ptSvgFullFromChartEngine.IndexOf("periodeOne_chart");
            var startOfChart1 = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfStartChart);
            var endOfChart1 = ptSvgFullFromChartEngine.LastIndexOf("<g", indexOfStartChart);

            int indexOfStartChart1 = ptSvgFullFromChartEngine.IndexOf("avg_bg_chart");
            var startOfChart2 = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfStartChart1);
            var endOfChart2 = ptSvgFullFromChartEngine.LastIndexOf("<g", startOfChart2);

            int indexOfStartChart2 = ptSvgFullFromChartEngine.IndexOf("total_insulin_chart");
            var startOfChart3 = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfStartChart2);
            var endOfChart3 = ptSvgFullFromChartEngine.LastIndexOf("<g", startOfChart3);

            // Shared opening for pages 1 and 2: the root tag and everything before the periodeOne
            // group.
            var mainpart = ptSvgFullFromChartEngine.Substring(0, endOfChart1);
            var lengthSvg2 = endOfChart3 - endOfChart2;
            var svg2only = ptSvgFullFromChartEngine.Substring(endOfChart2, lengthSvg2);

            var svg3only = ptSvgFullFromChartEngine.Substring(endOfChart3);

            // Closes the layout group and root element that a cut leaves open. Page 2's tail
            // already ends with the original closing tags.
            var svgEnd = "</g></svg>";

            this.mlstSvgParts[2] = mainpart + svg3only;
            this.mlstSvgParts[1] = mainpart + svg2only + svgEnd;
            this.mlstSvgParts[0] = ptSvgFullFromChartEngine.Substring(0, endOfChart2) + svgEnd;

            // The full, uncut SVG is parsed so that heights come from real elements. A parse
            // failure throws out of this method.
            var doc = new XmlDocument();
            doc.LoadXml(ptSvgFullFromChartEngine);
            var nodeSvg = doc.SelectSingleNode("/svg");
            // The order matters. ExtractPositionDataStartChartPage3 runs last, so its
            // miTotalSvgHeight (without the CGM extra 50, fallback 2000) is the one used below.
            this.ExtractPositionData(nodeSvg);
            this.ExtractPositionDataStartChartPage3(nodeSvg);
            //We need to correct the 2 others svg elements:
            int iTagAfterSvgIndex = this.mlstSvgParts[1].IndexOf(">");
            // All three parts begin with the same root tag taken from the original string, so one
            // index of its first ">" strips that tag from each part.
            string tagSvgfromPart3 = this.mlstSvgParts[2].Substring(iTagAfterSvgIndex + 1);
            string tagSvgfromPart2 = this.mlstSvgParts[1].Substring(iTagAfterSvgIndex + 1);
            string tagSvgfromPart1 = this.mlstSvgParts[0].Substring(iTagAfterSvgIndex + 1);

            // Example with total 2000, second start 420 and third start 1480: page 0 gets the
            // viewBox "0 0 1300 420", page 1 gets "-25 320 1300 1580" and page 2 gets "-100 1480
            // 1300 520". The negative x origins add room on the left of the later pages.
            this.mlstSvgParts[2] = string.Format("<svg viewBox=\"-100 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", miStartHeight3rdSvg, miTotalSvgHeight - miStartHeight3rdSvg).ToString() + tagSvgfromPart3;
            this.mlstSvgParts[1] = string.Format("<svg viewBox=\"-25 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", miStartHeight2ndSvg - 100, miTotalSvgHeight - miStartHeight2ndSvg).ToString() + tagSvgfromPart2;
            this.mlstSvgParts[0] = string.Format("<svg viewBox=\"0 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", 0, miStartHeight2ndSvg).ToString() + tagSvgfromPart1;

            // Every part gets the rgba-to-none change. Only page 0 gets the matrix shift, and only
            // pages 1 and 2 get the 18px font.
            this.mlstSvgParts[0] = this.mlstSvgParts[0].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            var moveGroupIndex = mlstSvgParts[0].IndexOf("<g transform=\"matrix(");
            if (moveGroupIndex != -1)
            {
                // Moves the first matrix-transformed group 125 units left.
                mlstSvgParts[0] = AdjustXForTrendChart(mlstSvgParts[0]);
            }

            this.mlstSvgParts[1] = this.mlstSvgParts[1].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            this.mlstSvgParts[1] = this.mlstSvgParts[1].Replace("font-size: 15px;", "font-size: 18px;");
            this.mlstSvgParts[2] = this.mlstSvgParts[2].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            this.mlstSvgParts[2] = this.mlstSvgParts[2].Replace("font-size: 15px;", "font-size: 18px;");
            this.mlstSvgParts[0] = ClearUpNoDataToPlotLabel(mlstSvgParts[0]);
            this.mlstSvgParts[1] = ClearUpNoDataToPlotLabel(mlstSvgParts[1]);
            this.mlstSvgParts[2] = ClearUpNoDataToPlotLabel(mlstSvgParts[2]);
        }

        /// <summary>
        /// Splits the chart in CGM mode, cutting at the agp_report, periodeOne and total_insulin
        /// groups. Page 0 ends before periodeOne, and its viewBox height comes from
        /// ExtractPositionDataNeededForCgm plus 50. Afterwards a no-data image on page 0 is moved
        /// right.
        /// </summary>
        private void CalculateCgmSvgParts(string ptSvgFullFromChartEngine)
        {
            this.mlstSvgParts = new List<string> { string.Empty, string.Empty, string.Empty };
            if (string.IsNullOrWhiteSpace(ptSvgFullFromChartEngine))
            {
                return;
            }

            int indexOfProfileDistributionChart = ptSvgFullFromChartEngine.IndexOf("agp_report_chart");
            var startOfProfileDistributionChart = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfProfileDistributionChart);
            var endOfProfileDistributionChart = ptSvgFullFromChartEngine.LastIndexOf("<g", startOfProfileDistributionChart);

            int indexOfStartChart = ptSvgFullFromChartEngine.IndexOf("periodeOne_chart");
            var startOfChart1 = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfStartChart);
            var endOfChart1 = ptSvgFullFromChartEngine.LastIndexOf("<g", startOfChart1);

            int indexOfStartChart2 = ptSvgFullFromChartEngine.IndexOf("total_insulin_chart");
            var startOfChart3 = ptSvgFullFromChartEngine.LastIndexOf("chart", indexOfStartChart2);
            var endOfChart3 = ptSvgFullFromChartEngine.LastIndexOf("<g", startOfChart3);

            var mainpart = ptSvgFullFromChartEngine.Substring(0, endOfProfileDistributionChart);
            var lengthSvg2 = endOfChart3 - endOfChart1;
            var svg2only = ptSvgFullFromChartEngine.Substring(endOfChart1, lengthSvg2);

            var svg3only = ptSvgFullFromChartEngine.Substring(endOfChart3);

            var svgEnd = "</g></svg>";

            this.mlstSvgParts[2] = mainpart + svg3only;
            this.mlstSvgParts[1] = mainpart + svg2only + svgEnd;
            this.mlstSvgParts[0] = ptSvgFullFromChartEngine.Substring(0, endOfChart1) + svgEnd;

            var doc = new XmlDocument();
            doc.LoadXml(ptSvgFullFromChartEngine);
            var nodeSvg = doc.SelectSingleNode("/svg");
            // ExtractPositionDataNeededForCgm reads its cut before the other two run. All three
            // overwrite miTotalSvgHeight, and the last call's value wins.
            this.ExtractPositionDataNeededForCgm(nodeSvg);
            this.ExtractPositionData(nodeSvg);
            this.ExtractPositionDataStartChartPage3(nodeSvg);

            //We need to correct the 2 others svg elements:
            int iTagAfterSvgIndex = this.mlstSvgParts[1].IndexOf(">");
            string tagSvgfromPart3 = this.mlstSvgParts[2].Substring(iTagAfterSvgIndex + 1);
            string tagSvgfromPart2 = this.mlstSvgParts[1].Substring(iTagAfterSvgIndex + 1);
            string tagSvgfromPart1 = this.mlstSvgParts[0].Substring(iTagAfterSvgIndex + 1);

            this.mlstSvgParts[2] = string.Format("<svg viewBox=\"-100 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", miStartHeight3rdSvg, miTotalSvgHeight - miStartHeight3rdSvg).ToString() + tagSvgfromPart3;
            this.mlstSvgParts[1] = string.Format("<svg viewBox=\"-25 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", miStartHeight2ndSvg - 100, miTotalSvgHeight - miStartHeight2ndSvg).ToString() + tagSvgfromPart2;
            // For example, a CGM cut at 600 gives page 0 the viewBox "0 0 1300 650".
            this.mlstSvgParts[0] = string.Format("<svg viewBox=\"0 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", 0, miStartHeight2ndSvgCgm + 50).ToString() + tagSvgfromPart1;

            this.mlstSvgParts[0] = this.mlstSvgParts[0].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            var moveGroupIndex = mlstSvgParts[0].IndexOf("<g transform=\"matrix(");
            if (moveGroupIndex != -1)
            {
                mlstSvgParts[0] = AdjustXForTrendChart(mlstSvgParts[0]);
            }

            this.mlstSvgParts[1] = this.mlstSvgParts[1].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            this.mlstSvgParts[1] = this.mlstSvgParts[1].Replace("font-size: 15px;", "font-size: 18px;");
            this.mlstSvgParts[2] = this.mlstSvgParts[2].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
            this.mlstSvgParts[2] = this.mlstSvgParts[2].Replace("font-size: 15px;", "font-size: 18px;");
            this.mlstSvgParts[0] = ClearUpNoDataToPlotLabel(mlstSvgParts[0]);
            this.mlstSvgParts[1] = ClearUpNoDataToPlotLabel(mlstSvgParts[1]);
            this.mlstSvgParts[2] = ClearUpNoDataToPlotLabel(mlstSvgParts[2]);

            // Runs after ClearUpNoDataToPlotLabel, on the final text of page 0.
            this.mlstSvgParts[0] = ShiftNoDataToPlotImageCGM(mlstSvgParts[0]);
        }

        /// <summary>
        /// Moves one no-data image group 130 units right. When id noDataSVGID3 is present, the
        /// group after it is moved; otherwise the group after noDataSVGID4 is moved. With neither
        /// id, the SVG is returned unchanged.
        /// </summary>
        private string ShiftNoDataToPlotImageCGM(string ptSVGString)
        {
            var indexNoDataToPlotTrendchart = ptSVGString.IndexOf("id=\"noDataSVGID3\"");
            var indexNoDataToPlotTrendCGM = ptSVGString.IndexOf("id=\"noDataSVGID4\"");

            if (indexNoDataToPlotTrendchart != -1 && indexNoDataToPlotTrendCGM != -1
                || indexNoDataToPlotTrendchart != -1)
            {
                ptSVGString = AdjustXPositonNoDataImage(ptSVGString, indexNoDataToPlotTrendchart);
            }
            else if (indexNoDataToPlotTrendCGM != -1)
            {
                ptSVGString = AdjustXPositonNoDataImage(ptSVGString, indexNoDataToPlotTrendCGM);
            }

            return ptSVGString;
        }

        /// <summary>
        /// Finds the first matrix transform group after piIndex and adds 130 to its fifth value,
        /// the x translation. The fraction is dropped first, so 57.8 becomes 57 and then 187. A
        /// FormatException is logged and leaves the SVG as it was.
        /// </summary>
        private string AdjustXPositonNoDataImage(string ptSVGString, int piIndex)
        {
            var startOfTranslation = ptSVGString.IndexOf("<g transform=\"matrix(", piIndex);
            var endOfRotationTranslation = ptSVGString.IndexOf(")", startOfTranslation);
            var transformationString = ptSVGString.Substring(startOfTranslation, endOfRotationTranslation - startOfTranslation);
            // parts[0] keeps the text up to and including the first value, and parts[5] the last
            // value. Joining the parts with commas rebuilds the original text.
            var parts = transformationString.Split(',');

            if (parts.Length == 6)
            {
                // shift x by 130 px
                try
                {
                    var xOldString = parts[4];
                    if (parts[4].IndexOf('.') != -1) // remove after decimal point, because xmlNode ensures this or we get format exception
                    {
                        parts[4] = parts[4].Substring(0, parts[4].IndexOf('.'));
                    }
                    int xOld = int.Parse(parts[4]);
                    int xNew = xOld + 130;
                    // The old text is rebuilt with the unmodified x value so that Replace finds it
                    // exactly.
                    var oldTransform = parts[0] + "," + parts[1] + "," + parts[2] + "," + parts[3] + "," + xOldString + "," + parts[5] + ")";
                    var newTransform = parts[0] + "," + parts[1] + "," + parts[2] + "," + parts[3] + "," + xNew.ToString() + "," + parts[5] + ")";

                    ptSVGString = ptSVGString.Replace(oldTransform, newTransform);
                }
                catch (FormatException ex)
                {
                    aLogger.LogException(this, ex, "Wrong format in Trendreport CGM PDF Export matrix transformation");
                }
            }
            else if (parts.Length == 7)
            {
                // With seven values, the fifth and sixth are rejoined with a dot ("57,8" becomes
                // "57.8"), and the method reruns on the six-value form.
                var oldTransform = parts[0] + "," + parts[1] + "," + parts[2] + "," + parts[3] + "," + parts[4] + "," + parts[5] + "," + parts[6] + ")";
                var newTransform = parts[0] + "," + parts[1] + "," + parts[2] + "," + parts[3] + "," + parts[4] + "." + parts[5] + "," + parts[6] + ")";
                ptSVGString = ptSVGString.Replace(oldTransform, newTransform);
                return AdjustXPositonNoDataImage(ptSVGString, piIndex);
            }


            return ptSVGString;
        }

        /// <summary>
        /// Subtracts 125 from the fifth value, the x translation, of the first matrix group, so
        /// matrix(1,0,0,1,200,30) becomes matrix(1,0,0,1,75,30). Every identical copy of that tag
        /// text is changed.
        /// </summary>
        private string AdjustXForTrendChart(string ptSvg)
        {
            var startOfMovingMatrix = ptSvg.IndexOf("<g transform=\"matrix(");
            // The taken text ends just before ">", so it keeps the closing parenthesis and quote,
            // which stay after the last comma.
            var endOfMatrix = ptSvg.IndexOf(">", startOfMovingMatrix);

            var oldMatrixString = ptSvg.Substring(startOfMovingMatrix, endOfMatrix - startOfMovingMatrix);
            var newMatrixString = oldMatrixString;

            // The last comma precedes the y value, and the comma before it precedes the x value.
            int commaIndex = newMatrixString.LastIndexOf(",");
            var commaIndex2 = newMatrixString.LastIndexOf(",", commaIndex - 1);
            var xOffset = double.Parse(newMatrixString.Substring(commaIndex2 + 1, commaIndex - commaIndex2 - 1), System.Globalization.CultureInfo.InvariantCulture);
            xOffset -= 125;
            newMatrixString = newMatrixString.Substring(0, commaIndex2 + 1) + xOffset.ToString(System.Globalization.CultureInfo.InvariantCulture) + newMatrixString.Substring(commaIndex);

            return ptSvg.Replace(oldMatrixString, newMatrixString);
        }

        /// <summary>
        /// Sets miTotalSvgHeight from the root height: plus 50 in CGM mode, or 2050 on any failure.
        /// Sets miStartHeight2ndSvg from the first text y of the fourth chart group (seventh in CGM
        /// mode) minus 20, so a y of 460 gives 440. A missing node, a missing class attribute or a
        /// non-integer value makes it fall back to 440.
        /// </summary>
        private void ExtractPositionData(System.Xml.XmlNode poNodeSvg)
        {
            var amountOfOffsetTags = 0;
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                amountOfOffsetTags = 3; // if cgm ist active we have first insulin stats wich are elements too
            }

            System.Xml.XmlNode nodeSvgHeight = poNodeSvg.Attributes.GetNamedItem("height");
            try
            {
                miTotalSvgHeight = int.Parse(nodeSvgHeight.Value);
                if (moPdfReportData.Patient.IsCGMModeActive())
                {
                    miTotalSvgHeight = miTotalSvgHeight + 50; // we need extra 50 px svg navbar
                }
            }
            catch
            {
                miTotalSvgHeight = 2050;
            }
            try
            {
                System.Xml.XmlNode nodeChartLayout = null;
                for (var i = 0; i < poNodeSvg.ChildNodes.Count; i++)
                {
                    var childNode = poNodeSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    // The first root child named g is taken as the layout group that holds all
                    // chart groups.
                    if (name == "g")
                    {
                        nodeChartLayout = childNode;
                        break;
                    }
                }

                int currentGElementIndex = 0;
                System.Xml.XmlNode firstNodeEndOfFirstSvg = null;
                for (var i = 0; i < nodeChartLayout.ChildNodes.Count; i++)
                {
                    var childNode = nodeChartLayout.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    // A child g without a class attribute throws here and ends in the fallback.
                    if (name == "g" && childNode.Attributes.GetNamedItem("class").Value == "chart")
                    {
                        currentGElementIndex++;
                        // Counting starts at 1, so 4 plus the offset selects that group by its
                        // position.
                        if (currentGElementIndex >= 4 + amountOfOffsetTags)
                        {
                            firstNodeEndOfFirstSvg = childNode;
                            break;
                        }
                    }
                }

                for (var i = 0; i < firstNodeEndOfFirstSvg.ChildNodes.Count; i++)
                {
                    var childNode = firstNodeEndOfFirstSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "text")
                    {
                        var nodeSvgheight = childNode.Attributes.GetNamedItem("y");
                        miStartHeight2ndSvg = int.Parse(nodeSvgheight.Value);
                        miStartHeight2ndSvg -= 20;
                        // If the group has no text child, the loop ends without assigning and the
                        // field keeps its earlier value.
                        return;
                    }
                }
            }
            catch
            {
                miStartHeight2ndSvg = 440;
            }
        }

        /// <summary>
        /// Runs the same search as ExtractPositionData but stops at the chart group numbered
        /// amountOfOffsetTags, the third in CGM mode, and stores that group's first text y minus 20
        /// in miStartHeight2ndSvgCgm. Outside CGM mode the offset is 0, so the first chart group is
        /// taken.
        /// </summary>
        private void ExtractPositionDataNeededForCgm(System.Xml.XmlNode poNodeSvg)
        {
            var amountOfOffsetTags = 0;
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                amountOfOffsetTags = 3; // if cgm ist active we have first insulin stats wich are elements too
            }

            System.Xml.XmlNode nodeSvgHeight = poNodeSvg.Attributes.GetNamedItem("height");
            try
            {
                miTotalSvgHeight = int.Parse(nodeSvgHeight.Value);
                if (moPdfReportData.Patient.IsCGMModeActive())
                {
                    miTotalSvgHeight = miTotalSvgHeight + 50; // we need extra 50 px for svg navbar
                }
            }
            catch
            {
                this.miTotalSvgHeight = 2050;
            }
            try
            {
                System.Xml.XmlNode nodeChartLayout = null;
                for (var i = 0; i < poNodeSvg.ChildNodes.Count; i++)
                {
                    var childNode = poNodeSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "g")
                    {
                        nodeChartLayout = childNode;
                        break;
                    }
                }

                int currentGElementIndex = 0;
                System.Xml.XmlNode firstNodeEndOfFirstSvg = null;
                for (var i = 0; i < nodeChartLayout.ChildNodes.Count; i++)
                {
                    var childNode = nodeChartLayout.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "g" && childNode.Attributes.GetNamedItem("class").Value == "chart")
                    {
                        currentGElementIndex++;
                        if (currentGElementIndex >= amountOfOffsetTags)
                        {
                            firstNodeEndOfFirstSvg = childNode;
                            break;
                        }
                    }
                }

                for (var i = 0; i < firstNodeEndOfFirstSvg.ChildNodes.Count; i++)
                {
                    var childNode = firstNodeEndOfFirstSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "text")
                    {
                        var nodeSvgheight = childNode.Attributes.GetNamedItem("y");
                        miStartHeight2ndSvgCgm = int.Parse(nodeSvgheight.Value);
                        miStartHeight2ndSvgCgm -= 20;
                        return;
                    }
                }
            }
            catch
            {
                // On failure the first-page cut height in CGM mode falls back to 440.
                this.miStartHeight2ndSvgCgm = 440;
            }
        }

        /// <summary>
        /// Runs the same search for the ninth chart group (twelfth in CGM mode) to set
        /// miStartHeight3rdSvg, with fallback 1500. It also resets miTotalSvgHeight to the plain
        /// root height without the CGM extra 50, falling back to 2000.
        /// </summary>
        private void ExtractPositionDataStartChartPage3(System.Xml.XmlNode poNodeSvg)
        {
            var amountOfOffsetTags = 0;
            if (moPdfReportData.Patient.IsCGMModeActive())
            {
                amountOfOffsetTags = 3; // if cgm ist active we have first insulin stats wich are elements too
            }

            System.Xml.XmlNode nodeSvgHeight = poNodeSvg.Attributes.GetNamedItem("height");
            try
            {
                miTotalSvgHeight = int.Parse(nodeSvgHeight.Value);
            }
            catch
            {
                miTotalSvgHeight = 2000;
            }
            try
            {
                System.Xml.XmlNode nodeChartLayout = null;
                for (var i = 0; i < poNodeSvg.ChildNodes.Count; i++)
                {
                    var childNode = poNodeSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "g")
                    {
                        nodeChartLayout = childNode;
                        break;
                    }
                }

                int currentGElementIndex = 0;
                System.Xml.XmlNode firstNodeEndOfFirstSvg = null;
                for (var i = 0; i < nodeChartLayout.ChildNodes.Count; i++)
                {
                    var childNode = nodeChartLayout.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "g" && childNode.Attributes.GetNamedItem("class").Value == "chart")
                    {
                        currentGElementIndex++;
                        if (currentGElementIndex >= 9 + amountOfOffsetTags)
                        {
                            firstNodeEndOfFirstSvg = childNode;
                            break;
                        }
                    }
                }

                for (var i = 0; i < firstNodeEndOfFirstSvg.ChildNodes.Count; i++)
                {
                    var childNode = firstNodeEndOfFirstSvg.ChildNodes[i];
                    var name = childNode.Name;
                    var localName = childNode.LocalName;
                    if (name == "text")
                    {
                        var nodeSvgheight = childNode.Attributes.GetNamedItem("y");
                        miStartHeight3rdSvg = int.Parse(nodeSvgheight.Value);
                        miStartHeight3rdSvg -= 20;
                        return;
                    }
                }
            }
            catch
            {
                miStartHeight3rdSvg = 1500;
            }
        }


    }
}
