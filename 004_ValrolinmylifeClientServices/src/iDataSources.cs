/*
 * Contract that hands out the data sources used by client services, plus two shared async-event
 * objects for profiles and events.
 */
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Client.Services
{
    public interface iDataSources
    {
        IEventDataSource GetEventDataSource();

        IPatientDataSource GetPatientDataSource();

        IDeviceDataSource GetDeviceDataSource();

        IUserDataSource GetUserDataSource();

        IActivityDataSource GetActivityDataSource();

        iDistributorDataSource GetDistributorDataSource();

        IGlobalDataSource GetGlobalDataSource();
        /// <summary>
        /// Unlike the other getters, this one needs a date-time service to build its result.
        /// </summary>
        IOnlineDataSource GetOnlineDataSource(cDateTimeService poDateTimeService);

        cProfileAsyncEvents ProfileAsyncEvents { get; }

        cEventAsyncEvents EventAsyncEvents { get; }
    }
}
