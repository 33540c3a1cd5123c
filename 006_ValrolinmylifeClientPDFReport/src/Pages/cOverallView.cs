/*
 * Draws the overall-view page of the PDF report: a three-column statistics table and the overview
 * chart, both handed to cStatisticsAndSVGHelper. Each Build method fills a label-to-value
 * dictionary with either CGM or glucose-meter figures, depending on IsCGMData, and
 * CreateListBlockFromDict turns it into table cells. The chart SVG is read from the report data
 * and RePositionCarbIcons shifts its icons and raises opacity. CreatePageContent then restyles the
 * no-data text and replaces each '<image xlink:href' node with an inline SVG before drawing. All
 * drawing happens inside a Save/Restore pair on the shared page canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
	internal class cOverallView : aPDFPage
	{
		/// <summary>
		/// Unlike Translate, the title lookup has no fallback text, so a missing resource leaves
		/// PageTitle null.
		/// </summary>
		internal cOverallView(IPDFReportData poPdfReportData, ePageFormat pePageFormat) : base(poPdfReportData, pePageFormat)
		{
			PageTitle = MylifeTranslation.ResourceManager.GetString("OverallView", moPdfReportData.CurrentCulture);
		}

		protected override void CreatePageContent(SKCanvas poPageCanvas)
		{
			var loTableForPdfHelper = new cStatisticsAndSVGHelper(0.5f);

			// Columns are passed to the helper in this order; each Build method yields three rows
			// unless an exception cuts it short.
			var loListTableContent = new List<List<cTableCellContent>>
			{
				BuildCol1(moPdfReportData.Formatting, moPdfReportData.StatisticsResult),
				BuildCol2(moPdfReportData.Formatting, moPdfReportData.StatisticsResult, loTableForPdfHelper),
				BuildCol3(moPdfReportData.Formatting, moPdfReportData.StatisticsResult),
			};

			// The origin moves to the left margin and below the page header; Restore at the end
			// undoes this, so later drawing on the same canvas is not offset.
			poPageCanvas.Save();
			poPageCanvas.Translate(MarginLeft, 0);
			poPageCanvas.Translate(0, PageHeader.Height);

			using (var lotableBoldFont = eFont.OverAllViewTableBold.GetFont())
			using (var lotableLightFont = eFont.OverAllViewTableLight.GetFont())
			{
				// The content width is split into 15 parts to give one gray bar, and the three
				// graphs share what remains after three bars. For example, a 540-wide area gives
				// bars of 36 and graphs of (540 - 108) / 3 = 144.
				var lfGrayBarWidth = (Width - MarginLeft - MarginRight) / 15f;
				var lfGraphWidth = (Width - MarginLeft - MarginRight - 3 * lfGrayBarWidth) / 3;
				var fMarginToAvoidSvgToBeCutOff = 13f;
				var fWidth = Width - MarginLeft - MarginRight;
				var iWidth = Width - MarginLeft - MarginRight;
				var iHeight = Height - MarginBottom;
				
				var fViewBox = 1200.0f;
				
				var fTextHeight = 1000.0f;
				var svgString = GetSvgString();
				// The no-data chart gets a text height of 900 instead of 1000, and its root text
				// element is restyled as centered 1.2em text before being written back through
				// InnerXml.
				if (svgString.Contains("timerange_chart_nodata"))
				{
					fTextHeight = 900.0f;
					XmlDocument svgDocNoData = cSvgHelper.LoadDocumentWithXlinkNamespace(svgString);
					// Assumes a root svg element with a direct text child that carries a style
					// attribute; otherwise a NullReferenceException is thrown.
					XmlNode chartTextNoDataNode = svgDocNoData.SelectSingleNode("/svg").SelectSingleNode("text");
					chartTextNoDataNode.Attributes.GetNamedItem("style").Value = "font-size: 1.2em; text-anchor: middle;";
					svgString = svgDocNoData.InnerXml;
				}

				// Images referenced through xlink:href are swapped for a fixed inline SVG placed
				// at the same x and y, 14 by 14 units.
				if (svgString.Contains("image xlink:href"))
				{
					var nonXlinkImage = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 42 50\"><defs><style>.cls-1{fill:#ffa10b;fill-rule:evenodd;}</style></defs><g id=\"Export\"><g id=\"Mask\"><path id=\"path-1\" class=\"cls-1\" d=\"M13.57,17.84A20.48,20.48,0,0,1,14.32,14a10.73,10.73,0,0,1,.8,2.48c.18,1.17-1.22,2.72-1.55,1.33m-1.15,0c-.34,1.4-1.74-.16-1.56-1.33A11.27,11.27,0,0,1,11.67,14a21.33,21.33,0,0,1,.75,3.81M19,11h0a7.33,7.33,0,0,1,2.13-3.28L22,7,21,6.33a8.32,8.32,0,0,0-3.33-1.06,8.39,8.39,0,0,0-3.070.36l-.48.11c.75-1.1,2.33-3.06,3.59-3.61A1,1,0,0,0,18.17.84a1,1,0,0,0-1.33-.5C14.49,1.36,12.19,5,12.17,5a1,1,0,0,0-.13.75l-.84-.28A6.68,6.68,0,0,0,9.51,5,7.27,7.27,0,0,0,4.63,6.25l-1,.67.91.74A7.33,7.33,0,0,1,6.8,11a11.78,11.78,0,0,1-2,11l-.5.69.69.53a14.09,14.09,0,0,0,7.68,2.49h.07l.63-.05c.39,0,.77-.06,1.150-.12a13.68,13.68,0,0,0,6.14-2.5l.65-.52-.47-.68A11.74,11.74,0,0,1,19,11\"/></g></g></svg>";
					// The position and size attributes are inserted just before viewBox inside the
					// icon's svg tag.
					var insertPoint = nonXlinkImage.IndexOf("viewBox");
					var searchStart = 0;
					// Each pass replaces the first remaining '<image xlink:href' node. The
					// inserted icon contains no such text, so the next search finds the following
					// node, and the loop ends when none are left.
					var startOfImageNode = svgString.IndexOf("<image xlink:href", searchStart);
					while (startOfImageNode != -1)
					{
						var endOfImageNode = svgString.IndexOf(">", startOfImageNode);
						// The node end is the first 'image>' after the opening tag's '>', plus its
						// six characters, so a closing '</image>' tag is removed along with the
						// node.
						endOfImageNode = svgString.IndexOf("image>", endOfImageNode) + 6;
						var imageNodeString = svgString.Substring(startOfImageNode, endOfImageNode - startOfImageNode);
						
						// Attribute text is copied whole, for example x="150" with its quotes. The
						// closing-quote search starts three characters in to skip past x=".
						var xPos = imageNodeString.IndexOf("x=");
						var endOfX = imageNodeString.IndexOf("\"", xPos + 3);
						var xValue = imageNodeString.Substring(xPos, endOfX - xPos + 1);
						
						var yPos = imageNodeString.IndexOf("y=");
						var endOfY = imageNodeString.IndexOf("\"", yPos + 3);
						var yValue = imageNodeString.Substring(yPos, endOfY - yPos + 1);
						
						// With x="150" and y="40", the icon's svg tag gains x="150" y="40"
						// width="14" height="14" ahead of its viewBox.
						var newChartImageNode = nonXlinkImage.Insert(insertPoint, " " + xValue + " " + yValue + " width=\"14\" height=\"14\" ");
						svgString = svgString.Remove(startOfImageNode, endOfImageNode - startOfImageNode);
						svgString = svgString.Insert(startOfImageNode, newChartImageNode);
						
						startOfImageNode = svgString.IndexOf("<image xlink:href", searchStart);
						searchStart = startOfImageNode + 1;
					}
				}
				
				// The fonts are disposed only after this call returns, because the helper receives
				// them for drawing.
				loTableForPdfHelper.DrawFilterStatisticsChart(poPageCanvas, moPdfReportData, lotableBoldFont, lotableLightFont, lfGrayBarWidth, lfGraphWidth, loListTableContent, moPdfReportData.CurrentCulture, fWidth, iWidth, iHeight, fViewBox, fTextHeight, new cSvgFromStringSvgDrawer(), svgString, fMarginToAvoidSvgToBeCutOff, true);
			}

			poPageCanvas.Restore();
		}

		/// <summary>
		/// Column one shows, in CGM mode, the day count, the percentage of time CGM is active and
		/// the average glucose. Otherwise it shows the BG reading count, readings per day and the
		/// average glucose.
		/// </summary>
		private List<cTableCellContent> BuildCol1(iFormatting piFormatting, cStatisticsResult poResult)
		{
			var lPCol1_Dict = new Dictionary<string, string>();
			// The mode is read from moPdfReportData.StatisticsResult rather than poResult;
			// CreatePageContent passes the same object for both.
			if (moPdfReportData.StatisticsResult.IsCGMData)
			{
				try
				{
					var numberOfDaysLabel = Translate("NumberOfDays", "Number of Days:");
					var pctTimeActiveLabel = Translate("TimeCGMIsActive", "% Time CGM is active [%]:");
					// A null CgmAverageValueLabel falls back to fixed English text, not to a
					// translation.
					var avgGlucoseLabel = poResult.CgmAverageValueLabel ?? "avg Glucose:";
				
					lPCol1_Dict.Add(numberOfDaysLabel, poResult.DistinctDaysCount.ToString());
					lPCol1_Dict.Add(pctTimeActiveLabel, piFormatting.GetFormattedDecimal(poResult.PercentageCGMActive, 1));
					lPCol1_Dict.Add(avgGlucoseLabel, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
				}
				catch (ArgumentNullException e)
				{
					// Dictionary.Add throws ArgumentNullException for a null label. Rows added
					// before the failure stay, so the column is drawn shorter instead of the page
					// failing. A duplicate label throws ArgumentException, which is not caught
					// here.
					aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
				}
			}
			else
			{
				try
				{
					var avgGlucoseLabel = GetLabelForAverageGlucose(false, moPdfReportData.StatisticsResult);
					lPCol1_Dict.Add(Translate("NumberOfBGReadings", "Number of BG readings:"), piFormatting.GetFormattedDecimal(poResult.BgReadingsCount));
					lPCol1_Dict.Add(Translate("AvgReadingPerDay", "Ø Readings/day:"), piFormatting.GetFormattedDecimal(poResult.BgAverageReadingsPerDay, 1));
					lPCol1_Dict.Add(avgGlucoseLabel, piFormatting.GetFormattedDecimal(poResult.BgAverageValue, 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 1 Dictionary Failed CGM Mode");
				}
			}

			return CreateListBlockFromDict(lPCol1_Dict);
		}

		/// <summary>
		/// Column two shows target-range percentages for CGM data and average daily total, bolus
		/// and basal insulin otherwise. Insulin values are formatted through the shared helper
		/// instead of GetFormattedDecimal.
		/// </summary>
		private List<cTableCellContent> BuildCol2(iFormatting piFormatting, cStatisticsResult poResult, cStatisticsAndSVGHelper poTableForPdfHelper)
		{
			var lPCol2_Dictionary = new Dictionary<string, string>();
			if (moPdfReportData.StatisticsResult.IsCGMData)
			{
				try
				{
					lPCol2_Dictionary.Add(Translate("PctWithinTarget", "Within target[%]:"), piFormatting.GetFormattedDecimal(poResult.WithinTargetRangeBgPercentage, 1));
					lPCol2_Dictionary.Add(Translate("PctAboveTarget", "Above target [%]:"), piFormatting.GetFormattedDecimal(poResult.AboveTargetRangeBgPercentage, 1));
					lPCol2_Dictionary.Add(Translate("PctBelowTarget", "Below target [%]:"), piFormatting.GetFormattedDecimal(poResult.BellowTargetRangeBgPercentage, 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report AGP Build Column 2 Dictionary Failed");
				}
			}
			else
			{
				try
				{
					lPCol2_Dictionary.Add(Translate("AvgInsulin", "Ø Insulin[U / d]:"), poTableForPdfHelper.GetFormattedValueForDecimalAndLabelModel(poResult.AverageDailyTotalInsulin, piFormatting));
					lPCol2_Dictionary.Add(Translate("AvgBolusInsulin", "Ø Bolus insulin [U/d]:"), poTableForPdfHelper.GetFormattedValueForDecimalAndLabelModel(poResult.AverageDailyBolusInsulin, piFormatting));
					lPCol2_Dictionary.Add(Translate("AvgBasalInsulin", "Ø Basal insulin[U / d]:"), poTableForPdfHelper.GetFormattedValueForDecimalAndLabelModel(poResult.AverageDailyBasalInsulin, piFormatting));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report AGP Build Column 2 Dictionary Failed");
				}
			}

			return CreateListBlockFromDict(lPCol2_Dictionary);
		}

		private List<cTableCellContent> BuildCol3(iFormatting piFormatting, cStatisticsResult poResult)
		{
			var lPCol3_Dictionary = new Dictionary<string, string>();
			if (moPdfReportData.StatisticsResult.IsCGMData)
			{
				try
				{
					// A missing standard deviation label becomes the literal key "0:".
					lPCol3_Dictionary.Add(poResult.StandardDeviationLabel ?? "0:",
						piFormatting.GetFormattedDecimal(poResult.BgStandardDeviation, 1));
					// The variability value is an already formatted label, shown as empty text
					// when null.
					lPCol3_Dictionary.Add(Translate("GlucoseVariability", "Glucose Variability* [%]:"), poResult.CoefficientOfVariationLabel ?? string.Empty);
					lPCol3_Dictionary.Add(Translate("GlucoseManagementIndicator", "Glucose Management Indicator (GMI)"), piFormatting.GetFormattedDecimal(poResult.GMI, 1));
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
					// The ratio label is used as it is. A null value is accepted, because
					// Dictionary rejects only null keys.
					lPCol3_Dictionary.Add(Translate("BolusBasalRatio", "Bolus/basal ratio [%]:"), poResult.BolusBasalRatiosPctLabel);
					lPCol3_Dictionary.Add(Translate("AvgBolusDoses", "Ø Bolus doses boli/d:"), piFormatting.GetFormattedDecimal((decimal)poResult.AverageBoliReadingsPerDay, 1));
					lPCol3_Dictionary.Add(Translate("GlucoseManagementIndicator", "Glucose Management Indicator (GMI)"), piFormatting.GetFormattedDecimal(poResult.GMI, 1));
				}
				catch (ArgumentNullException e)
				{
					aLogger.LogException(this, e, "PDF Report Build Column 3 Dictionary Failed BGM Mode");
				}
			}

			return CreateListBlockFromDict(lPCol3_Dictionary);
		}

		/// <summary>
		/// Returns "" when no overall-view page or chart text exists, so CreatePageContent can call
		/// string methods without null checks.
		/// </summary>
		private string GetSvgString()
		{
			// Only the first chart image of the first OverallView page entry is used.
			var svg = moPdfReportData.Pages.FirstOrDefault(p => p.Page == ePDFReportPage.OverallView)?.ChartImagesAsSvg?[0];
			// Repositioning runs on the raw SVG before escaping and before CreatePageContent
			// inserts its inline icons, so those icons keep their 42 by 50 viewBox.
			svg = RePositionCarbIcons(svg);
			return cSvgHelper.EscapeHtmlCharactersForXml(svg) ?? "";
		}

		/// <summary>
		/// Sets each 'opacity: 0' to 1 and changes 42 by 50 viewBoxes to 44 by 44. It then moves
		/// each 'matrix(5,0,0,5,x,y)' transform it finds 27 units left and 26 up, dropping
		/// fractional parts.
		/// </summary>
		private string RePositionCarbIcons(string ptSvgOverview)
		{
			if (cMisc.IsNullOrEmpty(ptSvgOverview))
			{
				return "";
			}
			
			var liCarbIconsStartPos = 0;
			var liCarbIconsEndPos = 0;
			ptSvgOverview = ptSvgOverview?.Replace("opacity: 0", "opacity: 1");
			ptSvgOverview = ptSvgOverview?.Replace("viewBox=\"0 0 42 50\"", "viewBox=\"0 0 44 44\"");
			while (ptSvgOverview.IndexOf("matrix(5,0,0,5", liCarbIconsStartPos) != -1)
			{
				liCarbIconsStartPos = ptSvgOverview.IndexOf("matrix(5,0,0,5", liCarbIconsStartPos);
				// The substring stops before ')', so matrix(5,0,0,5,120.7,80.3) splits into
				// 'matrix(5', '0', '0', '5', '120.7' and '80.3'.
				liCarbIconsEndPos = ptSvgOverview.IndexOf(")", liCarbIconsStartPos);
				var values = ptSvgOverview
					.Substring(liCarbIconsStartPos, liCarbIconsEndPos - liCarbIconsStartPos).Split(',');
				// Matches that do not split into exactly six parts are left unchanged.
				if (values.Length == 6)
				{
					try
					{
						// Fractions are cut off rather than rounded: 120.7 becomes 120 and 80.3
						// becomes 80, which gives matrix(5,0,0,5,93,54).
						if (values[4].IndexOf('.') != -1)
						{
							values[4] = values[4].Substring(0, values[4].IndexOf('.'));
						}

						if (values[5].IndexOf('.') != -1)
						{
							values[5] = values[5].Substring(0, values[5].IndexOf('.'));
						}
						var CX = int.Parse(values[4]);
						var newCX = CX - 27;
						var CY = int.Parse(values[5]);
						var newCY = CY - 26;
						var oldMatrixValue = ptSvgOverview.Substring(liCarbIconsStartPos, liCarbIconsEndPos - liCarbIconsStartPos + 1);
						var newMatrixValue = "matrix(5,0,0,5," + newCX + "," + newCY + ")";
						// Replace rewrites every occurrence of this exact matrix. Icons that share
						// the same position text are all moved on the first match.
						ptSvgOverview = ptSvgOverview.Replace(oldMatrixValue, newMatrixValue);
					}
					catch (FormatException e)
					{
						// A part that still is not an integer, such as exponent notation, leaves
						// that transform unchanged and is only logged.
						aLogger.LogException(this, e, "Wrong format in OVT PDF Export matrix transformation");
					}
				}

				// The next search starts at this match's ')', an index taken from the string as it
				// was before the Replace above.
				liCarbIconsStartPos = liCarbIconsEndPos;
			}

			return ptSvgOverview;
		}

		/// <summary>
		/// Each pair becomes one cell, with the key as Label and the value as Value; an empty
		/// dictionary gives an empty list.
		/// </summary>
		private List<cTableCellContent> CreateListBlockFromDict(Dictionary<string, string> poDict)
		{
			var lPListBlock = new List<cTableCellContent>();
			foreach (var loKeyValuePair in poDict)
			{
				lPListBlock.Add(new cTableCellContent()
				{
					Label = loKeyValuePair.Key,
					Value = loKeyValuePair.Value,
				});
			}

			return lPListBlock;
		}

		/// <summary>
		/// ResourceManager.GetString returns null for a missing key, so ptDefault is the fallback.
		/// With no default given, the result can be null.
		/// </summary>
		private string Translate(string ptTranslationText, string ptDefault = null)
		{
			return MylifeTranslation.ResourceManager.GetString(ptTranslationText, moPdfReportData.CurrentCulture) ?? ptDefault;
		}
	}
}
