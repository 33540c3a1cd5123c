namespace Valrolin.mylife.Core.Common.Tables
{
    /// <summary>
    /// The columns of the last activities table; the name is the column's id in the table settings.
    /// </summary>
    public enum eActivityCol
    {
        Date,
        Activity,
        FirstName,
        LastName,
        DateOfBirth,
        Gender,
        DiabetesType,
        DiabetesTherapyType,
        EmailAddress,
        PhoneNumber,
        NameOfPhysician,
        DeviceAndSerialNo
    }
}
