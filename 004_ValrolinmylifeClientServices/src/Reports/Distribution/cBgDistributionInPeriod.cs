/*
 * Counts the blood glucose readings for one period into thirteen fixed mg/dL buckets and into
 * below, within and above target totals. The constructor builds the buckets and tags each one
 * against the patient's target range. AddToDistribution then puts each reading into the first
 * bucket that holds it and raises the matching target total. Once all readings are in,
 * SetPercentagesToDistributionList fills in each bucket's share, and
 * SetDistributionWithinPeriodLists builds a short summary with one entry per non-empty target
 * category. Counts and lists are exposed as change-notifying properties for binding.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using GalaSoft.MvvmLight;

namespace Valrolin.mylife.Client.Services.Reports.Distribution
{
    public class cBgDistributionInPeriod : ViewModelBase
    {
        /// <summary>
        /// Supplies the target bounds, read in mg/dL, that decide each bucket's category.
        /// </summary>
        private readonly cPatientProfile moPatientProfile;

        private int miBgHyperRangeCount;
        private int miBgAboveTargetRangeCount;

        private int miBgWithinTargetRangeCount;

        private int miBgBellowTargetRangeCount;

        private int miBGTotalCount;

        private eBloodGlucoseUnit mePreferredBLoodGlucoseUnit;

        private List<cBgRangeToIntMap> moDistributionList;

        /// <summary>
        /// Holds the summary entries rebuilt by SetDistributionWithinPeriodLists; the list stays
        /// empty until that method runs.
        /// </summary>
        List<cBgRangeToIntMap> mcolDistributionWithinPeriod;

        public cBgDistributionInPeriod(cPatientProfile poPatientProfile, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            this.mePreferredBLoodGlucoseUnit = pePreferredBloodGlucoseUnit;
            this.moPatientProfile = poPatientProfile;
            // This call must come after both assignments above, because bucket classification
            // reads the profile and each bucket stores the unit.
            this.GetDistributionList();
            this.mcolDistributionWithinPeriod = new List<cBgRangeToIntMap>();
        }

        private void GetDistributionList()
        {
            // Bounds are in mg/dL and inclusive at both ends, so a value of exactly 360 is claimed
            // by the 325-360 bucket, which comes first in the search.
            this.DistributionList = new List<cBgRangeToIntMap> 
                                        {
                                            new cBgRangeToIntMap(0, 49, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(50, 69, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(70, 89, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(90, 114, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(115, 144, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(145, 174, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(175, 204, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(205, 234, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(235, 264, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(265, 294, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(295, 324, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(325, 360, this.mePreferredBLoodGlucoseUnit),
                                            new cBgRangeToIntMap(360, 999, this.mePreferredBLoodGlucoseUnit, true)
                                        };

            // Each bucket is classified by its lower bound alone. With a target of 70 to 180, the
            // 50-69 bucket starts below 70 and is below target. The 175-204 bucket starts at 175,
            // which is no more than 180, so the whole bucket counts as in target. The 205-234
            // bucket is above target. No bucket is tagged Hyper here.
            foreach (var otDistributionRange in this.DistributionList)
            {
                if (otDistributionRange.Lower < this.moPatientProfile.GlucoseTargetLower.AsMgDl)
                {
                    otDistributionRange.Range = eTargetRange.BellowTarget;
                    continue;
                }

                if (otDistributionRange.Lower >= this.moPatientProfile.GlucoseTargetLower.AsMgDl && otDistributionRange.Lower <= this.moPatientProfile.GlucoseTargetUpper.AsMgDl)
                {
                    otDistributionRange.Range = eTargetRange.InTarget;
                    continue;
                }

                otDistributionRange.Range = eTargetRange.AboveTarget;
            }
        }

        public void AddToDistribution(sBloodGlucose poBgValue)
        {
            // The field is raised directly, so no change notification is sent for BGTotalCount;
            // the percentages use TotalBGAmount instead.
            this.miBGTotalCount++;
            int iIndex = this.GetIdxForValue(poBgValue);
            this.DistributionList[iIndex].ReadingsCount++;

            // The reading is kept in mg/dL, the same unit as the bucket bounds.
            this.DistributionList[iIndex].AllValues.Add(poBgValue.AsMgDl);
            // The bucket's category, fixed at construction, decides which target total grows.
            this.UpdateBgRangeCountFor(this.DistributionList[iIndex].Range);
        }

        private void UpdateBgRangeCountFor(eTargetRange poRangeType)
        {
            switch (poRangeType)
            {
                case eTargetRange.BellowTarget:
                    this.BgBellowTargetRangeCount++;
                    break;
                case eTargetRange.InTarget:
                    this.BgWithinTargetRangeCount++;
                    break;
                case eTargetRange.AboveTarget:
                    this.BgAboveTargetRangeCount++;
                    break;
                // Hyper readings are added to the above target total, not to BgHyperRangeCount.
                case eTargetRange.Hyper:
                    this.BgAboveTargetRangeCount++;
                    break;
                default:
                    // Reached only for an eTargetRange value not listed above.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Call this after all readings are added. Each share is rounded to a whole percent with
        /// decimal.Round's default banker's rounding, so 1 of 8 readings (12.5) gives 12 and 1 of 3
        /// gives 33.
        /// </summary>
        public void SetPercentagesToDistributionList()
        {
            foreach (var oDistribution in this.DistributionList)
            {
                oDistribution.ProzentOfAllMeasures = this.GetPercentage(this.TotalBGAmount, oDistribution.ReadingsCount);
            }
        }

        public void SetDistributionWithinPeriodLists()
        {
            // The list is new on each call, so repeated calls replace the summary instead of
            // appending to it.
            this.mcolDistributionWithinPeriod = new List<cBgRangeToIntMap>();
            if (this.BgAboveTargetRangeCount > 0)
            {
                // Summary entries carry zero bounds and no percentage; only ReadingsCount and
                // Range are meaningful. The order is above, below, within, then hyper, and empty
                // categories are left out.
                this.mcolDistributionWithinPeriod.Add(new cBgRangeToIntMap(0, 0, this.mePreferredBLoodGlucoseUnit) { ReadingsCount = this.BgAboveTargetRangeCount, Range = eTargetRange.AboveTarget });
            }

            if (this.BgBellowTargetRangeCount > 0)
            {
                this.mcolDistributionWithinPeriod.Add(new cBgRangeToIntMap(0, 0, this.mePreferredBLoodGlucoseUnit) { ReadingsCount = this.BgBellowTargetRangeCount, Range = eTargetRange.BellowTarget });
            }

            if (this.BgWithinTargetRangeCount > 0)
            {
                this.mcolDistributionWithinPeriod.Add(new cBgRangeToIntMap(0, 0, this.mePreferredBLoodGlucoseUnit) { ReadingsCount = this.BgWithinTargetRangeCount, Range = eTargetRange.InTarget });
            }

            if (this.BgHyperRangeCount > 0)
            {
                this.mcolDistributionWithinPeriod.Add(new cBgRangeToIntMap(0, 0, this.mePreferredBLoodGlucoseUnit) { ReadingsCount = this.BgHyperRangeCount, Range = eTargetRange.Hyper });
            }
        }

        #region Get Indices and Counts

        /// <summary>
        /// A linear search that returns the index of the first bucket whose inclusive bounds hold
        /// the mg/dL value.
        /// </summary>
        private int GetIdxForValue(sBloodGlucose poBgValue)
        {
            int iIdx = 0;
            foreach (var oRange in this.DistributionList)
            {
                if (oRange.IsInRange(poBgValue.AsMgDl))
                {
                    return iIdx;
                }

                iIdx++;
            }

            // A value that matches no bucket, such as 1200, or a fraction lying between two
            // bounds, such as 49.5, is placed in the last bucket.
            return this.DistributionList.Count - 1;
        }

        #endregion

        #region Observable Properties

        public List<cBgRangeToIntMap> DistributionList
        {
            get
            {
                return this.moDistributionList;
            }
            set
            {
                // MVVM Light's Set raises PropertyChanged only when the stored value actually
                // changes.
                this.Set(() => this.DistributionList, ref this.moDistributionList, value);
            }
        }

        public int BGTotalCount
        {
            get
            {
                return this.miBGTotalCount;
            }
            set
            {
                this.Set(() => this.BGTotalCount, ref this.miBGTotalCount, value);
            }
        }

        public int BgHyperRangeCount
        {
            get
            {
                return this.miBgHyperRangeCount;
            }
            set
            {
                this.Set(() => this.BgHyperRangeCount, ref this.miBgHyperRangeCount, value);
            }
        }

        public List<cBgRangeToIntMap> DistributionsWithinPeriod
        {
            get
            {
                return this.mcolDistributionWithinPeriod;
            }
            set
            {
                // A plain assignment, so replacing this list raises no change notification.
                this.mcolDistributionWithinPeriod = value;
            }
        }

        public int BgAboveTargetRangeCount
        {
            get
            {
                return this.miBgAboveTargetRangeCount;
            }
            set
            {
                this.Set(() => this.BgAboveTargetRangeCount, ref this.miBgAboveTargetRangeCount, value);
            }
        }

        public int BgWithinTargetRangeCount
        {
            get
            {
                return this.miBgWithinTargetRangeCount;
            }
            set
            {
                this.Set(() => this.BgWithinTargetRangeCount, ref this.miBgWithinTargetRangeCount, value);
            }
        }

        public int BgBellowTargetRangeCount
        {
            get
            {
                return this.miBgBellowTargetRangeCount;
            }
            set
            {
                this.Set(() => this.BgBellowTargetRangeCount, ref this.miBgBellowTargetRangeCount, value);
            }
        }

        #endregion

        #region OtherProps

        public int TotalBGAmount
        {
            get
            {
                // Each added reading raises exactly one of the below, within or above totals, so
                // this sum equals the number of readings added.
                return this.BgBellowTargetRangeCount + this.BgWithinTargetRangeCount + this.BgAboveTargetRangeCount + this.BgHyperRangeCount;
            }
        }

        public decimal GetPercentage(decimal pdTotalValue, decimal pdProportionalValue, int piRoundTo = 0)
        {
            // A zero total returns 0 instead of dividing by zero. Otherwise the share is scaled to
            // a percentage and rounded to piRoundTo decimal places.
            return pdTotalValue == 0.0m ? 0.0m : decimal.Round((pdProportionalValue / pdTotalValue) * 100.0m, piRoundTo);
        }
        #endregion
    }
}
