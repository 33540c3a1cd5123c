using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.EntitiesWS
{
	/// <summary>
	/// Unlike its siblings this contract has no base class. It names a language and the URL of its
	/// resources.
	/// </summary>
	public class cLanguagePackDTO
	{
		/// <summary>
		/// Gets or sets the language.
		/// </summary>
		/// <value>
		/// The language.
		/// </value>
		[DataMember(Name = "Language")]
		public string Language { get; set; }

		/// <summary>
		/// Gets or sets the resource URL.
		/// </summary>
		/// <value>
		/// The resource URL.
		/// </value>
		[DataMember(Name = "ResourceUrl")]
		public string ResourceUrl { get; set; }
	}
}
