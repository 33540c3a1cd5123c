/*
 * Turns a patient profile's glucose thresholds and daily time windows into display text. Every
 * glucose value, the standard deviation limits included, goes through the same conversion into the
 * display unit fixed at construction. Every time window is formatted from its From and To values
 * by the formatting service. Nothing is cached and nothing is notified: each get reads the profile
 * again, so changes to the profile show on the next read.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;


namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
	public class cPatientProfilePresenter
	{
		/// <summary>
		/// Unit used for all glucose texts for the presenter's whole lifetime; showing another unit
		/// needs a new presenter.
		/// </summary>
		private readonly eBloodGlucoseUnit meBgDisplayUnit;
		private readonly iFormatting moFormattingService;
		private readonly cPatientProfile moPatientProfile;


		public cPatientProfilePresenter(cPatientProfile poPatientProfile, iFormatting poFormattingService, eBloodGlucoseUnit peBloodGlucoseDisplayUnit)
		{
			moPatientProfile = poPatientProfile;
			moFormattingService = poFormattingService;
			meBgDisplayUnit = peBloodGlucoseDisplayUnit;
		}

		public string AvBloodGlucoseReadingExcellentSmallerThan
		{
			get
			{
				// The six average and standard deviation limits below, and the hyper and hypo
				// limits, all use this same conversion with the display unit.
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.AvBloodGlucoseReadingExcellentSmallerThan, meBgDisplayUnit);
			}
		}

		public string AvBloodGlucoseReadingGoodSmallerThan
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.AvBloodGlucoseReadingGoodSmallerThan, meBgDisplayUnit);
			}
		}

		public string AvBloodGlucoseReadingSatisfactorySmallerThan
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.AvBloodGlucoseReadingSatisfactorySmallerThan, meBgDisplayUnit);
			}
		}

		public string StandardDeviationExcellentSmallerThan
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.StandardDeviationExcellentSmallerThan, meBgDisplayUnit);
			}
		}

		public string StandardDeviationGoodSmallerThan
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.StandardDeviationGoodSmallerThan, meBgDisplayUnit);
			}
		}

		public string StandardDeviationSatisfactorySmallerThan
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.StandardDeviationSatisfactorySmallerThan, meBgDisplayUnit);
			}
		}

		public string GlucoseHyper
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.GlucoseHyper, meBgDisplayUnit);
			}
		}

		public string GlucoseHypo
		{
			get
			{
				return sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.GlucoseHypo, meBgDisplayUnit);
			}
		}

		public string GlucoseRangeLowerToUpper
		{
			get
			{
				// Both bounds are converted separately and joined as lower, " - ", upper.
				string tLower = sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.GlucoseTargetLower, meBgDisplayUnit);
				string tUpper = sBloodGlucoseExtensions.GetAsTextInUnits(moPatientProfile.GlucoseTargetUpper, meBgDisplayUnit);
				return tLower + " - " + tUpper;
			}
		}

		public cPatientProfile PatientProfile
		{
			get
			{
				return moPatientProfile;
			}
		}

    #region Range-strings
    public string NightTimeRange
    {
      get
      {
        // Each range property passes the From and To pair of one day segment to the same
        // formatter; the order of the pair decides the order in the text.
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.NightTimeRangeFrom, moPatientProfile.NightTimeRangeTo);
      }
    }

    public string BeforeBreakfastTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.BeforeBreakfastTimeRangeFrom, moPatientProfile.BeforeBreakfastTimeRangeTo);
      }
    }

    public string AfterBreakfastTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.AfterBreakfastTimeRangeFrom, moPatientProfile.AfterBreakfastTimeRangeTo);
      }
    }

    public string BeforeLunchTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.BeforeLunchTimeRangeFrom, moPatientProfile.BeforeLunchTimeRangeTo);
      }
    }

    public string AfterLunchTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.AfterLunchTimeRangeFrom, moPatientProfile.AfterLunchTimeRangeTo);
      }
    }

    public string BeforeDinnerTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.BeforeDinnerTimeRangeFrom, moPatientProfile.BeforeDinnerTimeRangeTo);
      }
    }

    public string AfterDinnerTimeRange
    {
      get
      {
        return moFormattingService.GetFormattedTimeRange(moPatientProfile.AfterDinnerTimeRangeFrom, moPatientProfile.AfterDinnerTimeRangeTo);
      }
    }
    #endregion

  }
}
