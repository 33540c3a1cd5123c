/*
 * Each test gets a new instance with its own temporary folder and default preferences. The
 * preferences use the dd.mm.yy dot date format and keep the patient store in that folder. An
 * Autofac container is built from the program's service modules plus the classes under test as
 * singletons, with the execution context, application service, messages, online service and data
 * sources mocked or pointed at the folder. Dispose tears down the container, the static caches and
 * the folder. The tests here cover the anonymous CSV export, refusing a meter readout during a
 * sync, and the logbook range of the PDF report data.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.UIServices.DeviceImportService;
using Valrolin.mylife.Client.DeviceImport.Models;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Tests;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.CommonUI.Tests
{
    /// <summary>
    /// 005's view models and UI services as the program's container wires them (the services modules and
    /// 005's types as singletons) over a local store in a temporary folder; what 018 brings (dialogs, chart
    /// export, application folders) is mocked.
    /// </summary>
    public partial class cCommonUITests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so tests never share a store.
        /// </summary>
        private readonly string mtDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly cUserPreferences moPreferences;
        private readonly Mock<iMessageService> moMessages = new Mock<iMessageService>();
        private readonly Mock<IOnlineService> moOnline = new Mock<IOnlineService>();
        private readonly IContainer moContainer;

        public cCommonUITests()
        {
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            // The manuals folder the language service lists is laid beside the program (018) only.
            Directory.CreateDirectory(Path.Combine(cLanguageService.LOCAL_APPLICATION_DATA_PATH, cLanguageService.MANUALS_FOLDER));
            Directory.CreateDirectory(mtDir);
            // One preferences object, which every container built by NewContainer returns through
            // its mocked context.
            moPreferences = cManufacturerDefaults.GetDefaultPreferences();
            moPreferences.DateFormat = Services.Formatting.cDateFormatDDMMYYDot.FormatName;
            moPreferences.PatientPreferencesPath = mtDir;
            moContainer = NewContainer();
        }

        /// <summary>The container over the test's store; a second one reads back what the first saved.</summary>
        private IContainer NewContainer()
        {
            var loContext = new Mock<IExecutionContext>();
            // The lambda reads the field at each call, so a later change to moPreferences is seen.
            loContext.Setup(loC => loC.GetUserPreferences()).Returns(() => moPreferences);
            loContext.Setup(loC => loC.ExecutionContextDateTimeZone).Returns(DateTimeZone.Utc);
            var loApplication = new Mock<iApplicationService>();
            loApplication.Setup(loA => loA.GetCurrentUserApplicationDataPath()).Returns(mtDir);
            loApplication.Setup(loA => loA.GetPlatform()).Returns(ePlatform.Desktop);
            loApplication.Setup(loA => loA.GetCurrentUserIconDirectory()).Returns(Path.Combine(mtDir, "icons"));

            var loBuilder = cServicesContainerTests.NewBuilderWithProgramModules();
            // cClientCommonUiModule scans 005's whole assembly, which loads WPF types: the classes under test are
            // registered as it registers them, singletons with their interfaces.
            loBuilder.RegisterTypes(typeof(cExportAnonymousCSV), typeof(Models.cCurrentPatientChangeNotifier), typeof(cPDFReportDataColector),
                typeof(cUIPatientService), typeof(cUIFilterSelectorService), typeof(cUIDateSelectionService), typeof(cUIChartAndStatisticsDataService),
                typeof(ViewModels.Pages.cPatientPage), typeof(cOnlineServiceWrapper), typeof(ViewModels.Pages.cTrendReportPage)).AsSelf().AsImplementedInterfaces().SingleInstance();
            // These instances are registered after the program modules; with Autofac's default the
            // last registration wins, so they override any registration the modules made for the
            // same services.
            loBuilder.RegisterInstance(loContext.Object).As<IExecutionContext>();
            loBuilder.RegisterInstance(loApplication.Object).As<iApplicationService>();
            loBuilder.RegisterInstance(moMessages.Object).As<iMessageService>();
            loBuilder.RegisterInstance(Mock.Of<iSVGExport>()).As<iSVGExport>();
            loBuilder.RegisterInstance(Mock.Of<iUISynchService>()).As<iUISynchService>();
            loBuilder.RegisterInstance(Mock.Of<iUIDeviceImportService>()).As<iUIDeviceImportService>();
            loBuilder.RegisterInstance(moOnline.Object).As<IOnlineService>();
            // The local data sources live in the test folder, and the online source is a mock
            // whose GetDeviceTypes returns an empty array.
            loBuilder.Register(loC => new cTestDataSources(loC.Resolve<cDesktopDataSourceFactory>(), mtDir,
                // No cloud here: nothing under test syncs; device types are none.
                (poSources, poDateTimeService) => Mock.Of<IOnlineDataSource>(loO => loO.GetDeviceTypes() == new Data.Entities.cDeviceTypeDTO[0]))).As<iDataSources>().SingleInstance();
            return loBuilder.Build();
        }

        public void Dispose()
        {
            // The container is disposed first, then the static cache instances, so the next test
            // does not start with caches filled from this test's store, and last the folder
            // itself.
            moContainer.Dispose();
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            Directory.Delete(mtDir, true);
        }

        /// <summary>A patient with a glucose reading and a bolus with a note, dated at the given times.</summary>
        private cPatient AddPatientWithEvents(params Instant[] paTimes)
        {
            // The stored patient returned by AddPatient is used, and SetPatient must come before
            // AddEvents so the events are added for that patient.
            cPatient loPatient = moContainer.Resolve<IPatientService>().AddPatient(new cPatient { Id = Guid.NewGuid(), FirstName = "Anna", LastName = "Muster", DateOfBirth = new LocalDate(1980, 5, 17) });
            var loEvents = moContainer.Resolve<iEventService>();
            loEvents.SetPatient(loPatient.Id);
            // Each given time becomes one 120 mg/dL glucose reading with the note "after lunch".
            loEvents.AddEvents(paTimes.Select(ldtTime => new cEventBg
            {
                EventId = Guid.NewGuid(), PatientId = loPatient.Id, EventTypeId = cManufacturerEventTypes.BloodGlucoseMeasurementId,
                Value = sBloodGlucose.FromMgDl(120), EventDateTime = ldtTime, UserComment = "after lunch"
            }).ToArray<cEvent>(), true);
            return loPatient;
        }

        [Fact]
        public void AnonymousCsvExportWritesLogbookAndSettingsWithoutThePatientsName()
        {
            // One reading three days before now, whose note must reach the logbook file.
            cPatient loPatient = AddPatientWithEvents(SystemClock.Instance.GetCurrentInstant() - Duration.FromDays(3));

            moContainer.Resolve<cExportAnonymousCSV>().CreateCSVFiles(loPatient.Id, "anon", false, "1.0");

            // Sorting by path puts the Logbook file before the Settings file.
            string[] laFiles = Directory.GetFiles(Path.Combine(mtDir, "Export")).OrderBy(ltF => ltF).ToArray();
            // Only the prefix is compared: 13 characters for "anon_Logbook_" and 14 for
            // "anon_Settings_", since the rest of each file name varies.
            Assert.Equal(new[] { "anon_Logbook_", "anon_Settings_" }, laFiles.Select(ltF => Path.GetFileName(ltF).Substring(0, ltF.Contains("Logbook") ? 13 : 14)));
            string ltLogbook = File.ReadAllText(laFiles[0]);
            Assert.Contains("after lunch", ltLogbook);
            // Neither file may contain the patient's first or last name.
            Assert.DoesNotContain(laFiles.Select(File.ReadAllText), ltText => ltText.Contains("Anna") || ltText.Contains("Muster"));
        }
    
        [Fact]
        public async System.Threading.Tasks.Task MeterReadoutIsRefusedWhileASyncRuns()
        {
            var loSync = new Mock<iUISynchService>();
            var loImportApi = new Mock<iDeviceImportAPI>();
            // The service is built by hand with a mocked sync service; the dependencies passed as
            // null are not reached on the refused path.
            var loImport = new cUIDeviceImportService(loImportApi.Object, Mock.Of<iUIPatientService>(), moMessages.Object, null, null, null,
                Mock.Of<iDeviceImportStateNotifier>(), Mock.Of<iApplicationService>(), Mock.Of<iApplicationSettings>(), null, loSync.Object);

            // Raising PatientSyncCompleted with IsSynchronizing marks a sync as running before the
            // readout is asked for; Successful is raised only after it.
            loSync.Raise(loS => loS.PatientSyncCompleted += null, eCloudSyncState.IsSynchronizing);
            await loImport.ReadOutBGMeter(new cBGDeviceModel());
            loSync.Raise(loS => loS.PatientSyncCompleted += null, eCloudSyncState.Successful);

            // The sync-running message must be shown exactly once, and the import procedure must
            // never be executed.
            moMessages.Verify(loM => loM.DisplayMessage(It.IsAny<string>(), MylifeTranslationDesigner.GetString("Err_SyncIsRunning"), TypeOfMessage.None, false), Times.Once);
            loImportApi.Verify(loA => loA.ExecuteImportProcedure(It.IsAny<Guid>(), It.IsAny<eImportKind>(), null), Times.Never);
        }

        [Fact]
        public async System.Threading.Tasks.Task PdfReportDataHoldsTheLogbookOfTheChosenRange()
        {
            // Three readings: two in March and one in May, outside the range chosen below.
            cPatient loPatient = AddPatientWithEvents(Instant.FromUtc(2024, 3, 4, 8, 0), Instant.FromUtc(2024, 3, 20, 8, 0), Instant.FromUtc(2024, 5, 2, 8, 0));
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(loPatient.Id);
            var loRange = new SelectedDateServiceModel { DateFrom = new DateTime(2024, 3, 1), DateTo = new DateTime(2024, 3, 31) };

            // Manual and device glucose entries are both shown for the whole day, so only the date
            // range limits the logbook.
            var loData = await moContainer.Resolve<cPDFReportDataColector>().PreparePDFData(loRange, null, new cFilterSettings { ShowManualGlucoseEntries = true, ShowDeviceGlucoseEntries = true, AllDay = true },
                loPatient, true, new[] { PDFReport.eReportType.PDF }, null, PDFReport.Model.ePDFReportPage.LogbookPage);

            // 1 to 31 March holds the readings of 4 and 20 March; the one of 2 May is left out,
            // which gives 2.
            Assert.Equal(2, loData.AllChronologicalLogbookEvents.Count);
        }
    }
}
