/*
 * Event for a temporary basal change, holding a percent, a duration in minutes and a ValueInUh
 * amount. The value and the unit both use the percent when it is positive and fall back to
 * ValueInUh otherwise.
 */
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
	public class cEventBasalProfileTemp : cEvent
	{
		private decimal mdPercent;
		private decimal mdMinutes;
		private decimal mdValueInUh;

		public decimal Percent { get { return mdPercent; } }
		public decimal Minutes { get { return mdMinutes; } }
		public decimal ValueInUh { get { return mdValueInUh; } }

		public cEventBasalProfileTemp(decimal pdPercent, decimal pdMinutes, decimal pdValueInUh)
		{
			mdPercent = pdPercent;
			mdMinutes = pdMinutes;
			mdValueInUh = pdValueInUh;
		}

		/// <summary>
		/// Percent wins when it is positive. For example, Percent 0 and ValueInUh 1.5 give 1.5; if
		/// both are zero or less, the result is 0.
		/// </summary>
		public override decimal GetValueAsDecimal(iFormatting poFormatting)
		{
			if (Percent > 0)
				return Percent;
			else if (ValueInUh > 0)
				return ValueInUh;
			else
				return 0;
		}

		/// <summary>
		/// Makes the same choice as GetValueAsDecimal; the "0" fallback does not go through
		/// poFormatting.
		/// </summary>
		public override string GetValueAsText(iFormatting poFormatting)
		{
			if (Percent > 0)
				return poFormatting.GetFormattedDecimal(Percent);
			else if (ValueInUh > 0)
				return poFormatting.GetFormattedDecimal(ValueInUh);
			else
				return "0";
		}

		public string GetDurationWithUnit()
		{
			return string.Format(MylifeTranslationDesigner.GetString("LogbookBolusDuration"), Minutes);
		}

		/// <summary>
		/// Keeps in step with the value choice: the percent unit is used only when Percent is
		/// positive.
		/// </summary>
		public string GetUnit()
		{
			return Percent > 0 ? MylifeTranslationDesigner.GetString("UnitPercent") : MylifeTranslationDesigner.GetString("UnitsPerHour");
		}

		/// <summary>
		/// The device information is the duration text alone.
		/// </summary>
		public override string GetFormattedInformationFromDevice()
		{
			return GetDurationWithUnit();
		}
	}
}
