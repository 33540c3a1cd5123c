using System.Windows;

namespace Valrolin.mylife.Client.DesktopUI.DialogWindows
{
    /// <summary>
    /// Progress window of a device read-out; its view model (cWaitingForDeviceReadOutToComplete)
    /// is set as DataContext by ApplicationView.
    /// </summary>
    public partial class WaitingForDeviceReadOutToComplete : Window
    {
        public WaitingForDeviceReadOutToComplete()
        {
            InitializeComponent();
        }
    }
}
