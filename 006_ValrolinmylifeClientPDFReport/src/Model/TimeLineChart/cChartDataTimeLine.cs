/*
 * Groups the data drawn for one timeline day and the small records used when placing that day on
 * pages. cChartDataTimeLine holds the day's value series, CGM curves, notes, markers and daily
 * insulin figures, and cTimeLineChartData attaches it to a page number and a layout.
 * cFittingMarkerData splits markers into those that fit and those left over, and cMarkerLayoutData
 * pairs a count of space blocks used with leftover markers.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.PDFReport.Helper;
using Valrolin.mylife.Client.PDFReport.Helper.Logbook;
using Valrolin.mylife.Client.Entities.Event;
using NodaTime;

namespace Valrolin.mylife.Client.PDFReport.Model.TimeLineChart
{
    /// <summary>
    /// All data for one timeline day. The value series, the CGM curves and the notes and markers
    /// dictionaries start empty, so they are never null. FormattedNoteLines starts as null.
    /// </summary>
    internal class cChartDataTimeLine
    {
        internal cChartDataTimeLine()
        {
            // values
            this.PrintableBgValues = new cValueDataBg();
            this.PrintableBolusValues = new cValueData<decimal>();
            this.PrintableCarbValues = new cValueData<decimal>();
            this.PrintableExerciseValues = new cValueData<decimal>();
            this.PrintablePenBasalValues = new cValueData<decimal>();
            this.PrintablePumpBasalValues = new cValueData<cBasalrateValue>();
            this.CgmDrawingData = new List<List<cValueDataCgm>>();

            // notes and markers
            this.NotesToBePrinted = new Dictionary<int, string>();
            // cImageData defines no equality of its own, so a set drops a marker only when the
            // same instance is added twice, as happens with the shared cached images from
            // GetImage.
            this.MarkersToBePrinted = new Dictionary<string, ISet<cImageData>>();
        }

        // values
        internal cValueDataBg PrintableBgValues { get; set; }
        public cValueData<decimal> PrintableBolusValues { get; set; }
        public cValueData<decimal> PrintableCarbValues { get; set; }
        public cValueData<decimal> PrintableExerciseValues { get; set; }
        public cValueData<decimal> PrintablePenBasalValues { get; set; }
        public cValueData<cBasalrateValue> PrintablePumpBasalValues { get; set; }

        // notes and markers
        public Dictionary<int, string> NotesToBePrinted { get; set; }
        public IEnumerable<string> FormattedNoteLines { get; set; }

        public Dictionary<string, ISet<cImageData>> MarkersToBePrinted { get; set; }
        public decimal InsulinSumPerDay { get; set; }
        public decimal BolusPercentageForDay { get; set; }
        /// <summary>
        /// These three flags have no setter and always report true.
        /// </summary>
        public bool DrawGrid { get { return true; } }
        public bool DrawNotesArea { get { return true; } }
        public bool DrawMarkerArea { get { return true; } }

        public DateTime Date { get; set; }
        public string DateAsString { get; set; }

        /// <summary>
        /// Declared as IEnumerable but started as a List, so adding to it needs a cast or a
        /// replacement sequence.
        /// </summary>
        public IEnumerable<List<cValueDataCgm>> CgmDrawingData { get; set; }
    }

    internal class cFittingMarkerData
    {
        public Dictionary<string, ISet<cImageData>> FittingMarkers { get; set; }

        public Dictionary<string, ISet<cImageData>> LeftOverMarkers { get; set; }
    }

    internal class cTimeLineChartData
    {
        public int PageNumber { get; set; }

        public cChartDataTimeLine Data { get; set; }

        public IPageLayoutElement Layout { get; set; }
    }

    internal class cMarkerLayoutData
    {
        public int SpaceBlocksUsed { get; set; }

        public ISet<cImageData> LeftOverMarkers { get; set; }
    }
}
