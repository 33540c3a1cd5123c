using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Data transfer object for an <see cref="Valrolin.mylife.Model.cBoluscalcSettingsEntity"/>
    /// </summary>
    public class cBoluscalcSettingsCorrectionFactorDTO : cDataTransferObjectBase
	{
		/// <summary>
		/// Gets or sets the bolus calc settings correction factor ID.
		/// </summary>
		/// <value>
		/// The bolus calc settings correction factor ID.
		/// </value>
		[DataMember]
		public int? Id { get; set; }

		/// <summary>
		/// Gets or sets the bolus calc settings correction factors ID.
		/// </summary>
		/// <value>
		/// The bolus calc settings correction factors ID.
		/// </value>
		[DataMember]
		public int BolusCalcSettingsId { get; set; }

		/// <summary>
		/// Gets or sets the correction factor.
		/// </summary>
		/// <value>
		/// The correction factor.
		/// </value>
		[DataMember]
		public decimal CorrectionFactorValueInMgPerDlPerU { get; set; }

		/// <summary>
		/// Gets or sets the correction factor start time.
		/// </summary>
		/// <value>
		/// The correction factor start time.
		/// </value>
		[DataMember]
		public long CorrectionFactorStartTimeAsTicks { get; set; }

		/// <summary>
		/// Gets or sets the correction factor end time.
		/// </summary>
		/// <value>
		/// The correction factor end time.
		/// </value>
		[DataMember]
		public long CorrectionFactorEndTimeAsTicks { get; set; }

	}
}
