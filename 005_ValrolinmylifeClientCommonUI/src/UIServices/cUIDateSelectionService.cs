using System;


namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Keeps the main date range (moRange1) and the comparison range (moRange2) in step; the
    /// comparison range is meant to end before the main range starts.
    /// </summary>
    public class cUIDateSelectionService : iUIDateSelectionService
    {
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private SelectedDateServiceModel moRange1;
        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        private SelectedDateServiceModel moRange2;

        public event EventHandler DatePickerOnlyNeedsToUpdate;

        public event EventHandler<SelectedDateServiceModel> DateSelectionChanged;

        public event EventHandler<SelectedDateServiceModel> SecondDateSelectionChanged;

        public event EventHandler<SelectedDateServiceModel[]> BothRangesChanged;

        private readonly string _exceptionDuringDataTimeConvertionMessage = "It is not possible to detect the standard start date " +
                "for a persona date range";

        /// <summary>
        /// Both ranges start as Last7Days. The main range covers today and the six days before it;
        /// the comparison range covers the seven days before that.
        /// </summary>
        public cUIDateSelectionService()
        {
            moRange1 = new SelectedDateServiceModel
            {
                DateFrom = GetStartDateFor(eDateRangeKind.Last7Days), DateTo = GetEndDateFor(eDateRangeKind.Last7Days),
                SelectedKindOfDateRange = eDateRangeKind.Last7Days
            };
            moRange2 = new SelectedDateServiceModel
            {
                DateFrom = GetStartDateForSecondary(eDateRangeKind.Last7Days),
                DateTo = GetEndDateForSecondary(eDateRangeKind.Last7Days),
                SelectedKindOfDateRange = eDateRangeKind.Last7Days
            };
        }

        public SelectedDateServiceModel GetCurrentDateRange()
        {
            // Callers get a copy, so changing the returned model does not change the service
            // state.
            return new SelectedDateServiceModel(moRange1);
        }

        public SelectedDateServiceModel GetCurrentSecondDateRange()
        {
            return new SelectedDateServiceModel(moRange2);
        }

        /// <summary>
        /// Sets the date range so that the date range begins on the latest possible day.
        /// <remarks> The begin date it calculated by taking the same amount of days as in the previous date range. </remarks>
        /// </summary>
        /// <returns><see langword="true"/>, if the conditions for setting the last possible date are own terms; otherwise <see langword="false"/>.</returns>
        /// <param name="pbSetSecond">Sets whether the first or the second timespan shall be updated. If nothing is set, the
        /// primary timespan is updated.</param>
        public bool SetLastPossibleDate(bool pbSetSecond = false)
        {
            var loDateRangeToSet = new SelectedDateServiceModel();

            if (!pbSetSecond)
            {
                // Days of the TimeSpan is whole days only, so a range from 00:00 on day 1 to
                // 23:59:59 on day 7 counts as 6 days and the new start is 6 days before today.
                var lnNewDays = moRange1.TimeSpanBetween.Days;
                loDateRangeToSet.DateTo = GetEndDateFor(eDateRangeKind.Today);
                loDateRangeToSet.DateFrom = ((DateTime) loDateRangeToSet.DateTo).AddDays(-lnNewDays).Date;
                loDateRangeToSet.SelectedKindOfDateRange = GetDateRangeKind(loDateRangeToSet);
                UpdateDateRangeData(loDateRangeToSet);
                return true;
            }

            // The second range is derived from the kind of the main range, not from the current
            // second range.
            loDateRangeToSet.DateTo = GetEndDateForSecondary(moRange1.SelectedKindOfDateRange);
            loDateRangeToSet.DateFrom = GetStartDateForSecondary(moRange1.SelectedKindOfDateRange);
            // The kind is taken from moRange2 as it is before the update.
            loDateRangeToSet.SelectedKindOfDateRange = GetDateRangeKind(moRange2);
            UpdateDateRangeData(loDateRangeToSet, true);
            return true;
        }

        /// <summary>
        /// This method updates the date range so that the range moves up by the same numbers of days as it is long.
        /// </summary>
        /// <returns><see langword="true"/> if the conditions to update the new date range are own terms; otherwise <see langword="false"/>.</returns>
        public bool SetNextDateRange(bool pbSetSecond = false)
        {
            SelectedDateServiceModel currentRange;
            var loDateRangeToSet = new SelectedDateServiceModel();

            currentRange = !pbSetSecond ? moRange1 : moRange2;

            // Today may not be set, therefore return false.
            if (currentRange.DateTo?.Date == DateTime.Today)
            {
                return false;
            }
            // If the user does set the date the whole time, he may never exceed the first date range.
            if (pbSetSecond &&
                    ((DateTime) currentRange.DateTo).AddDays(currentRange.TimeSpanBetween.Days + 1).Date >=
                    ((DateTime) moRange1.DateFrom).Date)
            {
                return false;
            }

            // If the following day exceeds today, today is subtracted again, so that the range is not into the future.
            if (((DateTime) currentRange.DateTo).Date
                .AddDays(currentRange.TimeSpanBetween.Days + 1) > DateTime.Today)
            {
                if (!pbSetSecond)
                {
                    loDateRangeToSet.DateTo = GetEndDateFor(eDateRangeKind.Today);
                    loDateRangeToSet.DateFrom = DateTime.Today.Date.AddDays(-moRange1.TimeSpanBetween.Days);
                }

                if (pbSetSecond)
                {
                    // One second before midnight on the first day of the main range, so the ranges
                    // touch but do not overlap.
                    loDateRangeToSet.DateTo = ((DateTime) moRange1.DateFrom).Date.AddSeconds(-1);

                    loDateRangeToSet.DateFrom =
                        ((DateTime) loDateRangeToSet.DateTo).AddDays(-moRange1.TimeSpanBetween.Days);
                    loDateRangeToSet.SelectedKindOfDateRange = moRange1.SelectedKindOfDateRange;
                }
            }
            else
            {
                // The range moves forward by its whole-day length plus one. For example 1 to 7
                // November (6 whole days) becomes 8 to 14 November.
                loDateRangeToSet.DateFrom = ((DateTime) currentRange.DateFrom)
                    .AddDays(currentRange.TimeSpanBetween.Days + 1);
                loDateRangeToSet.DateTo =
                    ((DateTime) currentRange.DateTo).AddDays(currentRange.TimeSpanBetween.Days + 1);

                loDateRangeToSet.SelectedKindOfDateRange = GetDateRangeKind(currentRange);
            }

            // UpdateDateRangeData throws from GetDateRangeKind when a date is null; that is
            // reported as false.
            try
            {
                UpdateDateRangeData(loDateRangeToSet, pbSetSecond);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the timespan before the current time span.
        /// <example>If the current timespan is from 01.11.2020 - 15.11.2020, it becomes from 17.10.2020 - 31.10.2020.</example>
        /// </summary>
        /// <returns><see langword="true"/>, if the conditions are met.</returns>
        public bool SetPreviousDateRange(bool pbSetSecond = false)
        {
            var currentRange = pbSetSecond ? moRange2 : moRange1;

            // The mirror of SetNextDateRange: the range moves back by its length plus one day. The
            // kind is not set here and is worked out again in UpdateDateRangeData for the main
            // range.
            var loDateRangeToSet = new SelectedDateServiceModel
            {
                DateFrom = ((DateTime) currentRange.DateFrom).AddDays(-(currentRange.TimeSpanBetween.Days + 1)),
                DateTo = ((DateTime) currentRange.DateTo).AddDays(-(currentRange.TimeSpanBetween.Days + 1))
            };

            // This can throw when DateFrom or DateTo is null; unlike SetNextDateRange, nothing
            // catches it here.
            UpdateDateRangeData(loDateRangeToSet, pbSetSecond);
            return true;
        }

        /// <summary>
        /// This method is the heart of the <see cref="cUIDateSelectionService"/>, since it does update the information,
        /// from which range the data shall be displayed. Via the <see cref="DateSelectionChanged"/> and <see cref="SecondDateSelectionChanged"/>
        /// events it ensures that all pages are notified that the new range is wanted.
        /// </summary>
        /// <param name="poSelectedDate">The new date range that shall be displayed.</param>
        /// <param name="pbIsSecond">Sets whether the second or the primary info will be updated.</param>
        public void UpdateDateRangeData(SelectedDateServiceModel poSelectedDate, bool pbIsSecond = false)
        {
            // If the second range wants to be set, no dependency must be checked.
            if (!pbIsSecond)
            {
                // The kind is found from the dates alone, so a preset such as Last7Days is
                // recognised even when the caller left the kind unset.
                var loNewDateRangeKind = GetDateRangeKind(poSelectedDate);

                // If the new range is different from the current range, update it accordingly.
                if (loNewDateRangeKind != moRange1.SelectedKindOfDateRange ||
                    moRange1.TimeSpanBetween != poSelectedDate.TimeSpanBetween)
                {
                    // If the new date range is not personal, update the other range and set it accordingly.
                    if (loNewDateRangeKind != eDateRangeKind.PersonalDateRange)
                    {
                        // moRange1 is replaced by the caller's model; for a preset kind both ranges
                        // are then recalculated and all three events are raised.
                        moRange1 = poSelectedDate;
                        moRange1.SelectedKindOfDateRange = loNewDateRangeKind;
                        UpdateDateRangeKind(loNewDateRangeKind);
                        return;
                    }

                    // Otherwise run through this code; set the user-given range and compute the other range automatically.
                    moRange1 = poSelectedDate;
                    moRange1.SelectedKindOfDateRange = loNewDateRangeKind;
                    moRange2.DateTo = GetEndDateForSecondary(loNewDateRangeKind);
                    moRange2.DateFrom = GetStartDateForSecondary(loNewDateRangeKind);

                    DateSelectionChanged?.Invoke(this, moRange1);
                    SecondDateSelectionChanged?.Invoke(this, moRange2);
                    BothRangesChanged?.Invoke(this, new[] {moRange1, moRange2});
                    return;
                }

                // If the user only wants to get data from a new timespan, set it accrodingly and return.
                moRange1 = poSelectedDate;
                moRange1.SelectedKindOfDateRange = loNewDateRangeKind;
                DateSelectionChanged?.Invoke(this, moRange1);

                // Check the other date range only if necessary.
                if (moRange2.DateTo?.Date >= moRange1.DateFrom)
                {
                    moRange2.DateTo = GetEndDateForSecondary(poSelectedDate.SelectedKindOfDateRange);
                    moRange2.DateFrom = GetStartDateForSecondary(poSelectedDate.SelectedKindOfDateRange);

                    BothRangesChanged?.Invoke(this, new[] {moRange1, moRange2});
                    SecondDateSelectionChanged?.Invoke(this, moRange2);
                }
            }
            else
            {
                // The second range is stored as given, without checking for overlap or length;
                // callers can use the IsSecondary… helpers first.
                moRange2 = poSelectedDate;
                SecondDateSelectionChanged?.Invoke(this, moRange2);
            }
        }

        /// <summary>
        /// A new date range kind can be set if needed.
        /// </summary>
        /// <param name="peDateRangeKind">The new date range kind, e.g. <see cref="eDateRangeKind.Today"/>.</param>
        /// <returns><see langword="true"/> if the new kind have been updated; otherwise <see langword="false"/>.</returns>
        public bool UpdateDateRangeKind(eDateRangeKind peDateRangeKind)
        {
            // moRange1 is changed in place, so a model stored by reference earlier changes too.
            moRange1.DateFrom = GetStartDateFor(peDateRangeKind);
            moRange1.DateTo = GetEndDateFor(peDateRangeKind);
            moRange1.SelectedKindOfDateRange = peDateRangeKind;

            moRange2.DateTo = GetEndDateForSecondary(peDateRangeKind);
            moRange2.DateFrom = GetStartDateForSecondary(peDateRangeKind);

            // Event handlers get copies, unlike UpdateDateRangeData, which passes the live models.
            DateSelectionChanged?.Invoke(this, new SelectedDateServiceModel(moRange1));
            SecondDateSelectionChanged?.Invoke(this, new SelectedDateServiceModel(moRange2));

            BothRangesChanged?.Invoke(this, new[]
            {
                new SelectedDateServiceModel(moRange1),
                new SelectedDateServiceModel(moRange2)
            });

            return true;
        }

        public void SetLatestEventDateForNewPatient(DateTime poEndDate)
        {
            moRange1.DateTo = poEndDate;
            // Seven calendar days: the end date and the six days before it, starting at midnight.
            moRange1.DateFrom = (poEndDate.Date).AddDays(-6);
            moRange1.SelectedKindOfDateRange = GetDateRangeKind(moRange1);

            // The comparison range ends at the time of poEndDate on the day before the main range
            // starts.
            moRange2.DateTo = (((DateTime) moRange1.DateFrom).AddDays(-1).Add(poEndDate.TimeOfDay));
            // The comparison range starts at midnight 7 days before the main range starts.
            moRange2.DateFrom = ((DateTime) moRange1.DateFrom).AddDays(-7);

            // Only the date picker is told; the DateSelectionChanged and BothRangesChanged events
            // are not raised.
            DatePickerOnlyNeedsToUpdate?.Invoke(this, null);
        }

        /// <summary>
        /// Gets the date range kind via the value of the two date times of <see cref="SelectedDateServiceModel"/>.
        /// </summary>
        /// <param name="poSelectedDate">The model holding the two date times.</param>
        /// <returns>The date range kind, representing the two dates; if no range kind is possible because custom dates
        /// are set, <see cref="eDateRangeKind.PersonalDateRange"/> is returned.</returns>
        public eDateRangeKind GetDateRangeKind(SelectedDateServiceModel poSelectedDate)
        {
            
            if (!poSelectedDate.DateFrom.HasValue || !poSelectedDate.DateTo.HasValue)
            {
                throw new ArgumentException("The date times may not be null in GetDateRangeKind");
            }

            if (poSelectedDate.DateTo.Value.Date == GetStartDateFor(eDateRangeKind.Yesterday))
            {
                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.Yesterday))
                {
                    return eDateRangeKind.Yesterday;
                }

                return eDateRangeKind.PersonalDateRange;
            }

            if (poSelectedDate.DateTo.Value.Date == GetStartDateFor(eDateRangeKind.Today))
            {
                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.Today))
                {
                    return eDateRangeKind.Today;
                }

                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.Last7Days))
                {
                    return eDateRangeKind.Last7Days;
                }

                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.Last14Days))
                {
                    return eDateRangeKind.Last14Days;
                }

                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.LastMonth))
                {
                    return eDateRangeKind.LastMonth;
                }

                if (poSelectedDate.DateFrom.Value.Date == GetStartDateFor(eDateRangeKind.Last3Month))
                {
                    return eDateRangeKind.Last3Month;
                }

                return eDateRangeKind.PersonalDateRange;
            }

            return eDateRangeKind.PersonalDateRange;
        }

        
        /// <summary>
        /// Gets the date, when the first date range shals start, depending on the <see cref="eDateRangeKind"/>.
        /// </summary>
        /// <param name="peKindOfRange">The date range kind, e.g. <see cref="eDateRangeKind.Last7Days"/>.</param>
        /// <returns></returns>
        private DateTime GetStartDateFor(eDateRangeKind peKindOfRange)
        {
            return peKindOfRange switch
            {
                eDateRangeKind.Today => DateTime.Today,
                eDateRangeKind.Yesterday => DateTime.Today.AddDays(-1),
                eDateRangeKind.Last7Days => DateTime.Today.AddDays(-6),
                eDateRangeKind.Last14Days => DateTime.Today.AddDays(-13),
                eDateRangeKind.LastMonth => DateTime.Today.AddMonths(-1),
                eDateRangeKind.Last3Month => DateTime.Today.AddMonths(-3),
                _ => throw new ArgumentException(_exceptionDuringDataTimeConvertionMessage),
            };
        }


        /// <summary>
        /// Gets the start date for the second date range depending on the <see cref="eDateRangeKind"/> of the first one.
        /// </summary>
        /// <param name="peKindOfRange"></param>
        /// <returns></returns>
        private DateTime GetStartDateForSecondary(eDateRangeKind peKindOfRange)
        {
            return peKindOfRange switch
            {
                eDateRangeKind.Today => DateTime.Today.AddDays(-1),
                eDateRangeKind.Yesterday => DateTime.Today.AddDays(-2),
                eDateRangeKind.Last7Days => DateTime.Today.AddDays(-13),
                eDateRangeKind.Last14Days => DateTime.Today.AddDays(-27),
                eDateRangeKind.LastMonth => DateTime.Today.AddMonths(-2),
                eDateRangeKind.Last3Month => DateTime.Today.AddMonths(-6),
                _ => ((DateTime) moRange1.DateFrom).AddDays(-moRange1.TimeSpanBetween.Days - 1),
            };
        }

        /// <summary>
        /// Gets the date where the first range ends depending on the <see cref="eDateRangeKind"/>.
        /// </summary>
        /// <param name="peKindOfRange">The date range kind, e.g. <see cref="eDateRangeKind.Last7Days"/>.</param>
        /// <returns></returns>
        private DateTime GetEndDateFor(eDateRangeKind peKindOfRange)
        {
            return peKindOfRange switch
            {
                eDateRangeKind.Yesterday => DateTime.Today.AddSeconds(-1),
                eDateRangeKind.PersonalDateRange =>
                throw new ArgumentException("It is not possible to detect the standard end date for a persona date range"),
                _ => DateTime.Today.AddHours(23).AddMinutes(59).AddSeconds(59),
            };
        }

        /// <summary>
        /// Gets the last date of the second timespan depending on the kind of the first one.
        /// </summary>
        /// <param name="peKindOfRange"></param>
        /// <returns></returns>
        private DateTime GetEndDateForSecondary(eDateRangeKind peKindOfRange)
        {
            // The comparison range ends one second before the main range starts, at 23:59:59 on
            // the day before.
            if (peKindOfRange != eDateRangeKind.PersonalDateRange)
            {
                return GetStartDateFor(peKindOfRange).AddSeconds(-1);
            }

            return ((DateTime) moRange1.DateFrom).Date.AddSeconds(-1);
        }

        /// <summary>
        /// Determines whether the given secondary range is not overlapping the primary range.
        /// </summary>
        /// <param name="poSecondaryRange">The range containing the times from the <see cref="cCompareRangeSelectorUserControl"/>.</param>
        /// <returns><see langword="true"/>, if there is no overlapping; <see langword="false"/> if there is.</returns>
        public bool IsSecondaryDateRangeNotOverlapping(SelectedDateServiceModel poSecondaryRange)
        {
            // Only the dates are compared, so a comparison range that ends on the day the main
            // range starts counts as overlapping.
            return ((DateTime) poSecondaryRange.DateTo).Date < ((DateTime) moRange1.DateFrom).Date;
        }

        /// <summary>
        /// Determines whether the second range has the same amount of days in it as the first range.
        /// </summary>
        /// <param name="poNewSecondaryRange">The new range to determine if it has the same amount of days in it.</param>
        /// <returns><see langword="true"/>, if the ranges are the same amount of days long; otherwise,
        /// <see langword="false"/>.</returns>
        public bool HasSecondaryDateRangeSameAmountOfDatesAsPrimary(SelectedDateServiceModel poNewSecondaryRange)
        {
            // Only whole days are compared, so two ranges whose lengths differ by less than a day
            // count as equal.
            return poNewSecondaryRange.TimeSpanBetween.Days == moRange1.TimeSpanBetween.Days;
        }

        /// <summary>
        /// Both ends are inclusive; when either bound is null the answer is false.
        /// </summary>
        public bool DateIsInCurrentRange(DateTime pdtEventDateTime)
        {
            if (moRange1.DateFrom != null && moRange1.DateTo != null)
            {
                if (pdtEventDateTime >= moRange1.DateFrom.Value && pdtEventDateTime <= moRange1.DateTo.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a copy of the new model of the date range.
        /// </summary>
        /// <param name="peDateRangeKind">The kind the date range shall be returned of.</param>
        /// <returns>The new model of the primary date range with the passed <see cref="eDateRangeKind"/>.</returns>
        public SelectedDateServiceModel GetDateModelWithoutUpdatingService(eDateRangeKind peDateRangeKind)
        {
            var loNewModel = new SelectedDateServiceModel
            {
                DateFrom = GetStartDateFor(peDateRangeKind),
                DateTo = GetEndDateFor(peDateRangeKind),
                SelectedKindOfDateRange = peDateRangeKind
            };

            return loNewModel;
        }

        /// <summary>
        /// Returns a copy of the new model of the date range.
        /// </summary>
        /// <param name="peDateRangeKind">The kind the date range shall be returned of.</param>
        /// <returns>The new model of the secondary date range with the passed <see cref="eDateRangeKind"/>.</returns>
        public SelectedDateServiceModel GetDateModelSecondaryWithoutUpdatingService(eDateRangeKind peDateRangeKind)
        {
            var loNewModel = new SelectedDateServiceModel
            {
                DateFrom = GetStartDateForSecondary(peDateRangeKind),
                DateTo = GetEndDateForSecondary(peDateRangeKind),
                SelectedKindOfDateRange = peDateRangeKind,
            };

            return loNewModel;
        }
    }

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
