/*
 * Runs two desktop clients against a cCloudServer on a loopback port, each client built through
 * Autofac from cDesktopDataModule on its own folders under a temporary root. The tests cover
 * patient upload, download into an empty store, lookup by online id, restoring from backup after a
 * failed sync, and refusing wrong credentials. The constructor picks the port and registers the
 * account. NewClient saves preferences holding the server URL before it creates the online data
 * source, which reads that URL back. Dispose stops the server, drops the shared caches and deletes
 * the temporary root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Autofac;
using CloudServer;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Data.Desktop.Tests
{
    /// <summary>
    /// Two desktop clients (each a cDesktopDataSourceFactory from cDesktopDataModule, on its own
    /// folders) sync with the cloud stand-in on a free loopback port.
    /// </summary>
    public partial class cCloudSyncTests : IDisposable
    {
        /// <summary>
        /// The constructor registers this account on the server, and cAuthData uses it by default,
        /// so authentication succeeds unless a test overrides Password.
        /// </summary>
        private const string LOGIN = "user@example.com";
        private const string PASSWORD = "secret";

        private class cAuthData : iAuthData
        {
            public string User { get; set; } = LOGIN;
            public string Password { get; set; } = PASSWORD;
            public ePlatform Platform => ePlatform.Desktop;
            public string AppVersion => "1.0.0.0";
        }

        /// <summary>
        /// Answers every prompt without user input, choosing OK and the server side, and records
        /// whether the auth error was shown so a test can check it.
        /// </summary>
        private class cDialog : aChoosePatientProfileDialog
        {
            public bool AuthErrorShown;
            public override OKCancelResult ShowOKCancelMessage() { return OKCancelResult.OK; }
            public override ClientServerCancelResult ShowClientServerCancelMessage() { return ClientServerCancelResult.SERVER; }
            public override void ShowAuthErrorMessage() { AuthErrorShown = true; }
        }

        /// <summary>
        /// Holds one client's data sources and folder as NewClient builds them.
        /// </summary>
        private class cClient
        {
            public string Dir;
            public IPatientDataSource Patients;
            public IEventDataSource Events;
            public IOnlineDataSource Online;
            public Client.Services.ICgmDataCache Cgm;
            public cDesktopDataSourceFactory Factory;
        }

        /// <summary>
        /// The program's execution context as far as cDateTimeService reads it: the time zone.
        /// </summary>
        private class cUtcContext : Client.Services.IExecutionContext
        {
            public cLanguageService LanguageService => null;
            public string UserId => "test";
            public NodaTime.DateTimeZone ExecutionContextDateTimeZone => NodaTime.DateTimeZone.Utc;
            public event Client.Services.UserPreferencesChangedDelegate UserPreferencesChanged { add { } remove { } }
            public Client.Entities.cUserPreferences GetUserPreferences() => null;
            public Client.Entities.cGlobalPreferences GetGlobalPreferences() => null;
            public void UpdateGlobalPreferences(Client.Entities.cGlobalPreferences poPreferences) { }
            public void UpdateUserPreferencesTo(Client.Entities.cUserPreferences poPreferences, bool pbCalledFromSettings = false) { }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own root folder.
        /// </summary>
        private readonly string msRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly cCloudServer moServer;

        public cCloudSyncTests()
        {
            // The error texts come from the language files the program copies there on first run.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            // Binding to port 0 makes the OS pick a free port; the listener is stopped at once so
            // cCloudServer can bind that port itself.
            var loListener = new TcpListener(IPAddress.Loopback, 0);
            loListener.Start();
            int liPort = ((IPEndPoint)loListener.LocalEndpoint).Port;
            loListener.Stop();
            // The server serves the data folder under msRoot, where tests write files through
            // DataPath.
            moServer = new cCloudServer(liPort, DataFolder);
            moServer.AddAccount(LOGIN, PASSWORD);
        }

        public void Dispose()
        {
            moServer.Dispose();
            // These caches are held in static instances, so they are disposed here to keep one
            // test's cached patients and events out of the next.
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            // The recursive delete removes both clients' folders and the server's data folder.
            Directory.Delete(msRoot, true);
        }

        /// <summary>
        /// A client as the program builds it: the module's factory, its patient folder and app folder,
        /// the WebserviceBaseUrl preference pointing at the stand-in.
        /// </summary>
        private cClient NewClient(string ptName)
        {
            var loBuilder = new ContainerBuilder();
            loBuilder.RegisterModule<cDesktopDataModule>();
            // SingleInstance makes loClient.Cgm the same cache instance that every component of
            // this container receives.
            loBuilder.RegisterType<Client.Services.cCgmDataCache>().As<Client.Services.ICgmDataCache>().SingleInstance();
            var loContainer = loBuilder.Build();
            var loFactory = loContainer.Resolve<cDesktopDataSourceFactory>();

            var loClient = new cClient { Dir = Path.Combine(msRoot, ptName), Factory = loFactory, Cgm = loContainer.Resolve<Client.Services.ICgmDataCache>() };
            string ltApp = Path.Combine(loClient.Dir, "app");
            Directory.CreateDirectory(ltApp);
            // One profile-events object is passed to every data source of the client, so all of
            // them share its profile notifications.
            var loProfileEvents = new cProfileAsyncEvents();
            var loEventEvents = new cEventAsyncEvents();
            loClient.Patients = loFactory.GetPatientDataSource(loClient.Dir, loProfileEvents);
            loClient.Events = loFactory.GetEventDataSource(loClient.Dir, loEventEvents, loProfileEvents);
            var loUsers = loFactory.GetUserDataSource(ltApp, loProfileEvents);
            // Saved first because the URL passed to GetOnlineDataSource is read back from these
            // preferences; the country matches the "Switzerland" argument.
            loUsers.SaveUserPreferences(new cUserPreferencesDTO { UserId = "DESKTOPUSERID", WebserviceBaseUrl = moServer.RootUrl, InstallationCountryName = "Switzerland" });
            loClient.Online = loFactory.GetOnlineDataSource(loClient.Dir, ltApp, LOGIN, loUsers.GetUserPreferences().WebserviceBaseUrl, "Switzerland", loProfileEvents, loProfileEvents, loEventEvents, new Client.Services.cDateTimeService(new cUtcContext(), NodaTime.SystemClock.Instance));
            return loClient;
        }

        private static cEventDTO NewEvent(Guid poPatientId, int piMonth, string ptValue)
        {
            // Ticks are counted from the Unix epoch, not from DateTime.MinValue; month 1 gives the
            // span from 1970-01-01 to 2021-01-10 08:00 UTC, used as both event time and edit time.
            // piMonth must be 1 to 12.
            long llTicks = new DateTime(2021, piMonth, 10, 8, 0, 0, DateTimeKind.Utc).Subtract(new DateTime(1970, 1, 1)).Ticks;
            return new cEventDTO { EventId = Guid.NewGuid(), PatientId = poPatientId, EventDateTime = llTicks, LastEditTimeStamp = llTicks, EventTypeId = 1, Value = ptValue };
        }

        /// <summary>
        /// Client A makes a patient with events of two months and syncs it up; client B, with empty
        /// folders, gets it through the patient-list sync and reads back the same patient and events.
        /// </summary>
        [Fact]
        public void PatientSyncedUpComesDownEqualIntoEmptyStoreThroughPatientListSync()
        {
            var loA = NewClient("a");
            var loId = Guid.NewGuid();
            loA.Patients.AddPatient(new cPatientDTO { Id = loId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new DateTime(1980, 5, 17) });
            loA.Events.SetPatient(loId);
            loA.Events.AddEvents(new[] { NewEvent(loId, 1, "120"), NewEvent(loId, 2, "95") });

            // Returns the online id the server assigned to the uploaded patient.
            Guid loOnlineId = loA.Online.SynchronizePatientData(loId, new cAuthData(), new cDialog());

            Assert.Equal(new[] { loOnlineId }, moServer.PatientIds);
            var loB = NewClient("b");
            var loAdded = new List<Guid>();
            // The callback collects the local ids of patients added to B; ltError becomes the
            // assert message if the sync fails.
            Assert.True(loB.Online.SyncPatientList(new cAuthData(), CancellationToken.None, loAdded.Add, null, null, out string ltError), ltError);
            // Assert.Single also proves that exactly one patient came down.
            var loCopy = loB.Patients.GetPatientById(Assert.Single(loAdded));
            Assert.Equal(("Anna", "Muster", loOnlineId), (loCopy.FirstName, loCopy.LastName, loCopy.OnlineId));
            loB.Events.SetPatient(loCopy.Id);
            // Ordered by event time because the test does not check storage order; January comes
            // before February, so the result reads "120" then "95".
            Assert.Equal(new[] { "120", "95" }, loB.Events.GetEvents(loCopy.Id).OrderBy(e => e.EventDateTime).Select(e => e.Value));
        }

        /// <summary>
        /// Adds one patient with a single January event, syncs it up and returns both its local id
        /// and its online id.
        /// </summary>
        private Guid UploadPatient(cClient poClient, out Guid poOnlineId)
        {
            var loId = Guid.NewGuid();
            poClient.Patients.AddPatient(new cPatientDTO { Id = loId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new DateTime(1980, 5, 17) });
            poClient.Events.SetPatient(loId);
            poClient.Events.AddEvents(new[] { NewEvent(loId, 1, "120") });
            poOnlineId = poClient.Online.SynchronizePatientData(loId, new cAuthData(), new cDialog());
            return loId;
        }

        /// <summary>
        /// The data uploader asks for a patient by its online id and gets the cloud's copy under the
        /// local id.
        /// </summary>
        [Fact]
        public void DataUploaderGetsTheCloudPatientByItsOnlineId()
        {
            var loA = NewClient("a");
            var loId = UploadPatient(loA, out var loOnlineId);

            // The lookup uses the online id, yet the result must carry the local id passed beside
            // it.
            var loPatient = loA.Online.GetPatientForDataUploader(loId, new cAuthData(), loOnlineId);

            Assert.Equal(("Anna", loId, loOnlineId), (loPatient.FirstName, loPatient.Id, loPatient.OnlineId));
        }

        private static Dictionary<string, string> FilesOf(string ptDir)
        {
            // Maps each file name to its bytes as base64, so two snapshots compare by content;
            // subfolders are not included.
            return Directory.GetFiles(ptDir).ToDictionary(Path.GetFileName, f => Convert.ToBase64String(File.ReadAllBytes(f)));
        }

        /// <summary>
        /// A month on the server that cannot be read fails the second sync: the patient folder is
        /// restored from the backup, and the backup is removed.
        /// </summary>
        [Fact]
        public void FailedSyncRestoresThePatientFolderFromItsBackup()
        {
            var loA = NewClient("a");
            var loId = UploadPatient(loA, out var loOnlineId);
            // Disposed before the snapshot and again after the failed sync, so both snapshots are
            // taken with no cached single-patient instance.
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            string ltPatientDir = Path.Combine(loA.Dir, loId.ToString());
            var loBefore = FilesOf(ltPatientDir);
            // Logs in on the server directly to get the token the raw SyncEvents call needs.
            string ltToken = Newtonsoft.Json.Linq.JObject.Parse(moServer.Login(1, "1.0.0.0", LOGIN, PASSWORD))["AuthToken"].ToString();
            // Stores content the client cannot read as month 202103 of this patient, so the next
            // sync throws partway through.
            moServer.SyncEvents(loOnlineId, "202103", new byte[] { 1, 2, 3 }, ltToken);
            // The patient is selected again because the cache instance was disposed.
            loA.Events.SetPatient(loId);

            Assert.ThrowsAny<Exception>(() => loA.Online.SynchronizePatientData(loId, new cAuthData(), new cDialog()));

            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            Assert.Equal(loBefore, FilesOf(ltPatientDir));
            // The backup sits beside the patient folder with a "_bak" suffix; its absence shows it
            // was removed after the restore.
            Assert.False(Directory.Exists(ltPatientDir + "_bak"));
        }

        /// <summary>
        /// A wrong password ends in the wrong-credentials status and the dialog's auth error, with
        /// nothing sent.
        /// </summary>
        [Fact]
        public void WrongPasswordEndsInWrongCredentials()
        {
            var loA = NewClient("a");
            var loDialog = new cDialog();
            var loAuth = new cAuthData { Password = "wrong" };

            Assert.Equal(eAuthStatus.WrongCredentials, loA.Online.AuthenticateUser(loAuth));
            // On failed authentication the sync returns Guid.Empty; a random local id is enough
            // because nothing gets uploaded.
            Assert.Equal(Guid.Empty, loA.Online.SynchronizePatientData(Guid.NewGuid(), loAuth, loDialog));
            Assert.True(loDialog.AuthErrorShown);
            Assert.Empty(moServer.PatientIds);
        }
    }
}
