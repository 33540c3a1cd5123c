/*
 * Manages a patient's devices, device types and device uploads by converting client entities to
 * DTOs and back through the injected factories. Storage goes through the device, online and event
 * data sources taken from iDataSources at construction. Device lookups by serial number can
 * rewrite the serial for some device type ids before or after the search. Device types come from
 * the online source and are filtered or renamed by toggle switch settings. Upload times are
 * combined with the patient's last event to find the latest known activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.Entities;
using NodaTime;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Holds no mutable state of its own; every call goes straight through to the data sources and
    /// factories set in the constructor.
    /// </summary>
    public class cDeviceService : iDeviceService
    {
        #region Attributes

        private readonly cDateTimeService moDateTimeService;
        private readonly IDeviceDataSource moDeviceDataSource;
        private readonly cDeviceFactory moDeviceFactory;
        private readonly cDeviceTypeFactory moDeviceTypeFactory;
        private readonly cDeviceUploadFactory moDeviceUploadFactory;
        private readonly IOnlineDataSource moOnlineDataSource;
        private readonly IEventDataSource moEventDataSource;

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new instance of cDeviceService.
        /// </summary>
        /// <param name="poDataSources">The <see cref="iDataSources"/> .</param>
        public cDeviceService( cDeviceFactory poDeviceFactory, cDeviceTypeFactory poDeviceTypeFactory, cDeviceUploadFactory poDeviceUploadFactory, iDataSources poDataSources, cDateTimeService poDateTimeService )
        {
            moDeviceFactory = poDeviceFactory;
            moDeviceTypeFactory = poDeviceTypeFactory;
            moDeviceUploadFactory = poDeviceUploadFactory;
            moDeviceDataSource = poDataSources.GetDeviceDataSource();
            moDateTimeService = poDateTimeService;
            // The online data source is the only one that receives the date-time service.
            moOnlineDataSource = poDataSources.GetOnlineDataSource(poDateTimeService);
            moEventDataSource = poDataSources.GetEventDataSource();
        }

        /// <summary>
        /// The returned entity is built from the local DTO after the add call, not from a value
        /// returned by the data source.
        /// </summary>
        public cDevice AddDevice( cDevice poDevice, Guid poPatientId )
        {
            var loDeviceDTO = moDeviceFactory.ToDataTransport(poDevice);
            // AddDate is stored as Unix ticks taken from the injected date-time service, not from
            // the system clock.
            loDeviceDTO.AddDate = moDateTimeService.Now.ToUnixTimeTicks();
            loDeviceDTO.PatientId = poPatientId;
            moDeviceDataSource.AddDevice( loDeviceDTO );

            return moDeviceFactory.FromDataTransport( loDeviceDTO );
        }

        public void RemoveDevice( Guid poPatientId, Guid poDeviceId )
        {
            // The removal time is passed to the data source as Unix ticks, in the same form
            // AddDevice uses for AddDate.
            moDeviceDataSource.RemoveDevice(poPatientId, poDeviceId, moDateTimeService.Now.ToUnixTimeTicks());
        }

        public cDevice UpdateDevice( cDevice poUpdatedDevice )
        {
            // Any exception raised while building or writing the debug line is logged and
            // swallowed, so the update below still runs.
            try
            {
                aLogger.LogDebug(GetType(), "-> cDevice UpdateDevice( cDevice poUpdatedDevice )   cDevice  DeviceId : " +  poUpdatedDevice.DeviceId + ", cDevice DeviceTypeId : " + poUpdatedDevice.DeviceTypeId + ", cDevice SerialNumber: " + poUpdatedDevice.SerialNumber + ", cDevice  ValidationHeaderText : " + poUpdatedDevice.ValidationHeaderText + ", cDevice  MappedPatientId : " + poUpdatedDevice.MappedPatientId + ", cDevice  IsDirty : " + poUpdatedDevice.IsDirty + ", " );
            }
            catch (Exception ex)
            {
                aLogger.LogException(this, ex);
            }

            // Unlike AddDevice, the result here is built from the DTO that the data source
            // returns.
            var loDTO = moDeviceDataSource.UpdateDevice( moDeviceFactory.ToDataTransport(poUpdatedDevice) );
            return moDeviceFactory.FromDataTransport(loDTO);
        }

        public cDevice[] GetPatientDevices( Guid poPatientId )
        {
            return Array.ConvertAll(moDeviceDataSource.GetDevicesFor(poPatientId)
                                    , item => moDeviceFactory.FromDataTransport(item));
        }

        /// <summary>
        /// This lookup is not limited to any patient, unlike the overload below.
        /// </summary>
        public bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeID,  out cDevice poDevice )
        {
            cDeviceDTO loDeviceDTO;
            if( moDeviceDataSource.TryGetDevice( ptDeviceSerialNo, piDeviceTypeID, out loDeviceDTO) )
            {
                poDevice = moDeviceFactory.FromDataTransport(loDeviceDTO);
                return true;
            }
            poDevice = null;
            return false;
        }
        /// <summary>
        /// A null patient list returns false without querying the data source.
        /// </summary>
        public bool TryGetDevice(string ptDeviceSerialNo, int piDeviceTypeId, out cDevice poDevice, IEnumerable<Guid> poPatientIds )
        {
            if (poPatientIds == null)
            {
                poDevice = null;
                return false;
            }

            cDeviceDTO loDeviceDTO;
            
            //piDeviceTypeId == 3 CgmDexcom
            if ((piDeviceTypeId == 3))
            {
                // Drops the last two characters, so "ABCDEFGH12" is searched as "ABCDEFGH"; a
                // serial shorter than two characters makes Remove throw.
                string cutSerialNumber = ptDeviceSerialNo.Remove(ptDeviceSerialNo.Length - 2, 2);

                if(moDeviceDataSource.TryGetDevice(cutSerialNumber, piDeviceTypeId, poPatientIds, out loDeviceDTO))
                {
                    poDevice = moDeviceFactory.FromDataTransport(loDeviceDTO);
                    // The caller gets back the full serial it supplied, not the shortened one that
                    // is stored.
                    poDevice.SerialNumber = ptDeviceSerialNo;
                    return true;
                }
            }

            // For type 3 this runs only when the shortened search fails; for every other type it
            // is the only search.
            if (moDeviceDataSource.TryGetDevice(ptDeviceSerialNo, piDeviceTypeId, poPatientIds, out loDeviceDTO))
            {
                poDevice = moDeviceFactory.FromDataTransport(loDeviceDTO);
                return true;
            }
            poDevice = null;
            return false;
        }

        /// <summary>
        /// Returns the serial to use for the device type; for types other than 136 and 135 the
        /// input comes back unchanged.
        /// </summary>
        public string CheckOldDeviceSerialNumber(string ptSerialNumber, int piDeviceTypeId)
        {
            string serialNumber = ptSerialNumber;

            //Hack for the no leading zeros in the device serial number in NovoRapid device data
            if (piDeviceTypeId == 136 
                || piDeviceTypeId == 135)
            {
                // Drops the first four characters, so "0012345678" becomes "345678"; input shorter
                // than four characters makes Substring throw.
                serialNumber = ptSerialNumber.Substring(4);

                //Lookup the device via the old serial, if found update that device the new serial number
                if (moDeviceDataSource.TryGetDevice(ptSerialNumber, piDeviceTypeId, out var loFoundDevice))
                {
                    loFoundDevice.SerialNumber = serialNumber;
                    moDeviceDataSource.UpdateDevice(loFoundDevice);
                }
            }
            return serialNumber;

        }

        public cGenericTypeCollection<cDeviceType> GetDeviceTypes()
        {
            // The list is fetched from the online source on every call, then passed through three
            // toggle-gated steps in the order below.
            var arrDeviceTypeDTOs = moOnlineDataSource.GetDeviceTypes();

            //Important: If a region gets disabled from BGMeter device, need to change the condition below accordingly
            if (cToggleSwitchService.Instance.DisableBGMeter)
            {
                //Filter out GPAD and EASD in altevo brand
                var list = arrDeviceTypeDTOs.ToList();
                // The manufacturer match ignores case, but the type names must match exactly.
                list.RemoveAll(x =>
                    x.Manufacturer.ToLower().Contains("altevo") &&
                    (x.Type == "Blood Glucose Monitor" || x.Type == "Continuous Glucose Monitor"));

                arrDeviceTypeDTOs = list.ToArray();
            }

            //Hack for RU: Remove altevo in SiDiary brand name
            if (cToggleSwitchService.Instance.IsNonMylifeBrand || cToggleSwitchService.Instance.Region == eRegions.RussiaPilot)
            {
                var list = arrDeviceTypeDTOs.ToList();
                // Replace is case-sensitive, so only the lowercase "altevo" is removed. It runs
                // after the filter above, so that filter still sees the original manufacturer
                // text.
                list.ForEach(x => x.Manufacturer = x.Manufacturer.Replace("altevo", ""));

                arrDeviceTypeDTOs = list.ToArray();
            }

            //Filter out omnipod device types
            if (cToggleSwitchService.Instance.DisableOmniPod)
            {
                var loDeviceTypeDTOs = arrDeviceTypeDTOs.ToList();
                // Matches "omnipod" anywhere in the name, ignoring case.
                loDeviceTypeDTOs.RemoveAll(x => x.Name.ToLower().Contains("omnipod"));
                arrDeviceTypeDTOs = loDeviceTypeDTOs.ToArray();
            }

            return new cGenericTypeCollection<cDeviceType>( Array.ConvertAll(arrDeviceTypeDTOs, item => moDeviceTypeFactory.FromDataTransport(item)).ToList() );
        }

        public cDeviceUpload AddDeviceUpload(cDeviceUpload poDeviceUpload)
        {
            // The returned upload is built from the DTO that the data source returns.
            var AddedDevice = moDeviceDataSource.AddDeviceUpload(moDeviceUploadFactory.ToDataTransport(poDeviceUpload));
            return moDeviceUploadFactory.FromDataTransport(AddedDevice);
        }

        public cDeviceUpload[] GetDeviceUploads(Guid poPatientId)
        {
            return GetDeviceUploads( poPatientId, loUpload => true );
        }

        /// <summary>
        /// The filter is applied to the converted entities, so every upload is converted even when
        /// most are rejected.
        /// </summary>
        public cDeviceUpload[] GetDeviceUploads(Guid poPatientId, Func<cDeviceUpload, Boolean> poFilter)
        {
            return moDeviceDataSource.GetDeviceUploads(poPatientId)
                .Select( loUploadDTO => new { loUploadDTO, loUpload = moDeviceUploadFactory.FromDataTransport(loUploadDTO) })
                .Where( d => poFilter(d.loUpload) )
                .Select( d => d.loUpload )
                .ToArray();
        }

        public cDeviceUpload[] GetDeviceUploadsFromDTOs(cDeviceUploadDTO[] parrDeviceUploadDTOs)
        {
            return Array.ConvertAll(parrDeviceUploadDTOs, item => moDeviceUploadFactory.FromDataTransport(item));
        }

        /// <summary>
        /// Returns the raw DTOs without conversion, for callers that later use
        /// GetDeviceUploadsFromDTOs.
        /// </summary>
        public cDeviceUploadDTO[] GetDeviceUploadsDTOs(Guid poPatientId)
        {
            return moDeviceDataSource.GetDeviceUploads(poPatientId);
        }

        /// <summary>
        /// GetDevicesFor runs as soon as this method is called, but the rest is deferred until
        /// enumeration. Enumeration keeps each device's upload whose Id equals that device's
        /// LastDeviceImportId. GetDeviceUploads is fetched once per device that has an import id.
        /// The times are sorted newest first, so the first element is the latest.
        /// </summary>
        private IEnumerable<long> QueryLastUploadDateTime(Guid poPatientId)
        {
            return moDeviceDataSource.GetDevicesFor(poPatientId)
                .Where( loDevice => loDevice.LastDeviceImportId.HasValue )
                .Select( loDevice => new { Device = loDevice, LastDeviceImportId = loDevice.LastDeviceImportId.Value } )
                .SelectMany( d => moDeviceDataSource.GetDeviceUploads(poPatientId), (d, loUpload) => new { d, loUpload } )
                .Where( d => d.loUpload.Id == d.d.LastDeviceImportId )
                .OrderByDescending( d => d.loUpload.UploadDateTime )
                .Select( d => d.loUpload.UploadDateTime );
        }

        public Instant? GetLastDeviceUploadDateTime( Guid poPatientId )
        {
            // Only the first, newest value is read; the using block disposes the enumerator.
            using (var loUploadTimes = QueryLastUploadDateTime(poPatientId).GetEnumerator())
            {
                try
                {
                    aLogger.LogDebug(GetType(), "NodaTime.Instant? GetLastDeviceUploadDateTime( " + poPatientId + "  ) ");
                }
                catch (Exception ex)
                {
                    aLogger.LogException(this, ex);
                }

                // If no device has a matching upload, nothing is yielded and null is returned.
                if (loUploadTimes.MoveNext())
                    return Instant.FromUnixTimeTicks( loUploadTimes.Current );
            }

            aLogger.LogDebug(GetType(), "Returns Null !!!!  NODA TIME ! ");
            return null;
        }


        public Instant? GetMaxDeviceUploadDateTimeEventDateTime(Guid poPatientId)
        {
            // The null-conditional yields null when the patient has no last event.
            long? liMaxEventDateTime = moEventDataSource.GetLastEvent(poPatientId)?.EventDateTime;

            long? liLastDeviceImportTime = null;
            using(var QueryResult = QueryLastUploadDateTime(poPatientId).GetEnumerator())
            {
                if (QueryResult.MoveNext())
                    liLastDeviceImportTime = QueryResult.Current;
            }

            // Takes the later of the two tick values: an upload at 100 and an event at 150 give
            // 150. Either value alone is returned as it is, and null is returned only when both
            // are missing.
            if (liLastDeviceImportTime.HasValue && liMaxEventDateTime.HasValue)
                return Instant.FromUnixTimeTicks( Math.Max( liLastDeviceImportTime.Value, liMaxEventDateTime.Value ));

            if (liLastDeviceImportTime.HasValue)
                return Instant.FromUnixTimeTicks(liLastDeviceImportTime.Value);

            if (liMaxEventDateTime.HasValue)
                return Instant.FromUnixTimeTicks(liMaxEventDateTime.Value);

            return null;
        }

        /// <summary>
        /// Keeps one upload per distinct DeviceSerialNumber, the one with the greatest
        /// UploadDateTime. Results follow the order in which each serial first appears. A group is
        /// never empty, so no null is added.
        /// </summary>
        public List<cDeviceUpload> GetDevicesLastSync(List<cDeviceUpload> poPatientDeviceUploads)
        {
            List<cDeviceUpload> loDevicesSyncParam = new List<cDeviceUpload>();

            //Groups the list of device uploads per serial number
            var deviceGroups = poPatientDeviceUploads.GroupBy(devcs => devcs.DeviceSerialNumber);
            foreach(var group in deviceGroups)
            {
                //Gets the most recent device upload from the group
                List<cDeviceUpload> deviceUploadList = new List<cDeviceUpload>();
                foreach(cDeviceUpload deviceUploadInGroup in group)
                {
                    deviceUploadList.Add(deviceUploadInGroup);
                }

                // OrderByDescending is stable, so among uploads with equal times the one that came
                // first in the input wins.
                deviceUploadList = deviceUploadList.OrderByDescending(x => x.UploadDateTime).ToList();

                //Adds the most recent device upload from the group
                cDeviceUpload deviceUploadMostRecent = deviceUploadList.FirstOrDefault();
                loDevicesSyncParam.Add(deviceUploadMostRecent);
            }


            return loDevicesSyncParam;
        }

        public int GetMylifeDeviceTypeIDFromSiDiaryDeviceTypeID(string ptSiDiaryDeviceTypeID)
        {
            // Searches the filtered list from GetDeviceTypes, so a type removed by a toggle is not
            // found; strings are compared exactly.
            var foundDevices = GetDeviceTypes().TypeDefinitions.Where(loDeviceTypeInList => loDeviceTypeInList.SIDiaryDeviceTypeMappingId == ptSiDiaryDeviceTypeID)
                                                                                               .Select(loDeviceTypeInList => loDeviceTypeInList.DeviceTypeId);

            // An unknown id throws ArgumentException; when several types match, the first one in
            // the list is returned.
            if (!foundDevices.Any())
                throw new ArgumentException("The SiDiaryDeviceTypeID: " + ptSiDiaryDeviceTypeID + " is unknown");

            return foundDevices.First();
        }

        public int GetMylifeDeviceTypeIDFromSiDiaryDeviceTypeID(int piSiDiaryDeviceTypeID)
        {
            // Converts the number to its string form, so 42 is looked up as "42".
            return GetMylifeDeviceTypeIDFromSiDiaryDeviceTypeID( piSiDiaryDeviceTypeID.ToString() );
        }

        #endregion
    }
}
