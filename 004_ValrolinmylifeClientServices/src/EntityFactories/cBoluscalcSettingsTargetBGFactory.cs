/*
 * Copies one TargetBG entry of the bolus calculator settings between its transfer object and
 * client entity, field for field. The settings factory uses it for every element of the TargetBG
 * list, in both directions.
 */
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cBoluscalcSettingsTargetBGFactory
{
    /// <summary>
    /// The target value and the correction threshold are both copied as given. Nothing here checks
    /// how they relate to each other, or that the start ticks come before the end ticks.
    /// </summary>
    public cBoluscalcSettingsTargetBG FromDataTransport(cBoluscalcSettingsTargetBGDTO poData)
    {
        cBoluscalcSettingsTargetBG loResult = new cBoluscalcSettingsTargetBG
        {
            Id = poData.Id,
            BolusCalcSettingsId = poData.BolusCalcSettingsId,
            TargetBGValueInMgPerDl = poData.TargetBGValueInMgPerDl,   
            TargetBGCorrectionThresholdInMgPerDl = poData.TargetBGCorrectionThresholdInMgPerDl,  
            TargetBGStartTimeAsTicks = poData.TargetBGStartTimeAsTicks,
            TargetBGEndTimeAsTicks = poData.TargetBGEndTimeAsTicks
        };

        return loResult;
    }

    public cBoluscalcSettingsTargetBGDTO ToDataTransport(cBoluscalcSettingsTargetBG pData)
    {
        cBoluscalcSettingsTargetBGDTO loResult = new cBoluscalcSettingsTargetBGDTO
        {
            Id = pData.Id,
            BolusCalcSettingsId = pData.BolusCalcSettingsId,
            TargetBGValueInMgPerDl = pData.TargetBGValueInMgPerDl,
            TargetBGCorrectionThresholdInMgPerDl = pData.TargetBGCorrectionThresholdInMgPerDl,
            TargetBGStartTimeAsTicks = pData.TargetBGStartTimeAsTicks,
            TargetBGEndTimeAsTicks = pData.TargetBGEndTimeAsTicks
        };

        return loResult;
    }
}
