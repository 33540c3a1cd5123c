using System.Windows;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Data.EntitiesWS;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// Offers an application update; ShowDialog returns true when the user accepts it.
    /// </summary>
    public partial class UpdateDialog : Window
    {
        public UpdateDialog(cApplicationUpdateDTO poUpdateObject, IExecutionContext poExecutionContext)
        {
            InitializeComponent();
            DataContext = new cUpdateDialog(poUpdateObject);
        }

        private void btnOk_Clicked(object poSender, RoutedEventArgs poArgs)
        {
            DialogResult = true;
        }
    }
}
