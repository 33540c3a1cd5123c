/*
 * Code-behind for a WPF user control that builds its XAML content and clears keyboard focus
 * whenever the mouse is pressed on it.
 */
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Extensions;
using Valrolin.mylife.Core.Common.Tools;
using System.Windows;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DashboardNoPatientSelected.xaml
    /// </summary>
    public partial class DashboardNoPatientSelected : UserControl
    {
        public DashboardNoPatientSelected()
        {
            InitializeComponent();
        }

        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clearing focus means a click on the control's background takes focus away from
            // whichever element held it.
            System.Windows.Input.Keyboard.ClearFocus();
        }
    }
}
