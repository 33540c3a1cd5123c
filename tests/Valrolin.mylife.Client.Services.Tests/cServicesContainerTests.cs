/*
 * Builds an Autofac container from the program's service modules, adds test doubles for the
 * execution context, data sources, application service and patient-change notifier, and roots all
 * storage in a fresh temporary folder. The tests then check round trips through the resolved
 * services. xUnit creates a new instance for each test, so every test gets its own container and
 * folder. Dispose tears them down in order: the container, then two static caches, then the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report;
using Valrolin.mylife.CommonUIResources;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.Services.Tests
{
    /// <summary>
    /// The services as the program's container wires them (the modules cBootStrapper registers, less
    /// the WPF ones) over the local store in a temporary folder.
    /// </summary>
    public class cServicesContainerTests : IDisposable
    {
        /// <summary>Stands in for 005's cCurrentPatientChangeNotifier.</summary>
        private class cTestPatientChangeNotifier : iCurrentPatientChangeNotifier
        {
            public event SelectedPatientChangeEventHandler SelectedPatientChangedEvent;
            public cPatient SelectedPatient => cPatient.Null;
        }

        /// <summary>Stands in for 018's cDesktopApplicationService: folders under the test's folder, no UI.</summary>
        private class cTestApplicationService : iApplicationService
        {
            /// <summary>
            /// Mutable because SetCurrentUserApplicationDataPath replaces it, and the icon
            /// directory follows the new path.
            /// </summary>
            private string mtDataPath;

            public cTestApplicationService(string ptDir) { mtDataPath = ptDir; }

            public string GetCurrentUserIconDirectory() => Path.Combine(mtDataPath, "icons");
            /// <summary>
            /// Both methods ignore the flag and call Path.GetTempFileName, which creates an empty
            /// file in the system temp folder rather than under the test's folder.
            /// </summary>
            public string GetTempFileName(bool pbCreateEmpty = true) => Path.GetTempFileName();
            public string GetTempFileNameWithAutoDeletion(bool pbCreateEmpty = true) => Path.GetTempFileName();
            public string GetCurrentUserApplicationDataPath() => mtDataPath;
            /// <summary>
            /// Reads the static field the constructor sets before the container is built.
            /// </summary>
            public string GetLocalApplicationDataPath() => cLanguageService.LOCAL_APPLICATION_DATA_PATH;
            public void SetCurrentUserApplicationDataPath(string ptPath) { mtDataPath = ptPath; }
            public string GetApplicationExecutionPath() => AppDomain.CurrentDomain.BaseDirectory;
            public void DoEvents() { }
            public iDialogService GetDialogService() => null;
            /// <summary>
            /// Runs the action at once on the caller's thread and never reads the priority.
            /// </summary>
            public void InvokeCurrentApplicationDispatcher(int piPriority, Action poAction) => poAction();
            public ePlatform GetPlatform() => ePlatform.Desktop;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. The initializer runs before the
        /// constructor body, so the folder name is ready when the constructor creates it.
        /// </summary>
        private readonly string mtDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly IContainer moContainer;

        public cServicesContainerTests()
        {
            // The field is static and shared across the whole test process, so it must be set
            // before anything reads it through the application service.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            Directory.CreateDirectory(mtDir);
            // In Autofac the last registration of a service wins by default, so the registrations
            // below override whatever the modules register for those services.
            var loBuilder = NewBuilderWithProgramModules();
            // What 005 and 018 register for the services.
            loBuilder.RegisterInstance(new cTestExecutionContext(cManufacturerDefaults.GetDefaultPreferences())).As<IExecutionContext>();
            // The lambda defers creation until first resolve and uses the container's own
            // cDesktopDataSourceFactory. SingleInstance makes every service share one set of data
            // sources in the test's folder.
            loBuilder.Register(loContext => new cTestDataSources(loContext.Resolve<cDesktopDataSourceFactory>(), mtDir)).As<iDataSources>().SingleInstance();
            loBuilder.RegisterInstance(new cTestApplicationService(mtDir)).As<iApplicationService>();
            loBuilder.RegisterType<cTestPatientChangeNotifier>().As<iCurrentPatientChangeNotifier>().SingleInstance();
            moContainer = loBuilder.Build();
        }

        /// <summary>The modules cBootStrapper registers, less the WPF ones.</summary>
        public static ContainerBuilder NewBuilderWithProgramModules()
        {
            var loBuilder = new ContainerBuilder();
            loBuilder.RegisterModule(new cDesktopDataModule());
            loBuilder.RegisterModule(new cCoreCommonModule());
            loBuilder.RegisterModule(new cUICoreResourcesModule());
            loBuilder.RegisterModule(new cCoreApplanguageModule());
            loBuilder.RegisterModule(new cReportsModule());
            loBuilder.RegisterModule(new cClientEntitiesModule());
            loBuilder.RegisterModule(new Valrolin.mylife.Data.cDataModule());
            loBuilder.RegisterModule(new cClientServicesModule());
            return loBuilder;
        }

        public void Dispose()
        {
            moContainer.Dispose();
            // These caches are static and outlive the container, so they are disposed here, or the
            // next test would start with them in place.
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            // Deleted recursively and last, after the container and caches are released.
            Directory.Delete(mtDir, true);
        }

        [Fact]
        public void PatientAndEventsAddedThroughTheServicesAreReadBack()
        {
            var loPatients = moContainer.Resolve<IPatientService>();
            var loEventService = moContainer.Resolve<iEventService>();
            var loId = Guid.NewGuid();
            cPatient loAdded = loPatients.AddPatient(new cPatient { Id = loId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new LocalDate(1980, 5, 17) });

            var ldtMorning = Instant.FromUtc(2024, 3, 4, 8, 0);
            // The Select index gives liDay 0 and 1, so the events fall at 2024-03-04 08:00 UTC and
            // 31 days later, at 2024-04-04 08:00 UTC.
            var laEvents = new[] { 120m, 95m }.Select((ldValue, liDay) => new cEventBg
            {
                EventId = Guid.NewGuid(),
                PatientId = loId,
                EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId,
                Value = sBloodGlucose.FromMgDl(ldValue),
                EventDateTime = ldtMorning.Plus(Duration.FromDays(liDay * 31))
            }).ToArray();
            // AddEvents takes no patient id here, so the patient is set first.
            loEventService.SetPatient(loId);
            loEventService.AddEvents(laEvents, true);

            // The folder starts empty, so exactly one patient must be stored.
            cPatient loRead = Assert.Single(loPatients.GetPatients());
            Assert.Equal(("Anna", "Muster", new LocalDate(1980, 5, 17)), (loRead.FirstName, loRead.LastName, loRead.DateOfBirth.Value));
            Assert.Equal(loAdded.PatientProfile.ListOfTrackedEventTypeIDs, loRead.PatientProfile.ListOfTrackedEventTypeIDs);
            // A new patient's profile can be saved unchanged.
            Assert.Empty(new Entities.Validators.cPatientProfileValidator().Validate(loRead.PatientProfile).Errors);
            // Ordering by time puts the March reading first, giving 120 then 95.
            Assert.Equal(new[] { 120m, 95m }, loEventService.GetEvents(loId).OfType<cEventBg>().OrderBy(loE => loE.EventDateTime).Select(loE => loE.Value.AsMgDl));
            // The predicate accepts every event, so only the date range filters: March 1 to 31
            // keeps the March 4 event and drops the April 4 one.
            var loMarch = loEventService.GetEventsMatching(loId, new LocalDate(2024, 3, 1), new LocalDate(2024, 3, 31), loE => true);
            Assert.Equal(laEvents[0].EventId, Assert.Single(loMarch).EventId);
        }

        [Fact]
        public void DesignTimeUserDataGivesPreferencesBeforeAnyAreSaved()
        {
            // Nothing has been saved in the fresh folder, so a non-null result must come from the
            // data source's own defaults.
            Assert.NotNull(moContainer.Resolve<IUserDataSource>().GetUserPreferences());
        }
    }
}
