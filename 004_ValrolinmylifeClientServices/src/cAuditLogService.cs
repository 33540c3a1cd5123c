/*
 * Lists the patients the user most recently selected, added or edited, rebuilt from the stored
 * activity log. GetAuditHistory converts each stored activity record through the factory, and
 * AddActivity does the reverse on write. GetLastXSelectedPatients replays the whole history
 * through a cFixedSizeQueue to find the latest distinct patient ids, then looks each one up in the
 * patient service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.DataSource;

namespace Valrolin.mylife.Client.Services
{
   public class cAuditLogService : IAuditLogService
   {
      private readonly IActivityDataSource moActivityDataSource;
      private readonly cActivityFactory moActivityFactory;
      private readonly IPatientService moPatientService;

      public cAuditLogService(iDataSources poDataSources, cActivityFactory poActivityFactory, IPatientService poPatientService)
      {
         moActivityDataSource = poDataSources.GetActivityDataSource();
         moActivityFactory = poActivityFactory;
         moPatientService = poPatientService;
      }

      public cActivity[] GetAuditHistory()
      {
         return Array.ConvertAll(moActivityDataSource.GetActivities(), (loItem) => moActivityFactory.FromDataTransport(loItem));
      }

      public void AddActivity(cActivity poActivity)
      {
         moActivityDataSource.AddActivity(moActivityFactory.ToDataTransport(poActivity));
      }

      public IList<cPatient> GetLastXSelectedPatients(uint poCount)
      {
         // The full history is read on every call. Activities for patients the patient service no
         // longer knows are dropped before the replay.
         var laActivities = GetAuditHistory();
         Guid[] laValidPatientIds = moPatientService.GetPatientIds();
         var laAuditedPatients = laActivities
            .Where((loPredicate) => laValidPatientIds.Contains(new Guid(loPredicate.PatientID)))
            .ToList();
         // Activities later in the array count as more recent. Example with poCount 2: selecting
         // A, B, A and then C leaves the queue as A, C. A moves to the back on its second
         // selection, and B falls off the front when C arrives.
         cFixedSizeQueue<string> laFixedSizeQueueSelectedPatientId = new cFixedSizeQueue<string>(poCount);

         foreach (cActivity loActivity in laAuditedPatients)
         {
            if (loActivity.Activity == eActivities.SelectedPatient || loActivity.Activity == eActivities.AddedPatient || loActivity.Activity == eActivities.EditedPatient)
            {
               if (loActivity.PatientID != Guid.Empty.ToString())
               {
                  laFixedSizeQueueSelectedPatientId.Enqueue(loActivity.PatientID);
               }
            }
            else if (loActivity.Activity == eActivities.DeletedPatient)
            {
               if (loActivity.PatientID != Guid.Empty.ToString())
               {
                  // A deleted patient leaves the list even if they were selected before. A later
                  // select, add or edit brings them back.
                  laFixedSizeQueueSelectedPatientId.Remove(loActivity.PatientID);
               }
            }
         }

         var laSelectedPatientIds = laFixedSizeQueueSelectedPatientId.ToList();
         // The queue holds the oldest entry first, so reversing puts the most recent patient
         // first. With the example above the result is C, then A.
         laSelectedPatientIds?.Reverse();
         var laSelectedPatients = laSelectedPatientIds?.Select((loPredicate) => moPatientService.GetPatientById(new Guid(loPredicate)));
         return laSelectedPatients?.ToList();
      }
   }
}
