/*
 * Holds one set of glucose-entry filter choices: which sources to show (device or manual), which
 * time periods, and which daytime slots, where AllDay stands against the seven meal and night
 * slots. The slot setters and the AllDay setter keep the two sides exclusive, and
 * mdicCurrentSelectedDays mirrors the selected slots so that an optional cap on their number can
 * be enforced. A handler subscribed in the constructor recomputes AllDataChecked after every
 * change notification. CopyValuesFrom and DisableAllDay write backing fields directly, bypassing
 * the setter rules, and then raise a single notification with a null property name.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.ComponentModel;
using Valrolin.mylife.Client.Entities.EntityBase;

namespace Valrolin.mylife.Client.Entities
{
    public class cFilterSettings : cEntityViewModelBase
    {
        private bool mbAfterBreakfast;
        private bool mbAfterDinner;
        private bool mbAfterLunch;
        private bool mbAllDay;
        private bool mbLastWeek;
        private bool mbLastMonth;
        private bool mbLast3Month;
        private bool mbLast2Week;
        private bool mbBeforeBreakfast;
        private bool mbBeforeDinner;
        private bool mbBeforeLunch;
        private bool mbNightTime;
        private bool mbToday;
        private bool mbYesterday;
        private bool mbShowDeviceGlucoseEntries;
        private bool mbShowManualGlucoseEntries;
        private string mtName;
        /// <summary>
        /// Holds one key per selected daytime slot, and every stored value is true, so only key
        /// presence and Count matter. It is filled by the slot setters and InitSelectedDay, and
        /// emptied when AllDay turns on or the cap is hit.
        /// </summary>
        private Dictionary<string, bool> mdicCurrentSelectedDays;

        /// <summary>
        /// The daytime-slot names below serve as keys of mdicCurrentSelectedDays; the period names
        /// are not used as keys in this class.
        /// </summary>
        public const string ALL_DAY = "AllDay";
        public const string LAST_WEEK = "LastWeek";
        public const string LAST2_WEEK = "Last2Week";
        public const string LAST_MONTH = "LastMonth";
        public const string LAST3_MONTH = "Last3Month";
        public const string TODAY = "Today";
        public const string YESTERDAY = "Yesterday";
        public const string NIGHT_TIME = "NightTime";
        public const string BEFORE_BREAKFAST = "BeforeBreakfast";
        public const string AFTER_BREAKFAST = "AfterBreakfast";
        public const string BEFORE_LUNCH = "BeforeLunch";
        public const string AFTER_LUNCH = "AfterLunch";
        public const string BEFORE_DINNER = "BeforeDinner";
        public const string AFTER_DINNER = "AfterDinner";

        /// <summary>
        /// Starts true even though every flag starts false; the handler overwrites it on the first
        /// change notification.
        /// </summary>
        private bool mbAllDataChecked = true;

        public cFilterSettings() : base()
        {
            ID = 0;
            mdicCurrentSelectedDays = new Dictionary<string, bool>();
            // Attaching the handler here means every notification raised through this instance,
            // including the null-name ones, refreshes AllDataChecked.
            PropertyChanged += CFilterSettings_PropertyChanged;
        }

        /// <summary>
        /// Sets AllDataChecked to true only when both sources are shown and either AllDay is on or
        /// all seven slots are on. Period flags are ignored. For example, with device and manual on
        /// and six of the seven slots on, the result is false.
        /// </summary>
        private void CFilterSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.ShowDeviceGlucoseEntries && this.ShowManualGlucoseEntries && this.AllDay)
            {
                this.AllDataChecked = true;
                return;
            }
            if (this.ShowDeviceGlucoseEntries && this.ShowManualGlucoseEntries &&
                this.NightTime &&
                this.BeforeBreakfast && this.AfterBreakfast &&
                this.BeforeLunch && this.AfterLunch &&
                this.BeforeDinner && this.AfterDinner)
            {
                this.AllDataChecked = true;
                return;
            }

            this.AllDataChecked = false;
        }

        public string Name
        {
            get
            {
                return mtName;
            }
            set
            {
                SetProperty(() => Name, ref mtName, value, true);
            }
        }

        /// <summary>
        /// Plain auto-property with no notification; it is not copied by CopyValuesFrom.
        /// </summary>
        public int ID
        {
            get;
            set;
        }

        public bool ShowDeviceGlucoseEntries
        {
            get
            {
                return mbShowDeviceGlucoseEntries;
            }
            set
            {
                SetProperty(() => ShowDeviceGlucoseEntries, ref mbShowDeviceGlucoseEntries, value, true);
            }
        }

        public bool ShowManualGlucoseEntries
        {
            get
            {
                return mbShowManualGlucoseEntries;
            }
            set
            {
                SetProperty(() => ShowManualGlucoseEntries, ref mbShowManualGlucoseEntries, value, true);
            }
        }


        /// <summary>
        /// Rebuilds the slot dictionary from the source first, then copies flags into the fields
        /// without going through the setters. This skips the AllDay exclusion and the cap check, so
        /// a source holding both AllDay and a slot is copied as is. Name and ID are not copied, and
        /// a null poFilter throws inside InitSelectedDay.
        /// </summary>
        public void CopyValuesFrom(cFilterSettings poFilter)
        {
            InitSelectedDay(poFilter);

            mbShowDeviceGlucoseEntries = poFilter.ShowDeviceGlucoseEntries;
            mbShowManualGlucoseEntries = poFilter.ShowManualGlucoseEntries;
           
            mbAllDay = poFilter.AllDay;
            mbNightTime = poFilter.NightTime;
            mbBeforeBreakfast = poFilter.BeforeBreakfast;
            mbAfterBreakfast = poFilter.AfterBreakfast;
            mbBeforeLunch = poFilter.BeforeLunch;
            mbAfterLunch = poFilter.AfterLunch;
            mbBeforeDinner = poFilter.BeforeDinner;
            mbAfterDinner = poFilter.AfterDinner;

            mbToday = poFilter.Today;
            mbYesterday = poFilter.Yesterday;
            mbLastWeek = poFilter.LastWeek;
            mbLastMonth = poFilter.LastMonth;
            mbLast3Month = poFilter.Last3Month;
            mbLast2Week = poFilter.Last2Week;

            UseMaxAmountOfDayTimes = poFilter.UseMaxAmountOfDayTimes;
            MaxAmountOfDayTimes = poFilter.MaxAmountOfDayTimes;

            // A null property name is the INotifyPropertyChanged signal that all properties
            // changed, so bindings and the AllDataChecked handler refresh once.
            RaisePropertyChanged(null);
        }

        /// <summary>
        /// Clears the dictionary, then adds a key for each slot that is on in the given settings.
        /// AllDay has no key, so a source with only AllDay leaves the dictionary empty.
        /// </summary>
        private void InitSelectedDay(cFilterSettings poFilterSettings)
        {
            mdicCurrentSelectedDays.Clear();
            if (poFilterSettings.BeforeBreakfast)
            {
                mdicCurrentSelectedDays[BEFORE_BREAKFAST] = true;
            }
            if (poFilterSettings.AfterBreakfast)
            {
                mdicCurrentSelectedDays[AFTER_BREAKFAST] = true;
            }
            if (poFilterSettings.BeforeLunch)
            {
                mdicCurrentSelectedDays[BEFORE_LUNCH] = true;
            }
            if (poFilterSettings.AfterLunch)
            {
                mdicCurrentSelectedDays[AFTER_LUNCH] = true;
            }
            if (poFilterSettings.BeforeDinner)
            {
                mdicCurrentSelectedDays[BEFORE_DINNER] = true;
            }
            if (poFilterSettings.AfterDinner)
            {
                mdicCurrentSelectedDays[AFTER_DINNER] = true;
            }
            if (poFilterSettings.NightTime)
            {
                mdicCurrentSelectedDays[NIGHT_TIME] = true;
            }
        }

        /// <summary>
        /// The setter raises no notification, and in this class only the change handler assigns it.
        /// </summary>
        public bool AllDataChecked
        {
            get
            {
                return mbAllDataChecked;
            }
            set
            {
                mbAllDataChecked = value;
            }
        }

        public bool AllDay
        {
            get
            {
                return mbAllDay;
            }
            set
            {
                SetProperty(() => AllDay, ref mbAllDay, value, true);

                // Only switching AllDay on clears the slots. Switching it off leaves them
                // untouched, which matters because each slot setter assigns false here before
                // adding itself.
                if (value)
                {
                    mdicCurrentSelectedDays.Clear();
                    DisableAllDay(false);
                }
            }
        }

        /// <summary>
        /// Clears all seven slot fields directly, so slot setters and the dictionary are not
        /// involved; callers clear the dictionary themselves. AllDay is cleared too only when
        /// pbDisableAllDayToo is true, as it is for the cap reset.
        /// </summary>
        private void DisableAllDay(bool pbDisableAllDayToo)
        {
            if (pbDisableAllDayToo)
            {
                mbAllDay = false;
            }

            mbNightTime = false;
            mbBeforeBreakfast = false;
            mbAfterBreakfast = false;
            mbBeforeLunch = false;
            mbAfterLunch = false;
            mbBeforeDinner = false;
            mbAfterDinner = false;

            RaisePropertyChanged(null);
        }

        public bool LastWeek
        {
            get
            {
                return mbLastWeek;
            }
            set
            {
                SetProperty(() => LastWeek, ref mbLastWeek, value, true);
            }
        }

        public bool Last2Week
        {
            get
            {
                return mbLast2Week;
            }
            set
            {
                SetProperty(() => Last2Week, ref mbLast2Week, value, true);
            }
        }

        public bool LastMonth
        {
            get
            {
                return mbLastMonth;
            }
            set
            {
                SetProperty(() => LastMonth, ref mbLastMonth, value, true);
            }
        }

        public bool Last3Month
        {
            get
            {
                return mbLast3Month;
            }
            set
            {
                SetProperty(() => Last3Month, ref mbLast3Month, value, true);
            }
        }

        public bool Today
        {
            get
            {
                return mbToday;
            }
            set
            {
                SetProperty(() => Today, ref mbToday, value, true);
            }
        }

        public bool Yesterday
        {
            get
            {
                return mbYesterday;
            }
            set
            {
                SetProperty(() => Yesterday, ref mbYesterday, value, true);
            }
        }

        public bool NightTime
        {
            get
            {
                return mbNightTime;
            }
            set
            {
                // When turned on, AllDay is cleared, then the cap is checked before this slot's
                // key is added, so the count excludes the new slot unless it was already on.
                // Example: cap 2 with BeforeBreakfast and AfterBreakfast on gives Count 2 >= 2, so
                // all slots are wiped and only NightTime remains. SetProperty runs last, after the
                // dictionary is updated.
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[NIGHT_TIME] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(NIGHT_TIME);
                }
                SetProperty(() => NightTime, ref mbNightTime, value, true);
            }
        }

        private void CheckAmountOfDaytimes()
        {
            // Runs only when the cap is enabled. With MaxAmountOfDayTimes at 0, Count >= 0 always
            // holds, so every new selection wipes the previous ones.
            if (UseMaxAmountOfDayTimes && mdicCurrentSelectedDays.Count >= MaxAmountOfDayTimes)
            {
                mdicCurrentSelectedDays.Clear();
                DisableAllDay(true);
                RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Only read by CheckAmountOfDaytimes, and only when UseMaxAmountOfDayTimes is true;
        /// neither property raises notifications.
        /// </summary>
        public int MaxAmountOfDayTimes
        {
            get;
            set;
        }

        public bool UseMaxAmountOfDayTimes
        {
            get;
            set;
        }

        /// <summary>
        /// Follows the same order as NightTime: clear AllDay, check the cap, add the key, then
        /// store and notify.
        /// </summary>
        public bool BeforeBreakfast
        {
            get
            {
                return mbBeforeBreakfast;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[BEFORE_BREAKFAST] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(BEFORE_BREAKFAST);
                }
                SetProperty(() => BeforeBreakfast, ref mbBeforeBreakfast, value, true);
            }
        }

        /// <summary>
        /// Same pattern as NightTime, keyed by AFTER_BREAKFAST.
        /// </summary>
        public bool AfterBreakfast
        {
            get
            {
                return mbAfterBreakfast;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[AFTER_BREAKFAST] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(AFTER_BREAKFAST);
                }
                SetProperty(() => AfterBreakfast, ref mbAfterBreakfast, value, true);
            }
        }

        /// <summary>
        /// Same pattern as NightTime, keyed by BEFORE_LUNCH.
        /// </summary>
        public bool BeforeLunch
        {
            get
            {
                return mbBeforeLunch;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[BEFORE_LUNCH] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(BEFORE_LUNCH);
                }
                SetProperty(() => BeforeLunch, ref mbBeforeLunch, value, true);
            }
        }

        /// <summary>
        /// Same pattern as NightTime, keyed by AFTER_LUNCH.
        /// </summary>
        public bool AfterLunch
        {
            get
            {
                return mbAfterLunch;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[AFTER_LUNCH] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(AFTER_LUNCH);
                }
                SetProperty(() => AfterLunch, ref mbAfterLunch, value, true);
            }
        }

        /// <summary>
        /// Same pattern as NightTime, keyed by BEFORE_DINNER.
        /// </summary>
        public bool BeforeDinner
        {
            get
            {
                return mbBeforeDinner;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[BEFORE_DINNER] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(BEFORE_DINNER);
                }
                SetProperty(() => BeforeDinner, ref mbBeforeDinner, value, true);
            }
        }

        /// <summary>
        /// Same pattern as NightTime, keyed by AFTER_DINNER.
        /// </summary>
        public bool AfterDinner
        {
            get
            {
                return mbAfterDinner;
            }
            set
            {
                if (value)
                {
                    AllDay = false;
                    CheckAmountOfDaytimes();
                    mdicCurrentSelectedDays[AFTER_DINNER] = true;
                }
                else
                {
                    mdicCurrentSelectedDays.Remove(AFTER_DINNER);
                }
                SetProperty(() => AfterDinner, ref mbAfterDinner, value, true);
            }
        }


        /// <summary>
        /// Normalises the settings so exactly one side holds. With no slot on, AllDay is switched
        /// on. When AllDay is on, every slot is switched off through its setter, which also removes
        /// its key. Example: AllDay and BeforeLunch both on, as CopyValuesFrom can produce, ends
        /// with only AllDay on.
        /// </summary>
        public void SanitizeFilterSetttings()
        {
            if (!AfterBreakfast && !AfterDinner && !AfterLunch && !BeforeBreakfast && !BeforeDinner && !BeforeLunch && !NightTime)
            {
                // The AllDay setter already clears the slots, so the block below has nothing left
                // to change in this case.
                AllDay = true;
            }

            if (AllDay)
            {
                // Assigning false goes through each setter's false branch, which removes the key
                // and never touches AllDay.
                AfterBreakfast = false;
                AfterDinner = false;
                AfterLunch = false;
                BeforeBreakfast = false;
                BeforeDinner = false;
                BeforeLunch = false;
                NightTime = false;
            }
        }
    }
}
