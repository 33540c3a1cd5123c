/*
 * Code-behind for the DeviceUploadSelector view. It only loads its XAML, so its behaviour comes
 * from markup and the inherited base.
 */
using Valrolin.mylife.Client.CommonUI;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DeviceUploadSelector.xaml
    /// </summary>
    public partial class DeviceUploadSelector : UserControlViewBase
    {
        public DeviceUploadSelector()
        {
            this.InitializeComponent();
        }
    }
}
