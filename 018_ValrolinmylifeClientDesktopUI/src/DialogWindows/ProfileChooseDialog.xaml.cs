/*
 * Dialog that asks the user to choose client, server or cancel, and reports the choice through
 * ClientServerCancelResult. The constructor sets a translated title and uses the given window as
 * owner, or else the app window whose handle equals the Win32 active window. It centres on that
 * owner, or on the screen if the lookup throws. Holding the left mouse button drags the window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows;

public partial class ProfileChooseDialog
{

    /// <summary>
    /// Only this property tells the choices apart: every button, cancel included, sets DialogResult
    /// to true.
    /// </summary>
    public aChoosePatientProfileDialog.ClientServerCancelResult ClientServerCancelResult { get; private set; }

    #region Native Functions

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();

    #endregion

    public ProfileChooseDialog(Window poOwner = null)
    {
        InitializeComponent();
        Title = MylifeTranslationDesigner.GetString("MylifeSoftware");


        try
        {
            var activeWindow = GetActiveWindow();

            if (poOwner == null)
            {
                // Null when no window has the active handle; several matches throw, and the catch
                // centres the dialog on the screen.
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
        ClientServerCancelResult = aChoosePatientProfileDialog.ClientServerCancelResult.CANCEL;

        DialogResult = true;

        Close();
    }

    private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    private void btnClient_Clicked(object sender, RoutedEventArgs e)
    {
        ClientServerCancelResult = aChoosePatientProfileDialog.ClientServerCancelResult.CLIENT;

        DialogResult = true;

        Close();
    }

    private void btnServer_Clicked(object sender, RoutedEventArgs e)
    {
        ClientServerCancelResult = aChoosePatientProfileDialog.ClientServerCancelResult.SERVER;

        DialogResult = true;

        Close();
    }

    #endregion
}
