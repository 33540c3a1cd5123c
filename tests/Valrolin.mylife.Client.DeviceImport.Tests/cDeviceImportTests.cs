/*
 * Runs the device import against a native library that plays a pump, set through standinSetPump,
 * and the driver program StandInMeter that plays a meter, laid by LayStandInMeter. Each test gets
 * its own temporary folder, an Autofac container built over it by NewContainerBuilder and a
 * patient in its store; Dispose frees the caches and removes the folder. Import goes from the
 * factory's importer through the read, the clock correction and the processor to the saved upload
 * and events, answering the importer's questions through OnUserAction. Other tests call
 * cDeviceImportDorbetia.DownloadData directly, after StopTheImportWhileTheDriverRuns or
 * UseAMeterReadFromAFile have changed the mocked application or the driver list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Autofac;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.DeviceImport.OtherDevices;
using Valrolin.mylife.Client.DeviceImport.QuarovoPump;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.DeviceImport.Tests
{
    /// <summary>
    /// Imports as the desktop program does (cDesktopDeviceImportApi): the factory gives the importer,
    /// the importer reads the stand-in device, the device clock is corrected, the processor makes the
    /// events and 004's services save them as one device upload in a local patient store.
    /// </summary>
    public partial class cDeviceImportTests : IDisposable
    {
        /// <summary>
        /// The serial the library's pump answers to and the one OnUserAction selects; the not-found
        /// test gives the pump PUMP_SERIAL + 1 so the two differ.
        /// </summary>
        internal const int PUMP_SERIAL = 10123456;

        /// <summary>
        /// Sets the library's pump for the next import, as the tests use it: the serial it answers
        /// to, its clock's offset in seconds (3600 is expected to need correcting, 0 not) and how
        /// many events it holds (3 gives three boluses).
        /// </summary>
        [DllImport("BLED112StandIn")]
        internal static extern void standinSetPump(int piSerial, int piClockOffsetSeconds, int piEventCount);

        /// <summary>
        /// A new folder per test, since xUnit makes a new instance for each; it holds the Device
        /// folder, the store, the driver's files and the temporary files, and Dispose deletes it.
        /// </summary>
        private readonly string msDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Guid moPatientId = Guid.NewGuid();
        /// <summary>
        /// Texts of every displayed message and every error the importer reports; Import puts them
        /// into its read assertion and the not-found test compares them.
        /// </summary>
        private readonly List<string> moMessages = new List<string>();
        private readonly Mock<iApplicationService> moApplication = new Mock<iApplicationService>();
        private readonly Mock<iMessageService> moMessageService = new Mock<iMessageService>();
        private readonly IContainer moContainer;
        private readonly string[] msReadings;

        public cDeviceImportTests()
        {
            var loBuilder = NewContainerBuilder(msDir, moApplication);
            // Keeps each message's content, the second argument, and answers true.
            moMessageService.Setup(m => m.DisplayMessage(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<TypeOfMessage>(), It.IsAny<bool>()))
                .Callback<string, string, TypeOfMessage, bool>((t, c, k, b) => moMessages.Add(c)).Returns(true);
            // The stand-in pump, not yet paired, asks for its passkey.
            string ltPasskey = "123456";
            // One variable serves both bool outs, so the passkey dialog answers 123456 with both
            // flags false.
            bool lbNo = false;
            moMessageService.Setup(m => m.ShowBluetoothPasskeyDialog(out ltPasskey, out lbNo, out lbNo, It.IsAny<Data.Handles.cCallbackWaitHandle<int>>()));
            // Registered after the modules, so Autofac resolves this mock in place of any notifier
            // they register.
            loBuilder.RegisterInstance(new Mock<iCurrentPatientChangeNotifier>().Object);
            moContainer = loBuilder.Build();
            // The patient has to be in the store before Import: the importer factory, the event
            // service and OnUserAction's AddDevice are all given moPatientId.
            moContainer.Resolve<iDataSources>().GetPatientDataSource().AddPatient(new cPatientDTO { Id = moPatientId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new DateTime(1980, 5, 17) });

            msReadings = LayStandInMeter(msDir);
            // Default pump for every test: the selected serial, a correct clock and three events;
            // tests that need another pump call standinSetPump again before importing.
            standinSetPump(PUMP_SERIAL, 0, 3);
        }

        /// <summary>
        /// What both import test classes start from: 009's folders under <paramref name="ptDir"/>, named by
        /// <paramref name="poApplication"/>; the data, desktop data and services modules over a local store whose
        /// cloud can't be reached; a mg/dL user; the system clock. These are registered after <paramref name="paModules"/>,
        /// in place of what those register.
        /// </summary>
        internal static ContainerBuilder NewContainerBuilder(string ptDir, Mock<iApplicationService> poApplication, params Autofac.Module[] paModules)
        {
            // A static field, so every cLanguageService made later in the process looks under the
            // test output's folder.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            // The installed program's manuals folder, which cLanguageService lists.
            Directory.CreateDirectory(Path.Combine(cLanguageService.LOCAL_APPLICATION_DATA_PATH, cLanguageService.MANUALS_FOLDER));
            // GetApplicationExecutionPath returns ptDir below, so the program looks for the Device
            // folder and its cfg driver list here, where LayStandInMeter writes.
            Directory.CreateDirectory(Path.Combine(ptDir, "Device", "cfg"));
            poApplication.Setup(a => a.GetApplicationExecutionPath()).Returns(ptDir);
            poApplication.Setup(a => a.GetCurrentUserApplicationDataPath()).Returns(ptDir);
            poApplication.Setup(a => a.GetCurrentUserIconDirectory()).Returns(ptDir);
            // The lambda runs on each call, so every temporary file gets a new name inside ptDir
            // and goes when the folder is deleted.
            poApplication.Setup(a => a.GetTempFileNameWithAutoDeletion(It.IsAny<bool>())).Returns(() => Path.Combine(ptDir, Guid.NewGuid().ToString("N")));
            var loContext = new Mock<IExecutionContext>();
            // mg/dL lets the tests' glucose values read back unchanged through AsMgDl; the date
            // format is the dotted day-month-year one.
            loContext.Setup(c => c.GetUserPreferences()).Returns(new cUserPreferences { PreferredBloodGlucoseUnit = eBloodGlucoseUnit.MG_DL, DateFormat = Services.Formatting.cDateFormatDDMMYYDot.FormatName });
            // The system's own zone, the one the meter test uses to turn the saved readings back
            // into local times.
            loContext.Setup(c => c.ExecutionContextDateTimeZone).Returns(DateTimeZoneProviders.Bcl.GetSystemDefault());
            loContext.Setup(c => c.LanguageService).Returns(new cLanguageService());

            var loBuilder = new ContainerBuilder();
            loBuilder.RegisterModule<Data.cDataModule>();
            loBuilder.RegisterModule<cDesktopDataModule>();
            loBuilder.RegisterModule<cClientServicesModule>();
            // Registered after the three modules, so their registrations win where both register a
            // service.
            foreach (var loModule in paModules)
                loBuilder.RegisterModule(loModule);
            loBuilder.Register(c =>
            {
                // cTestDataSources gets a callback that builds the online data source over ptDir
                // from the sources' profile and event async events and a date-time service.
                var loFactory = c.Resolve<cDesktopDataSourceFactory>();
                return new cTestDataSources(loFactory, ptDir, (poSources, poDateTimeService) => loFactory.GetOnlineDataSource(ptDir, ptDir, "test",
                    "http://localhost:1", "Switzerland", poSources.ProfileAsyncEvents, poSources.ProfileAsyncEvents, poSources.EventAsyncEvents, poDateTimeService));
            }).As<iDataSources>().SingleInstance();
            loBuilder.RegisterInstance(loContext.Object);
            loBuilder.RegisterInstance(poApplication.Object);
            // The real clock: the pump test compares the saved bolus times with the current
            // instant.
            loBuilder.RegisterInstance(SystemClock.Instance).As<IClock>();
            return loBuilder;
        }

        /// <summary>
        /// The stand-in driver, listed in the driver list where 009 looks under <paramref name="ptDir"/>, reads a
        /// meter of two readings (returned).
        /// </summary>
        internal static string[] LayStandInMeter(string ptDir)
        {
            // The driver program is built beside the tests and copied into the Device folder,
            // where the driver list names it.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StandInMeter.exe"), Path.Combine(ptDir, "Device", "StandInMeter.exe"));
            // One driver with one meter whose entry starts with 138, the meter number the
            // DownloadData calls below pass.
            File.WriteAllLines(Path.Combine(ptDir, "Device", "cfg", "MeterDriver.ini"), new[] { "[Driver]", "NumDrivers=1", "1=StandInMeter", "[StandInMeter]", "NumMeters=1", "Details=1.0;0;", "1=138;Lifescan;OneTouch Ultra" });
            // Each reading is "date time;type;value", type 1 for both; the meter test expects 112
            // and 164 mg/dL at these local times.
            var laReadings = new[] { "30.04.2024 07:15;1;112", "30.04.2024 12:40;1;164" };
            // The first line is the serial C3X100; StandInMeter reads this file from its ConfigDir
            // when it is given no DataSource.
            File.WriteAllLines(Path.Combine(ptDir, "Device", "cfg", "StandInMeter.readings"), new[] { "C3X100" }.Concat(laReadings));
            return laReadings;
        }

        public void Dispose()
        {
            // Frees the two cache instances before the folder under them is deleted.
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            // Recursive, so the driver files, the store and the temporary files go with it.
            Directory.Delete(msDir, true);
        }

        /// <summary>The UI's answers: the pump by serial, the meter from the list, the new device to the selected patient.</summary>
        private void OnUserAction(cDeviceImportUiActionEventArgs poArgs)
        {
            // Answers the importer's questions as a user would; other action kinds only get the
            // not-cancelled answer at the end.
            switch (poArgs.ActionKind)
            {
                case cDeviceImportUiActionEventArgs.eActionKind.SelectQuarovoPump:
                    // The importer looks for this serial; when the library's pump answers to
                    // another one, the factory returns null.
                    poArgs.DeviceSerialNo = PUMP_SERIAL.ToString();
                    break;
                case cDeviceImportUiActionEventArgs.eActionKind.SelectOtherDeviceTypeForDataImport:
                    // Single throws unless the driver list offers exactly one meter, which
                    // LayStandInMeter and UseAMeterReadFromAFile both write.
                    poArgs.SelectedOtherDeviceType = poArgs.OtherDeviceTypes.Single();
                    break;
                case cDeviceImportUiActionEventArgs.eActionKind.AssignOwner:
                    // The new device gets an id and is stored under the patient before the answer
                    // goes back with that patient selected.
                    poArgs.Device.DeviceId = Guid.NewGuid();
                    moContainer.Resolve<iDeviceService>().AddDevice(poArgs.Device, moPatientId);
                    poArgs.SelectedPatientId = moPatientId;
                    poArgs.Synchron = true;
                    break;
            }
            // Set for every action, including kinds not handled above.
            poArgs.UserCanceledAction = false;
        }

        /// <summary>
        /// cDesktopDeviceImportApi.ExecuteImportProcedure without its dialogs: returns null when the
        /// factory finds no device, else whether the clock needed correcting, the upload and its events saved.
        /// </summary>
        private async Task<Tuple<bool, cDeviceUpload, cEvent[]>> Import(iDeviceImporterFactory poFactory)
        {
            var loDevices = moContainer.Resolve<iDeviceService>();
            var loEvents = moContainer.Resolve<iEventService>();
            loEvents.SetPatient(moPatientId);
            // The upload the importer fills; its Id later becomes the device's last import id.
            var loUpload = new cDeviceUpload(Guid.Empty) { Id = Guid.NewGuid() };
            var loData = new cDeviceImportData { DeviceDataSet = loUpload };
            // OnUserAction answers the importer's questions and the error callback adds each
            // message's content to moMessages.
            var loImporter = await poFactory.GetDeviceImporter(moPatientId, loDevices, moContainer.Resolve<cDateTimeService>(),
                new cGenericTypeCollection<cEventType>(moContainer.Resolve<cManufacturerEventTypes>().GetManufacturerEventTypes()),
                moContainer.Resolve<cEventFactory>(), moContainer.Resolve<iFormatting>(), OnUserAction, e => moMessages.Add(e.Content),
                moContainer.Resolve<IPatientService>(), moContainer.Resolve<IAuditLogService>());
            if (loImporter == null)
            {
                // The not-found test expects this: no importer, nothing read or saved.
                return null;
            }
            // A failed read shows the collected messages as the assertion's text.
            Assert.True(await loImporter.ReadDataFromDeviceAsync(loData, new Mock<iDeviceImportStateNotifier>().Object), string.Join("; ", moMessages));
            // The processor and the device are taken from the importer before Dispose, so they are
            // at hand after it.
            var loProcessor = loImporter.DeviceImportDataProcessor;
            loData.Device = loImporter.Device;
            loImporter.Dispose();

            // The program's analysis with one clock segment; the user takes the suggested times.
            var loCorrector = new cTimeCorrector(loData.PcDateTimeOnReadout, loData.DeviceDateTimeOnReadout);
            foreach (var loEntry in loData.DeviceReadoutEntries)
            {
                // Each entry's time is replaced by its corrected one before processing, so the
                // saved events are at PC time.
                loEntry.EventDateTime = loCorrector.GetCorrection(loEntry.EventDateTime);
            }

            // Runs after the correction, so the events it puts into the upload carry the corrected
            // times.
            loProcessor.ProcessImportData(loData);
            // The device, the upload, then its events and alarms are saved in this order, and
            // AfterImport runs only once all of them are stored.
            loData.Device.LastDeviceImportId = loUpload.Id;
            loDevices.UpdateDevice(loData.Device);
            loDevices.AddDeviceUpload(loUpload);
            loEvents.AddEvents(loUpload.Events, true);
            loEvents.AddEvents(loUpload.Alarms, true);
            loProcessor.AfterImport();
            // Single fails unless the store holds exactly this one upload for the patient; the
            // events are read back from the store, not taken from the upload.
            return Tuple.Create(loCorrector.HasHadMoreThanAllowedTimeDifference, loDevices.GetDeviceUploads(moPatientId).Single(), loEvents.GetEvents(moPatientId));
        }

        private cQuarovoPumpImporterFactory PumpFactory()
        {
            var loSettings = new Mock<iApplicationSettings>();
            // SetupProperty lets the property be set and read back, starting at the BLED112
            // adapter type the factory reads.
            loSettings.SetupProperty(s => s.QuarovoPumpBlueToothConnectionAdapterType, eQuarovoPumpBlueToothAdapterType.BLED112);
            return new cQuarovoPumpImporterFactory(loSettings.Object, moApplication.Object, moMessageService.Object);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(3600, true)]
        public async Task PumpImport_ThroughBLED112_SavesSerialVersionsSettingsAndBolusesAtPcTime(int piClockOffsetSeconds, bool pbCorrected)
        {
            // The offset comes from the case; serial and event count stay as in the constructor.
            standinSetPump(PUMP_SERIAL, piClockOffsetSeconds, 3);
            // Taken before the import, so a bolus one hour before readout is about 60 minutes
            // before this instant.
            var loNow = SystemClock.Instance.GetCurrentInstant();

            var loResult = await Import(PumpFactory());

            Assert.Equal(pbCorrected, loResult.Item1);
            var loUpload = loResult.Item2;
            Assert.Equal(PUMP_SERIAL.ToString(), loUpload.DeviceSerialNumber);
            Assert.Equal(new[] { "V02.01.05", "01.05.00", "01.05.00", "01.05.01" },
                new[] { loUpload.DeviceVersion, loUpload.PumpBaseServiceVersion, loUpload.HistoryServiceVersion, loUpload.SettingsServiceVersion });
            Assert.Equal(25m, loUpload.YpsopumpSettings.BolusAmountCap);
            Assert.Equal(3m, loUpload.YpsopumpSettings.BasalRateCap);
            // Three boluses of 1.00, 1.01 and 1.02 U, one hour apart before the readout, at PC time.
            var laBoluses = loResult.Item3.OfType<cEventBolus>().OrderByDescending(e => e.EventDateTime).ToArray();
            Assert.Equal(new[] { 1.00m, 1.01m, 1.02m }, laBoluses.Select(e => e.AmountOfBolus));
            for (int i = 0; i < 3; i++)
            {
                // Two minutes each way for the time the import takes; for i = 1 the gap must be
                // 118 to 122 minutes.
                Assert.InRange((loNow - laBoluses[i].EventDateTime).TotalMinutes, 60 * (i + 1) - 2, 60 * (i + 1) + 2);
            }
        }

        [Fact]
        public async Task PumpImport_WhenTheSelectedPumpIsNotFound_EndsWithTheNotReachableMessageAndSavesNothing()
        {
            // The pump now answers to another serial than the one OnUserAction selects.
            standinSetPump(PUMP_SERIAL + 1, 0, 3);

            Assert.Null(await Import(PumpFactory()));

            // Exactly one message is shown, the not-reachable one.
            Assert.Equal(new[] { MylifeTranslationDesigner.GetString("Error_PumpNotReachable_ProbablyNotPaired") }, moMessages);
            Assert.Empty(moContainer.Resolve<iDeviceService>().GetDeviceUploads(moPatientId));
        }

        [Fact]
        public async Task MeterImport_ThroughTheStandInDriver_SavesItsReadingsAsBloodGlucoseEvents()
        {
            // The meter importer's factory, over the mocked application whose execution path holds
            // the Device folder.
            var loFactory = new cOtherDeviceImporterFactory(moApplication.Object, moContainer.Resolve<IExecutionContext>(), moContainer.Resolve<iEventService>(), null);

            var loResult = await Import(loFactory);

            // No clock correction is expected for the meter's readings.
            Assert.False(loResult.Item1);
            Assert.Equal("C3X100", loResult.Item2.DeviceSerialNumber);
            Assert.Equal("OneTouch Ultra", loResult.Item2.DeviceName);
            var laBg = loResult.Item3.OfType<cEventBg>().OrderBy(e => e.EventDateTime).ToArray();
            // The mg/dL values are the readings file's third fields.
            Assert.Equal(new[] { 112m, 164m }, laBg.Select(e => e.Value.AsMgDl));
            // Read back in the system zone, the saved times equal the file's local times, 07:15
            // and 12:40.
            var loZone = DateTimeZoneProviders.Bcl.GetSystemDefault();
            Assert.Equal(new[] { new LocalDateTime(2024, 4, 30, 7, 15), new LocalDateTime(2024, 4, 30, 12, 40) },
                laBg.Select(e => e.EventDateTime.InZone(loZone).LocalDateTime));
        }

        [Fact]
        public async Task MeterImport_StoppedBeforeTheReadoutStarts_EndsWithoutError()
        {
            // An importer for the meter, obtained as Import does but never read.
            var loImporter = await new cOtherDeviceImporterFactory(moApplication.Object, moContainer.Resolve<IExecutionContext>(), moContainer.Resolve<iEventService>(), null)
                .GetDeviceImporter(moPatientId, moContainer.Resolve<iDeviceService>(), moContainer.Resolve<cDateTimeService>(),
                new cGenericTypeCollection<cEventType>(moContainer.Resolve<cManufacturerEventTypes>().GetManufacturerEventTypes()),
                moContainer.Resolve<cEventFactory>(), moContainer.Resolve<iFormatting>(), OnUserAction, e => moMessages.Add(e.Content),
                moContainer.Resolve<IPatientService>(), moContainer.Resolve<IAuditLogService>());

            // The waiting screen's cancel, pressed before the readout has begun.
            loImporter.StopImportProcedure();
            // The test passes if neither the stop nor Dispose throws.
            loImporter.Dispose();
        }

        /// <summary>The driver list LayStandInMeter lays, read as the meter importer's factory reads it.</summary>
        private cDeviceImportDorbetia NewDorbetia() => new cDeviceImportDorbetia(moApplication.Object, moContainer.Resolve<IExecutionContext>(), Path.Combine(msDir, "ApplicationAlive"),
            Path.Combine(msDir, "Device", "cfg", "MeterDriver.ini"), Path.Combine(msDir, "Device"));

        /// <summary>The program's window is closed while the driver runs, which keeps its alive file (the second temporary file) there.</summary>
        private void StopTheImportWhileTheDriverRuns()
        {
            // Temporary names in the order DownloadData asks for them; the callback below relies
            // on a second one existing before the first DoEvents.
            var laTempFiles = new List<string>();
            moApplication.Setup(a => a.GetTempFileNameWithAutoDeletion(It.IsAny<bool>())).Returns(() =>
            {
                laTempFiles.Add(Path.Combine(msDir, Guid.NewGuid().ToString("N")));
                return laTempFiles.Last();
            });
            // On every DoEvents during the wait: request the stop, then write the alive file
            // again, since the driver deletes its own when it ends.
            moApplication.Setup(a => a.DoEvents()).Callback(() =>
            {
                cDeviceImportDorbetia.StopDeviceImport();
                File.WriteAllText(laTempFiles[1], "alive");
            });
        }

        /// <summary>A meter read from a file (connection type 2): without a given file, the driver first lets the user choose it.</summary>
        private void UseAMeterReadFromAFile()
        {
            // The meter entry gets 2 after fourteen more separators: 138 is field 0, the two names
            // fields 1 and 2, empty fields 3 to 15, and 2 field 16.
            File.WriteAllLines(Path.Combine(msDir, "Device", "cfg", "MeterDriver.ini"), new[] { "[Driver]", "NumDrivers=1", "1=StandInMeter", "[StandInMeter]", "NumMeters=1", "Details=1.0;0;",
                "1=138;Lifescan;OneTouch Ultra" + new string(';', 14) + "2" });
        }

        [Fact]
        public void MeterImport_StoppedWhileTheDriverRuns_EndsWithoutData()
        {
            StopTheImportWhileTheDriverRuns();

            // Stopped, DownloadData returns false and hands back an empty data list.
            Assert.False(NewDorbetia().DownloadData(0, 138, false, 0, null, out _, out _, out var laData, out _, out _));
            Assert.Empty(laData);
        }

        [Fact]
        public void MeterImport_FromAChosenFileTheDriverCannotRead_EndsWithTheDriversError()
        {
            UseAMeterReadFromAFile();
            // Without the readings file the driver ends with "Cannot read" and the file's path as
            // its Error, and Success=1.
            File.Delete(Path.Combine(msDir, "Device", "cfg", "StandInMeter.readings"));

            // Assert.Throws wants exactly Exception, not a derived type, carrying the driver's
            // error text.
            var loError = Assert.Throws<Exception>(() => NewDorbetia().DownloadData(0, 138, false, 0, null, out _, out _, out _, out _, out _));

            Assert.Contains("Cannot read", loError.Message);
        }

        [Fact]
        public void MeterImport_OfAGivenFileAfterAStoppedFileSelection_ReadsThatFile()
        {
            UseAMeterReadFromAFile();
            string ltFile = Path.Combine(msDir, "Export.readings");
            // A second meter export: serial F2Y200 and one reading of 98.
            File.WriteAllLines(ltFile, new[] { "F2Y200", "02.05.2024 08:05;1;98" });
            // The program's window is closed while the driver shows its file selection.
            StopTheImportWhileTheDriverRuns();
            var loDorbetia = NewDorbetia();
            // The first call is stopped during the file selection and returns false.
            Assert.False(loDorbetia.DownloadData(0, 138, false, 0, null, out _, out _, out _, out _, out _));
            // DoEvents no longer stops, so the second call on the same instance runs to the end.
            moApplication.Setup(a => a.DoEvents());

            // Given the file, the driver gets it as its DataSource and reads it instead of
            // StandInMeter.readings.
            Assert.True(loDorbetia.DownloadData(0, 138, false, 0, ltFile, out var ltSerial, out _, out var laData, out _, out _));

            Assert.Equal("F2Y200", ltSerial);
            Assert.Equal(new[] { "98" }, laData.Select(d => d.Value));
        }

        [Fact]
        public void MeterImport_OfAGivenFileInAUserFolderWithAnUmlautAndASpace_ReadsThatFile()
        {
            // A folder name with an umlaut and a space; the driver and the importer both use the
            // system's default encoding for the files they share.
            string ltFile = Path.Combine(msDir, "Jürgen Muster", "Export.readings");
            Directory.CreateDirectory(Path.GetDirectoryName(ltFile));
            File.WriteAllLines(ltFile, new[] { "F2Y200", "02.05.2024 08:05;1;98" });
            // The driver's files are in the user's temporary folder.
            moApplication.Setup(a => a.GetTempFileNameWithAutoDeletion(It.IsAny<bool>())).Returns(() => Path.Combine(Path.GetDirectoryName(ltFile), Guid.NewGuid().ToString("N")));

            Assert.True(NewDorbetia().DownloadData(0, 138, false, 0, ltFile, out var ltSerial, out _, out var laData, out _, out _));

            Assert.Equal("F2Y200", ltSerial);
            Assert.Equal(new[] { "98" }, laData.Select(d => d.Value));
        }

        [Fact]
        public void PumpImport_CartridgeChangeOfAQuarovoPump15_GivesTheSamePrimingAmountOnEveryRead()
        {
            // A QuarovoPump15 cartridge change built directly, with the container's date-time
            // service, formatting and event types.
            var loEntry = new cQuarovoPumpImportEntry(eQuarovoPumpVersion.QuarovoPump15, cCommonContants.eQuarovoPumpEventType.CartridgeChange,
                SystemClock.Instance.GetCurrentInstant(), 250m, 100m, 0m, 1, moContainer.Resolve<cDateTimeService>(), moContainer.Resolve<iFormatting>(),
                new cGenericTypeCollection<cEventType>(moContainer.Resolve<cManufacturerEventTypes>().GetManufacturerEventTypes()));

            // The entry's value and the processor's manual check each read it.
            Assert.Equal(Data.TypeConverters.EventValuesCodec.cPrimingEventCodec.Encode(2.5m, 1), loEntry.GetEntryDataValue().InformationFromDevice);
            Assert.Equal(Data.TypeConverters.EventValuesCodec.cPrimingEventCodec.Encode(2.5m, 1), loEntry.GetEntryDataValue().InformationFromDevice);
        }

        [Fact]
        public void PumpImport_ReadingSystemEntries_HasAStepLabelForTheReadoutErrorMessage()
        {
            // A failed pump call names the current step, the system entries among them.
            Assert.Equal("Reading system entries", eDeviceReadoutStep.ReadSystemEntries.GetTranslation());
        }

        [Fact]
        public void PumpImport_TemporaryRateEndedHoursBeforeTheReadout_GivesItsEndBeforeTheFollowingHourlyRates()
        {
            var loDateTimeService = moContainer.Resolve<cDateTimeService>();
            var loEventTypes = new cGenericTypeCollection<cEventType>(moContainer.Resolve<cManufacturerEventTypes>().GetManufacturerEventTypes());
            // Local times on the readout day, turned into instants in the context's zone.
            Instant At(int piHour, int piMinute) => loDateTimeService.ConvertToInstant(new LocalDateTime(2024, 4, 30, piHour, piMinute));
            // Program A: 1 U/h until 10:00, then 2 U/h.
            var loProgram = new cBasalProgram { BasalProgramName = cQuarovoPumpImportEntry.BASAL_PROGRAM_A };
            // 24 hourly entries: hours 0 to 9 at 1 U/h, hours 10 to 23 at 2 U/h.
            for (int liHour = 0; liHour < 24; liHour++)
            {
                loProgram.AddBasalProgramEntry(new cBasalProgramEntry(liHour, 0, liHour < 10 ? 1m : 2m));
            }
            var loUpload = new cDeviceUpload(Guid.NewGuid()) { PatientId = moPatientId, ActiveBasalProgramName = cQuarovoPumpImportEntry.BASAL_PROGRAM_A };
            loUpload.BasalPrograms.Add(loProgram);
            // Fills the pump settings for this version before processing.
            loUpload.InitializeYpsopumpSettingsByVersion(eQuarovoPumpVersion.QuarovoPump15);
            // The readout is at 12:30, three hours after the temporary rate ended and past the
            // 10:00 change.
            var loData = new cDeviceImportData { DeviceDataSet = loUpload, Device = new cDevice { Version = "V02.01.05" }, DeviceDateTimeOnReadout = At(12, 30) };
            // The pump is switched on at 07:00; a 50 % temporary rate runs from 08:00 for 90 minutes.
            loData.LoadImportEntries(new[]
            {
                new cQuarovoPumpImportEntry(eQuarovoPumpVersion.QuarovoPump15, cCommonContants.eQuarovoPumpEventType.PumpStop_2, At(7, 0), cQuarovoPumpImportEntry.DELIVERY_STATUS_ACTIVE, 0m, 0m, 1, loDateTimeService, moContainer.Resolve<iFormatting>(), loEventTypes),
                new cQuarovoPumpImportEntry(eQuarovoPumpVersion.QuarovoPump15, cCommonContants.eQuarovoPumpEventType.TempBasalStart, At(8, 0), 50m, 90m, 0m, 2, loDateTimeService, moContainer.Resolve<iFormatting>(), loEventTypes)
            });

            // The processor alone, without an importer or a clock correction.
            new cQuarovoPumpDataProcessor(moContainer.Resolve<cEventFactory>(), loDateTimeService).ProcessImportData(loData);

            var laRates = loUpload.Events.OfType<cEventBasalRate>().ToArray();
            // Traced: at 07:00 the program's 1 U/h on switch-on, at 08:00 50 % of it, 0.5, at
            // 08:00 plus 90 minutes, 09:30, the end and back to 1, then at 10:00 the program's 2
            // U/h; the 09:30 end comes before the 10:00 rate.
            Assert.Equal(new[] { At(7, 0), At(8, 0), At(9, 30), At(10, 0) }, laRates.Select(e => e.EventDateTime));
            Assert.Equal(new[] { 1m, 0.5m, 1m, 2m }, laRates.Select(e => e.BasalRate));
        }
    }
}
