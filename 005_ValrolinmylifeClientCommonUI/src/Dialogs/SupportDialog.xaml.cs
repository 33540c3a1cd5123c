/*
 * Shows a cSupportDialog view model built from the given country and records whether OK closed the
 * dialog.
 */
using System.Windows;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// UserAnswer is true when the user confirmed with OK.
    /// </summary>
    public partial class SupportDialog : Window
    {
        public SupportDialog(string ptCountry)
        {
            InitializeComponent();
            DataContext = new cSupportDialog(ptCountry);
        }

        public bool UserAnswer { get; private set; }

        private void btnOk_Clicked(object poSender, RoutedEventArgs poArgs)
        {
            // This is set before Close, so a window closed any other way leaves UserAnswer false.
            UserAnswer = true;
            Close();
        }
    }
}
