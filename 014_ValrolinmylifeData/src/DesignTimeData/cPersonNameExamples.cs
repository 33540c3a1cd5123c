/*
 * Three fixed arrays of six names each: female first names, male first names and surnames, the
 * surnames kept apart from either sex.
 */
namespace Valrolin.mylife.Data.DesignTimeData
{
	/// <summary>
	/// Example names for generated demo patients.
	/// </summary>
	public static class cPersonNameExamples
	{
		public static readonly string[] FirstNamesFemale = { "Anna", "Laura", "Maria", "Sophie", "Julia", "Emma" };

		public static readonly string[] FirstNamesMale = { "Lukas", "Paul", "Jonas", "David", "Felix", "Thomas" };

		public static readonly string[] SecondNames = { "Muster", "Berger", "Keller", "Weber", "Fischer", "Wagner" };
	}
}
