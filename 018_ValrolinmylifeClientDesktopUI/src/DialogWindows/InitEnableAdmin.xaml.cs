/*
 * Modal confirmation dialog: OK or Enter sets DialogResult true, Close sets it false, and holding
 * the left mouse button drags it. The constructor sets a translated title and uses the given
 * owner, or else the app window whose handle equals the Win32 active window, centring on that
 * owner, or on the screen if the lookup throws.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

public partial class InitEnableAdmin
{
    #region Native Functions

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    #endregion

    public InitEnableAdmin(Window poOwner = null)
    {
        InitializeComponent();
        Title = MylifeTranslationDesigner.GetString("MylifeSoftware");

        try
        {
            var activeWindow = GetActiveWindow();

            if (poOwner == null)
            {
                // SingleOrDefault yields null when no window matches, which leaves the dialog
                // unowned, and throws when several match, which lands in the catch.
                var owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindow);
                Owner = owner;
            }
            else
            {
                Owner = poOwner;
            }

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        catch (Exception)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }

    #region Events

    private void btnClose_Clicked(object sender, RoutedEventArgs e)
    {
        DialogResult = false;

        Close();
    }

    private void btnOk_Clicked(object sender, RoutedEventArgs e)
    {
        DialogResult = true;

        Close();
    }

    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter || e.Key == Key.Return)
        {
            btnOk_Clicked(null, null);
        }
    }

    private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // DragMove throws unless the left button is down, hence this check.
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    #endregion
}
