/*
 * Holds a user identifier and an auth token, serialized under data-member names that match the
 * property names.
 */
using System;
using System.Runtime.Serialization;

namespace MacUploader
{
    public class cAuthDTO : cDataTransferObjectBase
    {
        [DataMember(Name = "UserId")]
        public Guid UserId { get; set; }

        [DataMember(Name = "AuthToken")]
        public string AuthToken { get; set; }
    }   
}
