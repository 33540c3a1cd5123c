/*
 * Holds a report's start and end dates together with the range kind they were chosen as.
 */
using System;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    public class cDateRange
    {
        public cDateRange(
            DateTime pdtDateFrom,
            DateTime pdtDateTo,
            ePDFDateRangeKind peDateRangeKind)
        {
            this.DateFrom = pdtDateFrom;
            this.DateTo = pdtDateTo;
            this.DateRange = peDateRangeKind;
        }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public ePDFDateRangeKind DateRange { get; set; }

        /// <summary>
        /// TimeSpan.Days truncates, so a 23-hour span gives 0 and false, exactly 24 hours gives
        /// true, and a DateTo earlier than DateFrom gives false.
        /// </summary>
        public bool IsMoreThanOneDay => (this.DateTo - this.DateFrom).Days >= 1;
    }
}
