/*
 * Draws a device-settings PDF page with SkiaSharp: it shows basal rate programs A and B, a pump
 * header, bolus calculator settings and pump bolus limits. CreatePageContent picks one of four
 * layouts, depending on which of the basal rate data and the bolus settings data are present. Each
 * section first turns its data into a list of label/value string pairs, then hands the list to the
 * shared CreateTable helper, which spreads the rows evenly over a target rectangle. The layout
 * properties are recomputed from the page Width, Height and MarginLeft on every access, and
 * several of them are chained off BasalInfoHeader and BasalRateTableA, so changing one shifts the
 * others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NodaTime;
using SkiaSharp;

using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.PDFReport.Model.PumpSettings;
using Valrolin.mylife.Client.PDFReport.Pages;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Extensions;

namespace Valrolin.mylife.Client.PDFReport.PDF
{
    /// <summary>
    /// Device-settings page; the base page class calls CreatePageContent, GetHCPString and
    /// GetHeaderString to fill the page body, the professional line and the header.
    /// </summary>
    internal class cPumpsettingsReport : aPDFPage
    {
        /// <summary>
        /// Inserted into the translated "BasalProgramX" template with string.Format to title the
        /// left basal table.
        /// </summary>
        private const string BASAL_PROGRAM_A = "A";
        /// <summary>
        /// Inserted into the same template to title the right basal table.
        /// </summary>
        private const string BASAL_PROGRAM_B = "B";
        /// <summary>
        /// Shown in place of any value that is missing or negative: import date, active profile,
        /// daily total, bolus increment, rounded rates and empty bolus calculator lists.
        /// </summary>
        private const string UI_EMPTY_PLACEHOLDER = "---  ";

        #region LayoutElements

        /// <summary>
        /// Each layout property builds a new element on every read, so sizes follow the current
        /// page dimensions; this header sits at a fixed Y of 126 and spans 70 % of the page width.
        /// </summary>
        public IPageLayoutElement BasalInfoHeader => new cPageLayoutElement { Width = (int)(Width * 0.7),            Height = 22,                                     X = MarginLeft,                                                             Y = 126 };
        /// <summary>
        /// Placed to the right of both basal tables with a 60 px gap; for example, with Width 800
        /// each basal table is 180 wide, so X = MarginLeft + 420, and Y = 22 + 126 + 9 = 157.
        /// </summary>
        public IPageLayoutElement BolusSettingsTable => new cPageLayoutElement { Width = Width / 2 - 80,              Height = 50,                                     X = MarginLeft + BasalRateTableA.Width + BasalRateTableB.Width + 60,       Y = BasalInfoHeader.Height + BasalInfoHeader.Y + 9 };
        /// <summary>
        /// Starts right under BolusSettingsTable: Y = 22 + 126 + 50 + 2 = 200, with half the page
        /// height plus 10 for the target, correction factor, carb ratio and IOB rows.
        /// </summary>
        public IPageLayoutElement BolusSettingsTableSecond => new cPageLayoutElement { Width = Width / 2 - 80,       Height = Height / 2 + 10,                        X = MarginLeft + BasalRateTableA.Width + BasalRateTableB.Width + 60,       Y = BasalInfoHeader.Height + BasalInfoHeader.Y + BolusSettingsTable.Height + 2 };
        /// <summary>
        /// Left basal table: a quarter of the page width minus 20, leaving 300 px of page height
        /// for the headers and the bolus block below it.
        /// </summary>
        public IPageLayoutElement BasalRateTableA => new cPageLayoutElement { Width = Width / 4 - 20,                 Height = Height - 300,                           X = MarginLeft,                                                             Y = BasalInfoHeader.Height + BasalInfoHeader.Y + 10 };
        /// <summary>
        /// Right basal table: same width as table A, shifted 30 px past A's right edge.
        /// </summary>
        public IPageLayoutElement BasalRateTableB => new cPageLayoutElement { Width = BasalRateTableA.Width,          Height = Height - 300,                           X = MarginLeft + BasalRateTableA.Width + 30,                                Y = BasalInfoHeader.Height + BasalInfoHeader.Y + 10 };
        /// <summary>
        /// Pump bolus limits block, placed 10 px below the bottom of basal table A.
        /// </summary>
        public IPageLayoutElement BolusSettingsTablePump151 => new cPageLayoutElement { Width = (int)(Width * 0.4),                  Height = 65, X = MarginLeft, Y = BasalRateTableA.Height + BasalRateTableA.Y + 10 };
        /// <summary>
        /// "Only" variants are used when there is no basal data; they move the bolus blocks to the
        /// left margin and keep the same vertical positions as their two-column counterparts.
        /// </summary>
        public IPageLayoutElement BolusSettingsTableSecondOnly => new cPageLayoutElement { Width = Width / 2 - 80,  Height = Height / 2 + 10, X = MarginLeft,                                                             Y = BasalInfoHeader.Height + BasalInfoHeader.Y + BolusSettingsTable.Height + 2 };
        /// <summary>
        /// Three px taller than BolusSettingsTable (53 vs 50), while BolusSettingsTableSecondOnly
        /// still offsets by BolusSettingsTable.Height.
        /// </summary>
        public IPageLayoutElement BolusSettingsTableOnly => new cPageLayoutElement { Width = Width / 2 - 80,         Height = 53,     X = MarginLeft,                                                             Y = BasalInfoHeader.Height + BasalInfoHeader.Y + 9 };
        /// <summary>
        /// Header area for the bolus calculator status when only bolus data exists, starting at the
        /// left margin.
        /// </summary>
        public IPageLayoutElement BolusInfoHeaderOnly => new cPageLayoutElement { Width = Width / 2 - 80, Height = 30, X = MarginLeft, Y = 126 };

        /// <summary>
        /// Takes the width left over by BasalInfoHeader, with X = BasalInfoHeader.Width + 50 and no
        /// MarginLeft added.
        /// </summary>
        public IPageLayoutElement BolusInfoHeader => new cPageLayoutElement { Width = Width - BasalInfoHeader.Width, Height = 22, X = BasalInfoHeader.Width + 50, Y = 126 };

        #endregion

        #region Construction

        /// <summary>
        /// The base constructor receives the report data and page format; moPdfReportData used
        /// throughout is read from the base class.
        /// </summary>
        internal cPumpsettingsReport ( IPDFReportData poPDFReportData, ePageFormat pePageFormat ) : base( poPDFReportData, pePageFormat )
        {
            // The page title is localized with the report's culture, not the thread culture.
            PageTitle = MylifeTranslationDesigner.GetString( "DeviceSettings", poPDFReportData.CurrentCulture );
        }

        #endregion

        #region Content

        /// <inheritdoc/>
        protected override void CreatePageContent ( SKCanvas poPageCanvas )
        {
            // Four cases: both data sets give the full two-column layout, bolus only gives the
            // left-aligned bolus layout, basal only gives the basal tables plus pump limits, and
            // neither gives a whole-page no-data message.
            if ( moPdfReportData.PumpSettingsBasalRateData != null && moPdfReportData.PumpSettingsBolusSettingsData != null )
            {
                // Draws both basal program tables before their header, so the header text is
                // painted on top where the two overlap.
                CreateBasalRateTable( poPageCanvas, moPdfReportData.PumpSettingsBasalRateData );
                CreateBasalInfoHeader( poPageCanvas, BasalInfoHeader.AsSkRect(), moPdfReportData.PumpSettingsBasalRateData );
                CreateBolusInfoHeader( poPageCanvas, BolusInfoHeader.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
                // The pump bolus limits come from the basal data object, not from the bolus
                // settings, so this block appears whenever basal data exists.
                CreateBolusSettingsTablePump151( poPageCanvas, BolusSettingsTablePump151.AsSkRect(), moPdfReportData.PumpSettingsBasalRateData );
                CreateBolusSettingsTable( poPageCanvas, BolusSettingsTable.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
                CreateBolusSettingsTableSecond( poPageCanvas, BolusSettingsTableSecond.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
            }
            else if ( moPdfReportData.PumpSettingsBolusSettingsData != null )
            {
                // The header, first table and second table use the "Only" rectangles, so the bolus
                // calculator blocks begin at the left margin.
                CreateBolusInfoHeader( poPageCanvas, BolusInfoHeaderOnly.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
                CreateBolusSettingsTable( poPageCanvas, BolusSettingsTableOnly.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
                CreateBolusSettingsTableSecond( poPageCanvas, BolusSettingsTableSecondOnly.AsSkRect(), moPdfReportData.PumpSettingsBolusSettingsData );
            }
            else if ( moPdfReportData.PumpSettingsBasalRateData != null )
            {
                // Same basal part as the full layout, without any bolus calculator sections.
                CreateBasalRateTable( poPageCanvas, moPdfReportData.PumpSettingsBasalRateData );
                CreateBasalInfoHeader( poPageCanvas, BasalInfoHeader.AsSkRect(), moPdfReportData.PumpSettingsBasalRateData );
                CreateBolusSettingsTablePump151( poPageCanvas, BolusSettingsTablePump151.AsSkRect(), moPdfReportData.PumpSettingsBasalRateData );
            }
            else
            {
                // The two numbers are passed unchanged to the base helper that draws the no-data
                // notice.
                DrawNoDataToPlotForWholePage( poPageCanvas, 350f, 85 );
            }
        }

        #endregion

        #region Create Elements

        /// <summary>
        ///     Creates two similar tables next to each other with a <see cref="iBasalRateTable" /> as data basis.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poBasalRateTable">Contains the data.</param>
        private void CreateBasalRateTable ( SKCanvas poPageCanvas, iBasalRateTable poBasalRateTable )
        {
            // Program A goes in the left rectangle and program B in the right; both read from the
            // same table object and differ only by the flag.
            CreateBasalRateTable( poPageCanvas, BasalRateTableA.AsSkRect(), poBasalRateTable, true );
            // The false flag selects BasalProgramsB and SumDailyBasalProfileB.
            CreateBasalRateTable( poPageCanvas, BasalRateTableB.AsSkRect(), poBasalRateTable, false );
        }

        /// <summary>
        ///     Draws a table into the given <see cref="SKRect" /> area.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the table should be drawn.</param>
        /// <param name="poBasalRateTable">Contains the data.</param>
        /// <param name="poIsAProgram">If true A Program, else B Program.</param>
        public void CreateBasalRateTable ( SKCanvas poPageCanvas, SKRect poSKRect, iBasalRateTable poBasalRateTable, bool poIsAProgram )
        {
            // Rates are shown with exactly two decimals, e.g. 0.5 becomes "0.50".
            int decimalPlacesCount = 2;
            // The flag picks which program's entries fill this table.
            List<cBasalRateProgramEntry> profiles = poIsAProgram ? poBasalRateTable.BasalProgramsA : poBasalRateTable.BasalProgramsB;
            using SKPaint tableContentFont = eFont.BigTableText.GetFont();
           
            // Add Header
            List<KeyValuePair<string, string>> tableTextValues = new()
            {
                new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "Time", moPdfReportData.CurrentCulture ),
                    MylifeTranslationDesigner.GetString( "UnitsPerHour", moPdfReportData.CurrentCulture ))
            };
            // Add Content
            foreach ( cBasalRateProgramEntry profile in profiles )
            {
                // Entry time ticks are converted with ToLocalTimeType, then formatted and
                // lower-cased so AM/PM markers read "am"/"pm"; the rate is rounded through
                // GetRoundedValue, so negative rates show the placeholder.
                tableTextValues.Add( new KeyValuePair<string, string>( moPdfReportData.Formatting.GetFormattedTime( profile.Time.Ticks.ToLocalTimeType() ).ToLower(),
                    GetRoundedValue( profile.UnitsPerHour, decimalPlacesCount, moPdfReportData.CurrentCulture ) ) );
            }

            // The table starts 30 px below the area top, leaving room for the program title and
            // daily total lines, and is 20 px per row including the header row; e.g. 24 entries
            // plus the header give 25 × 20 = 500 px.
            SKRect rect = new()
            {
                Top = poSKRect.Top + 30,
                Bottom = poSKRect.Top + 30 + tableTextValues.Count * 20,
                Left = poSKRect.Left,
                Right = poSKRect.Right
            };
            // The gap between each row's text baseline and its light grey underline.
            float underlineOffset = 4f;
            using SKPaint paint = new()
            {
                Style = SKPaintStyle.Stroke, Color = SKColors.LightGray, StrokeWidth = 1f
            };

            using SKPaint basalFont = eFont.BasalBolusLabel.GetFont();
            using SKPaint basalBoldFont = eFont.BasalBolusLabelBold.GetFont();
            using SKPath path = new();

            // The translated template carries a placeholder that receives "A" or "B".
            string basalProgramHeaderTemplate = MylifeTranslationDesigner.GetString( "BasalProgramX", moPdfReportData.CurrentCulture );
            string basalProgramHeader = poIsAProgram ? string.Format( basalProgramHeaderTemplate, BASAL_PROGRAM_A ) : string.Format( basalProgramHeaderTemplate, BASAL_PROGRAM_B );
            // Null or negative sums become the placeholder in GetDailyTotalValue.
            string basalProgramDailyTotal = poIsAProgram ? GetDailyTotalValue( poBasalRateTable.SumDailyBasalProfileA ) : GetDailyTotalValue( poBasalRateTable.SumDailyBasalProfileB );

            // Measured with the regular font even though the title is drawn bold; only its height
            // is used, to place the daily total line.
            SKRect basalProgramHeaderMeasurements = new();
            basalFont.MeasureText( basalProgramHeader, ref basalProgramHeaderMeasurements );

            // Drawing on a horizontal path puts the text baseline on the area's top edge, so the
            // title rises above the rectangle top.
            path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top ) );
            poPageCanvas.DrawTextOnPath( basalProgramHeader, path, 0, 0, basalBoldFont );

            path.Reset();
            // The daily total line sits at twice the title's measured height below the top, e.g.
            // 22 px for a 11 px glyph height.
            path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top + basalProgramHeaderMeasurements.Height * 2 ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + basalProgramHeaderMeasurements.Height * 2 ) );
            poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "PDFReport_DailyTotal", moPdfReportData.CurrentCulture ), path, 0, 0, basalBoldFont );
            // Right alignment puts the daily total value at the path's right end, on the same line
            // as its left-aligned label; basalFont is local and disposed, so this change stays
            // inside this call.
            basalFont.TextAlign = SKTextAlign.Right;
            poPageCanvas.DrawTextOnPath( basalProgramDailyTotal, path, 0, 0, basalFont );

            // The same regular font is used for times and rates; the header row counts as an
            // ordinary row.
            CreateTable( poPageCanvas, rect, tableContentFont, tableContentFont, underlineOffset, paint, tableTextValues );
        }

        /// <summary>
        /// Formats a decimal with a fixed count of decimals in the given culture; throws on a null
        /// culture or a negative count, and returns the placeholder for negative values while zero
        /// formats normally (e.g. 0 with 2 places gives "0.00").
        /// </summary>
        internal static string GetRoundedValue ( decimal pdValue, int pdDecimalPlacesCount, CultureInfo poCulture )
        {
            if ( poCulture == null )
            {
                throw new ArgumentNullException( nameof(poCulture), "must not be null" );
            }

            if ( pdDecimalPlacesCount < 0 )
            {
                throw new ArgumentException( "must not be negative", nameof(pdDecimalPlacesCount) );
            }

            if ( pdValue < decimal.Zero )
            {
                return UI_EMPTY_PLACEHOLDER;
            }

            // Builds a custom pattern: 0 places gives "0" and 2 places gives "0.00"; the culture
            // supplies the separator, so de-DE writes 0.50 as "0,50".
            string formatSpecifier = pdDecimalPlacesCount == 0
                ? "0"
                : "0." + new string( '0', pdDecimalPlacesCount );
            return pdValue.ToString( formatSpecifier, poCulture );
        }
        /// <summary>
        ///     Creates the text above the basal content tables.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the header elements should be drawn.</param>
        /// <param name="poBasalRateTable">Contains the data.</param>
        public void CreateBasalInfoHeader ( SKCanvas poPageCanvas, SKRect poSKRect, iBasalRateTable poBasalRateTable )
        {
            using SKPaint headerFont = eFont.BasalBolusLabel.GetFont();
            using SKPaint headerFontBold = eFont.BasalBolusLabelBold.GetFont();
            using SKPath path = new();

            // The pump name and serial number line appears only when a name is present; the serial
            // follows the bold name after a 4 px gap measured with the regular font.
            if ( !string.IsNullOrWhiteSpace( poBasalRateTable.PumpName ) )
            {
                SKRect pumpNameMeasurements = new();
                headerFont.MeasureText( poBasalRateTable.PumpName, ref pumpNameMeasurements );
                path.Reset();
                path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top + pumpNameMeasurements.Height ) );
                path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + pumpNameMeasurements.Height ) );
                poPageCanvas.DrawTextOnPath( poBasalRateTable.PumpName, path, 0, 0, headerFontBold );
                poPageCanvas.DrawTextOnPath( poBasalRateTable.SerialNumber, path, pumpNameMeasurements.Width + 4, 0, headerFont );
            }
            // The "last import" line starts at one third of Left + Right (e.g. Left 40, Right 600
            // gives 213.3) and shares the name line's height when the glyph heights match.
            SKRect lastImportMeasurements = new();
            headerFont.MeasureText( MylifeTranslationDesigner.GetString( "LastImport", moPdfReportData.CurrentCulture ), ref lastImportMeasurements );
            path.Reset();
            path.MoveTo( new SKPoint( ( poSKRect.Left + poSKRect.Right ) / 3, poSKRect.Top + lastImportMeasurements.Height ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + lastImportMeasurements.Height ) );

            string importDate = UI_EMPTY_PLACEHOLDER;
            // The pattern binds only a non-null import time; it is turned into an instant and then
            // into a local date-time through the report's date service, so the printed date and
            // time follow that service's zone.
            if ( poBasalRateTable.YpsopumpImportDateTime is { } ypsopumpImportDateTime )
            {
                LocalDateTime localImportDateTime = moPdfReportData.DatetimeService.GetAsLocalDateTime( moPdfReportData.DatetimeService.DateTimeToInstant( ypsopumpImportDateTime ) );
                importDate = moPdfReportData.Formatting.GetShortDate( localImportDateTime.Date ) + " " + moPdfReportData.Formatting.GetFormattedTime( localImportDateTime.TimeOfDay );
            }

            poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "LastImport", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );
            poPageCanvas.DrawTextOnPath( importDate, path, lastImportMeasurements.Width + 4, 0, headerFont );

            // The active profile label is right-anchored: the path starts the label's width plus
            // 10 px left of the right edge, 2 px higher than the label height.
            SKRect activeBasalRateProfileMeasurement = new();
            headerFont.MeasureText( MylifeTranslationDesigner.GetString( "ActiveBasalRateProfile", moPdfReportData.CurrentCulture ), ref activeBasalRateProfileMeasurement );

            path.Reset();
            path.MoveTo( new SKPoint( poSKRect.Right - activeBasalRateProfileMeasurement.Width - 10, poSKRect.Top + activeBasalRateProfileMeasurement.Height - 2 ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + activeBasalRateProfileMeasurement.Height - 2 ) );

            // A null program name shows the placeholder; an empty string is printed as is.
            string basalrateProgramm = UI_EMPTY_PLACEHOLDER;
            if ( poBasalRateTable.BasalrateProgramm != null )
            {
                basalrateProgramm = poBasalRateTable.BasalrateProgramm;
            }

            poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "ActiveBasalRateProfile", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );
            // The value follows the label with a 4 px gap and is not clipped to the rectangle.
            poPageCanvas.DrawTextOnPath( basalrateProgramm, path, activeBasalRateProfileMeasurement.Width + 4, 0, headerFont );
        }

        /// <summary>
        ///     Creates the text above the bolus tables.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the header elements should be drawn.</param>
        /// <param name="poBolusSettingsTable">Contains the data.</param>
        public void CreateBolusInfoHeader ( SKCanvas poPageCanvas, SKRect poSKRect, iBolusSettingsTable poBolusSettingsTable )
        {
            using SKPaint headerFontBold = eFont.BasalBolusLabelBold.GetFont();
            using SKPaint headerFont = eFont.BasalBolusLabel.GetFont();
            using SKPath path = new();

            // Only the enabled or disabled status is shown after the bolus calculator label.
            string headerText = poBolusSettingsTable.IsActiveBolusCalc ? MylifeTranslationDesigner.GetString( "Enabled", moPdfReportData.CurrentCulture ) : MylifeTranslationDesigner.GetString( "Disabled", moPdfReportData.CurrentCulture );

            // The label is measured with the bold font it is drawn in, so the status after it
            // starts exactly 4 px past the bold text.
            SKRect boldTextMeasurement = new();
            headerFontBold.MeasureText( MylifeTranslationDesigner.GetString( "BolusCalculatorWithColon", moPdfReportData.CurrentCulture ), ref boldTextMeasurement );
            path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top + boldTextMeasurement.Height ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + boldTextMeasurement.Height ) );
            poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusCalculatorWithColon", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );
            poPageCanvas.DrawTextOnPath( headerText, path, boldTextMeasurement.Width + 4, 0, headerFont );
        }

        /// <summary>
        ///     Creates the first part of the bolus table, which contains the minimum BG for calculation and the maximum bolus suggestion.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the table should be drawn.</param>
        /// <param name="poBolusSettingsTable">Contains the data.</param>
        public void CreateBolusSettingsTable ( SKCanvas poPageCanvas, SKRect poSKRect, iBolusSettingsTable poBolusSettingsTable )
        {
            using SKPaint bigTableContentFontBold = eFont.BigTableTextBold.GetFont();
            using SKPaint bigTableContentFont = eFont.BigTableText.GetFont();
            // The table area is inset 10 px from the top, leaving room for the section header
            // drawn on the top edge, and 2 px from the bottom.
            SKRect workingRect = new()
            {
                Top = poSKRect.Top + 10, Bottom = poSKRect.Bottom - 2, Left = poSKRect.Left, Right = poSKRect.Right
            };
           
            float underlineOffset = 4f;
            using SKPaint paint = new()
            {
                Style = SKPaintStyle.Stroke, Color = SKColors.LightGray, StrokeWidth = 1f
            };
            // Two fixed rows; the values arrive from the settings object already formatted as
            // strings and are printed unchanged.
            List<KeyValuePair<string, string>> tableTextValues = new()
            {
                new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "MinBgForCalculation", moPdfReportData.CurrentCulture ), poBolusSettingsTable.MinimumBGForCalculationInMgPerDL ),
                new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "BolusCalcMaxBg", moPdfReportData.CurrentCulture ), poBolusSettingsTable.MaxBolusSuggestionInU ),
            };
            // Bolus Calc Settings
            using SKPaint headerFontBold = eFont.BasalBolusLabelBold.GetFont();
            using SKPaint headerFont = eFont.BasalBolusLabel.GetFont();
            using ( SKPath path = new() )
            {
                SKRect headerTextMeasuremnts = new();
                headerFont.MeasureText( MylifeTranslationDesigner.GetString( "BolusCalcSettings_Header", moPdfReportData.CurrentCulture ), ref headerTextMeasuremnts );

                // The section header baseline lies on the area's top edge, above the table rows.
                path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top ) );
                path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top ) );
                poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusCalcSettings_Header", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );
                // Labels use the bold table font and values the regular one; both rows divide
                // workingRect's height equally.
                CreateTable( poPageCanvas, workingRect, bigTableContentFontBold, bigTableContentFont, underlineOffset, paint, tableTextValues );
            }
        }

        /// <summary>
        ///     Creates the second part of the bolus table, which contains Bg targets, CF and KH values, duration of insulin
        ///     activity and IOB handling mode.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the table should be drawn.</param>
        /// <param name="poBolusSettingsTable">Contains the data.</param>
        public void CreateBolusSettingsTableSecond ( SKCanvas poPageCanvas, SKRect poSKRect, iBolusSettingsTable poBolusSettingsTable )
        {
            using SKPaint bigTableContentFont = eFont.BigTableText.GetFont();
            using SKPaint bigTableContentFontBold = eFont.BigTableTextBold.GetFont();
            using SKPaint paint = new()
            {
                Style = SKPaintStyle.Stroke, Color = SKColors.LightGray, StrokeWidth = 1f
            };
            float underlineOffset = 4f;

            // Each target range becomes a "start - end" label with its value as given; the same
            // pattern follows for carb ratios and correction factors.
            List<KeyValuePair<string, string>> bgTargetList = new();
            foreach ( cBolusCalcDetailValue value in poBolusSettingsTable.TargetBGList )
            {
                bgTargetList.Add( new KeyValuePair<string, string>( $"{value.StartTime} - {value.EndTime}", value.Value ) );
            }

            List<KeyValuePair<string, string>> khList = new();
            foreach ( cBolusCalcDetailValue value in poBolusSettingsTable.InsulinToCarbsRatioList )
            {
                khList.Add( new KeyValuePair<string, string>( $"{value.StartTime} - {value.EndTime}", value.Value ) );
            }

            List<KeyValuePair<string, string>> cfList = new();
            foreach ( cBolusCalcDetailValue value in poBolusSettingsTable.CorrectionFactorList )
            {
                cfList.Add( new KeyValuePair<string, string>( $"{value.StartTime} - {value.EndTime}", value.Value ) );
            }

            // Bolus Calc BG Target
            using SKPaint headerFontBold = eFont.BasalBolusLabelBold.GetFont();
            using SKPaint headerFont = eFont.BasalBolusLabel.GetFont();
            using ( SKPath path = new() )
            {
                SKRect headerTextMeasurements = new();
                headerFont.MeasureText( MylifeTranslationDesigner.GetString( "BolusCalcSettings_Header", moPdfReportData.CurrentCulture ), ref headerTextMeasurements );

                // The target heading sits 15 px below the area top.
                path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top + 15 ) );
                path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top + 15 ) );
                poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusCalcBgTargetValues", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );
                // An empty target list prints the placeholder right-aligned on the heading line
                // and then an empty table; the right alignment persists on headerFontBold until
                // reset.
                if ( bgTargetList?.Count == 0 )
                {
                    headerFontBold.TextAlign = SKTextAlign.Right;
                    poPageCanvas.DrawTextOnPath( UI_EMPTY_PLACEHOLDER, path, 0, 0, headerFontBold );
                }

                // Rows are 17 px each below the heading height, so an empty list gives a
                // zero-height rectangle and CreateTable draws nothing.
                SKRect workingRect = new()
                {
                    Top = poSKRect.Top + 15 + headerTextMeasurements.Height,
                    Bottom = poSKRect.Top + 15 + headerTextMeasurements.Height + bgTargetList.Count * 17,
                    Left = poSKRect.Left,
                    Right = poSKRect.Right
                };

                CreateTable( poPageCanvas, workingRect, bigTableContentFont, bigTableContentFont, underlineOffset, paint, bgTargetList );
                // Bolus Calc CF Value
                path.Reset();
                // Each following heading goes 10 px below the previous table's bottom, so the
                // sections stack by their row counts.
                path.MoveTo( new SKPoint( poSKRect.Left, workingRect.Bottom + 10 ) );
                path.LineTo( new SKPoint( poSKRect.Right, workingRect.Bottom + 10 ) );
                // Resets the shared bold header paint, which the empty-list branch above may have
                // left right-aligned.
                headerFontBold.TextAlign = SKTextAlign.Left;
                poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusCalcCorrectionFactor", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );

                if ( cfList?.Count == 0 )
                {
                    headerFontBold.TextAlign = SKTextAlign.Right;
                    poPageCanvas.DrawTextOnPath( UI_EMPTY_PLACEHOLDER, path, 0, 0, headerFontBold );
                }

                // The correction factor table starts one heading height below its heading and has
                // 17 px per entry.
                SKRect workingRect2 = new()
                {
                    Top = workingRect.Bottom + 10 + headerTextMeasurements.Height,
                    Bottom = workingRect.Bottom + 10 + headerTextMeasurements.Height + cfList.Count * 17,
                    Left = poSKRect.Left,
                    Right = poSKRect.Right
                };

                CreateTable( poPageCanvas, workingRect2, bigTableContentFont, bigTableContentFont, underlineOffset, paint, cfList );
                // Bolus Calc KH Value
                path.Reset();
                // The carb ratio heading is stacked below the correction factor table the same
                // way.
                path.MoveTo( new SKPoint( poSKRect.Left, workingRect2.Bottom + 10 ) );
                path.LineTo( new SKPoint( poSKRect.Right, workingRect2.Bottom + 10 ) );
                headerFontBold.TextAlign = SKTextAlign.Left;
                poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusCalcKhInRatio", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );

                if ( khList?.Count == 0 )
                {
                    headerFontBold.TextAlign = SKTextAlign.Right;
                    poPageCanvas.DrawTextOnPath( UI_EMPTY_PLACEHOLDER, path, 0, 0, headerFontBold );
                }

                // Resets alignment again so the IOB heading is left-aligned whether or not the
                // carb list was empty.
                headerFontBold.TextAlign = SKTextAlign.Left;
                SKRect workingRect3 = new()
                {
                    Top = workingRect2.Bottom + 10 + headerTextMeasurements.Height,
                    Bottom = workingRect2.Bottom + 10 + headerTextMeasurements.Height + khList.Count * 17,
                    Left = poSKRect.Left,
                    Right = poSKRect.Right
                };

                CreateTable( poPageCanvas, workingRect3, bigTableContentFont, bigTableContentFont, underlineOffset, paint, khList );

                // The IOB heading height is measured with the bold font and added to the Top of
                // the wrapped text block.
                SKRect headerTextMeasurement = new();
                headerFontBold.MeasureText( MylifeTranslationDesigner.GetString( "UI_IOBHandlingMode", moPdfReportData.CurrentCulture ), ref headerTextMeasurement );

                path.Reset();
                path.MoveTo( new SKPoint( poSKRect.Left, workingRect3.Bottom + 10 ) );
                path.LineTo( new SKPoint( poSKRect.Right, workingRect3.Bottom + 10 ) );
                poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "UI_IOBHandlingMode", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );

                // The IOB mode text is wrapped to the area width minus 20 px using the regular
                // table font.
                List<string> textRows = WrapText( poBolusSettingsTable.IobHandlingMode, poSKRect.Right - poSKRect.Left - 20, bigTableContentFont ).ToList();

                // Each wrapped line becomes a label with an empty value, so CreateTable draws it
                // left-aligned with nothing on the right.
                List<KeyValuePair<string, string>> lcolKeyValuePairs = new();
                textRows.ForEach( ( x ) => { lcolKeyValuePairs.Add( new KeyValuePair<string, string>( x, "" ) ); } );

                // Top adds both heading heights, while Bottom adds only the first plus 17 px per
                // line, so the rectangle is 17 px per line minus the IOB heading height.
                SKRect workingRect4 = new()
                {
                    Top = workingRect3.Bottom + 10 + headerTextMeasurements.Height + headerTextMeasurement.Height,
                    Bottom = workingRect3.Bottom + 10 + headerTextMeasurements.Height + lcolKeyValuePairs.Count * 17,
                    Left = poSKRect.Left,
                    Right = poSKRect.Right
                };

                // With in-between lines off, only the last wrapped line gets an underline, so the
                // paragraph reads as one block.
                CreateTable( poPageCanvas, workingRect4, bigTableContentFont, bigTableContentFont, underlineOffset, paint, lcolKeyValuePairs, pbDrawLinesInBetween: false );

                List<KeyValuePair<string, string>> durationOfInsulinAction = new()
                {
                    new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "DurationOfInsulinAction", moPdfReportData.CurrentCulture ), poBolusSettingsTable.DurationOfInsulinActivityInMinutes ),
                };

                // The duration row is placed directly under the wrapped text block's bottom and is
                // one 17 px row tall.
                SKRect workingRect5 = new()
                {
                    Top = workingRect3.Bottom + 10 + headerTextMeasurements.Height + headerTextMeasurement.Height + workingRect4.Height,
                    Bottom = workingRect3.Bottom + 10 + headerTextMeasurements.Height + headerTextMeasurement.Height + workingRect4.Height + 17,
                    Left = poSKRect.Left,
                    Right = poSKRect.Right
                };

                // Bold label, regular value; the duration string comes preformatted from the
                // settings object.
                CreateTable( poPageCanvas, workingRect5, bigTableContentFontBold, bigTableContentFont, underlineOffset, paint, durationOfInsulinAction );
            }
        }

        /// <summary>
        ///     Creates a Settings table.
        /// </summary>
        /// <param name="poPageCanvas">The <see cref="SKCanvas" /> on which to draw the page.</param>
        /// <param name="poSKRect">The area wherein the table should be drawn.</param>
        /// <param name="poBasalSettingsTable">Contains the Basal Settings data.</param>
        public void CreateBolusSettingsTablePump151 ( SKCanvas poPageCanvas, SKRect poSKRect, iBasalRateTable poBasalSettingsTable )
        {
            using SKPaint bigTableContentFont = eFont.BigTableText.GetFont();
            using SKPaint bigTableContentFontBold = eFont.BigTableTextBold.GetFont();

            // Inset 7 px from the top so the "BolusSettings" heading drawn on the top edge does
            // not touch the first row.
            SKRect workingRect = new()
            {
                Top = poSKRect.Top + 7, Bottom = poSKRect.Bottom - 2, Left = poSKRect.Left, Right = poSKRect.Right
            };
            float underlineOffset = 4f;
            using SKPaint paint = new()
            {
                Style = SKPaintStyle.Stroke, Color = SKColors.LightGray, StrokeWidth = 1f
            };
            List<KeyValuePair<string, string>> tableTextValues = new();

            // A null increment shows the placeholder, and the units label is still appended after
            // it.
            string bolusIncStep = UI_EMPTY_PLACEHOLDER;
            if ( poBasalSettingsTable.BolusIncStep != null )
            {
                bolusIncStep = poBasalSettingsTable.BolusIncStep.ToString();
            }

            string bolusIncrement = MylifeTranslationDesigner.GetString( "BolusIncrement", moPdfReportData.CurrentCulture );
            tableTextValues.Add( new KeyValuePair<string, string>( bolusIncrement, bolusIncStep + " " + MylifeTranslationDesigner.GetString( "UnitsInsulin", moPdfReportData.CurrentCulture ) ) );

            // The bolus and basal limit rows are added only when both caps are non-null; if either
            // is missing, the table shows just the increment row.
            if ( poBasalSettingsTable.BolusAmountCAP != null )
            {
                if ( poBasalSettingsTable.BasalRateCAP != null )
                {
                    // The caps are concatenated with their unit labels using default string
                    // conversion, not the culture-aware formatting used elsewhere.
                    tableTextValues.Add( new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "BolusLimit", moPdfReportData.CurrentCulture ),
                        poBasalSettingsTable.BolusAmountCAP + " " + MylifeTranslationDesigner.GetString( "UnitsInsulin", moPdfReportData.CurrentCulture ) ) );
                    tableTextValues.Add( new KeyValuePair<string, string>( MylifeTranslationDesigner.GetString( "BasalRateLimit", moPdfReportData.CurrentCulture ),
                        poBasalSettingsTable.BasalRateCAP + " " + MylifeTranslationDesigner.GetString( "UnitsPerHour", moPdfReportData.CurrentCulture ) ) );
                }
            }

            // Bolus Settings
            using SKPaint headerFontBold = eFont.BasalBolusLabelBold.GetFont();
            using SKPaint headerFont = eFont.BasalBolusLabel.GetFont();
            using SKPath path = new();

            // Measured with the regular font; the heading is drawn bold on the area's top edge.
            SKRect headerTextMeasurement = new();
            headerFont.MeasureText( MylifeTranslationDesigner.GetString( "BolusSettings", moPdfReportData.CurrentCulture ), ref headerTextMeasurement );
            path.MoveTo( new SKPoint( poSKRect.Left, poSKRect.Top ) );
            path.LineTo( new SKPoint( poSKRect.Right, poSKRect.Top ) );
            poPageCanvas.DrawTextOnPath( MylifeTranslationDesigner.GetString( "BolusSettings", moPdfReportData.CurrentCulture ), path, 0, 0, headerFontBold );

            // Rows share workingRect's height equally, so one row or three rows fill the same
            // space with different spacing.
            CreateTable( poPageCanvas, workingRect, bigTableContentFontBold, bigTableContentFont, underlineOffset, paint, tableTextValues );
        }

        #endregion

        #region Helpers

        /// <summary>
        ///     Returns the formatted daily total value for the basal tables.
        /// </summary>
        /// <param name="pdSumDailyBasalProfile">The value for formatting.</param>
        /// <returns>The formatted HCP string.</returns>
        private string GetDailyTotalValue ( decimal? pdSumDailyBasalProfile )
        {
            // Null or negative totals give the placeholder; zero is formatted normally.
            if ( pdSumDailyBasalProfile is null or < decimal.Zero )
            {
                return UI_EMPTY_PLACEHOLDER;
            }

            // The total is formatted by the report's formatter and inserted into the translated
            // "UnitsPerDay" template.
            return string.Format( MylifeTranslationDesigner.GetString( "UnitsPerDay", moPdfReportData.CurrentCulture ), moPdfReportData.Formatting.GetFormattedDecimal( (decimal)pdSumDailyBasalProfile ) );
        }

        /// <summary>
        ///     Creates a table with a label and a value per row inside a given <see cref="SKRect" /> boundary.
        /// </summary>
        /// <param name="poCanvas">The <see cref="SKCanvas" /> the table should be drawn upon.</param>
        /// <param name="poRect">The boundary the table should fit inside.</param>
        /// <param name="poLabelFontPaint">The <see cref="SKPaint" /> for the fonts for the labels.</param>
        /// <param name="poTextFontPaint">The <see cref="SKPaint" /> for the fonts for the values.</param>
        /// <param name="pfLineHeightOffset">The offset between the text baseline and its underline.</param>
        /// <param name="poThickLinePaint">The <see cref="SKPaint" /> for the underlines.</param>
        /// <param name="pcolTableTextValues">The table data.</param>
        /// <param name="pbDrawLinesInBetween">Indicate wether lines are to be drawn in beween the table or not.</param>
        private static void CreateTable ( SKCanvas poCanvas,
                                          SKRect poRect,
                                          SKPaint poLabelFontPaint,
                                          SKPaint poTextFontPaint,
                                          float pfLineHeightOffset,
                                          SKPaint poThickLinePaint,
                                          List<KeyValuePair<string, string>> pcolTableTextValues,
                                          bool pbDrawLinesInBetween = true )
        {
            // One measurement rectangle is reused across rows; its height comes from the current
            // row's value only.
            SKRect valueMeasurements = new();
            int rowCount = 0;
            using ( SKPath path = new() )
            {
                foreach ( KeyValuePair<string, string> pair in pcolTableTextValues )
                {
                    poTextFontPaint.MeasureText( pair.Value, ref valueMeasurements );
                    // Rows split the rectangle's height evenly and each is pushed down by its
                    // value's text height; e.g. Top 100, Height 100, 5 rows, text height 10: row 0
                    // at 110, row 2 at 150. Empty values measure 0 high, so such rows sit one text
                    // height higher.
                    float rowBaseline = poRect.Top + valueMeasurements.Height + poRect.Height * rowCount / pcolTableTextValues.Count;

                    path.Reset();
                    path.MoveTo( new SKPoint( poRect.Left, rowBaseline ) );
                    path.LineTo( new SKPoint( poRect.Right, rowBaseline ) );
                    // Alignment is set on every row because callers share these paints between
                    // calls and may have changed it: the label starts at the left edge and the
                    // value ends at the right edge.
                    poLabelFontPaint.TextAlign = SKTextAlign.Left;
                    poCanvas.DrawTextOnPath( pair.Key, path, 0, 0, poLabelFontPaint );
                    poTextFontPaint.TextAlign = SKTextAlign.Right;
                    poCanvas.DrawTextOnPath( pair.Value, path, 0, 0, poTextFontPaint );

                    // With in-between lines off, only the last row (rowCount equal to Count minus
                    // 1) is underlined.
                    if ( pbDrawLinesInBetween || rowCount >= pcolTableTextValues.Count - 1 )
                    {
                        poCanvas.DrawLine( poRect.Left, rowBaseline + pfLineHeightOffset, poRect.Right, rowBaseline + pfLineHeightOffset, poThickLinePaint );
                    }

                    rowCount++;
                }
            }
        }

        /// <summary>
        ///     Gets the health professional string for printing and includes the device serial number.
        /// </summary>
        /// <returns>The HCP string including the device serial number.</returns>
        protected override string GetHCPString ()
        {
            // Adds the pump name and serial number in front of the base professional string,
            // joined by " // ".
            string hcpStringBase = base.GetHCPString();
            string pumpSettingsHcpString = string.Empty;
            if ( moPdfReportData.PumpSettingsBasalRateData != null )
            {
                // When basal data exists this string holds at least a space, even with a null name
                // and serial, so it is never empty and the pump part is always kept.
                pumpSettingsHcpString = moPdfReportData.PumpSettingsBasalRateData.PumpName + " " + moPdfReportData.PumpSettingsBasalRateData.SerialNumber;
            }

            // Both parts present gives "name serial // base"; a missing base keeps only the pump
            // part.
            if ( !string.IsNullOrEmpty( pumpSettingsHcpString ) && !string.IsNullOrEmpty( hcpStringBase ) )
            {
                pumpSettingsHcpString = pumpSettingsHcpString + " // " + hcpStringBase;
            }
            else if ( !string.IsNullOrEmpty( hcpStringBase ) )
            {
                // Without basal data the base string is returned, or an empty string if that is
                // empty too.
                pumpSettingsHcpString = hcpStringBase;
            }

            return pumpSettingsHcpString;
        }

        /// <inheritdoc />
        protected override string GetHeaderString ()
        {
            // Today's date is routed through the report's date service so the header date follows
            // its local time conversion.
            LocalDateTime presentDay = moPdfReportData.DatetimeService.GetAsLocalDateTime( moPdfReportData.DatetimeService.DateTimeToInstant( DateTime.Today ) );
            // Only year, month and day are kept, so the time part never reaches the short date
            // formatter.
            string formattedDate = moPdfReportData.Formatting.GetShortDate( new LocalDate( presentDay.Year, presentDay.Month, presentDay.Day ) );

            // The base class's one-day header template receives the translated "SettingsImport"
            // title and today's date.
            return string.Format( HEADER_DATE_RANGE_ONE_DAY, MylifeTranslationDesigner.GetString( "SettingsImport", moPdfReportData.CurrentCulture ), formattedDate );
        }

        #endregion
    }
}
