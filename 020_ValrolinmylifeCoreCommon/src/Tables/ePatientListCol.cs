namespace Valrolin.mylife.Core.Common.Tables
{
    /// <summary>
    /// The columns of the patient list. The name is the column's id in the table settings and in
    /// the grid, so renaming a member loses its stored settings.
    /// </summary>
    public enum ePatientListCol
    {
        PatientID,
        FirstName,
        MiddleName,
        LastName,
        Gender,
        DateOfBirth,
        DiabetesType,
        Weight,
        Height,
        EmailAddress,
        PhoneNumber1,
        PhoneNumber2,
        NameOfPhysician,
        DiabetesTherapyType,
        Insulin,
        ShortActingInsulin,
        LongActingInsulin,
        Notes,
        Device1,
        Device2,
        Device3,
        Device4,
        Device5
    }
}
