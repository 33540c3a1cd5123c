/*
 * Code-behind for the main menu control; the constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Controls {
    /// <summary>
    /// Interaction logic for MainMenu.xaml
    /// </summary>
    public partial class MainMenu : UserControlViewBase {

        public MainMenu() {
            InitializeComponent();
        }
    }
}
