using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DotNetBrowser;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.DesktopUI.Controls {
	/// <summary>
	/// Interaction logic for ExportSVGControl.xaml
	/// </summary>
	public partial class ExportSVGControl : UserControl, iSVGExport {
		/// <summary>
		/// RenderAsync keeps polling while exportChart() still returns this value.
		/// </summary>
		private const string NOTFINISHED = "NotFinished";
		/// <summary>
		/// Upper bound in milliseconds (15 s) for the SVG export to finish before InitChart gives
		/// up.
		/// </summary>
		private const int TIMEOUT = 15000;

		public cMylifeWpfChartControl moMylifeWpfChartControl;
		public ExportSVGControl() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Returns the SVG string, or null when rendering throws, the export yields null or empty,
		/// or the timeout is reached. Each call replaces the previous chart control inside
		/// ExportContainer.
		/// </summary>
		public async Task<string> InitChart( cMylifeChart poChart) {
			this.moMylifeWpfChartControl = new cMylifeWpfChartControl();
			this.ExportContainer.Children.Clear();
			this.ExportContainer.Children.Add( this.moMylifeWpfChartControl);
			this.moMylifeWpfChartControl.Chart = poChart;
			this.moMylifeWpfChartControl.Chart.BrowserControl = new cWPFChartControl();
			this.moMylifeWpfChartControl.Prepare();

			// Check if rendering is finished correctly
			const string loExportRenderingFinished = "ChartAdapter.chartActions.onDrawed = function(){ ChartAdapter.chartActions.exportRenderingFinished = true; console.log(\"Changed Finished\"); };";
			// The onDrawed hook is installed before Render() so that the draw completion is not
			// missed.
			this.moMylifeWpfChartControl.Chart.BrowserControl.ExecuteScript( loExportRenderingFinished);

			try {
				this.moMylifeWpfChartControl.Render();
			} catch( Exception e){
				aLogger.LogException( typeof(ApplicationView), e, "Rendering of a export chart has failed:");
				return null;
			}

			// Create two cancellation tokens
			var loTaskCancelTokenSource = new CancellationTokenSource();
			Task<string> loTask = this.RenderAsync( loTaskCancelTokenSource);

			var loDelayCancellationTokenSource = new CancellationTokenSource();
			string ltSvgResult = null;
			// If the delay finishes first, the export is treated as timed out; otherwise the delay
			// is cancelled.
			if (await Task.WhenAny( loTask, Task.Delay( TIMEOUT, loDelayCancellationTokenSource.Token)) == loTask) {
				loDelayCancellationTokenSource.Cancel();

				ltSvgResult = await loTask;
				if (string.IsNullOrEmpty( ltSvgResult)) {
					return null;
				}
			} else {
				// Cancelation token for loTask, if time has elapesed
				loTaskCancelTokenSource.Cancel();

				// loTask will cancel itselft in case of time elapsed
				await loTask;

				loTask.Dispose();

				aLogger.LogError( typeof(ApplicationView), "Failed to Export Chart, rendering took to long");
				return null;
			}

			this.moMylifeWpfChartControl.Chart.BrowserControl.Flush();
			return ltSvgResult;
		}

		/// <summary>
		/// Executes the SVGExport on the webviewer and returns the SVG XML string after it has finished
		/// </summary>
		/// <returns> The SVG XML string </returns>
		private async Task<string> RenderAsync( CancellationTokenSource poTaskCancelTokenSource) {
			string ltSvgResult = NOTFINISHED;
			// exportChart() is polled every 50 ms until it returns something other than
			// NOTFINISHED; a null JS value or a non-string result stops polling with null.
			while (ltSvgResult.Equals( NOTFINISHED)) {
				if (poTaskCancelTokenSource.IsCancellationRequested) {
					return null;
				}

				JSValue loChartRenderingValue = this.moMylifeWpfChartControl.Chart.BrowserControl.ExecuteJavaScriptAndReturnValue( "ChartAdapter.chartActions.exportChart();");
				if (loChartRenderingValue == null || loChartRenderingValue.IsNull()) {
					return null;
				}

				try {
					ltSvgResult = loChartRenderingValue.GetString();
				}
				catch( InvalidOperationException e) {
					aLogger.LogException( typeof(ApplicationView), e, "Casting Exported SVG to string failed");
					return null;
				}


				await Task.Delay( 50);
			}

			return ltSvgResult;
		}

		/// <summary>
		/// Executes the SVGExport on the webviewer and returns the SVG XML string after it has finished
		/// </summary>
		/// <returns> The SVG XML string </returns>
		public async Task<string> SendSvgChart( cMylifeChart poChart) {
			var lsContent = await this.InitChart( poChart);
			return lsContent;
		}
	}
}
