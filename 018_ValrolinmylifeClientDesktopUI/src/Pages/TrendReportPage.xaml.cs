/*
 * Shows a trend report chart for the active patient, rebuilt from scratch each time the view
 * model's chart data changes. Once the DataContext is a cTrendReportPage, ChartData is bound
 * one-way to its ChartData property, and the property's change callback checks for an active
 * patient, picks the CGM or the standard trend chart from that patient's CGM mode, and hands it to
 * CreateChart. CreateChart replaces whatever is in the container with a single chart control whose
 * PatientService is bound to the view model. Unlike the standard day page, no chart or patient
 * state is kept between updates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.DesktopUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    public partial class TrendReportPage : UserControlViewBase
    {
        // ReSharper disable once StringLiteralTypo
        public static readonly DependencyProperty ChartDataProperty =
            DependencyProperty.Register("ChartData", typeof(cMylifeChartData), typeof(TrendReportPage),
                                        new PropertyMetadata(null, OnChartDataChanged));

        public cMylifeChartData ChartData
        {
            get => (cMylifeChartData)GetValue(ChartDataProperty);
            set => SetValue(ChartDataProperty, value);
        }

        public TrendReportPage()
        {
            InitializeComponent();

            DataContextChanged += TrendReportPage_DataContextChanged;
        }

        private void TrendReportPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Other DataContext values, including null, leave any existing ChartData binding in
            // place.
            if (e.NewValue is cTrendReportPage loTrendReportPage)
            {
                var loBinding = new System.Windows.Data.Binding("ChartData")
                {
                    Source = loTrendReportPage,
                    Mode = System.Windows.Data.BindingMode.OneWay
                };

                BindingOperations.SetBinding(this, ChartDataProperty, loBinding);
            }
        }

        private static void OnChartDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TrendReportPage loTrendReportPage)
            {
                if (loTrendReportPage.DataContext is cTrendReportPage loTrendReportPageViewModel)
                {
                    if (e.NewValue is cMylifeChartData loChartData)
                    {
                        // Nothing is drawn without an active patient, because the chart type
                        // depends on that patient's CGM mode.
                        if (loTrendReportPageViewModel.PatientService?.GetActivePatient() is cPatientPresenter
                            loPatientPresenter)
                        {
                            cMylifeChart loChart;
                            if (loPatientPresenter.IsCGMModeActive())
                            {
                                loChart = new cTrendReportChartCGM();
                            }
                            else
                            {
                                loChart = new cTrendReportChart();
                            }

                            loChart.ChartData = loChartData;
                            // A new chart and control are built for every data change; the
                            // previous control is removed by CreateChart.
                            loTrendReportPage.CreateChart(loChart);
                        }
                    }
                }
            }
        }

        private void CreateChart(cMylifeChart poChart)
        {
            // Without a cTrendReportPage view model there is no source for the PatientService
            // binding, so no chart is added.
            var loTrendReportPageViewModel = DataContext as cTrendReportPage;
            if (loTrendReportPageViewModel != null)
            {
                ChartContainer.Children.Clear();
                poChart.BrowserControl = new cWPFChartControl();

                // Unlike the standard day page, the control gets fixed control and chart heights
                // instead of relying only on stretch alignment.
                var loChartControl = new cMylifeWpfChartControl
                                     {
                                         Chart = poChart,
                                         HorizontalAlignment = HorizontalAlignment.Stretch,
                                         VerticalAlignment = VerticalAlignment.Stretch,
                                         CustomControlHeight = 760,
                                         CustomChartHeight = 2000
                                     };

                // Binding Patientservice
                var loBinding = new System.Windows.Data.Binding("PatientService")
                                {
                                    Source = loTrendReportPageViewModel,
                                    Mode = System.Windows.Data.BindingMode.OneWay
                                };

                // One-way, so the chart control follows the view model's PatientService without
                // writing back to it.
                loChartControl.SetBinding(cMylifeWpfChartControl.PatientServiceProperty, loBinding);

                ChartContainer.Children.Add(loChartControl);
            }
        }
    }
}
