/*
 * Code-behind for a selector that switches between a time-range view and a single-day view,
 * exposing its inputs as dependency properties. The two checked handlers set a static flag
 * recording whether single-day mode is active, enable or disable the date picker, and raise
 * SelectedChartChanged. When MylifeChartData changes, the control forwards the old and new values
 * through ChartDataChanged and, in single-day mode, enables the picker only while data is present.
 * SelectedDateRange bounds the picker's selectable dates, and picking a date raises
 * SelectedDateChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI.Converter;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DayByDayChartSelector.xaml
    /// </summary>
    public partial class DayByDayChartSelector : UserControl
    {
        /// <summary>
        /// Defaults to TimeRange; the checked handlers below do not write it, so it changes only
        /// when a binding or caller sets it.
        /// </summary>
        public static readonly DependencyProperty SelectedChartProperty =
            DependencyProperty.Register("SelectedChart", typeof(eDayByDaySelectedView), typeof(DayByDayChartSelector),
                new PropertyMetadata(eDayByDaySelectedView.TimeRange));

        public static readonly DependencyProperty TimeRangeSelectedCommandProperty =
            DependencyProperty.Register("TimeRangeSelectedCommand", typeof(ICommand), typeof(DayByDayChartSelector),
                                        new PropertyMetadata(null));

        public static readonly DependencyProperty SingleDaySelectedCommandProperty =
            DependencyProperty.Register("SingleDaySelectedCommand", typeof(ICommand), typeof(DayByDayChartSelector),
                                        new PropertyMetadata(null));

        /// <summary>
        /// Every change of value, including to null, runs OnChartDataChanged.
        /// </summary>
        public static readonly DependencyProperty MylifeChartDataProperty =
            DependencyProperty.Register("MylifeChartData", typeof(cMylifeChartData), typeof(DayByDayChartSelector), 
                                        new PropertyMetadata(null, OnChartDataChanged));

        /// <summary>
        /// Despite its field name, this registers the property "Formatting", which the Formatting
        /// wrapper reads and writes.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty =
            DependencyProperty.Register("Formatting", typeof(iFormatting), typeof(DayByDayChartSelector), 
                                        new PropertyMetadata(null));

        /// <summary>
        /// Each change runs OnSelectedDateRangeChanged, which copies the range onto the date
        /// picker's limits.
        /// </summary>
        public static readonly DependencyProperty SelectedDateRangeProperty =
            DependencyProperty.Register("SelectedDateRange", typeof(SelectedDateServiceModel), typeof(DayByDayChartSelector), 
                                        new PropertyMetadata(null, OnSelectedDateRangeChanged));

        public DayByDayChartSelector()
        {
            InitializeComponent();
        }

        public event EventHandler<eDayByDaySelectedView> SelectedChartChanged;
        public event EventHandler<DateTime> SelectedDateChanged;

        public eDayByDaySelectedView SelectedChart
        {
            get { return (eDayByDaySelectedView)GetValue(SelectedChartProperty); }
            set { SetValue(SelectedChartProperty, value); }
        }

        public ICommand TimeRangeSelectedCommand
        {
            get { return (ICommand)GetValue(TimeRangeSelectedCommandProperty); }
            set { SetValue(TimeRangeSelectedCommandProperty, value); }
        }

        public ICommand SingleDaySelectedCommand
        {
            get { return (ICommand)GetValue(SingleDaySelectedCommandProperty); }
            set { SetValue(SingleDaySelectedCommandProperty, value); }
        }

        public cMylifeChartData MylifeChartData
        {
            get { return (cMylifeChartData)GetValue(MylifeChartDataProperty); }
            set { SetValue(MylifeChartDataProperty, value); }
        }

        private static void OnChartDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with DayByDayChartSelector as its
            // owner.
            var loControl = (DayByDayChartSelector)d;
            if (loControl.ChartDataChanged != null)
            {
                // Listeners receive both values, so they can tell a replacement from a clear,
                // where New is null.
                loControl.ChartDataChanged.Invoke(loControl, new cChartDataChangedEventArgs { Old = (cMylifeChartData)e.OldValue, New = (cMylifeChartData)e.NewValue });
            }
            // The flag is static, so this follows the mode last chosen in any instance of the
            // control; in time-range mode the picker is left disabled.
            if (mbSelectedDayChecked)
            {
                // For example, when the data is set to null while single day is checked, the
                // picker becomes disabled; new non-null data enables it again.
                loControl.DatePickerControl.Enabled = loControl.MylifeChartData != null;
            }
        }

        public event EventHandler<cChartDataChangedEventArgs> ChartDataChanged;

        public iFormatting Formatting
        {
            get { return (iFormatting)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        public SelectedDateServiceModel SelectedDateRange
        {
            get { return (SelectedDateServiceModel)GetValue(SelectedDateRangeProperty); }
            set { SetValue(SelectedDateRangeProperty, value); }
        }

        private static void OnSelectedDateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var loControl = ((DayByDayChartSelector)d).DatePickerControl;
            var loSelectedDateRange = e.NewValue as SelectedDateServiceModel;
            // A null or unrelated value clears both limits, leaving the picker unbounded.
            if (loSelectedDateRange == null)
            {
                loControl.MinDate = null;
                loControl.MaxDate = null;
            }
            else
            {
                // The picker's selectable dates become the range's DateFrom through DateTo.
                loControl.MinDate = loSelectedDateRange.DateFrom;
                loControl.MaxDate = loSelectedDateRange.DateTo;
            }
        }

        public class cChartDataChangedEventArgs : EventArgs
        {
            public cMylifeChartData Old { get; set; }
            public cMylifeChartData New { get; set; }
        }


        /// <summary>
        /// One value is shared by every instance; the checked handlers write it and
        /// OnChartDataChanged reads it.
        /// </summary>
        private static bool mbSelectedDayChecked;


        private void timeRange_checked(object poSender, RoutedEventArgs poEventArgs)
        {
            mbSelectedDayChecked = false;
            // Time-range mode disables the picker whether or not chart data is present.
            DatePickerControl.Enabled = false;
            if (SelectedChartChanged != null) SelectedChartChanged(this, eDayByDaySelectedView.TimeRange);
        }

        private void selectedDay_checked(object poSender, RoutedEventArgs poEventArgs)
        {
            mbSelectedDayChecked = true;
            // Single-day mode enables the picker only once chart data exists; OnChartDataChanged
            // updates this later as the data changes.
            DatePickerControl.Enabled = MylifeChartData != null;
            if (SelectedChartChanged != null) SelectedChartChanged(this, eDayByDaySelectedView.SelectedDay);
        }

        private void DatePickerControl_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            // The event carries a non-nullable DateTime, so an empty selection is reported as
            // DateTime.MinValue, and handlers must treat that value as no date.
            if (SelectedDateChanged != null) SelectedDateChanged(this, DatePickerControl.SelectedDate ?? DateTime.MinValue);
        }
    }
}
