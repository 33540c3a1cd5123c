using System;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// PersonalDateRange covers any span the user picks that fits no preset.
    /// </summary>
    public enum eDateRangeKind
    {
        Today,
        Yesterday,
        Last7Days,
        Last14Days,
        LastMonth,
        Last3Month,
        PersonalDateRange
    }

    /// <summary>
    /// Keeps a primary and an optional second date range, such as for comparison pages.
    /// </summary>
    public interface iUIDateSelectionService
    {
        SelectedDateServiceModel GetCurrentDateRange();

        SelectedDateServiceModel GetCurrentSecondDateRange();

        /// <summary>
        /// pbIsSecond targets the second range; the default updates the primary range.
        /// </summary>
        void UpdateDateRangeData(SelectedDateServiceModel poSelectedDate, bool pbIsSecond = false);

        eDateRangeKind GetDateRangeKind(SelectedDateServiceModel poSelectedDate);

        event EventHandler<SelectedDateServiceModel> DateSelectionChanged;

        event EventHandler<SelectedDateServiceModel> SecondDateSelectionChanged;

        /// <summary>
        /// Only the picker display should refresh; the data is unchanged.
        /// </summary>
        event EventHandler DatePickerOnlyNeedsToUpdate;

        /// <summary>
        /// Carries both ranges in one event so listeners can reload once.
        /// </summary>
        event EventHandler<SelectedDateServiceModel[]> BothRangesChanged;

        bool UpdateDateRangeKind(eDateRangeKind peDateRangeKind);

        /// <summary>
        /// The bool results report whether the range moved, such as when no earlier or later data
        /// exists.
        /// </summary>
        bool SetPreviousDateRange(bool pbSetSecond = false);
        
        bool SetNextDateRange(bool pbSetSecond = false);

        bool SetLastPossibleDate(bool pbSetSecond = false);

        void SetLatestEventDateForNewPatient(DateTime poEndDate);

        /// <summary>
        /// The second range must not overlap the primary range and should span the same number of
        /// days.
        /// </summary>
        bool IsSecondaryDateRangeNotOverlapping(SelectedDateServiceModel poSecondaryRange);

        bool HasSecondaryDateRangeSameAmountOfDatesAsPrimary(SelectedDateServiceModel poNewSecondaryRange);

        bool DateIsInCurrentRange(DateTime pdtEventDateTime);

        #region Overall
        /// <summary>
        /// Computes a range for a kind while leaving the current selection and its events
        /// untouched.
        /// </summary>
        SelectedDateServiceModel GetDateModelWithoutUpdatingService(eDateRangeKind peDateRangeKind);

        SelectedDateServiceModel GetDateModelSecondaryWithoutUpdatingService(eDateRangeKind peDateRangeKind);

        #endregion
    }
}
