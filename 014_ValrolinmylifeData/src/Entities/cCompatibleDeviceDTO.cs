/*
 * Describes one compatible-device record as a data contract. Each wire name is tied to its
 * property name through nameof, so renaming a property also renames its serialized member.
 */
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    public class cCompatibleDeviceDTO : cDataTransferObjectBase
    {
        [DataMember(Name = nameof(Id))]
        public int Id { get; set; }

        [DataMember(Name = nameof(LastEditTimeStamp))]
        public DateTime LastEditTimeStamp { get; set; }

        [DataMember(Name = nameof(Identifier))]
        public string Identifier { get; set; }

        [DataMember(Name = nameof(PrettyName))]
        public string PrettyName { get; set; }

        /// <summary>
        /// Held as a single string; nothing here parses or checks its content.
        /// </summary>
        [DataMember(Name = nameof(AllowedOsVersions))]
        public string AllowedOsVersions { get; set; }

        [DataMember(Name = nameof(ApprovalState))]
        public int ApprovalState { get; set; }
    }
}
