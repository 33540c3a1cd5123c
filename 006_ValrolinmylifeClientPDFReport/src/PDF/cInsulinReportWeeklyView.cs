/*
 * Lays out the insulin report section of a PDF with SkiaSharp: a first page with a statistics
 * table and the first chart SVG, then further pages that each hold up to two more chart SVGs.
 * CreatePages drives the process. It reads the SVG list stored for the InsulinReport page, opens
 * each PDF page, and draws the header, content and footer in that order. It also advances the page
 * counter that the base class uses for footers. Before drawing, each SVG string is parsed with
 * XmlDocument and edited: clickable text nodes or pie and no-data groups are removed, and label y
 * positions are shifted. The edited SVG is then serialised back and handed to an iSvgChartDrawer.
 */
using SkiaSharp;
using Svg.Skia;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.PDF
{
    internal class cInsulinReportWeeklyView : aPDFPage
    {
        internal cInsulinReportWeeklyView(IPDFReportData poPDFReportData, ePageFormat pePageFormat) : base(poPDFReportData, pePageFormat)
        {
        }

        /// <summary>
        /// Must give the same count that CreatePages produces: one first page plus one page per
        /// pair of the remaining SVGs. For example, 5 SVGs give 1 + ceil(4 / 2) = 3 pages, and 4
        /// SVGs give 1 + ceil(3 / 2) = 3 pages. A null list, 0 SVGs or 1 SVG gives 1 page.
        /// </summary>
        public override int GetMaxAmountOfPagesForView()
        {
            // Null when there is no InsulinReport page or its SVG list is null, and the null case
            // is counted as a single page below.
            int? piWeeklyImageCount = moPdfReportData.Pages.FirstOrDefault(p => p.Page == ePDFReportPage.InsulinReport)?.ChartImagesAsSvg?.Count();

            // A float divisor keeps the division fractional, so Ceiling rounds a trailing odd SVG
            // up to its own page instead of truncating it away.
            const float fNrOfSvgPerPdf = 2;
            int siNrOfInsulinPDfPagesForView;
            if (piWeeklyImageCount == null || piWeeklyImageCount <= 1)
            {
                siNrOfInsulinPDfPagesForView = 1;
            }
            else
            {
                siNrOfInsulinPDfPagesForView = 1 + (int)Math.Ceiling((piWeeklyImageCount.Value - 1) / fNrOfSvgPerPdf);
            }

            return siNrOfInsulinPDfPagesForView;
        }

        /// <summary>
        /// Builds the statistics matrix, moves the origin inside the left margin and below the
        /// header, and prepares the first SVG. It then passes everything to
        /// cStatisticsAndSVGHelper.DrawFilterStatisticsChart, which draws both the table and the
        /// chart. Save and Restore bracket all translations, so the caller's canvas state comes
        /// back unchanged for the footer.
        /// </summary>
        protected void CreatePageContentFirstPage(SKCanvas poPageCanvas, List<string> poSvgStrings, iSvgChartDrawer poSvgDrawer)
        {
            // SETTINGS
            // Statistics
            var roStatisticsTableMatrix = GenerateStatisticsTableMatrix();

            // Compute offset
            float fAvailableStatisticsSectionWidth = Width - MarginLeft - MarginRight;
            // Height is passed to the helper only as a floored integer bound.
            float fAvailableStatisticsSectionHeight = Height - MarginTop - MarginBottom;

            // Paired with the Restore at the end of the method, which undoes both translations
            // below.
            poPageCanvas.Save();

            poPageCanvas.Translate(MarginLeft, 0);

            // Display header element
            poPageCanvas.Translate(0, PageHeader.Height);
            {
                // Display the statistics matrix
                using (var oFontStatsKeyBold = eFont.StandardDayViewTableBold.GetFont())
                using (var oFontStatsValueLight = eFont.StandardDayViewTableLight.GetFont())
                {
                    float prfCurrentWidthOfPdfPage = fAvailableStatisticsSectionWidth;
                    // The column layout splits the width into three margins and three equal
                    // columns. For example, a width of 540 gives a margin of 30 and columns of
                    // (540 - 90) / 3 = 150.
                    float pfColumnSectionLeftMargin = fAvailableStatisticsSectionWidth / 18;
                    float pfTableColumnWidths = (fAvailableStatisticsSectionWidth - 3 * pfColumnSectionLeftMargin) / 3;

                    float pfRowIndentation = 13f;

                    float prfAvailableWidthInPdf = fAvailableStatisticsSectionWidth;
                    int piAvailableWidthInPdfFloor = (int)Math.Floor(prfAvailableWidthInPdf);
                    int piAvailableHeightInPdfFloor = (int)Math.Floor(fAvailableStatisticsSectionHeight);

                    // Fixed values handed unchanged to DrawFilterStatisticsChart together with the
                    // SVG string.
                    float prfInsulinCurrentDrawedHeightStats = 1250f;
                    float prfInsulinCurrentDrawedHeightSVGs = 590f;

                    cStatisticsAndSVGHelper oStatisticsAndSVGHelper = new cStatisticsAndSVGHelper(0.5f);


                    string ptSVGFirstPagePiesAndChart;
                    try
                    {
                        // A null list gives an empty string here, and an empty list makes the
                        // index throw, which the catch below also turns into an empty string.
                        ptSVGFirstPagePiesAndChart = poSvgStrings == null ? string.Empty : poSvgStrings[0];
                    }
                    catch
                    {
                        ptSVGFirstPagePiesAndChart = string.Empty;
                    }

                    // Escaping happens before any XML parsing, because PurifyFirstPage loads the
                    // string into an XmlDocument.
                    ptSVGFirstPagePiesAndChart = cSvgHelper.EscapeHtmlCharactersForXml(ptSVGFirstPagePiesAndChart);
                    if (!string.IsNullOrEmpty(ptSVGFirstPagePiesAndChart))
                    {
                        // Any inline style that sets the opacity to 0 is rewritten to 1, so
                        // elements stored as transparent become visible in the PDF.
                        ptSVGFirstPagePiesAndChart = ptSVGFirstPagePiesAndChart.Replace("opacity: 0", "opacity: 1");
                        // This runs only for a non-empty string, so an empty SVG reaches the
                        // helper unchanged instead of being parsed.
                        ptSVGFirstPagePiesAndChart = PurifyFirstPage(ptSVGFirstPagePiesAndChart);
                    }

                    // The helper returns the height it consumed, and the origin is moved down by
                    // that amount before the Restore below resets it.
                    float pfDrawedHeight = oStatisticsAndSVGHelper.DrawFilterStatisticsChart(poPageCanvas, moPdfReportData, oFontStatsKeyBold, oFontStatsValueLight, pfColumnSectionLeftMargin, pfTableColumnWidths, roStatisticsTableMatrix, moPdfReportData.CurrentCulture, prfCurrentWidthOfPdfPage, piAvailableWidthInPdfFloor, piAvailableHeightInPdfFloor, prfInsulinCurrentDrawedHeightStats, prfInsulinCurrentDrawedHeightSVGs, poSvgDrawer, ptSVGFirstPagePiesAndChart, pfRowIndentation, false);
                    poPageCanvas.Translate(0, pfDrawedHeight);
                }
            }

            // Restore to the initial state
            poPageCanvas.Restore();
        }

        /// <summary>
        /// Expects the root svg element to contain a g child. Within that first g it visits each
        /// child g with class "chart" and inspects those groups' rect children by id. Groups
        /// holding one of the three pie rects are collected for label spacing. The group holding
        /// the insulin_report_chart rect has its clickable text removed in place. The document is
        /// then written back through an XmlWriter over a StringWriter, which emits a utf-16 XML
        /// declaration at the top of the result.
        /// </summary>
        private static string PurifyFirstPage(string ptsvgFirstPagePiesAndChart)
        {
            XmlDocument loXmlDoc = cSvgHelper.LoadDocumentWithXlinkNamespace(ptsvgFirstPagePiesAndChart);

            //Step 1: Remove the "along-X-year"-clickables
            XmlNode svgnode = loXmlDoc.SelectSingleNode("/svg");
            XmlNode loSvgNode = null;
            // lets iterate all childnodes:
            for (int x = 0; x < svgnode.ChildNodes.Count; x++)
            {
                XmlNode currentNode = svgnode.ChildNodes[x];
                string name = currentNode.Name;
                string lName = currentNode.LocalName;
                if (name == "g")
                {
                    loSvgNode = currentNode;
                    break;
                }
            }

            // Collected during the walk and adjusted afterwards, so the node tree is not edited by
            // AdjustTextSizeMargin while it is being indexed.
            List<XmlNode> loNodesOfInsulinReportSvg = new List<XmlNode>();

            for (int i = 0; i < loSvgNode.ChildNodes.Count; i++)
            {
                XmlNode loChild = loSvgNode.ChildNodes[i];
                string name = loChild.Name;
                string lName = loChild.LocalName;
                if (name == "g")
                {
                    XmlNode attribute = loChild.Attributes.GetNamedItem("class");
                    if (attribute != null && attribute.Value == "chart")
                    {
                        for (int j = 0; j < loChild.ChildNodes.Count; j++)
                        {
                            XmlNode loChildChild = loChild.ChildNodes[j];
                            if (loChildChild.Name == "rect")
                            {
                                XmlNode loIdFound = loChildChild.Attributes.GetNamedItem("id");
                                if (loIdFound == null)
                                {
                                    continue;
                                }

                                switch (loIdFound.Value)
                                {
                                    case "insulin_pie":
                                    case "bolus_types_pie":
                                    case "bolus_calc_pie":
                                        // The enclosing chart group is stored, not the rect,
                                        // because AdjustTextSizeMargin works on the group's g
                                        // children.
                                        loNodesOfInsulinReportSvg.Add(loChild);
                                        break;
                                    case "insulin_report_chart":
                                        RemoveWWeekNavigationClickables(loChild);
                                        break;
                                }
                            }
                            else
                            {
                                XmlNode loIdAttr = loChildChild.Attributes.GetNamedItem("id");
                            }
                        }
                    }
                }
            }


            foreach (XmlNode loNode in loNodesOfInsulinReportSvg)
            {
                AdjustTextSizeMargin(loNode);
            }

            // Serialises the edited document, so the returned string carries every change made
            // above.
            string result;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    loXmlDoc.WriteTo(xw);
                    xw.Flush();
                    result = sw.GetStringBuilder().ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Gathers only the direct image children of the given node and hands them to
        /// cSvgHelper.FixNoImageXmlElements; images nested deeper are not included.
        /// </summary>
        private static void FixNoDataImagePngs(XmlNode poNodeSvg)
        {
            List<XmlNode> loReturnList = new List<XmlNode>();
            for (int i = 0; i < poNodeSvg.ChildNodes.Count; i++)
            {
                XmlNode loChild = poNodeSvg.ChildNodes[i];
                string name = loChild.Name;
                string lName = loChild.LocalName;
                if (name == "image")
                {
                    loReturnList.Add(loChild);
                }
            }

            // Fix image elements that do not load
            cSvgHelper.FixNoImageXmlElements(loReturnList);
        }

        /// <summary>
        /// Removes every direct text child whose class is exactly "clickable". Matches are
        /// collected first and removed after the loop, because removing during the indexed loop
        /// would shift later siblings and skip some of them.
        /// </summary>
        private static void RemoveWWeekNavigationClickables(XmlNode poInsulinChartNode)
        {
            var loRemovedNodes = new List<XmlNode>();
            for (int i = 0; i < poInsulinChartNode.ChildNodes.Count; i++)
            {
                XmlNode loChild = poInsulinChartNode.ChildNodes[i];
                string name = loChild.Name;

                if (loChild.Name == "text")
                {
                    var enumerableXmlAttribute = loChild.Attributes;
                    foreach (XmlAttribute loCurrentXmlAttribute in enumerableXmlAttribute)
                    {
                        if (loCurrentXmlAttribute.Name == "class" && loCurrentXmlAttribute.Value == "clickable")
                        {
                            // this node contains the 2 "along-X-JAHR"-links, remove them
                            loRemovedNodes.Add(loChild);
                        }
                    }
                }
            }

            foreach (var removedNode in loRemovedNodes)
            {
                poInsulinChartNode.RemoveChild(removedNode);
            }
        }

        /// <summary>
        /// Works like PurifyFirstPage on the first g under the root svg. It removes chart groups
        /// whose rect children carry a pie id, and non-chart groups whose own id marks one of the
        /// three no-data placeholders. The result is serialised with a utf-16 XML declaration,
        /// which PurifyAndDrawWeeklyPage strips afterwards.
        /// </summary>
        private static string RemovePieCharts(string ptsvgFirstPagePiesAndChart)
        {
            XmlDocument loXmlDoc = cSvgHelper.LoadDocumentWithXlinkNamespace(ptsvgFirstPagePiesAndChart);

            XmlNode loSvgNode = loXmlDoc.SelectSingleNode("/svg");
            XmlNode loSvgChart = null;
            // lets iterate all childnodes:
            for (int x = 0; x < loSvgNode.ChildNodes.Count; x++)
            {
                XmlNode currentNode = loSvgNode.ChildNodes[x];
                string name = currentNode.Name;
                string lName = currentNode.LocalName;
                if (name == "g")
                {
                    loSvgChart = currentNode;
                    break;
                }
            }

            List<XmlNode> loNodesToRemove = new List<XmlNode>();

            for (int i = 0; i < loSvgChart.ChildNodes.Count; i++)
            {
                XmlNode loChild = loSvgChart.ChildNodes[i];

                if (loChild.Name == "g")
                {
                    var attribute = loChild.Attributes.GetNamedItem("class");
                    // The id is read here for the else-if branch, which applies only to groups
                    // that are not class "chart".
                    var attribNoData = loChild.Attributes.GetNamedItem("id");
                    if (attribute != null && attribute.Value == "chart")
                    {
                        for (int j = 0; j < loChild.ChildNodes.Count; j++)
                        {
                            XmlNode loChildChild = loChild.ChildNodes[j];
                            if (loChildChild.Name == "rect")
                            {
                                XmlNode loIdFound = loChildChild.Attributes.GetNamedItem("id");
                                if (loIdFound != null)
                                {
                                    switch (loIdFound.Value)
                                    {
                                        case "insulin_pie":
                                        case "bolus_types_pie":
                                        case "bolus_calc_pie":
                                            // The whole chart group is removed, not only the rect
                                            // that identified it.
                                            loNodesToRemove.Add(loChild);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                XmlNode loIdAttr = loChildChild.Attributes.GetNamedItem("id");
                            }
                        }
                    }
                    else if (attribNoData != null)
                    {
                        switch (attribNoData.Value)
                        {
                            case "insulin_NoData":
                            case "bolus_type_NoData":
                            case "bolus_calc_NoData":
                                loNodesToRemove.Add(loChild);
                                break;
                        }
                    }
                }
            }


            // Removal is deferred until after the walk so the indexed loop over loSvgChart's
            // children sees a stable list.
            foreach (XmlNode loChild in loNodesToRemove)
            {
                loSvgChart.RemoveChild(loChild);
            }

            string result;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    loXmlDoc.WriteTo(xw);
                    xw.Flush();
                    result = sw.GetStringBuilder().ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns pairs of nodes for each no-data image: the text node just before it, if any,
        /// followed by the image. When a text node is found, i is advanced so the image is read
        /// from the next sibling, and the loop's own increment then steps past both. A no-data
        /// image with no text in front of it adds null in place of the text node.
        /// </summary>
        private static List<XmlNode> DetermineNodataToPlotNodesToRemove(XmlNode poNodeSvg)
        {
            List<XmlNode> loZeitachseNode = new List<XmlNode>();

            for (int i = 0; i < poNodeSvg.ChildNodes.Count; i++)
            {
                XmlNode loChild = poNodeSvg.ChildNodes[i];
                string name = loChild.Name;

                XmlNode textNode = null;

                if (name == "text")
                {
                    textNode = loChild;
                    i++;
                }

                loChild = poNodeSvg.ChildNodes[i];

                if (loChild.Name != "image")
                {
                    continue;
                }

                XmlNode imageNode = loChild;
                foreach (XmlAttribute loCurrentXmlAttribute in imageNode.Attributes)
                {
                    if (loCurrentXmlAttribute.Name != "id")
                    {
                        continue;
                    }

                    switch (loCurrentXmlAttribute.Value)
                    {
                        case "insulin_NoData":
                        case "bolus_type_NoData":
                        case "bolus_calc_NoData":

                            loZeitachseNode.Add(textNode);
                            loZeitachseNode.Add(imageNode);
                            break;
                        default:
                            continue;
                    }
                }
            }

            return loZeitachseNode;
        }

        // changing the y value of the fields
        // based on their original distance
        private static void AdjustTextSizeMargin(XmlNode poChartNode)
        {
            List<XmlNode> loChildList = new List<XmlNode>();

            // valuePos is the offset of a value line below its title. titlePos is the smallest gap
            // allowed between one title and the next.
            int valuePos = 22;
            int titlePos = 63;

            // -1 marks a y value that has not been read yet, and the spacing step below runs only
            // when both the first and second title y values are set.
            double viTotalDailyDoseTitleY = -1;
            double viTotalDailyDoseValueY = -1;

            double viTotalDailyDoseTitle2Y = -1;

            // For each g child of a pie group, the title and value pairs are read from fixed
            // positions: ChildNodes[1].ChildNodes[k].ChildNodes[0] is the title and ChildNodes[1]
            // the value. When the second title sits less than 63 below the first, all lower lines
            // move down. For example, titles at y 100 and 140 give diffOfPos 23. The first value
            // moves to 122, the second title to 163 and the second value to 185. A third title at
            // 180 moves to 226, with its value at 248.
            foreach (XmlNode node in poChartNode.ChildNodes)
            {
                if (node != null && node.Name == "g")
                {
                    try
                    {
                        // The XmlNodeList indexer returns null for an out-of-range index, so these
                        // ?. chains yield null for a shallow structure instead of throwing.
                        var loTotalDailyDoseTitle = node != null ? node.ChildNodes[1]?.ChildNodes[0]?.ChildNodes[0] : null;

                        var loTotalDailyDoseValue =
                            node != null ? node.ChildNodes[1]?.ChildNodes[0]?.ChildNodes[1] : null;

                        var loAverageInsulinTitle = node != null ? node.ChildNodes[1]?.ChildNodes[1]?.ChildNodes[0] : null;

                        var loAverageInsulinValue = node != null ? node.ChildNodes[1]?.ChildNodes[1]?.ChildNodes[1] : null;

                        // INSULIN >> where pies are supposed to be
                        // also check the second parent 
                        XmlNode loSecTitle = null;
                        XmlNode loSecValue = null;
                        if (node != null && node.HasChildNodes && node.ChildNodes.Count >= 2)
                        {
                            XmlNode loInsulinChartChildNode = node.ChildNodes[1];
                            if (loInsulinChartChildNode.HasChildNodes && loInsulinChartChildNode.ChildNodes.Count >= 3)
                            {
                                XmlNode loInsulinChartNodeChild3 = loInsulinChartChildNode.ChildNodes[2];
                                if (loInsulinChartNodeChild3.HasChildNodes)
                                {
                                    if (loInsulinChartNodeChild3.ChildNodes.Count >= 1)
                                    {
                                        loSecTitle = loInsulinChartNodeChild3.ChildNodes[0];
                                    }

                                    if (loInsulinChartNodeChild3.ChildNodes.Count >= 2)
                                    {
                                        loSecValue = loInsulinChartNodeChild3.ChildNodes[1];
                                    }
                                }
                            }
                        }

                        if (loTotalDailyDoseTitle != null && loTotalDailyDoseTitle.Name == "text")
                        {
                            viTotalDailyDoseTitleY =
                                double.Parse(loTotalDailyDoseTitle.Attributes["y"].Value,
                                    CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            // Without a text title in the first slot the group is skipped, and
                            // none of its y attributes change.
                            continue;
                        }

                        if (loAverageInsulinTitle != null && loAverageInsulinTitle.Name == "text")
                        {
                            viTotalDailyDoseValueY =
                                double.Parse(loAverageInsulinTitle.Attributes["y"].Value,
                                    CultureInfo.InvariantCulture);
                        }

                        if (loSecTitle != null && loSecTitle.Name == "text")
                        {
                            viTotalDailyDoseTitle2Y =
                                double.Parse(loSecTitle.Attributes["y"].Value, CultureInfo.InvariantCulture);
                        }


                        if ((viTotalDailyDoseValueY - viTotalDailyDoseTitleY < titlePos) &&
                            viTotalDailyDoseTitleY != -1 && viTotalDailyDoseValueY != -1)
                        {
                            // diffOfPos is how far the second title must move down to reach
                            // exactly titlePos below the first; the third pair is moved by twice
                            // that.
                            double diffOfPos = titlePos - (viTotalDailyDoseValueY - viTotalDailyDoseTitleY);
                            loTotalDailyDoseValue.Attributes["y"].Value =
                                (viTotalDailyDoseTitleY + valuePos).ToString(CultureInfo.InvariantCulture);

                            loAverageInsulinTitle.Attributes["y"].Value =
                                (viTotalDailyDoseValueY + diffOfPos).ToString(CultureInfo.InvariantCulture);

                            loAverageInsulinValue.Attributes["y"].Value =
                                (viTotalDailyDoseValueY + diffOfPos + valuePos).ToString(CultureInfo.InvariantCulture);

                            if (viTotalDailyDoseTitle2Y != -1)
                            {
                                loSecTitle.Attributes["y"].Value =
                                    (viTotalDailyDoseTitle2Y + (2 * diffOfPos)).ToString(CultureInfo.InvariantCulture);
                                loSecValue.Attributes["y"].Value =
                                    (viTotalDailyDoseTitle2Y + (2 * diffOfPos) + valuePos).ToString(CultureInfo.InvariantCulture);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A missing y attribute or an unparsable number ends the work on this
                        // group only; the error is logged and the next g child is still processed.
                        aLogger.LogException<cInsulinReportWeeklyView>(e, "Error in XML Node");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a centred text element from the first child of loChild, which must have x, y and
        /// width attributes and a child whose inner text is the label. For example, x 100 and width
        /// 60 give a centre x of 130, and y 40 becomes 55. The label is split into lines unless
        /// pbForceOneLine is set. Each line becomes a tspan with grey fill and the same x, so every
        /// line is centred, and lines after the first step down by 1.2em.
        /// </summary>
        private static XmlNode CreateLabelXmlNode(XmlDocument loXmlDoc, XmlNode loChild, bool pbForceOneLine = false,
            int piFontsize = 0)
        {
            string ltXValue = loChild.ChildNodes[0].Attributes.GetNamedItem("x").Value;
            string ltYValue = loChild.ChildNodes[0].Attributes.GetNamedItem("y").Value;
            string ltText = loChild.ChildNodes[0].ChildNodes[0].InnerText;
            double dWidthOfReference = double.Parse(loChild.ChildNodes[0].Attributes.GetNamedItem("width").Value,
                CultureInfo.InvariantCulture) / 2;

            ltXValue = Math.Round(double.Parse(ltXValue, CultureInfo.InvariantCulture) + dWidthOfReference).ToString();
            XmlNode textNode = loXmlDoc.CreateElement("text");

            XmlAttribute loXAtt = loXmlDoc.CreateAttribute("x");
            loXAtt.Value = ltXValue;
            XmlAttribute loYAtt = loXmlDoc.CreateAttribute("y");
            int yValNumber = (int)Math.Round(double.Parse(ltYValue, CultureInfo.InvariantCulture) + 15);
            loYAtt.Value = yValNumber.ToString();
            XmlAttribute lotextAnchorAtt = loXmlDoc.CreateAttribute("text-anchor");
            lotextAnchorAtt.Value = "middle";
            textNode.Attributes.Append(loXAtt);
            textNode.Attributes.Append(loYAtt);
            textNode.Attributes.Append(lotextAnchorAtt);

            string[] loNoDataToPlotText =
                pbForceOneLine ? new[] { ltText } : BreakNoDataToPlotText(ltText);

            for (int i = 0; i < loNoDataToPlotText.Length; i++)
            {
                XmlNode labelNode = loXmlDoc.CreateElement("tspan");
                if (i > 0)
                {
                    XmlAttribute loAttDy = loXmlDoc.CreateAttribute("dy");
                    loAttDy.Value = "1.2em";
                    labelNode.Attributes.Append(loAttDy);
                }

                // A font size is written only when piFontsize is positive, so the default of 0
                // leaves the size to inherited styles.
                if (piFontsize > 0)
                {
                    XmlAttribute loAttSize = loXmlDoc.CreateAttribute("font-size");
                    loAttSize.Value = piFontsize.ToString();
                    labelNode.Attributes.Append(loAttSize);
                }

                XmlAttribute loAttFill = loXmlDoc.CreateAttribute("fill");
                loAttFill.Value = "#666666";
                labelNode.Attributes.Append(loAttFill);

                XmlAttribute loLabelX = loXmlDoc.CreateAttribute("x");
                loLabelX.Value = ltXValue;
                labelNode.Attributes.Append(loLabelX);

                labelNode.InnerText = loNoDataToPlotText[i];
                textNode.AppendChild(labelNode);
            }

            return textNode;
        }

        /// <summary>
        /// Text longer than piLength characters is split at the middle word into two lines. For
        /// example, "No data to plot available" (25 characters, 5 words) becomes "No data" and "to
        /// plot available". A single word longer than the limit gives an empty first line and the
        /// whole word as the second line.
        /// </summary>
        private static string[] BreakNoDataToPlotText(string ptNoDataToPlot, int piLength = 20)
        {
            if (ptNoDataToPlot.Length > piLength)
            {
                string[] words = ptNoDataToPlot.Split(' ');
                int liHalfWordCount = words.Length / 2;
                var s1 = String.Join(" ", words, 0, liHalfWordCount);
                var s2 = String.Join(" ", words, liHalfWordCount, words.Length - liHalfWordCount);
                return new[] { s1, s2 };
            }

            return new[] { ptNoDataToPlot };
        }

        /// <summary>
        /// Generates a list-list of strings representing the values to insert into the statistics block.
        /// </summary>
        /// <returns></returns>
        private List<List<cTableCellContent>> GenerateStatisticsTableMatrix()
        {
            // Table column header
            List<cTableCellContent> paValWeek = new List<cTableCellContent>();
            // The three lists become the three table columns: the first two hold two entries each
            // and the third holds one.
            List<cTableCellContent> paVal4Weeks = new List<cTableCellContent>();
            List<cTableCellContent> paVal12Weeks = new List<cTableCellContent>();

            // When a resource lookup returns null, each label below falls back to its English
            // text.
            iFormatting loFormatting = moPdfReportData.Formatting;

            // Get the statistics (for better readability)
            cStatisticsResult statisticsResult;

            // Read without a null check, so the entries below need a non-null StatisticsResult;
            // only the carbohydrate entry guards with ?.
            statisticsResult = moPdfReportData.StatisticsResult;

            cStatisticsAndSVGHelper oStatisticsAndSVGHelper =
                new cStatisticsAndSVGHelper(0.5f);

            // Standardize
            // Total daily doses
            paValWeek.Add(new cTableCellContent()
            {
                Label = MylifeTranslation.ResourceManager.GetString("TotalDailyDose",
                            moPdfReportData.CurrentCulture) ?? "Ø Total daily dose [U/d]:",
                Value =
                    oStatisticsAndSVGHelper.GetFormattedValueForDecimalAndLabelModel(
                        statisticsResult.AverageDailyTotalInsulin, loFormatting)
            });

            // media diaria de dosis basales
            paValWeek.Add(new cTableCellContent()
            {
                Label = MylifeTranslation.ResourceManager.GetString("BasalDay",
                            moPdfReportData.CurrentCulture) ?? "Ø Basal insulin [U/day]:",
                Value =
                    oStatisticsAndSVGHelper.GetFormattedValueForDecimalAndLabelModel(
                        statisticsResult.AverageDailyBasalInsulin, loFormatting)
            });
            // media de dosis de bolos
            paVal4Weeks.Add(new cTableCellContent()
            {
                Label = MylifeTranslation.ResourceManager.GetString("AvgBolusInsulin",
                            moPdfReportData.CurrentCulture) ?? "Ø Bolus insulin [U/day]:",
                Value =
                    oStatisticsAndSVGHelper.GetFormattedValueForDecimalAndLabelModel(
                        statisticsResult.AverageDailyBolusInsulin, loFormatting)
            });

            // The bolus count is cast to decimal and formatted directly through the formatting
            // service, not through the helper used for the other averages.
            paVal4Weeks.Add(new cTableCellContent()
            {
                Label = MylifeTranslation.ResourceManager.GetString("AvgBolusDoses",
                            moPdfReportData.CurrentCulture) ?? "Ø Number of bolus [no./day]:",
                Value =
                    loFormatting
                        .GetFormattedDecimal(
                            (decimal)statisticsResult
                                .AverageBoliReadingsPerDay)
            });

            // The unit text follows the user's nutrition unit preference and is inserted into the
            // {0} placeholder of the carbohydrate label.
            string ptFoodIntakeUnit =
                moPdfReportData.UserPreferences.PreferredNutritionUnit == eNutritionUnit.BE
                    ? MylifeTranslation.ResourceManager.GetString("FoodIntakeBE",
                        moPdfReportData.CurrentCulture)
                    : MylifeTranslation.ResourceManager.GetString("FoodIntakeG",
                        moPdfReportData.CurrentCulture);
            // When the average carbohydrate value is null, the helper's fallback constant is shown
            // instead.
            paVal12Weeks.Add(new cTableCellContent()
            {
                Label = string.Format(MylifeTranslation.ResourceManager.GetString(
                    "CarbohydratesDay", moPdfReportData.CurrentCulture) ??
                                      "Ø Carbohydrates [{0}/day]", ptFoodIntakeUnit),
                Value = statisticsResult?.AverageCarbPerDay != null
                    ? statisticsResult.AverageCarbPerDay
                    : oStatisticsAndSVGHelper.STATISTIC_NULL_FALLBACK_VALUE
            });

            // Create matrix
            return new List<List<cTableCellContent>>() { paValWeek, paVal4Weeks, paVal12Weeks };
        }

        /// <summary>
        /// Called to create the weekly pie chart page
        /// </summary>
        /// <param name="poPDFPage"></param>
        /// <param name="parrWeeklySvgs"></param>
        /// <param name="poSvgDrawer"></param>
        /// <returns></returns>
        private void CreateWeeklyPage(SKCanvas poPDFPage, string[] parrWeeklySvgs,
            iSvgChartDrawer poSvgDrawer)
        {
            // With no SVGs the body stays empty, while the caller still draws the header and
            // footer for this page.
            if (parrWeeklySvgs == null || parrWeeklySvgs.Count() < 1)
            {
                return;
            }

            //Save state
            poPDFPage.Save();

            //translate to X-Margin
            poPDFPage.Translate(MarginLeft, 0);

            // page body voor svg as width, height  and translation for this MarginsPage
            int width = Width - MarginLeft - MarginRight;
            // Each of the two stacked charts is given half of the height that remains above the
            // bottom margin.
            int height = (Height - MarginBottom) / 2;
            float fSvgWithFromConfig = 1250;
            float fSvgHeightFromConfig = 260;

            // The first SVG is drawn at the canvas top with a viewport starting at y 70. The
            // second is shifted down 470 units with a viewport starting at y 470, so both charts
            // fit on one page.
            PurifyAndDrawWeeklyPage(poPDFPage, poSvgDrawer, width, height, fSvgWithFromConfig, fSvgHeightFromConfig, parrWeeklySvgs[0],
                0, 70, 1300, 300, 0, 0);
            if (parrWeeklySvgs.Count() >= 2)
            {
                PurifyAndDrawWeeklyPage(poPDFPage, poSvgDrawer, width, height, fSvgWithFromConfig, fSvgHeightFromConfig, parrWeeklySvgs[1],
                    0, 470, 1300, 300, 0, 470);
            }

            //Restore State
            poPDFPage.Restore();
            return;
        }

        /// <summary>
        /// The order of steps matters. The SVG is escaped and its pies removed first, which also
        /// serialises it with an XML declaration. That declaration is stripped next, then the
        /// canvas is translated, the viewport window is set, opacity 0 is turned into 1, and the
        /// drawer renders into the given width and height. Save and Restore keep the translation
        /// local to this call.
        /// </summary>
        internal static void PurifyAndDrawWeeklyPage(SKCanvas poPDFPage, iSvgChartDrawer poSvgDrawer, int piAvailableWidthTotal, int piAvailableHeight, float pfSvgWidthChart, float pfSvgHeightChart, string ptWeeklySvg, int piViewPortX, int piViewPortY, int piViewPortWidth, int piViewPortHeight, float pfTranslationX, float pfTranslationY)
        {
            string ptWeeklySvgWoHTMLEntity = cSvgHelper.EscapeHtmlCharactersForXml(ptWeeklySvg);
            // The pie charts are removed here, to be re-added as an image coming from Bitmap (View).
            ptWeeklySvgWoHTMLEntity = RemovePieCharts(ptWeeklySvgWoHTMLEntity);
            // Saved here and restored after drawing, so the translation below does not carry over
            // to the next SVG on the same page.
            poPDFPage.Save();
            // Workaround for xml version instruction with encoding that cannot be converted by svg-library
            ptWeeklySvgWoHTMLEntity = ptWeeklySvgWoHTMLEntity.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>",
                string.Empty);

            // Workaround for xml version instruction with encoding that cannot be converted by svg-library
            ptWeeklySvgWoHTMLEntity = ptWeeklySvgWoHTMLEntity.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                string.Empty);
            // Translation happens after the string edits and before drawing, so only the rendered
            // chart is offset.
            poPDFPage.Translate(pfTranslationX, pfTranslationY);
            string result =
                cSvgHelper.SetViewPortWindow(piViewPortX, piViewPortY, piViewPortWidth, piViewPortHeight,
                    ptWeeklySvgWoHTMLEntity);
            result = result.Replace("opacity: 0", "opacity: 1");

            poSvgDrawer.DrawSvg(poPDFPage, piAvailableWidthTotal, piAvailableHeight, pfSvgWidthChart, pfSvgHeightChart, result);
            poPDFPage.Restore();
        }

        /// <summary>
        /// Create insulin pdf report page (first and second page)
        /// </summary>
        /// <param name="poPDFDocument"></param>
        /// <param name="piStartPage"></param>
        /// <param name="piTotalPage"></param>
        public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
        {
            // Base-class fields used when drawing footers; miCurrentPDFPageNumber is advanced for
            // each weekly page below.
            miTotalAmountOfPDFPages = piTotalPage;
            miCurrentPDFPageNumber = piStartPage;

            this.PageTitle =
                MylifeTranslationDesigner.GetString("InsulinReport", moPdfReportData.CurrentCulture);

            var insulinReportSvgs = moPdfReportData.Pages.FirstOrDefault(p => p.Page == ePDFReportPage.InsulinReport)
                ?.ChartImagesAsSvg;

            List<string> lrSvgFirstPie = new List<string>();
            try
            {
                // Take(1) holds at most the first SVG. When the list is null this gives null,
                // which CreatePageContentFirstPage turns into an empty SVG.
                lrSvgFirstPie = insulinReportSvgs?.Take(1)?.ToList();
            }
            catch
            {
                aLogger.LogError(this, "donut svg for insulin pdf page was not available.");
            }

            // A single drawer instance is reused for the first page and every weekly page.
            iSvgChartDrawer poSvgFromStringSvgDrawer = new cSvgFromStringSvgDrawer(true);
            // The first page is always written, even when there are no SVGs at all, which matches
            // the minimum of one page counted by GetMaxAmountOfPagesForView.
            using (var page = poPDFDocument.BeginPage(Width, Height))
            {
                //Create Header (Heading and Logo)
                CreateHeader(page, PageLogo.AsSkRect(),
                    PageHeading.AsSkRect(), PageHeader.AsSkRect());

                //Create Page content
                CreatePageContentFirstPage(page, lrSvgFirstPie, poSvgFromStringSvgDrawer);

                //Create Footer (Page-Infos)
                CreateFooter(page, PageFooter.AsSkRect());

                poPDFDocument.EndPage();
            }

            // Without an SVG list only the first page exists.
            if (insulinReportSvgs == null)
                return;

            var count = insulinReportSvgs.Count();

            // i steps 0, 2, 4 and so on, and each pass takes the SVGs at indexes 1 + i and 2 + i.
            // For example, 4 SVGs give one page with indexes 1 and 2 and another with index 3
            // alone. With the first page that makes 3 pages, the same as
            // GetMaxAmountOfPagesForView returns.
            for (int i = 0; i < count - 1; i = i + 2)
            {
                // Incremented before the page is opened, so the footer of each weekly page shows
                // its own number.
                miCurrentPDFPageNumber++;
                using (var page = poPDFDocument.BeginPage(Width, Height))
                {
                    //Create Header (Heading and Logo)
                    CreateHeader(page, PageLogo.AsSkRect(),
                        PageHeading.AsSkRect(), PageHeader.AsSkRect());

                    // Skip and Take return fewer than two items for the final odd SVG, and
                    // CreateWeeklyPage then draws only the first chart slot.
                    CreateWeeklyPage(page, insulinReportSvgs?.Skip(1 + i).Take(2).ToArray(), poSvgFromStringSvgDrawer);

                    //Create Footer (Page-Infos)
                    CreateFooter(page, PageFooter.AsSkRect());

                    poPDFDocument.EndPage();
                }
            }
        }
    }
}
