/*
 * Grades how many blood glucose readings are taken per day in the current and previous periods and
 * describes how that grade changed. A public CalculateIndicator overload stores the options and
 * name, then EvaluateIndicator checks that both periods hold readings. The private
 * CalculateIndicator turns each period into a per-day frequency, grades it against the patient
 * profile and compares the two grades, and FillTextFields writes the texts from the stored
 * results. Each step reads fields set by the step before it, so the order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valrolin.mylife.Client.Report.Code;
using static Valrolin.mylife.Client.Report.SuccessReport.cAvgHypos;
using Valrolin.mylife.Core.AppLanguage;
using System.Globalization;
using System.Resources;

namespace Valrolin.mylife.Client.Report.SuccessReport
{
	public class cBgTrackingFrequency
	{
		#region Constructors
		public cBgTrackingFrequency()
		{
		}
		#endregion

		#region Fields
		/// <summary>
		/// True only when both periods meet MINIMUM_READINGS_FOR_EVALUATION; it decides whether
		/// values or the failure text are produced.
		/// </summary>
		private bool mbFlagAssessmentSuccessful;
		/// <summary>
		/// Frequencies in readings per day used by the change sentence; left unchanged after a
		/// failed assessment.
		/// </summary>
		private decimal mdIndicatorCurrentValue;
		private decimal mdIndicatorPastValue;
		private eDiabetesIndicatorChange meIndicatorChange;
		private eDiabetesIndicatorStatus meIndicatorStatus;
		private const int MINIMUM_READINGS_FOR_EVALUATION = 1;
		private sReportCalculationOptions moOptions;
		private string mtFailedCalculationSummary = string.Empty;
		private string mtIndicatorChange = string.Empty;
		private string mtIndicatorName = "To be translated";
		private string mtIndicatorStatus = string.Empty;
		#endregion

		#region Methods
		/// <summary>
		/// Default-language path; moOptions is set before EvaluateIndicator, which reads it
		/// throughout.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions)
		{
			mtIndicatorName = MylifeTranslationDesigner.GetString("FrequencyOfBgLevelTracking");

			moOptions = pCalculationOptions;

			EvaluateIndicator();
			return new sDiabetesIndicator(mtIndicatorName,
																		this.meIndicatorChange,
																		this.mtIndicatorChange,
																		this.mbFlagAssessmentSuccessful,
																		mtFailedCalculationSummary);
		}
		/// <summary>
		/// Localized path: the name comes from poLanguageManager for poCultInfo, and both are
		/// handed on for the later texts.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions, CultureInfo poCultInfo, ResourceManager poLanguageManager)
		{
			mtIndicatorName = poLanguageManager.GetString("FrequencyOfBgLevelTracking", poCultInfo);
			moOptions = pCalculationOptions;

			EvaluateIndicator(poCultInfo, poLanguageManager);
			return new sDiabetesIndicator(mtIndicatorName,
																		this.meIndicatorChange,
																		this.mtIndicatorChange,
																		this.mbFlagAssessmentSuccessful,
																		mtFailedCalculationSummary);
		}

		private void CalculateIndicator()
		{
			// Each frequency is already rounded to one decimal, so the grades compare rounded
			// values.
			double mCurentFrequency = this.CalculateBGTrackingFrequencyForPeriod(this.moOptions.CurrentBG);
			double mPreviousFrequency = this.CalculateBGTrackingFrequencyForPeriod(this.moOptions.PreviousBG);

			eDiabetesIndicatorStatus gCurrentIndicatorStatus = this.GetIndicatorForPeriod(mCurentFrequency);
			eDiabetesIndicatorStatus gPreviousIndicatorStatus = this.GetIndicatorForPeriod(mPreviousFrequency);

			this.meIndicatorChange = CalculateIndicatorChange(gCurrentIndicatorStatus, gPreviousIndicatorStatus);
			switch (this.meIndicatorChange)
			{
				case eDiabetesIndicatorChange.Unknown:
					return;
				case eDiabetesIndicatorChange.Worsened:
					// The double frequencies become decimals for the change sentence. An empty
					// period would give 0/0 = NaN, which Convert.ToDecimal rejects, so the guard
					// in EvaluateIndicator is needed.
					this.mdIndicatorPastValue = Convert.ToDecimal(mPreviousFrequency);
					this.mdIndicatorCurrentValue = Convert.ToDecimal(mCurentFrequency);
					this.meIndicatorStatus = gCurrentIndicatorStatus;
					return;

				case eDiabetesIndicatorChange.NoChange:
					this.mdIndicatorPastValue = Convert.ToDecimal(mPreviousFrequency);
					// With no change, both values hold the previous frequency; the no-change
					// sentence prints neither.
					this.mdIndicatorCurrentValue = this.mdIndicatorPastValue;
					this.meIndicatorStatus = gCurrentIndicatorStatus;
					return;

				case eDiabetesIndicatorChange.Improved:
					this.mdIndicatorPastValue = Convert.ToDecimal(mPreviousFrequency);
					this.mdIndicatorCurrentValue = Convert.ToDecimal(mCurentFrequency);
					this.meIndicatorStatus = gCurrentIndicatorStatus;
					return;

				default:
					throw new NotImplementedException();
			}
		}

		private void EvaluateIndicator(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			// An empty period marks the assessment as unsuccessful and skips the frequency
			// calculation.
			if (MINIMUM_READINGS_FOR_EVALUATION <= this.moOptions.CurrentBG.Count
						&& MINIMUM_READINGS_FOR_EVALUATION <= this.moOptions.PreviousBG.Count)
			{
				this.mbFlagAssessmentSuccessful = true;
			}
			else
			{
				this.mbFlagAssessmentSuccessful = false;
			}

			if (mbFlagAssessmentSuccessful)
			{
				CalculateIndicator();
			}
			else
			{
				this.meIndicatorChange = eDiabetesIndicatorChange.Unknown;
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Unknown;
			}

			// The localized texts need both arguments to be non-null; otherwise
			// MylifeTranslationDesigner supplies them.
			if (poCultInfo != null && poLanguageManager != null)
			{
				FillTextFields(poCultInfo, poLanguageManager);
			}
			else
			{
				FillTextFields();
			}

		}
		/// <summary>
		/// Ranks Excellent &gt; Good &gt; Satisfactory &gt; Poor: the same grade gives NoChange, a
		/// better current grade Improved and a worse one Worsened; e.g. previous Satisfactory and
		/// current Excellent gives Improved. Unknown is returned only when the current status is
		/// not one of the four grades.
		/// </summary>
		private eDiabetesIndicatorChange CalculateIndicatorChange(eDiabetesIndicatorStatus peCurrentStatus, eDiabetesIndicatorStatus pePreviousStatus)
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
		/// Calculate the tracking frequency for a a given period in [tests/day]
		/// </summary>
		private double CalculateBGTrackingFrequencyForPeriod(List<Client.Entities.Event.cEventBg> pcolPeriod)
		{
			// Keys are calendar dates taken in UTC through InUtc(), so each day ends at midnight
			// UTC.
			Dictionary<NodaTime.LocalDate, long> lcolReadings = new Dictionary<NodaTime.LocalDate, long>();
			foreach (Client.Entities.Event.cEvent loActualEvent in pcolPeriod)
			{
				if (!lcolReadings.ContainsKey(loActualEvent.EventDateTime.InUtc().LocalDateTime.Date))
				{
					lcolReadings.Add(loActualEvent.EventDateTime.InUtc().LocalDateTime.Date, 0);
				}
				lcolReadings[loActualEvent.EventDateTime.InUtc().LocalDateTime.Date]++;
			}
			// The divisor is the number of dates that have readings, not the length of the period;
			// e.g. 6 readings on one date and 3 on another give 9 / 2 = 4.5, and days without
			// readings do not lower it.
			return Math.Round(Convert.ToDouble(lcolReadings.Values.Sum()) / Convert.ToDouble(lcolReadings.Values.Count), 1);
		}

		/// <summary>
		/// The first test rates a frequency above the Poor upper limit as Poor before any grade is
		/// tried. The remaining limits run from Excellent down with a strict greater-than; e.g.
		/// with sample limits Poor 12, Excellent 6, Good 4 and Satisfactory 2, a frequency of 4.0
		/// is Satisfactory and 13 is Poor.
		/// </summary>
		private eDiabetesIndicatorStatus GetIndicatorForPeriod(double pdFrequency)
		{
			if (pdFrequency > this.moOptions.Patient.PatientProfile.FrequencyBgPoorGreaterThan)
			{
				return eDiabetesIndicatorStatus.Poor;
			}
			if (pdFrequency > this.moOptions.Patient.PatientProfile.FrequencyBgExcellentGreaterThan)
			{
				return eDiabetesIndicatorStatus.Excellent;
			}
			if (pdFrequency > this.moOptions.Patient.PatientProfile.FrequencyBgGoodGreaterThan)
			{
				return eDiabetesIndicatorStatus.Good;
			}
			if (pdFrequency > this.moOptions.Patient.PatientProfile.FrequencyBgSatisfactoryGreaterThan)
			{
				return eDiabetesIndicatorStatus.Satisfactory;
			}
			return eDiabetesIndicatorStatus.Poor;
		}

		/// <summary>
		/// On success, writes the change and status sentences; otherwise, writes only the failure
		/// text.
		/// </summary>
		private void FillTextFields(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			if (this.mbFlagAssessmentSuccessful)
			{
				if (poCultInfo != null && poLanguageManager != null)
				{
					this.mtIndicatorChange = GetIndicatorChangeSummary(poCultInfo, poLanguageManager);
					this.mtIndicatorStatus = String.Format(poLanguageManager.GetString("BgTrackingFrequencyLevelIs", poCultInfo), meIndicatorStatus.GetTranslation(poCultInfo, poLanguageManager));

				}
				else
				{
					this.mtIndicatorChange = GetIndicatorChangeSummary();
					this.mtIndicatorStatus = String.Format(MylifeTranslationDesigner.GetString("BgTrackingFrequencyLevelIs"), meIndicatorStatus.GetTranslation());
				}
			}
			else
			{
				if (poCultInfo != null && poLanguageManager != null)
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
		/// Worsened and Improved fill the template with the past and then the current frequency as
		/// bare decimals, with no unit; NoChange uses a fixed sentence.
		/// </summary>
		private string GetIndicatorChangeSummary(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			bool lbLanguageArguments = poCultInfo != null && poLanguageManager != null;

			// Every case assigns a value or throws, so this placeholder is never returned.
			string gResult = "To be translated";
			switch (this.meIndicatorChange)
			{
				// FillTextFields calls this only after success, where the current grade is one of
				// the four, so the change is never Unknown here.
				case eDiabetesIndicatorChange.Unknown:
					throw new ArgumentOutOfRangeException();
				case eDiabetesIndicatorChange.Worsened:
					if (lbLanguageArguments)
					{
						gResult = String.Format(poLanguageManager.GetString("BgTrackingStatusWorsened", poCultInfo), mdIndicatorPastValue, mdIndicatorCurrentValue);
					}
					else
					{
						gResult = String.Format(MylifeTranslationDesigner.GetString("BgTrackingStatusWorsened"), mdIndicatorPastValue, mdIndicatorCurrentValue);
					}
					break;
				case eDiabetesIndicatorChange.Improved:
					if (lbLanguageArguments)
					{
						gResult = String.Format(poLanguageManager.GetString("BgTrackingStatusImproved", poCultInfo), mdIndicatorPastValue, mdIndicatorCurrentValue);
					}
					else
					{
						gResult = String.Format(MylifeTranslationDesigner.GetString("BgTrackingStatusImproved"), mdIndicatorPastValue, mdIndicatorCurrentValue);
					}
					break;
				case eDiabetesIndicatorChange.NoChange:
					if (lbLanguageArguments)
					{
						gResult = poLanguageManager.GetString("BgTrackingStatusNoChange", poCultInfo);
					}
					else
					{
						gResult = MylifeTranslationDesigner.GetString("BgTrackingStatusNoChange");
					}
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return gResult;
		}

		#endregion
	}
}
