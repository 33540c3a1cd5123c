/*
 * Builds the blood glucose range and axis unit settings for charts from a patient profile and user
 * preferences. The constructor stores both step values and then fills the two public objects once,
 * choosing mg/dL or mmol/L values by the preferred unit. The two objects are never replaced
 * afterwards.
 */
using Valrolin.mylife.Client.Charts.Charts.Models;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Charts.Charts.Helper
{
    internal sealed class PatientSettingsProvider
    {
        public cBgRange mBgRange { get; }
        public cSeriesItemUnit mBgUnit { get; }
               
        private decimal mdBgUnitMgdlStep { get; set; }
        private decimal mdBgMmmolStep { get; set; }


        public PatientSettingsProvider(cPatientProfile poPatientProfile, cUserPreferences poUserPreferences, decimal pdBgUnitMgdlStep, decimal pdBgMmmolStep)
        {
            mBgRange = new cBgRange();
            mBgUnit = new cSeriesItemUnit();
            mdBgMmmolStep = pdBgMmmolStep;
            mdBgUnitMgdlStep = pdBgUnitMgdlStep;

            // Must run after the two step fields are set, because SetPatientSettings copies the
            // step for the chosen unit into mBgUnit.
            SetPatientSettings(poPatientProfile, poUserPreferences);
        }

        private void SetPatientSettings(cPatientProfile poPatientProfile, cUserPreferences poUserPreferences)
        {
            // Any preferred unit other than MG_DL takes the mmol/L branch, so this single check
            // decides every value below.
            if (poUserPreferences.PreferredBloodGlucoseUnit == eBloodGlucoseUnit.MG_DL)
            {
                mBgUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl");
                // Automatic scaling caps the axis at 400 mg/dL, and any other scaling setting uses
                // 600.
                if (poUserPreferences.ChartScaling == eChartScaling.Automatic) mBgUnit.max = 400;
                else mBgUnit.max = 600;
                mBgUnit.step = mdBgUnitMgdlStep;
                mBgUnit.rounding = 0;

                mBgRange.from = poPatientProfile.GlucoseTargetLower.AsMgDl;
                mBgRange.to = poPatientProfile.GlucoseTargetUpper.AsMgDl;
                mBgRange.hyper = poPatientProfile.GlucoseHyper.AsMgDl;
                mBgRange.hypo = poPatientProfile.GlucoseHypo.AsMgDl;

                // The AGP bounds come from the user preferences, while the other four range bounds
                // come from the patient profile.
                mBgRange.agpLower = poUserPreferences.AGPLowerTarget.AsMgDl;
                mBgRange.agpUpper = poUserPreferences.AGPUpperTarget.AsMgDl;
            }
            else
            {
                mBgUnit.label = MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol");
                if (poUserPreferences.ChartScaling == eChartScaling.Automatic) mBgUnit.max = 22;
                else mBgUnit.max = 33;

                mBgUnit.step = mdBgMmmolStep;
                mBgUnit.rounding = 1;

                mBgRange.from = poPatientProfile.GlucoseTargetLower.AsMmolL;
                mBgRange.to = poPatientProfile.GlucoseTargetUpper.AsMmolL;
                mBgRange.hyper = poPatientProfile.GlucoseHyper.AsMmolL;
                mBgRange.hypo = poPatientProfile.GlucoseHypo.AsMmolL;

                mBgRange.agpLower = poUserPreferences.AGPLowerTarget.AsMmolL;
                mBgRange.agpUpper = poUserPreferences.AGPUpperTarget.AsMmolL;
            }
        }
    }
}
