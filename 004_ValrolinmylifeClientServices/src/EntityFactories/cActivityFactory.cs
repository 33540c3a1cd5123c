/*
 * Converts activity records between the client entity and its transfer object, in both directions.
 * Plain text fields pass through as they are. The date of birth, diabetes type, therapy type,
 * activity and gender each go through the matching member of the converter set passed to the
 * constructor.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories;

public class cActivityFactory
{
    /// <summary>
    /// Converter set supplied by the caller. Every coded field in both methods reads one of its
    /// members, so it must be set before either method runs.
    /// </summary>
    private cDataTransportTypeConverters moConverters;

    public cActivityFactory(cDataTransportTypeConverters poConverters)
    {
        moConverters = poConverters;
    }

    /// <summary>
    /// Only coded values are written. The display strings that FromDataTransport fills are not
    /// carried back to the transfer object.
    /// </summary>
    public cActivityDTO ToDataTransport(cActivity poValue)
    {
        return new cActivityDTO
        {
            ActivityDate = poValue.ActivityDate,
            PatientID = poValue.PatientID,
            FirstName = poValue.FirstName,
            LastName = poValue.LastName,
            DateOfBirth = moConverters.DateTypeConverter.ToDate(poValue.DateOfBirth),
            DiabetesType = moConverters.DiabetesTypeConverter.ToInt(poValue.DiabetesType),
            EmailAddress = poValue.EmailAddress,
            PhoneNumber = poValue.PhoneNumber,
            NameOfPhysician = poValue.NameOfPhysician,
            DiabetesTherapyType = moConverters.DiabetesTherapyTypeConverter.ToInt(poValue.DiabetesTherapyType),
            DeviceAndSerialNumber = poValue.DeviceAndSerialNumber,
            Activity = moConverters.ActivitiesConverter.ToInt(poValue.Activity),
            Gender = moConverters.GenderTypeConverter.ToInt(poValue.Gender)
        };
    }

    /// <summary>
    /// Besides reversing ToDataTransport, this fills four display strings. Each comes from asking a
    /// converter for the translation of the raw integer code taken straight from the transfer
    /// object, not of the converted value.
    /// </summary>
    public cActivity FromDataTransport(cActivityDTO poValue)
    {
        return new cActivity
        {
            ActivityDate = poValue.ActivityDate,
            PatientID = poValue.PatientID,
            FirstName = poValue.FirstName,
            LastName = poValue.LastName,
            DateOfBirth = moConverters.DateTypeConverter.ToLocalDateType(poValue.DateOfBirth),
            DiabetesType = moConverters.DiabetesTypeConverter.ToDiabetesType(poValue.DiabetesType),
            EmailAddress = poValue.EmailAddress,
            PhoneNumber = poValue.PhoneNumber,
            NameOfPhysician = poValue.NameOfPhysician,
            DiabetesTherapyType = moConverters.DiabetesTherapyTypeConverter.ToDiabetesTherapyType(poValue.DiabetesTherapyType),
            DeviceAndSerialNumber = poValue.DeviceAndSerialNumber,
            Activity = moConverters.ActivitiesConverter.ToActivity(poValue.Activity),
            Gender = moConverters.GenderTypeConverter.ToGenderType(poValue.Gender),
            ActivityAsText = moConverters.ActivitiesConverter.GetTranslation(poValue.Activity),
            DiabetesTypeAsString = moConverters.DiabetesTypeConverter.GetTranslation(poValue.DiabetesType),
            TherapyTypeAsString = moConverters.DiabetesTherapyTypeConverter.GetTranslation(poValue.DiabetesTherapyType),
            GenderAsString = moConverters.GenderTypeConverter.GetTranslation(poValue.Gender)
        };
    }
}
