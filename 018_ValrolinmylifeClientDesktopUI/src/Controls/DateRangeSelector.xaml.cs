/*
 * Lets the user pick a date range, either a preset kind from a combo box or a custom span from a
 * calendar popup, and keeps that choice in step with an iUIDateSelectionService. The service
 * arrives through the DateRangeSelectorService dependency property, whose change callback loads
 * the current range, subscribes to the service's events and wires the combo box handler. Service
 * events come back in through ResetUI and the On...Changed handlers, which refresh SelectedRange
 * and the combo selection. User actions go out through the navigation commands, the combo box
 * handler and SaveChanges. IsSecondary decides whether the control works on the primary or the
 * second range of the shared service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DateRangeSelector.xaml
    /// </summary>
    public partial class DateRangeSelector : INotifyPropertyChanged
    {
        #region Dependency properties

        /// <summary>
        /// Backing store for the Formatting property; it is registered under the name Formatting,
        /// which is the name bindings must use.
        /// </summary>
        public static readonly DependencyProperty MyPropertyProperty = 
            DependencyProperty.Register("Formatting", 
                typeof(iFormatting), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null));


        /// <summary>
        /// Enable or disable Calendar access
        /// </summary>
        public static readonly DependencyProperty IsCalendarAvailableProperty = 
            DependencyProperty.Register("IsCalendarAvailable", 
                typeof(bool), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(true));

        /// <summary>
        /// Holds the range the control shows. Several methods set it to null and then back to a
        /// range, so bindings always see a change even when the new value equals the old one.
        /// </summary>
        public static readonly DependencyProperty SelectedRangeProperty = 
            DependencyProperty.Register("SelectedRange",
                typeof(SelectedDateServiceModel), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null, OnSelectedRangeChanged));

        public static readonly DependencyProperty PreviousDateCommandProperty = 
            DependencyProperty.Register("PreviousDateCommand", 
                typeof(ICommand), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty NextDateCommandProperty = 
            DependencyProperty.Register("NextDateCommand", 
                typeof(ICommand), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty LastDateCommandProperty = 
            DependencyProperty.Register("LastDateCommand", 
                typeof(ICommand), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null));

        /// <summary>
        /// Set in the constructor to a command that runs SaveChanges with the range chosen in the
        /// calendar.
        /// </summary>
        public static readonly DependencyProperty SaveChangesCommandProperty = 
            DependencyProperty.Register("SaveChangesCommand", 
                typeof(RelayCommand<SelectedDateServiceModel>), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(null));

        public static readonly DependencyProperty DateRangKindSelectionVisibilityProperty = 
            DependencyProperty.Register("DateRangKindSelectionVisibility", 
                typeof(Visibility), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ArrorNavigationVisibilityProperty = 
            DependencyProperty.Register("ArrorNavigationVisibility", 
                typeof(Visibility), 
                typeof(DateRangeSelector), 
                new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Chooses between the primary and second range in every service call and event
        /// subscription; it must hold its final value before DateRangeSelectorService is assigned.
        /// </summary>
        private bool mbIsSecondary;
        private bool mbKalendarCurrentlyVisible;
        /// <summary>
        /// The preset kinds offered in the combo box; every lookup that selects a combo item
        /// searches this collection by DateRange.
        /// </summary>
        private cModelSorter<cDateRangeWrapper> mcolAvailableDateRanges;
        /// <summary>
        /// SaveChanges writes this field directly and raises the notification itself, bypassing the
        /// SelectedComboBoxItem setter.
        /// </summary>
        private cPositionModel<cDateRangeWrapper> moSelectedComboBoxItem;
        /// <summary>
        /// Read only by Popup_Opened to decide which service range seeds the calendar.
        /// </summary>
        private bool mbIsSecondDateRange;
        #endregion

        #region Constructor
        public DateRangeSelector()
        {
            InitializeComponent();
            // The commands are stored as local dependency property values, so a template or
            // binding can reach them through the public properties.
            SaveChangesCommand = new RelayCommand<SelectedDateServiceModel>(SaveChanges);

            NextDateCommand = new RelayCommand(NextDateSelected);
            PreviousDateCommand = new RelayCommand(PreviousDateSelected);
            LastDateCommand = new RelayCommand(LastPossibleDate);
            // These four kinds are the only ones a combo item can match; a kind returned by the
            // service that is not listed here leaves SelectedComboBoxItem null.
            var loRanges = new List<cDateRangeWrapper>
            {
                new cDateRangeWrapper(eDateRangeKind.Today),
                new cDateRangeWrapper(eDateRangeKind.Last7Days),
                new cDateRangeWrapper(eDateRangeKind.LastMonth),
                new cDateRangeWrapper(eDateRangeKind.PersonalDateRange)
            };
            AvailableDateRanges = new cModelSorter<cDateRangeWrapper>(loRanges,new cNoSortingComparer());
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Each navigation method passes IsSecondary, so the service moves only the range this
        /// control represents.
        /// </summary>
        private void LastPossibleDate()
        {
            DateRangeSelectorService.SetLastPossibleDate(IsSecondary);
        }

        private void PreviousDateSelected()
        {
            DateRangeSelectorService.SetPreviousDateRange(IsSecondary);
        }

        private void NextDateSelected()
        {
            DateRangeSelectorService.SetNextDateRange(IsSecondary);
        }
        #endregion

        #region DateRangeSelectorService dependency property


        public bool IsSecondary
        {
            get { return mbIsSecondary; }
            set { mbIsSecondary = value; }
        }

        /// <summary>
        /// Closes the calendar, then either accepts the chosen range or restores the previous one.
        /// A range is rejected when it ends after today, or, for the secondary control, when the
        /// service reports that it overlaps the primary range or has a different number of dates.
        /// For example, on a secondary control whose primary covers 7 days, a 5-day pick is
        /// rejected and the old range is shown again. poSelectedDate.DateTo must have a value,
        /// because .Value is read without a check.
        /// </summary>
        private void SaveChanges(SelectedDateServiceModel poSelectedDate)
        {
            KalendarCurrentlyVisible = false;

            if (poSelectedDate.DateTo.Value.Date > DateTime.Today.Date
                || IsSecondary && (!DateRangeSelectorService.IsSecondaryDateRangeNotOverlapping(poSelectedDate) 
                    || !DateRangeSelectorService.HasSecondaryDateRangeSameAmountOfDatesAsPrimary(poSelectedDate)))
            {
                // A new model is built from the current range, and the property is cleared first,
                // so the calendar and any bindings re-read a value that differs from the rejected
                // one.
                var loOldSelectedRange = new SelectedDateServiceModel(SelectedRange);
                SelectedRange = null;
                SelectedRange = loOldSelectedRange;
                return;
            }
            
            SelectedRange = poSelectedDate;

            // The service decides which preset kind the chosen dates match, so a custom pick that
            // happens to cover the last seven days can show that preset in the combo box.
            eDateRangeKind loSelectedKind = DateRangeSelectorService.GetDateRangeKind(poSelectedDate);
            poSelectedDate.SelectedKindOfDateRange = loSelectedKind;

            // FirstOrDefault gives null when no preset matches the kind.
            moSelectedComboBoxItem = AvailableDateRanges.Where(x => x.Model.DateRange == loSelectedKind).FirstOrDefault();

            // Hands the range to the service only after it has passed validation and carries its
            // computed kind.
            DateRangeSelectorService.UpdateDateRangeData(poSelectedDate,IsSecondary);

            // The handler is detached while the combo box follows the new SelectedComboBoxItem;
            // otherwise the selection change would reach DateRangeSelectionChanged and push a kind
            // back to the service or reopen the calendar.
            DateRangeComboBOx.SelectionChanged -= DateRangeSelectionChanged;
            
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedComboBoxItem)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedRange)));
            DateRangeComboBOx.SelectionChanged += DateRangeSelectionChanged;
        }

        public iFormatting Formatting
        {
            get { return (iFormatting)GetValue(MyPropertyProperty); }
            set { SetValue(MyPropertyProperty, value); }
        }

        public bool IsCalendarAvailable
        {
            get { return (bool)GetValue(IsCalendarAvailableProperty); }
            set { SetValue(IsCalendarAvailableProperty, value); }
        }

        public SelectedDateServiceModel SelectedRange
        {
            get { return (SelectedDateServiceModel)GetValue(SelectedRangeProperty); }
            set { SetValue(SelectedRangeProperty, value); }
        }


        private static void OnSelectedRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }


        public ICommand PreviousDateCommand
        {
            get { return (ICommand)GetValue(PreviousDateCommandProperty); }
            set { SetValue(PreviousDateCommandProperty, value); }
        }

        public ICommand NextDateCommand
        {
            get { return (ICommand)GetValue(NextDateCommandProperty); }
            set { SetValue(NextDateCommandProperty, value); }
        }

        public ICommand LastDateCommand
        {
            get { return (ICommand)GetValue(LastDateCommandProperty); }
            set { SetValue(LastDateCommandProperty, value); }
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool KalendarCurrentlyVisible
        {
            get { return mbKalendarCurrentlyVisible; }
            set
            {
                mbKalendarCurrentlyVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(KalendarCurrentlyVisible)));
            }
        }

        /// <summary>
        /// Each read returns a new RelayCommand that wraps Cancel.
        /// </summary>
        public ICommand CancelRelayCommand
        {
            get { return new RelayCommand(Cancel); }
        }

        /// <summary>
        /// Closes the calendar without saving. If the combo box shows a kind other than the one
        /// matching the current SelectedRange, for example PersonalDateRange chosen just to open
        /// the calendar, it is set back to the matching preset. The handler is detached around that
        /// change so the reset is not sent to the service as a new choice.
        /// </summary>
        private void Cancel()
        {
            eDateRangeKind loCurrentRange = DateRangeSelectorService.GetDateRangeKind(SelectedRange);
            if (SelectedComboBoxItem == null || SelectedComboBoxItem.Model.DateRange != loCurrentRange)
            {
                DateRangeComboBOx.SelectionChanged -= DateRangeSelectionChanged;
                SelectedComboBoxItem = AvailableDateRanges?.Where(x => x.Model.DateRange == loCurrentRange).FirstOrDefault();
                DateRangeComboBOx.SelectionChanged += DateRangeSelectionChanged;
            }

            KalendarCurrentlyVisible= false;
        }

        private void btnBack_clicked(object poSender, RoutedEventArgs poEventArgs)
        {
            var currentDateRange = SelectedRange;
        }

        private void btnForward_click(object poSender, RoutedEventArgs poEventArgs)
        {
            var currentDateRange = SelectedRange;
        }

        public RelayCommand<SelectedDateServiceModel> SaveChangesCommand
        {
            get { return (RelayCommand<SelectedDateServiceModel>)GetValue(SaveChangesCommandProperty); }
            set { SetValue(SaveChangesCommandProperty, value); }
        }

        public Visibility DateRangKindSelectionVisibility
        {
            get { return (Visibility)GetValue(DateRangKindSelectionVisibilityProperty); }
            set { SetValue(DateRangKindSelectionVisibilityProperty, value); }
        }

        public Visibility ArrorNavigationVisibility
        {
            get { return (Visibility)GetValue(ArrorNavigationVisibilityProperty); }
            set { SetValue(ArrorNavigationVisibilityProperty, value); }
        }

        private void btnLastes_click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Raises PropertyChanged so the combo box reloads its items when the collection is
        /// replaced.
        /// </summary>
        public cModelSorter<cDateRangeWrapper> AvailableDateRanges
        {
            get { return mcolAvailableDateRanges; }
            set
            {
                mcolAvailableDateRanges = value;
                PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(nameof(AvailableDateRanges)));
            }
        }

        public cPositionModel<cDateRangeWrapper> SelectedComboBoxItem
        {
            get { return moSelectedComboBoxItem; }
            set
            {
                moSelectedComboBoxItem = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedComboBoxItem)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSecondDateRange
        {
            get
            { return mbIsSecondDateRange; }
            set { mbIsSecondDateRange = value; }
        }

        /// <summary>
        /// Assigning this property runs OnDateSelectionServiceChanged, which performs all event
        /// wiring between the control and the service.
        /// </summary>
        public iUIDateSelectionService DateRangeSelectorService
        {
            get { return (iUIDateSelectionService)GetValue(DateRangeSelectorServiceProperty); }
            set { SetValue(DateRangeSelectorServiceProperty, value); }
        }

        public static readonly DependencyProperty DateRangeSelectorServiceProperty =
        DependencyProperty.Register("DateRangeSelectorService",
            typeof(iUIDateSelectionService),
            typeof(DateRangeSelector),
            new PropertyMetadata(null, OnDateSelectionServiceChanged));

        /// <summary>
        /// Moves subscriptions from the old service to the new one. Only the first assignment, from
        /// null to a service, also loads SelectedRange from the service. A primary control listens
        /// to DateSelectionChanged, while a secondary one listens to SecondDateSelectionChanged and
        /// BothRangesChanged; both listen to DatePickerOnlyNeedsToUpdate. The combo selection is
        /// set while the combo handler is detached, so initializing it does not call back into the
        /// service.
        /// </summary>
        private static void OnDateSelectionServiceChanged(DependencyObject poOwnerControl, DependencyPropertyChangedEventArgs poPropertyWithOldAndNewVale)
        {
            var isSecond = ((DateRangeSelector)poOwnerControl).IsSecondary;

            // Reading IsSecondary here is why it must already be set when the service is bound.
            if (poPropertyWithOldAndNewVale.OldValue == null && poPropertyWithOldAndNewVale.NewValue != null)
            {
                if (!((DateRangeSelector)poOwnerControl).IsSecondary)
                {
                    ((DateRangeSelector)poOwnerControl).SelectedRange = ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).GetCurrentDateRange();
                }
                else
                {
                    ((DateRangeSelector)poOwnerControl).SelectedRange = ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).GetCurrentSecondDateRange();
                }
            }

            // Handlers are removed from the old service before any are added to the new one, so a
            // control that is given a new service never receives events from both.
            if (poPropertyWithOldAndNewVale.OldValue != null)
            {
                ((iUIDateSelectionService)poPropertyWithOldAndNewVale.OldValue).DatePickerOnlyNeedsToUpdate -=
                    ((DateRangeSelector)poOwnerControl).ResetUI;
                ((iUIDateSelectionService)poPropertyWithOldAndNewVale.OldValue).DateSelectionChanged -=
                    ((DateRangeSelector)poOwnerControl).OnPrimaryDateSelectionChanged;
                ((iUIDateSelectionService)poPropertyWithOldAndNewVale.OldValue).SecondDateSelectionChanged -=
                    ((DateRangeSelector)poOwnerControl).OnSecondDateSelectionChanged;
                ((iUIDateSelectionService)poPropertyWithOldAndNewVale.OldValue).BothRangesChanged -=
                     ((DateRangeSelector)poOwnerControl).OnBothRangesChanged;
                ((DateRangeSelector)poOwnerControl).DateRangeComboBOx.SelectionChanged -=
                    ((DateRangeSelector)poOwnerControl).DateRangeSelectionChanged;
            }

            // GetCurrentDateRange or GetCurrentSecondDateRange must return a non-null model here,
            // because its SelectedKindOfDateRange is read inside the lookup.
            if (poPropertyWithOldAndNewVale.NewValue != null)
            {
                if (!((DateRangeSelector)poOwnerControl).IsSecondary)
                {
                    ((DateRangeSelector)poOwnerControl).SelectedComboBoxItem = ((DateRangeSelector)poOwnerControl).AvailableDateRanges.Where(x =>
                        x.Model.DateRange == ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).GetCurrentDateRange().SelectedKindOfDateRange).FirstOrDefault();
                    ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).DateSelectionChanged +=
                        ((DateRangeSelector)poOwnerControl).OnPrimaryDateSelectionChanged;
                }
                else
                {
                    ((DateRangeSelector)poOwnerControl).SelectedComboBoxItem = ((DateRangeSelector)poOwnerControl).AvailableDateRanges.Where(x =>
                        x.Model.DateRange == ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).GetCurrentSecondDateRange().SelectedKindOfDateRange).FirstOrDefault();
                    ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).BothRangesChanged +=
                          ((DateRangeSelector)poOwnerControl).OnBothRangesChanged;
                    ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).SecondDateSelectionChanged +=
                        ((DateRangeSelector)poOwnerControl).OnSecondDateSelectionChanged;

                }
                ((DateRangeSelector)poOwnerControl).DateRangeComboBOx.SelectionChanged +=
                    ((DateRangeSelector)poOwnerControl).DateRangeSelectionChanged;
                ((iUIDateSelectionService)poPropertyWithOldAndNewVale.NewValue).DatePickerOnlyNeedsToUpdate +=
                    ((DateRangeSelector)poOwnerControl).ResetUI;


            }

        }

        /// <summary>
        /// Only index 1, the second range, is used, so the array must hold at least two elements.
        /// </summary>
        private void OnBothRangesChanged(object sender, SelectedDateServiceModel[] e)
        {
            OnSecondDateSelectionChanged(sender,e[1]);
        }

        /// <summary>
        /// Reloads the range and the combo selection from the service without treating them as a
        /// user choice. SelectedRange is set to null before the reload so bindings refresh even
        /// when the service returns the same model. The service must return a non-null range,
        /// because its SelectedKindOfDateRange is read afterwards.
        /// </summary>
        private void ResetUI(object sender, EventArgs e)
        {
            DateRangeComboBOx.SelectionChanged -= DateRangeSelectionChanged;
            SelectedRange = null;
            if (IsSecondary)
            {
                SelectedRange = DateRangeSelectorService.GetCurrentSecondDateRange();
            }
            else
            {
                SelectedRange = DateRangeSelectorService.GetCurrentDateRange();
            }
            
            SelectedComboBoxItem = AvailableDateRanges.Where(x => x.Model.DateRange == SelectedRange.SelectedKindOfDateRange).FirstOrDefault();
            DateRangeComboBOx.SelectionChanged += DateRangeSelectionChanged;
        }

        /// <summary>
        /// Shows a second range pushed by the service; the combo handler is detached while the
        /// matching preset is selected, so the update is not echoed back to the service.
        /// </summary>
        private void OnSecondDateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            SelectedRange = null;
            SelectedRange = e;
            DateRangeComboBOx.SelectionChanged -= DateRangeSelectionChanged;
            SelectedComboBoxItem = AvailableDateRanges.Where(x => x.Model.DateRange == e.SelectedKindOfDateRange).FirstOrDefault();
            DateRangeComboBOx.SelectionChanged += DateRangeSelectionChanged;
        }

        /// <summary>
        /// Same as OnSecondDateSelectionChanged for the primary range, and also raises
        /// PropertyChanged for SelectedRange for listeners of INotifyPropertyChanged.
        /// </summary>
        private void OnPrimaryDateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            SelectedRange = null;
            SelectedRange = e;
            DateRangeComboBOx.SelectionChanged -= DateRangeSelectionChanged;
            SelectedComboBoxItem = AvailableDateRanges.Where(x => x.Model.DateRange == e.SelectedKindOfDateRange).FirstOrDefault();
            DateRangeComboBOx.SelectionChanged += DateRangeSelectionChanged;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedRange)));
        }

        /// <summary>
        /// Reacts only to a real switch from one combo item to another. An empty RemovedItems list,
        /// as when the combo box gets its first selection, is ignored, as is a missing service or
        /// an empty AddedItems list. PersonalDateRange opens the calendar instead of changing the
        /// service; SaveChanges or Cancel completes it later. Any other kind goes straight to the
        /// service, which works out the dates.
        /// </summary>
        private void DateRangeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0 || DateRangeSelectorService == null || e.AddedItems.Count == 0)
            {
                return;
            }

            cPositionModel<cDateRangeWrapper> loModelWrapper = (cPositionModel<cDateRangeWrapper>)e.AddedItems[0];
            if (loModelWrapper.Model.DateRange== eDateRangeKind.PersonalDateRange)
            {
                KalendarCurrentlyVisible = true;
            }
            else
            {
                DateRangeSelectorService.UpdateDateRangeKind(loModelWrapper.Model.DateRange);
            }
        }

        /// <summary>
        /// Seeds the calendar with the service's current range each time the popup opens, choosing
        /// the range by IsSecondDateRange. Without a service the calendar receives null.
        /// </summary>
        private void Popup_Opened(object poSender, EventArgs poEventArgs)
        {
            SelectedDateServiceModel loDateRange;
            if (!IsSecondDateRange)
            {
                loDateRange = DateRangeSelectorService?.GetCurrentDateRange();
            }

            else
            {
                loDateRange = DateRangeSelectorService?.GetCurrentSecondDateRange();
            }
            CalendarControl.InitRange = loDateRange;
        }

        #endregion
    }
    /// <summary>
    /// Holds one preset kind for the combo box; every lookup in DateRangeSelector matches items by
    /// DateRange.
    /// </summary>
    public class cDateRangeWrapper {
        public eDateRangeKind DateRange { get; set; }

        public cDateRangeWrapper(eDateRangeKind peDateRange)
        {
            DateRange = peDateRange;
        }
    }
}
