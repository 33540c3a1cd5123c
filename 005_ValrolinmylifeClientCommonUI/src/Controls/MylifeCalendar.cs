/*
 * A WPF calendar that turns user clicks into either a single date or a two-click date range, and
 * hands the result to bound commands. Clicks arrive through the base Calendar's selection changes.
 * OnSelectedDatesChanged turns them into the StartDate and EndDate properties, which raise
 * PropertyChanged so the template can show them. The InitDate and InitRange dependency properties
 * switch the selection mode and preselect dates, and that selection flows through the same
 * override. The template's save and cancel buttons bind to KalendarSaveCommand and
 * KalendarCancelCommand, which forward the chosen range to the externally bound SaveCommand, or
 * forward the calendar itself to CancelCommand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    public class MylifeCalendar : Calendar, INotifyPropertyChanged
    {
        /// <summary>
        /// Visibility of a dropdown icon, for the template to bind to; it is collapsed unless set.
        /// </summary>
        public static readonly DependencyProperty DropdownIconVisibilityProperty =
            DependencyProperty.Register("DropdownIconVisibility", typeof(Visibility), typeof(MylifeCalendar),
                new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(MylifeCalendar), new PropertyMetadata(null));

        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register("SaveCommand", typeof(RelayCommand<SelectedDateServiceModel>), typeof(MylifeCalendar), new PropertyMetadata(null));

        /// <summary>
        /// Public mirror of the base SelectionMode, so it can be bound; its change callback copies
        /// each new value onto SelectionMode.
        /// </summary>
        public static readonly DependencyProperty SelectedModeProperty =
            DependencyProperty.Register("SelectedMode", typeof(CalendarSelectionMode), typeof(MylifeCalendar), new PropertyMetadata(CalendarSelectionMode.SingleDate,OnSelectionModeChanged));

        public static readonly DependencyProperty InitDateProperty =
            DependencyProperty.Register("InitDate", typeof(DateTime?), typeof(MylifeCalendar), new PropertyMetadata(null, OnInitDateChanged));


        public static readonly DependencyProperty InitRangeProperty =
            DependencyProperty.Register("InitRange", typeof(SelectedDateServiceModel), typeof(MylifeCalendar), new PropertyMetadata(null, OnSelectedRangeChanged));


        /// <summary>
        /// Application.FindResource throws if either named style is missing from application
        /// resources, so constructing the control needs both styles defined. DataContext is set to
        /// the control itself so template bindings such as SaveText and KalendarSaveCommand resolve
        /// against these members.
        /// </summary>
        public MylifeCalendar()
        {
            this.SelectionMode = System.Windows.Controls.CalendarSelectionMode.SingleDate;
            this.CalendarDayButtonStyle = (Style)Application.Current.FindResource("MylifeCalendarButtonStyle");
            this.CalendarItemStyle = (Style)System.Windows.Application.Current.FindResource("CalendarItemStyle1");
            this.DataContext = this;
            this.GotMouseCapture += this.Calendar_GotMouseCapture;
        }

        /// <summary>
        /// When a day button or the month item takes mouse capture after a click, the capture is
        /// released at once, so the calendar does not keep holding the mouse.
        /// </summary>
        void Calendar_GotMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var dependencyObject = e.OriginalSource as UIElement;
            if (dependencyObject is CalendarDayButton || dependencyObject is CalendarItem)
            {
                dependencyObject.ReleaseMouseCapture();
            }
        }
        

        private void Jump()
        {
            this.DisplayDate = DateTime.Now;
        }

        public string SaveText
        {
            get { return MylifeTranslation.Save; }
        }

        public string CancelText
        {
            get { return MylifeTranslation.Cancel; }
        }

        /// <summary>
        /// A new RelayCommand is created on each read; it forwards the calendar itself as the
        /// parameter to the bound CancelCommand, if any.
        /// </summary>
        public ICommand KalendarCancelCommand
        {
            get { return new RelayCommand(() => this.KalendarCancelClicked()); }
        }

        private void KalendarCancelClicked()
        {
            this.CancelCommand?.Execute(this);
        }

        public Visibility DropdownIconVisibility
        {
            get { return (Visibility) GetValue(DropdownIconVisibilityProperty); }
            set { SetValue(DropdownIconVisibilityProperty, value); }
        }

        public ICommand KalendarSaveCommand
        {
            get { return new RelayCommand(() => this.KalendarSaveClicked()); }
        }

        /// <summary>
        /// Saves only when there is something to report. A completed range sends StartDate to
        /// EndDate. A single chosen day with no end sends that day as both bounds, for example the
        /// first click of a range or SingleDate mode. Otherwise SaveCommand is not run.
        /// </summary>
        private void KalendarSaveClicked()
        {
            SelectedDateServiceModel selectedItem = null;
            if (this.StartDate != null && this.EndDate != null)
            {
                selectedItem = new SelectedDateServiceModel
                {
                    DateFrom = StartDate.Value,
                    DateTo = EndDate.Value,
                };

                this.SaveCommand?.Execute(selectedItem);
            }
            else
            {
                // Example: in range mode after one click on the 5th, SelectedDates holds one day,
                // moEndDate is null and StartDate is the 5th, so the model sent is 5th to 5th.
                if (SelectedDates.Count == 1  && moEndDate == null)
                {
                    selectedItem = new SelectedDateServiceModel
                    {
                        DateFrom = StartDate.Value,
                        DateTo = StartDate.Value,
                    };
                    this.SaveCommand?.Execute(selectedItem);
                }
            }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand) GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }


        public RelayCommand<SelectedDateServiceModel> SaveCommand
        {
            get { return (RelayCommand<SelectedDateServiceModel>)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }


        public System.Windows.Controls.CalendarSelectionMode SelectedMode
        {
            get { return (System.Windows.Controls.CalendarSelectionMode)GetValue(SelectedModeProperty); }
            set { SetValue(SelectedModeProperty, value); }
        }


        private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MylifeCalendar)d).SelectionMode = (System.Windows.Controls.CalendarSelectionMode)e.NewValue;
        }
        

        #region Property Changed Implementation
        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="ptProperty">Property for which PropertyChanged event will be raised</param>
        private void RaisePropertyChanged(string ptProperty)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ptProperty));
        }

        /// <summary>
        /// Property changed event notifier
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        #region StartDate

        private DateTime? moStartDate;

        public DateTime? StartDate
        {
            get { return this.moStartDate; }
            set
            {
                this.moStartDate = value; 
                this.RaisePropertyChanged("StartDate");
            }
        }
        #endregion

        #region EndDate
        private DateTime? moEndDate;

        public DateTime? EndDate
        {
            get { return this.moEndDate; }
            set
            {
                this.moEndDate = value; 
                this.RaisePropertyChanged("EndDate");
            }
        }

        #endregion


        #region InitDate
        public DateTime? InitDate
        {
            get { return (DateTime?)GetValue(InitDateProperty); }
            set { SetValue(InitDateProperty, value); }
        }

        /// <summary>
        /// Setting an initial date forces single-date mode first and then selects the date, so
        /// OnSelectedDatesChanged fills StartDate and EndDate with it.
        /// </summary>
        private static void OnInitDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (MylifeCalendar) d;
            if (calendar.SelectionMode != CalendarSelectionMode.SingleDate)
            {
                calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            }

            calendar.SelectedDate = (DateTime?) e.NewValue;
        }
        #endregion


        #region InitRange
        public SelectedDateServiceModel InitRange
        {
            get { return (SelectedDateServiceModel) GetValue(InitRangeProperty); }
            set { SetValue(InitRangeProperty, value); }
        }

        /// <summary>
        /// Setting an initial range forces range mode, then replaces the selection with the given
        /// span and moves the displayed month to the span's start. A null model, or a model with
        /// either bound null, changes only the mode.
        /// </summary>
        private static void OnSelectedRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (MylifeCalendar) d;
            if (calendar.SelectionMode != CalendarSelectionMode.SingleRange)
            {
                calendar.SelectionMode = CalendarSelectionMode.SingleRange;
            }

            var newRange = (SelectedDateServiceModel) e.NewValue;
            if (newRange == null || newRange.DateFrom == null || newRange.DateTo == null)
            {
                return;
            }

            
            // The pending anchor is cleared so the preset range is not taken as the second click
            // of an earlier half-finished range.
            calendar.mdtStartDate = null;
            calendar.SelectedDates.Clear();
            // Adding several days re-enters OnSelectedDatesChanged through its multi-day branch,
            // which sets StartDate and EndDate from the minimum and maximum. If DateFrom equals
            // DateTo, only one day is added, and that day becomes the new anchor instead.
            calendar.SelectedDates.AddRange(newRange.DateFrom.Value, newRange.DateTo.Value);

            calendar.DisplayDate = newRange.DateFrom.Value;
        }
        #endregion

        /// <summary>
        /// Anchor of a range being built: the first clicked day, kept until a second click
        /// completes the range or a multi-day change clears it.
        /// </summary>
        private DateTime? mdtStartDate;
        /// <summary>
        /// Turns each selection change into StartDate and EndDate. Both are cleared first, so a
        /// change that only removes days, or leaves the selection empty, ends with both null.
        /// </summary>
        protected override void OnSelectedDatesChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);

            this.StartDate = null;
            this.EndDate = null;
            if (this.SelectionMode == CalendarSelectionMode.SingleRange)
            {
                if (!this.SelectedDates.Any())
                {
                    return;
                }

                // Several days added at once, such as a drag or the AddRange calls below, already
                // form the full range, so its earliest and latest days become the bounds.
                if (e.AddedItems.Count > 1)
                {
                    this.StartDate  = this.SelectedDates.OrderBy(x => x.Ticks).First();
                    this.EndDate =  this.SelectedDates.OrderByDescending(x => x.Ticks).First();
                    mdtStartDate = null;
                }
                else if (e.AddedItems.Count == 1)
                {
                    // A single added day with no anchor is the first click of a range: it becomes
                    // the anchor and the start, and the end stays open.
                    if (this.mdtStartDate == null)// first change in current group of selection
                    {
                        this.mdtStartDate = this.SelectedDates.First();
                        this.StartDate = mdtStartDate;
                        this.EndDate = null;
                        return;
                    }

                    // Second click: the selection is extended from the anchor to the clicked day
                    // in date order. Example: with the anchor on the 3rd and a click on the 10th,
                    // AddRange(3rd, 10th) re-enters this override with several added days, which
                    // gives 3rd to 10th and clears the anchor. A click on the 1st gives
                    // AddRange(1st, 3rd).
                    if (this.SelectedDates.First() > this.mdtStartDate)
                    {
                        this.SelectedDates.AddRange(this.mdtStartDate.Value, this.SelectedDates.First());
                    }
                    else
                    {
                        this.SelectedDates.AddRange(this.SelectedDates.First(), mdtStartDate.Value);
                    }                    
                }
            }
            else if (this.SelectionMode == CalendarSelectionMode.SingleDate)
            {
                // In single-date mode the chosen day is both start and end, so a save reports a
                // one-day range.
                moStartDate = null;
                moEndDate = null;
                if (this.SelectedDate != null)
                {
                    this.StartDate = this.SelectedDate.Value;
                    this.EndDate = this.SelectedDate.Value;
                }
            }
        }
    }
}
