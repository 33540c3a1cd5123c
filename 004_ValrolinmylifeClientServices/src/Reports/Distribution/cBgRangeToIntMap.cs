/*
 * Represents one histogram bar of blood glucose readings: an inclusive mg/dL range, the readings
 * that fell into it, their count and share, and a target category. The bounds stay in mg/dL
 * internally. Middle and ToolTip convert to the preferred unit only for display, and Add merges
 * two bars into a new one.
 */
using System.Collections.Generic;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Services.Reports.Distribution
{
    public class cBgRangeToIntMap
    {
        private readonly decimal mdLower;

        private readonly decimal mdUpper;

        /// <summary>
        /// Filled in by the owning distribution from its totals; zero until then.
        /// </summary>
        private decimal mdProzentOfAllMeasures;

        private eBloodGlucoseUnit mePreferredBloodGlucoseUnit;

        // the last bar covers all values above its lower bound
        private bool mbIsLastBar;

        // takes mg/dl
        public cBgRangeToIntMap(decimal pdLower, decimal pdUpper, eBloodGlucoseUnit pePreferredBloodGlucseUnit, bool pbIsLastBar = false)
        {
            this.AllValues = new List<decimal>();
            this.mePreferredBloodGlucoseUnit = pePreferredBloodGlucseUnit;

            this.mdLower = pdLower;
            this.mdUpper = pdUpper;
            this.mbIsLastBar = pbIsLastBar;
        }

        public decimal Middle
        {
            get
            {
                // The midpoint is taken in mg/dL before any conversion; for example, the 90-114
                // bar gives 102 mg/dL.
                decimal dMiddle = (this.Upper + this.Lower) / 2;

                if (this.mePreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
                {
                    dMiddle = sBloodGlucose.FromMgDl(dMiddle).AsMmolL;
                }
                else
                {
                    dMiddle = sBloodGlucose.FromMgDl(dMiddle).AsMgDl;
                }

                return dMiddle;
            }
        }

        public decimal Lower
        {
            get
            {
                return this.mdLower;
            }
        }

        public decimal Upper
        {
            get
            {
                return this.mdUpper;
            }
        }

        public decimal ProzentOfAllMeasures
        {
            get
            {
                return this.mdProzentOfAllMeasures;
            }
            set
            {
                this.mdProzentOfAllMeasures = value;
            }
        }

        public int ReadingsCount { get; set; }

        public eTargetRange Range { get; set; }

        public bool IsInRange(decimal pdValue)
        {
            // Inclusive at both ends, and the upper bound applies to the last bar as well.
            return pdValue >= this.mdLower && pdValue <= this.mdUpper;
        }

        public string ToolTip
        {
            get
            {
                decimal dUpper = this.Upper;
                decimal dLower = this.Lower;

                // Convert mg/dl values to mmol/l
                if (this.mePreferredBloodGlucoseUnit == eBloodGlucoseUnit.MmolL)
                {
                    dLower = sBloodGlucose.FromMgDl(dLower).AsMmolL;
                    dUpper = sBloodGlucose.FromMgDl(dUpper).AsMmolL;
                }

                // The last bar shows only its lower bound, through the AllValuesAbove text.
                if (this.mbIsLastBar)
                {
                    return string.Format(MylifeTranslationDesigner.GetString("AllValuesAbove"), dLower, this.mePreferredBloodGlucoseUnit.GetTranslation());
                }

                // The format arguments are the lower bound, the upper bound, then the translated
                // unit name.
                return string.Format(MylifeTranslationDesigner.GetString("BGRangeToolTip"), dLower, dUpper, this.mePreferredBloodGlucoseUnit.GetTranslation());
            }
        }

        public List<decimal> AllValues { get; set; }

        /// <summary>
        /// Returns a new bar and leaves both inputs unchanged. The result keeps this bar's bounds
        /// and unit, sums both counts and joins the values, with this bar's first. Its percentage
        /// is zero, and it is not a last bar.
        /// </summary>
        public cBgRangeToIntMap Add(cBgRangeToIntMap poSecondDistributionToAdd)
        {
            cBgRangeToIntMap oResult = new cBgRangeToIntMap(this.Lower, this.Upper, this.mePreferredBloodGlucoseUnit) { AllValues = new List<decimal>() };

            // Range
            if (this.Range != eTargetRange.Hyper)
            {
                oResult.Range = this.Range;
            }
            else
            {
                // Hyper is folded into AboveTarget in the merged bar.
                oResult.Range = eTargetRange.AboveTarget;
            }

            oResult.ReadingsCount = this.ReadingsCount + poSecondDistributionToAdd.ReadingsCount;
            oResult.AllValues.AddRange(this.AllValues);
            // When the other bar's value list is null it is skipped, though its ReadingsCount was
            // still added.
            if (poSecondDistributionToAdd.AllValues != null)
            {
                oResult.AllValues.AddRange(poSecondDistributionToAdd.AllValues);
            }

            return oResult;
        }
    }
}
