using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
	/// <summary>
	/// One carbohydrate ratio in force between two times of day, with the times stored as ticks
	/// like the correction factor DTO. A null Id is allowed, which can mean a row with no key yet.
	/// </summary>
	public class cBoluscalcSettingsICRatioDTO : cDataTransferObjectBase
	{
		/// <summary>
		/// Gets or sets the bolus Calc settings Id.
		/// </summary>
		/// <value>
		/// The bolus Calc settings Id.
		/// </value>
		[DataMember]
		public int? Id { get; set; }

		/// <summary>
		/// Gets or sets the bolus calc settings ICRatio ID.
		/// </summary>
		/// <value>
		/// The bolus calc settings ICRatio ID.
		/// </value>
		[DataMember]
		public int BolusCalcSettingsId { get; set; }

		/// <summary>
		/// Gets or sets the ICRatio.
		/// </summary>
		/// <value>
		/// The ICRatio.
		/// </value>
		[DataMember]
		public decimal ICRatioValueInGCarbs { get; set; }

		/// <summary>
		/// Gets or sets the ICRatio start time.
		/// </summary>
		/// <value>
		/// The ICRatio start time.
		/// </value>
		[DataMember]
		public long ICRatioStartTimeAsTicks { get; set; }

		/// <summary>
		/// Gets or sets the ICRatio end time.
		/// </summary>
		/// <value>
		/// The ICRatio end time.
		/// </value>
		[DataMember]
		public long ICRatioEndTimeAsTicks { get; set; }
    }
}
