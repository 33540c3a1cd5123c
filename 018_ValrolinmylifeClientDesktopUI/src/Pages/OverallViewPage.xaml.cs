/*
 * Shows the overall chart for the active patient as either a time-range chart or a selected-day
 * chart, switched by ChartSelector. A chart object is prepared first, but it is only placed into
 * ChartContainer on a data change that finds an active patient other than NullPatient. Until then
 * it waits in moChart. After that, data and date changes from the selector go straight to the
 * hosted chart. A new view model clears mbWasChartCreated, so the next data change builds a new
 * control around the existing chart.
 */
using System;
using System.Windows;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Converter;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.DesktopUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// Interaction logic for OverallViewPage.xaml
    /// </summary>
    public partial class OverallViewPage : UserControlViewBase
    {
        /// <summary>
        /// The hosted control. It stays null until CreateChart runs, and later steps use it to
        /// reach the current chart.
        /// </summary>
        private cMylifeWpfChartControl moChartControl;
        /// <summary>
        /// A chart that is built but not yet hosted. CreateChart consumes it and then it is set
        /// back to null.
        /// </summary>
        private cMylifeChart moChart;
        /// <summary>
        /// Blocks a rebuild on every data change. It is true after CreateChart and cleared when the
        /// view model changes.
        /// </summary>
        private bool mbWasChartCreated;

        public OverallViewPage()
        {
            this.InitializeComponent();

            this.ChartSelector.ChartDataChanged += this.ChartSelector_ChartDataChanged;
            this.ChartSelector.SelectedDateChanged += this.ChartSelector_SelectedDateChanged;
            // The first chart is the selector's own default view, chosen before any toggle is
            // clicked, so the first data change has a chart to build.
            this.ChartSelector_SelectedChartChanged(this.ChartSelector, this.ChartSelector.SelectedChart);
            DataContextChanged += OverallViewPage_DataContextChanged;
        }


        /// <summary>
        /// The binding in CreateChart reads PatientService from the DataContext captured at build
        /// time. Clearing the flag forces the next data change to rebuild the control against the
        /// new view model.
        /// </summary>
        private void OverallViewPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this is OverallViewPage overallViewPage && overallViewPage.DataContext is cOverallViewPage && mbWasChartCreated)
            {
                this.mbWasChartCreated = false;
            }
        }

        /// <summary>
        /// Only a selected-day chart takes a date. A time-range chart, or no chart yet, ignores the
        /// change.
        /// </summary>
        private void ChartSelector_SelectedDateChanged(object PoSender, DateTime PoArgs)
        {
            if (this.moChartControl?.Chart is cOverallViewSelectedDayChart chart)
            {
                chart.SelectedDate = PoArgs;
            }
        }


        private void ChartSelector_SelectedChartChanged(object PoSender, eDayByDaySelectedView PoArgs)
        {
            cMylifeChart chart = null;

            switch (PoArgs)
            {
                case eDayByDaySelectedView.TimeRange:
                    chart = new cOverallViewTimerangeChart();
                    break;
                case eDayByDaySelectedView.SelectedDay:
                    // An empty date picker becomes DateTime.MinValue.
                    chart = new cOverallViewSelectedDayChart {SelectedDate = this.ChartSelector.DatePickerControl.SelectedDate ?? DateTime.MinValue};
                    break;
            }

            // Copies the data already shown, so switching view does not leave an empty chart until
            // the next data change.
            if (this.moChartControl != null)
            {
                chart.ChartData = ((cMylifeChart)this.moChartControl.Chart).ChartData;
            }

            // Before the first build the new chart is only stored. After it, the chart replaces
            // the hosted control at once.
            if (this.mbWasChartCreated)
            {
                this.CreateChart(chart);
            }

            this.moChart = chart;
        }


        /// <summary>
        /// Clears the container so it hosts only one chart control. The PatientService binding uses
        /// the current DataContext as its source, which is null if that is not a cOverallViewPage.
        /// </summary>
        private void CreateChart(cMylifeChart PoChart)
        {
            this.ChartContainer.Children.Clear();
            var control = new cMylifeWpfChartControl
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            this.ChartContainer.Children.Add(control);
            control.SetBinding(cMylifeWpfChartControl.PatientServiceProperty, new System.Windows.Data.Binding("PatientService") { Source = this.DataContext as cOverallViewPage, Mode = System.Windows.Data.BindingMode.OneWay });
            control.Chart = PoChart;
            control.Chart.BrowserControl = new cWPFChartControl();
            this.moChartControl = control;
            this.mbWasChartCreated = true;
        }

        private void ChartSelector_ChartDataChanged(object PoSender, DayByDayChartSelector.cChartDataChangedEventArgs poArgs)
        {
            if (this is OverallViewPage page)
            {
                if (page.DataContext is cOverallViewPage poViewPage)
                {
                    // Builds only while the flag is clear: on the first qualifying change, or the
                    // first one after a view model change.
                    if (poViewPage.PatientService?.GetActivePatient() is { } patient && patient != poViewPage.PatientService.NullPatient && !this.mbWasChartCreated)
                    { 
                        // Uses the pending chart if there is one. After a view model reset moChart
                        // is null, so the existing control's chart is moved into the new control.
                        this.CreateChart(this.moChart ?? this.moChartControl?.Chart as cMylifeChart);
                        this.moChart = null;
                    }

                    // Without an active patient before the first data change, moChartControl is
                    // still null and the data is not applied.
                    if (this.moChartControl?.Chart is cMylifeChart chart)
                    {
                        chart.ChartData = poArgs.New;
                        ((cMylifeChart) this.moChartControl.Chart).ChartData = poArgs.New;
                    }
                }
            }
        }
    }
}
