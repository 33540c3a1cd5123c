using System;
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
        private const string LOGIN = "anna@example.com";
        private const string PASSWORD = "pw-1";
        private readonly cMobileCloudStandIn moCloud;
        private readonly Guid[] maPatients;

        static cMacUploaderTests()
        {
            // The texts and the manuals folder come from the test output, not the user's own folder.
            Valrolin.mylife.Core.AppLanguage.cLanguageService.LOCAL_APPLICATION_DATA_PATH = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Valrolin.mylife.Core.AppLanguage.cLanguageService.LOCAL_APPLICATION_DATA_PATH, "Docs"));
        }

        public cMacUploaderTests()
        {
            var loListener = new TcpListener(IPAddress.Loopback, 0);
            loListener.Start();
            int liPort = ((IPEndPoint)loListener.LocalEndpoint).Port;
            loListener.Stop();
            moCloud = new cMobileCloudStandIn(liPort);
            maPatients = moCloud.AddAccount(LOGIN, PASSWORD, "Anna Berg", "Ben Berg");
            NSUserDefaults.StandardUserDefaults.SetValueForKey(new NSString(moCloud.RootUrl), new NSString("ServerURL"));
        }

        public void Dispose() { moCloud.Dispose(); }

        private static void Send(NSObject poController, string ptSelector)
        {
            poController.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(m => m.GetCustomAttribute<ActionAttribute>()?.Selector == ptSelector)
                .Invoke(poController, new object[] { poController });
        }

        private static T Outlet<T>(NSObject poController, string ptName)
        {
            return (T)poController.GetType().GetProperty(ptName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(poController);
        }

        private static async Task Login(string ptPassword)
        {
            cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Login, LOGIN);
            cSettings.Instance.SaveSettings(cSettings.eSettingsKey.Password, ptPassword);
            await cSyncServices.Instance.InitializeServerURL(LOGIN);
        }

        [Fact]
        public void SaveAccount_StoresLoginAndPasswordEncrypted()
        {
            NSApplication.Main(new string[0]);
            var loMain = (ViewController)NSApplication.SharedApplication.Windows.Last().ContentViewController;
            Outlet<NSTextField>(loMain, "txtLogin").StringValue = LOGIN;
            Outlet<NSSecureTextField>(loMain, "txtPwdSecure").StringValue = PASSWORD;

            Send(loMain, "cmdSaveAction:");

            var ltStored = NSUserDefaults.StandardUserDefaults.StringForKey("DataUploader2531987712");
            Assert.NotEqual(LOGIN, ltStored);
            Assert.Equal(LOGIN, StringCipher.Decrypt(ltStored));
            Assert.Equal(PASSWORD, cSettings.Instance.GetSettings(cSettings.eSettingsKey.Password));
            Assert.True(Outlet<NSTextField>(loMain, "lblRegisterLink").Hidden);
        }

        [Fact]
        public async Task WrongPassword_LoginFails()
        {
            await Login("wrong");
            Assert.False(await cUIPatientService.Instance.UpdatePatientList());
        }

        [Fact]
        public async Task AddedPump_IsMatchedToItsPatient()
        {
            await Login(PASSWORD);
            Assert.True(await cUIPatientService.Instance.UpdatePatientList());
            Assert.Null(cUIPatientService.Instance.GetPatientForDevice(1, "10001234", false));

            var loDevice = new cDeviceDTO { DeviceId = Guid.NewGuid(), PatientId = maPatients[1], DeviceTypeId = 1, SerialNumber = "10001234" };
            Assert.True(await cSyncServices.Instance.addNewDeviceAsync(JsonConvert.SerializeObject(loDevice)));
            await cUIPatientService.Instance.UpdatePatientList();

            Assert.Equal(maPatients[1], cUIPatientService.Instance.GetPatientForDevice(1, "10001234", false).PatientId);
            Assert.Equal(new[] { "Anna Berg", "Ben Berg" }, cUIPatientService.Instance.GetPatientNames());
        }

        [Fact]
        public async Task PumpData_IsUploadedToTheCloud()
        {
            await Login(PASSWORD);
            await cUIPatientService.Instance.UpdatePatientList();
            var loData = new cQuarovoPumpImportData15DTO { SerialNumber = new byte[] { 1, 2, 3, 4 }, Settings = new[] { new byte[] { 9 } } };
            var loDone = new ManualResetEventSlim(false);

            cSyncServices.Instance.SendYpsopumpData15Async(maPatients[0], loData, cSyncServices.Instance.AuthUser.AuthToken, loDone);
            loDone.Wait(TimeSpan.FromSeconds(30));

            Assert.False(cSyncServices.Instance.ServerError);
            var loUpload = Assert.Single(moCloud.Uploads);
            Assert.Equal(maPatients[0], loUpload.PatientId);
            Assert.Contains(Convert.ToBase64String(loData.SerialNumber), loUpload.Data);
        }
    }
}
