/*
 * Contract for a store of CGM readings keyed by online patient id and date range. Callers can ask
 * IsUpdateNeeded for a range, store fetched readings with UpdateCache, read them back by range or
 * in full, and invalidate the store.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Apps.Services.RestCloud.Model;

namespace Valrolin.mylife.Client.Services
{
    public interface ICgmDataCache
    {
        void UpdateCache(IList<cCGMReading> poCgmReadingList, DateTime poDateFrom, DateTime poDateTo, Guid poPatientOnlineId, cDateTimeService poDateTimeService);
        bool IsUpdateNeeded(Guid poPatientOnlineId, DateTime poDateFrom, DateTime poDateTo);
        IList<cCGMReading> GetCgmEntries(DateTime poDateFrom, DateTime poDateTo, Guid poPatientOnlineId);
        IList<cCGMReading> GetAllCgmEntries(Guid poPatientOnlineId);
        void InvalidateCache();
    }
}
