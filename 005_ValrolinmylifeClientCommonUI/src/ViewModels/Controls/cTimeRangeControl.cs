/*
 * Pairs two 10-minute-step time pickers as a from/to range and re-raises their TimeChangedEvent
 * with the changed picker as sender. While ContainsMidnight is false, a picker that moves past the
 * other one pulls the other one to the same time, keeping from ≤ to. A "to" time of 00:00 is
 * exempt, so it can stand for the end of the day.
 */
using System;
using System.ComponentModel;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cTimeRangeControl : GalaSoft.MvvmLight.ViewModelBase
    {
        public cTimePickerControl TimeRangeFrom
        {
            get { return this.moTimeRangeFrom; }
        }

        public cTimePickerControl TimeRangeTo
        {
            get { return this.moTimeRangeTo; }
        }

        /// <summary>
        /// Read on every change, so a new value takes effect from the next picker change.
        /// </summary>
        public bool ContainsMidnight { get; set; }

        public cTimeRangeControl(iFormatting pFormatting, cLanguageService pLanguageService, eTimeFormat pPreferredTimeFormat, bool pbContainsMidnigt)
        {
            this.moTimeRangeFrom = new cTimePickerControl(pLanguageService, pPreferredTimeFormat, pFormatting, 10);
            this.moTimeRangeTo = new cTimePickerControl(pLanguageService, pPreferredTimeFormat, pFormatting, 10);
            this.moTimeRangeFrom.TimeChangedEvent += new EventHandler(this.OnTimeChangedEvent);
            this.moTimeRangeTo.TimeChangedEvent += new EventHandler(this.OnTimeChangedEvent);
            // These handlers react to any PropertyChanged from the pickers. When one snaps the
            // other through InitializePicker, the other's handler runs in turn. Both times are
            // then equal and the comparison gives 0, so no further snapping follows.
            this.moTimeRangeFrom.PropertyChanged += new PropertyChangedEventHandler(this.OnTimeRangeFromPropertyChangedEvent);
            this.moTimeRangeTo.PropertyChanged += new PropertyChangedEventHandler(moTimeRangeTo_PropertyChanged);

            this.ContainsMidnight = pbContainsMidnigt;
        }

        /// <summary>
        /// If "to" moves before "from" and is not 00:00, "from" is moved down to it. For example,
        /// from 14:00 and to set to 12:00 gives 12:00–12:00.
        /// </summary>
        private void moTimeRangeTo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            int liTimeComparation = this.moTimeRangeTo.Time.CompareTo(this.moTimeRangeFrom.Time);
            var testTime = new NodaTime.LocalTime(0, 0);
            if (!this.ContainsMidnight && this.moTimeRangeTo.Time != testTime &&
                liTimeComparation < 0)
            {
                this.moTimeRangeFrom.InitializePicker(this.moTimeRangeTo.Time);
            }
        }

        public event EventHandler TimeChangedEvent;

        private void OnTimeChangedEvent(object sender, System.EventArgs e)
        {
            this.TimeChangedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// If "from" moves past "to", "to" is moved up to it. This also happens when "to" is 00:00,
        /// because 00:00 sorts before any other time.
        /// </summary>
        private void OnTimeRangeFromPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            int liTimeComparation = this.moTimeRangeFrom.Time.CompareTo(this.moTimeRangeTo.Time);

            if (!this.ContainsMidnight && liTimeComparation > 0)
            {
                this.moTimeRangeTo.InitializePicker(this.moTimeRangeFrom.Time);
            }
        }

        private readonly cTimePickerControl moTimeRangeFrom;
        private readonly cTimePickerControl moTimeRangeTo;
    }
}
