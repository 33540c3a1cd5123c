/*
 * Turns values into display text following the user's preferences: dates via one of five
 * date-format strategies, times in 24-hour or AM/PM form, height, weight and glucose in the
 * preferred units, and patient headers for exports. Preferences are read once at construction and
 * cached in fields; a preference-change event from the execution context swaps in the new
 * preferences and recomputes the cached date strategy and units. Almost every date string passes
 * through GetShortDate or the strategy's long format, so switching the strategy changes them all
 * at once. Localized labels come from translation keys.
 */
#region Namespaces

using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using NodaTime;

#endregion

namespace Valrolin.mylife.Client.Services.Formatting {

	public class cDefaultFormattingService : iFormatting {

		public cDefaultFormattingService(IExecutionContext poExecutionContext) {
			moExecutionContext = poExecutionContext;
			// Subscribed before the format list and preferences are set up; the handler relies on
			// moDateFormats being populated.
			moExecutionContext.UserPreferencesChanged += OnUserPreferencesChangedEvent;

			// The user's DateFormat preference is matched by exact Name against these entries, so
			// a new format must be added here to be selectable.
			moDateFormats = new List<IDateFormattingStrategy> {
				new cDateFormatDDMMYYDot(),
				new cDateFormatDDMMYYSlash(),
				new cDateFormatMMDDYYDot(),
				new cDateFormatMMDDYYSlash(),
				new cDateFormatYYMMDDHyphen()
			};

			moUserPreferences = moExecutionContext.GetUserPreferences();
			InitializeUserPreferences();
		}


		#region iFormattingService implementation

		public string GetFormattedDecimal(decimal pdValue) {
			return pdValue.ToString();
		}

		public string GetFormattedDecimal(decimal pdValue, int piDecimalPlaces) {
			// Builds one zero per decimal place so short values are padded, for example "0.00" for
			// two places.
			string ptDecimalFormat = "0."; //prefix 0 can be hardcoded; decimals - prefill with 0 in case of missing numbers
			for (int liPlaces = 0; liPlaces < piDecimalPlaces; liPlaces++) {
				ptDecimalFormat += "0";
			}
			// Math.Round defaults to banker's rounding, so 2.345 with two places gives 2.34, and
			// 2.5 with two places prints as "2.50".
			return Math.Round(pdValue, piDecimalPlaces).ToString(ptDecimalFormat);
		}

		public string GetPatientNameShort(string ptFirstName, string ptLastName) {
			// Keeps at most the first character, so an empty first name yields ". Last"; a null
			// first name throws when Length is read.
			return $"{ptFirstName.Substring(0, Math.Min(ptFirstName.Length, 1))}. {ptLastName}";
		}

		public string GetPatientFirstNameLastNameBirthDate(string ptFirstName, string ptLastName, LocalDate? pdtDateOfBirth) {
			// The comma is added only when a birth date exists, matching GetShortDate returning
			// empty for null.
			return $"{ptFirstName} {ptLastName}{(pdtDateOfBirth == null ? string.Empty : ", ")}{GetShortDate(pdtDateOfBirth)}";
		}

		public string GetPatientLastNameFirstNameBirthDate(string ptFirstName, string ptLastName, LocalDate? pdtDateOfBirth) {
			return $"{ptLastName}, {ptFirstName}{(pdtDateOfBirth == null ? string.Empty : ", ")}{GetShortDate(pdtDateOfBirth)}";
		}

		public string GetPatientFullName(string ptFirstName, string ptMiddleName, string ptLastName) {
			// A blank middle name is dropped entirely, so no double space appears; otherwise it is
			// trimmed and followed by one space.
			var liddleName = string.IsNullOrWhiteSpace(ptMiddleName) ? "" : ptMiddleName.Trim() + " ";
			string ptPatientFullName = $"{ptFirstName} {liddleName}{ptLastName}";
			return ptPatientFullName;
		}

		public string GetPatientHeightWithUnitAbbrev(sHeight poHeight) {
			// Any unit other than METRIC gets the feet abbreviation, and likewise pounds for
			// weight below.
			string ptUnitAbbrev = moUserPreferences.PreferredHeightUnit == eHeightUnit.METRIC ? MylifeTranslationDesigner.GetString("CentimetersAbbrev") : MylifeTranslationDesigner.GetString("FeetAbbrev");
			return $"{poHeight.GetAsTextInUnits(moUserPreferences.PreferredHeightUnit)} {ptUnitAbbrev}";
		}

		public string GetPatientWeightWithUnitAbbrev(sWeight poWeight) {
			string ptUnitAbbrev = moUserPreferences.PreferredWeightUnit == eWeightUnit.METRIC ? MylifeTranslationDesigner.GetString("KilogramAbbrev") : MylifeTranslationDesigner.GetString("PoundAbbrev");
			return $"{poWeight.GetAsTextInUnits(moUserPreferences.PreferredWeightUnit)} {ptUnitAbbrev}";
		}

		public string GetBodyMassIndexWithAbbrev(decimal pdBodyMassIndex) {
			return $"{pdBodyMassIndex} {MylifeTranslationDesigner.GetString("BmiAbbrev")}";
		}

		/// <summary>
		/// Produces "period // start - end // first last , birth date // pump", leaving out each
		/// part whose value is missing.
		/// </summary>
		public string GetPatientDetailsForExport(string ptFirstName, string ptLastname, LocalDate? pdtDateOfBirth, string ptZeitraum, LocalDate? pdtStartTag, LocalDate? pdtEndTag, string ptPumpName) {
			// Logging sits in its own try block so a logging failure cannot stop the text from
			// being built.
			try {
				aLogger.LogDebug(GetType(), $" GetPatientDetailsForExport( {ptFirstName},  {ptLastname}, ? pdtDateOfBirth,  ptZeitraum, ? pdtStartTag, ? pdtEndTag, {ptPumpName}) ");
			} catch (Exception e) {
				aLogger.LogException(this, e);
			}

			var loSelecedItem = moExecutionContext.GetUserPreferences().DateFormat;
			string ptPatientDetails = ptZeitraum;
			// The range is shown only when both ends are present; one end alone is left out.
			if (pdtStartTag.HasValue && pdtEndTag.HasValue) {
				ptPatientDetails += $" // {GetShortDate(pdtStartTag)} - {GetShortDate(pdtEndTag)}";
			}
			ptPatientDetails += $" // {ptFirstName} {ptLastname}";
			// The birth date uses the strategy's long format while the range uses the short one.
			if (pdtDateOfBirth != null) {
				ptPatientDetails += $" , {moCurrentDateFormat.GetFormattedDateLong(pdtDateOfBirth.Value)}";
			}
			if (!string.IsNullOrWhiteSpace(ptPumpName)) {
				ptPatientDetails += $" // {ptPumpName}";
			}
			return ptPatientDetails;
		}

		/// <summary>
		/// Both periods are always printed, and here the birth date is separated by " // " rather
		/// than the comma used by the single-period version.
		/// </summary>
		public string GetPatientDetailsForExportPerdiods(string ptFirstName, string ptLastname, LocalDate? pdtDateOfBirth, string ptZeitraum, LocalDate pdtStartTag, LocalDate pdtEndTag,
													     LocalDate pdtStartTag2, LocalDate pdtEndTag2, string ptPumpName) {

			string ptPatientDetails = $"{ptZeitraum} // {MylifeTranslationDesigner.GetString("Period1")}: {GetShortDate(pdtStartTag)} - {GetShortDate(pdtEndTag)}" +
			$" // {MylifeTranslationDesigner.GetString("Period2")}: {GetShortDate(pdtStartTag2)} - {GetShortDate(pdtEndTag2)} // {ptFirstName} {ptLastname}";

			if (pdtDateOfBirth != null) {
				ptPatientDetails += $" // {moCurrentDateFormat.GetFormattedDateLong(pdtDateOfBirth.Value)}";
			}
			if (!string.IsNullOrWhiteSpace(ptPumpName)) {
				ptPatientDetails += $" // {ptPumpName}";
			}
			return ptPatientDetails;
		}

		public string GetPatientDetailsForExportPumpSettings(string ptFirstName, string ptLastname, LocalDate? pdtDateOfBirth, string ptUploadTime, string ptPumpName, string ptDeviceSerialNumber) {
			var loStrBldr = new System.Text.StringBuilder();
			loStrBldr.Append(ptPumpName);
			loStrBldr.Append(" ");
			loStrBldr.Append(ptDeviceSerialNumber);
			loStrBldr.Append(" // ");
			// The translated text is a format string; the upload time fills its first placeholder
			// as given, without date formatting.
			loStrBldr.Append(string.Format(MylifeTranslationDesigner.GetString("DeviceReadOutDate"), ptUploadTime));
			loStrBldr.Append(" // ");
			loStrBldr.Append(ptFirstName + " " + ptLastname);
			if (pdtDateOfBirth != null) {
				loStrBldr.Append(" // " + moCurrentDateFormat.GetFormattedDateLong(pdtDateOfBirth.Value));
			}

			return loStrBldr.ToString();
		}

		/// <summary>
		/// The single path for short dates: null becomes an empty string, anything else goes
		/// through the current strategy.
		/// </summary>
		public string GetShortDate(LocalDate? pdtDate) {
			if (pdtDate == null) {
				return string.Empty;
			}
			return moCurrentDateFormat.GetFormattedDateShort(pdtDate.Value);
		}

		public string GetCurrentDateFormatName() {
			return moCurrentDateFormat.GetNameEscaped;
		}

		/// <summary>
		/// A new list on each read, in the order the strategies were registered.
		/// </summary>
		public List<string> AvailableDateFormats => moDateFormats.Select(loDateFormat => loDateFormat.Name).ToList();

		public string GetShortDateRange(LocalDate pdtPeriodStartDate, LocalDate pdtPeriodEndDate) {
			return GetShortDate(pdtPeriodStartDate) + " - " + GetShortDate(pdtPeriodEndDate);
		}

		public string GetShortDayOfWeek(LocalDate pdtDate) {
			// NodaTime numbers days Monday as 1 through Sunday as 7; any other value, such as
			// IsoDayOfWeek.None (0), falls to the default and is returned as its number.
			int liDayOfWeek = (int)pdtDate.DayOfWeek;

			switch (liDayOfWeek) {
			case (int) IsoDayOfWeek.Monday:
				return MylifeTranslationDesigner.GetString("MondayShort");
			case (int) IsoDayOfWeek.Tuesday:
				return MylifeTranslationDesigner.GetString("TuesdayShort");
			case (int) IsoDayOfWeek.Wednesday:
				return MylifeTranslationDesigner.GetString("WednesdayShort");
			case (int) IsoDayOfWeek.Thursday:
				return MylifeTranslationDesigner.GetString("ThursdayShort");
			case (int) IsoDayOfWeek.Friday:
				return MylifeTranslationDesigner.GetString("FridayShort");
			case (int) IsoDayOfWeek.Saturday:
				return MylifeTranslationDesigner.GetString("SaturdayShort");
			case (int) IsoDayOfWeek.Sunday:
				return MylifeTranslationDesigner.GetString("SundayShort");
			default:
				return liDayOfWeek.ToString();
			}
		}

		public string GetDayOfWeek(LocalDate pdtDate) {
			int liDayOfWeek = (int)pdtDate.DayOfWeek;

			switch (liDayOfWeek) {
			case (int) IsoDayOfWeek.Monday:
				return MylifeTranslationDesigner.GetString("Monday");
			case (int) IsoDayOfWeek.Tuesday:
				return MylifeTranslationDesigner.GetString("Tuesday");
			case (int) IsoDayOfWeek.Wednesday:
				return MylifeTranslationDesigner.GetString("Wednesday");
			case (int) IsoDayOfWeek.Thursday:
				return MylifeTranslationDesigner.GetString("Thursday");
			case (int) IsoDayOfWeek.Friday:
				return MylifeTranslationDesigner.GetString("Friday");
			case (int) IsoDayOfWeek.Saturday:
				return MylifeTranslationDesigner.GetString("Saturday");
			case (int) IsoDayOfWeek.Sunday:
				return MylifeTranslationDesigner.GetString("Sunday");
			default:
				return liDayOfWeek.ToString();
			}
		}

		/// <summary>
		/// A fixed pattern that ignores the user's date format preference.
		/// </summary>
		public string GetWeekdayWithDateFormatString() {
			return "ddd, yy-MM-dd";
		}

		/// <summary>
		/// The date part follows the date strategy and the time part the time format preference, so
		/// each can change on its own.
		/// </summary>
		public string GetShortDateAndTime(LocalDateTime pdtDateTime, string ptSeparator = " ") {
			return $"{GetShortDate(pdtDateTime.Date)}{ptSeparator}{GetFormattedTime(pdtDateTime.TimeOfDay)}";
		}

		public string GetMinutesInHoursAndMinutes(int? piMinutes) {
			// Zero and null both print "0" rather than "00:00"; only other values reach the padded
			// form.
			if (piMinutes == 0) {
				return "0";
			}
			if (piMinutes != null) {
				// Pads hours and minutes to two digits, so 135 minutes prints "02:15". Hours of 24
				// or more are shown as total hours.
				return string.Format("{0:D2}:{1:D2}", this.GetHours(piMinutes), this.GetRemainderMinutes(piMinutes));
			}
			return "0"; 
		}

		public string GetFormattedHour(int piHour)
		{
			return piHour.ToString("D2");
		}

		public string GetFormattedMinute(int piMinute) {
			return piMinute.ToString("D2");
		}

		/// <summary>
		/// Returns the midnight label in the user's time format: "24:00" for 24-hour, "12:00 AM"
		/// otherwise.
		/// </summary>
		public string Get24H()
		{
			if (moUserPreferences.PreferredTimeFormat == eTimeFormat.AmPm)
			{
				return "12:00 AM";
			}
			else
			{
				return  "24:00"; 
			}
		}

		public string GetFormattedTime(LocalTime pdtTime) {
			if (moUserPreferences.PreferredTimeFormat == eTimeFormat.Format24) {
				return GetFormattedTime24h(pdtTime);
			}
			// Any format other than Format24 uses AM/PM, and the leading zero is removed there
			// only: "09:05 AM" becomes "9:05 AM", while 24-hour keeps "09:05".
			return GetFormattedTimeAmPm(pdtTime).TrimStart('0');
		}

		public string GetFormattedTimeRange(LocalTime pdtTimeRangeFrom, LocalTime pdtTimeRangeTo) {
			return $"{GetFormattedTime(pdtTimeRangeFrom)} - {GetFormattedTime(pdtTimeRangeTo)}";
		}

		/// <summary>
		/// Uses the unit cached at startup and refreshed on preference change, not a fresh read.
		/// </summary>
		public decimal GetBloodGlucoseInPreferredUnits(sBloodGlucose poValue) {
			return poValue.InUnits(moCurrentBloodGlucoseUnit);
		}

		public decimal GetNutritionInPreferredUnit(sNutrition poValue) {
			return poValue.InUnits(moCurrentNutritionUnit);
		}

		public string GetShortDateFromDateTime(DateTime? poDateTime) {
			if (poDateTime == null) {
				return GetShortDate(null);
			}
			// Uses the calendar fields as they are, with no time zone conversion, and drops the
			// time of day.
			return GetShortDate(new LocalDate(poDateTime.Value.Year, poDateTime.Value.Month, poDateTime.Value.Day));
		}

		private string GetFormattedTimeAmPm(LocalTime pdtTime) {
			int liHour;
			int liMinute;
			bool lbHourIsAm;
			pdtTime.GetAmPmFormatParameters(out liHour, out liMinute, out lbHourIsAm);
			var loAmPmString = lbHourIsAm ? MylifeTranslationDesigner.GetString("TimeAM") : MylifeTranslationDesigner.GetString("TimePM");
			return $"{GetFormattedHour(liHour)}:{GetFormattedMinute(liMinute)} {loAmPmString}";
		}

		private string GetFormattedTime24h(LocalTime pdtTime) {
			return $"{GetFormattedHour(pdtTime.Hour)}:{GetFormattedMinute(pdtTime.Minute)}";
		}

		#endregion

		#region private methods

		private void InitializeUserPreferences() {
			// First throws if no strategy's Name equals the stored DateFormat, so construction and
			// preference changes need a name that matches exactly, with the same case.
			moCurrentDateFormat = moDateFormats.Where(strategy => string.CompareOrdinal(strategy.Name, moUserPreferences.DateFormat) == 0).First();
			// The units are re-read from the execution context rather than from moUserPreferences,
			// so on a change event they come from whatever the context returns at that moment.
			moCurrentBloodGlucoseUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;
			moCurrentNutritionUnit = moExecutionContext.GetUserPreferences().PreferredNutritionUnit;
		}

		private void OnUserPreferencesChangedEvent(cUserPreferences poNewUserPreferences) {
			moUserPreferences = poNewUserPreferences;

			InitializeUserPreferences();
		}

		/// <summary>
		/// Integer division gives whole hours: 135 minutes gives 2.
		/// </summary>
		private int GetHours(int? minutes) {
			if (minutes != null) {
				return minutes.Value / 60;
			}
			return 0;
		}

		/// <summary>
		/// Reads Value without a null check; its only caller checks for null first. 135 minutes
		/// leaves 15.
		/// </summary>
		private object GetRemainderMinutes(int? minutes) {
			return (minutes.Value % 60);
		}

		#endregion

		#region private fields

		/// <summary>
		/// Set only by InitializeUserPreferences; every date output depends on it.
		/// </summary>
		private IDateFormattingStrategy moCurrentDateFormat;
		private eBloodGlucoseUnit moCurrentBloodGlucoseUnit;
		private eNutritionUnit moCurrentNutritionUnit;
		private cUserPreferences moUserPreferences;
		private readonly List<IDateFormattingStrategy> moDateFormats;
		private readonly IExecutionContext moExecutionContext;

		#endregion

	}

}
