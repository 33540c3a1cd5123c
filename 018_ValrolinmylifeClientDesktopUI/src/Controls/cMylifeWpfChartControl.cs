/*
 * Chart control that adds app-specific sizing and data handling to the Dorbetia WPF chart. On load
 * it prepares, sizes and renders the chart, but only when an active patient with a non-empty id
 * exists. New ChartData values are pushed to the underlying chart, and if the chart is already
 * prepared the plot size is re-exported first. A static flag shared by all instances can suppress
 * both paths.
 */
using System;
using System.Windows;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Core.Logging;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.WPF;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Wrapper Class to access preparetion and rendering events on lower levels
    /// </summary>
    public class cMylifeWpfChartControl : DorbetiaWpfChartControl
    {
        /// <summary>
        /// Static, so setting it on one instance affects every chart control until the next Loaded
        /// handler clears it.
        /// </summary>
        private static bool mbDataChangedTriggered = false;
        public static readonly DependencyProperty PatientServiceProperty =
            DependencyProperty.Register("PatientService", typeof(iUIPatientService), typeof(cMylifeWpfChartControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ChartDataProperty =
           DependencyProperty.Register("ChartData", typeof(cMylifeChartData), typeof(cMylifeWpfChartControl), new PropertyMetadata(null, OnChartDataChanged));

        public cMylifeWpfChartControl()
        {
            Unloaded += CMylifeWpfChartControl_Unloaded;
            Loaded += CMylifeWpfChartControl_Loaded;
        }

        public Type ChartType { get; set; }
        /// <summary>
        /// Zero means unset; the first Loaded takes the current ActualHeight and keeps it for later
        /// loads.
        /// </summary>
        public int CustomControlHeight { get; set; }
        public int CustomChartHeight { get; set; }
        

        public iUIPatientService PatientService
        {
            get
            {
                return (iUIPatientService)GetValue(PatientServiceProperty);
            }

            set
            {
                SetValue(PatientServiceProperty, value);
            }
        }

        /// <summary>
        /// Lets callers rerun the load logic; this is the only way to do so after Unloaded has
        /// detached the Loaded handler.
        /// </summary>
        public void RaiseLoaded(object sender, RoutedEventArgs e)
        {
            CMylifeWpfChartControl_Loaded(sender, e);
        }

        private void CMylifeWpfChartControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (CustomControlHeight == 0)
            {
                CustomControlHeight = (int)ActualHeight;
            }


            //Render can only handle patients... not datamodels
            if (PatientService?.GetActivePatient().PatientId != Guid.Empty
                && PatientService?.GetActivePatient().PatientId != null
                && !mbDataChangedTriggered)
            {
                // Reached only with a patient id that is neither null nor empty; without a patient
                // service both tests see null and this block is skipped. Prepare runs first, then
                // the size is written into the chart data, then Render.
                Prepare();
                ExportChartSize((int)ActualWidth, CustomControlHeight);
                Render();
            }

            mbDataChangedTriggered = false;
        }

        private void ExportChartSize(int piWidth, int piHeight)
        {
            // A 20 pixel margin is taken from each dimension: an 800 by 600 control gets a 780 by
            // 580 plot area.
            Chart.Data["ChartAdapter.plotAreaSettings.width"] = piWidth - 20;
            Chart.Data["ChartAdapter.plotAreaSettings.height"] = piHeight - 20;

            if (CustomChartHeight > 0)
            {
                Chart.Data["ChartAdapter.plotAreaSettings.svgHeight"] = CustomChartHeight;
            }

            ((cMylifeChart)Chart).ExportChartData();
        }

        /// <summary>
        /// Chart Data Property - used to set chart data from outside
        /// </summary>
        public cMylifeChartData ChartData
        {
            get
            {
                return (cMylifeChartData)GetValue(ChartDataProperty);
            }
            set
            {
                ((cMylifeChart)Chart).ChartData = value;
                // XAML bindings call SetValue directly and bypass this setter, so the change
                // callback below is what forwards bound data to the chart.
                SetValue(ChartDataProperty, value);
            }
        }

        /// <summary>
        /// Handle prepareation and render events for the welle data model
        /// on changed from external
        /// </summary>
        private static void OnChartDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                cMylifeWpfChartControl larChartControl = ((cMylifeWpfChartControl)d);

                if (larChartControl != null)
                {
                    cMylifeChart larChart = (cMylifeChart)larChartControl.Chart;

                    // A null value is ignored, so the chart keeps its previous data.
                    if (larChart != null && (e.NewValue != null) && !mbDataChangedTriggered)
                    {
                        if (larChart.IsPrepared)
                        {
                            var customHeight = larChartControl.CustomControlHeight;
                            // Same fallback as on load: without a custom height the current
                            // ActualHeight is used.
                            if (customHeight == 0)
                            {
                                customHeight = (int)larChartControl.ActualHeight;
                            }
                            larChartControl.ExportChartSize((int)larChartControl.ActualWidth, customHeight);
                        }
                        larChart.ChartData = (cMylifeChartData)e.NewValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so they never reach the code that set the
                // value.
                aLogger.LogException(typeof(cMylifeWpfChartControl), ex, ex.Message);
            }
        }

        // detach events for prevent memory leak
        private void CMylifeWpfChartControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= CMylifeWpfChartControl_Unloaded;
            Loaded -= CMylifeWpfChartControl_Loaded;
        }

    }
}
