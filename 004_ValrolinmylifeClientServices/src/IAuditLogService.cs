/*
 * Contract for reading the activity history, appending activities and fetching a given number of
 * recently selected patients.
 */
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
    public interface IAuditLogService
    {
        cActivity[] GetAuditHistory();
        void AddActivity(cActivity poActivity);
        IList<cPatient> GetLastXSelectedPatients(uint poCount);
    }
}
