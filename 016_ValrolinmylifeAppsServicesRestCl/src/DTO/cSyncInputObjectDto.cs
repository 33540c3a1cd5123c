/*
 * One changed object sent in a sync request: a payload string with its id, data type, source,
 * change and error codes, deletion flag and last-edit timestamp.
 */
using System;

using Newtonsoft.Json;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cSyncInputObjectDto
    {
        [JsonProperty]
        public int ErrorCode { get; set; }
        [JsonProperty]
        public int ChangeIndicator { get; set; }
        [JsonProperty]
        public Guid PayloadID { get; set; }
        [JsonProperty]
        public int DataType { get; set; }
        [JsonProperty]
        public int Source { get; set; }
        [JsonProperty]
        public bool Deleted { get; set; }
        [JsonProperty]
        public string Payload { get; set; }
        [JsonProperty]
        public DateTime LastEditTimeStampUtc { get; set; }
        /// <summary>
        /// Offset of the edit's local time from the UTC stamp, in minutes.
        /// </summary>
        [JsonProperty]
        public int LastEditTimeStampOffsetInMinutes { get; set; }
    }

}
