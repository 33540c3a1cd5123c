/*
 * Converts device records between the client entity and the transfer object in both directions.
 * Every copied field keeps its name on both sides except the patient link. That link is held as
 * MappedPatientId on the entity and as PatientId on the transfer object.
 */
using System;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cDeviceFactory
    {
        /// <summary>
        /// No value is transformed in either direction. A device converted here and back through
        /// FromDataTransport therefore keeps the same value in every listed field.
        /// </summary>
        public cDeviceDTO ToDataTransport(cDevice poValue)
        {
            cDeviceDTO loDTO = new cDeviceDTO
            {
                DeviceId = poValue.DeviceId,
                DeviceTypeId = poValue.DeviceTypeId,
                SerialNumber = poValue.SerialNumber,
                PatientId = poValue.MappedPatientId,
                LastDeviceImportId = poValue.LastDeviceImportId,
                Active = poValue.Active,
                Version = poValue.Version,
                PumpBaseServiceVersion = poValue.PumpBaseServiceVersion,
                SettingsServiceVersion = poValue.SettingsServiceVersion,
                HistoryServiceVersion = poValue.HistoryServiceVersion
            };

            return loDTO;
        }

        /// <summary>
        /// MappedPatientId is filled from the transfer object's PatientId, mirroring
        /// ToDataTransport.
        /// </summary>
        public cDevice FromDataTransport(cDeviceDTO poValue)
        {
            cDevice loDevice = new cDevice
            {
                DeviceId = poValue.DeviceId,
                DeviceTypeId = poValue.DeviceTypeId,
                SerialNumber = poValue.SerialNumber,
                MappedPatientId = poValue.PatientId,
                LastDeviceImportId = poValue.LastDeviceImportId,
                Active = poValue.Active,
                Version = poValue.Version,
                PumpBaseServiceVersion = poValue.PumpBaseServiceVersion,
                SettingsServiceVersion = poValue.SettingsServiceVersion,
                HistoryServiceVersion = poValue.HistoryServiceVersion
            };

            return loDevice;
        }
    }
}
