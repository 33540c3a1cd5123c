/*
 * Code-behind for a borderless event dialog whose form is driven by a cManagePatientEvent view
 * model. Both constructors run Init, which hides the taskbar entry, builds the XAML and sets the
 * active app window as owner. The two-date constructor also stores an allowed range and checks the
 * picked date at once. After that, each date change rechecks the range, and Enter runs the view
 * model's save command when it can execute.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

public partial class ManagePatientEvent
{
    #region Variables

    /// <summary>
    /// Inclusive bounds for the out-of-range warning; the parameterless constructor leaves both at
    /// DateTime.MinValue.
    /// </summary>
    private DateTime TimeRangeFrom;
    private DateTime TimeRangeTo;

    private bool mtOutOfRangeTextBlockVisible;


    #endregion

    #region Native Functions

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    #endregion

    #region Constructor

    public ManagePatientEvent()
    {
        Init();
    }

    public ManagePatientEvent(DateTime TimeRangeFrom, DateTime TimeRangeTo)
    {
        this.TimeRangeFrom = TimeRangeFrom;
        this.TimeRangeTo = TimeRangeTo;

        Init();
        // Runs after Init because it reads controls that InitializeComponent creates.
        CheckPickedDate();
    }

    private void Init()
    {
        // local installation has problems if modal dialog is in taskbar
        ShowInTaskbar = false;

        InitializeComponent();
        try
        {
            var activeWindow = GetActiveWindow();

            // If this lookup throws, the empty catch leaves Owner unset and the dialog opens
            // without an owner.
            var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
            Owner = owner;
        }
        catch (Exception)
        {
        }
    }

    #endregion

    #region Events

    private void CreateEventDialog_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    private void CreateEventDialog_OnLoaded(object sender, RoutedEventArgs e)
    {
        // fixes a bug with dropdown direction in combobox
        EventTypeSelectionBox.IsDropDownOpen = true;
        EventTypeSelectionBox.IsDropDownOpen = false;
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        // Key.Return and Key.Enter are the same WPF key value, so this catches the Enter key.
        if (e.Key == Key.Return)
        {
            if (DataContext is cManagePatientEvent vm)
            {
                if (vm.SaveCommand.CanExecute(null))
                    vm.SaveCommand.Execute(null);
            }
        }
    }

    /// <summary>
    /// When the date picker holds no value, the out-of-range warning is hidden.
    /// </summary>
    private void CheckPickedDate()
    {
        if (DatePickerControl.SelectedDate is not DateTime picked)
        {
            OutOfRangeTextBlock.Visibility = Visibility.Hidden;
            return;
        }
        // Both bounds are inclusive: with a range from 1 March 00:00 to 31 March 00:00, picking 31
        // March keeps the warning hidden and picking 1 April shows it.
        if (picked < TimeRangeFrom || picked > TimeRangeTo)
        {
            OutOfRangeTextBlock.Visibility = Visibility.Visible;
        }
        else
        {
            OutOfRangeTextBlock.Visibility = Visibility.Hidden;
        }
    }

    private void DatePickerControl_SelectedDateChanged(object sender, RoutedEventArgs e)
    {
        CheckPickedDate();
    }

    #endregion
}
