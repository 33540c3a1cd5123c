/*
 * Drives the window where the user checks entries read from a device before import and decides,
 * row by row, whether each keeps its recorded time or takes a suggested one. The constructor
 * measures the clock offset between PC and device at readout, loads every entry with its suggested
 * time switched on, and hooks each row's change notifications through the collection's
 * CollectionChanged handler. A header checkbox reflects whether all rows use their suggestion, and
 * a guard flag makes the set-all and set-none calls return early while that state is being
 * published. Column clicks install a custom comparer on the collection's default view, and Cancel
 * and Import hand control back through delegates the caller sets.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NodaTime;
using Duration = NodaTime.Duration;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cDeviceImportValueCorrection : ViewModelBase
    {
        /// <summary>
        /// PC ticks minus device ticks at readout: positive when the PC clock is ahead of the
        /// device, negative when it is behind.
        /// </summary>
        private readonly Duration moClockDifferenceBetweenPcAndDevice;

        private readonly cDateTimeService moDateTimeService;
        private readonly cDeviceImportData moDeviceImportData;
        private readonly IExecutionContext moExecutionContext;
        private readonly iFormatting moFormatting;
        private readonly iMessageService moMessagingService;
        private readonly cManufacturerEventTypes moManufacturerEventTypes;

        private readonly cLanguageService moLanguageService;

        /// <summary>
        /// True only while UpdateSuggestedTimeHeaderCheckBox runs. UseAllOfSuggestedCorrections and
        /// UseNoneOfSuggestedCorrections return at once while it is set, so a handler of
        /// SuggestedTimeHeaderCheckBoxChangedEvent cannot rewrite the rows from inside that update.
        /// </summary>
        private bool mbBlockRecurringEventNotifications;
        private bool mbIsScrollBarThumbVisible;
        /// <summary>
        /// UpdateSuggestedTimeHeaderCheckBox writes this field directly, so its recomputation
        /// raises SuggestedTimeHeaderCheckBoxChangedEvent rather than PropertyChanged.
        /// </summary>
        private bool mbSuggestedTimeHeaderCheckBoxChecked;

        private ObservableCollection<cDeviceImportEntry> moEventsCollection;
        private cDeviceImportEntry moSelectedEvent;
        private string mtDateTimeOnDevice;
        private string mtDateTimeOnPc;
        private string mtSelectedItemUserComment;
        private string mtTimeOnDeviceLabel;
        private string mtTimeOnPcLabel;
        private string mtWindowTitle;
        /// <summary>
        /// Column path and direction from the last column click, stored by SortingByDataGridColumn.
        /// </summary>
        private string mtLastSortColumn;
        private ListSortDirection? meLastSortDirection;
        private bool mbIsWarningVisible;

        public cDeviceImportValueCorrection(
            cDeviceImportData poDeviceImportData,
            iFormatting poFormatting,
            cDateTimeService poDateTimeService,
            IExecutionContext poExecutionContext,
            iMessageService poMessagingService,
            cManufacturerEventTypes poManufacturerEventTypes,
            cLanguageService poLanguageService)
        {
            moClockDifferenceBetweenPcAndDevice = Duration.FromTicks(poDeviceImportData.PcDateTimeOnReadout.ToUnixTimeTicks() -
                                                                     poDeviceImportData.DeviceDateTimeOnReadout.ToUnixTimeTicks());
            moDeviceImportData = poDeviceImportData;
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            moExecutionContext = poExecutionContext;
            moMessagingService = poMessagingService;
            moManufacturerEventTypes = poManufacturerEventTypes;
            moLanguageService = poLanguageService;

            mbBlockRecurringEventNotifications = false;

            const double dMaxClockDelay = 10;
            // The warning shows when the clocks differ by more than 10 minutes either way, and the
            // bounds are exclusive. For example, PC 12:15 and device 12:00 gives +15 minutes and
            // shows the warning, while a difference of exactly -10 minutes does not.
            double dClockDiff = moClockDifferenceBetweenPcAndDevice.ToTimeSpan().TotalMinutes;
            if (dClockDiff > dMaxClockDelay || dClockDiff < -dMaxClockDelay)
            {
                IsWarningVisible = true;
            }
            else
            {
                IsWarningVisible = false;
            }

            TimeOnDeviceLabel = MylifeTranslationDesigner.GetString("TimeOnDevice");
            TimeOnPcLabel = MylifeTranslationDesigner.GetString("TimeOnPC");
            moEventsCollection = new ObservableCollection<cDeviceImportEntry>();
            // Subscribed before the entries are added, so the Add branch of the handler attaches
            // EntryPropertyChanged to every loaded row.
            moEventsCollection.CollectionChanged += EventsCollectionOnCollectionChanged;
            foreach (var loEntry in poDeviceImportData.DeviceReadoutEntries)
            {
                // Each row starts with its suggested time in use; the user unticks what to keep.
                loEntry.UseSuggestedDateTimeValue = true;
                // The flag is set before Add, while the row has no EntryPropertyChanged handler
                // yet, so loading triggers no header update per row; the single call at the end
                // covers all of them.
                moEventsCollection.Add(loEntry);
            }

            // Both commands are always enabled; OnCancelAction and OnImportDataAction do their own
            // checks.
            CancelCommand = new RelayCommand(OnCancelAction, () => true);
            ImportDataCommand = new RelayCommand(OnImportDataAction, () => true);

            WindowTitle = MylifeTranslationDesigner.GetString("Import");

            // Fills DateTimeOnPc and DateTimeOnDevice from the two readout times.
            UpdateClockLabels();

            // Starts the header checkbox from the rows loaded above: checked, as every row uses its
            // suggested time (All is true for no rows too).
            UpdateSuggestedTimeHeaderCheckBox();
        }

        public Action CancelAction { get; set; }

        public RelayCommand CancelCommand { get; private set; }

        public bool IsWarningVisible
        {
            get => mbIsWarningVisible;
            set => Set(() => IsWarningVisible, ref mbIsWarningVisible, value);
        }

        public string DateTimeOnDevice
        {
            get => mtDateTimeOnDevice;
            set => Set(() => DateTimeOnDevice, ref mtDateTimeOnDevice, value);
        }

        public string DateTimeOnPc
        {
            get => mtDateTimeOnPc;
            set => Set(() => DateTimeOnPc, ref mtDateTimeOnPc, value);
        }

        public ObservableCollection<cDeviceImportEntry> EventsCollection
        {
            get => moEventsCollection;
            set => Set(() => EventsCollection, ref moEventsCollection, value);
        }

        // The window as object: a field typed with a WPF class would keep the view model from
        // loading where WPF is missing.
        public Func<object> GetViewWindow { get; set; }

        public RelayCommand ImportDataCommand { get; private set; }

        public Action ImportRequestedAction { get; set; }

        public bool IsScrollBarThumbVisible
        {
            get => mbIsScrollBarThumbVisible;
            set => Set(() => IsScrollBarThumbVisible, ref mbIsScrollBarThumbVisible, value);
        }

        public cDeviceImportEntry SelectedEvent
        {
            get => moSelectedEvent;
            set => Set(() => SelectedEvent, ref moSelectedEvent, value);
        }

        /// <summary>
        /// Builds a new editor view model on each call around whatever row SelectedEvent holds at
        /// that moment, with fresh date and time picker controls. The time picker takes the user's
        /// preferred time format from the execution context.
        /// </summary>
        public cManageSuggestedEventDateTime GetManageSuggestedEventDateTimeVM()
        {
            return new cManageSuggestedEventDateTime(moSelectedEvent, moDateTimeService, moManufacturerEventTypes,
                new cDatePickerControl2(moDateTimeService),
                new cTimePickerControl(moLanguageService,
                    moExecutionContext.GetUserPreferences().PreferredTimeFormat, moFormatting, 1));
        }

        public string SelectedItemUserComment
        {
            get => mtSelectedItemUserComment;
            set => Set(() => SelectedItemUserComment, ref mtSelectedItemUserComment, value);
        }

        public bool SuggestedTimeHeaderCheckBoxChecked
        {
            get => mbSuggestedTimeHeaderCheckBoxChecked;
            set => Set(() => SuggestedTimeHeaderCheckBoxChecked, ref mbSuggestedTimeHeaderCheckBoxChecked, value);
        }

        public string TimeOnDeviceLabel
        {
            get => mtTimeOnDeviceLabel;
            set => Set(() => TimeOnDeviceLabel, ref mtTimeOnDeviceLabel, value);
        }

        public string TimeOnPcLabel
        {
            get => mtTimeOnPcLabel;
            set => Set(() => TimeOnPcLabel, ref mtTimeOnPcLabel, value);
        }

        public string WindowTitle
        {
            get => mtWindowTitle;
            set => Set(() => WindowTitle, ref mtWindowTitle, value);
        }

        /// <summary>
        /// Raised after each recomputation of the header checkbox state. Listeners read
        /// SuggestedTimeHeaderCheckBoxChecked, which that recomputation changes without a
        /// PropertyChanged notification.
        /// </summary>
        public event EventHandler SuggestedTimeHeaderCheckBoxChangedEvent;

        /// <summary>
        /// Records the clicked column's sort path and its current direction, and PerformSort then
        /// flips that direction: Ascending becomes Descending, while Descending or no direction
        /// becomes Ascending.
        /// </summary>
        public void SortingByDataGridColumn(DataGridColumn poColumn)
        {
            mtLastSortColumn = poColumn.SortMemberPath;
            meLastSortDirection = poColumn.SortDirection;
            PerformSort(mtLastSortColumn, meLastSortDirection, poColumn);
        }

        /// <summary>
        /// Sets every row to its suggested time, unless called from within a header update.
        /// </summary>
        public void UseAllOfSuggestedCorrections()
        {
            if (mbBlockRecurringEventNotifications)
            {
                return;
            }

            ToggleEventCorrectionUsageTo(true);
        }

        /// <summary>
        /// Clears the suggested-time choice on every row, with the same guard as
        /// UseAllOfSuggestedCorrections.
        /// </summary>
        public void UseNoneOfSuggestedCorrections()
        {
            if (mbBlockRecurringEventNotifications)
            {
                return;
            }

            ToggleEventCorrectionUsageTo(false);
        }

        /// <summary>
        /// Attaches EntryPropertyChanged to added rows and detaches it from removed ones, so a
        /// removed row no longer affects the header checkbox.
        /// </summary>
        private void EventsCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (cDeviceImportEntry eventCorrectionPresenter in e.OldItems)
                {
                    eventCorrectionPresenter.PropertyChanged -= EntryPropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (cDeviceImportEntry eventCorrectionPresenter in e.NewItems)
                {
                    eventCorrectionPresenter.PropertyChanged += EntryPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only a change to UseSuggestedDateTimeValue recomputes the header. During
        /// ToggleEventCorrectionUsageTo this can run once per row, and each run re-reads all rows.
        /// </summary>
        private void EntryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(cDeviceImportEntry.UseSuggestedDateTimeValue))
            {
                UpdateSuggestedTimeHeaderCheckBox();
            }
        }

        private void OnCancelAction()
        {
            // The user must answer yes to the question that closing cancels the import. Otherwise
            // the window stays open and CancelAction is not run.
            if (!moMessagingService.DisplayMessage(MylifeTranslationDesigner.GetString("Warning"),
                MylifeTranslationDesigner.GetString("Message_ClosingWindowWillCancelImport") + Environment.NewLine +
                MylifeTranslationDesigner.GetString("Message_DoYouWantToCloseThisWindow"), TypeOfMessage.Question, true))
            {
                return;
            }

            CancelAction?.Invoke();
        }

        private void OnImportDataAction()
        {
            // Without a handler the import button does nothing.
            if (ImportRequestedAction == null)
            {
                return;
            }

            ImportRequestedAction();
        }

        private void OnSuggestedTimeHeaderCheckBoxChangedEvent()
        {
            SuggestedTimeHeaderCheckBoxChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void PerformSort(string ptColumnName, ListSortDirection? peSortDirection, DataGridColumn poColumn)
        {
            // An empty path stops here. A null path is not caught and ends up with EmptyComparer
            // in cEventsImportTableSort.
            if (ptColumnName == string.Empty)
            {
                return;
            }

            ListSortDirection eSortDirection = peSortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            if (poColumn != null)
            {
                // Writes the new direction back to the column, so the DataGrid header shows it and
                // the next click flips from it.
                poColumn.SortDirection = eSortDirection;
            }

            // The default view of an ObservableCollection in WPF is a ListCollectionView. Setting
            // CustomSort replaces any earlier sort and re-sorts the view, while EventsCollection
            // itself keeps its load order.
            ListCollectionView lcvDataView = (ListCollectionView)CollectionViewSource.GetDefaultView(EventsCollection);
            var oSort = new cEventsImportTableSort(eSortDirection, ptColumnName);
            lcvDataView.CustomSort = oSort;
        }

        private void ToggleEventCorrectionUsageTo(bool poUseCorrection)
        {
            foreach (cDeviceImportEntry eventCorrectionPresenter in moEventsCollection)
            {
                eventCorrectionPresenter.UseSuggestedDateTimeValue = poUseCorrection;
            }
        }

        /// <summary>
        /// Shows full date and time for both clocks when their local dates differ, and time only
        /// when they match. For example, PC at 23:55 and device at 00:05 the next day fall on
        /// different dates, so both labels include the date.
        /// </summary>
        private void UpdateClockLabels()
        {
            LocalDateTime ldtPcDateTime = moDateTimeService.GetAsLocalDateTime(moDeviceImportData.PcDateTimeOnReadout);
            LocalDateTime ldtDeviceDateTime =
                moDateTimeService.GetAsLocalDateTime(moDeviceImportData.DeviceDateTimeOnReadout);
            if (ldtPcDateTime.Date != ldtDeviceDateTime.Date)
            {
                UpdateClocksWithDateTime(ldtPcDateTime, ldtDeviceDateTime);
                return;
            }

            UpdateClocksWithTime(ldtPcDateTime, ldtDeviceDateTime);
        }

        private void UpdateClocksWithDateTime(LocalDateTime ldtPcDateTime, LocalDateTime ldtDeviceDateTime)
        {
            DateTimeOnPc = moFormatting.GetShortDateAndTime(ldtPcDateTime, " ");
            DateTimeOnDevice = moFormatting.GetShortDateAndTime(ldtDeviceDateTime, " ");
        }

        private void UpdateClocksWithTime(LocalDateTime ldtPcDateTime, LocalDateTime ldtDeviceDateTime)
        {
            DateTimeOnPc = moFormatting.GetFormattedTime(ldtPcDateTime.TimeOfDay);
            DateTimeOnDevice = moFormatting.GetFormattedTime(ldtDeviceDateTime.TimeOfDay);
        }

        private void UpdateSuggestedTimeHeaderCheckBox()
        {
            // The flag is set for the whole update and cleared in finally, so an exception in a
            // listener cannot leave UseAllOfSuggestedCorrections and UseNoneOfSuggestedCorrections
            // blocked.
            mbBlockRecurringEventNotifications = true;
            try
            {
                // All returns true for an empty collection, so having no rows leaves the box
                // checked; a single unticked row unchecks it.
                mbSuggestedTimeHeaderCheckBoxChecked =
                    moEventsCollection.All(eventCorrectionPresenter => eventCorrectionPresenter.UseSuggestedDateTimeValue);
                OnSuggestedTimeHeaderCheckBoxChangedEvent();
            }
            finally
            {
                mbBlockRecurringEventNotifications = false;
            }
        }

        /// <summary>
        /// Chooses one comparer when built, from a case-sensitive ordinal match on the column's
        /// sort member path; any other path gets EmptyComparer. The direction is stored by the base
        /// class in moSortDirection.
        /// </summary>
        private class cEventsImportTableSort : cTableSortBase<cDeviceImportEntry>
        {
            public cEventsImportTableSort(ListSortDirection poSortDirection, string ptColumnName) : base(
                poSortDirection)
            {
                if (string.CompareOrdinal(ptColumnName, "TimeColumn") == 0)
                {
                    moComparerInUse = CompareByDateAndTime;
                }
                else if (string.CompareOrdinal(ptColumnName, "SuggestedTimeColumn") == 0)
                {
                    moComparerInUse = CompareByDateAndSuggestedDateAndTime;
                }
                else if (string.CompareOrdinal(ptColumnName, "EventColumn") == 0)
                {
                    moComparerInUse = CompareByType;
                }
                else if (string.CompareOrdinal(ptColumnName, "ValueColumn") == 0)
                {
                    moComparerInUse = CompareByValue;
                }
                else if (string.CompareOrdinal(ptColumnName, "InformationColumn") == 0)
                {
                    moComparerInUse = CompareByInformation;
                }
                else
                {
                    moComparerInUse = EmptyComparer;
                }
            }

            /// <summary>
            /// Ascending compares the full suggested date-time. Descending compares the date parts
            /// with y against x but the time parts with x against y: x on day 1 at 09:00 against y
            /// on day 2 at 07:00 gives a positive result, while two rows on one date at 08:00 and
            /// 09:00 give a negative one.
            /// </summary>
            private int CompareByDateAndSuggestedDateAndTime(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                if (moSortDirection == ListSortDirection.Ascending)
                {
                    return x.SuggestedDateTime.CompareTo(y.SuggestedDateTime);
                }

                int nCompareResult = y.SuggestedDateAsLocalDate.CompareTo(x.SuggestedDateAsLocalDate);
                if (nCompareResult != 0)
                {
                    return nCompareResult;
                }

                return x.SuggestedTimeAsLocalTime.CompareTo(y.SuggestedTimeAsLocalTime);
            }

            /// <summary>
            /// Ascending compares event date-times x against y; descending swaps the operands.
            /// </summary>
            private int CompareByDateAndTime(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                if (moSortDirection == ListSortDirection.Ascending)
                {
                    return x.EventDateTimeAsLocalTime.CompareTo(y.EventDateTimeAsLocalTime);
                }

                int nCompareResult = y.EventDateTimeAsLocalTime.CompareTo(x.EventDateTimeAsLocalTime);
                if (nCompareResult != 0)
                {
                    return nCompareResult;
                }

                return x.EventDateTimeAsLocalTime.CompareTo(y.EventDateTimeAsLocalTime);
            }

            private int CompareByInformation(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                return 0;
            }

            /// <summary>
            /// Orders by the EventTypeId value.
            /// </summary>
            private int CompareByType(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                return x.EventTypeId.CompareTo(y.EventTypeId);
            }

            /// <summary>
            /// Compares the value in its text form through the base class's CompareStrings.
            /// </summary>
            private int CompareByValue(cDeviceImportEntry x, cDeviceImportEntry y)
            {
                return CompareStrings(x.ValueAsText, y.ValueAsText);
            }
        }
    }
}
