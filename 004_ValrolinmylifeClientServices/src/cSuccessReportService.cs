using System.Globalization;
using System.Resources;
using Valrolin.mylife.Client.Report.Code;
using System.Collections.Generic;
using Valrolin.mylife.Client.Report.SuccessReport;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// cSuccessReportService implements the Business Logic to generate the utilized data set for the generation
    /// of the success report
    /// </summary>
    public class cSuccessReportService
    {
        /// <summary>
        /// Passed in by the container; the nulls checked below decide which indicators are added.
        /// </summary>
        private readonly cBgTrackingFrequency moBgTrackingFrequency;
        private readonly cAvgHypos moAvgHypos;        
        private readonly cTimeInTargetRange moTimeInTargetRange;        
        private readonly cAvgBGReadings       moAvgBGReadings;
        private readonly cStandardDeviation   moStandardDeviation;

        private List<sDiabetesIndicator> moCalculationResult;

        /// <summary>
        /// Initializes the cSuccessReportService instance with the indicator calculation modules.
        /// </summary>
        public cSuccessReportService(cBgTrackingFrequency poBgTrackingFrequency, cAvgHypos poAvgHypos, cTimeInTargetRange poTimeInTargetRange
        , cStandardDeviation poStandardDeviation, cAvgBGReadings poAvgBGReadings)
        {

            moBgTrackingFrequency = poBgTrackingFrequency;
            moAvgHypos = poAvgHypos;
            moTimeInTargetRange = poTimeInTargetRange;
            moStandardDeviation = poStandardDeviation;
            moAvgBGReadings = poAvgBGReadings;
        }
        
        /// <summary>
        /// Entry point for report calculation. This method is a wrapper to the method that actually iterates through all indicators
        /// to perform the different indicator calculations.
        /// </summary>
        /// <param name="pCalculationOptions">The parameter pCalculationOptions represents the set of options that
        /// control the details for indicator generation. Such as start and end date, meter or pump highlight, calculation mode, averaging
        /// mode, etc..</param>
        public List<sDiabetesIndicator> GetReportIndicators(sReportCalculationOptions pCalculationOptions)
        {
            // Standard deviation and average BG are always present and assumed non-null.
            moCalculationResult = new List<sDiabetesIndicator>
            {
                               moStandardDeviation.CalculateIndicator(pCalculationOptions),
               moAvgBGReadings.CalculateIndicator(pCalculationOptions),
            };

            if (moBgTrackingFrequency != null)
            {
                // Each Insert at 0 puts its item in front. The final order is time in range,
                // hypos, tracking frequency, standard deviation, average BG.
                moCalculationResult.Insert(0, moBgTrackingFrequency.CalculateIndicator(pCalculationOptions));
            }

            if (moAvgHypos != null)
            {
                moCalculationResult.Insert(0, moAvgHypos.CalculateIndicator(pCalculationOptions));
            }            

            if (moTimeInTargetRange != null)
            {
                moCalculationResult.Insert(0, moTimeInTargetRange.CalculateIndicator(pCalculationOptions));
            }


            return moCalculationResult;
        }

        /// <summary>
        /// Localised variant; it keeps the same indicator order as the overload above.
        /// </summary>
        public List<sDiabetesIndicator> GetReportIndicators(sReportCalculationOptions pCalculationOptions, CultureInfo poCultInfo, ResourceManager poLanguageManager)
        {
            moCalculationResult = new List<sDiabetesIndicator>
            {
                               moStandardDeviation.CalculateIndicator(pCalculationOptions, poCultInfo, poLanguageManager),
               moAvgBGReadings.CalculateIndicator(pCalculationOptions, poCultInfo, poLanguageManager),
            };

            if (moBgTrackingFrequency != null)
            {
                moCalculationResult.Insert(0, moBgTrackingFrequency.CalculateIndicator(pCalculationOptions, poCultInfo, poLanguageManager));
            }

            if (moAvgHypos != null)
            {
                moCalculationResult.Insert(0, moAvgHypos.CalculateIndicator(pCalculationOptions, poCultInfo, poLanguageManager));
            }

            if (moTimeInTargetRange != null)
            {
                moCalculationResult.Insert(0, moTimeInTargetRange.CalculateIndicator(pCalculationOptions, poCultInfo, poLanguageManager));
            }


            return moCalculationResult;
        }




    }
}
