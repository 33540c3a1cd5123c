/*
 * A WPF popup for picking which report pages to produce and in which formats (PDF, and CSV for the
 * logbook alone), and then requesting the report from the main window. On opening, it reads the
 * date range kind and the current page from the cMainWindow DataContext and presets a selection.
 * Three mode properties (StandardReport, AllReports, CustomSelection) and CSV run
 * PreSelectReports, which rewrites the page checkboxes and their enabled flags. Each page flag,
 * PDF and the time range run SetCanCreateReportState, which recomputes CanCreateReport from
 * GetSelectedPages and GetSelectedReportType. Saving turns the flags into page and report type
 * arrays, adds comparison dates when the trend page is included, and awaits
 * cMainWindow.CreatePDFReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.PDFReport;
using Valrolin.mylife.Client.PDFReport.Model;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    /// <summary>
    /// Interaction logic for CreateReportPopup.xaml
    /// </summary>
    public partial class CreateReportPopup : UserControl
    {
        /// <summary>
        /// Resolved once in the constructor; IsCGMMode asks it for the active patient on every
        /// call, so CGM mode is re-read each time a selection is made.
        /// </summary>
        private readonly iUIPatientService moUIPatientService;

        public CreateReportPopup()
        {
            InitializeComponent();
            // Resolved after InitializeComponent through the global service locator, so a locator
            // must be configured before this control is created.
            moUIPatientService = CommonServiceLocator.ServiceLocator.Current.GetInstance<iUIPatientService>();
        }

        #region events

        /// <summary>
        /// Presets run in a fixed order: the time range and PDF/CSV first, then the page selection,
        /// which relies on CSV already being false, then the divider, which needs ContentGrid's
        /// laid-out width.
        /// </summary>
        private void loPopup_Opened(object sender, EventArgs e)
        {
            var loMainWindow = (cMainWindow)DataContext;
            // Setting this runs SetCanCreateReportState, so CanCreateReport is recomputed before
            // any page flag is touched.
            SelectedReportTimeRange = loMainWindow.DateSelectionService.GetCurrentDateRange().SelectedKindOfDateRange;

            InitSelecteDocumentType();
            InitPagesToPrint(GetCurrentPageViewModel());
            // Rebuilt on every opening so the arrow follows the grid's current ActualWidth.
            Dividor.Child = GetPathWithArrow();
        }

        private void loPopup_Closed(object sender, EventArgs e)
        {
            // Clearing CSV here runs PreSelectReports with false, which re-enables the page
            // checkboxes if a CSV export had disabled them.
            CSV = false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Throws InvalidCastException if the DataContext is not a cMainWindow; every caller
        /// depends on this.
        /// </summary>
        private IPageViewModel GetCurrentPageViewModel()
        {
            return ((cMainWindow)DataContext).CurrentPageViewModel;
        }

        /// <summary>
        /// The seven listed page types open in custom mode, preselecting the current page; any
        /// other page opens in standard mode.
        /// </summary>
        private void InitPagesToPrint(IPageViewModel poCurrentPage)
        {
            var loType = poCurrentPage.GetType();

            if (loType == typeof(cOverallViewPage)
                || loType == typeof(cLogbookPage)
                || loType == typeof(cDistributionPage)
                || loType == typeof(cInsulinReportPage)
                || loType == typeof(cTrendReportPage)
                || loType == typeof(cStandardDayPage)
                || loType == typeof(cPumpSettingsPage))
            {
                // A dependency property callback fires only when the value changes. If
                // CustomSelection is already true from an earlier opening, setting it again does
                // nothing, so the else branch applies the defaults directly.
                if (!CustomSelection)
                {
                    CustomSelection = true;
                }
                else
                {
                    SetDefaultSelection(this, false, false, true);
                }
            }
            else
            {
                // Same reasoning as above for StandardReport: a repeated true would not reach
                // PreSelectReports.
                if (!StandardReport)
                {
                    StandardReport = true;
                }
                else
                {
                    SetDefaultSelection(this, true, false, false);
                }
            }
        }

        private bool IsCGMMode()
        {
            return moUIPatientService.GetActivePatient().IsCGMModeActive();
        }
        
        private void InitSelecteDocumentType()
        {
            PDF = true;
            CSV = false;
        }

        /// <summary>
        /// Builds a one-pixel gray line at y=3 that dips into a small downward notch a third of the
        /// way across. For an ActualWidth of 300, the points are (0,3), (140,3), (150,8), (160,3),
        /// (324,3).
        /// </summary>
        private Path GetPathWithArrow()
        {
            const int ciArrowOffset = 50;
            const int ciAddFrom = 40;
            const int ciAddTo = 10;
            // If the grid has not been laid out, ActualWidth is 0 and the notch sits at x 40 to
            // 60.
            var liHorizentalPosition = ContentGrid.ActualWidth / 3;

            PathGeometry loShapeGeometry = new PathGeometry
            {
                FillRule = FillRule.Nonzero
            };

            PathFigure loPathFigure = new PathFigure
            {
                StartPoint = new Point(0, 3),
                IsClosed = false
            };

            loShapeGeometry.Figures.Add(loPathFigure);

            PolyLineSegment loPolyLineSegment = new PolyLineSegment();
            PointCollection loPointCollection = new PointCollection();

            loPointCollection.Add(new Point(liHorizentalPosition + ciAddFrom, 3));
            // WPF's y axis grows downward, so y=8 puts the notch tip 5 pixels below the line.
            loPointCollection.Add(new Point(liHorizentalPosition + ciArrowOffset, 8));
            loPointCollection.Add(new Point(liHorizentalPosition + ciArrowOffset + ciAddTo, 3));

            // Runs 24 pixels past the grid's width so the line reaches beyond the content area.
            loPointCollection.Add(new Point(ContentGrid.ActualWidth + 24, 3));

            loPolyLineSegment.Points = loPointCollection;

            loPathFigure.Segments.Add(loPolyLineSegment);

            return new Path
            {
                Stretch = Stretch.None,
                Stroke = Application.Current.FindResource("DarkGrayBrush100") as SolidColorBrush,
                StrokeThickness = 1,
                Data = loShapeGeometry
            };
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Null means no range is chosen; CanCreateReport stays false then, and btnSave_clicked
        /// does nothing.
        /// </summary>
        public eDateRangeKind? SelectedReportTimeRange
        {
            get => (eDateRangeKind?)GetValue(SelectedReportTimeRangeProperty);
            set => SetValue(SelectedReportTimeRangeProperty, value);
        }

        public bool StandardReport
        {
            get => (bool)GetValue(StandardReportProperty);
            set => SetValue(StandardReportProperty, value);
        }

        public bool AllReports
        {
            get => (bool)GetValue(AllReportsProperty);
            set => SetValue(AllReportsProperty, value);
        }

        public bool CustomSelection
        {
            get => (bool)GetValue(CustomSelectionProperty);
            set => SetValue(CustomSelectionProperty, value);
        }

        public bool ReportIsEnabled
        {
            get => (bool)GetValue(ReportIsEnabledProperty);
            set => SetValue(ReportIsEnabledProperty, value);
        }

        public bool LogbookEnabled
        {
            get => (bool)GetValue(LogbookEnabledProperty);
            set => SetValue(LogbookEnabledProperty, value);
        }

        public bool StandardDayEnabled
        {
            get => (bool)GetValue(StandardDayEnabledProperty);
            set => SetValue(StandardDayEnabledProperty, value);
        }

        public bool OverallView
        {
            get => (bool)GetValue(OverallViewProperty);
            set => SetValue(OverallViewProperty, value);
        }

        public bool Logbook
        {
            get => (bool)GetValue(LogbookProperty);
            set => SetValue(LogbookProperty, value);
        }

        public bool DailySummary
        {
            get => (bool)GetValue(DailySummaryProperty);
            set => SetValue(DailySummaryProperty, value);
        }

        public bool StandardDay
        {
            get => (bool)GetValue(StandardDayProperty);
            set => SetValue(StandardDayProperty, value);
        }

        public bool AGP
        {
            get => (bool)GetValue(AGPProperty);
            set => SetValue(AGPProperty, value);
        }

        public bool InsulinReport
        {
            get => (bool)GetValue(InsulinReportProperty);
            set => SetValue(InsulinReportProperty, value);
        }

        public bool Distribution
        {
            get => (bool)GetValue(DistributionProperty);
            set => SetValue(DistributionProperty, value);
        }

        public bool TrendReport
        {
            get => (bool)GetValue(TrendReportProperty);
            set => SetValue(TrendReportProperty, value);
        }

        public bool PumpSettings
        {
            get => (bool)GetValue(PumpSettingsProperty);
            set => SetValue(PumpSettingsProperty, value);
        }

        /// <summary>
        /// Defaults to PersonalDateRange; a change recomputes CanCreateReport.
        /// </summary>
        public static readonly DependencyProperty SelectedReportTimeRangeProperty =
            DependencyProperty.Register("SelectedReportTimeRange", typeof(eDateRangeKind?), typeof(CreateReportPopup),
                new PropertyMetadata(eDateRangeKind.PersonalDateRange, SetCanCreateReportState));

        /// <summary>
        /// The three mode flags share PreSelectReports, so switching any of them to true clears and
        /// rewrites the page checkboxes.
        /// </summary>
        public static readonly DependencyProperty StandardReportProperty =
            DependencyProperty.Register("StandardReport", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, PreSelectReports));

        public static readonly DependencyProperty AllReportsProperty =
            DependencyProperty.Register("AllReports", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, PreSelectReports));

        public static readonly DependencyProperty CustomSelectionProperty =
            DependencyProperty.Register("CustomSelection", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, PreSelectReports));

        /// <summary>
        /// The Enabled flags have no callback. They are written only by EnableAllReports and by the
        /// CSV branch of PreSelectReports.
        /// </summary>
        public static readonly DependencyProperty ReportIsEnabledProperty =
            DependencyProperty.Register("ReportIsEnabled", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false));

        public static readonly DependencyProperty LogbookEnabledProperty =
            DependencyProperty.Register("LogbookEnabled", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false));

        public static readonly DependencyProperty StandardDayEnabledProperty =
            DependencyProperty.Register("StandardDayEnabled", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false));

        /// <summary>
        /// Each page flag recomputes CanCreateReport, so SelectAllReports triggers nine
        /// recomputations.
        /// </summary>
        public static readonly DependencyProperty OverallViewProperty =
            DependencyProperty.Register("OverallView", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty LogbookProperty =
            DependencyProperty.Register("Logbook", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty DailySummaryProperty =
            DependencyProperty.Register("DailySummary", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty StandardDayProperty =
            DependencyProperty.Register("StandardDay", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty AGPProperty =
            DependencyProperty.Register("AGP", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty InsulinReportProperty =
            DependencyProperty.Register("InsulinReport", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty DistributionProperty =
            DependencyProperty.Register("Distribution", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty TrendReportProperty =
            DependencyProperty.Register("TrendReport", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public static readonly DependencyProperty PumpSettingsProperty =
            DependencyProperty.Register("PumpSettings", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        public bool PDF
        {
            get => (bool)GetValue(PDFProperty);
            set => SetValue(PDFProperty, value);
        }

        public bool CSV
        {
            get => (bool)GetValue(CSVProperty);
            set => SetValue(CSVProperty, value);
        }

        public bool CanCreateReport
        {
            get => (bool)GetValue(CanCreateReportProperty);
            set => SetValue(CanCreateReportProperty, value);
        }

        public static readonly DependencyProperty PDFProperty =
            DependencyProperty.Register("PDF", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, SetCanCreateReportState));

        /// <summary>
        /// CSV goes through PreSelectReports rather than SetCanCreateReportState. CanCreateReport
        /// is updated through the page flags that callback changes.
        /// </summary>
        public static readonly DependencyProperty CSVProperty =
            DependencyProperty.Register("CSV", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false, PreSelectReports));

        /// <summary>
        /// Written only by SetCanCreateReportState.
        /// </summary>
        public static readonly DependencyProperty CanCreateReportProperty =
            DependencyProperty.Register("CanCreateReport", typeof(bool), typeof(CreateReportPopup), new PropertyMetadata(false));

        #endregion

        #region helper methods

        /// <summary>
        /// Controls only which checkboxes can be changed, not which are checked.
        /// </summary>
        private void EnableAllReports(bool pbEnabled)
        {
            ReportIsEnabled = pbEnabled;
            LogbookEnabled = pbEnabled;

            // CGM: no selection of stanardDayPage at the moment after downgrade on CGM-Mode within the modal window. Button is not even active.
            // Default selection is only effective after loading the modal window. Don't want to set it on CGM-Mode.
            StandardDayEnabled = pbEnabled && (!IsCGMMode());
        }

        /// <summary>
        /// Sets all nine page flags. In CGM mode StandardDay is also set, though GetSelectedPages
        /// drops that page when AllReports is on.
        /// </summary>
        private void SelectAllReports(bool pbSelected)
        {
            OverallView = pbSelected;
            Logbook = pbSelected;
            DailySummary = pbSelected;
            StandardDay = pbSelected;
            AGP = pbSelected;
            Distribution = pbSelected;
            InsulinReport = pbSelected;
            TrendReport = pbSelected;
            PumpSettings = pbSelected;
        }

        /// <summary>
        /// Always clears every page first, then applies the first true flag, in the order standard,
        /// all, custom. If all three flags are false, the result is an empty selection.
        /// </summary>
        private static void SetDefaultSelection(CreateReportPopup poControl, bool pbStandardReport, bool pbAllReports, bool pbCustomSelection)
        {
            poControl.SelectAllReports(false);

            if (pbStandardReport)
            {
                // Standard mode locks the checkboxes and shows the fixed standard set of AGP,
                // insulin and pump settings.
                poControl.EnableAllReports(false);
                poControl.AGP = true;
                poControl.InsulinReport = true;
                poControl.PumpSettings = true;
            }
            else if (pbAllReports)
            {
                // Select before disabling. The order does not affect the values, but StandardDay
                // is corrected right after for CGM mode.
                poControl.SelectAllReports(true);
                poControl.EnableAllReports(false);
                poControl.StandardDay = !poControl.IsCGMMode();
            }
            else if (pbCustomSelection)
            {
                // In custom mode the checkboxes are editable and only the current page's reports
                // are checked. For example, the logbook page checks both Logbook and DailySummary.
                poControl.EnableAllReports(true);

                var loType = poControl.GetCurrentPageViewModel().GetType();

                if (loType == typeof(cOverallViewPage))
                {
                    poControl.OverallView = true;
                }
                else if (loType == typeof(cLogbookPage))
                {
                    poControl.Logbook = true;
                    poControl.DailySummary = true;
                }
                else if (loType == typeof(cStandardDayPage))
                {
                    poControl.StandardDay = !poControl.IsCGMMode();
                    poControl.AGP = true;
                }
                else if (loType == typeof(cDistributionPage))
                {
                    poControl.Distribution = true;
                }
                else if (loType == typeof(cInsulinReportPage))
                {
                    poControl.InsulinReport = true;
                }
                else if (loType == typeof(cTrendReportPage))
                {
                    poControl.TrendReport = true;
                }
                else if (loType == typeof(cPumpSettingsPage))
                {
                    poControl.PumpSettings = true;
                }
                else
                {
                    // Pages without their own checkbox fall back to the same set standard mode
                    // uses.
                    poControl.AGP = true;
                    poControl.InsulinReport = true;
                    poControl.PumpSettings = true;
                }
            }
        }

        #endregion

        #region callbacks

        /// <summary>
        /// Runs for StandardReport, AllReports, CustomSelection and CSV, and only when the value
        /// actually changes. A change to false does nothing except re-enable the checkboxes when
        /// CSV is cleared.
        /// </summary>
        private static void PreSelectReports(DependencyObject poControl, DependencyPropertyChangedEventArgs poPropertyValues)
        {
            var loCreateReport = poControl as CreateReportPopup;

            var loDependencyProperty = poPropertyValues.Property;

            // The properties are bool, so this is null only if a non-bool value ever arrives, and
            // then the callback exits.
            bool? lbHasValue = poPropertyValues.NewValue as bool?;
            
            if (!lbHasValue.HasValue)
                return;

            if (!lbHasValue.Value)
            {
                if (loDependencyProperty.Name == nameof(CSV))
                {
                    loCreateReport.EnableAllReports(true);
                }

                return;
            }

            // Every switch to true starts from an empty page selection.
            loCreateReport.SelectAllReports(false);

            if (loDependencyProperty.Name == nameof(CSV))
            {
                loCreateReport.EnableAllReports(false);
                // Setting CustomSelection to true runs this callback again. It clears the pages,
                // but CSV already reads true by then, so the custom defaults are skipped.
                loCreateReport.CustomSelection = true;
                loCreateReport.LogbookEnabled = true;
                // Must come after CustomSelection is set, since the nested callback clears all
                // page flags and would undo an earlier Logbook = true. The result is CSV with only
                // the logbook page, the one case GetSelectedReportType accepts CSV.
                loCreateReport.Logbook = true;
            }
            else
            {
                if (loDependencyProperty.Name == nameof(AllReports) || loDependencyProperty.Name == nameof(StandardReport))
                {
                    // Exactly one of the two flags is true here, so SetDefaultSelection takes the
                    // standard or the all-reports branch.
                    SetDefaultSelection(loCreateReport, loDependencyProperty.Name == nameof(StandardReport), loDependencyProperty.Name == nameof(AllReports), false);
                }
                else if (loDependencyProperty.Name == nameof(CustomSelection) && !loCreateReport.CSV)
                {
                    // Skipped while CSV is on, which keeps the logbook-only selection made above.
                    SetDefaultSelection(loCreateReport, false, false, true);
                }
            }
        }

        /// <summary>
        /// Creating a report needs three things: at least one page, at least one report type, and a
        /// chosen time range. For example, CSV with Logbook and DailySummary checked but PDF off
        /// gives no report type, so the result is false.
        /// </summary>
        private static void SetCanCreateReportState(DependencyObject poControl, DependencyPropertyChangedEventArgs poPropertyValues)
        {
            var loCreateReport = poControl as CreateReportPopup;

            loCreateReport.CanCreateReport = true;
            var lePDFPages = loCreateReport.GetSelectedPages();
            loCreateReport.CanCreateReport = lePDFPages.Any() && loCreateReport.GetSelectedReportType().Any() && loCreateReport.SelectedReportTimeRange.HasValue;
        }

        /// <summary>
        /// Returns without closing the popup when no range is chosen. Otherwise it closes only
        /// after the awaited report creation completes, and an exception from it leaves the popup
        /// open.
        /// </summary>
        private async void btnSave_clicked(object poSender, RoutedEventArgs poEventArgs)
        {
            var loMainWindow = (cMainWindow)DataContext;
            SelectedDateServiceModel loDates;
            SelectedDateServiceModel loSecondaryDates = null;

            if (!SelectedReportTimeRange.HasValue)
            {
                return;
            }

            // The personal range takes the dates currently shown in the main window; any other
            // kind computes its dates without changing the service's current selection.
            loDates = (SelectedReportTimeRange == eDateRangeKind.PersonalDateRange) ? loMainWindow.DateSelectionService.GetCurrentDateRange() : loMainWindow.DateSelectionService.GetDateModelWithoutUpdatingService(SelectedReportTimeRange.Value);

            var lePDFPages = GetSelectedPages();
            // A comparison period is only needed when the TrendReport page is included.
            if (lePDFPages.Contains(ePDFReportPage.TrendReport))
            {

                // The current second range is reused only when the user is on the trend page with
                // a personal range; otherwise a comparison range is derived from the kind.
                if (SelectedReportTimeRange == eDateRangeKind.PersonalDateRange && loMainWindow.CurrentPageViewModel is cTrendReportPage)
                {
                    loSecondaryDates = loMainWindow.DateSelectionService.GetCurrentSecondDateRange();
                }
                else
                {
                    loSecondaryDates = loMainWindow.DateSelectionService.GetDateModelSecondaryWithoutUpdatingService(SelectedReportTimeRange.Value);
                }
            }

            // StandardReport is passed alongside the explicit page list, so the receiver learns
            // both the mode and the resolved pages.
            await loMainWindow.CreatePDFReport(loDates, loSecondaryDates, loMainWindow.FilterSelectorService.GetCurrentFilterSettings(),
                loMainWindow.UIPatientService.GetActivePatient().Patient, StandardReport, GetSelectedReportType(), lePDFPages);

            // Closing runs loPopup_Closed, which resets CSV.
            loPopup.IsOpen = false;
        }

        /// <summary>
        /// PDF follows its own flag. CSV counts only when the resolved pages are exactly
        /// [LogbookPage], so CSV with Logbook and AGP yields no CSV entry.
        /// </summary>
        private eReportType[] GetSelectedReportType()
        {
            List<eReportType> loReportTypes = new List<eReportType>();

            if (PDF)
                loReportTypes.Add(eReportType.PDF);

            var lePDFPages = GetSelectedPages();
            if (lePDFPages.Length == 1 && lePDFPages.First() == ePDFReportPage.LogbookPage && CSV)
                loReportTypes.Add(eReportType.CSV);

            return loReportTypes.ToArray();
        }

        /// <summary>
        /// Starts from all ten pages and narrows them by mode. StandardReport is checked before
        /// AllReports, so it wins if both are true.
        /// </summary>
        private ePDFReportPage[] GetSelectedPages()
        {
            // The InsulinReport checkbox covers the weekly and the day-by-day insulin pages.
            List<ePDFReportPage> loPDFReportPages = new List<ePDFReportPage>()
            {
                ePDFReportPage.DistributionView, ePDFReportPage.InsulinReport, ePDFReportPage.InsulinDayByDayReport, ePDFReportPage.LogbookPage,
                ePDFReportPage.OverallView, ePDFReportPage.PumpSettings, ePDFReportPage.StandardDayView, ePDFReportPage.AGPView,
                ePDFReportPage.TrendReport, ePDFReportPage.DailySummary
            };

            if
            (StandardReport)
            {
                loPDFReportPages.Clear();

                // Standard mode ignores the checkboxes and always gives these four pages, both
                // insulin pages included.
                loPDFReportPages.Add(ePDFReportPage.InsulinReport);
                loPDFReportPages.Add(ePDFReportPage.InsulinDayByDayReport);
                loPDFReportPages.Add(ePDFReportPage.AGPView);
                loPDFReportPages.Add(ePDFReportPage.PumpSettings);
            }
            else if (!AllReports)
            {
                // Custom mode removes each unchecked page. With only InsulinReport checked, the
                // result is [InsulinReport, InsulinDayByDayReport].
                if (!Distribution)
                    loPDFReportPages.Remove(ePDFReportPage.DistributionView);

                if (!InsulinReport)
                {
                    loPDFReportPages.Remove(ePDFReportPage.InsulinReport);
                    loPDFReportPages.Remove(ePDFReportPage.InsulinDayByDayReport);
                }

                if (!Logbook)
                    loPDFReportPages.Remove(ePDFReportPage.LogbookPage);

                if (!OverallView)
                    loPDFReportPages.Remove(ePDFReportPage.OverallView);

                if (!PumpSettings)
                    loPDFReportPages.Remove(ePDFReportPage.PumpSettings);

                if (!StandardDay)
                    loPDFReportPages.Remove(ePDFReportPage.StandardDayView);

                if (!AGP)
                    loPDFReportPages.Remove(ePDFReportPage.AGPView);

                if (!TrendReport)
                    loPDFReportPages.Remove(ePDFReportPage.TrendReport);

                if (!DailySummary)
                    loPDFReportPages.Remove(ePDFReportPage.DailySummary);
            }
            else
            {
                // All-reports mode ignores the checkboxes except that the standard day page is
                // left out in CGM mode, giving nine pages.
                if (IsCGMMode())
                {
                    loPDFReportPages.Remove(ePDFReportPage.StandardDayView);
                }
            }

            return loPDFReportPages.ToArray();
        }

        /// <summary>
        /// Closes without creating a report; loPopup_Closed still resets CSV.
        /// </summary>
        private void btnCancel_Clicked(object poButton, RoutedEventArgs poEventArgs)
        {
            loPopup.IsOpen = false;
        }

        #endregion
    }
}
