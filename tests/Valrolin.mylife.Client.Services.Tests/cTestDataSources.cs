/*
 * Serves every data source a test needs from one desktop data source factory, always with the same
 * folder. It also passes one pair of profile and event async-event objects that belong to the
 * instance. The event, patient, device, user and global sources all receive the same profile
 * events object. The online source comes from an optional delegate, and without one, asking for it
 * throws NotSupportedException.
 */
using System;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Client.Services.Tests
{
    /// <summary>
    /// What 018's cDesktopDataSources hands on to 001's factory, with the folder fixed; the online
    /// data source is the test's own, or none.
    /// </summary>
    public class cTestDataSources : iDataSources
    {
        private readonly cDesktopDataSourceFactory moFactory;
        private readonly string mtDir;
        /// <summary>
        /// The delegate receives this instance and the date-time service, so the online source it
        /// builds can reach the same local data sources.
        /// </summary>
        private readonly Func<cTestDataSources, cDateTimeService, IOnlineDataSource> moOnlineDataSource;

        public cTestDataSources(cDesktopDataSourceFactory poFactory, string ptDir, Func<cTestDataSources, cDateTimeService, IOnlineDataSource> poOnlineDataSource = null)
        {
            moFactory = poFactory;
            mtDir = ptDir;
            moOnlineDataSource = poOnlineDataSource;
        }

        public cProfileAsyncEvents ProfileAsyncEvents { get; } = new cProfileAsyncEvents();
        public cEventAsyncEvents EventAsyncEvents { get; } = new cEventAsyncEvents();
        public IEventDataSource GetEventDataSource() => moFactory.GetEventDataSource(mtDir, EventAsyncEvents, ProfileAsyncEvents);
        public IPatientDataSource GetPatientDataSource() => moFactory.GetPatientDataSource(mtDir, ProfileAsyncEvents);
        public IDeviceDataSource GetDeviceDataSource() => moFactory.GetDeviceDataSource(mtDir, ProfileAsyncEvents);
        public IUserDataSource GetUserDataSource() => moFactory.GetUserDataSource(mtDir, ProfileAsyncEvents);
        /// <summary>
        /// The activity and distributor sources get only the folder, and the distributor comes from
        /// the factory's local variant.
        /// </summary>
        public IActivityDataSource GetActivityDataSource() => moFactory.GetActivityDataSource(mtDir);
        public iDistributorDataSource GetDistributorDataSource() => moFactory.GetLocalDistributorDataSource(mtDir);
        public IGlobalDataSource GetGlobalDataSource() => moFactory.GetGlobalDataSource(mtDir, ProfileAsyncEvents);
        public IOnlineDataSource GetOnlineDataSource(cDateTimeService poDateTimeService) =>
            moOnlineDataSource != null ? moOnlineDataSource(this, poDateTimeService) : throw new NotSupportedException();
    }
}
