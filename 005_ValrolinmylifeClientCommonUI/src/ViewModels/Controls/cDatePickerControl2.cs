/*
 * Drives a three-dropdown date picker: day numbers, translated month names and a descending list
 * of years. The month is held as its display string and turned into a number by its position in
 * Months plus one. Whenever the year or month changes, the Days collection is grown or shrunk in
 * place to that month's length, and DateUpdated pulls the selected day back to the month's last
 * day if it no longer exists, then raises DateChangedEvent. InitializePicker loads a date by
 * writing the fields directly and then runs the same resize and check once.
 */
namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using NodaTime;
    using Valrolin.mylife.Client.Services;
    using Valrolin.mylife.Core.AppLanguage;

    public class cDatePickerControl2 : ViewModelBase
    {
        private readonly cDateTimeService moDateTimeService;
        private ObservableCollection<int> moDays;
        private List<int> moYears;
        private readonly List<string> moListOfMonths;
        private bool mbDaysButtonPressed;
        private bool mbMonthsButtonPressed;
        private bool mbYearsButtonPressed;
        private int miSelectedDay;
        private string mtSelectedMonth;
        private int miSelectedYear;

        public cDatePickerControl2(cDateTimeService poDateTimeService)
        {
            this.moDateTimeService = poDateTimeService;
            this.moListOfMonths = new List<string>
            {
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.January)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.February)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.March)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.April)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.May)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.June)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.July)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.August)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.September)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.Oktober)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.November)),
                MylifeTranslationDesigner.GetString(nameof(MylifeTranslation.December))
            };

            // Milliseconds-trimmed local now from the service, used only for its year, month and
            // day.
            var tdtNow = this.moDateTimeService.NowWithTrimmedMillisAsLocalDateTime.ToDateTimeUnspecified();

            // Fill years dropdown with years in range [currentYear - 100; currentYear]
            this.moYears = new List<int>();
            // Stored newest first, so with current year Y there are 101 entries, running from Y
            // down to Y-100.
            this.FillYearsList(tdtNow.Year - 100, tdtNow.Year);

            // Year and month must be set before Days is built, because GetLastDateOfMonth reads
            // both.
            this.miSelectedYear = tdtNow.Year;
            // Months is zero-based, so month number m sits at index m - 1.
            this.mtSelectedMonth = this.moListOfMonths[tdtNow.Month - 1];

            // Fill days dropdown
            this.moDays = new ObservableCollection<int>(Enumerable.Range(1, this.GetLastDateOfMonth().Day).ToList());
            this.miSelectedDay = tdtNow.Day;
        }

        private void FillYearsList(int piLowerRange, int piUpperRange)
        {
            this.moYears.Clear();
            // Counts down so the newest year comes first; both bounds are included, and equal
            // bounds give a single entry.
            for (var i = piUpperRange; i >= piLowerRange; i--)
            {
                this.moYears.Add(i);
            }
        }

        public ObservableCollection<int> Days => this.moDays;

        public bool DaysButtonPressed
        {
            get => this.mbDaysButtonPressed;
            set => this.Set<bool>(() => this.DaysButtonPressed, ref this.mbDaysButtonPressed, value);
        }

        public bool MonthsButtonPressed
        {
            get => this.mbMonthsButtonPressed;
            set => this.Set<bool>(() => this.MonthsButtonPressed, ref this.mbMonthsButtonPressed, value);
        }

        public bool YearsButtonPressed
        {
            get => this.mbYearsButtonPressed;
            set => this.Set<bool>(() => this.YearsButtonPressed, ref this.mbYearsButtonPressed, value);
        }

        public List<string> Months => this.moListOfMonths;

        /// <summary>
        /// Built from the three selections on each read; the month number is 0 when SelectedMonth
        /// is not one of Months.
        /// </summary>
        public LocalDate SelectedDate => new LocalDate(this.SelectedYear, this.GetCurrentMonthNo(), this.SelectedDay);

        public int SelectedDay
        {
            get => this.miSelectedDay;
            set
            {
                // Set returns true only when the value changed, so the dropdown is closed only
                // then, while DateUpdated and its event run on every assignment.
                if (this.Set<int>(() => this.SelectedDay, ref this.miSelectedDay, value))
                {
                    // If value has changed
                    this.DaysButtonPressed = false;
                }

                this.DateUpdated();
            }
        }

        public string SelectedMonth
        {
            get => this.mtSelectedMonth;
            set
            {
                if (this.Set<string>(() => this.SelectedMonth, ref this.mtSelectedMonth, value))
                {
                    // If value has changed
                    this.MonthsButtonPressed = false;
                }

                // The day list is resized before DateUpdated so the day is clamped against the new
                // month; switching from January to February moves day 31 to 28 or 29.
                this.UpdateDaysCollection();
                this.DateUpdated();
            }
        }

        public int SelectedYear
        {
            get => this.miSelectedYear;
            set
            {
                if (this.Set<int>(() => this.SelectedYear, ref this.miSelectedYear, value))
                {
                    // If value has changed
                    this.YearsButtonPressed = false;
                }

                // Same order as in SelectedMonth, since a year change can alter February's length.
                this.UpdateDaysCollection();
                this.DateUpdated();
            }
        }

        public List<int> Years => this.moYears;

        public event System.EventHandler DateChangedEvent;

        public void InitializePicker(LocalDate? pdtDate)
        {
            if (!pdtDate.HasValue)
            {
                var tdtNow = this.moDateTimeService.NowWithTrimmedMillisAsLocalDateTime.ToDateTimeUnspecified();
                pdtDate = new LocalDate(tdtNow.Year, tdtNow.Month, tdtNow.Day);
            }

            var tdt = pdtDate.Value;

            // A year outside the current list replaces the whole list with that single year.
            if (this.moYears.IndexOf(tdt.Year) < 0)
            {
                this.FillYearsList(tdt.Year, tdt.Year);
            }

            // Fields are written directly, so the setters' button resets and per-field events
            // don't fire; one DateChangedEvent is raised at the end.
            this.miSelectedYear = tdt.Year;
            this.mtSelectedMonth = this.moListOfMonths[tdt.Month - 1];
            this.miSelectedDay = tdt.Day;

            this.UpdateDaysCollection();
            this.DateUpdated();
        }

        private void DateUpdated()
        {
            // An impossible day, such as 31 after switching to April, becomes the month's last
            // day, 30, and SelectedDay is re-announced.
            if (!this.IsValidDate())
            {
                var tdtDate = this.GetLastDateOfMonth();
                this.miSelectedDay = tdtDate.Day;
                this.RaisePropertyChanged(() => this.SelectedDay);
            }

            this.OnDateChangedEvent();
        }

        /// <summary>
        /// First of the month plus one month minus one day: for February of a leap year, the 1st of
        /// March less a day gives the 29th.
        /// </summary>
        private LocalDate GetLastDateOfMonth() => new LocalDate(this.SelectedYear, this.GetCurrentMonthNo(), 1).PlusMonths(1).Minus(Period.FromDays(1));

        private int GetCurrentMonthNo() => this.moListOfMonths.IndexOf(this.SelectedMonth) + 1;

        private bool IsValidDate()
        {
            try
            {
                // LocalDate throws ArgumentOutOfRangeException for a day past the month's end,
                // which is read as an invalid date.
                var _ = new LocalDate(this.SelectedYear, this.GetCurrentMonthNo(), this.SelectedDay);
            }
            catch (System.ArgumentOutOfRangeException)
            {
                return false;
            }

            return true;
        }

        private void UpdateDaysCollection()
        {
            var tdtDate = this.GetLastDateOfMonth();
            // Adjusts the bound collection in place rather than replacing it, so only the added or
            // removed day numbers change; going from 31 to 28 days removes 31, 30 and 29 from the
            // end.
            if (this.moDays.Count < tdtDate.Day)
            {
                // Add displayed days if needed
                for (var i = this.moDays.Count + 1; i <= tdtDate.Day; i++)
                {
                    this.moDays.Add(i);
                }
            }
            else if (this.moDays.Count > tdtDate.Day)
            {
                // Remove displayed days if needed
                for (var i = this.moDays.Count; i > tdtDate.Day; i--)
                {
                    this.moDays.RemoveAt(i - 1);
                }
            }
        }

        private void OnDateChangedEvent()
        {
            // A local copy, so an unsubscribe between the check and the call can't leave a null
            // handler.
            var tvEvent = this.DateChangedEvent;
            tvEvent?.Invoke(this, System.EventArgs.Empty);
        }

    }
}
