/*
 * Code-behind for a view deriving from UserControlViewBase; it only loads its XAML layout.
 */
using System.Windows;
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for GlucoseRangeSettings.xaml
    /// </summary>
    public partial class GlucoseRangeSettings : UserControlViewBase
    {
        public GlucoseRangeSettings()
        {
            InitializeComponent();
        }
    }
}
