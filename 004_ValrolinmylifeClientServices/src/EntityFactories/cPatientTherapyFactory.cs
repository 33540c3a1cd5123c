/*
 * Converts diabetes therapy data between cPatientTherapy and cPatientTherapyDTO through the shared
 * converters. Therapy type and diabetes type become integers, and the diagnosis, start and end
 * dates become the DTO's date form. Both directions return null for null input.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cPatientTherapyFactory
    {
        private readonly cDataTransportTypeConverters mConverters;

        public cPatientTherapyFactory(cDataTransportTypeConverters pConverters)
        {
            mConverters = pConverters;

        }


        /// <summary>
        /// Builds the entity through its constructor rather than an initializer, so the arguments
        /// are positional and must follow the constructor's parameter order. Note that TherapyEnd
        /// is passed before TherapyStart. The reverse direction writes the entity's Id back into
        /// PatientTherapyId.
        /// </summary>
        public cPatientTherapy FromDataTransport(cPatientTherapyDTO pData)
        {
            if(pData == null)
            {
                return null;
            }


            return new cPatientTherapy
                (
                    pData.PatientTherapyId,
                    pData.PatientId,
                    mConverters.DiabetesTherapyTypeConverter.ToDiabetesTherapyType(pData.DiabetesTherapyType),
                    mConverters.DateTypeConverter.ToLocalDateType(pData.DiagnosisDate),
                    mConverters.DiabetesTypeConverter.ToDiabetesType (pData.DiabetesType),
                    pData.Insulin,
                    pData.LongActingInsulin,
                    pData.ShortActingInsulin,
                    pData.NameOfPhysician,
                    mConverters.DateTypeConverter.ToLocalDateType ( pData.TherapyEnd),
                    mConverters.DateTypeConverter.ToLocalDateType ( pData.TherapyStart),
                    pData.Notes);
        }



        /// <summary>
        /// Uses an initializer, so names rather than positions tie each value to its DTO field. The
        /// two types go out as integers and the three dates through ToDate.
        /// </summary>
        public cPatientTherapyDTO ToDataTransport(cPatientTherapy pData)
        {
            if (pData == null)
            {
                return null;
            }

            return new cPatientTherapyDTO
            {
                PatientTherapyId = pData.Id,
                PatientId = pData.PatientId,
                DiabetesTherapyType = mConverters.DiabetesTherapyTypeConverter.ToInt(pData.DiabetesTherapyType),
                DiagnosisDate = mConverters.DateTypeConverter.ToDate(pData.DiagnosisDate),
                DiabetesType = mConverters.DiabetesTypeConverter.ToInt(pData.DiabetesType),
                Insulin = pData.Insulin,
                LongActingInsulin = pData.LongActingInsulin,
                ShortActingInsulin = pData.ShortActingInsulin,
                NameOfPhysician = pData.NameOfPhysician,
                TherapyEnd = mConverters.DateTypeConverter.ToDate(pData.TherapyEnd),
                TherapyStart = mConverters.DateTypeConverter.ToDate(pData.TherapyStart),
                Notes = pData.Notes
            };

        }



    }



}
