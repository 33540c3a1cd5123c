/*
 * Grades the spread of blood glucose readings, as a population standard deviation in mg/dL, for a
 * current and a previous period, and reports whether that grade improved, held or worsened. Values
 * in the text are shown in the patient's preferred unit. Each public CalculateIndicator stores the
 * options and resolves the name. It then runs EvaluateIndicator, which requires at least two
 * readings in each period. The calculation itself computes both deviations with GetValue, grades
 * them with GetStatus and compares the grades with CalculateIndicatorChange before FillTextFields
 * builds the text. All intermediate state sits in instance fields that each call overwrites.
 */
namespace Valrolin.mylife.Client.Report.SuccessReport
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Resources;

	using Valrolin.mylife.Client.Entities.Event;
	using Valrolin.mylife.Client.Report.Code;
	using Valrolin.mylife.Core.AppLanguage;
	using Valrolin.mylife.Core.Common;

	public class cStandardDeviation
	{
		#region Constants

		/// <summary>
		/// An instance field rather than a const; the same minimum gates both the current and the
		/// previous period.
		/// </summary>
		private int MINIMUM_BG_READINGS_REQUIRED = 2;

		#endregion

		#region Member variables

		private string mtFailedCalculationSummary = string.Empty;

		private string mtIndicatorChange = string.Empty;

		private string mtIndicatorName = "To be translated";

		private string mtIndicatorStatus = string.Empty;

		private bool mbFlagAssessmentSuccessful;

		private decimal mdIndicatorValue;

		private eDiabetesIndicatorChange meIndicatorChange;

		private eDiabetesIndicatorStatus meIndicatorStatus;

		/// <summary>
		/// Set by each public CalculateIndicator before any other step reads readings, thresholds
		/// or the preferred unit.
		/// </summary>
		private sReportCalculationOptions moOptions;

		private decimal mdIndicatorCurrentValue;

		private decimal mdIndicatorPastValue;

		#endregion

		#region Public methods

		/// <summary>
		/// All text comes from MylifeTranslationDesigner; the name is resolved first, then the
		/// evaluation fills change and text before the result is built.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions)
		{
			this.moOptions = pCalculationOptions;
			this.mtIndicatorName = MylifeTranslationDesigner.GetString("StandardDeviation");
			this.EvaluateIndicator();
			return new sDiabetesIndicator(this.mtIndicatorName, this.meIndicatorChange, this.mtIndicatorChange, this.mbFlagAssessmentSuccessful, this.mtFailedCalculationSummary);
		}

		/// <summary>
		/// The culture and ResourceManager resolve the name and are passed to EvaluateIndicator so
		/// every later lookup uses them.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(
			sReportCalculationOptions pCalculationOptions,
			CultureInfo poCultInfo,
			ResourceManager poLanguageManager)
		{
			this.moOptions = pCalculationOptions;
			this.mtIndicatorName = poLanguageManager.GetString("StandardDeviation", poCultInfo);
			this.EvaluateIndicator(poCultInfo, poLanguageManager);
			return new sDiabetesIndicator(this.mtIndicatorName, this.meIndicatorChange, this.mtIndicatorChange, this.mbFlagAssessmentSuccessful, this.mtFailedCalculationSummary);
		}

		#endregion

		#region Methods

		/// <summary>
		/// No extra rounding is needed here because GetValue already returns values rounded to one
		/// decimal. GetStatus has no side effects, so meIndicatorStatus is set only inside the
		/// switch.
		/// </summary>
		private void CalculateIndicator()
		{
			var ldStDevCurrent = this.GetValue(this.moOptions.CurrentBG);
			var ldStDevPrevious = this.GetValue(this.moOptions.PreviousBG);

			var leNewStatus = this.GetStatus(ldStDevCurrent);
			var leOldStatus = this.GetStatus(ldStDevPrevious);

			this.meIndicatorChange = this.CalculateIndicatorChange(leNewStatus, leOldStatus);

			// NoChange copies the past value into the current one, so both stored values match
			// even if the deviations differ.
			switch (this.meIndicatorChange)
			{
				case eDiabetesIndicatorChange.Worsened:
					this.mdIndicatorPastValue = ldStDevPrevious;
					this.mdIndicatorCurrentValue = ldStDevCurrent;
					this.meIndicatorStatus = leNewStatus;
					break;

				case eDiabetesIndicatorChange.NoChange:
					this.mdIndicatorPastValue = ldStDevPrevious;
					this.mdIndicatorCurrentValue = this.mdIndicatorPastValue;
					this.meIndicatorStatus = leNewStatus;
					break;

				case eDiabetesIndicatorChange.Improved:
					this.mdIndicatorPastValue = ldStDevPrevious;
					this.mdIndicatorCurrentValue = ldStDevCurrent;
					this.meIndicatorStatus = leNewStatus;
					break;
				// GetStatus returns only the four graded statuses, so this case is not reached on
				// this path and meIndicatorStatus keeps its earlier value.
				case eDiabetesIndicatorChange.Unknown:
					break;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Grades rank Excellent, Good, Satisfactory, Poor from best to worst; an equal grade gives
		/// NoChange, a better current grade Improved and a worse one Worsened. For example, current
		/// Satisfactory with previous Good gives Worsened.
		/// </summary>
		private eDiabetesIndicatorChange CalculateIndicatorChange(
			eDiabetesIndicatorStatus peCurrentStatus,
			eDiabetesIndicatorStatus pePreviousStatus)
		{
			if (peCurrentStatus == eDiabetesIndicatorStatus.Excellent)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Excellent)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Improved;
			}

			if (peCurrentStatus == eDiabetesIndicatorStatus.Good)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Excellent)
				{
					return eDiabetesIndicatorChange.Worsened;
				}

				if (pePreviousStatus == eDiabetesIndicatorStatus.Good)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Improved;
			}

			if (peCurrentStatus == eDiabetesIndicatorStatus.Satisfactory)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Poor)
				{
					return eDiabetesIndicatorChange.Improved;
				}

				if (pePreviousStatus == eDiabetesIndicatorStatus.Satisfactory)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Worsened;
			}

			if (peCurrentStatus == eDiabetesIndicatorStatus.Poor)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Poor)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Worsened;
			}

			return eDiabetesIndicatorChange.Unknown;
		}

		/// <summary>
		/// Compares the mg/dL deviation to each profile threshold converted with AsMgDl, in order
		/// with strict less-than. With thresholds of 30, 40 and 50 mg/dL, a value of 35.0 grades
		/// Good and 50.0 grades Poor.
		/// </summary>
		private eDiabetesIndicatorStatus GetStatus(decimal pdStDev)
		{
			if (pdStDev < this.moOptions.Patient.PatientProfile.StandardDeviationExcellentSmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Excellent;
			}

			if (pdStDev < this.moOptions.Patient.PatientProfile.StandardDeviationGoodSmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Good;
			}

			if (pdStDev < this.moOptions.Patient.PatientProfile.StandardDeviationSatisfactorySmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Satisfactory;
			}

			return eDiabetesIndicatorStatus.Poor;
		}

		/// <summary>
		/// The localized path needs both arguments non-null; if either is null,
		/// MylifeTranslationDesigner supplies all text.
		/// </summary>
		private void EvaluateIndicator(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			var lbHasCultInfoAndLanguageRes = poCultInfo != null && poLanguageManager != null;

			// With a minimum of 2, a single reading fails this check. GetValue would return 0 for
			// that period.
			if (this.moOptions.CurrentBG.Count >= this.MINIMUM_BG_READINGS_REQUIRED
				&& this.moOptions.PreviousBG.Count >= this.MINIMUM_BG_READINGS_REQUIRED)
			{
				this.mbFlagAssessmentSuccessful = true;
			}
			else
			{
				this.mbFlagAssessmentSuccessful = false;
			}

			if (this.mbFlagAssessmentSuccessful)
			{
				this.CalculateIndicator();
			}
			else
			{
				this.meIndicatorChange = eDiabetesIndicatorChange.Unknown;
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Unknown;
			}

			// Text is filled after the calculation because the summary reads meIndicatorChange and
			// the stored mg/dL values.
			if (lbHasCultInfoAndLanguageRes)
			{
				this.FillTextFields(poCultInfo, poLanguageManager);
			}
			else
			{
				this.FillTextFields();
			}
		}

		/// <summary>
		/// On failure, change and status were already set to Unknown by EvaluateIndicator, so only
		/// the failure text is set here.
		/// </summary>
		private void FillTextFields(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			var lbHasCultInfoAndLanguageRes = poCultInfo != null && poLanguageManager != null;

			if (this.mbFlagAssessmentSuccessful)
			{
				if (lbHasCultInfoAndLanguageRes)
				{
					this.mtIndicatorChange = this.GetStandardDeviationSummary(poCultInfo, poLanguageManager);
					this.mtIndicatorStatus =
						string.Format(
							poLanguageManager.GetString("StandardDeviationLevelIs", poCultInfo),
							this.meIndicatorStatus.GetTranslation(poCultInfo, poLanguageManager));
				}
				else
				{
					this.mtIndicatorChange = this.GetStandardDeviationSummary();
					this.mtIndicatorStatus = string.Format(MylifeTranslationDesigner.GetString("StandardDeviationLevelIs"), this.meIndicatorStatus.GetTranslation());
				}
			}
			else
			{
				if (lbHasCultInfoAndLanguageRes)
				{
					this.mtFailedCalculationSummary = poLanguageManager.GetString("NotEnoughValuesToAssessIndicator", poCultInfo);
				}
				else
				{
					this.mtFailedCalculationSummary = MylifeTranslationDesigner.GetString("NotEnoughValuesToAssessIndicator");
				}
			}
		}

		/// <summary>
		/// Worsened and Improved pass four arguments in order: past value, unit name, current
		/// value, unit name. Each value is converted from the stored mg/dL with sBloodGlucose into
		/// PreferredBloodGlucoseUni. Any other change, including Unknown, throws
		/// ArgumentOutOfRangeException, so this must run only after a successful calculation.
		/// </summary>
		private string GetStandardDeviationSummary(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)

		{
			string ltSummary;
			if (poCultInfo != null && poLanguageManager != null)
			{
				switch (this.meIndicatorChange)
				{
					case eDiabetesIndicatorChange.Worsened:
						ltSummary = string.Format(
							poLanguageManager.GetString("StandardDeviationWorsened", poCultInfo),
							sBloodGlucose.FromMgDl(this.mdIndicatorPastValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation(),
							sBloodGlucose.FromMgDl(this.mdIndicatorCurrentValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation());
						break;
					case eDiabetesIndicatorChange.NoChange:
						ltSummary = poLanguageManager.GetString("StandardDeviationNoChange", poCultInfo);
						break;
					case eDiabetesIndicatorChange.Improved:
						ltSummary = string.Format(
							poLanguageManager.GetString("StandardDeviationWasImproved", poCultInfo),
							sBloodGlucose.FromMgDl(this.mdIndicatorPastValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation(),
							sBloodGlucose.FromMgDl(this.mdIndicatorCurrentValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation());
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else
			{
				switch (this.meIndicatorChange)
				{
					case eDiabetesIndicatorChange.Worsened:
						ltSummary = string.Format(
							MylifeTranslationDesigner.GetString("StandardDeviationWorsened"),
							sBloodGlucose.FromMgDl(this.mdIndicatorPastValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation(),
							sBloodGlucose.FromMgDl(this.mdIndicatorCurrentValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation());
						break;
					case eDiabetesIndicatorChange.NoChange:
						ltSummary = MylifeTranslationDesigner.GetString("StandardDeviationNoChange");
						break;
					case eDiabetesIndicatorChange.Improved:
						ltSummary = string.Format(
							MylifeTranslationDesigner.GetString("StandardDeviationWasImproved"),
							sBloodGlucose.FromMgDl(this.mdIndicatorPastValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation(),
							sBloodGlucose.FromMgDl(this.mdIndicatorCurrentValue).InUnits(this.moOptions.PreferredBloodGlucoseUni),
							this.moOptions.PreferredBloodGlucoseUni.GetTranslation());
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return ltSummary;
		}

		/// <summary>
		/// Computes a population standard deviation, dividing by the count rather than count minus
		/// one. For readings of 100 and 120 mg/dL, the average is 110 and the squared deviations
		/// are 100 each; 200 / 2 = 100 and its square root is 10.0. Fewer than two readings leave
		/// the result at 0.
		/// </summary>
		private decimal GetValue(List<cEventBg> pcolValues)
		{
			var ldStDev = default(decimal);
			var lnCount = pcolValues.Count();
			if (lnCount > 1)
			{
				var ldAverage =
					pcolValues.Average(
						x => x.Value
							.AsMgDl);
				// The decimal sum is cast to double for Math.Sqrt, and the root is converted back
				// to decimal.
				ldStDev =
					Convert.ToDecimal(
						Math.Sqrt(
							(double)pcolValues.Sum(d => (d.Value.AsMgDl - ldAverage) * (d.Value.AsMgDl - ldAverage)) / lnCount));
			}

			// Rounds to one decimal with midpoints away from zero, so 12.25 becomes 12.3.
			return decimal.Round(ldStDev, 1, MidpointRounding.AwayFromZero);
		}

		#endregion
	}
}
