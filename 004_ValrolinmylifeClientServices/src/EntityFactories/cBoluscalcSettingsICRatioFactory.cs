/*
 * Copies one ICRatio entry of the bolus calculator settings field by field between its transfer
 * object and client entity. The settings factory calls it for each element of the ICRatio list, in
 * both directions.
 */
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cBoluscalcSettingsICRatioFactory
{
    public cBoluscalcSettingsICRatio FromDataTransport(cBoluscalcSettingsICRatioDTO poData)
    {
        cBoluscalcSettingsICRatio loResult = new cBoluscalcSettingsICRatio
        {
            Id = poData.Id,
            BolusCalcSettingsId = poData.BolusCalcSettingsId,
            ICRatioValueInGCarbs = poData.ICRatioValueInGCarbs,
            ICRatioStartTimeAsTicks = poData.ICRatioStartTimeAsTicks,
            ICRatioEndTimeAsTicks = poData.ICRatioEndTimeAsTicks
        };

        return loResult;
    }

    /// <summary>
    /// Values pass through unchanged, including ICRatioValueInGCarbs and both tick times, so no
    /// rounding or range check is applied.
    /// </summary>
    public cBoluscalcSettingsICRatioDTO ToDataTransport(cBoluscalcSettingsICRatio pData)
    {
        cBoluscalcSettingsICRatioDTO loResult = new cBoluscalcSettingsICRatioDTO
        {
            Id = pData.Id,
            BolusCalcSettingsId = pData.BolusCalcSettingsId,
            ICRatioValueInGCarbs = pData.ICRatioValueInGCarbs,
            ICRatioStartTimeAsTicks = pData.ICRatioStartTimeAsTicks,
            ICRatioEndTimeAsTicks= pData.ICRatioEndTimeAsTicks
        };

        return loResult;
    }
}
