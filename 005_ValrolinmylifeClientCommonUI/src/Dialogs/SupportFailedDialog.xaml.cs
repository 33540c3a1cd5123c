using System.Windows;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// UserAnswer is true when the user confirmed with OK.
    /// </summary>
    public partial class SupportFailedDialog : Window
    {
        public SupportFailedDialog()
        {
            InitializeComponent();
        }

        public bool UserAnswer { get; private set; }

        private void btnOk_Clicked(object poSender, RoutedEventArgs poArgs)
        {
            UserAnswer = true;
            Close();
        }
    }
}
