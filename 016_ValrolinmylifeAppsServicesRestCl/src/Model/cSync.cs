/*
 * Records one synchronization of a patient's data, ordered by CreationOrder. It may be tied to a
 * client and a cVersion, both nullable, and owns the cCGMData sets it carried.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cSync : cBaseEntity
    {
        public Guid PatientID { get; set; }

        public Guid? ClientID { get; set; }

        public int? VersionID { get; set; }

        public long CreationOrder { get; set; }

        public int SyncStatus { get; set; }

        public cVersion Version { get; set; }

        public List<cCGMData> CGMData { get; set; }
    }
}
