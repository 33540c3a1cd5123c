/*
 * Synchronizes one patient's local data with an online sync service: the profile, device readouts
 * (pump settings) and monthly event archives, each exchanged as zip archive bytes. The public
 * entry point serializes every run under one static lock and checks free disk space. For an
 * existing patient it backs up the patient directory before making changes. It then takes one of
 * three paths: download a new patient, upload a patient that has no online user yet, or a two-way
 * sync that compares server-reported changed files with locally newer files. On success the sync
 * time is stored on the patient and also set as the profile file's write time; on failure the
 * backup is restored or the newly created patient is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.DataSource.Entities;
using Valrolin.mylife.Data.Desktop.SyncServiceReference;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
    #region class cPatientDataSynchronizer

    public class cPatientDataSynchronizer : iPatientDataSynchronizer
    {
        #region private

        /// <summary>
        /// MEGABYTE is 2^20 bytes, so MIN_SPACE_AVAILABLE is 52,428,800 bytes; dividing by MEGABYTE
        /// turns both figures into whole megabytes for the error text.
        /// </summary>
        private const ulong MEGABYTE = 1048576;
        public const ulong MIN_SPACE_AVAILABLE = 50 * MEGABYTE;

        /// <summary>
        /// Root folder that holds each patient's subdirectory, named by the local patient Guid;
        /// backups are created beside it as "&lt;id&gt;_bak".
        /// </summary>
        private string mtPatientDirectory;
        private cAsyncExceptionHandler moAsyncExceptionHandler;
        private cWebserviceProxy moWebServiceProxy;
        private IPatientDataSource moPatientDataSource;
        private IEventDataSource moEventDataSource;
        private IDeviceDataSource moDeviceDataSource;
        /// <summary>
        /// Passed as pbUseCache to every data source call. When true, caches are flushed before
        /// patient files are copied, restored or restamped.
        /// </summary>
        private bool mbUseCache;

        /// <summary>
        /// Result of SyncProfile: which side's profile was kept, nothing to do, the user cancelled,
        /// or the access level blocked the transfer.
        /// </summary>
        enum eSyncProfileResult
        {
            Client,
            Server,
            None,
            Cancel,
            NoRights
        }

        /// <summary>
        /// Static, so synchronizations are serialized across every instance in the process, not
        /// only within one synchronizer.
        /// </summary>
        private static object soSyncLock = new object();

        #endregion

        /// <summary>
        /// Exception to stop multiple synchronization results.
        /// They should only be shown after all synchronizations are done.
        /// </summary>
        public class cSyncCancelledException : Exception
        {
            /// <summary>
            /// Thrown from SynchronizePatientDataGetAndSend when the user cancels the profile
            /// conflict choice; the auth-data overload catches it and returns Guid.Empty.
            /// </summary>
            public cSyncCancelledException() { }
        }

        public cPatientDataSynchronizer(string ptPatientDirectory, cWebserviceProxy poWebServiceProxy, IPatientDataSource poPatientDataSource, IEventDataSource poEventDataSource, IDeviceDataSource poDeviceDataSource, cAsyncExceptionHandler poAsyncExceptionHandler = null, bool pbUseCache = true)
        {
            this.moAsyncExceptionHandler = poAsyncExceptionHandler;
            this.mtPatientDirectory = ptPatientDirectory;
            this.moPatientDataSource = poPatientDataSource;
            this.moEventDataSource = poEventDataSource;
            this.moDeviceDataSource = poDeviceDataSource;
            this.moWebServiceProxy = poWebServiceProxy;
            this.mbUseCache = pbUseCache;
        }

        /// <summary>
        /// Measures free space where the patient root lives. For example, 30 MB free is below the
        /// 50 MB floor and throws, reporting 50 and 30 in the message.
        /// </summary>
        private void CheckDiskSpace()
        {
            var soAvail = cIO.SpaceAvailable(this.mtPatientDirectory);
            if (soAvail < MIN_SPACE_AVAILABLE)
            {
                throw new InvalidOperationException(string.Format(MylifeTranslationDesigner.GetString("Error_Sync_NotEnoughSpace"),
                    MIN_SPACE_AVAILABLE / MEGABYTE, soAvail / MEGABYTE));
            }
        }

        /// <summary>
        /// Writes cached event and patient data to disk so the files are current before they are
        /// copied or stamped; does nothing when caching is off.
        /// </summary>
        private void FlushCaches(Guid poPatientId)
        {
            if (this.mbUseCache)
            {
                this.moEventDataSource.Flush(poPatientId);
                this.moPatientDataSource.Flush(poPatientId);
            }
        } 

        /// <summary>
        /// Returns both DirectoryInfo objects so the caller can later restore from the backup or
        /// delete it.
        /// </summary>
        private void CreateBackup(Guid poPatientId, out DirectoryInfo poBackupDir, out DirectoryInfo poPatientDir)
        {
            var tBackupPath = Path.Combine(this.mtPatientDirectory, poPatientId + "_bak");
            var tPatientPath = Path.Combine(this.mtPatientDirectory, poPatientId.ToString());
            poBackupDir = new DirectoryInfo(tBackupPath);
            poPatientDir = new DirectoryInfo(tPatientPath);

            // The flush must come before the copy, or the backup would miss data held only in the
            // caches.
            this.FlushCaches(poPatientId);

            // The copy runs inside a cPatientLock for this patient; the flag passed is true here
            // but false in RestoreBackup.
            using (var moPatientLock = new cPatientLock(this.mtPatientDirectory, poPatientId, true))
            {
                // An existing backup directory aborts the sync instead of being overwritten, so a
                // prior backup is never replaced by a newer copy.
                if (poBackupDir.Exists)
                {
                    throw new InvalidOperationException(string.Format(MylifeTranslationDesigner.GetString("Error_Sync_BackupDirExists"), tBackupPath));
                }
                cIO.CopyDirectoryRecursively(poPatientDir, poBackupDir, true);
            }
        }

        /// <summary>
        /// Rebuilds the patient directory from the backup; the backup itself is left for the caller
        /// to delete.
        /// </summary>
        private void RestoreBackup(Guid poPatientId, DirectoryInfo poBackupDir, DirectoryInfo poPatientDir)
        {
            // Same flush as FlushCaches, so cached data is on disk before the directory is
            // emptied.
            if (this.mbUseCache)
            {
                this.moEventDataSource.Flush(poPatientId);
                this.moPatientDataSource.Flush(poPatientId);
            }

            using (var moPatientLock = new cPatientLock(this.mtPatientDirectory, poPatientId, false))
            {
                // Contents are deleted before the copy so that files created during the failed
                // sync do not survive next to the restored ones.
                cIO.DeleteDirectoryContentRecursively(poPatientDir);
                cIO.CopyDirectoryRecursively(poBackupDir, poPatientDir);
            }
        }

        /// <summary>
        /// Does not update any timestamps nor write the patient to the file system!
        /// </summary>
        /// <param name="poOnlinePatientId"></param>
        /// <param name="poPatientId"></param>
        /// <param name="ptAuthToken"></param>
        /// <returns></returns>
        public cPatientDTO GetPatient(Guid poOnlinePatientId, Guid poPatientId, String ptAuthToken)
        {
            // Downloads the server patient archive, maps it onto the local patient id, keeps the
            // local tracked event types, and stores the patient, bolus calculator settings,
            // devices and event types through the data sources.
            var loSyncService = this.moWebServiceProxy.GetSyncService();
            byte[] loPatientBytes = loSyncService.GetPatient(poOnlinePatientId, ptAuthToken);

            cPatientDTO loPatientDTO;
            List<cDeviceDTO> loDevicesDTO;
            List<cEventTypeDTO> loEventTypesDTO;
            cBoluscalcSettingsDTO loBoluscalcSettingsDTO;

            // The archive belongs to the online patient; this read sets poPatientId on the DTOs so
            // they fit the local directory.
            cZipArchiveProfile.ReadPatientFileUpdatePatientId(loPatientBytes, poPatientId, out loPatientDTO, out loDevicesDTO, out loEventTypesDTO, out loBoluscalcSettingsDTO);

            cPatientProfileDTO patientProfile = loPatientDTO.PatientProfile;
            if (patientProfile != null)
            {
                // Tracked event type IDs stay local: if a local patient with a profile exists, its
                // list replaces the server's. Otherwise the server list is kept.
                var loPatientTemp = this.moPatientDataSource.GetPatientById(poPatientId, this.mbUseCache);
                var tempProfile = loPatientTemp.NotNull(loP => loP.PatientProfile);
                if (tempProfile != null)
                {
                    patientProfile.TrackedEventTypeIDs = tempProfile.TrackedEventTypeIDs;
                }
            }

            // All four parts are written here; sync timestamps are left untouched for the caller
            // to set.
            this.moPatientDataSource.UpdatePatient(loPatientDTO, this.mbUseCache);
            this.moPatientDataSource.UpdateBoluscalcSettings(loPatientDTO.Id, loBoluscalcSettingsDTO, this.mbUseCache);
            this.moDeviceDataSource.PutDevices(poPatientId, loDevicesDTO, this.mbUseCache);
            this.moEventDataSource.PutEventTypes(poPatientId, loEventTypesDTO, this.mbUseCache);

            return loPatientDTO;
        }

        private void SendPatient(Guid poPatientId, String ptAuthToken)
        {
            byte[] loPatientBytes;

            // Reads the local archive at LAST_VERSION and uploads it whole; if it cannot be read,
            // this throws rather than sending nothing.
            if (this.moPatientDataSource.TryGetPatientZipFileContent(poPatientId, out loPatientBytes, cConstants.LAST_VERSION, pbUseCache: this.mbUseCache))
                this.moWebServiceProxy.GetSyncService().SendPatient(loPatientBytes, ptAuthToken);
            else
                throw new InvalidOperationException("Local Patient " + poPatientId.ToString() + " can not be read");
        }

        /// <summary>
        /// Decides the profile direction from two flags. Server-only change downloads; local-only
        /// change uploads if the user has write access; both changed asks the user; neither changed
        /// does nothing.
        /// </summary>
        private eSyncProfileResult SyncProfile(cSyncSessionDTO poSyncSessionDTO, cPatientDTO poPatient, string ptAuthToken, aChoosePatientProfileDialog poDialog)
        {
            // fetch profile file info from server
            var loSyncService = this.moWebServiceProxy.GetSyncService();

            // A server change is detected by filename: any changed file starting with the profile
            // name prefix for the online id counts, whatever CRC suffix follows.
            bool bServerProfileChanged = poSyncSessionDTO.FilesWithChanges.Any(loEntry => loEntry.StartsWith(cZipArchiveProfile.GetFilenameBeforeCRC(poPatient.OnlineId)));
            // A local change means the profile file is newer than LastClientSyncTimeStamp, which
            // the end of SynchronizePatientDataInternal sets as the file's write time.
            bool bLocalProfileChanged = cZipArchiveProfile.IsNewerThan(this.mtPatientDirectory, poPatient.Id, poPatient.LastClientSyncTimeStamp);

            eUserAccess loAccess = (eUserAccess) poSyncSessionDTO.Access;
            // Access is checked before the change flags, so eNone yields NoRights even when
            // nothing changed.
            if (loAccess==eUserAccess.eNone)
                return eSyncProfileResult.NoRights;
            else if (bServerProfileChanged && !bLocalProfileChanged)
            {
                // A server-only change is downloaded for both read and write users.
                this.GetPatient(poPatient.OnlineId, poPatient.Id, ptAuthToken);
                return eSyncProfileResult.Server;
            }
            else if (!bServerProfileChanged && bLocalProfileChanged)
            {
                // A local-only change is uploaded only with write access; a read user gets
                // NoRights and the local profile stays as it is.
                if (loAccess == eUserAccess.eWrite)
                {
                    this.SendPatient(poPatient.Id, ptAuthToken);
                    return eSyncProfileResult.Client;
                }
                else
                    return eSyncProfileResult.NoRights;
            }
            else if (bServerProfileChanged && bLocalProfileChanged)
            {
                // On a conflict, read users can only take the server copy or cancel; write users
                // may pick either side or cancel.
                switch (loAccess)
                {
                    case eUserAccess.eRead:
                        if (poDialog.ShowOKCancelMessage() == aChoosePatientProfileDialog.OKCancelResult.OK)
                        {
                            GetPatient(poPatient.OnlineId, poPatient.Id, ptAuthToken);
                            return eSyncProfileResult.Server;
                        }
                        else
                            return eSyncProfileResult.Cancel;
                    case eUserAccess.eWrite:
                        switch (poDialog.ShowClientServerCancelMessage())
                        {
                            case aChoosePatientProfileDialog.ClientServerCancelResult.SERVER:
                                this.GetPatient(poPatient.OnlineId, poPatient.Id, ptAuthToken);
                                return eSyncProfileResult.Server;
                            case aChoosePatientProfileDialog.ClientServerCancelResult.CLIENT:
                                this.SendPatient(poPatient.Id, ptAuthToken);
                                return eSyncProfileResult.Client;
                            default:
                                return eSyncProfileResult.Cancel;
                        }
                    default:
                        // eNone already returned above, so only values other than eRead, eWrite
                        // and eNone could get here.
                        throw new InvalidOperationException("Code should be unreachable");
                }
            }
            else
                return eSyncProfileResult.None;
        }

        /// <summary>
        /// Tries the given id first, then fresh Guids. With piCountMax 10, the original and up to 9
        /// new ids are tried, 10 attempts in all. The tenth failure returns false with poPatientDir
        /// null and poRealPatientId set to an untried Guid.
        /// </summary>
        private bool TryCreatePatientDirectory(Guid poInitalPatientId, uint piCountMax, out Guid poRealPatientId, out DirectoryInfo poPatientDir)
        {
            poRealPatientId = poInitalPatientId;
            uint siCount = 0;
            while (!this.moPatientDataSource.TryCreatePatientDirectory(poRealPatientId, out poPatientDir))
            {
                poRealPatientId = Guid.NewGuid();
                ++siCount;
                if (siCount == piCountMax)
                {
                    poPatientDir = null;
                    return false; // should never ever happen
                }
            }
            return true;
        }

        /// <summary>
        /// Synchronizes patient and all corresponding data on device and online (without new data entries).
        /// </summary>
        /// <param name="poOnlinePatientId"></param>
        /// <param name="poPatientId"></param>
        /// <param name="ptAuthToken"></param>
        /// <returns></returns>
        private cPatientDTO SynchronizePatientDataGetOnly(Guid poOnlinePatientId, Guid poPatientId, String ptAuthToken)
        {
            // Start an online sync session so the server knows about the created patient.

            var loSyncSession = this.moWebServiceProxy.GetSyncService().StartSynchronization(poOnlinePatientId, DateTime.MinValue, DateTime.UtcNow, ptAuthToken).JsonDeserialize<cSyncSessionDTO>();

            // Setup a new empty patient.

            this.SyncPumpSettings(poOnlinePatientId, poPatientId, ptAuthToken);
            // GetPatient writes the downloaded profile under the newly created local id and
            // returns that DTO.
            var loPatient = this.GetPatient(poOnlinePatientId, poPatientId, ptAuthToken);
            // With no local data yet, the months come only from the server's changed-file list for
            // a session started at DateTime.MinValue.
            var loAllMonths = cZipArchiveEvent.ListMonthsNoSuffix(poOnlinePatientId, loSyncSession.FilesWithChanges);
            // Each listed month is exchanged and the server's reply is stored as that month's
            // local events.
            this.SyncEvents(loPatient.OnlineId, loPatient.Id, loAllMonths, ptAuthToken);
            // The session's server time becomes the from-time of the next two-way sync in
            // SynchronizePatientDataGetAndSend.
            loPatient.LastServerSyncTimeStamp = loSyncSession.ServerTime;

            return loPatient;
        }

        /// <summary>
        /// Convenience overload taking the ids from the patient DTO.
        /// </summary>
        private void SyncPumpSettings(cPatientDTO poPatient, String ptAuthToken, bool pbSendOnly = false)
        {
            this.SyncPumpSettings(poPatient.OnlineId, poPatient.Id, ptAuthToken, pbSendOnly);
        }

        /// <summary>
        /// Uploads the local device readouts and, unless pbSendOnly, stores the readouts the server
        /// returns.
        /// </summary>
        private void SyncPumpSettings(Guid poOnlinePatientId, Guid poPatientId, string ptAuthToken, bool pbSendOnly = false)
        {
            byte[] laDeviceReadouts;
            try
            {
                laDeviceReadouts = this.moDeviceDataSource.GetDeviceZipFileContent(poPatientId);
            }
            catch (aZipFileAccessException)
            {
                // An error here signifies the device file does not exist / is corrupt. Doesnt matter, just send empty file.
                laDeviceReadouts = null;
            }
            // The server reply is fetched even in send-only mode but is ignored there.
            byte[] laCurrentDevice = this.moWebServiceProxy.GetSyncService().SyncPumpSettings(poOnlinePatientId, laDeviceReadouts, ptAuthToken);

            if (!pbSendOnly)
            {
                using (var moArchive = new cZipArchiveDeviceReadout(laCurrentDevice))
                {
                    if (moArchive.ZipEntryDeviceReadout.TryGetList(out var loList))
                    {
                        // Returned readouts are given the local patient id before they are added,
                        // so they attach to the local patient and not the online one.
                        loList.ForEach(loUpload => loUpload.PatientId = poPatientId);
                        this.moDeviceDataSource.AddNewDeviceUploads(loList);
                    }
                }
            }
        }

        /// <summary>
        /// For each month, sends the local event archive and, unless pbSendOnly, replaces that
        /// month's local events with the archive the server returns.
        /// </summary>
        private void SyncEvents(Guid poOnlinePatientId, Guid poPatientId, IEnumerable<cMonth> poMonths, string ptAuthToken, bool pbSendOnly = false)
        {
            var loSyncService = this.moWebServiceProxy.GetSyncService();
            // Declared outside the loop and filled by the out parameter on every pass, so each
            // month sends whatever that month's read produced.
            byte[] laEventBytes = default;
            foreach (var loMonth in poMonths)
            {
                this.moEventDataSource.TryGetEventZipFileContent(poPatientId, loMonth, out laEventBytes, cConstants.LAST_VERSION, pbUseCache: this.mbUseCache);
                // Month key is yyyyMM with zero padding; for example, March 2021 becomes "202103".
                var tMonthRep = $"{loMonth.Year:D4}{loMonth.Month:D2}";
                var laCurrentEventBytes = loSyncService.SyncEvents(poOnlinePatientId, tMonthRep, laEventBytes, ptAuthToken);

                List<cEventDTO> loList;
                // A null reply, or an archive whose list cannot be read, becomes an empty list.
                // Outside send-only mode, that empty list is then put for the month.
                if (laCurrentEventBytes == null)
                {
                    loList = new List<cEventDTO>();
                }
                else
                {
                    using (var loArchive = new cZipArchiveEvent(laCurrentEventBytes))
                    {
                        if (!loArchive.ZipEntryEvent.TryGetList(out loList))
                        {
                            loList = new List<cEventDTO>();
                        }
                    }
                }

                if (!pbSendOnly)
                {
                    // Events are given the local patient id before storing, as with device
                    // uploads.
                    loList.ForEach(loEvent => loEvent.PatientId = poPatientId);
                    this.moEventDataSource.PutEvents(poPatientId, loMonth, loList, pbUseCache: this.mbUseCache);
                }
            }
        }

        /// <summary>
        /// Upload path for a patient with no online user yet. It creates the patient online,
        /// records the returned ids, pushes devices and every local event month, and ignores the
        /// server replies.
        /// </summary>
        private cPatientDTO SynchronizePatientDataSendOnly(cPatientDTO poPatient, String ptAuthToken)
        {
            // load local patient
            if (!this.moPatientDataSource.TryGetPatientZipFileContent(poPatient.Id, out var laPatientBytes, cConstants.LAST_VERSION, pbUseCache: mbUseCache))
                throw new InvalidOperationException("patient file must exist: " + poPatient.Id.ToString());

            // start / create syncsession
            var loSyncService = this.moWebServiceProxy.GetSyncService();

            // The returned online ids are set on the DTO here; the caller persists them with
            // UpdatePatient after the sync.
            var tCreateOut = loSyncService.CreatePatient(laPatientBytes, ptAuthToken).JsonDeserialize<cCreatePatientOutDTO>();
            // update ids and patient file
            poPatient.OnlineId = tCreateOut.OnlinePatientId;
            poPatient.OnlineUserId = tCreateOut.OnlineUserId;

            // if there is a pump to sync: sync it
            this.SyncPumpSettings(poPatient.OnlineId, poPatient.Id, ptAuthToken, true);

            // if there are events to sync: sync them
            var tAllMonths = cZipArchiveEvent.ListMonths(this.mtPatientDirectory, poPatient.Id);
            // All local months are sent in send-only mode, so nothing local is overwritten by the
            // replies.
            this.SyncEvents(poPatient.OnlineId, poPatient.Id, tAllMonths, ptAuthToken, true);

            // beenden syncsession
            var tTime = loSyncService.StartSynchronization(poPatient.OnlineId, DateTime.MinValue, DateTime.UtcNow, ptAuthToken).JsonDeserialize<cSyncSessionDTO>().ServerTime;

            // This StartSynchronization call is used only to obtain the server time that closes
            // the upload.
            poPatient.LastServerSyncTimeStamp = tTime;

            return poPatient;
        }

        /// <summary>
        /// Two-way path for a patient already linked online: opens a session from the last server
        /// sync time, syncs pump settings and the profile, then exchanges every month changed on
        /// either side.
        /// </summary>
        private cPatientDTO SynchronizePatientDataGetAndSend(cPatientDTO poPatient, String ptAuthToken, aChoosePatientProfileDialog poDialog)
        {
            var loPatient = poPatient;
            // Both timestamps and the online id are captured before anything runs, because
            // loPatient may be replaced by a freshly loaded DTO after a server profile download.
            var loLastServerSyncTimeStamp = loPatient.LastServerSyncTimeStamp;
            var loLastClientSyncTimeStamp = loPatient.LastClientSyncTimeStamp;
            var loOnlinePatientId = loPatient.OnlineId;

            var loSyncSession = this.moWebServiceProxy.GetSyncService().StartSynchronization(loOnlinePatientId, loLastServerSyncTimeStamp, DateTime.UtcNow, ptAuthToken).JsonDeserialize<cSyncSessionDTO>();

            // eNone aborts here with a translated error, before any data is exchanged.
            if (loSyncSession.Access == (int)eUserAccess.eNone)
                throw new ApplicationException(MylifeTranslationDesigner.GetString("Error_InsufficientRights"));

            this.SyncPumpSettings(loPatient, ptAuthToken);
            // first: check patient profile
            var loProfileSyncResult = this.SyncProfile(loSyncSession, loPatient, ptAuthToken, poDialog);
            // Cancel becomes cSyncCancelledException; the finally block in
            // SynchronizePatientDataInternal then restores the backup.
            if (loProfileSyncResult == eSyncProfileResult.Cancel)
                throw new cSyncCancelledException();
            // After a server download, the patient is reloaded because GetPatient rewrote it; for
            // Client, None or NoRights the in-memory DTO is kept.
            if (loProfileSyncResult == eSyncProfileResult.Server)
                loPatient = this.moPatientDataSource.GetPatientById(loPatient.Id, this.mbUseCache);

            var loEventsChangedOnline = cZipArchiveEvent.ListMonthsNoSuffix(loOnlinePatientId, loSyncSession.FilesWithChanges);
            var loEventsChangedLocally = cZipArchiveEvent.ListMonthsNewerThan(this.mtPatientDirectory, loPatient.Id, loLastClientSyncTimeStamp);

            // Union of server-changed and locally changed months, held in a SortedSet. For
            // example, {2021-03, 2021-05} and {2021-05, 2021-06} give three months.
            SortedSet<cMonth> loAllEventsToSync = new SortedSet<cMonth>(loEventsChangedOnline.Union(loEventsChangedLocally));

            this.SyncEvents(loPatient.OnlineId, loPatient.Id, loAllEventsToSync, ptAuthToken);

            loPatient.LastServerSyncTimeStamp = loSyncSession.ServerTime;

            return loPatient;
        }

        /// <summary>
        /// Holds the static lock for the whole run, including backup, transfer and cleanup.
        /// </summary>
        public cPatientDTO SynchronizePatientData(Guid poPatientId, string ptAuthToken, bool pbGetNewPatient, aChoosePatientProfileDialog poDialog)
        {
            lock (soSyncLock)
            {
                return SynchronizePatientDataInternal(poPatientId, ptAuthToken, pbGetNewPatient, poDialog);
            }
        }

        /// <summary>
        /// Runs one sync with a backup or cleanup guarantee. pbGetNewPatient downloads into a new
        /// directory. Otherwise an existing patient is uploaded or two-way synced, depending on
        /// whether it has an online user.
        /// </summary>
        private cPatientDTO SynchronizePatientDataInternal(Guid poPatientId, string ptAuthToken, bool pbGetNewPatient, aChoosePatientProfileDialog poDialog)
        {
            DirectoryInfo loBackupDir = null;
            DirectoryInfo loPatientDir = null;

            // For a new patient this becomes the id of the directory actually created, so the
            // cleanup deletes the right patient.
            Guid soLastPatientId = poPatientId;

            // check space, storage directory may be mapped to a network path
            CheckDiskSpace();

            // 1) Save backup
            if (!pbGetNewPatient)
            {
                // Only existing patients are backed up; a new patient is rolled back by deleting
                // it instead.
                this.CreateBackup(poPatientId, out loBackupDir, out loPatientDir);
            }
            bool bSuccess = false;
            try
            {
                // 2) get patient from server

                cPatientDTO loPatient;

                // check if a corresponding local patient is already present -> if not create
                //      -> create new patient dir
                //      -> server to client
                //  -> if yes use this patient
                if (pbGetNewPatient)
                {
                    // Here poPatientId is the online patient id; it is also tried first as the
                    // local directory id.
                    var tSyncId = soLastPatientId;
                    // only get patient (so not existing) => create new patient
                    if (!this.TryCreatePatientDirectory(tSyncId, 10, out soLastPatientId, out loPatientDir))
                        throw new InvalidOperationException("Could not create patient directory for online patient id " + tSyncId.ToString());

                    loPatient = this.SynchronizePatientDataGetOnly(tSyncId, soLastPatientId, ptAuthToken);
                }
                else
                {
                    // update an existing patient (second: send patient -> needs an exisiting patient on client and of cause sends an existing patient), check status
                    // if neither send nor get only -> get and send -> check profile etc.

                    loPatient = this.moPatientDataSource.GetPatientById(poPatientId, this.mbUseCache);
                    if (loPatient == null)
                        throw new InvalidOperationException("Patient " + poPatientId + " does not exist");

                    // An empty OnlineUserId marks a patient never uploaded, which takes the
                    // send-only path.
                    if (loPatient.OnlineUserId == Guid.Empty)
                    {
                        loPatient = this.SynchronizePatientDataSendOnly(loPatient, ptAuthToken);
                    }
                    else
                    {
                        loPatient = this.SynchronizePatientDataGetAndSend(loPatient, ptAuthToken, poDialog);
                    }
                }


                // save sync state to patient
                loPatient.LastClientSyncTimeStamp = DateTime.UtcNow;
                // Persists the new client sync time together with any online ids or server time
                // set during the sync.
                this.moPatientDataSource.UpdatePatient(loPatient, pbUseCache: this.mbUseCache);
                this.FlushCaches(poPatientId);
                // After flushing, the profile file's write time is set to exactly
                // LastClientSyncTimeStamp, so the next SyncProfile sees no local profile change
                // until the file is written again.
                using (var loLock = new cPatientLock(this.mtPatientDirectory, loPatient.Id, true))
                {
                    using (var loArchive = new cZipArchiveProfile(this.mtPatientDirectory, loPatient.Id))
                    {
                        File.SetLastWriteTimeUtc(loArchive.FileInfo.FullName, loPatient.LastClientSyncTimeStamp);
                    }
                }

                // Set only after every step has finished; any exception leaves it false for the
                // finally block.
                bSuccess = true;
                return loPatient;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Cleanup runs on success, failure and cancellation alike.
                if (pbGetNewPatient)
                {
                    //remove patient data (if created as new patient)
                    if (!bSuccess && loPatientDir != null)
                    {
                        // Deletes the new patient only if its directory was created; failing
                        // before that leaves nothing to remove.
                        this.moPatientDataSource.DeletePatientById(soLastPatientId, pbUseCache: this.mbUseCache);
                    }
                }
                else
                {
                    // On failure the backup is restored first; the backup directory is deleted in
                    // every outcome.
                    if (!bSuccess)
                    {
                        //restore backup, if something bad has happened
                        this.RestoreBackup(poPatientId, loBackupDir, loPatientDir);
                    }

                    //remove backup
                    cIO.DeleteDirectoryRecursively(loBackupDir);
                }
            }
        }

        /// <summary>
        /// Logs in with poAuthData, syncs the existing patient, and returns its online id. A failed
        /// login or a user cancel returns Guid.Empty; other exceptions propagate after
        /// cAuthLoginLogout is disposed.
        /// </summary>
        public Guid SynchronizePatientData(Guid poPatientId, iAuthData poAuthData, aChoosePatientProfileDialog poDialog)
        {
            try
            {
                using (var moAuthLoginLogout = new cAuthLoginLogout(this.moWebServiceProxy.GetAuthService(), poAuthData))
                {
                    if (!moAuthLoginLogout.LoginSuccess)
                        return Guid.Empty;

                    return this.SynchronizePatientData(poPatientId, moAuthLoginLogout.AuthToken, false, poDialog).OnlineId;
                }
            }
            catch (cSyncCancelledException)
            {
                return Guid.Empty;
            }
        }
    }

    #endregion
}
