/*
 * Wraps one basal program for display and caches its two daily totals at construction, one per
 * rate column: CalculateDailyBasal(false) for the main rates and CalculateDailyBasal(true) for the
 * B rates. The label properties and Visible all read those cached totals, and a negative total is
 * shown as a placeholder instead of a number. Labels come from MylifeTranslationDesigner, or from
 * a caller-supplied ResourceManager and culture in the Get…Label methods. Entries are exposed
 * through a cModelSorter built with cNoSortingComparer.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using System.Resources;
using System.Globalization;


namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    public class cBasalProgramPresenter
    {
        private cBasalProgram moBasalProgram;
        /// <summary>
        /// Computed once in the constructor, so later edits to the program's entries are not
        /// reflected in this value or in the labels built from it.
        /// </summary>
        private readonly decimal moDailyBasal;
        private readonly decimal moDailyBasalB;
        private cModelSorter<cBasalProgramEntry> mcolBasalProgramEntry;

        public cBasalProgramPresenter(cBasalProgram poBasalProgram)
        {
            this.moBasalProgram = poBasalProgram;
            this.moDailyBasal = this.GetDailyBasal();
            this.moDailyBasalB = this.GetDailyBasalB();
            var toBasalProgrameEntriesList = poBasalProgram.BasalProgramEntries;
            this.mcolBasalProgramEntry = new cModelSorter<cBasalProgramEntry>(toBasalProgrameEntriesList, new cNoSortingComparer());
        }

        public cBasalProgram BasalProgram
        {
            get { return this.moBasalProgram; }
        }

        public cModelSorter<cBasalProgramEntry> BasalProgramEntries
        {
            get { return this.mcolBasalProgramEntry; }
        }

        public string BasalProgramName
        {
            get { return this.moBasalProgram.BasalProgramName; }
        }

        public string BasalProgramNameB
        {
            get { return this.moBasalProgram.BasalProgramNameB;   }
            set { this.moBasalProgram.BasalProgramNameB = value; }
        }

        public string BasalProgramLabel
        {
            // Fills the "BasalProgramX" template with the program's main name.
            get { return string.Format(MylifeTranslationDesigner.GetString("BasalProgramX"), this.moBasalProgram.BasalProgramName); }
        }

        public string BasalProgramLabelB
        {
            // Same template as BasalProgramLabel, filled with the B name, which the
            // BasalProgramNameB setter writes straight into the program.
            get { return string.Format(MylifeTranslationDesigner.GetString("BasalProgramX"), this.moBasalProgram.BasalProgramNameB); }
        }

        public string GetBasalProgramLabel(ResourceManager poLanguageResourceManager, CultureInfo poCulture)
        {     
            string tcLabel = poLanguageResourceManager.GetString("BasalProgramX", poCulture);
            return string.Format(tcLabel, this.moBasalProgram.BasalProgramName);
        }

        public string DailyBasalLabel
        {
            get
            {
                // Uses the unrounded total and the current culture, unlike GetDailyBasalLabel,
                // which rounds and uses the culture passed in.
                string tcDailyBasal = this.moDailyBasal < decimal.Zero ? cConstantsPC.EMPTY_PLACEHOLDER : this.moDailyBasal.ToString();
                return string.Format(MylifeTranslationDesigner.GetString("UnitsPerDay"), tcDailyBasal);
            }
        }

        public string DailyBasalLabelB
        {
            get
            {
                string tcDailyBasal = this.moDailyBasalB < decimal.Zero ? cConstantsPC.EMPTY_PLACEHOLDER : this.moDailyBasalB.ToString();
                return string.Format(MylifeTranslationDesigner.GetString("UnitsPerDay"), tcDailyBasal);
            }
        }

        public string TotalDaylLabel
        {
            get
            {
                return MylifeTranslationDesigner.GetString("PDFReport_DailyTotal");
            }
        }
        public string GetDailyBasalLabel(ResourceManager poLanguageResourceManager, CultureInfo poCulture)
        {     
            //Dont show daily basal in case there is an error -> show "---"
            if (this.moDailyBasal < decimal.Zero)
            {
                return "---";
            }
            decimal tnDailyBasal = this.moDailyBasal;
            const string tcNumberFormat = "F2";
            // Rounding before formatting uses decimal's default to-even midpoint rule, so 12.345
            // becomes 12.34 and then "12.34", or "12,34" under a comma-decimal culture; formatting
            // alone with F2 would round that midpoint up to 12.35.
            tnDailyBasal = Math.Round(tnDailyBasal, 2); //round to two digits
            string dailyBasalFormatted = tnDailyBasal.ToString(tcNumberFormat, poCulture.NumberFormat);
            var tcTemplate = poLanguageResourceManager.GetString("DailyBasalXUnits", poCulture);
            return string.Format(tcTemplate, dailyBasalFormatted );
        }


        public bool Visible
        {
            // Follows the same rule as the labels: a negative total hides the program.
            get { return this.moDailyBasal >= decimal.Zero; }  
        }

        /// <summary>
        /// Both flags default to false; the list owner sets them after building its list, and a
        /// single-item list gets both on the same presenter.
        /// </summary>
        public bool IsFirstInBasalProgramsList { get; set; }

        public bool IsLastInBasalProgramsList { get; set; }

        private decimal GetDailyBasal()
        {
            return this.moBasalProgram.CalculateDailyBasal(false);
        }

        private decimal GetDailyBasalB()
        {
            return this.moBasalProgram.CalculateDailyBasal(true);
        }


    }
}
