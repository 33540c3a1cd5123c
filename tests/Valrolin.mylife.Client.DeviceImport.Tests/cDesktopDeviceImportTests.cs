/*
 * Device import tests build their container with cDeviceImportTests.NewContainerBuilder plus
 * cDesktopModule, and each test starts with a patient stored in the data source and selected. The
 * dialog mock's not-mapped dialog assigns any new device to that patient, and each test scripts
 * the passkey and correction prompts on the message mock, so imports run without a user. The tests
 * read out the meter laid by LayStandInMeter and the pump set up by standinSetPump. They check the
 * readings stored for the patient, how often the passkey is asked for, and that a wrong passkey
 * stores nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using Moq;
using NodaTime;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
using Valrolin.mylife.Client.DesktopUI;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.Handles;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Xunit;

namespace Valrolin.mylife.Client.DeviceImport.Tests
{
    /// <summary>
    /// Imports as the desktop program starts them: 018's cDesktopModule joins the import service, the import API
    /// and the program's settings (whose file never stored an adapter type); the user's answers come from
    /// message- and dialog-service doubles, the devices are the stand-ins.
    /// </summary>
    public class cDesktopDeviceImportTests : IDisposable
    {
        /// <summary>
        /// A random folder holds the store; Dispose deletes it with everything the imports wrote.
        /// </summary>
        private readonly string mtDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly Guid moPatientId = Guid.NewGuid();
        private readonly Mock<iMessageService> moMessageService = new Mock<iMessageService>();
        private readonly Mock<iDialogService> moDialogService = new Mock<iDialogService>();
        private readonly IContainer moContainer;

        public cDesktopDeviceImportTests()
        {
            // Created before the builder because NewContainerBuilder takes it; its dialog service
            // is set up afterwards, which still holds because Moq setups apply to later calls.
            var loApplication = new Mock<iApplicationService>();
            // 005's own module scans WPF types: its services come through cDesktopModule.
            var loBuilder = cDeviceImportTests.NewContainerBuilder(mtDir, loApplication, new cDesktopModule());
            loApplication.Setup(a => a.GetDialogService()).Returns(moDialogService.Object);
            // The new device is given to the patient, as DeviceNotMapped's assign button does.
            moDialogService.Setup(d => d.ShowDeviceNotMapped(It.IsAny<cDevice>(), It.IsAny<iFormatting>(), It.IsAny<iDeviceService>(), It.IsAny<iMessageService>(),
                It.IsAny<object>(), It.IsAny<IExecutionContext>(), It.IsAny<cLanguageService>())).Returns<cDevice, object, iDeviceService, object, object, object, object>((d, f, s, m, p, c, l) =>
                {
                    // The device is stored for the patient through the device service the import
                    // passes in, so later lookups find it mapped.
                    s.AddDevice(d, moPatientId);
                    // Both fields of the result carry the test patient's ID.
                    return new sDeviceNotMappedResult(moPatientId, moPatientId);
                });
            // A single instance, so everything resolved from the container shares one notifier.
            loBuilder.RegisterType<cCurrentPatientChangeNotifier>().AsSelf().AsImplementedInterfaces().SingleInstance();
            loBuilder.RegisterInstance(moMessageService.Object);
            // A bare Moq mock: its members return defaults and it raises no events unless a test
            // raises them.
            loBuilder.RegisterInstance(Mock.Of<iUISynchService>());
            moContainer = loBuilder.Build();
            // Set after Build because the locator wraps the finished container; code resolving
            // through ServiceLocator then gets these same registrations.
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(moContainer));
            // The patient is written straight into the data source and then selected, so imports
            // have an active patient to attach devices and readings to.
            moContainer.Resolve<iDataSources>().GetPatientDataSource().AddPatient(new cPatientDTO { Id = moPatientId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new DateTime(1980, 5, 17) });
            moContainer.Resolve<iUIPatientService>().SelectPatientByID(moPatientId);
        }

        public void Dispose()
        {
            // The cached singletons are disposed along with the folder, so the next test's
            // container does not find this test's data in them.
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            Directory.Delete(mtDir, true);
        }

        private void AnswerPasskey(string ptPasskey)
        {
            bool lbNo = false;
            // Moq captures out values when the setup is made, so every call to the dialog yields
            // this passkey and false for both flags.
            moMessageService.Setup(m => m.ShowBluetoothPasskeyDialog(out ptPasskey, out lbNo, out lbNo, It.IsAny<cCallbackWaitHandle<int>>()));
        }

        /// <summary>
        /// Reads through the event service at call time, so each call sees what the import has
        /// stored so far.
        /// </summary>
        private cEvent[] StoredEvents() => moContainer.Resolve<iEventService>().GetEvents(moPatientId).ToArray();

        [Fact]
        public async Task MeterImport_OnAFreshInstall_CreatesTheImportServiceAndStoresTheReadings()
        {
            cDeviceImportTests.LayStandInMeter(mtDir);
            var loImport = moContainer.Resolve<iUIDeviceImportService>();

            // Single requires exactly one meter to be found.
            await loImport.ReadOutBGMeter((await loImport.GetAllBGMeter()).Single());

            // Ordered by time, the stored readings must be exactly these two mg/dL values.
            Assert.Equal(new[] { 112m, 164m }, StoredEvents().OfType<cEventBg>().OrderBy(e => e.EventDateTime).Select(e => e.Value.AsMgDl));
        }

        [Fact]
        public async Task PumpImport_TwoHoursAhead_PairsWithThePasskeyAndStoresTheTimesAcceptedInTheCorrectionWindow()
        {
            // The 7200 seconds match the two hours ahead in the test name, and the 3 matches the
            // three boluses checked below.
            cDeviceImportTests.standinSetPump(cDeviceImportTests.PUMP_SERIAL, 7200, 3);
            AnswerPasskey("123456");
            // The user presses Import in the correction window.
            moMessageService.Setup(m => m.ShowDeviceImportValueCorrection(It.IsAny<object>())).Returns<object>(poViewModel =>
            {
                var loViewModel = (cDeviceImportValueCorrection)poViewModel;
                var lbImport = false;
                // The mock returns true only if ImportDataCommand calls ImportRequestedAction.
                loViewModel.ImportRequestedAction = () => lbImport = true;
                loViewModel.ImportDataCommand.Execute(null);
                return lbImport;
            });
            // Taken before the import, so the hour offsets below are measured against a clock
            // reading close to the import.
            var loNow = SystemClock.Instance.GetCurrentInstant();

            await moContainer.Resolve<iUIDeviceImportService>().ReadOutQuarovoPump(new cQuarovoPumpModel(cDeviceImportTests.PUMP_SERIAL), false);

            // Asked once: the second connection of the import finds the pump paired.
            moMessageService.Verify(m => m.ShowBluetoothPasskeyDialog(out It.Ref<string>.IsAny, out It.Ref<bool>.IsAny, out It.Ref<bool>.IsAny, It.IsAny<cCallbackWaitHandle<int>>()), Times.Once);
            // The pump's boluses lie 1, 2 and 3 h before its clock, which is 2 h ahead: stored 1, 2 and 3 h before the PC's.
            var laHoursBefore = StoredEvents().OfType<cEventBolus>().Select(e => Math.Round((loNow - e.EventDateTime).TotalHours, 1)).OrderBy(h => h);
            // Rounding to one decimal absorbs the time the import itself takes.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, laHoursBefore);
        }

        [Fact]
        public async Task PumpImport_WithAWrongPasskey_EndsInThePasskeyErrorAndStoresNothing()
        {
            // A clock offset of 0, so only the passkey decides the outcome.
            cDeviceImportTests.standinSetPump(cDeviceImportTests.PUMP_SERIAL, 0, 3);
            // A different passkey from the one the pairing test gives, so pairing must fail.
            AnswerPasskey("111111");

            await moContainer.Resolve<iUIDeviceImportService>().ReadOutQuarovoPump(new cQuarovoPumpModel(cDeviceImportTests.PUMP_SERIAL), false);

            // The error dialog must appear exactly once, with the passkey-invalid text and as an
            // error.
            moDialogService.Verify(d => d.ShowDialog(It.IsAny<string>(), MylifeTranslation.Error_BluetoothPasskeyInvalid, true, TypeOfMessage.Error, null), Times.Once);
            // Neither events nor an upload record may remain after the failed pairing.
            Assert.Empty(StoredEvents());
            Assert.Empty(moContainer.Resolve<iDeviceService>().GetDeviceUploads(moPatientId));
        }
    }
}
