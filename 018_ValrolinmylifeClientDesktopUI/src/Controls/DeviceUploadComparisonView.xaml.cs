/*
 * Exposes three bindable dependency properties on a user control so a host can pass in chart data,
 * a command for showing a chart, and the visibility of the button that triggers it. Each CLR
 * property reads and writes its registered dependency property, so values set in XAML or through
 * bindings go through WPF's property system.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.Charts.Charts;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
  public partial class DeviceUploadComparisonView: UserControl
  {
    public DeviceUploadComparisonView()
    {
      InitializeComponent();
      DataContextChanged += DeviceUploadComparisonView_DataContextChanged;
    }

    /// <summary>
    /// Registered without metadata, so the default is default(Visibility), which is Visible.
    /// </summary>
    public static readonly DependencyProperty ShowChartButtonVisibilityProperty = DependencyProperty.Register(nameof(ShowChartButtonVisibility), typeof(Visibility), typeof(DeviceUploadComparisonView));

    public static readonly DependencyProperty ShowChartCommandProperty = DependencyProperty.Register(nameof(ShowChartCommand), typeof(RelayCommand), typeof(DeviceUploadComparisonView));

    /// <summary>
    /// No change callback is registered, so a new ChartData value is stored without any code in
    /// this class reacting to it.
    /// </summary>
    public static readonly DependencyProperty ChartDataProperty = DependencyProperty.Register(nameof(ChartData), typeof(cMylifeChartData), typeof(DeviceUploadComparisonView));

    public RelayCommand ShowChartCommand
    {
      get { return (RelayCommand)GetValue(ShowChartCommandProperty); }
      set { SetValue(ShowChartCommandProperty, value); }
    }

    public cMylifeChartData ChartData
    {
      get { return (cMylifeChartData)GetValue(ChartDataProperty); }
      set { SetValue(ChartDataProperty, value); }
    }

    public Visibility ShowChartButtonVisibility
    {
      get { return (Visibility)GetValue(ShowChartButtonVisibilityProperty); }
      set { SetValue(ShowChartButtonVisibilityProperty, value); }
    }

    private void DeviceUploadComparisonView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
    }
  }
}
