/*
 * Modal dialog for editing one patient event type. On construction it makes the WPF window whose
 * native handle matches the Win32 active window its owner. It can be dragged with the left mouse
 * button. Pressing Return runs the data context's SaveCommand when that command allows it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

/// <summary>
///     Interaction logic for ManagePatientEventType.xaml
/// </summary>
public partial class ManagePatientEventType : Window
{
    #region dll imports

    [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = false)]
    private static extern IntPtr GetActiveWindow();

    #endregion

    public ManagePatientEventType()
    {
        InitializeComponent();

        // Set Owner window in multi monitor environment 
        try
        {
            var activeWindow = GetActiveWindow();
            // SingleOrDefault throws if several windows share the matching handle, for example
            // several not-yet-shown windows with handle zero. The catch below swallows that, and
            // Owner then stays null.
            Owner = Application.Current.Windows.OfType<Window>()
                .SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
        }
        catch (Exception)
        {
            // ignored
        }
    }

    private void ManagePatientEventType_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Drag only when left mouse button is pressed
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {

            // If the data context is not a cManagePatientEventType, Return does nothing.
            var viewModel = this.DataContext as cManagePatientEventType;
            if (viewModel != null)
            {
                // Honour CanExecute so Return cannot save when the Save button would be disabled.
                if (viewModel.SaveCommand.CanExecute(null))
                    viewModel.SaveCommand.Execute(null);
            }
        }
    }
}
