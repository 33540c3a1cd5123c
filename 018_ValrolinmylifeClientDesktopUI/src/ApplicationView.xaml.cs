/*
 * The main window restores its saved size, position, state and menu collapse flag from user
 * settings when created, and writes them back while closing. Through the MvvmLight Messenger it
 * handles three requests: showing a modal message dialog, opening or closing a driver host window
 * whose handle is passed back to the sender, and showing or closing a waiting dialog during device
 * read-out. Dialog messages sent from another thread are re-posted to the UI dispatcher, and the
 * two window requests are each serialized by their own lock. Two key combinations are forwarded as
 * static events, and a locale change resets the window's Language.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DesktopUI.DialogWindows;
using Valrolin.mylife.Client.DesktopUI.Properties;
using Valrolin.mylife.Client.DeviceImport;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage.Language;

namespace Valrolin.mylife.Client.DesktopUI
{
    /// <summary>
    ///     Interaction logic for ApplicationView.xaml
    /// </summary>
    public partial class ApplicationView : Window
    {
        #region private member

        /// <summary>
        /// Non-null only while the waiting dialog is open, so at most one such dialog exists at a
        /// time; read and written under moImportStatusLock.
        /// </summary>
        private WaitingForDeviceReadOutToComplete moWaitingForDeviceReadDialog;

        /// <summary>
        /// Holds the open driver host window between an open request and a close request; read and
        /// written under moDorbetiaDriverHostWindowLock.
        /// </summary>
        private DorbetiaDriverHostWindow moDorbetiaDriverHostWindow;

        #endregion

        #region ctor and internal methods

        public ApplicationView()
        {
            InitializeComponent();

            SizeChanged += ApplicationView_SizeChanged;

            Closing += ApplicationView_Closing;

            // FirstStart defaults to True and is set to false only when the window closes while
            // not minimized, so on the first run the sizes from the XAML stay in place.
            if (!Settings.Default.FirstStart)
            {
                // WindowState.
                if (Settings.Default.WindowsState == (int) System.Windows.WindowState.Maximized)
                {
                    WindowState = System.Windows.WindowState.Maximized;
                }
                else
                {
                    // Size and position are restored only for a window that was not maximized when
                    // it was last closed.
                    Height = Settings.Default.WindowHeight;
                    Width = Settings.Default.WindowWidth;

                    Top = Settings.Default.WindowTop;
                    Left = Settings.Default.WindowLeft;

                    // Clamps a stored size that no longer fits the virtual screen, for example a
                    // saved width of 3840 on a 1920-wide virtual screen becomes 1920.
                    if (Height > SystemParameters.VirtualScreenHeight)
                    {
                        Height = SystemParameters.VirtualScreenHeight;
                    }

                    if (Width > SystemParameters.VirtualScreenWidth)
                    {
                        Width = SystemParameters.VirtualScreenWidth;
                    }

                    // Negative coordinates are moved to 0.
                    if (Left < 0)
                    {
                        Left = 0;
                    }

                    if (Top < 0)
                    {
                        Top = 0;
                    }
                }

                // Restoring the menu state assumes that DataContext already holds a cMainWindow at
                // this point.
                var poMainWindow = DataContext as cMainWindow;
                poMainWindow.IsCollapsedMenu = Settings.Default.IsMenuCollapsed;
            }


            // register for "DialogMessage" Event.
            Messenger.Default.Register<cDialogMessage>(this, ProcessDialogMessageRequest);
            // The driver host handler writes the window handle into the message it receives, so
            // the sender can read DriverHostPanelHandle on the same args object once the Messenger
            // call returns.
            Messenger.Default.Register<cDorbetiaDriverHostWindowEventArgs>(this, ProcessDorbetiaDriverHostWindowRequest);


            // register for "WaitingForImportToCompleteVM" Event.
            Messenger.Default.Register<cWaitingForDeviceReadOutToComplete>(this,
                cWaitingForDeviceReadOutToComplete.MESSEGENER_TOKEN_WAITING_FOR_IMPORT,
                ProcessImportDialogRequest);

            // Keeps the window's Language in step whenever the application locale changes.
            cResourceManagerService.LocaleChanged += cResourceManagerService_LocaleChanged;

            // Setting Language from the current culture makes WPF bindings and converters inside
            // the window format numbers and dates with that culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        /// <summary>
        ///     Do cleanup stuff before the application window is really closed.
        /// </summary>
        private async void ApplicationView_Closing(object sender, CancelEventArgs e)
        {
            // The direct cast throws for a DataContext of another type, but yields null when there
            // is no DataContext, and the check below handles that.
            var poMainWindow = (cMainWindow) DataContext;

            if (poMainWindow != null)
            {
                if (poMainWindow.CurrentPageViewModel != null)
                {
                    // Lets the active page run its own close handling before the window settings
                    // are stored.
                    poMainWindow.CurrentPageViewModel.BeforePageIsClosed();
                }
            }

            // When the window is minimized nothing is saved and FirstStart is left unchanged, so
            // the geometry from the previous save stays in effect.
            if (Application.Current.MainWindow.WindowState != System.Windows.WindowState.Minimized)
            {
                // Save the Windows Position (State, Width, Height, Top, Left, CollapsMenue)
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    Settings.Default.WindowsState = (int) System.Windows.WindowState.Maximized;
                }
                else
                {
                    Settings.Default.WindowsState = (int) System.Windows.WindowState.Normal;
                }

                Settings.Default.FirstStart = false;

                // Set Heigth and Width of the Window to be saved to already existing values.
                if (Height >= 700)
                {
                    Settings.Default.WindowHeight = ActualHeight;
                }

                if (Width >= 1024)
                {
                    Settings.Default.WindowWidth = ActualWidth;
                }

                // A maximized window stores its position as 0,0.
                if (WindowState == System.Windows.WindowState.Maximized)
                {
                    Settings.Default.WindowLeft = 0;
                    Settings.Default.WindowTop = 0;
                }
                else
                {
                    Settings.Default.WindowLeft = Left;
                    Settings.Default.WindowTop = Top;
                }

                Settings.Default.IsMenuCollapsed = poMainWindow.IsCollapsedMenu;

                // Writes the user-scoped settings so that the constructor can read them at the
                // next start.
                Settings.Default.Save();
            }
        }

        private void ApplicationView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void cResourceManagerService_LocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        #endregion

        #region event handler

        /// <summary>
        /// A request with DriverHostWindowNeeded true creates a host window owned by this window,
        /// shows it and returns its handle in the args. A request with false closes and forgets an
        /// existing host window, and does nothing if none is open.
        /// </summary>
        private void ProcessDorbetiaDriverHostWindowRequest(cDorbetiaDriverHostWindowEventArgs poEventArgs)
        {
            lock (moDorbetiaDriverHostWindowLock)
            {
                if (poEventArgs.DriverHostWindowNeeded)
                {
                    moDorbetiaDriverHostWindow = new DorbetiaDriverHostWindow {Owner = this};

                    moDorbetiaDriverHostWindow.Closed += moDorbetiaDriverHostWindow_Closed;

                    // The handle is read only after the window has been shown.
                    moDorbetiaDriverHostWindow.Show();
                    poEventArgs.DriverHostPanelHandle = moDorbetiaDriverHostWindow.DorbetiaDriverHostHandle;
                }

                if (poEventArgs.DriverHostWindowNeeded == false && moDorbetiaDriverHostWindow != null)
                {
                    // Close raises Closed, which stops the Dorbetia device import before the
                    // reference is cleared.
                    moDorbetiaDriverHostWindow.Close();
                    moDorbetiaDriverHostWindow = null;
                }
            }
        }

        /// <summary>
        /// Runs on every close of the host window, including one started by the user, and stops the
        /// device import.
        /// </summary>
        private void moDorbetiaDriverHostWindow_Closed(object sender, EventArgs e)
        {
            cDeviceImportDorbetia.StopDeviceImport();
        }

        /// <summary>
        ///     Process dialog requests, received via the "Message DialogBox" coming from the
        ///     import thread synchronized to the UI thread
        /// </summary>
        /// <param name="poMessage">Dialog box data</param>
        private void ProcessDialogMessageRequest(cDialogMessage poMessage)
        {
            // A call from another thread is posted asynchronously to the UI dispatcher and returns
            // at once, so the sender does not wait for the dialog and the callback later runs on
            // the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ProcessMessageDelegate(ProcessDialogMessageRequest), poMessage);
                return;
            }

            eMessageBoxResult loResult;
            bool lbCancelButtonVisible;
            TypeOfMessage lTypeOfMessage;

            // Any button choice other than OK adds a Cancel button.
            if (poMessage.Button == eMessageBoxButton.OK)
            {
                lbCancelButtonVisible = false;
            }
            else
            {
                lbCancelButtonVisible = true;
            }

            // Error and Warning both map to the Warning dialog type, and every image other than
            // Question falls back to Information.
            if (poMessage.Image == eMessageBoxImage.Error || poMessage.Image == eMessageBoxImage.Warning)
            {
                lTypeOfMessage = TypeOfMessage.Warning;
            }
            else if (poMessage.Image == eMessageBoxImage.Question)
            {
                lTypeOfMessage = TypeOfMessage.Question;
            }
            else
            {
                lTypeOfMessage = TypeOfMessage.Information;
            }

            // check for owner window.
            if (poMessage.MessageBoxOwner == null)
            {
                var poMessageDlg = new MessageDialog(poMessage.Caption, poMessage.Content,
                    lbCancelButtonVisible, lTypeOfMessage, null);

                // ShowDialog blocks until the dialog closes; only an explicit true result counts
                // as OK, while false or null, for example from closing the window, reports Cancel.
                var lbRetVal = poMessageDlg.ShowDialog();
                if (lbRetVal.HasValue && lbRetVal.Value)
                {
                    loResult = eMessageBoxResult.OK;
                }
                else
                {
                    loResult = eMessageBoxResult.Cancel;
                }
            }
            else
            {
                // An owner that is not a Window becomes null through the as cast.
                var poMessageDlg = new MessageDialog(poMessage.Caption, poMessage.Content,
                    lbCancelButtonVisible, lTypeOfMessage, poMessage.MessageBoxOwner as Window);

                var lbRetVal = poMessageDlg.ShowDialog();
                if (lbRetVal.HasValue && lbRetVal.Value)
                {
                    loResult = eMessageBoxResult.OK;
                }
                else
                {
                    loResult = eMessageBoxResult.Cancel;
                }
            }

            // Invoke the provided callback
            if (poMessage.ProcessCallback != null)
            {
                poMessage.ProcessCallback(loResult);
            }
        }

        /// <summary>
        ///     Open message dialog, received via the "Waiting for device read-out to complete" coming from the
        ///     device import thread synchronized with the UI thread
        /// </summary>
        /// <param name="poWaitingForImportToCompleteVM">View model for view</param>
        private void ProcessImportDialogRequest(cWaitingForDeviceReadOutToComplete poWaitingForImportToCompleteVM)
        {
            // A non-null view model opens the waiting dialog and a null one closes it. A second
            // non-null request while the dialog is open is ignored, and a null request with no
            // open dialog does nothing.
            lock (moImportStatusLock)
            {
                // Open the "Waiting for import to close"-Window from its ViewModel object given 
                // from the import thread.
                if (poWaitingForImportToCompleteVM != null &&
                    moWaitingForDeviceReadDialog == null)
                {
                    moWaitingForDeviceReadDialog = new WaitingForDeviceReadOutToComplete
                    {
                        DataContext = poWaitingForImportToCompleteVM,
                        Owner = this
                    };
                    moWaitingForDeviceReadDialog.Show();
                }

                // on import end.
                if (poWaitingForImportToCompleteVM == null && moWaitingForDeviceReadDialog != null)
                {
                    moWaitingForDeviceReadDialog.Close();
                    moWaitingForDeviceReadDialog = null;
                }
            }
        }

        #endregion

        #region private

        /// <summary>
        /// The delegate type lets Dispatcher.BeginInvoke call this method again with the message as
        /// its argument.
        /// </summary>
        private delegate void ProcessMessageDelegate(cDialogMessage poMessage);

        #endregion

        #region member

        private readonly object moImportStatusLock = new object();
        /// <summary>
        /// Separate locks keep the waiting dialog and the driver host window requests independent
        /// of each other.
        /// </summary>
        private readonly object moDorbetiaDriverHostWindowLock = new object();

        #endregion

        #region public

        /// <summary>
        /// These events are static, so subscribers receive them without a reference to the window
        /// instance.
        /// </summary>
        public static event ValrolinWSKeyKombinationPressedDelegate ValrolinWSKeyKombinationPressed;

        public delegate void ValrolinWSKeyKombinationPressedDelegate();

        public static event ValrolinCSVExportKeyCombinationPressedDelegate ValrolinCSVExportKeyCombinationPressed;

        public delegate void ValrolinCSVExportKeyCombinationPressedDelegate();

        #endregion

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Ctrl+Shift+Y raises ValrolinWSKeyKombinationPressed and Ctrl+Shift+E raises
        /// ValrolinCSVExportKeyCombinationPressed. Alt is not checked, so Ctrl+Shift+Alt+Y also
        /// fires.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            var lShiftKeyPressed = false;
            var lCtrlKeyPressed = false;
            var lYKeyPressed = false;
            var lEKeyPressed = false;

            // The modifier state is read from the Keyboard device at the moment of this key press
            // rather than from the event args.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                lShiftKeyPressed = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                lCtrlKeyPressed = true;
            }

            if (e.Key == Key.Y)
            {
                lYKeyPressed = true;
            }

            if (e.Key == Key.E)
            {
                lEKeyPressed = true;
            }

            // e.Key is never both Y and E, so one key press raises at most one of the two events.
            if (lShiftKeyPressed && lCtrlKeyPressed && lYKeyPressed)
            {
                if (ValrolinWSKeyKombinationPressed != null)
                {
                    ValrolinWSKeyKombinationPressed();
                }
            }

            if (lShiftKeyPressed && lCtrlKeyPressed && lEKeyPressed)
            {
                if (ValrolinCSVExportKeyCombinationPressed != null)
                {
                    ValrolinCSVExportKeyCombinationPressed();
                }
            }
        }
    }
}
