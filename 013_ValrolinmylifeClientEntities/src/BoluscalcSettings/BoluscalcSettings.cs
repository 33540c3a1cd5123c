/*
 * Models a patient's bolus-calculator settings as bindable entities. A parent cBoluscalcSettings
 * holds scalar limits and an insulin-on-board mode, plus three lists of time-bounded entries: carb
 * ratio, target BG and correction factor. Each entry stores a parent key and a start/end pair as
 * long ticks. Every property setter passes its backing field by ref to SetProperty from
 * cEntityViewModelBase, so change handling stays in the base class. Each class also exposes a
 * static Null object whose fields are zeroed or empty.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Client.Entities.EntityBase;

namespace Valrolin.mylife.Client.Entities.BoluscalcSettings
{
	/// <summary>
	/// One correction-factor entry, valid between a start and end tick value. BolusCalcSettingsId
	/// holds the parent settings key as a plain int.
	/// </summary>
	public class cBoluscalcSettingsCorrectionFactor : cEntityViewModelBase
	{
		/// <summary>
		/// Nullable id; the Null instance leaves it null while the other fields are zero.
		/// </summary>
		public int? miId;
		public int miBolusCalcSettingsId;
		public decimal mdCorrectionFactorValueInMgPerDlPerU;
		/// <summary>
		/// Start and end are raw long tick counts, and this class never checks that start comes
		/// before end.
		/// </summary>
		public long mlCorrectionFactorStartTimeAsTicks;
		public long mlCorrectionFactorEndTimeAsTicks;

		/// <summary>
		/// Built with an object initializer that sets the public fields directly, so no SetProperty
		/// call runs; Null returns this one instance on every access.
		/// </summary>
		private static readonly cBoluscalcSettingsCorrectionFactor moNullBoluscalcSettingsCorrectionFactor =
			new()
			{
				miId = null,
				miBolusCalcSettingsId = 0,
				mdCorrectionFactorValueInMgPerDlPerU = 0,
				mlCorrectionFactorStartTimeAsTicks = 0,
				mlCorrectionFactorEndTimeAsTicks = 0
			};

		public static cBoluscalcSettingsCorrectionFactor Null => moNullBoluscalcSettingsCorrectionFactor;

		public int? Id
		{
			get => miId;
			// SetProperty gets the property through an expression and the field by ref. Writing
			// the public m-prefixed field directly skips that call.
			set => SetProperty(() => Id, ref miId, value);
		}

		public int BolusCalcSettingsId
		{
			get => miBolusCalcSettingsId;
			set => SetProperty(() => BolusCalcSettingsId, ref miBolusCalcSettingsId, value);
		}

		public decimal CorrectionFactorValueInMgPerDlPerU
		{
			get => mdCorrectionFactorValueInMgPerDlPerU;
			set => SetProperty(() => CorrectionFactorValueInMgPerDlPerU, ref mdCorrectionFactorValueInMgPerDlPerU,
				value);
		}

		public long CorrectionFactorStartTimeAsTicks
		{
			get => mlCorrectionFactorStartTimeAsTicks;
			set => SetProperty(() => CorrectionFactorStartTimeAsTicks, ref mlCorrectionFactorStartTimeAsTicks, value);
		}

		public long CorrectionFactorEndTimeAsTicks
		{
			get => mlCorrectionFactorEndTimeAsTicks;
			set => SetProperty(() => CorrectionFactorEndTimeAsTicks, ref mlCorrectionFactorEndTimeAsTicks, value);
		}
	}

	/// <summary>
	/// Carb-ratio entry with the same shape and tick window as the correction factor, but its value
	/// is in grams of carbs.
	/// </summary>
	public class cBoluscalcSettingsICRatio : cEntityViewModelBase
	{
		public int? miId;
		public int miBolusCalcSettingsId;
		public decimal mdICRatioValueInGCarbs;
		public long mlICRatioStartTimeAsTicks;
		public long mlICRatioEndTimeAsTicks;

		private static readonly cBoluscalcSettingsICRatio moNullBoluscalcSettingsICRatio =
			new()
			{
				miId = null,
				miBolusCalcSettingsId = 0,
				mdICRatioValueInGCarbs = 0,
				mlICRatioStartTimeAsTicks = 0,
				mlICRatioEndTimeAsTicks = 0
			};

		public static cBoluscalcSettingsICRatio Null => moNullBoluscalcSettingsICRatio;

		public int? Id
		{
			get => miId;
			set => SetProperty(() => Id, ref miId, value);
		}

		public int BolusCalcSettingsId
		{
			get => miBolusCalcSettingsId;
			set => SetProperty(() => BolusCalcSettingsId, ref miBolusCalcSettingsId, value);
		}

		public decimal ICRatioValueInGCarbs
		{
			get => mdICRatioValueInGCarbs;
			set => SetProperty(() => ICRatioValueInGCarbs, ref mdICRatioValueInGCarbs, value);
		}

		public long ICRatioStartTimeAsTicks
		{
			get => mlICRatioStartTimeAsTicks;
			set => SetProperty(() => ICRatioStartTimeAsTicks, ref mlICRatioStartTimeAsTicks, value);
		}

		public long ICRatioEndTimeAsTicks
		{
			get => mlICRatioEndTimeAsTicks;
			set => SetProperty(() => ICRatioEndTimeAsTicks, ref mlICRatioEndTimeAsTicks, value);
		}
	}

	/// <summary>
	/// Target-BG entry; unlike the other two entries it carries two decimals, a target value and a
	/// correction threshold, both in mg/dL.
	/// </summary>
	public class cBoluscalcSettingsTargetBG : cEntityViewModelBase
	{
		public int? miId;
		public int miBolusCalcSettingsId;
		public decimal mdTargetBGValueInMgPerDl;
		public decimal mdTargetBGCorrectionThresholdInMgPerDl;
		public long mlTargetBGStartTimeAsTicks;
		public long mlTargetBGEndTimeAsTicks;

		private static readonly cBoluscalcSettingsTargetBG moNullBoluscalcSettingsTargetBG =
			new()
			{
				miId = null,
				miBolusCalcSettingsId = 0,
				mdTargetBGValueInMgPerDl = 0,
				mdTargetBGCorrectionThresholdInMgPerDl = 0,
				mlTargetBGStartTimeAsTicks = 0,
				mlTargetBGEndTimeAsTicks = 0
			};

		public static cBoluscalcSettingsTargetBG Null => moNullBoluscalcSettingsTargetBG;

		public int? Id
		{
			get => miId;
			set => SetProperty(() => Id, ref miId, value);
		}

		public int BolusCalcSettingsId
		{
			get => miBolusCalcSettingsId;
			set => SetProperty(() => BolusCalcSettingsId, ref miBolusCalcSettingsId, value);
		}

		public decimal TargetBGValueInMgPerDl
		{
			get => mdTargetBGValueInMgPerDl;
			set => SetProperty(() => TargetBGValueInMgPerDl, ref mdTargetBGValueInMgPerDl, value);
		}

		public decimal TargetBGCorrectionThresholdInMgPerDl
		{
			get => mdTargetBGCorrectionThresholdInMgPerDl;
			set => SetProperty(() => TargetBGCorrectionThresholdInMgPerDl, ref mdTargetBGCorrectionThresholdInMgPerDl, value);
		}

		public long TargetBGStartTimeAsTicks
		{
			get => mlTargetBGStartTimeAsTicks;
			set => SetProperty(() => TargetBGStartTimeAsTicks, ref mlTargetBGStartTimeAsTicks, value);
		}

		public long TargetBGEndTimeAsTicks
		{
			get => mlTargetBGEndTimeAsTicks;
			set => SetProperty(() => TargetBGEndTimeAsTicks, ref mlTargetBGEndTimeAsTicks, value);
		}
	}


	/// <summary>
	/// Parent settings object: patient id, scalar limits, nullable insulin-activity duration, the
	/// three entry lists and the IOB handling mode.
	/// </summary>
	public class cBoluscalcSettings : cEntityViewModelBase
	{
		public int? miId;
		public Guid moPatientId;
		public bool mbUseSuggestedBolus;
		public decimal mdMinimumBGForCalculationInMgPerDL;
		public decimal mdMaxBolusInU;
		public int? miDurationOfInsulinActivityInMinutes;
		public List<cBoluscalcSettingsICRatio> moICRatio;
		public List<cBoluscalcSettingsTargetBG> moTargetBG;
		public List<cBoluscalcSettingsCorrectionFactor> moCorrectionFactor;
		/// <summary>
		/// The only private backing field, so outside code can reach it only through
		/// IOBHandlingMode.
		/// </summary>
		private eIOBHandlingMode meIOBHandlingMode;

		/// <summary>
		/// The lists are empty rather than null, so callers can enumerate Null's lists safely; they
		/// are shared instances, so adding items changes Null for every caller. The IOB mode
		/// defaults to SubtractFromCorrectionAndMeal.
		/// </summary>
		private static readonly cBoluscalcSettings moNullBoluscalcSettings = new()
		{
			miId = null,
			moPatientId = Guid.Empty,
			mbUseSuggestedBolus = false,
			mdMinimumBGForCalculationInMgPerDL = 0,
			mdMaxBolusInU = 0,
			miDurationOfInsulinActivityInMinutes = null,
			moICRatio = new List<cBoluscalcSettingsICRatio>(),
			moTargetBG = new List<cBoluscalcSettingsTargetBG>(),
			moCorrectionFactor = new List<cBoluscalcSettingsCorrectionFactor>(),
			meIOBHandlingMode = eIOBHandlingMode.SubtractFromCorrectionAndMeal
		};
		public static cBoluscalcSettings Null => moNullBoluscalcSettings;


		public int? Id
		{
			get => miId;
			set => SetProperty(() => Id, ref miId, value);
		}
		public Guid PatientId
		{
			get => moPatientId;
			set => SetProperty(() => PatientId, ref moPatientId, value);
		}

		public bool UseSuggestedBolus
		{
			get => mbUseSuggestedBolus;
			set => SetProperty(() => UseSuggestedBolus, ref mbUseSuggestedBolus, value);
		}

		public decimal MinimumBGForCalculationInMgPerDL
		{
			get => mdMinimumBGForCalculationInMgPerDL;
			set => SetProperty(() => MinimumBGForCalculationInMgPerDL, ref mdMinimumBGForCalculationInMgPerDL, value);
		}

		public decimal MaxBolusInU
		{
			get => mdMaxBolusInU;
			set => SetProperty(() => MaxBolusInU, ref mdMaxBolusInU, value);
		}

		public int? DurationOfInsulinActivityInMinutes
		{
			get => miDurationOfInsulinActivityInMinutes;
			set => SetProperty(() => DurationOfInsulinActivityInMinutes, ref miDurationOfInsulinActivityInMinutes, value);
		}

		public List<cBoluscalcSettingsICRatio> ICRatio
		{
			get => moICRatio;
			// Only replacing the whole list goes through SetProperty; adding or removing items in
			// the existing list does not.
			set => SetProperty(() => ICRatio, ref moICRatio, value);
		}

		public List<cBoluscalcSettingsTargetBG> TargetBG
		{
			get => moTargetBG;
			set => SetProperty(() => TargetBG, ref moTargetBG, value);
		}

		public List<cBoluscalcSettingsCorrectionFactor> CorrectionFactor
		{
			get => moCorrectionFactor;
			set => SetProperty(() => CorrectionFactor, ref moCorrectionFactor, value);
		}

		public eIOBHandlingMode IOBHandlingMode
		{
			get => meIOBHandlingMode;
			set => SetProperty(() => IOBHandlingMode, ref meIOBHandlingMode, value);
		}
	}
}
