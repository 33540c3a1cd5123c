/*
 * Holds chart input data and pushes it to JavaScript chart scripts that run inside a browser
 * control. When a new data object is assigned to ChartData, the chart exports it and redraws, but
 * only if the chart is already prepared and the data is not null. Prepare registers embedded CSS
 * and scripts. Render then initialises the ChartAdapter script, draws, and loads the browser
 * control. GetStatisticsResult copies settings from the same data object into calculation options
 * and runs a calculator over the first or the second date period. The data class raises
 * PropertyChanged from its field-backed setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorbetia.UI.SvgCharts.Common;
using Dorbetia.UI.SvgCharts.Model;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Dorbetia.UI.SvgCharts.Helper;
using NodaTime;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;


namespace Valrolin.mylife.Client.Charts.Charts
{
    public class cMylifeChart : aDorbetiaChart
    {

        /// <summary>
        /// Backing field for ChartData. Assigning it directly skips the export and redraw that the
        /// property setter triggers.
        /// </summary>
        protected cMylifeChartData moChartData;
        /// <summary>
        /// ChartData
        /// </summary>
        public cMylifeChartData ChartData
        {
            get { return moChartData; }
            set
            {
                // The field is stored before OnChartDataChanged runs, because that method reads
                // moChartData to decide whether to export.
                moChartData = value;
                OnChartDataChanged();
            }
        }

        /// <summary>
        /// Exports ChartData into our chart
        /// </summary>
        public virtual void ExportChartData()
        {
            // Default export hands off to the base chart. Subclasses such as
            // cOverallViewDayByDayChart override this to send their own script calls instead.
            this.ExportDataToChart();
        }

        public virtual void OnChartDataChanged()
        {
            // Data assigned before preparation, or null data, is only stored and nothing is sent
            // to the browser. Export and redraw happen on a later assignment, or wherever a
            // subclass exports during Prepare.
            if (this.IsPrepared && moChartData != null)
            {
                ExportChartData();
                // Redraw is issued after export with true, so the script side takes up the freshly
                // exported data.
                this.RedrawChart(true);
            }    
        }


        public override void Prepare()
        {
            // The base preparation runs first. The resources below are then added, identified by
            // assembly name plus embedded resource path.
            base.Prepare();

            BrowserControl.AddAssemblyCss("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.chart_styles.css");
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.mylife_chart_styles.js");
            BrowserControl.AddAssemblyScript("Valrolin.mylife.Client.Charts", "Valrolin.mylife.Client.Charts.ChartAdapters.chart_helper.js");
        }

        public void ReInitChart()
        {
            this.BrowserControl.ExecuteScript("ChartAdapter.reInit();");
        }

        public void RedrawChart(bool ptAdoptData)
        {
            // The flag is written as a lowercase JavaScript literal. Interpolating the bool
            // directly would produce "True" or "False".
            this.BrowserControl.ExecuteScript($"ChartAdapter.redraw({(ptAdoptData ? "true" : "false")});");
        }

        public void ClearChart(string ptJavascriptAdapterName = "OverallView_SelectedDay")
        {
            // The adapter name is inserted into the script as written, so it must be a JavaScript
            // object name that exists in the page.
            this.BrowserControl.ExecuteScript($"{ptJavascriptAdapterName}.clearChart();");
        }

        public override void Render()
        {
            base.Render();

            // init is issued before draw, and both are issued after base.Render and before
            // BrowserControl.Load.
            BrowserControl.ExecuteScript("ChartAdapter.init();");
            BrowserControl.ExecuteScript("ChartAdapter.draw();");
            BrowserControl.Load();
        }

        /// <summary>
        /// Fills the options from ChartData and asks for average, median, standard deviation, hypo
        /// and high counts, days and records. It then runs the calculator over either the first or the second period
        /// and returns the calculator's Result.
        /// </summary>
        protected cStatisticsResult GetStatisticsResult(Boolean pbFirstPeriod, cStatisticsCalculator poStatsCalculator, cStatisticsCalculationOptions loOptions)
        {
            // Chooses the primary or the secondary period bounds from ChartData. Only the
            // first-period branch reads these locals.
            var ldFromDate = pbFirstPeriod ? ChartData.DateFrom : ChartData.SecondaryDateFrom;
            var ldToDate = pbFirstPeriod ? ChartData.DateTo : ChartData.SecondaryDateTo;

            loOptions.FilterSettings = ChartData.FilterSettings;
            loOptions.PreferredBloodGlucoseUnit = ChartData.UserPreferences.PreferredBloodGlucoseUnit;
            loOptions.PatientProfile = ChartData.PatientProfile;
            loOptions.PreferredNutritionUnit = ChartData.UserPreferences.PreferredNutritionUnit;
            loOptions.UserPreferenecs = ChartData.UserPreferences;
            // Six statistics are requested: average, hourly median, standard deviation, BG range
            // counts, number of days and reading count.
            loOptions.SetOption(eStatisticsValue.BgAverageValue);
            loOptions.SetOption(eStatisticsValue.BGMedianMiddlePerHour);
            loOptions.SetOption(eStatisticsValue.BgStdDev);
            loOptions.SetOption(eStatisticsValue.BgRanges);
            loOptions.SetOption(eStatisticsValue.NumberOfDays);
            loOptions.SetOption(eStatisticsValue.BgReadingsCount);

            // The first period always processes EventList. The second period processes only when
            // SecondaryEventList is not null. Otherwise Process is not called, and the
            // calculator's Result is returned as it already stands.
            if (pbFirstPeriod)
            {
                // Both bounds are inclusive calendar days built from Year, Month and Day only, so
                // the time of day is dropped. For example, a DateTo of 5 Mar 23:59 becomes
                // LocalDate 5 Mar.
                loOptions.InclusiveLower = new LocalDate(ldFromDate.Year, ldFromDate.Month, ldFromDate.Day);
                loOptions.InclusiveUpper = new LocalDate(ldToDate.Year, ldToDate.Month, ldToDate.Day);

                poStatsCalculator.Process(ChartData.EventList, loOptions, ChartData.DateTimeService, loOptions.InclusiveLower, loOptions.InclusiveUpper, ChartData.IsCGMMode, false);
            }
            else if (ChartData.SecondaryEventList != null)
            {
                loOptions.InclusiveLower = new LocalDate(ChartData.SecondaryDateFrom.Year, ChartData.SecondaryDateFrom.Month, ChartData.SecondaryDateFrom.Day);
                loOptions.InclusiveUpper = new LocalDate(ChartData.SecondaryDateTo.Year, ChartData.SecondaryDateTo.Month, ChartData.SecondaryDateTo.Day);

                // Same call as the first period, but over the secondary list and secondary bounds.
                // The period bounds are passed both inside the options and as separate arguments.
                poStatsCalculator.Process(ChartData.SecondaryEventList, loOptions, ChartData.DateTimeService, loOptions.InclusiveLower, loOptions.InclusiveUpper, ChartData.IsCGMMode, false);
            }

            // Returns the calculator's Result property, whatever the Process call above left
            // there.
            return poStatsCalculator.Result;
        }
    }

    /// <summary>
    /// Property bag of everything a chart needs: events, profile, preferences, filters, date
    /// periods, device data and display flags. Each setter with a backing field raises
    /// PropertyChanged with its own property name. The auto-properties Formatting, DateTimeService,
    /// DisplayValues and ShowModalDay raise nothing.
    /// </summary>
    public class cMylifeChartData : INotifyPropertyChanged
    {
        #region Private Fields

        private List<cEvent> moEventList;
        private List<cEvent> moSecondaryEventList;
        private cUserPreferences moUserPreferences;
        private cPatientProfile moPatientProfile;
        private cPatientTherapy moPatientTherapy;
        private cFilterSettings moFilterSettings;
        private DateTime moDateFrom;
        private DateTime moDateTo;
        private DateTime moSecondaryDateFrom;
        private DateTime moSecondaryDateTo;
        private cBasalProgramEntry[] moBasalProgramEntriesDev1;
        private cBasalProgramEntry[] moBasalProgramEntriesDev2;
        private cStatisticsResult moStatisticsResult;
        private string[] moDeviceNames;
        private Boolean mbTrendreportAGP;
        private Int32 miAverageOrMedian;
        private Boolean mbIsCGMMode;
        private Boolean mbIsPenMode;
        #endregion

        #region Public Properties
        public cStatisticsResult StatisticsResult
        {
            get
            {
                return moStatisticsResult;
            }

            set
            {
                moStatisticsResult = value;
                // The string passed must match the property name exactly for listeners that
                // compare by name.
                OnPropertyChanged("StatisticsResult");
            }
        }

        public string[] DeviceNames
        {
            get
            {
                return moDeviceNames;
            }

            set
            {
                moDeviceNames = value;
                OnPropertyChanged("DeviceNames");
            }
        }

        public cBasalProgramEntry[] BasalProgramEntryDev1
        {
            get
            {
                return moBasalProgramEntriesDev1;
            }

            set
            {
                moBasalProgramEntriesDev1 = value;
                OnPropertyChanged("BasalProgramEntryDev1");
            }
        }

        public cBasalProgramEntry[] BasalProgramEntryDev2
        {
            get
            {
                return moBasalProgramEntriesDev2;
            }

            set
            {
                moBasalProgramEntriesDev2 = value;
                OnPropertyChanged("BasalProgramEntryDev2");
            }
        }


        public cUserPreferences UserPreferences
        {
            get
            {
                return moUserPreferences;
            }

            set
            {
                moUserPreferences = value;
                OnPropertyChanged("UserPreferences");
            }
        }

        public cPatientProfile PatientProfile
        {
            get
            {
                return moPatientProfile;
            }

            set
            {
                moPatientProfile = value;
                OnPropertyChanged("PatientProfile");
            }
        }

        public cPatientTherapy PatientTherapy
        {
            get
            {
                return moPatientTherapy;
            }

            set
            {
                moPatientTherapy = value;
                OnPropertyChanged("PatientTherapy");
            }
        }

        public cFilterSettings FilterSettings
        {
            get
            {
                return moFilterSettings;
            }

            set
            {
                moFilterSettings = value;
                OnPropertyChanged("FilterSettings");
            }
        }

        public DateTime DateFrom
        {
            get
            {
                return moDateFrom;
            }

            set
            {
                moDateFrom = value;
                OnPropertyChanged("DateFrom");
            }
        }

        public DateTime DateTo
        {
            get
            {
                return moDateTo;
            }

            set
            {
                moDateTo = value;
                OnPropertyChanged("DateTo");
            }
        }

        public DateTime SecondaryDateFrom
        {
            get
            {
                return moSecondaryDateFrom;
            }

            set
            {
                moSecondaryDateFrom = value;
                OnPropertyChanged("SecondaryDateFrom");
            }
        }

        public DateTime SecondaryDateTo
        {
            get
            {
                return moSecondaryDateTo;
            }

            set
            {
                moSecondaryDateTo = value;
                OnPropertyChanged("SecondaryDateTo");
            }
        }

        public List<cEvent> EventList
        {
            get
            {
                return moEventList;
            }

            set
            {
                // The list that is passed in is changed in place: BG events that report themselves
                // as control measurements are removed before storing it, so the caller's list
                // loses them too. A null value is stored as null without filtering.
                value?.RemoveAll(x => x is cEventBg cEvent &&  cEvent.IsControlMeasurement());
                moEventList = value;
                OnPropertyChanged("EventList");
            }
        }

        public List<cEvent> SecondaryEventList
        {
            get
            {
                return moSecondaryEventList;
            }

            set
            {
                // Unlike EventList, the secondary list is stored as given, with no
                // control-measurement removal.
                moSecondaryEventList = value;
                OnPropertyChanged("SecondaryEventList");
            }
        }

        public iFormatting Formatting
        {
            get; set;
        }

        public cDateTimeService DateTimeService
        {
            get; set;
        }

        public Boolean DisplayValues
        {
            get; set;
        }

        public Int32 AverageOrMedianSelected
        {
            get { return miAverageOrMedian; }
            set
            {
                miAverageOrMedian = value;
                OnPropertyChanged("AverageOrMedianSelected");
            }
        }

        public Boolean TrendreportAGP
        {
            get { return mbTrendreportAGP; }
            set
            {
                mbTrendreportAGP = value;
                OnPropertyChanged("TrendreportAGP");
            }
        }

        public Boolean IsCGMMode
        {
            get { return mbIsCGMMode; }
            set
            {
                mbIsCGMMode = value;
                OnPropertyChanged("IsCGMMode");
            }
        }
        public Boolean IsPenMode
        {
            get { return mbIsPenMode; }
            set
            {
                mbIsPenMode = value;
                OnPropertyChanged("IsPenMode");
            }
        }

        public Boolean ShowModalDay { get; set; }

        #endregion
        #region "INotifyPropertyChanged Members"

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks for subscribers first, because raising an event that has no handlers would throw
        /// on the null delegate.
        /// </summary>
        private void OnPropertyChanged(String ptProperty)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(ptProperty));
            }

        }
        #endregion 
    }
}
