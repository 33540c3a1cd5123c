/*
 * Result of a synchronization: the patient id, the current and last processed sync ids, and the
 * changed objects returned.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    public class cSynchronizeResultDto
    {
        public Guid PatientId { get; set; }
        public Guid CurrentSyncId { get; set; }
        public Guid LastProcessedSyncId { get; set; }
        public List<cSyncOutputObjectDto> SyncOutputObjects { get; set; }

    }
}
