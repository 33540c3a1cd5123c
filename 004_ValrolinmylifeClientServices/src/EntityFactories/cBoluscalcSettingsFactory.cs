/*
 * Converts complete bolus calculator settings between the transfer object and the client entity,
 * together with their three lists of time-based entries: ICRatio, TargetBG and CorrectionFactor.
 * Each list entry is handed to its own child factory, which is created once in the constructor and
 * reused for every call. Scalar fields are copied directly, and IOBHandlingMode is cast between an
 * integer and the eIOBHandlingMode enum.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cBoluscalcSettingsFactory
{
    /// <summary>
    /// The child factories have no fields, so one instance of each serves every conversion this
    /// factory makes.
    /// </summary>
    private readonly cBoluscalcSettingsCorrectionFactorFactory moCorrectionFactorFactory;
    private readonly cBoluscalcSettingsTargetBGFactory moTargetBGFactory;
    private readonly cBoluscalcSettingsICRatioFactory moICRatioFactory;


    public cBoluscalcSettingsFactory()
    {  
        moCorrectionFactorFactory = new cBoluscalcSettingsCorrectionFactorFactory();
        moTargetBGFactory = new cBoluscalcSettingsTargetBGFactory();
        moICRatioFactory = new cBoluscalcSettingsICRatioFactory();
    }

    public cBoluscalcSettings FromDataTransport(cBoluscalcSettingsDTO poData)
    {
        // The lists start empty, so a transfer object whose child collection is null still yields
        // an empty list on the entity, never null.
        List<cBoluscalcSettingsICRatio> loICRatioList = new List<cBoluscalcSettingsICRatio>();
        List<cBoluscalcSettingsTargetBG> loTargetBGList = new List<cBoluscalcSettingsTargetBG>();
        List<cBoluscalcSettingsCorrectionFactor> loCorrectionFactorList = new List<cBoluscalcSettingsCorrectionFactor>();

        // A null poData itself is not handled and throws.
        if (poData.ICRatio != null)
        {
            // Entries are converted one by one in collection order, so list positions match
            // between the transfer object and the entity.
            foreach (cBoluscalcSettingsICRatioDTO loICRatioData in poData.ICRatio)
            {
                loICRatioList.Add(moICRatioFactory.FromDataTransport(loICRatioData));
            }
        }
        if (poData.TargetBG != null)
        {
            foreach (cBoluscalcSettingsTargetBGDTO loTargetBGData in poData.TargetBG)
            {
                loTargetBGList.Add(moTargetBGFactory.FromDataTransport(loTargetBGData));
            }
        }
        if (poData.CorrectionFactor != null)
        {
            foreach (cBoluscalcSettingsCorrectionFactorDTO loCorrectionFactorData in poData.CorrectionFactor)
            {
                loCorrectionFactorList.Add(moCorrectionFactorFactory.FromDataTransport(loCorrectionFactorData));
            }
        }


        // The enum cast accepts any integer. For example, a value such as 7 with no matching
        // eIOBHandlingMode member still becomes (eIOBHandlingMode)7 without an error.
        cBoluscalcSettings loResult = new()
        {
            Id = poData.Id,
            PatientId = poData.PatientId,
            UseSuggestedBolus = poData.UseSuggestedBolus,
            MinimumBGForCalculationInMgPerDL = poData.MinimumBGForCalculationInMgPerDL,
            MaxBolusInU = poData.MaxBolusInU,
            DurationOfInsulinActivityInMinutes = poData.DurationOfInsulinActivityInMinutes,
            ICRatio = loICRatioList,
            TargetBG = loTargetBGList,
            CorrectionFactor = loCorrectionFactorList,
            IOBHandlingMode = (Entities.Constants.eIOBHandlingMode)poData.IOBHandlingMode,
        };

        return loResult;
    }

    public cBoluscalcSettingsDTO ToDataTransport(cBoluscalcSettings pData)
    {
        List<cBoluscalcSettingsICRatioDTO> loICRatioList = new List<cBoluscalcSettingsICRatioDTO>();
        List<cBoluscalcSettingsTargetBGDTO> loTargetBGList = new List<cBoluscalcSettingsTargetBGDTO>();
        List<cBoluscalcSettingsCorrectionFactorDTO> loCorrectionFactorList = new List<cBoluscalcSettingsCorrectionFactorDTO>();

        // Unlike FromDataTransport, the three collections are iterated with no null check.
        // ICRatio, TargetBG and CorrectionFactor must each be non-null, or these loops throw.
        foreach (cBoluscalcSettingsICRatio loICRatio in pData.ICRatio)
        {
            loICRatioList.Add(moICRatioFactory.ToDataTransport(loICRatio));
        }
        foreach (cBoluscalcSettingsTargetBG loTargetBG in pData.TargetBG)
        {
            loTargetBGList.Add(moTargetBGFactory.ToDataTransport(loTargetBG));
        }
        foreach (cBoluscalcSettingsCorrectionFactor loCorrectionFactor in pData.CorrectionFactor)
        {
            loCorrectionFactorList.Add(moCorrectionFactorFactory.ToDataTransport(loCorrectionFactor));
        }

        // Freshly built lists are assigned, so the transfer object shares no list instance with
        // the entity. The enum is written back as its underlying integer value.
        cBoluscalcSettingsDTO loResult = new()
        {
            Id = pData.Id,
            PatientId = pData.PatientId,
            UseSuggestedBolus = pData.UseSuggestedBolus,
            MinimumBGForCalculationInMgPerDL = pData.MinimumBGForCalculationInMgPerDL,
            MaxBolusInU = pData.MaxBolusInU,
            DurationOfInsulinActivityInMinutes = pData.DurationOfInsulinActivityInMinutes,
            ICRatio = loICRatioList,
            TargetBG = loTargetBGList,
            CorrectionFactor = loCorrectionFactorList,
            IOBHandlingMode = (int)pData.IOBHandlingMode,
        };

        return loResult;
    }
}
