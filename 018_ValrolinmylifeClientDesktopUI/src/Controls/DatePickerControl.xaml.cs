/*
 * Shows a date with back and forward buttons and a popup calendar, and exposes the chosen date as
 * the bindable SelectedDate. Every change to SelectedDate raises the bubbling SelectedDateChanged
 * routed event, whether it comes from a binding, the buttons, the save command or clamping by
 * MinDate and MaxDate. MinDate and MaxDate each clamp SelectedDate and keep one open-ended
 * blackout range in the embedded calendar. The save and cancel commands clear
 * KalendarCurrentlyVisible, which raises PropertyChanged for bindings, and opening the popup seeds
 * the calendar with the current date.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.Common.Tools;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DatePickerControl.xaml
    /// </summary>
    public partial class DatePickerControl : UserControl, INotifyPropertyChanged
    {
        #region Member
        /// <summary>
        /// Backing field for KalendarCurrentlyVisible, which is a plain CLR property and not a
        /// dependency property.
        /// </summary>
        private bool mbKalendarCurrentlyVisible;
        #endregion

        #region Bindings
        /// <summary>
        /// Wraps the routed event so handlers can be attached in XAML and bubble up from this
        /// control.
        /// </summary>
        public event RoutedEventHandler SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }
        public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DatePickerControl));

        /// <summary>
        /// Despite the field name, this is registered under the name "Formatting" and backs the
        /// Formatting property.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty = DependencyProperty.Register(
            "Formatting", typeof(iFormatting), typeof(DatePickerControl), new PropertyMetadata(null));

        public iFormatting Formatting
        {
            get { return (iFormatting)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        /// <summary>
        /// The default is DateTime.Now evaluated once, when the static field is initialized, so
        /// every instance shares that same default moment.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(DateTime.Now, OnSelectedDateChanged));
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }
        /// <summary>
        /// Runs on every value change, including the clamping in OnMinDateChanged and
        /// OnMaxDateChanged, so a single MinDate change can raise SelectedDateChanged.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oDatePicker = d as DatePickerControl;
            RoutedEventArgs poRoutedEventArgs = new RoutedEventArgs(SelectedDateChangedEvent);
            oDatePicker.RaiseEvent(poRoutedEventArgs);
        }

        public bool KalendarCurrentlyVisible
        {
            get => mbKalendarCurrentlyVisible; set
            {
                mbKalendarCurrentlyVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KalendarCurrentlyVisible)));
            }
        }

        /// <summary>
        /// A new RelayCommand is created on each read of this property.
        /// </summary>
        public ICommand CancelRelayCommand => new RelayCommand(Cancel);
        public static readonly DependencyProperty SaveChangesCommandProperty = DependencyProperty.Register("SaveChangesCommand", typeof(RelayCommand<SelectedDateServiceModel>), typeof(DatePickerControl), new PropertyMetadata(null));
        public RelayCommand<SelectedDateServiceModel> SaveChangesCommand
        {
            get { return (RelayCommand<SelectedDateServiceModel>)GetValue(SaveChangesCommandProperty); }
            set { SetValue(SaveChangesCommandProperty, value); }
        }

        public ICommand PreviousDateCommand
        {
            get { return (ICommand)GetValue(PreviousDateCommandProperty); }
            set { SetValue(PreviousDateCommandProperty, value); }
        }
        public static readonly DependencyProperty PreviousDateCommandProperty = DependencyProperty.Register("PreviousDateCommand", typeof(ICommand), typeof(DatePickerControl), new PropertyMetadata(null));

        public ICommand NextDateCommand
        {
            get { return (ICommand)GetValue(NextDateCommandProperty); }
            set { SetValue(NextDateCommandProperty, value); }
        }
        public static readonly DependencyProperty NextDateCommandProperty = DependencyProperty.Register("NextDateCommand", typeof(ICommand), typeof(DatePickerControl), new PropertyMetadata(null));

        public event PropertyChangedEventHandler PropertyChanged;

        public Visibility IconVisibility
        {
            get { return (Visibility)GetValue(IconVisibilityProperty); }
            set { SetValue(IconVisibilityProperty, value); }
        }
        public static readonly DependencyProperty IconVisibilityProperty = DependencyProperty.Register(
            "IconVisibility", typeof(Visibility), typeof(DatePickerControl), new PropertyMetadata(Visibility.Visible));

        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled", typeof(bool), typeof(DatePickerControl), new PropertyMetadata(true, OnEnabledChanged));
        /// <summary>
        /// Disables only the back, forward and toggle parts; the control itself keeps its own
        /// IsEnabled.
        /// </summary>
        private static void OnEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oDatePicker = d as DatePickerControl;
            var flag = (bool)e.NewValue;
            oDatePicker.btnBack.IsEnabled = flag;
            oDatePicker.btnForward.IsEnabled = flag;
            oDatePicker.DatePickerToggle.IsEnabled = flag;
        }

        public DateTime? MinDate
        {
            get { return (DateTime?)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }
        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
            "MinDate", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(null, OnMinDateChanged));

        public SolidColorBrush DateBackground
        {
            get { return (SolidColorBrush)GetValue(DateBackgroundProperty); }
            set { SetValue(DateBackgroundProperty, value); }
        }
        public static readonly DependencyProperty DateBackgroundProperty = DependencyProperty.Register(
            nameof(DateBackground), typeof(SolidColorBrush), typeof(DatePickerControl), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// A null MinDate clears every blackout range, including one set by MaxDate. A new value
        /// replaces the range from the previous MinDate.
        /// </summary>
        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oDatePicker = d as DatePickerControl;
            var newDateTime = e.NewValue as DateTime?;
            if (!newDateTime.HasValue)
            {
                oDatePicker.CalendarControl.BlackoutDates.Clear();
                return;
            }

            // A null SelectedDate compares as false, so it stays null rather than being raised to
            // MinDate.
            if (oDatePicker.SelectedDate < newDateTime.Value)
            {
                oDatePicker.SelectedDate = newDateTime.Value;
            }
            // The earlier MinDate range is found by its Start of DateTime.MinValue, so only one
            // lower bound range exists at a time.
            var oOldMinRange = oDatePicker.CalendarControl.BlackoutDates.FirstOrDefault(r => r.Start == DateTime.MinValue);
            if (oOldMinRange != null)
            {
                oDatePicker.CalendarControl.BlackoutDates.Remove(oOldMinRange);
            }
            // Blacks out everything before the minimum; a MinDate of 10 March blocks MinValue
            // through 9 March.
            oDatePicker.CalendarControl.BlackoutDates.Add(new CalendarDateRange(DateTime.MinValue, newDateTime.Value.AddDays(-1)));
        }

        public DateTime? MaxDate
        {
            get { return (DateTime?)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }
        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
            "MaxDate", typeof(DateTime?), typeof(DatePickerControl), new PropertyMetadata(null, OnMaxDateChanged));
        /// <summary>
        /// Mirrors OnMinDateChanged: a null MaxDate also clears the MinDate blackout, and a new
        /// value replaces the range from the previous MaxDate.
        /// </summary>
        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oDatePicker = d as DatePickerControl;
            var newDateTime = e.NewValue as DateTime?;
            if (!newDateTime.HasValue)
            {
                oDatePicker.CalendarControl.BlackoutDates.Clear();
                return;
            }

            // As with MinDate, a null SelectedDate is left unchanged.
            if (oDatePicker.SelectedDate > newDateTime.Value)
            {
                oDatePicker.SelectedDate = newDateTime.Value;
            }
            // The previous MaxDate range is recognized by its End of DateTime.MaxValue.
            var oOldMaxRange = oDatePicker.CalendarControl.BlackoutDates.FirstOrDefault(r => r.End == DateTime.MaxValue);
            if (oOldMaxRange != null)
            {
                oDatePicker.CalendarControl.BlackoutDates.Remove(oOldMaxRange);
            }
            // A MaxDate of 20 March blocks 21 March through DateTime.MaxValue.
            oDatePicker.CalendarControl.BlackoutDates.Add(new CalendarDateRange(newDateTime.Value.AddDays(1), DateTime.MaxValue));
        }
        #endregion

        public DatePickerControl()
        {
            this.InitializeComponent();
            // Replaces the transparent default from the property metadata with the application's
            // "BackgroundGray" brush.
            this.DateBackground = Application.Current.FindResource("BackgroundGray") as SolidColorBrush;
            // The save command is set locally here; a binding on SaveChangesCommand would replace
            // it.
            this.SaveChangesCommand = new RelayCommand<SelectedDateServiceModel>(SaveChanges);

            // Validation adorners are drawn around the toggle button instead of the whole user
            // control.
            Validation.SetValidationAdornerSite(this, this.DatePickerToggle); //Weil der Button sein eigenes Reference Template hat
        }

        /// <summary>
        /// Always hides the calendar; a null selection closes it without changing SelectedDate.
        /// </summary>
        private void SaveChanges(SelectedDateServiceModel poSelectedDate)
        {
            this.KalendarCurrentlyVisible = false;
            if (poSelectedDate != null)
            {
                this.SelectedDate = poSelectedDate.DateFrom;
            }
        }

        private void Cancel()
        {
            this.KalendarCurrentlyVisible = false;
        }

        /// <summary>
        /// Steps one day back but never below MinDate; a selection already before MinDate snaps to
        /// MinDate instead of moving further.
        /// </summary>
        private void btnBack_clicked(object poSender, RoutedEventArgs poEventArgs)
        {
            if (!this.SelectedDate.HasValue)
            {
                return;
            }
            if (this.MinDate.HasValue)
            {
                if (this.SelectedDate.Value.Date == this.MinDate.Value.Date)
                {
                    return;
                }
                else if (this.SelectedDate.Value.Date < this.MinDate.Value.Date)
                {
                    this.SelectedDate = this.MinDate;
                    return;
                }
            }

            // The time part is dropped: 5 May 14:30 becomes 4 May 00:00.
            this.SelectedDate = this.SelectedDate.Value.Date.AddDays(-1);
        }

        /// <summary>
        /// Steps one day forward, refusing any day after today and honouring MaxDate.
        /// </summary>
        private void btnForward_click(object poSender, RoutedEventArgs poEventArgs)
        {
            if (!this.SelectedDate.HasValue)
            {
                return;
            }
            // Holds the candidate next day; when today is selected it is tomorrow, which the check
            // below rejects.
            var oheutigesDatum = this.SelectedDate.Value.Date.AddDays(1);
            if (oheutigesDatum.Date > DateTime.Now.Date)
            {
                return;
            }
            // Because the future check runs first, a date already after today is left as is even
            // if it lies above MaxDate.
            if (this.MaxDate.HasValue)
            {
                if (this.SelectedDate.Value.Date == this.MaxDate.Value.Date)
                {
                    return;
                }
                else if (this.SelectedDate.Value.Date > this.MaxDate.Value.Date)
                {
                    this.SelectedDate = this.MaxDate;
                    return;
                }
            }

            this.SelectedDate = oheutigesDatum;
        }

        /// <summary>
        /// Each time the popup opens, the calendar starts from the currently selected date.
        /// </summary>
        private void Popup_Opened(object poSender, EventArgs poEventArgs)
        {
            this.CalendarControl.InitDate = this.SelectedDate;
        }
    }
}
