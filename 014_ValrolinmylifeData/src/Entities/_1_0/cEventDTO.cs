/*
 * Represents one patient event for serialization, stores a CRC32Checksum, and compares events by
 * value. The checksum comes from the CalculateChecksum delegate, which callers must assign before
 * checking. CalculateChecksumFn is a function of that delegate's shape: it turns the event's
 * fields into bytes for cCRC.CRC32. IsChecksumValid recomputes the checksum through the delegate
 * and compares it with the stored value. ObjectsAreEqual compares single events field by field and
 * sequences through the inherited helper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Data.Entities._1_0
{
    public class cEventDTO : cDataTransferObjectBase
    {
        #region Public Properties

        [DataMember(Name = "EventId", IsRequired = true)]
        public Guid EventId { get; set; }

        [DataMember(Name = "EventDateTime", IsRequired = true)]
        public long EventDateTime { get; set; }

        [DataMember(Name = "LastEditTimeStamp", IsRequired = true)]
        public long LastEditTimeStamp { get; set; }

        [DataMember(Name = "EventSourceIsManualEntry", IsRequired = true)]
        public bool EventSourceIsManualEntry { get; set; }

        [DataMember(Name = "EventTypeId", IsRequired = true)]
        public int EventTypeId { get; set; }

        [DataMember(Name = "InformationFromDevice", IsRequired = true)]
        public string InformationFromDevice { get; set; }

        [DataMember(Name = "PatientId", IsRequired = true)]
        public Guid PatientId { get; set; }

        [DataMember(Name = "UserComment", IsRequired = false)]
        public string UserComment { get; set; }
    
        [DataMember(Name = "Value", IsRequired = true)]
        public string Value { get; set; }

        [DataMember(Name = "Marker", IsRequired = false)]
        public string Marker { get; set; }

        [DataMember(Name = "Deleted", IsRequired = false)]
        public bool Deleted { get; set; }

        [DataMember(Name = "BgValueType", IsRequired = false)]
        public int BgValueType { get; set; }

        [DataMember(Name = "CRC32Checksum", IsRequired = true)]
        public uint CRC32Checksum { get; set; }

        /// <summary>
        /// Not a DataMember, so it is never serialized. It has to be assigned on every instance,
        /// including freshly deserialized ones, before CalculateCRC32checksum or IsChecksumValid
        /// runs; while it is null, invoking it throws NullReferenceException.
        /// </summary>
        public Func<Valrolin.mylife.Data.Entities.cEventDTO, uint> CalculateChecksum { get; set; }

        /// <summary>
        /// True only when the recomputed value equals the stored CRC32Checksum. Editing any field
        /// in the checksum input after the checksum was stored makes this false until CRC32Checksum
        /// is refreshed.
        /// </summary>
        public bool IsChecksumValid() => CalculateCRC32checksum() == CRC32Checksum;

        /// <summary>
        /// The cast through object moves the type check to run time. It succeeds only when this
        /// instance is a Valrolin.mylife.Data.Entities.cEventDTO; otherwise InvalidCastException is
        /// thrown before the delegate runs.
        /// </summary>
        public uint CalculateCRC32checksum() => CalculateChecksum((Valrolin.mylife.Data.Entities.cEventDTO)(object)this);

        #endregion

        #region Public Static Methods

        /// <summary>
        /// BitConverter gives 8 bytes per long, 4 per int and 1 per bool, and Guid.ToByteArray
        /// gives 16. So EventDateTime, LastEditTimeStamp, EventId, EventSourceIsManualEntry and
        /// EventTypeId contribute 8+8+16+1+4 = 37 bytes before the first string. Deleted and
        /// CRC32Checksum are not inputs, so toggling Deleted leaves the result unchanged.
        /// Reordering or adding arguments changes the input bytes, so checksums stored earlier need
        /// not match afterwards.
        /// </summary>
        public static uint CalculateChecksumFn(Valrolin.mylife.Data.Entities.cEventDTO poEvent)
        {
           return cCRC.CRC32(BitConverter.GetBytes(poEvent.EventDateTime), BitConverter.GetBytes(poEvent.LastEditTimeStamp), poEvent.EventId.ToByteArray(), BitConverter.GetBytes(poEvent.EventSourceIsManualEntry), BitConverter.GetBytes(poEvent.EventTypeId), cCRC.ToByteArray(poEvent.InformationFromDevice), poEvent.PatientId.ToByteArray(), cCRC.ToByteArray(poEvent.UserComment), cCRC.ToByteArray(poEvent.Value), cCRC.ToByteArray(poEvent.Marker), BitConverter.GetBytes(poEvent.BgValueType));
        }

        /// <summary>
        /// Same reference or both null gives true; one null gives false. CRC32Checksum and Deleted
        /// are compared too, so two events with equal content but a different stored checksum or
        /// deleted flag are unequal.
        /// </summary>
        public static bool ObjectsAreEqual(cEventDTO poEvent1, cEventDTO poEvent2)
        {
            if(ReferenceEquals(poEvent1, poEvent2))
            {
                return true;
            }

            if(poEvent1 == null || poEvent2 == null)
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
                   poEvent1.BgValueType == poEvent2.BgValueType
                   ;      
        }

        /// <summary>
        /// The single-event comparison is passed to the inherited sequence helper, which applies it
        /// to the elements.
        /// </summary>
        public static bool ObjectsAreEqual(IEnumerable<cEventDTO> paEvents1, IEnumerable<cEventDTO> paEvents2)
        {
            return ObjectsAreEqual(paEvents1, paEvents2, ObjectsAreEqual);
        }

        #endregion Public Static Methods
    }
}
