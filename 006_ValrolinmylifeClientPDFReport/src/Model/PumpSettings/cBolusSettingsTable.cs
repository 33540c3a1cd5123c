/*
 * A mutable holder for bolus calculator settings. Most scalar settings are strings, except the
 * active flag and the decimal cap. Target, correction and carb-ratio settings are lists of
 * time-ranged values.
 */
using System.Collections.Generic;

namespace Valrolin.mylife.Client.PDFReport.Model.PumpSettings
{
    public class cBolusSettingsTable : iBolusSettingsTable
    {
        public bool IsActiveBolusCalc { get; set; }
        public string MinimumBGForCalculationInMgPerDL { get; set; }
        public string MaxBolusSuggestionInU { get; set; }
        public string DurationOfInsulinActivityInMinutes { get; set; }
        public List<cBolusCalcDetailValue> TargetBGList { get; set; }
        public List<cBolusCalcDetailValue> CorrectionFactorList { get; set; }
        public List<cBolusCalcDetailValue> InsulinToCarbsRatioList { get; set; }
        public string IobHandlingMode { get; set; }
        public decimal BolusAmoutCAP { get; set; }
    }
}
