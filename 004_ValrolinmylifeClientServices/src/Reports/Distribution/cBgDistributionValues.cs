/*
 * Bundles the blood glucose distributions for one report: an all-day figure, night time, and
 * before and after each of the three meals. Each is an independent cBgDistributionInPeriod with
 * its own buckets and totals. All eight are built from the same patient profile and display unit,
 * so their buckets are classified the same way and can be compared side by side. No readings are
 * routed here; callers add them to each period object directly. The extreme readings and the
 * after-meal figures are plain properties that callers set.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.Services.Reports.Distribution
{
    public class cBgDistributionValues : ViewModelBase
    {
        /// <summary>
        /// Each period object keeps its own counts, so a reading added to AllDay is not counted in
        /// any meal period unless it is also added there.
        /// </summary>
        private cBgDistributionInPeriod moAllDay;

        private cBgDistributionInPeriod moNightTime;

        private cBgDistributionInPeriod moBeforeBreakfast;

        private cBgDistributionInPeriod moAfterBreakfast;

        private cBgDistributionInPeriod moBeforeLunch;

        private cBgDistributionInPeriod moAfterLunch;

        private cBgDistributionInPeriod moAfterDinner;

        private cBgDistributionInPeriod moBeforeDinner;

        /// <summary>
        /// These after-meal figures are only stored and announced; nothing in this class computes
        /// them.
        /// </summary>
        private cDecimalAndLabelModel moBGReadingsAfterBreakfast;

        private cDecimalAndLabelModel moBGReadingsAfterLunch;

        private cDecimalAndLabelModel moBGReadingsAfterDinner;

        /// <summary>
        /// The extremes stay unset until a caller assigns them; this class does not derive them
        /// from the period objects.
        /// </summary>
        private sBloodGlucose msHighestReading;

        private sBloodGlucose msLowestReading;

        /// <summary>
        /// Eight separate instances are needed because each one accumulates state; a single shared
        /// instance would merge every period's readings.
        /// </summary>
        public cBgDistributionValues(cPatientProfile poPatientProfile, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            this.AllDay = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.NightTime = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.BeforeBreakfast = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.AfterBreakfast = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.BeforeLunch = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.AfterLunch = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.BeforeDinner = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);

            this.AfterDinner = new cBgDistributionInPeriod(poPatientProfile, pePreferredBloodGlucoseUnit);
        }

        /// <summary>
        /// Set raises PropertyChanged only when the new reading differs from the stored one, so
        /// bound views refresh only on a real change.
        /// </summary>
        public sBloodGlucose LowestReading
        {
            get
            {
                return this.msLowestReading;
            }
            set
            {
                this.Set(() => this.LowestReading, ref this.msLowestReading, value);
            }
        }

        public sBloodGlucose HighestReading
        {
            get
            {
                return this.msHighestReading;
            }
            set
            {
                this.Set(() => this.HighestReading, ref this.msHighestReading, value);
            }
        }

        /// <summary>
        /// Replacing a period object through its setter discards the counts it has accumulated and
        /// notifies bindings of the new instance.
        /// </summary>
        public cBgDistributionInPeriod AllDay
        {
            get
            {
                return this.moAllDay;
            }
            set
            {
                this.Set(() => this.AllDay, ref this.moAllDay, value);
            }
        }

        /// <summary>
        /// Night readings accumulate apart from AllDay; whether a night reading also goes into
        /// AllDay depends on the caller.
        /// </summary>
        public cBgDistributionInPeriod NightTime
        {
            get
            {
                return this.moNightTime;
            }
            set
            {
                this.Set(() => this.NightTime, ref this.moNightTime, value);
            }
        }

        public cBgDistributionInPeriod BeforeBreakfast
        {
            get
            {
                return this.moBeforeBreakfast;
            }
            set
            {
                this.Set(() => this.BeforeBreakfast, ref this.moBeforeBreakfast, value);
            }
        }

        public cBgDistributionInPeriod AfterBreakfast
        {
            get
            {
                return this.moAfterBreakfast;
            }
            set
            {
                this.Set(() => this.AfterBreakfast, ref this.moAfterBreakfast, value);
            }
        }

        public cBgDistributionInPeriod BeforeLunch
        {
            get
            {
                return this.moBeforeLunch;
            }
            set
            {
                this.Set(() => this.BeforeLunch, ref this.moBeforeLunch, value);
            }
        }

        public cBgDistributionInPeriod AfterLunch
        {
            get
            {
                return this.moAfterLunch;
            }
            set
            {
                this.Set(() => this.AfterLunch, ref this.moAfterLunch, value);
            }
        }

        public cBgDistributionInPeriod BeforeDinner
        {
            get
            {
                return this.moBeforeDinner;
            }
            set
            {
                this.Set(() => this.BeforeDinner, ref this.moBeforeDinner, value);
            }
        }

        public cBgDistributionInPeriod AfterDinner
        {
            get
            {
                return this.moAfterDinner;
            }
            set
            {
                this.Set(() => this.AfterDinner, ref this.moAfterDinner, value);
            }
        }

        /// <summary>
        /// These setters notify bindings of values that a caller supplies from outside this class.
        /// </summary>
        public cDecimalAndLabelModel BGReadingsAfterBreakfast
        {
            get
            {
                return this.moBGReadingsAfterBreakfast;
            }
            set
            {
                this.Set(() => this.BGReadingsAfterBreakfast, ref this.moBGReadingsAfterBreakfast, value);
            }
        }

        public cDecimalAndLabelModel BGReadingsAfterLunch
        {
            get
            {
                return this.moBGReadingsAfterLunch;
            }
            set
            {
                this.Set(() => this.BGReadingsAfterLunch, ref this.moBGReadingsAfterLunch, value);
            }
        }

        public cDecimalAndLabelModel BGReadingsAfterDinner
        {
            get
            {
                return this.moBGReadingsAfterDinner;
            }
            set
            {
                this.Set(() => this.BGReadingsAfterDinner, ref this.moBGReadingsAfterDinner, value);
            }
        }
    }
}
