/*
 * Extends the event DTO with a device index, a device link, and running and NotForIOB flags. It
 * supplies a wider checksum function and a wider comparison that include them. CalculateChecksumFn
 * feeds the same bytes in the same order as the 1.0 function and then appends the four new fields,
 * so cCRC.CRC32 receives a longer input than in 1.0. ObjectsAreEqual hides the 1.0 comparison for
 * 1.5-typed arguments.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities._1_0;

namespace Valrolin.mylife.Data.Entities._1_5
{
    public class cEventDTO : _1_0.cEventDTO
    {
        #region Public Properties

        [DataMember(Name = "IndexOnDevice", IsRequired = false)]
        public uint? IndexOnDevice { get; set; }

        [DataMember(Name = "DeviceId", IsRequired = false)]
        public Guid? DeviceId { get; set; }

        [DataMember(Name = "IsRunning", IsRequired = false)]
        public bool IsRunning { get; set; }

        [DataMember(Name = "NotForIOB", IsRequired = false)]
        public bool NotForIOB { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Nulls are replaced before conversion. A null IndexOnDevice becomes uint 0 (4 bytes) and
        /// a null DeviceId becomes Guid.Empty (16 bytes), so a null IndexOnDevice and an
        /// IndexOnDevice of 0 give identical input bytes. The appended fields add 4+16+1+1 = 22
        /// bytes after the 1.0 sequence.
        /// </summary>
        public static uint CalculateChecksumFn(cEventDTO poEvent)
        {
            return cCRC.CRC32(BitConverter.GetBytes(poEvent.EventDateTime), BitConverter.GetBytes(poEvent.LastEditTimeStamp), poEvent.EventId.ToByteArray(), BitConverter.GetBytes(poEvent.EventSourceIsManualEntry), BitConverter.GetBytes(poEvent.EventTypeId), cCRC.ToByteArray(poEvent.InformationFromDevice), poEvent.PatientId.ToByteArray(), cCRC.ToByteArray(poEvent.UserComment), cCRC.ToByteArray(poEvent.Value), cCRC.ToByteArray(poEvent.Marker), BitConverter.GetBytes(poEvent.BgValueType),
                BitConverter.GetBytes(poEvent.IndexOnDevice ?? 0), (poEvent.DeviceId ?? Guid.Empty).ToByteArray(), BitConverter.GetBytes(poEvent.IsRunning), BitConverter.GetBytes(poEvent.NotForIOB)
                );
        }

        /// <summary>
        /// Repeats the 1.0 field checks and adds the four 1.5 fields. IndexOnDevice and DeviceId
        /// use lifted equality, so here null equals only null, even though the checksum treats a
        /// null IndexOnDevice like 0.
        /// </summary>
        public static bool ObjectsAreEqual(cEventDTO poEvent1, cEventDTO poEvent2)
        {
            if (ReferenceEquals(poEvent1, poEvent2))
            {
                return true;
            }

            if (poEvent1 == null || poEvent2 == null)
            {
                return false;
            }

            return poEvent1.EventSourceIsManualEntry == poEvent2.EventSourceIsManualEntry &&
                   poEvent1.CRC32Checksum == poEvent2.CRC32Checksum &&
                   poEvent1.EventDateTime == poEvent2.EventDateTime &&
                   poEvent1.LastEditTimeStamp == poEvent2.LastEditTimeStamp &&
                   poEvent1.EventId == poEvent2.EventId &&
                   poEvent1.EventTypeId == poEvent2.EventTypeId &&
                   poEvent1.PatientId == poEvent2.PatientId &&
                   poEvent1.InformationFromDevice == poEvent2.InformationFromDevice &&
                   poEvent1.Value == poEvent2.Value &&
                   poEvent1.UserComment == poEvent2.UserComment &&
                   poEvent1.Marker == poEvent2.Marker &&
                   poEvent1.Deleted == poEvent2.Deleted &&
                   poEvent1.BgValueType == poEvent2.BgValueType &&
                   poEvent1.IndexOnDevice == poEvent2.IndexOnDevice &&
                   poEvent1.DeviceId == poEvent2.DeviceId &&
                   poEvent1.IsRunning == poEvent2.IsRunning &&
                   poEvent1.NotForIOB == poEvent2.NotForIOB
                   ;
        }

        /// <summary>
        /// The 1.5 single-event comparison is passed to the inherited sequence helper for the
        /// elements.
        /// </summary>
        public static bool ObjectsAreEqual(IEnumerable<cEventDTO> paEvents1, IEnumerable<cEventDTO> paEvents2)
        {
            return ObjectsAreEqual(paEvents1, paEvents2, ObjectsAreEqual);
        }

        #endregion
    }
}
