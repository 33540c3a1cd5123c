/*
 * Shows two pump basal programs side by side. Setting either pump settings property runs a change
 * callback that rebuilds the merged row list, but the list is only built once both settings are
 * present, so the order in which they are assigned does not matter. Rows are matched by position:
 * row i pairs the first program's i-th entry with the second's, and the time shown comes from the
 * first program. The result is published by replacing the whole list in a dependency property that
 * the view can bind to.
 */
using System.Collections.Generic;
using System.Windows;
using Valrolin.mylife.Client.CommonUI;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.DesktopUI.Controls
{
    
    public partial class BasalProgramCompare : UserControlViewBase
    { 
        /// <summary>
        /// Formatting service for the view; it has no change callback, so setting it does not
        /// rebuild the rows.
        /// </summary>
        public static readonly DependencyProperty FormattingServiceProperty =
            DependencyProperty.Register("FormattingService", typeof(iFormatting), typeof(BasalProgramCompare),
            new PropertyMetadata(null));

        public iFormatting FormattingService
        {
            get { return (iFormatting)GetValue(FormattingServiceProperty); }
            set { SetValue(FormattingServiceProperty, value); }
        }

        public static readonly DependencyProperty FirstPumpSettingsProperty =
            DependencyProperty.Register("FirstPumpSettings", typeof(cPumpDataUploadPresenter), typeof(BasalProgramCompare),
            new PropertyMetadata(null, OnFirstPumpSettingsChanged));

        public cPumpDataUploadPresenter FirstPumpSettings
        {
            get { return (cPumpDataUploadPresenter)GetValue(FirstPumpSettingsProperty); }
            set { SetValue(FirstPumpSettingsProperty, value); }
        }

        public static readonly DependencyProperty SecondPumpSettingsProperty =
            DependencyProperty.Register("SecondPumpSettings", typeof(cPumpDataUploadPresenter), typeof(BasalProgramCompare),
            new PropertyMetadata(null, OnSecondPumpSettingsChanged));

        public cPumpDataUploadPresenter SecondPumpSettings
        {
            get { return (cPumpDataUploadPresenter)GetValue(SecondPumpSettingsProperty); }
            set { SetValue(SecondPumpSettingsProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it stays null until both programs have been assigned.
        /// </summary>
        public static readonly DependencyProperty BasalProgramEntriesProperty =
             DependencyProperty.Register("BasalProgramEntries", typeof(List<cBasalProgramEntry>), typeof(BasalProgramCompare));


        public List<cBasalProgramEntry> BasalProgramEntries
        {
            get { return (List<cBasalProgramEntry>)GetValue(BasalProgramEntriesProperty); }
            set { SetValue(BasalProgramEntriesProperty, value); }
        }

        public BasalProgramCompare()
        {
            InitializeComponent();

            // This static field holds the most recently constructed instance.
            moInstance = this;
        }

        private void FillEntries()
        {
            // If either side is missing, the previous rows are left as they are rather than
            // cleared.
            if (FirstPumpSettings == null || SecondPumpSettings == null)
                return;

            // A fresh list is built each time; assigning a new reference through SetValue is what
            // lets bindings see the change.
            var loEntries = new List<cBasalProgramEntry>();

            foreach (var loEntry in FirstPumpSettings.ActiveBasalProgram.BasalProgramEntries)
            {
                var lo = new cBasalProgramEntry();
                lo.Time = loEntry.Model.Time;
                lo.UnitsPerHour = loEntry.Model.UnitsPerHour;
                loEntries.Add(lo);
            }

            int i = 0;
            // Entries of the second program beyond the first's get rows of their own, with their
            // own time; with fewer, the remaining rows keep UnitsPerHourB unset.
            foreach (var loEntry in SecondPumpSettings.ActiveBasalProgram.BasalProgramEntries)
            {
                // Example: the first program has 3 entries and the second has 5. At i = 3 and i =
                // 4 the count equals i, so two rows are appended, and each still gets its
                // UnitsPerHourB on the next line.
                if (i == loEntries.Count)
                    loEntries.Add(new cBasalProgramEntry { Time = loEntry.Model.Time });
                loEntries[i].UnitsPerHourB = loEntry.Model.UnitsPerHour;
                ++i;
            }

            BasalProgramEntries = loEntries;
        }

        static BasalProgramCompare moInstance;

        static void OnFirstPumpSettingsChanged(DependencyObject poDependencyObject, DependencyPropertyChangedEventArgs poEventArgs)
        {
            ((BasalProgramCompare)poDependencyObject).FillEntries();
        }

        static void OnSecondPumpSettingsChanged(DependencyObject poDependencyObject, DependencyPropertyChangedEventArgs poEventArgs)
        {
            ((BasalProgramCompare)poDependencyObject).FillEntries();
        }

    }
}
