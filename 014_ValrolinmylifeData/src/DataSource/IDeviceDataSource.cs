using System;
using System.Collections.Generic;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface IDeviceDataSource
    {
        /// <summary>
        /// Add s new Device to a dataprovider
        /// </summary>
        cDeviceDTO AddDevice(cDeviceDTO poDevice);

        /// <summary>
        /// Removes a Device from the dataprovider
        /// </summary>
        void RemoveDevice(Guid poPatientId, Guid poDeviceId, long pdtRemoveDate);

        /// <summary>
        /// Updates the Device in the dataprovider
        /// </summary>
        cDeviceDTO UpdateDevice(cDeviceDTO poDevice);

        /// <summary>
        /// Returns a list of the Devices which are stored in the dataprovider
        /// </summary>
        cDeviceDTO[] GetDevicesFor(Guid poPatientId);

        /// <summary>
        /// Try to get  device. 
        /// </summary>
        /// <param name="ptDeviceSerialNo"></param>
        /// <param name="piDeviceTypeID"></param>
        /// <param name="poDevice"></param>
        /// <returns></returns>
        bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, out cDeviceDTO poDevice);

        /// <summary>
        /// Put a device without a diverge
        /// </summary>
        /// <param name="poPatientId"></param>
        /// <param name="poDevices"></param>
        /// <param name="pbUseCache"></param>
        void PutDevices(Guid poPatientId, IEnumerable<cDeviceDTO> poDevices, bool pbUseCache = true);

        /// <summary>
        /// Returns the stored upload, which may differ from the one passed in.
        /// </summary>
        cDeviceUploadDTO AddDeviceUpload(cDeviceUploadDTO poDeviceUpload);

        /// <summary>
        /// Adds a set of uploads and returns the stored results.
        /// </summary>
        IEnumerable<cDeviceUploadDTO> AddNewDeviceUploads(IEnumerable<cDeviceUploadDTO> poDeviceUploads);

        cDeviceUploadDTO[] GetDeviceUploads(Guid poPatientId);

        byte[] GetDeviceZipFileContent(Guid poPatientId);
        /// <summary>
        /// Overload of TryGetDevice that limits the lookup to the given patients.
        /// </summary>
        bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID, IEnumerable<Guid> poPatientIds, out cDeviceDTO poDevice);
    }
}
