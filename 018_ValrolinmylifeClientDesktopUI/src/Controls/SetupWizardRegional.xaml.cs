/*
 * Code-behind for a plain UserControl that only loads its XAML and adds no behaviour of its own.
 */
using Valrolin.mylife.Client.CommonUI;
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    public partial class SetupWizardRegional : UserControl
    {
        public SetupWizardRegional()
        {
            InitializeComponent();
        }
    }
}
