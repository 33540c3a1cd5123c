/*
 * Keeps a dashboard date window made of a start date and a predefined interval, and derives the
 * end date as start plus interval minus one day. The interval combobox, the calendar popup and the
 * previous, next and jump-to-today commands all change the start or the interval, then run
 * CalculatePeriod, which refreshes the end date, the formatted range text and the calendar's
 * selected and display dates. Forward moves are clamped so the window never ends after today, and
 * each user change raises DateRangeChangedEvent with its cause. The translated interval names
 * share their index with moPredefinedDateIntervalTypes, which is how a selected string is turned
 * back into a Period.
 */
namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    using System;
    using System.Collections.Generic;
    using GalaSoft.MvvmLight.Command;
    using NodaTime;
    using Valrolin.mylife.Client.CommonUI.Models;
    using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
    using Valrolin.mylife.Client.Entities;
    using Valrolin.mylife.Client.Services;
    using Valrolin.mylife.Core.AppLanguage;
    using Valrolin.mylife.Core.Common.Date;
    using Valrolin.mylife.Core.Common.Tools;

    public class cDashboardDateRangeControl : cTranslatedViewModelWithInitialization
    {
        private readonly iFormatting moFormatting;
        /// <summary>
        /// Interval kinds offered in the combobox, in the same order as ListOfDateIntervals, so a
        /// position in one list is the same position in the other.
        /// </summary>
        private readonly List<ePredefinedDateInterval> moPredefinedDateIntervalTypes;
        private bool mbIsIntervalSelectionComboboxVisible;
        private bool mbCalendarPopupOpen;
        private DateTime mdtDisplayDateInControl;
        private LocalDate mdtPeriodEndDate;
        private LocalDate mdtPeriodStartDate;
        private bool mbIsIntervalComboboxOpen;
        private DateTime mdtSelectedDateInControl;
        private string mtSelectedDateInterval;
        private string mtCurrentPeriodAsText;

        public cDashboardDateRangeControl(cLanguageService poLanguageService, IExecutionContext poExecutionContext, iFormatting poFormatting) : base(poLanguageService)
        {
            this.moFormatting = poFormatting;
            poExecutionContext.UserPreferencesChanged += this.OnUserPreferencesChangedEvent;

            this.ListOfDateIntervals = new List<string>();
            this.moPredefinedDateIntervalTypes = cPredefinedIntervalExtensions.EnumToList<ePredefinedDateInterval>();
            // Six enum values are removed here; the combobox offers the remaining ones in the
            // order EnumToList returns them.
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.PeriodIsGreaterThanAYear);
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.Today);
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.Yesterday);
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.WholeDay);
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.WholeWeek);
            this.moPredefinedDateIntervalTypes.Remove(ePredefinedDateInterval.WholeMonth);
            this.mbIsIntervalSelectionComboboxVisible = true;

            this.AddPeriodCommand = new RelayCommand(this.AddPeriodAction);
            this.SubstractPeriodCommand = new RelayCommand(this.SubtractPeriodAction);
            this.ChangeEndDateToCurrentDateCommand = new RelayCommand(this.ChangeEndDateToCurrentDateAction);

            // Fills ListOfDateIntervals; with no selection yet, IndexOf returns -1, which is
            // clamped to the first entry.
            this.UpdatePageControls();

            // The starting selection is then set to the second entry by writing the field
            // directly, so no period calculation or change event runs here; the list must hold at
            // least two intervals.
            this.mtSelectedDateInterval = this.ListOfDateIntervals[1];
        }

        public RelayCommand AddPeriodCommand { get; private set; }

        public RelayCommand ChangeEndDateToCurrentDateCommand { get; private set; }

        public RelayCommand SubstractPeriodCommand { get; private set; }

        public bool CalendarPopupOpen
        {
            get => this.mbCalendarPopupOpen;
            set
            {
                this.Set<bool>(() => this.CalendarPopupOpen, ref this.mbCalendarPopupOpen, value);
                // The popup and the interval combobox are exclusive: opening one closes the other
                // by writing its field and raising the notification, bypassing the other setter so
                // the two setters never call each other.
                if (value)
                {
                    this.mbIsIntervalComboboxOpen = false;
                    this.RaisePropertyChanged(() => this.IsIntervalComboboxOpen);
                }
            }
        }

        public DateTime DisplayDateInControl
        {
            get => this.mdtDisplayDateInControl;
            set => this.Set<DateTime>(() => this.DisplayDateInControl, ref this.mdtDisplayDateInControl, value);
        }

        public bool IsIntervalComboboxOpen
        {
            get => this.mbIsIntervalComboboxOpen;
            set
            {
                this.Set<bool>(() => this.IsIntervalComboboxOpen, ref this.mbIsIntervalComboboxOpen, value);
                if (value)
                {
                    this.mbCalendarPopupOpen = false;
                    this.RaisePropertyChanged(() => this.CalendarPopupOpen);
                }
            }
        }

        public DateTime SelectedDateInControl
        {
            get => this.mdtSelectedDateInControl;
            set
            {
                this.Set<DateTime>(() => this.SelectedDateInControl, ref this.mdtSelectedDateInControl, value);
                // Picking a day closes the popup and makes that day the new start; the
                // PeriodStartDate setter recomputes the end date, and the clamp may then shift the
                // window back so it ends today.
                this.CalendarPopupOpen = false;
                this.PeriodStartDate = new LocalDate(this.mdtSelectedDateInControl.Year, this.mdtSelectedDateInControl.Month, this.mdtSelectedDateInControl.Day);
                this.EnsureEndDateNotGreaterThanNow();
                this.NotifyDateRangeChange(eDatePickerProperty.Range);
            }
        }

        public void UpdateSelectionIndexTo(int piIdx)
        {
            // Selects by position through the SelectedDateInterval setter, so the period is
            // recalculated and a Period change is raised; piIdx must be within the list.
            this.SelectedDateInterval = this.ListOfDateIntervals[piIdx];
        }

        public string CurrentPeriodAsText
        {
            get => this.mtCurrentPeriodAsText;
            set => this.Set<string>(() => this.CurrentPeriodAsText, ref this.mtCurrentPeriodAsText, value);
        }

        public bool IsIntervalSelectionComboboxVisible
        {
            get => this.mbIsIntervalSelectionComboboxVisible;
            set => this.Set<bool>(() => this.IsIntervalSelectionComboboxVisible, ref this.mbIsIntervalSelectionComboboxVisible, value);
        }

        public List<string> ListOfDateIntervals { get; private set; }

        public LocalDate PeriodEndDate
        {
            get => this.mdtPeriodEndDate;
            set => this.Set<LocalDate>(() => this.PeriodEndDate, ref this.mdtPeriodEndDate, value);
        }

        public LocalDate PeriodStartDate
        {
            get => this.mdtPeriodStartDate;
            set
            {
                this.Set<LocalDate>(() => this.PeriodStartDate, ref this.mdtPeriodStartDate, value);
                // Every start change recomputes the end date, the range text and the calendar
                // dates.
                this.CalculatePeriod();
            }
        }

        public string SelectedDateInterval
        {
            get => this.mtSelectedDateInterval;
            set
            {
                // Only a real change closes the combobox, but recalculation, clamping and the
                // event run on every assignment, even when the value is the same.
                if (this.mtSelectedDateInterval != value)
                {
                    this.IsIntervalComboboxOpen = false;
                }

                this.Set<string>(() => this.SelectedDateInterval, ref this.mtSelectedDateInterval, value);
                this.CalculatePeriod();
                this.EnsureEndDateNotGreaterThanNow();
                this.NotifyDateRangeChange(eDatePickerProperty.Period);
            }
        }

        public event EventHandler<cDatePickerChangeEventArgs> DateRangeChangedEvent;

        protected override void OnLanguageChanged(object sender, EventArgs e)
        {
            this.UpdatePageControls();
        }

        public void NotifyDateRangeChange(eDatePickerProperty peChangeCause)
        {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from leaving a null handler.
            var tDateRangeChanged = this.DateRangeChangedEvent;
            tDateRangeChanged?.Invoke(this, new cDatePickerChangeEventArgs(peChangeCause));
        }

        private void EnsureEndDateNotGreaterThanNow()
        {
            // Only a window that ends after today is moved; SubtractPeriodAction does not run this
            // check.
            if (this.PeriodEndDate.CompareTo(this.GetCurrentDate()) > 0)
            {
                this.MakeEndDateEqualToNow();
            }
        }

        private void MakeEndDateEqualToNow()
        {
            // Places the window so it ends today: start is today minus the period plus one day.
            // With a 7-day period and today being the 10th, start is the 3rd + 1 = the 4th, and
            // CalculatePeriod gives end = 4th + 6 days = the 10th.
            var tdtCurrentDate = this.GetCurrentDate();
            tdtCurrentDate = tdtCurrentDate.Minus(this.GetSelectedPeriod());
            this.PeriodStartDate = tdtCurrentDate.PlusDays(1);
            this.CalculatePeriod();
        }

        private LocalDate GetCurrentDate()
        {
            // Local wall-clock date; the time of day is dropped.
            var tdtNow = DateTime.Now;
            return new LocalDate(tdtNow.Year, tdtNow.Month, tdtNow.Day);
        }

        private void AddPeriodAction()
        {
            // Moves the window forward by one whole period, then clamps it so it ends no later
            // than today.
            this.PeriodStartDate = this.PeriodStartDate.Plus(this.GetSelectedPeriod());
            this.EnsureEndDateNotGreaterThanNow();
            this.NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        private void SubtractPeriodAction()
        {
            this.PeriodStartDate = this.mdtPeriodStartDate.Minus(this.GetSelectedPeriod());
            this.NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        private void ChangeEndDateToCurrentDateAction()
        {
            this.MakeEndDateEqualToNow();
            this.NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        private void CalculatePeriod()
        {
            // The end is inclusive: start plus the period less one day. For a 7-day period
            // starting on the 1st, the end is the 7th; for a one-month period starting on the 1st
            // of a month, Plus adds the month and then subtracts the day, giving that month's last
            // day.
            this.PeriodEndDate = this.mdtPeriodStartDate.Plus(this.GetSelectedPeriod() - Period.FromDays(1));
            this.RefreshPeriodDisplayText();
            this.UpdateDatePickerDates();
        }

        private void RefreshPeriodDisplayText()
        {
            this.CurrentPeriodAsText = this.moFormatting.GetShortDateRange(this.PeriodStartDate, this.PeriodEndDate);
        }

        private void UpdateDatePickerDates()
        {
            // Writes the backing fields instead of using the SelectedDateInControl setter, which
            // would set PeriodStartDate and re-enter CalculatePeriod; bindings are updated by the
            // explicit notifications below.
            this.mdtSelectedDateInControl = new DateTime(this.PeriodStartDate.Year, this.PeriodStartDate.Month, this.PeriodStartDate.Day);
            this.mdtDisplayDateInControl = this.mdtSelectedDateInControl;
            this.RaisePropertyChanged(() => this.SelectedDateInControl);
            this.RaisePropertyChanged(() => this.DisplayDateInControl);
        }

        public int SelectedIndex
        {
            get;
            set;
        }
        private Period GetSelectedPeriod()
        {
            // Maps the selected translated name back to its enum value by shared index and records
            // that index in SelectedIndex. The current SelectedDateInterval must be one of the
            // list's strings, and a duplicated name resolves to its first position.
            this.SelectedIndex = this.ListOfDateIntervals.IndexOf(this.SelectedDateInterval);

            return this.moPredefinedDateIntervalTypes[this.SelectedIndex].AsPeriod();
        }

        private void UpdatePageControls()
        {
            this.IsIntervalComboboxOpen = false;
            this.CalendarPopupOpen = false;

            // Translations change with the language, so the selection is kept by position rather
            // than by string.
            var tiCurrectComboboxSelectionIndex = this.ListOfDateIntervals.IndexOf(this.SelectedDateInterval);
            tiCurrectComboboxSelectionIndex = Math.Max(tiCurrectComboboxSelectionIndex, 0);

            this.ListOfDateIntervals.Clear();
            foreach (var typesOfDateInterval in this.moPredefinedDateIntervalTypes)
            {
                this.ListOfDateIntervals.Add(typesOfDateInterval.GetTranslation());
            }

            // Set through the field so that no recalculation or change event fires; the interval
            // itself stays the same because the index is unchanged.
            this.mtSelectedDateInterval = this.ListOfDateIntervals[tiCurrectComboboxSelectionIndex];
            this.RaisePropertyChanged(() => this.ListOfDateIntervals);
            this.RaisePropertyChanged(() => this.SelectedDateInterval);
        }

        private void OnUserPreferencesChangedEvent(cUserPreferences poNewUserPreferences)
        {
            // Re-formats the range text with moFormatting; the dates themselves are left
            // untouched.
            this.RefreshPeriodDisplayText();
        }
    }
}
