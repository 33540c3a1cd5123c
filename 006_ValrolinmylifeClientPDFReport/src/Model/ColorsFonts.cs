/*
 * Named keys for the colors, text styles and images used when drawing report pages. The enums hold
 * no drawing data; each member is only a key. Their values are implicit and count up from zero in
 * declaration order, so inserting a member anywhere but the end renumbers every later member. That
 * matters wherever a value is stored or used as an index.
 */
using SkiaSharp;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    /// <summary>
    /// Palette of thirteen named colors, ranging from greens through greys to white and pink.
    /// </summary>
    public enum eColor
    {
        LightGreen,
        Green,
        Orange,
        Red,
        Blue,
        Purple,
        Yellow,
        VeryLightGrey,
        LightGrey,
        Grey,
        DarkGrey,
        White,
        Pink
    }

    /// <summary>
    /// Text styles grouped by page area: headline and page number, section headers, donut charts,
    /// scatter and timeline charts, tables, footer, filter labels and insulin report axes. Donut
    /// chart styles mostly come in a normal and a Small variant.
    /// </summary>
    public enum eFont
    {
        Headline,
        PageNumber,

        SectionHeaderTitle,
        SectionHeader,
        SectionHeaderSubTitle,
        MarkerLabel,

        DonutChartTotalReadings,//100 readings
        DonutChartTotalReadingsSmall,
        DonutChartDescription,
        DonutChartAboveTarget,//10%
        DonutChartAboveTargetSmall,
        DonutChartWithinTarget,
        DonutChartWithinTargetSmall,
        DonutChartBelowTarget,
        DonutChartBelowTargetSmall,
        DonutChartBolus,
        DonutChartBolusSmall,
        DonutChartBasal,
        DonutChartBasalSmall,
        ScatterGraphAxisLabel,
        TimeLineNote,
        TimeLineIndex,
        FooterDocumentCreationdate,
        FooterDocumentPageNumber,
        FooterUrl,
        TimeLineAxisLabel,


        /// <summary>
        /// The timeline data label and value styles below differ in weight and color; the colored
        /// variants sit next to the plain bold one.
        /// </summary>
        TimeLineDataLabelBoldFont,//Happened... on

        BigTableText,
        BigTableTextBold,
        SmallTableText,

        TimeLineDataLabelNormalFont, //regular
        TimeLineDataValueNormalFont,
        TimeLineDataValueBoldFont, //=bold
        TimeLineDataValueBoldRedFont, // bold with color red
        TimeLineDataValueBoldGreenFont, // bold with color green
        TimeLineDataValueBoldOrangeFont, // bold with color orange
        TimeLineDataLabelAveragePaint,
        BasalBolusLabel,
        BasalBolusLabelBold,

        /// <summary>
        /// Table styles come in Bold and Light pairs, one pair per view: overall, distribution,
        /// standard day and trend report.
        /// </summary>
        OverAllViewTableBold,
        OverAllViewTableLight,

        TimeLineDayTimeFont,
        TimeLineDayTime,
        DistributionViewTableBold,
        DistributionViewTableLight,
        FilterLabel,
        FilterText,

        ChronologicalChartLabel,
        StandardDayViewTableBold,
        StandardDayViewTableLight,
        TrendReportViewTableBold,
        TrendReportViewTableLight,
        NoDataToPlot,

        InsuliunReportDateLabel,
        InsulinReportAxisTitle,
        InsulinReportAxisLabel

    }


    /// <summary>
    /// Image keys for logos, timeline row labels, event markers and the PDF event icons; like the
    /// other enums, they are keys only.
    /// </summary>
    public enum eImage
    {
        YPSLogo,
        MylifeLogo,

        TimelineBgLabel,

        TimelineBolusPenLabel,
        TimelineBolusPumpLabel,
        TimelineCarbsLabel,
        TimelineExerciseLabel,
        TimelineMarkerLabel,
        TimelineNotesLabel,

        TimelineBasalLabel,
        TimelineBasalPenLabel,

        /// <summary>
        /// Marker keys, one per marker kind that can appear on a timeline.
        /// </summary>
        MarkerPostMeal,
        MarkerMissedMeal,
        MarkerPreBedtime,
        MarkerExercise,
        MarkerSickness,
        MarkerSpecialEvent,
        MarkerMissedBolus,
        MarkerKetones,
        MarkerStress,
        MarkerMenstruation,
        MarkerAlcohol,
        MarkerPremeal,

        /// <summary>
        /// Icon keys for PDF event entries, including pump, bolus and basal states.
        /// </summary>
        PDFCarbs,
        PDFBG,
        PDFExercise,
        PDFBasal,
        PDFInsulinSetChange,
        NoDataToPlot,
        PDFWhiteBg,
        PDFYpuBoluEntryLight,
        PDFYpuBolusExtendedEntryLight,
        PDFYpuBolusCombinationEntryLight,
        PDFYpuBasalLight,
        PDFYpuBasalALight,
        PDFYpuTemporaryBasalCLight,
        PDFYpuTotalInsulinPerDayLight,
        PDFYpuPumpActivatedLight,
        PDFYpuPumpDeactivatedLight,
        PDFYpuPumpDateChangedLight,
        PDFYpuPumpTimeChangedLight,
        PDFYpuRotReturenedLight,
        PDFYpuCannulaPrimingLight,
        PDFYpuPumpAlertLight,
        PDFYpuPumpIndicationLight,
        PDFYpuBolucActiveLight,
        PDFYpuBolusStoppedLight,
        PDFYpuBolusLight,
        PDFYpuBolusLight0180Arrow,
        PDFNoseLight,
        PDFYpuPrimingLIght

    }
}
