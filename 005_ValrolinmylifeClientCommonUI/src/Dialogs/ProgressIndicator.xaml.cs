using System.Windows;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;

namespace Valrolin.mylife.Client.CommonUI.Dialogs
{
    /// <summary>
    /// Shows the download progress of its view model and closes when the view model asks to.
    /// </summary>
    public partial class ProgressIndicator : Window
    {
        public ProgressIndicator(cProgressIndicator poViewModel)
        {
            InitializeComponent();
            DataContext = poViewModel;
            poViewModel.CloseProgress += () => Dispatcher.Invoke(Close);
        }
    }
}
