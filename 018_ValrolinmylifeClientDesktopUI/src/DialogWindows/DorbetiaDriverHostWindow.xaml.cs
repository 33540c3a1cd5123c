/*
 * Hosts a Windows Forms panel inside a WPF dialog and, once the window has loaded, exposes that
 * panel's native window handle as a long. The window can be dragged with the left mouse button,
 * and closing it hands keyboard focus back to the application's main window.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Color = System.Drawing.Color;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
    /// <summary>
    /// Interaction logic for DorbetiaDriverHost.xaml
    /// </summary>
    public partial class DorbetiaDriverHostWindow : Window
    {
        public DorbetiaDriverHostWindow()
        {
            Closing += DorbetiaDriverHostWindow_Closing;
            InitializeComponent();
        }

        private void DorbetiaDriverHostWindow_Closing(object sender, CancelEventArgs e)
        {
            Application.Current.MainWindow.Focus();
        }

        /// <summary>
        /// Stays 0 until the Loaded handler runs, so read it only after the window has loaded.
        /// </summary>
        public long DorbetiaDriverHostHandle { get; set; }

        private void DorbetiaDriverHostWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Drag only when left mouse button is pressed
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void DorbetiaDriverHostWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowsFormsPanel.BackColor = Color.White;
            // Reading Handle here gives a valid native handle because the hosted panel has been
            // created by the time Loaded fires.
            DorbetiaDriverHostHandle = (long)WindowsFormsPanel.Handle;
        }
    }
}
