using System;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	/// <summary>
	/// Descriebs an application update.
	/// </summary>
	public class cApplicationUpdateDTO : cDataTransferObjectBase
	{
		/// <summary>
		/// Gets or sets the version.
		/// </summary>
		/// <value>
		/// The version.
		/// </value>
		[DataMember(Name = "Version")]
		public string Version { get; set; }

		/// <summary>
		/// Gets or sets the platform.
		/// </summary>
		/// <value>
		/// The platform.
		/// </value>
		[DataMember(Name = "Platform")]
		public Int32 Platform { get; set; }

		/// <summary>
		/// Gets or sets the severity.
		/// </summary>
		/// <value>
		/// The severity.
		/// </value>
		[DataMember(Name = "Severity")]
		public Int32 Severity { get; set; }

		/// <summary>
		/// Gets or sets the info text.
		/// </summary>
		/// <value>
		/// The info text.
		/// </value>
		[DataMember(Name = "InfoText")]
		public String InfoText { get; set; }

		/// <summary>
		/// Gets or sets the install URL.
		/// </summary>
		/// <value>
		/// The install URL.
		/// </value>
		[DataMember(Name = "InstallURL")]
		public Uri InstallURL { get; set; }
	}
}
