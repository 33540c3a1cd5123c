/*
 * Holds what a bolus calculator page displays: three lists of cBolusCalculatorEntry rows and six
 * text values. The six string properties raise PropertyChanged on every set, even when the value
 * is unchanged, so bound labels refresh. The three list properties raise nothing, and views learn
 * of changes only through the ObservableCollection contents. Clear resets everything for a new
 * display by emptying the lists in place and putting placeholder or translated texts back into the
 * strings. The constructor creates no collections, so each list property must be assigned before
 * Clear or any binding reads it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class BolusCalculatorPresenter : INotifyPropertyChanged
    {
        private ObservableCollection<cBolusCalculatorEntry> moBolusCalculatorBGEntries;
        private ObservableCollection<cBolusCalculatorEntry> moBolusCalculatorIoBEntries;
        private ObservableCollection<cBolusCalculatorEntry> moBolusCalculatorCorrectionFactorEntries;

        private string moMinBgForCalc;
        private string moActiveBasalProfile;
        private string moBolusCalcStatus;
        private string moIoBDefinition;
        private string moInsDuration;
        private string moMaxBolusSuggestion;

        public BolusCalculatorPresenter()
        {
            
        }
        /// <summary>
        /// Assigning a new collection raises no PropertyChanged, so a view bound before the
        /// assignment keeps the old collection; a bound list sees only additions to or clearing of
        /// the current one.
        /// </summary>
        public ObservableCollection<cBolusCalculatorEntry> BolusCalculatorBGEntries
        {
            get { return moBolusCalculatorBGEntries; }
            set { moBolusCalculatorBGEntries = value; }
        }

        public ObservableCollection<cBolusCalculatorEntry> BolusCalculatorIoBEntries
        {
            get { return moBolusCalculatorIoBEntries; }
            set { moBolusCalculatorIoBEntries = value; }
        }

        public ObservableCollection<cBolusCalculatorEntry> BolusCalculatorCorrectionFactorEntries
        {
            get { return moBolusCalculatorCorrectionFactorEntries; }
            set { moBolusCalculatorCorrectionFactorEntries = value; }
        }

        /// <summary>
        /// Empties the existing collection objects rather than replacing them, so bound lists stay
        /// attached; a list property that is still null here throws NullReferenceException before
        /// any string is reset.
        /// </summary>
        public void Clear()
        {
            moBolusCalculatorBGEntries.Clear();
            moBolusCalculatorCorrectionFactorEntries.Clear();
            moBolusCalculatorIoBEntries.Clear();
            MinBgForCalc = cConstantsPC.EMPTY_PLACEHOLDER;
            // Status and IoB texts come back as translated resource strings for the keys
            // BolusSettingsOff and NoContextDefined, while the numeric fields get the shared empty
            // placeholder.
            BolusCalcStatus = MylifeTranslationDesigner.GetString("BolusSettingsOff");
            InsDuration = cConstantsPC.EMPTY_PLACEHOLDER;
            MaxBolusSuggestion = cConstantsPC.EMPTY_PLACEHOLDER;
            IoBDefinition = MylifeTranslationDesigner.GetString("NoContextDefined");
            // Unlike the other strings, the basal profile name goes back to null, not to the
            // placeholder.
            ActiveBasalProfile = null;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter stores the value and raises PropertyChanged with the property name as a
        /// literal string, so renaming a property means renaming that string too.
        /// </summary>
        public string MinBgForCalc
        {
            get
            {
                return moMinBgForCalc;

            }
            set
            {
                moMinBgForCalc = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MinBgForCalc"));
            }
        }

        public string ActiveBasalProfile
        {
            get
            {
                return moActiveBasalProfile;

            }
            set
            {
                moActiveBasalProfile = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ActiveBasalProfile"));
            }
        }

        public string BolusCalcStatus
        {
            get
            {
                return moBolusCalcStatus;

            }
            set
            {
                moBolusCalcStatus = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BolusCalcStatus"));
            }
        }

        public string IoBDefinition
        {
            get
            {
                return moIoBDefinition;

            }
            set
            {
                moIoBDefinition = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IoBDefinition"));
            }
        }

        public string InsDuration
        {
            get
            {
                return moInsDuration;

            }
            set
            {
                moInsDuration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("InsDuration"));
            }
        }

        public string MaxBolusSuggestion
        {
            get
            {
                return moMaxBolusSuggestion;

            }
            set
            {
                moMaxBolusSuggestion = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MaxBolusSuggestion"));
            }
        }

    }
}
