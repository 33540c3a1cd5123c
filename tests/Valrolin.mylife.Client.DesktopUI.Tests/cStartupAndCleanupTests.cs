/*
 * Tests of cApplicationStartupAndCleanup and cTempFileDeletion in a fresh folder under the system
 * temp path. cTestApplication serves as both the application service and the settings. It answers
 * only the data path, the user data directory, the platform and the adapter-type property, and
 * every other member throws NotSupportedException, so the test fails if the code under test calls
 * one of them. The startup test lays a backup folder named after the app version in the temp path
 * and checks which of its files come back. The deletion tests register files and check that only
 * those are removed.
 */
using System;
using System.IO;
using Valrolin.mylife.Client.DesktopUI.Code;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.DesktopUI.Tests
{
    /// <summary>
    /// Start and exit of the program without its windows: the settings an update left in the temp
    /// folder are restored at start, and the temp files registered for deletion go at exit.
    /// </summary>
    public class cStartupAndCleanupTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own GUID-named folder, which
        /// Dispose deletes with its contents.
        /// </summary>
        private readonly string mtDataPath = Path.Combine(Path.GetTempPath(), "DesktopUITests" + Guid.NewGuid().ToString("N"));

        private class cTestApplication : iApplicationService, iApplicationSettings
        {
            public string DataPath;
            public string GetCurrentUserApplicationDataPath() => DataPath;
            /// <summary>
            /// The setter ignores writes, so the path always follows DataPath.
            /// </summary>
            public string UserDataDirectoryPath { get => Path.Combine(DataPath, "Data"); set { } }
            public eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothConnectionAdapterType { get; set; }
            public string GetCurrentUserIconDirectory() => throw new NotSupportedException();
            public string GetTempFileName(bool pbCreateEmpty = true) => throw new NotSupportedException();
            public string GetTempFileNameWithAutoDeletion(bool pbCreateEmpty = true) => throw new NotSupportedException();
            public string GetLocalApplicationDataPath() => throw new NotSupportedException();
            public void SetCurrentUserApplicationDataPath(string ptPath) => throw new NotSupportedException();
            public string GetApplicationExecutionPath() => throw new NotSupportedException();
            public void DoEvents() => throw new NotSupportedException();
            public iDialogService GetDialogService() => throw new NotSupportedException();
            public void InvokeCurrentApplicationDispatcher(int piPriority, Action poAction) => throw new NotSupportedException();
            public ePlatform GetPlatform() => ePlatform.Desktop;
        }

        public cStartupAndCleanupTests()
        {
            Directory.CreateDirectory(mtDataPath);
        }

        public void Dispose()
        {
            Directory.Delete(mtDataPath, true);
        }

        [Fact]
        public void Initialize_RestoresSettingsFilesLeftByUpdate_ButNoDeviceFiles()
        {
            // Path.GetTempPath ends with a separator, so plain concatenation yields a folder named
            // mylife followed by the long app version.
            string ltBackup = Path.GetTempPath() + "mylife" + cOnlineService.GetAppVersionLong();
            Directory.CreateDirectory(Path.Combine(ltBackup, "Patients"));
            File.WriteAllText(Path.Combine(ltBackup, "usersettings.mylife"), "settings");
            File.WriteAllText(Path.Combine(ltBackup, "Patients", "patient_1.mylife"), "patient");
            // Placed at the backup's top level like the settings file, so only its name decides
            // that it is not restored.
            File.WriteAllText(Path.Combine(ltBackup, "devices_1.mylife"), "devices");
            var loApplication = new cTestApplication { DataPath = mtDataPath };

            // The same object is passed as both the application service and the settings.
            new cApplicationStartupAndCleanup(new cTempFileDeletionService(), loApplication, loApplication).Initialize();

            Assert.Equal("settings", File.ReadAllText(Path.Combine(mtDataPath, "usersettings.mylife")));
            Assert.Equal("patient", File.ReadAllText(Path.Combine(mtDataPath, "Patients", "patient_1.mylife")));
            // The restored files keep their relative paths, including the Patients subfolder. The
            // devices file must not be copied, the Data directory must exist afterwards, and the
            // backup folder must be gone.
            Assert.False(File.Exists(Path.Combine(mtDataPath, "devices_1.mylife")));
            Assert.True(Directory.Exists(loApplication.UserDataDirectoryPath));
            Assert.False(Directory.Exists(ltBackup));
        }

        [Fact]
        public void TempFileDeletion_DeletesRegisteredFiles_AndLeavesOthers()
        {
            string ltRegistered = Path.Combine(mtDataPath, "registered.tmp");
            string ltOther = Path.Combine(mtDataPath, "other.tmp");
            // An unregistered file sits beside the registered one, so a sweep of the whole folder
            // would fail the test.
            File.WriteAllText(ltRegistered, "");
            File.WriteAllText(ltOther, "");
            var loDeletion = new cTempFileDeletion(new cTestApplication { DataPath = mtDataPath });
            loDeletion.AddFileNameToBeDeleted(ltRegistered);
            // This file never existed: deletion must carry on past it and still remove the
            // registered file.
            loDeletion.AddFileNameToBeDeleted(Path.Combine(mtDataPath, "already-gone.tmp"));

            loDeletion.DeleteTemporaryFiles();

            Assert.False(File.Exists(ltRegistered));
            Assert.True(File.Exists(ltOther));
            // The pending-deletion list in the data path must exist afterwards and be empty.
            Assert.Equal("", File.ReadAllText(Path.Combine(mtDataPath, "PendingTempFilesForDeletion.txt")));
        }

        [Fact]
        public void TempFileDeletion_DeletesRegisteredFileWithNonAsciiName()
        {
            // The name has characters outside ASCII, so the test checks that such a registered
            // path is still matched and removed.
            string ltRegistered = Path.Combine(mtDataPath, "Bericht_J\u00fcrgen_Gr\u00f6\u00dfe.tmp");
            File.WriteAllText(ltRegistered, "");
            var loDeletion = new cTempFileDeletion(new cTestApplication { DataPath = mtDataPath });
            loDeletion.AddFileNameToBeDeleted(ltRegistered);

            loDeletion.DeleteTemporaryFiles();

            Assert.False(File.Exists(ltRegistered));
        }
    }
}
