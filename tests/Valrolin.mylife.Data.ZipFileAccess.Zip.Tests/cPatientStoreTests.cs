/*
 * Tests for the local patient store, set up the way the desktop factory sets it up, each in its
 * own temporary folder. The patient, device and event data sources share the profile events
 * object, and the patient and event sources share the single-patient event cache. Exceptions those
 * events report in the background are gathered, and FlushCaches disposes both caches, waiting for
 * pending writes, and then asserts that none occurred. The tests cover file naming and encryption,
 * read-back, update and delete, a missing folder, readout merging, file locks and damaged files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.DataSource;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using Xunit;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Tests
{
    /// <summary>
    /// The local patient store, built as cDesktopDataSourceFactory builds it, in a temporary folder.
    /// </summary>
    public class cPatientStoreTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder for every test instance, so tests never see each other's
        /// files.
        /// </summary>
        private readonly string msDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly cProfileAsyncEvents moProfileEvents = new cProfileAsyncEvents();
        private readonly cEventAsyncEvents moEventEvents = new cEventAsyncEvents();
        /// <summary>
        /// Filled by both event objects' ExceptionOccured handlers, and checked to be empty on
        /// every flush, including the one in Dispose.
        /// </summary>
        private readonly List<System.Exception> moAsyncErrors = new List<System.Exception>();
        private readonly cPatientDataSource moPatients;
        private readonly cDeviceDataSource moDevices;
        private readonly cEventDataSource moEvents;

        public cPatientStoreTests()
        {
            // The error texts come from the language files the program copies there on first run.
            cLanguageService.LOCAL_APPLICATION_DATA_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mylife Software");
            Directory.CreateDirectory(msDir);
            // Handlers are attached before the data sources are built, so no reported error is
            // missed.
            moProfileEvents.ExceptionOccured += moAsyncErrors.Add;
            moEventEvents.ExceptionOccured += moAsyncErrors.Add;
            moPatients = new cPatientDataSource(msDir, moProfileEvents, cCacheEvent.EventCacheSinglePatient);
            moDevices = new cDeviceDataSource(msDir, moProfileEvents);
            moEvents = new cEventDataSource(msDir, moEventEvents, moProfileEvents, cCacheEvent.EventCacheSinglePatient);
        }

        /// <summary>
        /// Flushing comes first, so pending cache writes finish before the folder is deleted. A
        /// background error therefore also fails the test at this point.
        /// </summary>
        public void Dispose()
        {
            FlushCaches();
            Directory.Delete(msDir, true);
        }

        /// <summary>Disposing the caches waits for their pending writes, as closing the program does.</summary>
        private void FlushCaches()
        {
            cCacheProfile.DisposeInstance();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            Assert.Empty(moAsyncErrors);
        }

        private cPatientDTO AddPatient(Guid poId)
        {
            return moPatients.AddPatient(new cPatientDTO { Id = poId, FirstName = "Anna", LastName = "Muster", DateOfBirth = new DateTime(1980, 5, 17), Weight = 70.5m });
        }

        private static cEventDTO NewEvent(Guid poPatientId, int piMonth, string ptValue)
        {
            // Ticks since 1970-01-01 for the 10th of the given 2021 month at 08:00 UTC. They serve
            // as both event time and last-edit time. The month decides which monthly file the
            // event lands in.
            long llTicks = new DateTime(2021, piMonth, 10, 8, 0, 0, DateTimeKind.Utc).Subtract(new DateTime(1970, 1, 1)).Ticks;
            return new cEventDTO { EventId = Guid.NewGuid(), PatientId = poPatientId, EventDateTime = llTicks, LastEditTimeStamp = llTicks, EventTypeId = 1, Value = ptValue };
        }

        [Fact]
        public void PatientWithDeviceAndEventsOfTwoMonthsIsStoredEncryptedAndReadBack()
        {
            var loId = Guid.NewGuid();
            var loPatient = AddPatient(loId);
            var loDevice = moDevices.AddDevice(new cDeviceDTO { DeviceId = Guid.NewGuid(), PatientId = loId, DeviceTypeId = 3, SerialNumber = "SN-42", AddDate = 1 });
            moEvents.SetPatient(loId);
            var loEvents = new[] { NewEvent(loId, 1, "120"), NewEvent(loId, 2, "95") };
            moEvents.AddEvents(loEvents);
            // Flushing makes sure the profile and the monthly event files exist on disk before the
            // folder is listed.
            FlushCaches();

            var loFiles = Directory.GetFiles(Path.Combine(msDir, loId.ToString())).Select(Path.GetFileName).ToList();
            foreach (var ltPattern in new[] { $"profile_{loId}_", $"{loId}_2021_01_", $"{loId}_2021_02_" })
            {
                // Each pattern must match exactly one file: a profile file and one file per month,
                // each named with eight lowercase hex characters before ".mylife".
                string ltFile = Assert.Single(loFiles, ltName => Regex.IsMatch(ltName, "^" + ltPattern + "[0-9a-f]{8}\\.mylife$"));
                byte[] laHead = File.ReadAllBytes(Path.Combine(msDir, loId.ToString(), ltFile)).Take(2).ToArray();
                // A plain zip file starts with "PK". These files must not, because their content
                // is encrypted.
                Assert.NotEqual(new byte[] { (byte)'P', (byte)'K' }, laHead);
            }

            // A new data source reads the patient back from disk.
            var loLoaded = new cPatientDataSource(msDir, moProfileEvents, cCacheEvent.EventCacheSinglePatient).GetPatientById(loId, false);
            // The patient as added had no devices. The stored profile includes the device, so it
            // is attached before comparing.
            loPatient.Devices = new[] { loDevice };
            Assert.True(cPatientDTO.ObjectsAreEqual(loPatient, loLoaded));

            var loEventSource = new cEventDataSource(msDir, moEventEvents, moProfileEvents, cCacheEvent.EventCacheSinglePatient);
            loEventSource.SetPatient(loId);
            // Events are compared as sorted id-plus-value strings, so their order does not matter.
            Assert.Equal(loEvents.Select(loE => loE.EventId + loE.Value).OrderBy(lt => lt),
                         loEventSource.GetEvents(loId).Select(loE => loE.EventId + loE.Value).OrderBy(lt => lt));
            var loFebruary = new cMonth(2021, 2);
            // A range of February to February with an accept-all filter must return only the
            // February event.
            Assert.Equal(new[] { loEvents[1].EventId }, loEventSource.GetEventsInDateRange(loId, loFebruary, loFebruary, loE => true).Select(loE => loE.EventId));
        }

        [Fact]
        public void UpdatedPatientIsStoredAndDeletedPatientIsGone()
        {
            var loId = Guid.NewGuid();
            var loPatient = AddPatient(loId);
            loPatient.LastName = "Beispiel";
            moPatients.UpdatePatient(loPatient);
            FlushCaches();
            // The read after flushing must show the updated last name.
            Assert.Equal("Beispiel", moPatients.GetPatientById(loId, false).LastName);

            moPatients.DeletePatientById(loId);
            // Deleting removes the patient's whole folder, and the patient list becomes empty.
            Assert.False(Directory.Exists(Path.Combine(msDir, loId.ToString())));
            Assert.Empty(moPatients.GetPatients());
        }

        [Fact]
        public void MissingPatientFolderListsNoPatients()
        {
            // A store pointed at a folder that does not exist lists no ids and no patients instead
            // of failing.
            var loPatients = new cPatientDataSource(Path.Combine(msDir, "missing"), moProfileEvents, cCacheEvent.EventCacheSinglePatient);
            Assert.Empty(loPatients.GetPatientIds());
            Assert.Empty(loPatients.GetPatients());
        }

        [Fact]
        public void OlderReadoutUploadKeepsReadoutsTheLocalArchiveLacks()
        {
            var loId = Guid.NewGuid();
            Directory.CreateDirectory(Path.Combine(msDir, loId.ToString()));
            // Builds archive bytes for this store's folder and patient. The bytes are taken before
            // the archive is disposed.
            Func<cDeviceUploadDTO[], byte[]> loArchiveOf = laReadouts =>
            {
                using (var loArchive = new cZipArchiveDeviceReadout(msDir, loId))
                {
                    loArchive.ZipEntryDeviceReadout.PutList(laReadouts);
                    return loArchive.ToByteArray();
                }
            };
            var loKnown = new cDeviceUploadDTO { Id = Guid.NewGuid(), PatientId = loId, DeviceName = "known" };
            var loNew = new cDeviceUploadDTO { Id = Guid.NewGuid(), PatientId = loId, DeviceName = "new" };
            byte[] laUpload = loArchiveOf(new[] { loKnown, loNew });

            // A local archive with one of the two readouts, and one with no readout list at all.
            foreach (var laLocal in new[] { new[] { loKnown }, null })
            {
                // The merge constructor takes the uploaded bytes plus the local archive. It is run
                // once against a local archive holding only the known readout and once against one
                // without a readout list.
                using (var loLocal = new cZipArchiveDeviceReadout(loArchiveOf(laLocal)))
                using (var loMerged = new cZipArchiveDeviceReadout(laUpload, loLocal))
                {
                    // Both cases must give the known readout followed by the new one, so no
                    // readout from the upload is lost.
                    Assert.Equal(new[] { loKnown.Id, loNew.Id }, loMerged.ZipEntryDeviceReadout.GetList().Select(loUpload => loUpload.Id));
                }
            }
        }

        [Fact]
        public void HeldLockIsRefusedUntilReleased()
        {
            using (new cLockFile(msDir, "onlineSync", 0))
            {
                // A second lock with the same name in the same folder is refused while the first
                // is held.
                Assert.Throws<cFileLockedException>(() => new cLockFile(msDir, "onlineSync", 0));
            }
            // Once the first lock is disposed, the same lock can be taken again. Not throwing is
            // the check.
            new cLockFile(msDir, "onlineSync", 0).Dispose();
        }

        [Fact]
        public void DamagedOrForeignFilesAreRefused()
        {
            var loId = Guid.NewGuid();
            AddPatient(loId);
            FlushCaches();
            // The stored profile content opens as a profile archive holding the same patient id.
            Assert.True(moPatients.TryGetPatientZipFileContent(loId, out byte[] laContent, cConstants.LAST_VERSION));
            using (var loArchive = new cZipArchiveProfile(laContent))
            {
                Assert.Equal(loId, loArchive.ZipEntryPatient.GetObject().Id);
            }

            // A file whose name carries another checksum than its content.
            string ltProfile = Directory.GetFiles(Path.Combine(msDir, loId.ToString()), "profile_*").Single();
            File.Move(ltProfile, Path.Combine(Path.GetDirectoryName(ltProfile), $"profile_{loId}_00000000.mylife"));
            // The renamed file keeps its content. Reading it must fail on the checksum, not return
            // the patient.
            Assert.Throws<cZipFileChecksumException>(() => moPatients.GetPatientById(loId, false));

            // Bytes not written with the store's key.
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(ltProfile), $"profile_{loId}_00000000.mylife"), new byte[] { 1, 2, 3 });
            // The write replaces the renamed profile, the only profile file left, with three
            // arbitrary bytes. Loading it then fails as an I/O error.
            Assert.Throws<cZipFileLoadIOException>(() => moPatients.GetPatientById(loId, false));
            // Dropping the last byte of valid content makes decryption itself fail.
            Assert.Throws<cZipStreamDecryptException>(() => new cZipArchiveProfile(laContent.Take(laContent.Length - 1).ToArray()));
        }
    }
}
