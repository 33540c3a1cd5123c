/*
 * Grades the patient's average blood glucose in the current and previous periods and describes how
 * that grade changed. A public CalculateIndicator overload stores the options and the indicator
 * name, then runs EvaluateIndicator. EvaluateIndicator checks that both periods hold readings,
 * averages them in mg/dL, grades each average against the patient profile thresholds, derives the
 * change and fills the texts. The steps pass results through instance fields, so they must run in
 * that order, and an instance reports only the outcome of its latest call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Report.SuccessReport
{
	public class cAvgBGReadings
  {
		#region Methods
		/// <summary>
		/// Localized path: the name is read from poLanguageManager for poCultInfo, and the same
		/// pair is handed on so the later texts use it too.
		/// </summary>
		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions, CultureInfo poCultInfo, ResourceManager poLanguageManager)
		{
			// This must be set before EvaluateIndicator, which reads both reading lists, the
			// patient profile and the preferred unit from it.
			moOptions = pCalculationOptions;
			mtIndicatorName = poLanguageManager.GetString("AvBloodGlucoseReading", poCultInfo);
			EvaluateIndicator(poCultInfo, poLanguageManager);
			// Only the name, the change, its sentence, the success flag and the failure text go
			// into the result; the status sentence and the numeric values stay in fields.
			return new sDiabetesIndicator(mtIndicatorName,
																		this.meIndicatorChange,
																		this.mtIndicatorChange,
																		this.mbFlagAssessmentSuccessful,
																		mtFailedCalculationSummary);
		}

		public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions)
		{
			moOptions = pCalculationOptions;
			mtIndicatorName = MylifeTranslationDesigner.GetString("AvBloodGlucoseReading");
			EvaluateIndicator();
			return new sDiabetesIndicator(mtIndicatorName,
																		this.meIndicatorChange,
																		this.mtIndicatorChange,
																		this.mbFlagAssessmentSuccessful,
																		mtFailedCalculationSummary);
		}

    /// <summary>
    /// Runs only after EvaluateIndicator has confirmed that each period holds at least one reading;
    /// Average throws on an empty sequence.
    /// </summary>
    private void CalculateIndicator()
    {
      // Averages stay in mg/dL because GetStatus compares them with the profile thresholds read as
      // AsMgDl.
      decimal mCurrentAvgBG = moOptions.CurrentBG.Average((x) => x.Value.AsMgDl);
      decimal mPreviousAvgBG = moOptions.PreviousBG.Average((x) => x.Value.AsMgDl);
      eDiabetesIndicatorStatus lePresentIndicator = this.GetStatus(mCurrentAvgBG);
      eDiabetesIndicatorStatus lePreviousIndicator = this.GetStatus(mPreviousAvgBG);
      this.meIndicatorChange = this.GetStatusChange(lePresentIndicator, lePreviousIndicator);
      switch (this.meIndicatorChange)
      {
        case eDiabetesIndicatorChange.Worsened:
          // Conversion to the preferred unit happens only after grading, so these values serve the
          // change sentence while grading stays in mg/dL.
          mdIndicatorPastValue = sBloodGlucose.FromMgDl(mPreviousAvgBG).InUnits(this.moOptions.PreferredBloodGlucoseUni);
          mdIndicatorCurrentValue = sBloodGlucose.FromMgDl(mCurrentAvgBG).InUnits(this.moOptions.PreferredBloodGlucoseUni);
          this.meIndicatorStatus = lePresentIndicator;
          return;
        case eDiabetesIndicatorChange.NoChange:
          // With no change, both stored values are the current average; the no-change sentence
          // prints neither.
          mdIndicatorPastValue = sBloodGlucose.FromMgDl(mCurrentAvgBG).InUnits(this.moOptions.PreferredBloodGlucoseUni);
          mdIndicatorCurrentValue = mdIndicatorPastValue;
          this.meIndicatorStatus = lePresentIndicator;
          return;
        case eDiabetesIndicatorChange.Improved:
          mdIndicatorPastValue = sBloodGlucose.FromMgDl(mPreviousAvgBG).InUnits(this.moOptions.PreferredBloodGlucoseUni);
          mdIndicatorCurrentValue = sBloodGlucose.FromMgDl(mCurrentAvgBG).InUnits(this.moOptions.PreferredBloodGlucoseUni);
          this.meIndicatorStatus = lePresentIndicator;
          return;
        default:
          throw new NotImplementedException();
        case eDiabetesIndicatorChange.Unknown:
          return;
      }
    }

		/// <summary>
		/// Thresholds are tested from best to worst with a strict less-than, so a value equal to a
		/// limit drops a grade; e.g. with sample limits 120, 160 and 200 mg/dL, an average of 160
		/// is Satisfactory and one of 200 is Poor.
		/// </summary>
		private eDiabetesIndicatorStatus GetStatus(decimal pdBGinMGDL)
		{
			if (pdBGinMGDL < this.moOptions.Patient.PatientProfile.AvBloodGlucoseReadingExcellentSmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Excellent;
			}
			if (pdBGinMGDL < this.moOptions.Patient.PatientProfile.AvBloodGlucoseReadingGoodSmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Good;
			}
			if (pdBGinMGDL < this.moOptions.Patient.PatientProfile.AvBloodGlucoseReadingSatisfactorySmallerThan.AsMgDl)
			{
				return eDiabetesIndicatorStatus.Satisfactory;
			}
			return eDiabetesIndicatorStatus.Poor;
		}

		/// <summary>
		/// Ranks Excellent &gt; Good &gt; Satisfactory &gt; Poor: the same grade gives NoChange, a
		/// better current grade Improved and a worse one Worsened; e.g. previous Poor and current
		/// Good gives Improved. A previous status outside the four grades falls to each branch's
		/// last return, and Unknown is returned only when the current status is not one of the four
		/// grades.
		/// </summary>
		private eDiabetesIndicatorChange GetStatusChange(eDiabetesIndicatorStatus peCurrentStatus, eDiabetesIndicatorStatus pePreviousStatus)
		{
			if (peCurrentStatus == eDiabetesIndicatorStatus.Excellent)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Excellent)
				{
					return eDiabetesIndicatorChange.NoChange;
				}
				return eDiabetesIndicatorChange.Improved;
			}
			else if (peCurrentStatus == eDiabetesIndicatorStatus.Good)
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
			} else if (peCurrentStatus == eDiabetesIndicatorStatus.Satisfactory)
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
			else if (peCurrentStatus == eDiabetesIndicatorStatus.Poor)
			{
				if (pePreviousStatus == eDiabetesIndicatorStatus.Poor)
				{
					return eDiabetesIndicatorChange.NoChange;
				}
				return eDiabetesIndicatorChange.Worsened;
			}
			return eDiabetesIndicatorChange.Unknown;
		}

		private void EvaluateIndicator(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			bool lbLanguageArguments = poCultInfo != null && poLanguageManager != null;
			// Each period needs at least one reading; with fewer, no averages are computed and the
			// change and status become Unknown.
			if (1 <= this.moOptions.CurrentBG.Count
				 && 1 <= this.moOptions.PreviousBG.Count)
			{
				this.mbFlagAssessmentSuccessful = true;
			}
			else
			{
				this.mbFlagAssessmentSuccessful = false;
			}
			   
			if (mbFlagAssessmentSuccessful)
			{
				if (lbLanguageArguments)
				{
					// Averages, grades and change do not depend on language, so the same
					// calculation runs on either path.
					CalculateIndicator();
				}
				else
				{
					CalculateIndicator();
				}
			}
			else
			{
				this.meIndicatorChange = eDiabetesIndicatorChange.Unknown;
				this.meIndicatorStatus = eDiabetesIndicatorStatus.Unknown;
			}

			// Texts come after the calculation because they read the change, the status and the
			// converted values set above.
			if (lbLanguageArguments)
			{
				FillTextFields(poCultInfo, poLanguageManager);
			}
			else
			{
				FillTextFields();
			}
		}

		/// <summary>
		/// On success, writes the change and status sentences; on failure, writes only the failure
		/// text and leaves mtIndicatorChange as it was, which is empty for a new instance.
		/// </summary>
		private void FillTextFields(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			bool lbLanguageArguments = poCultInfo != null && poLanguageManager != null;
			if (mbFlagAssessmentSuccessful)
			{
				if (lbLanguageArguments)
				{
					this.mtIndicatorChange = GetStandardDeviationSummary(poCultInfo, poLanguageManager);
					this.mtIndicatorStatus = String.Format(poLanguageManager.GetString("AvgBloodGlucoseValueTrendLevelIs", poCultInfo), meIndicatorStatus.GetTranslation(poCultInfo, poLanguageManager));

				}
				else
				{
					this.mtIndicatorChange = GetStandardDeviationSummary();
					this.mtIndicatorStatus = String.Format(MylifeTranslationDesigner.GetString("AvgBloodGlucoseValueTrendLevelIs"), meIndicatorStatus.GetTranslation());
				}
			}
			else
			{
				if (lbLanguageArguments)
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
		/// Worsened and Improved fill the template with the past value and then the current value,
		/// each followed by a space and the unit label; NoChange uses a fixed sentence. It is
		/// called only after a successful assessment, where the change cannot be Unknown, so the
		/// throwing default is not reached from FillTextFields.
		/// </summary>
		private string GetStandardDeviationSummary(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
		{
			bool lbLanguageArguments = poCultInfo != null && poLanguageManager != null;

			string lsBGUnit = this.moOptions.PreferredBloodGlucoseUni.GetTranslation();

			string gResult;
			if (lbLanguageArguments)
			{
				switch (this.meIndicatorChange)
				{
					case eDiabetesIndicatorChange.Worsened:
						gResult = String.Format(poLanguageManager.GetString("AvgBloodGlucoseValueTrendWorsend", poCultInfo), this.mdIndicatorPastValue.ToString() + " " + lsBGUnit, this.mdIndicatorCurrentValue.ToString() + " " + lsBGUnit);
						break;
					case eDiabetesIndicatorChange.NoChange:
						gResult = poLanguageManager.GetString("AvgBloodGlucoseValueTrendNoChange", poCultInfo);
						break;
					case eDiabetesIndicatorChange.Improved:
						gResult = String.Format(poLanguageManager.GetString("AvgBloodGlucoseValueTrendImproved", poCultInfo), this.mdIndicatorPastValue.ToString() + " " + lsBGUnit, this.mdIndicatorCurrentValue.ToString() + " " + lsBGUnit);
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
						gResult = String.Format(MylifeTranslationDesigner.GetString("AvgBloodGlucoseValueTrendWorsend"), this.mdIndicatorPastValue.ToString() + " " + lsBGUnit, this.mdIndicatorCurrentValue.ToString() + " " + lsBGUnit);
						break;
					case eDiabetesIndicatorChange.NoChange:
						gResult = MylifeTranslationDesigner.GetString("AvgBloodGlucoseValueTrendNoChange");
						break;
					case eDiabetesIndicatorChange.Improved:
						gResult = String.Format(MylifeTranslationDesigner.GetString("AvgBloodGlucoseValueTrendImproved"), this.mdIndicatorPastValue.ToString() + " " + lsBGUnit, this.mdIndicatorCurrentValue.ToString() + " " + lsBGUnit);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			
			return gResult;
		}
		#endregion

		#region Constructors
		public cAvgBGReadings()
		{

		}
		#endregion

		#region Fields
		/// <summary>
		/// Set by EvaluateIndicator; it decides whether values or the failure text are produced.
		/// </summary>
		private bool mbFlagAssessmentSuccessful;
		private decimal mdIndicatorValue;
		private eDiabetesIndicatorChange meIndicatorChange;
		private eDiabetesIndicatorStatus meIndicatorStatus;
		private sReportCalculationOptions moOptions;
		private string mtFailedCalculationSummary = string.Empty;
		private string mtIndicatorChange = string.Empty;
		private string mtIndicatorName = "To be translated";
		private string mtIndicatorStatus = string.Empty;
		/// <summary>
		/// Averages in the preferred unit for the change sentence; left untouched after a failed
		/// assessment.
		/// </summary>
		private decimal mdIndicatorCurrentValue;
		private decimal mdIndicatorPastValue;
    private const int MINIMUM_BG_READINGS_REQUIRED = 1;
		#endregion

	}
}
