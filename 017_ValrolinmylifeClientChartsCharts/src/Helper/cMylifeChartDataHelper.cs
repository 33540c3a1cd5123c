/*
 * Provides shared chart helpers. It converts a clock time to seconds since midnight, which the
 * series converter uses for each item's time. It builds the axis settings and target ranges for
 * the user's glucose unit from a chart's preferences and patient profile. It also wraps text into
 * lines of limited length. BgUnitData bundles the unit, range and unit string so that one call
 * returns all three.
 */
using System.Collections.Generic;
using System;
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts.Helper
{
    public static class cMylifeChartDataHelper
    {
        public const string MgDlDeclare = "mg/dl";
        public const string MmolLDeclare = "mmol/L";

        

        /// <summary>
        /// Fractional seconds are dropped. 14:37:52 gives 14·3600 + 37·60 + 52 = 52672, and the
        /// result ranges from 0 to 86399.
        /// </summary>
        public static int GetTimeInSeconds(System.DateTime poDateTime)
        {
            return (((((poDateTime.Hour * 60) * 60) + (poDateTime.Minute * 60)) + poDateTime.Second));
        }

        public static int GetTimeInSeconds(NodaTime.LocalTime poDateTime)
        {
            return (((((poDateTime.Hour * 60) * 60) + (poDateTime.Minute * 60)) + poDateTime.Second));
        }
        /// <summary>
        /// Gets the BgUnitData, containing the BgUnit, BgRange and the used BgRange for the specific Chart Data
        /// </summary>
        /// <param name="poChartData"></param>
        /// <returns></returns>
        public static BgUnitData GetBgUnitData(cMylifeChartData poChartData)
        {
            cSeriesItemUnit moBgUnit = new cSeriesItemUnit();
            cBgRange moBgRange = new cBgRange();
            string tUsedBGRange = "";

            // Only MG_DL selects mg/dl values. Any other preferred unit takes the mmol/L branch.
            if (poChartData.UserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                moBgUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                // The axis maximum also depends on the scaling preference: automatic scaling gives
                // 400 mg/dl or 22 mmol/L, and any other setting gives 600 or 33.
                if (poChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    moBgUnit.max = 400;
                }
                else
                {
                    moBgUnit.max = 600;
                }

                
                moBgUnit.step = 100;
                moBgUnit.rounding = 0;

                // Target, hyper and hypo limits come from the patient profile, while the AGP band
                // comes from the user preferences. All six are read in the same unit as the axis.
                moBgRange.from = poChartData.PatientProfile.GlucoseTargetLower.AsMgDl;
                moBgRange.to = poChartData.PatientProfile.GlucoseTargetUpper.AsMgDl;
                moBgRange.hyper = poChartData.PatientProfile.GlucoseHyper.AsMgDl;
                moBgRange.hypo = poChartData.PatientProfile.GlucoseHypo.AsMgDl;
                moBgRange.agpLower = poChartData.UserPreferences.AGPLowerTarget.AsMgDl;
                moBgRange.agpUpper = poChartData.UserPreferences.AGPUpperTarget.AsMgDl;
                tUsedBGRange = MgDlDeclare;
            }
            else
            {
                moBgUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
                if (poChartData.UserPreferences.ChartScaling == eChartScaling.Automatic)
                {
                    moBgUnit.max = 22;
                }
                else
                {
                    moBgUnit.max = 33;
                }
                
                moBgUnit.step = 5;
                moBgUnit.rounding = 1;

                moBgRange.from = poChartData.PatientProfile.GlucoseTargetLower.AsMmolL;
                moBgRange.to = poChartData.PatientProfile.GlucoseTargetUpper.AsMmolL;
                moBgRange.hyper = poChartData.PatientProfile.GlucoseHyper.AsMmolL;
                moBgRange.hypo = poChartData.PatientProfile.GlucoseHypo.AsMmolL;
                moBgRange.agpLower = poChartData.UserPreferences.AGPLowerTarget.AsMmolL;
                moBgRange.agpUpper = poChartData.UserPreferences.AGPUpperTarget.AsMmolL;
                tUsedBGRange = MmolLDeclare;
            }

            return new BgUnitData(moBgUnit, moBgRange, tUsedBGRange);
        }


        /// <summary>
        /// Wraps greedily: words are added to the current line while they fit, and each added word
        /// counts its length plus one trailing space. With limit 10, "aa bbb cccc dd" gives "aa bbb
        /// " and "cccc dd ".
        /// </summary>
        public static IEnumerable<string> SeparateWordIntoLines(string value, int lineLengthLimit)
        {
            string[] moWords = value.Split(' ');

            string line = string.Empty;
            int lineLength = 0;

            foreach (var word in moWords)
            {
                int wordLength = word.Length;

                // Because the space is counted after each word, a line's counted length can reach
                // the limit plus one.
                if (lineLength + wordLength <= lineLengthLimit)
                {
                    // A word exactly one shorter than the limit is added without its trailing
                    // space.
                    if (wordLength == lineLengthLimit - 1)
                    {
                        line += word;
                    }
                    else
                    {
                        line += word + ' ';
                    }
                    lineLength += wordLength + 1;
                }
                else
                {
                    // The current line is returned before the word that does not fit starts a new
                    // line. If the first word is already longer than the limit, an empty string is
                    // yielded first.
                    yield return line;
                    line = word + ' ';
                    lineLength = wordLength + 1;
                }
            }

            // return the last line
            yield return line;
        }

        /// <summary>
        /// Returned by GetBgUnitData. UsedBGRange holds MgDlDeclare or MmolLDeclare to match the
        /// values in BgRange.
        /// </summary>
        public struct BgUnitData
        {
            public cSeriesItemUnit BgUnit;
            public cBgRange BgRange;
            public string UsedBGRange;

            public BgUnitData(cSeriesItemUnit poBgUnit, cBgRange poBgRange, string ptUsedBGRange)
            {
                this.BgUnit = poBgUnit;
                this.BgRange = poBgRange;
                this.UsedBGRange = ptUsedBGRange;
            }
        }
    }
}
