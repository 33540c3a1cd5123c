/*
 * Grades how often blood glucose readings fell below the patient's hypo threshold, as an estimated
 * count per 30 days, for a current and a previous period, and reports whether that grade improved,
 * held or worsened. Each public CalculateIndicator stores the options and resolves the indicator
 * name. It then runs EvaluateIndicator, which applies the reading-count check, runs the private
 * calculation and fills the text fields. The overload with a culture and ResourceManager passes
 * both down so every lookup uses them; the other overload uses MylifeTranslationDesigner.
 * Intermediate results live in instance fields, so each call overwrites the previous call's state
 * before the returned sDiabetesIndicator is built.
 */
namespace Valrolin.mylife.Client.Report.SuccessReport
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Resources;

	using Code;

	using Entities.Event;

	using Valrolin.mylife.Core.AppLanguage;

	public class cAvgHypos
	{
		#region Constants

		/// <summary>
		/// With -1, the strict greater-than test in EvaluateIndicator holds for every list count,
		/// including zero.
		/// </summary>
		private const int MINIMUM_READING_COUNT = -1;

		#endregion

		#region Member variables

		private string mtFailedCalculationSummary = string.Empty;

		private string mtIndicatorChange = string.Empty;

		private string mtIndicatorName = "To be translated";

		private string mtIndicatorStatus = string.Empty;

		private bool mbFlagAssessmentSuccessful;

		private decimal mdIndicatorCurrentValue;

		private decimal mdIndicatorPastValue;

		private eDiabetesIndicatorChange meIndicatorChange;

		private eDiabetesIndicatorStatus meIndicatorStatus;

		/// <summary>
		/// Options for the running call, set first by each public CalculateIndicator; every later
		/// step reads the readings, the trend period and the patient thresholds from here.
		/// </summary>
		private sReportCalculationOptions moOptoins;
		#endregion

		#region Public methods

		/// <summary>
		/// All text comes from MylifeTranslationDesigner; status, change and text are all set
		/// before the result is built from the name, change, change text, success flag and failure
		/// text.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions)
		{
			this.moOptoins = pCalculationOptions;
			this.mtIndicatorName = MylifeTranslationDesigner.GetString("AvNumberOfHyposPerMonth");
			this.EvaluateIndicator();
			return new sDiabetesIndicator(this.mtIndicatorName, this.meIndicatorChange, this.mtIndicatorChange, this.mbFlagAssessmentSuccessful, this.mtFailedCalculationSummary);
		}

		/// <summary>
		/// The culture and ResourceManager resolve the name here and are handed to
		/// EvaluateIndicator, so the later text lookups use the same source.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(
			sReportCalculationOptions pCalculationOptions,
			CultureInfo poCultInfo,
			ResourceManager poLanguageManager)
		{
			this.moOptoins = pCalculationOptions;
			this.mtIndicatorName = poLanguageManager.GetString("AvNumberOfHyposPerMonth", poCultInfo);
			this.EvaluateIndicator(poCultInfo, poLanguageManager);
			return new sDiabetesIndicator(this.mtIndicatorName, this.meIndicatorChange, this.mtIndicatorChange, this.mbFlagAssessmentSuccessful, this.mtFailedCalculationSummary);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Index 0 of the averages is the current period and index 1 the previous one. Both are
		/// rounded to one decimal with Math.Round's default midpoint-to-even rule before grading,
		/// so 1.96 becomes 2.0 and no longer passes a "smaller than 2" threshold.
		/// </summary>
		private void CalculateIndicator()
		{
			var ldAverageNew = this.GetAverageHypoPerMonth();
			var ldAverageOld = Math.Round(ldAverageNew.ElementAt(1), 1);
			ldAverageNew[0] = Math.Round(ldAverageNew.ElementAt(0), 1);
			var leNewStatus = this.CalculateIndicatorStatus(ldAverageNew[0]);
			var leOldStatus = this.CalculateIndicatorStatus(ldAverageOld);
			// CalculateIndicatorStatus also writes meIndicatorStatus, and its call for the old
			// average ran last, so this line restores the current period's grade.
			this.meIndicatorStatus = leNewStatus;
			this.meIndicatorChange = this.CalculateIndicatorStatusChange(leNewStatus, leOldStatus);

			// For NoChange the current value is copied from the past value, so both stored numbers
			// match even when the rounded averages differ; the NoChange text does not format them.
			switch (this.meIndicatorChange)
			{
				case eDiabetesIndicatorChange.Worsened:
					this.mdIndicatorPastValue = Convert.ToDecimal(ldAverageOld);
					this.mdIndicatorCurrentValue = Convert.ToDecimal(ldAverageNew[0]);
					break;
				case eDiabetesIndicatorChange.NoChange:
					this.mdIndicatorPastValue = Convert.ToDecimal(ldAverageOld);
					this.mdIndicatorCurrentValue = this.mdIndicatorPastValue;
					break;
				case eDiabetesIndicatorChange.Improved:
					this.mdIndicatorPastValue = Convert.ToDecimal(ldAverageOld);
					this.mdIndicatorCurrentValue = Convert.ToDecimal(ldAverageNew[0]);
					break;
				// CalculateIndicatorStatus yields only the four graded statuses, so the change is
				// not Unknown on this path and the stored values are left as they were.
				case eDiabetesIndicatorChange.Unknown:
					break;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// The localized path needs both arguments non-null; if either is null, the
		/// MylifeTranslationDesigner path is used for all text.
		/// </summary>
		private void EvaluateIndicator(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			var lbHasCultInfoAndLanguageRes = poCultInfo != null && poLanguageManager != null;

			if (this.moOptoins.CurrentBG.Count > MINIMUM_READING_COUNT && this.moOptoins.PreviousBG.Count > MINIMUM_READING_COUNT)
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

			// Text is filled only after change and values are set, because the summaries read
			// meIndicatorChange and the stored past and current values.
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
		/// Returns { current, previous }; CalculateIndicator depends on this order.
		/// </summary>
		private double[] GetAverageHypoPerMonth()
		{
			var ldAverageCurrent = this.CalculateEstimatedAverage(this.moOptoins.CurrentBG);
			var ldAveragePast = this.CalculateEstimatedAverage(this.moOptoins.PreviousBG);
			var lArrResult = new[] { ldAverageCurrent, ldAveragePast };
			return lArrResult;
		}

		private double CalculateEstimatedAverage(List<cEventBg> pcolEvents)
		{
			// Only readings strictly below GlucoseHypo count, so a reading equal to the threshold
			// is not a hypo.
			var lnAmountHypos = pcolEvents.Count(x => x.Value < this.moOptoins.Patient.PatientProfile.GlucoseHypo);
			// With no hypos the rate is 0 and TrendPeriod is not read.
			if (lnAmountHypos == 0)
			{
				return 0;
			}

			var demonitorPerdiod = new TimeSpan(this.moOptoins.TrendPeriod.Ticks);
			// The int count divided by double days gives a double rate scaled to 30 days: 6 hypos
			// over a 90-day TrendPeriod give 6 / 90 * 30 = 2.0. Both periods use the same
			// TrendPeriod.
			return lnAmountHypos / demonitorPerdiod.TotalDays * 30;
		}

		/// <summary>
		/// Grades rank Excellent, Good, Satisfactory, Poor from best to worst; the same grade gives
		/// NoChange, a better current grade Improved and a worse one Worsened. For example, current
		/// Good with previous Poor gives Improved.
		/// </summary>
		private eDiabetesIndicatorChange CalculateIndicatorStatusChange(
			eDiabetesIndicatorStatus leCurrent,
			eDiabetesIndicatorStatus lePrevious)
		{
			if (leCurrent == eDiabetesIndicatorStatus.Excellent)
			{
				if (lePrevious == eDiabetesIndicatorStatus.Excellent)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Improved;
			}

			if (leCurrent == eDiabetesIndicatorStatus.Good)
			{
				if (lePrevious == eDiabetesIndicatorStatus.Excellent)
				{
					return eDiabetesIndicatorChange.Worsened;
				}

				if (lePrevious == eDiabetesIndicatorStatus.Good)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Improved;
			}

			if (leCurrent == eDiabetesIndicatorStatus.Satisfactory)
			{
				if (lePrevious == eDiabetesIndicatorStatus.Poor)
				{
					return eDiabetesIndicatorChange.Improved;
				}

				if (lePrevious == eDiabetesIndicatorStatus.Satisfactory)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Worsened;
			}

			if (leCurrent == eDiabetesIndicatorStatus.Poor)
			{
				if (lePrevious == eDiabetesIndicatorStatus.Poor)
				{
					return eDiabetesIndicatorChange.NoChange;
				}

				return eDiabetesIndicatorChange.Worsened;
			}

			return eDiabetesIndicatorChange.Unknown;
		}

		/// <summary>
		/// Thresholds are tested in order with strict less-than, so with Excellent below 1 and Good
		/// below 3, a value of 2.0 grades Good and 3.0 moves on to the Satisfactory test. Zero is
		/// always Excellent. The result is also written to meIndicatorStatus.
		/// </summary>
		private eDiabetesIndicatorStatus CalculateIndicatorStatus(double ldValue)
		{
			if (ldValue == 0)
			{
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Excellent;
			}
			else if (ldValue < this.moOptoins.Patient.PatientProfile.AvNumberOfHyposExcellentSmallerThan)
			{
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Excellent;
			}
			else if (ldValue < this.moOptoins.Patient.PatientProfile.AvNumberOfHyposGoodSmallerThan)
			{
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Good;
			}
			else if (ldValue < this.moOptoins.Patient.PatientProfile.AvNumberOfHyposSatisfactorySmallerThan)
			{
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Satisfactory;
			}
			else
			{
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Poor;
			}

			return this.meIndicatorStatus;
		}

		/// <summary>
		/// On success it sets the change summary and the status sentence; on failure it forces
		/// change and status to Unknown and sets only the failure text.
		/// </summary>
		private void FillTextFields(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			var lbHasCultInfoAndLanguageRes = poCultInfo != null && poLanguageManager != null;

			if (this.mbFlagAssessmentSuccessful)
			{
				if (lbHasCultInfoAndLanguageRes)
				{
					this.mtIndicatorChange = this.GetHypoChangeSummary(poCultInfo, poLanguageManager);
					this.mtIndicatorStatus =
						string.Format(
							poLanguageManager.GetString("AvgNumberHyposTrendLevelIs", poCultInfo),
							this.meIndicatorStatus.GetTranslation(poCultInfo, poLanguageManager));
				}
				else
				{
					this.mtIndicatorChange = this.GetHypoChangeSummary();
					this.mtIndicatorStatus =
						string.Format(
							MylifeTranslationDesigner.GetString("AvgNumberHyposTrendLevelIs"),
							this.meIndicatorStatus.GetTranslation());
				}
			}
			else
			{
				this.meIndicatorChange = eDiabetesIndicatorChange.Unknown;
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Unknown;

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
		/// Throws ArgumentOutOfRangeException for Unknown, so it must run only after a successful
		/// calculation. Worsened and Improved pass the past value, then the current value, to the
		/// format string.
		/// </summary>
		private string GetHypoChangeSummary(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			var lbHasCultInfoAndLanguageRes = poCultInfo != null && poLanguageManager != null;
			var ltSummary = string.Empty;

			if (lbHasCultInfoAndLanguageRes)
			{
				switch (this.meIndicatorChange)
				{
					case eDiabetesIndicatorChange.Worsened:
						ltSummary = string.Format(
							poLanguageManager.GetString("AvgNumberHyposTrendWorsened", poCultInfo),
							this.mdIndicatorPastValue,
							this.mdIndicatorCurrentValue);
						break;
					case eDiabetesIndicatorChange.NoChange:
						ltSummary = poLanguageManager.GetString("AvgNumberHyposTrendNoChange", poCultInfo);
						break;
					case eDiabetesIndicatorChange.Improved:
						ltSummary = string.Format(
							poLanguageManager.GetString("AvgNumberHyposTrendImproved", poCultInfo),
							this.mdIndicatorPastValue,
							this.mdIndicatorCurrentValue);
						break;
					case eDiabetesIndicatorChange.Unknown:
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
							MylifeTranslationDesigner.GetString("AvgNumberHyposTrendWorsened"),
							this.mdIndicatorPastValue,
							this.mdIndicatorCurrentValue);
						break;
					case eDiabetesIndicatorChange.NoChange:
						ltSummary = MylifeTranslationDesigner.GetString("AvgNumberHyposTrendNoChange");
						break;
					case eDiabetesIndicatorChange.Improved:
						ltSummary = string.Format(
							MylifeTranslationDesigner.GetString("AvgNumberHyposTrendImproved"),
							this.mdIndicatorPastValue,
							this.mdIndicatorCurrentValue);
						break;
					case eDiabetesIndicatorChange.Unknown:
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return ltSummary;
		}

		#endregion
	}
}
