/*
 * Turns a CGM reading into a blood glucose event: the reading-based constructor copies the
 * reading's ID, glucose value, times, transmitter ID, patient and deleted flag into the inherited
 * event fields.
 */
using System;
using NodaTime;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Valrolin.mylife.Client.Entities.Constants;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    /// <summary>
    /// The entity cEventCgm implements an event of type cgm.
    /// </summary>
    /// <seealso cref="cEventBg" />
    public class cEventCgm : cEventBg
    {
        /// <summary>
        /// Creates a new instance of an event of type cgm
        /// </summary>
        public cEventCgm()
        {
        }

        public cEventCgm(cCGMReading poCGMReading)
        {
            this.EventId = poCGMReading.ID;
            this.EventTypeId = 27;
            this.Value = new sBloodGlucose(poCGMReading.Egv);
            // The time is converted to UTC first because Instant.FromDateTimeUtc only accepts a
            // DateTime of Utc kind.
            this.EventDateTime = Instant.FromDateTimeUtc(poCGMReading.EgvSystemTime.ToUniversalTime());
            // When CGMData or its edit stamp is null, the reading's own system time serves as the
            // last edit time.
            this.LastEditTimeStamp = Instant.FromDateTimeUtc(poCGMReading?.CGMData?.LastEditTimeStampUTC ??
                                                             poCGMReading.EgvSystemTime.ToUniversalTime());
            this.EventSourceIsManualEntry = false;
            this.InformationFromDevice = poCGMReading.TransmitterId;
            // Guid.Empty is used when CGMData or its patient ID is absent.
            this.PatientId = poCGMReading?.CGMData?.PatientID ?? Guid.Empty;
            this.Deleted = poCGMReading.Deleted;
            this.NotForIOB = false;
        }
    }
}
