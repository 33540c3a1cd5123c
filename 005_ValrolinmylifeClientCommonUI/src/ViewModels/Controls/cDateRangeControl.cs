/*
 * Holds the state of a date-range picker: a start date, an end date and an interval chosen from a
 * translated list, plus commands that step the range by one interval or anchor it at today.
 * Changing the start or the interval recomputes the end as start plus interval minus one day. The
 * end is then clamped to today or, when EnsureDateSmallerThan is set, to the day before that
 * limit. Clamping writes the backing fields directly and raises property changes by hand, so the
 * setters do not re-enter one another. Each user action ends by raising DateRangeChangedEvent with
 * a Range or Period cause, except a rejected calendar pick.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Date;
using Valrolin.mylife.Core.Common.Tools;
using NodaTime;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDateRangeControl : cTranslatedViewModelWithInitialization
    {
        private readonly iFormatting moFormatting;
        /// <summary>
        /// Enum values in the same order as ListOfDateIntervals; GetSelectedPeriod relies on the
        /// two lists sharing indexes.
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
        /// <summary>
        /// Exclusive upper bound for the end date; when non-null it takes the place of today in the
        /// clamping paths.
        /// </summary>
        private LocalDate? mdtEnsureSmallerThan;


        public cDateRangeControl(cLanguageService poLanguageService, IExecutionContext poExecutionContext, iFormatting poFormatting) : base(poLanguageService)
        {
            moFormatting = poFormatting;
            mdtEnsureSmallerThan = null;

            poExecutionContext.UserPreferencesChanged += OnUserPreferencesChangedEvent;

            ListOfDateIntervals = new List<string>();
            moPredefinedDateIntervalTypes = cPredefinedIntervalExtensions.EnumToList<ePredefinedDateInterval>();

            mbIsIntervalSelectionComboboxVisible = true;
            AddPeriodCommand = new RelayCommand(AddPeriodAction);
            SubstractPeriodCommand = new RelayCommand(SubtractPeriodAction);

            ChangeEndDateToCurrentDateCommand = new RelayCommand(ChangeEndDateToCurrentDateAction);

            // Runs while mtSelectedDateInterval is still null: IndexOf yields -1, Math.Max turns
            // it into 0, and the list is filled with translations.
            UpdatePageControls();

            // Picks the eighth translated entry through the field, so no period is calculated
            // here, and the enum must have at least eight values or this throws.
            mtSelectedDateInterval = ListOfDateIntervals[7];
        }


        public RelayCommand AddPeriodCommand { get; private set; }

        public RelayCommand ChangeEndDateToCurrentDateCommand { get; private set; }


        public RelayCommand SubstractPeriodCommand { get; private set; }


        public bool CalendarPopupOpen
        {
            get
            {
                return mbCalendarPopupOpen;
            }

            set
            {
                Set(() => CalendarPopupOpen, ref mbCalendarPopupOpen, value);

                if (value)
                {
                    // Writes the field rather than the property so the other setter's
                    // mutual-exclusion logic is not re-entered; the notification is raised by
                    // hand.
                    mbIsIntervalComboboxOpen = false;
                    RaisePropertyChanged(() => IsIntervalComboboxOpen);
                }
            }
        }


        public DateTime DisplayDateInControl
        {
            get
            {
                return mdtDisplayDateInControl;
            }
            set
            {
                Set(() => DisplayDateInControl, ref mdtDisplayDateInControl, value);
            }
        }


        public bool IsIntervalComboboxOpen
        {
            get
            {
                return mbIsIntervalComboboxOpen;
            }

            set
            {
                Set(() => IsIntervalComboboxOpen, ref mbIsIntervalComboboxOpen, value);

                if (value)
                {
                    mbCalendarPopupOpen = false;
                    RaisePropertyChanged(() => CalendarPopupOpen);
                }
            }
        }


        public DateTime SelectedDateInControl
        {
            get
            {
                return mdtSelectedDateInControl;
            }
            set
            {               
                Set(()=> SelectedDateInControl, ref mdtSelectedDateInControl, value);
                CalendarPopupOpen = false;

                // Drops the time part. The candidate end here is start plus a full period, one day
                // later than the end CalculatePeriod would produce.
                var ldtNewStart = new LocalDate(mdtSelectedDateInControl.Year, mdtSelectedDateInControl.Month, mdtSelectedDateInControl.Day);
                var ldtNewEnd = ldtNewStart.Plus(GetSelectedPeriod());
                if (mdtEnsureSmallerThan != null)
                {
                    // A pick whose range would reach past the limit is rejected: both backing
                    // fields are reset to the current start without raising changes or the range
                    // event.
                    if (ldtNewEnd > mdtEnsureSmallerThan)
                    {
                        //Nicht schicken, wenn das Enddatum überschritten ist und neu den alten Wert übernehmen                     
                        mdtDisplayDateInControl = new DateTime(PeriodStartDate.Year, PeriodStartDate.Month, PeriodStartDate.Day);
                        mdtSelectedDateInControl = new DateTime(PeriodStartDate.Year, PeriodStartDate.Month, PeriodStartDate.Day);
                        return;
                    }

                    PeriodStartDate = ldtNewStart;
                }
                else
                {
                    var now = GetCurrentDate();
                    // A pick that would end after today re-anchors the whole range to end today
                    // instead of keeping the chosen start.
                    if (ldtNewEnd.CompareTo(now) > 0)
                    {
                        MakeEndDateEqualToNow();
                    }
                    else
                    {
                        PeriodStartDate = ldtNewStart;
                    }
                }

                NotifyDateRangeChange(eDatePickerProperty.Range);
            }
        }

        public void UpdateSelectionIndexTo(int piIdx)
        {
            // Throws if piIdx lies outside the list; the setter then recomputes and clamps as for
            // any interval change.
            var tNewInterval = ListOfDateIntervals[piIdx];
            SelectedDateInterval = tNewInterval;
        }

        public LocalDate? EnsureDateSmallerThan
        {
            get { return mdtEnsureSmallerThan; }
            // Setting the limit does not recompute the current range; it takes effect on the next
            // change.
            set { mdtEnsureSmallerThan = value; }
        }

        public string CurrentPeriodAsText
        {
            get
            {
                return mtCurrentPeriodAsText;
            }
            set
            {
                Set(()=> CurrentPeriodAsText, ref mtCurrentPeriodAsText, value);
            }
        }


        public bool IsIntervalSelectionComboboxVisible
        {
            get { return mbIsIntervalSelectionComboboxVisible; }
            set { Set(() => IsIntervalSelectionComboboxVisible, ref mbIsIntervalSelectionComboboxVisible, value); } 
        }

        public List<string> ListOfDateIntervals { get; private set; }


        public LocalDate PeriodEndDate
        {
            get
            {
                return mdtPeriodEndDate;
            }
            set
            {
                Set(() => PeriodEndDate, ref mdtPeriodEndDate, value);
            }
        }


        public LocalDate PeriodStartDate
        {
            get
            {
                return mdtPeriodStartDate;
            }
            set
            {
                Set(() => PeriodStartDate, ref mdtPeriodStartDate, value);

                //im Falle dass eine neue Startzeit vorgegeben wird, die Endzeit balanced neu berechnen
                CalculatePeriod();
            }
        }

        public string SelectedDateInterval
        {
            get { return mtSelectedDateInterval; }
            set
            {
                // Closes the dropdown only on a real change, so re-selecting the same entry leaves
                // it as it is.
                if (mtSelectedDateInterval != value)
                {
                    IsIntervalComboboxOpen = false;
                }

                Set(()=> SelectedDateInterval, ref mtSelectedDateInterval, value);
                // Order matters: the end is recomputed from the unchanged start first, then
                // clamped to today, then to the limit, and only then is the event raised.
                CalculatePeriod();

                EnsureEndDateNotGreaterThanNow();
                if (mdtEnsureSmallerThan != null)
                {
                    EnsureEndDateSmallerThanPeriodOne((LocalDate)mdtEnsureSmallerThan);
                }

                NotifyDateRangeChange(eDatePickerProperty.Period);
            }
        }


        #region Events

        public event EventHandler<cDatePickerChangeEventArgs> DateRangeChangedEvent;

        protected override void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdatePageControls();
        }

        #endregion

        public void NotifyDateRangeChange(eDatePickerProperty peChangeCause)
        {
            // Copies the handler so the null check and the call use the same delegate even if a
            // subscriber detaches in between.
            var lDateRangeChangedEvent = DateRangeChangedEvent;
            lDateRangeChangedEvent?.Invoke(this, new cDatePickerChangeEventArgs(peChangeCause));
        }

        private void EnsureEndDateNotGreaterThanNow()
        {
            if (PeriodEndDate.CompareTo(GetCurrentDate()) > 0)
            {
                MakeEndDateEqualToNow();
            }
        }

        private void MakeEndDateEqualToNow()
        {
            // With a limit set, today is ignored and the range ends the day before the limit.
            if (mdtEnsureSmallerThan != null)
            {
                EnsureEndDateSmallerThan((LocalDate) mdtEnsureSmallerThan);
                return;
            }
                mdtPeriodEndDate = GetCurrentDate();
                // Start is end minus the period plus one day, so the range is inclusive at both
                // ends: a seven-day period ending on day 20 starts on day 14. The backing fields
                // are set directly so PeriodStartDate's setter does not run CalculatePeriod again.
                mdtPeriodStartDate = mdtPeriodEndDate.Minus(GetSelectedPeriod()).PlusDays(1);
                RefreshPeriodDisplayText();
                UpdateDatePickerDates();
        }

        private void MakeEndDateEqualTo(LocalDate pdtDate)
        {
            mdtPeriodEndDate = pdtDate;
            mdtPeriodStartDate = mdtPeriodEndDate.Minus(GetSelectedPeriod()).PlusDays(1);
            RefreshPeriodDisplayText();
            UpdateDatePickerDates();
        }

        public void EnsureEndDateSmallerThan(LocalDate pdtDate)
        {
            // The limit is exclusive, so the end becomes the day before it; unlike
            // EnsureEndDateSmallerThanPeriodOne, this moves the range even when it already ends
            // earlier.
            var ldt = pdtDate.PlusDays(-1);
            MakeEndDateEqualTo(ldt);
        }

        private LocalDate GetCurrentDate()
        {
            var cNow = DateTime.Now;
            return new LocalDate(cNow.Year, cNow.Month, cNow.Day);
        }

        private void AddPeriodAction()
        {
            // The setter recomputes the end and already clamps it when it is past today; the
            // checks below clamp again against the limit or today.
            PeriodStartDate = PeriodStartDate.Plus(GetSelectedPeriod());
            if (mdtEnsureSmallerThan != null)
            {
                EnsureEndDateSmallerThanPeriodOne((LocalDate)mdtEnsureSmallerThan);
                NotifyDateRangeChange(eDatePickerProperty.Range);
                return;
            }
            EnsureEndDateNotGreaterThanNow();
            NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        public void EnsureEndDateSmallerThanPeriodOne(LocalDate pdtDate)
        {
            var ldt = pdtDate.PlusDays(-1);
            // Only moves the range when the end reaches or passes the limit; ranges that end
            // earlier stay untouched.
            if (mdtPeriodEndDate >= pdtDate)
            {
                mdtPeriodEndDate = ldt;
                mdtPeriodStartDate = mdtPeriodEndDate.Minus(GetSelectedPeriod()).PlusDays(1);
                RefreshPeriodDisplayText();
                UpdateDatePickerDates();
            }
        }

        private void SubtractPeriodAction()
        {
            // Moves the range one period earlier; only the today clamp inside CalculatePeriod
            // applies here.
            PeriodStartDate = mdtPeriodStartDate.Minus(GetSelectedPeriod());
            NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        private void ChangeEndDateToCurrentDateAction()
        {
            MakeEndDateEqualToNow();
            NotifyDateRangeChange(eDatePickerProperty.Range);
        }

        private void CalculatePeriod()
        {
            var cNowLdt = GetCurrentDate();

            // Inclusive end: start plus the period minus one day, so a seven-day period starting
            // on day 10 ends on day 16. Assigning through PeriodEndDate raises its change
            // notification.
            PeriodEndDate = mdtPeriodStartDate.Plus(GetSelectedPeriod() - Period.FromDays(1));

            if (PeriodEndDate > cNowLdt)
            {
                // When the limit is set, this jumps to the day before the limit, not to today.
                MakeEndDateEqualToNow();
                return;
            }

            RefreshPeriodDisplayText();

            UpdateDatePickerDates();
        }

        private void RefreshPeriodDisplayText()
        {
            CurrentPeriodAsText = moFormatting.GetShortDateRange(PeriodStartDate, PeriodEndDate);
        }

        private void UpdateDatePickerDates()
        {
            // Writes the fields instead of SelectedDateInControl, whose setter would treat this as
            // a user pick, recompute the range and fire the event.
            mdtSelectedDateInControl = new DateTime(PeriodStartDate.Year, PeriodStartDate.Month, PeriodStartDate.Day);
            mdtDisplayDateInControl = mdtSelectedDateInControl;
            RaisePropertyChanged(() => SelectedDateInControl);
            RaisePropertyChanged(() => DisplayDateInControl);
        }

        private Period GetSelectedPeriod()
        {
            // Maps the displayed string back to its enum value by position; a string not in the
            // list gives -1 and the indexer throws.
            var nIdx = ListOfDateIntervals.IndexOf(SelectedDateInterval);
            return moPredefinedDateIntervalTypes[nIdx].AsPeriod();
        }
        
        private void UpdatePageControls()
        {
            IsIntervalComboboxOpen = false;
            CalendarPopupOpen = false;

            // Captures the selected position before clearing, because the strings are replaced by
            // texts in the new language and only the index survives.
            var nActiveIdx = ListOfDateIntervals.IndexOf(SelectedDateInterval);
            nActiveIdx = Math.Max(nActiveIdx, 0);

            ListOfDateIntervals.Clear();

            foreach (var peTimeInterval in moPredefinedDateIntervalTypes)
            {
                ListOfDateIntervals.Add(peTimeInterval.GetTranslation());
            }

            mtSelectedDateInterval = ListOfDateIntervals[nActiveIdx];

            // The same list instance is mutated, so bindings are told explicitly.
            RaisePropertyChanged(() => ListOfDateIntervals);
            RaisePropertyChanged(() => SelectedDateInterval);
        }

        private void OnUserPreferencesChangedEvent(Entities.cUserPreferences poUserPreferences)
        {
            // Re-formats the range text through moFormatting without touching the dates.
            RefreshPeriodDisplayText();
        }
    }
}
