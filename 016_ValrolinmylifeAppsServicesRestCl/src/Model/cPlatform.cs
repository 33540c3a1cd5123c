/*
 * Names a platform, holds a SyncClinicAllowed flag, and lists the cVersion entries that belong to
 * it.
 */
using System.Collections.Generic;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cPlatform
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public bool SyncClinicAllowed { get; set; }

        public List<cVersion> Versions { get; set; }
    }
}
