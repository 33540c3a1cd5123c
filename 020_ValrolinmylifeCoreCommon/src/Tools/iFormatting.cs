/*
 * Contract for turning numbers, units, patient data, dates and times into display text, grouped in
 * three regions. Callers get strings back, except from the two unit conversions, which return
 * decimals.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using NodaTime;

#endregion

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Formats values for display according to the current user preferences.
    /// </summary>
    public interface iFormatting
    {
        #region Numbers and units

        string GetFormattedDecimal(decimal pdValue);

        /// <summary>
        /// Overload taking how many decimal places to show.
        /// </summary>
        string GetFormattedDecimal(decimal pdValue, int displayedDecimalPlaces);

        decimal GetBloodGlucoseInPreferredUnits(sBloodGlucose poValue);

        decimal GetNutritionInPreferredUnit(sNutrition poValue);

        #endregion

        #region Patient

        string GetPatientNameShort(string ptFirstName, string ptLastName);

        /// <summary>
        /// The birth date is nullable, so implementations must accept a patient without one.
        /// </summary>
        string GetPatientFirstNameLastNameBirthDate(string ptFirstName, string ptLastName, LocalDate? pdtDateOfBirth);

        string GetPatientLastNameFirstNameBirthDate(string ptFirstName, string ptLastName, LocalDate? pdtDateOfBirth);

        string GetPatientFullName(string ptFirstName, string ptMiddleName, string ptLastName);

        string GetPatientHeightWithUnitAbbrev(sHeight poHeight);

        string GetPatientWeightWithUnitAbbrev(sWeight poWeight);

        string GetBodyMassIndexWithAbbrev(decimal pdBodyMassIndex);

        #endregion

        #region Date and time

        List<string> AvailableDateFormats { get; }

        string GetCurrentDateFormatName();

        /// <summary>
        /// Takes a nullable date, while GetShortDayOfWeek and GetDayOfWeek require one.
        /// </summary>
        string GetShortDate(LocalDate? pdtDate);

        string GetShortDateFromDateTime(DateTime? poDateTime);

        string GetShortDateRange(LocalDate pdtPeriodStartDate, LocalDate pdtPeriodEndDate);

        string GetShortDayOfWeek(LocalDate pdtDate);

        string GetDayOfWeek(LocalDate pdtDate);

        /// <summary>
        /// ptSeparator is optional and defaults to a single space.
        /// </summary>
        string GetShortDateAndTime(LocalDateTime pdtDateTime, string ptSeparator = " ");

        /// <summary>
        /// Minutes are nullable, so a missing duration must be handled.
        /// </summary>
        string GetMinutesInHoursAndMinutes(int? piMinutes);

        string Get24H();

        string GetFormattedTime(LocalTime pdtTime);

        string GetFormattedTimeRange(LocalTime pdtTimeRangeFrom, LocalTime pdtTimeRangeTo);

        #endregion
    }
}
