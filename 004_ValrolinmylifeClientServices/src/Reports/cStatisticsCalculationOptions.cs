using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// Class for the options provided for calculating statistics.
    /// The statistics module should be options for each 
    /// member calculation and not calculate all of them at once.
    /// </summary>
    public class cStatisticsCalculationOptions
    {
        #region members

        /// <summary>
        /// Member moOptions
        /// </summary>
        private readonly HashSet<eStatisticsValue> moOptions;

        #endregion members

        #region construction and destruction

        /// <summary>
        /// Constructor for class cStatisticsCalculationOptions.
        /// </summary>
        public cStatisticsCalculationOptions()
        {
            // The set starts empty, so Contains returns false for every option until SetOption is
            // called.
            moOptions = new HashSet<eStatisticsValue>();
        }

        #endregion construction and destruction

        #region properties

        /// <summary>
        /// Property FilterSettings
        /// </summary>
        public cFilterSettings FilterSettings { get; set; }

        /// <summary>
        /// Property PatientProfile
        /// </summary>
        public cPatientProfile PatientProfile { get; set; }

        public cUserPreferences UserPreferenecs { get; set; }

        /// <summary>
        /// Property InclusiveLower
        /// </summary>
        public NodaTime.LocalDate InclusiveLower { get; set; }

        /// <summary>
        /// Property InclusiveUpper
        /// </summary>
        public NodaTime.LocalDate InclusiveUpper { get; set; }

        /// <summary>
        /// Property PreferredBloodGlucoseUnit
        /// </summary>
        public eBloodGlucoseUnit PreferredBloodGlucoseUnit { get; set; }

        /// <summary>
        /// Property DateTimeService
        /// </summary>
        public cDateTimeService DateTimeService { get; set; }

        /// <summary>
        /// Property PreferredNutritionUnit
        /// </summary>
        public eNutritionUnit PreferredNutritionUnit { get; set; }

        /// <summary>
        /// Property Format for displaying dates in the application.
        /// </summary>
        public iFormatting Formatting { get; set; }

        public string DateFormatString { get; set; }

        public eTimeFormat TimeFormat { get; set; }
        #endregion properties

        #region methods

        /// <summary>
        /// Method Contains
        /// </summary>
        /// <param name="peOption"></param>
        /// <returns></returns>
        public bool Contains(eStatisticsValue peOption)
        {
            return moOptions.Contains(peOption);
        }

        /// <summary>
        /// Method SetOption
        /// </summary>
        /// <param name="peOption"></param>
        public void SetOption(eStatisticsValue peOption)
        {
            // Adding an option that is already present has no effect, because the set keeps one
            // copy of each option.
            moOptions.Add(peOption);
        }

        /// <summary>
        /// The list may contain duplicates, since the set ignores them. A null list throws in the
        /// foreach.
        /// </summary>
        public void SetOption(List<eStatisticsValue> poOptionList)
        {
            foreach (eStatisticsValue loOption in poOptionList)
            {
                moOptions.Add(loOption);
            }
        }

        #endregion methods
    }
}
