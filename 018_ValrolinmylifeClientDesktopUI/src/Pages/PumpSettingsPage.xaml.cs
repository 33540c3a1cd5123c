/*
 * Hosts a pump settings chart and exposes a ChartData dependency property. It passes scroll
 * changes on through OnDeviceImportPreviewAreaWasScrolledEvent and unchecks the device toggles
 * when an upload selection changes. The converter below tells bindings whether a pump sorter has
 * any sorted entries.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.DesktopUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// Interaction logic for PumpSettingsPage.xaml
    /// </summary>
    public partial class PumpSettingsPage : UserControlViewBase
    {
        /// <summary>
        /// Registered with a null default. Its change callback OnChartDataChanged has an empty
        /// body.
        /// </summary>
        public static readonly DependencyProperty ChartDataProperty = DependencyProperty.Register(nameof(ChartData), typeof(cMylifeChartData), typeof(PumpSettingsPage), new PropertyMetadata(null, OnChartDataChanged));

        public PumpSettingsPage()
        {
            this.InitializeComponent();
            // The chart is created once and kept for the page's lifetime. BrowserControl is set
            // through the control's Chart, so the chart must be assigned first.
            this.PumpSettingsChart.Chart = new cPumpSettingsChart();
            this.PumpSettingsChart.Chart.BrowserControl = new cWPFChartControl();
        }

        public cMylifeChartData ChartData
        {
            get => (cMylifeChartData) GetValue(ChartDataProperty);
            set => SetValue(ChartDataProperty, value);
        }

        public event EventHandler<ScrollChangedEventArgs> OnDeviceImportPreviewAreaWasScrolledEvent;

        private static void OnChartDataChanged(DependencyObject poDependencyObject, DependencyPropertyChangedEventArgs poEventArgs)
        {
        }

        /// <summary>
        /// Passes the original sender and arguments unchanged, so subscribers see the real scroll
        /// source.
        /// </summary>
        private void PumpSettingsPageOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.OnDeviceImportPreviewAreaWasScrolledEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Picking another upload closes its device toggle.
        /// </summary>
        private void SelectedUpload_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.DeviceToggle.IsChecked = false;
        }

        /// <summary>
        /// Same for the compared upload's toggle.
        /// </summary>
        private void ComparedUpload_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.ComparedDeviceToggle.IsChecked = false;
        }
    }

    /// <summary>
    /// Convert returns false for null, for any value that is not a cModelSorter&lt;string&gt;, and
    /// for an empty moSortedListList. ConvertBack throws, so only one-way bindings can use it.
    /// </summary>
    public class cEnoughPumpsForComparisonAvailableValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object pcolPumps, Type poTargetType, object poParameter, System.Globalization.CultureInfo poCulture)
        {
            return pcolPumps is cModelSorter<string> loPumpSorter && loPumpSorter.moSortedListList.Any();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
