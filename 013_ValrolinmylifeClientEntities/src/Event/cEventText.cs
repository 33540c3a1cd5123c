/*
 * Stores a text value as a change-notifying property and returns it as the event's text; the
 * derived cEventTextNoDisplay returns empty text instead. An event of type 12 or 13 is also hidden
 * from the log book when its trimmed value parses as an integer equal to the event-reset pump
 * alarm.
 */
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.TypeConverters.EventValuesCodec;
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Client.Entities.Event
{
    [DataContract(Name = "cEventText")]
    public class cEventText : cEvent
    {
        private string mtValue;
        
        [DataMember]
        public string Value
        {
            get { return this.mtValue; }
            set { this.SetProperty(() => this.Value, ref this.mtValue, value); }
        }

        public override string GetValueAsText(iFormatting poFormatting)
        {
            return Value;
        }

        public override bool IsInvisibleForLogBook()
        {
            // The base rule is checked first, so anything the base hides stays hidden.
            if (base.IsInvisibleForLogBook())
                return true;

            if (EventTypeId != 12 && EventTypeId != 13) // EventText || EventTextNoDisplay
                return false;

            if (Value == null)
                return false;

            int liAlarmNumber;
            // Surrounding whitespace is removed first, so " 7 " parses as 7; non-numeric text
            // keeps the event visible.
            if (!int.TryParse(Value.Trim(), out liAlarmNumber))
                return false;

            return liAlarmNumber == (int)eUIGeneratedPumpAlarm.EventReset;
        }
    }

    [DataContract(Name = "cEventTextNoDisplay")]
    public class cEventTextNoDisplay : cEventText
    {
        /// <summary>
        /// Gets the value of the event casted to decimal as formated string.
        /// </summary>
        /// <returns></returns>
        public override string GetValueAsText(iFormatting poFormatting)
        {
            return string.Empty;
        }
    }
}
