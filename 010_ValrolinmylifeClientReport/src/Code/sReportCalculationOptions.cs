/*
 * Bundles the inputs an indicator calculation needs: the patient, glucose readings for the current
 * and previous periods, the trend period and the preferred glucose unit.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Report.Code
{
    public struct sReportCalculationOptions
    {
        /// <summary>
        /// Copies of the struct share these list references.
        /// </summary>
        public List<cEventBg> CurrentBG;
        public List<cEventBg> PreviousBG;
        public cPatient Patient;
        public System.TimeSpan TrendPeriod;
        public eBloodGlucoseUnit PreferredBloodGlucoseUni;

        public sReportCalculationOptions(cPatient poPatient, List<cEventBg> pcolCurrent, List<cEventBg> pcolPreviou, System.TimeSpan poPeriod, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            TrendPeriod = poPeriod;
            Patient = poPatient;
            PreferredBloodGlucoseUni = pePreferredBloodGlucoseUnit;
            // Null or empty lists become new empty lists, so calculators can read Count without
            // null checks; non-empty lists are kept by reference, not copied.
            if (pcolCurrent != null && pcolCurrent.Count > 0)
            {
                CurrentBG = pcolCurrent;
            }
            else
            {
                CurrentBG = new List<cEventBg>();
            }
            if (pcolPreviou != null && pcolPreviou.Count > 0)
            {
                PreviousBG = pcolPreviou;
            }
            else
            {
                PreviousBG = new List<cEventBg>();
            }
        }
    }
}
