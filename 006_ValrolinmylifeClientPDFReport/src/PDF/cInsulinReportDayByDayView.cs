/*
 * Splits the first SVG image of the day-by-day insulin report page into sections of up to three
 * daily charts, and draws each section on its own PDF page. PrepareDataForReport must run first,
 * because it parses the SVG, fills computedDailySections and sets the page count that
 * GetMaxAmountOfPagesForView reports and CreatePages loops over. While parsing, each daily chart
 * group is shifted down by a growing vertical translation and checked against a height limit. Each
 * finished section is serialized into a standalone SVG string with the shared defs. CreatePages
 * then draws, for every section, a header, the section SVG clipped to a view box at the section's
 * YOffset, and a footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Text.RegularExpressions;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Helper.InsulinReport;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.InsulinReport;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.PDF
{
    /// <summary>
    ///     Represents a single page for displaying an insulin report for day-by-day series.
    /// </summary>
    /// <inheritdoc cref="aPDFPage" />
    internal class cInsulinReportDayByDayView : aPDFPage
    {
        /// <summary>
        /// Upper bound for the summed surrounding-box heights of the charts in one section; a chart
        /// that would push the sum past it starts the next section.
        /// </summary>
        private const int MAXIMUM_ALLOWED_HEIGHT_FOR_THREE_DAY_SECTION = 2322;

        /// <summary>
        /// Set to the number of built sections after parsing, or to 0 when parsing fails.
        /// </summary>
        private int miNumberOfPages = 1;
        private readonly int miNumberOfMaximumAllowedChartsInSection = 3;

        /// <summary>
        /// Filled in order by GenerateSection; CreatePages reads entry i for page i.
        /// </summary>
        protected List<ThreeDaySection> computedDailySections = new List<ThreeDaySection>();

        internal cInsulinReportDayByDayView(IPDFReportData poPDFReportData, ePageFormat pePageFormat)
            : base(poPDFReportData, pePageFormat)
        {
            // The base constructor has already run here, so the report data used for the
            // translated title is available.
            PageTitle = BuildPageTitle();
        }

        public override void PrepareDataForReport(int piCurrentStartPageNumber = 0)
        {
            try
            {
                ProcessSvgString();
            }
            catch (Exception loException)
            {
                // On any failure the partial sections are dropped and the page count becomes 0, so
                // GetMaxAmountOfPagesForView reports no pages and the CreatePages loop draws
                // nothing.
                aLogger.LogException(this, loException);
                computedDailySections.Clear();
                miNumberOfPages = 0;
            }
        }

        public override void CreatePages(SKDocument poPDFDocument, int piStartPageNumber, int piTotalPage)
        {
            // Shared static counters on aPDFPage; the current number is advanced after each
            // finished page.
            aPDFPage.miCurrentPDFPageNumber = piStartPageNumber;
            aPDFPage.miTotalAmountOfPDFPages = piTotalPage;
            // One drawer instance is reused for every page of this view.
            iSvgChartDrawer loSvgChartDrawer = new cSvgFromStringSvgDrawer(true);
            for (int liCurrentDayByDayPageIndex = 0; liCurrentDayByDayPageIndex < miNumberOfPages; liCurrentDayByDayPageIndex++)
            {
                // Each BeginPage is matched by the EndPage below before the next page starts.
                SKCanvas loCurrentPDFDayByDayCanvas = poPDFDocument.BeginPage(Width, Height);
                CreateHeader(loCurrentPDFDayByDayCanvas, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                // The page index maps one-to-one onto the section index because the page count
                // equals the section count.
                ThreeDaySection lvStringifiedSvgChart = computedDailySections[liCurrentDayByDayPageIndex];
                // The section's YOffset becomes the vertical view-box offset, so only this
                // section's part of the shifted drawing is shown.
                CreatePageContent(loCurrentPDFDayByDayCanvas, lvStringifiedSvgChart, loSvgChartDrawer,
                    lvStringifiedSvgChart.YOffset);
                CreateFooter(loCurrentPDFDayByDayCanvas, PageFooter.AsSkRect());
                poPDFDocument.EndPage();
                aPDFPage.miCurrentPDFPageNumber++;
            }
        }

        public override int GetMaxAmountOfPagesForView()
        {
            return miNumberOfPages;
        }

        private void ProcessSvgString()
        {
            // Takes the first report page of the day-by-day type and its first SVG string; the
            // result is null if no such page exists or it has no SVG images.
            var lrMultipleDailyChart = moPdfReportData.Pages
                .FirstOrDefault(p => p.Page == ePDFReportPage.InsulinDayByDayReport)
                ?.ChartImagesAsSvg.FirstOrDefault();

            var lvDailyChartImagesAsSvgRaw = lrMultipleDailyChart;

            if (lvDailyChartImagesAsSvgRaw == null)
            {
                // Thrown here and caught in PrepareDataForReport, which turns it into zero pages.
                throw new ArgumentNullException(
                    $"SvgChart for type {ePDFReportPage.InsulinDayByDayReport} may not be null");
            }

            XmlDocument rootSvgChart = new XmlDocument();
            // Malformed XML makes LoadXml throw, which also ends in zero pages.
            rootSvgChart.LoadXml(lvDailyChartImagesAsSvgRaw);
            ExtractSvgChartIntoThreeDaySections(rootSvgChart);
        }

        /// <summary>
        ///     <para>Extracts the daily charts within the SVG chart into sections of up to three charts each, one section per page.</para>
        ///     <para>
        ///         For each triplet of charts, recalculate all positions to prevent overlapping.
        ///         The daily charts will be represented through a <see cref="ThreeDaySection"/>.
        ///         This object differs from <see cref="DailyChart"/>, as it has all three SVG <see cref="DailyChart"/>charts integrated in one section.
        ///         This will be field <see cref="computedDailySections"/>.
        ///     </para>
        ///     <para>
        ///         For each <see cref="ThreeDaySection"/> exists a SVGdocument with integrated charts in the right order and the right position.
        ///     </para>
        /// </summary>
        /// <param name="rootSvgChart">The SVG chart as XML node.</param>
        private void ExtractSvgChartIntoThreeDaySections(XmlNode rootSvgChart)
        {
            // The first defs element in the document; it is copied into every section so shared
            // definitions resolve on every page.
            XmlNode lrDefsTagContent = rootSvgChart.SelectSingleNode("//defs");
            // All daily chart groups in document order, matched by their id prefix.
            XmlNodeList lrDailySvgChartsAsXmlNodes =
                rootSvgChart.SelectNodes("//g[starts-with(@id, 'insulin_daily_chart_')]");

            // The width is a running maximum over all charts seen so far and is never reset
            // between sections.
            int liCurrentSectionWidth = 0;
            int liCurrentSectionHeight = 0;
            // Grows by 90 with every generated section; it is subtracted from the first chart's y
            // to give each section's view-box offset.
            int liViewBoxYAxisOffsetAligner = 0;
            // Vertical translation applied to the next chart; it grows by 45 for each chart that
            // does not close a section.
            int liFilledViewBoxYOffset = 0;

            List<DailyChart> parrPreparedDailyCharts = new List<DailyChart>();
            // Used to detect the final chart so the last section closes inside the loop. With no
            // charts, Item(-1) returns null, the loop is skipped and the page count becomes 0.
            XmlNode lrLastDailySvgChartsAsXmlNodes = lrDailySvgChartsAsXmlNodes.Item(lrDailySvgChartsAsXmlNodes.Count - 1);

            for (int i = 0; i < lrDailySvgChartsAsXmlNodes.Count; i++)
            {
                XmlNode loDailySvgChart = lrDailySvgChartsAsXmlNodes[i];
                // Builds the chart after translating its group by the current offset; size and y
                // come from the chart's surrounding box.
                DailyChart lrDailyChartAsXmlNode = BuildDailyChartAsXmlNode(loDailySvgChart, rootSvgChart, liFilledViewBoxYOffset);

                bool lrAllowedHeightForSection = liCurrentSectionHeight + lrDailyChartAsXmlNode.Height <= MAXIMUM_ALLOWED_HEIGHT_FOR_THREE_DAY_SECTION;

                // Updated before the fit check, so a chart that overflows still widens the section
                // that is closed without it.
                liCurrentSectionWidth = Math.Max(lrDailyChartAsXmlNode.Width, liCurrentSectionWidth);

                // The section is closed without this chart; the returned height is 0 and control
                // falls through so this chart opens the next section.
                if (!lrAllowedHeightForSection)
                {
                    // the current chart would exceed MAXIMUM_ALLOWED_HEIGHT_FOR_THREE_DAY_SECTION, so the section is closed without it;
                    ViewBoxPosition lrViewBox =
                        GenerateSection(lrDefsTagContent, liCurrentSectionWidth, liCurrentSectionHeight,
                            parrPreparedDailyCharts, liViewBoxYAxisOffsetAligner);

                    liCurrentSectionHeight = lrViewBox.SectionHeight;
                    liViewBoxYAxisOffsetAligner = lrViewBox.ViewBoxYOffsetAligner;
                }
                else if (lrAllowedHeightForSection)
                {
                    // Hence, current section gets "filled" with the current xmlNode and new section with the next chart.
                    bool reachedMaxListCount = parrPreparedDailyCharts.Count + 1 == miNumberOfMaximumAllowedChartsInSection;
                    bool isLastChart = loDailySvgChart == lrLastDailySvgChartsAsXmlNodes;

                    // Example with five charts of height 700: charts 1 and 2 are added with
                    // translations 0 and 45. Chart 3 fills the first section (height 2100) with
                    // YOffset equal to chart 1's y. Charts 4 and 5 form the second section, with
                    // YOffset equal to chart 4's y minus 90.
                    if (reachedMaxListCount || isLastChart)
                    {
                        parrPreparedDailyCharts.Add(lrDailyChartAsXmlNode);
                        liCurrentSectionHeight += lrDailyChartAsXmlNode.Height;

                        // create new section and reset section height and viewBoxYOffset value for the the next section.
                        ViewBoxPosition lrViewBox =
                            GenerateSection(lrDefsTagContent, liCurrentSectionWidth, liCurrentSectionHeight,
                                parrPreparedDailyCharts, liViewBoxYAxisOffsetAligner);

                        liCurrentSectionHeight = lrViewBox.SectionHeight;
                        liViewBoxYAxisOffsetAligner = lrViewBox.ViewBoxYOffsetAligner;
                        // Skipping the rest of the loop leaves the translation unchanged, so the
                        // first chart of the next section gets the same shift as the chart that
                        // closed this one.
                        continue;
                    }
                }

                // Reached after a normal fit or after an overflow closed the previous section.
                parrPreparedDailyCharts.Add(lrDailyChartAsXmlNode);
                liCurrentSectionHeight += lrDailyChartAsXmlNode.Height;

                liFilledViewBoxYOffset += 45;
            }

            // Closes a section that the loop left open, which happens when the final chart
            // overflowed and was added at the fall-through.
            if (parrPreparedDailyCharts.Count > 0)
            {
                GenerateSection(lrDefsTagContent, liCurrentSectionWidth, liCurrentSectionHeight,
                    parrPreparedDailyCharts, liViewBoxYAxisOffsetAligner);
            }

            // One page per generated section.
            miNumberOfPages = computedDailySections.Count;
        }

        private ViewBoxPosition GenerateSection(XmlNode poDefsTagContent, int piSectionWidth, int piSectionHeight,
            List<DailyChart> parrPreparedDailyCharts, int piSectionViewBoxYOffsetAligner)
        {
            // The SVG string is built before the list is cleared, because the caller reuses the
            // same list for the next section.
            string lrSection = GetStringifiedSvgThreeDaySection(parrPreparedDailyCharts, poDefsTagContent, piSectionWidth, piSectionHeight);
            // Offset of the section's view box: the first chart's box y minus the aligner
            // accumulated from earlier sections.
            ThreeDaySection loThreeDaySection = new ThreeDaySection(piSectionWidth, piSectionHeight, parrPreparedDailyCharts.FirstOrDefault().YOffset - piSectionViewBoxYOffsetAligner, lrSection);

            computedDailySections.Add(loThreeDaySection);
            // Clears the caller's list in place; the caller depends on this to start the next
            // section empty.
            parrPreparedDailyCharts.Clear();

            // The increment changes only the local parameter; the caller must store the returned
            // aligner, and the section height always comes back as 0.
            return new ViewBoxPosition(0, piSectionViewBoxYOffsetAligner += 90);
        }

        /// <summary>
        ///    For each svg chart, creates a DailyChart object.
        ///    If the chart detected doesn't contains any data, a non-data label is returned per day.
        /// </summary>
        /// <param name="poDailySvgChart"></param>
        /// <param name="poRootSvgChart"></param>
        /// <param name="piDailyChartTranslateYSize"></param>
        /// <returns>Returns an object of DailyChart for a single day containing doughnut and chart</returns>
        private DailyChart BuildDailyChartAsXmlNode(XmlNode poDailySvgChart, XmlNode poRootSvgChart, int piDailyChartTranslateYSize)
        {
            // Extracts the year_month_day part of the group id, which names the group's
            // surrounding-box rectangle.
            var loDatePattern = "\\d{4}_\\d{2}_\\d{2}";
            Match piDayIdentifier = Regex.Match(poDailySvgChart.Attributes.GetNamedItem("id").Value, loDatePattern);

            // A noDataSvg descendant marks a day without data and selects the simpler branch
            // below.
            XmlNode loNoDataSvgNode = poDailySvgChart.SelectSingleNode(".//g[@id = 'noDataSvg']");
            XmlNode loSurroudingBox = poDailySvgChart.SelectSingleNode($"./rect[@id= 'surroundingBox_insulin_daily_chart_{piDayIdentifier.Value}']");

            // The whole group is translated before its box attributes are read; the box's own y
            // attribute stays as given.
            TranslateChartPartByYAxis(poDailySvgChart, piDailyChartTranslateYSize);

            // int.Parse throws on non-integer values, and PrepareDataForReport catches that as a
            // failure.
            int liPrevDayHeight = int.Parse(loSurroudingBox.Attributes.GetNamedItem("height").Value);
            int liPrevDayWidth = int.Parse(loSurroudingBox.Attributes.GetNamedItem("width").Value);
            int liPrevDayYOffset = int.Parse(loSurroudingBox.Attributes.GetNamedItem("y").Value);

            if (loNoDataSvgNode != null)
            {
                // The outer Format has no arguments and returns the inner text unchanged; the last
                // matrix component, the vertical translation, is set to the box's y.
                var loAttributeResult = string.Format(
                    string.Format("matrix(4.8696,0,0,4.8696,466.28929,{0})", liPrevDayYOffset));

                XmlNode loNoDataActualText = poDailySvgChart.SelectSingleNode(".//g[@id = 'noDataLabelID']/text");
                // Only enlarges the label when its style contains exactly "font-size: 15px;".
                loNoDataActualText.Attributes["style"].Value = loNoDataActualText.Attributes["style"].Value.Replace("font-size: 15px;", "font-size: 24px;");
                loNoDataSvgNode.Attributes["transform"].Value = loAttributeResult;

                // A no-data chart is built from the group alone, without separate plot and donut
                // nodes.
                return new DailyChart(poDailySvgChart, liPrevDayWidth, liPrevDayHeight, liPrevDayYOffset);
            }

            return CreateRegularDailyChart(poRootSvgChart, poDailySvgChart, liPrevDayWidth, liPrevDayHeight, liPrevDayYOffset, piDailyChartTranslateYSize);
        }

        private DailyChart CreateRegularDailyChart(XmlNode poRootSvgChart, XmlNode poRegularDailyChart, int piChartWidth,
            int piChartHeight, int piYOffset, int piDailyChartTranslateYSize)
        {
            string lvDailySvgChartIdentifier = poRegularDailyChart.Attributes.GetNamedItem("id").Value;

            // Both rects are searched in the whole document, not only inside the group; their
            // parent elements are the plot and the donut.
            string lvAsRootPlotIdentification = $".//rect[@id='chart_{lvDailySvgChartIdentifier}']";
            string lvAsDonutPlotIdentification = $".//rect[@id='insulin_pie_single_day{lvDailySvgChartIdentifier}']";

            XmlNode loRootPlot = poRootSvgChart.SelectSingleNode(lvAsRootPlotIdentification).ParentNode;
            XmlNode loDonutPlot = poRootSvgChart.SelectSingleNode(lvAsDonutPlotIdentification).ParentNode;

            XmlNodeList lrDonutPlotXmlNodesForDonutValues = loDonutPlot.SelectNodes(".//text");

            // Plot and donut get the same translation as their group so all three stay aligned.
            TranslateChartPartByYAxis(loRootPlot, piDailyChartTranslateYSize);
            TranslateChartPartByYAxis(loDonutPlot, piDailyChartTranslateYSize);

            // Start with index 1 to skip the first text node of the donut
            int liAdditionalYAxisWeight = 20;

            // Only non-empty labels consume a step. For texts [title, "a", "", "b"], "a" moves
            // down 20 and "b" moves down 40; a non-integer y makes int.Parse throw.
            for (int i = 1; i < lrDonutPlotXmlNodesForDonutValues.Count; i++)
            {
                XmlNode lrDonutLabelAsNode = lrDonutPlotXmlNodesForDonutValues[i];
                if (lrDonutLabelAsNode.InnerText != string.Empty)
                {
                    // Increase the y offset by a growing step of twenty
                    int liParsedYAttribute = int.Parse(lrDonutLabelAsNode.Attributes["y"].Value) + liAdditionalYAxisWeight;

                    lrDonutLabelAsNode.Attributes["y"].Value = liParsedYAttribute.ToString();
                    liAdditionalYAxisWeight += 20;
                }
            }

            // A regular chart carries the group plus the plot and donut nodes for section
            // assembly.
            return new DailyChart(poRegularDailyChart, loRootPlot, loDonutPlot, piChartWidth, piChartHeight, piYOffset);
        }

        /// <summary>
        ///     The value ofn the y axis with the given scale as integer is translated on the given node.
        /// </summary>
        /// <param name="poNodeToTranslate">The node which has contains the daily chart by its id.</param>
        /// <param name="piDailyChartTranslateYSize">Contains the amount to increase or decrease</param>
        private void TranslateChartPartByYAxis(XmlNode poNodeToTranslate, int piDailyChartTranslateYSize)
        {
            XmlAttribute loTransformAttribute = poNodeToTranslate.GenerateTransformAttribute(piDailyChartTranslateYSize);
            // SetNamedItem replaces an existing attribute with the same name instead of adding a
            // second one.
            poNodeToTranslate.Attributes.SetNamedItem(loTransformAttribute);
        }

        private string GetStringifiedSvgThreeDaySection(List<DailyChart> parrSvgNodes, XmlNode poDefsTagContent, float pfWidth, float pfHeight)
        {
            // A StringWriter reports UTF-16, so the written XML declaration names utf-16.
            using (var stringWriter = new StringWriter())
            using (var writer = XmlWriter.Create(stringWriter))
            {
                XmlDocument thisMultipleDailyChart = new XmlDocument();

                XmlElement thisMultipleDailyChart_SVG = thisMultipleDailyChart.BuildXmlElementForSvg(pfWidth, pfHeight);

                // Just for loading the Defs TAG section once in ever new thisMultipleDailyChart_SVG
                thisMultipleDailyChart_SVG.IntegrateNode(poDefsTagContent);
                foreach (var chart in parrSvgNodes)
                {
                    thisMultipleDailyChart_SVG.IntegrateNode(chart.RootNode);
                    // Only regular charts have both nodes; for them the parent elements of the
                    // series and donut nodes are integrated after the group.
                    if (chart.SeriesNode != null && chart.DonutNode != null)
                    {
                        thisMultipleDailyChart_SVG.IntegrateNode(chart.SeriesNode.ParentNode);
                        thisMultipleDailyChart_SVG.IntegrateNode(chart.DonutNode.ParentNode);
                    }
                }

                // The SVG root is attached only after all charts are integrated.
                thisMultipleDailyChart.AppendChild(thisMultipleDailyChart_SVG);
                // Duplicates are removed using the chart count of this section.
                RemoveDuplicatedNodes(thisMultipleDailyChart.DocumentElement, parrSvgNodes.Count);
                thisMultipleDailyChart.WriteTo(writer);
                // Ending and flushing the writer pushes all output into the StringWriter before
                // its text is read.
                writer.WriteEndDocument();
                writer.Flush();

                return stringWriter.GetStringBuilder().ToString();
            }
        }

        private void RemoveDuplicatedNodes(XmlNode poParentNode, int piOriginalNumberOfCharts)
        {
            /* Removes duplicated nodes that were introduced while integrating xmlnodes thovger.
             Looks like if you have a xmlNode with child without childs those are "ignored" while integrating and could exist multiple times at the parent xmlNode.
             This workaround fixes the duplication issues at hand */

            XmlNodeList lrViewBoxChildren = poParentNode.SelectNodes("./g[@style='display: block; opacity: 0;']");
            // The last direct child group with that exact hidden style; null when there is none.
            XmlNode loLastViewBoxChild = lrViewBoxChildren.Item(lrViewBoxChildren.Count - 1);

            // delete the opacity = 0 nodes to prevent seeing a none highlighted chart
            foreach (XmlNode loZeroOpacityViewBoxChild in lrViewBoxChildren)
            {
                // Keeps only the last hidden group and removes every earlier one.
                if (loZeroOpacityViewBoxChild != loLastViewBoxChild)
                {
                    poParentNode.RemoveChild(loZeroOpacityViewBoxChild);
                }
            }

            /* Keep only the last two nodes per chart of the remaining child,
             * after removing the nodes that carry nothing but a class attribute. */
            if (loLastViewBoxChild != null)
            {
                // Groups whose only attribute is class.
                XmlNodeList lrXmlNodesToDelete = loLastViewBoxChild.SelectNodes("./g[@class and not(@*[name()!='class'])]");
                // Selected before the deletions below; the two sets don't overlap, because these
                // groups also carry a transform.
                XmlNodeList lrLastViewBoxChildDaysNodes = loLastViewBoxChild.SelectNodes("./g[@class and @transform]");

                foreach (XmlNode loRemoveDataNode in lrXmlNodesToDelete)
                {
                    loLastViewBoxChild.RemoveChild(loRemoveDataNode);
                }

                // Two nodes are kept per chart. With 3 charts and 8 such groups, the first 2 in
                // document order are removed and the last 6 stay.
                int liCutIndex = piOriginalNumberOfCharts * 2;

                if (lrLastViewBoxChildDaysNodes.Count > liCutIndex)
                {
                    for (int i = 0; i < (lrLastViewBoxChildDaysNodes.Count - liCutIndex); i++)
                    {
                        loLastViewBoxChild.RemoveChild(lrLastViewBoxChildDaysNodes[i]);
                    }
                }
            }
        }

        private void PurifyAndDrawPage(SKCanvas poPDFPage, iSvgChartDrawer poSvgDrawer, int piAvailableWidth,
            int piAvailableHeight, ThreeDaySection pageSection, int piViewBoxXOffset, int piViewBoxYOffset)
        {
            string svgChartWithoutEscapeHtmlChars = cSvgHelper.EscapeHtmlCharactersForXml(pageSection.StringifiedSvgChartSection);

            // Save is paired with the Restore after drawing, so the drawing cannot change the
            // canvas state.
            poPDFPage.Save();

            // Strips the XML declaration for both encodings; strings built here carry utf-16
            // because of the StringWriter.
            svgChartWithoutEscapeHtmlChars = svgChartWithoutEscapeHtmlChars.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
            svgChartWithoutEscapeHtmlChars = svgChartWithoutEscapeHtmlChars.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", string.Empty);

            // Wraps the chart in a viewport at the given offsets with the section's size.
            string lvViewBoxedChart = cSvgHelper.SetViewPortWindow(piViewBoxXOffset, piViewBoxYOffset, pageSection.Width, pageSection.Height, svgChartWithoutEscapeHtmlChars);

            var lvRegex = new Regex(Regex.Escape("opacity: 0"));
            // Only the first "opacity: 0" in document order becomes visible; any later occurrences
            // stay hidden.
            string lvDaylightChart = lvRegex.Replace(lvViewBoxedChart, "opacity: 1", 1);

            // Every occurrence of this color is replaced by none, so nothing is painted in it.
            string lvChartToDraw = lvDaylightChart.Replace("#ff7788", "none");

            // Both the available page area and the section size are passed to the drawer.
            poSvgDrawer.DrawSvg(poPDFPage, piAvailableWidth, piAvailableHeight, pageSection.Width, pageSection.Height, lvChartToDraw);
            poPDFPage.Restore();
        }

        private void CreatePageContent(SKCanvas poPDFPage, ThreeDaySection poTripletDailySection, iSvgChartDrawer poChartDrawer, int piViewBoxYOffset)
        {
            // Save and Restore keep the translations below from affecting the footer drawn
            // afterwards.
            poPDFPage.Save();
            poPDFPage.Translate(MarginLeft, 0);
            // The origin moves right by the left margin and down by a fixed 110, below the header.
            poPDFPage.Translate(0, 110);
            int availableWidth = Width - MarginLeft - MarginRight;
            // The height left after the bottom margin and the header height.
            int availableHeight = Height - MarginBottom - PageHeader.Height;

            // No horizontal view-box shift; only the section's vertical offset applies.
            PurifyAndDrawPage(poPDFPage, poChartDrawer, availableWidth, availableHeight, poTripletDailySection, 0, piViewBoxYOffset);

            poPDFPage.Restore();
        }

        private string BuildPageTitle()
        {
            string Insulin = MylifeTranslationDesigner.GetString("Insulin", moPdfReportData.CurrentCulture);
            string SpecificDay = MylifeTranslationDesigner.GetString("SpecificDay", moPdfReportData.CurrentCulture);
            string Report = MylifeTranslationDesigner.GetString("Report", moPdfReportData.CurrentCulture);

            // The first word keeps its translated form; the second and third are lowercased.
            return Insulin + ' ' + SpecificDay.ToLower() + ' ' + Report.ToLower();
        }

        /// <summary>
        /// Returned by GenerateSection: the reset section height, always 0 here, and the aligner
        /// raised by 90 for the next section.
        /// </summary>
        private readonly struct ViewBoxPosition
        {
            public int SectionHeight { get; }
            public int ViewBoxYOffsetAligner { get; }

            public ViewBoxPosition(int sectionHeight, int viewBoxYOffsetAligner)
            {
                SectionHeight = sectionHeight;
                ViewBoxYOffsetAligner = viewBoxYOffsetAligner;
            }
        }
    }
}
