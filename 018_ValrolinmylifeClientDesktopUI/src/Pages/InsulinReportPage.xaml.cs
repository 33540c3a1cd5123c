/*
 * Shows the insulin report as two charts, a summary and a day-by-day view, each in its own
 * container. The page subscribes to the view model's PropertyChanged when it receives a
 * DataContext. Each ChartData change then decides which of the two chart controls to rebuild.
 * Every rebuilt control gets its data and patient service through bindings to the view model, so
 * controls that are not rebuilt still receive new data.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using CommonServiceLocator;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.WPF;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.DesktopUI.Controls;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    /// <summary>
    /// Interaktionslogik für InsulinReportPage.xaml
    /// </summary>
    public partial class InsulinReportPage : UserControlViewBase
    {
        /// <summary>
        /// These are the controls currently hosted in each container. They are null until the first
        /// ChartData change creates them.
        /// </summary>
        private cMylifeWpfChartControl moSummaryChartControl;
        private cMylifeWpfChartControl moDayByDayChartControl;

        /// <summary>
        /// Creates a new <see cref="InsulinReportPage"/>
        /// </summary>
        public InsulinReportPage( )
        {
            InitializeComponent();
            DataContextChanged += InsulinReportPage_DataContextChanged;
        }

        /// <summary>
        /// Only ChartData changes trigger work. For example, if both charts are prepared and
        /// Summary is selected, only the summary control is rebuilt and the day-by-day control
        /// keeps its bound instance.
        /// </summary>
        private void InsulinReportPage_PropertyChanged( object poViewModel, PropertyChangedEventArgs poChangedPropertyEventArgs )
        {
            if ( poChangedPropertyEventArgs.PropertyName.Equals( nameof( cInsulinReportPage.ChartData ) ) )
            {
                // The "!= true" test also holds when the control or its chart is null, so a
                // missing chart is always built.
                if (moSummaryChartControl?.Chart?.IsPrepared != true || ((cInsulinReportPage)DataContext)?.SelectedChart == cInsulinReportPage.InsulinReportCharts.Summary)
                {
                    CreateSummaryChart();
                }

                if (moDayByDayChartControl?.Chart?.IsPrepared != true || ((cInsulinReportPage)DataContext)?.SelectedChart == cInsulinReportPage.InsulinReportCharts.DayByDay)
                {
                    CreateDayByDayChart();
                }
            }
        }

        /// <summary>
        /// Removing the handler before adding it keeps a repeated assignment of the same view model
        /// from subscribing twice.
        /// </summary>
        private void InsulinReportPage_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            if ( e.NewValue != null )
            {
                ( (cInsulinReportPage)DataContext ).PropertyChanged -= InsulinReportPage_PropertyChanged;
                ( (cInsulinReportPage)DataContext ).PropertyChanged += InsulinReportPage_PropertyChanged;
            }
            // When the context is cleared, the handler is removed from the old view model so it no
            // longer calls back into this page.
            if ( e.OldValue != null && e.NewValue == null )
            {
                ( (cInsulinReportPage)e.OldValue ).PropertyChanged -= InsulinReportPage_PropertyChanged;
            }
        }

        /// <summary>
        /// This replaces the summary container's content with a new chart control. If there is no
        /// cInsulinReportPage context, the previous control stays in place.
        /// </summary>
        private void CreateSummaryChart( )
        {
            var loViewModel = DataContext as cInsulinReportPage;
            if( loViewModel != null )
            {
                ChartContainer_Summary.Children.Clear();
                var loChart = new cInsulinReportChart();
                loChart.BrowserControl = new cWPFChartControl();
                moSummaryChartControl = new cMylifeWpfChartControl
                                         {
                                             Chart = loChart,
                                             HorizontalAlignment = HorizontalAlignment.Stretch,
                                             VerticalAlignment = VerticalAlignment.Stretch
                                         };

                var loPatientService = DataContext as cInsulinReportPage;
                // Binding ChartData rather than copying it lets later ChartData changes reach this
                // control without rebuilding it.
                moSummaryChartControl.SetBinding(cMylifeWpfChartControl.ChartDataProperty,
                                          new Binding( nameof( cInsulinReportPage.ChartData ) ) { Source = loPatientService });
                moSummaryChartControl.SetBinding(cMylifeWpfChartControl.PatientServiceProperty,
                                          new Binding( nameof( cInsulinReportPage.PatientService ) ) { Source = loViewModel, Mode = BindingMode.OneWay  });

                ChartContainer_Summary.Children.Add( moSummaryChartControl );
            }
        }

        /// <summary>
        /// This follows the same replace-and-bind sequence as CreateSummaryChart, but uses the
        /// day-by-day chart and container.
        /// </summary>
        private void CreateDayByDayChart( )
        {
            var loViewModel = DataContext as cInsulinReportPage;
            if ( loViewModel != null )
            {
                ChartContainer_DayByDay.Children.Clear();
                var loChart = new cInsulinDayByDayChart();
                loChart.BrowserControl = new cWPFChartControl();
                moDayByDayChartControl = new cMylifeWpfChartControl
                                         {
                                             Chart = loChart,
                                             HorizontalAlignment =
                                                 HorizontalAlignment.Stretch,
                                             VerticalAlignment = VerticalAlignment.Stretch
                                         };

                var loPatientService = DataContext as cInsulinReportPage;
                moDayByDayChartControl.SetBinding(cMylifeWpfChartControl.ChartDataProperty,
                                              new Binding( nameof( cInsulinReportPage.ChartData ) )  { Source = loPatientService });
                moDayByDayChartControl.SetBinding(cMylifeWpfChartControl.PatientServiceProperty,
                                              new Binding( nameof( cInsulinReportPage.PatientService ) ) { Source = loViewModel, Mode = BindingMode.OneWay  });

                ChartContainer_DayByDay.Children.Add( moDayByDayChartControl );
            }
        }
    }
}
