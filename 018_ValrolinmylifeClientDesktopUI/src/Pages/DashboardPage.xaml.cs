/*
 * Hosts the dashboard view. Its constructor hooks the main window's Closing event before loading
 * its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Autofac;
using CommonServiceLocator;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.DesktopUI.Controls;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    ///     Interaktionslogik für DashboardPage.xaml
    /// </summary>
    public partial class DashboardPage : UserControlViewBase
    {
        /// <summary>
        ///     Creates a new instance of <see cref="DashboardPage" />
        /// </summary>
        public DashboardPage()
        {
            // This requires Application.Current.MainWindow to exist when the page is built. Each
            // new instance adds another subscription, and the window then keeps a reference to
            // that page.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
            InitializeComponent();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
