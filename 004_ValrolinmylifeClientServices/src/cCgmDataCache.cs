/*
 * Holds CGM readings for one patient at a time in an in-memory cache with one entry per calendar
 * day, keyed as yyyyMMdd. Callers check IsUpdateNeeded, fill missing days with UpdateCache, then
 * read with GetCgmEntries, which throws if the patient or any day is missing. Switching patient in
 * UpdateCache discards every day, and each day entry expires six hours after it is written.
 * GetCgmEntries, IsUpdateNeeded, UpdateCache and InvalidateCache run under moCacheLock.
 */
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Caching;

namespace Valrolin.mylife.Client.Services
{
   public class cCgmDataCache : ICgmDataCache
   {
      private const string mtCacheName = "CGMDataCache";
      private const string mtCacheKeyFormat = "yyyyMMdd";
      private const int miCacheValidityHours = 6;

      private MemoryCache moDataCache = new MemoryCache(mtCacheName);
      /// <summary>
      /// This is the patient whose days are currently cached. UpdateCache sets it to the caller's
      /// id, and InvalidateCache resets it.
      /// </summary>
      private Guid moPatientOnlineId;
      private readonly object moCacheLock = new object();

      public IList<cCGMReading> GetCgmEntries(DateTime poDateFrom, DateTime poDateTo, Guid poPatientOnlineId)
      {
         lock (moCacheLock)
         {
            CheckPatientId(poPatientOnlineId);

            if (IsUpdateNeeded(poPatientOnlineId, poDateFrom, poDateTo))
            {
               throw new ArgumentOutOfRangeException("requested range not present in cached data");
            }

            var laDateList = PrepareListOfKeys(poDateFrom, poDateTo);
            var laCgmReadingList = new List<cCGMReading>();

            foreach (var loDate in laDateList)
            {
               Object lo;
               try
               {
                  // MemoryCache.Get returns null for a missing or expired key, which makes
                  // AddRange throw. The catch turns that into the same out-of-range error as the
                  // check above.
                  lo = moDataCache.Get(loDate);
                  laCgmReadingList.AddRange((List<cCGMReading>)lo);
               }
               catch (Exception)
               {
                  throw new ArgumentOutOfRangeException("requested range not present in cached data");
               }
            }

            return laCgmReadingList;
         }
      }

      public IList<cCGMReading> GetAllCgmEntries(Guid poPatientOnlineId)
      {
         CheckPatientId(poPatientOnlineId);

         // Concatenates every cached day in the cache's enumeration order, which need not be
         // sorted by date.
         var laCgmEntries = moDataCache.AsEnumerable()
            .Select(loKey => (List<cCGMReading>)loKey.Value)
            .SelectMany(loEntry => loEntry);

         return laCgmEntries.ToList();
      }

      /// <summary>
      /// Returns true when the cache belongs to another patient or any day of the inclusive range
      /// has no entry. A day cached with an empty list counts as present.
      /// </summary>
      public bool IsUpdateNeeded(Guid poPatientOnlineId, DateTime poDateFrom, DateTime poDateTo)
      {
         lock (moCacheLock)
         {
            var loDateFrom = new DateTime(poDateFrom.Year, poDateFrom.Month, poDateFrom.Day);
            var loDateTo = new DateTime(poDateTo.Year, poDateTo.Month, poDateTo.Day);

            var laDateList = PrepareListOfKeys(loDateFrom, loDateTo);
            var llIsInCache = true;
            foreach (var loDate in laDateList)
            {
               if (!moDataCache.Contains(loDate))
               {
                  llIsInCache = false;
                  break;
               }
            }
            return moPatientOnlineId != poPatientOnlineId || !llIsInCache;
         }
      }

      public void UpdateCache(IList<cCGMReading> poCgmReadingList, DateTime poDateFrom, DateTime poDateTo, Guid poPatientOnlineId, cDateTimeService poDateTimeService)
      {
         lock (moCacheLock)
         {
            if (moPatientOnlineId != poPatientOnlineId)
            {
               InvalidateCache();
            }

            moPatientOnlineId = poPatientOnlineId;

            var laDateList = PrepareListOfKeys(poDateFrom, poDateTo);
            foreach (var loDate in laDateList)
            {
               // Each day in the range is rebuilt from poCgmReadingList alone, so earlier readings
               // for that day that are missing from the new list are lost. Days with no matching
               // readings are stored as empty lists.
               if (moDataCache.Contains(loDate))
               {
                  moDataCache.Remove(loDate);
               }
               var laCgmReadingList = new List<cCGMReading>();
               foreach (var loCgmReading in poCgmReadingList)
               {
                  // Instant.FromDateTimeUtc requires EgvSystemTime to have Kind Utc and throws
                  // otherwise. Each reading is then filed under its local date in the service's
                  // time zone, which can differ from its UTC date.
                  var ldtStartTime = poDateTimeService.GetAsDateTime(NodaTime.Instant.FromDateTimeUtc(loCgmReading.EgvSystemTime));
                  if (ldtStartTime.ToString(mtCacheKeyFormat, CultureInfo.InvariantCulture) == loDate)
                  {
                     laCgmReadingList.Add(loCgmReading);
                  }
               }

               moDataCache.Add(loDate, laCgmReadingList, DateTimeOffset.Now.AddHours(miCacheValidityHours));
            }
         }
      }

      public void InvalidateCache()
      {
         lock (moCacheLock)
         {
            // Disposing drops all entries at once. A new cache with the same name is created so
            // that later calls keep working.
            moDataCache.Dispose();
            moDataCache = new MemoryCache(mtCacheName);
            moPatientOnlineId = Guid.Empty;
         }
      }

      private void CheckPatientId(Guid poPatientOnlineId)
      {
         if (poPatientOnlineId != moPatientOnlineId)
         {
            throw new ArgumentException("current patient id saved in cache doesn't match patient id provided in poPatientOnlineId");
         }
      }

      private List<string> PrepareListOfKeys(DateTime poDateFrom, DateTime poDateTo)
      {
         var laDateList = new List<string>();
         var ldtDate = new DateTime(poDateFrom.Year, poDateFrom.Month, poDateFrom.Day);
         var ldtEndDate = new DateTime(poDateTo.Year, poDateTo.Month, poDateTo.Day);

         // Both ends are truncated to dates and included. For example, 23:00 on one day to 01:00
         // two days later gives three keys, and a start after the end gives an empty list.
         for (var ldtTempTime = ldtDate; ldtTempTime.Date <= ldtEndDate.Date; ldtTempTime = ldtTempTime.AddDays(1))
         {
            laDateList.Add(ldtTempTime.ToString(mtCacheKeyFormat, CultureInfo.InvariantCulture));
         }

         return laDateList;
      }
   }
}
