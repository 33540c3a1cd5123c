using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.PDFReport.Pages
{
    /// <summary>
    /// Represents a document page and defines how a pdf or an image could be created
    /// </summary>
    internal class aPDFPage : iPDFPage
    {
        /// <summary>
        /// The URL altevo software
        /// </summary>
        private const string URL_ALTEVO_SOFTWARE = "http://www.report-software.example";
        /// <summary>
        /// The URL valrolin software
        /// </summary>
        private const string URL_VALROLIN_SOFTWARE = "https://www.partner-software.example";
        /// <summary>
        /// The header date range more than one date
        /// </summary>
        private const string HEADER_DATE_RANGE_MORE_THAN_ONE_DAY = "// {0} // {1} - {2}";
        /// <summary>
        /// The header date range one day
        /// </summary>
        protected const string HEADER_DATE_RANGE_ONE_DAY = "// {0} // {1}";
        /// <summary>
        /// The patient name
        /// </summary>
        private const string PATIENT_NAME = "{0} {1}, {2}";
        /// <summary>
        /// The pdf report data object reference
        /// </summary>
        protected IPDFReportData moPdfReportData;
        /// <summary>
        /// The mi current printed page number
        /// </summary>
        protected static int miCurrentPDFPageNumber;
        /// <summary>
        /// The mi total amount of pages
        /// </summary>
        protected static int miTotalAmountOfPDFPages;

        /// <summary>
        /// Initializes a new instance of the <see cref="aPDFPage" /> class.
        /// </summary>
        /// <param name="poPDFReportData">The po pdf report data.</param>
        /// <param name="pePageFormat">The pe page format.</param>
        internal aPDFPage(IPDFReportData poPDFReportData, ePageFormat pePageFormat)
        {
            this.moPdfReportData = poPDFReportData;
            this.PageFormat = pePageFormat;

            // Sizes are in PDF points at 72 DPI. A4 is 597 x 842, about 210 x 297 mm, and US
            // Letter is 612 x 792, 8.5 x 11 in. The "Quer" formats swap width and height. An
            // unlisted format leaves both at 0.
            switch(pePageFormat)
            {
                case ePageFormat.DinA4:
                    {
                        Width = 597;
                        Height = 842;
                        break;
                    }
                case ePageFormat.DinA4Quer:
                    {
                        Width = 842;
                        Height = 597;
                        break;
                    }
                case ePageFormat.USLetter:
                    {
                        Width = 612;
                        Height = 792;
                        break;
                    }
                case ePageFormat.USLetterQuer:
                    {
                        Width = 792;
                        Height = 612;
                        break;
                    }
            }

            Dpi = 72;
        }

        /// <summary>
        /// Gets or sets the actual page number in the pdf document
        /// </summary>
        public static int CurrentPageNumber { get => miCurrentPDFPageNumber; set => miCurrentPDFPageNumber = value; }

        /// <summary>
        /// Gets or sets the amount of pages in the pdf document
        /// </summary>
        public static int AmountPages { get => miTotalAmountOfPDFPages; set => miTotalAmountOfPDFPages = value; }

        /// <summary>
        /// Gets or sets the page title.
        /// </summary>
        /// <value>
        /// The page title.
        /// </value>
        public string PageTitle { get; protected set; }

        /// <summary>
        /// Gets the page format.
        /// </summary>
        /// <value>
        /// The page format.
        /// </value>
        public ePageFormat PageFormat { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height { get; }

        /// <summary>
        /// Gets the DPI.
        /// </summary>
        /// <value>
        /// The DPI.
        /// </value>
        public int Dpi { get; }

        /// <summary>
        /// Gets the margin top.
        /// </summary>
        /// <value>
        /// The margin top.
        /// </value>
        public int MarginTop { get { return 23; } }

        /// <summary>
        /// Gets the margin bottom.
        /// </summary>
        /// <value>
        /// The margin bottom.
        /// </value>
        public int MarginBottom { get { return 23; } }

        /// <summary>
        /// Gets the margin left.
        /// </summary>
        /// <value>
        /// The margin left.
        /// </value>
        public int MarginLeft
        {
            get
            {
                // A4 formats get 34 point side margins and all others get 41. Example: the A4
                // content width is 597 - 68 = 529.
                if ((PageFormat == ePageFormat.DinA4) ||
                    (PageFormat == ePageFormat.DinA4Quer))
                {
                    return 34;
                }
                else
                {
                    return 41;
                }
            }
        }

        /// <summary>
        /// Gets the margin right.
        /// </summary>
        /// <value>
        /// The margin right.
        /// </value>
        public int MarginRight
        {
            get
            {
                if ((PageFormat == ePageFormat.DinA4) ||
                    (PageFormat == ePageFormat.DinA4Quer))
                {
                    return 34;
                }
                else
                {
                    return 41;
                }
            }
        }

        /// <summary>
        /// Get the page header layout element
        /// </summary>
        public virtual IPageLayoutElement PageHeader
        {
            get
            {
                // The header spans the content width and is 126 points high, starting at the top
                // margin. The logo and heading rectangles lie inside this span.
                return new cPageLayoutElement()
                {
                    Width = this.Width - (this.MarginLeft + this.MarginRight),
                    Height = 126,
                    X = this.MarginLeft,
                    Y = this.MarginTop
                };
            }
        }

        /// <summary>
        /// Gets the page logo.
        /// </summary>
        /// <value>
        /// The page logo.
        /// </value>
        protected IPageLayoutElement PageLogo
        {
            get
            {
                return new cPageLayoutElement()
                {
                    Width = this.Width - (this.MarginLeft + this.MarginRight),
                    Height = 48,
                    X = this.MarginLeft,
                    Y = this.MarginTop,
                };
            }
        }

        /// <summary>
        /// Gets the page heading.
        /// </summary>
        /// <value>
        /// The page heading.
        /// </value>
        protected IPageLayoutElement PageHeading
        {
            get
            {
                // The heading's Y of 75 is absolute rather than relative to MarginTop. With the 23
                // point margin it sits 52 points below the header top.
                return new cPageLayoutElement()
                {
                    Width = this.Width - (this.MarginLeft + this.MarginRight),
                    Height = 28,
                    X = this.MarginLeft,
                    Y = 75
                };
            }
        }

        /// <summary>
        /// Get the page footer layout element
        /// </summary>
        /// <value>
        /// The page footer.
        /// </value>
        public virtual IPageLayoutElement PageFooter
        {
            get
            {
                return new cPageLayoutElement()
                {
                    Width = this.Width - (this.MarginLeft + this.MarginRight),
                    Height = 28,
                    X = this.MarginLeft,
                    Y = this.Height - this.MarginBottom - 28
                };
            }
        }

        /// <summary>
        /// Create a document page in a pdf and saves it to given stream
        /// </summary>
        /// <param name="poPDFDocument">pdf document reference</param>
        /// <param name="piStartPage">start page index to create at</param>
        /// <param name="piTotalPages">total amount of pages so far</param>
        public void CreatePage(SKDocument poPDFDocument, int piStartPage, int piTotalPages)
        {
            // The page counters are static and shared by every page instance. Each call overwrites
            // them before the footer reads them, so pages must be created one after another.
            miTotalAmountOfPDFPages = piTotalPages;
            miCurrentPDFPageNumber = piStartPage;

            // The header is drawn first, then the content, then the footer. EndPage must be called
            // while the canvas is still open, before the using block ends.
            using (var page = poPDFDocument.BeginPage(Width, Height))
            {
                this.CreateHeader(page, PageLogo.AsSkRect(), PageHeading.AsSkRect(), PageHeader.AsSkRect());
                this.CreatePageContent(page);
                this.CreateFooter(page, PageFooter.AsSkRect());

                poPDFDocument.EndPage();
            }
        }

        /// <summary>
        /// Gets the localized label for number of readings based on the cgm mode
        /// </summary>
        /// <param name="pbIsCgmMode">if set to <c>true</c> [pb is cgm mode].</param>
        /// <returns></returns>
        public string GetLabelForNumberOFReadings(bool pbIsCgmMode)
        {
            if (!pbIsCgmMode)
            {
                // A missing resource falls back to the English label.
                return MylifeTranslation.ResourceManager.GetString("NumberOfBGReadings", this.moPdfReportData.CurrentCulture) ?? "Number of BG readings:";
            }
            else
            {
                return MylifeTranslation.ResourceManager.GetString("NumberOfCGMReadings", this.moPdfReportData.CurrentCulture) ?? "Number of CGM readings:";
            }
        }

        /// <summary>
        /// Gets the label for average glucose.
        /// </summary>
        /// <param name="pbIsCgmMode">if set to <c>true</c> [pb is cgm mode].</param>
        /// <param name="poResult">The po result.</param>
        /// <returns></returns>
        public string GetLabelForAverageGlucose(bool pbIsCgmMode, cStatisticsResult poResult)
        {
            if (!pbIsCgmMode)
            {
                return poResult.BgAverageValueLabel ?? "avg Blood Glucose:";
            }
            else
            {
                return poResult.CgmAverageValueLabel ?? "avg CGM:";
            }
        }

        /// <summary>
        /// Create a document page in a pdf and saves it to given stream
        /// </summary>
        /// <param name="poPDFDocument">pdf document reference</param>
        /// <param name="piStartPage">start page index to create at</param>
        /// <param name="piTotalPage">total pages amount</param>
        public virtual void CreatePages(SKDocument poPDFDocument, int piStartPage, int piTotalPage)
        {
        }

        /// <summary>
        /// Create the complete header area of the document page
        /// </summary>
        /// <param name="poPageCanvas">page canvas to draw on</param>
        /// <param name="poLogoRect">The logo field rectangle.</param>
        /// <param name="poHeadingRect">The heading field rectangle.</param>
        /// <param name="poPageHeaderRect">The complete page header rectangle.</param>
        internal void CreateHeader(SKCanvas poPageCanvas, SKRect poLogoRect, SKRect poHeadingRect, SKRect poPageHeaderRect)
        {
            cImageData oLogo;
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                //Valrolin Logo
                oLogo = eImage.YPSLogo.GetImage(true);
            }
            else
            {
                //mylife Logo
                oLogo = eImage.MylifeLogo.GetImage(true);
            }

            if (oLogo.SvgImage != null)
            {
                // The logo is anchored 205 points left of the right edge of the logo area and 20
                // points above its top.
                var fPositionX = poLogoRect.Right - 205;
                var fPositionY = poLogoRect.Top - 20;
                // The canvas is translated so the logo picture draws at its own origin.
                // ResetMatrix afterwards removes the translation before any text is drawn.
                poPageCanvas.Translate(fPositionX, fPositionY);
                poPageCanvas.DrawPicture(oLogo.SvgImage.Picture);
                poPageCanvas.ResetMatrix();
            }

            using (var oFontGrayLine = new SKPaint { IsAntialias = true, Color = eColor.Grey.GetColor(), StrokeWidth = 0.5f })
            using (var oFontHeadingTitle = eFont.SectionHeaderTitle.GetFont())
            using (var oFontHeadingSubtitle = eFont.SectionHeaderSubTitle.GetFont())
            using (var oFontHeadingDateRange = eFont.SectionHeader.GetFont())
            using (var oHeadingLayoutPath = new SKPath())
            {
                // The patient field reads "LastName FirstName, birth date". Because of the
                // separators it is never empty, so the length check below always passes.
                string patientField = string.Format(PATIENT_NAME, moPdfReportData.Patient.LastName, moPdfReportData.Patient.FirstName, moPdfReportData.Formatting.GetShortDate(moPdfReportData.Patient.DateOfBirth));
                string hcpField = this.GetHCPString();

                SKRect oTextBoundsHeadingTitle = new SKRect();
                oFontHeadingTitle.MeasureText(this.PageTitle, ref oTextBoundsHeadingTitle);

                oHeadingLayoutPath.MoveTo(new SKPoint(poHeadingRect.Left, poHeadingRect.Top + oTextBoundsHeadingTitle.Height));
                oHeadingLayoutPath.LineTo(new SKPoint(poHeadingRect.Right, poHeadingRect.Top + oTextBoundsHeadingTitle.Height));

                poPageCanvas.DrawTextOnPath(this.PageTitle, oHeadingLayoutPath, 0, 0, oFontHeadingTitle);

                string rangeField = GetHeaderString();

                SKRect oTextBoundsRangeField = new SKRect();
                // The width is measured with the title font, while the text is drawn with the date
                // range font. This decides only whether the range fits.
                oFontHeadingTitle.MeasureText(rangeField, ref oTextBoundsRangeField);

                // When the title and date range together are wider than the header, the range is
                // not drawn beside the title. It goes on the subtitle line, centred between the
                // patient and physician text.
                bool bIsPageTitleToLong = (oTextBoundsHeadingTitle.Width + oTextBoundsRangeField.Width > this.PageHeader.Width);


                if (!bIsPageTitleToLong)
                {
                    // The range starts 10 points after the right edge of the title's measured
                    // bounds, on the same baseline path.
                    poPageCanvas.DrawTextOnPath(rangeField, oHeadingLayoutPath, oTextBoundsHeadingTitle.Right + 10, 0, oFontHeadingDateRange);
                }

                // The separator lies at 70% of the heading height. Example: 28 * 0.7 = 19.6 points
                // below the heading top.
                float fHeadingLine = poHeadingRect.Height * 0.7f;
                poPageCanvas.DrawLine(poHeadingRect.Left, poHeadingRect.Top + fHeadingLine, poHeadingRect.Right, poHeadingRect.Top + fHeadingLine, oFontGrayLine);

                oHeadingLayoutPath.Reset();
                oHeadingLayoutPath.MoveTo(new SKPoint(poHeadingRect.Left, poHeadingRect.Bottom));
                oHeadingLayoutPath.LineTo(new SKPoint(poHeadingRect.Right, poHeadingRect.Bottom));

                if (patientField.Length > 0)
                {
                    poPageCanvas.DrawTextOnPath(patientField, oHeadingLayoutPath, 0, 0, oFontHeadingSubtitle);
                }

                if (bIsPageTitleToLong)
                {
                    // Centre and right alignment work relative to the path length. Each alignment
                    // is set just before the draw call that needs it, because the paint objects
                    // are shared within this block.
                    oFontHeadingDateRange.TextAlign = SKTextAlign.Center;
                    // The vertical offset of 4.5 moves the centred range slightly below the
                    // subtitle baseline.
                    poPageCanvas.DrawTextOnPath(rangeField, oHeadingLayoutPath, 0, 4.5f, oFontHeadingDateRange);
                }


                if (hcpField.Length > 0)
                {
                    oFontHeadingSubtitle.TextAlign = SKTextAlign.Right;
                    poPageCanvas.DrawTextOnPath(hcpField, oHeadingLayoutPath, 0, 0, oFontHeadingSubtitle);
                }
            }
        }

        /// <summary>
        /// Create the complete footer area of the document page.
        /// </summary>
        /// <param name="poPageCanvas">page canvas to draw on</param>
        /// <param name="poContentRect">page footer rectangle</param>
        public void CreateFooter(SKCanvas poPageCanvas, SKRect poContentRect)
        {
            using (var oFooterLayoutPath = new SKPath())
            {
                oFooterLayoutPath.MoveTo(new SKPoint(poContentRect.Left, poContentRect.Bottom));
                oFooterLayoutPath.LineTo(new SKPoint(poContentRect.Right, poContentRect.Bottom));

                // The creation date is the local current date at render time, formatted with the
                // report's culture.
                string sCreationDate = string.Format(MylifeTranslation.ResourceManager.GetString("FooterCreationDate", this.moPdfReportData.CurrentCulture), this.moPdfReportData.Formatting.GetShortDateFromDateTime(DateTime.Now));
                using (var oFonCreationDate = eFont.FooterDocumentCreationdate.GetFont())
                {
                    poPageCanvas.DrawTextOnPath(sCreationDate, oFooterLayoutPath, 0, 0, oFonCreationDate);
                }

                // The page number shows as "current / total", using the values the last CreatePage
                // call stored.
                string sPageNumber = miCurrentPDFPageNumber.ToString() + " / " + miTotalAmountOfPDFPages.ToString();
                using (var oFonPageNumber = eFont.FooterDocumentPageNumber.GetFont())
                {
                    // The page number is right-aligned by offsetting it along the path by the path
                    // length minus the text width.
                    float fSpacingRight = oFooterLayoutPath.Bounds.Width - oFonPageNumber.MeasureText(sPageNumber);
                    poPageCanvas.DrawTextOnPath(sPageNumber, oFooterLayoutPath, fSpacingRight, 0, oFonPageNumber);
                }


                string sUrl;

                if (cToggleSwitchService.Instance.IsNonMylifeBrand)
                {
                    sUrl = URL_VALROLIN_SOFTWARE;
                }
                else
                {
                    sUrl = URL_ALTEVO_SOFTWARE;
                }

                using (var oFontUrl = eFont.FooterUrl.GetFont())
                {
                    float fLinkWidth = oFontUrl.MeasureText(sUrl);
                    // The link annotation spans the centred URL text and reaches 7 points above
                    // the footer bottom, so the clickable area follows the text width.
                    SKRect rUrl = new SKRect(oFooterLayoutPath.Bounds.MidX - fLinkWidth / 2, poContentRect.Bottom - 7, oFooterLayoutPath.Bounds.MidX + fLinkWidth / 2, poContentRect.Bottom);
                    poPageCanvas.DrawUrlAnnotation(rUrl, sUrl);
                    float fPositionX = oFooterLayoutPath.Bounds.Width / 2 - fLinkWidth / 2;
                    poPageCanvas.DrawTextOnPath(sUrl, oFooterLayoutPath, fPositionX, 0, oFontUrl);
                }
            }
        }

        /// <summary>
        /// Returns the max amount of pages.
        /// </summary>
        /// <returns></returns>
        public virtual int GetMaxAmountOfPagesForView()
        {
            // By default only one pages is generated
            return 1;
        }

        /// <summary>
        /// Prepares the report data.
        /// </summary>
        /// <param name="piCurrentStartPageNumber">Start of page numbering</param>
        public virtual void PrepareDataForReport(int piCurrentStartPageNumber = 0)
        {
        }

        /// <summary>
        /// Create the complete content area of the document page
        /// </summary>
        /// <param name="poPageCanvas">page canvas to draw on</param>
        protected virtual void CreatePageContent(SKCanvas poPageCanvas)
        {
        }

        /// <summary>
        /// Wraps text into individual text lines dependent on the given budget width
        /// </summary>
        /// <param name="ptText">The pt text.</param>
        /// <param name="pfLineWidth">The width of a line to use the text wrapping on.</param>
        /// <param name="poPaint">The po paint.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">must not be null - poPaint</exception>
        /// <exception cref="ArgumentException">must not be zero or negative - pfLineWidth</exception>
        protected IEnumerable<string> WrapText(string ptText, float pfLineWidth, SKPaint poPaint)
        {
            if (poPaint == null)
            {
                throw new ArgumentNullException(nameof(poPaint), "must not be null");
            }

            if (pfLineWidth <= 0)
            {
                throw new ArgumentException("must not be zero or negative", nameof(pfLineWidth));
            }

            List<string> oLines = new List<string>();

            // Null or empty text yields an empty list rather than one blank line.
            if (ptText == null)
            {
                return oLines;
            }

            if (ptText.Equals(""))
            {
                return oLines;
            }

            // Both CRLF and LF count as hard breaks. An empty input line still yields one empty
            // output line, because BreakText returns 0 and the loop adds the empty prefix once.
            string[] oInputLines = ptText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            foreach (var oInputLine in oInputLines)
            {
                string sInputLine = oInputLine;

                bool bLastLine = false;
                while (!bLastLine)
                {
                    var iFittingChars = this.GetCharCountFittingLineWidth(sInputLine, pfLineWidth, poPaint);
                    if (TextExceedsOneRow(sInputLine, iFittingChars))
                    {
                        // When the fitting prefix holds a space, the break moves back to the last
                        // space in it so that words stay whole. If there is no space, the word is
                        // cut hard at the fitting width.
                        var trimResult = sInputLine.Substring(0, iFittingChars).LastIndexOf(" ", StringComparison.Ordinal);
                        if (trimResult != -1)
                        {
                            iFittingChars = trimResult;
                        }

                        // This check uses the prefix up to the chosen break. The colon-ending word
                        // is moved to the next line together with the text that follows it.
                        if (sInputLine.Substring(0, iFittingChars).Trim().EndsWith(":"))
                        {
                            // Do not start a new line with trailing ":"
                            iFittingChars = sInputLine.Substring(0, iFittingChars).Trim().Length;
                            var trimTrailingColonResult = sInputLine.Substring(0, iFittingChars).LastIndexOf(" ", StringComparison.Ordinal);
                            if (trimTrailingColonResult != -1)
                            {
                                iFittingChars = trimTrailingColonResult;
                            }
                        }
                    }

                    oLines.Add(sInputLine.Substring(0, iFittingChars));

                    // Skipping iFittingChars + 1 characters drops the single separator at the
                    // break. Example: "ab cd" with a break at 2 emits "ab", then continues with
                    // "cd". A hard cut without a separator skips only the emitted characters.
                    int iSkipChars = ((iFittingChars < sInputLine.Length && sInputLine[iFittingChars] == ' ') || iFittingChars == 0) ? iFittingChars + 1 : iFittingChars;
                    if (iSkipChars < sInputLine.Length)
                    {
                        sInputLine = sInputLine.Substring(iSkipChars);
                    }
                    else
                    {
                        bLastLine = true;
                    }
                }
            }

            return oLines;
        }

        /// <summary>
        /// Gets the char count that fits in the line width from the given text.
        /// </summary>
        /// <param name="text">The whole text.</param>
        /// <param name="lineWidth">Width of the line.</param>
        /// <param name="paint">The text paint object.</param>
        /// <returns>Number of characters, that fit in the given line width.</returns>
        protected int GetCharCountFittingLineWidth(string text, float lineWidth, SKPaint paint)
        {
            // BreakText counts what fits in lineWidth. The clamp keeps later Substring calls
            // within the string length.
            var charCount = (int)paint.BreakText(text, lineWidth);

            if (charCount <= text.Length)
            {
                return charCount;
            }
            else
            {
                return text.Length;
            }
        }

        /// <summary>
        /// Determines whether [is exceeding width] [the specified t text].
        /// </summary>
        /// <param name="ptText">The pt text.</param>
        /// <param name="piMaxRowChars">width of the line in characters.</param>
        /// <returns></returns>
        protected bool TextExceedsOneRow(string ptText, int piMaxRowChars)
        {
            // Whitespace-only text never counts as overflowing, so it is emitted as one row
            // without a search for a break.
            if (!string.IsNullOrWhiteSpace(ptText) && ptText.Length > piMaxRowChars)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws "No data to plot" to given rectangle including image and text
        /// </summary>
        /// <param name="poPDF">The PageCanvas</param>
        /// <param name="poTargetRectangle">The target rectangle on the PageCanvas, that should be filled with the "No data to plot" image and text</param>
        protected void DrawNoDataToPlot(SKCanvas poPDF, SKRect poTargetRectangle)
        {
            using (var oFont = eFont.NoDataToPlot.GetFont())
            {
                string sTextLabel = MylifeTranslationDesigner.GetString("NoDataToPlot");
                // The fitting count is taken at the font's current size, before any shrink.
                bool bTextExceedsOneRow = TextExceedsOneRow(sTextLabel, this.GetCharCountFittingLineWidth(sTextLabel, poTargetRectangle.Width, oFont));

                SKRect rTextSize = new SKRect();
                SKRect rObjectSize = new SKRect();
                SKRect rTextRect = new SKRect();
                if (bTextExceedsOneRow)
                {
                    float fLabelWidhtWithCurrentFontSize = oFont.MeasureText(sTextLabel);
                    // The font is scaled so that the label fills 90% of the target width. Example:
                    // label 400 wide at size 20 in a 200 wide rect gives 0.9*200*20/400 = 9.
                    oFont.TextSize = 0.9f * poTargetRectangle.Width * oFont.TextSize / fLabelWidhtWithCurrentFontSize;
                }

                // The bounds are measured only after any resize, so the text and image rectangles
                // match the font size actually drawn.
                oFont.MeasureText(sTextLabel, ref rTextSize);

                // The left edge subtracts the midpoint of the text bounds, not half the width. The
                // text is centred only when its bounds start near zero.
                rTextRect = new SKRect(
                    poTargetRectangle.MidX - rTextSize.MidX,
                    poTargetRectangle.Bottom - rTextSize.Height,
                    poTargetRectangle.Right,
                    poTargetRectangle.Bottom);

                // The image area is the target rectangle minus one text height at the bottom,
                // which keeps the label below the image.
                rObjectSize = new SKRect(
                    poTargetRectangle.Left,
                    poTargetRectangle.Top,
                    poTargetRectangle.Right,
                    poTargetRectangle.Bottom - rTextSize.Height);

                //draw svg
                var oNoDataIndicator = eImage.NoDataToPlot.GetImage(true);

                if (oNoDataIndicator.SvgImage != null)
                {
                    poPDF.DrawPicture(oNoDataIndicator.SvgImage.Picture, rObjectSize.Location.X, rObjectSize.Location.Y);
                }
                else if (oNoDataIndicator.Image != null)
                {
                    // The bitmap is stretched into the image rectangle. The SVG branch draws at
                    // the rectangle's top-left corner only, with no scaling.
                    poPDF.DrawBitmap(eImage.NoDataToPlot.GetImage(true).Image, rObjectSize, oFont);
                }

                //draw text
                poPDF.DrawText(sTextLabel, new SKPoint(rTextRect.Left, rTextRect.Top), oFont);
            }
        }
        /// <summary>
        /// Draws "No data to plot" for whole page including image and text.
        /// </summary>
        /// <param name="poPDF">The PageCanvas</param>
        /// <param name="pfSizeForImage">The size for the image.</param>
        /// <param name="piOffsetToTop">The offset to the top.</param>
        protected void DrawNoDataToPlotForWholePage(SKCanvas poPDF, float pfSizeForImage = 350, int piOffsetToTop = 85)
        {
            var iHorizonalOffset = (this.Width - pfSizeForImage) / 2;
            // The rectangle is centred horizontally at pfSizeForImage wide. Its vertical span runs
            // from header height + offset to header height + pfSizeForImage. Example on A4:
            // (597-350)/2 = 123.5, giving X 123.5..473.5 and Y 211..476.
            DrawNoDataToPlot(poPDF, new SKRect(iHorizonalOffset, this.PageHeader.Height + piOffsetToTop, this.Width - iHorizonalOffset, this.PageHeader.Height + pfSizeForImage));
        }

        /// <summary>
        /// Gets the hcp string.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetHCPString()
        {
            // A null physician name becomes an empty string, so the header skips the right-aligned
            // field.
            return this.moPdfReportData.Patient.PatientTherapy.NameOfPhysician ?? "";
        }

        /// <summary>
        /// Gets the header string.
        /// </summary>
        /// <returns></returns>
        protected virtual string GetHeaderString()
        {
            if (this.moPdfReportData.SelectedDate.IsMoreThanOneDay)
            {
                return string.Format(
                    aPDFPage.HEADER_DATE_RANGE_MORE_THAN_ONE_DAY,
                    mylife.Client.PDFReport.Model.cPDFDateRangeKindExtension.GetTranslation(moPdfReportData.SelectedDate.DateRange, moPdfReportData.CurrentCulture),
                    moPdfReportData.Formatting.GetShortDateFromDateTime(moPdfReportData.SelectedDate.DateFrom),
                    moPdfReportData.Formatting.GetShortDateFromDateTime(moPdfReportData.SelectedDate.DateTo));
            }
            else
            {
                return string.Format(
                    aPDFPage.HEADER_DATE_RANGE_ONE_DAY,
                    mylife.Client.PDFReport.Model.cPDFDateRangeKindExtension.GetTranslation(moPdfReportData.SelectedDate.DateRange, moPdfReportData.CurrentCulture),
                    moPdfReportData.SelectedDate.DateFrom.ToShortDateString());
            }
        }
    }
}
