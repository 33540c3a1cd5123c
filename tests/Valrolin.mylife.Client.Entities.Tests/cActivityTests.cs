/*
 * Checks that cActivity.GetActivityFromPatient copies the patient's name and the requested
 * activity, and that a patient without therapy and with an empty profile gets no physician name
 * and the default therapy type.
 */
using NodaTime;
using Valrolin.mylife.Core.Common;
using Xunit;

namespace Valrolin.mylife.Client.Entities.Tests
{
    public class cActivityTests
    {
        [Fact]
        public void GetActivityFromPatient_PatientWithoutTherapyAndWithProfileKeepsTheTherapyDefaults()
        {
            var loPatient = new cPatient { FirstName = "Anna", LastName = "Muster", Gender = eGender.Female, DateOfBirth = new LocalDate(1980, 5, 17) };

            cActivity loActivity = cActivity.GetActivityFromPatient(loPatient, new cPatientProfile(), eActivities.PctActivityFlag);

            Assert.Equal("Anna", loActivity.FirstName);
            Assert.Equal(eActivities.PctActivityFlag, loActivity.Activity);
            Assert.Null(loActivity.NameOfPhysician);
            Assert.Equal(default(eDiabetesTherapyType), loActivity.DiabetesTherapyType);
        }
    }
}
