/*
 * Modal dialog that asks for an export file name and the IncludeSN flag, checks the name, and
 * hands both back through Result. The constructor binds a new cCSVExportDialog view model, presets
 * Result to (false, empty) and tries to make the currently active application window its owner. OK
 * runs Validate first. Only a passing name is copied, with IncludeSN, into Result, and the dialog
 * then closes with DialogResult true. The close button leaves the preset Result and returns false.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
    /// <summary>
    /// Interaktionslogik für CSVExportDialog.xaml
    /// </summary>
    public partial class CSVExportDialog : Window
    {
        #region Properties

        private cCSVExportDialog moViewmodel;

        #endregion

        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        public Tuple<bool, string> Result { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CSVExportDialog"/> class.
        /// </summary>
        public CSVExportDialog()
        {
            // The view model is set as DataContext before InitializeComponent so the XAML bindings
            // resolve against it when the markup loads.
            this.moViewmodel = new cCSVExportDialog();
            this.DataContext = this.moViewmodel;
            this.InitializeComponent();

            this.Result = new Tuple<bool, string>(false, string.Empty);

            try
            {
                var loWindowHandle = GetActiveWindow();
                // GetActiveWindow's native handle is matched against each WPF window's handle. No
                // match leaves Owner null, and any exception (including SingleOrDefault finding
                // more than one match) is swallowed, so the dialog still opens without an owner.
                var loWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new System.Windows.Interop.WindowInteropHelper(window).Handle == loWindowHandle);
                this.Owner = loWindow;

            }
            catch (Exception)
            { }
        }

        #region Event Handler

        private void SelectDeviceTypeForDataImport_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check before dragging the
            // window by this element.
            if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Eventhandler of cancel button click
        /// </summary>
        private void btnClose_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOk_Clicked(Object sender, RoutedEventArgs e)
        {
            if (!Validate())
            {
                return;
            }

            this.Result = new Tuple<bool,string>(this.moViewmodel.IncludeSN, this.moViewmodel.FileName);
            this.DialogResult = true;
            this.Close();
        }
        #endregion

        private bool Validate()
        {
            // A name passes only if it is non-empty and made only of ASCII letters and digits:
            // "export2" passes, while "my file" and "data.csv" fail on the space and the dot.
            if (!string.IsNullOrEmpty(this.moViewmodel.FileName) && new Regex(@"^[a-zA-Z0-9]*$").IsMatch(this.moViewmodel.FileName))
            {
                this.moViewmodel.UpdateValidationErrors(nameof(this.moViewmodel.FileName), true, "");
                return true;
            }

            this.moViewmodel.UpdateValidationErrors(nameof(this.moViewmodel.FileName), false, MylifeTranslationDesigner.GetString("CSVDataExportValidationError"));
            return false;
        }
    }
}
