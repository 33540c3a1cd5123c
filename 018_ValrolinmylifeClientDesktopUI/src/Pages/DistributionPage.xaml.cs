/*
 * Shows the distribution chart for the active patient and passes chart filter clicks back to the
 * view model. When the DataContext changes, the page binds its ChartData dependency property to
 * the view model's ChartData. Each new value then reaches OnChartDataChanged. That callback
 * creates the chart control once, and only when a real active patient exists, then pushes the data
 * into the hosted chart. The chart's browser control raises requests. A filter-toggle request is
 * queued on the dispatcher and flips one flag in the view model's filter settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonServiceLocator;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.WPF;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.DesktopUI.Controls;
using Valrolin.mylife.Client.Entities;
using NodaTime;

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
	/// <summary>
	///     Interaktionslogik für DistributionPage.xaml
	/// </summary>
	public partial class DistributionPage : UserControlViewBase
	{
		/// <summary>
		/// Both an option and a task must match in BrowserControl_SdxAjaxRequest before a request
		/// is acted on. Other combinations are ignored.
		/// </summary>
		private const string OPTION_DISTRIBUTION = "distribution";
		private const string OPTION_DORBETIA_CHART = "dorbetia_chart";

		private const string TASK_MODIFY_SETTINGS_FILTER = "modify_settings_filter";
		private const string TASK_EVENT_AFTER_RENDER = "event_after_render";

		/// <summary>
		///     Creates a new <see cref="DistributionPage" />
		/// </summary>
		public DistributionPage()
		{
			InitializeComponent();
			DataContextChanged += DistributionPage_DataContextChanged;
		}

		private void DistributionPage_DataContextChanged( object sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue != null )
			{
				var loViewModel = DataContext as cDistributionPage;
				// if DataContext is exchanged, chart must be recreated; reset before the binding
				// hands over the new data
				mbWasChartCreated = false;
				// Replacing the binding source feeds the new view model's ChartData into
				// ChartDataProperty. The property-changed callback runs whenever that value
				// differs from the current one.
				SetBinding( ChartDataProperty,
				            new Binding( nameof( cDistributionPage.ChartData ) )
				            {
					            Source = loViewModel
				            } );
			}
			else
			{
				// Dropping the control reference means later data changes have no chart to update
				// until a new DataContext arrives and a chart is created again.
				moChartControl = null;
			}
		}

		public cMylifeChartData ChartData
		{
			get { return (cMylifeChartData)GetValue( ChartDataProperty ); }
			set { SetValue( ChartDataProperty, value ); }
		}

		/// <summary>
		/// The default value is null, and every change of the effective value goes through
		/// OnChartDataChanged.
		/// </summary>
		public static readonly DependencyProperty ChartDataProperty =
			DependencyProperty.Register( "ChartData",
			                             typeof( cMylifeChartData ),
			                             typeof( DistributionPage ),
			                             new PropertyMetadata( null, OnChartDataChanged ) );

		/// <summary>
		/// This is the chart control currently in ChartContainer, or null before creation and after
		/// the DataContext is cleared.
		/// </summary>
		private cMylifeWpfChartControl moChartControl;
		/// <summary>
		/// This guard limits chart creation to once per DataContext. It is reset only in
		/// DistributionPage_DataContextChanged.
		/// </summary>
		private bool mbWasChartCreated;
		private cMylifeChart moChart;

		/// <summary>
		/// This does nothing unless the DataContext is a cDistributionPage. In that case the flag
		/// stays false, so the next data change tries again. Clearing the container first keeps at
		/// most one chart control hosted.
		/// </summary>
		private void CreateChart( cMylifeChart poChart )
		{
			var loViewModel = DataContext as cDistributionPage;
			if( loViewModel != null )
			{
				ChartContainer.Children.Clear();
				var loBrowserControl = new cWPFChartControl();
				// Each new browser control gets its own subscription, so filter clicks from the
				// recreated chart still reach this page.
				loBrowserControl.SdxAjaxRequest += BrowserControl_SdxAjaxRequest;

				poChart.BrowserControl = loBrowserControl;
				var loChartControl = new cMylifeWpfChartControl
				                     {
					                     Chart = poChart,
					                     HorizontalAlignment = HorizontalAlignment.Stretch,
					                     VerticalAlignment = VerticalAlignment.Stretch,
					                     CustomControlHeight = 760,
					                     CustomChartHeight = 1350
				                     };
				// The control reads PatientService from the view model one-way and never writes
				// back.
				loChartControl.SetBinding(cMylifeWpfChartControl.PatientServiceProperty,
				                          new Binding( "PatientService" )
				                          {
					                          Source = loViewModel,
					                          Mode = BindingMode.OneWay
				                          } );

				ChartContainer.Children.Add( loChartControl );
				moChartControl = loChartControl;

				mbWasChartCreated = true;
			}
		}

		/// <summary>
		/// This is a static callback, so it works only through the page instance passed in d, and
		/// returns if that instance has no cDistributionPage context.
		/// </summary>
		private static void OnChartDataChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var loUserControlView = d as DistributionPage;
			if( loUserControlView != null )
			{
				var loViewModel = loUserControlView.DataContext as cDistributionPage;
				if( loViewModel != null )
				{
                    var activePatient = loViewModel.PatientService?.GetActivePatient();

                    // The chart is created only for a real patient. It is skipped when
                    // PatientService is null, when there is no active patient, when the active
                    // patient is the NullPatient sentinel, or when a chart already exists.
                    if (activePatient != null &&
					    activePatient != loViewModel.PatientService.NullPatient &&
					    !loUserControlView.mbWasChartCreated)
					{
						// Only reset and recreate chart, if there is any valid data	
						loUserControlView.moChart = new cDistributionChart
						                            {
							                            ChartData = e.NewValue as cMylifeChartData
						                            };
						loUserControlView.CreateChart( loUserControlView.moChart );
						// The hosted control keeps its own reference to the chart, so the page
						// field is needed only during creation.
						loUserControlView.moChart = null;
					}

					// Proof to avoid NPE
					var loChart = (cMylifeChart)loUserControlView.moChartControl?.Chart;
					// This runs for both new and existing charts. A chart created just above
					// receives the same data again here.
					if (loChart != null)
					{
						loChart.ChartData = e.NewValue as cMylifeChartData;
                        ((cMylifeChart)loUserControlView.moChartControl.Chart).ChartData = e.NewValue as cMylifeChartData;
                    }
				}
			}
		}

		/// <summary>
		/// Only filter-modify requests from the distribution option are handled. The toggle is
		/// applied later on the UI thread at background priority, after this handler has returned.
		/// </summary>
		private void BrowserControl_SdxAjaxRequest( object poSender, cWPFChartControl.cSdxAjaxRequestEventsArgs poArgs )
		{
			var loRequest = poArgs.Request;
			if( loRequest.option == OPTION_DISTRIBUTION &&
			    loRequest.task == TASK_MODIFY_SETTINGS_FILTER )
			{
				Application.Current.Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Background,
				                                            new Action( () =>
				                                                        {
					                                                        int loChecked = 0;
					                                                        // The request data is a 1-based filter index. If
					                                                        // parsing fails, loChecked stays 0, no case matches,
					                                                        // and the settings are written back unchanged.
					                                                        Int32.TryParse( loRequest.data.ToString(),
					                                                                        out loChecked );

					                                                        var loViewModel = DataContext as cDistributionPage;
					                                                        // This uses read-modify-write. For example, data "3"
					                                                        // flips BeforeBreakfast in the current settings, and
					                                                        // SetFilterSettings then stores the whole object.
					                                                        var loSettings = loViewModel.Max3FilterAvailableFiterService.GetCurrentFilterSettings();
					                                                        switch ( loChecked )
					                                                        {
						                                                        case 1:
							                                                        loSettings.AllDay = !loSettings.AllDay;
							                                                        break;

						                                                        case 2:
							                                                        loSettings.NightTime = !loSettings.NightTime;
							                                                        break;

						                                                        case 3:
							                                                        loSettings.BeforeBreakfast = !loSettings.BeforeBreakfast;
							                                                        break;

						                                                        case 4:
							                                                        loSettings.AfterBreakfast = !loSettings.AfterBreakfast;
							                                                        break;

						                                                        case 5:
							                                                        loSettings.BeforeLunch = !loSettings.BeforeLunch;
							                                                        break;

						                                                        case 6:
							                                                        loSettings.AfterLunch = !loSettings.AfterLunch;
							                                                        break;

						                                                        case 7:
							                                                        loSettings.BeforeDinner = !loSettings.BeforeDinner;
							                                                        break;

						                                                        case 8:
							                                                        loSettings.AfterDinner = !loSettings.AfterDinner;
							                                                        break;
					                                                        }

					                                                        loViewModel.Max3FilterAvailableFiterService.SetFilterSettings( loSettings );

				                                                        } ) );
			}
		}
	}
}
