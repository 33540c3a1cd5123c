/*
 * A time-of-day picker view model. FillPicker builds the list of choices at a fixed minute step.
 * Setting SelectedTime updates Time and raises TimeChangedEvent. InitializePicker snaps any time
 * to the nearest entry and raises only PropertyChanged. Validation results given from outside are
 * reported through INotifyDataErrorInfo under "SelectedTime". cTimePickerModel pairs each
 * LocalTime with its display text and a DateTime on a fixed date, which is used for the binary
 * search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cTimePickerControl : Base.cViewModelBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// moFormatting must be set before FillPicker, because FillPicker formats every entry.
        /// </summary>
        public cTimePickerControl(cLanguageService poLanguage, eTimeFormat pePreferredTimeFormat, iFormatting poFormatting, int piMinutesStep) : base(poLanguage)
        {
            moFormatting = poFormatting;
            FillPicker(piMinutesStep);
        }

        /// <summary>
        /// LocalTime wraps at midnight, so a DateTime counter advancing in step detects the end of
        /// the day. piMinutesStep must be positive for the loop to end. A step of 10 gives 00:00 to
        /// 23:50, which is 144 entries. A step of 7 ends at 23:55, and entries that don't fall on
        /// the hour drift through the day.
        /// </summary>
        private void FillPicker(int piMinutesStep = 1)
        {
            var loList = new List<cTimePickerModel>();

            var loCounter = new DateTime(2010, 1, 1, 0, 0, 0);
            NodaTime.LocalTime loTime = new NodaTime.LocalTime(0, 0);
            do
            {
                loList.Add(new cTimePickerModel(loTime, this.moFormatting.GetFormattedTime(loTime)));
                loTime = loTime.PlusMinutes(piMinutesStep);
                loCounter = loCounter.AddMinutes(piMinutesStep);
            } while (loCounter < new DateTime(2010, 1, 2, 0, 0, 0));

            // The entries are in ascending time order as built, and InitializePicker's binary
            // search depends on that order.
            mcolTimes = new cModelSorter<cTimePickerModel>(loList, new cNoSortingComparer());

        }

        public NodaTime.LocalTime Time { get; private set; }

        public cModelSorter<cTimePickerModel> Times
        {
            set
            {
                mcolTimes = value;
                RaisePropertyChanged("Times");
            }
            get
            {
                return mcolTimes;
            }
        }

        public event EventHandler TimeChangedEvent;
        /// <summary>
        /// The setter reads value.Model, so null is not accepted. It notifies SelectedTime, then
        /// updates Time, which has no notification of its own, and then raises TimeChangedEvent.
        /// </summary>
        public cPositionModel<cTimePickerModel> SelectedTime
        {
            set
            {
                moSelectedTime = value;
                RaisePropertyChanged("SelectedTime");
                Time = value.Model.Time;
                NotifyTimeUpdate();
            }
            get
            {
                return moSelectedTime;
            }
        }
        private void NotifyTimeUpdate()
        {
            this.TimeChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Snaps pdtTime to the nearest entry and ignores its seconds in the search. It sets the
        /// backing field directly, so TimeChangedEvent is not raised, but PropertyChanged is.
        /// </summary>
        internal void InitializePicker(NodaTime.LocalTime pdtTime)
        {
            var loListDateTime = this.Times.Select(x => x.Model.TimeAsDateTime).ToList();
            // Uses the same fixed date as TimeAsDateTime, so the comparison is on time of day
            // only.
            DateTime dateTime = new DateTime(2010, 1, 1, pdtTime.Hour, pdtTime.Minute, 0);
            int liIndex = loListDateTime.BinarySearch(dateTime);

            cPositionModel<cTimePickerModel> temp;
            if (liIndex >= 0)
            {
                temp = this.Times.ElementAt(liIndex);
            }
            else if (~liIndex == this.Times.Count())
            {
                temp = this.Times.Last();
            }
            else
            {
                // The list starts at 00:00, so the complement is never 0 here and the earlier
                // neighbour always exists.
                var item1 = this.Times.ElementAt(~liIndex);
                var item2 = this.Times.ElementAt(~liIndex - 1);

                var result1 = NodaTime.Period.Between(pdtTime, item1.Model.Time);
                var result2 = NodaTime.Period.Between(item2.Model.Time, pdtTime);

                // On a tie the earlier entry wins. For example, with a 10-minute step, 09:04 is 6
                // minutes from 09:10 and 4 from 09:00, so 09:00 is chosen, and 09:05 also gives
                // 09:00.
                if (result1.ToDuration() < result2.ToDuration())
                {
                    temp = item1;
                }
                else
                {
                    temp = item2;
                }
            }

            this.moSelectedTime = temp;
            this.Time = this.SelectedTime.Model.Time;
            RaisePropertyChanged("SelectedTime");
            RaisePropertyChanged("Time");
        }

        public void SetValidationResult(bool pbIsValid, string ptError)
        {
            this.UpdateValidationErrors("SelectedTime", pbIsValid, ptError);
        }


        /// <summary>
        /// An invalid result replaces any earlier messages with this single one. A valid result
        /// removes the entry and raises ErrorsChanged only if there was one.
        /// </summary>
        private void UpdateValidationErrors(string ptPropertyName, bool pbValid, string ptErrorMessage = "")
        {
            ICollection<String> loErrorsForName = null;

            // Initialize and add a new error to field PropertyName
            if (!pbValid)
            {
                loErrorsForName = new List<string>();
                loErrorsForName.Add(ptErrorMessage);
                this.mdicValidationErrors[ptPropertyName] = loErrorsForName;
                this.RaiseErrorsChanged(ptPropertyName);
            }
            else
            {
                if (this.mdicValidationErrors.ContainsKey(ptPropertyName))
                {
                    this.mdicValidationErrors.Remove(ptPropertyName);
                    this.RaiseErrorsChanged(ptPropertyName);
                }
            }
        }

        /// <summary>
        /// Returns null for an empty name, so errors are reported only per property.
        /// </summary>
        public IEnumerable GetErrors(string ptProperty)
        {
            if (string.IsNullOrEmpty(ptProperty) || !mdicValidationErrors.ContainsKey(ptProperty))
            {
                return null;
            }
            
            return mdicValidationErrors[ptProperty];
        }

        public bool HasErrors
        {
            get
            {
                return mdicValidationErrors.Count > 0;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            var eh = ErrorsChanged;
            eh?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        cModelSorter<cTimePickerModel> mcolTimes;
        Dictionary<string, ICollection<string>> mdicValidationErrors = new Dictionary<string, ICollection<string>>();
        cPositionModel<cTimePickerModel> moSelectedTime;
        private readonly iFormatting moFormatting;
    }

    public class cTimePickerModel
    {
        public cTimePickerModel(NodaTime.LocalTime pdtDateTime, String ptTimeAsString)
        {
            Time = pdtDateTime;
            TimeAsString = ptTimeAsString;
        }

        public NodaTime.LocalTime Time { get; set; }

        public String TimeAsString { get; set; }

        #region additional properties

        /// <summary>
        /// Same fixed date as InitializePicker, so sorting and comparing these values compare only
        /// the time of day.
        /// </summary>
        public DateTime TimeAsDateTime
        {
            get
            {
                return new DateTime(2010, 1, 1, Time.Hour, Time.Minute, Time.Second);
            }
        }

        #endregion
    }
}
