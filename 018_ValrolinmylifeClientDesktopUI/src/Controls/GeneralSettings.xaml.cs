/*
 * Code-behind that only loads the GeneralSettings XAML. All behaviour lives in markup and the
 * UserControlViewBase base.
 */
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for GeneralSettings.xaml
    /// </summary>
    public partial class GeneralSettings : UserControlViewBase
    {
        public GeneralSettings()
        {
            InitializeComponent();
        }
    }
}
