using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
  /// <summary>
  /// Interaction logic for DeviceUploadView.xaml
  /// </summary>
  public partial class DeviceUploadView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceUploadView"/> class.
    /// </summary>
    public DeviceUploadView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Stops an inner ScrollViewer from taking the wheel, so the outer container scrolls instead.
    /// </summary>
    private void HandlePreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (sender is ScrollViewer && !e.Handled)
      {
        // Marking the preview as handled keeps the ScrollViewer from scrolling itself on the
        // bubbling MouseWheel.
        e.Handled = true;
        // A fresh MouseWheelEvent copy with the same device, timestamp and delta is raised on the
        // parent, so the parent scrolls by the same amount.
        MouseWheelEventArgs ltEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
        ltEvent.RoutedEvent = MouseWheelEvent;
        ltEvent.Source = sender;
        (((Control)sender).Parent as UIElement).RaiseEvent(ltEvent);
      }
    }
  }
}
