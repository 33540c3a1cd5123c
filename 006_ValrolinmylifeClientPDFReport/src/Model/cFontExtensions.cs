/*
 * Maps each eFont to a font file, colour and size and turns that into a ready SKPaint. GetFont
 * looks up the entry through GetFontData, which substitutes FallbackFont for unmapped values, then
 * loads the typeface from the embedded resources once per eFont and keeps it in CachedFonts. A
 * typeface that cannot be loaded is replaced by the fallback face; only a missing fallback throws.
 * Each call builds a new SKPaint from the cached typeface and the entry's colour and size.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Valrolin.mylife.CommonUIResources;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    internal static class cFontExtensions
    {
        /// <summary>
        /// These are static fields, not constants, and static initializers run in textual order, so
        /// they must stay above FallbackFont and FontData; placed below, those entries would read
        /// null file names.
        /// </summary>
        private static string REGULAR = "Roboto-Regular.otf";
        private static string BOLD = "Roboto-Bold.otf";
        private static string LIGHT = "Roboto-Light.otf";

        /// <summary>
        /// Red at size 40 applies to unmapped eFont values and, on the call that loads the face, to
        /// any font whose file fails to load.
        /// </summary>
        internal static cFontData FallbackFont = new cFontData(REGULAR, eColor.Red, 40);

        /// <summary>
        /// Item1 is the file name inserted into FONT_PATH, Item2 the eColor turned into a colour by
        /// GetColor, and Item3 the TextSize. For example, eFont.PageNumber gives Roboto-Regular.otf
        /// in green at size 8.
        /// </summary>
        internal static IDictionary<eFont, cFontData> FontData = new Dictionary<eFont, cFontData>()
        {
            { eFont.Headline, new cFontData(REGULAR, eColor.LightGrey, fontSize: 16 ) },
            { eFont.PageNumber, new cFontData(REGULAR, eColor.Green, fontSize: 8) },
            { eFont.SectionHeaderTitle, new cFontData(BOLD, eColor.Grey, fontSize : 16 ) },
            { eFont.SectionHeader, new cFontData(LIGHT, eColor.Grey, fontSize: 14 ) },
            { eFont.SectionHeaderSubTitle, new cFontData(LIGHT, eColor.Grey, fontSize: 8 ) },
            { eFont.MarkerLabel,  new cFontData(LIGHT, eColor.DarkGrey, fontSize: 8 )},

            //Donut
            { eFont.DonutChartTotalReadings, new cFontData(BOLD, eColor.Grey, fontSize: 22) },
            { eFont.DonutChartTotalReadingsSmall, new cFontData(BOLD, eColor.Grey, fontSize: 8) },
            { eFont.DonutChartDescription, new cFontData(LIGHT, eColor.Grey, fontSize: 8 ) },
            { eFont.DonutChartAboveTarget, new cFontData(BOLD, eColor.Orange, fontSize: 26) },
            { eFont.DonutChartAboveTargetSmall, new cFontData(BOLD, eColor.Orange, fontSize: 12) },
            { eFont.DonutChartWithinTarget, new cFontData(BOLD, eColor.Green, fontSize: 26) },
            { eFont.DonutChartWithinTargetSmall, new cFontData(BOLD, eColor.Green, fontSize: 12) },
            { eFont.DonutChartBelowTarget, new cFontData(BOLD, eColor.Red, fontSize: 26) },
            { eFont.DonutChartBelowTargetSmall, new cFontData(BOLD, eColor.Red, fontSize: 12) },
            { eFont.DonutChartBolus, new cFontData(BOLD, eColor.Blue, fontSize: 26) },
            { eFont.DonutChartBolusSmall, new cFontData(BOLD, eColor.Blue, fontSize: 12) },
            { eFont.DonutChartBasal, new cFontData(BOLD, eColor.Purple, fontSize: 26) },
            { eFont.DonutChartBasalSmall, new cFontData(BOLD, eColor.Purple, fontSize: 12) },

            //ScatterGraph
            { eFont.ScatterGraphAxisLabel, new cFontData(REGULAR, eColor.Grey, fontSize: 8) },

            //TimeLine
            { eFont.TimeLineNote, new cFontData(REGULAR, eColor.Grey, fontSize: 5 ) },
            { eFont.TimeLineIndex, new cFontData(BOLD, eColor.Grey, fontSize: 4 ) },
            { eFont.FooterDocumentCreationdate, new cFontData(REGULAR, eColor.Grey, fontSize: 8) },
            { eFont.FooterDocumentPageNumber, new cFontData(REGULAR, eColor.Grey, fontSize: 8) },
            { eFont.FooterUrl, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.TimeLineAxisLabel, new cFontData(BOLD, eColor.Grey, fontSize: 7  ) },
            { eFont.TimeLineDataLabelBoldFont, new cFontData(BOLD, eColor.Grey, fontSize: 7) },


            //BigTable
            { eFont.BigTableText, new cFontData(LIGHT, eColor.Grey, fontSize: 9 ) },
            { eFont.BigTableTextBold, new cFontData(BOLD, eColor.Grey, fontSize: 8 ) },
            { eFont.SmallTableText, new cFontData(LIGHT, eColor.Grey, fontSize: 6 ) },

            //Add. TimeLine
            { eFont.TimeLineDataLabelNormalFont, new cFontData(REGULAR, eColor.Grey, fontSize: 7) },
            { eFont.TimeLineDataValueNormalFont, new cFontData(REGULAR, eColor.Grey, fontSize: 7) },
            { eFont.TimeLineDataValueBoldFont, new cFontData(BOLD, eColor.Grey, fontSize: 7) },
            { eFont.TimeLineDataValueBoldRedFont, new cFontData(BOLD, eColor.Red, fontSize: 7) },
            { eFont.TimeLineDataValueBoldGreenFont, new cFontData(BOLD, eColor.Green, fontSize: 7) },
            { eFont.TimeLineDataValueBoldOrangeFont, new cFontData(BOLD, eColor.Orange, fontSize: 7) },
            { eFont.TimeLineDataLabelAveragePaint, new cFontData(REGULAR, eColor.Grey, fontSize: 7) },

            //Add BasalBOlusLabel
            { eFont.BasalBolusLabel, new cFontData(REGULAR, eColor.Grey, fontSize: 8 ) },
            { eFont.BasalBolusLabelBold, new cFontData(BOLD, eColor.Grey, fontSize: 8 ) },

            //Add Time in Range
            { eFont.OverAllViewTableBold, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.OverAllViewTableLight, new cFontData(REGULAR, eColor.Grey, fontSize: 10 ) },

            //Chronological TimeLines Additional Content
            { eFont.TimeLineDayTimeFont, new cFontData(LIGHT, eColor.DarkGrey, fontSize: 7) },
            { eFont.TimeLineDayTime, new cFontData(LIGHT, eColor.LightGrey, fontSize: 7) },

            //Add Time in Range
            { eFont.DistributionViewTableBold, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.DistributionViewTableLight, new cFontData(REGULAR, eColor.Grey, fontSize: 10 ) },

            //Filter descritption
            { eFont.FilterLabel, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.FilterText, new cFontData(REGULAR, eColor.Grey, fontSize: 10 ) },
            { eFont.ChronologicalChartLabel, new cFontData(REGULAR, eColor.DarkGrey, fontSize: 10 ) },

            //Standard Day Table
            { eFont.StandardDayViewTableBold, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.StandardDayViewTableLight, new cFontData(REGULAR, eColor.Grey, fontSize: 10 ) },

            //Trend report Table
            { eFont.TrendReportViewTableBold, new cFontData(BOLD, eColor.Grey, fontSize: 10 ) },
            { eFont.TrendReportViewTableLight, new cFontData(REGULAR, eColor.Grey, fontSize: 10 ) },

            //No Data to Plot
            { eFont.NoDataToPlot, new cFontData(REGULAR, eColor.Grey, fontSize: 12 ) },

            //Insulin Report
            { eFont.InsuliunReportDateLabel, new cFontData(BOLD, eColor.Grey, fontSize: 12) },
            { eFont.InsulinReportAxisTitle, new cFontData(BOLD, eColor.Grey, fontSize: 8) },
            { eFont.InsulinReportAxisLabel, new cFontData(LIGHT, eColor.Grey, fontSize: 6) },

        };

        /// <summary>
        /// Only the typeface is cached, keyed by eFont, so two eFont values sharing a file each
        /// load it separately. Nothing here removes entries.
        /// </summary>
        internal static IDictionary<eFont, SKTypeface> CachedFonts = new Dictionary<eFont, SKTypeface>();

        /// <summary>
        /// {0} is the font file name. For example, "Roboto-Bold.otf" becomes
        /// "Valrolin.mylife.CommonUIResources.Fonts.Roboto-Bold.otf".
        /// </summary>
        private const string FONT_PATH = "Valrolin.mylife.CommonUIResources.Fonts.{0}";

        internal static SKPaint GetFont(this eFont peFont)
        {
            var loFontData = GetFontData(peFont);

            // On a cache hit loFontData stays the mapped entry, so colour and size come from
            // FontData even when the cached face is the fallback one.
            if (!CachedFonts.TryGetValue(peFont, out var loTypeFace))
            {
                loTypeFace = GetTypeFaceFromFile(loFontData.Item1);

                if (loTypeFace == null)
                {
                    loTypeFace = GetTypeFaceFromFile(FallbackFont.Item1);
                    if (loTypeFace == null)
                        throw new FileNotFoundException("FallbackFont " + FallbackFont.Item1 + " not found");
                    // Switching loFontData makes the paint from this call use the fallback's red
                    // colour and size 40 as well as its face.
                    loFontData = FallbackFont;
                }
                // Stored under the requested eFont even when the face is the fallback, so the file
                // is not tried again later.
                CachedFonts.Add(peFont, loTypeFace);
            }
            // A new paint is built every call, so changes a caller makes to it reach no other
            // caller; only the typeface instance is shared.
            return new SKPaint()
            {
                Typeface = loTypeFace,
                Color = loFontData.Item2.GetColor(),
                TextSize = loFontData.Item3,
                SubpixelText = true
            };
        }

        /// <summary>
        /// Never returns null: values missing from FontData get FallbackFont, so an unmapped eFont
        /// draws in Roboto-Regular, red, size 40.
        /// </summary>
        private static cFontData GetFontData(eFont peFont)
        {
            if (!FontData.TryGetValue(peFont, out var loFontData))
            {
                loFontData = FallbackFont;
            }

            return loFontData;
        }

        /// <summary>
        /// Resolves the name through FONT_PATH in the assembly holding cUICoreResourcesModule. Any
        /// exception returns null, and a null from FromStream passes through as is; GetFont treats
        /// both as a failed load.
        /// </summary>
        private static SKTypeface GetTypeFaceFromFile(string ptFontName)
        {
            try
            {
                var loAssembly = typeof(cUICoreResourcesModule).GetTypeInfo().Assembly;

                var loStream = loAssembly.GetManifestResourceStream(string.Format(FONT_PATH, ptFontName));
                return SKTypeface.FromStream(loStream);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Font file name, eColor and text size, read by GetFont as Item1, Item2 and Item3.
    /// </summary>
    internal class cFontData : Tuple<string, eColor, float>
    {
        public cFontData(string fontFileName, eColor fontColor, float fontSize) : base(fontFileName, fontColor, fontSize)
        {

        }
    }
}
