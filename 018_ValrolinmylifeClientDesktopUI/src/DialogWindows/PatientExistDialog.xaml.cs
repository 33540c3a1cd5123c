/*
 * Modal prompt shown for an already existing patient, reporting the choice as a three-state
 * UserAnswer: true selects the existing patient, false creates a new one, and null means the
 * dialog was closed. The cPatientExistDialog view model is built from the patient and the
 * formatting service and bound before InitializeComponent, so bindings find it at load. The
 * constructor makes the active application window the owner and centers the dialog on it. If that
 * lookup throws, it centers the dialog on the screen instead.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
    /// <summary>
    /// Interaction logic for PatientExistDialog.xaml
    /// </summary>
    public partial class PatientExistDialog : Window
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Gets or sets the user answer
        /// </summary>
        public bool? UserAnswer { get; set; }

        public PatientExistDialog(cPatient poPatient, iFormatting poFormattingService)
        {
            this.DataContext = this.GetViewmodel(poPatient, poFormattingService);
            this.InitializeComponent();

            try
            {
                var loWindowHandle = GetActiveWindow();
                var loWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(window => new System.Windows.Interop.WindowInteropHelper(window).Handle == loWindowHandle);
                // Owner is set only when a WPF window matches the active handle, but CenterOwner
                // is applied either way.
                if (loWindow != null)
                {
                    this.Owner = loWindow;
                }
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch (Exception)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private object GetViewmodel(cPatient poPatient, iFormatting poFormattingService)
        {
            return new cPatientExistDialog(poPatient, poFormattingService);
        }

        private void SelectPatient_Click(object sender, RoutedEventArgs e)
        {
            this.UserAnswer = true;
            this.Close();
        }

        private void btnCreateNew_Clicked(object sender, RoutedEventArgs e)
        {
            this.UserAnswer = false;
            this.Close();
        }

        private void btnClose_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // null keeps dismissal apart from both explicit choices, so a caller can tell a closed
            // dialog from a "create new" answer.
            this.UserAnswer = null;
            this.Close();
        }
    }
}
