/*
 * Renders the distribution view as two PDF pages: the first holds a three-column statistics table
 * above the chart area, and the second holds the distribution chart. One SVG string from the chart
 * engine is parsed twice into XML, once per page. Each copy drops the charts and no-data elements
 * that belong to the other page, and the first copy also gets its donut captions spaced apart and
 * its checkbox elements removed. The height of the whole SVG and the y of the distribution chart's
 * rect then give each copy a viewBox, so page one shows the top band and page two the rest.
 * CreatePages runs CalculateSvgParts before any CreatePageContent call, because drawing reads the
 * stored parts by page index.
 */
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
	internal class cDistributionView : aPDFPage
	{
		/// <summary>
		/// Two SVG strings indexed by page number (0 and 1), set by CalculateSvgParts and read by
		/// CreatePageContent; both stay empty strings when the chart engine gives no SVG.
		/// </summary>
		private List<string> mlstSvgParts;
		/// <summary>
		/// Y in SVG units where the second page's band starts: the distribution_chart rect's y, or
		/// 420 when it cannot be read. It also ends the first page's viewBox.
		/// </summary>
		private int miStartHeight2ndSvg;
		/// <summary>
		/// Height of the whole source SVG from its height attribute, or 2000 when that is not an
		/// integer; the second viewBox runs from miStartHeight2ndSvg up to this value.
		/// </summary>
		private int miTotalSvgHeight;

		internal cDistributionView(IPDFReportData poPdfReportData, ePageFormat pePageFormat)
			: base(poPdfReportData, pePageFormat)
		{
			// The title comes straight from the resource entry for the report's culture, with no
			// fallback text as Translate would give.
			PageTitle = MylifeTranslation.ResourceManager.GetString("Distribution", moPdfReportData.CurrentCulture);
		}

		public override void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
		{
			// The page counters come from the caller; the current number advances after each
			// finished page, so each page gets its own number.
			miTotalAmountOfPDFPages = piTotalPage;
			miCurrentPDFPageNumber = piStartPage;

			int svgHeight = 440;
			int captionsHeight = 150;
			// Kept equal to the value GetMaxAmountOfPagesForView reports, which the caller uses
			// for page numbering.
			int lAmountOfPages = 2;

			// Takes the first SVG of the distribution view entry; with no such entry or no image
			// list the result is null, and CalculateSvgParts then leaves both parts empty.
			string lsSvgFullFromChartEngine = moPdfReportData.Pages
				.FirstOrDefault(p => p.Page == ePDFReportPage.DistributionView)
				?.ChartImagesAsSvg?[0];
			// Style text "opacity: 0" becomes "opacity: 1", so elements written as invisible are
			// drawn.
			lsSvgFullFromChartEngine = lsSvgFullFromChartEngine?.Replace("opacity: 0", "opacity: 1");
			// Must run before the loop, because CreatePageContent reads mlstSvgParts by page
			// index.
			CalculateSvgParts(lsSvgFullFromChartEngine);

			for (int i = 0; i < lAmountOfPages; i++)
			{
				int svgStartHeight;
				int lYOffsetForPage;
				if (i == 0)
				{
					lYOffsetForPage = svgHeight + captionsHeight;
					svgStartHeight = 0;
				}
				else
				{
					lYOffsetForPage = miTotalSvgHeight - svgHeight;
					svgStartHeight = -svgHeight;
				}
				try
				{
					// BeginPage opens a canvas of the page size; header, content and footer draw
					// on it in that order, and EndPage closes the page before the counter moves
					// on.
					using (var page = poPDFDocument.BeginPage(Width, Height))
					{
						CreateHeader(page, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
						CreatePageContent(page, svgStartHeight, lYOffsetForPage, i);
						CreateFooter(page, PageFooter.AsSkRect());
						poPDFDocument.EndPage();
						miCurrentPDFPageNumber++;
					}
				}
				catch (Exception ex)
				{
					// Failures are logged with this page as the source and then rethrown, so the
					// report build stops instead of silently leaving out the page.
					aLogger.LogException(this, ex);
					throw;
				}
			}
		}

		public override int GetMaxAmountOfPagesForView()
		{
			// Must stay in step with lAmountOfPages in CreatePages.
			return 2;
		}

		protected void CreatePageContent(SKCanvas poPageCanvas, int piYOffset, int piHeight, int piPageNr)
		{
			// Three columns of label/value cells; only page 0 fills them, so page 1 passes an
			// empty list and shows no table.
			List<List<cTableCellContent>> lstValuesToPlot = new List<List<cTableCellContent>>();
			// Fill table with Values from statistics
			if (piPageNr == 0)
			{
				lstValuesToPlot.Add(BuildCol1(moPdfReportData.Formatting, moPdfReportData.StatisticsResult));
				lstValuesToPlot.Add(BuildCol2(moPdfReportData.Formatting, moPdfReportData.StatisticsResult));
				lstValuesToPlot.Add(BuildCol3(moPdfReportData.Formatting, moPdfReportData.StatisticsResult));
			}

			// Save and the matching Restore bracket both translations, so later drawing on the
			// page, such as the footer, starts from the untranslated origin.
			poPageCanvas.Save();
			poPageCanvas.Translate(MarginLeft, 0);

			// Together with the margin shift, moves the origin to the left content edge just below
			// the header.
			poPageCanvas.Translate(0, PageHeader.Height);

			using (var headingPaint = eFont.DistributionViewTableBold.GetFont())
			{
				using (var valuePaint = eFont.DistributionViewTableLight.GetFont())
				{
					// Example: a content width of 525 gives a KPI width of 35 and other columns of
					// (525 - 105) / 3 = 140, so three of each fill the width exactly.
					float widthKpi = (Width - MarginLeft - MarginRight) / 15f;
					float widthOtherColumns = (Width - MarginLeft - MarginRight - 3 * widthKpi) / 3f;
					float clientSpecificRelativeFontSizeTables = 13f;
					float totalChartWidth = Width - MarginLeft - MarginRight;
					int svgWidth = Width - MarginLeft - MarginRight;
					int svgHeight = Height - MarginBottom;
					float lfSvgWidth = 1200;
					float lfSvgHeight = 1500;
					// Page 0 uses a narrower source viewport than page 1; both are 750 high.
					if (piPageNr == 0)
					{
						lfSvgWidth = 1050;
						lfSvgHeight = 750;
					}
					else
					{
						lfSvgWidth = 1300;
						lfSvgHeight = 750;
					}

					cStatisticsAndSVGHelper lcStatisticsStatisticsAndSVGHelper;
					lcStatisticsStatisticsAndSVGHelper = new cStatisticsAndSVGHelper(0.5f);
					// piPageNr must be 0 or 1, the only indices mlstSvgParts has.
					string lsTempSvgString = mlstSvgParts[piPageNr];

					lcStatisticsStatisticsAndSVGHelper.DrawFilterStatisticsChart(poPageCanvas, moPdfReportData, headingPaint, valuePaint,
					widthKpi, widthOtherColumns, lstValuesToPlot, moPdfReportData.CurrentCulture, totalChartWidth, svgWidth, svgHeight,
					lfSvgWidth, lfSvgHeight, new cSvgFromStringSvgDrawer(true), lsTempSvgString, clientSpecificRelativeFontSizeTables, piPageNr == 0);
				}
			}

			poPageCanvas.Restore();
		}

		private List<cTableCellContent> BuildCol1(iFormatting piFormatting, cStatisticsResult poResult)
		{
			// Each label becomes a dictionary key. An ArgumentNullException from any step is
			// logged and the rows added before it are still returned. A label equal to an earlier
			// one makes Add throw ArgumentException, which is not caught here.
			Dictionary<string, string> lOutputDict = new Dictionary<string, string>();
			// CGM data gives days, active percentage and average rows; other data gives reading
			// count, readings per day, average and HbA1c rows.
			if (moPdfReportData.StatisticsResult.IsCGMData)
			{
				try
				{
					var labelCaptionNumberOfDays = Translate("NumberOfDays", "Number of Days:");
					var labelCaptionCGMActive = Translate("TimeCGMIsActive", "% Time CGM is active [%]:");

					// Falls back to fixed English text when the result carries no label.
					var labelCaptionGlucoseAverage = poResult.CgmAverageValueLabel ?? "avg Glucose:";

					lOutputDict.Add(labelCaptionNumberOfDays, poResult.DistinctDaysCount.ToString());
					lOutputDict.Add(labelCaptionCGMActive, piFormatting.GetFormattedDecimal(poResult.PercentageCGMActive, displayedDecimalPlaces: 1));
					lOutputDict.Add(labelCaptionGlucoseAverage, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, displayedDecimalPlaces: 1));			//BGAVG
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
					var glucoseAvgLabel = GetLabelForAverageGlucose(false, moPdfReportData.StatisticsResult);

					lOutputDict.Add(Translate("NumberOfBGReadings", "Number of BG readings:"), piFormatting.GetFormattedDecimal(poResult.BgReadingsCount));
					lOutputDict.Add(Translate("AvgReadingPerDay", "Ø Readings/day:"), piFormatting.GetFormattedDecimal(poResult.BgAverageReadingsPerDay, displayedDecimalPlaces: 1));			//BGNoAVG 
					lOutputDict.Add(glucoseAvgLabel, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, displayedDecimalPlaces: 1));			//BGAVG
					lOutputDict.Add(poResult.HbA1cValueLabel ?? "Estimated HbA1c [%]:", piFormatting.GetFormattedDecimal(poResult.HbA1c));					//HbA1c
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
				}
			}

			return CreateListBlockFromDict(lOutputDict);
		}

		private List<cTableCellContent> BuildCol2(iFormatting piFormatting, cStatisticsResult poResult)
		{
			Dictionary<string, string> lOutputDict = new Dictionary<string, string>();
				try
				{
					// This column is the same in both modes: within, above and below target
					// percentages, each formatted to one decimal place.
					var labelCaptionGlucoseAverageWithinTarget = Translate("PctWithinTarget", "Within target[%]:");
					var labelCaptionGlucoseAverageAboveTarget = Translate("PctAboveTarget", "Above target [%]:");
					var labelCaptionGlucoseAverageBellowTarget = Translate("PctBelowTarget", "Below target [%]:");

					lOutputDict.Add(labelCaptionGlucoseAverageWithinTarget, piFormatting.GetFormattedDecimal(poResult.WithinTargetRangeBgPercentage, displayedDecimalPlaces: 1));
					lOutputDict.Add(labelCaptionGlucoseAverageAboveTarget, piFormatting.GetFormattedDecimal(poResult.AboveTargetRangeBgPercentage, displayedDecimalPlaces: 1));
					lOutputDict.Add(labelCaptionGlucoseAverageBellowTarget, piFormatting.GetFormattedDecimal(poResult.BellowTargetRangeBgPercentage, displayedDecimalPlaces: 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 2 Dictionary Failed BGM Mode");
				}

			return CreateListBlockFromDict(lOutputDict);
		}

		private List<cTableCellContent> BuildCol3(iFormatting piFormatting, cStatisticsResult poResult)
		{
			Dictionary<string, string> lOutputDict = new Dictionary<string, string>();
			if (moPdfReportData.StatisticsResult.IsCGMData)
			{
				try
				{
					// Uses "0:" as the label when the result has no standard deviation label.
					lOutputDict.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, displayedDecimalPlaces: 1));
					// The value is the result's coefficient-of-variation label text as it stands,
					// or empty when null, with no number formatting.
					lOutputDict.Add(Translate("GlucoseVariability", "Glucose Variability* [%]:"), poResult.CoefficientOfVariationLabel ?? string.Empty);
					lOutputDict.Add(Translate("GlucoseManagementIndicator", "Glucose Management Indicator (GMI)"), piFormatting.GetFormattedDecimal(poResult.GMI, displayedDecimalPlaces: 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 3 Dictionary Failed CGM Mode");
				}
			}
			else
			{
				try
				{
					// Hyper and hypo amounts are formatted without a decimal-places argument,
					// unlike the standard deviation below.
					lOutputDict.Add(Translate("HyperColon", "Hyper:"), piFormatting.GetFormattedDecimal(poResult.HyperBGAmoount));
					lOutputDict.Add(Translate("HypoColon", "Hypo:"), piFormatting.GetFormattedDecimal(poResult.HypoBGAmoount));
					lOutputDict.Add(poResult.StandardDeviationLabel ?? "0:", piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, displayedDecimalPlaces: 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 3 Dictionary Failed BGM Mode");
				}
			}

			return CreateListBlockFromDict(lOutputDict);
		}

		private List<cTableCellContent> CreateListBlockFromDict(Dictionary<string, string> poDict)
		{
			// Each key/value pair becomes one cell, with the key as Label and the value as Value;
			// an empty dictionary gives an empty list.
			List<cTableCellContent> lstReturn = new List<cTableCellContent>();
			foreach (var lCurrentDictElement in poDict)
			{
				lstReturn.Add(new cTableCellContent()
				{
					Label = lCurrentDictElement.Key,
					Value = lCurrentDictElement.Value
				});
			}

			return lstReturn;
		}

		private string Translate(string ptTranslationText, string ptDefault = null)
		{
				// GetString returns null when no resource has the key, so ptDefault is used; with
				// no default given, the result is null.
				return MylifeTranslation.ResourceManager.GetString(ptTranslationText, moPdfReportData.CurrentCulture) ?? ptDefault;
		}

		#region SVGsplitforindivualdraw
		private void CalculateSvgParts(string ptSvgFullFromChartEngine)
		{
			// Both parts start empty, so a missing or blank SVG still leaves indices 0 and 1
			// readable.
			mlstSvgParts = new List<string>() { string.Empty, string.Empty };
			if (string.IsNullOrWhiteSpace(ptSvgFullFromChartEngine))
			{
				return;
			}

			// do conversion for äöü (cannot be casted correct from engine som convert here)
			string lsCleanChartData = cSvgHelper.EscapeHtmlCharactersForXml(ptSvgFullFromChartEngine);

			XmlNode lNode;
			// Each call parses its own XmlDocument because removal edits the tree. The out node is
			// overwritten, so afterwards lNode is the svg root of the second page's document,
			// whose other charts are already removed.
			mlstSvgParts[0] = RemoveChartsNotBelongingToThisPage(lsCleanChartData, 0, out lNode); // Start page 1
			mlstSvgParts[1] = RemoveChartsNotBelongingToThisPage(lsCleanChartData, 1, out lNode); // Start page 2

			// Reads the total height and the second band's start from that second-page document.
			ExtractPositionData(lNode);

			// XmlWriter over a StringWriter writes a utf-16 declaration, since StringWriter
			// reports UTF-16 encoding; both declaration forms are stripped from both parts.
			mlstSvgParts[1] = mlstSvgParts[1].Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
			mlstSvgParts[1] = mlstSvgParts[1].Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", string.Empty);
			mlstSvgParts[0] = mlstSvgParts[0].Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
			mlstSvgParts[0] = mlstSvgParts[0].Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", string.Empty);
			// The "+ 4" skips past "<svg" to find the end of the opening tag. These indices, taken
			// from the second part, are also applied to the first, which relies on both parts
			// having identical text up to that tag's end.
			int liSvgNodeIdx = mlstSvgParts[1].IndexOf("<svg");
			int liSvgNodeEndIdx = mlstSvgParts[1].IndexOf(">", liSvgNodeIdx + 4);
			string lsPart1 = mlstSvgParts[1].Substring(0, liSvgNodeIdx);
			string lsPart12 = mlstSvgParts[0].Substring(0, liSvgNodeIdx);
			string lsPart2 = mlstSvgParts[1].Substring(liSvgNodeEndIdx + 1);
			string lsPart22 = mlstSvgParts[0].Substring(liSvgNodeEndIdx + 1);
			// Rebuilds the opening tag, dropping its original attributes. Example: total height
			// 2000 and start 420 give viewBox "0 420 1300 1580" here and "0 0 1300 420" for the
			// first part.
			mlstSvgParts[1] = lsPart1 + string.Format("<svg viewBox=\"0 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", miStartHeight2ndSvg, miTotalSvgHeight - miStartHeight2ndSvg) + lsPart2;
			mlstSvgParts[0] = lsPart12 + string.Format("<svg viewBox=\"0 {0} 1300 {1}\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">", 0, miStartHeight2ndSvg) + lsPart22;
			// Fully transparent rgba colour attribute values become "none".
			mlstSvgParts[0] = mlstSvgParts[0].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
			mlstSvgParts[1] = mlstSvgParts[1].Replace("\"rgba(0,0,0,0)\"", "\"none\"");
		}

		private static string RemoveChartsNotBelongingToThisPage(string ptSvgFullFromChartEngine, int piPageNr, out XmlNode poNodeSvg)
		{
			// Page 0 keeps everything except the distribution chart; page 1 drops the other charts
			// and the no-data elements with suffix 0.
			bool lbIsFirstPage = piPageNr == 0;
			XmlDocument lXmlDoc = new XmlDocument();
			lXmlDoc.LoadXml(ptSvgFullFromChartEngine);
			// "/svg" matches only a root element named svg in no namespace; otherwise poNodeSvg is
			// null and the loop below throws NullReferenceException.
			poNodeSvg = lXmlDoc.SelectSingleNode("/svg");

			string lsReturn;
			List<XmlNode> lRemoveChildElement = new List<XmlNode>();
			XmlNode lNode = null;

			// The first g child of the root is the container of all charts; if there is none,
			// lNode stays null and the next loop throws.
			for (int i = 0; i < poNodeSvg.ChildNodes.Count; i++)
			{
				XmlNode loChild = poNodeSvg.ChildNodes[i];
				string nodeType = loChild.Name;
				string nodeValue = loChild.LocalName;

				if (nodeType == "g")
				{
					lNode = loChild;
					break;
				}
			}

			// Nodes are collected during the walk and changed only after it, as are removals, so
			// child indexes stay valid while iterating.
			List<XmlNode> toAdjustSmallCaptions = new List<XmlNode>();
			List<XmlNode> toAdjustDonutCharts = new List<XmlNode>();
			for (int j = 0; j < lNode.ChildNodes.Count; j++)
			{
				XmlNode loChild = lNode.ChildNodes[j];
				string nodeType = loChild.Name;
				string nodeValue = loChild.LocalName;

				if (nodeType == "g")
				{
					// only remove charts that do not belong to this report page
					XmlNode loAttribClass = loChild.Attributes.GetNamedItem("class");

					// Groups without class "chart" must carry an id attribute, or reading its
					// Value throws. Suffix 0 belongs to page 0 and suffix 1 to page 1; a group
					// matching none of the four ids stays on both pages.
					if (loAttribClass == null || loAttribClass.Value != "chart")
					{
						// NoData View
						if (loChild.Attributes.GetNamedItem("id").Value == "noDataSVGID1")
						{
							if (lbIsFirstPage)
							{
								lRemoveChildElement.Add(loChild);
							}
						}

						if (loChild.Attributes.GetNamedItem("id").Value == "noDataLabelID1")
						{
							if (lbIsFirstPage)
							{
								lRemoveChildElement.Add(loChild);
							}
							else
							{
								// On page 1 the label is rebuilt as one line at font size 20 and
								// appended to the same parent. The new text element is not a g, so
								// the loop passes over it, and the original is removed after the
								// walk.
								XmlNode lNewLabelNode = CreateLabelXmlNode(lXmlDoc, loChild, pbForceOneLine: true, piFontsize: 20);
								loChild.ParentNode.AppendChild(lNewLabelNode);
								lRemoveChildElement.Add(loChild);
							}
						}

						if (loChild.Attributes.GetNamedItem("id").Value == "noDataSVGID0")
						{
							if (!lbIsFirstPage)
							{
								lRemoveChildElement.Add(loChild);
							}
						}

						if (loChild.Attributes.GetNamedItem("id").Value == "noDataLabelID0")
						{
							if (!lbIsFirstPage)
							{
								lRemoveChildElement.Add(loChild);
							}
							else
							{
								// On page 0 the label is rebuilt with wrapping at 20 characters.
								XmlNode lNewLabelNode = CreateLabelXmlNode(lXmlDoc, loChild);
								loChild.ParentNode.AppendChild(lNewLabelNode);
								lRemoveChildElement.Add(loChild);
							}
						}

						continue;
					}

					// A rect child with an id decides which page the whole chart group belongs to.
					for (int j1 = 0; j1 < loChild.ChildNodes.Count; j1++)
					{
						XmlNode loChild1 = loChild.ChildNodes[j1];
						if (loChild1.Name == "rect")
						{
							XmlNode loAttribId = loChild1.Attributes.GetNamedItem("id");
							if (loAttribId == null)
							{
								continue;
							}

							// On page 0, a distribution_chart rect drops the group, and bolus pie
							// rects queue it for checkbox removal. The continue skips the donut id
							// check below for rects on this page.
							if (lbIsFirstPage)
							{
								switch (loAttribId.Value)
								{
									case "distribution_chart":
										lRemoveChildElement.Add(loChild);
										break;
									case "bolus_types_pie1":
									case "bolus_types_pie2":
									case "bolus_types_pie3":
									case "bolus_types_pie4":
									case "bolus_types_pie5":
									case "bolus_types_pie6":
									case "bolus_types_pie7":
									case "bolus_types_pie8":
										// A group with several pie rects is queued once per rect;
										// a second RemoveCheckboxElements pass finds no checkbox
										// paths, so it removes nothing.
										toAdjustDonutCharts.Add(loChild);
										break;
								}

								continue;
							}
							else
							{
								// On page 1, any other id'd rect removes the group. Contains stops
								// a group being queued twice, which would make the second
								// RemoveChild throw because the node is no longer a child.
								if (loAttribId.Value != "distribution_chart" && !lRemoveChildElement.Contains(loChild))
								{
									lRemoveChildElement.Add(loChild);
								}
							}
						}

						// Non-rect children reach here, as do rects on page 1 once they have been
						// checked above.
						XmlNode loAttribId1 = loChild1.Attributes.GetNamedItem("id");

						if (loAttribId1 == null)
						{
							continue;
						}
						if (lbIsFirstPage)
						{
							if (new[]
								{
									"bolus_types_series1_donut",
									"bolus_types_series2_donut",
									"bolus_types_series3_donut",
									"bolus_types_series4_donut",
									"bolus_types_series5_donut",
									"bolus_types_series6_donut",
									"bolus_types_series7_donut",
									"bolus_types_series8_donut"
								}
								.Contains(loAttribId1.Value))
							{
								// A group is added once per matching child; AdjustTextSizeMargin
								// changes nothing on repeat runs once the gap is 32.
								toAdjustSmallCaptions.Add(loChild);
							}
						}
					}
				}
			}

			foreach (var toAdjustDonutChart in toAdjustSmallCaptions)
			{
				AdjustTextSizeMargin(toAdjustDonutChart);
			}

			foreach (var toAdjustDonutChart in toAdjustDonutCharts)
			{
				RemoveCheckboxElements(toAdjustDonutChart);
			}

			// remove all charts not belonging to this page:
			foreach (var lRemoveNode in lRemoveChildElement)
			{
				// Removal happens only now, after the walk and the caption and checkbox edits.
				lNode.RemoveChild(lRemoveNode);
			}

			// The whole document, including the XML declaration, is written back to a string.
			using (var stringWriter = new StringWriter())
			{
				using (XmlWriter xw = XmlWriter.Create(stringWriter))
				{
					lXmlDoc.WriteTo(xw);
					xw.Flush();
					lsReturn = stringWriter.GetStringBuilder().ToString();
				}
			}

			return lsReturn;
		}

		private static XmlNode CreateLabelXmlNode(XmlDocument loXmlDoc, XmlNode loChild, bool pbForceOneLine = false, int piFontsize = 0)
		{
			// Reads x, y and width from the label group's first child and the text from that
			// child's first child; each attribute must exist and parse as an invariant-culture
			// number.
			string lSXValue = loChild.ChildNodes[0].Attributes.GetNamedItem("x").Value;
			string lSYValue = loChild.ChildNodes[0].Attributes.GetNamedItem("y").Value;
			string lsOriginalText = loChild.ChildNodes[0].ChildNodes[0].InnerText;
			double lSWidthValue = ((double.Parse(loChild.ChildNodes[0].Attributes.GetNamedItem("width").Value, CultureInfo.InvariantCulture) / 2d));
			// Centres the label: x 100 with width 300 gives 250. Math.Round rounds halves to even,
			// so 250.5 becomes 250.
			lSXValue = Math.Round(double.Parse(lSXValue, CultureInfo.InvariantCulture) + lSWidthValue).ToString();

			XmlNode lNewLabelNode = loXmlDoc.CreateElement("text");
			XmlAttribute lNewLabelX_attrib = loXmlDoc.CreateAttribute("x");
			lNewLabelX_attrib.Value = lSXValue;
			XmlAttribute lNewLabelY_attrib = loXmlDoc.CreateAttribute("y");
			// Places the label 15 units below the source y, rounded to an integer.
			lNewLabelY_attrib.Value = ((int)Math.Round(double.Parse(lSYValue, CultureInfo.InvariantCulture) + 15)).ToString();
			XmlAttribute lNewLabelAnchor_attrib = loXmlDoc.CreateAttribute("text-anchor");
			lNewLabelAnchor_attrib.Value = "middle";

			lNewLabelNode.Attributes.Append(lNewLabelX_attrib);
			lNewLabelNode.Attributes.Append(lNewLabelY_attrib);
			lNewLabelNode.Attributes.Append(lNewLabelAnchor_attrib);
			// Each resulting line becomes one tspan.
			string[] lSplittedLines = pbForceOneLine ? new string[] { lsOriginalText } : BreakNoDataToPlotText(lsOriginalText, 20);
			for (int j = 0; j < lSplittedLines.Length; j++)
			{
				XmlNode lChartDistributionNoDataSubNode = loXmlDoc.CreateElement("tspan");
				if (j > 0)
				{
					XmlAttribute lChartDistributionNoDataSubNodeDy = loXmlDoc.CreateAttribute("dy");
					lChartDistributionNoDataSubNodeDy.Value = "1.2em";
					lChartDistributionNoDataSubNode.Attributes.Append(lChartDistributionNoDataSubNodeDy);
				}

				// A font size is written only when positive; otherwise the tspan inherits it.
				if (piFontsize > 0)
				{
					XmlAttribute lChartDistributionNoDataTextFontsize = loXmlDoc.CreateAttribute("font-size");
					lChartDistributionNoDataTextFontsize.Value = piFontsize.ToString();
					lChartDistributionNoDataSubNode.Attributes.Append(lChartDistributionNoDataTextFontsize);
				}

				XmlAttribute lChartDistributionNoDataSubNodeFill = loXmlDoc.CreateAttribute("fill");
				lChartDistributionNoDataSubNodeFill.Value = "#666666";
				lChartDistributionNoDataSubNode.Attributes.Append(lChartDistributionNoDataSubNodeFill);
				XmlAttribute lChartDistributionNoDataSubNodeX = loXmlDoc.CreateAttribute("x");
				lChartDistributionNoDataSubNodeX.Value = lSXValue;
				lChartDistributionNoDataSubNode.Attributes.Append(lChartDistributionNoDataSubNodeX);
				lChartDistributionNoDataSubNode.InnerText = lSplittedLines[j];
				lNewLabelNode.AppendChild(lChartDistributionNoDataSubNode);
			}

			return lNewLabelNode;
		}

		private static string[] BreakNoDataToPlotText(string ptNoDataToPlot, int piLength)
		{
			// Only text longer than piLength is split, into two lines by word count, with the
			// first line getting the smaller half: six words give 3 + 3 and five give 2 + 3. A
			// single long word gives an empty first line, and neither half is split further.
			if (ptNoDataToPlot.Length > piLength)
			{
				var strings = ptNoDataToPlot.Split(' ');

				var lindex = strings.Length / 2;

				var left = string.Join(" ", strings, 0, lindex);

				var right = string.Join(" ", strings, lindex, strings.Length - lindex);

				return new string[] { left, right };
			}
			else
			{
				return new string[] { ptNoDataToPlot };
			}
		}

		private static void RemoveCheckboxElements(XmlNode poChartNode)
		{
			// Counts the checkbox paths found so far in this group.
			int liNettoNodes = 0;     // # of chartelements checked for remove
			List<XmlNode> lstNodesToRemove = new List<XmlNode>();
			for (int i = 0; i < poChartNode.ChildNodes.Count; i++)
			{
				XmlNode loChild = poChartNode.ChildNodes[i];
				string nodeType = loChild.Name;
				switch (nodeType)
				{
					// 1st and 2nd pathes are background and checkbox
					case "path":
						XmlNode ltId = loChild.Attributes.GetNamedItem("id");
						if (ltId != null && ltId.Value != null &&
								(ltId.Value.StartsWith("checkbox_Inner") || ltId.Value.StartsWith("checkbox_BG"))
							) // checkbox_Innerborder || checkbox_BGborder
						{
							lstNodesToRemove.Add(loChild);
							liNettoNodes++;
						}

						break;
					// Once two checkbox paths have been seen, each later rect in the group is
					// removed; rects before that point stay.
					case "rect":
						if (liNettoNodes >= 2)
						{
							lstNodesToRemove.Add(loChild);
						}

						break;
				}
			}

			// Removal happens after the walk so child indexes stay valid.
			foreach (var lChartElement in lstNodesToRemove)
			{
				poChartNode.RemoveChild(lChartElement);
			}
		}

		/// <summary>
		/// Moves the title and subtitle apart until the subtitle is 32 units below the title.
		/// Example: title y 100 and subtitle y 120 give a gap shortfall of 12, so the title moves to 112 and the
		/// subtitle to 144.
		/// </summary>
		private static void AdjustTextSizeMargin(XmlNode poChartNode)
		{
			List<XmlNode> lstNodes = new List<XmlNode>();
			int splitMargin = 32;
			double ldTitleY = -1;
			double ldSubtitleY = -1;

			// Each pass reads the same fixed path (third child, its second child, then the first
			// child of that node's second and third children), so the loop only repeats one check.
			// Missing nodes along the path throw, and the catch leaves the chart unchanged.
			for (int i = 0; i < poChartNode.ChildNodes.Count; i++)
			{
				try
				{
					XmlNode lXmlNodeTextIndex = poChartNode.ChildNodes[2].ChildNodes[1].ChildNodes[0].ChildNodes[0];
					XmlNode lXmlNodeTextTitle = poChartNode.ChildNodes[2].ChildNodes[1].ChildNodes[1].ChildNodes[0];
					XmlNode lXmlNodeTextSubtitle = poChartNode.ChildNodes[2].ChildNodes[1].ChildNodes[2].ChildNodes[0];

					if (lXmlNodeTextTitle?.Name == "text")
					{
						ldTitleY = double.Parse(
							lXmlNodeTextTitle.Attributes["y"].Value,
							CultureInfo.InvariantCulture);
					}
					else
					{
						// A title that is not a text element skips the pass.
						continue;
					}

					if (lXmlNodeTextSubtitle?.Name == "text")
					{
						ldSubtitleY = double.Parse(
							lXmlNodeTextSubtitle.Attributes["y"].Value,
							CultureInfo.InvariantCulture);
					}

					// A y of -1 marks a value not read, so the gap is widened only when both
					// positions were parsed.
					if ((ldSubtitleY - ldTitleY < splitMargin) && ldTitleY != -1 && ldSubtitleY != -1)
					{
						double ldGapShortfall = splitMargin - (ldSubtitleY - ldTitleY);
						lXmlNodeTextTitle.Attributes["y"].Value = (ldTitleY + ldGapShortfall).ToString(CultureInfo.InvariantCulture);
						lXmlNodeTextSubtitle.Attributes["y"].Value = (ldSubtitleY + ldGapShortfall * 2).ToString(CultureInfo.InvariantCulture);
					}
				}
				catch (Exception e)
				{
					// ignored
				}
			}
		}

		private void ExtractPositionData(XmlNode poNodeSvg)
		{
			const string cSRectYAttibute = "y";
			const string cSrectAttibuteId = "id";
			const string cCharValue = "distribution_chart";
			XmlNode ltsHeight = poNodeSvg.Attributes.GetNamedItem("height");
			try
			{
				// int.Parse accepts only integers, so a missing attribute or a value like "1500.5"
				// falls back to 2000.
				miTotalSvgHeight = int.Parse(ltsHeight.Value);
			}
			catch
			{
				miTotalSvgHeight = 2000;
			}

			try
			{
				XmlNode lSecondLevelNode = null;
				// Finds the same container group that RemoveChartsNotBelongingToThisPage uses.
				for (int i = 0; i < poNodeSvg.ChildNodes.Count; i++)
				{
					XmlNode loChild = poNodeSvg.ChildNodes[i];
					string nodeType = loChild.Name;
					string nodeValue = loChild.LocalName;

					if (nodeType == "g")
					{
						lSecondLevelNode = loChild;
						break;
					}
				}

				XmlNode lThirdLevelChildNode = default;
				// Takes the first group with class "chart"; in the second page's document, groups
				// with other rect ids are already gone.
				for (int j = 0; j < lSecondLevelNode.ChildNodes.Count; j++)
				{
					XmlNode loChild = lSecondLevelNode.ChildNodes[j];
					string nodeType = loChild.Name;

					if (nodeType == "g")
					{
						XmlNode loAttribClass = loChild.Attributes.GetNamedItem("class");

						if (loAttribClass != null && loAttribClass.Value == "chart")
						{
							lThirdLevelChildNode = loChild;
							break;
						}
					}
				}

				// Each rect reached before the match must carry an id, and the matching y must be
				// an integer. Any exception, including finding no container or chart group, sets
				// 420; if the loop ends with no match, the field keeps its earlier value.
				for (int j1 = 0; j1 < lThirdLevelChildNode.ChildNodes.Count; j1++)
				{
					XmlNode loChild1 = lThirdLevelChildNode.ChildNodes[j1];
					string lType = loChild1.Name;

					if (lType == "rect" && loChild1.Attributes.GetNamedItem(cSrectAttibuteId).Value == cCharValue)
					{
						XmlNode loRectYAttrib = loChild1.Attributes.GetNamedItem(cSRectYAttibute);
						miStartHeight2ndSvg = int.Parse(loRectYAttrib.Value);
						return;
					}
				}
			}
			catch
			{
				miStartHeight2ndSvg = 420;
			}
		}
		#endregion
	}
}
