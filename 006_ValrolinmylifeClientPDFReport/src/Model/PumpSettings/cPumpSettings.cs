/*
 * Defines the two pump settings tables a report prints. The basal rate table holds the pump
 * identity and import time, the active program, programs A and B with their daily sums, and caps
 * and the bolus increment. The nullable decimals let a table leave a figure unset. The bolus
 * settings table holds the calculator flag, text thresholds and per-entry lists, and
 * IPumpSettingsGatherer builds it with formatting, unit and culture.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;

namespace Valrolin.mylife.Client.PDFReport.Model.PumpSettings
{
    public interface iBasalRateTable
    {
        string PumpName { get; set; }
        string SerialNumber { get; set; }
        DateTime? YpsopumpImportDateTime { get; set; }

        //"active basal rate program"
        string BasalrateProgramm { get; set; }

        // Datenpunkte
        List<cBasalRateProgramEntry> BasalProgramsA { get; set; }
        List<cBasalRateProgramEntry> BasalProgramsB { get; set; }

        /// <summary>
        /// Daily totals are kept separately from the program entries, so they are not recomputed
        /// from the lists here.
        /// </summary>
        decimal? SumDailyBasalProfileA { get; set; }
        decimal? SumDailyBasalProfileB { get; set; }

        decimal? BolusAmountCAP { get; set; }
        decimal? BasalRateCAP { get; set; }
        decimal? BolusIncStep { get; set; }


    }

    public interface iBolusSettingsTable
    {
        //Boluscalc: is active
        bool IsActiveBolusCalc { get; set; }

        /// <summary>
        /// Held as text rather than as numbers.
        /// </summary>
        string MinimumBGForCalculationInMgPerDL { get; set; }
        string MaxBolusSuggestionInU { get; set; }
        string DurationOfInsulinActivityInMinutes { get; set; }

        List<cBolusCalcDetailValue> TargetBGList { get; set; }
        List<cBolusCalcDetailValue> CorrectionFactorList { get; set; }
        List<cBolusCalcDetailValue> InsulinToCarbsRatioList { get; set; }

        string IobHandlingMode { get; set; }

    }
}
