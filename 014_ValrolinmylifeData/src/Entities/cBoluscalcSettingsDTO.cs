using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
	/// <summary>
	/// Adds the IOB handling mode to the base settings type.
	/// </summary>
	public class cBoluscalcSettingsDTO : _1_5.cBoluscalcSettingsDTO
	{
		/// <summary>
		/// Gets or sets the IOB handling.
		/// </summary>
		/// <value>
		/// The IOB handling.
		/// </value>
		[DataMember]
		public int IOBHandlingMode { get; set; }
    }
}
