/*
 * Code-behind for a popup window that saves on Enter and closes itself when it loses focus. Enter
 * runs the SaveCommand of a cManagePatientEvent DataContext when CanExecute allows it.
 * Deactivation closes the window unless the DataContext, read as cChronologicalViewPopup, is in
 * NoteEditing mode.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
    /// <summary>
    /// Interaktionslogik für ChronologicalViewPopup.xaml
    /// </summary>
    public partial class ChronologicalViewPopup : Window
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        public ChronologicalViewPopup()
        {
            this.InitializeComponent();

            try
            {
                var loWindowHandle = GetActiveWindow();
                var loWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new System.Windows.Interop.WindowInteropHelper(window).Handle == loWindowHandle);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A keystroke on Window level
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // A DataContext of any other type makes Enter do nothing.
                var loViewmodel = this.DataContext as cManagePatientEvent;
                if (loViewmodel != null)
                {
                    if (loViewmodel.SaveCommand.CanExecute(null))
                    {
                        loViewmodel.SaveCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Losing focus closes the popup unless it is in NoteEditing mode, so an edit survives switching
        /// to another window.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            // The base call runs first so Deactivated subscribers are notified even when the popup
            // then stays open.
            base.OnDeactivated(e);

            if (((cChronologicalViewPopup)this.DataContext).CurrentMode == cChronologicalViewPopup.ePopupMode.NoteEditing)
                return;

            try
            {
                // Any exception from Close is swallowed, such as the one WPF raises when Close is
                // called on a window that is already closing.
                Close();
            }
            catch (Exception)
            { }
        }
    }
}
