/*
 * Builds a user control and, right after InitializeComponent creates its DashboardChart element,
 * gives that element a chart type, a new chart instance and a WPF rendering control.
 */
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.UIServices;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for DashboardPatientCharts.xaml
    /// </summary>
    public partial class DashboardPatientCharts : UserControlViewBase
    {
        public DashboardPatientCharts()
        {
            InitializeComponent();
            DashboardChart.ChartType = typeof(cDashboardChart);
            DashboardChart.Chart = new cDashboardChart();
            // The rendering control is attached to the chart object just created, so the chart
            // must exist before this line.
            DashboardChart.Chart.BrowserControl = new cWPFChartControl();
        }
    }
}
