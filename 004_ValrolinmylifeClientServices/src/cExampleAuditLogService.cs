/*
 * Stub audit log: reports an empty history, rejects any added activity, and returns null for
 * recently selected patients.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cExampleAuditLogService : IAuditLogService
    {
        public cActivity[] GetAuditHistory()
        {
            return new cActivity[0];
        }

        public void AddActivity(cActivity pActivity)
        {
            throw new NotSupportedException();
        }

        public IList<cPatient> GetLastXSelectedPatients(uint poCount)
        {
            return null;
        }
    }
}
