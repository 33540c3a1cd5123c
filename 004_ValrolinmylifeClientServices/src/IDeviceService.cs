/*
 * Contract for per-patient device records and their uploads. It covers adding, removing, updating
 * and listing devices, and looking a device up by serial number and type id. It also records and
 * lists uploads in entity or transport form, reports latest upload instants, and maps SiDiary
 * device type ids to mylife ones.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using NodaTime;

namespace Valrolin.mylife.Client.Services
{
    public interface iDeviceService
    {
        cDevice AddDevice(cDevice poDevice, Guid poPatientId);

        void RemoveDevice(Guid poPatientId, Guid poDeviceId);

        cDevice UpdateDevice(cDevice poUpdatedDevice);

        cDevice[] GetPatientDevices(Guid poPatientId);

        /// <summary>
        /// Follows the Try pattern, returning a found flag with the device as an out value.
        /// </summary>
        bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, out cDevice poDevice);

        /// <summary>
        /// This overload also takes the set of patient ids to search within.
        /// </summary>
        bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, out cDevice poDevice,
            IEnumerable<Guid> poPatientIds);

        cGenericTypeCollection<cDeviceType> GetDeviceTypes();

        cDeviceUpload AddDeviceUpload(cDeviceUpload poDeviceUpload);

        cDeviceUpload[] GetDeviceUploads(Guid poPatientId);

        cDeviceUpload[] GetDeviceUploads(Guid poPatientId,
            Func<cDeviceUpload, bool> poWhere);

        cDeviceUploadDTO[] GetDeviceUploadsDTOs(Guid poPatientId);

        cDeviceUpload[] GetDeviceUploadsFromDTOs(cDeviceUploadDTO[] parrDeviceUploadDTOs);

        Instant? GetLastDeviceUploadDateTime(Guid poPatientId);

        Instant? GetMaxDeviceUploadDateTimeEventDateTime(Guid poPatientId);

        List<cDeviceUpload> GetDevicesLastSync(List<cDeviceUpload> poPatientDeviceUploads);

        int GetMylifeDeviceTypeIDFromSiDiaryDeviceTypeID(int piSiDiaryDeviceTypeID);

        /// <summary>
        /// Same mapping as the int overload, but for a type id given as a string.
        /// </summary>
        int GetMylifeDeviceTypeIDFromSiDiaryDeviceTypeID(string ptSiDiaryDeviceTypeID);

        string CheckOldDeviceSerialNumber(string ptSerialNumber, int piDeviceTypeId);
    }
}
