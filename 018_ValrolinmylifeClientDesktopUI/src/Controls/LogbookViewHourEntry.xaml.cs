/*
 * Code-behind for one hour cell in a logbook view. It carries the day it shows as SelectedDate and
 * toggles a selection frame through IsSelected. A double click on an inner items control is turned
 * into a SelectedEventDateMessage on the default MvvmLight messenger. The message carries that
 * date, the hour from the clicked item's model and the clicked control, so other listeners can act
 * on it without holding a reference to this cell.
 */
using GalaSoft.MvvmLight.Messaging;
using NodaTime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.Services.Reports;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for LogbookViewHourEntry.xaml
    /// </summary>
    public partial class LogbookViewHourEntry : UserControl
    {
        #region dependency properties
        /// <summary>
        /// Registered without metadata, so until set it holds default(LocalDate) and no callback
        /// runs on change.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(LocalDate), typeof (LogbookViewHourEntry));

        /// <summary>
        /// Defaults to false; the change callback redraws the border frame on every change, whether
        /// set in code or through a binding.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(LogbookViewHourEntry), new PropertyMetadata(false, OnIsSelectedChanged));
        #endregion
        /// <summary>
        /// Corner radius used for the selected frame, cached once so each selection change does not
        /// look up the resource again.
        /// </summary>
        private CornerRadius moSelectedRadius;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogbookViewHourEntry"/> class.
        /// </summary>
        public LogbookViewHourEntry()
        {
            InitializeComponent();
            // FindResource throws if the application has no "CornerRadius" resource, so the
            // control cannot be built without it.
            this.moSelectedRadius = (CornerRadius)Application.Current.FindResource("CornerRadius");
        }

        public LocalDate SelectedDate
        {
            get { return (LocalDate)this.GetValue(SelectedDateProperty); }
            set { this.SetValue(SelectedDateProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {    
            bool? lbSelect = e.NewValue as bool?;
            // A null or false value clears the frame to square corners and zero thickness; true
            // sets a 2-pixel border with the cached radius.
            if(lbSelect == null || lbSelect == false)
            {
                ((LogbookViewHourEntry)d).border.CornerRadius = new CornerRadius(0);
                ((LogbookViewHourEntry)d).border.BorderThickness = new Thickness(0);
            }
            else
            {
                ((LogbookViewHourEntry)d).border.BorderThickness = new Thickness(2);
                ((LogbookViewHourEntry)d).border.CornerRadius = ((LogbookViewHourEntry) d).moSelectedRadius;
            }
        }

        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The sender's DataContext is expected to be a cHourEventSortModel, whose HourTime
            // goes into the message with this cell's date.
            var loItemsControl = sender as ItemsControl;
            var loModel = loItemsControl.DataContext as cHourEventSortModel;
            Messenger.Default.Send<SelectedEventDateMessage>(new SelectedEventDateMessage(this.SelectedDate, loModel.HourTime, loItemsControl));
        }
    }
}
