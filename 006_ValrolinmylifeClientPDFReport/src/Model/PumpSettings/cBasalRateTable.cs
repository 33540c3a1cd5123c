/*
 * A mutable holder for one pump's basal rate table. It keeps the pump name and serial number, an
 * optional import time, program entry lists A and B, their optional daily sums, and optional limit
 * and increment values.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Client.PDFReport.Model.PumpSettings
{
    public class cBasalRateTable : iBasalRateTable
    {
        public string PumpName { get; set; }
        public string SerialNumber { get; set; }
        public DateTime? YpsopumpImportDateTime { get; set; }
        public string BasalrateProgramm { get; set; }
        public List<cBasalRateProgramEntry> BasalProgramsA { get; set; }
        public List<cBasalRateProgramEntry> BasalProgramsB { get; set; }
        public decimal? SumDailyBasalProfileA { get; set; }
        public decimal? SumDailyBasalProfileB { get; set; }
        public decimal? BolusAmountCAP { get; set; }
        public decimal? BasalRateCAP { get; set; }
        public decimal? BolusIncStep { get; set; }
    }
}
