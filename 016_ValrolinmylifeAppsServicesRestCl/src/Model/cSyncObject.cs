using System;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    /// <summary>
    /// Base for rows that belong to a cSync through SyncID.
    /// </summary>
    public class cSyncObject : cBaseEntity
    {
        public Guid SyncID { get; set; }

        public int ChangeIndicator { get; set; } // Using for conflict resolution. 0 - undefined , 1 - syncserver. 2 - device
    }
}
