/*
 * Starts MacUploader.exe under mono in a process of its own, with a new empty HOME folder whose
 * preferences plist names a local cloud from cMobileCloudStandIn as ServerURL. The test reads the
 * process's standard output to the end and then waits for it to exit. It asserts exit code 0, that
 * the main view controller was shown, and that the language list holds the display name of the
 * English (GB) locale.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MobileCloudStandIn;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Xunit;

namespace MacUploader.Tests
{
    /// <summary>
    /// The uploader started as the README starts it, in a process of its own: a new user (an empty
    /// home folder) whose user defaults name the stand-in cloud as ServerURL.
    /// </summary>
    [Collection("MacUploader")]
    public class cMacUploaderStartTests
    {
        [Fact]
        public void NewUser_Start_ShowsTheMainWindowWithTheLanguageList()
        {
            var ltHome = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // Binding to port 0 makes the system pick a free loopback port; the listener is
            // stopped again so the cloud below can bind that port.
            var loListener = new TcpListener(IPAddress.Loopback, 0);
            loListener.Start();
            int liPort = ((IPEndPoint)loListener.LocalEndpoint).Port;
            loListener.Stop();
            using (var loCloud = new cMobileCloudStandIn(liPort))
            {
                Directory.CreateDirectory(Path.Combine(ltHome, "Library", "Preferences"));
                // The uploader reads its user defaults from this plist under HOME, so the new
                // process sees the cloud's root URL as ServerURL.
                File.WriteAllText(Path.Combine(ltHome, "Library", "Preferences", "MacUploader.plist"),
                    "<plist><dict><key>ServerURL</key><string>" + loCloud.RootUrl + "</string></dict></plist>");
                var loStart = new ProcessStartInfo("mono", "MacUploader.exe")
                {
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false, RedirectStandardOutput = true
                };
                loStart.EnvironmentVariables["HOME"] = ltHome;
                // These variables are removed so the child process does not inherit them from the
                // test runner's environment.
                loStart.EnvironmentVariables.Remove("XDG_DATA_HOME");
                loStart.EnvironmentVariables.Remove("MONO_IOMAP");

                using (var loProcess = Process.Start(loStart))
                {
                    // Reading all output before WaitForExit keeps the child from blocking on a
                    // full output pipe while the test waits for it to exit.
                    var ltShown = loProcess.StandardOutput.ReadToEnd();
                    loProcess.WaitForExit();
                    Assert.Equal(0, loProcess.ExitCode);
                    Assert.Contains("(ViewController)", ltShown);
                    Assert.Contains("cboLanguage: [" + new cLocale(cLanguageService.ENGLISH_GB).DisplayName + "]", ltShown);
                }
            }
            Directory.Delete(ltHome, true);
        }
    }
}
