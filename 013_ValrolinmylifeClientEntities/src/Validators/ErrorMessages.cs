/*
 * Localized validation messages, each fetched by its resource key through
 * MylifeTranslationDesigner. Every read repeats the lookup, and nothing is cached, so callers get
 * a fresh string on each access.
 */
using System.Text;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities.Validators
{
	public class ErrorMessages
	{
		public static string NotEmpty
		{
			get { return MylifeTranslationDesigner.GetString("NotEmptyValidation"); }
		}
		
		public static string PleaseEnterA
		{
			get { return MylifeTranslationDesigner.GetString("PleaseEnterAValidation"); }
		}

		public static string GreaterThan
		{
			get { return MylifeTranslationDesigner.GetString("GreaterThanValidation"); }
		}
		
		/// <summary>
		/// cPatientValidator takes its birthdate message from a different key, not from this
		/// property.
		/// </summary>
		public static string BirthDay
		{
			get { return MylifeTranslationDesigner.GetString("DayOfBirthValidation"); }
		}

		/// <summary>
		/// cPatientValidator uses this message for its rule against an unknown gender.
		/// </summary>
		public static string Gender
		{
			get { return MylifeTranslationDesigner.GetString("GenderValidation"); }
		}

		public static string BloodGlucoseTargetRange
		{
			get { return MylifeTranslationDesigner.GetString("BloodGlucoseTargetRangeValidation"); }
		}

		public static string BloodGlucoseTargetRangeTwisted
		{
			get { return MylifeTranslationDesigner.GetString("BloodGlucoseTargetRangeTwistedValidation"); }
		}

		public static string Hyperglycaemia
		{
			get { return MylifeTranslationDesigner.GetString("HyperglycaemiaGreaterTargetRangeValidation"); }
		}

		public static string Hypoglycaemia
		{
			get { return MylifeTranslationDesigner.GetString("HypoglycaemiaLesserTargetRangeValidation"); }
		}

		public static string TimeRanges
		{
			get { return MylifeTranslationDesigner.GetString("TimeRangesValidation"); }
		}

		public static string CheckEntry
		{
			// A generic prompt to check an entry, kept apart from the field-specific messages
			// above.
			get { return MylifeTranslationDesigner.GetString("CheckEntryValidation"); }
		}
	}
}
