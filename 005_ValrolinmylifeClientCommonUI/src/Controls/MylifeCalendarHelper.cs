/*
 * Attached properties that let each calendar day cell work out its place in a selected range:
 * whether it is the range's start, its end, or a lone selected day. A cell is given its own Date
 * plus the range's StartDate and EndDate. A change to any of the three recomputes three read-only
 * flags through CheckDates, and the cell's style can trigger on those flags. The flags' setters
 * are private, so only CheckDates writes them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.CommonUI.Controls
{
    public class MylifeCalendarHelper
    {

        #region Attached Date Dependency property

        public static DateTime GetDate(DependencyObject obj)
        {
            return (DateTime)obj.GetValue(DateProperty);
        }

        public static void SetDate(DependencyObject obj, DateTime value)
        {
            obj.SetValue(DateProperty, value);
        }

        public static readonly DependencyProperty DateProperty =
            DependencyProperty.RegisterAttached("Date", typeof(DateTime), typeof(MylifeCalendarHelper), new PropertyMetadata()
            {
                PropertyChangedCallback = new PropertyChangedCallback(DatePropertyChanged)
            });

        /// <summary>
        /// The stored value is truncated to midnight, so a start carrying a time of day still
        /// matches a cell's Date in CheckDates. The cell's own Date is compared as stored.
        /// </summary>
        public static DateTime? GetStartDate(DependencyObject obj)
        {
            DateTime? date = (DateTime?)obj.GetValue(StartDateProperty);
            return date == null ? null : date.Value.Date;
        }

        public static void SetStartDate(DependencyObject obj, DateTime value)
        {
            obj.SetValue(StartDateProperty, value);
        }

        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.RegisterAttached("StartDate", typeof(DateTime?), typeof(MylifeCalendarHelper), new PropertyMetadata(null, StartDateChanged));

        /// <summary>
        /// Truncated to midnight for the same comparison in CheckDates.
        /// </summary>
        public static DateTime? GetEndDate(DependencyObject obj)
        {
            DateTime? date = (DateTime?)obj.GetValue(EndDateProperty);
            return date == null ? null : date.Value.Date;
        }

        public static void SetEndDate(DependencyObject obj, DateTime value)
        {
            obj.SetValue(EndDateProperty, value);
        }

        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.RegisterAttached("EndDate", typeof(DateTime?), typeof(MylifeCalendarHelper), new PropertyMetadata(null, EndDateChanged));

        #endregion

        #region Dependency changed

        private static void DatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckDates(d);
        }

        private static void StartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckDates(d);
        }

        private static void EndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CheckDates(d);
        }

        /// <summary>
        /// Sets at most one of the three flags. The start takes priority over the end when both
        /// equal the cell's date. Example: with a range from the 3rd to the 10th, the 3rd gets
        /// IsStartDate, the 10th gets IsEndDate, and the 5th gets none. With start 3rd and end
        /// null, the 3rd gets IsSingleDate.
        /// </summary>
        private static void CheckDates(DependencyObject d)
        {
            SetIsStartDate(d, false);
            SetIsSingleDate(d, false);
            SetIsEndDate(d, false);
            DateTime thisDate = GetDate(d);
            DateTime? endDate = GetEndDate(d);
            DateTime? startDate = GetStartDate(d);

            // The cell is neither bound, so all flags stay false; days inside the range are not
            // flagged here.
            if (startDate != thisDate && endDate != thisDate)
            {
                SetIsStartDate(d, false);
                SetIsSingleDate(d, false);
                SetIsEndDate(d, false);
                return;
            }

            if (startDate == thisDate)
            {
                // An open or one-day range makes its only day a single date rather than a start.
                if (endDate == null || endDate == thisDate)// means this only day is selected in this range
                {
                    SetIsSingleDate(d, true);
                    SetIsStartDate(d, false);
                    SetIsEndDate(d, false);
                }
                else
                {
                    SetIsSingleDate(d, false);
                    SetIsEndDate(d, false);
                    SetIsStartDate(d, true);
                }
            }
            else
            {
                // Reached only when the end matches and the start does not, including when the
                // start is null.
                SetIsSingleDate(d, false);
                SetIsStartDate(d, false);
                SetIsEndDate(d, true);
            }
        }
        #endregion

        #region Read only dependency property are you asking me???

        /// <summary>
        /// The key needed to write the flag is kept private; the public IsStartDateProperty exposes
        /// it for reading and for style triggers only.
        /// </summary>
        private static readonly DependencyPropertyKey IsStartDate =
            DependencyProperty.RegisterAttachedReadOnly("IsStartDate", typeof(bool), typeof(MylifeCalendarHelper), new PropertyMetadata());

        public static readonly DependencyProperty IsStartDateProperty = MylifeCalendarHelper.IsStartDate.DependencyProperty;

        public static bool GetIsStartDate(DependencyObject obj)
        {
            return (bool)obj.GetValue(MylifeCalendarHelper.IsStartDateProperty);
        }

        private static void SetIsStartDate(DependencyObject obj, bool value)
        {
            obj.SetValue(MylifeCalendarHelper.IsStartDate, value);
        }

        private static readonly DependencyPropertyKey IsEndDate =
            DependencyProperty.RegisterAttachedReadOnly("IsEndDate", typeof(bool), typeof(MylifeCalendarHelper), new PropertyMetadata());

        public static readonly DependencyProperty IsEndDateProperty = MylifeCalendarHelper.IsEndDate.DependencyProperty;

        public static bool GetIsEndDate(DependencyObject obj)
        {
            return (bool)obj.GetValue(MylifeCalendarHelper.IsEndDateProperty);
        }

        private static void SetIsEndDate(DependencyObject obj, bool value)
        {
            obj.SetValue(MylifeCalendarHelper.IsEndDate, value);
        }

        private static readonly DependencyPropertyKey IsSingleDate =
            DependencyProperty.RegisterAttachedReadOnly("IsSingleDate", typeof(bool), typeof(MylifeCalendarHelper), new PropertyMetadata());

        public static readonly DependencyProperty IsSingleDateProperty = MylifeCalendarHelper.IsSingleDate.DependencyProperty;

        public static bool GetIsSingleDate(DependencyObject obj)
        {
            return (bool)obj.GetValue(MylifeCalendarHelper.IsSingleDateProperty);
        }

        private static void SetIsSingleDate(DependencyObject obj, bool value)
        {
            obj.SetValue(MylifeCalendarHelper.IsSingleDate, value);
        }
        #endregion
    }
}
