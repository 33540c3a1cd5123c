/*
 * Code-behind for the settings page. The constructor only loads the XAML-defined content and adds
 * no logic of its own.
 */
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public partial class SettingsPage : UserControlViewBase
    {

        public SettingsPage()
        {
            this.InitializeComponent();
        }
    }
}
