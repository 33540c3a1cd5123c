#region Using Statements

// ReSharper disable RedundantUsingDirective

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.DesktopUI.Controls;
using Valrolin.mylife.Client.Entities.Event;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using BindingOperations = System.Windows.Data.BindingOperations;

// ReSharper restore RedundantUsingDirective

#endregion

namespace Valrolin.mylife.Client.DesktopUI.Pages
{
    public partial class StandardDayPage : UserControlViewBase
    {
        #region Fields

        // ReSharper disable once StringLiteralTypo
        public static readonly DependencyProperty ChartDataProperty =
            DependencyProperty.Register("ChartData", typeof(cMylifeChartData), typeof(StandardDayPage),
                                        new PropertyMetadata(null, OnChartDataChanged));

        /// <summary>
        /// Holds the chart control most recently built by CreateChart; OnChartDataChanged reads its
        /// Chart to decide whether to swap views, and it is set to null when the DataContext is
        /// cleared.
        /// </summary>
        private cMylifeWpfChartControl moChartControl;
        /// <summary>
        /// Id of the patient whose data was last shown; Guid.Empty means none, so the next chart
        /// data for any active patient counts as a patient change and switches to the AGP view.
        /// </summary>
        private Guid moLastPatientID = Guid.Empty;

        #endregion

        #region Constr/Destrs

        public StandardDayPage()
        {
            InitializeComponent();
            // The ChartData binding can only be set up once a view model is present, so it is
            // created on each DataContext change rather than here.
            DataContextChanged += StandardDayPage_DataContextChanged1;
        }

        ~StandardDayPage()
        {
            // Detaches btnStandard_Checked from the Loaded event of the chart control, if one was
            // created.
            if (moChartControl != null)
            {
                moChartControl.Loaded -= btnStandard_Checked;
            }
        }

        #endregion

        #region Properties

        public cMylifeChartData ChartData
        {
            get => (cMylifeChartData)GetValue(ChartDataProperty);
            set => SetValue(ChartDataProperty, value);
        }

        private void StandardDayPage_DataContextChanged1(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                // The binding source is the new DataContext cast to cStandardDayPage, so ChartData
                // follows that view model's ChartData property.
                var loStandardDayPageViewModel = DataContext as cStandardDayPage;
                var loBinding = new Binding("ChartData") { Source = loStandardDayPageViewModel };
                BindingOperations.SetBinding(this, ChartDataProperty, loBinding);
            }
            else
            {
                // Dropping the chart control means OnChartDataChanged finds no current chart until
                // CreateChart builds a new one.
                moChartControl = null;
            }
        }

        #endregion

        #region EventHandling

        private void btnStandard_Checked(object sender, RoutedEventArgs e)
        {
            ChangeViewChart(new cStandardDayChart(), sender);
            // The AGP footnote is only relevant to the AGP chart, so it is hidden for the standard
            // view.
            AgpFootnote.Visibility = Visibility.Hidden;
        }

        private void btnAGP_Checked(object sender, RoutedEventArgs e)
        {
            var chart = new cAgpReportChart();
            // ChangeViewChart may replace this AGP chart with a standard-day chart when there is
            // too little glucose data; the footnote is still shown.
            ChangeViewChart(chart, sender);
            AgpFootnote.Visibility = Visibility.Visible;
        }

        private void CreateChart(cMylifeChart poChart)
        {
            // Nothing is built without a cStandardDayPage view model, because the PatientService
            // binding below needs it as its source.
            var loStandardDayPageViewModel = DataContext as cStandardDayPage;
            if (loStandardDayPageViewModel != null)
            {
                // Clearing first keeps at most one chart control in the container.
                ChartContainer.Children.Clear();
                poChart.BrowserControl = new cWPFChartControl();

                var loTableControl = new cMylifeWpfChartControl
                                     {
                                         Chart = poChart,
                                         HorizontalAlignment = HorizontalAlignment.Stretch,
                                         VerticalAlignment = VerticalAlignment.Stretch
                                     };

                // Binding Patientservice
                var loBinding = new Binding("PatientService")
                                {
                                    Source = loStandardDayPageViewModel,
                                    Mode = BindingMode.OneWay
                                };

                // One-way, so the control follows the view model's PatientService without writing
                // back to it.
                loTableControl.SetBinding(cMylifeWpfChartControl.PatientServiceProperty, loBinding);

                ChartContainer.Children.Add(loTableControl);
                // Recorded so later ChartData changes can update or swap this chart instead of
                // always rebuilding it.
                moChartControl = loTableControl;
            }
        }

        #endregion

        #region Statics/Helpers

        private static void OnChartDataChanged(DependencyObject poDependencyObject,
                                               DependencyPropertyChangedEventArgs poEventArgs)
        {
            // Each precondition that fails (wrong DataContext, no chart data, no active patient)
            // resets moLastPatientID, so the next valid data is treated as a new patient.
            if (poDependencyObject is StandardDayPage loStandardDayPage)
            {
                if (loStandardDayPage.DataContext is cStandardDayPage loStandardDayPageViewModel)
                {
                    if (poEventArgs.NewValue is cMylifeChartData loChartData)
                    {
                        if (loStandardDayPageViewModel.PatientService?.GetActivePatient() is cPatientPresenter
                            loPatientPresenter)
                        {
                            // A different patient always restarts on the AGP view, which rebuilds
                            // the chart through btnAGP_Checked and ChangeViewChart.
                            if (loPatientPresenter.PatientId != loStandardDayPage.moLastPatientID)
                            {
                                loStandardDayPage.moLastPatientID = loPatientPresenter.PatientId;
                                loStandardDayPage.ActivateAGPView();
                            }
                            else
                            {
                                // Same patient: the existing chart is kept or swapped according to
                                // the data, and it needs a chart control built earlier by
                                // CreateChart.
                                if (loStandardDayPage.moChartControl?.Chart is cMylifeChart loChart)
                                {
                                    // Swapping only happens while the AGP button is checked; in
                                    // the standard view the modal-day flag is cleared instead.
                                    if (loStandardDayPage.ChangeModalDayChart())
                                    {
                                        var lbChartChanged = false;
                                        // A modal-day chart replaces the AGP or standard chart
                                        // when ShowModalDay is set or the data contains no CGM,
                                        // glucose or control-solution events; e.g. an empty
                                        // EventList counts 0 glucose events and selects the modal
                                        // view.
                                        if (loChartData.ShowModalDay || IsEmptyGlucoseChartList(loChartData.EventList))
                                        {
                                            if (loChart is cAgpReportChart || loChart is cStandardDayChart)
                                            {
                                                loChart = new cModalViewChart();
                                                lbChartChanged = true;
                                            }
                                        }
                                        else
                                        {
                                            // Swaps a standard-day or modal-day chart back to the
                                            // AGP view; an existing AGP chart is only refreshed
                                            // with the new data.
                                            if (loChart is cStandardDayChart || loChart is cModalViewChart)
                                            {
                                                loChart = new cAgpReportChart();
                                                lbChartChanged = true;
                                            }
                                        }

                                        // A new chart needs a new control; when the chart type
                                        // stays, only its data is refreshed below.
                                        if (lbChartChanged)
                                        {
                                            loChart.ChartData = loChartData;
                                            loStandardDayPage.CreateChart(loChart);
                                        }
                                    }
                                    else
                                    {
                                        loChartData.ShowModalDay = false;
                                    }

                                    // Runs in every branch, so an unchanged chart receives the new
                                    // data and a replaced one gets it again after CreateChart.
                                    loChart.ChartData = loChartData;
                                }
                            }
                        }
                        else
                        {
                            loStandardDayPage.moLastPatientID = Guid.Empty;
                        }
                    }
                    else
                    {
                        loStandardDayPage.moLastPatientID = Guid.Empty;
                    }
                }
                else
                {
                    loStandardDayPage.moLastPatientID = Guid.Empty;
                }
            }
        }

        private bool ChangeModalDayChart()
        {
            // A null button or an IsChecked of false or null both count as not in the AGP view.
            if (btnAGP?.IsChecked is not true)
            {
                return false;
            }

            return true;
        }

        private void ActivateAGPView()
        {
            // The handler is detached while IsChecked is set and then called directly, so it runs
            // exactly once even if the button was already checked.
            btnAGP.Checked -= btnAGP_Checked;
            btnAGP.IsChecked = true;
            btnAGP_Checked(btnAGP, null);
            btnAGP.Checked += btnAGP_Checked;
        }

        private void ChangeViewChart(cMylifeChart poChart, object poSenderButton)
        {
            // Keeps the two toggle buttons mutually exclusive.
            DisableViewButtonsExceptSender(poSenderButton);

            if (ChartData != null)
            {
                // An AGP request falls back to a standard-day chart when ShowModalDay reports too
                // little data; e.g. 40 events of which 25 are glucose gives 25 < 30, so the
                // standard-day chart is used and ShowModalDay is set to true.
                if (poChart is cAgpReportChart)
                {
                    ChartData.ShowModalDay = ShowModalDay(ChartData.EventList);
                    if (ChartData.ShowModalDay)
                    {
                        poChart = new cStandardDayChart();
                    }
                }
                else
                {
                    ChartData.ShowModalDay = false;
                }

                poChart.ChartData = ChartData;
            }

            // Runs even when ChartData is null, in which case the chart is created without data.
            CreateChart(poChart);
        }

        private void DisableViewButtonsExceptSender(object poSender)
        {
            // ReSharper disable once StringLiteralTypo
            if (poSender is not MylifeToggleButton loSenderButton)
            {
                // Senders that are not toggle buttons leave the button states unchanged.
                return;
            }

            var loButtons = new List<MylifeToggleButton>();
            loButtons.Add(btnStandard);
            loButtons.Add(btnAGP);
            var loOtherButtons = from loButton in loButtons
                                 where loButton != loSenderButton
                                 select loButton;
            foreach (var loButton in loOtherButtons)
                loButton.IsChecked = false;
        }

        private bool ShowModalDay(List<cEvent> poEventList)
        {
            // Fewer than 30 events in total already means too little data, without counting
            // glucose events.
            if (poEventList.ToList().Count < 30)
            {
                return true;
            }

            return AmountGlucoseEvents(poEventList) < 30;
        }

        private static bool IsEmptyGlucoseChartList(List<cEvent> poEventList)
        {
            // True for zero glucose events, including an empty list.
            return AmountGlucoseEvents(poEventList) <= 0;
        }

        /// <summary>
        /// Counts events whose type is CGM, Glucose or Glucose_controlsol, which feeds both the
        /// 30-event threshold and the empty check.
        /// </summary>
        private static int AmountGlucoseEvents(List<cEvent> poEventList)
        {
            var liGlucoseEventCount = 0;
            foreach (var loEvent in poEventList)
            {
                // ReSharper disable once StringLiteralTypo
                if (loEvent.EventTypeId == (int)Core.Common.eEventType.CGM ||
                    loEvent.EventTypeId == (int)Core.Common.eEventType.Glucose ||
                    loEvent.EventTypeId == (int)Core.Common.eEventType.Glucose_controlsol)
                {
                    liGlucoseEventCount++;
                }
            }

            return liGlucoseEventCount;
        }

        #endregion
    }
}
