using System;
using GalaSoft.MvvmLight;
using NodaTime;
using NodaTime.Extensions;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    /// <summary>
    /// View model for a date picker. SelectedDate is the chosen date and raises DateChangedEvent;
    /// the two DateTime properties are bound to the calendar control.
    /// </summary>
    public class cDatePickerControl : cTranslatedViewModelWithInitialization
    {
        #region attributes

        private bool mbCalendarPopupOpen;
        private string mtCurrentDateAsText;
        private LocalDate? moSelectedDate;
        private DateTime moSelectedDateInControl;
        private DateTime moDisplayDateInControl;
        private readonly iFormatting moFormatting;
        private readonly cDateTimeService moDateTimeService;

        #endregion

        #region events

        public event EventHandler DateChangedEvent;
        private void NotifyDateChange()
        {
            DateChangedEvent?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region cTor

        public cDatePickerControl(cLanguageService poLanguage, iFormatting poFormatting, cDateTimeService poDateTimeService)  : base(poLanguage)
        {
            moFormatting = poFormatting;
            moDateTimeService = poDateTimeService;
            moSelectedDate = null;
            mbCalendarPopupOpen = false;
        }

        #endregion

        #region properties 

        public bool CalendarPopupOpen
        {
            get
            {
                return mbCalendarPopupOpen;
            }
            set
            {
                Set<bool>(() => CalendarPopupOpen, ref mbCalendarPopupOpen, value);
            }
        }

        public string CurrentDateAsText
        {
            get
            {
                return mtCurrentDateAsText;
            }
            set
            {
                Set(() => CurrentDateAsText, ref mtCurrentDateAsText, value);
            }
        }

        public LocalDate? SelectedDate
        {
            get
            {
                return moSelectedDate;
            }
            set
            {
                // Assigning always notifies listeners, even when the date is unchanged, including
                // when it is set to null.
                moSelectedDate = value;
                UpdateTextField();
                NotifyDateChange();
            }
        }

        public DateTime SelectedDateInControl
        {
            get
            {
                return moSelectedDateInControl;
            }

            set
            {
                // set only allowed to do the next two things, if the value was indeed changed.
                // cf. https://github.com/MvvmLight/MvvmLightLibs/wiki/MvvmLight-Setter----what-does-it-really-do%3F
                if (Set(() => SelectedDateInControl, ref moSelectedDateInControl, value))
                {
                    // ensure that the calendar displays the SelectedDateInControl
                    DisplayDateInControl = value;
                }
                // remark: As this is a notify property, we could reduce SelectedDate only into its Text-field,
                // but we prefer to re-create a new LocalDate object (a value type), in order to make the view
                // detect a new value. (And avoid programming errors with "lazy caching" of computed values.)
                SelectedDate = new LocalDate(moSelectedDateInControl.Year, moSelectedDateInControl.Month, moSelectedDateInControl.Day);
                // after choosing a date, close the calendar
                CalendarPopupOpen = false;
            }
        }

        public DateTime DisplayDateInControl
        {
            get 
            { 
                return moDisplayDateInControl; 
            }

            set 
            { 
                Set(() => DisplayDateInControl, ref moDisplayDateInControl, value); 
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// A null date only moves the calendar to today and leaves SelectedDate null, so the text
        /// shows the translated prompt and no change event fires.
        /// </summary>
        public void InitializePicker(LocalDate? pdtDate)
        {
            // if a date is already chosen, initialie the control with it.
            if (pdtDate == null)
            {
                // consider the current date as chosen date
                DisplayDateInControl = moDateTimeService.NowWithTrimmedMillisAsLocalDateTime.ToDateTimeUnspecified();
            }
            else
            {
                // show "pdtDate" in the control
                SelectedDateInControl = new DateTime(pdtDate.Value.Year, pdtDate.Value.Month, pdtDate.Value.Day);
            }

            // compute the textfield from "SelectedDate"
            UpdateTextField();
        }

        #endregion

        #region overrides

        /// <summary>
        /// The text is rebuilt so that the prompt and the date format follow the new language.
        /// </summary>
        protected override void OnLanguageChanged(object sender, EventArgs e)
        {
            UpdateTextField();
        }
        #endregion

        #region private
        private void UpdateTextField()
        {
            if (moSelectedDate == null)
            {
                CurrentDateAsText = MylifeTranslationDesigner.GetString("Choose");
            }
            else
            {
                CurrentDateAsText = moFormatting.GetShortDate(moSelectedDate.Value);
            }
        }
        #endregion
    }
}
