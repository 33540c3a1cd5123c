/*
 * Describes an event type as a data contract with every member marked IsRequired. Two event types
 * are compared over all ten members, including the icon bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cEventTypeDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Id), IsRequired = true)]
        public int Id { get; set; }
        [DataMember(Name = nameof(IsUserDefined), IsRequired = true)]
        public bool IsUserDefined { get; set; }
        [DataMember(Name = nameof(ValueType), IsRequired = true)]
        public int ValueType { get; set; }
        [DataMember(Name = nameof(ValueList), IsRequired = true)]
        public string ValueList { get; set; }
        [DataMember(Name = nameof(Unit), IsRequired = true)]
        public string Unit { get; set; }
        [DataMember(Name = nameof(Description), IsRequired = true)]
        public string Description { get; set; }
        [DataMember(Name = nameof(DescriptionLabel), IsRequired = true)]
        public string DescriptionLabel { get; set; }
        [DataMember(Name = nameof(MinValue), IsRequired = true)]
        public string MinValue { get; set; }
        [DataMember(Name = nameof(MaxValue), IsRequired = true)]
        public string MaxValue { get; set; }
        /// <summary>
        /// Raw icon bytes; equality compares them element by element rather than by array
        /// reference.
        /// </summary>
        [DataMember(Name = nameof(EventIcon), IsRequired = true)]
        public byte[] EventIcon { get; set; }

        /// <summary>
        /// The same instance or two nulls are equal, and one null is unequal.
        /// </summary>
        public static bool ObjectsAreEqual(cEventTypeDTO poDevice1, cEventTypeDTO poDevice2)
        {
            if (poDevice1 == poDevice2) return true;
            if (poDevice1 == null || poDevice2 == null) return false;

            // Strings, including the minimum and maximum values, compare ordinally as text, so "5"
            // and "5.0" differ. Two icons match only with the same length and the same bytes in
            // order, and two null icons are equal. The chain stops at the first mismatch.
            return poDevice1.Id == poDevice2.Id &&
                   poDevice1.IsUserDefined == poDevice2.IsUserDefined &&
                   poDevice1.ValueType == poDevice2.ValueType &&
                   poDevice1.ValueList == poDevice2.ValueList &&
                   poDevice1.Unit == poDevice2.Unit &&
                   poDevice1.Description == poDevice2.Description &&
                   poDevice1.DescriptionLabel == poDevice2.DescriptionLabel &&
                   poDevice1.MinValue == poDevice2.MinValue &&
                   poDevice1.MaxValue == poDevice2.MaxValue &&
                   ObjectsAreEqual(poDevice1.EventIcon, poDevice2.EventIcon, (a, b) => a == b);
        }
    }
}
