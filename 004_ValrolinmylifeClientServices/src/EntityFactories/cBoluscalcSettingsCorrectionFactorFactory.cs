/*
 * Copies one correction factor entry of the bolus calculator settings field by field between its
 * transfer object and client entity. The value and the tick-based start and end times pass through
 * unchanged. The settings factory calls it for each element of its CorrectionFactor list.
 */
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cBoluscalcSettingsCorrectionFactorFactory
{
    /// <summary>
    /// No unit conversion or range check happens here. The start and end ticks are copied as given,
    /// so nothing in this method checks that the start precedes the end.
    /// </summary>
    public cBoluscalcSettingsCorrectionFactor FromDataTransport(cBoluscalcSettingsCorrectionFactorDTO poData)
    {
        cBoluscalcSettingsCorrectionFactor loResult = new cBoluscalcSettingsCorrectionFactor
        {
            Id = poData.Id,
            BolusCalcSettingsId = poData.BolusCalcSettingsId,
            CorrectionFactorValueInMgPerDlPerU = poData.CorrectionFactorValueInMgPerDlPerU,
            CorrectionFactorStartTimeAsTicks = poData.CorrectionFactorStartTimeAsTicks,
            CorrectionFactorEndTimeAsTicks = poData.CorrectionFactorEndTimeAsTicks
        };

        return loResult;
    }

    public cBoluscalcSettingsCorrectionFactorDTO ToDataTransport(cBoluscalcSettingsCorrectionFactor pData)
    {
        cBoluscalcSettingsCorrectionFactorDTO loResult = new cBoluscalcSettingsCorrectionFactorDTO
        {
            Id = pData.Id,
            BolusCalcSettingsId = pData.BolusCalcSettingsId,
            CorrectionFactorValueInMgPerDlPerU = pData.CorrectionFactorValueInMgPerDlPerU,
            CorrectionFactorStartTimeAsTicks = pData.CorrectionFactorStartTimeAsTicks,
            CorrectionFactorEndTimeAsTicks = pData.CorrectionFactorEndTimeAsTicks
        };

        return loResult;
    }
}
