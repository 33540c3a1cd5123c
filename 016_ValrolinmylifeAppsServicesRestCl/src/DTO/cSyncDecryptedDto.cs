/*
 * Content of a sync request: patient token, client id, platform and app version, the two sync ids
 * that bound this round, and the list of changed objects. Each property is marked for Newtonsoft
 * serialization.
 */
using System;

using System.Collections.Generic;

using Newtonsoft.Json;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cSyncDecryptedDto
    {
        [JsonProperty]
        public Guid PatientID { get; set; }
        [JsonProperty]
        public string Token { get; set; }
        [JsonProperty]
        public Guid LastProcessedSyncId { get; set; }
        [JsonProperty]
        public Guid CurrentSyncId { get; set; }
        [JsonProperty]
        public Guid ClientId { get; set; }
        [JsonProperty]
        public int ClientPlatform { get; set; }
        [JsonProperty]
        public string AppVersion { get; set; }
        [JsonProperty]
        public List<cSyncInputObjectDto> SyncInputObjects { get; set; }
    }

}
