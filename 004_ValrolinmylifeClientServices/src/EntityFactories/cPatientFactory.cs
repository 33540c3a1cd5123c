/*
 * Converts a patient between the client entity cPatient and the transport object cPatientDTO,
 * including its nested profile, therapy and devices. Date of birth, gender, height, weight and the
 * consent date go through the shared cDataTransportTypeConverters. Nested objects are handed to
 * the profile, therapy and device factories passed to the constructor. Reading from transport
 * accepts a null DTO and a null device array, while writing expects a non-null patient with a
 * device collection.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;
using System.Collections.Generic;
using System.Linq;
using NodaTime;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cPatientFactory
    {
        private readonly cDataTransportTypeConverters moConverters;
        private readonly cPatientProfileFactory moPatientProfileFactory;
        private readonly cPatientTherapyFactory moPatientTherapyFactory;
        private readonly cDeviceFactory moDeviceFactory;

        /// <summary>
        /// All four collaborators are injected and stored unchanged, and the class keeps no other
        /// state between calls.
        /// </summary>
        public cPatientFactory(cPatientProfileFactory poPatientProfileFactory,
                                cDataTransportTypeConverters poConverters,
                                cPatientTherapyFactory poPatientTherapyFactory,
                                cDeviceFactory poDeviceFactory)
        {
            moPatientProfileFactory = poPatientProfileFactory;
            moConverters = poConverters;
            moPatientTherapyFactory = poPatientTherapyFactory;
            moDeviceFactory = poDeviceFactory;

        }


        /// <summary>
        /// Returns null for a null DTO and otherwise builds the entity field by field. Profile and
        /// therapy go straight to their factories, which return null for null input, so a DTO
        /// without them yields a patient whose profile and therapy are null.
        /// </summary>
        public cPatient FromDataTransport(cPatientDTO poData)
        {
            if (poData == null)
            {
                return null;
            }

            // A missing consent date stays null instead of reaching the converter. A null device
            // array becomes an empty list. Otherwise each item is converted, and any device whose
            // DeviceTypeId is 2 is dropped, so such devices never appear in the entity and are not
            // written back by ToDataTransport.
            return new cPatient
            {
                Id = poData.Id,
                FirstName = poData.FirstName,
                MiddleName = poData.MiddleName,
                LastName = poData.LastName,
                DateOfBirth = moConverters.DateTypeConverter.ToLocalDateType(poData.DateOfBirth),
                Gender = moConverters.GenderTypeConverter.ToGenderType(poData.Gender),
                Height = moConverters.HeightTypeConverter.ToHeightType(poData.Height),
                Weight = moConverters.WeightTypeConverter.ToWeightType(poData.Weight),
                EmailAddress = poData.EmailAddress,
                Street = poData.Street,
                PhoneNumber1 = poData.PhoneNumber1,
                PhoneNumber2 = poData.PhoneNumber2,
                Notes = poData.Notes,
                PatientProfile = moPatientProfileFactory.FromDataTransport(poData.PatientProfile),
                PatientTherapy = moPatientTherapyFactory.FromDataTransport(poData.PatientTherapy),
                LastClientSyncTimeStamp = poData.LastClientSyncTimeStamp,
                LastServerSyncTimeStamp = poData.LastServerSyncTimeStamp,
                OnlineId = poData.OnlineId,
                OnlineUserId = poData.OnlineUserId,
                PatientConsentConfirmedDate = poData.PatientConsentConfirmationDate == null ? default(Instant?) : moConverters.InstantInTimeConverter.ToInstant(poData.PatientConsentConfirmationDate.Value),
                Devices = (poData.Devices != null) ? poData.Devices.Select(item => { return moDeviceFactory.FromDataTransport(item); }).Where(loDevice => (loDevice.DeviceTypeId != 2)).ToList() : new List<cDevice>()

            };
        }



        /// <summary>
        /// There is no null check on the patient, and Devices is enumerated directly, so it must be
        /// non-null. Every device present is converted, with no type filter on this side.
        /// </summary>
        public cPatientDTO ToDataTransport(cPatient pData)
        {
            // The consent date is converted only when present, so a null instant becomes a null
            // long in the DTO.
            var l_PatientConsentConfirmationDate = default(long?);
            if (pData.PatientConsentConfirmedDate.HasValue)
            {
                l_PatientConsentConfirmationDate = moConverters.InstantInTimeConverter.ToLong(pData.PatientConsentConfirmedDate.Value);
            }

            return new cPatientDTO
            {
                Id = pData.Id,
                FirstName = pData.FirstName,
                MiddleName = pData.MiddleName,
                LastName = pData.LastName,
                DateOfBirth = moConverters.DateTypeConverter.ToDate(pData.DateOfBirth),
                Gender = moConverters.GenderTypeConverter.ToInt(pData.Gender),
                Height = moConverters.HeightTypeConverter.ToDecimal(pData.Height),
                Weight = moConverters.WeightTypeConverter.ToDecimal(pData.Weight),
                EmailAddress = pData.EmailAddress,
                Street = pData.Street,
                PhoneNumber1 = pData.PhoneNumber1,
                PhoneNumber2 = pData.PhoneNumber2,
                Notes = pData.Notes,
                PatientProfile = moPatientProfileFactory.ToDataTransport( pData.PatientProfile),
                PatientTherapy = moPatientTherapyFactory.ToDataTransport(pData.PatientTherapy),
                Devices = pData.Devices.ToArray().Select (item => { return moDeviceFactory.ToDataTransport(item); }).ToArray<cDeviceDTO>(),
                LastClientSyncTimeStamp = pData.LastClientSyncTimeStamp,
                LastServerSyncTimeStamp = pData.LastServerSyncTimeStamp,
                OnlineId = pData.OnlineId,
                OnlineUserId = pData.OnlineUserId,
                PatientConsentConfirmationDate = l_PatientConsentConfirmationDate
            };
        }


    }
}
