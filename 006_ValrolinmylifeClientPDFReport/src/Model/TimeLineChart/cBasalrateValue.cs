/*
 * Turns a basal rate event into a timeline chart value. The extension runs the event time through
 * the date-time service, first to a local date-time and then back to a DateTime. It keeps the rate
 * only when it is above zero and wraps it with the user comment and the temporary flag.
 */
using System;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.PDFReport.Model.TimeLineChart
{
    internal class cBasalrateValue : cMedicalValue<decimal?>
    {
        public bool Temporary { get; }

        public cBasalrateValue(decimal? pdValue, DateTime pdtTimeStamp, string ptNote = null, bool? pbTemprary = null)
            : base(pdValue, pdtTimeStamp, ptNote)
        {
            // A null flag counts as not temporary, the same as false.
            Temporary = pbTemprary == true;
        }
    }

    static class BasalrateValueExtension
    {
        /// <summary>
        /// Converts a cEvent into a cBasalrateValue
        /// </summary>
        /// <param name="poSelf">The instance of a cEvent.</param>
        /// <param name="poDateTimeService">Service from, which instance needs to be retrieved.</param>
        internal static cBasalrateValue ToBasalrateValue(this cEvent poSelf, cDateTimeService poDateTimeService)
        {
            cEventBasalRate basalEvent = poSelf as cEventBasalRate;
            NodaTime.LocalDateTime ldt = poDateTimeService.GetAsLocalDateTime(poSelf.EventDateTime);
            DateTime dt = poDateTimeService.LocalDateTimeToDateTime(ldt);
            decimal? dValue = null;

            // A rate of zero or below is stored as null. For example, 0 U/h yields a null value,
            // while 0.5 stays 0.5.
            if (basalEvent.BasalRate > 0m)
            {
                dValue = basalEvent.BasalRate;
            }
            return new cBasalrateValue(dValue, dt, poSelf.UserComment, basalEvent.IsTemporary);
        }
    }
}
