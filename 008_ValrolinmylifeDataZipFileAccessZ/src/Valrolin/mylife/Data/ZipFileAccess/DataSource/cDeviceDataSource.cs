/*
 * Manages device records and device uploads for patients stored under one directory. Device
 * records go through a per-patient cCacheProfile: each method calls EnsureLoaded, then reads or
 * replaces the Devices list under DirtySyncLock and marks the Devices entry with SetDirty, while
 * this class itself never writes that list to the zip. The one exception is PutDevices with
 * pbUseCache false, which writes straight to the patient archive. Device uploads skip the cache
 * and are read and written in a cZipArchiveDeviceReadout under a cPatientLock. A serial-number
 * lookup can scan every patient whose directory name parses as a Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Archive;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;

namespace Valrolin.mylife.Data.ZipFileAccess.DataSource
{
    public class cDeviceDataSource : IDeviceDataSource
    {
        private string mtDirectory;

        /// <summary>
        /// Handed to every cache profile this source requests.
        /// </summary>
        private cProfileAsyncEvents moAsyncEventHandlers;

        public cDeviceDataSource(string ptDirectory, cProfileAsyncEvents poAsyncEventHandlers)
        {
            mtDirectory = ptDirectory;
            moAsyncEventHandlers = poAsyncEventHandlers;
        }

        public cCacheProfile GetCacheProfile(Guid poPatient)
        {
            return cCacheProfile.GetInstance(mtDirectory, poPatient, moAsyncEventHandlers);
        }

        public cDeviceDTO AddDevice(cDeviceDTO poDevice)
        {
            var loCache = GetCacheProfile(poDevice.PatientId);
            loCache.EnsureLoaded();
            lock (loCache.DirtySyncLock)
            {
                var loList = loCache.Devices;

                if (loList == null)
                {
                    loList = new List<cDeviceDTO>();
                    loCache.Devices = loList;
                }

                // Appends the result of Clone rather than poDevice, and returns the caller's
                // object unchanged.
                loList.Add(poDevice.Clone<cDeviceDTO>());
                loCache.SetDirty(cCacheProfile.eCachedZipEntry.Devices);
            }
            return poDevice;
        }

        /// <summary>
        /// Every device is checked before anything changes, so a mismatched PatientId throws
        /// InvalidOperationException and leaves the stored list untouched. Null poDevices becomes
        /// an empty list, which clears the cached devices.
        /// </summary>
        public void PutDevices(Guid poPatientId, IEnumerable<cDeviceDTO> poDevices, bool pbUseCache = true)
        {
            var loList = new List<cDeviceDTO>();
            if (poDevices != null)
            {
                foreach (var loDevice in poDevices)
                {
                    if (loDevice.PatientId != poPatientId)
                    { 
                        throw new InvalidOperationException(
                            string.Format(MylifeTranslationDesigner.GetString("Error_PatientAndDeviceNotMatching"),
                                          loDevice.SerialNumber, poPatientId));
                    }

                    loList.Add(loDevice.Clone<cDeviceDTO>());
                }
            }

            if (pbUseCache)
            {
                var loCache = GetCacheProfile(poPatientId);
                loCache.EnsureLoaded();

                lock (loCache.DirtySyncLock)
                {
                    loCache.Devices = loList;
                    loCache.SetDirty(cCacheProfile.eCachedZipEntry.Devices);
                }
            }
            else
            {
                // This path bypasses the cache and hands poDevices to the patient's zip archive
                // directly.
                cPatientDataSource.AccessZipFileDirectly(mtDirectory, poPatientId, loArchive => loArchive.ZipEntryDevices.PutList(poDevices));
            }
        }

        /// <summary>
        /// Soft removal: matching devices stay in the list and only get RemoveDate set, which drops
        /// them from the GetActiveDevices result.
        /// </summary>
        public void RemoveDevice(Guid poPatientId, Guid poDeviceId, long pdtRemoveDate)
        {
            var loCache = this.GetCacheProfile(poPatientId);
            loCache.EnsureLoaded();

            lock (loCache.DirtySyncLock)
            {
                var loDevices = loCache.Devices;
                var lbHasChanged = false;
                if (loDevices != null)
                {
                    foreach (var loDevice in loDevices.Where(loDevice => loDevice.DeviceId == poDeviceId && loDevice.PatientId == poPatientId))
                    {
                        lbHasChanged = true;
                        loDevice.RemoveDate = pdtRemoveDate;
                    }
                }

                // The entry is marked dirty only if at least one device matched.
                if (lbHasChanged)
                    loCache.SetDirty(cCacheProfile.eCachedZipEntry.Devices);
            }
        }

        public cDeviceDTO UpdateDevice(cDeviceDTO poDevice)
        {
            var loCache = GetCacheProfile(poDevice.PatientId);
            loCache.EnsureLoaded();
           
            lock (loCache.DirtySyncLock)
            {
                var loList = loCache.Devices;
                // RemoveAll drops every entry with this DeviceId, and only one entry is added
                // back. For example, two stored entries with id X become a single new entry. A
                // null list or zero matches throws ArgumentException, and nothing is changed.
                if (loList == null || loList.RemoveAll(loDevice => loDevice.DeviceId == poDevice.DeviceId) == 0)
                    throw new ArgumentException(
                        string.Format(MylifeTranslationDesigner.GetString("Error_DeviceNotFound"), poDevice.DeviceId),
                        nameof(poDevice));

                loList.Add(poDevice.Clone<cDeviceDTO>());
                loCache.SetDirty(cCacheProfile.eCachedZipEntry.Devices);
            }
            return poDevice;
        }

        public cDeviceDTO[] GetDevicesFor(Guid poPatientId)
        {
            try
            {
                var loCache = this.GetCacheProfile(poPatientId);
                loCache.EnsureLoaded();

                lock (loCache.DirtySyncLock)
                {
                    // Only active devices are returned, cloned while the lock is still held.
                    return loCache.GetActiveDevices().Select(loDevice => loDevice.Clone<cDeviceDTO>()).ToArray();
                }
            }
            catch (Exception loEx)
            {
                // Logs the error and rethrows the original exception.
                aLogger.LogException(this, loEx);
                throw;
            }
        }

        public bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, out cDeviceDTO poDevice)
        {
            // Searches every patient whose directory name parses as a Guid.
            return TryGetDevice(ptDeviceSerialNo, piDeviceTypeID, cPatientDataSource.GetGuidsFromDirectoryNames(mtDirectory), out poDevice);
        }

        public bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, IEnumerable<Guid> poPatientIds, out cDeviceDTO poDevice)
        {
            // The query is lazy: GetDevicesFor runs patient by patient, and the enumeration stops
            // at the second match. A device counts only if it has no RemoveDate and its serial
            // number and type id both match.
            using (var loIt = poPatientIds.SelectMany(loGuid => GetDevicesFor(loGuid), (loGuid, loDevice) => new { loGuid, loDevice })
                                          .Where(t => t.loDevice.RemoveDate == null && t.loDevice.SerialNumber == ptDeviceSerialNo && t.loDevice.DeviceTypeId == piDeviceTypeID)
                                          .Select(t => t.loDevice).GetEnumerator())
            {
                if (loIt.MoveNext())
                {
                    poDevice = loIt.Current;
                    // A second match means the serial number is ambiguous. A plain exception is
                    // logged, then a localized one is thrown.
                    if (loIt.MoveNext())
                    {
                        var loException = new InvalidOperationException();
                        aLogger.LogException(this, loException);
                        throw new InvalidOperationException(string.Format(MylifeTranslationDesigner.GetString("Error_AmbiguousSerialNumber"), ptDeviceSerialNo));

                    }
                    else
                    {
                        return true;
                    }

                }
            }
            // With no match, the out value is null and the method returns false.
            poDevice = null;
            return false;
        }


        public cDeviceUploadDTO AddDeviceUpload(cDeviceUploadDTO poDeviceUpload)
        {
            // The whole readout list is read, extended by one entry and written back while the
            // patient lock is held.
            using (new cPatientLock(mtDirectory, poDeviceUpload.PatientId, true))
            {
                using (var loArchive = new cZipArchiveDeviceReadout(mtDirectory, poDeviceUpload.PatientId))
                {
                    if (!loArchive.ZipEntryDeviceReadout.TryGetList(out var loDeviceReadoutsFromZip))
                        loDeviceReadoutsFromZip = new List<cDeviceUploadDTO>();

                    loDeviceReadoutsFromZip.Add(poDeviceUpload);

                    loArchive.ZipEntryDeviceReadout.PutList(loDeviceReadoutsFromZip);
                }
            }
            return poDeviceUpload;
        }

        /// <summary>
        /// The first upload's PatientId decides which archive receives all the uploads. Empty input
        /// is returned as is, without taking a lock. If there is no stored entry yet, the input is
        /// written unchanged. Otherwise only uploads with an Id not already stored are added. For
        /// example, stored {1,2} and input {2,3} become {1,2,3}, and that merged list is returned.
        /// </summary>
        public IEnumerable<cDeviceUploadDTO> AddNewDeviceUploads(IEnumerable<cDeviceUploadDTO> poDeviceUploads)
        {
            using (var loEnum = poDeviceUploads.GetEnumerator())
                if (loEnum.MoveNext())
                {
                    var lPatientId = loEnum.Current.PatientId;
                    using (new cPatientLock(mtDirectory, lPatientId, true))
                    {
                        using (var loArchive = new cZipArchiveDeviceReadout(mtDirectory, lPatientId))
                        {
                            if (!loArchive.ZipEntryDeviceReadout.TryGetList(out var loDeviceReadoutsFromZip))
                            {
                                loArchive.ZipEntryDeviceReadout.PutList(poDeviceUploads);
                                return poDeviceUploads;
                            }

                            // Enumerates poDeviceUploads again after the first element was read
                            // above.
                            foreach (var loUpload in poDeviceUploads)
                            {
                                if (!loDeviceReadoutsFromZip.Any(loEntry => loEntry.Id == loUpload.Id))
                                    loDeviceReadoutsFromZip.Add(loUpload);
                            }

                            loArchive.ZipEntryDeviceReadout.PutList(loDeviceReadoutsFromZip);
                            return loDeviceReadoutsFromZip;
                        }
                    }
                }

            return poDeviceUploads;
        }

        public cDeviceUploadDTO[] GetDeviceUploads(Guid poPatientId)
        {
            using (new cPatientLock(mtDirectory, poPatientId, true))
            {
                using (var loArchive = new cZipArchiveDeviceReadout(mtDirectory, poPatientId))
                {
                    if (loArchive.ZipEntryDeviceReadout.TryGetList(out var loDeviceReadoutsFromZip))
                        return loDeviceReadoutsFromZip.ToArray();
                }
            }

            // An absent readout entry gives an empty array.
            return new cDeviceUploadDTO[] { };
        }

        /// <summary>
        /// Returns the raw bytes of the whole readout archive, read while the patient lock is held.
        /// </summary>
        public byte[] GetDeviceZipFileContent(Guid poPatientId)
        {
            using (new cPatientLock(mtDirectory, poPatientId, true))
            {
                using (var loArchive = new cZipArchiveDeviceReadout(mtDirectory, poPatientId))
                {
                    return loArchive.ToByteArray();
                }
            }
        }
    }
}
