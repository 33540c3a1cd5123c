/*
 * One changed object returned by a sync. It has the same fields as the input object plus the sync
 * id, and ReadPayload turns its Payload string back into an object.
 */
using System;

using Newtonsoft.Json;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cSyncOutputObjectDto
    {
        public Guid SyncID { get; set; }
        public int ChangeIndicator { get; set; }
        public Guid PayloadID { get; set; }
        public int ErrorCode { get; set; }
        public DateTime LastEditTimeStampUTC { get; set; }
        public int LastEditTimeStampOffsetInMinutes { get; set; }
        public int DataType { get; set; }
        public int Source { get; set; }
        public string Payload { get; set; }
        public bool Deleted { get; set; }

        /// <summary>
        /// Always deserializes the payload as cCGMDataDto, whatever DataType holds.
        /// </summary>
        public cDataTransferObjectBase ReadPayload()
        {
            return JsonConvert.DeserializeObject<cCGMDataDto>(Payload);
        }

    }
}
