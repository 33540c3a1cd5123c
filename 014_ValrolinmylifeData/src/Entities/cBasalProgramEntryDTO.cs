using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
	/// <summary>
	/// One row of a basal program: a start time given as hour and minute, with the rate kept as
	/// text.
	/// </summary>
	public class cBasalProgramEntryDTO
	{
	    /// <summary>
	    /// HOUR
	    /// </summary>
	    private int miHour;

		/// <summary>
		///	MINUTE
		/// </summary>
		private int miMinute;

		/// <summary>
		///	BASAL_RATE_UNITS_PER_HOUR
		/// </summary>
		private string mtBasalRateUnitsPerHour;

		/// <summary>
		/// Gets or sets the hour.
		/// </summary>
		/// <value>
		/// The hour.
		/// </value>
		[DataMember(Name = "Hour")]
		public int Hour
		{
			set { this.miHour = value; }
			get { return this.miHour; }
		}

		/// <summary>
		/// Gets or sets the minute.
		/// </summary>
		/// <value>
		/// The minute.
		/// </value>
		[DataMember(Name = "Minute")]
		public int Minute
		{
			set { this.miMinute = value; }
			get { return this.miMinute; }
		}

		/// <summary>
		/// Gets or sets the basal rate units per hour.
		/// </summary>
		/// <value>
		/// The basal rate units per hour.
		/// </value>
		[DataMember(Name = "BasalRateUnitsPerHour")]
		public string BasalRateUnitsPerHour
		{
			set { this.mtBasalRateUnitsPerHour = value; }
			get { return this.mtBasalRateUnitsPerHour; }
		}
	    /// <summary>
	    /// Objectses the are equal.
	    /// </summary>
	    /// <param name="poEntry1">The po entry1.</param>
	    /// <param name="poEntry2">The po entry2.</param>
	    /// <returns></returns>
	    public static bool ObjectsAreEqual(cBasalProgramEntryDTO poEntry1, cBasalProgramEntryDTO poEntry2)
		{
			// Do nothing if they are references to the same object.
			if (poEntry1 == poEntry2)
			{
				return true;
			}

			// Return a value indicating difference if one of them is null.
			if ((poEntry1 == null) || (poEntry2 == null))
			{
				return false;
			}

			// Do a comparison of each value.
			return (poEntry1.BasalRateUnitsPerHour == poEntry2.BasalRateUnitsPerHour) &&
				   (poEntry1.Hour == poEntry2.Hour) &&
				   (poEntry1.Minute == poEntry2.Minute);
		}
	}
}
