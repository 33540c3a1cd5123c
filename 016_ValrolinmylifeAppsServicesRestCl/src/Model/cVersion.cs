/*
 * Describes one released version of a platform: its version strings, release time, install link,
 * severity and block flag. It links to its cPlatform, its cSeverity and the cSync records that
 * reference it. Blocked is nullable, so an unset value stays distinct from false.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Apps.Services.RestCloud.Model
{
    public class cVersion
    {
        public int ID { get; set; }

        public string Version { get; set; }

        public int PlatformID { get; set; }

        public DateTime ReleaseTimeStamp { get; set; }

        public int SeverityId { get; set; }

        public string InstallUrl { get; set; }

        public string FileVersion { get; set; }

        public bool? Blocked { get; set; }

        public string Created_By { get; set; }

        public DateTime Creation_TimeStamp { get; set; }

        public string DTO_Version { get; set; }

        public cPlatform Platform { get; set; }

        public cSeverity Severity { get; set; }

        public List<cSync> Syncs { get; set; }
    }
}
