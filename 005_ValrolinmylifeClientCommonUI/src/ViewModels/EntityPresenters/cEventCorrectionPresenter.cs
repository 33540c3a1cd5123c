/*
 * Pairs an event with a suggested replacement timestamp for a correction view. The constructor
 * wraps the event in a cEventPresenter, keeps the event's current local date and time as text, and
 * selects the suggestion by default. Assigning SuggestedDateTime converts it to local time through
 * cDateTimeService and refreshes the separate date, time-of-day and text properties from it. Those
 * derived values change only through that setter.
 */
using GalaSoft.MvvmLight;
using NodaTime;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters
{
    public class cEventCorrectionPresenter : ViewModelBase
    {
        private readonly cDateTimeService moDateTimeService;
        private readonly iFormatting moFormatting;
        private bool mbUseSuggestedDateTimeValue;
        private Instant mdtSuggestedDateTime;
        private string mtDateAndTimeOfEvent;
        private string mtSuggestedDateTimeAsText; 

        public cEventCorrectionPresenter(cEvent poEvent, iFormatting poFormatting, cDateTimeService poDateTimeService, cGenericTypeCollection<cEventType> poEventTypeCollection, eBloodGlucoseUnit pePreferredBgUnit, eNutritionUnit pePreferredNutritionUnit)
        {
            moFormatting = poFormatting;
            this.moDateTimeService = poDateTimeService;
            this.EventPresenter = new cEventPresenter(poEvent, poFormatting, poDateTimeService, poEventTypeCollection, pePreferredBgUnit, pePreferredNutritionUnit);

            //set date as text hard coded to blank
            this.DateAndTimeOfEvent = moFormatting.GetShortDateAndTime(moDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime), " "); 
            // SuggestedDateTime keeps its default Instant until a caller assigns it, so the
            // suggestion text stays null until then.
            this.UseSuggestedDateTimeValue = true;
        }

        public cEventPresenter EventPresenter { get;  private set; }

        public string DateAndTimeOfEvent
        {
            get
            {
                return this.mtDateAndTimeOfEvent;
            }
            private set
            {
                Set(() => this.DateAndTimeOfEvent, ref this.mtDateAndTimeOfEvent, value); 
            } 
        }

        public string SuggestedDateTimeAsText
        {
            get
            {
                return this.mtSuggestedDateTimeAsText; 
            }
            private set
            {
                Set(() => this.SuggestedDateTimeAsText, ref this.mtSuggestedDateTimeAsText, value);
            }
        }

        /// <summary>
        /// Plain properties without change notification; each assignment to SuggestedDateTime
        /// overwrites both.
        /// </summary>
        public LocalDate SuggestedDateAsLocalDate { get; set; }
        public LocalTime SuggestedTimeAsLocalTime { get; set; }

        public Instant SuggestedDateTime
        {
            get
            {
                return this.mdtSuggestedDateTime;
            }
            set
            {
                Set(()=>this.SuggestedDateTime, ref this.mdtSuggestedDateTime, value); 
                // This runs even when Set reports no change, so the derived values are rebuilt on
                // every assignment.
                var tdtNewSuggestedDateTime = this.moDateTimeService.GetAsLocalDateTime(this.mdtSuggestedDateTime);
                this.SuggestedDateAsLocalDate = tdtNewSuggestedDateTime.Date;
                this.SuggestedTimeAsLocalTime = tdtNewSuggestedDateTime.TimeOfDay;
                // A single space separates date and time here, the same as in the event's own
                // text.
                this.SuggestedDateTimeAsText = moFormatting.GetShortDateAndTime(tdtNewSuggestedDateTime, " ");
            }
        }

        public bool UseSuggestedDateTimeValue
        {
            get
            {
                return this.mbUseSuggestedDateTimeValue;
            }
            set
            {
                Set(() => this.UseSuggestedDateTimeValue, ref this.mbUseSuggestedDateTimeValue, value);
            }
        }

    }
}
