/*
 * Tracks a patient list together with session data and decides when it must be fetched again.
 * isValid counts requests and expires the list by age or after a few uses. setLastAction adjusts
 * that counter according to the last server action.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
   public class cPatientsWithSessionIdsAndTimes 
   {
      // number of requests for patient list without extending the patient list
      public int miRequestCount;

      // time of last request
      public int mtTime;

      // last action on the server
      public string mtLastAction;

      // time  server in seconds
      public int miLastActionTime;
      
      // corresponding session id
      public string mtSessionId;

      public List<cPatient> moPatients;

      public cPatientsWithSessionIdsAndTimes()
      {
      }

      public bool isValid()
      {
         miRequestCount++;
         int timeNow = cFileOperations.GetDateTimeNowEpoch();

         // The age is checked before the count, so an entry more than 900 seconds past mtTime is
         // invalid however few requests were made. The counter is still incremented.
         if (timeNow - mtTime > 15*60)
         {
            return false;
         }
         // Starting from 0, calls one to four return true. The fifth returns false and resets the
         // counter, so the cycle repeats.
         if (miRequestCount < 5)
         {
            return true;
         }
         miRequestCount = 0;
         return false;
      }

      public void setLastAction(string ptLastAction)
      {
         mtLastAction = ptLastAction;

         // The substring checks are case-sensitive, and the first match wins. A value of 0 gives a
         // fresh set of valid requests, while 110 or 990 makes the next isValid call return false
         // and reset the counter.
         if (mtLastAction.Contains("btnAddPatient"))
         {
            miRequestCount = 0;
         }
         else if (mtLastAction.Contains("chkConsent_CheckedChanged"))
         {
            miRequestCount = 0;
         }
         else if (mtLastAction.Contains("Page_Load"))
         {
            miRequestCount = 0;
         }
         else if (mtLastAction.Contains("emovePatien"))
         {
            miRequestCount = 0;
         }
         else if (mtLastAction.Contains("remove_patient"))
         {
            miRequestCount = 110;
         }
         else if (mtLastAction.Contains("btnPatientSave"))
         {
            miRequestCount = 990;
         }
         else if (mtLastAction.Contains("logout"))
         {
            miRequestCount = 990;
         }

         var timeNow = cFileOperations.GetDateTimeNowEpoch();
         miLastActionTime = timeNow;
      }
   }

 
}
