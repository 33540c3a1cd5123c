/*
 * Drives the uploader in the test process. Each test gets a new instance with a local cloud on a
 * free loopback port, holding one account with two patients, and ServerURL in the user defaults
 * points at that cloud. The console is redirected into a synchronized writer, because alerts are
 * checked from the console text. Helpers invoke action methods and read outlets by reflection,
 * wait for newly opened sheets, and poll the console for an alert's text. The static constructor
 * runs once before any instance and fixes the language data folder and HOME for the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using MacUploader;
using MacUploader.Encryption;
using MobileCloudStandIn;
using Newtonsoft.Json;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.Entities;
using Xunit;

namespace MacUploader.Tests
{
    /// <summary>
    /// Drives the uploader through the Xamarin.Mac stand-in as the user would, against the stand-in
    /// cloud on a free loopback port named in the user defaults.
    /// </summary>
    [Collection("MacUploader")]
    public class cMacUploaderTests : IDisposable
    {
        /// <summary>
        /// The login and password registered in the cloud by the constructor; Login stores them as
        /// the uploader's settings.
        /// </summary>
        private const string LOGIN = "anna@example.com";
        private const string PASSWORD = "pw-1";
        // The stand-in pump of stubs/PumpMeterNative.
        private const int PUMP_SERIAL = 10001234;
        private const string PUMP_PASSKEY = "123456";
        /// <summary>
        /// Captured when the instance is created, so Dispose can put back the console writer the
        /// test runner had.
        /// </summary>
        private readonly TextWriter moConsoleBefore = Console.Out;
        private readonly StringWriter moConsole = new StringWriter();
        private readonly TextWriter moConsoleOut;
        private readonly cMobileCloudStandIn moCloud;
        /// <summary>
        /// The patient ids AddAccount returns: index 0 is the patient the first import test
        /// registers the pump to, and index 1 is the one chosen in the assign sheet.
        /// </summary>
        private readonly Guid[] maPatients;

        static cMacUploaderTests()
        {
            // The texts and the manuals folder come from the test output, not the user's own folder.
            Valrolin.mylife.Core.AppLanguage.cLanguageService.LOCAL_APPLICATION_DATA_PATH = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            // The Docs folder is created under the language data path before any test runs.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Valrolin.mylife.Core.AppLanguage.cLanguageService.LOCAL_APPLICATION_DATA_PATH, "Docs"));
            // The user defaults file goes to a home folder of the tests' own.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
        }

        public cMacUploaderTests()
        {
            // A free port is found by binding port 0 and stopping the listener, so the cloud
            // created next can take that port.
            var loListener = new TcpListener(IPAddress.Loopback, 0);
            loListener.Start();
            int liPort = ((IPEndPoint)loListener.LocalEndpoint).Port;
            loListener.Stop();
            moCloud = new cMobileCloudStandIn(liPort);
            maPatients = moCloud.AddAccount(LOGIN, PASSWORD, "Anna Berg", "Ben Berg");
            NSUserDefaults.StandardUserDefaults.SetValueForKey(new NSString(moCloud.RootUrl), new NSString("ServerURL"));
            moConsoleOut = TextWriter.Synchronized(moConsole);
            // From here on everything the uploader writes to the console, including alerts, lands
            // in moConsole.
            Console.SetOut(moConsoleOut);
        }

        public void Dispose()
        {
            Console.SetOut(moConsoleBefore);
            moCloud.Dispose();
        }

        /// <summary>
        /// Finds the first instance method whose Action attribute has this selector and invokes it
        /// with the controller as sender, as a button press would; First throws if no method
        /// matches.
        /// </summary>
        private static void Send(NSObject poController, string ptSelector)
        {
            poController.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == ptSelector)
                .Invoke(poController, new object[] { poController });
        }

        /// <summary>
        /// Reads an outlet property by name, including non-public ones, and casts it to T.
        /// </summary>
        private static T Outlet<T>(NSObject poController, string ptName)
        {
            return (T)poController.GetType().GetProperty(ptName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(poController);
        }

        /// <summary>
        /// Stores the login and the given password as settings, then resolves the server URL for
        /// the login; a wrong password is not rejected here but when the passkey is submitted.
        /// </summary>
        private static async Task Login(string ptPassword)
        {
            cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Login, LOGIN);
            cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Password, ptPassword);
            await cSyncServices.Instance.InitializeServerURL(LOGIN);
        }

        [Fact]
        public void SaveAccount_StoresLoginAndPasswordEncrypted()
        {
            // Running the application opens the main window, and the last window's content
            // controller is taken as the main view.
            NSApplication.Main(new string[0]);
            var loMain = (ViewController)NSApplication.SharedApplication.Windows.Last().ContentViewController;
            Outlet<NSTextField>(loMain, "txtLogin").StringValue = LOGIN;
            Outlet<NSSecureTextField>(loMain, "txtPwdSecure").StringValue = PASSWORD;

            Send(loMain, "cmdSaveAction:");

            // The login is stored under this key in the user defaults; it must differ from the
            // plain login and decrypt back to it.
            var ltStored = NSUserDefaults.StandardUserDefaults.StringForKey("DataUploader2531987712");
            Assert.NotEqual(LOGIN, ltStored);
            Assert.Equal(LOGIN, StringCipher.Decrypt(ltStored));
            Assert.Equal(PASSWORD, cSettings.Instance.GetSettings(cSettings.eSettingsKey.Password));
            // After saving, the register link is expected to be hidden.
            Assert.True(Outlet<NSTextField>(loMain, "lblRegisterLink").Hidden);
        }


        /// <summary>
        /// As the user: Import on the main view, the stand-in pump found after the fixed 20 s
        /// discovery, Import on the device chooser, the pump's passkey entered.
        /// </summary>
        private NSViewController ConnectPumpWithPasskey(string ptPasskey)
        {
            NSApplication.Main(new string[0]);
            var loMain = (ViewController)NSApplication.SharedApplication.Windows.Last().ContentViewController;
            // The 60 s limit covers the fixed 20 s discovery before the device chooser opens.
            var loChooser = Sheet<DeviceChooserController>(() => Send(loMain, "cmdQuarovoPumpImportAction:"), 60);
            var loEncryption = Sheet<EncryptionController>(() => Send(loChooser, "cmdImportAction:"), 20);
            Outlet<NSTextField>(loEncryption, "txtKeyInput").StringValue = ptPasskey;
            return loEncryption;
        }

        /// <summary>
        /// Does what the user does and waits for the sheet of type T it opens.
        /// </summary>
        private static T Sheet<T>(Action poUserAction, int piSeconds) where T : NSViewController
        {
            // A snapshot of the open windows, so only windows opened by the action count and an
            // earlier sheet of the same type is not returned.
            var laBefore = NSApplication.SharedApplication.Windows;
            poUserAction();
            var loEnd = DateTime.Now.AddSeconds(piSeconds);
            while (DateTime.Now < loEnd)
            {
                // Takes the newest window's controller of type T among the windows not in the
                // snapshot, polling every 50 ms until the deadline and then throwing a
                // TimeoutException that names the type.
                var loSheet = NSApplication.SharedApplication.Windows.Except(laBefore).Select(w => w.ContentViewController).OfType<T>().LastOrDefault();
                if (loSheet != null)
                    return loSheet;
                Thread.Sleep(50);
            }
            throw new TimeoutException("no " + typeof(T).Name + " sheet");
        }

        /// <summary>
        /// Does what the user does and waits for the alert with this text (the stand-in writes alerts to the console).
        /// </summary>
        private void Alert(Action poUserAction, string ptText)
        {
            // Waits up to 30 s for a console line ending in ": " plus the text; the
            // Assert.Contains after the loop makes a timeout fail the test.
            poUserAction();
            var loEnd = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < loEnd && !ConsoleText().Contains(": " + ptText + Environment.NewLine))
                Thread.Sleep(50);
            Assert.Contains(": " + ptText + Environment.NewLine, ConsoleText());
        }

        private string ConsoleText()
        {
            // The synchronized writer locks itself while it writes.
            lock (moConsoleOut) { return moConsole.ToString(); }
        }

        [Fact]
        public async Task PumpImport_ForThePatientOfThePump_UploadsThePumpData()
        {
            // The patient list is refreshed and the pump's serial is registered as device type 1
            // for patient 0, so the import should find its patient without asking.
            await Login(PASSWORD);
            await cUIPatientService.Instance.UpdatePatientList();
            var loDevice = new cDeviceDTO { DeviceId = Guid.NewGuid(), PatientId = maPatients[0], DeviceTypeId = 1, SerialNumber = PUMP_SERIAL.ToString() };
            Assert.True(await cSyncServices.Instance.addNewDeviceAsync(JsonConvert.SerializeObject(loDevice)));
            var loEncryption = ConnectPumpWithPasskey(PUMP_PASSKEY);

            var loPatients = Sheet<PatientChooserController>(() => Send(loEncryption, "cmdSubmitAction:"), 20);
            Alert(() => Send(loPatients, "cmdImportAction:"), MylifeTranslation.ImportCompleted);

            // Exactly one upload must reach the cloud, for patient 0, with this operation name,
            // and its data must contain the base64 of the serial's bytes.
            var loUpload = Assert.Single(moCloud.Uploads);
            Assert.Equal(maPatients[0], loUpload.PatientId);
            Assert.Equal("SendYPImportData15WithService", loUpload.Operation);
            Assert.Contains(Convert.ToBase64String(BitConverter.GetBytes(PUMP_SERIAL)), loUpload.Data);
        }

        [Fact]
        public async Task PumpImport_OfNoPatient_AssignsThePumpToTheChosenPatientAndUploads()
        {
            await Login(PASSWORD);
            // No device is registered for the pump here, so Import on the patient chooser opens
            // the assign sheet instead of uploading.
            var loEncryption = ConnectPumpWithPasskey(PUMP_PASSKEY);
            var loPatients = Sheet<PatientChooserController>(() => Send(loEncryption, "cmdSubmitAction:"), 20);

            var loAssign = Sheet<AddPumpToPatientController>(() => Send(loPatients, "cmdImportAction:"), 20);
            Outlet<NSPopUpButton>(loAssign, "cboPatientChooser").SelectItem(1);
            // Selecting an item does not fire the popup's action, so it is sent by hand for the
            // controller to take the choice.
            Send(loAssign, "cboPatientChooserAction:");
            Alert(() => Send(loAssign, "cmdAddDeviceToPatientAction:"), MylifeTranslation.ImportCompleted);

            Assert.Equal(maPatients[1], Assert.Single(moCloud.Uploads).PatientId);
            await cUIPatientService.Instance.UpdatePatientList();
            // After a refresh, looking up device type 1 with the pump's serial must give patient
            // 1, so the assignment was saved in the cloud.
            Assert.Equal(maPatients[1], cUIPatientService.Instance.GetPatientForDevice(1, PUMP_SERIAL.ToString(), false).PatientId);
        }

        [Fact]
        public async Task WrongPasskey_ShowsPasskeyInvalid()
        {
            await Login(PASSWORD);
            // This passkey differs from the pump's own, so the connection must be refused and
            // nothing uploaded.
            var loEncryption = ConnectPumpWithPasskey("111111");

            Alert(() => Send(loEncryption, "cmdSubmitAction:"), MylifeTranslation.Error_BluetoothPasskeyInvalid);
            Assert.Empty(moCloud.Uploads);
        }

        [Fact]
        public async Task UserServerLookup_WithTheLocationServiceDown_EndsWithAnError()
        {
            // The port is freed again right away, so nothing listens at this URL and the lookup
            // must fail.
            var loListener = new TcpListener(IPAddress.Loopback, 0);
            loListener.Start();
            string ltDownUrl = "http://localhost:" + ((IPEndPoint)loListener.LocalEndpoint).Port;
            loListener.Stop();

            var loLookup = cSyncServices.Instance.TryGetUserServerAsync(ltDownUrl, LOGIN, moCloud.RootUrl);

            // The lookup must finish within 60 s; Assert.Same checks that it was the lookup, not
            // the delay, that completed first.
            Assert.Same(loLookup, await Task.WhenAny(loLookup, Task.Delay(60000)));
            await Assert.ThrowsAnyAsync<Exception>(() => loLookup);
        }

        [Fact]
        public async Task WrongPassword_ShowsUserNotAuthenticated()
        {
            // The wrong password is only stored here; it is refused when the passkey is submitted
            // and the uploader contacts the cloud.
            await Login("wrong");
            var loEncryption = ConnectPumpWithPasskey(PUMP_PASSKEY);

            Alert(() => Send(loEncryption, "cmdSubmitAction:"), MylifeTranslation.UserNotAuthenticated);
            Assert.Empty(moCloud.Uploads);
        }
    }
}
