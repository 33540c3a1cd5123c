using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Exception;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Serialization;

namespace Valrolin.mylife.Data.ZipFileAccess.Zip.Archive
{
    /// <summary>
    /// Per-patient readout archive, stored as devicereadout_&lt;patientId&gt;_&lt;crc&gt;.mylife.
    /// </summary>
    public class cZipArchiveDeviceReadout : aZipArchive<cZipArchiveDeviceReadout>
    {
        #region Constants
        private const string FILE_NAME_FORMAT_BEFORE_CRC = "devicereadout_{0}_";
        private const string FILE_NAME_FORMAT_AFTER_CRC = ".mylife";

        #endregion

        public cZipArchiveDeviceReadout(string ptDirectory, Guid poPatientId)
            : base(ptDirectory, poPatientId.ToString(), string.Format(FILE_NAME_FORMAT_BEFORE_CRC, poPatientId), FILE_NAME_FORMAT_AFTER_CRC, true)
        {
            this.ZipEntryDeviceReadout = new cZipEntryDeviceReadout(this, poPatientId);
        }

        /// <summary>
        /// Loads an uploaded archive; the patient id comes from the zip entry name.
        /// </summary>
        public cZipArchiveDeviceReadout(byte[] paData)
            : base(paData)
        {

            Guid loPatientId;
            try
            {
                loPatientId = aZipEntry<cDeviceUploadDTO, cZipArchiveDeviceReadout>.ExtractPatientId("devicereadout", Archive);
            }
            catch (cZipFileLoadNoZipEntryException) // backwards compatibility (if there is no glucose, etc.)
            {
                loPatientId = Guid.Empty;
            }
            ZipEntryDeviceReadout = new cZipEntryDeviceReadout(this, loPatientId);

            // check once
            cDeviceUploadDTO loFirst;
            // Only the first entry's patient id is compared with the id taken from the entry name.
            if (this.ZipEntryDeviceReadout.TryGetObject(out loFirst))
            {
                if (loFirst.PatientId != loPatientId)
                {
                    throw new InvalidOperationException("patient id " + loPatientId + " extracted from the zip entry name does not match the id in the first entry " + loFirst.PatientId);
                }
            }
        }

        /// <summary>
        /// Loads a client upload and fills in fields the client's older format lacks from the local
        /// archive.
        /// </summary>
        public cZipArchiveDeviceReadout(byte[] paData, cZipArchiveDeviceReadout poLocalArchive) : this(paData)
        {
            CheckEntriesVersion(poLocalArchive);
        }

        public aZipEntry<cDeviceUploadDTO, cZipArchiveDeviceReadout> ZipEntryDeviceReadout { get; private set; }

        protected override void CheckEntriesVersion(cZipArchiveDeviceReadout poLocalArchive)
        {
            //Check all entrie`s version, since they should all be the same!
            //Android/iOS-App will probably not send us any glucose or activity readouts, so we have to get them from our local archive
            var loLocalGlucoseEntry = poLocalArchive.ZipEntryDeviceReadout;
            // An empty version means the archive has no entries, so there is nothing to merge.
            var lcEntryDataVersion = ZipEntryDeviceReadout.ExtractCurrentVersion();

            // In case there are no entries in the zip folder it is never created, so no version exists. In this case we do not need to do anything here.
            if (string.IsNullOrEmpty(lcEntryDataVersion))
            {
                return;
            }

            // Version 1_7 is used as sent, with no merge.
            if (lcEntryDataVersion != "1_7")
            {
                List<cDeviceUploadDTO> loLocalGlucoseList = null;
                List<cDeviceUploadDTO> loDeviceReadoutList = null;
                if (this.ZipEntryDeviceReadout != null)
                {
                    this.ZipEntryDeviceReadout.TryGetList(out loDeviceReadoutList);
                }
                if (loLocalGlucoseEntry != null)
                {
                    loLocalGlucoseEntry.TryGetList(out loLocalGlucoseList);
                }
                List<cDeviceUploadDTO> loUploadList = new List<cDeviceUploadDTO>();
                if (loDeviceReadoutList != null)
                {
                    if (loLocalGlucoseList != null)
                    {
                        // Every client readout is kept; those whose Id also exists locally take
                        // the fields the older format lacks from the local readout.
                        foreach (var loClientUpload in loDeviceReadoutList)
                        {
                            // SingleOrDefault throws if two local readouts share an Id.
                            var loLocalUpload = loLocalGlucoseList.SingleOrDefault(x => x.Id == loClientUpload.Id);
                            if (loLocalUpload != null)
                            {
                                // Uploads older than 1_5 lack the time delta, version and 1_5 pump
                                // settings, so these are copied from the local readout.
                                if (cArchiveEntryHelper.DataVersionIsLowerThan(lcEntryDataVersion, "1_5"))
                                {
                                    loClientUpload.TimeDeltaInSeconds = loLocalUpload.TimeDeltaInSeconds;
                                    loClientUpload.Version = loLocalUpload.Version;
                                    loClientUpload.YpsopumpSettings15 = loLocalUpload.YpsopumpSettings15;
                                }

                                // Uploads older than 1_6 also lack the 1_5.1 settings and service
                                // versions; a 1_4 upload takes both groups.
                                if (cArchiveEntryHelper.DataVersionIsLowerThan(lcEntryDataVersion, "1_6"))
                                {
                                    loClientUpload.YpsopumpSettings151 = loLocalUpload.YpsopumpSettings151;
                                    loClientUpload.PumpBaseServiceVersion = loLocalUpload.PumpBaseServiceVersion;
                                    loClientUpload.SettingsServiceVersion = loLocalUpload.SettingsServiceVersion;
                                    loClientUpload.HistoryServiceVersion = loLocalUpload.HistoryServiceVersion;
                                }
                            }
                            loUploadList.Add(loClientUpload);
                        }
                    }
                    else
                    {
                        loUploadList = loDeviceReadoutList;
                    }
                    // Replaces the uploaded list with the merged one; with no local list, the
                    // client list is written back unchanged.
                    this.ZipEntryDeviceReadout.PutList(loUploadList);
                }
            }
        }
    }
}
