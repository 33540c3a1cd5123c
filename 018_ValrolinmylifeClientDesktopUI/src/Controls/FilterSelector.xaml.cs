/*
 * Lets the user edit filter settings and pick a date range in a control whose IsOpen flag is
 * cleared when it finishes, and commits or discards those edits against two services. The
 * FilterSelectorService and DateService change callbacks move event subscriptions to each new
 * service and seed the local FilterSettings and SelectedRange from it. Edits stay local until
 * btnSave_click sends the filters and, only if the date changed, the range or kind. Cancelling, or
 * unloading without saving, restores the last saved filter snapshot and re-reads the date range
 * from DateService.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
  /// <summary>
  /// UI element for filtering the displayed data
  /// </summary>
  public partial class FilterSelector: System.Windows.Controls.UserControl, INotifyPropertyChanged
  {
    public FilterSelector()
    {
      InitializeComponent();
      Loaded += FilterSelector_Loaded;
      // Created once here; later service updates copy values into this same object rather than
      // replacing it.
      FilterSettings = new cFilterSettings();
      SaveChangesCommand = new RelayCommand<SelectedDateServiceModel>(SaveKalendarChanges);
      CancelRelayCommand = new RelayCommand(ResetDateRangeAndSyncWithCurrentDataService);
    }

    private void FilterSelector_Loaded(object sender, RoutedEventArgs e)
    {
      // Unloaded is attached on each load and removes itself when it fires; save and cancel also
      // detach it, so only an unload reached without either button reverts edits.
      Unloaded += FilterSelector_Unloaded;
      // Requires DateService and SelectedRange to be set by now, as the reset reads from both.
      ResetDateRangeAndSyncWithCurrentDataService();
    }

    private void FilterSelector_Unloaded(object sender, RoutedEventArgs e)
    {
      Unloaded -= FilterSelector_Unloaded;
      // Passing nulls works because btnCancel_click never reads its arguments.
      btnCancel_click(null, null);
    }

    private cFilterSettings moFilterSettings;
    /// <summary>
    /// Snapshot of FilterSettings taken at the last save; null until the first save, in which case
    /// cancel falls back to the service's current settings.
    /// </summary>
    private cFilterSettings moFilterForReset;
    /// <summary>
    /// Set by user date edits and read by save to decide whether to send anything to DateService;
    /// reset clears it.
    /// </summary>
    private bool mbDateHasChanged;
    private eDateRangeKind meDateRangeKind;

    public static readonly DependencyProperty KalendarCurrentlyVisibleProperty = DependencyProperty.Register(nameof(KalendarCurrentlyVisible), typeof(bool), typeof(FilterSelector), new PropertyMetadata(false));

    public static readonly DependencyProperty FormattingProperty = DependencyProperty.Register(nameof(Formatting), typeof(iFormatting), typeof(FilterSelector), new PropertyMetadata());

    public static readonly DependencyProperty CancelRelayCommandProperty = DependencyProperty.Register(nameof(CancelRelayCommand), typeof(ICommand), typeof(FilterSelector), new PropertyMetadata());

    public static readonly DependencyProperty SaveChangesCommandProperty = DependencyProperty.Register(nameof(SaveChangesCommand), typeof(RelayCommand<SelectedDateServiceModel>), typeof(FilterSelector), new PropertyMetadata());

    public static readonly DependencyProperty SelectedRangeProperty = DependencyProperty.Register(nameof(SelectedRange), typeof(SelectedDateServiceModel), typeof(FilterSelector), new PropertyMetadata());

    public static readonly DependencyProperty FilterSelectorServiceProperty = DependencyProperty.Register(nameof(FilterSelectorService), typeof(iUIFilterSelectorService), typeof(FilterSelector), new PropertyMetadata(null, OnFilterSettingsPropertyChanged_Callback));

    public static readonly DependencyProperty DateServiceProperty = DependencyProperty.Register(nameof(DateService), typeof(iUIDateSelectionService), typeof(FilterSelector), new PropertyMetadata(null, OnDateServiceChanged_Callback));

    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(Boolean), typeof(FilterSelector), new PropertyMetadata(false));

    public bool KalendarCurrentlyVisible
    {
      get => (bool)GetValue(KalendarCurrentlyVisibleProperty);
      set => SetValue(KalendarCurrentlyVisibleProperty, value);
    }

    public iFormatting Formatting
    {
      get => (iFormatting)GetValue(FormattingProperty);
      set => SetValue(FormattingProperty, value);
    }

    /// <summary>
    /// Goes through the DateRangeKind setter, so it counts as a user edit, unlike
    /// DateService_DateSelectionChanged.
    /// </summary>
    private void DateSelectionChanged(object sender, SelectedDateServiceModel e)
    {
      DateRangeKind = e.SelectedKindOfDateRange;
    }

    public ICommand CancelRelayCommand
    {
      get => (ICommand)GetValue(CancelRelayCommandProperty);
      set => SetValue(CancelRelayCommandProperty, value);
    }

    public RelayCommand<SelectedDateServiceModel> SaveChangesCommand
    {
      get => (RelayCommand<SelectedDateServiceModel>)GetValue(SaveChangesCommandProperty);
      set => SetValue(SaveChangesCommandProperty, value);
    }

    public SelectedDateServiceModel SelectedRange
    {
      get => (SelectedDateServiceModel)GetValue(SelectedRangeProperty);
      set => SetValue(SelectedRangeProperty, value);
    }

    public iUIFilterSelectorService FilterSelectorService
    {
      get => (iUIFilterSelectorService)GetValue(FilterSelectorServiceProperty);
      set => SetValue(FilterSelectorServiceProperty, value);
    }

    static private void OnFilterSettingsPropertyChanged_Callback(DependencyObject poFilterSelectorControl, DependencyPropertyChangedEventArgs poEventArgsWithOldAndNewFilterServiceObjects)
    {
      var loFilterSelectorControl = poFilterSelectorControl as FilterSelector;
      if (loFilterSelectorControl == null)
        return;

      // The old service is unsubscribed from both events so it no longer updates this control
      // after being replaced.
      if (poEventArgsWithOldAndNewFilterServiceObjects.OldValue != null)
      {
        ((iUIFilterSelectorService)poEventArgsWithOldAndNewFilterServiceObjects.OldValue).CurrentFilterSettingsChanged -= loFilterSelectorControl.FilterSelectorService_CurrentFilterSettingsChanged;
        ((iUIFilterSelectorService)poEventArgsWithOldAndNewFilterServiceObjects.OldValue).UpdateFilterControlUI -= loFilterSelectorControl.FilterSelectorService_CurrentFilterSettingsChanged;
      }

      if (poEventArgsWithOldAndNewFilterServiceObjects.NewValue != null)
      {
        var loNewFilterSelectorService = (iUIFilterSelectorService)poEventArgsWithOldAndNewFilterServiceObjects.NewValue;
        loNewFilterSelectorService.CurrentFilterSettingsChanged += loFilterSelectorControl.FilterSelectorService_CurrentFilterSettingsChanged;
        // Both events go to the same handler, which copies the service's settings into
        // FilterSettings.
        loNewFilterSelectorService.UpdateFilterControlUI += loFilterSelectorControl.FilterSelectorService_CurrentFilterSettingsChanged;

        loFilterSelectorControl.FilterSettings.MaxAmountOfDayTimes = loNewFilterSelectorService.MaxAmountOfFilter;
        loFilterSelectorControl.FilterSettings.UseMaxAmountOfDayTimes = loNewFilterSelectorService.UseMaxAmountOfFilter;
        // Values are copied into the existing FilterSettings object instead of replacing it.
        loFilterSelectorControl.FilterSettings.CopyValuesFrom(loNewFilterSelectorService.GetCurrentFilterSettings());
      }
    }

    public iUIDateSelectionService DateService
    {
      get => (iUIDateSelectionService)GetValue(DateServiceProperty);
      set => SetValue(DateServiceProperty, value);
    }

    static private void OnDateServiceChanged_Callback(DependencyObject poFilterSelectorControl, DependencyPropertyChangedEventArgs poEventArgsWithOldAndNewFilterServiceObjects)
    {
      var loFilterSelectorControl = poFilterSelectorControl as FilterSelector;
      if (loFilterSelectorControl == null)
        return;

      if (poEventArgsWithOldAndNewFilterServiceObjects.OldValue != null)
      {
        ((iUIDateSelectionService)poEventArgsWithOldAndNewFilterServiceObjects.OldValue).DateSelectionChanged -= loFilterSelectorControl.DateService_DateSelectionChanged;
      }

      if (poEventArgsWithOldAndNewFilterServiceObjects.NewValue != null)
      {
        var loNewDateService = (iUIDateSelectionService)poEventArgsWithOldAndNewFilterServiceObjects.NewValue;
        loNewDateService.DateSelectionChanged += loFilterSelectorControl.DateService_DateSelectionChanged;
        // Later kind changes write into whatever object is returned here.
        loFilterSelectorControl.SelectedRange = loNewDateService.GetCurrentDateRange();
      }
    }

    public eDateRangeKind DateRangeKind
    {
      get => meDateRangeKind;
      set
      {
        meDateRangeKind = value;
        // Any assignment through this setter counts as a user edit, even when the value is
        // unchanged.
        mbDateHasChanged = true;
        // SelectedRange must be non-null; it is mutated in place, which its dependency property
        // cannot detect, so the SelectedRange notice is raised by hand below.
        SelectedRange.SelectedKindOfDateRange = value;
        UpdateRange(value);
        RaisePropertyChanged(nameof(SelectedRange));
        RaisePropertyChanged(nameof(DateRangeKind));
      }
    }

    private void UpdateRange(eDateRangeKind value)
    {
      // Example: PersonalDateRange shows the calendar; Last7Days hides it.
      KalendarCurrentlyVisible = value == eDateRangeKind.PersonalDateRange;
    }

    public cFilterSettings FilterSettings
    {
      get => moFilterSettings;
      set
      {
        moFilterSettings = value;
        RaisePropertyChanged(nameof(FilterSettings));
      }
    }

    private void FilterSettingsProperty_Changed(object poSender, PropertyChangedEventArgs poEventArgs)
    {
    }

    private void FilterSelectorService_CurrentFilterSettingsChanged(object poSender, cFilterSettings poNewSettings)
    {
      // The handler is detached during the copy and reattached afterwards, so the property changes
      // produced by copying do not reach it.
      FilterSettings.PropertyChanged -= FilterSettingsProperty_Changed;
      FilterSettings.CopyValuesFrom(poNewSettings);
      FilterSettings.PropertyChanged += FilterSettingsProperty_Changed;
    }

    private void DateService_DateSelectionChanged(object poSender, SelectedDateServiceModel poSelectedDateRange)
    {
      // Writes the backing field instead of the setter, so a change coming from the service
      // neither sets mbDateHasChanged nor touches SelectedRange.
      meDateRangeKind = poSelectedDateRange.SelectedKindOfDateRange;
      RaisePropertyChanged(nameof(DateRangeKind));
    }

    private void ResetDateRangeAndSyncWithCurrentDataService()
    {
      var loDateRange = DateService.GetCurrentDateRange();

      meDateRangeKind = loDateRange.SelectedKindOfDateRange;
      // The kind is written into the current SelectedRange object before it is replaced, so that
      // object also ends up matching the service.
      SelectedRange.SelectedKindOfDateRange = loDateRange.SelectedKindOfDateRange;
      SelectedRange = loDateRange;
      // After the reset nothing is pending, so a later save sends no date update unless the user
      // changes the range again.
      mbDateHasChanged = false;
      KalendarCurrentlyVisible = false;
      RaisePropertyChanged(nameof(SelectedRange));
      RaisePropertyChanged(nameof(DateRangeKind));
    }

    private void SaveKalendarChanges(SelectedDateServiceModel poSelectedDateServiceModel)
    {
      // The service decides the kind for the chosen range, and the kind is stored on the model
      // before the model becomes SelectedRange.
      var loNewDataRangeKind = DateService.GetDateRangeKind(poSelectedDateServiceModel);
      poSelectedDateServiceModel.SelectedKindOfDateRange = loNewDataRangeKind;
      SelectedRange = poSelectedDateServiceModel;
      // Assigned after SelectedRange so the setter writes into the new model; the setter may show
      // the calendar for PersonalDateRange, which the last line hides again.
      DateRangeKind = loNewDataRangeKind;
      mbDateHasChanged = true;
      KalendarCurrentlyVisible = false;
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void RaisePropertyChanged(string ptProperty)
    {
      // Serves the plain CLR properties DateRangeKind and FilterSettings, plus the hand-raised
      // SelectedRange notice.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(ptProperty));
    }

    #endregion

    #region Filter events

    private void btnSave_click(object sender, RoutedEventArgs e)
    {
      Unloaded -= FilterSelector_Unloaded;

      // Filter settings are always sent; the date goes only if it changed, as the full range for
      // PersonalDateRange and otherwise as the kind alone.
      FilterSelectorService.SetFilterSettings(FilterSettings);
      if (mbDateHasChanged)
      {
        if (DateRangeKind == eDateRangeKind.PersonalDateRange)
          DateService.UpdateDateRangeData(SelectedRange, false);
        else
          DateService.UpdateDateRangeKind(DateRangeKind);
      }

      // A new object holds the copy, so later edits to FilterSettings do not alter the snapshot
      // that cancel restores.
      moFilterForReset = new cFilterSettings();
      moFilterForReset.CopyValuesFrom(FilterSettings);

      IsOpen = false;
    }

    private void btnCancel_click(object sender, RoutedEventArgs e)
    {
      Unloaded -= FilterSelector_Unloaded;
      IsOpen = false;
      // With no save yet, FilterSettings is replaced by the service's object rather than copied
      // into.
      if (moFilterForReset != null)
        FilterSettings.CopyValuesFrom(moFilterForReset);
      else
        FilterSettings = FilterSelectorService.GetCurrentFilterSettings();

      // The date side is always reverted to the service's current range, dropping any unsaved date
      // choice.
      ResetDateRangeAndSyncWithCurrentDataService();
    }

    public bool IsOpen
    {
      get => (bool)GetValue(IsOpenProperty);
      set => SetValue(IsOpenProperty, value);
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      // Only closes; unlike cancel it neither reverts edits nor detaches the Unloaded handler, so
      // a later unload still reverts them.
      IsOpen = false;
    }

    #endregion
  }
}
