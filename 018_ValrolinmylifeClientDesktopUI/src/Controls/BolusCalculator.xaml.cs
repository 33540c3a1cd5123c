/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    
    public partial class BolusCalculator : UserControl
    {
        public BolusCalculator()
        {
            InitializeComponent();
        }
    }
}
