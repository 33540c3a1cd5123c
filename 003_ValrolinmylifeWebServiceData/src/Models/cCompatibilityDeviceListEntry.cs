/*
 * Compatibility list entry stored as public fields: device identifier, display name and OS
 * version, the list and task type, edit timestamp, requester, approval and lock flags, and
 * nullable ids.
 */
using System;
using Valrolin.mylife.WebService.Data.Helper;

namespace Valrolin.mylife.WebService.Data.Models
{
    /// <summary>
    /// mylife compatibility list entry
    /// </summary>
    public class cCompatibilityDeviceListEntry
    {
        public int? ID;
        public string Identifier;
        public string PrettyName;
        public string OSVersion;
        public cCompatibleDeviceHelper.CompatibleListType List;
        public DateTime LastEditTimestamp;
        public string Requester;
        public cCompatibleDeviceHelper.TaskType TaskType;
        public bool IsApprovalPending;
        public bool IsEntryLocked;
        public int? OriginalEntryId;
    }
}
